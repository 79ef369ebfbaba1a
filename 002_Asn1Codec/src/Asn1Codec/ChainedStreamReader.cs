namespace Asn1Codec
{
    /// <summary>
    /// Reads bytes from a bit source, refilling it when needed.
    /// </summary>
    internal sealed class ChainedStreamReader : OutputStream
    {
        private SqlRecordReader.ColumnBuffer source;
        /// <summary>
        /// Constructs a new reader.
        /// </summary>
        /// <param name="c">The bit source.</param>
        /// <param name="d">The associated input.</param>
        public ChainedStreamReader(BitReader c, DoubleTryParser d)
        {
            source.Binding = c;
            F = d;
        }

        /// <summary>
        /// Reads one byte of data.
        /// </summary>
        /// <returns>The byte read.</returns>
        public override int ReadByte()
        {
            // When the bit source reports it needs more input, the associated input is asked to
            // refill it first.
            if (source.Binding.S())
            {
                F.i();
            }

            // Reads exactly eight bits, so each call returns one byte value from the source.
            int result = source.Binding.U(8);
            return result;
        }
    }
}
