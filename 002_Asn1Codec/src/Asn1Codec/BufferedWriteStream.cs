/*
 * Collects written bytes in a ByteBuffer3 kept in a SignatureInfoBuilder.ProcessingState and
 * passes that buffer to the settings object's WriteProgressChunk. Both write methods append first.
 * Then, once Q() on the buffer reaches 0x20000, they pass the stream to ValueHelper2.FlushStream.
 * The stream is write-only: reading, seeking and SetLength throw OpmlException, Length and
 * Position report 0, and the Position setter does nothing.
 */
using System.IO;

namespace Asn1Codec
{
    internal sealed class BufferedWriteStream : Stream
    {
        private SignatureInfoBuilder.ProcessingState state;

        /// <summary>
        /// The settings object becomes the transformChain that receives the buffer in both Flush
        /// and Close, and each stream gets its own new buffer.
        /// </summary>
        internal BufferedWriteStream(IPgpSettings p)
        {
            this.state = new SignatureInfoBuilder.ProcessingState();
            this.state.digestBuffer = new ByteBuffer3();
            this.state.transformChain = p;
        }
        public void WriteSingleByte(int i)
        {
            this.state.digestBuffer.P((byte)i);
            // The check follows the append, so the byte that brings Q() to 0x20000 (131072) is
            // already in the buffer when ValueHelper2.FlushStream is called.
            if (this.state.digestBuffer.Q() >= 0x20000)
            {
                ValueHelper2.FlushStream<Stream>(this, '\u01FC', 479);
            }
        }
        public override void Write(byte[] p, int j, int r)
        {
            this.state.digestBuffer.S(BufferHelper.F(p, j, r), r);
            if (this.state.digestBuffer.Q() >= 0x20000)
            {
                ValueHelper2.FlushStream<Stream>(this, '<', 31);
            }
        }
        public override void Flush()
        {
            // When Q() is 0 or below nothing is handed on. Otherwise the buffer goes to
            // WriteProgressChunk and only then is l() called on it.
            if (this.state.digestBuffer.Q() > 0)
            {
                this.state.transformChain.WriteProgressChunk(this.state.digestBuffer);
                this.state.digestBuffer.l();
            }
        }
        public override void Close()
        {
            ValueHelper2.FlushStream<Stream>(this, '\u00BC', 159);
            // Here l() runs before the final WriteProgressChunk call, the reverse of the order
            // used in Flush.
            this.state.digestBuffer.l();
            this.state.transformChain.WriteProgressChunk(this.state.digestBuffer);
        }
        public override int Read(byte[] p, int j, int r)
        {
            throw new OpmlException(508, "Not implemented");
        }
        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new OpmlException(508, "Not implemented");
        }
        public override void SetLength(long value)
        {
            throw new OpmlException(508, "Not implemented");
        }
        public override bool CanRead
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
        public override bool CanSeek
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
                return 0;
            }
        }
        public override long Position
        {
            get
            {
                return 0;
            }
            set
            {
            }
        }
    }
}
