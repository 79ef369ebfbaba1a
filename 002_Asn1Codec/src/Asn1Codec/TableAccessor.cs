namespace Asn1Codec
{
	internal partial class TableAccessor
	{
		/// <summary>A hash table's keys.</summary>
		internal static System.Collections.ICollection K<T0>(T0 table, int key1, char key2) {
			return ((System.Collections.Hashtable)(object)table).Keys;
		}
	}
}
