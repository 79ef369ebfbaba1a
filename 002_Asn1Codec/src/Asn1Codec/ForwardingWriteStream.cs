/*
 * Exposes a StreamAdapter as a write-only, non-seekable Stream, the write-side counterpart of
 * ForwardingReadStream. Write hands the same buffer, offset and count to WriteRange, and WriteByte
 * passes the byte on as an int. Flush and Close are forwarded, while reading, seeking, SetLength,
 * Length and Position throw NotSupportedException.
 */
using System;
using System.IO;

namespace Asn1Codec
{
    internal sealed class ForwardingWriteStream : Stream
    {
        private StreamAdapter target;

        internal ForwardingWriteStream(StreamAdapter p)
        {
            this.target = p;
        }
        public override bool CanRead
        {
            get
            {
                return false;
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
                return true;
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
            // Since Stream.Dispose calls Close, disposing this wrapper also closes the adapter.
            this.target.Close();
            return;
        }
        public override void Flush()
        {
            // No buffering happens in this wrapper, so Flush only forwards to the adapter.
            this.target.Flush();
            return;
        }
        public override int Read(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException("Reading not supported.");
        }
        public override int ReadByte()
        {
            throw new NotSupportedException("Reading not supported.");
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
            // Offset and count are not range-checked here before WriteRange is called.
            this.target.WriteRange(buffer, offset, count);
        }
        public override void WriteByte(byte value)
        {
            // The cast to int widens the byte, so the value passed stays in 0 to 255.
            this.target.WriteByte((int)value);
        }
    }
}
