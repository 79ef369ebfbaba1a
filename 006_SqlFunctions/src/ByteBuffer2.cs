namespace SqlFunctions {
    using System;
    using System.Text;

    /// <summary>
    /// Buffer for reading and writing binary packet fields.
    /// </summary>
    class ByteBuffer2
    {
        /// <summary>
        /// Buffer can be larger than Length; only the first Length bytes hold data.
        /// </summary>
        protected internal byte[] Buffer = SessionBase.EmptyBytes;
        protected internal int Length = 0;
        protected internal ByteCodec Codec = null;

        protected internal int Position = 0;

        internal ByteBuffer2()
        {
            Codec = CreateCodec();
        }

        internal ByteBuffer2(byte[] buff, int offset, int len) : this()
        {
            Assign(buff, offset, len);
        }

        /// <summary>
        /// A null array throws here because its Length is read.
        /// </summary>
        internal ByteBuffer2(byte[] buff) : this(buff, 0, buff.Length)
        {
        }

        /// <summary>
        /// Creates a new packet that is able to hold the specified number of bytes.
        /// </summary>
        internal ByteBuffer2(int sz) : this(new byte[sz])
        {
            // Only capacity is reserved; the buffer counts as empty.
            Length = 0;
        }

        /// <summary>
        /// Subclass instance factory.
        /// </summary>
        protected internal virtual ByteCodec CreateCodec()
        {
            // Big-endian is the default; subclasses override this to change the byte order.
            return new BigEndianCodec();
        }

        /// <summary>
        /// Sets the buffer to the supplied byte array.
        /// </summary>
        public void SetBuffer(byte[] buff)
        {
            // The array is used directly, not copied, so later writes to it are seen by the
            // caller.
            Buffer = buff;
            Length = buff.Length;
        }

        public void Assign(byte[] buff, int offset, int len)
        {
            // A full-range request keeps the caller's array; any other range is copied.
            if (offset == 0 && len == buff.Length)
            {
                SetBuffer(buff);
            }
            else
            {
                SetBuffer(ByteUtils.Copy(buff, offset, len));
            }
        }

        /// <summary>
        /// Returns the byte at the specified position in the array.
        /// </summary>
        public byte GetByteAt(int i)
        {
            byte ret = Buffer[i];
            return ret;
        }

        /// <summary>
        /// Copies the short supplied to the specified offset.
        /// </summary>
        public void WriteInt16At(int i, long b)
        {
            Codec.WriteValue(b, Buffer, i, 2);
        }

        /// <summary>
        /// Retrieves a short from the array at the specified position.
        /// </summary>
        public int ReadInt16At(int i)
        {
            int ret = (short)Codec.ReadValue(Buffer, i, 2);
            return ret;
        }

        public void WriteInt32At(int i, long b)
        {
            Codec.WriteValue(b, Buffer, i, 4);
        }

        public void WriteInt24At(int i, int b)
        {
            Codec.WriteValue(b, Buffer, i, 3);
        }

        public int ReadInt24At(int i)
        {
            int ret = (int)Codec.ReadValue(Buffer, i, 3);
            return ret;
        }

        /// <summary>
        /// Returns a copy of the specified chunk of the array in the packet.
        /// </summary>
        public byte[] Slice(int offset, int len)
        {
            byte[] ret = ByteUtils.Copy(Buffer, offset, len);
            return ret;
        }

        /// <summary>
        /// Returns the length of the data in the buffer.
        /// </summary>
        public virtual int GetLength()
        {
            int ret = Length;
            return ret;
        }

        /// <summary>
        /// Copies the contents of the packet to the supplied array, starting at the specified source index.
        /// </summary>
        public virtual void CopyTo(int srcIdx, int len, byte[] dest, int destIdx)
        {
            // The copy is shortened to what the source holds and what the destination can take.
            len = System.Math.Min(Length - srcIdx, len);
            len = System.Math.Min(dest.Length - destIdx, len);
            ArrayUtils.Copy(Buffer, srcIdx, dest, destIdx, len);
        }

        /// <summary>
        /// Returns the current position in the array.
        /// </summary>
        public int GetPosition()
        {
            int ret = Position;
            return ret;
        }

        /// <summary>
        /// Sets the current position in the packet.
        /// </summary>
        public void SetPosition(int pos)
        {
            Position = pos;
        }

        public void Reset()
        {
            Buffer = SessionBase.EmptyBytes;
            // Restores the shared empty array, so the next write makes a new allocation.
            Position = Length = 0;
        }

        public void Rewind()
        {
            Position = 0;
        }

        public int RemainingLength()
        {
            int ret = GetLength() - GetPosition();
            return ret;
        }

        public virtual byte[] ToArray()
        {
            byte[] ret;

            // When the whole buffer is data, the internal array itself is returned, not a copy.
            if (Length != Buffer.Length)
            {
                ret = ByteUtils.Copy(Buffer, 0, Length);
            }
            else
            {
                ret = Buffer;
            }

            return ret;
        }

        public byte[] GetBuffer()
        {
            byte[] ret = Buffer;
            return ret;
        }

        public byte[] GetTail(int i)
        {
            byte[] ret = ByteUtils.Copy(Buffer, i, Length - i);
            return ret;
        }

        protected internal void EnsureCapacity(int sz)
        {
            // The buffer grows by exactly the shortfall beyond Position, and only bytes before
            // Position are kept.
            int neg = Position + sz - Buffer.Length;
            byte[] arrTemp;

            if (neg > 0)
            {
                arrTemp = new byte[Buffer.Length + neg];
                ArrayUtils.Copy(Buffer, 0, arrTemp, 0, Position);
                Buffer = arrTemp;
            }
        }

        /// <summary>
        /// Appends the supplied array to the end of the current internal buffer (array).
        /// </summary>
        public void WriteBytes(byte[] buff)
        {
            this.WriteRange(buff, 0, buff.Length);
        }

        /// <summary>
        /// Appends the specified chunk of the supplied array to the end of the current internal buffer (array).
        /// </summary>
        public void WriteRange(byte[] buff, int offset, int len)
        {
            // Writing always happens at Position, and Length grows by len even if Position was
            // moved back.
            EnsureCapacity(len);
            ArrayUtils.Copy(buff, offset, Buffer, Position, len);
            Position += len;
            Length += len;
        }

        /// <summary>
        /// Appends the specified String to the end of the internal buffer (array) as a byte string with 0 terminator.
        /// </summary>
        public void WriteCString(string ssl)
        {
            byte[] buff = ByteUtils.ToBytes(ssl);
            var len = 0;

            // The string is cut at its first NUL, and a single terminator is appended only when
            // none was found.
            while (len < buff.Length && buff[len] != 0)
            {
                len++;
            }

            WriteRange(buff, 0, len);
            if (len == buff.Length) WriteByte(0);
        }

        /// <summary>
        /// Appends the supplied byte to the end of the internal buffer (array).
        /// </summary>
        public void WriteByte(int b)
        {
            WriteOctet((byte)b);
        }

        /// <summary>
        /// Appends the supplied byte to the end of the internal buffer (array).
        /// </summary>
        public void WriteOctet(byte b)
        {
            EnsureCapacity(1);
            int i = Position++;
            Buffer[i] = b;
            Length++;
        }

        /// <summary>
        /// Appends the supplied short to the end of the internal buffer (array).
        /// </summary>
        public void WriteInt16(int val)
        {
            WriteNumber(val, 2);
        }

        /// <summary>
        /// Appends the supplied short to the end of the internal buffer (array).
        /// </summary>
        public void WriteShort(short val)
        {
            WriteNumber(val, 2);
        }

        public void WriteInt24(int val)
        {
            WriteNumber(val, 3);
        }

        public void WriteInt32(int val)
        {
            WriteNumber(val, 4);
        }

        public void WriteLong32(long val)
        {
            WriteNumber(val, 4);
        }

        public void WriteInt64(long val)
        {
            WriteNumber(val, 8);
        }

        private void WriteNumber(long val, int sz)
        {
            EnsureCapacity(sz);
            Codec.WriteValue(val, Buffer, Position, sz);
            Position += sz;
            Length += sz;
        }

        public virtual void WriteLengthPrefixed(byte[] p)
        {
            this.WriteSizedRange(p, 0, p.Length);
        }

        public void WriteSizedRange(byte[] buff, int offset, int len)
        {
            // Room is reserved for both the 4-byte length and the data.
            EnsureCapacity(len + 4);
            WriteInt32(len);
            this.WriteRange(buff, offset, len);
        }

        public void WriteZeros(int val)
        {
            EnsureCapacity(val);
            // In spite of the name, this fills the range with random bytes.
            Asn1Codec.CryptoHelper3.FillRandomSegment(Buffer, Position, val);
            Position += val;
            Length += val;
        }

        protected internal void EnsureAvailable(int i)
        {
            bool ret = Position + i <= Length;
            if (!ret) throw new AuthException(0, "Packet too short.");
        }

        public int ReadRange(byte[] buff, int offset, int len)
        {
            // Reads at most the bytes left and returns the count actually read.
            len = System.Math.Min(Length - Position, len);
            ArrayUtils.Copy(Buffer, Position, buff, offset, len);
            Position += len;

            int ret = len;
            return ret;
        }

        public byte[] ReadBytesExact(int len)
        {
            EnsureAvailable(len);

            var buff = new byte[len];
            ReadRange(buff, 0, len);

            byte[] ret = buff;
            return ret;
        }

        public byte[] ReadRemaining()
        {
            byte[] b = ReadBytesExact(Length - Position);

            byte[] ret = b;
            return ret;
        }

        public string ReadCString()
        {
            int idx = 0;
            for (idx = Position; idx < Length && Buffer[idx] != 0; idx++)
            {
            }
            // A missing terminator leaves idx equal to Length, and this check throws.
            if (idx >= Length) throw new AuthException(0, "Could not find null terminator for string.");

            var ssl = ByteUtils.GetString(Buffer, Position, idx - Position);
            Position = idx + 1;

            string ret = ssl;
            return ret;
        }

        public byte ReadByte()
        {
            EnsureAvailable(1);

            byte b = Buffer[Position++];

            byte ret = b;
            return ret;
        }

        public long ReadInteger(int len)
        {
            EnsureAvailable(len);

            long b = Codec.ReadValue(Buffer, Position, len);
            Position += len;

            long ret = b;
            return ret;
        }

        public short ReadInt16()
        {
            // The 16-bit value is cast to short, so high values come back negative.
            var ret = (short)ReadInteger(2);
            return ret;
        }

        public int ReadInt24()
        {
            var ret = (int)ReadInteger(3);
            return ret;
        }

        public int ReadInt32()
        {
            var ret = (int)ReadInteger(4);
            return ret;
        }

        public long ReadInt64()
        {
            var ret = ReadInteger(8);
            return ret;
        }

        public string ReadStringField()
        {
            string b = ByteUtils.GetString(ReadLengthPrefixed());

            string ret = b;
            return ret;
        }

        public virtual byte[] ReadLengthPrefixed()
        {
            // The length prefix is a 32-bit int in the codec's byte order; a negative length makes
            // the array allocation throw.
            var b = ReadBytesExact(ReadInt32());
            byte[] ret = b;
            return ret;
        }

        public virtual byte[] ReadBigIntegerBytes()
        {
            // The prefix is a bit count rounded up to bytes. Example: 2047 bits gives 256 bytes.
            byte[] b = ReadBytesExact((ReadInt32() + 7) / 8);

            byte[] ret = b;

            return ret;
        }
    } // ByteBuffer2

    /// <summary>
    /// Buffer using the little endian codec.
    /// </summary>
    sealed class AlternateByteBuffer : ByteBuffer2
    {
        /// <summary>
        /// Runs the base constructor, which calls the overridden CreateCodec, so the codec is
        /// little-endian.
        /// </summary>
        internal AlternateByteBuffer()
        {
        }

        internal AlternateByteBuffer(byte[] buff, int offset, int len) : this()
        {
            Assign(buff, offset, len);
        }

        internal AlternateByteBuffer(byte[] buff) : this(buff, 0, buff.Length)
        {
        }

        protected internal override ByteCodec CreateCodec()
        {
            return new LittleEndianCodec();
        }
    }

    sealed class BigEndianCodec : ByteCodec
    {
        public override void WriteValue(long b, byte[] dest, int idx, int len)
        {
            ByteUtils.WriteBigEndian(b, dest, idx, len);
        }

        public override long ReadValue(byte[] buff, int idx, int len)
        {
            long ret = ByteUtils.ReadBigEndian(buff, idx, len);
            return ret;
        }
    }

    abstract class ByteCodec
    {
        /// <summary>
        /// Converts an integer type to a fixed length run of bytes.
        /// </summary>
        public abstract void WriteValue(long b, byte[] dest, int idx, int len);

        public abstract long ReadValue(byte[] buff, int idx, int len);
    }

    sealed class LittleEndianCodec : ByteCodec
    {
        public override void WriteValue(long b, byte[] dest, int idx, int len)
        {
            ByteUtils.WriteLittleEndian(b, dest, idx, len);
        }

        public override long ReadValue(byte[] buff, int idx, int len)
        {
            long ret = ByteUtils.ReadLittleEndian(buff, idx, len);
            return ret;
        }
    }
}
