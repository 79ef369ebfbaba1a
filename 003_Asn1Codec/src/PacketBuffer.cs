/*
 * Holds a byte array with a single cursor, `reading`, that the sequential Put methods write at and
 * the sequential Get methods read from. `packetLen` counts the valid bytes and may be less than
 * the array length. Sequential writes first call GetErrorMessage to grow the array, then advance
 * both the cursor and `packetLen`. Sequential reads check against `packetLen` through NeedAvail
 * and advance only the cursor. Multi-byte numbers are encoded and decoded by the ByteSink from the
 * virtual CreateByteSink. The offset-based accessors touch the array directly and move neither
 * field.
 */
using System;

namespace Asn1Codec
{
	internal class PacketBuffer
	{
		protected internal byte[] packet = BufferDefaults.v;
		/// <summary>
		/// Number of valid bytes in `packet`. Sequential reads stop here, and ToArray and
		/// GetRemainingData copy up to it.
		/// </summary>
		protected internal int packetLen = 0;
		protected internal ByteSink seq = null;

		internal int setLen = 0;
		/// <summary>
		/// Shared cursor: the write position for sequential Put calls and the read position for
		/// sequential Get calls.
		/// </summary>
		protected internal int reading = 0;
		internal int id;
		internal string code;

		internal PacketBuffer() : base()
		{
			// CreateByteSink is virtual and runs during base construction, so an override executes
			// before the subclass's own constructor body.
			seq = CreateByteSink();
		}

        internal PacketBuffer(byte[] data, int offset, int len)
            : this()
        {
			SetData(data, offset, len);
		}

        internal PacketBuffer(byte[] data)
            : this(data, 0, data.Length)
        {
		}

		internal PacketBuffer(int initialSize):this(new byte[initialSize])
		{
			// SetData set `packetLen` to the full array size, so resetting it leaves an empty
			// buffer with spare capacity; for example, 64 gives a 64-byte array with length 0.
			packetLen = 0;
		}

		protected internal virtual ByteSink CreateByteSink()
		{
            return new PrimaryChannel();
		}

		public void SetData(byte[] newData)
		{
			// The array is adopted as given, and the cursor is left where it was.
			packet = newData;
			packetLen = newData.Length;
		}

        public void SetData(byte[] data, int offset, int len)
        {
			// Only an exact whole-array range is taken directly; any other range goes through
			// CopySegment.
			bool flag = offset == 0 && len == data.Length;
			if (flag)
			{
                SetData(data);
			}
			else
           {
                SetData(TextCodec3.CopySegment(data, offset, len));
			}
		}

		public void PutByte(int offset, byte val)
		{
			packet[offset] = val;
		}

		public byte GetByte(int offset)
		{
			byte retVal = packet[offset];
			return retVal;
		}

		public void PutShort(int offset, long val)
		{
			seq.Write(val, packet, offset, 2);
		}

		public int GetShort(int offset)
		{
			// The cast to short sign-extends, so a measured 65535 becomes -1, while
			// GetUnsignedShort masks it to 65535.
			int retVal = (short) seq.Measure(packet, offset, 2);
			return retVal;
		}

		public int GetUnsignedShort(int offset)
		{
			int retVal = (int) (seq.Measure(packet, offset, 2) & 65535/*0xffff*/);
			return retVal;
		}

		public void PutInt(int offset, long val)
		{
			seq.Write(val, packet, offset, 4);
		}

		public int GetInt(int offset)
		{
			int retVal = (int) seq.Measure(packet, offset, 4);
			return retVal;
		}

		public void WriteNumericCommand(int offset, int val)
		{
			seq.Write(val, packet, offset, 3);
		}

		public int GetU3Int(int offset)
		{
			int retVal = (int) seq.Measure(packet, offset, 3);
			return retVal;
		}

		public void PutLong(int offset, long val)
		{
			seq.Write(val, packet, offset, 8);
		}

		public long SkipBytes(int offset)
		{
			long retVal = seq.Measure(packet, offset, 8);
			return retVal;
		}
		
		public void PutBytes(int offset, byte[] data)
		{
			PutBytes(offset, data, 0, data.Length);
		}

		public void PutBytes(int offset, byte[] data, int start, int length)
		{
			Array.Copy(data, start, packet, offset, length);
		}

		public byte[] GetBytes(int offset, int length)
		{
            byte[] retVal = TextCodec3.CopySegment(packet, offset, length);
			return retVal;
		}

		public virtual int GetPayloadLength()
		{
			int retVal = packetLen;
			return retVal;
		}

