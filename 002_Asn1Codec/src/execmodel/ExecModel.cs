/*
 * Wraps an inner data source as a node in a tree of data nodes. Connection, transaction and
 * catalog calls go to that source through overridable hooks, and each statement is routed either
 * to the source or to local row processing. Non-SELECT statements, and SELECTs the source can
 * evaluate whole, are passed through. An UPDATE with a FROM clause is instead emulated by
 * selecting the affected rows and sending one UPDATE per row. A correlation map travels from
 * ExecuteQueryStatement to ExecuteQuery through a per-thread field, and SetConnection must run
 * before Connect, which uses the stored connection.
 */
using System;
using System.Diagnostics;
using EvdeFen.Sql;
using Asn1Codec;

namespace execmodel {
    public class ExecModel : IDataAccessExt, IDataAccess, IDataNode {
        /// <summary>
        /// Per-thread hand-off slot. ExecuteQueryStatement sets it just before calling into the
        /// data context chain, and ExecuteQuery reads and clears it at its start. A map meant for
        /// one call therefore cannot reach a later call on the same thread, and threads never see
        /// each other's maps.
        /// </summary>
        [ThreadStatic]
        private static CorrelationMap s_correlationMap = null;

        /// <summary>
        /// Set only by SetConnection. Local rowsets and Connect both use it, so it stays null until
        /// SetConnection has run.
        /// </summary>
        private IDataConnection dataConnection = null;
        private IDataNode parent;
        /// <summary>
        /// Cached root of the parent chain. While the root is not a statement it stays null, and
        /// ParentStatement repeats the walk on every call.
        /// </summary>
        private IDataStatement parentStatement;
        /// <summary>
        /// Null only when the protected constructor was used; subclasses must then override the On*
        /// hooks that would otherwise forward to it.
        /// </summary>
        private IDataAccess innerSource;
        /// <summary>
        /// WillDelegate reads this to decide whether rowset creation and SELECT execution go to the
        /// inner source. With the protected constructor it keeps its default of false.
        /// </summary>
        private bool hasSourceExt;

        /// <summary>
        /// Registers itself as the source's parent, so the source can walk up to the enclosing
        /// statement.
        /// </summary>
        public ExecModel(IDataAccess source) {
            innerSource = source;
            innerSource.SetParent(this as IDataNode);

            Debug.Assert(innerSource != null, "You should pass data source instance to ExecModel c-tor");
            Debug.Assert(innerSource != this, "When class is inherited, you cannot use 'this' instance as argument value in c-tor. You should override ExecModel methods instead."); //to prevent stack overflow in this: source.SetParent()

            //set field hasSourceExt
            hasSourceExt = innerSource is IDataAccessExt;
        }

        /// <summary>
        /// For subclasses that answer every call themselves. With no inner source, WillDelegate is
        /// false and ExecuteQuery throws for any non-SELECT query.
        /// </summary>
        protected ExecModel() {
            innerSource = (IDataAccess) null;
        }

        /// <summary>
        /// Follows GetParent links to the topmost node; a chain rowset → ExecModel → statement
        /// yields the statement. The result is cached only when the top node is an IDataStatement;
        /// otherwise null is returned.
        /// </summary>
        public IDataStatement ParentStatement() {
            if (parentStatement != null) return parentStatement;
            //
            IDataNode n = this;
            while (n.GetParent() != null)
                n = n.GetParent();
            if (n is IDataStatement)
                parentStatement = (IDataStatement) n;

            return parentStatement;
        }

        /// <summary>
        /// When WillDelegate allows it, creation is handed to the inner source's extended
        /// interface; otherwise a local rowset is built over the inner source.
        /// </summary>
        public virtual IQueriedRowset InstantiateQueriedRowset(SqlStatement parentSqlStatement, SqlTable sqlSourceTable, JoinType type)
        {
            object res =
                WillDelegate(parentSqlStatement)
                    ? ((IDataAccessExt) innerSource).InstantiateQueriedRowset(parentSqlStatement, sqlSourceTable, type)
                    : InstantiateRowset(parentSqlStatement, sqlSourceTable, type) ;

            return
                (IQueriedRowset) res;
        }

