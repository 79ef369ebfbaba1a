using System;
using System.Security.Cryptography;

namespace SqlFunctions
{
	/// <summary>
	///      * Implementation of Shake hash algorithm.
	///      
	/// </summary>
	internal class ShakeBase:KeccakHash
	{
		/// <summary>
		///      * Keccak/SHA3 strength canbe 256 or 128
		///      
		/// </summary>		
		protected int SecurityBits = 256;
		
		/// <summary>
		/// There is no Initialize call here; the base constructor has already allocated the buffer
		/// with 144 bytes.
		/// </summary>
		public ShakeBase()
		{
			HashSizeValue = 512;
			BlockSize = 136;
		}
		
		/// <summary>
		/// The output length in bits can be any multiple of 8, since squeezing repeats as needed.
		/// </summary>
		public void SetHashSize(int c)
		{
			HashSizeValue = c;
		}
		
		/// <summary>
		///      * Return the digest.
		///      
		/// </summary>
		protected override byte[] HashFinal()
		{
			byte[] c = PadShake(this.Buffer, BufferLength);
			HashValue = new byte[HashSizeValue / 8];
			int e = 0;
			
			// One extra transform for the final output digest block
			while (e < HashSizeValue / 8)
			{
				// The first pass absorbs the padded message. Later passes absorb a zero block,
				// which amounts to permuting the state alone.
				AbsorbBlock(c, BlockSize);
				// Extract full 64-bit values from the hash state
				for (int h = 0; h < 5; h++)
				{
					for (int l = 0; l < 5; l++)
					{
						if (l + 5 * h >= BlockSize / 8)
						{
							// skip all lane elements after capacity bound
							continue;
						}
						ulong m = State[l][h];
						for (int n = 0; n < 8 && e < HashSizeValue / 8; n++)
						{
							HashValue[e] = (byte) m;
							e++;
							m >>= 8;
						}
					}
				}
				// Zero data for the next squeeze so that it only permutes the state.
				c = new byte[this.BlockSize];
			}
			
			return HashValue;
		}
		
		private byte[] PadShake(byte[] c, int e)
		{
			int h = e + BlockSize -(e % BlockSize);
			byte[] m = new byte[h];
			
			System.Array.Copy(c, 0, m, 0, e);
			
			// Add domain suffix and first padding bit 
			m[e] = 31;
			
			// Add last padding bit
			m[BlockSize - 1] ^= 0x80;

			return m;
		}
	}
}
