using System;
using System.IO;

namespace kwo170n
{
	/// <summary>Huffman decoding table used by the inflater.</summary>
	internal sealed class FLF
	{
		/// <summary>Mask for the code length stored in the low bits of a table entry.</summary>
		public const int y = 15;

		private a.S table;

		/// <summary>Creates the fixed literal/length tree.</summary>
		internal static FLF K()
		{
			try
			{
				//  Literal/length code
				byte[] lengths = new byte[288];
				int i;
				for (i = 0; i < 144; i++)
				{
					lengths[i] = 8;
				}
				for (i = 144; i < 256; i++)
				{
					lengths[i] = 9;
				}
				for (i = 256; i < 280; i++)
				{
					lengths[i] = 7;
				}
				for (i = 280; i < 288; i++)
				{
					lengths[i] = 8;
				}
				return new FLF(lengths);
			}
			catch (CodedException ex)
			{
				if (ex.T() == 101)
				{
					return null;
				}
				throw;
			}
		}

		/// <summary>Creates the fixed distance tree.</summary>
		internal static FLF m()
		{
			try
			{
				//  Distance code
				byte[] lengths = new byte[32];
				for (int i = 0; i < 32; i++)
				{
					lengths[i] = 5;
				}
				return new FLF(lengths);
			}
			catch (CodedException ex)
			{
				if (ex.T() == 101)
				{
					return null;
				}
				throw;
			}
		}

		internal FLF(byte[] b)
		{
			BuildTable(b);
		}

		/// <summary>
		/// Codes are kept left-aligned in 16 bits, so a code of length n advances the running code
		/// by 1 &lt;&lt; (16 - n); a complete set ends at 1 &lt;&lt; 16.
		/// </summary>
		private void BuildTable(byte[] codeLengths)
		{
			//  Count number of codes of each length
			int[] lengthCounts = new int[16];
			for (int i = 0; i < 16; i++)
			{
				lengthCounts[i] = 0;
			}

			//  next code
			int[] nextCode = new int[16];
			for (int i = 0; i < 16; i++)
			{
				nextCode[i] = 0;
			}

			//  length 0 is just not present
			for (int i = 0; i < codeLengths.Length; i++)
			{
				if (codeLengths[i] > 0)
				{
					lengthCounts[codeLengths[i]]++;
				}
			}

			//  compute the table size, including the subtables for long codes
			int code = 0;
			int tableSize = 1 << 9;
			for (int bits = 1; bits <= FLF.y; bits++)
			{
				nextCode[bits] = code;
				// For the fixed literal tree, 24 codes of length 7 add 12288, 152 of length 8 add
				// 38912 and 112 of length 9 add 14336, which sums to 65536.
				code += lengthCounts[bits] << 16 - bits;
				if (bits >= 10)
				{
					// The mask keeps the 9-bit prefix of the left-aligned code, so each step of 1
					// << 7 is one slot of the 9-bit main table.
					int start = nextCode[bits] & 130944;
					int end = code & 130944;
					// Each 9-bit prefix shared by codes of this length adds a subtable of 1 <<
					// (bits - 9) entries.
					tableSize += end - start >> 16 - bits;
				}
			}

			// A complete code totals 65536; an empty code (0) or a lone 1-bit code (32768) is also
			// accepted. Any other total means the lengths do not form a valid code.
			if (code != 65536 && code != 0 && !(code == 32768 && lengthCounts[1] == 1))
			{
				throw new CodedException(101, "Code lengths don't add up ");
			}

			table.x = new short[tableSize];
			int subtablePointer = 1 << 9;
			// Walks from the longest length down so the running code goes back through each
			// prefix; a negative entry holds the subtable offset above its width in the low 4
			// bits.
			for (int bits = FLF.y; bits >= 10; bits--)
			{
				int end = code & 130944;
				code -= lengthCounts[bits] << 16 - bits;
				int start = code & 130944;
				for (int i = start; i < end; i += 1 << 16 - 9)
				{
					table.x[FLO.T(i)] = (short) (-subtablePointer << 4 | bits);
					subtablePointer += 1 << bits - 9;
				}
			}

			for (int symbol = 0; symbol < codeLengths.Length; symbol++)
			{
				int bits = codeLengths[symbol];
				if (bits != 0)
				{
					code = nextCode[bits];
					int reversed = FLO.T(code);
					if (bits <= 9)
					{
						do
						{
							table.x[reversed] = (short) (symbol << 4 | bits);
							// The entry is repeated every 1 << bits slots, so every 9-bit
							// lookahead whose first bits match this code lands on it.
							reversed += 1 << bits;
						}
						while (reversed < 1 << 9);
					}
					else
					{
						int subtable = table.x[reversed & ((1 << 9) - 1)];
						int subtableEnd = 1 << (subtable & FLF.y);
						subtable = -(subtable >> 4);
						do
						{
							// Inside a subtable the index is the bits that follow the first 9.
							table.x[subtable | reversed >> 9] = (short) (symbol << 4 | bits);
							reversed += 1 << bits;
						}
						while (reversed < subtableEnd);
					}
					// The next code of the same length is one step of 1 << (16 - bits) higher.
					nextCode[bits] = code + (1 << 16 - bits);
				}
			}
		}

