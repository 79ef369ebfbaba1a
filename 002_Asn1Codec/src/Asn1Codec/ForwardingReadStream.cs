/*
 * Exposes a StreamAdapter as a read-only, non-seekable Stream. Read, ReadByte, Flush and Close
 * pass straight to the adapter. Every write, seek, SetLength, Length and Position member throws
 * NotSupportedException instead.
 */
using System;
using System.IO;

namespace Asn1Codec
{
    internal sealed class ForwardingReadStream : Stream
    {
        private StreamAdapter source;

        internal ForwardingReadStream(StreamAdapter p)
        {
            this.source = p;
        }
        public override bool CanRead
        {
            get
            {
                return true;
            }
        }
        public override bool CanSeek
        {
            get
            {
                return false;
            }
        }
        public override bool CanWrite
        {
            get
            {
                return false;
            }
        }
        public override long Length
        {
            get
            {
                throw new NotSupportedException("Length property not supported.");
            }
        }
        public override long Position
        {
            get
            {
                throw new NotSupportedException("Position property not supported.");
            }
            set
            {
                throw new NotSupportedException("Position property not supported.");
            }
        }
        public override void Close()
        {
            // Since Stream.Dispose calls Close, disposing this wrapper also closes the adapter it
            // was built on.
            this.source.Close();
            return;
        }
        public override void Flush()
        {
            this.source.Flush();
            return;
        }
        public override int Read(byte[] buffer, int offset, int count)
        {
            int t = this.source.ReadBlock(buffer, offset, count);
            // ReadBlock reports end of data as -1, but Stream.Read callers expect 0 at end of
            // stream, so -1 is mapped to 0 and any other count passes through unchanged.
            if (t == -1)
            {
                return 0;
            }
            return t;
        }
        public override int ReadByte()
        {
            // The adapter's value is returned as it is; Stream.ReadByte callers treat -1 as end of
            // stream, so no mapping like the one in Read is applied.
            return this.source.ReadByte();
        }
        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException("Seeking not supported.");
        }
        public override void SetLength(long value)
        {
            throw new NotSupportedException("SetLength not supported.");
        }
        public override void Write(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException("Write not supported.");
        }
        public override void WriteByte(byte value)
        {
            throw new NotSupportedException("Write not supported.");
        }
    }
}
