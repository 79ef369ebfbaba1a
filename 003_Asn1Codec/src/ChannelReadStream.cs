/*
 * Wraps a StreamBase as a forward-only, read-only System.IO.Stream, so code that expects the
 * standard stream API can pull bytes from it. Reads and flushes go straight to the wrapped source.
 * Length, position, seeking and every write member throw NotSupportedException. Close and Dispose
 * both close the source and then drop the reference, so the source is closed once however many
 * times either is called.
 */
namespace Asn1Codec {
    internal class ChannelReadStream : System.IO.Stream {
        /// <summary>
        /// Wrapped source, set by the constructor and cleared to null on Close or Dispose.
        /// </summary>
        private StreamBase source;

        public override bool CanRead {
            get {
                bool canRead = true;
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
                bool canWrite = false;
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

        internal ChannelReadStream(StreamBase stream) {
            source = stream;
        }

        /// <summary>
        /// The base Close is not called here. A repeated call finds source null and does nothing.
        /// </summary>
        public override void Close() {
            if (source != null) {
                source.Close();
                source = null;
            }
        }

        /// <summary>
        /// Uses the same null check as Close, so whichever of the two runs first closes the source,
        /// and a later one only reaches the base call.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (source != null) {
                source.Close();
                source = null;
            }
            base.Dispose(disposing);
        }

        public override void Flush() {
            source.Flush();
        }

        public override int Read(byte[] buffer, int offset, int count) {
            var bytesRead = source.ReadBytes(buffer, offset, count);
            int result;
            // A -1 from ReadBytes is mapped to 0, the value Stream.Read callers take as no more
            // data. For example, a result of -1 returns 0, while 5 returns 5.
            if ((bytesRead == -1)) {
                result = 0;
            } else {
                result = bytesRead;
            }
            return result;
        }

        /// <summary>
        /// Passed through unchanged, since Stream.ReadByte also uses -1 for end of stream and 0 to
        /// 255 for a byte.
        /// </summary>
        public override int ReadByte() {
            var value = source.ReadByte();
            return value;
        }

        public override long Seek(long offset, System.IO.SeekOrigin origin) {
            throw new System.NotSupportedException("Seeking not supported.");
        }

        public override void SetLength(long value) {
            throw new System.NotSupportedException("SetLength not supported.");
        }

        public override void Write(byte[] buffer, int offset, int count) {
            throw new System.NotSupportedException("Write not supported.");
        }

        public override void WriteByte(byte value) {
            throw new System.NotSupportedException("Write not supported.");
        }
    }
}
