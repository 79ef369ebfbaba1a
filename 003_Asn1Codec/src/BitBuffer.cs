/*
 * Holds compressed input as a byte array plus an int bit word that serves bits least-significant
 * first, refilled from the array two bytes at a time. PeekBits looks ahead without consuming,
 * DropBits consumes what was peeked, and TakeBits does both. CopyAlignedBytes hands out whole
 * bytes once AlignToByte has dropped the partial byte. SetInput keeps any unread bytes, so input
 * may arrive in pieces and a caller can retry after a -1.
 */
namespace Asn1Codec
{
	internal sealed partial class BitBuffer
	{
		/// <summary>
		/// Pending bits, with the next one to be read at bit 0.
		/// </summary>
		private int bitWord;

		/// <summary>
		/// Bits are consumed least-significant first. Refills take two bytes at a time, and a last
		/// odd byte alone. Returns -1 without consuming anything if count bits cannot be supplied.
		/// </summary>
		public int PeekBits(int count)
		{
			int result;
			if (this.U.s < count)
			{
				if (this.U.D == this.U.p)
				{
					result = -1;
					return result;
				}
				// With only one byte left, that byte is taken alone; -1 if it does not cover the shortfall.
				if (this.U.D == this.U.p - 1)
				{
					this.bitWord |= (this.U.v[this.U.D++] & byte.MaxValue) << this.U.s;
					this.U.s += 8;
					if (this.U.s < count)
					{
						result = -1;
						return result;
					}
				}
				else
				{
					this.bitWord |= ((this.U.v[this.U.D++] & byte.MaxValue) | (this.U.v[this.U.D++] & byte.MaxValue) << 8) << this.U.s;
					this.U.s += 16;
				}
			}
			// Masks off the low count bits, so 3 bits of the word 0b10110 give 0b110 = 6; the bits
			// stay in the word until DropBits.
			result = (this.bitWord & (1 << count) - 1);
			return result;
		}

		/// <summary>
		/// The count must not exceed the bits held, so call this only after PeekBits(count) has
		/// succeeded.
		/// </summary>
		public void DropBits(int count)
		{
			this.bitWord >>= count;
			this.U.s -= count;
		}

		public int TakeBits(int count)
		{
			int value = this.PeekBits(count);
			if (value != -1)
			{
				this.DropBits(count);
			}
			return value;
		}

		public int ReadBits(int count)
		{
			int value = this.PeekBits(count);
			if (value != -1)
			{
				this.DropBits(count);
			}
			return value;
		}

		public int GetBitCount()
		{
			return this.U.s;
		}

		public int AvailableBytes()
		{
			// Unread array bytes plus whole bytes still in the bit word, so 10 unread bytes and 13
			// held bits give 11.
			return this.U.p - this.U.D + (this.U.s >> 3);
		}

		public void AlignToByte()
		{
			// Discards the 0-7 bits above a byte boundary; with 13 bits held it drops 5 and keeps
			// 8.
			this.bitWord >>= (this.U.s & 7);
			this.U.s &= -8;
		}

		public bool IsAtEnd()
		{
			return this.U.D == this.U.p;
		}

		public int CopyAlignedBytes(byte[] output, int offset, int length)
		{
			int copied = 0;
			// Whole bytes still in the bit word come out first, in order, before the array is
			// read; the held count must already be a multiple of 8.
			while (this.U.s > 0 && length > 0)
			{
				output[offset++] = (byte)this.bitWord;
				this.bitWord >>= 8;
				this.U.s -= 8;
				length--;
				copied++;
			}
			int result;
			if (length == 0)
			{
				result = copied;
			}
			else
			{
				int remaining = this.U.p - this.U.D;
				// The copy is capped at what the array still holds, so the result can be less than
				// requested.
				if (length > remaining)
				{
					length = remaining;
				}
				ArrayCopier.F(this.U.v, this.U.D, output, offset, length);
				this.U.D += length;
				// If an odd number of bytes remains, one is moved into the bit word so the later
				// two-byte refills land on pairs.
				if ((this.U.D - this.U.p & 1) != 0)
				{
					this.bitWord = ((int)this.U.v[this.U.D++] & 255);
					this.U.s = 8;
				}
				result = copied + length;
			}
			return result;
		}

		public BitBuffer()
		{
			int startIndex = 0;
			this.U.D = startIndex;
			int startIndex2 = 0;
			this.U.p = startIndex2;
			this.bitWord = 0;
			int startIndex3 = 0;
			this.U.s = startIndex3;
		}

		public void ResetBuffer()
		{
			int startIndex = 0;
			this.U.D = startIndex;
			int startIndex2 = 0;
			this.U.p = startIndex2;
			int startIndex3 = 0;
			this.U.s = startIndex3;
			this.bitWord = 0;
		}

		public void SetInput(byte[] input, int offset, int length)
		{
			// Unread bytes from the previous input are kept: input is replaced by a new array
			// sized for them plus the new bytes, with the new bytes placed after the old tail.
			int start = this.U.D;
			if (start < this.U.p)
			{
				byte[] combined = new byte[length + this.U.p - start];
				ArrayCopier.F(this.U.v, start, combined, 0, this.U.p - start);
				ArrayCopier.F(input, offset, combined, this.U.p - start, length);
				offset = 0;
				length = combined.Length;
				input = combined;
			}
			int end = offset + length;
			// The range check runs on the merged array; offset > end catches a negative length.
			if (offset < 0 || end > input.Length || offset > end)
			{
				throw new OpmlException(199, "Argument out of range");
			}
			// An odd leading byte goes into the bit word, where it fits, so the remaining length is even.
			if ((length & 1) != 0 && this.U.s < 24)
			{
				this.bitWord |= ((int)input[offset++] & 255) << this.U.s;
				this.U.s += 8;
			}
			this.U.v = input;
			this.U.D = offset;
			this.U.p = end;
		}
	}
}
