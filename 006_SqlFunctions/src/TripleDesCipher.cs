using System.Security.Cryptography;

namespace SqlFunctions
{
	/// <summary>
	///      * Triple-DES Algorithm with two or three key parts.
	///      
	/// </summary>
	
	internal class TripleDesCipher:TripleDesBase
	{
		public TripleDesCipher()
		{
			// Size limits
			LegalKeySizesValue = new KeySizes[]{new KeySizes(128, 192, 64)}; // KeyValue.Length == 16 || KeyValue.Length == 24
			// Default
			KeySizeValue = 128;
		}

		public override ICryptoTransform CreateDecryptor(byte[] c, byte[] e)
		{
			ICryptoTransform i = new TripleDesDecryptor(c, e, ModeValue, PaddingValue);
			return i;
		}

		public override ICryptoTransform CreateEncryptor(byte[] c, byte[] e)
		{
			ICryptoTransform i = new TripleDesEncryptor(c, e, ModeValue, PaddingValue);
			return i;
		}
		
		public override void SetKey(byte[] c)
		{
			// After the base stores the key, each 8-byte part is passed to TripleDesBase.h.
			base.SetKey(c);	// 128 or 192
			TripleDesBase.h(KeyValue, 0);
			TripleDesBase.h(KeyValue, 8);
			// third key part only for a 192 bit key
			if (KeyValue.Length == 24)
			{
				TripleDesBase.h(KeyValue, 16);
			}
		}
	}
	
	internal sealed class TripleDesEncryptor:EncryptorBase
	{
		// key schedule of the first key part
		private uint[] firstSchedule = new uint[32];
		
		// key schedule of the second key part
		private uint[] secondSchedule = new uint[32];
		
		// key schedule of the third key part, the first one for 128 bit keys
		private uint[] thirdSchedule = new uint[32];
		/// <summary>
		/// Block and feedback size are both 8 bytes.
		/// </summary>
		internal TripleDesEncryptor(byte[] c, byte[] g, CipherMode h, PaddingMode l):base(g, 8, 8, h, l)
		{
			DesKernel.q(c, 0, firstSchedule);
			DesKernel.q(c, 8, secondSchedule);
			
			// Three key schedule only in 192bit keys
			if (c.Length == 24)
			{
				this.thirdSchedule = new uint[32];
				DesKernel.q(c, 16, this.thirdSchedule);
			}
			else
			{
				// With a 128-bit key the first and third passes share one schedule (two-key EDE).
				this.thirdSchedule = firstSchedule;
			}
			
			this.t = true;
			
			bql = true;
		}
		
		protected override void xZ()
		{
			// One 8-byte block is transformed in place: encrypt, decrypt, encrypt.
			DesCore.EncryptBlocks(bqn, firstSchedule, secondSchedule, this.thirdSchedule);
		}
	}
	internal sealed class TripleDesDecryptor:DecryptorBase
	{
		// key schedule of the first key part
		private uint[] firstSchedule = new uint[32];
		
		// key schedule of the second key part
		private uint[] secondSchedule = new uint[32];
		
		// key schedule of the third key part, the first one for 128 bit keys
		private uint[] thirdSchedule = new uint[32];
		internal TripleDesDecryptor(byte[] c, byte[] e, CipherMode g, PaddingMode h):base(e, 8, 8, g, h)
		{
			DesKernel.q(c, 0, firstSchedule);
			DesKernel.q(c, 8, secondSchedule);
			
			// Two or three key schedule only in 192bit and 128 bit keys
			if (c.Length == 24)
			{
				thirdSchedule = new uint[32];
				DesKernel.q(c, 16, thirdSchedule);
			}
			else
			{
				// The same reuse as in the encryptor, so decryption mirrors encryption.
				thirdSchedule = firstSchedule;
			}
			
			this.t = true;
			
			bql = true;
		}
		
		protected override void OG()
		{
			// Stream modes run the cipher in encrypt direction
			if (bqo != CipherMode.CFB && bqo != CipherMode.OFB)
			{
				DesCore.DecryptBlocks(bqn, firstSchedule, secondSchedule, thirdSchedule);
			}
			else
			{
				DesCore.EncryptBlocks(bqn, firstSchedule, secondSchedule, thirdSchedule);
			}
		}
	}

	internal sealed class DesCore:TripleDesCipher
	{
		internal static void EncryptBlocks(byte[] c, uint[] e, uint[] g, uint[] i)
		{
			uint[] p = new uint[2];
			
			int s, v;
			for (s = v = 0; s < 2; s++)
			{
				// Block bytes are read into two little-endian words.
				p[s] = (uint)(((c[v++] & 0xff) | ((c[v++] << 8) & 0xff00) | ((c[v++] << 16) & 0xff0000)) | ((c[v++] << 24) & 0xff000000));
			}
			
			// encrypt with the first key part
			DesKernel.D(p, e);
			
			// decrypt with the second key part
			DesKernel.l(p, g);
			
			// encrypt with the third key part
			DesKernel.D(p, i);
			
			for (s = v = 0; s < 2; s++)
			{ // Copy 8 bytes back
				c[v++] = (byte) p[s];
				c[v++] = (byte) (p[s] >> 8);
				c[v++] = (byte) (p[s] >> 16);
				c[v++] = (byte) (p[s] >> 24);
			}
		}
		
		
		// for decryption
		internal static void DecryptBlocks(byte[] c, uint[] e, uint[] g, uint[] i)
		{
			uint[] p = new uint[2];
			
			int s, v;
			for (s = v = 0; s < 2; s++)
			{
				p[s] = (uint)(((c[v++] & 0xff) | ((c[v++] << 8) & 0xff00) | ((c[v++] << 16) & 0xff0000)) | ((c[v++] << 24) & 0xff000000));
			}
			
			// decrypt with the third key part
			DesKernel.l(p, i);
			
			// encrypt with the second key part
			DesKernel.D(p, g);
			
			// decrypt with the first key part
			DesKernel.l(p, e);
			
			for (s = v = 0; s < 2; s++)
			{ // Copy 8 bytes back
				c[v++] = (byte) p[s];
				c[v++] = (byte) (p[s] >> 8);
				c[v++] = (byte) (p[s] >> 16);
				c[v++] = (byte) (p[s] >> 24);
			}
		}
	}
}
