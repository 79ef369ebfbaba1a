using System;

using MelmeTro;

namespace Asn1Codec
{
    /// <summary>
    /// packet data buffer
    /// </summary>
    internal class PacketBuffer
    { // eq. byte[]
        /// <summary>
        /// Shared between reading and writing. Writes copy in place into this array, and ToArray
        /// and GetBuffer can hand it out without copying, so callers may hold the same array.
        /// </summary>
        protected internal byte[] Buffer;
        /// <summary>
        /// Count of valid bytes. Writes append at ReadPosition and add to this count, so it only
        /// stays accurate while ReadPosition sits at the end of the data when writing.
        /// </summary>
        protected internal int WrittenLength;    // data area, WrittenLength == Buffer.Length when Buffer is "full"

        protected internal BlockAccessor Codec;  // endian reader/writer
        /// <summary>
        /// Also serves as the write cursor: every Write method stores at this index and advances
        /// it. After writing into a fresh buffer it equals WrittenLength, so ResetReadPosition is
        /// needed before reading back.
        /// </summary>
        protected internal int ReadPosition;    // read position

        internal PacketBuffer()
        {
            // Starts on the shared empty array; the first write grows it through EnsureCapacity.
            Buffer = EmptyByteArrays.bcg;  // blank array for lazy allocation
            WrittenLength = 0;
            // A virtual call from the constructor, so an override runs before any subclass
            // constructor body; it must not depend on subclass state.
            Codec = CreateCodec();   // default deserializer
        }

        /// <param name="data">byte array to wrap, data area is the
        /// whole array</param>
        internal PacketBuffer(byte[] data) : this(data, 0, data.Length)
        {
        }

        /// <param name="data">byte array to use</param>
        /// <param name="offset">byte offset to slice from</param>
        /// <param name="length">byte length to slice</param>
        internal PacketBuffer(byte[] data, int offset, int length) : this()
        {
            // May keep the caller's array itself rather than a copy (see SetBufferRange).
            SetBufferRange(data, offset, length);
        }

        /// <param name="capacity">initial size</param>
        internal PacketBuffer(int capacity) : this(new byte[capacity])
        {
            // The chained constructor sets WrittenLength to capacity. Resetting it makes the
            // buffer empty with room preallocated, e.g. capacity 64 gives Buffer.Length 64 and
            // WrittenLength 0.
            WrittenLength = 0;
        }

        /// <summary>
        /// Endian helper
        /// </summary>
        protected internal virtual BlockAccessor CreateCodec()
        {
            Object obj = new PrimaryBlockAccessor();
            return (BlockAccessor)obj;
        }

        /// <summary>
        /// Set buffer
        /// </summary>
        public void SetBuffer(byte[] data)
        {
            // Keeps a reference, not a copy, so later writes through this buffer change the
            // caller's array. ReadPosition is left unchanged.
            Buffer = data;
            WrittenLength = data.Length;
        }

        /// <summary>
        /// Set buffer to a copied slice of a byte array
        /// </summary>
        /// <param name="data">byte array to use</param>
        /// <param name="offset">byte offset to slice from</param>
        /// <param name="length">byte length to slice</param>
        public void SetBufferRange(byte[] data, int offset, int length)
        {
            // A slice covering the whole array is shared; any other slice gets its own copy, so
            // WrittenLength always equals Buffer.Length afterwards.
            if (offset == 0 && data.Length == length)
            { // fast case
                SetBuffer(data);
            }
            else
            { // slow case
                SetBuffer(PemEncodingHelper.CopyRange(data, offset, length));
            }
        }

        /// <summary>
        /// Set a byte
        /// </summary>
        public void SetByteAt(int index, byte value)
        {
            Buffer[index] = value;
        }

        public byte GetByteAt(int index)
        {
            return Buffer[index];
        }

        /// <summary>
        /// Write a 2 byte number.
        /// </summary>
        public void SetInt16At(int offset, long value)
        {
            // Absolute write: no capacity check, and neither WrittenLength nor ReadPosition
            // changes, so the offset must already lie inside Buffer.
            Codec.WriteBlock(value, Buffer, offset, 2);
        }

