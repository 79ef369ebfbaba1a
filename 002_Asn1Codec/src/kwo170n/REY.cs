/*
 * Implements a sponge hash as a HashAlgorithm. Input is absorbed in blocks of gct bytes into a 5×5
 * array of 64-bit lanes (gcq), and each block is followed by a 24-round permutation. HashFinal
 * pads the tail and reads HashSizeValue/8 bytes back out of the first gct/8 lanes. HashCore keeps
 * partial blocks in pendingBlock across calls, and Initialize must have allocated gcq and that
 * buffer before the first call. Subclasses change only the output size and the block size gct, and
 * jl clones a running state through H.
 */
namespace kwo170n;

internal class REY : System.Security.Cryptography.HashAlgorithm
	{
		public const int gcm = 64;

		protected const int gcl = 1;

		protected const int F = 2;

		protected static byte f;

		protected static byte l;

		protected static byte gcn;

		protected static byte E;
		protected static byte t;

		protected static byte gco;

		/// <summary>
		/// Round constants; each of the 24 rounds XORs one of them into lane [0][0].
		/// </summary>
		public static ulong[] gcp;

		/// <summary>
		/// Rotation amounts indexed [x][y], applied by Round as each lane is moved.
		/// </summary>
		public static ulong[][] e;

		/// <summary>
		/// Block size in bytes; only the first gct/8 lanes take input and give output, so the
		/// default 72 means 9 lanes.
		/// </summary>
		protected int gct;

		/// <summary>
		/// Padding version, 1 or 2 as enforced by K; it selects the domain byte in PadMessage.
		/// </summary>
		protected int j;

		/// <summary>
		/// Lanes indexed [x][y]; lane number x + 5y sits at byte offset 8(x + 5y) within each
		/// block.
		/// </summary>
		protected ulong[][] gcq = null;

		/// <summary>
		/// Holds the bytes that have not yet formed a whole block, always fewer than gct between
		/// calls.
		/// </summary>
		protected byte[] pendingBlock = null;

		protected int pendingBlockLength = 0;

public REY()
		{
			HashSizeValue = 512;
			gct = 72;
			j = 1;
			try {RSn.x<System.Security.Cryptography.HashAlgorithm>(this, 602, 558);} catch (System.Exception) {}		}

public void K(int value)
		{
			if (value != 1 && value != 2)
			{
				throw new CodedException("Invalid version.");
			}
			j = value;
		}

/// <summary>
/// Copies lanes, buffered bytes, block size, output size and version into target; target's gcq rows
/// and pendingBlock must already exist, with pendingBlock at least as long as this one.
/// </summary>
protected void H(REY target)
		{
			for (int row = 0; row < 5; row++)
			{
				for (int column = 0; column < 5; column++)
				{
					target.gcq[row][column] = gcq[row][column];
				}
			}
			nFj.x<System.Array, System.Array>(pendingBlock, 0, target.pendingBlock, 0, pendingBlock.Length, 488, 440);
			target.pendingBlockLength = pendingBlockLength;
			target.gct = gct;
			target.HashSizeValue = HashSizeValue;
			target.j = j;
		}

public virtual object jl()
		{
			object clone = new REY();
			H(clone as REY);
			return clone;
		}

		/// <summary>
		/// Pads and absorbs the buffered tail, then takes lanes in order x + 5y, each written low
		/// byte first, until HashSizeValue/8 bytes are out; with the defaults, 8 of the 9 rate
		/// lanes give 64 bytes.
		/// </summary>
		protected override byte[] HashFinal()
		{
			byte[] pad = PadMessage(pendingBlock, pendingBlockLength);
			Q(pad, this.gct);
			HashValue = new byte[HashSizeValue / 8];
			int i = 0;
			for (int row = 0; row < 5; row++)
			{
				for (int column = 0; column < 5; column++)
				{
					if (column + 5 * row >= this.gct / 8)
					{
						continue;
					}
					ulong lane = gcq[column][row];
					for (int k = 0; k < 8; k++)
					{
						if (i >= HashSizeValue / 8)
						{
							break;
						}
						HashValue[i] = (byte)lane;
						i++;
						lane >>= 8;
					}
				}
			}
			return HashValue;
		}

		/// <summary>
		/// Example with gct 136, 100 bytes buffered and cbSize 200: 36 bytes finish the buffered
		/// block, which is absorbed; of the 164 left, one 136-byte block is absorbed directly and
		/// the last 28 bytes are buffered.
		/// </summary>
		protected override void HashCore(byte[] array, int ibStart, int cbSize)
		{
			if (array == null)
			{
				throw new System.ArgumentNullException("data");
			}
			// Input too short to complete a block is only appended to the buffer, and nothing is
			// absorbed.
			if (cbSize < gct - pendingBlockLength)
			{
				nFj.x<System.Array, System.Array>(array, ibStart, pendingBlock, pendingBlockLength, cbSize, 202, 154);
				pendingBlockLength += cbSize;
				return;
			}
			int consumed = 0;
			if (pendingBlockLength > 0)
			{
				consumed = gct - pendingBlockLength;
				nFj.x<System.Array, System.Array>(array, ibStart, pendingBlock, pendingBlockLength, consumed, 874, 826);
				Q(pendingBlock, gct);
			}
			if (cbSize - consumed >= gct)
			{
				byte[] pad = new byte[cbSize - consumed - (cbSize - consumed) % gct];
				nFj.x<System.Array, System.Array>(array, ibStart + consumed, pad, 0, pad.Length, 261, 341);
				Q(pad, pad.Length);
			}
			// The remainder is kept in pendingBlock until the next call or HashFinal.
			pendingBlockLength = (cbSize - consumed) % gct;
			if (pendingBlockLength > 0)
			{
				System.Array.Copy(array, ibStart + cbSize - pendingBlockLength, pendingBlock, 0, pendingBlockLength);
			}
		}

		/// <summary>
		/// Zeroes all lanes and empties the buffer; the buffer is sized to gct or 144 bytes,
		/// whichever is larger.
		/// </summary>
		public override void Initialize()
		{
			pendingBlockLength = 0;
			gcq = new ulong[5][];
			for (int i = 0; i < gcq.Length; i++)
			{
				gcq[i] = new ulong[5];
			}
			pendingBlock = new byte[gct > 144 ? gct : 144];
		}

		/// <summary>
		/// Always called with length below gct, so the result is one gct-byte block: the domain
		/// byte (f for version 1, t for version 2) follows the data and 0x80 closes the block.
		/// </summary>
		private byte[] PadMessage(byte[] array, int length)
		{
			int paddedLength = length + gct - length % gct;
			byte[] pad = new byte[paddedLength];
			nFj.x<System.Array, System.Array>(array, 0, pad, 0, length, 218, 138);
			// When only one byte of the block is left, the domain byte and the final 0x80 bit
			// share it.
			if (length % gct > gct - 2)
			{
				pad[length] = (byte)((j == 2 ? t : f) | 128);
			}
			else
			{
				if (j == 2)
				{
					pad[length] = t;
				}
				else
				{
					pad[length] = f;
				}
				pad[paddedLength - 1] = 128;
			}
			return pad;
		}

/// <summary>
/// Absorbs length/gct blocks: each block's first gct/8 lanes are XORed into gcq and the state is
/// then permuted. A length that is not a whole number of blocks throws CodedException.
/// </summary>
protected void Q(byte[] array, int length)
		{
			if (length % gct != 0)
			{
				throw new CodedException("The message size must be an integral multiple of the block size.");
			}
			int laneCount = gct / 8;
			for (int block = 0; block < length / gct; block++)
			{
				for (int row = 0; row < 5; row++)
				{
					for (int column = 0; column < 5; column++)
					{
						if (column + 5 * row < laneCount)
						{
							gcq[column][row] ^= ReadLane(array, (column + block * laneCount + 5 * row) * 8);
						}
					}
				}
				Permute(gcq);
			}
		}

		/// <summary>
		/// Reads the eight bytes at offset as a little-endian 64-bit value, with the byte at offset
		/// lowest.
		/// </summary>
		private static ulong ReadLane(byte[] array, int offset)
		{
			ulong value = (ulong)(((long)(array[offset + 7] & 255) << 56) + ((long)(array[offset + 6] & 255) << 48) + ((long)(array[offset + 5] & 255) << 40) + ((long)(array[offset + 4] & 255) << 32) + ((long)(array[offset + 3] & 255) << 24) + ((long)(array[offset + 2] & 255) << 16) + ((long)(array[offset + 1] & 255) << 8) + (array[offset] & 255));
			return value;
		}

		private static void Permute(ulong[][] state)
		{
			for (int i = 0; i < 24; i++)
			{
				Round(state, gcp[i]);
			}
		}

		/// <summary>
		/// Runs one round in place. Column parities give delta, which is XORed into every lane;
		/// each lane is rotated by e[x][y] and moved to [y][(2x+3y) mod 5]; each lane is combined
		/// with the next two along x; RC is XORed into [0][0].
		/// </summary>
		private static void Round(ulong[][] A, ulong RC)
		{
			ulong[] parity = new ulong[5];
			ulong[] delta = new ulong[5];
			ulong[][] rotated = new ulong[5][];
			for (int i = 0; i < 5; i++)
			{
				rotated[i] = new ulong[5];
			}
			for (int i = 0; i < 5; i++)
			{
				parity[i] = A[i][0] ^ A[i][1] ^ A[i][2] ^ A[i][3] ^ A[i][4];
			}
			for (int i = 0; i < 5; i++)
			{
				delta[i] = parity[(i + 4) % 5] ^ ((parity[(i + 1) % 5] << 1) | (parity[(i + 1) % 5] >> 63));
			}
			for (int i = 0; i < 5; i++)
			{
				for (int j = 0; j < 5; j++)
				{
					A[i][j] = A[i][j] ^ delta[i];
				}
			}
			for (int i = 0; i < 5; i++)
			{
				for (int j = 0; j < 5; j++)
				{
					// For e = 0 at [0][0] the right shift is by 64, which C# masks to 0, so that
					// lane passes through unrotated.
					rotated[j][Mod(2 * i + 3 * j, 5)] = (A[i][j] << (int)e[i][j]) | (A[i][j] >> (64 - (int)e[i][j]));
				}
			}
			for (int i = 0; i < 5; i++)
			{
				for (int j = 0; j < 5; j++)
				{
					A[i][j] = rotated[i][j] ^ (~rotated[Mod(i + 1, 5)][j] & rotated[Mod(i + 2, 5)][j]);
				}
			}
			A[0][0] = A[0][0] ^ RC;
		}

		/// <summary>
		/// Gives a remainder in 0..modulus-1 for a positive modulus, e.g. Mod(-1, 5) = 4; a
		/// negative modulus is handled by negating both arguments.
		/// </summary>
		private static int Mod(int value, int modulus)
		{
			int result;
			if (modulus < 0)
			{
				result = Mod(-value, -modulus);
			}
			else
			{
				int remainder = value % modulus;
				if (remainder < 0)
				{
					remainder += modulus;
				}
				result = remainder;
			}
			return result;
		}

		/// <summary>
		/// Sets the padding domain bytes f (version 1) and t (version 2) read by PadMessage, along
		/// with the other byte constants, then the round-constant and rotation tables.
		/// </summary>
		static REY()
		{
			f = 1;
			REY.l = 2;
			REY.gcn = 4;
			REY.E = 5;
			REY.t = 6;
			REY.gco = 7;
			REY.gcp = new ulong[24]
			{
				1uL, 32898uL, 9223372036854808714uL, 9223372039002292224uL, 32907uL, 2147483649uL, 9223372039002292353uL, 9223372036854808585uL, 138uL, 136uL,
				2147516425uL, 2147483658uL, 2147516555uL, 9223372036854775947uL, 9223372036854808713uL, 9223372036854808579uL, 9223372036854808578uL, 9223372036854775936uL, 32778uL, 9223372039002259466uL,
				9223372039002292353uL, 9223372036854808704uL, 2147483649uL, 9223372039002292232uL
			};
			ulong[][] rotations = new ulong[5][];
			rotations[0] = new ulong[5] { 0uL, 36uL, 3uL, 41uL, 18uL };
			rotations[1] = new ulong[5] { 1uL, 44uL, 10uL, 45uL, 2uL };
			rotations[2] = new ulong[5] { 62uL, 6uL, 43uL, 15uL, 61uL };
			rotations[3] = new ulong[5] { 28uL, 55uL, 25uL, 21uL, 56uL };
			rotations[4] = new ulong[5] { 27uL, 20uL, 39uL, 8uL, 14uL };
			e = rotations;
		}
	}