        /// <summary>
        /// A union statement gets a UnionRowset whatever table is passed; any other statement gets
        /// a DecoratingRowset for the given table. Both are built over innerSource with this as
        /// owner.
        /// </summary>
        private IQueriedRowset InstantiateRowset(SqlStatement select, SqlTable sqlSourceTable, JoinType joinType) {
            if (select is SqlSelectUnionStatement) {
                SqlSelectUnionStatement unionStatement = (SqlSelectUnionStatement) select;

                return new UnionRowset(innerSource, this, unionStatement, joinType);
            }

            return new DecoratingRowset(innerSource, this, sqlSourceTable, joinType);
        }



        /// <summary>
        /// Local evaluation: a Rowset over the stored connection runs the statement itself. It
        /// receives the push-optimization context and the correlation map through Execute.
        /// </summary>
        private IResultSet ExecuteQuery(SqlQueryStatement hqlSelect, QueryParameterCollection commandParameters, PushOptimizationContext pushOptimizationContext, CorrelationMap correlationMap)
        {
            IResultSet res = new Rowset(dataConnection, this, commandParameters);
            ((Rowset)res).Execute(hqlSelect, pushOptimizationContext, correlationMap);
            return res is IResultSet ? res : null;
        }



        private IResultSet ExecuteUpdate(SqlUpdateStatement update, QueryParameterCollection commandParameters, int behavior)
        {
            ISqlCloneable updatedTableWithAlias = update.GetTable();
            object fromClause = update.GetFromClause();
            object updateColumns = update.GetColumns();
            object columns = new SqlCollection<SqlColumn>();
            // Each SET value expression is wrapped as a one-argument formula column, so the select
            // computes the new values with the FROM tables and criteria in scope.
            foreach (SqlColumn colUpdate in (SqlCollection<SqlColumn>) updateColumns) {
                object colWHSUpdate = new SqlCollection<SqlExpression>();
                ((SqlCollection<SqlExpression>) colWHSUpdate).Add(colUpdate.GetValueExpr());
                object colNewValueExpr = new SqlFormulaColumn(FormulaColumnSource.FunctionValueMarker, (SqlCollection<SqlExpression>) colWHSUpdate);
                ((SqlCollection<SqlColumn>) columns).Add((SqlColumn) colNewValueExpr);
            }
            ((SqlCollection<SqlColumn>) columns).Add(new SqlWildcardColumn((SqlTable) updatedTableWithAlias));

            // Keeps the update's criteria, FROM tables and parameters, so the selected rows are
            // the ones the UPDATE addresses. The wildcard column added just before must stay after
            // the SET columns: later loops treat indexes below the SET count as new values and the
            // rest as target-table columns.
            object selectSelectedColumnsDataOnly = new SqlSelectStatement(
                 (SqlCollection<SqlColumn>) columns
                , null
                , update.GetCriteria()
                , null
                , null
                , false
                , (SqlCollection<SqlTable>) fromClause
                , update.GetParameterList()
                , false
                , null
                , null
                , true
                , update.GetDialectProcessor()
            );

            IResultSet selectedData = ExecuteQuery((SqlSelectStatement)selectSelectedColumnsDataOnly, commandParameters,
                new PushOptimizationContext(update), null);
            object updateCommand = new TextBuilder("UPDATE ");
            object bldr = SqlBuilder.CreateBuilder();
            ((TextBuilder) updateCommand).Append(((SqlBuilder) bldr).BuildTable((SqlTable) updatedTableWithAlias)).Append(" SET ");

            // One parameter per selected column, named by its 1-based position ("1", "2", ...).
            // The same collection is reused for every row, and each row overwrites the values.
            object setParams = new QueryParameterCollection();
            object colInfo = selectedData.GetMetadata();
            // Every column gets a parameter typed from the result metadata. Only the first
            // SET-count columns add a [name]=@position item to the SET list; the remaining
            // parameters serve the WHERE clause.
            for (int columnIndex = 0; columnIndex < ((ColumnInfo[])colInfo).Length; columnIndex++) {
                object queryParamName = (columnIndex + 1).ToString();
                object setParam = new QueryParameter((string) queryParamName, ((ColumnInfo[]) colInfo)[columnIndex].GetDataType(), null);
                ((QueryParameterCollection) setParams).Add((QueryParameter) setParam);
                //COL = var VAL
                if (columnIndex < ((SqlCollection<SqlColumn>) updateColumns).Size()) {
                    if (columnIndex > 0) ((TextBuilder) updateCommand).Append(", ");
                    ((TextBuilder) updateCommand).Append("[");
                    ((TextBuilder) updateCommand).Append(((SqlCollection<SqlColumn>) updateColumns).Get(columnIndex).GetColumnName());
                    ((TextBuilder) updateCommand).Append("]");
                    ((TextBuilder) updateCommand).Append("=@").Append((string) queryParamName);
                }
            }
            //set select criteria
            int retRowsAffected = 0;
            // The data context chain is created once, before the loop, and reused for every row's
            // UPDATE. An empty selection sends no UPDATE, and 0 rows affected is reported.
            for (IDataNode selectDC = ParentStatement().CreateDataContextChain(DataAccessOptions.Default); selectedData.Next(); ) { //consume result set
                // Copies the shared SET prefix so each row gets its own WHERE clause.
                object updateCommandWithCriteria = new TextBuilder().Append((TextBuilder) updateCommand).Append(" WHERE ");
                for (int columnIndex = 0; columnIndex < ((ColumnInfo[])colInfo).Length; columnIndex++) {
                    //create UPDATE ... WHERE update criteria
                    object setParam = ((QueryParameterCollection) setParams).Get(columnIndex);
                    object selectValue = selectedData.GetValue(columnIndex);
                    ((QueryParameter) setParam).SetValue(selectValue);
                    // Only target-table columns enter the WHERE clause. The first of them (index
                    // equal to the SET count) opens the clause, so only later ones get an AND
                    // separator.
                    if (columnIndex >= ((SqlCollection<SqlColumn>) updateColumns).Size()) {
                        //no need to check key columns location, all must be in a table for sure
                        if (columnIndex > ((SqlCollection<SqlColumn>) updateColumns).Size())
                            ((TextBuilder) updateCommandWithCriteria).Append(" AND ");
                        ((TextBuilder) updateCommandWithCriteria).Append("[");
                        ((TextBuilder) updateCommandWithCriteria).Append(((ColumnInfo[]) colInfo)[columnIndex].GetColumnName());
                        ((TextBuilder) updateCommandWithCriteria).Append("]");
                        // A null current value is written as IS NULL, because =@param would not
                        // match a null. Its parameter is still bound but not referenced.
                        if (selectValue == null)
                            ((TextBuilder) updateCommandWithCriteria).Append(" IS NULL");
                        else
                            ((TextBuilder) updateCommandWithCriteria).Append("=@").Append(((QueryParameter) setParam).GetName());
                    }
                }
                // Each row's text is parsed again and run through the chain rather than sent to
                // the inner source directly. Affected-row counts are summed into the empty result
                // returned at the end.
                IResultSet updateResultSet = ((IDataAccess) selectDC).ExecuteQuery(new SQLQuery(SqlParser.Parse(((TextBuilder) updateCommandWithCriteria).ToString()), 1), (QueryParameterCollection) setParams, behavior);
                retRowsAffected += updateResultSet.GetRowsAffected();
            }
            object res = new EmptyResultSet(retRowsAffected);
            return (IResultSet) res;
        }

