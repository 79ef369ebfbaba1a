/*
 * A growable byte buffer: a backing array held in a KeyDerivationParameters.BufferState plus a
 * logical length field that marks how many leading bytes are valid. Assign, append, remove and
 * replace calls change the array in place, and every append grows it through EnsureCapacity.
 * Mutators return this, so calls can be chained. Static helpers search and compare plain byte
 * arrays, and the instance search methods reuse them over the first length bytes. Text is encoded
 * and decoded through TextCodec, using the stored encoding name everywhere except ToText.
 */
using System;

namespace Asn1Codec
{
	/// <exclude/> 
	internal sealed class ByteBuffer
	{
		/// <summary>
		/// Count of valid bytes at the start of state.Data; bytes past it are left over from
		/// earlier content.
		/// </summary>
		private int length;

		private string encodingName;

		/// <summary>
		/// Holds the backing array, the completion flag checked on growth, and Position, which is
		/// -1 or the capacity that Reset restores.
		/// </summary>
		private KeyDerivationParameters.BufferState state;
		public void SetFlag(bool value)
		{
			this.state.IsComplete = value;
		}

		/// <summary>
		/// Starts with 256 bytes of capacity and Position -1, so Reset keeps whatever array is
		/// current.
		/// </summary>
		internal ByteBuffer()
		{
			this.state = new KeyDerivationParameters.BufferState();
			this.encodingName = XmlNamespaceScope.GetEncodingWebName(TextCodec.DefaultEncoding(), '\u0334', 771);
			this.state.IsComplete = false;
			this.state.Data = new byte[256];
			this.state.Position = -1;
		}

		internal ByteBuffer(string buff) : this(TextCodec.EncodeDefault(buff))
		{
		}

		internal ByteBuffer(byte[] buff) : this(buff, 0, buff.Length)
		{
		}

		internal ByteBuffer(byte[] buff, int offset, int count)
		{
			this.state = new KeyDerivationParameters.BufferState();
			this.encodingName = XmlNamespaceScope.GetEncodingWebName(TextCodec.DefaultEncoding(), '\u00AB', 156);
			this.state.IsComplete = false;
			this.state.Position = -1;
			this.SetContent(buff, offset, count);
		}

		/// <summary>
		/// Position records the requested capacity, so Reset later swaps a grown array back for a
		/// fresh one of this size.
		/// </summary>
		internal ByteBuffer(int capac)
		{
			this.state = new KeyDerivationParameters.BufferState();
			this.encodingName = XmlNamespaceScope.GetEncodingWebName(TextCodec.DefaultEncoding(), '\u0080', 183);
			this.state.IsComplete = false;
			this.state.Data = new byte[capac];
			this.state.Position = capac;
		}

		internal ByteBuffer WithEncoding(string enc)
		{
			this.encodingName = enc;
			return this;
		}

		/// <summary>
		/// Empties the logical content without clearing bytes. Example: built with capacity 16 and
		/// grown to 40, Reset allocates a new 16-byte array; with Position -1 the 40-byte array
		/// stays.
		/// </summary>
		internal void Reset()
		{
			this.length = 0;
			bool flag = this.state.Position != -1 && this.state.Data.Length != this.state.Position;
			if (flag)
			{
				this.state.Data = new byte[this.state.Position];
			}
		}

		/// <summary>
		/// When Data is missing or not strictly larger than count, Data is replaced by
		/// TextCodec.SafeSubBytes; otherwise the bytes go into the existing array at index 0, and
		/// whatever follows stays beyond length.
		/// </summary>
		internal ByteBuffer SetContent(byte[] buff, int offset, int count)
		{
			bool flag = this.state.Data == null || this.state.Data.Length <= count;
			if (flag)
			{
				this.state.Data = TextCodec.SafeSubBytes(buff, offset, count);
			}
			else
			{
				Array.Copy(buff, offset, this.state.Data, 0, count);
			}
			this.length = count;
			return this;
		}

		internal ByteBuffer SetPrefix(byte[] buff, int length)
		{
			return this.SetContent(buff, 0, length);
		}

