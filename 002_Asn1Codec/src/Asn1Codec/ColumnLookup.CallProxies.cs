namespace Asn1Codec
{
	internal partial class ColumnLookup
	{
		internal static string ConcatAll(object[] parts, char key1, int key2)
		{
			return string.Concat(parts);
		}

		/// <summary>Call proxy: the parts joined into one text.</summary>
		internal static string a(object[] parts, int key1, int key2)
		{
			return string.Concat(parts);
		}
	}
}
