namespace Asn1Codec
{
	internal sealed partial class StringPair
	{
		/// <summary>Call proxy: empties the table.</summary>
		internal static void ClearHashtable<T>(T table, int key1, int key2) where T : System.Collections.IDictionary
		{
			table.Clear();
		}
	}
}
