namespace Asn1Codec
{
	internal sealed partial class RdnSequenceElement
	{
		internal static int GetHashCodeOf<T>(T value, int key1, int key2)
		{
			return value.GetHashCode();
		}
	}
}
