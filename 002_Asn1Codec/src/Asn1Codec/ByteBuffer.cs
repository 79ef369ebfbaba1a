using System;
using System.Text;

namespace Asn1Codec {
	/// <summary>Byte array with a read/write cursor.</summary>
	/// <remarks>
	/// <p>
	/// Wrap a byte[] array in this class and read or write values
	/// sequentially using the Read and Write methods. Single values are
	/// encoded and decoded by the codec that the class creates.
	/// </p>
	/// <p>The "Put" and "Get" methods access values at a given offset
	/// without moving the cursor.</p>
	/// <p>The write methods enlarge the underlying byte[] array when needed.</p>
	/// </remarks>
	internal class ByteBuffer {
		internal int Marker;
		/// <summary>Reference to underlying data array.</summary>
		protected internal byte[] Data = SessionBase.EmptyBytes;
		/// <summary>Occupied size of the data array.</summary>
		protected internal int Limit = 0;
		/// <summary>Codec used to read and write single values in the data array.</summary>
		protected internal StreamCodec Codec = null;
		/// <summary>The buffer location where we stopped reading or writing.</summary>
		/// <remarks>
		/// Reading and writing routines start at this position. Reading past
		/// the occupied size throws an exception.
		/// </remarks>
		protected internal int Position = 0;
		/// <summary>Create class with default-sized buffer. Call Set functions to
		/// insert data.</summary>
		internal ByteBuffer() {
			// CreateCodec is virtual and runs here, before any subclass constructor body, so an
			// override must not depend on subclass fields.
			Codec = this.CreateCodec();
		}
		/// <summary>Create class and populate with bytes. Call Read functions to
		/// extract data.</summary>
		internal ByteBuffer(byte[] data, int offset, int length) : this() {
			// Every other constructor chains through here, so Codec is always set before data is
			// attached.
			SetRange(data, offset, length);
		}
		/// <summary>Create class and populate with bytes. Call Read functions to
		/// extract data.</summary>
		internal ByteBuffer(byte[] data) : this(data, 0, data.Length) {
		}
		/// <summary>Create class with a buffer of a determinate size.</summary>
		internal ByteBuffer(int capacity) : this(new byte[capacity]) {
			// Clears Limit after the chained constructor set it to the full array length, so the
			// preallocated bytes count as free room rather than content.
			Limit = 0;
		}
		/// <summary>Provide polymorphic sub-classes with a chance to instantiate the
		/// correct type.</summary>
		protected internal virtual StreamCodec CreateCodec() {
			object codec = new BufferedCodec();
			return (StreamCodec)codec;
		}
		public void SetData(byte[] data) {
			Data = data;
			Limit = data.Length;
		}
		public void SetRange(byte[] data, int offset, int length) {
			// Only a sub-range is copied; a whole array (offset 0, full length) is kept by
			// reference, so later changes to the caller's array show up in this buffer.
			bool partial = offset != 0 || !(length == data.Length);
			if (!partial) {
				SetData(data);
			} else {
				SetData(BufferHelper.CopyRange(data, offset, length));
			}
		}
		public void PutByte(int offset, byte value) {
			Data[offset] = value;
		}
		public byte GetByte(int offset) {
			return Data[offset];
		}
		public void PutInt16(int offset, long value) {
			Codec.WriteBlock(value, Data, offset, 2);
		}
		public int GetInt16(int offset) {
			// Must cast to signed data type for sign extension.
			int value = (short)Codec.ReadValue(Data, offset, 2);
			return value;
		}
		public int GetUInt16(int offset) {
			// The mask keeps only the low 16 bits, so the same 0xFFFF comes back as 65535.
			int value = (int)(Codec.ReadValue(Data, offset, 2) & 65535L);
			return value;
		}
		public void PutInt32(int offset, long value) {
			Codec.WriteBlock(value, Data, offset, 4);
		}
		public int GetInt32(int offset) {
			return (int)Codec.ReadValue(Data, offset, 4);
		}
		public void PutInt24(int offset, int value) {
			Codec.WriteBlock(value, Data, offset, 3);
		}
		public int GetInt24(int offset) {
			return (int)Codec.ReadValue(Data, offset, 3);
		}
		public void PutInt64(int offset, long value) {
			Codec.WriteBlock(value, Data, offset, 8);
		}
		public long GetInt64(int offset) {
			return Codec.ReadValue(Data, offset, 8);
		}
		public void PutBytes(int offset, byte[] bytes) {
			this.PutBytesRange(offset, bytes, 0, bytes.Length);
		}
		public void PutBytesRange(int offset, byte[] bytes, int bytesOffset, int length) {
			ArrayCopier2.CopyArray(bytes, bytesOffset, Data, offset, length);
		}
		public byte[] GetBytes(int offset, int length) {
			return BufferHelper.CopyRange(Data, offset, length);
		}
		/// <summary>Number of bytes in use in buffer.</summary>
		public virtual int GetWrittenLength() {
			return Limit;
		}
		/// <summary>Function to copy buffer into different array with
		/// length/capacity constraints.</summary>
		/// <remarks>
		/// Copies up to length bytes from offset in this byte buffer into the target
		/// byte array at targetOffset. The number of bytes moved is limited by the
		/// bytes available in this buffer and by the room left in the target array.
		/// </remarks>
		public virtual void CopyWithPadding(int offset, int length, byte[] target, int targetOffset) {
			// The count is limited first by the bytes occupied after offset, then by the room left
			// in target after targetOffset.
			length = MelmeTro.help.odata.pg_apiformathtml_rst.MinimumOf(Limit - offset, length, 39, '\u001B');
			length = MelmeTro.help.odata.pg_apiformathtml_rst.MinimumOf(target.Length - targetOffset, length, 948, 'Έ');
			ArrayCopier2.CopyArray(Data, offset, target, targetOffset, length);
		}
		/// <summary>Public accessor for read function.</summary>
		public int GetPosition() {
			return Position;
		}
		/// <summary>Set read cursor at specific location.</summary>
		/// <remarks>
		/// No particular constraints on setting the cursor to a specific position,
		/// although it is obvious that the position should not be greater than the
		/// size of the data array.
		/// </remarks>
		public void SetPosition(int position) {
			Position = position;
		}
		/// <summary>Zero out state and reset for more reading and writing.</summary>
		public void Reset() {
			Data = SessionBase.EmptyBytes;
			Position = Limit = 0;
		}
		/// <summary>Set read/write point back to zero.</summary>
		/// <remarks>
		/// Good to call this method before writing on a buffer that will be read.
		/// </remarks>
		public void Rewind() {
			Position = 0;
		}
		/// <summary>Calculate the available number of bytes to read from the
		/// buffer.</summary>
		public int GetRemaining() {
			return this.GetWrittenLength() - this.GetPosition();
		}
		/// <summary>Useful to collect bytes that are gathered in the buffer.</summary>
		/// <returns>The valid part of the buffer, copied when it is shorter than the array.</returns>
		public virtual byte[] ToArray() {
			byte[] result;
			// When the array is exactly full, the array itself is returned, so changes by the
			// caller also change this buffer.
			bool partial = !(Limit == Data.Length);
			if (!partial) {
				result = Data;
			} else {
				result = BufferHelper.CopyRange(Data, 0, Limit);
			}
			return result;
		}
		/// <summary>Useful to grab underlying buffer, to hang onto it, for
		/// example.</summary>
		/// <returns>Underlying byte buffer that backs this object.</returns>
		public byte[] GetRawArray() {
			return Data;
		}
		/// <summary>Copies a range of bytes from the stream into a new array.</summary>
		public byte[] CopyFrom(int offset) {
			return BufferHelper.CopyRange(Data, offset, Limit - offset);
		}
		/// <summary>Enlarges the buffer if necessary.</summary>
		/// <remarks>
		/// Checks against write cursor pos+addl and buffer length. If the buffer
		/// needs to be enlarged, allocates memory in a bigger-capacity buffer and
		/// copies old buffer contents into the new one.
		/// </remarks>
		/// <param name="count">Number of bytes to add to the buffer at the cursor.</param>
		protected internal void EnsureCapacity(int count) {
			// Growth is exact, with no spare room. For example, Position 10, count 6 and array
			// length 12 give extra 4, so the new array is 16 bytes and each later write
			// reallocates again.
			int extra = Position + count - Data.Length;
			bool fits = extra <= 0;
			if (!fits) {
				byte[] enlarged = new byte[Data.Length + extra];
				// Only the bytes before the cursor are carried over. Bytes at or after Position in
				// the old array are dropped.
				ArrayCopier2.CopyArray(Data, 0, enlarged, 0, Position);
				Data = enlarged;
			}
		}
		public void WriteBytes(byte[] bytes) {
			this.WriteBytesRange(bytes, 0, bytes.Length);
		}
		public void WriteBytesRange(byte[] bytes, int offset, int length) {
			EnsureCapacity(length);
			ArrayCopier2.CopyArray(bytes, offset, Data, Position, length);
			Position += length;
			// Limit tracks the furthest cursor position, so writing over existing data after
			// Rewind or SetPosition does not increase the occupied size.
			Limit = Math.Max(Limit, Position);
		}
		public void WriteCString(string value) {
			byte[] bytes = BufferHelper.GetBytes(value);
			int length = 0;
			// Stops after the first zero byte, so text after an embedded zero is not written.
			while (length < bytes.Length && bytes[length] != 0) {
				length++;
			}
			this.WriteBytesRange(bytes, 0, length < bytes.Length ? length + 1 : length);
			// Write terminating null.
			if (length == bytes.Length) {
				this.WriteUByte(0);
			}
		}
		public void WriteBool(bool value) {
			this.WriteByte((byte)(value ? 1 : 0));
		}
		/// <summary>Write one byte into position.</summary>
		public void WriteUByte(int value) {
			this.WriteByte((byte)value);
		}
		public void WriteByte(byte value) {
			EnsureCapacity(1);
			// The cursor advances only after the byte is stored at the old position.
			Data[Position++] = value;
			Limit++;
		}
		public void WriteUInt16(int value) {
			WriteValue(value, 2);
		}
		public void WriteInt16(short value) {
			WriteValue(value, 2);
		}
		public void WriteInt16Long(long value) {
			WriteValue(value, 2);
		}
		public void WriteInt24(int value) {
			WriteValue(value, 3);
		}
		/// <summary>Write a four-byte value into next position in buffer.</summary>
		public void WriteInt32(int value) {
			WriteValue(value, 4);
		}
		public void WriteInt32Long(long value) {
			WriteValue(value, 4);
		}
		public void WriteInt64(long value) {
			WriteValue(value, 8);
		}
		/// <summary>Write a value of given length.</summary>
		private void WriteValue(long value, int length) {
			EnsureCapacity(length);
			// The byte order of the stored value depends on the codec from CreateCodec.
			Codec.WriteBlock(value, Data, Position, length);
			Position += length;
			Limit += length;
		}
		public void WriteStringRange(string value, int start, int length) {
			WriteByteArray(BufferHelper.GetBytes(BufferHelper.Substring(value, start, length)));
		}
		public void WriteEncodedString(string value, string encoding) {
			WriteByteArray(BufferHelper.EncodeString(value, encoding));
		}
		public void WriteString(string value) {
			WriteByteArray(BufferHelper.GetBytes(value));
		}
		/// <summary>Write an entire byte buffer into the stream, preceded by its
		/// length. Call Rewind before reading it back.</summary>
		public virtual void WriteByteArray(byte[] bytes) {
			WritePrefixedBytes(bytes, 0, bytes.Length);
		}
		/// <summary>Write a byte array of known length into the stream, preceded by
		/// its length. Call Rewind before reading it back.</summary>
		public void WritePrefixedBytes(byte[] bytes, int offset, int length) {
			// Room for the 4-byte length and the payload is reserved together, so at most one
			// reallocation happens here.
			EnsureCapacity(length + 4);
			// The prefix is the byte count, not a character count.
			this.WriteInt32(length);
			this.WriteBytesRange(bytes, offset, length);
		}
		/// <summary>Put zeros in the byte buffer.</summary>
		public void WriteZeros(int count) {
			EnsureCapacity(count);
			CryptoHelper.FillRandom(Data, Position, count);
			Position += count;
			Limit += count;
		}
		/// <summary>Throw an exception if there aren't at least len bytes left in the
		/// stream.</summary>
		protected internal void EnsureAvailable(int length) {
			// Negative lengths are rejected too, which matters when the length comes from a prefix
			// read out of the data.
			bool available = length >= 0 && length <= Limit - Position;
			if (!available) {
				throw new OpmlException(0, "Packet too short.");
			}
		}
		/// <summary>Transfers a range of bytes into a byte[] array.</summary>
		/// <remarks>
		/// Reads up to <code>length</code> bytes into the passed in byte buffer at
		/// <code>offset</code>, starting at the cursor. Fewer bytes are read when
		/// the buffer holds fewer.
		/// </remarks>
		/// <param name="bytes"> A byte buffer into which the read bytes are written.</param>
		/// <param name="offset"> An offset index into bytes at which writing starts.</param>
		/// <param name="length"> The number of bytes to read.</param>
		/// <returns>Number of bytes actually read.</returns>
		public int ReadBytesInto(byte[] bytes, int offset, int length) {
			// Silently clamps to the unread bytes instead of throwing, so the return value can be
			// smaller than the requested length.
			length = MelmeTro.help.odata.pg_apiformathtml_rst.MinimumOf(Limit - Position, length, 972, 'ϰ');
			ArrayCopier2.CopyArray(Data, Position, bytes, offset, length); /* from, to */
			Position += length;
			return length;
		}
		/// <summary>Return a byte buffer read directly from the packet.</summary>
		public byte[] ReadBytes(int length) {
			// Checked before allocating, so a corrupt length prefix fails here instead of
			// allocating a huge array.
			EnsureAvailable(length);
			byte[] bytes = new byte[length];
			this.ReadBytesInto(bytes, 0, length);
			return bytes;
		}
		/// <summary>Read remaining length of packet into byte array.</summary>
		public byte[] ReadRemainingBytes() {
			// A cursor already past Limit gives a negative length, which EnsureAvailable rejects.
			byte[] bytes = ReadBytes(Limit - Position);
			return bytes;
		}
		public string ReadString() {
			int end = Position;
			// Scans for the zero terminator; when none is present before Limit this throws.
			while (end < Limit && Data[end] != 0) {
				end++;
			}
			if (end >= Limit) {
				throw new OpmlException(0, "Could not find null terminator for string.");
			}
			string result = BufferHelper.DecodeRange(Data, Position, end - Position);
			// Skips the terminator byte as well, so the next read starts after it.
			Position = end + 1;
			return result;
		}
		/// <summary>Extract a bit of type bool from the packet.</summary>
		/// <remarks>Anything non-zero is considered true.</remarks>
		public bool ReadBool() {
			// Any non-zero byte reads as true, so 2 and 255 are both true.
			bool value = !(ReadByte() == 0);
			return value;
		}
		/// <summary>Extract a byte from the packet.</summary>
		public byte ReadByte() {
			EnsureAvailable(1);
			return Data[Position++];
		}
		public long ReadSized(int length) {
			EnsureAvailable(length);
			// The read goes through the codec, so it must match the codec that wrote the value.
			long value = Codec.ReadValue(Data, Position, length);
			Position += length;
			return value;
		}
		public short ReadInt16() {
			// The cast keeps the low 16 bits and sign-extends them, as GetInt16 does.
			short value = (short)ReadSized(2);
			return value;
		}
		public int ReadInt24() {
			return (int)ReadSized(3);
		}
		/// <summary>Extract a 4-byte integer from the packet.</summary>
		public int ReadInt32() {
			return (int)ReadSized(4);
		}
		public long ReadInt64() {
			return ReadSized(8);
		}
		/// <summary>Take a string from the packet, using the given code page.</summary>
		public string ReadEncodedString(string encoding) {
			return BufferHelper.DecodeString(ReadPrefixedBytes(), encoding) as string;
		}
		public string ReadDefaultString() {
			return BufferHelper.DecodeDefault(ReadPrefixedBytes());
		}
		public virtual byte[] ReadPrefixedBytes() {
			// The 4-byte length is consumed first. If the payload check then fails, the cursor has
			// already moved past the prefix.
			byte[] bytes = ReadBytes(ReadInt32());
			return bytes;
		}
		public virtual byte[] ReadBitBytes() {
			// The prefix counts bits and is rounded up to whole bytes. For example, 9 bits gives
			// (9 + 7) / 8 = 2 bytes, and 16 bits also gives 2.
			byte[] bytes = ReadBytes((ReadInt32() + 7) / 8);
			return bytes;
		}
	}
}
