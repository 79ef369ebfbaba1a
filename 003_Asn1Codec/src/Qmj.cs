namespace Asn1Codec
{
	/// <summary>Call proxies of 003's classes: each is the one library call its callers show behind two key arguments that take no part in it.</summary>
	internal static class Qmj
	{
		/// <summary>Removes the key from the table.</summary>
		internal static void c<TKey, TTable>(TTable table, TKey key, int key1, int key2) where TTable : System.Collections.IDictionary
		{
			table.Remove(key);
		}
	}
}
