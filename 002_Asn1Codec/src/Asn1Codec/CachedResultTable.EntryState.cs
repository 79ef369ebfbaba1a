namespace Asn1Codec
{
    internal sealed partial class CachedResultTable
    {
        /// <summary>
        /// The state of InMemoryResultSet: its rows, the current position (-1 before the first
        /// row), the columns and the converter the values are read through.
        /// </summary>
        internal sealed class EntryState
        {
            internal TypedList<ObjectStack2> Entries;
            internal int Count;
            internal EvdeFen.Sql.ColumnInfo[] Columns;
            internal SqlValueConverter Owner;
        }
    }
}
