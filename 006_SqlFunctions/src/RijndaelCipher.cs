/*
 * RijndaelCipher sets up a cipher with a 128-bit block and keys of 128 to 256 bits in 8-bit steps,
 * defaulting to a 256-bit key, CBC mode and no padding. CreateEncryptor and CreateDecryptor build
 * transforms that hand the key, a key-schedule array and a table array to RijndaelCore once, at
 * construction. Each block then passes through the working buffer bqn together with those arrays.
 * The decryptor sends CFB and OFB through the same RijndaelCore call as the encryptor, and every
 * other mode through a separate one.
 */
using System.Security.Cryptography;

namespace SqlFunctions
{
	/// <summary>
	///      * Rijndael block cipher with 128 bit block and 128 to 256 bit keys.
	///      
	/// </summary>
	
	internal class RijndaelCipher:SymmetricCipherBase
	{
		
		public RijndaelCipher()
		{
			// Size limits
			LegalKeySizesValue = new KeySizes[]{new KeySizes(128, 256, 8)};
			// Size of the block
			LegalBlockSizesValue = new KeySizes[]{new KeySizes(128, 128, 0)};
			// default
			BlockSizeValue = 128;
			// Feedback size matches the block size, so GenerateIV yields 16 bytes.
			FeedbackSizeValue = 128;
			KeySizeValue = 256;
			ModeValue = System.Security.Cryptography.CipherMode.CBC;
			PaddingValue = System.Security.Cryptography.PaddingMode.None;
		}
		
		public override ICryptoTransform CreateDecryptor(byte[] c, byte[] e)
		{
			ICryptoTransform i = new RijndaelDecryptor2(c, e, ModeValue, PaddingValue);
			return i;
		}
		
		public override ICryptoTransform CreateEncryptor(byte[] c, byte[] e)
		{
			ICryptoTransform i = new RijndaelEncryptor2(c, e, ModeValue, PaddingValue);
			return i;
		}
		
		public override void GenerateKey()
		{
			SetKey(CryptoHelper.GenerateRandomBytes(KeySizeValue / 8));
		}
		
		public override void GenerateIV()
		{
			// the block and feedback size can be only 128
			SetIV(CryptoHelper.GenerateRandomBytes(FeedbackSizeValue / 8));
		}
		
		public override void SetKey(byte[] c)
		{
			base.SetKey(c);
		}
	}
	
	internal sealed class RijndaelEncryptor2:EncryptorBase
	{
		/// <summary>
		/// 16 + 16 + 8 = 40 words per transform.
		/// </summary>
		private uint[] keySchedule = new uint[16 + 16 + 8];
		
		/// <summary>
		/// 16·32·2 = 1024 words per transform.
		/// </summary>
		private uint[] tables = new uint[16 * 32 * 2];
		internal RijndaelEncryptor2(byte[] c, byte[] e, CipherMode g, PaddingMode h):base(e, 16, 16, g, h)
		{
			RijndaelCore.W(c, keySchedule, tables);
			
			this.t = true;
			
			bql = true;
		}
		
		protected override void xZ()
		{
			// Works on bqn in place, using the arrays filled in the constructor.
			RijndaelCore.m(bqn, keySchedule, tables);
		}
	}
	
	internal sealed class RijndaelDecryptor2:DecryptorBase
	{
		private uint[] keySchedule = new uint[16 + 16 + 8];
		
		private uint[] tables = new uint[16 * 32 * 2];
		internal RijndaelDecryptor2(byte[] c, byte[] e, CipherMode g, PaddingMode h):base(e, 16, 16, g, h)
		{
			RijndaelCore.W(c, keySchedule, tables);
			this.t = true;
			bql = true;
		}
		
		protected override void OG()
		{
			if (bqo != CipherMode.CFB && bqo != CipherMode.OFB)
			{
				RijndaelCore.D(bqn, keySchedule, tables);
			}
			else
			{
				// Stream modes run the cipher in encrypt direction
				RijndaelCore.m(bqn, keySchedule, tables);
			}
		}
	}
}
