namespace Asn1Codec
{
	internal sealed partial class StringTokenizer
	{
		/// <summary>Call proxy: the table's values.</summary>
		internal static System.Collections.ICollection GetHashtableValues<T>(T table, int key1, int key2) where T : System.Collections.IDictionary
		{
			return table.Values;
		}
	}
}