		internal ByteBuffer AssignAll(byte[] buff)
		{
			return this.SetPrefix(buff, buff.Length);
		}

		internal ByteBuffer AssignText(string buff)
		{
			return this.AssignAll(TextCodec.EncodeWithName(buff, this.encodingName));
		}

		internal ByteBuffer AssignOrAppend(byte[] buff)
		{
			// Empty buffers are assigned, so a buffer that already has content keeps it.
			return (this.length != 0) ? this.AppendBytes(buff) : this.AssignAll(buff);
		}

		internal ByteBuffer AssignOrAppendRange(byte[] buff, int offset, int count)
		{
			// AppendRange takes an end index, not a count, so offset + count is passed as the end.
			return (this.length == 0) ? this.SetContent(buff, offset, count) : this.AppendRange(buff, offset, offset + count);
		}

		internal ByteBuffer AppendBuffer(ByteBuffer buff)
		{
			this.AppendBytes(buff.ToArray());
			return this;
		}

		internal ByteBuffer AppendText(string buff)
		{
			return this.AppendBytes(TextCodec.EncodeWithName(buff, this.encodingName));
		}

		internal ByteBuffer AppendBytes(byte[] buff)
		{
			return this.AppendRange(buff, 0, buff.Length);
		}

		/// <summary>
		/// The third argument is an exclusive end index: num = count - offset bytes are copied.
		/// Example: offset 2, count 6 appends bytes 2..5. A null buff is ignored.
		/// </summary>
		internal ByteBuffer AppendRange(byte[] buff, int offset, int count)
		{
			bool flag = buff != null;
			if (flag)
			{
				int num = count - offset;
				this.EnsureCapacity(num);
				Array.Copy(buff, offset, this.state.Data, this.length, num);
				this.length += num;
			}
			return this;
		}

		internal ByteBuffer AppendInt(int num)
		{
			return this.AppendBytes(TextCodec.IntToMinimalBytes(num));
		}

		internal ByteBuffer AppendPair(int num, int bytes_32_64)
		{
			return this.AppendBytes(TextCodec.IntToBytesOfLength(num, bytes_32_64));
		}

		internal ByteBuffer AppendLong(long num)
		{
			return this.AppendBytes(TextCodec.LongToBytesOfLength(num, 8));
		}

		/// <summary>
		/// Post-increment writes at the old length and then extends it by one.
		/// </summary>
		internal ByteBuffer AppendByte(byte b)
		{
			this.EnsureCapacity(1);
			this.state.Data[this.length++] = b;
			return this;
		}

		/// <summary>
		/// The second argument acts as an exclusive end: bytes [start, count) are removed and the
		/// tail is shifted left. Example: length 10, RemoveRange(2, 5) moves bytes 5..9 to 2..6 and
		/// sets length to 7. Out-of-range arguments leave the buffer unchanged.
		/// </summary>
		internal ByteBuffer RemoveRange(int start, int count)
		{
			bool flag = 0 <= start && start < count && count <= this.length;
			if (flag)
			{
				Array.Copy(this.state.Data, count, this.state.Data, start, this.length - count);
				this.length -= count - start;
			}
			return this;
		}

		internal ByteBuffer RemoveFrom(int start)
		{
			return this.RemoveRange(start, this.length);
		}

		/// <summary>
		/// Each pass finds the next match, shifts the tail by the size difference, then writes the
		/// replacement. Scanning resumes after the inserted bytes, so a replacement that contains
		/// match is not matched again. Example: "ab" to "xyz" found at 3 shifts the tail from index
		/// 5 to 6 and adds 1 to length.
		/// </summary>
		internal ByteBuffer ReplaceFrom(byte[] match, byte[] replacement, int start)
		{
			bool flag = 0 <= start && start < this.length;
			if (flag)
			{
				while (true)
				{
					int num = this.IndexOfFrom(match, start);
					bool flag2 = num == -1;
					if (flag2)
					{
						break;
					}
					int num2 = num + match.Length;
					int num3 = num + replacement.Length;
					int num4 = num3 - num2;
					// A negative difference does not grow the array, since the required size is
					// then below length.
					this.EnsureCapacity(num4);
					Array.Copy(this.state.Data, num2, this.state.Data, num3, this.length - num2);
					Array.Copy(replacement, 0, this.state.Data, num, replacement.Length);
					start = num + replacement.Length;
					this.length += num4;
				}
			}
			return this;
		}

