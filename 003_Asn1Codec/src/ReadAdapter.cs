/*
 * Exposes a StreamAdapter as a write-only System.IO.Stream. CanRead reports false, and Write,
 * WriteByte, Flush and Close forward to the adapter. Reading, seeking, length and position all
 * throw NotSupportedException.
 */
namespace Asn1Codec {
    internal sealed class ReadAdapter : System.IO.Stream {
        /// <summary>
        /// Adapter that receives every write. It is not cleared on Close, so each Close call
        /// reaches the adapter again.
        /// </summary>
        private StreamAdapter target;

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

        internal ReadAdapter(StreamAdapter stream) {
            target = stream;
        }

        /// <summary>
        /// Also the path taken by Dispose(), since Stream.Dispose calls Close, and no Dispose(bool)
        /// override is declared here.
        /// </summary>
        public override void Close() {
            target.Close();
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
        /// Passes buffer, offset and count straight to WriteRange in one call.
        /// </summary>
        public override void Write(byte[] buffer, int offset, int count) {
            target.WriteRange(buffer, offset, count);
        }

        /// <summary>
        /// Widens the byte to int for the adapter's Write, so the value stays within 0 to 255.
        /// </summary>
        public override void WriteByte(byte value) {
            target.Write((int)value);
        }
    }
}
