using System;
using System.Data;
using EvdeFen.Sql;

namespace SqlFunctions {
	/// <summary>
	/// Data access implement to handle <code>SqlCacheStatement</code>.
	/// 
	/// @exclude
	/// </summary>
    /**
     * Data access implement to handle <code>SqlCacheStatement</code>.
     * 
     * @exclude
     */
    internal class CacheStatementExecutor : StatementBase {
		
		/// <summary>
		/// The options of the cache execution.
		/// </summary>
        /**
         * The options of the cache execution.
         */
        public ExecutionOptions Options;
		
		private EvdeFen.Sql.IDataAccess dataAccess;
		private BaseSyncer syncer;
		private ITransformListener outputTransform;
		/// <summary>
		/// New CacheStatementExecutor instance.
		/// </summary>
        /**
         * New CacheStatementExecutor instance.
         */
        public CacheStatementExecutor() {
		}

		/// <summary>
		/// set the data context.
		/// </summary>
		/// <param name="da"> the IDataAccess instance. </param>
        /**
         * set the data context.
         * 
         * @param da the IDataAccess instance.
         */
        public void SetDataAccess(EvdeFen.Sql.IDataAccess da) {
			dataAccess = da;
		}

		/// <summary>
		/// set the Manipulate Output.
		/// </summary>
		/// <param name="output"> the Manipulate Output instance. </param>
        /**
         * set the Manipulate Output.
         * 
         * @param output the Manipulate Output instance.
         */
        public void SetTransform(ITransformListener output) {
			outputTransform = output;
		}
		
		/// <summary>
		/// Initiate <code>CacheStatementExecutor</code> with parameters.
		/// </summary>
		/// <param name="cnn"> the connection. </param>
		/// <param name="query"> the query. </param>
		/// <param name="index"> the index. </param>
        /**
         * Initiate <code>CacheStatementExecutor</code> with parameters.
         * 
         * @param cnn the connection.
         * @param query the query.
         * @param index the index.
         */
        public override void Initialize(CacheDataConnection cnn, EvdeFen.Sql.SqlParser query, int index) {
			base.Initialize(cnn, query, index);
			InitOptions();
		}
		
		/// <summary>
		/// Close and disconnect with the connection.
		/// </summary>
        /**
         * Close and disconnect with the connection.
         */
        public override void ClearState() {
			if (syncer is EvdeFen.Sql.IDataAccess) {
				((EvdeFen.Sql.IDataAccess)syncer).Disconnect();
			}
			syncer = null;
			base.ClearState();
		}
		
		/// <summary>
		/// Check whether the query is valid.
		/// </summary>
		/// <exception cref="Exception"> </exception>
        /**
         * Check whether the query is valid.
         * 
         * @throws Exception
         */
        protected internal override void OnPrepare() {
			if (ParsedQuery == null) {
				throw ErrorFactory.Create("ExecutionException", "Invalid query [{0}].", "<NULL>");
			}

			if (ParsedQuery.GetCache() == null) {
				throw ErrorFactory.Create("ExecutionException", "Invalid query [{0}].", ParsedQuery.GetOriginal());
			}

			EvdeFen.Sql.SqlCacheStatement cacheStmt = ParsedQuery.GetCache();
			SqlStatement stmt = cacheStmt.GetCacheStatement();
			if (stmt == null) {
				if (!cacheStmt.IsRenameStatement() && !cacheStmt.IsTransactionStatement()) {
					throw ErrorFactory.Create("ExecutionException", "Invalid query [{0}].", ParsedQuery.GetOriginal());
				}
			} else if (stmt is EvdeFen.Sql.SqlQueryStatement || stmt is EvdeFen.Sql.SqlGetDeletedStatement) {
				if (Options.MaxRows < 1) {
					throw new System.Exception("Invalid batch size: [" + Options.MaxRows + "].");
				}
				if (Options.AllowNull && Options.Limit < -1) {
					throw new System.Exception("Invalid transaction size: [" + Options.Limit + "].");
				}
			} else {
				throw ErrorFactory.Create("ExecutionException", "Unsupported cache query: {0}", StatementBase.CreateBuilder().Build(stmt));
			}
		}
		
