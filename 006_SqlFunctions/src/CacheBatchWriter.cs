using System;
using System.Data.SqlTypes;
using System.Data;
using System.Data.Common;
using System.Xml;

using EvdeFen.Sql;


namespace SqlFunctions
{
	/// <summary>
	/// Streams result rows into a temporary table through a DbDataAdapter, committing every
	/// commitInterval rows, then merges that table into the target table by upsert or by per-row
	/// inserts and updates.
	/// </summary>
	internal class CacheBatchWriter
	{
		#region PRV_MEMBER

		private string updateClause;
		private string valuesClause;
		private string insertSql;
		private string updateSql;
		private string columnList;
		private string parameterPrefix;
		private string connectionString;

		private ProviderBase provider;
		private IAttributeSetter logger;
		private EvdeFen.Sql.ColumnInfo[] columns;
		private CacheDataAccess dataAccess;
		private EvdeFen.Sql.SqlStatement statement;
		private ResultColumnBinder binder;

		private System.Data.DataTable dataTable;

		private DbConnection connection = null;

		private int batchSize = 100;
		private int commandTimeout = 300;
		private long rowCount = 0;

		private System.Data.Common.DbDataAdapter adapter = null;

		#endregion PRV_MEMBER

		#region PUB_MEMBER

		public string TableName;
		public string TempTableName;

		public EvdeFen.Sql.SqlTable SourceTable; //original target table
		public EvdeFen.Sql.SqlTable TempTable; //temporary table

		public ExpressionList<string> ColumnAliases;

		public DbTransaction transaction;

		public bool batchEnabled = true;

		public bool supportsUpsert = true;
		public bool isStarted = false;
		public bool requiresMerge = false;

		/// <summary>
		/// Indexes of key column ordinal. PK or UK
		/// </summary>
		public int[] keyColumnIndexes = null;

		/// <summary>
		/// Names of key column.
		/// </summary>
		public string[] keyColumnNames = null;

		/// <summary>
		/// Number of rows buffered in the DataTable before each adapter update and commit; replaced
		/// from settings in Initialize.
		/// </summary>
		public int commitInterval = 50000;  // Query 한번에  몇건씩 처리할 Record 건수 

		#endregion PUB_MEMBER


		#region CTOR

		public CacheBatchWriter(CacheDataAccess conn, EvdeFen.Sql.ColumnInfo[] columns, EvdeFen.Sql.SqlStatement stmt)
		{
			this.dataAccess = conn;
			this.columns = columns;
			this.TableName = stmt.GetTableName();
			this.SourceTable = stmt.GetTable();
			this.TempTableName = KeyTruncator.TruncateKey(this.dataAccess.GetDriver(), this.dataAccess.GetSettings().ColumnNameMaxSize, this.TableName, "_TEMP");
			this.TempTable = new SqlTable(this.SourceTable.GetCatalog(), this.SourceTable.GetSchema(), this.TempTableName, this.TempTableName);
		}
		#endregion


		#region PUB_METHOD

		public void StartBatch(EvdeFen.Sql.SqlStatement stmt)
		{
			// A leftover temporary table from an earlier run is dropped or merged into the target
			// before a new one is built.
			if (this.dataAccess.TableExists(this.TempTable))
			{
				// This first Initialize builds no adapter, so the merge only needs the connection
				// and the statements.
				this.Initialize(false);
				this.batchEnabled = false;
				this.requiresMerge = true;

				if (this.dataAccess.TableExists(this.SourceTable))
				{
					if (this.dataAccess.GetSettings().DropExisting || this.dataAccess.GetSettings().WithTruncate)
					{
						this.DropTempTable(this.TempTable);
					}
					else
					{
						// MergeToTarget also drops the temporary table and releases this
						// connection, which is why Initialize runs again below.
						this.MergeToTarget(true);
					}
				}
			}

			this.Initialize(true);

			this.statement = stmt;
		}

