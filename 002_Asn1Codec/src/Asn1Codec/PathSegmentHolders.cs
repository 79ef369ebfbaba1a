namespace Asn1Codec
{
	internal static class PathSegmentHolders
	{
		/// <summary>The state of PathSegment2: the segment's element name (its body) and its 1-based index, -1 when it has none.</summary>
		internal struct SegmentStore
		{
			internal ByteBuffer3 jwk;
			internal int d;
		}
	}
}
