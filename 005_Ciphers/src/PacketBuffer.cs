/*
 * A growable byte buffer for building and parsing packets, with one cursor, Position, shared by
 * reads and writes. Writes call EnsureCapacity, store at Position and advance both Position and
 * Limit. Reads first check against Limit and then advance only Position. Multi-byte integers go
 * through the Converter that the constructor gets from the virtual CreateConverter, so a subclass
 * chooses the byte layout. Length-prefixed blocks store a 4-byte count before their bytes.
 */
namespace Ciphers
{
	using System;

	internal class PacketBuffer
	{
		/// <summary>
		/// Limit counts the valid bytes, which can be fewer than Buffer.Length after a capacity
		/// constructor or growth.
		/// </summary>
		protected internal byte[] Buffer = Asn1Codec.SessionBase.EmptyBytes;

		protected internal int Limit = 0;

		protected internal Int64CodecBase Converter = null;

		/// <summary>
		/// A read after writing needs Rewind or SetPosition first, because writes leave Position at
		/// the end of the data.
		/// </summary>
		protected internal int Position = 0;

		internal PacketBuffer()
		{
			Converter = CreateConverter();
		}

		internal PacketBuffer(byte[] data, int offset, int count) : this()
		{
			this.AssignSegment(data, offset, count);
		}

		internal PacketBuffer(byte[] data) : this(data, 0, data.Length)
		{
		}

		internal PacketBuffer(int capacity) : this(new byte[capacity])
		{
			// SetBuffer set Limit to the capacity, so it is reset here: with capacity 16 the
			// buffer counts as empty but takes 16 bytes of writes without growing.
			Limit = 0;
		}

		protected internal virtual Int64CodecBase CreateConverter()
		{
			Int64CodecBase converter = new Int64Codec();
			return converter;
		}

		public void SetBuffer(byte[] data)
		{
			this.Buffer = data;
			Limit = data.Length;
		}

		/// <summary>
		/// A whole array is used directly, with no copy. A partial range is replaced by the result
		/// of CopyRange. Position is left unchanged in both cases.
		/// </summary>
		public void AssignSegment(byte[] data, int offset, int count)
		{
			bool isPartial = offset != 0 || !(count == data.Length);
			if (!isPartial)
			{
				this.SetBuffer(data);
			}
			else
			{
				this.SetBuffer(Asn1Codec.PemEncodingHelper.CopyRange(data, offset, count));
			}
		}

		public void SetByte(int index, byte value)
		{
			this.Buffer[index] = value;
		}

		public byte GetByte(int index)
		{
			byte value = this.Buffer[index];
			return value;
		}

		/// <summary>
		/// Indexed setters and getters use absolute offsets, ignore Limit and never move Position.
		/// </summary>
		public void SetInt16(int index, long value)
		{
			Converter.WriteInt64(value, this.Buffer, index, 2);
		}

		public int GetInt16(int index)
		{
			// The cast to short sign-extends, so a converter result of 65535 is returned as -1.
			int value = (short)Converter.ReadInt64(this.Buffer, index, 2);
			return value;
		}

		public void SetInt32(int index, long value)
		{
			Converter.WriteInt64(value, this.Buffer, index, 4);
		}

		public int GetInt32(int index)
		{
			int value = (int)Converter.ReadInt64(this.Buffer, index, 4);
			return value;
		}

		public void SetInt24(int index, int value)
		{
			Converter.WriteInt64(value, this.Buffer, index, 3);
		}

		public int GetInt24(int index)
		{
			int value = (int)Converter.ReadInt64(this.Buffer, index, 3);
			return value;
		}

		public void SetInt64(int index, long value)
		{
			Converter.WriteInt64(value, this.Buffer, index, 8);
		}

		public long GetInt64(int index)
		{
			long value = Converter.ReadInt64(this.Buffer, index, 8);
			return value;
		}

		public void SetSegment(int index, byte[] data)
		{
			CopyIn(index, data, 0, data.Length);
		}

		public void CopyIn(int index, byte[] data, int offset, int count)
		{
			ArrayUtil.m(data, offset, this.Buffer, index, count);
		}

		public byte[] GetSegment(int index, int count)
		{
			byte[] segment = Asn1Codec.PemEncodingHelper.CopyRange(this.Buffer, index, count);
			return segment;
		}

		public virtual int Length()
		{
			int length = Limit;
			return length;
		}