		public virtual void GetPacket(int offset, int len, byte[] target, int targetOffset)
		{
            // Clamps `len` to the valid bytes after `offset` and then to the room in `target`. For
            // example, with packetLen 10, offset 6 and len 8, len becomes 4; a 3-byte target then
            // cuts it to 3.
            int maxLen = packetLen - offset;

			if (len > maxLen)
            {
				len = maxLen;
			}

			maxLen = target.Length - targetOffset;

			if (len > maxLen)
            {
				len = maxLen;
			}

			Array.Copy(this.packet, offset, target, targetOffset, len);
		}

		public int GetNextOffset()
		{
			int retVal = this.reading;
			return retVal;
		}

		public void SetNextOffset(int offset)
		{
			this.reading = offset;
		}

		public void HasValidTerminator()
		{
            // Puts back the default array and zeroes both the cursor and the length, leaving the
            // buffer empty.
            packet = BufferDefaults.v;
			reading = packetLen = 0;
		}

		public void ResetOffset()
		{
			this.reading = 0;
		}

		public int GetLength()
		{
			// Bytes left between the cursor and the payload length, using the virtual
			// GetPayloadLength.
			int retVal = GetPayloadLength() - this.GetNextOffset();
			return retVal;
		}

		public virtual byte[] ToArray()
		{
            object retVal;

			// When the array is exactly full, the internal array itself is returned, so changes to
			// the result change the buffer.
			if (packetLen == packet.Length)
            {
				retVal = packet;
			}
            else
            {
                retVal = TextCodec3.CopySegment(packet, 0, packetLen);
            }

            return (byte[])retVal;
        }

		public byte[] GetData()
		{
            object retVal = packet;
            return (byte[])retVal;
		}

		public byte[] GetRemainingData(int offset)
		{
            object retVal = TextCodec3.CopySegment(packet, offset, packetLen - offset);
			return (byte[]) retVal;
		}

		protected internal void GetErrorMessage(int param)
		{
			// Grows the array to exactly `reading + param` when that exceeds its size. Only the
			// first `reading` bytes are carried over. For example, a length of 8, cursor 6 and a
			// need of 4 give a 10-byte array.
			int diff = reading + param - packet.Length;

			if (diff > 0)
            {
				byte[] temp = new byte[packet.Length + diff];
				Array.Copy(packet, 0, temp, 0, reading);
				packet = (byte[]) temp;
			}
		}

		public void PutBytes(byte[] data)
		{
			PutBytes(data, 0, data.Length);
		}

		/// <summary>
		/// Appends at the cursor and advances both the cursor and `packetLen` by `length`.
		/// </summary>
		public void PutBytes(byte[] data, int start, int length)
		{
			GetErrorMessage(length);
			Array.Copy(data, start, packet, reading, length);
			reading += length;
			packetLen += length;
		}

		public void PutString(string value_Renamed)
		{
			byte[] tmp = TextCodec3.EncodeDefault(value_Renamed);
			int l = 0;
			
			// Output stops before the first zero byte of the encoding; one zero ends the string.
			while (l < tmp.Length && tmp[l] != 0)
            {
                l++;
            }
			
			PutBytes(tmp, 0, l);
			PutByte(0);
		}

		public void PutBoolean(bool value_Renamed)
		{
			PutByte((byte) (value_Renamed?(byte) 1:(byte) 0));
		}

		public void PutByte(int value_Renamed)
		{
			PutByte((byte) value_Renamed);
		}

		public void PutByte(byte value_Renamed)
		{
			GetErrorMessage(1);
			packet[ reading++] = value_Renamed;
			packetLen++;
		}

		public void PutU2Int(int value_Renamed)
		{
			PutLong((long) value_Renamed, 2);
		}

		public void PutShort(short value_Renamed)
		{
			PutLong((long) value_Renamed, 2);
		}

		public void PutLong(long value_Renamed)
		{
			// Writes two bytes, the same as PutShort and PutU2Int.
			PutLong(value_Renamed, 2);
		}

		public void PutU3Int(int value_Renamed)
		{
			PutLong((long) value_Renamed, 3);
		}

		public void PutInt(int value_Renamed)
		{
			PutLong((long) value_Renamed, 4);
		}

		public void PutUInt(long value_Renamed)
		{
			PutLong(value_Renamed, 4);
		}

		public void PutInt64(long value_Renamed)
		{
			PutLong(value_Renamed, 8);
		}

		/// <summary>
		/// Core of every sequential numeric write: ensure room, encode `length` bytes at the cursor
		/// through the sink, then advance.
		/// </summary>
		private void PutLong(long value_Renamed, int length)
		{
			GetErrorMessage(length);
			seq.Write(value_Renamed, this.packet, reading, length);
			reading += length;
			packetLen += length;
		}

