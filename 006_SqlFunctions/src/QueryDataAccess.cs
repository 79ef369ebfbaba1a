using System;
using System.Data;
using EvdeFen.Sql;

namespace SqlFunctions
{
    /// <summary>
    /// Adapter that runs parsed statements against the local cache database; metadata and
    /// transaction members are inert except for column discovery.
    /// </summary>
    internal class QueryDataAccess : IDataAccess, IDataNode
    {
        /// <summary>Retrieves the <see cref="CData.Sql.DbOption" /> instance contained by this object.</summary>
        /// <returns>Returns the <see cref="CData.Sql.DbOption" /> describing the configuration for this object.</returns>
        public DbOption GetDbOption()
        {
            DbOption options = this.connection.GetDbOption();
            return options;
        }

        private CacheDataConnection connection;
        private CacheDataAccess cacheAccess;

        public QueryDataAccess(CacheDataConnection cnx, CacheDataAccess dbRetriever)
        {
            this.connection = cnx;
            this.cacheAccess = dbRetriever;
        }

        // IDataNode methods

        /// <summary>Sets the connection object for this data accessor.</summary>
        /// <param name="connection">Connection object to connect to.</param>
        public void SetConnection(IDataConnection connection)
        {
            this.connection = (CacheDataConnection)connection;
        }

        /// <summary>Sets the parent data access node.</summary>
        /// <param name="parent">Parent data access node.</param>
        public void SetParent(IDataNode parent)
        {
            // Not used.
        }

        /// <summary>
        /// Gets the parent data access node.
        /// </summary>
        /// <returns>Parent data access node.</returns>
        public IDataNode GetParent()
        {
            IDataNode parent = null;
            return parent;
        }

        // Connection methods

        /// <summary>Tests the client's connection to the server.</summary>
        public void TestConnection()
        {
            // Not used.
        }

        /// <summary>Begins a client transaction.</summary>
        public void BeginTransaction()
        {
            // Not used.
        }

        /// <summary>Commits a client transaction.</summary>
        public void CommitTransaction()
        {
            // Not used.
        }

        /// <summary>Rolls back a client transaction.</summary>
        public void RollbackTransaction()
        {
            // Not used.
        }

        /// <summary>Gets whether the client transmits individual transactions continuously.</summary>
        /// <remarks><para>Currently <c>AutoCommit</c> is a fixed <c>TRUE</c> value and cannot be disabled.</para></remarks>
        /// <returns><c>True</c> if the driver automatically commits transactions; otherwise <c>false</c>.</returns>
        public bool GetAutoCommit()
        {
            bool autoCommit = true;
            return autoCommit;
        }

        /// <summary>Sets whether the client transmits individual transactions continuously.</summary>
        /// <remarks><para>Currently <c>AutoCommit</c> is a fixed <c>TRUE</c> value and cannot be disabled.</para></remarks>
        /// <param name="autoCommit"><c>True</c> to set the driver to automatically commit transactions; otherwise <c>false</c>.</param>
        public void SetAutoCommit(bool autoCommit)
        {
            // Not used.
        }

        /// <summary>Gets the client transaction isolation level.</summary>
        /// <returns>Current transaction isolation level.</returns>
        public int GetIsolationLevel()
        {
            int level = 0;
            return level;
        }

        /// <summary>Sets the client transaction isolation level.</summary>
        /// <param name="isolation">New transaction isolation level.</param>
        public void SetIsolationLevel(int isolation)
        {
            // Not used.
        }

        /// <summary>Gets a list of catalogs available for the current session.</summary>
        /// <returns>Array of <c>String</c> containing catalog names available.</returns>
        public string[] GetCatalogs()
        {
            string[] catalogs = new string[0];
            return catalogs;
        }

        /// <summary>Gets a list of schemas available for a catalog.</summary>
        /// <param name="catalog">Catalog to retrieve schema names.</param>
        /// <returns>Array of <c>SchemaInfo</c> containing schemas available.</returns>
        public SchemaInfo[] GetSchemas(string catalog)
        {
            var schemas = new SchemaInfo[0];
            return schemas;
        }

        /// <summary>Gets a list of tables available from a catalog and schema.</summary>
        /// <param name="catalog">Catalog to retrieve table names.</param>
        /// <param name="schema">Schema to retrieve table names.</param>
        /// <param name="tableFilter">Table filter string formed with the SQL LIKE predicate.</param>
        /// <returns>Array of <c>TableInfo</c> containing tables available.</returns>
        public TableInfo[] GetTables(string catalog, string schema, string tableFilter)
        {
            var tables = new TableInfo[0];
            return tables;
        }

