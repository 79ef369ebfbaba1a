/*
 * Forms one link in a chain of data-access objects. Each instance wraps a next IDataAccess,
 * registers itself as that object's parent, and forwards catalog, transaction and connection calls
 * through overridable *Core methods. For queries it chooses a route: SELECTs run locally through
 * ResultSetReader unless the next link can evaluate them completely, and other statements go to
 * the next link. An UPDATE with a FROM clause is rewritten into a SELECT followed by one UPDATE
 * per row. ExecuteWithProvider hands a value cache to the nested ExecuteQuery through a
 * thread-static field. SetConnection must run before Connect, which uses the stored connection.
 */
using EvdeFen.Sql;
using System;

namespace SqlFunctions
{
    internal class ExecutionModel : DataAccessBase4, IDataAccess, IDataNode
    {
        /// <summary>
        /// Null only when the instance is built through the protected constructor. Such a subclass
        /// must override the *Core methods, because the defaults assert that next is set, and a few
        /// that do not assert dereference it directly.
        /// </summary>
        private IDataAccess next;

        private IDataConnection connection;

        /// <summary>
        /// Computed once in the constructor. When true, CreateResultNode delegates to the next link
        /// for everything except UNION statements.
        /// </summary>
        private bool nextIsExecModel;

        private IDataNode parent;

        /// <summary>
        /// Holds the root statement once GetRootStatement finds it; stays null while no
        /// IDataStatement sits at the top of the parent chain.
        /// </summary>
        private IDataStatement recentStmt;

        /// <summary>
        /// Hands the value cache from ExecuteWithProvider to the nested ExecuteQuery call. It is
        /// static and per thread, so it is shared by every instance on one thread.
        /// </summary>
        [ThreadStatic]
        private static SqlValueCache ruleSet = null;

        /// <summary>
        /// Links next back to this instance as its parent, which is what lets next walk up to the
        /// root statement. The second assertion stops a subclass from passing itself, which would
        /// make next its own parent and loop the parent walk.
        /// </summary>
        public ExecutionModel(IDataAccess output)
        {
            this.next = output;
            this.next.SetParent(this);
            Assertions.Assert(this.next != null, "You should pass data source instance to ExecModel c-tor");
            Assertions.Assert(this.next != this, "When class is inherited, you cannot use 'this' instance as argument value in c-tor. You should override ExecModel methods instead.");
            this.nextIsExecModel = (this.next is DataAccessBase4);
        }

        /// <summary>
        /// Leaves next null; see the field comment for what a subclass must override.
        /// </summary>
        protected ExecutionModel()
        {
            this.next = null;
        }

        /// <summary>
        /// Walks parent links up to the topmost node. Only a top node that is an IDataStatement is
        /// cached; otherwise null is returned and the walk repeats on the next call.
        /// </summary>
        public IDataStatement GetRootStatement()
        {
            IDataStatement result;
            if (this.recentStmt != null)
            {
                result = this.recentStmt;
            }
            else
            {
                IDataNode dataNode = this;
                while (dataNode.GetParent() != null)
                {
                    dataNode = dataNode.GetParent();
                }
                if (dataNode is IDataStatement)
                {
                    this.recentStmt = (IDataStatement)dataNode;
                }
                result = this.recentStmt;
            }
            return result;
        }

        /// <summary>
        /// Example: with a next link of type DataAccessBase4 and a plain SELECT, the next link
        /// builds the node. For a UNION, or when next is not a DataAccessBase4, a local node is
        /// built instead.
        /// </summary>
        public virtual QueryNode2 CreateResultNode(SqlStatement stmt, SqlTable table, JoinType joinType)
        {
            QueryNode2 result = (this.UseNextModel(stmt) ? ((DataAccessBase4)this.next).CreateResultNode(stmt, table, joinType) : this.CreateLocalResultNode(stmt, table, joinType));
            return result;
        }

        /// <summary>
        /// Unions get a UnionResultSet and everything else gets a PagedQueryReader. Both read
        /// through next and use this instance as the execution model for root-statement lookups and
        /// nested queries.
        /// </summary>
        private QueryNode2 CreateLocalResultNode(SqlStatement stmt, SqlTable table, JoinType joinType)
        {
            QueryNode2 result;
            if (stmt is SqlSelectUnionStatement)
            {
                SqlSelectUnionStatement union = (SqlSelectUnionStatement)stmt;
                result = new UnionResultSet(this.next, this, union, joinType);
            }
            else
            {
                result = new PagedQueryReader(this.next, this, table, joinType);
            }
            return result;
        }