		private void Initialize(bool createAdapter)
		{
			this.logger = this.dataAccess.Logger;
			this.provider = this.dataAccess.GetDriver().GetProvider();
			this.connectionString = this.dataAccess.GetDriver().GetConnectionString();
			this.parameterPrefix = this.dataAccess.GetDriver().GetParameterPrefix();
			this.batchSize = this.dataAccess.GetSettings().BatchSize;
			this.commandTimeout = this.dataAccess.GetSettings().CommandTimeout;

			this.connection = this.provider.CreateConnection2(this.connectionString);

			this.commitInterval = this.dataAccess.GetSettings().TransactionSize;
			this.connection.Open();
			
			// Must run after the connection opens because it reads the server version from it.
			this.supportsUpsert = this.IsServerVersionSupported();
			this.BuildStatements();

			rowCount = 0;

			this.isStarted = true;

			if (createAdapter)
			{
				// The insert statement is built only after the temporary table is made, since it
				// targets that table.
				this.CreateTempTable(this.dataAccess.GetSettings().AlterSchema);
				this.insertSql = "INSERT INTO " + this.dataAccess.GetDriver().GetTableReference(this.TempTable) + this.valuesClause;

				string providerName = this.provider.GetDefaultConnectionString();
				if (providerName == "Community.CsharpSqlite.SQLiteClient.SqliteConnection")
					this.adapter = ProviderHolder.E.CreateDataAdapter();
				else
					this.adapter = DbProviderFactories.GetFactory(providerName).CreateDataAdapter();

				try
				{
					// Some providers reject UpdateBatchSize; the adapter then sends one statement
					// per row.
					this.adapter.UpdateBatchSize = this.batchSize;
				}
				catch (Exception)
				{
					this.logger.SetAttribute("Batch Processor: Cache server or cache driver does not support batch operations. Using single statements.", 1);
				}

				this.adapter.SelectCommand = this.connection.CreateCommand();
				this.adapter.SelectCommand.CommandText = "SELECT " + this.columnList + " FROM " + this.dataAccess.GetDriver().GetTableReference(this.TempTable);
				this.adapter.SelectCommand.CommandTimeout = this.commandTimeout;

				this.adapter.InsertCommand = this.connection.CreateCommand();
				this.adapter.InsertCommand.CommandText = this.insertSql;
				// No data is read back into the DataTable after each insert.
				this.adapter.InsertCommand.UpdatedRowSource = UpdateRowSource.None;
				this.adapter.InsertCommand.CommandTimeout = this.commandTimeout;
			}

			this.binder = new ResultColumnBinder(this.dataAccess, this.SourceTable);
		}

		/// <summary>
		/// True when the cache server version is at least the required major.minor, e.g. server 5.7
		/// against 5.6 passes and 5.5 fails; any parse error counts as unsupported.
		/// </summary>
		private bool IsServerVersionSupported()
		{
			try
			{
				string srcVersion = this.provider.GetSchemaName();
				if (srcVersion == null)
					return false;

				string tgtVersion;
				tgtVersion = this.connection.ServerVersion;
				string[] aVtgt = Utilities.SplitString(tgtVersion, true, ".");
				string[] aVsrc = Utilities.SplitString(srcVersion, true, ".");

				int tgtver1 = Utilities.ParseIntStrict(aVtgt[0]);
				int srcver1 = Utilities.ParseIntStrict(aVsrc[0]);

				if (tgtver1 > srcver1)
					return true;
				else if(srcver1 == tgtver1)
				{					
					int tgtver2 = Utilities.ParseIntStrict(aVtgt[1]);
					int srcver2 = Utilities.ParseIntStrict(aVsrc[1]);
					return (tgtver2 >= srcver2);
				}
				else
					return false;
			}
			catch (Exception)
			{
				return false;
			}
		}

