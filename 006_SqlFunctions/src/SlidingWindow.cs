/*
 * A circular byte buffer for back-reference copying: bytes and copies of earlier output are
 * written at position, and ReadTo drains the oldest undrained bytes in order. Indices wrap by
 * masking, so the window size must be a power of two.
 */
namespace SqlFunctions
{
	internal sealed class SlidingWindow
	{
		private byte[] buffer;

		private int size;

		private int mask;

		private int position;

		/// <summary>
		/// Count of written bytes not yet drained by ReadTo.
		/// </summary>
		private int filled;

		public SlidingWindow(int windowSize)
		{
			size = windowSize;
			mask = windowSize - 1;
			buffer = new byte[windowSize];
		}

		public void WriteByte(int value)
		{
			filled++;
			buffer[position++] = (byte)value;
			position &= mask;
		}

		private void CopyWrapped(int source, int length, int distance)
		{
			int num = 0;
			while (num < length)
			{
				buffer[position++] = buffer[source++];
				position &= mask;
				source &= mask;
				num++;
			}
		}

		public void CopyMatch(int length, int distance)
		{
			filled += length;
			int num = position - distance & mask;
			int num2 = size - length;
			// Uses the wrapping byte-by-byte copy when the source run or the destination run could
			// cross the end of the buffer.
			if (num > num2 || position >= num2)
			{
				this.CopyWrapped(num, length, distance);
			}
			else
			{
				// A run that does not overlap is copied in bulk; otherwise the forward loop reads
				// bytes it has just written and repeats the pattern. Example: size 16, position 5,
				// distance 2, length 4 copies from index 3 and repeats the bytes at 3 and 4.
				if (length <= distance)
				{
					ArrayUtils.Copy(buffer, num, buffer, position, length);
					position += length;
					return;
				}
				for (int num3 = 0; num3 < length; num3++)
				{
					buffer[position++] = buffer[num + num3];
				}
			}
		}

		public int ReadFrom(ByteReader2 reader, int count)
		{
			// The count is capped first by free space and then by what the reader has; after the
			// buffer end, reading goes on at index 0 only if the first part was filled completely.
			if (size - filled < count)
			{
				count = size - filled;
			}
			if (reader.GetAvailable() < count)
			{
				count = reader.GetAvailable();
			}
			int num = size - position;
			int num2;
			if (count > num)
			{
				num2 = reader.Read(buffer, position, num);
				if (num2 == num)
				{
					num2 += reader.Read(buffer, 0, count - num);
				}
			}
			else
			{
				num2 = reader.Read(buffer, position, count);
			}
			position = (position + num2 & mask);
			filled += num2;
			return num2;
		}

		public int GetFreeCount()
		{
			return size - filled;
		}

		public int GetFilledCount()
		{
			return filled;
		}

		public int ReadTo(byte[] output, int offset, int count)
		{
			int num = position;
			if (count > filled)
			{
				count = filled;
			}
			else
			{
				// Copying starts at position minus filled, the oldest undrained byte, and a
				// wrapped range copies the buffer tail first. Example: size 8, position 2, filled
				// 5, count 5 copies indices 5-7, then 0-1.
				num = (position - filled + count & mask);
			}
			int num2 = count;
			int num3 = count - num;
			if (num3 > 0)
			{
				ArrayUtils.Copy(buffer, size - num3, output, offset, num3);
				offset += num3;
				count = num;
			}
			ArrayUtils.Copy(buffer, num - count, output, offset, count);
			filled -= num2;
			if (filled < 0)
			{
				throw new AuthException(199, "window not filled");
			}
			return num2;
		}
	}
}