        /// <summary>
        /// Relies on the connection stored by SetConnection; the reader executes the statement
        /// before it is returned.
        /// </summary>
        private IResultSet ExecuteLocally(SqlQueryStatement stmt, QueryParameterCollection parameters, QueryPlanner request, SqlValueCache cache)
        {
            ResultSetReader reader = new ResultSetReader(this.connection, this, parameters);
            reader.Execute(stmt, request, cache);
            IResultSet result = reader;
            return result;
        }

        private IResultSet ExecuteUpdateWithJoin(SqlUpdateStatement stmt, QueryParameterCollection parameters, int maxRows)
        {
            SqlTable table = stmt.GetTable();
            SqlCollection<SqlTable> fromClause = stmt.GetFromClause();
            SqlCollection<SqlColumn> selectColumns = new SqlCollection<SqlColumn>();
            SqlCollection<SqlColumn> columns = stmt.GetColumns();
            foreach (SqlColumn current in columns)
            {
                SqlCollection<SqlExpression> terms = new SqlCollection<SqlExpression>
                {
                    current.GetValueExpr()
                };
                SqlFormulaColumn value = new SqlFormulaColumn(ValueFunctionNode.ValueOfFuncKey, terms);
                selectColumns.Add(value);
            }
            // The wildcard goes last, so result columns 0..n-1 hold the new values and the
            // remaining columns identify the target row. The loops below depend on this order.
            selectColumns.Add(new SqlWildcardColumn(table));
            SqlSelectStatement sqlSelectStatement = new SqlSelectStatement(selectColumns, null, stmt.GetCriteria(), null, null, false, fromClause, stmt.GetParameterList(), false, null, null, true, stmt.GetDialectProcessor());
            IResultSet resultSet = this.ExecuteLocally(sqlSelectStatement, parameters, new QueryPlanner(stmt), null);
            TextBuilder update = new TextBuilder("UPDATE ");
            SqlBuilder sqlBuilder = SqlBuilder.CreateBuilder();
            update.Append(sqlBuilder.BuildTable(table)).Append(" SET ");
            QueryParameterCollection queryParameterCollection = new QueryParameterCollection();
            ColumnInfo[] metadata = resultSet.GetMetadata();
            // Creates one parameter per result column, named by its 1-based position; only the
            // first n also appear in the SET list.
            for (int i = 0; i < metadata.Length; i++)
            {
                string text = (i + 1).ToString();
                QueryParameter value2 = new QueryParameter(text, metadata[i].GetDataType(), null);
                queryParameterCollection.Add(value2);
                if (i < columns.Size())
                {
                    if (i > 0)
                    {
                        update.Append(", ");
                    }
                    update.Append("[").Append(columns.Get(i).GetColumnName()).Append("]");
                    update.Append("=@").Append(text);
                }
            }
            int num = 0;
            // Each per-row UPDATE is sent through a chain built from the root statement with
            // default options, not through next.
            IDataAccess dataAccess = this.GetRootStatement().CreateDataContextChain(DataAccessOptions.Default);
            while (resultSet.Next())
            {
                // Starts from a copy of the shared SET prefix, so WHERE terms from the previous
                // row do not carry over.
                TextBuilder statement = new TextBuilder().Append(update).Append(" WHERE ");
                for (int j = 0; j < metadata.Length; j++)
                {
                    QueryParameter queryParameter = queryParameterCollection.Get(j);
                    object value3 = resultSet.GetValue(j);
                    queryParameter.SetValue(value3);
                    if (j >= columns.Size())
                    {
                        // The first WHERE term sits at j equal to n and takes no AND. Example:
                        // with two SET columns, j = 2 opens the clause and j = 3 adds ' AND '.
                        if (j > columns.Size())
                        {
                            statement.Append(" AND ");
                        }
                        statement.Append("[").Append(metadata[j].GetColumnName()).Append("]");
                        // A null value uses IS NULL because = NULL never matches in SQL; its
                        // parameter is still set but not referenced.
                        if (value3 == null)
                        {
                            statement.Append(" IS NULL");
                        }
                        else
                        {
                            statement.Append("=@").Append(queryParameter.GetName());
                        }
                    }
                }
                // Each row's UPDATE is parsed from text, and its affected-row count is added to
                // the running total.
                IResultSet resultSet2 = dataAccess.ExecuteQuery(new SQLQuery(SqlParser.Parse(statement.ToString()), 1), queryParameterCollection, maxRows);
                num += resultSet2.GetRowsAffected();
            }
            IResultSet result = new EmptyDataReader(num);
            return result;
        }

