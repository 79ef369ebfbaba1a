using System.IO;
using System.IO.Compression;

namespace Asn1Codec
{
    /// <summary>
    /// The compressing engine behind EncryptionStreamBase: without a codec the bytes written are
    /// raw deflate (RFC 1951) data for the sink; with a codec the codec takes the bytes, and its
    /// output, read from its bit writer, goes to the sink.
    /// </summary>
    internal sealed partial class Pipeline
    {
        private Sink sink;
        private CodecBase2 codec;
        private CompressionLevel level = CompressionLevel.Optimal;
        private DeflateStream deflater;
        private byte[] chunk = new byte[4096];

        public Pipeline(Sink sink)
        {
            this.sink = sink;
        }

        public Pipeline(Sink sink, BlockEncoder2 encoder)
        {
            this.sink = sink;
            this.codec = encoder;
        }

        /// <summary>
        /// Level 0 stores, 1 to 5 favour speed, higher levels favour size; takes effect for
        /// data not yet written.
        /// </summary>
        public void P(int level)
        {
            this.level = level == 0 ? CompressionLevel.NoCompression : level < 6 ? CompressionLevel.Fastest : CompressionLevel.Optimal;
        }

        public void XR(byte[] data, int offset, int count)
        {
            if (codec == null)
            {
                if (deflater == null)
                {
                    deflater = new DeflateStream(new SinkStream(sink), level, true);
                }
                deflater.Write(data, offset, count);
                return;
            }
            codec.SetInputRange(data, offset, count);
            while (!codec.IsAtBlockEnd())
            {
                codec.ProcessBlock(chunk, 0, chunk.Length);
                Drain();
            }
        }

        /// <summary>
        /// Ends the compressed data: the final deflate block, or the codec's last output.
        /// </summary>
        public void sq()
        {
            if (codec == null)
            {
                if (deflater == null)
                {
                    deflater = new DeflateStream(new SinkStream(sink), level, true);
                }
                deflater.Dispose();
                return;
            }
            codec.MarkDecoding();
            while (!codec.IsAtFinalState())
            {
                codec.ProcessBlock(chunk, 0, chunk.Length);
                Drain();
            }
        }

        /// <summary>
        /// Passes on all that was written so far (a deflate sync flush).
        /// </summary>
        public void B()
        {
            if (codec == null)
            {
                if (deflater != null)
                {
                    deflater.Flush();
                }
                return;
            }
            int count;
            while ((count = codec.ReadRaw(chunk, 0, chunk.Length)) > 0)
            {
                sink.Write(chunk, 0, count);
            }
        }

        private void Drain()
        {
            int count;
            while ((count = codec.ReadRange(chunk, 0, chunk.Length)) > 0)
            {
                sink.Write(chunk, 0, count);
            }
        }

        /// <summary>
        /// The put methods write header and trailer fields straight to the sink, high byte first.
        /// </summary>
        public void Q(int value)
        {
            sink.WriteByte(value >> 8);
            sink.WriteByte(value);
        }

        public void h(int value)
        {
            Q(value >> 16);
            Q(value);
        }

        public void v(int value)
        {
            sink.WriteByte(value);
        }

        /// <summary>
        /// Output the codec hands back through its IArchive: straight to the sink.
        /// </summary>
        public void K(byte[] data, int count)
        {
            sink.Write(data, 0, count);
        }

        private sealed class SinkStream : Stream
        {
            private Sink sink;

            public SinkStream(Sink sink)
            {
                this.sink = sink;
            }

            public override bool CanRead { get { return false; } }
            public override bool CanSeek { get { return false; } }
            public override bool CanWrite { get { return true; } }
            public override long Length { get { throw new System.NotSupportedException(); } }
            public override long Position { get { throw new System.NotSupportedException(); } set { throw new System.NotSupportedException(); } }
            public override void Flush() { }
            public override int Read(byte[] buffer, int offset, int count) { throw new System.NotSupportedException(); }
            public override long Seek(long offset, SeekOrigin origin) { throw new System.NotSupportedException(); }
            public override void SetLength(long value) { throw new System.NotSupportedException(); }
            public override void Write(byte[] buffer, int offset, int count) { sink.Write(buffer, offset, count); }
        }
    }
}
