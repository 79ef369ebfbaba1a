/*
 * Holds one byte array and offers searches over it: single-byte search (L, f), pattern search (K),
 * range copies (i, E) and a static trim of space bytes at both ends.
 */
using kwo170n;

namespace kwo170n
{
	internal sealed class RjX
	{
		private HmacCalculator.i buffer;
		public RjX(byte[] data)
		{
			object empty = new byte[0];
			this.buffer.x = (byte[]) empty;
			object value = data;
			// buffer.x refers to the caller's array, not a copy, so later changes made by the
			// caller are visible here.
			this.buffer.x = (byte[]) value;
		}
		public void a(byte[] data)
		{
			RjX target = this;
			object value = data;
			target.buffer.x = value as byte[];
		}
		public int L(byte value)
		{
			int result = this.f(value, 0);
			return result;
		}
		public int f(byte value, int start)
		{
			for (int index = start; index < this.buffer.x.Length; index++)
			{
				if (this.buffer.x[index] == value)
				{
					return index;
				}
			}
			return -1;
		}
		/// <summary>
		/// Returns the first start index at which every pattern byte matches. A match cut off by
		/// the buffer's end is never returned. For example, buffer "abcab" with pattern "abc" gives
		/// 0.
		/// </summary>
		public int K(byte[] pattern, int start)
		{
			for (int index = start; index < this.buffer.x.Length; index++)
			{
				if (this.buffer.x[index] != pattern[0])
				{
					continue;
				}
				if (pattern.Length == 1)
				{
					return index;
				}
				for (int offset = 1; offset < pattern.Length && index + offset < this.buffer.x.Length; offset++)
				{
					if (this.buffer.x[index + offset] != pattern[offset])
					{
						break;
					}
					if (offset == pattern.Length - 1)
					{
						return index;
					}
				}
			}
			return -1;
		}
		public byte[] i(int start)
		{
			object result = this.E(start, this.buffer.x.Length);
			return result as byte[];
		}
		public byte[] E(int start, int end)
		{
			// end below start gives a negative size and throws. Indexes past the buffer throw
			// during the copy.
			object result = new byte[end - start];
			for (int index = 0; index < ((byte[]) result).Length; index++)
			{
				((byte[]) result)[index] = this.buffer.x[start + index];
			}
			return result as byte[];
		}
		public static byte[] f(byte[] data)
		{
			// Strips byte 32 from both ends. All-space input ends with start = Length and end =
			// Length - 1, so the size is 0. An empty array also yields an empty result.
			int start = 0;
			while (start < data.Length && data[start] == 32)
			{
				start++;
			}
			int end = data.Length - 1;
			while (end > start && data[end] == 32)
			{
				end--;
			}
			byte[] result = new byte[end + 1 - start];
			RMO.y(data, start, result, 0, end + 1 - start);
			return result;
		}
	}
}
