using System.Collections;

namespace Asn1Codec
{
	public partial class DataConverter2
	{
		/// <summary>Call proxy: the number of entries in a table.</summary>
		internal static int CountEntries<T0>(T0 table, int key1, int key2) where T0 : Hashtable
		{
			return table.Count;
		}
	}
}
