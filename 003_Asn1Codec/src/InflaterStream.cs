using System;
using System.IO;

namespace Asn1Codec {
    /// <summary>
    /// Stream that inflates DEFLATE data read from BaseStream2 and optionally keeps a CRC-32 of the
    /// inflated bytes in Checksum; subclasses check the format footer through VerifyChecksum.
    /// </summary>
    internal class InflaterStream : BufferedStreamBase, ILongSource {
        protected internal bool Closed;
        /// <summary>Inflates the compressed input.</summary>
        protected internal Inflater Decoder;
        protected internal byte[] Buffer2;
        protected internal int LastRead;
        protected internal long TotalIn;
        /// <summary>
        /// This checksum reflects the CRC32 for the decompressed data.
        /// </summary>
        protected internal IBlockSource Checksum;
        /// <summary>
        /// Expected (if supplied in the stream) CRC32 checksum for inflated data.
        /// </summary>
        internal int ExpectedCrc;
        private byte[] singleByte;
        protected internal bool CloseUnderlying;
        /// <summary>The underlying input stream.</summary>
        protected internal BufferedStreamBase BaseStream2;
        internal string FileName;
        internal long TrailerCrc;

        public void SetCloseUnderlying(bool value) {
            CloseUnderlying = value;
        }

        public InflaterStream(BufferedStreamBase input) {
            TotalIn = 0L;
            Checksum = null;
            ExpectedCrc = 0;
            singleByte = new byte[1];
            CloseUnderlying = false;
            IsTransformed = false;
            IsClosed = false;
            BaseStream2 = input;
            Decoder = new Inflater();
            LastRead = 0;
            // Compressed bytes are read from the underlying stream in chunks of this size, 4096 by
            // default.
            Buffer2 = new byte[4096];
            Closed = false;
        }

        public InflaterStream(BufferedStreamBase input, Inflater decoder, int bufferSize) {
            TotalIn = 0L;
            Checksum = null;
            ExpectedCrc = 0;
            singleByte = new byte[1];
            CloseUnderlying = false;
            IsTransformed = false;
            IsClosed = false;
            BaseStream2 = input;
            Decoder = decoder;
            LastRead = 0;
            Buffer2 = new byte[bufferSize];
            Closed = false;
        }

        public InflaterStream(BufferedStreamBase input, Inflater decoder, int bufferSize, int expectedCrc, bool verifyCrc) {
            TotalIn = 0L;
            Checksum = null;
            ExpectedCrc = 0;
            singleByte = new byte[1];
            CloseUnderlying = false;
            IsTransformed = false;
            IsClosed = false;
            BaseStream2 = input;
            Decoder = decoder;
            LastRead = 0;
            Buffer2 = new byte[bufferSize];
            // Without verifyCrc, Checksum stays null, so ReadRange keeps no running CRC and Close
            // skips the comparison.
            if (verifyCrc) {
                Checksum = new Crc32();
                ExpectedCrc = expectedCrc;
            }
            Closed = false;
        }

        /// <summary>Returns 0 if the end of the inflated data has been reached, otherwise 1.</summary>
        public override int GetLength() {
            // A closed stream has no valid end-of-data state to report.
            if (Closed) {
                throw new IOException("Input stream was already closed.");
            }
            return Decoder.IsFinished() ? 0 : 1;
        }

        /// <summary>
        /// Close the input stream, checking the CRC of the inflated data.
        /// </summary>
        public override void Close() {
            if (Closed) {
                return;
            }
            // An ExpectedCrc of zero turns this comparison off, so data whose real CRC-32 is zero
            // is never checked here. The cast to uint is needed because GetChecksum yields an
            // unsigned value.
            if (ExpectedCrc != 0 && Checksum != null && (uint)ExpectedCrc != Checksum.GetChecksum()) {
                throw new PgpException(127, "The CRC checksum is incorrect.");
            }
            // The footer is read only once all inflated output has been drained; closing early
            // skips the footer check.
            if (Decoder.IsFinished()) {
                VerifyChecksum();
            }
            if (CloseUnderlying) {
                BaseStream2.Close();
            }
            Closed = true;
        }

        public void MarkFinished(bool finished) {
            // The argument is ignored; any call sets IsClosed, after which FillBuffer returns 0 on
            // end of input instead of reporting an early end.
            IsClosed = true;
        }

        /// <summary>Reads more compressed bytes from the underlying stream into the inflater.</summary>
        protected internal int FillBuffer() {
            // TotalIn counts the compressed bytes read, including those the inflater does not use;
            // PushBackRemaining later subtracts any returned bytes.
            LastRead = BaseStream2.ReadRange(Buffer2, 0, Buffer2.Length);
            TotalIn += LastRead;
            // This must come before the negative check, so a marked stream stops quietly rather
            // than raising the early-end error.
            if (IsClosed && LastRead <= 0) {
                return 0;
            }
            if (LastRead < 0) {
                // The underlying input stream has no more data, but the inflation is not finished.
                Decoder.OnStreamEndedEarly();
            }
            else {
                Decoder.AppendInput(Buffer2, 0, LastRead);
            }
            return LastRead;
        }