		/// <summary>Decodes the next symbol, or returns -1 if there is not enough input.</summary>
		public int L(FLg b)
		{
			// Bits are only peeked here; nothing is removed unless a whole code is present, so -1
			// leaves the reader unchanged.
			int lookahead = b.f(9);
			int symbol;
			if (lookahead >= 0)
			{
				int entry = table.x[lookahead];
				if (entry == 0)
				{
					// An empty entry is a code that an incomplete code set leaves unused.
					throw new CodedException(101, "Invalid code");
				}
				if (entry >= 0)
				{
					b.r(entry & FLF.y);
					symbol = entry >> 4;
				}
				else
				{
					int subtable = -(entry >> 4);
					int subtableBits = entry & FLF.y;
					lookahead = b.f(subtableBits);
					if (lookahead >= 0)
					{
						entry = table.x[subtable | lookahead >> 9];
						b.r(entry & FLF.y);
						symbol = entry >> 4;
					}
					else
					{
						// Fewer bits are buffered than the longest code under this prefix; the
						// symbol is accepted only if its own length fits in what is there.
						int available = b.i();
						lookahead = b.f(available);
						entry = table.x[subtable | lookahead >> 9];
						if ((entry & FLF.y) > available)
						{
							symbol = - 1;
						}
						else
						{
							b.r(entry & FLF.y);
							symbol = entry >> 4;
						}
					}
				}
			}
			else
			{
				int available = b.i();
				lookahead = b.f(available);
				int entry = table.x[lookahead];
				if (entry == 0)
				{
					throw new CodedException(101, "Invalid code");
				}
				// A negative entry points to a subtable, whose codes are longer than the bits that
				// remain.
				if (entry < 0 || (entry & FLF.y) > available)
				{
					symbol = - 1;
				}
				else
				{
					b.r(entry & FLF.y);
					symbol = entry >> 4;
				}
			}

			return symbol;
		}
	}

	/// <summary>Bit reader over an input byte buffer.</summary>
	internal sealed class FLg
	{
		private int windowStart;
		private int windowEnd;
		private EOC.ahn state;

		/// <summary>Peeks at the next bits without removing them; returns -1 if there is not enough input.</summary>
		public int f(int c)
		{
			// Refills two bytes at a time; the one-byte branch handles the last byte of input.
			if (state.k < c)
			{
				if (windowStart == windowEnd)
				{
					return - 1;
				}
				else if (windowStart == windowEnd - 1)
				{
					if (state.k + 8 < c)
					{
						return - 1;
					}

					state.y |= (state.x[windowStart++] & 255) << state.k;
					state.k += 8;
				}
				else
				{
					state.y |= ((state.x[windowStart++] & 255) | (state.x[windowStart++] & 255) << 8) << state.k;
					state.k += 16;
				}
			}

			// Bits come out least significant first.
			return state.y & ((1 << c) - 1);
		}

		/// <summary>Removes n bits from input.</summary>
		public void  r(int c)
		{
			state.y >>= c;
			state.k -= c;
		}

		/// <summary>Gets bits from input.</summary>
		public int X(int c)
		{
			int bits = f(c);
			if (bits != - 1)
			{
				r(c);
			}

			return bits;
		}

		/// <summary>Gets bits from input.</summary>
		public  int L(int c)
		{
			int bits = f(c);
			if (bits != - 1)
			{
				r(c);
			}

			return bits;
		}

		/// <summary>Gets the number of buffered bits.</summary>
		public int i()
		{
			return state.k;
		}

