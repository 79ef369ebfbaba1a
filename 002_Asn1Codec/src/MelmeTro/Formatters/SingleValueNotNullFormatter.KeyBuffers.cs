namespace MelmeTro.Formatters {
    public abstract partial class SingleValueNotNullFormatter {
        /// <summary>
        /// The working buffers of Asn1Codec.Md5Hash: the four chaining words, the 64-bit bit count
        /// as two words (low half first) and the partial 64-byte block.
        /// </summary>
        internal sealed class KeyBuffers {
            internal uint[] Words;
            internal uint[] Schedule;
            internal byte[] Block;
        }
    }
}