        public override int ReadByte() {
            int read = ReadRange(singleByte, 0, 1);
            return read > 0 ? singleByte[0] & 255 : -1;
        }

        /// <summary>Reads (inflates) decompressed bytes into the given array.</summary>
        public override int ReadRange(byte[] buffer, int offset, int count) {
            if (Closed) {
                throw new IOException("Input stream was already closed.");
            }
            // Only offset and the upper bound are checked; a count of zero or less is rejected
            // later by Inflater.Inflate.
            if (offset < 0 || offset + count > buffer.Length) {
                throw new Exception("Array index out of bounds.");
            }
            while (true) {
                int read = Decoder.Inflate(buffer, offset, count);
                // The CRC is updated before the zero check, with the actual count read, so only
                // bytes handed to the caller go into the checksum.
                if (Checksum != null) {
                    Checksum.Update(buffer, offset, read);
                }
                if (read > 0) {
                    return read;
                }
                // Returns -1, not 0, at the end of data, matching the ReadByte convention.
                if (Decoder.IsFinished()) {
                    return -1;
                }
                // The inflater produced nothing, is not finished and has input, which shows an
                // inconsistent decoder state.
                if (!Decoder.NeedsInput()) {
                    throw new PgpException(199, "Internal error.");
                }
                // We aren't done with the compressed data, so try getting some more.
                int filled = FillBuffer();
                // With SetNeedsInput(true), an empty read returns 0 to the caller instead of
                // looping again for more input.
                if (filled == 0 && IsTransformed) {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Skip n bytes of inflated data.
        /// </summary>
        public override long Seek(long n) {
            byte[] skipBuffer = new byte[1000];
            long requested = n;
            int read;
            // Reads at most 1000 bytes at a time; stops early at end of data and returns the
            // number of bytes actually skipped.
            while ((read = ReadRange(skipBuffer, 0, (int)(n > 1000L ? 1000L : n))) > 0) {
                n -= read;
                if (n == 0L) {
                    return requested;
                }
            }
            return requested - n;
        }

        public long GetTotalIn() {
            return TotalIn;
        }

        public void SetNeedsInput(bool value) {
            IsTransformed = value;
        }

        /// <summary>Reads a 4-byte integer as used by GZIP.</summary>
        protected internal int ReadBigEndianInt() {
            // Despite its name, this reads 4 bytes least significant first, as GZIP stores them;
            // see ToBigEndianInt.
            byte[] bytes = new byte[4];
            for (int i = 0; i < 4; i++) {
                int value = BaseStream2.ReadByte();
                TotalIn++;
                if (value == -1) {
                    throw new IOException("Could not read from underlying input stream.");
                }
                bytes[i] = (byte)value;
            }
            return ToBigEndianInt(bytes, 0, 4);
        }

        /// <summary>
        /// Converts a section of the bytes just read to an integer, the last byte being the most significant.
        /// </summary>
        protected internal int ToBigEndianInt(byte[] bytes, int offset, int length) {
            int value = 0;
            // Walks from the last byte to the first, so bytes 01 02 03 04 give 0x04030201.
            for (int i = length - 1; i >= 0; i--) {
                value = (value << 8) + (bytes[offset + i] & 255);
            }
            return value;
        }

        /// <summary>Checks the footer of the data once the inflation has finished.</summary>
        protected internal virtual void VerifyChecksum() {
        }

        /// <summary>Skips a single header byte.</summary>
        protected internal void SkipHeaderByte() {
            if (BaseStream2.ReadByte() == -1) {
                throw new PgpException(102, "The header is invalid.");
            }
            TotalIn++;
        }

        /// <summary>
        /// Reads the footer, first from the input left in the inflater and then from the underlying stream.
        /// </summary>
        protected internal byte[] ReadFooter(int size) {
            byte[] footer = new byte[size];
            // Footer bytes may already sit in the inflater's unused input after the last block, so
            // those are taken first and the rest is read from the underlying stream.
            byte[] available = Decoder.TakeOutputUpTo(size);
            ArrayCopier.F(available, 0, footer, 0, available.Length);
            if (available.Length < size) {
                try {
                    for (int i = available.Length; i < size; i++) {
                        int value = BaseStream2.ReadByte();
                        TotalIn++;
                        if (value == -1) {
                            throw new PgpException(127, "The footer is truncated or absent.");
                        }
                        footer[i] = (byte)value;
                    }
                }
                catch (IOException) {
                    throw new PgpException(127, "The footer is truncated or absent.");
                }
            }
            return footer;
        }

        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        internal struct StreamPair {
            internal ByteBuffer2 A;
            internal ByteBuffer2 B;
        }
    }
}