		/// <summary>
		/// Handle transaction statement.
		/// </summary>
		/// <exception cref="Exception">
		/// A Data access exception has occurred. </exception>
        /**
         * Handle transaction statement.
         * 
         * @throws Exception A Data access exception has occurred.
         */
        protected internal override void PrepareQuery() {
			EvdeFen.Sql.SqlCacheStatement cacheStmt = ParsedQuery.GetCache();
			string transId = cacheStmt.GetTransactionId();
			if (cacheStmt.IsTransactionStatement()) {
				return;
			}
			
			if (Utilities.IsNullOrEmpty(transId)) {
				if (dataAccess == null && syncer == null) {
					EvdeFen.Sql.IDataAccess da = Context.CreateCacheDataAccess(true);
					syncer = (BaseSyncer)da;
					da.Connect();
				}
				return;
			}
			
			//Check if transaction is opening. If not raise an exception.
			dataAccess = FindTransaction(transId);
			if (dataAccess == null) {
				throw ErrorFactory.Create("ExecutionException", "The transaction [{0}] does not exist.", transId);
			}
		}
		
		protected internal override EvdeFen.Sql.IResultSet CreateResultSet() {
			EvdeFen.Sql.SqlCacheStatement cacheStmt = RewriteTableNames(ParsedQuery.GetCache());
			EvdeFen.Sql.SqlStatement stmt = cacheStmt.GetCacheStatement();
			string transId = cacheStmt.GetTransactionId();
			string catalog = OpenCatalog();
			try {
				if (cacheStmt.IsOpenTransaction()) {
					return OpenTransaction(transId);
				}
				if (cacheStmt.IsCommitTransaction()) {
					return this.CommitTransaction(transId);
				}
				if (cacheStmt.IsRollbackTransaction()) {
					return RollbackTransaction(transId);
				}
				if (cacheStmt.IsRenameStatement()) {
					return this.RenameTable(cacheStmt.GetTable(), cacheStmt.GetNewTableName());
				}
				if (stmt is EvdeFen.Sql.SqlQueryStatement) {
					return CacheQuery();
				}
				if (stmt is EvdeFen.Sql.SqlGetDeletedStatement) {
					return GetDeletedRows();
				}
				throw ErrorFactory.Create("CacheStatement", "Unsupported cache query: {0}", StatementBase.CreateBuilder().Build(cacheStmt.GetCacheStatement()));
			} finally {
				CloseCatalog(catalog);
			}
		}
		
		protected internal override EvdeFen.Sql.IResultSet WrapResult(EvdeFen.Sql.IResultSet rs) {
			long rows = SchemaHelper.CountAffectedRows(rs);
			if (ParsedQuery.GetCache() != null) {
				Context.SetAttribute(MessageCatalog.Format("Cache: {0} rows inserted or updated.", rows), 1);
			} else if (Context.GetBooleanProperty("offline", false)) {
				SchemaHelper.LogQueryExecution(Context, ParsedQuery, Behavior, rows, StartTime);
			}
			rs = base.WrapResult(rs);
			
			ResultState result = new ResultState(Context, GetTable2(), ParsedQuery);
			result.SetResultSet(rs);
			Context.SetContext(result);
			return rs;
		}
		