		public bool ProcessRow(EvdeFen.Sql.IResultSet reader, bool recordLoad)
		{
			bool boo = false;

			rowCount++;

			// The first row opens the transaction that the adapter's commands join.
			if( rowCount == 1 )
			{
				SetTransaction(null);
				this.logger.SetAttribute("Batch Processor: Started transaction", 1);
			}

			// The first row also binds the insert parameters and builds the DataTable schema;
			// later rows only rebind the reader.
			if (this.dataTable == null)
			{
				this.logger.SetAttribute(MessageCatalog.Format("Batch Processor: Preparing statement: [{0}].", new object[] { this.insertSql }), 4);
				this.binder.BindResultSet(reader);
				this.logger.SetAttribute(MessageCatalog.Format("Batch Processor: Prepared Parameters: {0}.", new object[] { this.binder.GetParameterText() }), 4);

				Object[] insertValues = this.binder.GetAllValues();
				
				this.AddParameters(this.adapter.InsertCommand, true, null, insertValues, true);

				this.dataTable = new System.Data.DataTable();

				Object obj = new Object();
				for (int i = 0; i < this.columns.Length; i++)
				{
					// Every column is typed as Object so values of any type can be stored without
					// conversion.
					System.Data.DataColumn dc = new System.Data.DataColumn(this.columns[i].GetColumnAlias(), obj.GetType());
					if (this.provider is SqliteDialect)
						dc.MaxLength = -1;

					this.dataTable.Columns.Add(dc);
				}
			}
			else
			{
				this.binder.BindResultSet(reader);
			}

			this.dataTable.Rows.Add(this.binder.GetValues(this.dataTable.Columns.Count));  // reader record into  DataRow
			
			// With an interval of 50000, rows 50000, 100000 and so on flush the buffer and commit;
			// a zero interval would make this throw DivideByZeroException.
			if (rowCount % this.commitInterval == 0) // commit하고 bulk copy 
			{
				this.adapter.Update(this.dataTable);
				this.CommitTransaction();
				this.logger.SetAttribute("Batch Processor: Ended transaction", 1);
				this.dataTable.Rows.Clear();
				boo = true;
			}
		
			bool r = reader.Next();

			// A new transaction opens only if another row follows a commit, so none is left open
			// at the end.
			if (r && boo)
			{
				this.SetTransaction(null);
				this.logger.SetAttribute("Batch Processor: Started transaction", 1);
			}

			// FinishBatch runs once, when the reader reports no more rows.
			if (!r)
			{
				this.FinishBatch();
			}

			return r;
		}

		public void DropTempTable(EvdeFen.Sql.SqlTable table)
		{
			this.DropTable(table, true);
		}

		public void DropTable(EvdeFen.Sql.SqlTable table, bool throwOnError)
		{
			try
			{
				this.ExecuteSql("DROP TABLE " + this.dataAccess.GetDriver().GetTableReference(table));
			}
			catch (Exception ex)
			{
				// When throwOnError is false the failure is ignored, and the drop is still logged
				// as executed.
				if (throwOnError)
				{
					this.logger.SetAttribute(Utilities.FormatWith("Batch Processor: Failed to drop table [{0}]. Error message: [{1}].", new string[] { table.GetName(), Utilities.GetMessage(ex) }), 1);
					throw ex;
				}
			}
			this.logger.SetAttribute(Utilities.FormatWith("Batch Processor: Executed query: DROP TABLE [{0}].", new string[] { table.GetName() }), 1);
		}
		
		/**
		* Close all connection
		*/
		public void ReleaseResources()
		{
			System.Exception c;

			// Disposal runs in dependency order: rows, transaction, adapter, then connection;
			// exceptions from disposal and close are caught and not rethrown.
			if (this.dataTable != null)
			{
				try
				{
					this.dataTable.Dispose();
				}
				catch (Exception ex)
				{
					c = ex;
				}
				
				this.dataTable = null;
			}
			if (this.transaction != null)
			{
				this.transaction.Dispose();
				this.transaction = null;
			}
			if (this.adapter != null)
			{
				this.adapter.Dispose();
				this.adapter = null;
			}
			if (this.connection != null)
			{
				try
				{
					if (this.connection.State != ConnectionState.Closed)
						this.connection.Close();
				}
				catch (Exception ex)
				{
					c = ex;
				}
	
				this.connection.Dispose();
				this.connection = null;
			}
		}
		#endregion PUB_METHOD

		#region PRV_METHOD

