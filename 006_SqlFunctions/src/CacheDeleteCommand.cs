/*
 * Turns a cached DELETE into delete-specific SQL for the key-driven pipeline inherited from
 * CachedUpdateCommand. PrepareQuery applies date formats, rewrites and key criteria. When the base
 * class later reads the key rows, BuildUpdateSql supplies a bare DELETE to which a WHERE on each
 * row's key values is appended. BuildUpdateFromTempSql supplies the single statement used when
 * several key rows were staged in a #TEMP table.
 */
#pragma warning disable 1591
namespace SqlFunctions
{
    using EvdeFen.Sql;
    using System.Text;

    internal sealed class CacheDeleteCommand : CachedUpdateCommand
    {
        /// <summary>
        /// Same order of steps as the base PrepareQuery, but without the check of SET columns
        /// against table metadata.
        /// </summary>
        protected internal override void PrepareQuery()
        {
            this.ApplyDateFormats();
            if(this.ApplyRewrites())
                Table = GetTable2();
            if(!Context.ShouldParseSql())
                ApplyKeyCriteria(); // Sets keys
        }

        /// <summary>
        /// A DELETE fed by a SELECT skips the key-select step in ApplyKeyCriteria.
        /// </summary>
        protected internal override bool HasSourceSelect()
        {
            bool result = (ParsedQuery != null)
                && (ParsedQuery.GetDelete() != null)
                && (ParsedQuery.GetDelete().GetSelect() != null);
            return result;
        }

        protected internal override string BuildUpdateFromTempSql(SqlCollection<SqlColumn> fullColumns, ColumnInfo[] allColumns)
        {
            StringBuilder sb = new StringBuilder();

            // Build the column list
            int colCount = 0;
            foreach(ColumnInfo column in allColumns)
            {
                if(colCount++ > 0)
                    sb.Append(", ");
                sb.Append("[").Append(column.GetColumnName()).Append("]");
            }
            string columns = sb.ToString();
            sb.Length = 0;

            // Delete from the table using the rows of the temporary table
            SqlBuilder builder = SqlBuilder.CreateBuilder();
            var table = builder.BuildTable(Table);
            var temptable = builder.BuildTable(new SqlTable(Table.GetCatalog(), Table.GetSchema(), Table.GetName() + "#TEMP"));
            sb.Append("DELETE FROM ").Append(table)
              .Append(" WHERE ")
              .Append("EXISTS")
              .Append(" (SELECT ")
              .Append(columns)
              .Append(" FROM ")
              .Append(temptable)
              .Append(")");

            var sql = sb.ToString();
            return sql;
        }

        protected internal override string BuildUpdateSql(SqlCollection<SqlColumn> updateColumns)
        {
            StringBuilder sb;

            SqlBuilder builder = SqlBuilder.CreateBuilder();
            string table = builder.BuildTable(Table);

            sb = new StringBuilder();

            sb.Append("DELETE FROM ")
              .Append(table);
            string sql = sb.ToString();
            return sql;
        }
    }
}
