namespace EvdeFen.Sql
{
	/// <summary>Call proxy of the table copies: the entries of a hashtable.</summary>
	internal partial class WinFrameOption
	{
		internal static System.Collections.IDictionaryEnumerator D<T0>(T0 table, int key1, int key2) {
			return ((System.Collections.Hashtable)(object)table).GetEnumerator();
		}
	}
}
