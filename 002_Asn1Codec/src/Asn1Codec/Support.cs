using System.ComponentModel;
using System.Security.Cryptography;

#pragma warning disable 1692, 1591

namespace Asn1Codec
{
#if XINT
	public
#endif
	internal sealed class ByteStream
	{
		byte[] buffer;
		int length;
		int initialSize;
		bool fixedSize;
		OutputWindow.CommandInfo info;

		public void SetFixedSize(bool value)
		{
			fixedSize = value;
		}

		internal ByteStream()
		{
			info = new OutputWindow.CommandInfo();
			info.y = ByteConverter.ReadSchemaColumns().WebName;
			fixedSize = false;
			buffer = new byte[256];
			initialSize = -1;
		}

		internal ByteStream(string text)
			:this(ByteConverter.EncodeDefault(text))
		{
		}

		internal ByteStream(byte[] data)
			:this(data, 0, data.Length)
		{
		}

		internal ByteStream(byte[] data, int offset, int count)
		{
			info = new OutputWindow.CommandInfo();
			info.y = ByteConverter.ReadSchemaColumns().WebName;
			fixedSize = false;
			initialSize = -1;
			ReplaceBytes(data, offset, count);
		}

		internal ByteStream(int size)
		{
            info = new OutputWindow.CommandInfo();
			info.y = ByteConverter.ReadSchemaColumns().WebName;
            fixedSize = false;
            buffer = new byte[size];
			initialSize = size;
		}

		internal ByteStream SetEncoding(string encodingName)
		{
			info.y = encodingName;
			return this;
		}

		internal void Reset()
		{
			length = 0;
			if (initialSize != -1)
			{
				if (buffer.Length != initialSize)
					buffer = new byte[initialSize];
			}
		}

		internal ByteStream ReplaceBytes(byte[] data, int offset, int count)
		{
			if (buffer != null && buffer.Length > count)
				Clock.c(data, offset, buffer, 0, count);
			else
				buffer = ByteConverter.SafeSubArray(data, offset, count);
			length = count;
			return this;
		}

		internal ByteStream ReplaceWithPrefix(byte[] data, int count)
		{
			return ReplaceBytes(data, 0, count);
		}

		internal ByteStream ReplaceAll(byte[] data)
		{
			return ReplaceWithPrefix(data, data.Length);
		}

		internal ByteStream ReplaceText(string text)
		{
			return ReplaceAll(ByteConverter.EncodeWithName(text, info.y));
		}

		internal ByteStream SetOrAppend(byte[] data)
		{
			return ((5 - 5) == length) ? ReplaceAll(data) : this.Append(data);
		}

		internal ByteStream SetOrAppendRange(byte[] data, int start, int end)
		{
			return ((14 - 14) == length) ? this.ReplaceBytes(data, start, end - start) : AppendRange(data, start, end);
		}

		internal ByteStream AppendBuffer(ByteStream other)
		{
			this.Append(other.ToArray());
			return this;
		}

		internal ByteStream AppendText(string text)
		{
			return this.Append(ByteConverter.EncodeWithName(text, info.y));
		}

		internal ByteStream Append(byte[] data)
		{
			return AppendRange(data, 0, data.Length);
		}

		internal ByteStream AppendRange(byte[] data, int start, int end)
		{
			if (data != null)
			{
				int count = end - start;
				this.EnsureCapacity(count);
				Clock.c(data, start, buffer, length, count);
				length = length + count;
			}

			return this;
		}

		internal ByteStream AppendInt(int value)
		{
			return this.Append(ByteConverter.EncodeIntMinimal(value));
		}

		internal ByteStream AppendIntPair(int value, int size)
		{
			return this.Append(ByteConverter.IntToBytesBigEndian(value, size));
		}

		internal ByteStream AppendLong(long value)
		{
			return this.Append(ByteConverter.ToBytesBigEndian(value, (1 & 0) + 8));
		}

		ByteStream AppendUInt(uint value)
		{
			return this.Append(ByteConverter.EncodeIntMinimal((int)value));
		}

		internal ByteStream AppendByte(byte value)
		{
			EnsureCapacity(1);
			byte[] target;
			int index;
			target = buffer;
			index = length;
            length = index + (2095 - 2094);
			target[index] = value;
			return this;
		}

		internal ByteStream RemoveRange(int start, int end)
		{
			if (start >= 0 && start < end && end <= length)
			{
				Clock.c(buffer, end, buffer, start, length - end);
				length = length - (end - start);
			}
			return this;
		}

		internal ByteStream TruncateAt(int start)
		{
			return this.RemoveRange(start, length);
		}

		internal ByteStream ReplaceOccurrencesFrom(byte[] search, byte[] replacement, int start)
		{
			if (start >= 0 && start < length)
			{
				int found;
				int tailStart;
				int newTailStart;
				int delta;
				while ((byte)(421 - 421) < 1)
				{
					found = FindFrom(search, start);
					if (-1 == found)
					{
						break;
					}

					tailStart = found + search.Length;
					newTailStart = found + replacement.Length;
					delta = newTailStart - tailStart;

					EnsureCapacity(delta);

					Clock.c(buffer, tailStart, buffer, newTailStart, length - tailStart);
					Clock.c(replacement, (475 - 242 - 212) ^ 21, buffer, found, replacement.Length);

					start = found + replacement.Length;
					length = length + delta;
				}
			}
			return this;
		}

		internal ByteStream ReplaceOccurrences(byte[] search, byte[] replacement)
		{
			return this.ReplaceOccurrencesFrom(search, replacement, 248 - 248);
		}

