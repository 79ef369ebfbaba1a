/*
 * Reads the rows of one joined table page by page for a query tree. OpenResult chooses the source:
 * a SELECT or UNION is sent back through the execution model's ExecuteWithProvider, and a plain
 * table is queried through the data access object. When the join condition rules out every row,
 * the table read returns an empty result instead. FetchPageRow copies each row into the caller's
 * DataRow2, and the hasRows flag gates reading: DisposeResult and the page-positioning methods set
 * it, and running out of rows clears it.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal class PagedQueryReader : PagedJoinQuery<IResultSet>
    {
        /// <summary>
        /// Source for plain table reads and column metadata.
        /// </summary>
        private IDataAccess dataAccess;

        /// <summary>
        /// Used for root-statement lookups and for running nested selects.
        /// </summary>
        private DataAccessBase4 execModel;

        /// <summary>
        /// Starts false, so FetchPageRow returns nothing until one of the methods that set this
        /// flag has run.
        /// </summary>
        private bool hasRows = false;

        internal PagedQueryReader(IDataAccess dataAccess, DataAccessBase4 exec, SqlTable sqlTable, JoinType joinType) : base(sqlTable, joinType)
        {
            this.dataAccess = dataAccess;
            this.execModel = exec;
        }

        protected override ColumnInfo[] SelectColumns(IResultSet reader, ParameterSource joinData)
        {
            return reader.GetMetadata();
        }

        protected override void ReleaseResult(IResultSet reader)
        {
            if (reader != null)
            {
                reader.Close();
            }
        }

        /// <summary>
        /// A nested join is turned into a query by the condition; otherwise the table's own query,
        /// if any, is used. forUpdate becomes the value 16, or 0 when false, and is passed on as
        /// the options argument.
        /// </summary>
        protected override IResultSet OpenResult(IBindingSource condition, SqlTable joinedTable, ColumnInfo[] columns, bool forUpdate)
        {
            SqlQueryStatement sqlQueryStatement;
            if (joinedTable.GetNestedJoin() != null)
            {
                SqlParser sqlParser = condition.BuildParser(joinedTable, true, this.execModel.GetRootStatement());
                sqlQueryStatement = sqlParser.GetSelect();
            }
            else
            {
                sqlQueryStatement = joinedTable.GetQuery();
            }
            int num = (forUpdate ? 16 : 0);
            IResultSet resultSet;
            // A null query, or one that is neither SELECT nor UNION, falls back to reading the
            // table itself.
            if (sqlQueryStatement != null && (sqlQueryStatement is SqlSelectStatement || sqlQueryStatement is SqlSelectUnionStatement))
            {
                resultSet = this.ExecuteSelect(sqlQueryStatement, num, condition);
            }
            else
            {
                resultSet = this.OpenTableResult(joinedTable, condition, num);
            }
            return resultSet;
        }

        /// <summary>
        /// Example: when the table name is recognized as a cache table and a root statement exists,
        /// the query runs through the root's CacheQuery chain. Otherwise it goes to dataAccess with
        /// the condition's parameters.
        /// </summary>
        private IResultSet OpenTableResult(SqlTable table, IBindingSource condition, int options)
        {
            IDataStatement exec = this.execModel.GetRootStatement();
            SqlParser parser = condition.BuildParser(table, false, exec);
            IResultSet result;
            if (condition.YieldsNoRows(table))
            {
                // The empty result still carries the table's columns from catalog metadata, so
                // callers see its shape without a query being run.
                ColumnInfo[] columns = this.dataAccess.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName());
                result = this.CreateEmptyResult(columns);
            }
            else
            {
                SQLQuery query = new SQLQuery(parser, 1);
                IDataAccess dataAccess = ((exec != null && SqlUtilities.IsCacheTable(table.GetName())) ? exec.CreateDataContextChain(DataAccessOptions.CacheQuery) : this.dataAccess);
                QueryParameterCollection parameters = condition.GetParameters(table);
                result = dataAccess.ExecuteQuery(query, parameters, options);
            }
            return result;
        }

        private IResultSet CreateEmptyResult(ColumnInfo[] columns)
        {
            return new EmptyResultSet(columns);
        }

        /// <summary>
        /// Rebuilds parameters from those declared in the statement itself, and passes the
        /// condition's planner and value cache so the nested ExecuteQuery can pick up the cache.
        /// </summary>
        protected IResultSet ExecuteSelect(SqlQueryStatement statement, int options, IBindingSource condition)
        {
            QueryPlanner defaultQuery = condition.GetCommand().GetPlanner();
            QueryParameterCollection queryParameterCollection = new QueryParameterCollection();
            foreach (SqlValueExpression current in statement.GetParameterList())
            {
                QueryParameter queryParameter = new QueryParameter(current.GetParameterName(), current.GetParameterDataType(), current.GetParameterValue());
                queryParameterCollection.Add(queryParameter);
            }
            IResultSet result = this.execModel.ExecuteWithProvider(statement, queryParameterCollection, options, defaultQuery, condition.GetValueCache());
            return result;
        }

        /// <summary>
        /// Moves the cursor to noPosition and re-enables reading instead of closing the result.
        /// </summary>
        protected override void DisposeResult(IResultSet isawebRs)
        {
            isawebRs.Absolute(ResultSetReader.noPosition);
            this.hasRows = true;
        }

        protected override DataRow2 FetchPageRow(IResultSet isawebRs, DataRow2 rowData)
        {
            DataRow2 result;
            // Returns null when there is no result, reading is disabled or rows are exhausted. It
            // then clears the flag, so later calls return null without calling Next until the flag
            // is set again.
            if (isawebRs == null || !this.hasRows || !isawebRs.Next())
            {
                this.hasRows = false;
                result = null;
            }
            else
            {
                ColumnInfo[] columnInfo = isawebRs.GetMetadata();
                for (int i = 0; i < columnInfo.Length; i++)
                {
                    // Each value is wrapped with its column's data type from the metadata.
                    rowData.AddFlattened(new ValueWrapper(isawebRs.GetValue(i), columnInfo[i].GetDataType()));
                }
                result = rowData;
            }
            return result;
        }

        /// <summary>
        /// Returns -1 when the current page cannot be positioned before its first row; on success
        /// reading is enabled again. The cast assumes every result passed here implements
        /// IPageResult.
        /// </summary>
        protected override int GetTotalRows(IResultSet isawebRs)
        {
            int result;
            if (((IPageResult)isawebRs).SetIndexWithinPage(-1))
            {
                this.hasRows = true;
                result = ((IPageResult)isawebRs).GetRowsInPage();
            }
            else
            {
                result = -1;
            }
            return result;
        }

        /// <summary>
        /// Moves to the next page and then before its first row; if either step fails, -1 is
        /// returned and the flag is left as it was.
        /// </summary>
        protected override int GetCurrentPageRows(IResultSet isawebRs)
        {
            int result;
            if (((IPageResult)isawebRs).NextPage() && ((IPageResult)isawebRs).SetIndexWithinPage(-1))
            {
                this.hasRows = true;
                result = ((IPageResult)isawebRs).GetRowsInPage();
            }
            else
            {
                result = -1;
            }
            return result;
        }

        protected override void AttachPageWatcher(IResultSet isawebRs, INextPageWatcher watcher)
        {
            isawebRs.AddNextPageWatcher(watcher);
        }

        /// <summary>
        /// Stands in for a table read that yields no rows: every move returns false, every value is
        /// null, zero rows are affected, and Close and page watchers do nothing, while the column
        /// metadata is kept.
        /// </summary>
        private sealed class EmptyResultSet : IResultSet
        {
            private ColumnInfo[] columns;

            public EmptyResultSet(ColumnInfo[] columns)
            {
                this.columns = columns;
            }

            public bool Previous()
            {
                return false;
            }

            public bool Next()
            {
                return false;
            }

            public bool Absolute(int row)
            {
                return false;
            }

            public void Close()
            {
            }

            public ColumnInfo[] GetMetadata()
            {
                return this.columns;
            }

            public object GetValue(int column)
            {
                return null;
            }

            public object GetValue(int column, int type)
            {
                return null;
            }

            public int GetColumnCount()
            {
                return this.columns.Length;
            }

            public int GetRowsAffected()
            {
                return 0;
            }

            public void AddNextPageWatcher(INextPageWatcher watcher)
            {
            }
        }
    }
}
