namespace Asn1Codec
{
    internal sealed partial class UsageStats
    {
        internal sealed class QueryParts
        {
            internal execmodel.ColumnList Columns;
            internal TypedHashtable<execmodel.IOperator, EvdeFen.Sql.SqlOrderSpec> Ordering;
        }
    }
}
