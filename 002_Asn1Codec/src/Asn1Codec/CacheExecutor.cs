/*
 * Runs cache statements: it opens, commits or rolls back named transactions kept in a static
 * table, renames cache tables, and copies the rows of a query or get-deleted statement into a
 * cache table through IBulkTransfer. Initialize fills BatchSettings from the statement and the
 * connection's schema options. OnInitialize validates the statement against those settings, and
 * PrepareParser picks the connection: a joined transaction's data access as PrimaryAccess, or a
 * fresh cache connection in transfer. CreateResultSet then rewrites table names and dispatches on
 * the statement kind, and CloseResources disconnects only the connection this instance created.
 */
using System;
using System.Collections.Generic;
using EvdeFen.Sql;
using MelmeTro;

namespace Asn1Codec {
public class CacheExecutor : BaseDataStatement {
	/// <summary>
	/// Public and filled only when still null, so a caller may supply its own settings before
	/// Initialize.
	/// </summary>
	public SyncOptions BatchSettings;
	/// <summary>
	/// Cache connection created by PrepareParser when no PrimaryAccess exists; this instance owns
	/// it and disconnects it in CloseResources.
	/// </summary>
	private IBulkTransfer transfer;
	/// <summary>
	/// Optional caller transform; BuildTransform runs it before the column transformer.
	/// </summary>
	private ConnectionSettings2 transform;
	public const String LastRecordMaxTimeColumn = "LAST_RECORD_MAX_TIME";
	public const String AffectedRowsColumn = "AFFECTED_ROWS";
	public const String LastErrorCodeColumn = "LAST_ERROR_CODE";
	public const String LastErrorMessageColumn = "LAST_ERROR_MESSAGE";
	/// <summary>
	/// Shared by every instance, keyed by StringUtil.RJ of the transaction id, and always locked on
	/// itself; entries stay connected until a commit or rollback removes them.
	/// </summary>
	public static TypedHashtable<String, IDataAccess> Transactions = new TypedHashtable<String, IDataAccess>();
	public CacheExecutor() {
		
	}
	public void SetDataAccess(IDataAccess dataAccess) {
		PrimaryAccess = dataAccess;
	}
	public void SetTransform(ConnectionSettings2 value) { transform = value; }
	public override void Initialize(ApiServerConnectionBase connection, SqlParser parser, int behavior) {
		base.Initialize(connection, parser, behavior);
		// Runs after base.Initialize so ConnectionContext and Parser are in place when the
		// settings are read.
		InitBatchSettings();
	}
	public override void CloseResources() {
		// A PrimaryAccess taken from Transactions is not disconnected here, because the
		// transaction still owns it.
		if (transfer is IDataAccess) ((IDataAccess) transfer).Disconnect();
		transfer = null;
		base.CloseResources();
	}
	protected internal override void OnInitialize() {
		if (Parser == null) throw ErrorFactory2.Y("ExecutionException", "Invalid query [{0}].",
				new Object[] { "<NULL>" });
		if (Parser.GetCache() == null) throw ErrorFactory2.Y("ExecutionException", "Invalid query [{0}].", new Object[] { Parser.GetOriginal() });
		SqlStatement statement = Parser.GetCache();
		Object cacheStatement = ((SqlCacheStatement) statement).GetCacheStatement();
		// A cache statement that is not a SqlStatement is accepted only for rename and transaction
		// commands.
		if (cacheStatement as SqlStatement == null) {
			if (!((SqlCacheStatement) statement).IsRenameStatement() && !((SqlCacheStatement) statement).IsTransactionStatement())
				throw ErrorFactory2.Y("ExecutionException", "Invalid query [{0}].", new Object[] { Parser.GetOriginal() });
		}
		else if (((SqlStatement) cacheStatement) is SqlQueryStatement || ((SqlStatement) cacheStatement) is SqlGetDeletedStatement) {
			// For example, a BatchSizeLimit of 0 fails here as "Invalid batch size: [0]."
			if (BatchSettings.BatchLimit < 1) throw new Exception(StringUtil.FM("Invalid batch size: [{0}].", new String[] { "" + BatchSettings.BatchLimit }));
			// The transaction size is checked only when IsActive, which InitBatchSettings takes
			// from StringUtil.aR of the transaction id; -1 is the lowest accepted value.
			if (BatchSettings.IsActive && BatchSettings.Offset < -1) throw new Exception(StringUtil.FM("Invalid transaction size: [{0}].", new String[] { "" + BatchSettings.Offset }));
		}
		else throw ErrorFactory2.Y("ExecutionException", "Unsupported cache query: {0}", new Object[] { BaseDataStatement.CreateBuilder().Build((SqlStatement) cacheStatement) });
	}
	protected internal override void PrepareParser() {
		SqlStatement statement = Parser.GetCache();
		String transactionId = ((SqlCacheStatement) statement).GetTransactionId();
		// Transaction commands get their connections in OpenTransaction or from Transactions, so
		// none is prepared here.
		if (((SqlCacheStatement) statement).IsTransactionStatement()) {
			return;
		}
		if (StringUtil.aR(transactionId)) {
			// A connection already set by SetDataAccess or an earlier call is reused rather than
			// replaced.
			if (this.PrimaryAccess == null && transfer == null) {
				Object dataAccess = base.ConnectionContext.CreateCacheDataAccess(true);
				// The object must implement both interfaces; the cast to IBulkTransfer throws
				// otherwise.
				transfer = (IBulkTransfer) (dataAccess as IDataAccess);
				((IDataAccess) dataAccess).Connect();
			}
		}
		else {
			// Joining an open transaction makes its connection the PrimaryAccess, so later writes
			// take part in that transaction.
			this.PrimaryAccess = FindTransaction(transactionId);
			if (this.PrimaryAccess == null)
				throw ErrorFactory2.Y("ExecutionException", "The transaction [{0}] does not exist.", new Object[] { transactionId });
		}
		return;
	}
	protected internal override IResultSet CreateResultSet() {
		IResultSet result = null;
		// Adds the cache catalog and schema to table names before any branch reads the statement.
		SqlStatement statement = this.RewriteCacheTables(Parser.GetCache());
		Object cacheStatement = ((SqlCacheStatement) statement).GetCacheStatement();
		String transactionId = ((SqlCacheStatement) statement).GetTransactionId();
		// The key is released in the finally block, so it is removed even when a branch throws.
		String cacheKey = AcquireCacheKey();
		try {
			// Transaction and rename checks come before the type checks because those commands may
			// carry no SqlStatement.
			if (((SqlCacheStatement) statement).IsOpenTransaction())
				result = this.OpenTransaction(transactionId);
			else if (((SqlCacheStatement) statement).IsCommitTransaction())
				result = CommitTransaction(transactionId);
			else if (((SqlCacheStatement) statement).IsRollbackTransaction())
				result = RollbackTransaction(transactionId);
			else if (((SqlCacheStatement) statement).IsRenameStatement())
				result = this.RenameTable(((SqlCacheStatement) statement).GetTable(), ((SqlCacheStatement) statement).GetNewTableName());
			else if (((SqlStatement) cacheStatement) is SqlQueryStatement)
				result = this.ExecuteCacheSelect();
			else if (((SqlStatement) cacheStatement) is SqlGetDeletedStatement)
				result = this.GetPreparedQuery();
			else
				throw ErrorFactory2.Y("CacheStatement", "Unsupported cache query: {0}", new Object[] { BaseDataStatement.CreateBuilder().Build(((SqlCacheStatement) statement).GetCacheStatement()) });
		} finally {
			ReleaseCacheKey(cacheKey);
		}
		return result;
	}
	protected internal override IResultSet WrapResultSet(IResultSet results) {
		// With a cache statement the count is only logged; without one it is passed on only when
		// the "offline" connection flag is set.
		long count = ParameterBinder.x(results);
		if (Parser.GetCache() != null) {
			base.ConnectionContext.LogMessage(TraceMessages.FormatMessage("Cache: {0} rows inserted or updated.", new Object[] { count }), 1);
		}
		else {
			if (base.ConnectionContext.GetConnectionBool("offline", false)) {
				ParameterBinder.M(base.ConnectionContext, Parser, Behavior, count, LastExecutionTicks);
			}
		}
		results = base.WrapResultSet(results);
		// The wrapper reads the base-wrapped results and becomes the connection's active session,
		// while the caller gets the base-wrapped results themselves.
		Object wrapper = new ResultSetWrapper(base.ConnectionContext, GetTable2(), Parser);
		(wrapper as ResultSetWrapper).SetReader(results);
		base.ConnectionContext.SetActiveSession((ResultSetWrapper) wrapper);
		return results;
	}
	private void InitBatchSettings() {
		// Leaves an existing BatchSettings untouched and does nothing without a connection
		// context.
		if (BatchSettings != null || base.ConnectionContext == null) return;
		Object options = base.ConnectionContext.GetSchemaOptions();
		SqlStatement statement = Parser.GetCache();
		// A non-cache statement is replaced by an empty SqlCacheStatement, so every flag falls
		// back to the schema options.
		statement = !(statement is SqlCacheStatement) ? new SqlCacheStatement((Dialect) null) : (SqlCacheStatement) statement;
		Object cacheStatement = ((SqlCacheStatement) statement).GetCacheStatement();
		BatchSettings = new SyncOptions();
		// Schema-only statements leave ModeFlags at the SyncOptions default.
		if (!((SqlCacheStatement) statement).IsSchemaOnly()) {
			if (((SqlStatement) cacheStatement) is SqlQueryStatement) BatchSettings.ModeFlags = 3;
			else if (((SqlStatement) cacheStatement) is SqlGetDeletedStatement) BatchSettings.ModeFlags = 4;
			else BatchSettings.ModeFlags = 0;
		}
		// For example, a statement that neither keeps schema nor limits alteration, with
		// drop-existing on, ends with ErrorFlags 58 | 1 = 59.
		if (!((SqlCacheStatement) statement).IsKeepSchema() && ((CacheConfig) options).AlterSchemaEnabled) BatchSettings.ErrorFlags = 58;
		else BatchSettings.ErrorFlags = 0;

		if (((SqlCacheStatement) statement).IsDropExisting() || ((CacheConfig) options).DropExistingEnabled) {
			BatchSettings.ErrorFlags |= 1;
		}
		BatchSettings.OpenFlags = 0;
		// OpenFlags is a bit set: truncate adds 1, string truncation 2 and date replacement 4, so
		// truncate plus date replacement gives 5.
		if (((SqlCacheStatement) statement).IsTruncate() || ((CacheConfig) options).WithTruncateEnabled) BatchSettings.OpenFlags |= 1;
		if (((CacheConfig) options).AutoTruncateStringsEnabled) BatchSettings.OpenFlags |= 2;
		if (((CacheConfig) options).ReplaceInvalidDatesEnabled) BatchSettings.OpenFlags |= 4;
		// Upper-case identifiers take precedence when both identifier options are enabled.
		if (((CacheConfig) options).StoresUpperCaseIdentifiersEnabled) BatchSettings.RetryCount = 1;
		else if (((CacheConfig) options).StoresLowerCaseIdentifiersEnabled) BatchSettings.RetryCount = 2;
		else BatchSettings.RetryCount = 0;
		BatchSettings.IsEnabled = ((SqlCacheStatement) statement).IsContinueOnError() || ((CacheConfig) options).ContinueOnErrorEnabled;
		BatchSettings.IsLocked = false;
		BatchSettings.BatchLimit = ((CacheConfig) options).BatchSizeLimit;
		BatchSettings.Offset = ((CacheConfig) options).TransactionSizeLimit;
		BatchSettings.IntervalSeconds = ((CacheConfig) options).CommandTimeoutSeconds;
		BatchSettings.Label = null;
		// IsCompressed and Priority are read again by BuildTransform to decide on a
		// ColumnTransformer.
		BatchSettings.IsCompressed = !((CacheConfig) options).ColumnNameIncludesVowels;
		BatchSettings.Priority = ((CacheConfig) options).ColumnNameMaxLength;
		// OnInitialize uses this to decide whether Offset must be checked.
		BatchSettings.IsActive = StringUtil.aR(((SqlCacheStatement) statement).GetTransactionId());
	}
	/// <summary>
	/// Changes the given statement in place through a temporary parser and returns that same
	/// instance.
	/// </summary>
	private SqlCacheStatement RewriteCacheTables(SqlCacheStatement statement) {
		Object rewriter = new TableNameRewriter();
		((TableNameRewriter) rewriter).SetCatalog(base.ConnectionContext.GetConnectionProperty("cachecatalog"));
		(rewriter as TableNameRewriter).SetSchema(base.ConnectionContext.GetConnectionProperty("cacheschema"));
		(rewriter as TableNameRewriter).SetFlags(7);
		Object parser = new SqlParser((String) null, statement, StatementType.CACHE);
		((TableNameRewriter) rewriter).Modify(parser as SqlParser);
		return statement;
	}
	private IResultSet OpenTransaction(String transactionId) {
		if (StringUtil.aR(transactionId)) {
			throw ErrorFactory2.Y("ExecutionException", "Transaction Id was missing.", new Object[0]);
		}
		// The check, the creation and the insert share one lock, so two opens of the same id
		// cannot both succeed.
		lock (Transactions) {
			String key = StringUtil.RJ(transactionId);
			if (Transactions.ContainsKey(key)) {
				throw ErrorFactory2.Y("ExecutionException", "Transaction [{0}] is already open.", new Object[] { transactionId });
			}
			// The new connection starts its transaction before it is stored, and Transactions owns
			// it until a commit or rollback.
			IDataNode dataNode = base.ConnectionContext.CreateCacheDataAccess(true);
			((IDataAccess) dataNode).Connect();
			((IDataAccess) dataNode).BeginTransaction();
			Transactions.Put(key, (IDataAccess) dataNode);
		}
		if (Logger != null) {
			Logger.Log(3, "", "The transaction '" + transactionId + "' is opened.");
		}
		// Transaction commands return an empty result with no rows affected.
		Object result = new EmptyResultSet(0);
		return result as IResultSet;
	}
	private IResultSet CommitTransaction(String transactionId) {
		if (StringUtil.aR(transactionId)) {
			throw ErrorFactory2.Y("ExecutionException", "Transaction Id was missing.", new Object[0]);
		}
		// The lookup, the commit, the disconnect and the removal all run under the same lock as
		// OpenTransaction.
		lock (Transactions) {
			String key = StringUtil.RJ(transactionId);
			IDataNode dataNode;
			if (Transactions.ContainsKey(key)) {
				dataNode = Transactions.Get2(key);
			}
			else {
				throw ErrorFactory2.Y("ExecutionException", "The transaction [{0}] does not exist.",
					new Object[] { transactionId });
			}
			((IDataAccess) dataNode).CommitTransaction();
			((IDataAccess) dataNode).Disconnect();
			// The entry is removed only after the commit and the disconnect have returned.
			Transactions.RemoveAndReturn(key);
		}
		if (Logger != null) {
			Logger.Log(3, "", "The transaction '" + transactionId + "' is committed.");
		}
		Object result = new EmptyResultSet(0);
		return (IResultSet) (result);
	}
	/// <summary>
	/// Mirrors CommitTransaction but rolls the work back before disconnecting and removing the
	/// entry.
	/// </summary>
	private IResultSet RollbackTransaction(String transactionId) {
		if (StringUtil.aR(transactionId)) {
			throw ErrorFactory2.Y("ExecutionException", "Transaction Id was missing.", new Object[0]);
		}
		lock (Transactions) {
			IDataNode dataNode;
			String key = StringUtil.RJ(transactionId);
			if (Transactions.ContainsKey(key)) {
				dataNode = Transactions.Get2(key);
			}
			else {
				throw ErrorFactory2.Y("ExecutionException", "The transaction [{0}] does not exist.",
					new Object[] { transactionId });
			}
			((IDataAccess) dataNode).RollbackTransaction();
			((IDataAccess) dataNode).Disconnect();
			Transactions.RemoveAndReturn(key);
		}
		if (Logger != null)
			Logger.Log(3, "", "The transaction '" + transactionId + "' is rollbacked.");
		Object result = new EmptyResultSet(0);
		return (IResultSet) (result);
	}
	private IResultSet RenameTable(SqlTable table, String newName) {
		// The table, its name and the new name must all be present before any SQL is built.
		if ((table == null) || (StringUtil.aR(table.GetName())) || (StringUtil.aR(newName)))
			throw new Exception("Lack of the original table name or the new rename table for renaming table.");
		Object builder = new TextBuilder();
		((TextBuilder) builder).Append("ALTER TABLE ").Append(table.GetFullName('[', ']')).Append(" ");
		((TextBuilder) builder).Append("RENAME TO [").Append(newName.Replace("]", "]]")).Append("]");
		Object query = new SQLQuery(SqlParser.Parse(((TextBuilder) builder).ToString()), 1);
		if (Logger != null) {
			Logger.Log(4, "", "Executing SQL: '" + ((SQLQuery) query).GetQuery().GetOriginal() + "'.");
		}
		try {
			// Runs on PrimaryAccess when set, so a rename inside a joined transaction uses that
			// transaction's connection.
			Object executed = this.GetDataAccess().ExecuteQuery((SQLQuery) query, new QueryParameterCollection(), 0);
			if (Logger != null) {
				Logger.Log(3, "", "Executed SQL: '" + ((SQLQuery) query).GetQuery().GetOriginal() + "'.");
			}
			return executed as IResultSet;
		}
		catch (Exception ex) {
			Object error = ex;
			if (Logger != null) {
				Logger.Log(1, "", "Error: " + StringUtil.cP(error as Exception));
			}
			// The error is logged and then thrown again to the caller.
			throw (error) as Exception;
		}
	}
	private IResultSet RunCacheQuery(String query, QueryParameterCollection parameters, int behavior) {
		// Runs the generated SQL as a separate statement built by CacheStatementFactory, which
		// receives this statement's behavior and parameters.
		IDataNode node = new CacheStatementFactory().CreateStatement(base.ConnectionContext, 1, query);
		// The cache mode is set only for statements that are CacheableStatement.
		if (((node as BaseDataStatement) is CacheableStatement)) ((CacheableStatement) (node as BaseDataStatement)).SetCacheMode(1);
		(node as BaseDataStatement).SetBehavior(behavior);
		return ((BaseDataStatement) node).ExecuteQuery2(parameters);
	}
	private IResultSet ExecuteCacheSelect() {
		// The bulk target is resolved first, so a missing connection fails before the source query
		// runs.
		Object bulkTransfer = this.GetBulkTransfer();
		Object cache = Parser.GetCache();
		Object query = (SqlQueryStatement) ((SqlCacheStatement) cache).GetCacheStatement();
		int behavior = Behavior;
		// For queries ModeFlags is 3 unless the statement is schema-only; at 1 or below the source
		// query runs with behavior 2.
		if (BatchSettings.ModeFlags <= 1) behavior = 2;
		Object builder = SqlBuilder.CreateBuilder();
		((SqlBuilder) builder).SetBuildOptions(base.ConnectionContext.GetRebuildOptions());
		((SqlBuilder) builder).SetStatement((SqlQueryStatement) query);
		Object sql = ((SqlBuilder) builder).Build();
		Object results = RunCacheQuery((String) sql, Parameters, behavior);
		// Any transform wraps the source rows, so the bulk writer sees transformed columns and
		// rows.
		Object resultTransform = BuildTransform();
		if (resultTransform is ConnectionSettings2) {
			Object parser = new SqlParser((String) sql, (SqlStatement) (query as SqlQueryStatement), StatementType.SELECT);
			results = new TransformedResultSet(resultTransform as ConnectionSettings2, (SqlParser) parser, (IResultSet) results);
		}
		try {
			// The write targets the cache statement's table using the batch settings built in
			// InitBatchSettings.
			Object status = ((IBulkTransfer) bulkTransfer).Write((IResultSet) results, ((SqlCacheStatement) cache).GetTable(), BatchSettings);
			Object result = BuildResultStatus((RunStatus) status, base.ConnectionContext);
			return (IResultSet) result;
		}
		catch (Exception ex) {
			Object error = ex;
			if (Logger != null) {
				Logger.Log(0, "", "Cache failed: " + StringUtil.cP((Exception) error));
			}
			throw (Exception) (error);
		}
		finally {
			// Errors from closing are ignored so they cannot replace the write result or its
			// exception.
			try {
				if ((IResultSet) (results) != null) {
					((IResultSet) (results)).Close();
				}
			}
			catch (Exception) {
			}
		}
	}
	public IResultSet GetPreparedQuery() {
		Object cache = Parser.GetCache();
		// Column metadata for the target table is read first, before any delete query runs.
		try {
			ISqlElement table = (cache as SqlCacheStatement).GetTable();
			Array columns = (this.GetDataAccess()).GetColumns(((SqlTable) table).GetCatalog(), ((SqlTable) table).GetSchema(), ((SqlTable) table).GetName());
			// When the target reports no columns, or the lookup throws, an empty result is
			// returned and no delete query runs.
			if (!(columns is ColumnInfo[]) || (((ColumnInfo[]) columns).Length < 1)) {
				Object empty = new EmptyResultSet(0);
				return (IResultSet) (empty);
			}
		}
		catch (Exception) {
			Object empty = new EmptyResultSet(0);
			return (IResultSet) (empty);
		}

		Object bulkTransfer = this.GetBulkTransfer();
		Object deleted = (SqlGetDeletedStatement) (((SqlCacheStatement) cache).GetCacheStatement());
		Object builder = SqlBuilder.CreateBuilder();
		((SqlBuilder) (builder)).SetBuildOptions(base.ConnectionContext.GetRebuildOptions());
		((SqlBuilder) (builder)).SetStatement((SqlGetDeletedStatement) (deleted));
		Object sql = ((SqlBuilder) (builder)).Build();
		// Uses the same path as ExecuteCacheSelect but without a column transform.
		Object results = RunCacheQuery((String) (sql), base.Parameters, Behavior);
		try {
			Object status = ((IBulkTransfer) (bulkTransfer)).Write((IResultSet) (results), ((SqlCacheStatement) cache).GetTable(), BatchSettings);
			// The caller gets only the count from the write status, not the full status row that
			// queries return.
			Object result = new EmptyResultSet(((RunStatus) (status)).Count);
			return (IResultSet) (result);
		}
		catch (Exception ex) {
			Object error = ex;
			if (Logger != null) {
				Logger.Log(0, "", "Delete from Cache failed: " + StringUtil.cP((Exception) (error)));
			}
			throw (error) as Exception;
		}
		finally {
			try {
				if ((IResultSet) (results) != null) {
					((IResultSet) (results)).Close();
				}
			}
			catch (Exception) {
			}
		}
	}
	private String AcquireCacheKey() {
		string key;
		// Label is set to null in InitBatchSettings, so this branch depends on how StringUtil.aR
		// treats null.
		if (StringUtil.aR(BatchSettings.Label)) {
			key = ResultCacheManager.GetCachedKey(this, FlexDate.Empty());
			// The key is flagged here and removed again by ReleaseCacheKey when CreateResultSet
			// finishes.
			ResultCacheManager.SetFlag(key, true);
		}
		else {
			key = null;
		}
		return key;
	}
	private void ReleaseCacheKey(String key) {
		// A null key from AcquireCacheKey is passed to the same StringUtil.aR check before
		// anything is removed.
		if (!StringUtil.aR(key)) {
			ResultCacheManager.Remove(key);
		}
	}
	private IBulkTransfer GetBulkTransfer() {
		// PrimaryAccess takes precedence over transfer and must itself implement IBulkTransfer.
		if (PrimaryAccess != null) {
			if (PrimaryAccess is IBulkTransfer) {
				return (IBulkTransfer) PrimaryAccess;
			}
			else {
				throw new Exception("Unable to cast the DataContext to IBulkTransfer.");
			}
		}
		else if (transfer == null) {
			throw new Exception("Unable to cast the DataContext to IBulkTransfer.");
		}
		else {
			return transfer;
		}
	}
	/// <summary>
	/// Uses the same precedence as GetBulkTransfer: PrimaryAccess first, then transfer when it
	/// implements IDataAccess.
	/// </summary>
	private IDataAccess GetDataAccess() {
		if (PrimaryAccess != null) {
			return PrimaryAccess;
		}
		if (transfer is IDataAccess == true) {
			return (IDataAccess)transfer;
		}
		throw new Exception("Unable to cast the Transfer to IDataAccess.");
	}
	/// <summary>
	/// Returns null both when the id fails the StringUtil.aR check and when no entry exists;
	/// PrepareParser turns null into an error.
	/// </summary>
	private IDataAccess FindTransaction(String transactionId) {
		if (!StringUtil.aR(transactionId)) {
			String key = StringUtil.RJ(transactionId);
			lock (Transactions) {
				if (Transactions.ContainsKey(key)) {
					return Transactions.Get2(key);
				}
			}
		}
		return null;
	}
	private ConnectionSettings2 BuildTransform() {
		Object result = transform;
		// For example, with no caller transform and Priority 30, the result is the
		// ColumnTransformer alone; with a caller transform, Priority 0 and IsCompressed false, the
		// caller transform is returned unchanged; with neither, null.
		if (BatchSettings.Priority > 0 || BatchSettings.IsCompressed) {
			Object columnTransformer = new ColumnTransformer(BatchSettings.Priority, BatchSettings.IsCompressed);
			// In the composite the caller transform is added first, so it runs before the column
			// transformer.
			result = !(result is ConnectionSettings2) ? columnTransformer as ConnectionSettings2 : new CompositeTransform(result as ConnectionSettings2, columnTransformer as ConnectionSettings2);
		}
		return result as ConnectionSettings2;
	}
	/// <summary>
	/// Builds a one-row status result with four columns from the RunStatus of a bulk write.
	/// </summary>
	private static PagedResultSet BuildResultStatus(RunStatus status, ApiServerConnectionBase connection) {
		Object statement = new SqlSelectStatement((Dialect) null);
		Object columns = new SqlCollection<SqlColumn>();
		(columns as SqlCollection<SqlColumn>).Add(CreateColumn(LastRecordMaxTimeColumn, 6, 0));
		(columns as SqlCollection<SqlColumn>).Add(CreateColumn(AffectedRowsColumn, 11, 0));
		(columns as SqlCollection<SqlColumn>).Add(CreateColumn(LastErrorCodeColumn, 16, 50));
		(columns as SqlCollection<SqlColumn>).Add(CreateColumn(LastErrorMessageColumn, 16, 2000));
		(statement as SqlStatement).SetColumns(columns as SqlCollection<SqlColumn>);
		Object rows = new TypedList<MelmeTro.MIRORELItem>();
		Object item = RowFactory.i();
		(item as MelmeTro.MIRORELItem).SetAttr(LastRecordMaxTimeColumn, (status.Progress == null) ? null : status.Progress.FormatWith(""));
		(item as MelmeTro.MIRORELItem).SetAttr(AffectedRowsColumn, "" + status.Count);
		// The error columns are set only when the write reported an error; the code is then always
		// the empty string.
		if (status.Error != null) {
			(item as MelmeTro.MIRORELItem).SetAttr(LastErrorCodeColumn, "");
			(item as MelmeTro.MIRORELItem).SetAttr(LastErrorMessageColumn, StringUtil.cP(status.Error));
		}
		(rows as TypedList<MelmeTro.MIRORELItem>).Add(item as MelmeTro.MIRORELItem);
		return new PagedResultSet(rows as TypedList<MelmeTro.MIRORELItem>, statement as SqlStatement, connection, (BaseDataStatement) null);
	}
	private static SqlColumn CreateColumn(String name, Int32 dataType, Int32 size) {
		SqlColumn column = new SqlGeneralColumn(name);
		// OriginalName is set to the same name the column carries.
		Object meta = new SqlColumnMeta(new ColumnInfo(name, dataType, size));
		(meta as SqlColumnMeta).OriginalName = name;
		(column as SqlGeneralColumn).SetMetadata((meta) as SqlColumnMeta);
		Object result = column as SqlGeneralColumn;
		return (SqlColumn) result;
	}
}
}