		/// <summary>
		/// Initiate the batch options.
		/// </summary>
        /**
         * Initiate the batch options.
         */
        private void InitOptions() {
			if (Options == null && Context != null) {
				ProviderOptions option = Context.GetCacheOptions();
				EvdeFen.Sql.SqlCacheStatement cacheStmt = ParsedQuery.GetCache();
				cacheStmt = cacheStmt == null ? new EvdeFen.Sql.SqlCacheStatement((EvdeFen.Sql.Dialect)null) : cacheStmt;
				SqlStatement stmt = cacheStmt.GetCacheStatement();
				Options = new ExecutionOptions();
				if (!cacheStmt.IsSchemaOnly()) {
					if (stmt is EvdeFen.Sql.SqlQueryStatement) {
						Options.CategoryFlags = 3;
					} else if (stmt is EvdeFen.Sql.SqlGetDeletedStatement) {
						Options.CategoryFlags = 4;
					} else {
						Options.CategoryFlags = 0;
					}
				}
				if ((cacheStmt.IsKeepSchema() || !option.AlterSchema)) {
					Options.ScopeFlags = 0;
				} else {
					Options.ScopeFlags = 58;
				}
				if ((cacheStmt.IsDropExisting() || option.DropExisting)) {
					Options.ScopeFlags = (Options.ScopeFlags | 1);
				}
				Options.ExcludedFlags = 0;
				if ((cacheStmt.IsTruncate() || option.WithTruncate)) {
					Options.ExcludedFlags = (Options.ExcludedFlags | 1);
				}
				if (option.AutoTruncateStrings) {
					Options.ExcludedFlags = (Options.ExcludedFlags | 2);
				}
				if (option.ReplaceInvalidDatesWithNull) {
					Options.ExcludedFlags = (Options.ExcludedFlags | 4);
				}
				if (option.StoresUpperCaseIdentifiers) {
					Options.Depth = 1;
				} else if (option.StoresLowerCaseIdentifiers) {
					Options.Depth = 2;
				} else {
					Options.Depth = 0;
				}
				Options.IsEnabled = (cacheStmt.IsContinueOnError() || option.ContinueOnError);
				Options.IsStrict = false;
				Options.MaxRows = option.BatchSize;
				Options.Limit = (option.TransactionSizeHint);
				Options.TimeoutSeconds = option.CommandTimeout;
				Options.Prefix = null;
				Options.IsCaseSensitive = !option.ColumnNameIncludeVowels;
				Options.Precision = option.ColumnNameMaxSize;
				Options.AllowNull = Utilities.IsNullOrEmpty(cacheStmt.GetTransactionId());
			}
		}
		
		/// <summary>
		/// Apply the cache catalog and schema to the tables of the cache statement.
		/// </summary>
		/// <param name="cacheStmt"> the cache statement. </param>
        /**
         * Apply the cache catalog and schema to the tables of the cache statement.
         * 
         * @param cacheStmt the cache statement.
         */
        private EvdeFen.Sql.SqlCacheStatement RewriteTableNames(EvdeFen.Sql.SqlCacheStatement cacheStmt) {
			TableNameRewriter builder = new TableNameRewriter();
			builder.SetCatalogOverride(((string)Context.GetConnectionProperty("cachecatalog")));
			builder.SetSchemaOverride(((string)Context.GetConnectionProperty("cacheschema")));
			builder.SetMatchFlags(7);
			
			EvdeFen.Sql.SqlParser query = new EvdeFen.Sql.SqlParser((string)null, (EvdeFen.Sql.SqlStatement)cacheStmt, EvdeFen.Sql.StatementType.CACHE);
			builder.Modify(query);
			
			EvdeFen.Sql.SqlCacheStatement result = cacheStmt;
			return result;
		}
		
		/// <summary>
		/// Open transaction without registering any other manipulation before the commit.
		/// </summary>
		/// <param name="transId"> the transaction id which is registered when opening transaction. </param>
		/// <returns> An empty result set. </returns>
        /**
         * Open transaction without registering any other manipulation before the commit.
         * 
         * @param transId the transaction id which is registered when opening
         * transaction.
         * @return An empty result set.
         * @throws Exception
         */
        private EvdeFen.Sql.IResultSet OpenTransaction(string transId) {
			if (Utilities.IsNullOrEmpty(transId)) {
				throw ErrorFactory.Create("ExecutionException", "Transaction Id was missing.");
			}
			
			lock (Transactions) {
				string status = Utilities.ToUpperInvariant(transId);
				if (Transactions.ContainsKey(status)) {
					throw ErrorFactory.Create("ExecutionException", "Transaction [{0}] is already open.", transId);
				}
				
				EvdeFen.Sql.IDataAccess da = Context.CreateCacheDataAccess(true);
				da.Connect();
				da.BeginTransaction();
				Transactions.Replace(status, da);
			}
			
			if (Logger != null) {
				Logger.Log(3, "", "The transaction '" + transId + "' is opened.");
			}
			
			EvdeFen.Sql.IResultSet result = new EmptyDataReader(0);
			return result;
		}
		