        /// <summary>
        /// Read a 2 byte number.
        /// </summary>
        public int GetInt16At(int offset)
        {
            // The cast through short sign-extends, e.g. stored bytes giving 0xFFFF read back as
            // -1, not 65535.
            Object obj = (int)(short)Codec.ReadBlock(Buffer, offset, 2);
            return (int)obj;
        }

        /// <summary>
        /// Write a 4 byte number.
        /// </summary>
        public void SetInt32At(int offset, long value)
        {
            Codec.WriteBlock(value, Buffer, offset, 4);
        }

        /// <summary>
        /// Read a 4 byte number.
        /// </summary>
        public int GetInt32At(int offset)
        {
            // Absolute read with no EnsureReadable check against WrittenLength.
            Object obj = (int)Codec.ReadBlock(Buffer, offset, 4);
            return (int)obj;
        }

        /// <summary>
        /// Write a 3 byte number.
        /// </summary>
        public void SetInt24At(int offset, int value)
        {
            Codec.WriteBlock(value, Buffer, offset, 3);
        }

        /// <summary>
        /// Read a 3 byte number.
        /// </summary>
        public int GetInt24At(int offset)
        {
            return (int)Codec.ReadBlock(Buffer, offset, 3);
        }

        /// <summary>
        /// Write a 8 byte number.
        /// </summary>
        public void SetInt64At(int offset, long value)
        {
            Codec.WriteBlock(value, Buffer, offset, 8);
        }

        /// <summary>
        /// Read a 8 byte number.
        /// </summary>
        /// <returns>8 byte value from serializer</returns>
        public long GetInt64At(int offset)
        {
            return Codec.ReadBlock(Buffer, offset, 8);
        }

        /// <summary>
        /// Write an array of bytes at an offset.
        /// </summary>
        public void SetBytesAt(int offset, byte[] data)
        {
            CopyBytesAt(offset, data, 0, data.Length);
        }

        /// <summary>
        /// Write part of an array of bytes at an offset.
        /// </summary>
        public void CopyBytesAt(int offset, byte[] data, int dataOffset, int length)
        {
            // Overwrites in place without growing the buffer or changing WrittenLength.
            Clock.c(data, dataOffset, Buffer, offset, length);
        }

        /// <summary>
        /// Returns a partial copy of this buffer.
        /// </summary>
        public byte[] SliceBytes(int offset, int length)
        {
            return PemEncodingHelper.CopyRange(Buffer, offset, length);
        }

        /// <summary>
        /// Returns the number of bytes this buffer holds.
        /// </summary>
        public virtual int GetWrittenLength()
        {
            return WrittenLength;
        }

        /// <summary>
        /// 
        /// Arguments:
        /// 
        /// offset - Buffer offset
        /// length - number of bytes from offset to copy
        /// </summary>
        public virtual void CopyTo(int offset, int length, byte[] destination, int destinationOffset)
        {
            length = MelmeTro.help.odata.pg_apiformathtml_rst.MinimumOf(WrittenLength - offset, length, 249, '\u00C5');
            length = MelmeTro.help.odata.pg_apiformathtml_rst.MinimumOf(destination.Length - destinationOffset, length, 27, '\'');
            Clock.c(Buffer, offset, destination, destinationOffset, length);
        }

        /// <summary>
        /// Returns the read position.
        /// </summary>
        public int GetReadPosition()
        {
            return ReadPosition;
        }

        /// <summary>
        /// Sets the read position.
        /// </summary>
        public void SetReadPosition(int position)
        {
            ReadPosition = position;
        }

        /// <summary>
        /// Resets the read and write indices to 0.
        /// </summary>
        public void Reset()
        {
            Buffer = EmptyByteArrays.bcg;
            // Drops the backing array rather than clearing it, so arrays handed out earlier by
            // GetBuffer or ToArray keep their contents.
            ReadPosition = WrittenLength = 0;
        }

        /// <summary>
        /// reset read index
        /// </summary>
        public void ResetReadPosition()
        {
            ReadPosition = 0;
        }

        /// <summary>
        /// Returns the number of readable bytes.
        /// </summary>
        public int GetRemaining()
        {
            // Because writes also advance ReadPosition, this is 0 right after appending to a fresh
            // buffer.
            int remaining = GetWrittenLength() - GetReadPosition();
            return remaining;
        }

