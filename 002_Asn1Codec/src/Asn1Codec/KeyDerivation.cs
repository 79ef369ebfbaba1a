using System.Security.Cryptography;

namespace Asn1Codec
{
	/// <summary>
	/// PBKDF2-style key derivation with HMAC-SHA1, giving 20-byte blocks.
	/// </summary>
	internal sealed class KeyDerivation
	{
		internal byte[] Password = null;

		internal byte[] Salt = null;

		internal int IterationCount = 0;

		public KeyDerivation()
		{
		}

		public KeyDerivation(byte[] password, byte[] salt, int iterations)
		{
			this.Password = password;
			this.Salt = salt;
			this.IterationCount = iterations;
		}

		public void SetPassword(byte[] c)
		{
			this.Password = c;
		}

		public void SetSalt(byte[] c)
		{
			this.Salt = c;
		}

		public void SetIterationCount(int c)
		{
			this.IterationCount = c;
		}

		private byte[] ComputeHmac(byte[] key, byte[] data)
		{
			return XmlNavigator.V<HashAlgorithm>(new HmacSha12(key), data, '\u001c', '7') as byte[];
		}

		private byte[] ComputeBlock(byte[] password, byte[] salt, int blockIndex)
		{
			// The block index goes in big-endian as 4 bytes after the salt; only its low byte is
			// set, so indices above 255 would wrap.
			byte[] array = new byte[salt.Length + 4];
			Clock.c(salt, 0, array, 0, salt.Length);
			array[salt.Length + 3] = (byte)blockIndex;
			byte[] array2 = array;
			// The XOR of all iteration results. With IterationCount 0 the loop never runs and the
			// block is all zeros.
			byte[] array3 = new byte[20];
			int num = 1;
			while (num <= this.IterationCount)
			{
				array2 = this.ComputeHmac(password, array2);
				for (int i = 0; i < array2.Length; i++)
				{
					array3[i] ^= array2[i];
				}
				num++;
			}
			return array3;
		}

		public byte[] DeriveBytes(int c)
		{
			int num = 20;
			// Block count is the ceiling of c/20. Example: c = 50 gives 3 blocks, and the last
			// block contributes 50 - 40 = 10 bytes.
			int num2 = 1 + (c - 1) / num;
			int num3 = num * num2 - c;
			int num4 = num - num3;
			byte[] array = new byte[c];
			for (int i = 0; i < num2; i++)
			{
				byte[] array3 = this.ComputeBlock(this.Password, this.Salt, i + 1);
				int num5 = num;
				bool flag = i + 1 == num2;
				if (flag)
				{
					num5 = num4;
				}
				Clock.c(array3, 0, array, 0 + num * i, num5);
			}
			return array;
		}

		internal static void StopTimerSafely<T0>(T0 c, char e, int f) where T0 : System.Timers.Timer
		{
			c.Stop();
		}
	}
}
