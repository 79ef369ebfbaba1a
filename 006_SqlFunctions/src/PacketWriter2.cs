/*
 * Collects encoded values in an in-memory buffer, in call order, and hands them out either bare
 * through ToArray or behind a four-byte header through BuildHeaderedPacket. Integers are written
 * least significant byte first, and strings are encoded in the given charset, or iso-8859-1 when
 * none is given. Write failures surface as IOExceptions.
 */
namespace SqlFunctions
{
    using System;

    internal class PacketWriter2
    {
        private MemoryBuffer buffer;

        public PacketWriter2()
        {
            this.buffer = new MemoryBuffer();
        }

        /// <summary>
        /// Picks the size from the value: below 251, one byte; from 251 to 65534, the byte 252 plus
        /// two bytes; up to 16777214, the byte 253 plus three bytes; anything larger, the byte 254
        /// plus eight bytes. So 250 gives FA, 300 gives FC 2C 01 and 70000 gives FD 70 11 01, while
        /// a negative value throws.
        /// </summary>
        public void WriteLengthEncodedInteger(long value)
        {
            bool inRange = value >= 0L;
            if (!inRange)
            {
                this.ThrowWriteFailure();
            }

            inRange = value >= 251L;
            if (!inRange)
            {
                this.WriteByte((int)value);
            }
            else
            {
                inRange = value >= 65535L;
                if (!inRange)
                {
                    this.WriteByte(252);
                    this.WriteUInt16((int)value);
                }
                else
                {
                    inRange = value >= 16777215L;
                    if (!inRange)
                    {
                        this.WriteByte(253);
                        this.WriteUInt24((int)value);
                    }
                    else
                    {
                        this.WriteByte(254);
                        this.WriteUInt64(value);
                    }
                }
            }
        }

        public void WriteNullTerminatedString(string text, CharsetSetting charset)
        {
            // The NUL is added before encoding, so the terminator has the charset's width, which
            // is how PacketReader finds it.
            this.WriteString(text + "\0", charset);
        }

        public void WriteString(string text, CharsetSetting charset)
        {
            string charsetName = charset == null ? "iso-8859-1" : charset.GetCharsetName();
            try
            {
                byte[] bytes = EncodingHelper.ToBytes(text, charsetName);
                bool hasBytes = !(bytes == null);
                // A null text encodes to null and is rejected here; the IOException thrown is
                // caught just below and rethrown with the same message.
                if (!hasBytes)
                {
                    this.ThrowWriteFailure();
                }

                this.WriteBytes(bytes);
            }
            catch (System.Exception ex)
            {
                this.ThrowWriteError(ex);
            }
        }

        public void WriteByte(int value)
        {
            byte[] bytes = new byte[1];
            // Only the low eight bits are kept, so 0x1FF writes 0xFF.
            bytes[0] = (byte)(255 & value);
            this.WriteBytes(bytes);
        }

        public void WriteUInt16(int value)
        {
            // Least significant byte first, so 0x1234 is written as 34 12.
            byte[] bytes = new byte[2];
            bytes[0] = (byte)(255 & value);
            bytes[1] = (byte)(255 & (value >> 8));
            this.WriteBytes(bytes);
        }

        public void WriteUInt24(int value)
        {
            byte[] bytes = new byte[3];
            bytes[0] = (byte)(255 & value);
            bytes[1] = (byte)(255 & (value >> 8));
            bytes[2] = (byte)(255 & (value >> 16));
            this.WriteBytes(bytes);
        }

        public void WriteUInt32(int value)
        {
            byte[] bytes = new byte[4];
            bytes[0] = (byte)(255 & value);
            bytes[1] = (byte)(255 & (value >> 8));
            bytes[2] = (byte)(255 & (value >> 16));
            bytes[3] = (byte)(255 & (value >> 24));
            this.WriteBytes(bytes);
        }

        public void WriteUInt64(long value)
        {
            byte[] bytes = new byte[8];
            bytes[0] = (byte)(255L & value);
            bytes[1] = (byte)(255L & (value >> 8));
            bytes[2] = (byte)(255L & (value >> 16));
            bytes[3] = (byte)(255L & (value >> 24));
            bytes[4] = (byte)(255L & (value >> 32));
            bytes[5] = (byte)(255L & (value >> 40));
            bytes[6] = (byte)(255L & (value >> 48));
            bytes[7] = (byte)(255L & (value >> 56));
            this.WriteBytes(bytes);
        }

        public virtual void WriteBytes(byte[] data)
        {
            try
            {
                this.buffer.pj(data);
            }
            catch (System.IO.IOException ex)
            {
                this.ThrowWriteError(ex);
            }
        }

        /// <summary>
        /// Leaves the buffer as it is, so calling it again repeats the same payload under a new
        /// header, and later writes are added to that payload.
        /// </summary>
        public virtual byte[] BuildHeaderedPacket(byte sequence)
        {
            // The header's first three bytes hold the payload length, least significant first and
            // cut to its low 24 bits, and the fourth byte is the sequence number. A 5-byte payload
            // with sequence 1 gets the header 05 00 00 01.
            int length = (int)this.buffer.n();
            byte[] header = new byte[4];
            header[0] = (byte)(255 & length);
            header[1] = (byte)(255 & (length >> 8));
            header[2] = (byte)(255 & (length >> 16));
            header[3] = sequence;
            MemoryBuffer packet = new MemoryBuffer();
            try
            {
                packet.pj(header);
                packet.pj(this.buffer.S());
            }
            catch (System.IO.IOException)
            {
            }

            byte[] result = packet.S();
            return (result);
        }

        /// <summary>
        /// Returns the payload without a header and leaves the buffer as it is.
        /// </summary>
        public byte[] ToArray()
        {
            byte[] result = this.buffer.S();
            return (result);
        }

        private void ThrowWriteFailure()
        {
            this.ThrowWriteError(null);
        }

        /// <summary>
        /// Always throws. It reuses the given error's message, or, with no error, the stream-write
        /// message localized through ErrorMessages5.
        /// </summary>
        private void ThrowWriteError(System.Exception error)
        {
            string message;
            bool isNull = error == null;
            if (!isNull)
            {
                message = "";
                message = error.Message;
                throw new System.IO.IOException(message);
            }

            throw new System.IO.IOException(ErrorMessages5.Format("Cannot write bytes to the stream.", new object[0]));
        }
    }
}
