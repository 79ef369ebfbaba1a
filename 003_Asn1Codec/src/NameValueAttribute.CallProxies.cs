namespace Asn1Codec
{
	internal sealed partial class NameValueAttribute
	{
		/// <summary>Call proxy: whether the table has the key.</summary>
		internal static bool HasKey<TKey, TTable>(TTable table, TKey key, int key1, int key2) where TTable : System.Collections.IDictionary
		{
			return table.Contains(key);
		}
	}
}