        /// <summary>Gets a list of views available from a catalog and schema.</summary>
        /// <param name="catalog">Catalog to retrieve table names.</param>
        /// <param name="schema">Schema to retrieve table names.</param>
        /// <param name="viewFilter">View filter string formed with the SQL LIKE predicate.</param>
        /// <returns>Array of <c>TableInfo</c> containing views available.</returns>
        public TableInfo[] GetViews(string catalog, string schema, string viewFilter)
        {
            var views = new TableInfo[0];
            return views;
        }

        /// <summary>Gets a list of columns available from a catalog, schema and table.</summary>
        /// <param name="catalog">Catalog to retrieve column names.</param>
        /// <param name="schema">Schema to retrieve column names.</param>
        /// <param name="tableName">Table to retrieve column names.</param>
        /// <returns>Array of <c>ColumnInfo</c> containing columns available.</returns>
        public ColumnInfo[] GetColumns(string catalog, string schema, string tableName)
        {
            // Column metadata comes from running a full SELECT on the table and reading the
            // result's schema, so an unknown table surfaces as a query error rather than an empty
            // array. Catalog and schema are ignored.
            var sqlquery = EvdeFen.Sql.SqlParser.Parse("SELECT * FROM [" + EscapeBracket(tableName) + "]");
            // Flag 2 is passed as the command behaviour; the reader is closed in the finally block
            // even if reading metadata throws.
            var result = this.ExecuteQuery(new SQLQuery(sqlquery, (int)CommandType.Text), null, 2);
            try
            {
                return result.GetMetadata();
            }
            finally
            {
                result.Close();
            }
        }

        /// <summary>Gets a list of indexes available from a catalog, schema and table.</summary>
        /// <param name="catalog">Catalog to retrieve index information.</param>
        /// <param name="schema">Schema to retrieve index information.</param>
        /// <param name="tableName">Table to retrieve index information.</param>
        /// <returns>Array of <c>IndexInfo</c> containing indexes available.</returns>
        public IndexInfo[] GetIndexes(string catalog, string schema, string tableName)
        {
            var indexes = new IndexInfo[0];
            return indexes;
        }

        /// <summary>
        /// Gets a list of stored procedures available from a catalog and schema.
        /// </summary>
        /// <param name="catalog">Catalog to retrieve stored procedures.</param>
        /// <param name="schema">Schema to retrieve stored procedures.</param>
        /// <param name="procedureName">Procedure name to filter results.</param>
        /// <returns>Array of <c>SpInfo</c> containing stored procedures available.</returns>
        public SpInfo[] GetProcedures(string catalog, string schema, string procedureName)
        {
            var procedures = new SpInfo[0];
            return procedures;
        }

        /// <summary>
        /// Gets a list of stored procedure parameters available from a catalog and schema.
        /// </summary>
        /// <param name="catalog">Catalog to retrieve stored procedure parameters.</param>
        /// <param name="schema">Schema to retrieve stored procedure parameters.</param>
        /// <param name="procedureName">Procedure name to filter results.</param>
        /// <returns>Array of <c>SpParameterInfo</c> containing stored procedure parameters available.</returns>
        public SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedureName)
        {
            var procedureParameters = new SpParameterInfo[0];
            return procedureParameters;
        }

        /// <summary>Prepares a query and returns a result set that can be cached.</summary>
        /// <param name="query">Query parameters to use for the result set.</param>
        /// <returns>Always <c>null</c>; the query must be run with ExecuteQuery().</returns>
        public IResultSet PrepareQuery(SQLQuery query)
        {
            IResultSet resultSet = null;
            return resultSet;
        }

        private static bool IsMemoryQuery(SqlParser sqlquery, CacheDataConnection connection)
        {
            bool memoryFlag;
            // When the connection asks for SQL parsing, every statement is treated as a
            // row-returning query, even inserts and updates.
            if (connection.ShouldParseSql())
            {
                memoryFlag = true;
            }
            else
            {
                // Without SQL parsing forced, only selects, deleted-row queries, metadata queries
                // and memory queries return rows; every other statement is run as a non-query and
                // reported only by its affected count.
                memoryFlag = sqlquery.GetSelect() != null || sqlquery.GetGetDeleted() != null || sqlquery.GetMetaQuery() != null || sqlquery.GetMemoryQuery() != null;
            }
            return memoryFlag;
        }

