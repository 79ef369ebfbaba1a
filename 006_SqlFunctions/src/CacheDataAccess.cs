/*
 * Keeps a local cache database in step with query results, working through one DbSession.
 * ExecuteQuery translates a parsed query to the session's SQL dialect and returns its rows or
 * affected count. CacheTable opens a caching pass: it brings the table's schema into line with the
 * statement's columns, creating, adding, dropping or widening columns, and turns off auto-commit.
 * InsertRows, UpdateRows, SaveResult and ClearTable then write rows, and EndCaching commits or
 * rolls back. Connection use is reference counted, so each OpenConnection must be matched by a
 * ReleaseConnection.
 */
using CacheDbType = Asn1Codec.CacheDbType;
using System;
using System.Data;
using System.Data.Common;
using EvdeFen.Sql;
namespace SqlFunctions
{
	internal class CacheDataAccess : IDataAccess, IDataNode
	{
		/// <summary>
		/// Receives log messages through Log; when it is null, logging is skipped.
		/// </summary>
		public IAttributeSetter Logger;
		public CacheBatchWriter Context;
		private SqlTable currentTable = null;
		/// <summary>
		/// Counts nested OpenConnection calls not yet released; the session is closed when
		/// ReleaseConnection brings it to zero.
		/// </summary>
		private int openCount = 0;
		/// <summary>
		/// When true, ReleaseConnection returns at once, so the session stays open until ForceClose
		/// or Disconnect.
		/// </summary>
		private bool keepConnectionOpen = false;
		private int batchSize = 5000;
		public bool closeWhenIdle = true;
		