		/// <summary>Gets the number of bytes still available.</summary>
		public int Q()
		{
			return windowEnd - windowStart + (state.k >> 3);
		}

		/// <summary>Drops the buffered bits up to the next byte boundary.</summary>
		public void  u()
		{
			// Example: with 13 bits buffered, 5 are dropped and 8 remain.
			state.y >>= state.k & 7;
			state.k &= ~ 7;
		}

		/// <summary>Returns true when all input has been consumed.</summary>
		public bool L()
		{
			bool needsInput = windowStart == windowEnd;
			return needsInput;
		}

		/// <summary>Copies bytes from the input into the given buffer and returns the count copied.</summary>
		public int YU(byte[] c, int e, int j)
		{
			int copied = 0;

			// Whole buffered bytes are handed out first; this assumes the bit count is a multiple
			// of 8.
			while (state.k > 0 && j > 0)
			{
				c[e++] = (byte) state.y;
				state.y >>= 8;
				state.k -= 8;
				j--;
				copied++;
			}

			int result;
			if (j == 0)
			{
				result = copied;
			}
			else
			{
				int available = windowEnd - windowStart;
				if (j > available)
				{
					j = available;
				}

				RMO.y(state.x, windowStart, c, e, j);
				windowStart += j;
				// Leaves an even number of bytes in the window, so refills can take two bytes at
				// once.
				if ((windowStart - windowEnd & 1) != 0)
				{
					state.y = state.x[windowStart++] & 255;
					state.k = 8;
				}

				result = copied + j;
			}

			return result;
		}

		/// <summary>Creates an empty bit reader.</summary>
		public FLg()
		{
			state = new EOC.ahn();
			windowStart = 0;
			windowEnd = 0;
			state.y = 0;
			state.k = 0;
		}

		/// <summary>Resets the reader, discarding all buffered input.</summary>
		public void  y()
		{
			windowStart = 0;
			windowEnd = 0;
			state.k = 0;
			state.y = 0;
		}

		/// <summary>Adds more input. Unread input is kept in front of the new data.</summary>
		/// <param name="c">the input buffer; it is not copied.
		/// </param>
		/// <param name="e">the start offset of the input.
		/// </param>
		/// <param name="j">the length of the input.
		/// </param>
		public void  YW(byte[] c, int e, int j)
		{
			// Unread bytes are copied in front of the new data; otherwise the caller's buffer is
			// used in place.
			if (windowStart < windowEnd)
			{
				byte[] combined = new byte[j + windowEnd - windowStart];
				RMO.y(state.x, windowStart, combined, 0, windowEnd - windowStart);
				RMO.y(c, e, combined, windowEnd - windowStart, j);
				e = 0;
				j = combined.Length;
				c = combined;
			}

			int end = e + j;
			if (e < 0 || end > c.Length || e > end)
			{
				throw new CodedException(199, "Argument out of range");
			}

			// An odd leftover byte goes straight into the bit buffer to keep the window length
			// even.
			if ((j & 1) != 0)
			{
				state.y |= (c[e++] & 255) << state.k;
				state.k += 8;
			}

			state.x = c;
			windowStart = e;
			windowEnd = end;
		}
	}

	/// <summary>Decompressing stream bound to its decoder.</summary>
	internal sealed class FLd : FvC
	{
		public FLd(StreamWrapperBase o, FLE s, int z, int ab, bool ac)
			: base(o, (FLk) s, z, ab, ac)
		{
			s.L(this);
		}

		public void w()
		{
			try
			{
				a();
			}
			catch (IOException)
			{
			}
		}
	}

	/// <summary>A circular byte buffer holding the decompressed output window.</summary>
	internal sealed class FLS
	{
		private byte[] window;
		private int windowEnd;
		private VectorStack.j state;

		/// <summary>Allocates a new output window of given size.</summary>
		public FLS(int b)
		{
			state = new VectorStack.j();
			state.t = 0;
			state.v = 0;
			window = null;
			state.P = 0;
			windowEnd = 0;
			state.t = b;
			// The size minus one serves as the wrap mask, so the size must be a power of two.
			state.v = b - 1;
			window = new byte[b];
		}

		/// <summary>Appends one byte to the output.</summary>
		/// <param name="b">the byte to write
		/// </param>
		public void  a(int b)
		{
			state.P++;
			window[windowEnd++] = (byte) b;
			windowEnd &= state.v;
		}