        private static IResultSet GetOrCreateMemoryResultSet(CacheDataAccess dbRetriever, CacheDataConnection conn, string query, string tableName, QueryParameterCollection parameters, int commandFlags)
        {
            try
            {
                dbRetriever.OpenConnection();
                // Flag 4 is OR-ed into the caller's behaviour flags, so it is always set whatever
                // commandFlags holds; 2 from GetColumns becomes 6.
                var datareader = dbRetriever.ExecuteReader(query, (CommandBehavior)(commandFlags | 4), parameters);

                return new DataReaderResultSet(datareader, -1, (dbops.RealDbDataAccess)null);
            }
            catch (Exception e)
            {
                // The extra open is undone only on failure; on success the reader keeps the
                // connection until the result set is closed.
                dbRetriever.ReleaseConnection();
                // Rethrowing with "throw e" resets the stack trace to this method.
                throw e;
            }
        }

        /// <summary>Executes a query and returns a result set.</summary>
        /// <param name="query">Query parameters to use for the result set.</param>
        /// <param name="parameters">Parameter collection.</param>
        /// <param name="commandFlags">Default ADO.NET command behavior flags.</param>
        /// <returns>An <c>IResultSet</c>.</returns>
        public virtual IResultSet ExecuteQuery(SQLQuery query, QueryParameterCollection parameters, int commandFlags)
        {
            // Primary-key enforcement is switched off on the cache provider's settings before
            // every query, so anything relying on the configured EnforcePrimaryKeys value is
            // overridden for the cache connection from here on.
            ProviderOptions configuration = this.cacheAccess.GetSettings();
            configuration.EnforcePrimaryKeys = false;
            this.cacheAccess.ApplySettings(configuration);
            this.cacheAccess.OpenConnection();
            try
            {
                var sqlquery = query.GetQuery();
                var sql = this.cacheAccess.GetQueryText(sqlquery);
                var isMemoryQuery = QueryDataAccess.IsMemoryQuery(sqlquery, this.connection);

                if (isMemoryQuery)
                {
                    return QueryDataAccess.GetOrCreateMemoryResultSet(this.cacheAccess, this.connection, sql, sqlquery.GetStatement().GetTableName(), parameters, commandFlags);
                }
                else
                {
                    int count = this.cacheAccess.ExecuteNonQuery(sql, parameters);
                    return new EmptyDataReader(count);
                }
            }
            finally
            {
                // The connection is released on every path, including the memory-query path; the
                // result set returned there was opened with its own OpenConnection call in
                // GetOrCreateMemoryResultSet, so the open and release calls must stay paired per
                // call.
                this.cacheAccess.ReleaseConnection();
            }
        }

        /// <summary>Connects to the data accessor.</summary>
        public void Connect()
        {
            this.cacheAccess.OpenConnection();
        }

        /// <summary>Disconnects the data accessor.</summary>
        public void Disconnect()
        {
            this.cacheAccess.ReleaseConnection();
        }

        /// <summary>Retrieves the next <c>IDataAccess</c> in the list.</summary>
        /// <returns>Next data accessor in the list.</returns>
        public IDataAccess GetNext()
        {
            IDataAccess next = null;
            return next;
        }

        /// <summary>Quotes identifiers not well-formed.</summary>
        /// <param name="input">Identifier name to parse.</param>
        /// <returns>Quoted identifier</returns>
        public string QuoteIdentifier(string input)
        {
            string quoted;
            // Without a driver, names are bracket-quoted with any "]" doubled, matching the
            // quoting GetColumns uses.
            if (this.cacheAccess != null && this.cacheAccess.GetDriver() != null)
            {
                quoted = this.cacheAccess.GetDriver().QuoteName(input);
            }
            else
            {
                quoted = "[" + EscapeBracket(input) + "]";
            }
            return quoted;
        }

        public string GetStringFormat(bool flag, int i, int j, int k, int l)
        {
            string suffix;
            if (this.cacheAccess != null && this.cacheAccess.GetDriver() != null)
            {
                suffix = this.cacheAccess.GetDriver().GetNativeType(flag, i, j, k, l);
            }
            else
            {
                // Without a driver the type suffix falls back to "Text" regardless of the
                // arguments.
                suffix = "Text";
            }
            return suffix;
        }

        private static string EscapeBracket(string name)
        {
            // Doubling "]" keeps a name such as a]b inside one bracketed identifier: [a]]b]. Null
            // passes through as null.
            return name == null ? null : name.Replace("]", "]]");
        }
    }
}