		/// <summary>
		/// Commit transaction.
		/// </summary>
		/// <param name="transId"> the transaction id which is opened before. </param>
		/// <returns> An empty result set. </returns>
        /**
         * Commit transaction.
         * 
         * @param transId the transaction id which is opened before.
         * @return An empty result set.
         * @throws Exception
         */
        private EvdeFen.Sql.IResultSet CommitTransaction(string transId) {
			if (Utilities.IsNullOrEmpty(transId)) {
				throw ErrorFactory.Create("ExecutionException", "Transaction Id was missing.");
			}
			
			EvdeFen.Sql.IDataAccess da;
			
			lock (Transactions) {
				string status = Utilities.ToUpperInvariant(transId);
				if (Transactions.ContainsKey(status)) {
					da = Transactions.Get(status);
				} else {
					throw ErrorFactory.Create("ExecutionException", "The transaction [{0}] does not exist.", transId);
				}
				
				da.CommitTransaction();
				da.Disconnect();
				Transactions.Take(status);
			}
			
			if (Logger != null) {
				Logger.Log(3, "", "The transaction '" + transId + "' is committed.");
			}
			
			EvdeFen.Sql.IResultSet result = new EmptyDataReader(0);
			return result;
		}
		
		/// <summary>
		/// Rollback transaction.
		/// </summary>
		/// <param name="transId"> the transaction id which is opened before. </param>
		/// <returns> An empty result set. </returns>
        /**
         * Rollback transaction.
         * 
         * @param transId the transaction id which is opened before.
         * @return An empty result set.
         * @throws Exception
         */
        private EvdeFen.Sql.IResultSet RollbackTransaction(string transId) {
			if (Utilities.IsNullOrEmpty(transId)) {
				throw ErrorFactory.Create("ExecutionException", "Transaction Id was missing.");
			}
			
			EvdeFen.Sql.IDataAccess da;
			
			lock (Transactions) {
				string status = Utilities.ToUpperInvariant(transId);
				if (Transactions.ContainsKey(status)) {
					da = Transactions.Get(status);
				} else {
					throw ErrorFactory.Create("ExecutionException", "The transaction [{0}] does not exist.", transId);
				}
				
				da.RollbackTransaction();
				da.Disconnect();
				Transactions.Take(status);
			}
			
			if (Logger != null) {
				Logger.Log(3, "", "The transaction '" + transId + "' is rollbacked.");
			}
			
			EvdeFen.Sql.IResultSet result = new EmptyDataReader(0);
			return result;
		}
		
		private EvdeFen.Sql.IResultSet RenameTable(EvdeFen.Sql.SqlTable table, string newName) {
			if (table == null || Utilities.IsNullOrEmpty(table.GetName()) || Utilities.IsNullOrEmpty(newName)) {
				throw new System.Exception("Lack of the original table name or the new rename table for renaming table.");
			}
			
			TextBuilder rename = new TextBuilder();
			rename.Append("ALTER TABLE ").Append(table.GetFullName('[', ']')).Append(" ");
			rename.Append("RENAME TO [").Append(newName.Replace("]", "]]")).Append("]");
			SQLQuery stmt = new EvdeFen.Sql.SQLQuery(EvdeFen.Sql.SqlParser.Parse(rename.ToString()), 1);
			if (Logger != null) {
				Logger.Log(4, "", "Executing SQL: '" + stmt.GetQuery().GetOriginal() + "'.");
			}
			try {
				EvdeFen.Sql.IResultSet result = GetDataAccess().ExecuteQuery(stmt, new EvdeFen.Sql.QueryParameterCollection(), 0);
				if (Logger != null) {
					Logger.Log(3, "", "Executed SQL: '" + stmt.GetQuery().GetOriginal() + "'.");
				}
				return result;
			} catch (System.Exception ex) {
				if (Logger != null) {
					Logger.Log(1, "", "Error: " + Utilities.GetMessage(ex));
				}
				throw ex;
			}
		}
		
		/// <summary>
		/// Execute the query.
		/// </summary>
		/// <param name="query"> the query to execute. </param>
		/// <param name="parameters"> the query parameters. </param>
		/// <param name="type"> the query type, 0 -- forwards, 1 -- scroll insensitive. </param>
		/// <returns> IResultSet system result set. </returns>
		/// <exception cref="Exception"> </exception>
        /**
         * Execute the query.
         * 
         * @param query the query to execute.
         * @param parameters the query parameters.
         * @param type the query type, 0 -- forwards, 1 -- scroll insensitive.
         * @return IResultSet system result set.
         * @throws Exception
         */
        private EvdeFen.Sql.IResultSet ExecuteQuery(string query, EvdeFen.Sql.QueryParameterCollection parameters, int type) {
			StatementBase stmt = new StatementFactory().CreateStatement(Context, 1, query);
			
			if (stmt is CacheCommand) {
				((CacheCommand)stmt).SetCacheMode(1);
			}
			stmt.SetBehavior(type);
			
			return stmt.Execute(parameters);
		}
		
