/*
 * Stages rows from a result set into a temporary copy of a target table, then merges them into
 * that table over a connection of its own. ProcessStatement first deals with any temp table left
 * from an earlier run, either merging it or dropping it. Prepare then opens the connection, builds
 * the SQL clauses and creates the adapter that inserts into the temp table. AddRow is called once
 * per row: it buffers rows in a DataTable and flushes and commits them every BatchSize rows, and
 * Finish flushes the rest after the last row. CommitMerge then moves the temp rows into the
 * target, drops the temp table and releases everything through Cleanup.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Runtime.InteropServices;
using EvdeFen.Sql;

namespace Asn1Codec {
	public partial class BatchProcessor {
		/// <summary>
		/// The constructor passes this to FitToColumnLength, which fits the target name plus this
		/// suffix to the cache's maximum table name length.
		/// </summary>
		public const string TempSuffix = "_TEMP";

		// Logging strings
		public const string UnsupportedBatchMessage = "Batch Processor: Cache server or cache driver does not support batch operations. Using single statements.";
		public const string StartedTransactionMessage = "Batch Processor: Started transaction";
		public const string EndedTransactionMessage = "Batch Processor: Ended transaction";
		public const string ExecutingQueryPrefix = "Batch Processor: Executing query: ";
		public const string ExecutingMergeMessage = "Batch Processor: Executing merge from [{0}] to [{1}]";
		public const string MergeQueryPrefix = "Batch Processor: Merge query: ";
		public const string ExecutedMergeMessage = "Batch Processor: Executed merge from [{0}] to [{1}]. Transaction ended.";
		public const string MergeWithoutUpsertMessage = "Batch processor: Executing merge without upsert";
		public const string DropTableMessage = "Batch Processor: Executed query: DROP TABLE [{0}].";
		public const string DropTableFailedMessage = "Batch Processor: Failed to drop table [{0}]. Error message: [{1}].";

		/// <summary>
		/// Set false when ProcessStatement finds a leftover temp table or when CommitMerge fails.
		/// </summary>
		public bool IsOk;
		/// <summary>
		/// Computed by CheckMergeSupport in Prepare; when false, CommitMerge falls back to
		/// MergeRows.
		/// </summary>
		public bool MergeSupported;
		public bool IsPrepared;
		public bool UseTempTable;

		public string TableName;
		public string TempTableName;

		public SqlTable TargetTable;
		public SqlTable TempTable;

		/// <summary>
		/// Positions in columns of the key columns, kept parallel to KeyColumnNames. BuildClauses
		/// fills them, so CommitMerge, AddParameters and MergeRows need Prepare to have run first.
		/// </summary>
		public int[] KeyOrdinals;
		public string[] KeyColumnNames;

		public TypedList<string> ColumnNames;

		/// <summary>
		/// Both are built by BuildClauses, with parameter names made of the dialect prefix, "p" and
		/// a counter.
		/// </summary>
		string updateClause;
		string insertValuesClause;

		int timeout;

		/// <summary>
		/// Counts rows since the last Prepare. It starts the first transaction, triggers the
		/// BatchSize flushes and decides what Finish does; MergeRows also resets it.
		/// </summary>
		long rowCount;

		ConnectionBase4 logger;

		ColumnInfo[] columns;

		CacheDataAccess cache;

		ColumnMapper mapper;

		public int BatchSize;

		public DbTransaction Transaction;

		DbDataAdapter adapter;

		/// <summary>
		/// Holds rows not yet flushed. It is created on the first AddRow and cleared after each
		/// flush.
		/// </summary>
		DataTable dataTableRows;

		/// <summary>
		/// Key holds the dialect, Path the connection string, Label the parameter prefix and Mode
		/// the update batch size; Name, Source and Password hold the current insert SQL, the quoted
		/// column list and the update SQL.
		/// </summary>
		CertificateStore2.SessionState2 state;

		/// <summary>
		/// Only sets defaults and table names; no connection is opened until Prepare, which also
		/// replaces the timeout, BatchSize and Mode set here with values from the cache options.
		/// </summary>
		public BatchProcessor(CacheDataAccess cache, ColumnInfo[] columns, SqlStatement parentStatement) {
			this.IsOk = true;
			this.MergeSupported = true;
			this.IsPrepared = false;
			this.UseTempTable = false;
			KeyOrdinals = null;
			KeyColumnNames = null;
			state.Connection = null;
			state.Mode = 100;
			this.timeout = 300;
			this.rowCount = 0;
			this.BatchSize = 50000;
			this.adapter = null;

			this.cache = cache;
			this.columns = columns;

			this.TableName = parentStatement.GetTableName();
			this.TargetTable = parentStatement.GetTable();

			// Set temp table name
			this.TempTableName = ReplicateCommand.FitToColumnLength(cache.GetConnection(), cache.GetOptions().MaxTableNameLength, this.TableName, TempSuffix);
			// The temp table lives in the same catalog and schema as the target.
			this.TempTable = new SqlTable(TargetTable.GetCatalog(), TargetTable.GetSchema(), this.TempTableName, this.TempTableName);
		}

		public void ProcessStatement(SqlStatement stmt) {
			// A temp table that still exists was left by an earlier run before its merge finished.
			// Prepare(false) opens a connection and builds the key data CommitMerge needs, without
			// creating the adapter.
			if (this.cache.TableExists(TempTable)) {
				Prepare(false);
				IsOk = false;
				UseTempTable = true;
				if (this.cache.TableExists(TargetTable)) {
					// With UseDelete or Direct the leftover rows are discarded. Otherwise they are
					// merged into the target, and CommitMerge closes its connection again through
					// Cleanup.
					if (cache.GetOptions().UseDelete || cache.GetOptions().Direct) {
						DropTempTable(TempTable);
					}
					else {
						CommitMerge(true);
					}
				}
			}

			state.Statement = stmt;
			// Opens a fresh connection, recreates the temp table and builds the adapter for the
			// new statement.
			Prepare(true);
		}

		void Prepare(bool createAdapter) {
			logger = cache.Logger;
			state.Key = cache.GetConnection().GetDialect();
			state.Path = cache.GetConnection().GetConnectionString();
			state.Label = cache.GetConnection().GetParameterPrefix();
			state.Mode = cache.GetOptions().UpdateBatchSize;
			timeout = cache.GetOptions().CommandTimeout;
			// A new connection built from the cache's connection string, used for all work in this
			// class.
			state.Connection = state.Key.CreateConnection2(state.Path);
			BatchSize = cache.GetOptions().BatchSize;
			state.Connection.Open();
			MergeSupported = CheckMergeSupport();
			BuildClauses();
			// Reset so that the next AddRow begins a transaction on its first row.
			rowCount = 0;
			IsPrepared = true;

			if (createAdapter) {
				CreateTempTable(cache.GetOptions().AlterSchema);
				// The insert targets the temp table, and its values come from the parameters named
				// in BuildClauses.
				state.Name = "INSERT INTO " + cache.GetConnection().GetTableName(TempTable) + insertValuesClause;

				string providerName = state.Key.GetProviderName();
				// This provider gets its adapter from its own factory rather than from a
				// DbProviderFactories lookup.
				if (providerName == "Community.CsharpSqlite.SQLiteClient.SqliteConnection") {
					adapter = SqliteClientFactory.Instance.CreateDataAdapter();
				} else {
					adapter = DbProviderFactories.GetFactory(providerName).CreateDataAdapter();
				}

				try {
					// On a provider without batching, setting UpdateBatchSize throws; the adapter
					// then sends single statements and only a message is logged.
					adapter.UpdateBatchSize = state.Mode;
				} catch (Exception) {
					logger.LogMessage(UnsupportedBatchMessage, 1);
				}

				adapter.SelectCommand = state.Connection.CreateCommand();
				adapter.SelectCommand.CommandText = "SELECT " + state.Source + " FROM " + cache.GetConnection().GetTableName(TempTable);
				adapter.SelectCommand.CommandTimeout = timeout;
				adapter.InsertCommand = state.Connection.CreateCommand();
				adapter.InsertCommand.CommandText = state.Name;
				// None stops the adapter from copying insert results back into the DataTable rows.
				adapter.InsertCommand.UpdatedRowSource = UpdateRowSource.None;
				adapter.InsertCommand.CommandTimeout = timeout;
			}

			this.mapper = new ColumnMapper(cache, TargetTable);
		}

		/// <summary>
		/// Compares the server version of the open connection with the dialect's minimum, major
		/// part first, then minor. For example, server 11.0.2100 against 10.50 is true on the major
		/// part, while 10.0 against 10.50 compares 0 with 50 and is false. A null minimum, a
		/// missing minor part when the major parts tie, or any parse error gives false.
		/// </summary>
		bool CheckMergeSupport() {
			try {
				string requiredVersion = state.Key.GetIdentityQuery();
				if (requiredVersion == null) {
					return false;
				}

				string serverVersion = state.Connection.ServerVersion;
				string[] serverParts = serverVersion.Split('.');
				string[] requiredParts = requiredVersion.Split('.');
				int serverMajor = int.Parse(serverParts[0]);
				int requiredMajor = int.Parse(requiredParts[0]);

				if (serverMajor > requiredMajor) {
					return true;
				}
				if (serverMajor == requiredMajor) {
					return int.Parse(serverParts[1]) >= int.Parse(requiredParts[1]);
				}
				return false;
			} catch (Exception) {
				return false;
			}
		}

		/// <summary>
		/// Adds the current row of rs, then advances rs and returns whether another row exists, so
		/// the caller keeps calling while it returns true. With BatchSize 50000, rows 1 to 50000
		/// are flushed and committed on row 50000, and a new transaction begins before row 50001.
		/// </summary>
		public bool AddRow(IResultSet rs, bool first) {
			bool committed = false;
			rowCount++;

			if (rowCount == 1) {
				SetTransaction(null);
				logger.LogMessage(StartedTransactionMessage, 1);
			}

			if (dataTableRows == null) {
				logger.LogMessage(TraceMessages.FormatMessage("Batch Processor: Preparing statement: [{0}].", new object[] { state.Name }), 4);

				// Set parameter values
				mapper.LoadFromResultSet(rs);
				logger.LogMessage(TraceMessages.FormatMessage("Batch Processor: Prepared Parameters: {0}.", new object[] { mapper.GetParameterSummary() }), 4);

				object[] p = mapper.GetRowValues();

				// Parameters are created once, on the first row, in column order. Their
				// SourceColumn names let adapter.Update read each row's values from the DataTable,
				// so the first-row values set here are replaced for every row.
				AddParameters(adapter.InsertCommand, true, null, p, true);

				dataTableRows = new DataTable();

				// t.GetType() is System.Object, so each DataColumn accepts values of any type.
				object t = new object();
				for (int i = 0; i < columns.Length; i++) {
					DataColumn col = new DataColumn(columns[i].GetColumnAlias(), t.GetType());

					if (state.Key is SqliteDialect) {
						// SQLite columns get no length limit.
						col.MaxLength = -1;
					}

					dataTableRows.Columns.Add(col);
				}
			} else {
				mapper.LoadFromResultSet(rs);
			}
			// Only as many values as the DataTable has columns are added.
			dataTableRows.Rows.Add(mapper.GetRowValuesUpTo(dataTableRows.Columns.Count));

			if (rowCount % BatchSize == 0) {
				adapter.Update(dataTableRows);
				EndTransaction();

				logger.LogMessage(EndedTransactionMessage, 1);

				// Clearing the flushed rows keeps at most BatchSize rows buffered.
				dataTableRows.Rows.Clear();

				committed = true;
			}

			bool next = rs.Next();
			// A new transaction starts only if rows remain. If the last row falls on a batch
			// boundary, no transaction is left open and Finish has nothing to flush.
			if (next && committed) {
				SetTransaction(null);
				logger.LogMessage(StartedTransactionMessage, 1);
			}

			if (!next) {
				Finish();
			}

			return next;
		}

		public void DropTempTable(SqlTable table) {
			DropTable(table, true);
		}

		/// <summary>
		/// When log is true, a failed DROP is logged and rethrown. When it is false, the error is
		/// swallowed and the message below is written either way.
		/// </summary>
		public void DropTable(SqlTable table, bool log) {
			try {
				ExecuteUpdate("DROP TABLE " + cache.GetConnection().GetTableName(table));
			} catch (Exception e1) {
				if (log) {
					logger.LogMessage(string.Format(DropTableFailedMessage, table.GetName(), e1.Message), 1);
					throw;
				}
			}
			logger.LogMessage(string.Format(DropTableMessage, table.GetName()), 1);
		}

		/// <summary>
		/// Releases the buffer, transaction, adapter and connection, setting each field to null so
		/// that later calls skip them. A pending transaction is disposed without an explicit commit
		/// or rollback.
		/// </summary>
		public void Cleanup() {
			if (dataTableRows != null) {
				try {
					dataTableRows.Dispose();
				} catch (Exception) { }

				dataTableRows = null;
			}

			if (this.Transaction != null) {
				this.Transaction.Dispose();
				this.Transaction = null;
			}

			if (adapter != null) {
				adapter.Dispose();
				adapter = null;
			}

			if (state.Connection != null) {
				try {
					if (state.Connection.State != ConnectionState.Closed) {
						state.Connection.Close();
					}
				} catch (Exception) { }

				state.Connection.Dispose();
				state.Connection = null;
			}
		}

		void CreateTempTable(bool alterSchema) {
			TextBuilder sql = new TextBuilder();
			string targetName = cache.GetConnection().GetTableName(TargetTable);
			string tempName = cache.GetConnection().GetTableName(TempTable);

			if (cache.TableExists(TempTable)) {
				DropTempTable(TempTable);
			}

			// When the target exists and the dialect isn't SQLite, the temp table copies the
			// target's structure, and WHERE 1=0 or LIKE copies the columns without any rows.
			// Otherwise the cache builds the temp table from columns.
			if (!(state.Key is SqliteDialect) && cache.TableExists(TargetTable)) {
				if (state.Key is MySqlDialect) {
					try {
						// MySQL rewrites the target's SHOW CREATE TABLE text. On any error it logs
						// the error and falls back to a CREATE ... SELECT with no rows.
						sql.Append(GetCreateTableSql(state.Connection, targetName, tempName));
					} catch (Exception e) {
						logger.LogMessage(TraceMessages.FormatMessage("Error: {0}", new object[] { e.Message }), 1);
						sql.Append("CREATE TABLE ").Append(tempName).Append(" SELECT * FROM ").Append(targetName).Append(" WHERE 1=0");
					}
				} else if (state.Key is SqlServerDialect2 || state.Key is AccessOleDbDialect) {
					sql.Append("SELECT * INTO ").Append(tempName).Append(" FROM ").Append(targetName).Append(" WHERE 1=0");
				} else if (state.Key is PostgresDialect) {
					sql.Append("CREATE TABLE ").Append(tempName).Append(" ( LIKE ").Append(targetName).Append(")");
				} else {
					sql.Append("CREATE TABLE ").Append(tempName).Append(" AS SELECT * FROM ").Append(targetName).Append(" WHERE 1=0");
				}

				ExecuteUpdate(sql.ToString());
				logger.LogMessage(TraceMessages.FormatMessage("Executed query: [{0}].", new object[] { sql.ToString() }), 3);
			} else {
				cache.SyncSchema(TempTable, state.Statement, columns, alterSchema);
			}
		}

		public void CommitMerge(bool force) {
			// KeyOrdinals comes from BuildClauses, so Prepare must have run first.
			bool noKeys = KeyOrdinals.Length == 0;

			// force lets a recovered temp table be merged even though rowCount is 0 after
			// Prepare(false).
			if (force || rowCount > 0) {
				this.Transaction = state.Connection.BeginTransaction();
				try {
					string targetName = cache.GetConnection().GetTableName(TargetTable);
					string tempName = cache.GetConnection().GetTableName(TempTable);

					if (noKeys) {
						// With no key columns, every temp row is appended. SELECT * relies on the
						// temp table's columns matching the target's order.
						string sql = "INSERT INTO " + targetName + " SELECT * FROM " + tempName;
						logger.LogMessage(ExecutingQueryPrefix + sql, 1);
						ExecuteUpdate(sql);
					} else {
						logger.LogMessage(string.Format(ExecutingMergeMessage, TempTableName, TableName), 1);

						string mergeQuery = state.Key.BuildIndexStatement(targetName, tempName, ColumnNames, KeyOrdinals);
						// An empty merge statement from the dialect, or a server below the
						// required version, switches to row-by-row insert and update.
						if (string.IsNullOrEmpty(mergeQuery) || !MergeSupported) {
							MergeRows();
						} else {
							logger.LogMessage(MergeQueryPrefix + mergeQuery, 1);
							ExecuteUpdate(mergeQuery);
						}
					}
				} catch (Exception) {
					// The temp table is kept on failure, so a later ProcessStatement finds it and
					// tries the merge again.
					IsOk = false;
					this.Cleanup();
					throw;
				}

				EndTransaction();
				logger.LogMessage(string.Format(ExecutedMergeMessage, TempTableName, TableName), 1);
			}

			// Runs even when nothing was merged, so the temp table is always dropped here.
			DropTempTable(TempTable);
			this.Cleanup();
		}

		void Finish() {
			// No rows added to batch processor
			if (rowCount == 0) {
				DropTempTable(TempTable);
				this.Cleanup();
				cache.ConfigOverride = null;
			} else {
				// A remainder exists only when the count isn't a multiple of BatchSize. For
				// example, 120000 rows with a BatchSize of 50000 leave 20000 rows to flush here.
				if (rowCount % BatchSize != 0) {
					adapter.Update(dataTableRows);
					EndTransaction();

					logger.LogMessage(EndedTransactionMessage, 1);
				}

				// Only the adapter and its commands are released here; the connection stays open
				// for CommitMerge.
				if (adapter != null) {
					if (adapter.SelectCommand != null) {
						adapter.SelectCommand.Dispose();
					}
					if (adapter.InsertCommand != null) {
						adapter.InsertCommand.Dispose();
					}

					adapter.Dispose();
				}
			}
		}

		/// <summary>
		/// Inserts bind every column in order. Updates bind non-key columns first, then key values,
		/// to match updateClause. With A as the key and columns A, B, C, the update is SET
		/// B=p0,C=p1 WHERE A=p2, bound to values[1], values[2] and keyValues[0].
		/// </summary>
		void AddParameters(DbCommand command, bool insert, object[] keyValues, object[] values, bool setValues) {
			int index = 0;

			for (int i = 0; i < ColumnNames.GetCount(); i++) {
				bool isKey = false;
				if (!insert) {
					foreach (int ordinal in KeyOrdinals) {
						if (i == ordinal) {
							isKey = true;
						}
					}
				}
				if (!isKey) {
					AddParameter(command, index++, values[i], setValues);
				}
			}

			if (!insert) {
				for (int i = 0; i < KeyOrdinals.Length; i++) {
					AddParameter(command, index++, keyValues[i], setValues);
				}
			}
		}

		void AddParameter(DbCommand command, int index, object value, bool setValue) {
			DbParameter p = command.CreateParameter();
			// The name must match the ones BuildClauses wrote into the SQL.
			p.ParameterName = state.Label + "p" + index;

			if (setValue) {
				p.Value = value;
			}

			// SourceColumn is taken by parameter position from ColumnNames.
			if (index < ColumnNames.GetCount()) {
				p.SourceColumn = ColumnNames.Get(index);
				QueryConnection.ApplyDateParameter(state.Key, p);
				command.Parameters.Add(p);
			}
		}

		void BuildClauses() {
			ColumnNames = new TypedList<string>();
			TextBuilder columnList = new TextBuilder();
			TextBuilder valueList = new TextBuilder();
			TextBuilder setList = new TextBuilder();
			int count = columns.Length;
			TypedList<int> keyIndexes = new TypedList<int>();
			TypedList<string> keyNames = new TypedList<string>();
			int param = 0;

			for (int i = 0; i < count; i++) {
				string colName = columns[i].GetColumnAlias();
				ColumnNames.Add(colName);

				if (columnList.Length > 0) {
					columnList.Append(",");
				}
				columnList.Append(state.Key.QuoteValue(colName));

				if (valueList.Length > 0) {
					valueList.Append(",");
				}
				valueList.Append(state.Label + "p" + i);

				if (columns[i].GetIsKey()) {
					keyNames.Add(colName);
					keyIndexes.Add(i);
				} else {
					if (setList.Length > 0) {
						setList.Append(",");
					}
					// The SET list uses its own counter, param, so its numbers skip the key
					// columns.
					setList.Append(state.Key.QuoteValue(colName)).Append("=").Append(state.Label + "p" + param++);
				}
			}

			TextBuilder whereList = new TextBuilder();
			KeyOrdinals = new int[keyIndexes.GetCount()];
			KeyColumnNames = new string[keyNames.GetCount()];
			for (int i = 0; i < keyNames.GetCount(); i++) {
				if (whereList.Length > 0) {
					whereList.Append(" AND ");
				}
				// Key parameters continue the same counter after the SET parameters.
				whereList.Append(state.Key.QuoteValue(keyNames.Get(i))).Append("=").Append(state.Label + "p" + param++);
				KeyOrdinals[i] = keyIndexes.Get(i);
				KeyColumnNames[i] = keyNames.Get(i);
			}

			state.Source = columnList.ToString();
			updateClause = string.Concat(" SET ", setList.ToString(), " WHERE ", whereList.ToString());
			insertValuesClause = "(" + columnList.ToString() + ") VALUES (" + valueList.ToString() + ")";
		}

		/// <summary>
		/// Runs on the class connection within the current Transaction; when there is none, the
		/// statement runs outside any transaction.
		/// </summary>
		void ExecuteUpdate(string sql) {
			DbCommand st = state.Connection.CreateCommand();
			st.CommandText = sql;
			st.Transaction = this.Transaction;
			st.CommandTimeout = timeout;
			st.ExecuteNonQuery();
		}

		/// <summary>
		/// Rolls back and releases any open transaction, ignoring errors.
		/// </summary>
		public void ReleaseTransaction() {
			try {
				if (this.Transaction != null) {
					this.Transaction.Rollback();
					this.Transaction.Dispose();
					this.Transaction = null;
				}
			} catch (Exception) { }
		}

		/// <summary>
		/// Fallback merge: each temp row whose key is not in the target is inserted, and each row
		/// whose key is there is updated when an update statement exists. All of this runs inside
		/// CommitMerge's transaction.
		/// </summary>
		void MergeRows() {
			DbConnection con = null;
			IDataReader rs = null;
			rowCount = 0;

			try {
				logger.LogMessage(MergeWithoutUpsertMessage, 1);

				string targetName = cache.GetConnection().GetTableName(TargetTable);
				state.Name = "INSERT INTO " + targetName + insertValuesClause;
				// Null when every column is a key, since there is nothing to SET; matching rows
				// are then skipped.
				state.Password = KeyOrdinals.Length == ColumnNames.GetCount() ? null : "UPDATE " + targetName + updateClause;

				TypedHashtable<string, string> existingKeys = LoadExistingKeys();
				string grabRowset = "SELECT " + state.Source + " FROM " + cache.GetConnection().GetTableName(TempTable);

				// Temp rows are read over a separate connection, so the reader stays open while
				// inserts and updates run on the class connection.
				con = state.Key.CreateConnection2(state.Path);
				con.Open();

				DbCommand selectCommand = con.CreateCommand();
				selectCommand.CommandText = grabRowset;
				selectCommand.CommandTimeout = timeout;

				DbCommand command = null;
				rs = selectCommand.ExecuteReader();

				DbCommand insertCommand = state.Connection.CreateCommand();
				insertCommand.CommandText = state.Name;
				insertCommand.UpdatedRowSource = UpdateRowSource.None;
				insertCommand.Transaction = this.Transaction;
				insertCommand.CommandTimeout = timeout;

				DbCommand updateCommand = null;
				if (state.Password != null) {
					updateCommand = state.Connection.CreateCommand();
					updateCommand.CommandText = state.Password;
					updateCommand.UpdatedRowSource = UpdateRowSource.None;
					updateCommand.Transaction = this.Transaction;
					updateCommand.CommandTimeout = timeout;
				}

				while (rs.Read()) {
					// A key is its column values, each prefixed by its length, matching
					// LoadExistingKeys. Different key tuples therefore give different strings.
					TextBuilder key = new TextBuilder();
					object[] keyValues = new object[KeyOrdinals.Length];
					for (int i = 0; i < KeyOrdinals.Length; i++) {
						string part = Convert.ToString(rs[KeyOrdinals[i]]);
						key.Append(part.Length.ToString()).Append(":").Append(part);
						keyValues[i] = rs[KeyOrdinals[i]];
					}

					bool isNew = !existingKeys.ContainsKey(key.ToString());
					// Rows that are new are inserted. Rows that already exist are updated, or
					// skipped when no update statement exists.
					if (isNew || state.Password != null) {
						mapper.LoadFromReader(rs);
						logger.LogMessage(TraceMessages.FormatMessage("Batch Processor: Prepared Parameters: {0}.", new object[] { mapper.GetParameterSummary() }), 4);

						object[] values = mapper.GetRowValues();
						command = isNew ? insertCommand : updateCommand;
						command.Parameters.Clear();
						AddParameters(command, isNew, keyValues, values, true);
						command.ExecuteNonQuery();
					}
				}

				insertCommand.Dispose();
				if (updateCommand != null) {
					updateCommand.Dispose();
				}
				selectCommand.Dispose();
			} finally {
				if (rs != null) {
					try {
						rs.Close();
					} catch (Exception) { }
				}
				if (con != null) {
					con.Close();
				}
			}
		}

		/// <summary>
		/// Reads every key tuple of the target into a hash used as a set, encoded the same way as
		/// in MergeRows.
		/// </summary>
		TypedHashtable<string, string> LoadExistingKeys() {
			IDataReader rs = null;
			TypedHashtable<string, string> hash = new TypedHashtable<string, string>();
			DbCommand statement = null;

			try {
				TextBuilder cols = new TextBuilder();
				for (int i = 0; i < KeyColumnNames.Length; i++) {
					if (cols.Length > 0) {
						cols.Append(",");
					}
					cols.Append(state.Key.QuoteValue(KeyColumnNames[i]));
				}

				string grabInitialRowset = string.Concat("SELECT ", cols.ToString(), " FROM ", cache.GetConnection().GetTableName(TargetTable));

				statement = state.Connection.CreateCommand();
				statement.CommandText = grabInitialRowset;
				statement.Transaction = this.Transaction;
				statement.CommandTimeout = timeout;

				rs = statement.ExecuteReader();
				while (rs.Read()) {
					TextBuilder key = new TextBuilder();
					for (int i = 0; i < KeyOrdinals.Length; i++) {
						// rs[i] works here because only key columns are selected, in
						// KeyColumnNames order, which is parallel to KeyOrdinals.
						string part = Convert.ToString(rs[i]);
						key.Append(part.Length.ToString()).Append(":").Append(part);
					}
					hash.Put(key.ToString(), "");
				}
			} finally {
				if (rs != null) {
					try {
						rs.Close();
					} catch (Exception) { }
				}
				try {
					if (statement != null) {
						statement.Dispose();
					}
				} catch (Exception) { }
			}

			return hash;
		}

		/// <summary>
		/// Returns MySQL's CREATE TABLE text for sourceTable with the table name replaced by
		/// targetTable.
		/// </summary>
		static string GetCreateTableSql(DbConnection connection, string sourceTable, string targetTable) {
			IDataReader rs = null;
			DbCommand statement = null;
			string createSql = null;

			try {
				string sql = "SHOW CREATE TABLE " + sourceTable;
				statement = connection.CreateCommand();
				statement.CommandText = sql;
				rs = statement.ExecuteReader();
				if (rs.Read()) {
					// Column 1 of SHOW CREATE TABLE holds the statement; column 0 holds the table
					// name.
					createSql = rs.GetString(1);
				}
				if (createSql == null) {
					// CreateTempTable catches this and falls back to CREATE ... SELECT.
					throw ErrorFactory2.Create("BatchProcessor", "The CREATE TABLE '{0}' query is not found for MySQL cache Db.", new object[] { sourceTable });
				}
			} finally {
				if (rs != null) {
					try {
						rs.Close();
					} catch (Exception) { }
				}
			}

			if (createSql != null) {
				SqlTokenizer tokenizer = new SqlTokenizer(createSql);
				SqlToken token = tokenizer.NextToken();
				if (string.Equals(token.Value, "CREATE", StringComparison.OrdinalIgnoreCase)) {
					token = tokenizer.NextToken();
					if (string.Equals(token.Value, "TABLE", StringComparison.OrdinalIgnoreCase)) {
						// Skips the original name token and splices in the new name. For example,
						// CREATE TABLE `t` (`id` int) becomes CREATE TABLE <targetTable> (`id`
						// int).
						tokenizer.NextToken();
						createSql = "CREATE TABLE " + targetTable + " " + ByteConverter.SubstringFrom(createSql, tokenizer.CurrentPosition());
					}
				}
			}

			return createSql;
		}

		/// <summary>
		/// With null, a new transaction is begun on the class connection. The adapter must already
		/// exist, as built by Prepare(true).
		/// </summary>
		public void SetTransaction(DbTransaction txn) {
			this.Transaction = txn;
			if (this.Transaction == null) {
				this.Transaction = state.Connection.BeginTransaction();
			}

			// Set the transaction on both the select and insert commands
			adapter.InsertCommand.Transaction = this.Transaction;
			adapter.SelectCommand.Transaction = this.Transaction;
		}

		/// <summary>
		/// Requires an open Transaction; it is committed, disposed and cleared.
		/// </summary>
		public void EndTransaction() {
			this.Transaction.Commit();
			this.Transaction.Dispose();
			this.Transaction = null;
		}
	}
}