		/// <summary>
		/// The count is first limited to the bytes left before Limit, then to the room left in
		/// destination after destinationOffset.
		/// </summary>
		public virtual void CopyOut(int index, int count, byte[] destination, int destinationOffset)
		{
			count = SpecialFolderEntry.Minimum(Limit - index, count, 860, 843);
			count = SpecialFolderEntry.Minimum(destination.Length - destinationOffset, count, 56, 47);
			ArrayUtil.m(this.Buffer, index, destination, destinationOffset, count);
		}

		public int GetPosition()
		{
			int position = Position;
			return position;
		}

		public void SetPosition(int position)
		{
			Position = position;
		}

		public void Reset()
		{
			// Reset drops the reference to the old array instead of clearing it.
			this.Buffer = Asn1Codec.SessionBase.EmptyBytes;
			Position = Limit = 0;
		}

		public void Rewind()
		{
			Position = 0;
		}

		public int Remaining()
		{
			// Length is virtual, so an override also changes what Remaining reports.
			int remaining = Length() - this.GetPosition();
			return remaining;
		}

		/// <summary>
		/// When Limit equals the array length, the backing array itself is returned, so changes
		/// made by the caller show up in the buffer. Otherwise only the first Limit bytes are
		/// copied.
		/// </summary>
		public virtual byte[] ToArray()
		{
			byte[] result;
			bool isPartial = !(Limit == this.Buffer.Length);
			if (!isPartial)
			{
				result = this.Buffer;
			}
			else
			{
				result = Asn1Codec.PemEncodingHelper.CopyRange(this.Buffer, 0, Limit);
			}

			return result;
		}

		public byte[] GetBuffer()
		{
			byte[] buffer = this.Buffer;
			return buffer;
		}

		public byte[] ToArrayFrom(int index)
		{
			byte[] result = Asn1Codec.PemEncodingHelper.CopyRange(this.Buffer, index, Limit - index);
			return result;
		}

		/// <summary>
		/// The array grows to exactly Position + count, and only the bytes before Position are
		/// carried over. For example, with length 10, Position 8 and count 5, the shortfall is 3
		/// and the new length is 13.
		/// </summary>
		protected internal void EnsureCapacity(int count)
		{
			int shortfall = Position + count - this.Buffer.Length;
			bool fits = shortfall <= 0;
			if (!fits)
			{
				byte[] enlarged = new byte[this.Buffer.Length + shortfall];
				ArrayUtil.m(this.Buffer, 0, enlarged, 0, Position);
				this.Buffer = enlarged;
			}
		}

		public void WriteBytes(byte[] data)
		{
			WriteBytesRange(data, 0, data.Length);
		}

		/// <summary>
		/// Limit grows by count as well as Position, which treats every write as appending at the
		/// end of the data.
		/// </summary>
		public void WriteBytesRange(byte[] data, int offset, int count)
		{
			this.EnsureCapacity(count);
			ArrayUtil.m(data, offset, this.Buffer, Position, count);
			Position += count;
			Limit += count;
		}

		public void WriteCString(string text)
		{
			byte[] bytes = EncodingUtilities.EncodeUtf8(text);
			int length = 0;
			// The string is cut before the first zero byte; one zero ends the string.
			while (length < bytes.Length && bytes[length] != 0)
			{
				length++;
			}

			WriteBytesRange(bytes, 0, length);
			WriteByte(0);
		}

		public void WriteBool(bool value)
		{
			// true is stored as 1 and false as 0, and ReadBool takes any nonzero byte as true.
			AppendByte((byte)(value ? 1 : 0));
		}

		public void WriteByte(int value)
		{
			AppendByte((byte)value);
		}

		public void AppendByte(byte value)
		{
			this.EnsureCapacity(1);
			this.Buffer[Position++] = value;
			Limit++;
		}

		public void WriteUInt16(int value)
		{
			this.WriteNumber((long)value, 2);
		}

		public void WriteInt16(short value)
		{
			this.WriteNumber((long)value, 2);
		}

		public void WriteInt16Long(long value)
		{
			this.WriteNumber(value, 2);
		}

		public void WriteInt24(int value)
		{
			this.WriteNumber((long)value, 3);
		}

		public void WriteInt32(int value)
		{
			this.WriteNumber((long)value, 4);
		}

		public void WriteInt32Long(long value)
		{
			this.WriteNumber(value, 4);
		}

		public void WriteInt64(long value)
		{
			this.WriteNumber(value, 8);
		}

		/// <summary>
		/// With Position 5, WriteInt32 fills bytes 5 to 8 and leaves Position at 9.
		/// </summary>
		private void WriteNumber(long value, int size)
		{
			this.EnsureCapacity(size);
			Converter.WriteInt64(value, this.Buffer, Position, size);
			Position += size;
			Limit += size;
		}

