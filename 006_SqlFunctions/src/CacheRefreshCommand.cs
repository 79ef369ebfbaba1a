/*
 * Serves a SELECT marked as reading from the last results out of the rows held in the connection's
 * result state, and falls back to a real query when those rows lack a selected column.
 * PrepareQuery looks up the table's column metadata and inspects the first cached row. If a column
 * is missing, it rewrites the query into a select restricted to that row's key values and sets
 * m_RequeryNeeded. CreateResultSet then either runs the rewritten query through the base class or
 * pages over the cached rows.
 */
using System;
#pragma warning disable 1591
namespace SqlFunctions
{
    using EvdeFen.Sql;
    using System.Text;

    internal sealed class CacheRefreshCommand : QueryCommandBase
    {
        /// <summary>
        /// Set only by PrepareQuery; it decides which branch CreateResultSet takes.
        /// </summary>
        private bool m_RequeryNeeded = false;

        protected internal override void PrepareQuery()
        {
            base.PrepareQuery();
            this.GetTableCache();

            ColumnInfoCollection tableInfo = null;
            string tableName = Table == null ? null : Table.GetName();
            if(TableCache != null && tableName != null)
            {
                // Metadata is keyed by lower-case table name, so 'Orders' is looked up as
                // 'orders'.
                string key = tableName.ToLower();
                if(TableCache.ContainsKey(key))
                    tableInfo = TableCache.Get(key);
            }

            SqlQueryStatement select = ParsedQuery.GetSelect();
            if(select != null && select.GetFromLast())
            {
                ExpressionList<Binding> rows = GetCachedRows();
                if(rows != null && rows.GetCount() > 0)
                {
                    Binding first = rows.GetAt(0);
                    if(tableInfo != null)
                    {
                        // A selected column that the cached rows lack requires the rows to be queried again
                        foreach(SqlColumn column in ParsedQuery.GetSelect().GetColumns())
                        {
                            // Only row 0 is checked, and GetString returning null for it is
                            // treated as the column being absent.
                            if(first.GetString(column.GetColumnName()) == null)
                            {
                                m_RequeryNeeded = true;
                                break;
                            }
                        }

                        if(m_RequeryNeeded)
                        {
                            SqlParser keyQuery = BuildKeyQuery(tableName, tableInfo, first);
                            SqlBuilder builder = SqlBuilder.CreateBuilder();
                            // The FromLast flag is cleared so the rebuilt statement reads the
                            // table instead of the cached rows. Only the WHERE of the key query is
                            // taken, for example [Id] = 7.
                            select.SetFromLast(false);
                            builder.SetStatement(select);
                            builder.SetCriteria(keyQuery.GetSelect().GetCriteria());
                            ReplaceQuery(SqlParser.Parse(builder.Build()));
                        }
                    }
                    else
                    {
                        // Reached when cached rows exist but the table has no metadata.
                        throw new NamedException("", ErrorFactory.Format("The table '{0}' was not found in the metadata database.", new object[] { tableName }));
                    }
                }
            }
        }

        protected internal override IResultSet CreateResultSet()
        {
            IResultSet results;
            if(m_RequeryNeeded)
            {
                results = base.CreateResultSet();
            }
            else
            {
                ResultState state = Context.GetContext();
                ExpressionList<Binding> rows;
                // Without a result state the page is built over an empty list, so the caller sees
                // no rows.
                if(state != null)
                    rows = GetCachedRows();
                else
                    rows = new ExpressionList<Binding>();

                SqlParser query = BuildCacheParser();
                results = new PagedResultSet(rows, query.GetStatement(), Context, this);
            }
            return results;
        }

        private ExpressionList<Binding> GetCachedRows()
        {
            string tableName = Table == null ? null : Table.GetName();
            ResultState state = Context.GetContext();
            ExpressionList<Binding> rows;
            if(state != null)
            {
                // With no table name every stored result is returned; otherwise only the rows
                // logged for that table are returned.
                if(Table == null || Utilities.IsNullOrEmpty(tableName))
                    rows = state.GetResults();
                else
                    rows = state.LogLastResults(tableName);
            }
            else
                rows = null;
            return rows;
        }

        private static SqlParser BuildKeyQuery(string tableName, ColumnInfoCollection tableInfo, Binding row)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("SELECT * FROM [").Append(tableName).Append("]");
            bool first = true;
            for(int i = 0; i < tableInfo.Count(); i++)
            {
                if(tableInfo.IsKeyAt(i))
                {
                    sb.Append(first ? " WHERE " : " AND ");
                    string columnName = tableInfo.GetColumnNameAt(i);
                    sb.Append("[").Append(columnName).Append("] = ");
                    Type type = SchemaHelper.ResolveType(tableInfo.GetDataTypeNameAt(i));
                    // Integer and long keys are written bare, and every other type is quoted with
                    // single quotes doubled. Id 7 and Code O'Neil give SELECT * FROM [T] WHERE
                    // [Id] = 7 AND [Code] = 'O''Neil'. A null value becomes '' through the string
                    // concatenation.
                    if(type == typeof(int) || type == typeof(long))
                        sb.Append(row.GetString(columnName));
                    else
                        sb.Append("'").Append(("" + row.GetString(columnName)).Replace("'", "''")).Append("'");
                    first = false;
                }
            }
            return SqlParser.Parse(sb.ToString());
        }
    }
}
