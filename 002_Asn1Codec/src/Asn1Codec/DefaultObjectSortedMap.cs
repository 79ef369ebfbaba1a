namespace Asn1Codec
{
	internal sealed class DefaultObjectSortedMap : ObjectSortedMap
	{
	}
}
