namespace Asn1Codec
{
    internal static class StringPairHolders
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
