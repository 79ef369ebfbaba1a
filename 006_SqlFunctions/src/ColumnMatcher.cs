/*
 * Decides whether two columns refer to the same thing. Their tables must first match under
 * TableMatcher, which treats a missing table as a match. Then one column's name must equal the
 * other's alias, ignoring case, in either direction.
 */
using EvdeFen.Sql;
namespace SqlFunctions
{
    sealed class ColumnMatcher : Wb
    {
        public bool AreColumnsMatching (SqlColumn repartitionColumn, SqlColumn childKeyColumn)
        {
            TableMatcher remote_query_util = new TableMatcher();
            if (!remote_query_util.AreTablesMatching(repartitionColumn.GetTable(), childKeyColumn.GetTable()))
            {
                return false;
            }
            else
            {
                bool matchByColumnOrAlias = Utilities.EqualsIgnoreCase(repartitionColumn.GetColumnName(), childKeyColumn.GetAlias());
                bool matchByAliasOrColumn = Utilities.EqualsIgnoreCase(childKeyColumn.GetColumnName(), repartitionColumn.GetAlias());
                return matchByColumnOrAlias || matchByAliasOrColumn;
            }
        }
    }
}
