using System;

namespace Asn1Codec
{
	/// <summary>
	/// The compressed input of an Inflater: bytes handed in with H, read least significant bit
	/// first. Peeking more bits than are in hand gives -1, so a decoder can stop and wait for more
	/// input without losing its place.
	/// </summary>
	sealed partial class BitReader
	{
		private byte[] inWindow;
		private int inStart;
		private int inEnd;
		private uint bitBuffer;
		private int bitsInBuffer;

		/// <summary>The next n bits (n at most 16) without consuming them; -1 when fewer are in hand.</summary>
		internal int a(int n)
		{
			if (bitsInBuffer < n)
			{
				if (inStart == inEnd)
					return -1;
				bitBuffer |= (uint)((inWindow[inStart++] & 0xff | (inWindow[inStart++] & 0xff) << 8) << bitsInBuffer);
				bitsInBuffer += 16;
			}
			return (int)(bitBuffer & ((1 << n) - 1));
		}

		/// <summary>Consumes n bits already peeked.</summary>
		internal void x(int n)
		{
			bitBuffer >>= n;
			bitsInBuffer -= n;
		}

		/// <summary>Reads n bits; -1 when fewer are in hand.</summary>
		internal int U(int n)
		{
			int bits = a(n);
			if (bits >= 0)
				x(n);
			return bits;
		}

		/// <summary>The number of bits in hand.</summary>
		internal int GetAvailableBits()
		{
			return bitsInBuffer + ((inEnd - inStart) << 3);
		}

		/// <summary>The number of whole bytes in hand (the input the decoder has not used).</summary>
		internal int l()
		{
			return inEnd - inStart + (bitsInBuffer >> 3);
		}

		/// <summary>Drops the bits left in the current byte (stored blocks start on a byte boundary).</summary>
		internal void M()
		{
			bitBuffer >>= bitsInBuffer & 7;
			bitsInBuffer &= ~7;
		}

		/// <summary>Whether all input handed in has been taken into the bit buffer.</summary>
		internal bool S()
		{
			return inStart == inEnd;
		}

		/// <summary>Copies up to length whole bytes of input (after M) to output; the count copied.</summary>
		internal int c(byte[] output, int offset, int length)
		{
			int count = 0;
			while (bitsInBuffer > 0 && length > 0)
			{
				output[offset++] = (byte)bitBuffer;
				bitBuffer >>= 8;
				bitsInBuffer -= 8;
				length--;
				count++;
			}
			if (length == 0)
				return count;
			int avail = inEnd - inStart;
			if (length > avail)
				length = avail;
			Array.Copy(inWindow, inStart, output, offset, length);
			inStart += length;
			// An odd byte left over goes into the bit buffer, since a reads two bytes at a time.
			if (((inStart - inEnd) & 1) != 0)
			{
				bitBuffer = (uint)(inWindow[inStart++] & 0xff);
				bitsInBuffer = 8;
			}
			return count + length;
		}

		/// <summary>Hands in more compressed bytes; only allowed once the previous input is used up.</summary>
		internal void H(byte[] buffer, int offset, int count)
		{
			if (inStart < inEnd)
				throw new InvalidOperationException("Old input was not completely processed.");
			int end = offset + count;
			if (offset < 0 || count < 0 || end > buffer.Length)
				throw new ArgumentOutOfRangeException("count");
			// An odd byte goes straight into the bit buffer, so the window always holds pairs.
			if ((count & 1) != 0)
			{
				bitBuffer |= (uint)((buffer[offset++] & 0xff) << bitsInBuffer);
				bitsInBuffer += 8;
			}
			inWindow = buffer;
			inStart = offset;
			inEnd = end;
		}
	}
}