        /// <summary>
        /// Runs a SELECT or UNION for a correlated context. The map is parked in the thread-static
        /// slot so that ExecuteQuery, reached through the enhanced-query data context chain on this
        /// thread, can pick it up. The finally block clears the slot even when execution throws.
        /// </summary>
        public IResultSet ExecuteQueryStatement(SqlQueryStatement query, QueryParameterCollection commandParameters, int behavior, PushOptimizationContext pushOptimizationContext, CorrelationMap correlationMap)
        {
            if (!StatementChecks.IsSelectStatement(query))
                throw new Exception("Provider doesn't support query: " + SqlBuilder.CreateBuilder().Build(query));
            IDataNode parentDataContext = ParentStatement().CreateDataContextChain(DataAccessOptions.EnhancedQuery);
            s_correlationMap = correlationMap;
            try {
                IResultSet res = ((IDataAccess) parentDataContext).ExecuteQuery(new SQLQuery(new SqlParser(query), 1), commandParameters, behavior);
                return res;
            }
            finally {
                s_correlationMap = null;
            }
        }

        // IDataNode {
        public void SetParent(IDataNode parent) {      this.parent = parent;    }
        public IDataNode GetParent() {      return parent;    }
        // }

        // IDataAccess {
        public virtual void SetConnection(IDataConnection connection) {
            // The connection is passed down first, then stored here. Ten aggregate function
            // objects are registered on it so that local rowsets can evaluate aggregates.
            if (this.innerSource != null)
                innerSource.SetConnection(connection);

            this.dataConnection = connection;
            dataConnection.RegisterFunction(new CountAggregate());
            dataConnection.RegisterFunction(new CountBigAggregate());
            dataConnection.RegisterFunction(new AverageAggregate());
            dataConnection.RegisterFunction(new StdevAggregate());
            dataConnection.RegisterFunction(new StdevPAggregate());
            dataConnection.RegisterFunction(new VarAggregate());
            dataConnection.RegisterFunction(new VarPAggregate());
            dataConnection.RegisterFunction(new SumAggregate());
            dataConnection.RegisterFunction(new MinAggregate());
            dataConnection.RegisterFunction(new MaxAggregate());
        }

