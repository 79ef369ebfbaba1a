using System;
using System.IO;

namespace Asn1Codec {
    /// <summary>
    /// Represents the GZIP decompression format.
    /// </summary>
    internal sealed partial class GzipInputStream : InflaterStream {
        private const int DefaultBufferSize = 4096;
        /// <summary>This is the comment for the data that we are decompressing.</summary>
        private string comment;
        private BufferedStreamBase inputBuffer;

        /// <summary>Returns the comment for the data that we are decompressing.</summary>
        internal new string FillBuffer() {
            return comment;
        }

        /// <summary>Returns the file name for the data that we are decompressing.</summary>
        internal string GetFileName() {
            return FileName;
        }

        /// <summary>Returns the modification time of the data in milliseconds.</summary>
        internal long GetLastModifiedMillis() {
            // The header stores seconds; this converts them to milliseconds.
            return b.i * 1000L;
        }

        private static ReadWriteBuffer AsReadWriteBuffer(BufferedStreamBase input, int bufferSize) {
            return input as ReadWriteBuffer ?? new ReadWriteBuffer(input, bufferSize);
        }

        /// <summary>Reads a zero-terminated header string.</summary>
        private string ReadZeroTerminatedString(string charset) {
            ByteBuffer3 bytes = new ByteBuffer3();
            int value;
            int count = 0;
            // A zero byte or end of input ends the string. At most 500 bytes are kept and reaching
            // that limit counts as an error.
            while ((value = BaseStream2.ReadByte()) > 0 && count++ < 500) {
                bytes.u((byte)(value & 255));
            }
            // Adds one more for the terminating byte or the end marker that stopped the loop.
            TotalIn += count + (value > 0 ? 0 : 1);
            if (value == -1 || count == 500) {
                throw new PgpException(102, "File name unreadable.");
            }
            return TextCodec3.IsNullOrShort(charset) ? TextCodec3.DecodeDefaultText(bytes.r()) : TextCodec3.fh(bytes.r(), charset);
        }

        public bool CanReadMore() {
            try {
                return BaseStream2.GetLength() > 0;
            }
            catch (IOException) {
                return false;
            }
        }

        private void SeekToMarker() {
            BaseStream2.Seek(b.x);
        }

        internal long GetTrailerCrc() {
            return TrailerCrc;
        }

        /// <summary>
        /// Reads the CRC-32 from the last four bytes of the input and returns to the current position.
        /// </summary>
        public void ToArray() {
            try {
                // Saves the current position so the stream can be moved back after reading the
                // trailer.
                long position = RandomAccessStream.ReadPosition<Stream>(inputBuffer.BaseStream, 305, 'Ť');
                StaticTable.SeekStream<Stream>(inputBuffer.BaseStream, -4L, SeekOrigin.End, 18, 98);
                byte[] trailer = new byte[4];
                inputBuffer.ReadRange(trailer, 0, 4);
                // The mask keeps the CRC unsigned in a long, so a CRC with the top bit set does
                // not turn negative.
                TrailerCrc = ToBigEndianInt(trailer, 0, 4) & 4294967295L;
                StaticTable.SeekStream<Stream>(inputBuffer.BaseStream, position, SeekOrigin.Begin, 476, 428);
            }
            catch (Exception) {
            }
        }

        /// <summary>
        /// Reads the GZIP header.
        /// </summary>
        /// <param name="charset">The charset used to read the file name and comment.</param>
        public void ReadHeader(string charset) {
            // The bytes 31 and 139 identify GZIP; 8 is the deflate compression method.
            if (BaseStream2.ReadByte() != 31) {
                throw new PgpException(102, "The GZIP header is invalid.");
            }
            if (BaseStream2.ReadByte() != 139) {
                throw new PgpException(102, "The GZIP header is invalid.");
            }
            if (BaseStream2.ReadByte() != 8) {
                throw new PgpException(102, "The GZIP header is invalid.");
            }
            // The header flags.
            int flags = BaseStream2.ReadByte();
            // All reserved bits must be zero.
            if ((flags & 224) != 0) {
                throw new PgpException(102, "The GZIP header is invalid.");
            }
            // Adds the four bytes read directly above; ReadBigEndianInt and SkipHeaderByte count
            // their own bytes.
            TotalIn += 4L;
            // Modification time in seconds, followed by the extra-flags byte and the OS byte,
            // which are skipped.
            b.i = ReadBigEndianInt();
            SkipHeaderByte();
            SkipHeaderByte();
            // FEXTRA: a two-byte length, least significant byte first, then that many bytes that
            // are skipped; for example 0x10, 0x01 gives 272 bytes.
            if ((flags & 4) != 0) {
                int value = BaseStream2.ReadByte();
                TotalIn++;
                if (value == -1) {
                    throw new PgpException(102, "The GZIP header is invalid.");
                }
                int low = (byte)(value & 255);
                value = BaseStream2.ReadByte();
                TotalIn++;
                if (value == -1) {
                    throw new PgpException(102, "The GZIP header is invalid.");
                }
                int high = (byte)(value & 255);
                int extraLength = low + (high << 8);
                for (int i = 0; i < extraLength; i++) {
                    SkipHeaderByte();
                }
            }
            if ((flags & 8) != 0) {
                FileName = ReadZeroTerminatedString(charset);
            }
            if ((flags & 16) != 0) {
                comment = ReadZeroTerminatedString(charset);
            }
            // FHCRC: a two-byte header CRC, skipped without checking.
            if ((flags & 2) != 0) {
                SkipHeaderByte();
                SkipHeaderByte();
            }
            // A fresh CRC starts here, so only the inflated data counts, not the header.
            Checksum = new Crc32();
        }

        /// <summary>
        /// Returns the input bytes the inflater did not use to the underlying source.
        /// </summary>
        public void PushBackRemaining() {
            // Returns the unused input after the deflate data, such as the footer or a following
            // member, to the buffer so it can be read again; this needs BaseStream2 to be a
            // ReadWriteBuffer.
            byte[] remaining = Decoder.TakeAllOutput();
            ((ReadWriteBuffer)BaseStream2).AppendToBuffer(remaining, 0, remaining.Length);
            TotalIn -= remaining.Length;
            // A fresh Inflater is needed because the finished one cannot decode a new member.
            Decoder = new Inflater();
        }

        /// <summary>
        /// Reads the GZIP footer and checks the CRC-32 value.
        /// </summary>
        protected internal override void VerifyChecksum() {
            // The 8-byte footer holds the CRC-32 and then the input size; only the CRC is checked.
            byte[] footer = ReadFooter(FooterSize);
            long crc = ToBigEndianInt(footer, 0, 4) & 4294967295L;
            if (crc != Checksum.GetChecksum()) {
                throw new PgpException(127, "The CRC-32 checksum is incorrect.");
            }
        }

        public override void Close() {
            if (Closed) {
                return;
            }
            // Unlike the base class, this Close never reads the GZIP footer.
            if (ExpectedCrc != 0 && Checksum != null && (uint)ExpectedCrc != Checksum.GetChecksum()) {
                throw new PgpException(127, "The CRC checksum is incorrect.");
            }
            if (CloseUnderlying) {
                BaseStream2.Close();
            }
            Closed = true;
        }

        /// <summary>
        /// Size of the GZIP footer: a four-byte CRC-32 and a four-byte length.
        /// </summary>
        private static int FooterSize = 8;
    }
}
