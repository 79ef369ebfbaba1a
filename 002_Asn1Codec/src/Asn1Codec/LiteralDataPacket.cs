/*
 * Holds one literal data packet's fields (a one-byte format, a file name, a modification timestamp
 * and the payload bytes) and converts between them and the packet body. Getters run ReadPacket
 * before returning a field, and setters call StartReading only when the value really changes.
 * WriteBody and ParseBody share one layout: format byte, name length byte, name, timestamp, then
 * the payload.
 */
namespace Asn1Codec
{
    internal sealed partial class LiteralDataPacket : BufferedPacketStream
    {
        /// <summary>
        /// Secondary holds the file name text and Primary the payload bytes.
        /// </summary>
        private AsnIntegerEncoder.KeyMaterial packetData;

        /// <summary>
        /// New packets start with format 98 and the current Unix time as modification date, which
        /// is kept in TotalBytes.
        /// </summary>
        public LiteralDataPacket()
        {
            packetData.Secondary = new ByteBuffer3();
            packetData.Primary = new ByteBuffer3();
            (this as OpenPgpPacket).SetLength(11);
            this.Flags = 98;
            this.TotalBytes = CryptoHelper4.UnixTimeNow();
        }

        public int Reset()
        {
            this.ReadPacket();
            return this.Flags;
        }

        public void SetFormat(int format)
        {
            if (this.Flags != format)
            {
                this.Flags = format;
                this.StartReading();
            }
        }

        public string IsEnabled()
        {
            this.ReadPacket();
            return packetData.Secondary.ToText();
        }

        /// <summary>
        /// Also rewrites the name when IsNullOrEmptyPath accepts fileName, even if the stored name
        /// already matches.
        /// </summary>
        public void SetFileName(string fileName)
        {
            if (CryptoHelper4.IsNullOrEmptyPath(fileName) || !packetData.Secondary.EqualsText(fileName))
            {
                packetData.Secondary.SetText(fileName);
                this.StartReading();
            }
        }

        public long GetModificationDate()
        {
            this.ReadPacket();
            return this.TotalBytes;
        }

        public void SetModificationDate(long date)
        {
            if (this.TotalBytes != date)
            {
                this.TotalBytes = date;
                this.StartReading();
            }
        }

        public byte[] GetData()
        {
            this.ReadPacket();
            return packetData.Primary.GetBytes();
        }

        public int GetDataLength()
        {
            this.ReadPacket();
            return packetData.Primary.GetLength();
        }

        public void ReadInto(byte[] data, int length)
        {
            packetData.Primary.SetBytes(data, length);
            this.StartReading();
        }

        public override int GetAlgorithmId()
        {
            return 2;
        }

        /// <summary>
        /// Takes the second header byte as unsigned and adds 4: header[1] = 0x10 gives 16 + 4 = 20.
        /// </summary>
        public int GetPacketLength(byte[] header)
        {
            return (header[1] & 255) + 4;
        }

        /// <summary>
        /// The length byte counts UTF-8 bytes, not characters: a five-character name with one
        /// two-byte character writes 6. An empty name writes a single zero byte and no text.
        /// </summary>
        protected internal override void WriteBody(ByteBuffer3 output)
        {
            OpenPgpPacket.WriteNumber(output, this.Flags, 1);
            if (packetData.Secondary.GetLength() > 0)
            {
                OpenPgpPacket.WriteNumber(output, BufferHelper.ToUtf8Bytes(packetData.Secondary.ToText()).Length, 1);
                OpenPgpPacket.WriteString(output, packetData.Secondary.ToText());
            }
            else
            {
                OpenPgpPacket.WriteNumber(output, 0, 1);
            }

            OpenPgpPacket.WriteTimestamp(output, this.TotalBytes);
            output.AppendBytes(packetData.Primary.GetBytes(), packetData.Primary.GetLength());
        }

        /// <summary>
        /// Reads the fields back in WriteBody's order, clearing each buffer before filling it, with
        /// the payload read last into Primary.
        /// </summary>
        protected internal override void ParseBody()
        {
            this.Flags = (this as OpenPgpPacket).ReadOctets(1);
            packetData.Secondary.Clear();
            CopyBytesTo(packetData.Secondary, (this as OpenPgpPacket).ReadOctets(1));
            this.TotalBytes = ReadTimestamp();
            packetData.Primary.Clear();
            ReadBytesTo(packetData.Primary, -1);
        }

        /// <summary>
        /// Refills Buffer with up to 131072 bytes from the base stream and rewinds ReadPos; a count
        /// of zero or less leaves BufferLength at 0.
        /// </summary>
        protected internal override void Decompress()
        {
            this.ReadPos = 0;
            this.BufferLength = 0;
            int count = base.ReadInto(this.Buffer, 131072);
            if (count > 0)
            {
                this.BufferLength = count;
            }
        }

        /// <summary>
        /// Writes out the buffered bytes and then empties the buffer.
        /// </summary>
        protected internal override void Compress()
        {
            WriteBytes(this.Buffer, this.BufferLength);
            this.BufferLength = 0;
        }

        public override string ToString()
        {
            base.ToString();
            Builder.Append("\r\n\tFormat: ");
            Builder.Append(CryptoHelper4.GetLiteralFormatName(this.Reset()));
            Builder.Append("\r\n\tFilename: ");
            Builder.Append(this.IsEnabled());
            Builder.Append("\r\n\tModification Date: ");
            CryptoHelper4.AppendFormattedDate(this.GetModificationDate(), "dd-MMM-yyyy HH:mm:ss", Builder);
            Builder.Append("\r\n\tData: ");
            // Streamed data shows only a marker, plus its length when GetPassword is true; stored
            // data in formats 116 and 117 goes through AppendEncodedBytes, and data in other
            // formats goes through AppendEncodedData.
            if (this.GetPassword() || this.HasDownstream())
            {
                Builder.Append("[Dynamic Data]");
                if (this.GetPassword())
                {
                    Builder.Append(", len = ");
                    Builder.AppendNumber(this.ClearState());
                }
            }
            else
            {
                if (this.Reset() == 116 || this.Reset() == 117)
                {
                    CryptoHelper4.AppendEncodedBytes(Builder, this.GetData(), 0, this.GetDataLength());
                }
                else
                {
                    CryptoHelper4.AppendEncodedData(this.GetData(), this.GetDataLength(), Builder);
                }
            }

            return Builder.ToText();
        }
    }
}
