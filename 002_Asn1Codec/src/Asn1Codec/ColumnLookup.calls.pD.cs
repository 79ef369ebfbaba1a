namespace Asn1Codec
{
	/// <summary>Call proxy: the parts joined into one text.</summary>
	internal partial class ColumnLookup
	{
		internal static string a(object[] parts, int key1, int key2)
		{
			return string.Concat(parts);
		}
	}
}
