namespace Ciphers
{
	internal sealed partial class FeedFetchState
	{
		internal static void ClearTable<T0>(T0 table, int key1, int key2) where T0 : System.Collections.Hashtable
		{
			table.Clear();
		}
	}
}