        /// <summary>
        /// Needs SetConnection to have run, because after the inner source connects, the type
        /// converter and logger are initialised from the stored connection.
        /// </summary>
        public virtual void Connect() {
            this.innerSource.Connect();
            //init core type converter
            QueryContext.InitCoreTypeConverter(dataConnection);
            QueryContext.InitLogger(dataConnection);
        }

        public virtual void Disconnect() {
            this.innerSource.Disconnect();
        }

        /// <summary>
        /// Exposes the wrapped source as the next link in the chain of data accesses.
        /// </summary>
        public virtual IDataAccess GetNext()
        {
            object res = this.innerSource;
            return (IDataAccess) res;
        }

        /// <summary>
        /// Routes a query. Non-SELECT statements, and SELECTs that WillDelegate hands over, go to
        /// the inner source, except that an UPDATE with a non-empty FROM clause is emulated here.
        /// Remaining SELECTs are pushed down whole when the inner source reports it can evaluate
        /// them completely; otherwise they are processed locally.
        /// </summary>
        public IResultSet ExecuteQuery(SQLQuery sqlQuery, QueryParameterCollection commandParameters, int behavior)
        {
            // The map is taken and cleared before anything else, so nested queries issued while
            // this one runs do not inherit it.
            CorrelationMap correlationMap = s_correlationMap; s_correlationMap = null;
            if (!(StatementChecks.IsSelectQuery(sqlQuery) && !WillDelegate(sqlQuery.GetQuery().GetStatement()))) {
                if (innerSource == null)  // provider not supporting the query
                    throw new Exception("Provider doesn't support query: " + sqlQuery.GetQuery().GetOriginal());
                else {
                    object x = sqlQuery.GetQuery().GetStatement();
                    // Only an UPDATE whose FROM clause holds at least one table takes the emulated
                    // path.
                    if (x is SqlUpdateStatement) {
                        SqlUpdateStatement UpdateStat = (SqlUpdateStatement) x;
                        object UpdateFromClause = UpdateStat.GetFromClause();
                        if ( UpdateFromClause != null && ((SqlCollection<SqlTable>) UpdateFromClause).Size() > 0 )
                            return ExecuteUpdate((SqlUpdateStatement) x, commandParameters, behavior);
                    }

                    // Everything else, including an UPDATE without a FROM clause, goes straight to
                    // the inner source.
                    return innerSource.ExecuteQuery(sqlQuery, commandParameters, behavior);
                }
            }

            SqlStatement selectQuery = sqlQuery.GetQuery().GetSelect();
            PushOptimizationContext pushOptimizationContext =
                new PushOptimizationContext(sqlQuery.GetQuery().GetStatement());

            // When a correlation map is present, the inner source is not consulted and the query
            // is processed locally.
            if (correlationMap == null && innerSource != null && innerSource is IQueryEvaluation)
            {
                object canExecuteResult = ((IQueryEvaluation) innerSource).CanExecute(sqlQuery);

                switch (((IQueryEvaluationResult) canExecuteResult).GetResultInfo())
                {
                    case ResultInfo.Complete:
                        return innerSource.ExecuteQuery(sqlQuery, commandParameters, behavior);
                    // For a partial result, the push context records the elements the inner source
                    // cannot handle and the query it can run. Any other result info falls through
                    // to fully local processing with an unmodified context.
                    case ResultInfo.Partial:
                        pushOptimizationContext.ApplyOperations(((IQueryEvaluationResult) canExecuteResult).GetUnsupportedElements(),
                                ((IQueryEvaluationResult) canExecuteResult).GetExecutableQuery(),
                                ((IQueryEvaluationResult) canExecuteResult).GetResultInfo());
                        //in this case we will use logical processing
                        break;
                }
            }

            return ExecuteQuery((SqlQueryStatement) selectQuery, commandParameters, pushOptimizationContext, correlationMap);
        }