        /// <summary>
        /// Returns the backing raw byte array
        /// </summary>
        public virtual byte[] ToArray()
        {
            object obj;
            // Returns the backing array itself when it is exactly full, otherwise a trimmed copy.
            // Callers must not assume they get a private array.
            if (WrittenLength == Buffer.Length)
            { // implies total length == byte[] length
                obj = Buffer;
            }
            else
            {
                obj = PemEncodingHelper.CopyRange(Buffer, 0, WrittenLength);
            }
            return (byte[])obj;
        }

        /// <summary>
        /// Returns the backing raw byte array, could be longer than write size
        /// </summary>
        public byte[] GetBuffer()
        {
            return Buffer;
        }

        /// <summary>
        /// Returns a copy the backing raw byte array starting at an offset
        /// </summary>
        public byte[] GetBytesFrom(int offset)
        {
            return PemEncodingHelper.CopyRange(Buffer, offset, WrittenLength - offset);
        }

        /// <summary>
        /// Ensures the destination has enough space for incrementAmt bytes
        /// </summary>
        protected internal void EnsureCapacity(int incrementAmt)
        {
            // Measured from ReadPosition, not WrittenLength, because that is where the next write
            // lands. Growth is exact: 10 bytes with ReadPosition 8 and incrementAmt 5 grows to 13.
            int missing = ReadPosition + incrementAmt - Buffer.Length;
            if (missing > 0)
            {
                Object obj = new byte[Buffer.Length + missing];
                // Only bytes before ReadPosition survive growth; any bytes past it in the old
                // array are not carried over.
                Clock.c(Buffer, 0, (byte[])obj, 0, ReadPosition);
                Buffer = (byte[])obj;
            }
        }

        /// <summary>
        /// Write buffer to the end of the packet buffer
        /// </summary>
        public void WriteBytes(byte[] data)
        {
            WriteBytesRange(data, 0, data.Length);
        }

        /// <summary>
        /// Write buffer to the end of the packet buffer
        /// </summary>
        /// <param name="data">source byte array</param>
        /// <param name="offset">byte offset in buffer to copy from</param>
        /// <param name="length">Number of byte to copy</param>
        public void WriteBytesRange(byte[] data, int offset, int length)
        {
            EnsureCapacity(length);
            Clock.c(data, offset, Buffer, ReadPosition, length);
            ReadPosition += length;
            WrittenLength += length;
        }

        /// <summary>
        /// Write null-terminated string to the packet buffer
        /// </summary>
        public void WriteCString(string text)
        {
            byte[] bytes = PemEncodingHelper.EncodeDefault(text);
            int count = 0;
            // Writes the encoded text up to its first zero byte and then one zero, so anything
            // after an embedded zero is not written and the string always ends in a zero.
            while (count < bytes.Length && bytes[count] != 0)
            {
                count++;
            }
            WriteBytesRange(bytes, 0, count);
            WriteByteValue(0);
        }

        /// <summary>
        /// Write 1 byte boolean to the packet buffer
        /// 0 meaning false and 1 meaning true.
        /// </summary>
        public void WriteBool(bool value)
        {
            WriteByte(value ? (byte)1 : (byte)0);
        }

        /// <summary>
        /// Writes a 1 byte <code>int</code> to the packet buffer
        /// </summary>
        public void WriteByteValue(int value)
        {
            WriteByte((byte)value);
        }

        /// <summary>
        /// Writes a byte to the packet buffer
        /// </summary>
        public void WriteByte(byte value)
        {
            EnsureCapacity(1);
            byte[] buffer = Buffer;
            int index;
            // Captures the old index before advancing, so the byte lands at the previous
            // ReadPosition.
            ReadPosition = (index = ReadPosition) + 1;
            buffer[index] = value;
            WrittenLength++;
        }

        /// <summary>
        /// Writes a 2 byte int to the packet buffer
        /// </summary>
        public void WriteInt16(int value)
        {
            // The codec receives a long and a byte width; values wider than the width depend on
            // how the codec truncates them.
            WriteNumber((long)value, 2);
        }