		private void  SlowRepeat(int repeatStart, int length, int distance)
		{
			for (int i = 0; i < length; i++)
			{
				window[windowEnd++] = window[repeatStart++];
				windowEnd &= state.v;
				repeatStart &= state.v;
			}
		}

		/// <summary>Copies earlier output to the end of the window.</summary>
		/// <param name="b">number of bytes to copy.
		/// </param>
		/// <param name="c">distance to copy from.
		/// </param>
		public void  f(int b, int c)
		{
			state.P += b;
			int repeatStart = windowEnd - c & state.v;
			int border = state.t - b;

			// The block copy is used only when neither the source nor the destination wraps.
			if (repeatStart > border || windowEnd >= border)
			{
				SlowRepeat(repeatStart, b, c);
			}
			else if (b <= c)
			{
				RMO.y(window, repeatStart, window, windowEnd, b);
				windowEnd += b;
			}
			else
			{
				// Source and destination overlap, so bytes are copied one by one forward; distance
				// 1 with length 5 repeats the last byte five times.
				for (int i = 0; i < b; i++)
				{
					window[windowEnd++] = window[repeatStart + i];
				}
			}
		}

		/// <summary>Copies stored data from the bit reader to the window.</summary>
		public int w(FLg b, int c)
		{
			// The copy is limited by free window space and by the input left.
			if (state.t - state.P < c)
			{
				c = state.t - state.P;
			}

			if (b.Q() < c)
			{
				c = b.Q();
			}

			int tailLength = state.t - windowEnd;
			int copied;
			if (c > tailLength)
			{
				copied = b.YU(window, windowEnd, tailLength);
				// The part after the wrap is copied only if the part before it was filled
				// completely.
				if (copied == tailLength)
				{
					copied += b.YU(window, 0, c - tailLength);
				}
			}
			else
			{
				copied = b.YU(window, windowEnd, c);
			}

			windowEnd = windowEnd + copied & state.v;
			state.P += copied;
			return copied;
		}

		/// <summary>Gets the number of free bytes in the window.</summary>
		public int E()
		{
			return state.t - state.P;
		}

		/// <summary>Gets the number of bytes available for output.</summary>
		public int g()
		{
			return state.P;
		}

		/// <summary>Copies bytes from the window to the output buffer.</summary>
		/// <param name="b">destination buffer.
		/// </param>
		/// <param name="c">offset in output buffer.
		/// </param>
		/// <param name="e">number of bytes to copy.
		/// </param>
		public int C(byte[] b, int c, int e)
		{
			int copyEnd = windowEnd;
			if (e > state.P)
			{
				e = state.P;
			}
			else
			{
				// With fewer bytes asked for than are pending, the copy ends e bytes past the
				// oldest pending byte.
				copyEnd = windowEnd - state.P + e & state.v;
			}

			int copied = e;
			// Example: size 8, copyEnd 2 and e 5 take indices 5 to 7, then 0 to 1.
			int tailLength = e - copyEnd;
			if (tailLength > 0)
			{
				RMO.y(window, state.t - tailLength, b, c, tailLength);
				c += tailLength;
				e = copyEnd;
			}

			RMO.y(window, copyEnd - e, b, c, e);
			state.P -= copied;
			if (state.P < 0)
			{
				throw new CodedException(199, "window not filled");
			}

			return copied;
		}
	}

	/// <summary>PPMd decoding step.</summary>
	internal sealed class FLv : FLk
	{
		protected internal const int x = 0;
		protected internal const int y = 1;
		protected internal const int k = 2;
		protected internal const int F = 16;
		protected internal const int s = 1;
		protected internal const int P = 256;
		protected internal const int n = 14;
		private FLi model;
		private long memorySize = 0L;

		public FLv(long b)
		{
			memorySize = b;
		}