		private void CreateTempTable(bool c)
		{
			TextBuilder csql = new TextBuilder();
			string originalName = this.dataAccess.GetDriver().GetTableReference(this.SourceTable);
			string guid = this.dataAccess.GetDriver().GetTableReference(this.TempTable);
			// temporary 테이블은 매번 새로 생성한다.

			if (this.dataAccess.TableExists(this.TempTable))
				this.DropTempTable(this.TempTable);

			// When the target exists its structure is copied with each dialect's own syntax;
			// otherwise the table is built from the column list.
			if (!(this.provider is SqliteDialect) && this.dataAccess.TableExists(this.SourceTable))
			{
				if (this.provider is MySqlDialect2)
				{
					try
					{
						csql.TO(BuildCreateTableSql(this.connection, originalName, guid));
					}
					catch (Exception ex)
					{
						this.logger.SetAttribute(MessageCatalog.Format("Error: {0}", new object[] { ex.Message }), 1);
						// Falls back to CREATE TABLE ... SELECT with a false WHERE, which copies
						// the columns but not the keys or indexes.
						csql.TO("CREATE TABLE ").TO(guid).TO(" SELECT * FROM ").TO(originalName).TO(" WHERE 1=0");
					}
				}
				else if (this.provider is SqlServerDialect2 || this.provider is OleDbDialect)
				{
					csql.TO("SELECT * INTO ").TO(guid).TO(" FROM ").TO(originalName).TO(" WHERE 1=0");
				}
				else if (this.provider is PostgresDialect)
				{
					csql.TO("CREATE TABLE ").TO(guid).TO(" ( LIKE ").TO(originalName).TO(")");
				}
				else
				{
					csql.TO("CREATE TABLE ").TO(guid).TO(" AS SELECT * FROM ").TO(originalName).TO(" WHERE 1=0");
				}
				
				this.ExecuteSql(csql.ToString());

				this.logger.SetAttribute(MessageCatalog.Format("Executed query: [{0}].", new object[] { csql.ToString() }), 3);
			}
			else
			{
				this.dataAccess.SyncTable(this.TempTable, this.statement, this.columns, c);
			}
		}

		/// <summary>
		/// Merges the temporary table into the target table.
		/// </summary>
		public void MergeToTarget(bool doInTran)
		{
			// With no key columns every row is appended, since there is nothing to match existing
			// rows against.
			bool insertOnly = this.keyColumnIndexes.Length == 0;

			// Nothing is merged when no rows were loaded, unless the caller asks for it, as the
			// leftover-table case in StartBatch does.
			if (doInTran || this.rowCount > 0)
			{
				this.transaction = this.connection.BeginTransaction();

				try
				{
					/** If key columns are not defined then execute insert.
					  */
					string originalName = this.dataAccess.GetDriver().GetTableReference(this.SourceTable);
					string tempName = this.dataAccess.GetDriver().GetTableReference(this.TempTable);

					if (insertOnly)
					{
						String strInsert = "INSERT INTO " + originalName + " SELECT * FROM " + tempName;

						this.logger.SetAttribute("Batch Processor: Executing query: " + strInsert, 1);
						this.ExecuteSql(strInsert);
					}
					else
					{
						this.logger.SetAttribute(Utilities.FormatWith("Batch Processor: Executing merge from [{0}] to [{1}]", new string[] { this.TempTableName, this.TableName }), 1);
						string sql = this.provider.BuildIndexSql(originalName, tempName, this.ColumnAliases, this.keyColumnIndexes);

						// An empty upsert statement or an older server falls back to row-by-row
						// inserts and updates.
						if (Utilities.IsNullOrEmpty(sql) || !this.supportsUpsert)
						{
							this.MergeWithoutUpsert();
						}
						else
						{
							this.logger.SetAttribute("Batch Processor: Merge query: " + sql, 1);
							this.ExecuteSql(sql);
						}
					}
				}
				catch (Exception ex)
				{
					// On failure the connection is released, so the transaction goes with it.
					this.batchEnabled = false;
					this.ReleaseResources();
					throw ex;
				}

				this.CommitTransaction();
				this.logger.SetAttribute(Utilities.FormatWith("Batch Processor: Executed merge from [{0}] to [{1}]. Transaction ended.", new string[] { this.TempTableName, this.TableName }), 1);
			}

			// The temporary table is dropped only after a successful merge commits; it stays
			// behind when the merge throws.
			this.DropTempTable(this.TempTable);


			this.ReleaseResources();
		}

		private void FinishBatch()
		{
			// With no rows loaded the temporary table is dropped at once and the context is
			// cleared.
			if (this.rowCount == 0) // 인서트할 레코드가 없으면 
			{
				this.DropTempTable(this.TempTable);
				this.ReleaseResources();
				this.dataAccess.Context = null;
			}
			else
			{
				// Flushes the rows left over after the last full interval, e.g. 120000 rows with
				// an interval of 50000 leave 20000 here.
				if (rowCount % this.commitInterval != 0) // 단위 미처리분이 있으면 마지막 batch처리...
				{
					this.adapter.Update(this.dataTable);
					this.CommitTransaction();
					this.logger.SetAttribute("Batch Processor: Ended transaction", 1);
				}

				if (this.adapter != null)
				{
					if (this.adapter.SelectCommand != null)
					{
						this.adapter.SelectCommand.Dispose();
					}
					if (this.adapter.InsertCommand != null)
					{
						this.adapter.InsertCommand.Dispose();
					}

					this.adapter.Dispose();
				}
			}
		}

