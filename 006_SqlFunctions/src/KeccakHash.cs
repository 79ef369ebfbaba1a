using System;
using System.Diagnostics;
using System.Security.Cryptography;

namespace SqlFunctions
{

/// <summary>
///      * Implementation of SHA3 hash algorithm.     
///      
/// </summary>
	
	// Main hash algorithm implementation
	
	internal class KeccakHash:HashAlgorithm
	{
		/// <summary>
		///      * Padding and suffix constants for padding the message
		///      
		/// </summary>		
		protected static byte PlainSuffix = 1;
		
		protected static byte TwoBitSuffix = 2;
		
		protected static byte FourBitSuffix = 4;
		
		protected static byte FiveBitSuffix = 5;
		
		protected static byte SixBitSuffix = 6;
		
		protected static byte SevenBitSuffix = 7;
		
		/// <summary>
		/// Twenty-four 64-bit constants, one per round; Permute indexes them with the round number
		/// 0..23.
		/// </summary>
		public static ulong[] RoundConstants = new ulong[]{1ul, 32898ul, 9223372036854808714ul, 9223372039002292224ul, 32907ul, 2147483649ul, 9223372039002292353ul, 9223372036854808585ul, 138ul, 136ul, 2147516425ul, 2147483658ul, 2147516555ul, 9223372036854775947ul, 9223372036854808713ul, 9223372036854808579ul, 9223372036854808578ul, 9223372036854775936ul, 32778ul, 9223372039002259466ul, 9223372039002292353ul, 9223372036854808704ul, 2147483649ul, 9223372039002292232ul};
		
		/// <summary>
		/// Rotation amounts indexed [x][y] as used by Round; every value is below 64.
		/// </summary>
		public static ulong[][] RotationOffsets = new ulong[][]{new ulong[]{0ul, 36ul, 3ul, 41ul, 18ul}, new ulong[]{1ul, 44ul, 10ul, 45ul, 2ul}, new ulong[]{62ul, 6ul, 43ul, 15ul, 61ul}, new ulong[]{28ul, 55ul, 25ul, 21ul, 56ul}, new ulong[]{27ul, 20ul, 39ul, 8ul, 14ul}};

		protected int BlockSize;
		protected int DomainMode;
		protected new ulong[][] State = null;
		protected byte[] Buffer = null;
		protected int BufferLength = 0;
		
		/// <summary>
		/// Defaults give a 512-bit digest with a 72-byte rate, so 72 + 2*64 = 200 bytes of state.
		/// </summary>
		public KeccakHash()
		{
			HashSizeValue = 512;
			BlockSize = 72;
			DomainMode = 1;
			try
			{
				Initialize();
			}
			catch (Exception)
			{
				//  nothing to do
			}
		}
		
		/// <summary>
		///      * After assignment of parameters function copies state to parameter.
		///      
		/// </summary>
		
		protected void CopyStateTo(KeccakHash c)
		{
			// State and buffer sizes match in every instance, so element-wise copying is enough.
			for (int e = 0; e < 5; e++)
			{
				for (int h = 0; h < 5; h++)
				{
					c.State[e][h] = State[e][h];
				}
			}
			Array.Copy(this.Buffer, 0, c.Buffer, 0, this.Buffer.Length);
			c.BufferLength = BufferLength;
			c.BlockSize = BlockSize;
			c.HashSizeValue = HashSizeValue;
			c.DomainMode = DomainMode;
		}
		
		/// <summary>
		///      * Make a copy of this object that holds the same state.
		///      
		/// </summary>
		
		public virtual System.Object Duplicate()
		{
			KeccakHash c = new KeccakHash();
			CopyStateTo(c);
			return (System.Object) c;
		}
		
		/// <summary>
		///      * Return the digest.
		///      
		/// </summary>
		
