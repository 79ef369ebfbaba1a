/*
 * Reads compressed bytes from baseStream and returns the decompressed bytes an Inflater produces,
 * optionally running CRC-32 over that output. ReadBlock asks the decoder for output. When the
 * decoder has none and needs input, FillInputBuffer reads the next block into inputBuffer and
 * either appends it to the decoder or signals end of stream. Flush acts as close: it checks the
 * CRC, runs the VerifyEnd hook and marks the stream closed, after which reads throw. ReadCrc,
 * ReadHeaderMarker and ReadFooter read bytes around the compressed data, and every raw byte they
 * read is counted in totalRead.
 */
using System;
using System.IO;

namespace Ciphers
{
    internal class CompressionInputStream : StreamWrapper, IDecoder
    {
        protected internal bool isClosed;
        protected internal Inflater rangeDecoder;
        protected internal byte[] inputBuffer;
        protected internal int bufferCount;
        protected internal long totalRead;
        protected internal Checksum checksum;
        /// <summary>
        /// Zero disables the check in Flush even when a checksum exists.
        /// </summary>
        internal int expectedCrc;
        private byte[] singleByte;
        protected internal bool leaveOpen;
        protected internal StreamWrapper baseStream;
        /// <summary>
        /// Set by RequestFinish; makes FillInputBuffer return 0 at the end of the base input
        /// without notifying the decoder.
        /// </summary>
        private bool finishRequested;
        /// <summary>
        /// Its StopOnEmpty flag, set through SetHeaderFlag, lets ReadBlock return 0 after an empty
        /// fill instead of looping.
        /// </summary>
        private ListAccess.FieldSet.HeaderState headerState;
        internal string fileName;
        internal bool isEnded;

        public void SetLeaveOpen(bool value)
        {
            leaveOpen = value;
        }

        public CompressionInputStream(StreamWrapper input)
        {
            headerState = new ListAccess.FieldSet.HeaderState();
            totalRead = 0L;
            checksum = null;
            expectedCrc = 0;
            singleByte = new byte[1];
            leaveOpen = false;
            headerState.StopOnEmpty = false;
            finishRequested = false;
            baseStream = input;
            rangeDecoder = new Inflater();
            bufferCount = 0;
            inputBuffer = new byte[4096];
            isClosed = false;
        }

        public CompressionInputStream(StreamWrapper input, Inflater decoder, int bufferSize)
        {
            headerState = new ListAccess.FieldSet.HeaderState();
            totalRead = 0L;
            checksum = null;
            expectedCrc = 0;
            singleByte = new byte[1];
            leaveOpen = false;
            headerState.StopOnEmpty = false;
            finishRequested = false;
            baseStream = input;
            rangeDecoder = decoder;
            bufferCount = 0;
            inputBuffer = new byte[bufferSize];
            isClosed = false;
        }

        /// <summary>
        /// A CRC-32 checksum is created and crc is kept only when verifyCrc is true; otherwise
        /// checksum stays null and Flush checks nothing.
        /// </summary>
        public CompressionInputStream(StreamWrapper input, Inflater decoder, int bufferSize, int crc, bool verifyCrc)
        {
            headerState = new ListAccess.FieldSet.HeaderState();
            totalRead = 0L;
            checksum = null;
            expectedCrc = 0;
            singleByte = new byte[1];
            leaveOpen = false;
            headerState.StopOnEmpty = false;
            finishRequested = false;
            baseStream = input;
            rangeDecoder = decoder;
            bufferCount = 0;
            inputBuffer = new byte[bufferSize];
            if (verifyCrc)
            {
                checksum = new Crc32Checksum();
                expectedCrc = crc;
            }
            isClosed = false;
        }

        /// <summary>
        /// Not a byte count: returns 1 while the decoder is unfinished and 0 after it finishes.
        /// </summary>
        public override int Available()
        {
            if (isClosed)
            {
                throw new IOException("Input stream was already closed.");
            }
            return rangeDecoder.IsFinished() ? 0 : 1;
        }

        /// <summary>
        /// Closes the stream. The stored CRC is cast through uint so a negative int compares as its
        /// unsigned value; for example, -1 matches 4294967295. The base stream is flushed only when
        /// leaveOpen is set, and a second call returns at once.
        /// </summary>
        public override void Flush()
        {
            if (isClosed)
            {
                return;
            }
            if (expectedCrc != 0 && checksum != null)
            {
                if ((long)(uint)expectedCrc != checksum.GetValue())
                {
                    throw new CodecException(127, "The CRC checksum is incorrect.");
                }
            }
            if (rangeDecoder.IsFinished())
            {
                VerifyEnd();
            }
            if (leaveOpen)
            {
                baseStream.Flush();
            }
            isClosed = true;
        }

        /// <summary>
        /// Sets finishRequested to true whatever value is passed.
        /// </summary>
        public void RequestFinish(bool value)
        {
            finishRequested = true;
        }