		/// <summary>
		/// Adds the parameters of an insert or update statement.
		/// </summary>
		/// <param name="cmd">An DbCommand object.</param>
		/// <param name="applyTgtColumn">Does it apply the target columns.</param>
		/// <param name="tgtParameters">Key values.</param>
		/// <param name="srcParameters">Parameter values.</param>
		/// <param name="insertAll">Does it set the parameter values.</param>
		private void AddParameters(System.Data.Common.DbCommand cmd, bool applyTgtColumn, Object[] tgtParameters, Object[] srcParameters, bool insertAll)
		{
			int paramRowCount = 0;
			// Key columns are skipped for an update so that their values are bound last, to the
			// WHERE placeholders.
			for (int i = 0; i < this.ColumnAliases.GetCount(); i++)
			{
				//Skip for constant
				bool isConst = false;
				if (!applyTgtColumn)
				{
					for (int j = 0; j < this.keyColumnIndexes.Length; j++)
					{
						if (i == keyColumnIndexes[j])
							isConst = true;
					}
				}
				if (!isConst)
					this.AddParameter(cmd, paramRowCount++, srcParameters[i], insertAll);
			}

			// Key values come after the SET values, matching the parameter numbering that
			// BuildStatements gives the WHERE clause.
			if (!applyTgtColumn)
			{
				for (int i = 0; i < this.keyColumnIndexes.Length; i++)
				{
					this.AddParameter(cmd, paramRowCount++, tgtParameters[i], insertAll);
				}
			}
		}

		/// <summary>
		/// Adds a DbParameter with null value into the SourceColumn and adds to the DbCommand.
		/// </summary>
		/// <param name="cmd">A DbCommand object.</param>
		/// <param name="i">The index to add a parameter.</param>
		private void AddParameter(System.Data.Common.DbCommand cmd, int i, Object value, bool insertAll)
		{
			System.Data.Common.DbParameter paramValue = cmd.CreateParameter();
			paramValue.ParameterName = this.parameterPrefix + "p" + i;

			if (insertAll)
				paramValue.Value = value;

			// Only the first ColumnAliases.GetCount() positions get a SourceColumn and are added
			// to the command; a parameter past that count is dropped, so WHERE placeholders
			// numbered beyond the column count are never bound.
			if (i < this.ColumnAliases.GetCount())
			{
				paramValue.SourceColumn = this.ColumnAliases.GetAt(i);
				DbSession.FixParameterType(this.provider, paramValue);

				cmd.Parameters.Add(paramValue);
			}
		}

		/// <summary>
		/// Makes a insert and update sql statement for the UPSERT.
		/// </summary>
		private void BuildStatements()
		{
			this.ColumnAliases = new ExpressionList<string>();

			TextBuilder tgtCols  = new TextBuilder();
			TextBuilder values   = new TextBuilder();
			TextBuilder setCols  = new TextBuilder();

			int count = this.columns.Length;
			ExpressionList<int> kAs = new ExpressionList<int>();
			ExpressionList<string> kTs = new ExpressionList<string>();

			int j = 0;
			// Insert placeholders are numbered by column position, while SET placeholders take
			// their own counter j, and the WHERE keys continue from it.
			for (int i = 0; i < count; i++)
			{
				String colName = this.columns[i].GetColumnAlias();

				this.ColumnAliases.Add(colName);

				if (tgtCols.W() > 0)
					tgtCols.TO(",");
				tgtCols.TO(this.provider.FormatValue(colName));

				if (values.W() > 0)
					values.TO(",");
				values.TO(this.parameterPrefix + "p" + i);

				if (!this.columns[i].GetIsKey())
				{
					if (setCols.W() > 0)
						setCols.TO(",");
					// E.g. columns a, k, b with key k give "SET a=p0, b=p1 WHERE k=p2".
					setCols.TO(this.provider.FormatValue(colName)).TO("=").TO(this.parameterPrefix + "p" + j++);		
				}
				else
				{
					kAs.Add(i);
					kTs.Add(colName);
				}
			}

			//Where for key columns
			TextBuilder whereKeys = new TextBuilder();
			this.keyColumnIndexes = new int[kAs.GetCount()];
			this.keyColumnNames = new string[kTs.GetCount()];

			for (int i = 0; i < kTs.GetCount(); i++)
			{
				if (whereKeys.W() > 0)
					whereKeys.TO(" AND ");
				whereKeys.TO(this.provider.FormatValue(kTs.GetAt(i))).TO("=").TO(this.parameterPrefix + "p" + j++);

				keyColumnIndexes[i] = kAs.GetAt(i);
				keyColumnNames[i] = kTs.GetAt(i);
			}

			this.columnList = tgtCols.ToString();
			this.valuesClause = "(" + tgtCols.ToString() + ") VALUES (" + values.ToString() + ")";
			this.updateClause = " SET " + setCols.ToString() + " WHERE " + whereKeys;
		}

