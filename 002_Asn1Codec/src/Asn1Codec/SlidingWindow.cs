using System;

namespace Asn1Codec
{
	/// <summary>
	/// The output window of an Inflater: the last size bytes decoded (32 KB for deflate, 64 KB for
	/// deflate64), which back-references copy from, and the bytes not yet handed to the caller.
	/// </summary>
	internal sealed partial class SlidingWindow
	{
		private readonly byte[] window;
		private readonly int mask;
		private int end;
		private int filled;

		internal SlidingWindow(int size)
		{
			window = new byte[size];
			mask = size - 1;
		}

		/// <summary>Appends one decoded byte.</summary>
		internal void i(int value)
		{
			if (filled++ == window.Length)
				throw new InvalidOperationException("Window full");
			window[end++] = (byte)value;
			end &= mask;
		}

		/// <summary>Appends length bytes copied from distance bytes back (a match).</summary>
		internal void Y(int length, int distance)
		{
			if ((filled += length) > window.Length)
				throw new InvalidOperationException("Window full");
			int repStart = (end - distance) & mask;
			// The source and target may overlap (distance smaller than length), so the copy goes
			// byte by byte.
			while (length-- > 0)
			{
				window[end++] = window[repStart++];
				end &= mask;
				repStart &= mask;
			}
		}

		/// <summary>Copies up to length bytes of a stored block from the input; the count copied.</summary>
		internal int M(BitBuffer input, int length)
		{
			length = Math.Min(Math.Min(length, window.Length - filled), input.AvailableBytes());
			int copied;
			int tailLen = window.Length - end;
			if (length > tailLen)
			{
				copied = input.CopyAlignedBytes(window, end, tailLen);
				if (copied == tailLen)
					copied += input.CopyAlignedBytes(window, 0, length - tailLen);
			}
			else
			{
				copied = input.CopyAlignedBytes(window, end, length);
			}
			end = (end + copied) & mask;
			filled += copied;
			return copied;
		}

		/// <summary>The free space: how many bytes can be decoded before the caller must take some.</summary>
		internal int Y()
		{
			return window.Length - filled;
		}

		/// <summary>The number of decoded bytes not yet handed out.</summary>
		internal int M()
		{
			return filled;
		}

		/// <summary>Hands up to length decoded bytes to output, oldest first; the count given.</summary>
		internal int B(byte[] output, int offset, int length)
		{
			int copyEnd = end;
			if (length > filled)
				length = filled;
			else
				copyEnd = (end - filled + length) & mask;
			int copied = length;
			int tailLen = length - copyEnd;
			if (tailLen > 0)
			{
				Array.Copy(window, window.Length - tailLen, output, offset, tailLen);
				offset += tailLen;
				length = copyEnd;
			}
			Array.Copy(window, copyEnd - length, output, offset, length);
			filled -= copied;
			return copied;
		}
	}
}
