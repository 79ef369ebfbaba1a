namespace Asn1Codec
{
	public partial class ParsedTable
	{
		internal static void AddEntry<T0, T1, T2>(T0 table, T1 key, T2 value, int key1, int key2) {
			((System.Collections.Hashtable)(object)table).Add(key, value);
		}

		internal static void RemoveEntry<T0, T1>(T1 table, T0 key, int key1, int key2) {
			((System.Collections.Hashtable)(object)table).Remove(key);
		}
	}
}
