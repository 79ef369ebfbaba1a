/*
 * Wraps a StreamBase as a forward-only, write-only System.IO.Stream, so data written through the
 * standard stream API lands in the wrapped target. Writes and flushes are forwarded directly,
 * while reads, seeking, length and position all throw NotSupportedException. Closing or disposing
 * closes the target and clears the reference, so later calls skip it.
 */
namespace Asn1Codec {
    internal class ChannelWriteStream : System.IO.Stream {
        /// <summary>
        /// Wrapped target. It is null after Close or Dispose, which is how a repeated close is
        /// detected.
        /// </summary>
        private StreamBase target;

        public override bool CanRead {
            get {
                bool canRead = false;
                return canRead;
            }
        }

        public override bool CanSeek {
            get {
                bool canSeek = false;
                return canSeek;
            }
        }

        public override bool CanWrite {
            get {
                bool canWrite = true;
                return canWrite;
            }
        }

        public override long Length {
            get {
                throw new System.NotSupportedException("Length property not supported.");
            }
        }

        public override long Position {
            get {
                throw new System.NotSupportedException("Position property not supported.");
            }
            set {
                throw new System.NotSupportedException("Length property not supported.");
            }
        }

        internal ChannelWriteStream(StreamBase stream) {
            target = stream;
        }

        /// <summary>
        /// The base Close is not called. The null check makes a second call a no-op.
        /// </summary>
        public override void Close() {
            if (target != null) {
                target.Close();
                target = null;
            }
        }

        protected override void Dispose(bool disposing) {
            if (target != null) {
                target.Close();
                target = null;
            }
            base.Dispose(disposing);
        }

        public override void Flush() {
            target.Flush();
        }

        public override int Read(byte[] buffer, int offset, int count) {
            throw new System.NotSupportedException("Reading not supported.");
        }

        public override int ReadByte() {
            throw new System.NotSupportedException("Reading not supported.");
        }

        public override long Seek(long offset, System.IO.SeekOrigin origin) {
            throw new System.NotSupportedException("Seeking not supported.");
        }

        public override void SetLength(long value) {
            throw new System.NotSupportedException("SetLength not supported.");
        }

        /// <summary>
        /// Hands the whole slice to the target in one call rather than byte by byte.
        /// </summary>
        public override void Write(byte[] buffer, int offset, int count) {
            target.WriteRange(buffer, offset, count);
        }

        /// <summary>
        /// The byte is widened to int for WriteIntAsByte, so 0xFF arrives as 255 and never as a
        /// negative value.
        /// </summary>
        public override void WriteByte(byte value) {
            target.WriteIntAsByte((int)value);
        }
    }
}