		public void WriteStringRange(string text, int start, int length)
		{
			WriteBlock(EncodingUtilities.EncodeUtf8(ByteConverter.Substring(text, start, length)));
		}

		public void WriteEncodedString(string text, string charset)
		{
			WriteBlock(Asn1Codec.PemEncodingHelper.EncodeWithCharset(text, charset));
		}

		public void WriteString(string text)
		{
			WriteBlock(EncodingUtilities.EncodeUtf8(text));
		}

		public virtual void WriteBlock(byte[] data)
		{
			WriteBlockRange(data, 0, data.Length);
		}

		public void WriteBlockRange(byte[] data, int offset, int count)
		{
			// Growing for count + 4 up front covers both the 4-byte prefix and the data in one
			// resize. For example, a 3-byte block takes 7 bytes, and ReadBlock reads it back.
			this.EnsureCapacity(count + 4);
			WriteInt32(count);
			WriteBytesRange(data, offset, count);
		}

		public void WriteZeros(int count)
		{
			this.EnsureCapacity(count);
			CryptoBridge.FillRandomBytesRange(this.Buffer, Position, count);
			Position += count;
			Limit += count;
		}

		protected internal void CheckAvailable(int count)
		{
			// Throws CodecException when fewer than count bytes lie between Position and Limit.
			bool available = Position + count <= Limit;
			if (!available)
			{
				throw new CodecException(0, "Packet too short.");
			}
		}

		/// <summary>
		/// Unlike ReadBytesOf, a short buffer does not throw here: count is cut to the bytes
		/// remaining, and the number actually copied is returned.
		/// </summary>
		public int ReadBytes(byte[] destination, int offset, int count)
		{
			count = SpecialFolderEntry.Minimum(Limit - Position, count, 564, 547);
			ArrayUtil.m(this.Buffer, Position, destination, offset, count);
			Position += count;
			return count;
		}

		public byte[] ReadBytesOf(int count)
		{
			// Checking first means the result is either full length or an exception, never a
			// partial array.
			CheckAvailable(count);
			byte[] result = new byte[count];
			ReadBytes(result, 0, count);
			return result;
		}

		public byte[] ReadRemaining()
		{
			byte[] result = ReadBytesOf(Limit - Position);
			return result;
		}

		public string ReadCString()
		{
			int end = Position;
			while (end < Limit && this.Buffer[end] != 0)
			{
				end++;
			}

			// If no zero byte is found before Limit, end equals Limit and this check throws.
			bool found = end < Limit;
			if (!found)
			{
				throw new CodecException(0, "Could not find null terminator for string.");
			}

			string text = Asn1Codec.PemEncodingHelper.DecodeRangeDefault(this.Buffer, Position, end - Position);
			// The + 1 skips the terminator. For example, bytes 'a', 'b', 0 starting at Position 0
			// give "ab" and leave Position at 3.
			Position = end + 1;
			return text;
		}

		public bool ReadBool()
		{
			bool value = !(this.ReadByte() == 0);
			return value;
		}

		public byte ReadByte()
		{
			CheckAvailable(1);
			byte value = this.Buffer[Position++];
			return value;
		}

		public long ReadInteger(int size)
		{
			// Position moves only after the whole value has been decoded.
			CheckAvailable(size);
			long value = Converter.ReadInt64(this.Buffer, Position, size);
			Position += size;
			return value;
		}

		public short ReadInt16()
		{
			short value = (short)ReadInteger(2);
			return value;
		}

		public int ReadInt24()
		{
			int value = (int)ReadInteger(3);
			return value;
		}

		public int ReadInt32()
		{
			int value = (int)ReadInteger(4);
			return value;
		}

		public long ReadInt64()
		{
			long value = ReadInteger(8);
			return value;
		}

		public string ReadEncodedString(string charset)
		{
			string text = Asn1Codec.PemEncodingHelper.DecodeWithCharsetStrict(ReadBlock(), charset);
			return text;
		}

		public string ReadDefaultString()
		{
			string text = Asn1Codec.PemEncodingHelper.DecodeDefault(ReadBlock());
			return text;
		}

		public virtual byte[] ReadBlock()
		{
			byte[] block = ReadBytesOf(ReadInt32());
			return block;
		}

		public virtual byte[] ReadBits()
		{
			// The prefix counts bits, which are rounded up to whole bytes, so 9 bits read (9 + 7)
			// / 8 = 2 bytes.
			byte[] bits = ReadBytesOf((ReadInt32() + 7) / 8);
			return bits;
		}
	}
}