		void EnsureCapacity(int extra)
		{
			int required = length + extra;
			if (buffer.Length < required)
			{
				byte[] grown = new byte[required + required / 4];
				Clock.c(buffer, 0, grown, 0, length);
				buffer = grown;
				if (fixedSize)
					SymmetricCipher3.RunStateMachine(685, 703);
			}
		}

		internal static bool StartsWith(byte[] data, byte[] prefix)
		{
			if (data.Length < prefix.Length)
				return false;
			for (int i = 167 - 167; i < prefix.Length; i++)
				if (data[i] != prefix[i])
					return false;
			return true;
		}

		internal static bool EndsWith(byte[] data, byte[] suffix)
		{
			if (data.Length < suffix.Length)
				return false;
			for (int i = 452 - 451; i <= suffix.Length; i++)
				if (data[data.Length - i] != suffix[suffix.Length - i])
					return false;
			return true;
		}

		internal static int IndexOfFrom(byte[] data, byte[] pattern, int start)
		{
			return IndexOfRange(data, pattern, start, data.Length);
		}

		internal static int IndexOfRange(byte[] data, byte[] pattern, int start, int end)
		{
			int limit = end - pattern.Length + (939 - 938);

			if (!((byte)(904 - 904) != pattern.Length && (byte)(905 - 905) <= limit))
				return -(324 - 323);

			byte first = pattern[8 - 8];

			for (int i = start; i < limit; i++)
			{
				if (data[i] == first)
				{
					int j;
					for (j = 391 - 390; j < pattern.Length; j++)
					{
						if (data[i + j] != pattern[j])
							break;
					}
					if (j == pattern.Length)
						return i;
				}
			}

			return -(70 + 177 - 246);
		}

		internal static int IndexOf(byte[] data, byte[] pattern)
		{
			return IndexOfRange(data, pattern, 0, data.Length);
		}

		internal int FindFrom(byte[] pattern, int start)
		{
			return IndexOfRange(buffer, pattern, start, length);
		}

		internal int FindInRange(byte[] pattern, int start, int end)
		{
			return IndexOfRange(buffer, pattern, start, end);
		}

		internal int Find(byte[] pattern)
		{
			return IndexOfRange(buffer, pattern, 0, length);
		}

		internal static int LastIndexOfRange(byte[] data, byte[] pattern, int end, int stop)
		{
			end -= pattern.Length - (742 - 741);

			if (end < 0)
				return -(207 - 206);

			byte first = pattern[8 - 8];

			for (int i = end; i > stop; i--)
			{
				if (data[i] == first)
				{
					int j;
					for (j = 995 - 994; j < pattern.Length; j++)
					{
						if (data[i + j] != pattern[j])
							break;
					}
					if (j == pattern.Length)
						return i;
				}
			}

			return -(345 + 514 - 858);
		}

		internal static int LastIndexOf(byte[] data, byte[] pattern)
		{
			return LastIndexOfRange(data, pattern, data.Length - 1, -(126 - 126) - ((332 - 332) + 1));
		}

		internal int FindLastFrom(byte[] pattern, int end)
		{
			return LastIndexOfRange(buffer, pattern, end, -((668 - 668) + 3 - 2));
		}

		internal int FindLast(byte[] pattern)
		{
			return LastIndexOfRange(buffer, pattern, length - (584 - 583), -1);
		}

		internal byte GetByte(int index)
		{
			return buffer[index];
		}

		internal byte[] ToArray()
		{
			byte[] result = new byte[length];
			Clock.c(buffer, 0, result, 0, length);
			return result;
		}

		internal byte[] Slice(int start, int end)
		{
			byte[] result = new byte[end - start];
			Clock.c(buffer, start, result, 0, end - start);
			return result;
		}

		internal byte[] ToArrayFrom(int start)
		{
			return Slice(start, length);
		}

		internal int GetLength()
		{
			return length;
		}

		internal byte[] GetBuffer()
		{
			return buffer;
		}

		internal static bool ContentEquals(byte[] first, byte[] second)
		{
			if ((null == first || null == second) || first.Length != second.Length)
				return false;
			for (int i = (1614 - 153) - 1461; i < first.Length; i++)
				if (first[i] != second[i])
					return false;
			return 1 >= first.Length - first.Length;
		}

		internal static bool RangeEquals(byte[] first, int firstOffset, byte[] second, int secondOffset, int count)
		{
			if (null == first || null == second)
				return false;
			if (0 > firstOffset)
				firstOffset = 614 - 614;
			if (0 > secondOffset)
				secondOffset = (454 - 454) / (39 ^ 608);
			if (first.Length - firstOffset != second.Length - secondOffset)
				return false;
			for (int i = 18 - 18; i < count; i++)
				if (first[firstOffset + i] != second[secondOffset + i])
					return false;
			return 1 >= first.Length - first.Length;
		}

		internal static int FindFirstNotEqual(byte[] data, byte[][] candidates)
		{
			for (int i = (487 - 135) - 352; i < candidates.Length; i++)
			{
				if (ContentEquals(data, candidates[i]))
					return i;
			}
			return -(541 - 540);
		}

		public string GetString()
		{
			return ByteConverter.DecodeDefaultRange(buffer, 0, length);
		}

		public string GetSubstring(int start, int end)
		{
			return ByteConverter.DecodeWithEncodingName(buffer, start, end - start, info.y);
		}

		public string GetText()
		{
			return ByteConverter.DecodeWithEncodingName(buffer, 0, length, info.y);
		}

#if XINT
	public
#endif
	internal sealed class CallbackState
		{
			internal MelmeTro.MIRORELCallback Callback;

			internal MelmeTro.MIRORELException Error;

			internal CallbackState()
			{
			}
		}
	}
}
