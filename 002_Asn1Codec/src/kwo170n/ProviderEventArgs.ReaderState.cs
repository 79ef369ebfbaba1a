namespace kwo170n {
	public partial class ProviderEventArgs
	{
		/// <summary>
		/// Mutable per-result state shared by the data reader; Cursor becomes null once the reader
		/// is closed.
		/// </summary>
		internal sealed class ReaderState
		{
			internal kwo170n.IResultCursor Cursor;

			internal bool EndOfData;

			internal bool RowsAffectedUnknown;

			internal bool HasRows;

			internal bool FirstRowPending;

			internal int[] ColumnTypes;

			internal System.Collections.Hashtable Ordinals;

			internal Asn1Codec.CacheDataAccess Owner;

			internal ReaderState()
			{
			}
		}
	}
}