		public void SetString(string value_Renamed, int start, int length)
		{
			WritePayload(TextCodec3.EncodeDefault(TextCodec3.SubstringRange(value_Renamed, start, length)));
		}

		public void SetString(string value_Renamed, string encoding)
		{
			WritePayload(TextCodec3.EncodeWithCharset(value_Renamed, encoding));
		}

		public void PutStringBuilder(string _value)
		{
			WritePayload(TextCodec3.EncodeDefault(_value));
		}

		public virtual void WritePayload(byte[] data)
		{
			PutBuffer(data, 0, data.Length);
		}

		public void PutBuffer(byte[] data, int start, int length)
		{
			// Reserves space for the 4-byte length prefix and the data in one step; a 3-byte
			// payload adds 7 bytes. ReadPayload reads this layout back.
			GetErrorMessage(length + 4);
			PutInt(length);
			PutBytes(data, start, length);
        }

        public void PutBlob(int length)
        {
            GetErrorMessage(length);
            // Fills `length` bytes at the cursor through CryptoBridge.FillRandomRange instead of
            // copying from a source.
            CryptoBridge.FillRandomRange(this.packet, reading, length);
			reading += length;
			packetLen += length;
		}

        protected internal void NeedAvail(int n)
        {
			// Throws when fewer than `n` valid bytes remain after the cursor, before any read
			// moves the cursor.
			if (reading + n > packetLen)
            {
				throw new PgpException(0, "Packet too short.");
			}
		}

		public int GetBytes(byte[] target, int targetOffset, int length)
		{
			// Never throws on a short buffer: it copies what remains and returns that count.
			int max = packetLen - reading;

			if (length > max)
            {
				length = max;
			}

			Array.Copy(packet, reading, target, targetOffset, length);
			reading += length;
			int retVal = length;
			return retVal;
		}

		public byte[] GetBytes(int length)
		{
			// Unlike the array-filling overload, this one throws instead of returning fewer bytes.
			NeedAvail(length);
			object retVal = new byte[length];
			GetBytes((byte[]) retVal, 0, length);
			return retVal as byte[];
		}

        public byte[] CreateResponse()
        {
            // Takes every remaining valid byte and leaves the cursor at `packetLen`.
            object retVal = GetBytes(packetLen - reading);
			return retVal as byte[];
		}

		public string GetString()
		{
			int nextnull = 0;

			// Scans for a zero byte without going past packetLen; when none is found nextnull ends
			// at packetLen and this throws.
			for (nextnull = reading; nextnull < packetLen && packet[nextnull] != 0; nextnull++)
            {
            }

			if (nextnull >= packetLen)
            {
				String strMsg = "Could not find null terminator for string.";
				throw new PgpException(0, (string)strMsg);
			}

			string retVal = TextCodec3.DecodeWithDefaultEncoding(packet, reading, nextnull - reading);
			// Skips past the terminator so the next read starts after it.
			reading = nextnull + 1;
			return retVal as string;
		}

		public bool GetBoolean()
		{
			bool retVal = GetSequence() != 0;
			return retVal;
		}

		public byte GetSequence()
		{
			NeedAvail(1);
			byte retVal = packet[reading++];
			return retVal;
		}

		public long GetLong(int length)
		{
			NeedAvail(length);
			// Shared by the sized sequential reads: bounds-check, decode `length` bytes at the
			// cursor, then advance.
			long retVal = seq.Measure(packet, reading, length);
			reading += length;
			return retVal;
		}

		public short GetShort()
		{
			short retVal = (short)GetLong(2);
			return retVal;
		}

		public int GetU3Int()
		{
			int retVal = (int)GetLong(3);
			return retVal;
		}

		public int GetInt()
		{
			int retVal = (int)GetLong(4);
			return retVal;
		}

		public long GetLong()
		{
			long retVal = GetLong(8);
			return retVal;
		}

		public string GetString(string encoding)
		{
			return TextCodec3.fh(ReadPayload(), encoding);
		}

        public string GetStringBuilder()
        {
            return TextCodec3.DecodeDefaultText(ReadPayload());
        }

        public virtual byte[] ReadPayload()
        {
            object retVal = GetBytes(GetInt());
			return retVal as byte[];
        }

        public virtual byte[] GetBits()
        {
            // The 4-byte prefix counts bits and is rounded up to whole bytes: 9 bits read 2 bytes
            // and 0 bits read none.
            object retVal = GetBytes((GetInt() + 7) / 8);
			return retVal as byte[];
		}
    }
}
