namespace Asn1Codec
{
	internal sealed partial class ListingParser
	{
		internal static System.Type ResolveType<T0>(object value, int key1, int key2) {
			return value.GetType();
		}
	}
}