		protected override byte[] HashFinal()
		{
			// Padding always yields a whole number of blocks, so the buffered tail plus padding is
			// absorbed in one call.
			byte[] c = PadMessage(this.Buffer, BufferLength);
			AbsorbBlock(c, BlockSize);
			HashValue = new byte[HashSizeValue / 8];
			int e = 0;
			
			for (int h = 0; h < 5; h++)
			{
				for (int l = 0; l < 5; l++)
				{
					// Only the first BlockSize/8 lanes form the rate; for a 72-byte block that is
					// lanes 0..8.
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
			return HashValue;
		}
		
		protected override void HashCore(byte[] c, int e, int h)
		{
			if (c == null)
				throw new ArgumentNullException("data");
			// Input that still fits without completing a block is only buffered; nothing is
			// absorbed yet.
			if (h < BlockSize - BufferLength)
			{
				// buffer cannot be filled, keep on accumulating + no finishing is possible
				Array.Copy(c, e, this.Buffer, BufferLength, h);
				BufferLength += h;
			}
			else
			{
				// finalize blocksize aligned chunk of message + keep rest for final digest
				
				int l = 0;
				// align length to multiple of blocksize at first or use entire length
				if (BufferLength > 0)
				{
					// Top up the partial buffer to one full block before absorbing it.
					l = BlockSize - BufferLength;
					Array.Copy(c, e, this.Buffer, BufferLength, l);
					AbsorbBlock(this.Buffer, BlockSize);
				}
				// proceed rest of the message - aligned to blocksize
				
				if (h - l >= BlockSize)
				{
					// Round the remaining length down to whole blocks, e.g. 300 bytes at 136
					// leaves 272 to absorb and 28 to buffer.
					byte[] m = new byte[(h - l) -((h - l) % BlockSize)];
					Array.Copy(c, e + l, m, 0, m.Length);
					AbsorbBlock(m, m.Length);
				}
				// keep the tail in the buffer for the next block or the final digest
				BufferLength = (h - l) % BlockSize;
				if (BufferLength > 0)
				{
					Array.Copy(c, e + h - BufferLength, this.Buffer, 0, BufferLength);
				}
			}
		}
		
		/// <summary>
		///      * Reset the state and the buffer.
		///      
		/// </summary>
		
		public override void Initialize()
		{
			BufferLength = 0;
			State = new ulong[5][];
			for (int c = 0; c < State.Length; c++)
			{
				State[c] = new ulong[5];
			}
			// 144 bytes fits the largest rate used by the KeccakHash classes, the 144-byte
			// Keccak224 block.
			this.Buffer = new byte[144];
		}
		
		/// <summary>
		///      * Process padding of message - align to bytes suffix + pad by 10*1
		///      
		/// </summary>
		
		private byte[] PadMessage(byte[] c, int e)
		{
			// Always adds at least one byte, so a full buffer of 136 bytes pads to 272.
			int h = e + BlockSize -(e % BlockSize);
			byte[] m = new byte[h];
			
			System.Array.Copy(c, 0, m, 0, e);
			byte[] l;
			// When only one byte is left in the block, the suffix bit and the final 0x80 bit go
			// into the same byte.
			if (e % BlockSize > BlockSize - 2)
			{
				m[e] = 129;
			}
			else
			{
				if (DomainMode == 2)
				{
					m[e] = SixBitSuffix;
				}
				else
				{
					m[e] = PlainSuffix;
				}
				// last padding bit
				m[h - 1] = 0x80;
			}
			l = m;
			return l;
		}
		
		/// <summary>
		///      * Process data and updates hashState array
		///      
		/// </summary>
		
		protected void AbsorbBlock(byte[] c, int e)
		{
			// Callers must pass whole blocks; otherwise the lane reads would run past the data.
			if (e % BlockSize != 0)
			{
				throw new AuthException("The message size must be an integral multiple of the block size.");
			}
			int h = BlockSize / 8;
			for (int l = 0; l < e / BlockSize; l++)
			{
				for (int m = 0; m < 5; m++)
				{
					for (int n = 0; n < 5; n++)
					{
						if (n + 5 * m >= h)
						{
							continue;
						}
						State[n][m] ^= ReadLane(c, (n + l * h + 5 * m) * 8);
					}
				}
				Permute(State);
			}
		}
		
		private static ulong ReadLane(byte[] c, int e)
		{
			// Lanes are read little-endian: byte e is the lowest eight bits.
			return (ulong) (c[e + 7] & 0xFF) << 56 |(ulong) (c[e + 6] & 0xFF) << 48 |(ulong) (c[e + 5] & 0xFF) << 40 |(ulong) (c[e + 4] & 0xFF) << 32 |(ulong) (c[e + 3] & 0xFF) << 24 |(ulong) (c[e + 2] & 0xFF) << 16 |(ulong) (c[e + 1] & 0xFF) << 8 |(ulong) (c[e] & 0xFF);
		}
		
		/// <summary>
		///      * Function formally known as Keccak-f that processes 1600 bits
		///      * of input into 5 arrays of 64 bit values.
		///      
		/// </summary>
		
		private static void Permute(ulong[][] c)
		{
			for (int e = 0; e < 24; e++)
			{
				Round(c, RoundConstants[e]);
			}
		}
		
		/// <summary>
		///      * Single iteration of Keccak hash core function.
		///      
		/// </summary>
		
		private static void Round(ulong[][] c, ulong e)
		{
			ulong[] h = new ulong[5];
			ulong[] l = new ulong[5];
			ulong[][] m = new ulong[5][];
			for (int n = 0; n < 5; n++)
			{
				m[n] = new ulong[5];
			}
			for (int n = 0; n < 5; n++)
			{
				h[n] = c[n][0] ^ c[n][1] ^ c[n][2] ^ c[n][3] ^ c[n][4];
			}
			for (int n = 0; n < 5; n++)
			{
				// use mod operator on all dimensions
				l[n] = h[(n + 4) % 5] ^(h[(n + 1) % 5] << 1 | h[(n + 1) % 5] >> 63);
			}
			for (int p = 0; p < 5; p++)
			{
				for (int q = 0; q < 5; q++)
				{
					c[p][q] = c[p][q] ^ l[p];
				}
			}
			for (int p = 0; p < 5; p++)
			{
				for (int q = 0; q < 5; q++)
				{
					// Use fixed rotation and mod numbers
					m[q][Mod(2 * p + 3 * q, 5)] = c[p][q] << (int) RotationOffsets[p][q] | c[p][q] >> 64 -(int) RotationOffsets[p][q];
				}
			}
			for (int p = 0; p < 5; p++)
			{
				for (int q = 0; q < 5; q++)
				{
					// use mod operator on all dimensions
					c[p][q] = m[p][q] ^ ~ m[Mod((p + 1),5)][q] & m[Mod((p + 2),5)][q];
				}
			}
			// Only lane (0,0) receives the round constant.
			c[0][0] = c[0][0] ^ e;
		}
		
		/// <summary>
		/// Mod always returns a value in 0..e-1 even when c is negative, unlike C#'s %.
		/// </summary>
		private static int Mod(int c, int e)
		{
			if (e < 0)
			{
				return Mod(-c, -e);
			}
			int h = c % e;
			if (h < 0)
			{
				h += e;
			}
			return h;
		}
	}
}
