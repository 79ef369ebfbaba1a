namespace Asn1Codec
{
	internal partial class InflaterInputStream
	{
		/// <summary>
		/// A TransformedResultSet's state: the parser and transform it was made with, the rows one
		/// source row turned into, and the columns after the transform.
		/// </summary>
		internal struct QueryState
		{
			internal EvdeFen.Sql.SqlParser Parser;
			internal ConnectionSettings2 Source;
			internal EvdeFen.Sql.TransformRow[] Rows;
			internal EvdeFen.Sql.ColumnInfo[] Columns;
		}
	}
}
