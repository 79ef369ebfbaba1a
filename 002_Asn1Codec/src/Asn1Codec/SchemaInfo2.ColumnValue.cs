namespace Asn1Codec {
    public partial class SchemaInfo2 {
        /// <summary>
        /// The value of the named column in the current row of a result set, read as the given
        /// type code; null when the row is no result set or has no such column.
        /// </summary>
        internal static object GetColumnValue(object row, string name, int type) {
            EvdeFen.Sql.IResultSet results = row as EvdeFen.Sql.IResultSet;
            if (results == null) {
                return null;
            }
            int index = new ColumnInfoCollection(results.GetMetadata()).FindIndex(name, null);
            return index > -1 ? results.GetValue(index, type) : null;
        }
    }
}
