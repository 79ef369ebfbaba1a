namespace Asn1Codec
{
    internal static class XNa
    {
        /// <summary>StringPair's two values and count.</summary>
        internal struct StringPairState
        {
            internal ByteBuffer3 O;
            internal ByteBuffer3 x;
            internal int Y;
        }
    }
}