		/// <summary>
		/// Query and synchronize from remote to local.
		/// </summary>
		/// <returns> number of rows. </returns>
		/// <exception cref="Exception"> </exception>
        /**
         * Query and synchronize from remote to local.
         * 
         * @return number of rows.
         * @throws Exception
         */
        private EvdeFen.Sql.IResultSet CacheQuery() {
			BaseSyncer da = GetSyncer();

			EvdeFen.Sql.SqlCacheStatement cacheStmt = ParsedQuery.GetCache();
			EvdeFen.Sql.SqlQueryStatement query = (EvdeFen.Sql.SqlQueryStatement) cacheStmt.GetCacheStatement();
			
			int type = Behavior;
			if (Options.CategoryFlags <= 1) {
				type = 2;
			}
			
			EvdeFen.Sql.SqlBuilder builder = EvdeFen.Sql.SqlBuilder.CreateBuilder();
			builder.SetBuildOptions(Context.GetRebuildOptions());
			builder.SetStatement(query);
			String sqlBody = builder.Build();
			EvdeFen.Sql.IResultSet rs = ExecuteQuery(sqlBody, Parameters, type);
			
			ITransformListener outTransform = GetOutputTransform();
			if (outTransform != null) {
				EvdeFen.Sql.SqlParser cachePs = new EvdeFen.Sql.SqlParser(sqlBody, (EvdeFen.Sql.SqlStatement)query, EvdeFen.Sql.StatementType.SELECT);
				rs = new TransformedResultSet(outTransform, cachePs, rs);
			}
			try {
				BatchResult res = da.ExecuteBulkCopy(rs, cacheStmt.GetTable(), Options);

				return BuildResult(res, Context);
			} catch (System.Exception ex) {
				if (Logger != null) {
					Logger.Log(0, "", "Cache failed: " + Utilities.GetMessage(ex));
				}
				throw ex;
			} finally {
				try {
					if (rs != null) {
						rs.Close();
					}
				} catch (System.Exception ex) {
				}
			}
		}
		
		/// <summary>
		/// Delete synchronization result from cache.
		/// </summary>
		/// <returns> number of rows. </returns>
		/// <exception cref="Exception"> </exception>
        /**
         * Delete synchronization result from cache.
         * 
         * @return number of rows.
         * @throws Exception
         */
        public EvdeFen.Sql.IResultSet GetDeletedRows() {
			EvdeFen.Sql.SqlCacheStatement cacheStmt = ParsedQuery.GetCache();
			//If the table does not exist, return immediately.
			try {
				EvdeFen.Sql.SqlTable table = cacheStmt.GetTable();
				EvdeFen.Sql.ColumnInfo[] infos = GetDataAccess().GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName());
				if (infos == null || infos.Length < 1) {
					return new EmptyDataReader(0);
				}
			} catch (System.Exception ex) {
				return new EmptyDataReader(0);
			}
			
			BaseSyncer da = GetSyncer();

			EvdeFen.Sql.SqlGetDeletedStatement query = (EvdeFen.Sql.SqlGetDeletedStatement) cacheStmt.GetCacheStatement();
			
			EvdeFen.Sql.SqlBuilder builder = EvdeFen.Sql.SqlBuilder.CreateBuilder();
			builder.SetBuildOptions(Context.GetRebuildOptions());
			builder.SetStatement(query);
			String sqlBody = builder.Build();
			EvdeFen.Sql.IResultSet rs = ExecuteQuery(sqlBody, Parameters, Behavior);

			
			try {
				BatchResult res = da.ExecuteBulkCopy(rs, cacheStmt.GetTable(), Options);

				return new EmptyDataReader(res.RowCount);
			} catch (System.Exception ex) {
				if (Logger != null) {
					Logger.Log(0, "", "Delete from Cache failed: " + Utilities.GetMessage(ex));
				}
				throw ex;
			} finally {
				try {
					if (rs != null) {
						rs.Close();
					}
				} catch (System.Exception ex) {
				}
			}
		}
		
