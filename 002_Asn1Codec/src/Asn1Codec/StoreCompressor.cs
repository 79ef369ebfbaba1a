namespace Asn1Codec
{
    /// <summary>
    /// The zip writer's deflate codec (method 8) on CodecBase2: it runs the built deflate compressor DeflateEncoder, whose
    /// base CodecBase is CodecBase2's twin (the same states: 1 finishes the stream, 3 flushes a block, 2 is done), handing
    /// it this codec's input range and state before each block and taking back what it consumed and wrote.
    /// </summary>
    internal sealed class StoreCompressor : CodecBase2
    {
        private DeflateEncoder encoder = new DeflateEncoder();

        /// <summary>The state last taken from the encoder: a different one was set by MarkDecoding, MarkFinished or ResetState.</summary>
        private int seenState;

        public StoreCompressor()
        {
            bits = new BitWriter2();
        }

        public void SetLevel(int level)
        {
            encoder.SetCompressionLevel(level);
        }

        public override void ResetState()
        {
            base.ResetState();
            encoder.Reset();
            seenState = state;
        }

        public override int ProcessBlock(byte[] buffer, int offset, int count)
        {
            if (state != seenState)
            {
                encoder.State = state;
            }
            encoder.SetInputRange(input, inputPosition, inputEnd - inputPosition);
            int written = encoder.Process(buffer, offset, count);
            inputPosition = encoder.InputPos;
            totalBytes = encoder.TotalIn;
            // Done only once the encoder's last bytes are out; till then the stream is still finishing.
            state = (encoder.State == StateDone && !encoder.IsDone()) ? StateFinishing : encoder.State;
            seenState = state;
            return written;
        }
    }
}