        /// <summary>
        /// Accepts only SELECT and UNION statements. The cache is placed in the thread-static field
        /// just before the nested call and cleared in finally, so an exception cannot leave it
        /// behind for a later query on the same thread.
        /// </summary>
        public IResultSet ExecuteWithProvider(SqlQueryStatement statement, QueryParameterCollection parameters, int maxRows, QueryPlanner planner, SqlValueCache cache)
        {
            if (!StatementChecks.IsSelectStatement(statement))
            {
                throw new Exception("Provider doesn't support query: " + SqlBuilder.CreateBuilder().Build(statement));
            }
            // Runs through the root statement's chain built with EnhancedQuery options, so the
            // query starts from the root rather than at this link.
            IDataAccess dataAccess = this.GetRootStatement().CreateDataContextChain(DataAccessOptions.EnhancedQuery);
            IResultSet result;
            ExecutionModel.ruleSet = cache;
            try
            {
                SqlParser sqlParser = new SqlParser(statement);
                result = dataAccess.ExecuteQuery(new SQLQuery(sqlParser, 1), parameters, maxRows);
            }
            finally
            {
                ExecutionModel.ruleSet = null;
            }
            return result;
        }

        public void SetParent(IDataNode parent)
        {
            this.parent = parent;
        }

        public IDataNode GetParent()
        {
            IDataNode result = this.parent;
            return result;
        }

        /// <summary>
        /// Passes the connection to next before storing it here, then registers the ten aggregate
        /// functions on it, creating new instances on every call.
        /// </summary>
        public virtual void SetConnection(IDataConnection con)
        {
            if (this.next != null)
            {
                this.next.SetConnection(con);
            }
            this.connection = con;
            this.connection.RegisterFunction(new CountFunction());
            this.connection.RegisterFunction(new CountBigFunction());
            this.connection.RegisterFunction(new AverageFunction());
            this.connection.RegisterFunction(new StdevFunction());
            this.connection.RegisterFunction(new StdevpFunction());
            this.connection.RegisterFunction(new VarFunction());
            this.connection.RegisterFunction(new VarpFunction());
            this.connection.RegisterFunction(new SumFunction());
            this.connection.RegisterFunction(new MinFunction());
            this.connection.RegisterFunction(new MaxFunction());
        }

        /// <summary>
        /// Needs next to be set and SetConnection to have run already, because the stored
        /// connection is passed to QueryCommand after the next link connects.
        /// </summary>
        public virtual void Connect()
        {
            this.next.Connect();
            QueryCommand.Initialize(this.connection);
            QueryCommand.LoadLogSettings(this.connection);
        }

        public virtual void Disconnect()
        {
            this.next.Disconnect();
        }

        public virtual IDataAccess GetNext()
        {
            IDataAccess result = this.next;
            return result;
        }

        /// <summary>
        /// Reads and clears the thread-static cache first, so only the first ExecuteQuery after
        /// ExecuteWithProvider on this thread receives it, even when this call passes the query on.
        /// </summary>
        public IResultSet ExecuteQuery(SQLQuery query, QueryParameterCollection parameters, int maxRows)
        {
            SqlValueCache cache = ExecutionModel.ruleSet;
            ExecutionModel.ruleSet = null;
            // Non-SELECT statements, and SELECTs the next link builds nodes for, are not run here;
            // without a next link they raise an error.
            if (!StatementChecks.IsSelectQuery(query) || this.UseNextModel(query.GetQuery().GetStatement()))
            {
                if (this.next == null)
                {
                    throw new Exception("Provider doesn't support query: " + query.GetQuery().GetOriginal());
                }
                SqlStatement statement = query.GetQuery().GetStatement();
                if (statement is SqlUpdateStatement)
                {
                    SqlUpdateStatement sqlUpdateStatement = (SqlUpdateStatement)statement;
                    SqlCollection<SqlTable> fromClause = sqlUpdateStatement.GetFromClause();
                    // Only an UPDATE with a non-empty FROM clause is handled locally; any other
                    // statement falls through to next at the end.
                    if (fromClause != null && fromClause.Size() > 0)
                    {
                        IResultSet result = this.ExecuteUpdateWithJoin(sqlUpdateStatement, parameters, maxRows);
                        return result;
                    }
                }
            }
            else
            {
                SqlQueryStatement select = query.GetQuery().GetSelect();
                QueryPlanner planner = new QueryPlanner(query.GetQuery().GetStatement());
                // The next link is asked about its abilities only when no cache was handed in.
                // Complete hands it the whole query. Partial records the unsupported elements and
                // the executable query on the planner before local execution. Any other answer
                // leaves the planner unchanged.
                if (cache == null && this.next != null && this.next is IQueryEvaluation)
                {
                    IQueryEvaluationResult queryEvaluationResult = ((IQueryEvaluation)this.next).CanExecute(query);
                    ResultInfo resultInfo = queryEvaluationResult.GetResultInfo();
                    switch (resultInfo)
                    {
                        case ResultInfo.Complete:
                        {
                            IResultSet result = this.next.ExecuteQuery(query, parameters, maxRows);
                            return result;
                        }
                        case ResultInfo.Partial:
                            planner.Configure(queryEvaluationResult.GetUnsupportedElements(), queryEvaluationResult.GetExecutableQuery(), resultInfo);
                            break;
                    }
                }
                IResultSet result2 = this.ExecuteLocally(select, parameters, planner, cache);
                return result2;
            }
            IResultSet result3 = this.next.ExecuteQuery(query, parameters, maxRows);
            return result3;
        }