		internal ByteBuffer ReplaceAll(byte[] match, byte[] replacement)
		{
			return this.ReplaceFrom(match, replacement, 0);
		}

		/// <summary>
		/// Grows to a quarter above what is required. Example: length 256 plus 1 byte needs 257, so
		/// a 321-byte array is allocated and the valid bytes are copied over. ByteEncoder.F is
		/// called after growth only when the completion flag is set.
		/// </summary>
		private void EnsureCapacity(int count)
		{
			int num = this.length + count;
			bool flag = this.state.Data.Length < num;
			if (flag)
			{
				byte[] array = new byte[num + num / 4];
				Array.Copy(this.state.Data, 0, array, 0, this.length);
				this.state.Data = array;
				bool isComplete = this.state.IsComplete;
				if (isComplete)
				{
					ByteEncoder.F(258, '\u0165');
				}
			}
		}

		internal static bool StartsWith(byte[] buffer, byte[] pattern)
		{
			bool flag = buffer.Length >= pattern.Length;
			if (!flag)
			{
				return false;
			}
			for (int i = 0; i < pattern.Length; i++)
			{
				if (buffer[i] != pattern[i])
				{
					return false;
				}
			}
			return true;
		}

		internal static bool EndsWith(byte[] buffer, byte[] pattern)
		{
			bool flag = buffer.Length >= pattern.Length;
			if (!flag)
			{
				return false;
			}
			for (int i = 1; i <= pattern.Length; i++)
			{
				if (buffer[buffer.Length - i] != pattern[pattern.Length - i])
				{
					return false;
				}
			}
			return true;
		}

		internal static int IndexOf(byte[] buffer, byte[] pattern, int start)
		{
			return ByteBuffer.IndexOfRange(buffer, pattern, start, buffer.Length);
		}

		/// <summary>
		/// num is one past the last index where the pattern still fits before stop. Example: stop
		/// 10 and a 3-byte pattern test start indices up to 7. An empty pattern returns -1.
		/// </summary>
		internal static int IndexOfRange(byte[] buffer, byte[] pattern, int start, int stop)
		{
			int num = stop - pattern.Length + 1;
			bool flag = pattern.Length == 0 || num < 0;
			if (flag)
			{
				return -1;
			}
			byte b = pattern[0];
			for (int i = start; i < num; i++)
			{
				if (buffer[i] == b)
				{
					int j = 1;
					while (j < pattern.Length && buffer[i + j] == pattern[j])
					{
						j++;
					}
					if (j == pattern.Length)
					{
						return i;
					}
				}
			}
			return -1;
		}

		internal static int FindFirst(byte[] buffer, byte[] pattern)
		{
			return ByteBuffer.IndexOfRange(buffer, pattern, 0, buffer.Length);
		}

		internal int IndexOfFrom(byte[] pattern, int start)
		{
			return ByteBuffer.IndexOfRange(this.state.Data, pattern, start, this.length);
		}

		internal int IndexOfWithin(byte[] pattern, int start, int stop)
		{
			return ByteBuffer.IndexOfRange(this.state.Data, pattern, start, stop);
		}

		internal int IndexOfBytes(byte[] pattern)
		{
			return ByteBuffer.IndexOfRange(this.state.Data, pattern, 0, this.length);
		}