		/// <summary>
		/// Executes query for this connection.
		/// </summary>
		private void ExecuteSql(string sql)
		{
			System.Data.Common.DbCommand cmd = this.connection.CreateCommand();

			cmd.CommandText = sql;
			cmd.Transaction = this.transaction;
			cmd.CommandTimeout = this.commandTimeout;

			cmd.ExecuteNonQuery();
		}

		/// <summary>
		/// Rolls back the transaction.
		/// </summary>
		public void RollbackTransaction()
		{
			try
			{
				if (this.transaction != null)
				{
					this.transaction.Rollback();
					this.transaction.Dispose();
					this.transaction = null;
				}
			}
			catch (System.Exception) { }
		}

		/// <summary>
		/// Merges data between 2 table.
		/// </summary>
		private void MergeWithoutUpsert()
		{
			System.Data.Common.DbConnection srcCon = null;
			System.Data.IDataReader srcReader = null;

			this.rowCount = 0;
			try
			{
				this.logger.SetAttribute("Batch processor: Executing merge without upsert", 1);
				this.insertSql = "INSERT INTO " + this.dataAccess.GetDriver().GetTableReference(this.SourceTable) + this.valuesClause;
				// When every column is a key there is nothing to update, so existing rows are
				// skipped.
				this.updateSql = this.keyColumnIndexes.Length == ColumnAliases.GetCount() ? null : "UPDATE " + this.dataAccess.GetDriver().GetTableReference(this.SourceTable) + this.updateClause;

				TypedHashtable<String, String> keyValues = this.LoadKeyValues();

				String sql = "SELECT " + this.columnList + " FROM " + this.dataAccess.GetDriver().GetTableReference(this.TempTable);

				/** 임시테이블은 별도의 커넥션으로 조회한다.
				  */
				srcCon = this.provider.CreateConnection2(this.connectionString);
				srcCon.Open();

				System.Data.Common.DbCommand srcCmd = srcCon.CreateCommand();
				srcCmd.CommandText = sql;
				srcCmd.CommandTimeout = this.commandTimeout;
				System.Data.Common.DbCommand rd = null;
				srcReader = srcCmd.ExecuteReader();

				System.Data.Common.DbCommand tgtCmd = this.connection.CreateCommand();
				tgtCmd.CommandText = this.insertSql;
				tgtCmd.UpdatedRowSource = UpdateRowSource.None;
				tgtCmd.Transaction = this.transaction;
				tgtCmd.CommandTimeout = this.commandTimeout;

				System.Data.Common.DbCommand whereCmd = null;
				if (this.updateSql != null)
				{
					whereCmd = this.connection.CreateCommand();
					whereCmd.CommandText = this.updateSql;
					whereCmd.UpdatedRowSource = UpdateRowSource.None;
					whereCmd.Transaction = this.transaction;
					whereCmd.CommandTimeout = this.commandTimeout;
				}

				while (srcReader.Read())
				{
					TextBuilder sb = new TextBuilder();
					Object[] refValues = new Object[this.keyColumnIndexes.Length];
					for (int i = 0; i < this.keyColumnIndexes.Length; i++)
					{
						// Key values are joined with no separator, so the key text must be built
						// the same way as in LoadKeyValues for the lookup to match.
						sb.TO(((System.Data.IDataRecord)srcReader)[this.keyColumnIndexes[i]]);
						refValues[i] = ((System.Data.IDataRecord)srcReader)[this.keyColumnIndexes[i]];
					}
					bool isInsert = !keyValues.ContainsKey(sb.ToString());

					if (!isInsert && this.updateSql == null)
						continue;

					//Execution
					this.binder.BindReader(srcReader);
					this.logger.SetAttribute(MessageCatalog.Format("Batch Processor: Prepared Parameters: {0}.", new object[] { this.binder.GetParameterText() }), 4);

					Object[] allValues = this.binder.GetAllValues();

					rd = isInsert ? tgtCmd : whereCmd;
					rd.Parameters.Clear();

					this.AddParameters(rd, isInsert, refValues, allValues, true);

					int affectedRows = rd.ExecuteNonQuery();
				}
				
				tgtCmd.Dispose();
				if (whereCmd != null)
					whereCmd.Dispose();
				srcCmd.Dispose();
			}
			finally
			{
				if (srcReader != null)
				{
					try
					{
						srcReader.Close();
					}
					catch (Exception) { }
				}

				if (srcCon != null)
				{
					srcCon.Close();
				}
			}			
		}