        /// <summary>
        /// Unions are never delegated, even when next is a DataAccessBase4.
        /// </summary>
        private bool UseNextModel(SqlStatement stmt)
        {
            bool result = this.nextIsExecModel && !(stmt is SqlSelectUnionStatement);
            return result;
        }

        /// <summary>
        /// Always returns null; no query is prepared here.
        /// </summary>
        public IResultSet PrepareQuery(SQLQuery query)
        {
            IResultSet result = null;
            return result;
        }

        /// <summary>
        /// Each public member forwards to a *Core method, so a subclass changes behavior by
        /// overriding the Core method while the public signature stays the same.
        /// </summary>
        public DbOption GetDbOption()
        {
            DbOption result = this.GetDbOptionCore();
            return result;
        }

        public TableInfo[] GetViews(string catalogName, string schemaName, string tableName)
        {
            TableInfo[] result = this.GetViewsCore(catalogName, schemaName, tableName);
            return result;
        }

        public string[] GetCatalogs()
        {
            string[] result = this.GetCatalogsCore();
            return result;
        }

        public SchemaInfo[] GetSchemas(string catalogName)
        {
            SchemaInfo[] result = this.GetSchemasCore(catalogName);
            return result;
        }

        public void TestConnection()
        {
            this.TestConnectionCore();
        }

        public bool GetAutoCommit()
        {
            bool result = this.GetAutoCommitCore();
            return result;
        }

        public void SetAutoCommit(bool autoCommit)
        {
            this.SetAutoCommitCore(autoCommit);
        }

        public void BeginTransaction()
        {
            this.BeginTransactionCore();
        }

        public void CommitTransaction()
        {
            this.CommitTransactionCore();
        }

        public void RollbackTransaction()
        {
            this.RollbackTransactionCore();
        }

        public int GetIsolationLevel()
        {
            int result = this.GetIsolationLevelCore();
            return result;
        }

        public void SetIsolationLevel(int level)
        {
            this.SetIsolationLevelCore(level);
        }

        public TableInfo[] GetTables(string catalogName, string schemaName, string tableName)
        {
            TableInfo[] result = this.GetTablesCore(catalogName, schemaName, tableName);
            return result;
        }

        public ColumnInfo[] GetColumns(string catalogName, string schemaName, string tableName)
        {
            ColumnInfo[] result = this.GetColumnsCore(catalogName, schemaName, tableName);
            return result;
        }

        public IndexInfo[] GetIndexes(string catalogName, string schemaName, string tableName)
        {
            IndexInfo[] result = this.GetIndexesCore(catalogName, schemaName, tableName);
            return result;
        }

        public SpInfo[] GetProcedures(string catalogName, string schemaName, string spName)
        {
            SpInfo[] result = this.GetProceduresCore(catalogName, schemaName, spName);
            return result;
        }

        public SpParameterInfo[] GetProcedureParameters(string catalogName, string schemaName, string spName)
        {
            SpParameterInfo[] result = this.GetProcedureParametersCore(catalogName, schemaName, spName);
            return result;
        }

