namespace Asn1Codec
{
    internal static partial class XgT
    {
        /// <summary>What a PathSegment2 keeps of its step: the element name (jwk) and its index predicate (d, -1 for none).</summary>
        internal struct SegmentStore
        {
            internal int d;
            internal ByteBuffer3 jwk;
        }
    }
}