		protected internal override bool zW()
		{
			try
			{
				switch (base.s)
				{
					case 0:
					{
						int header = base.x.X(F);
						if (header == -1)
						{
							throw new CodedException(130, "Out of input.");
						}

						// The 16-bit header gives the order as the low 4 bits plus one and the
						// allocation as the next 8 bits plus one.
						int order = (header & 15) + 1;
						int allocation = ((header >> 4) & 255) + 1;
						if (order < 2 || order > F)
						{
							throw new CodedException(101, "Bad model order.");
						}

						if (allocation < 1 || allocation > P)
						{
							throw new CodedException(101, "Bad allocation size.");
						}

						model = new FLi(order, allocation);
						if (model.S(memorySize - 2) == false)
						{
							throw new CodedException(153, "Memory allocation for PPMd failed!");
						}

						base.s = 1;
						break;
					}

					case 1:
						break;

					case 14:
						model.B(0);
						model.w(base.x, R);
						base.s = 7;
						return true;

					case 7:
						return false;

					default:
						throw new CodedException(199, "End of case statement!");
				}

				int result = model.w(base.x, R);
				if (result == 1)
				{
					base.s = 7;
					return true;
				}

				return false;
			}
			catch (CodedException ex)
			{
				// Out of input ends the step without error; the header is read only once it is
				// complete, so the caller can add input and call again.
				if (ex.T() == 130)
				{
					return false;
				}

				throw;
			}
			catch (Exception)
			{
				throw new CodedException(101, "Error decoding compressed data.");
			}
		}

		public override void  zp()
		{
			base.s = n;
		}
	}

	/// <summary>LZ77 match finder for the deflate compressor.</summary>
	internal sealed class FLa : Fva
	{
		internal FLM jlr;
		internal int o;
		internal int W;
		internal short[] jlt;
		internal short[] H;
		internal int h;
		internal int jlu;
		private RSH.W chainLimits;

		/// <summary>Sets the compression level (1 to 6), which limits the hash chain search.</summary>
		public void S(int b)
		{
			if (b < 1)
			{
				b = 1;
			}

			if (b > 6)
			{
				b = 6;
			}

			// The level, clamped to 1 to 6, picks how many chain links a match search may follow.
			o = chainLimits.V[b - 1];
		}

		private int Hash(int first, int second, int third)
		{
			// Three bytes hash into 14 bits, matching the 16384 heads in jlt.
			int hash = ((first << 6) ^ (second << 3) ^ third) & 16383;
			return hash;
		}

		private void  InsertString(int first, int second, int third, int position)
		{
			int hash = ((first << 6) ^ (second << 3) ^ third) & 16383;
			short previous = jlt[hash];
			jlt[hash] = (short) position;
			H[position] = previous;
		}

		private void  SlideHashes(int offset)
		{
			for (int i = 0; i < jls; i++)
			{
				// An entry that masks to Fva.i is treated as empty.
				int head = jlt[i] & Fva.i;
				if (head != Fva.i)
				{
					if (head < offset)
					{
						jlt[i] = Fva.jkt;
					}
					else
					{
						jlt[i] -= (short) offset;
					}
				}
			}

			// Reads the current F, so it must run before F is rebased.
			for (int i = offset; i < F; i++)
			{
				int previous = H[i] & Fva.i;
				if (previous != Fva.i && previous >= offset)
				{
					H[i - offset] = (short) (previous - offset);
				}
				else
				{
					H[i - offset] = Fva.jkt;
				}
			}
		}

		public FLa()
		{
			chainLimits = new RSH.W();
			chainLimits.V = new int[6];
			o = 80;
			chainLimits.V[0] = 6;
			chainLimits.V[1] = 20;
			chainLimits.V[2] = 45;
			chainLimits.V[3] = 80;
			chainLimits.V[4] = 200;
			chainLimits.V[5] = 1000;
			jlr = new FLM();
			G = new FvO();
			e = 0;
			jkv = 0;
			jku = new byte[Fva.i];
			F = 0;
			R = 0;
			jlt = new short[jls];
			for (int i = 0; i < jls; i++)
			{
				jlt[i] = Fva.jkt;
			}

			H = new short[Fva.i];
			for (int i = 0; i < Fva.i; i++)
			{
				H[i] = Fva.jkt;
			}
			zR();
		}

		public override void  zR()
		{
			base.zR();
			jlr.a();
			for (int i = 0; i < jls; i++)
			{
				jlt[i] = Fva.jkt;
			}

			for (int i = 0; i < Fva.i; i++)
			{
				H[i] = Fva.jkt;
			}
		}

