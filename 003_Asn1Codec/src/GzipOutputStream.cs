using System;

namespace Asn1Codec {
    /// <summary>
    /// A GZIP compression stream.
    /// </summary>
    /// <seealso href="http://www.faqs.org/rfcs/rfc1952.html"></seealso>
    internal sealed class GzipOutputStream : CipherOutputStream {
        /// <summary>GZIP file magic number (bytes 1 and 2 of the file).</summary>
        private static byte[] GzipMagic;
        /// <summary>Number of uncompressed bytes written.</summary>
        internal long BytesWritten;
        /// <summary>Modification time in seconds.</summary>
        internal long ModifiedTime;
        /// <summary>File comment for the GZIP file.</summary>
        private string comment;
        /// <summary>File name and CRC-32 of the uncompressed data.</summary>
        private PacketForwarder.ForwarderReference header;

        internal void SetModifiedTime(long milliseconds) {
            // The header stores whole seconds, so milliseconds are truncated; 1999 ms gives 1 s.
            ModifiedTime = milliseconds / 1000L;
        }

        /// <summary>
        /// Set the file comment for the GZIP file.
        /// </summary>
        public void SetComment(string value) {
            comment = value;
        }

        /// <summary>Gets the file comment for the GZIP file.</summary>
        public string GetComment() {
            return comment;
        }

        /// <summary>Sets the file name in the GZIP header.</summary>
        public void SetFileName(string value) {
            header.Label = value;
        }

        /// <summary>Gets the file name in the GZIP header.</summary>
        public string GetFileName() {
            return header.Label;
        }

        internal GzipOutputStream(StreamAdapter output, string charset, IByteSink sink) {
            header = new PacketForwarder.ForwarderReference();
            ModifiedTime = 0L;
            comment = "";
            header.Label = "";
            Label = "";
            header.Reference = new Crc32();
            Chain = new BufferedStreamWriter(output, sink);
            Sink = new IStreamHolder(Chain);
            HeaderWritten = false;
            BytesWritten = 0L;
            Label = charset;
        }

        public GzipOutputStream(StreamAdapter output) : this(output, "", (IByteSink)null) {
        }

        protected internal override void WriteHeader() {
            // Magic bytes 31 and 139, then method 8.
            Chain.Write(GzipMagic, 0, 2);
            // Compression method 8 = deflate.
            Chain.WriteByte(8);
            int flags = 0;
            // Flags 16 (comment) and 8 (file name) must agree with the strings written below, or a
            // reader would read the fields wrongly.
            if (StringLengthHelper.J<string>(comment, 345, 378) > 0) {
                flags |= 16;
            }
            if (StringLengthHelper.J<string>(header.Label, 402, 433) > 0) {
                flags |= 8;
            }
            Chain.WriteByte(flags);
            // A time of zero means none was set, so the current time is used.
            if (ModifiedTime == 0L) {
                DateTime now = TokenBuffer.CurrentTimestamp(261, 334);
                SetModifiedTime(TimeConverter.K(Block16CipherTransform.ComputeTickValue(ref now, 570, 'ɮ')));
            }
            // The GZIP header keeps only the low 32 bits of the time in seconds.
            WriteFlag((int)(ModifiedTime & 4294967295L));
            // Extra flags.
            Chain.WriteByte(0);
            // Operating system: unknown.
            Chain.WriteByte(255);
            if (StringLengthHelper.J<string>(header.Label, 8, 43) > 0) {
                byte[] nameBytes = PemEncodingHelper.IsNullOrShort(Label) ? PemEncodingHelper.EncodeDefault(header.Label) : PemEncodingHelper.EncodeWithCharset(header.Label, Label);
                Chain.Write(nameBytes, 0, nameBytes.Length);
                // A zero byte ends the name, so a name containing zero bytes would be cut short
                // when read.
                Chain.WriteByte(0);
            }
            if (StringLengthHelper.J<string>(comment, 816, 787) > 0) {
                byte[] commentBytes = PemEncodingHelper.IsNullOrShort(Label) ? PemEncodingHelper.EncodeDefault(comment) : PemEncodingHelper.EncodeWithCharset(comment, Label);
                Chain.Write(commentBytes, 0, commentBytes.Length);
                Chain.WriteByte(0);
            }
        }

        public override void WriteRange(byte[] buffer, int offset, int count) {
            base.WriteRange(buffer, offset, count);
            // The CRC and count cover the uncompressed bytes given to this method, not the
            // compressed output.
            header.Reference.Update(buffer, offset, count);
            BytesWritten += count;
        }

        /// <summary>Writes the CRC-32 value, and uncompressed data length.</summary>
        protected internal override void WriteFooter() {
            WriteFlag((int)(header.Reference.GetChecksum() & 4294967295L));
            // ISIZE is the input length modulo 2^32, so inputs of 4 GiB or more wrap around.
            WriteFlag((int)(BytesWritten & 4294967295L));
        }

        static GzipOutputStream() {
            GzipMagic = new byte[] { 31, 139 };
        }
    }
}
