/*
 * Reads values from a byte array in order: single bytes, little-endian integers of two, three and
 * four bytes, raw byte runs, and strings ended by a zero terminator whose width depends on the
 * character set. Every read goes through the one wrapped reader, so values are consumed in call
 * order. Running out of data or failing to decode ends in an IOException.
 */
namespace SqlFunctions
{
    using System;

    internal class PacketReader
    {
        private ByteReader reader;

        public PacketReader(byte[] data)
        {
            this.reader = new ByteReader(data);
        }

        public bool HasRemaining()
        {
            bool result = this.reader.pp() > 0;
            return (result);
        }

        /// <summary>
        /// Always demands a terminator, so a string without one is read to the end of the data, and
        /// the read then throws.
        /// </summary>
        public string ReadString(CharsetSetting charset)
        {
            string text = this.ReadNullTerminatedString(charset, true);
            return (text);
        }

        public string ReadNullTerminatedString(CharsetSetting charset, bool requireTerminator)
        {
            // A null charset falls back to iso-8859-1, the same default that PacketWriter2 uses
            // when writing.
            string charsetName = charset == null ? "iso-8859-1" : charset.GetCharsetName();
            MemoryBuffer buffer = new MemoryBuffer();
            int terminatorLength = 1;
            try
            {
                // Encoding a single NUL in the chosen charset gives the terminator width: 1 for
                // single-byte charsets and 2 for a UTF-16 charset, where the terminator is two
                // zero bytes in a row.
                terminatorLength = EncodingHelper.ToBytes("\0", charsetName).Length;
            }
            catch (System.Exception ex)
            {
                this.ThrowReadError(ex);
            }

            string text;
            // With requireTerminator false, the loop also stops when no data remains and returns
            // what was gathered, terminator or not. With it true, only the terminator or the
            // end-of-data exception ends the loop.
            while (requireTerminator || this.HasRemaining())
            {
                int current = this.ReadByte();
                if (current == 0)
                {
                    bool terminated = true;
                    // If a zero is followed by a nonzero byte, the zeros read so far go into the
                    // buffer here, and the nonzero byte goes in below.
                    for (int index = 1; index < terminatorLength; index++)
                    {
                        int next = this.ReadByte();
                        if (next != 0)
                        {
                            terminated = false;
                            buffer.pj(current);
                            for (int zero = 1; zero < index; zero++)
                            {
                                buffer.pj(0);
                            }

                            current = next;
                            break;
                        }
                    }

                    // The terminator bytes are never put into the buffer, and the next read starts
                    // right after them.
                    if (terminated)
                    {
                        break;
                    }
                }

                buffer.pj(current);
            }

            try
            {
                text = EncodingHelper.ToText(buffer.S(), charsetName);
            }
            catch (System.Exception ex)
            {
                this.ThrowReadError(ex);
                text = "";
            }
            return (text);
        }

        public int ReadByte()
        {
            // A value of -1 from the wrapped reader is taken as the end of data and turned into an
            // IOException; any other value is returned as is.
            int value = this.reader.pT();
            int result;
            bool available = !(value == -1);
            if (!available)
            {
                this.ThrowEndOfStream();
            }

            result = value;
            return (result);
        }

        public int ReadUInt16()
        {
            int low = this.ReadByte();
            int high = this.ReadByte();
            // Little-endian: bytes 0x34 then 0x12 give 0x1234.
            int result = high << 8 | low;
            return (result);
        }

        public int ReadUInt24()
        {
            int first = this.ReadByte();
            int second = this.ReadByte();
            int third = this.ReadByte();
            // Bytes 0x01, 0x02 and 0x03 give 0x030201.
            int result = third << 16 | second << 8 | first;
            return (result);
        }

        public int ReadUInt32()
        {
            int first = this.ReadByte();
            int second = this.ReadByte();
            int third = this.ReadByte();
            int fourth = this.ReadByte();
            int result = fourth << 24 | third << 16 | second << 8 | first;
            return (result);
        }

        public byte[] ReadBytes(int count)
        {
            // Allocates exactly count bytes, so a negative count throws when the array is created.
            byte[] bytes = new byte[count];
            this.reader.sO(bytes, 0, count);
            byte[] result = bytes;
            return (result);
        }

        private void ThrowEndOfStream()
        {
            this.ThrowReadError(null);
        }

        /// <summary>
        /// Never returns normally. With an exception it reuses that exception's message; without
        /// one it uses the stream-read message, localized through ErrorMessages5.
        /// </summary>
        private void ThrowReadError(System.Exception error)
        {
            string message;
            bool isNull = error == null;
            if (!isNull)
            {
                message = "";
                message = error.Message;
                throw new System.IO.IOException(message);
            }

            throw new System.IO.IOException(ErrorMessages5.Format("Cannot read bytes from the stream.", new object[0]));
        }
    }
}