		private void  FindLongestMatch(int hashIndex, int offset)
		{
			int chainLeft = o;
			int candidate = jlt[hashIndex] & Fva.i;
			int scanStart = F + offset;
			// Only candidates at most 32768 bytes back are tried.
			while (candidate != Fva.i && candidate >= scanStart - 32768 && chainLeft-- > 0)
			{
				// A candidate that differs at the current best length cannot beat it and is
				// skipped.
				if (jku[candidate + h] == jku[scanStart + h])
				{
					int length = 0;
					while (length < W && jku[candidate + length] == jku[scanStart + length])
					{
						length++;
					}

					if (length > h)
					{
						h = length;
						jlu = candidate;
						if (length == W)
						{
							return;
						}
					}
				}

				if (--chainLeft == 0)
				{
					// The chain is cut here so later searches stop at this candidate.
					H[candidate] = Fva.jkt;
					return;
				}

				candidate = H[candidate] & Fva.i;
			}
		}

		private bool DeflateBlock(bool keepTail)
		{
			int hashIndex, previous;
			bool full = false;
			int limit = R - U - 2;
			W = 258;
			while (F < limit)
			{
				int hash = Hash(jku[F], jku[F + 1], jku[F + 2]);
				h = 0;
				if (jlt[hash] != Fva.jkt)
				{
					FindLongestMatch(hash, 0);
				}

				if (h > 2)
				{
					int firstLength = h;
					hash = Hash(jku[F + 1], jku[F + 2], jku[F + 3]);
					if (jlt[hash] != Fva.jkt)
					{
						FindLongestMatch(hash, 1);
						// A longer match one byte later wins: the current byte goes out as a
						// literal and the later match is used.
						if (firstLength < h)
						{
							InsertString(jku[F], jku[F + 1], jku[F + 2], F);
							full = jlr.g(jku[F++] & 255);
							if (full)
							{
								return true;
							}
						}
					}

					InsertString(jku[F], jku[F + 1], jku[F + 2], F);
					full = jlr.K(h, F - jlu);
					int matchEnd = F + h;
					F++;
					if (full)
					{
						// When the block is full, positions inside the match are skipped without
						// entering the hash chains.
						F = matchEnd;
						return true;
					}
					else
					{
						// Every position covered by the match is still hashed so later matches can
						// refer to it.
						while (F < matchEnd)
						{
							hashIndex = (((jku[F] << 6) ^ (jku[F + 1] << 3) ^ (jku[F + 2])) & 16383);
							previous = jlt[hashIndex];
							jlt[hashIndex] = (short) F;
							H[F] = (short) previous;
							F++;
						}
					}
				}
				else
				{
					hashIndex = (((jku[F] << 6) ^ (jku[F + 1] << 3) ^ (jku[F + 2])) & 16383);
					previous = jlt[hashIndex];
					jlt[hashIndex] = (short) F;
					H[F] = (short) previous;
					full = jlr.g(jku[F++] & 255);
				}

				if (full)
				{
					return true;
				}
			}

			if (keepTail)
			{
				return false;
			}
			else
			{
				FlushTail();
				return true;
			}
		}

		private void  FlushTail()
		{
			bool full = true;
			while (F < R - 2)
			{
				int hash = Hash(jku[F], jku[F + 1], jku[F + 2]);
				h = 0;
				if (jlt[hash] != Fva.jkt)
				{
					// Match length is capped so comparisons never read past the end of the data.
					if (R - F < 258)
					{
						W = R - F;
					}
					else
					{
						W = 258;
					}

					FindLongestMatch(hash, 0);
				}

				InsertString(jku[F], jku[F + 1], jku[F + 2], F);
				if (h >= 3)
				{
					full = jlr.K(h, F - jlu);
					int matchEnd = F + h;
					F++;
					while (F < matchEnd)
					{
						// Fewer than three bytes remain, which is too few to hash.
						if (F < R - 2)
						{
							InsertString(jku[F], jku[F + 1], jku[F + 2], F);
						}

						F++;
					}
				}
				else
				{
					full = jlr.g(jku[F++] & 255);
				}

				if (full)
				{
					return;
				}
			}

			// The last two bytes go out as literals.
			while (F < R)
			{
				full = jlr.g(jku[F++] & 255);
				if (full)
				{
					return;
				}
			}
		}