        /// <summary>
        /// Writes a short to the packet buffer
        /// </summary>
        public void WriteShort(short value)
        {
            WriteNumber((long)value, 2);
        }

        public void WriteInt16Wide(long value)
        {
            WriteNumber(value, 2);
        }

        /// <summary>
        /// write 3 byte integer to the packet buffer
        /// </summary>
        public void WriteInt24(int value)
        {
            WriteNumber((long)value, 3);
        }

        /// <summary>
        /// write 4 byte integer to the packet buffer
        /// </summary>
        public void WriteInt32(int value)
        {
            WriteNumber((long)value, 4);
        }

        /// <summary>
        /// write 4 byte long to the packet buffer
        /// </summary>
        public void WriteInt32Wide(long value)
        {
            WriteNumber(value, 4);
        }

        /// <summary>
        /// write 8 byte long to the packet buffer
        /// </summary>
        public void WriteInt64(long value)
        {
            WriteNumber(value, 8);
        }

        /// <summary>
        /// Write a `long` of the given byte size to the buffer
        /// </summary>
        private void WriteNumber(long value, int size)
        {
            EnsureCapacity(size);
            Codec.WriteBlock(value, Buffer, ReadPosition, size);
            ReadPosition += size;
            WrittenLength += size;
        }

        /// <summary>
        /// Write string to the packet buffer
        /// </summary>
        public void WriteStringSegment(string text, int start, int length)
        {
            WriteLengthPrefixed(PemEncodingHelper.EncodeDefault(ByteConverter.Substring(text, start, length)));
        }

        /// <summary>
        /// Write string to the packet buffer
        /// </summary>
        public void WriteStringPair(string text, string encoding)
        {
            WriteLengthPrefixed(PemEncodingHelper.EncodeWithCharset(text, encoding));
        }

        /// <summary>
        /// Write string to the packet buffer
        /// </summary>
        public void WriteString(string text)
        {
            WriteLengthPrefixed(PemEncodingHelper.EncodeDefault(text));
        }

        /// <summary>
        /// Write length-prefixed bytes
        /// </summary>
        public virtual void WriteLengthPrefixed(byte[] data)
        {
            WriteLengthPrefixedRange(data, 0, data.Length);
        }

        /// <summary>
        /// Write a 4 byte length followed by the bytes
        /// </summary>
        /// <param name="data">data to be set</param>
        /// <param name="offset">byte offset to begin reading from</param>
        /// <param name="length">byte length to read</param>
        public void WriteLengthPrefixedRange(byte[] data, int offset, int length)
        {
            // Reserves prefix plus payload up front so the two writes that follow grow the array
            // at most once.
            EnsureCapacity(length + 4);
            // The length is written as a 4 byte number through the codec's byte order, ahead of
            // the payload.
            WriteInt32(length);
            WriteBytesRange(data, offset, length);
        }

        /// <summary>
        /// Append count bytes filled by CryptoHelper3.FillRandomSegment
        /// </summary>
        public void WriteZeros(int count)
        {
            EnsureCapacity(count);
            CryptoHelper3.FillRandomSegment(Buffer, ReadPosition, count);
            ReadPosition += count;
            WrittenLength += count;
        }

        /// <summary>
        /// Ensure there's a certain number of bytes left to read
        /// </summary>
        protected internal void EnsureReadable(int count)
        {
            // Guards the sequential readers against running past the written data. The absolute
            // Get...At readers do not call it.
            if (ReadPosition + count > WrittenLength)
            {
                throw new MimeCodecException(0, "Packet too short.");
            }
        }

        /// <summary>
        /// Reads bytes from data into a destination byte array.
        /// 
        /// Returns the number of bytes copied
        /// </summary>
        public int ReadInto(byte[] destination, int offset, int length)
        {
            length = MelmeTro.help.odata.pg_apiformathtml_rst.MinimumOf(WrittenLength - ReadPosition, length, 805, '\u0319');
            Clock.c(Buffer, ReadPosition, destination, offset, length);
            ReadPosition += length;
            return length;
        }

