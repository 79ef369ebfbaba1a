namespace Asn1Codec
{
	public partial class TableInfoCollection
	{
		/// <summary>Call proxy: empties the list.</summary>
		internal static void ClearArrayList<T>(T list, int key1, int key2) where T : System.Collections.IList
		{
			list.Clear();
		}
	}
}
