/*
 * AES in counter mode. An ECB encryptor with no chaining turns the 16-byte counter into one
 * keystream block per call to X, and that block is XORed into the data. The same call therefore
 * both encrypts and decrypts. The counter starts at 1 and every block consumes one value, so both
 * sides must process blocks in the same order from a new instance. a takes any whole number of
 * blocks; Q takes exactly one.
 */
#pragma warning disable 1591

namespace kwo170n
{
	using System;
	using System.IO;
	using System.Security.Cryptography;

    /// <summary>Can be used to encrypt or decrypt a block using AES.</summary>
	internal sealed class FdZ
	{
		public FdZ(byte[] key)
		{
			this.t = EZd.yU("aes");
			EZd.a(this.t, CipherMode.ECB);
			this.A = CreateEncryptorProxy.C<SymmetricAlgorithm>(this.t, key, new byte[this.i], '\u031B', 890);
			// Byte 0 is least significant, so the counter starts at the value 1.
			for (int index = 1; index < this.keystreamCounter.Length; index++)
			{
				this.keystreamCounter[index] = 0;
			}
			this.keystreamCounter[0] = 1;
		}

		public int y()
		{
			return this.i;
		}

		private void IncrementCounter()
		{
			for (int index = 0; index < this.keystreamCounter.Length; index++)
			{
				// Little-endian increment with carry: ff 00 … becomes 00 01 …; it stops at the
				// first byte that does not wrap to zero.
				this.keystreamCounter[index] = (byte)((int)this.keystreamCounter[index] + 1 & 255);
				if (this.keystreamCounter[index] != 0)
				{
					return;
				}
			}
		}

		public byte[] X()
		{
			byte[] block = new byte[this.keystreamCounter.Length];
			// Encrypting the counter, not the data, yields the keystream; the counter then
			// advances for the next block.
			this.A.TransformBlock(this.keystreamCounter, 0, 16, block, 0);
			this.IncrementCounter();
			return block;
		}

		public void Q(byte[] data)
		{
			if (data.Length != this.keystreamCounter.Length)
			{
				throw new IOException("Wrong data size for AES encryption.");
			}
			try
			{
				byte[] array = this.X();
				for (int index = 0; index < data.Length; index++)
				{
					data[index] ^= array[index];
				}
			}
			catch (Exception)
			{
				throw new IOException("Unable to get keystream block.");
			}
		}

		public void T(byte[] data)
		{
			this.a(data, 0, data.Length);
		}

		public void a(byte[] data, int offset, int count)
		{
			// A count of 0 passes and changes nothing; 20 is rejected with "Block size mismatch".
			if (count % this.i == 0)
			{
				try
				{
					while (count > 0)
					{
						byte[] array = this.X();
						for (int index = 0; index < array.Length; index++)
						{
							data[offset + index] ^= array[index];
						}
						offset += this.i;
						count -= this.i;
					}
					return;
				}
				catch (Exception)
				{
					// Any failure inside the loop, such as an index past the array end, becomes
					// this IOException.
					throw new IOException("EncryptData: Unable to encrypt data.");
				}
			}
			throw new IOException("EncryptData: Block size mismatch.");
		}

		internal SymmetricAlgorithm t = null;

		internal ICryptoTransform A = null;

		internal byte[] keystreamCounter = new byte[16];

		internal int i = 16;
	}
}