		/// <summary>
		/// Open catalog.
		/// </summary>
		/// <returns> open catalog value. </returns>
        /**
         * Open catalog.
         * 
         * @return open catalog value.
         */
        private string OpenCatalog() {
			if (!Utilities.IsNullOrEmpty(Options.Prefix)) {
				return null;
			}
			string cata = QueryCache.GetOrAddId(this, DateValue.CreateNow());
			QueryCache.SetEnabled(cata, true);
			return cata;
		}
		
		private void CloseCatalog(string catalog) {
			if (Utilities.IsNullOrEmpty(catalog)) {
				return;
			}
			QueryCache.Remove(catalog);
		}
		
		private BaseSyncer GetSyncer() {
			if (dataAccess != null) {
				if (dataAccess is BaseSyncer) {
					return (BaseSyncer)dataAccess;
				}
				throw new System.Exception("Unable to cast the DataContext to IBulkTransfer.");
			}
			
			if (syncer == null) {
				throw new System.Exception("Unable to cast the DataContext to IBulkTransfer.");
			}
			return syncer;
		}
		
		private EvdeFen.Sql.IDataAccess GetDataAccess() {
			if (dataAccess != null) {
				return dataAccess;
			}
			if (!(syncer is EvdeFen.Sql.IDataAccess)) {
				throw new System.Exception("Unable to cast the Transfer to IDataAccess.");
			}
			return (EvdeFen.Sql.IDataAccess)syncer;
		}
		
		private EvdeFen.Sql.IDataAccess FindTransaction(string id) {
			if (!Utilities.IsNullOrEmpty(id)) {
				string transId = Utilities.ToUpperInvariant(id);
				lock (Transactions) {
					if (Transactions.ContainsKey(transId)) {
						return Transactions.Get(transId);
					}
				}
			}
			return null;
		}
		
		/// <summary>
		/// Return the user defined transform.
		/// </summary>
		/// <returns> The user defined transform. </returns>
        /**
         * Return the user defined transform.
         * 
         * @return The user defined transform.
         */
        private ITransformListener GetOutputTransform() {
			ITransformListener transform = outputTransform;
			if (Options.Precision > 0 || Options.IsCaseSensitive) {
				ITransformListener limit = new ColumnAliasTransform(Options.Precision, Options.IsCaseSensitive);
				transform = transform == null ? limit : new ChainedTransform(transform, limit);
			}
			return transform;
		}
		
		private static PagedResultSet BuildResult(BatchResult res, CacheDataConnection cnn) {
			EvdeFen.Sql.SqlStatement query = new EvdeFen.Sql.SqlSelectStatement((EvdeFen.Sql.Dialect)null);
			
			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
			columns.Add(CreateColumn("LAST_RECORD_MAX_TIME", 6, 0));
			columns.Add(CreateColumn("AFFECTED_ROWS", 11, 0));
			columns.Add(CreateColumn("LAST_ERROR_CODE", 16, 50));
			columns.Add(CreateColumn("LAST_ERROR_MESSAGE", 16, 2000));
			query.SetColumns(columns);
			
			ExpressionList<Binding> rows = new ExpressionList<Binding>();
			Binding row = ReaderFactory.CreateReader();
			row.SetStringField("LAST_RECORD_MAX_TIME", res.ResultValue == null ? null : res.ResultValue.Format(""));
			row.SetStringField("AFFECTED_ROWS", (res.RowCount + ""));
			if (res.Error != null) {
				row.SetStringField("LAST_ERROR_CODE", "");
				row.SetStringField("LAST_ERROR_MESSAGE", Utilities.GetMessage(res.Error));
			}
			rows.Add(row);
			
			PagedResultSet result = new PagedResultSet(rows, query, cnn, (StatementBase)null);
			return result;
		}
		
		private static EvdeFen.Sql.SqlColumn CreateColumn(string name, int type, int size) {
			EvdeFen.Sql.SqlColumn result = new EvdeFen.Sql.SqlGeneralColumn(name);
			result.SetMetadata(new EvdeFen.Sql.SqlColumnMeta(new EvdeFen.Sql.ColumnInfo(name, type, size)));
			result.GetMetadata().OriginalName = (name);
			return result;
		}

		
		//pool managed connection.
		public static TypedHashtable<string, EvdeFen.Sql.IDataAccess> Transactions = new TypedHashtable<string, EvdeFen.Sql.IDataAccess>();
	}

}
