namespace Asn1Codec
{
    internal sealed partial class ErrorSlot
    {
        /// <summary>
        /// Poly1305Mac's state: k the clamped multiplier and O the pad (four words each), w the
        /// five-word accumulator, F the partial 16-byte block with A bytes in it, H the last tag.
        /// </summary>
        internal sealed class Poly1305State
        {
            internal uint[] O;
            internal uint[] k;
            internal uint[] w;
            internal int A;
            internal byte[] F;
            internal byte[] H;
        }
    }
}
