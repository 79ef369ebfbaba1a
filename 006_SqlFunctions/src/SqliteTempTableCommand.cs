/*
 * Runs a query against the local SQLite metadata store rather than the connected data source.
 * PrepareQuery strips the table name's suffix and creates the LastResultInfo table if that table
 * is the target and missing. It then rebuilds the statement with the SQLite builder for the
 * stripped name, expands select wildcards and applies date formats. CreateResultSet executes the
 * result on the store.
 */
using System;

#pragma warning disable 1591
namespace SqlFunctions
{
    using EvdeFen.Sql;

    internal sealed class SqliteTempTableCommand : StatementBase
    {
        /// <summary>
        /// Holds column metadata for the current table only, read from the metadata store and keyed
        /// by its lower-case name; it is empty when Table is null.
        /// </summary>
        protected internal override TypedHashtable<string, ColumnInfoCollection> GetTableCache()
        {
            TypedHashtable<string, ColumnInfoCollection> dic = new TypedHashtable<string, ColumnInfoCollection>();
            if(Table != null)
            {
                TableCacheAccess vh = Context.GetSchemaCache().GetMetadataStore();
                string tableName = Table.GetName();
                dic.Replace(tableName.ToLower(), new ColumnInfoCollection(vh.GetColumns(null, null, Table.GetName())));
            }
            return dic;
        }

        protected internal override void PrepareQuery()
        {
            var tableName = ParsedQuery.GetStatement().GetTableName();
            // A statement without a table name is left unchanged.
            if(tableName != null)
            {
                tableName = SqlMetadataHelper.StripTableSuffix(tableName);

                if(Utilities.EqualsIgnoreCase("LastResultInfo", tableName))
                {
                    BulkRowsTable han = Context.GetCommandFactory();
                    bool isTableInCatalog = han.TableExists("LastResultInfo");
                    if(!isTableInCatalog)
                        han.EnsureResultsTable();
                }

                // Now build a new query from the selected columns, table and the criteria from original query.
                Table = new SqlTable(tableName);
                SqlBuilder builder = SqlBuilder.CreateBuilder("Sqlite");
                builder.SetStatement(ParsedQuery.GetStatement());
                builder.SetTable(Table);
                ParsedQuery = SqlParser.Parse(builder.Build());

                if(ParsedQuery.GetSelect() != null
                   && Table != null
                   && !Utilities.IsNullOrEmpty(Table.GetName()))
                {
                    // The query is replaced only when wildcard expansion produced a different
                    // parser.
                    SqlParser computedQuery = WildcardExpander.ExpandParser(ParsedQuery, this);
                    if(!computedQuery.Equals(ParsedQuery))
                        ParsedQuery = computedQuery;
                }

                this.ApplyDateFormats();
            }
        }

        protected internal override IResultSet CreateResultSet()
        {
            CacheManager2 cache = Context.GetSchemaCache();
            TableCacheAccess store = cache.GetMetadataStore();
            IResultSet results = store.ExecuteQuery(new SQLQuery(ParsedQuery, CommandType), Parameters, Behavior);
            return results;
        }
    }
}