        /// <summary>
        /// Returns the number of bytes read, or 0 when a finish was requested and nothing arrived.
        /// A negative count ends the decoder's input instead of appending to it.
        /// </summary>
        protected internal int FillInputBuffer()
        {
            bufferCount = baseStream.ReadBlock(inputBuffer, 0, inputBuffer.Length);
            totalRead += bufferCount;
            if (finishRequested && bufferCount <= 0)
            {
                return 0;
            }
            if (bufferCount < 0)
            {
                rangeDecoder.OnEndOfStream();
            }
            else
            {
                rangeDecoder.AppendInput(inputBuffer, 0, bufferCount);
            }
            return bufferCount;
        }

        public override int ReadByte()
        {
            int read = ReadBlock(singleByte, 0, 1);
            if (read > 0)
            {
                // Masking to 0–255 keeps byte value 255 distinct from the -1 end marker.
                return singleByte[0] & 255;
            }
            return -1;
        }

        public override int ReadBlock(byte[] data, int offset, int count)
        {
            if (isClosed)
            {
                throw new IOException("Input stream was already closed.");
            }
            if (offset < 0 || offset + count > data.Length)
            {
                throw new Exception("Array index out of bounds.");
            }
            // Loops until output appears. Returns -1 once the decoder has finished. Throws
            // CodecException 199 when the decoder has no output yet wants no input, since
            // refilling could not help. Otherwise it refills and tries again.
            while (true)
            {
                int read = rangeDecoder.Inflate(data, offset, count);
                // The checksum is updated with every inflated span, including empty ones.
                if (checksum != null)
                {
                    checksum.Update(data, offset, read);
                }
                if (read > 0)
                {
                    return read;
                }
                if (rangeDecoder.IsFinished())
                {
                    return -1;
                }
                if (!rangeDecoder.NeedsInput())
                {
                    throw new CodecException(199, "Internal error.");
                }
                int filled = FillInputBuffer();
                if (filled == 0 && headerState.StopOnEmpty)
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Skips count decompressed bytes by reading them into a scratch buffer at most 1000 at a
        /// time, and returns how many were skipped. For example, requesting 2500 from a stream that
        /// ends after 1200 reads 1000, then 200, then hits the end and returns 1200.
        /// </summary>
        public override long Seek(long count)
        {
            byte[] skipBuffer = new byte[1000];
            long requested = count;
            do
            {
                int read = ReadBlock(skipBuffer, 0, (int)(count > 1000L ? 1000L : count));
                if (read <= 0)
                {
                    return requested - count;
                }
                count -= read;
            }
            while (count != 0L);
            return requested;
        }

        public long GetTotalRead()
        {
            return totalRead;
        }

        public void SetHeaderFlag(bool value)
        {
            headerState.StopOnEmpty = value;
        }

        /// <summary>
        /// Reads four raw bytes directly from baseStream rather than through the decoder and
        /// combines them with DecodeBigEndian; a short stream throws IOException.
        /// </summary>
        protected internal int ReadCrc()
        {
            byte[] bytes = new byte[4];
            for (int index = 0; index < 4; index++)
            {
                int value = baseStream.ReadByte();
                totalRead++;
                if (value == -1)
                {
                    throw new IOException("Could not read from underlying input stream.");
                }
                bytes[index] = (byte)value;
            }
            return DecodeBigEndian(bytes, 0, 4);
        }

        /// <summary>
        /// Treats data[offset] as the least significant byte: bytes 01 02 03 04 give 0x04030201.
        /// </summary>
        protected internal int DecodeBigEndian(byte[] data, int offset, int count)
        {
            int result = 0;
            for (int index = count - 1; index >= 0; index--)
            {
                result = (result << 8) + (data[offset + index] & 255);
            }
            return result;
        }

        /// <summary>
        /// Hook that Flush runs once the decoder has finished; it does nothing here.
        /// </summary>
        protected internal virtual void VerifyEnd()
        {
        }

        /// <summary>
        /// Consumes one byte without checking its value; only end of stream is an error.
        /// </summary>
        protected internal void ReadHeaderMarker()
        {
            if (baseStream.ReadByte() == -1)
            {
                throw new CodecException(102, "The header is invalid.");
            }
            totalRead++;
        }

        /// <summary>
        /// Fills a footer of length bytes, first with whatever TakeOutput returns from the decoder
        /// and then from baseStream. For example, length 8 with 3 bytes from the decoder reads 5
        /// more. End of stream or an IOException becomes CodecException 127.
        /// </summary>
        protected internal byte[] ReadFooter(int length)
        {
            byte[] footer = new byte[length];
            byte[] remaining = rangeDecoder.TakeOutput(length);
            ArrayUtil.Copy(remaining, 0, footer, 0, remaining.Length);
            if (remaining.Length < length)
            {
                try
                {
                    for (int index = remaining.Length; index < length; index++)
                    {
                        int value = baseStream.ReadByte();
                        totalRead++;
                        if (value == -1)
                        {
                            throw new CodecException(127, "The footer is truncated or absent.");
                        }
                        footer[index] = (byte)value;
                    }
                }
                catch (IOException)
                {
                    throw new CodecException(127, "The footer is truncated or absent.");
                }
            }
            return footer;
        }
        /// <summary>
        /// IDecoder member that returns the same count as GetTotalRead.
        /// </summary>
        long IDecoder.z()
        {
            return GetTotalRead();
        }
    }
}
