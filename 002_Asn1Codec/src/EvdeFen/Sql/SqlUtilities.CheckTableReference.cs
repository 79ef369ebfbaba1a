using System;

namespace EvdeFen.Sql
{
    public static partial class SqlUtilities
    {
        /// <summary>
        /// Each selected column written with a table (t.a, t.*) must name a table or alias of the
        /// query's FROM; a query without FROM is not checked.
        /// </summary>
        public static void CheckTableReference(SqlQueryStatement select)
        {
            if (select == null || select.GetTables().Size() == 0)
            {
                return;
            }
            foreach (SqlColumn column in select.GetColumns())
            {
                if (column is SqlGeneralColumn && column.GetTable() != null && column.GetTable().GetName() != null && select.GetResolvedTable(column.GetTable().GetName()) == null)
                {
                    throw new MelmeTro.MIRORELException("sql:table", "The column " + column.GetTable().GetName() + "." + column.GetColumnName() + " names a table that is not in the query.");
                }
            }
        }
    }
}
