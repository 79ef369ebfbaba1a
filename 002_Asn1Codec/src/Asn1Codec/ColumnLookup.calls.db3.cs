namespace Asn1Codec
{
	internal partial class ColumnLookup
	{
		internal static string ConcatAll(object[] parts, char key1, int key2)
		{
			return string.Concat(parts);
		}
	}
}