        /// <summary>
        /// Delegation requires the extended interface on the inner source. Unions are never
        /// delegated, so they are handled locally in both rowset creation and execution.
        /// </summary>
        private bool WillDelegate(SqlStatement sqlStatement) {
            bool will = hasSourceExt && !(sqlStatement is SqlSelectUnionStatement);
            return will;
        }


        /// <summary>
        /// Always returns null; nothing is prepared.
        /// </summary>
        public IResultSet PrepareQuery(SQLQuery sqlQuery)
        {
            IResultSet res = null;
            return res;
        }

        /// <summary>
        /// These public members call On* hooks, so a subclass changes behaviour by overriding the
        /// hook rather than the interface method.
        /// </summary>
        public DbOption GetDbOption() {
            object res = OnGetDbOption();
            return (DbOption) res;
        }

        public TableInfo[] GetViews(string catalog, string schema, string view)
        {
            object res = OnGetViews(catalog, schema, view);
            return (TableInfo[]) res;
        }


        public string[] GetCatalogs() {
            return OnGetCatalogs();
        }

        public SchemaInfo[] GetSchemas(string catalog) {
            object res = OnGetSchemas(catalog);
            return (SchemaInfo[]) res ;
        }

        public void TestConnection() {
            OnTestConnection();
        }


        public bool GetAutoCommit() {
            bool res = OnGetAutoCommit();
            return res;
        }
        public void SetAutoCommit(bool commitOption)    {
            OnSetAutoCommit(commitOption);
        }
        public void BeginTransaction()    {
            OnBeginTransaction();
        }
        public void CommitTransaction()    {
            OnCommitTransaction();
        }
        public void RollbackTransaction()    {
            OnRollbackTransaction();
        }
        public int GetIsolationLevel()    {
            int res = OnGetIsolationLevel();
            return res;
        }
        public void SetIsolationLevel(int level)    {
            OnSetIsolationLevel(level);
        }
        /// <summary>
        /// Does nothing and does not reach the inner source.
        /// </summary>
        public void Reset() { }
        // } IDataAccess

        // {IDataAccessCaps +
        public TableInfo[] GetTables(string catalog, string schema, string table)
        {
            object res = OnGetTables(catalog, schema, table);
            return (TableInfo[]) res;
        }

        public ColumnInfo[] GetColumns(string catalog, string schema, string table)
        {
            object res = OnGetColumns(catalog, schema, table);
            return (ColumnInfo[]) res;
        }

        public IndexInfo[] GetIndexes(string catalog, string schema, string table)
        {
            object res = OnGetIndexes(catalog, schema, table);
            return (IndexInfo[]) res;
        }

        public SpInfo[] GetProcedures(string catalog, string schema, string procedure)
        {
            object res = OnGetProcedures(catalog, schema, procedure);
            return (SpInfo[]) res;
        }

        public SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string spName) {
            object res = OnGetProcedureParameters(catalog, schema, spName);
            return (SpParameterInfo[]) res;
        }

        // }IDataAccessCaps +

        //
        // --------- tooling ------------
        protected virtual DbOption OnGetDbOption() {
            // Each default hook forwards to innerSource. Debug.Assert checks for a source only in
            // debug builds.
            Debug.Assert(innerSource != null, "You should override the method: onGetDbOption");

            object res = innerSource.GetDbOption();
            return (DbOption) res;
        }