        /// <summary>
        /// The default Core methods assert that next is set, naming the member to override, and
        /// then forward to next.
        /// </summary>
        protected virtual DbOption GetDbOptionCore()
        {
            Assertions.Assert(this.next != null, "You should override the method: onGetDbOption");
            DbOption result = this.next.GetDbOption();
            return result;
        }

        protected virtual bool GetAutoCommitCore()
        {
            Assertions.Assert(this.next != null, "You should override the method: onGetAutoCommit");
            bool result = this.next.GetAutoCommit();
            return result;
        }

        protected virtual void SetAutoCommitCore(bool autoCommit)
        {
            Assertions.Assert(this.next != null, "You should override the method: onSetAutoCommit");
            this.next.SetAutoCommit(autoCommit);
        }

        protected virtual void BeginTransactionCore()
        {
            Assertions.Assert(this.next != null, "You should override the method: onBeginTransaction");
            this.next.BeginTransaction();
        }

        protected virtual void CommitTransactionCore()
        {
            Assertions.Assert(this.next != null, "You should override the method: onCommitTransaction");
            this.next.CommitTransaction();
        }

        protected virtual void RollbackTransactionCore()
        {
            Assertions.Assert(this.next != null, "You should override the method: onRollbackTransaction");
            this.next.RollbackTransaction();
        }

        protected virtual int GetIsolationLevelCore()
        {
            Assertions.Assert(this.next != null, "You should override the method: onGetIsolationLevel");
            int result = this.next.GetIsolationLevel();
            return result;
        }

        protected virtual void SetIsolationLevelCore(int level)
        {
            Assertions.Assert(this.next != null, "You should override the method: onSetIsolationLevel");
            this.next.SetIsolationLevel(level);
        }

        protected virtual TableInfo[] GetTablesCore(string catalogName, string schemaName, string tableName)
        {
            Assertions.Assert(this.next != null, "You should override the method: onGetTables");
            TableInfo[] result = this.next.GetTables(catalogName, schemaName, tableName);
            return result;
        }

        protected virtual ColumnInfo[] GetColumnsCore(string catalogName, string schemaName, string tableName)
        {
            Assertions.Assert(this.next != null, "You should override the method: onGetColumns");
            ColumnInfo[] result = this.next.GetColumns(catalogName, schemaName, tableName);
            return result;
        }

        protected virtual IndexInfo[] GetIndexesCore(string catalogName, string schemaName, string tableName)
        {
            Assertions.Assert(this.next != null, "You should override the method: onGetIndexes");
            IndexInfo[] result = this.next.GetIndexes(catalogName, schemaName, tableName);
            return result;
        }

        protected virtual SpInfo[] GetProceduresCore(string catalogName, string schemaName, string spName)
        {
            Assertions.Assert(this.next != null, "You should override the method: onGetProcedures");
            SpInfo[] result = this.next.GetProcedures(catalogName, schemaName, spName);
            return result;
        }

        protected virtual SpParameterInfo[] GetProcedureParametersCore(string catalogName, string schemaName, string spName)
        {
            Assertions.Assert(this.next != null, "You should override the method: onGetProcedureParameters");
            SpParameterInfo[] result = this.next.GetProcedureParameters(catalogName, schemaName, spName);
            return result;
        }

        public virtual TableInfo[] GetViewsCore(string catalogName, string schemaName, string tableName)
        {
            Assertions.Assert(this.next != null, "You should override the method: onGetViews");
            TableInfo[] result = this.next.GetViews(catalogName, schemaName, tableName);
            return result;
        }

        /// <summary>
        /// Unlike the asserting Core methods above, this one and the three below call next without
        /// a check, so a null next raises NullReferenceException here.
        /// </summary>
        public virtual string[] GetCatalogsCore()
        {
            string[] result = this.next.GetCatalogs();
            return result;
        }

        public virtual SchemaInfo[] GetSchemasCore(string catalogName)
        {
            SchemaInfo[] result = this.next.GetSchemas(catalogName);
            return result;
        }

        public virtual void TestConnectionCore()
        {
            this.next.TestConnection();
        }

        /// <summary>
        /// IsSelectQuery decides by the parsed statement type; IsSelectStatement decides by class
        /// and counts a UNION as a select.
        /// </summary>
        private sealed class StatementChecks
        {
            public static bool IsSelectQuery(SQLQuery query)
            {
                return query.GetQuery().GetStatementType() == StatementType.SELECT;
            }

            public static bool IsSelectStatement(SqlStatement statement)
            {
                return statement is SqlSelectStatement || statement is SqlSelectUnionStatement;
            }
        }
    }
}