		/// <summary>
		/// Puts the key values in map.
		/// </summary>
		/// <returns>The map of key values.</returns>
		private TypedHashtable<String, String> LoadKeyValues()
		{
			System.Data.IDataReader reader = null;

			TypedHashtable<String, String> map = new TypedHashtable<String, String>();

			System.Data.Common.DbCommand stmt = null;
			try 
			{
				string sql;
				#region sql
				{
					TextBuilder sb = new TextBuilder();
					for (int i = 0; i < this.keyColumnNames.Length; i++)
					{
						if (sb.W() > 0)
							sb.TO(",");
						sb.TO(this.provider.FormatValue(this.keyColumnNames[i]));
					}

					sql = "SELECT " + sb + " FROM " + this.dataAccess.GetDriver().GetTableReference(this.SourceTable);
				}
				#endregion

				stmt = this.connection.CreateCommand();
				stmt.CommandText = sql;
				stmt.Transaction = this.transaction;
				stmt.CommandTimeout = this.commandTimeout;
				reader = stmt.ExecuteReader();

				while (reader.Read())
				{
					TextBuilder sb = new TextBuilder();
					for (int i = 0; i < this.keyColumnIndexes.Length; i++)
					{
						// The reader's columns are only the key columns, so they are read by their
						// position in the SELECT rather than by column index.
						sb.TO(((System.Data.IDataRecord)reader)[i].ToString());
					}

					map.Replace(sb.ToString(), "");
				}
			}
			finally
			{
				if (reader != null)
				{
					try
					{
						reader.Close();
					}
					catch (System.Exception ex) { }
				}
				try
				{
					stmt.Dispose();
				}
				catch (System.Exception ex) { }
			}
			return map;

		}

		private static string BuildCreateTableSql(System.Data.Common.DbConnection conn, string sourceTableName, string targetTableName)
		{
			System.Data.IDataReader reader = null;
			System.Data.Common.DbCommand stmt = null;
			string createSql = null;

			try
			{
				// Reads MySQL's own CREATE TABLE text for the target so the temporary table keeps
				// its keys and column types.
				string sql = "SHOW CREATE TABLE " + sourceTableName;
				stmt = conn.CreateCommand();
				stmt.CommandText = sql;

				reader = stmt.ExecuteReader();

				if (reader.Read())
				{
					createSql = reader.GetString(1);
				}

				if (createSql == null)
					throw ErrorFactory.W("BatchProcessor", "The CREATE TABLE '{0}' query is not found for MySQL cache Db.", new object[] { sourceTableName });
			}
			finally
			{
				if (reader != null)
				{
					try
					{
						reader.Close();
					}
					catch (Exception ex) { }
				}
			}

			if (createSql != null)
			{
				EvdeFen.Sql.SqlTokenizer t = new EvdeFen.Sql.SqlTokenizer(createSql);
				EvdeFen.Sql.SqlToken token = t.NextToken();
				if (Utilities.EqualsIgnoreCase(token.Value, "CREATE"))
				{
					token = t.NextToken();
					if (Utilities.EqualsIgnoreCase(token.Value, "TABLE"))
					{
						// Skips the table name; the rest of the definition is reused under the new
						// name.
						token = t.NextToken();
						createSql = "CREATE TABLE " + targetTableName + " " + StringUtil.u(createSql, t.CurrentPosition());
					}
				}
			}
			
			return createSql;
		}

		public void SetTransaction(System.Data.Common.DbTransaction tran)
		{
			this.transaction = tran;
			// Passing null opens a new transaction on this connection.
			if (this.transaction == null)
			{
				this.transaction = this.connection.BeginTransaction();				
			}
			this.adapter.InsertCommand.Transaction = this.transaction;
			this.adapter.SelectCommand.Transaction = this.transaction;
		}