        /// <summary>
        /// Reads count bytes; throws if fewer are left to read
        /// </summary>
        public byte[] ReadBytes(int count)
        {
            // Throws before any bytes are consumed, so ReadPosition stays unchanged when too few
            // bytes remain.
            EnsureReadable(count);
            object obj = new byte[count];
            ReadInto((byte[])obj, 0, count);
            return (byte[])obj;
        }

        /// <summary>
        /// Returns every remaining byte of the underlying data
        /// </summary>
        public byte[] ReadRemaining()
        {
            // Returns an empty array when nothing is left.
            object obj = ReadBytes(WrittenLength - ReadPosition);
            return (byte[])obj;
        }

        /// <summary>
        /// Reads a null-terminated string
        /// </summary>
        public string ReadCString()
        {
            int index = 0;
            index = ReadPosition;
            // Scans only the written data; when no zero is found before WrittenLength this throws.
            while (index < WrittenLength && Buffer[index] != 0)
            {
                index++;
            }
            if (index >= WrittenLength)
            {
                Object message = "Could not find null terminator for string.";
                throw new MimeCodecException(0, (string)message);
            }
            Object obj = PemEncodingHelper.DecodeRangeDefault(Buffer, ReadPosition, index - ReadPosition);
            // Moves past the terminator.
            ReadPosition = index + 1;
            return (string)obj;
        }

        /// <summary>
        /// Read a 1 byte <code>boolean</code> from the packet buffer
        /// 0 meaning false and 1 meaning true.
        /// </summary>
        public bool ReadBool()
        {
            // Any nonzero byte reads as true, not just 1.
            bool value = !(ReadByte() == 0);
            return value;
        }

        /// <summary>
        /// reads a 1 byte <code>int</code>.
        /// </summary>
        public byte ReadByte()
        {
            EnsureReadable(1);
            byte[] buffer = Buffer;
            int index;
            ReadPosition = (index = ReadPosition) + 1;
            return buffer[index];
        }

        /// <summary>
        /// reads a number of the given byte size.
        /// </summary>
        public long ReadInteger(int size)
        {
            EnsureReadable(size);
            long value = Codec.ReadBlock(Buffer, ReadPosition, size);
            ReadPosition += size;
            return value;
        }

        /// <summary>
        /// Wire DataType for Int16
        /// </summary>
        public short ReadInt16()
        {
            // Truncates to 16 bits, so the sign comes from the top bit of the 2 stored bytes.
            Object obj = (short)ReadInteger(2);
            return (short)obj;
        }

        /// <summary>
        /// Wire DataType for Int24
        /// </summary>
        public int ReadInt24()
        {
            return (int)ReadInteger(3);
        }

        /// <summary>
        /// Wire DataType for Int32
        /// </summary>
        public int ReadInt32()
        {
            return (int)ReadInteger(4);
        }

        /// <summary>
        /// Wire DataType for Int64
        /// </summary>
        public long ReadInt64()
        {
            return ReadInteger(8);
        }

        /// <summary>
        /// Reads a length-prefixed string in the given encoding
        /// </summary>
        public string ReadEncodedString(string encoding)
        {
            return (string)PemEncodingHelper.DecodeWithCharsetStrict(ReadLengthPrefixedBytes(), encoding);
        }

        /// <summary>
        /// Length-prefixed string in the default encoding
        /// </summary>
        public string ReadDefaultString()
        {
            return (string)PemEncodingHelper.DecodeDefault((byte[])ReadLengthPrefixedBytes());
        }

        /// <summary>
        /// Reads a 4 byte length followed by that many bytes
        /// </summary>
        public virtual byte[] ReadLengthPrefixedBytes()
        {
            // A negative prefix is not rejected here. It reaches EnsureReadable, passes that
            // check, and then fails when the array is allocated.
            Object obj = ReadBytes(ReadInt32());
            return (byte[])obj;
        }

        /// <summary>
        /// Reads a 4 byte bit count followed by the bytes holding those bits
        /// </summary>
        public virtual byte[] ReadBitField()
        {
            // Rounds the bit count up to whole bytes: 9 bits reads 2 bytes, 16 bits reads 2 bytes,
            // 0 bits reads none.
            Object obj = ReadBytes((ReadInt32() + 7) / 8);
            return (byte[])obj;
        }
    }
}