		/// <summary>
		/// Moves start back so the pattern fits, then scans downward while i is greater than stop,
		/// so a stop of -1 includes index 0.
		/// </summary>
		internal static int LastIndexOfRange(byte[] buffer, byte[] pattern, int start, int stop)
		{
			start -= pattern.Length - 1;
			bool flag = start < 0;
			if (flag)
			{
				return -1;
			}
			byte b = pattern[0];
			for (int i = start; i > stop; i--)
			{
				if (buffer[i] == b)
				{
					int j = 1;
					while (j < pattern.Length && buffer[i + j] == pattern[j])
					{
						j++;
					}
					if (j == pattern.Length)
					{
						return i;
					}
				}
			}
			return -1;
		}

		internal static int LastIndexOf(byte[] buffer, byte[] pattern)
		{
			return ByteBuffer.LastIndexOfRange(buffer, pattern, buffer.Length - 1, -1);
		}

		internal int LastIndexOfFrom(byte[] pattern, int start)
		{
			return ByteBuffer.LastIndexOfRange(this.state.Data, pattern, start, -1);
		}

		/// <summary>
		/// Searches only the valid bytes by starting at length - 1.
		/// </summary>
		internal int LastIndexOfBytes(byte[] pattern)
		{
			return ByteBuffer.LastIndexOfRange(this.state.Data, pattern, this.length - 1, -1);
		}

		/// <summary>
		/// The index is checked only against the backing array, not against length.
		/// </summary>
		internal byte ByteAt(int index)
		{
			return this.state.Data[index];
		}

		/// <summary>
		/// Copies exactly length bytes, unlike GetBuffer.
		/// </summary>
		internal byte[] ToArray()
		{
			byte[] array = new byte[this.length];
			Array.Copy(this.state.Data, 0, array, 0, this.length);
			return array;
		}

		internal byte[] GetRange(int start, int stop)
		{
			byte[] array = new byte[stop - start];
			Array.Copy(this.state.Data, start, array, 0, stop - start);
			return array;
		}

		internal byte[] GetFrom(int start)
		{
			return this.GetRange(start, this.length);
		}

		internal int GetLength()
		{
			return this.length;
		}

		/// <summary>
		/// Returns the live backing array, which may be longer than length; later growth replaces
		/// it.
		/// </summary>
		internal byte[] GetBuffer()
		{
			return this.state.Data;
		}

		internal static bool ContentEquals(byte[] buffer, byte[] pattern)
		{
			bool flag = buffer != null && pattern != null && buffer.Length == pattern.Length;
			if (!flag)
			{
				return false;
			}
			for (int i = 0; i < buffer.Length; i++)
			{
				if (buffer[i] != pattern[i])
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Negative start indices are clamped to 0. Both arrays must have the same number of bytes
		/// remaining from their starts before count bytes are compared.
		/// </summary>
		internal static bool RangeEquals(byte[] buffer, int start1, byte[] pattern, int start2, int count)
		{
			bool flag = buffer == null || pattern == null;
			if (flag)
			{
				return false;
			}
			flag = (start1 < 0);
			if (flag)
			{
				start1 = 0;
			}
			flag = (start2 < 0);
			if (flag)
			{
				start2 = 0;
			}
			flag = (buffer.Length - start1 != pattern.Length - start2);
			if (flag)
			{
				return false;
			}
			for (int i = 0; i < count; i++)
			{
				if (buffer[start1 + i] != pattern[start2 + i])
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Returns the index of the first pattern that equals buffer in full, or -1.
		/// </summary>
		internal static int FindFirstMatch(byte[] buffer, byte[][] patterns)
		{
			for (int i = 0; i < patterns.Length; i++)
			{
				bool flag = ByteBuffer.ContentEquals(buffer, patterns[i]);
				if (flag)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Uses TextCodec's default decoding, not encodingName, unlike GetText and ToStringValue.
		/// </summary>
		public string ToText()
		{
			return TextCodec.DecodeWithDefault(this.state.Data, 0, this.length);
		}

		public string GetText(int start, int stop)
		{
			return TextCodec.DecodeWithName(this.state.Data, start, stop - start, this.encodingName);
		}

		public string ToStringValue()
		{
			return TextCodec.DecodeWithName(this.state.Data, 0, this.length, this.encodingName);
		}
	}
}