		/**
		* Commits the transaction.
		*/
		public void CommitTransaction()
		{
			// Throws if no transaction is open; the transaction is disposed and cleared after it
			// commits.
			this.transaction.Commit();
			this.transaction.Dispose();
			this.transaction = null;
		}
		#endregion
	}



	/// <summary>
	/// Holds the result of a batch operation.
	/// </summary>
	class BatchResult
	{
		/// <summary>
		/// Affected row count.
		/// </summary>
		public int RowCount;

		public DateValue ResultValue;

		public Exception Error;

		public BatchResult()
		{
			RowCount = 0;
		}

		/// <summary>
		/// Row counts add up; a later error replaces an earlier one.
		/// </summary>
		public void Merge(BatchResult other)
		{
			RowCount += other.RowCount;

			if (other.Error != null)
				Error = other.Error;
		}
	}

	class ExecutionOptions
	{
		public int CategoryFlags;

		public int ExcludedFlags;

		public int ScopeFlags;

		public bool IsEnabled;

		public bool IsStrict;

		public int Depth;

		public int MaxRows;

		public int Limit;

		/// <summary>
		/// Command execution timeout.
		/// </summary>
		public int TimeoutSeconds;

		public string Prefix;

		public string Suffix;

		public bool IsCaseSensitive;

		public int Precision;

		public bool AllowNull;

		public bool IsReadOnly;

		/// <summary>
		/// Construtor
		/// </summary>
		public ExecutionOptions()
		{
			CategoryFlags = 3;
			ExcludedFlags = 0;
			ScopeFlags = 26;
			IsEnabled = true;
			IsStrict = false;
			Depth = 0;
			MaxRows = 100;
			Limit = -1;
			TimeoutSeconds = 300;
			Prefix = null;
			Suffix = null;
			IsCaseSensitive = false;
			Precision = -1;
			AllowNull = true;
			IsReadOnly = false;
		}

		/// <summary>
		/// Checks the category flags.
		/// </summary>
		/// <param name="c">The flag to check.</param>
		/// <returns>True if it has the given flag, otherwise false.</returns>
		public bool HasCategory(int c)
		{
			// True when any bit of c is set in the flags; e.g. with the default flags 3,
			// HasCategory(2) is true and HasCategory(4) is false.
			bool yesorno = (CategoryFlags & c) > 0;
			return yesorno;
		}

		/// <summary>
		/// Checks the scope flags.
		/// </summary>
		/// <param name="c">The flag to check.</param>
		/// <returns>True if it has the given flag, otherwise false.</returns>
		public bool HasScope(int c)
		{
			bool yesorno = (ScopeFlags & c) > 0;
			return yesorno;
		}
		/// <summary>
		/// Checks the excluded flags.
		/// </summary>
		/// <param name="c">The flag to check.</param>
		/// <returns>True if it has the given flag, otherwise false.</returns>
		public bool HasExcluded(int c)
		{
			bool yesorno = (ExcludedFlags & c) > 0;
			return yesorno;
		}

		/// <summary>
		/// Makes a copy of the options.
		/// </summary>
		/// <returns>A copy of the options.</returns>
		public ExecutionOptions Clone()
		{
			ExecutionOptions bcpOpt = new ExecutionOptions();
			bcpOpt.CategoryFlags = this.CategoryFlags;
			bcpOpt.ExcludedFlags = ExcludedFlags;
			bcpOpt.ScopeFlags = this.ScopeFlags;
			bcpOpt.IsEnabled = this.IsEnabled;
			bcpOpt.IsStrict = this.IsStrict;
			bcpOpt.Depth = this.Depth;
			bcpOpt.MaxRows = this.MaxRows;
			bcpOpt.Limit = this.Limit;
			bcpOpt.TimeoutSeconds = this.TimeoutSeconds;
			bcpOpt.Prefix = this.Prefix;
			bcpOpt.Suffix = this.Suffix;
			bcpOpt.IsCaseSensitive = this.IsCaseSensitive;
			bcpOpt.Precision = this.Precision;
			bcpOpt.AllowNull = this.AllowNull;
			bcpOpt.IsReadOnly = this.IsReadOnly;

			ExecutionOptions _bcpOpt = bcpOpt;		
			return _bcpOpt;
		}
	}
}