		/// <summary>
		/// Delegates to the full constructor with a fixed database type, default provider options
		/// and no cache name.
		/// </summary>
		public CacheDataAccess(string driver, string connectionString) : this(driver, connectionString, (CacheDbType)6, new ProviderOptions(), null)
		{
		}
		/// <summary>
		/// Static, so the schema-changing statements in AlterTableColumn, ModifyColumn and
		/// DropTable are serialized across every instance.
		/// </summary>
		private static object syncRoot = new object();
		/// <summary>
		/// True between CacheTable and EndCaching; a second CacheTable in that window throws.
		/// </summary>
		private bool isCaching;
		internal static string[] JsonFunctions = new string[]{"JSON_EXTRACT", "JSON_AVG", "JSON_COUNT", "JSON_MAX", "JSON_MIN", "JSON_SUM"};
		private string connectionName;
		private DbSession session;
		private bool autoCommit;
		private CacheCommandBuilder commandBuilder;
		private SqlStatement currentStatement;
		private string cacheName;
		/// <summary>
		/// Maps a string key to column-name lists.
		/// </summary>
		private TypedHashtable<string, ExpressionList<string>> tableColumns = new TypedHashtable<string, ExpressionList<string>>();
		private CacheDataConnection connection;
		private IDataNode parent;
		private ProviderOptions settings = new ProviderOptions();
		public bool isReadOnly = false;
		/// <summary>
		/// Number of writes in the current transaction; CommitIfNeeded compares it with
		/// TransactionSizeHint.
		/// </summary>
		private int pendingCount = 0;
		/// <summary>
		/// Both driver and connection string must be non-empty, or a CacheException is thrown
		/// before any session exists. The session has to be created before ApplySettings, which
		/// changes options on the session's provider.
		/// </summary>
		public CacheDataAccess(string driver, string connectionString, CacheDbType dbType, ProviderOptions options, string name)
		{
			if (driver == null || driver.Length == 0)
			{
				throw ErrorFactory.W("CacheException", "No driver for the cache database was configured. Set this with the CacheDriver property.", new object[0]);
			}
			if (connectionString == null || connectionString.Length == 0)
			{
				throw ErrorFactory.W("CacheException", "The connection string to the cache was not configured. Set this with the CacheConnection property.", new object[0]);
			}
			this.session = new DbSession(driver, connectionString, dbType, options, name);
			ApplySettings(options);
			commandBuilder = new CacheCommandBuilder(this);
			cacheName = name;
		}
		public DbOption GetDbOption()
		{
			// No connection has been set yet, so there are no options to report.
			if (connection == null)
			{
				return null;
			}
			return connection.GetDbOption();
		}
		/// <summary>
		/// The argument must be a CacheDataConnection; any other IDataConnection makes the cast
		/// throw InvalidCastException.
		/// </summary>
		public void SetConnection(IDataConnection dataConnection)
		{
			connection = (CacheDataConnection) dataConnection;
		}
		public bool GetAutoCommit()
		{
			return autoCommit;
		}
		/// <summary>
		/// Keeps the session and the local flag in step. EndCaching reads the flag to decide
		/// between commit and rollback.
		/// </summary>
		public void SetAutoCommit(bool value)
		{
			if (this.session != null)
			{
				this.session.SetAutoCommit(value);
			}
			autoCommit = value;
		}
		public void BeginTransaction()
		{
			SetAutoCommit(true);
		}
		public void CommitTransaction()
		{
			this.session.CommitTransaction();
		}
		public void RollbackTransaction()
		{
			this.session.RollbackTransaction();
		}
		public int GetIsolationLevel()
		{
			return 0;
		}
		public void SetIsolationLevel(int level)
		{
		}
		/// <summary>
		/// No catalog or schema metadata is offered; this method and the metadata methods after it
		/// each return a new empty array.
		/// </summary>
		public string[] GetCatalogs()
		{
			return new string[0];
		}
		public SchemaInfo[] GetSchemas(string catalog)
		{
			return new SchemaInfo[0];
		}
		public TableInfo[] GetTables(string catalog, string schema, string table)
		{
			return new TableInfo[0];
		}
		public TableInfo[] GetViews(string catalog, string schema, string view)
		{
			return new TableInfo[0];
		}
		public ColumnInfo[] GetColumns(string catalog, string schema, string table)
		{
			return new ColumnInfo[0];
		}
		public IndexInfo[] GetIndexes(string catalog, string schema, string table)
		{
			return new IndexInfo[0];
		}
		public SpInfo[] GetProcedures(string catalog, string schema, string procedure)
		{
			return new SpInfo[0];
		}
		public SpParameterInfo[] GetProcedureParameters(string catalog, string schema, string procedure)
		{
			return new SpParameterInfo[0];
		}
		public IResultSet PrepareQuery(SQLQuery query)
		{
			return null;
		}
		/// <summary>
		/// Re-applies the stored settings to the provider before each query. A meta query is
		/// answered directly from its own SQL, with key info requested and value conversion turned
		/// off.
		/// </summary>
		public IResultSet ExecuteQuery(SQLQuery query, QueryParameterCollection parameters, int behavior)
		{
			ProviderOptions options = GetSettings();
			ApplySettings(options);
			SqlParser parser = query.GetQuery();
			string sql = parser.GetOriginal();
			if (parser.GetMetaQuery() != null)
			{
				IDataReader metaReader = ExecuteReader(parser.GetMetaQuery().GetQuery(), (CommandBehavior) behavior | CommandBehavior.KeyInfo, parameters);
				DataReaderResultSet metaResult = new DataReaderResultSet(metaReader, -1, null);
				metaResult.SetConvertValues(false);
				return metaResult;
			}
			// Options that let the source resolve function names and aliases during normalization.
			DbOptionBuilder optionBuilder = new DbOptionBuilder();
			optionBuilder.Config(DbOptions.SourceResolvesFunctions, true);
			optionBuilder.Config(DbOptions.SourceResolvesAliases, true);
			DbOption dbOption = optionBuilder.Build();
			// Normalizes function aliases on a clone, so the caller's parser is left unchanged. If
			// translation throws, the error is logged and the untranslated original SQL is run
			// instead.
			try
			{
				SqlParser normalized = (SqlParser) parser.Clone();
				new FunctionAliasModifier(normalized, new FunctionResolver(), dbOption).Modify(normalized);
				sql = this.session.TranslateSql(normalized);
			}
			catch (Exception ex)
			{
				Log(Utilities.FormatWith("Normalizing '{0}' query is failed. Error:{1}.", new string[] { sql, ex.Message }), 1);
			}
			// Goes down the reader path when the connection asks for SQL parsing or the statement
			// is a select, get-deleted, meta or memory query; any other statement is run as a
			// non-query.
			if (connection.ShouldParseSql() || parser.GetSelect() != null || parser.GetGetDeleted() != null || parser.GetMetaQuery() != null || parser.GetMemoryQuery() != null)
			{
				IDataReader reader = ExecuteReader(sql, (CommandBehavior) behavior | CommandBehavior.KeyInfo, parameters);
				SqlStatement statement = parser.GetStatement();
				// Groups the reader's columns by source table so that a SELECT * can be expanded
				// into explicit columns for the result set.
				TypedHashtable<string, ColumnInfoCollection> columnsByTable = DataReaderResultSet.GroupColumnsByTable(reader, parser.GetStatement(), parser.GetStatement().GetTableName());
				if (parser.GetSelect() != null && parser.GetSelect().IsAsteriskQuery())
				{
					statement = WildcardExpander.ExpandParserQuery(parser, columnsByTable, null).GetSelect();
				}
				IResultSet result = new DataReaderResultSet(reader, statement, -1, null);
				if (parser.GetSelect() != null)
				{
					// Server-side formulas found in the statement are resolved against the column
					// metadata, and the result is wrapped so that their values are computed.
					SqlTable table = statement == null ? new SqlTable("") : statement.GetTable();
					ServerFormulaRegistry registry = new ServerFormulaRegistry(connection);
					registry.CollectFormulas(parser.GetStatement());
					if (registry.HasFormulas())
					{
						ColumnMetadataVisitor visitor = new ColumnMetadataVisitor(connection, registry, table.GetCatalog(), table.GetSchema(), table.GetValidName(), columnsByTable);
						visitor.Visit(statement);
						result = new WrapperResultSet(result, statement, connection, true);
					}
				}
				return result;
			}
			// Non-query statements return an empty reader that carries only the affected-row
			// count.
			int affected = ExecuteNonQuery(sql, parameters);
			return new EmptyDataReader(affected);
		}
		public void TestConnection()
		{
		}
		public void Connect()
		{
			this.session.Open();
		}
		public void Disconnect()
		{
			this.session.CloseAll();
		}
		public IDataAccess GetNext()
		{
			return null;
		}
		public void SetParent(IDataNode node)
		{
			parent = node;
		}
		public IDataNode GetParent()
		{
			return parent;
		}
		/// <summary>
		/// Same as CacheTable, but the schema is always synchronized first.
		/// </summary>
		public void BeginCache(SqlTable table, SqlStatement statement, ColumnInfo[] columns, bool alterSchema, bool commitOnEnd)
		{
			CacheTable(table, statement, columns, alterSchema, commitOnEnd, false);
		}
		/// <summary>
		/// Sets the current statement and table, then opens a connection that stays counted until
		/// EndCaching releases it. Unless skipSync is set, the schema is synced before writes
		/// begin. A read-only instance keeps its auto-commit state. commitOnEnd makes EndCaching
		/// commit even when it is called with commit false.
		/// </summary>
		public void CacheTable(SqlTable table, SqlStatement statement, ColumnInfo[] columns, bool alterSchema, bool commitOnEnd, bool skipSync)
		{
			if (isCaching)
			{
				throw ErrorFactory.W("CacheException", "Cannot cache until the previous caching operation has completed.", new object[0]);
			}
			currentStatement = statement;
			currentTable = table;
			this.OpenConnection();
			if (!skipSync)
			{
				this.SyncTable(table, currentStatement, columns, alterSchema);
			}
			if (!isReadOnly)
			{
				this.session.SetAutoCommit(false);
			}
			isCaching = true;
			// A fresh command builder is created for each pass, so commands prepared in an earlier
			// pass are not reused.
			commandBuilder = new CacheCommandBuilder(this);
			autoCommit = commitOnEnd;
		}
		public SqlStatement GetCurrentStatement()
		{
			return currentStatement;
		}
		/// <summary>
		/// Override flags decide whether the identifier-case options are pushed to the provider;
		/// without an override, the provider keeps its own case setting.
		/// </summary>
		internal void ApplySettings(ProviderOptions options)
		{
			settings = options;
			if (settings.StoresUpperCaseOverride)
			{
				this.session.GetProvider().GetRebuildOptions().SetStoresUpperCaseIdentifiers(settings.StoresUpperCaseIdentifiers);
			}
			if (settings.StoresLowerCaseOverride)
			{
				this.session.GetProvider().GetRebuildOptions().SetStoresLowercaseIdentifiers(settings.StoresLowerCaseIdentifiers);
			}
			this.session.GetProvider().SetCacheEnabled(settings.ReplaceInvalidDatesWithNull);
		}
		internal ProviderOptions GetSettings()
		{
			return settings;
		}
		public SqlTable GetCurrentTable()
		{
			return currentTable;
		}
		/// <summary>
		/// The transaction is ended only for an active, writable pass. The finally block always
		/// disposes the prepared commands (ignoring any errors), clears the state and releases the
		/// connection taken by CacheTable, even when the commit or rollback throws.
		/// </summary>
		public void EndCaching(bool commit)
		{
			try
			{
				currentTable = null;
				if (isCaching && !isReadOnly)
				{
					if (commit || autoCommit)
					{
						this.session.CommitTransaction();
					}
					else
					{
						this.session.RollbackTransaction();
					}
				}
			}
			finally
			{
				if (commandBuilder != null)
				{
					try
					{
						commandBuilder.DisposeCommands();
					}
					catch (Exception)
					{
					}
				}
				isCaching = false;
				currentStatement = null;
				ReleaseConnection();
			}
		}
		/// <summary>
		/// Opening a closed session resets the count, so the first call leaves it at 1. Example:
		/// CacheTable takes the count to 1, TableExists raises it to 2 and lowers it back to 1, and
		/// EndCaching lowers it to 0 and disconnects.
		/// </summary>
		public virtual void OpenConnection()
		{
			if (this.session.IsClosed())
			{
				Connect();
				// Builds the name used in open, release and close log messages from the provider's
				// connection name and the rebuilt connection string.
				connectionName = this.session.GetProvider().GetConnectionName() + "[" + Utilities.RebuildConnectionString(this.session.GetConnectionString()) + "]";
				Log(Utilities.FormatWith("Opening connection: {0}.", new string[] { connectionName }), 4);
				this.openCount = 0;
			}
			this.openCount++;
		}
		public virtual void ReleaseConnection()
		{
			if (!this.session.IsClosed())
			{
				if (keepConnectionOpen)
				{
					return;
				}
				// A count already at or below zero still disconnects here, so extra releases close
				// the session rather than going negative for long.
				this.openCount = this.openCount - 1;
				if (this.openCount <= 0)
				{
					Disconnect();
					Log(Utilities.FormatWith("Releasing connection: {0}.", new string[] { connectionName }), 4);
				}
			}
		}
		/// <summary>
		/// Closes the session whatever the nesting count is, and resets the count so that the next
		/// OpenConnection starts from 1.
		/// </summary>
		public virtual void ForceClose()
		{
			if (this.session != null && !this.session.IsClosed())
			{
				Log(Utilities.FormatWith("Closing connection: {0}.", new string[] { connectionName }), 2);
				this.openCount = 0;
				Disconnect();
			}
		}
		internal DbSession GetDriver()
		{
			return this.session;
		}
		public virtual IDataReader ExecuteReader(string sql, CommandBehavior behavior, QueryParameterCollection parameters)
		{
			return ExecuteReaderWithFlags(sql, behavior, parameters, 2);
		}
		/// <summary>
		/// Converts the parameters, prepares and runs the command, and returns the session's
		/// reader. logLevel only sets the level of the logged query text.
		/// </summary>
		public virtual IDataReader ExecuteReaderWithFlags(string sql, CommandBehavior behavior, QueryParameterCollection parameters, int logLevel)
		{
			return ExecuteReaderInternal(sql, behavior, this.ToParameters(parameters), logLevel);
		}
		private IDataReader ExecuteReaderInternal(string sql, CommandBehavior behavior, ExpressionList<QueryParameter2> parameters, int logLevel)
		{
			PrepareReader(sql, behavior, parameters, logLevel);
			return this.session.GetReader();
		}
		/// <summary>
		/// Prepares the SQL as a stored procedure call, not plain command text, then binds the
		/// parameters in order before execution.
		/// </summary>
		public virtual IDataReader ReadWithParameters(string sql, CommandBehavior behavior, QueryParameterCollection parameters)
		{
			ExpressionList<QueryParameter2> queryParameters = this.ToParameters(parameters);
			Log(DescribeQuery(sql, queryParameters), 2);
			if (this.session.IsClosed())
			{
				throw new Exception("You must first connect.");
			}
			this.session.PrepareStoredProcedure(sql);
			this.session.SetCommandBehavior(behavior);
			ItemEnumerator<QueryParameter2> cursor = queryParameters.GetCursor();
			try
			{
				while (cursor.MoveNext())
				{
					this.session.AddQueryParameter(cursor.Current);
				}
			}
			finally
			{
				if (cursor != null)
				{
					((IDisposable) cursor).Dispose();
				}
			}
			this.session.ExecuteNonQuery();
			return this.session.GetReader();
		}
		public virtual int ExecuteNonQuery(string sql, QueryParameterCollection parameters)
		{
			return ExecuteCommand(sql, this.ToParameters(parameters));
		}
		/// <summary>
		/// A null collection yields an empty list. Each parameter keeps its name and original
		/// value, and its data type is cast to DbType.
		/// </summary>
		private ExpressionList<QueryParameter2> ToParameters(QueryParameterCollection parameters)
		{
			ExpressionList<QueryParameter2> result = new ExpressionList<QueryParameter2>();
			if (parameters == null)
			{
				return result;
			}
			foreach (QueryParameter parameter in parameters)
			{
				QueryParameter2 queryParameter = new QueryParameter2((DbType) parameter.GetDataType(), parameter.GetOriginalValue());
				queryParameter.SetName(parameter.GetName());
				result.Add(queryParameter);
			}
			return result;
		}
		/// <summary>
		/// Plain commands are logged at level 4.
		/// </summary>
		private int ExecuteCommand(string sql, ExpressionList<QueryParameter2> parameters)
		{
			return ExecuteCommandText(sql, parameters, 4);
		}
		/// <summary>
		/// Requires an open session. Parameters may be null, in which case no parameters are bound;
		/// the count returned is whatever the session reports as rows affected after execution.
		/// </summary>
		private int ExecuteCommandText(string sql, ExpressionList<QueryParameter2> parameters, int logLevel)
		{
			Log(DescribeQuery(sql, parameters), logLevel);
			if (this.session.IsClosed())
			{
				throw ErrorFactory.W("ExecuteException", "You must first connect.", new object[0]);
			}
			this.session.PrepareCommand(sql, false);
			if (parameters != null)
			{
				ItemEnumerator<QueryParameter2> cursor = parameters.GetCursor();
				try
				{
					while (cursor.MoveNext())
					{
						this.session.AddQueryParameter(cursor.Current);
					}
				}
				finally
				{
					if (cursor != null)
					{
						((IDisposable) cursor).Dispose();
					}
				}
			}
			this.session.ExecuteReader();
			return this.session.GetRowsAffected();
		}
		/// <summary>
		/// Like ExecuteCommandText, but it runs a command already built by the command builder
		/// instead of preparing new text. The sql argument is used only for logging.
		/// </summary>
		private int ExecutePrepared(DbCommand command, string sql, ExpressionList<QueryParameter2> parameters)
		{
			Log(DescribeQuery(sql, parameters), 4);
			if (this.session.IsClosed())
			{
				throw ErrorFactory.W("ExecuteException", "You must first connect.", new object[0]);
			}
			this.session.SetCommand(command);
			if (parameters != null)
			{
				ItemEnumerator<QueryParameter2> cursor = parameters.GetCursor();
				try
				{
					while (cursor.MoveNext())
					{
						this.session.AddQueryParameter(cursor.Current);
					}
				}
				finally
				{
					if (cursor != null)
					{
						((IDisposable) cursor).Dispose();
					}
				}
			}
			this.session.ExecuteReader();
			return this.session.GetRowsAffected();
		}
		/// <summary>
		/// Unlike ExecutePrepared, parameters must not be null here, because the cursor is taken
		/// without a check. Callers read the result through session.ReadRow and must call
		/// CloseReader afterwards.
		/// </summary>
		private void ExecuteReaderCommand(DbCommand command, string sql, CommandBehavior behavior, ExpressionList<QueryParameter2> parameters, int logLevel)
		{
			Log(DescribeQuery(sql, parameters), logLevel);
			if (this.session.IsClosed())
			{
				throw ErrorFactory.W("ExecuteException", "You must first connect.", new object[0]);
			}
			this.session.SetCommand(command);
			this.session.SetCommandBehavior(behavior);
			ItemEnumerator<QueryParameter2> cursor = parameters.GetCursor();
			try
			{
				while (cursor.MoveNext())
				{
					this.session.AddQueryParameter(cursor.Current);
				}
			}
			finally
			{
				if (cursor != null)
				{
					((IDisposable) cursor).Dispose();
				}
			}
			this.session.ExecuteNonQuery();
		}
		private void ExecuteReaderCommand(DbCommand command, string sql, CommandBehavior behavior, ExpressionList<QueryParameter2> parameters)
		{
			this.ExecuteReaderCommand(command, sql, behavior, parameters, 2);
		}
		public int GetRowsAffected()
		{
			return this.session.GetRowsAffected();
		}
		/// <summary>
		/// Leaves the executed command's reader in the session for the caller to fetch with
		/// GetReader.
		/// </summary>
		private void PrepareReader(string sql, CommandBehavior behavior, ExpressionList<QueryParameter2> parameters, int logLevel)
		{
			Log(DescribeQuery(sql, parameters), logLevel);
			if (this.session.IsClosed())
			{
				throw ErrorFactory.W("ExecuteException", "You must first connect.", new object[0]);
			}
			this.session.PrepareCommand(sql, false);
			this.session.SetCommandBehavior(behavior);
			ItemEnumerator<QueryParameter2> cursor = parameters.GetCursor();
			try
			{
				while (cursor.MoveNext())
				{
					this.session.AddQueryParameter(cursor.Current);
				}
			}
			finally
			{
				if (cursor != null)
				{
					((IDisposable) cursor).Dispose();
				}
			}
			this.session.ExecuteNonQuery();
		}
		/// <summary>
		/// Unnamed parameters are labelled by their 1-based position. Example: two unnamed
		/// parameters with values 5 and null give "p1='5',p2='NULL'" after the query text.
		/// </summary>
		private string DescribeQuery(string sql, ExpressionList<QueryParameter2> parameters)
		{
			TextBuilder text = new TextBuilder();
			text.TO(MessageCatalog.Format("Executing cache query: [{0}]", new object[] { sql }));
			if (parameters != null && parameters.GetCount() > 0)
			{
				bool first = true;
				TextBuilder args = new TextBuilder();
				for (int index = 1; index <= parameters.GetCount(); index++)
				{
					if (!first)
					{
						args.TO(",");
					}
					QueryParameter2 parameter = parameters.GetAt(index - 1);
					string name = parameter.GetName() == null ? "p" + index : parameter.GetName();
					string value = parameter.GetValue() == null ? "NULL" : parameter.GetValue().ToString();
					args.TO(name).TO("=").TO("'").TO(value).TO("'");
					first = false;
				}
				text.TO(" ").TO(MessageCatalog.Format("Args: [{0}].", new object[] { args.ToString() }));
			}
			return text.ToString();
		}
		/// <summary>
		/// Get-deleted statements never change the cache schema. A missing table is created from
		/// the column list, and an existing one is compared with the statement.
		/// </summary>
		public void SyncTable(SqlTable table, SqlStatement statement, ColumnInfo[] columns, bool alterSchema)
		{
			if (statement is SqlGetDeletedStatement)
			{
				return;
			}
			if (!TableExists(table))
			{
				CreateTable(table, columns);
				return;
			}
			EnsureSchema(table, statement, columns, alterSchema);
		}
		/// <summary>
		/// Any exception while probing counts as "table missing". Oracle looks the upper-cased
		/// alias up in USER_TABLES, with single quotes doubled. Other providers select from the
		/// table with WHERE 0=1, so success alone proves it exists and no rows are read.
		/// </summary>
		public bool TableExists(SqlTable table)
		{
			IDataReader reader = null;
			bool exists = false;
			try
			{
				OpenConnection();
				ProviderBase provider = GetDriver().GetProvider();
				if (provider is OracleDialect)
				{
					string sql = "SELECT table_name FROM USER_TABLES WHERE table_name = '" + table.GetAlias().ToUpper().Replace("'", "''") + "'";
					reader = ExecuteReaderWithFlags(sql, CommandBehavior.Default, null, 4);
					if (reader.Read())
					{
						exists = true;
					}
				}
				else
				{
					string sql = "SELECT * FROM " + this.session.GetTableReference(table) + " WHERE 0=1";
					reader = ExecuteReaderWithFlags(sql, CommandBehavior.Default, null, 4);
					exists = true;
				}
			}
			catch (Exception)
			{
				exists = false;
			}
			finally
			{
				// Cleanup errors are swallowed so that they cannot replace the result.
				try
				{
					ReleaseConnection();
				}
				catch (Exception)
				{
				}
				if (reader != null)
				{
					try
					{
						reader.Close();
					}
					catch (Exception)
					{
					}
				}
			}
			return exists;
		}
		/// <summary>
		/// Every column gets its native type from the session. Key columns are gathered into a
		/// PRIMARY KEY clause only when EnforcePrimaryKeys is set. Example: key column id and
		/// column name give "CREATE TABLE t (id …, name …, PRIMARY KEY (id))".
		/// </summary>
		private void CreateTable(SqlTable table, ColumnInfo[] columns)
		{
			this.OpenConnection();
			TextBuilder sql = new TextBuilder();
			TextBuilder keys = new TextBuilder();
			sql.TO("CREATE TABLE ").TO(this.session.BuildTableName(table, false)).TO(" (");
			bool first = true;
			try
			{
				for (int index = 0; index < columns.Length; index++)
				{
					if (!first)
					{
						sql.TO(", ");
					}
					string alias = columns[index].GetColumnAlias();
					string type = this.session.GetNativeType(columns[index].GetIsKey(), columns[index].GetDataType(), columns[index].GetColumnSize(), columns[index].GetPrecision(), columns[index].GetScale());
					sql.TO(ResultSetHelper.QuoteIdentifier(this.session, alias)).TO(" ").TO(type);
					if (columns[index].GetIsKey())
					{
						if (keys.W() > 0)
						{
							keys.TO(", ");
						}
						keys.TO(ResultSetHelper.QuoteIdentifier(this.session, alias));
					}
					first = false;
				}
				if (keys.W() > 0 && settings.EnforcePrimaryKeys)
				{
					// The second closing parenthesis ends the column list that was opened after
					// the table name.
					sql.TO(", PRIMARY KEY (").TO(keys).TO("))");
				}
				else
				{
					sql.TO(")");
				}
				ExecuteCommandText(sql.ToString(), new ExpressionList<QueryParameter2>(), 2);
			}
			finally
			{
				ReleaseConnection();
			}
		}
		/// <summary>
		/// The columns array is indexed with the statement-column positions, so it must be parallel
		/// to statement.GetColumns().
		/// </summary>
		private void EnsureSchema(SqlTable table, SqlStatement statement, ColumnInfo[] columns, bool alterSchema)
		{
			ExpressionList<SqlColumn> addedColumns = new ExpressionList<SqlColumn>();
			ExpressionList<string> removedColumns = new ExpressionList<string>();
			ExpressionList<SqlColumn> resizedColumns = new ExpressionList<SqlColumn>();
			SqlCollection<SqlColumn> statementColumns = statement.GetColumns();
			CompareColumns(table, statement, addedColumns, removedColumns, resizedColumns);
			// Column drops and resizes also require alterSchema. Column adds are gated on it
			// further down.
			bool canAdd = addedColumns.GetCount() > 0 && this.session.SupportsCatalogs();
			bool canDrop = alterSchema && (removedColumns.GetCount() > 0 && this.session.SupportsSchemas());
			bool canResize = alterSchema && resizedColumns.GetCount() > 0;
			ItemEnumerator<SqlColumn> addedCursor = addedColumns.GetCursor();
			try
			{
				// When a removed name matches an added column case-insensitively, and the added
				// column is not a key, the old column is dropped first, so that the add below can
				// recreate it under the new definition.
				while (addedCursor.MoveNext())
				{
					SqlColumn added = addedCursor.Current;
					string addedName = added.GetMetadata().GetInfo().GetColumnName();
					ItemEnumerator<string> removedCursor = removedColumns.GetCursor();
					try
					{
						while (removedCursor.MoveNext())
						{
							string removed = removedCursor.Current;
							if (canDrop && canAdd && addedName.ToLower().Equals(removed.ToLower()) && !added.GetMetadata().GetInfo().GetIsKey())
							{
								DropColumn(table, removed);
								break;
							}
						}
					}
					finally
					{
						if (removedCursor != null)
						{
							((IDisposable) removedCursor).Dispose();
						}
					}
				}
			}
			finally
			{
				if (addedCursor != null)
				{
					((IDisposable) addedCursor).Dispose();
				}
			}
			try
			{
				// This throw is inside the try, so the catch at the end rewraps it with the
				// "Unable to alter the table schema" message.
				if (!alterSchema && canAdd)
				{
					throw ErrorFactory.W("EnsureSchemaException", "Unable to cache data. The table schema has been modified.", new object[0]);
				}
				if (canAdd)
				{
					ItemEnumerator<SqlColumn> cursor = addedColumns.GetCursor();
					try
					{
						while (cursor.MoveNext())
						{
							SqlColumn column = cursor.Current;
							int index = statementColumns.IndexOf(column);
							if (index > -1)
							{
								string type = this.session.GetNativeType(columns[index].GetIsKey(), columns[index].GetDataType(), columns[index].GetColumnSize(), columns[index].GetPrecision(), columns[index].GetScale());
								AddColumn(table, column.GetAlias(), type);
							}
						}
					}
					finally
					{
						if (cursor != null)
						{
							((IDisposable) cursor).Dispose();
						}
					}
				}
				if (canResize)
				{
					ItemEnumerator<SqlColumn> cursor = resizedColumns.GetCursor();
					try
					{
						while (cursor.MoveNext())
						{
							SqlColumn column = cursor.Current;
							// Key columns are never resized.
							if (!column.GetMetadata().GetInfo().GetIsKey())
							{
								this.ModifyColumn(table, column.GetAlias(), this.session.GetColumnTypeWithSize(column.GetMetadata().GetInfo().GetIsKey(), column.GetMetadata().GetInfo().GetDataTypeName(), column.GetMetadata().GetInfo().GetColumnSize()));
							}
						}
					}
					finally
					{
						if (cursor != null)
						{
							((IDisposable) cursor).Dispose();
						}
					}
				}
			}
			catch (Exception ex)
			{
				throw ErrorFactory.W("EnsureSchemaException", "Unable to alter the table schema. Error: {0}", new object[] { Utilities.GetMessage(ex) });
			}
		}
		/// <summary>
		/// Fills the three lists and returns 1 when any column was added, -1 when columns were only
		/// removed, and 0 otherwise; a resize alone returns 0. Column names are compared
		/// case-insensitively.
		/// </summary>
		internal int CompareColumns(SqlTable table, SqlStatement statement, ExpressionList<SqlColumn> addedColumns, ExpressionList<string> removedColumns, ExpressionList<SqlColumn> resizedColumns)
		{
			this.OpenConnection();
			try
			{
				ExpressionList<string> cachedNames = new ExpressionList<string>();
				ResultColumnBinder binder = new ResultColumnBinder(this, table);
				bool isSqlite = this.session.GetProvider() is SqliteDialect;
				for (int index = 0; index < binder.GetColumnCount(); index++)
				{
					ResultColumnBinder.ColumnDescriptor descriptor = binder.GetColumn(index);
					cachedNames.Add(descriptor.GetName());
					foreach (SqlColumn column in statement.GetColumns())
					{
						ColumnInfo info = column.GetMetadata().GetInfo();
						if (!Utilities.EqualsIgnoreCase(descriptor.GetName(), column.GetAlias()))
						{
							continue;
						}
						string typeName = info.GetDataTypeName();
						int dataType = info.GetDataType();
						// The expected size is the declared size times BytesPerCharacter. Example:
						// size 50 at 2 bytes per character expects 100, so a cached width of 60 is
						// queued for resize, as long as the data type code is 16 and the provider
						// is not SQLite.
						int expectedSize = info.GetColumnSize() * settings.BytesPerCharacter;
						string sqlType = this.session.GetColumnTypeWithSize(info.GetIsKey(), typeName, descriptor.GetSize());
						// Types match when the type codes are equal, or when either the sized SQL
						// type or the declared type name starts with the cache column's .NET type
						// name (ignoring case). On a mismatch a warning is logged, with no schema
						// change.
						bool typeMatches = dataType == descriptor.GetTypeCode() || (sqlType.ToLower().StartsWith(descriptor.GetNetTypeName().ToLower()) || typeName.ToLower().StartsWith(descriptor.GetNetTypeName().ToLower()));
						if (!typeMatches)
						{
							Log(MessageCatalog.Format("Column {0} datatype '{1}' does not match the datatype found in the cache.", new object[] { column.GetAlias(), typeName }), 1);
						}
						else if (dataType == 16 && descriptor.GetSize() < expectedSize && !isSqlite)
						{
							resizedColumns.Add(column);
							Log(MessageCatalog.Format("Column {0} size ({1}) does not match the column size found in the cache ({2}).", new object[] { column.GetAlias(), expectedSize, descriptor.GetSize() }), 1);
						}
					}
				}
				SqlCollection<SqlColumn> columns = statement.GetColumns();
				// Statement columns with no cached counterpart are reported as added.
				foreach (SqlColumn column in columns)
				{
					string alias = column.GetAlias();
					bool found = false;
					for (int index = 0; index < cachedNames.GetCount(); index++)
					{
						if (Utilities.EqualsIgnoreCase(cachedNames.GetAt(index), alias))
						{
							found = true;
							break;
						}
					}
					if (!found)
					{
						Log("The column [" + alias + "] has been added to the schema.", 1);
						addedColumns.Add(column);
					}
				}
				// Cached columns with no counterpart in the statement are reported as removed.
				ItemEnumerator<string> cursor = cachedNames.GetCursor();
				try
				{
					while (cursor.MoveNext())
					{
						string name = cursor.Current;
						bool found = false;
						foreach (SqlColumn column in columns)
						{
							if (Utilities.EqualsIgnoreCase(name, column.GetAlias()))
							{
								found = true;
								break;
							}
						}
						if (!found)
						{
							Log("The column [" + name + "] is no longer a part of the schema.", 1);
							removedColumns.Add(name);
						}
					}
				}
				finally
				{
					if (cursor != null)
					{
						((IDisposable) cursor).Dispose();
					}
				}
			}
			finally
			{
				ReleaseConnection();
			}
			if (addedColumns.GetCount() > 0)
			{
				return 1;
			}
			if (removedColumns.GetCount() > 0)
			{
				return -1;
			}
			return 0;
		}
		private void DropColumn(SqlTable table, string column)
		{
			AlterTableColumn(table, column, null, true);
		}
		private void AddColumn(SqlTable table, string column, string type)
		{
			AlterTableColumn(table, column, type, false);
		}
		/// <summary>
		/// With drop true, type is null, and the concatenation appends an empty string after the
		/// column name.
		/// </summary>
		private void AlterTableColumn(SqlTable table, string column, string type, bool drop)
		{
			string operation = drop ? " DROP COLUMN " : " ADD ";
			string sql = "ALTER TABLE " + this.session.GetTableReference(table) + operation + this.session.QuoteName(column) + " " + type;
			lock (syncRoot)
			{
				this.OpenConnection();
				try
				{
					ExecuteCommand(sql, null);
				}
				finally
				{
					ReleaseConnection();
				}
			}
		}
		/// <summary>
		/// The wording depends on the dialect. Example: PostgreSQL gives "ALTER TABLE t ALTER
		/// COLUMN c TYPE varchar(100)", while Oracle gives "ALTER TABLE t MODIFY c varchar(100)".
		/// </summary>
		private void ModifyColumn(SqlTable table, string column, string type)
		{
			TextBuilder sql = new TextBuilder("ALTER TABLE ");
			sql.TO(this.session.GetTableReference(table));
			if (this.session.GetProvider() is SqlServerDialect2 || this.session.GetProvider() is PostgresDialect || this.session.GetProvider() is OleDbDialect)
			{
				sql.TO(" ALTER");
			}
			else
			{
				sql.TO(" MODIFY");
			}
			sql.TO(this.session.GetProvider() is OracleDialect ? " " : " COLUMN ");
			sql.TO(this.session.QuoteName(column));
			if (this.session.GetProvider() is PostgresDialect)
			{
				sql.TO(" TYPE");
			}
			sql.TO(" ");
			sql.TO(type);
			lock (syncRoot)
			{
				this.OpenConnection();
				try
				{
					ExecuteCommandText(sql.ToString(), null, 2);
				}
				finally
				{
					ReleaseConnection();
				}
			}
		}
		/// <summary>
		/// Deletes every row of the current caching table, so it is valid only inside a
		/// CacheTable/EndCaching pass.
		/// </summary>
		public void ClearTable()
		{
			EnsureChangeSet();
			string sql = Utilities.FormatWith("DELETE FROM {0}", new string[] { this.session.GetTableReference(currentTable) });
			ExecuteCommand(sql, new ExpressionList<QueryParameter2>());
		}
		/// <summary>
		/// TableExists opens and releases its own connection while this method holds another, so
		/// the session stays open throughout.
		/// </summary>
		public void DropTable(SqlTable table)
		{
			lock (syncRoot)
			{
				this.OpenConnection();
				try
				{
					if (TableExists(table))
					{
						ExecuteCommand("DROP TABLE " + this.session.GetTableReference(table), null);
					}
				}
				finally
				{
					ReleaseConnection();
				}
			}
		}
		/// <summary>
		/// currentTable is set by CacheTable and cleared by EndCaching; writes outside that window
		/// throw.
		/// </summary>
		private void EnsureChangeSet()
		{
			if (currentTable == null)
			{
				throw ErrorFactory.W("EnsureChangeSetException", "Can only modify cache while in a changeset that is active", new object[0]);
			}
		}
		/// <summary>
		/// Commits as soon as the count reaches the hint, before the next write. Example with hint
		/// 3: the first three writes raise the count to 3; the fourth commits them, resets the
		/// count to 0, and then counts itself, leaving 1. Read-only instances and a hint of 0 or
		/// less skip this entirely.
		/// </summary>
		private void CommitIfNeeded()
		{
			if (!isReadOnly && settings.TransactionSizeHint > 0)
			{
				if (pendingCount >= settings.TransactionSizeHint)
				{
					this.session.CommitTransaction();
					Log("Submitting Transaction: ", 2);
					this.session.SetAutoCommit(false);
					pendingCount = 0;
				}
				pendingCount++;
			}
		}
		/// <summary>
		/// The builder binds the row's values into its insert command and exposes them as
		/// parameters; the count reported by the session is not returned.
		/// </summary>
		public void InsertRows(IResultSet resultSet)
		{
			EnsureChangeSet();
			CommitIfNeeded();
			DbCommand command = commandBuilder.GetInsertCommand(resultSet);
			ExpressionList<QueryParameter2> parameters = commandBuilder.GetResultColumns();
			this.ExecutePrepared(command, commandBuilder.GetInsertSql(), parameters);
		}
		/// <summary>
		/// Runs the builder's delete command and SQL with the row's values.
		/// </summary>
		public void UpdateRows(IResultSet resultSet)
		{
			EnsureChangeSet();
			CommitIfNeeded();
			DbCommand command = commandBuilder.GetDeleteCommand(resultSet);
			ExpressionList<QueryParameter2> parameters = commandBuilder.GetResultColumns();
			this.ExecutePrepared(command, commandBuilder.GetDeleteSql(), parameters);
		}
		/// <summary>
		/// Returns false without querying when the builder has no select command or primary keys
		/// are not enforced, so SaveResult then always inserts.
		/// </summary>
		private bool RowExists(IResultSet resultSet)
		{
			DbCommand command = commandBuilder.GetSelectCommand(resultSet);
			if (command == null || !settings.EnforcePrimaryKeys)
			{
				return false;
			}
			ExpressionList<QueryParameter2> parameters = commandBuilder.GetResultColumns();
			ExecuteReaderCommand(command, commandBuilder.GetSelectSql(), CommandBehavior.Default, parameters, 5);
			bool exists = this.session.ReadRow();
			this.session.CloseReader();
			return exists;
		}
		/// <summary>
		/// When the builder requires a select, the command is run as a reader and the result is 1
		/// if a row came back, otherwise 0. Otherwise the result is the affected-row count.
		/// </summary>
		private int UpdateRow(IResultSet resultSet)
		{
			EnsureChangeSet();
			CommitIfNeeded();
			DbCommand command = commandBuilder.GetUpdateCommand(resultSet);
			ExpressionList<QueryParameter2> parameters = commandBuilder.GetResultColumns();
			if (commandBuilder.IsSelectRequired())
			{
				ExecuteReaderCommand(command, commandBuilder.GetUpdateSql(), CommandBehavior.Default, parameters);
				bool found = this.session.ReadRow();
				this.session.CloseReader();
				return found ? 1 : 0;
			}
			return this.ExecutePrepared(command, commandBuilder.GetUpdateSql(), parameters);
		}
		public virtual string GetQueryText(SqlParser parser)
		{
			return this.session.TranslateSql(parser);
		}
		/// <summary>
		/// The statement text comes from the session's GetJoinCondition for the two tables and is
		/// run as a plain command.
		/// </summary>
		public void RenameTable(SqlTable source, SqlTable target)
		{
			this.OpenConnection();
			try
			{
				string sql = this.session.GetJoinCondition(source, target);
				ExecuteCommand(sql, null);
			}
			finally
			{
				ReleaseConnection();
			}
		}
		/// <summary>
		/// Acts as an upsert: it updates when a matching row is found and inserts otherwise, with
		/// one commit check in either case.
		/// </summary>
		public void SaveResult(IResultSet resultSet)
		{
			EnsureChangeSet();
			if (RowExists(resultSet))
			{
				UpdateRow(resultSet);
			}
			else
			{
				InsertRows(resultSet);
			}
		}
		/// <summary>
		/// Level values pass straight through to the logger.
		/// </summary>
		public void Log(string message, int level)
		{
			if (Logger != null)
			{
				Logger.SetAttribute(message, level);
			}
		}
	}
}