		private void  FillWindow()
		{
			if (R + n - this.L >= Fva.i && F > 32768)
			{
				// Slides the buffer so the current position sits 32768 bytes from its start,
				// keeping that much history.
				int offset = F - 32768;
				RMO.y(jku, offset, jku, 0, R - offset);
				SlideHashes(offset);
				F -= offset;
				R -= offset;
			}

			int count = MathMinProxy.j(Fva.i - R, n - this.L, 425, 475);
			RMO.y(this.d, this.L, jku, R, count);
			R += count;
			this.L += count;
		}

		public override int Yk(byte[] b, int c, int j)
		{
			int q;
			if (!G.L())
			{
				q = f(b, c, j);
			}
			else
			{
				if (this.L < n)
				{
					FillWindow();
				}

				if (F + U <= R)
				{
					bool full = DeflateBlock(true);
					if (full)
					{
						jlr.m(G, false);
						jlr.a();
						q = f(b, c, j);
						return q;
					}
				}

				// State 1 finishes the stream and moves to 2; state 3 flushes and returns to 0.
				if (e == 1 || e == 3)
				{
					DeflateBlock(false);
					// Data is left over, so the block is written and the next call goes on from F.
					if (F != R)
					{
						jlr.m(G, false);
						jlr.a();
						q = f(b, c, j);
					}
					else
					{
						jlr.m(G, e == 1);
						jlr.a();
						if (e == 1)
						{
							G.X();
						}

						e = e == 1?2:0;
						q = f(b, c, j);
					}
				}
				else if (e == 2)
				{
					q = f(b, c, j);
				}
				else
				{
					q = 0;
				}
			}

			return q;
		}
		public static int jls = 16384;
	}

	/// <summary>Node of a Huffman tree.</summary>
	internal sealed class FLQ
	{
		public int w;
		public int F;
		public FLQ f;
		public FLQ l;
		public FLQ(int b, int c)
		{
			w = b;
			F = c;
			f = null;
			l = null;
		}
		public FLQ(FLQ b, FLQ c)
		{
			f = b;
			l = c;
			w = b.w + c.w;
			F = -1;
		}
		/// <summary>
		/// Writes each leaf's depth as its code length, indexed by its symbol.
		/// </summary>
		public void  v(byte[] b, int c)
		{
			if (f == null)
			{
				b[F] = (byte) c;
			}
			else
			{
				f.v(b, c + 1);
				l.v(b, c + 1);
			}
		}
	}

	/// <summary>Min-heap of Huffman tree nodes ordered by weight.</summary>
	internal sealed class FLB
	{
		internal FLQ[] b;
		/// <summary>Weight used for missing children.</summary>
		public static int K = 50000000;
		private void  SiftDown(int index)
		{
			int leftWeight = 2 * index + 1 < x?b[2 * index + 1].w:K;
			int rightWeight = 2 * index + 2 < x?b[2 * index + 2].w:K;
			int smallest = index;
			if (leftWeight < b[index].w)
			{
				smallest = 2 * index + 1;
			}

			if (rightWeight < b[smallest].w)
			{
				smallest = 2 * index + 2;
			}

			if (smallest != index)
			{
				FLQ swap = b[index];
				b[index] = b[smallest];
				b[smallest] = swap;
				SiftDown(smallest);
			}
		}
		public int x = 0;
		public FLB(short[] c, int e)
		{
			b = new FLQ[e];
			x = 0;
			for (int i = 0; i < c.Length; i++)
			{
				if (c[i] != 0)
				{
					b[x++] = new FLQ(c[i], i);
				}
			}

			// A tree needs at least two symbols with nonzero weight.
			if (x < 2)
			{
				throw new CodedException(132, "Trivial heap exception.");
			}

			// Heapifies from the last parent down to the root.
			for (int i = x / 2 - 1; i >= 0; i--)
			{
				SiftDown(i);
			}
		}
		public FLQ v()
		{
			if (x < 1)
			{
				throw new CodedException(199, "extract attempted of empty heap");
			}

			FLQ top = b[0];
			b[0] = b[x - 1];
			x--;
			SiftDown(0);
			return top;
		}
		public void  J(FLQ c)
		{
			if (x == b.Length)
			{
				throw new CodedException(199, "heap too large");
			}

			x++;
			int index = x - 1;
			// Parents are moved down until one weighs no more than the new node, so equal weights
			// keep the older node above.
			while (index > 0 && b[(index - 1) / 2].w > c.w)
			{
				b[index] = b[(index - 1) / 2];
				index = (index - 1) / 2;
			}

			b[index] = c;
		}
	}
}