        protected virtual bool OnGetAutoCommit() {
            Debug.Assert(innerSource != null, "You should override the method: onGetAutoCommit");

            bool res = innerSource.GetAutoCommit();
            return res;
        }
        protected virtual void OnSetAutoCommit(bool commitOption)    {
            Debug.Assert(innerSource != null, "You should override the method: onSetAutoCommit");
            innerSource.SetAutoCommit(commitOption);
        }
        protected virtual void OnBeginTransaction()    {
            Debug.Assert(innerSource != null, "You should override the method: onBeginTransaction");
            innerSource.BeginTransaction();
        }
        protected virtual void OnCommitTransaction()    {
            Debug.Assert(innerSource != null, "You should override the method: onCommitTransaction");
            innerSource.CommitTransaction();
        }
        protected virtual void OnRollbackTransaction()    {
            Debug.Assert(innerSource != null, "You should override the method: onRollbackTransaction");
            innerSource.RollbackTransaction();
        }
        protected virtual int OnGetIsolationLevel()    {
            Debug.Assert(innerSource != null, "You should override the method: onGetIsolationLevel");

            int res = innerSource.GetIsolationLevel();
            return res;
        }
        protected virtual void OnSetIsolationLevel(int level)    {
            Debug.Assert(innerSource != null, "You should override the method: onSetIsolationLevel");
            innerSource.SetIsolationLevel(level);
        }

        // caps tooling {
        protected virtual TableInfo[] OnGetTables(string catalog, string schema, string table)
        {
            Debug.Assert(innerSource != null, "You should override the method: onGetTables");

            object res = innerSource.GetTables(catalog, schema, table);
            return (TableInfo[]) res;
        }
        protected virtual ColumnInfo[] OnGetColumns(string catalog, string schema, string table)
        {
            Debug.Assert(innerSource != null, "You should override the method: onGetColumns");

            object res = innerSource.GetColumns(catalog, schema, table);
            return (ColumnInfo[]) res;
        }

        protected virtual IndexInfo[] OnGetIndexes(string catalog, string schema, string table)
        {
            Debug.Assert(innerSource != null, "You should override the method: onGetIndexes");

            object res = innerSource.GetIndexes(catalog, schema, table);
            return (IndexInfo[]) res;
        }

        protected virtual SpInfo[] OnGetProcedures(string catalog, string schema, string procedure)
        {
            Debug.Assert(innerSource != null, "You should override the method: onGetProcedures");

            object res = innerSource.GetProcedures(catalog, schema, procedure);
            return (SpInfo[]) res;
        }

        protected virtual SpParameterInfo[] OnGetProcedureParameters(string catalog, string schema, string spName)
        {
            Debug.Assert(innerSource != null, "You should override the method: onGetProcedureParameters");

            object res = innerSource.GetProcedureParameters(catalog, schema, spName);
            return (SpParameterInfo[]) res;
        }


        /// <summary>
        /// Unlike the protected hooks above, this hook and the three after it are public. The last
        /// three forward without any assertion.
        /// </summary>
        public virtual TableInfo[] OnGetViews(string catalog, string schema, string view)
        {
            Debug.Assert(innerSource != null, "You should override the method: onGetViews");

            object res = innerSource.GetViews(catalog, schema, view);
            return (TableInfo[]) res;
        }

        public virtual string[] OnGetCatalogs()
        {
            return innerSource.GetCatalogs();
        }

        public virtual SchemaInfo[] OnGetSchemas(string catalog) {
            object res = innerSource.GetSchemas(catalog);
            return (SchemaInfo[]) res;
        }

        public virtual void OnTestConnection() {
            innerSource.TestConnection();
        }

        /// <summary>
        /// Classifies statements in two ways. IsSelectQuery uses the parsed query's declared
        /// statement type; IsSelectStatement uses the statement object's runtime type and counts a
        /// UNION as a SELECT.
        /// </summary>
        private sealed class StatementChecks {
            public static bool IsSelectQuery(SQLQuery sqlQuery) {
                bool isSelect = sqlQuery.GetQuery().GetStatementType() == StatementType.SELECT;
                return isSelect;
            }

            public static bool IsSelectStatement(SqlStatement statement) {
                bool isSelect = statement is SqlSelectStatement || statement is SqlSelectUnionStatement;
                return isSelect;
            }
        }
    }
}
