/*
 * Builds a growable byte buffer that can be assigned, appended to, searched, edited in place and
 * read back as bytes or text. The bytes live in the data array of a ChunkBuffer, and only the
 * first `length` bytes count as content. Every write goes through EnsureCapacity, which can swap
 * that array for a larger one. Text is turned into bytes and back using the stored encoding name.
 * Static helpers do prefix, suffix, substring and equality checks on plain arrays, and the
 * instance search methods reuse them, bounded by `length`.
 */
using System.Text;

namespace Asn1Codec
{
	internal sealed class ByteBuilder
	{
		public void SetFixedSize(bool value)
		{
			this.fixedSize = value;
		}
		internal ByteBuilder()
		{
			this.chunk = new TraceParser.ChunkBuffer();
			this.encodingName = GenericCaster.i<Encoding>(BufferHelper.M(), 'Ɣ', 502);
			this.fixedSize = false;
			this.chunk.data = new byte[256];
			this.initialCapacity = -1;
		}
		internal ByteBuilder(string text) : this(BufferHelper.Ux(text))
		{
		}
		internal ByteBuilder(byte[] data) : this(data, 0, data.Length)
		{
		}
		/// <summary>
		/// Starts with a 256-byte buffer and then copies the given range in. initialCapacity stays
		/// -1, so Reset keeps whatever array is in use.
		/// </summary>
		internal ByteBuilder(byte[] data, int offset, int count)
		{
			this.chunk = new TraceParser.ChunkBuffer();
			this.encodingName = GenericCaster.i<Encoding>(BufferHelper.M(), '̃', 865);
			this.fixedSize = false;
			this.chunk.data = new byte[256];
			this.initialCapacity = -1;
			this.AssignSegment(data, offset, count);
		}
		/// <summary>
		/// Remembers the capacity so that Reset can shrink a grown buffer back to this size.
		/// </summary>
		internal ByteBuilder(int capacity)
		{
			this.chunk = new TraceParser.ChunkBuffer();
			this.encodingName = GenericCaster.i<Encoding>(BufferHelper.M(), 'ɘ', 570);
			this.fixedSize = false;
			this.chunk.data = new byte[capacity];
			this.initialCapacity = capacity;
		}
		internal ByteBuilder SetEncoding(string encoding)
		{
			this.encodingName = encoding;
			return this;
		}
		/// <summary>
		/// Clears the content by setting length to 0 without zeroing any bytes. The array is
		/// reallocated only when a capacity was given and the buffer has since grown past it.
		/// </summary>
		internal void Reset()
		{
			this.length = 0;
			if (this.initialCapacity != -1 && this.chunk.data.Length != this.initialCapacity)
			{
				this.chunk.data = new byte[this.initialCapacity];
			}
		}
		/// <summary>
		/// Replaces the content with the given range. The current array is reused only when it is
		/// strictly longer than count; otherwise BufferHelper.F supplies the new array.
		/// </summary>
		internal ByteBuilder AssignSegment(byte[] data, int offset, int count)
		{
			if (this.chunk.data.Length > count)
			{
				ArrayCopier2.CopyArray(data, offset, this.chunk.data, 0, count);
			}
			else
			{
				this.chunk.data = BufferHelper.F(data, offset, count);
			}
			this.length = count;
			return this;
		}
		internal ByteBuilder AssignPrefix(byte[] data, int count)
		{
			return this.AssignSegment(data, 0, count);
		}
		internal ByteBuilder Assign(byte[] data)
		{
			return this.AssignPrefix(data, data.Length);
		}
		internal ByteBuilder AssignText(string text)
		{
			return this.Assign(BufferHelper.hs(text, this.encodingName));
		}
		/// <summary>
		/// An empty builder takes the data by assignment, which may reuse the existing array;
		/// otherwise the data is appended.
		/// </summary>
		internal ByteBuilder Put(byte[] data)
		{
			return ((this.length == 0) ? this.Assign(data) : this.Append(data));
		}
		internal ByteBuilder PutSegment(byte[] data, int offset, int count)
		{
			// AppendSegment takes an end index rather than a count, so offset + count is passed.
			return ((this.length == 0) ? this.AssignSegment(data, offset, count) : this.AppendSegment(data, offset, offset + count));
		}
		internal ByteBuilder AppendBuilder(ByteBuilder other)
		{
			this.Append(other.ToArray());
			return this;
		}
		internal ByteBuilder AppendText(string text)
		{
			return this.Append(BufferHelper.hs(text, this.encodingName));
		}
		internal ByteBuilder Append(byte[] data)
		{
			return this.AppendSegment(data, 0, data.Length);
		}
		/// <summary>
		/// Takes a half-open range [start, end). A null array leaves the builder unchanged.
		/// </summary>
		internal ByteBuilder AppendSegment(byte[] data, int start, int end)
		{
			if (data != null)
			{
				int num = end - start;
				this.EnsureCapacity(num);
				ArrayCopier2.CopyArray(data, start, this.chunk.data, this.length, num);
				this.length += num;
			}
			return this;
		}
		internal ByteBuilder AppendInt(int value)
		{
			return this.Append(BufferHelper.UM(value));
		}
		internal ByteBuilder AppendIntPair(int value, int size)
		{
			return this.Append(BufferHelper.F(value, size));
		}
		internal ByteBuilder AppendLong(long value)
		{
			return this.Append(BufferHelper.hE(value, 8));
		}
		private ByteBuilder AppendUInt(uint value)
		{
			return this.Append(BufferHelper.UM((int)value));
		}
		internal ByteBuilder AppendByte(byte value)
		{
			this.EnsureCapacity(1);
			byte[] data = this.chunk.data;
			int num;
			// Stores the value at the old length and moves length past it.
			this.length = (num = this.length) + 1;
			data[num] = value;
			return this;
		}
		/// <summary>
		/// Shifts the tail left over the half-open range [start, end). A range that is out of
		/// bounds or empty is ignored without error. For example, removing [2, 4) from 6 bytes
		/// moves bytes 4 and 5 to 2 and 3 and sets length to 4.
		/// </summary>
		internal ByteBuilder RemoveRange(int start, int end)
		{
			if (0 <= start && start < end && end <= this.length)
			{
				ArrayCopier2.CopyArray(this.chunk.data, end, this.chunk.data, start, this.length - end);
				this.length -= end - start;
			}
			return this;
		}
		internal ByteBuilder RemoveFrom(int start)
		{
			return this.RemoveRange(start, this.length);
		}
		/// <summary>
		/// Replaces each match from start onward, and the search resumes after each inserted
		/// replacement, so a replacement that contains the pattern is not matched again. Example:
		/// "abcXYdef" with "XY"→"Q" finds 3, giving num2 = 5, num3 = 4 and num4 = -1. The tail
		/// shifts left by one, Q goes in at 3, and length becomes 7. A start outside [0, length)
		/// does nothing.
		/// </summary>
		internal ByteBuilder ReplaceFrom(byte[] pattern, byte[] replacement, int start)
		{
			if (0 <= start && start < this.length)
			{
				for (;;)
				{
					int num = this.FindFrom(pattern, start);
					if (num == -1)
					{
						break;
					}
					int num2 = num + pattern.Length;
					int num3 = num + replacement.Length;
					int num4 = num3 - num2;
					// When the replacement is shorter, num4 is negative and no growth happens. The
					// tail is moved before the replacement is written, because the replacement's
					// bytes would otherwise be overwritten or shifted.
					this.EnsureCapacity(num4);
					ArrayCopier2.CopyArray(this.chunk.data, num2, this.chunk.data, num3, this.length - num2);
					ArrayCopier2.CopyArray(replacement, 0, this.chunk.data, num, replacement.Length);
					start = num + replacement.Length;
					this.length += num4;
				}
			}
			return this;
		}
		internal ByteBuilder ReplaceAll(byte[] pattern, byte[] replacement)
		{
			return this.ReplaceFrom(pattern, replacement, 0);
		}
		/// <summary>
		/// Grows the buffer to the required size plus a quarter of it. For example, 256 bytes with
		/// 1 extra needed gives 257 + 64 = 321. Only the first `length` bytes are carried over.
		/// </summary>
		private void EnsureCapacity(int extra)
		{
			int required = this.length + extra;
			if (this.chunk.data.Length < required)
			{
				byte[] array = new byte[required + required / 4];
				ArrayCopier2.CopyArray(this.chunk.data, 0, array, 0, this.length);
				this.chunk.data = array;
				if (this.fixedSize)
				{
					SymmetricCipher3.RunStateMachine(310, 292);
				}
			}
		}
		internal static bool StartsWith(byte[] data, byte[] prefix)
		{
			if (data.Length < prefix.Length)
			{
				return false;
			}
			for (int k = 0; k < prefix.Length; k++)
			{
				if (data[k] != prefix[k])
				{
					return false;
				}
			}
			return true;
		}
		internal static bool EndsWith(byte[] data, byte[] suffix)
		{
			if (data.Length < suffix.Length)
			{
				return false;
			}
			// Compares from the last byte backwards, with k as the distance from each array's end.
			for (int k = 1; k <= suffix.Length; k++)
			{
				if (data[data.Length - k] != suffix[suffix.Length - k])
				{
					return false;
				}
			}
			return true;
		}
		internal static int IndexOfFrom(byte[] data, byte[] pattern, int start)
		{
			return ByteBuilder.FindIndex(data, pattern, start, data.Length);
		}
		/// <summary>
		/// Forward search in [start, end). num is one past the last position where the pattern
		/// still fits. For end 8 and a 3-byte pattern, candidates are 0 to 5. An empty pattern, or
		/// one longer than the range, yields -1.
		/// </summary>
		internal static int FindIndex(byte[] data, byte[] pattern, int start, int end)
		{
			int num = end - pattern.Length + 1;
			if (pattern.Length == 0 || num < 0)
			{
				return -1;
			}
			byte b = pattern[0];
			for (int i = start; i < num; i++)
			{
				if (data[i] == b)
				{
					int num2 = 1;
					// No bounds check is needed here, because i < num keeps i + num2 below end.
					while (num2 < pattern.Length && data[i + num2] == pattern[num2])
					{
						num2++;
					}
					if (num2 == pattern.Length)
					{
						return i;
					}
				}
			}
			return -1;
		}
		internal static int IndexOf(byte[] data, byte[] pattern)
		{
			return ByteBuilder.FindIndex(data, pattern, 0, data.Length);
		}
		/// <summary>
		/// Bounds the search by length, so bytes past the content in the array are never matched.
		/// </summary>
		internal int FindFrom(byte[] pattern, int start)
		{
			return ByteBuilder.FindIndex(this.chunk.data, pattern, start, this.length);
		}
		internal int FindIn(byte[] pattern, int start, int end)
		{
			return ByteBuilder.FindIndex(this.chunk.data, pattern, start, end);
		}
		internal int FindFirst(byte[] pattern)
		{
			return ByteBuilder.FindIndex(this.chunk.data, pattern, 0, this.length);
		}
		/// <summary>
		/// Backward search. start is the last index the match may end at, and stop is an exclusive
		/// lower bound for the match start. Subtracting pattern.Length - 1 turns start into the
		/// latest position at which the whole pattern still fits.
		/// </summary>
		internal static int LastIndexOfFrom(byte[] data, byte[] pattern, int start, int stop)
		{
			start -= pattern.Length - 1;
			if (start < 0)
			{
				return -1;
			}
			byte b = pattern[0];
			for (int i = start; i > stop; i--)
			{
				if (data[i] == b)
				{
					int num = 1;
					while (num < pattern.Length && data[i + num] == pattern[num])
					{
						num++;
					}
					if (num == pattern.Length)
					{
						return i;
					}
				}
			}
			return -1;
		}
		internal static int LastIndexOf(byte[] data, byte[] pattern)
		{
			return ByteBuilder.LastIndexOfFrom(data, pattern, data.Length - 1, -1);
		}
		/// <summary>
		/// Unlike FindLast, the start is not clamped to length, so a match may be found in stale
		/// bytes beyond the content.
		/// </summary>
		internal int LastIndexFrom(byte[] pattern, int start)
		{
			return ByteBuilder.LastIndexOfFrom(this.chunk.data, pattern, start, -1);
		}
		internal int FindLast(byte[] pattern)
		{
			return ByteBuilder.LastIndexOfFrom(this.chunk.data, pattern, this.length - 1, -1);
		}
		internal byte ByteAt(int index)
		{
			return this.chunk.data[index];
		}
		/// <summary>
		/// Returns a fresh copy of exactly `length` bytes, so changes to it do not affect the
		/// builder.
		/// </summary>
		internal byte[] ToArray()
		{
			byte[] array = new byte[this.length];
			ArrayCopier2.CopyArray(this.chunk.data, 0, array, 0, this.length);
			return array;
		}
		internal byte[] Slice(int start, int end)
		{
			byte[] array = new byte[end - start];
			ArrayCopier2.CopyArray(this.chunk.data, start, array, 0, end - start);
			return array;
		}
		internal byte[] SliceFrom(int start)
		{
			return this.Slice(start, this.length);
		}
		internal int GetLength()
		{
			return this.length;
		}
		/// <summary>
		/// Returns the live backing array, which may be longer than length. After a later growth it
		/// is no longer the array the builder uses.
		/// </summary>
		internal byte[] GetBuffer()
		{
			return this.chunk.data;
		}
		/// <summary>
		/// Returns false when either array is null, including when both are null.
		/// </summary>
		internal static bool ContentEquals(byte[] first, byte[] second)
		{
			if (first == null || second == null || first.Length != second.Length)
			{
				return false;
			}
			for (int k = 0; k < first.Length; k++)
			{
				if (first[k] != second[k])
				{
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Negative offsets are treated as 0. Returns false when either array lacks count bytes
		/// from its offset.
		/// </summary>
		internal static bool RegionMatches(byte[] first, int firstOffset, byte[] second, int secondOffset, int count)
		{
			if (first == null || second == null)
			{
				return false;
			}
			if (firstOffset < 0)
			{
				firstOffset = 0;
			}
			if (secondOffset < 0)
			{
				secondOffset = 0;
			}
			if (first.Length - firstOffset < count || second.Length - secondOffset < count)
			{
				return false;
			}
			for (int i = 0; i < count; i++)
			{
				if (first[firstOffset + i] != second[secondOffset + i])
				{
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Looks for a candidate equal to the whole of data, not for data inside a candidate, and
		/// returns the first such candidate's index.
		/// </summary>
		internal static int IndexOfAny(byte[] data, byte[][] candidates)
		{
			for (int k = 0; k < candidates.Length; k++)
			{
				if (ByteBuilder.ContentEquals(data, candidates[k]))
				{
					return k;
				}
			}
			return -1;
		}
		public string ToRawString()
		{
			return BufferHelper.z(this.chunk.data, 0, this.length);
		}
		/// <summary>
		/// Decodes the half-open range [start, end) with the stored encoding name.
		/// </summary>
		public string SubstringText(int start, int end)
		{
			return BufferHelper.r(this.chunk.data, start, end - start, this.encodingName);
		}
		public string ToText()
		{
			return BufferHelper.r(this.chunk.data, 0, this.length, this.encodingName);
		}

		/// <summary>
		/// Holds the backing array, which only EnsureCapacity, AssignSegment and Reset replace.
		/// </summary>
		private TraceParser.ChunkBuffer chunk;

		private int length;

		private string encodingName;

		/// <summary>
		/// Set to -1 when no capacity was given, which tells Reset not to reallocate.
		/// </summary>
		private int initialCapacity;

		private bool fixedSize;

		internal sealed class Tables
		{
			internal Tables()
			{
			}

			internal TypedHashtable<string, string> Table;
		}
	}
}
