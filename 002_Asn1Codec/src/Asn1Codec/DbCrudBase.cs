namespace Asn1Codec {
	using System;
	using System.Data;
	using System.Data.Common;
	using MelmeTro;
	using EvdeFen.Sql;

	public abstract class DbCrudBase
	{
		public const int Unset = -1;
		public const int Disabled = 0;
		public const int Enabled = 1;
		public const int Default = 2;

		/// <summary>
		/// Registry of open transactions keyed by transaction id. It is static, so an id that one
		/// instance registers is found by any other, and every access goes through TransactionLock.
		/// </summary>
		private static readonly ObjectHashtable Transactions = new ObjectHashtable();
		/// <summary>
		/// BeginTransactionOn refuses a new transaction only once the registry holds more than this
		/// many entries.
		/// </summary>
		private static readonly int MaxTransactions = 100;
		private static readonly object TransactionLock = new object();
		/// <summary>
		/// Used by FormatOutputValue for DateTime values: four fractional-second digits followed by
		/// the offset, with a literal T between the date and the time.
		/// </summary>
		private static readonly string DateTimeFormat = "yyyy-MM-dd'T'HH:mm:ss.ffffzzz";

		/// <summary>
		/// Placeholder prefix that FormatParameter reads through GetLastValue. Null or empty gives
		/// positional ? markers; any other value gives the prefix plus the generated name.
		/// </summary>
		protected string Label;
		/// <summary>
		/// Set by the constructor and replaced in CommitOrRollback with the transaction's
		/// connection.
		/// </summary>
		private DbConnectionWrapper connection;
		/// <summary>
		/// Current command of the connection.
		/// </summary>
		protected internal DbCommandBase activeConnection;
		/// <summary>
		/// Credentials and target set by SetConnectionInfo and copied onto the connection by
		/// ApplyConnectionInfo before each statement.
		/// </summary>
		private string user;
		private string password;
		private string server;
		private string database;
		/// <summary>
		/// Returned by GetTimeout, which RunQueryOrExecute reads to choose between reading rows and
		/// counting affected rows.
		/// </summary>
		private int timeout;
		private long rowLimit;
		private long rowOffset;
		private bool batchMode;
		private bool cached;
		/// <summary>
		/// Maps record field names to comparison operators. Only SelectRecords passes it to
		/// BuildWhereClause.
		/// </summary>
		private ObjectHashtable operators;
		/// <summary>
		/// Maps field names to parameter data types for record values and WHERE parameters.
		/// </summary>
		private ObjectHashtable fieldTypes;
		/// <summary>
		/// Renames record fields to column names in INSERT, UPDATE and WHERE text.
		/// </summary>
		private ObjectHashtable columnMap;
		/// <summary>
		/// Counter behind NextParameterName. It starts at 1 and is never reset, so placeholder
		/// names stay unique across every statement this instance builds.
		/// </summary>
		private int parameterIndex;
		/// <summary>
		/// Set by BeginTransactionOn and cleared by CommitOrRollback. While it is set,
		/// PrepareCommand routes every statement to that transaction's connection.
		/// </summary>
		private string transactionId;
		/// <summary>
		/// Passed to TransactionHolder as its hour count; it is 60 after construction.
		/// </summary>
		private int retryLimit;
		private CXl.CommandSettings settings;

		public abstract string GetOutputTitle();

		public abstract string GetPrefix();

		/// <summary>
		/// Called by GetOrCreateConnection only while no connection is stored.
		/// </summary>
		protected internal abstract DbConnectionWrapper CreateConnection();

		/// <summary>
		/// Sets every field to its starting state, then stores the connection and creates the first
		/// command from it. The settings object is created first because most of the following
		/// assignments and accessors go through it. CreateConnection runs from here, before any
		/// derived constructor body, so it can only use state the derived class already has at that
		/// point.
		/// </summary>
		public DbCrudBase(int type)
		{
			settings = new CXl.CommandSettings();
			Label = null;
			connection = null;
			activeConnection = null;
			timeout = 0;
			settings.J = -1;
			rowLimit = 0L;
			rowOffset = 0L;
			batchMode = false;
			cached = false;
			settings.D = true;
			settings.W = null;
			operators = null;
			fieldTypes = null;
			columnMap = null;
			settings.g = null;
			settings.t = null;
			parameterIndex = 1;
			transactionId = null;
			retryLimit = 60;
			settings.fue = type;
			settings.f = true;
			settings.g = new IdentifierFormatter();
			settings.g.SetSkipValidation(true);
			connection = GetOrCreateConnection();
			activeConnection = connection.CreateCommand();
		}

		public bool IsAutoCommit()
		{
			return settings.f;
		}

		public void SetAutoCommit(bool value)
		{
			settings.f = value;
		}

		public IdentifierFormatter GetCommandState()
		{
			return settings.g;
		}

		public void SetCommandState(IdentifierFormatter value)
		{
			settings.g = value;
		}

		public string GetLastValue()
		{
			return Label;
		}

		public string GetConnectionId()
		{
			return settings.t;
		}

		public void SetConnectionId(string value)
		{
			settings.t = value;
		}

		public ObjectHashtable GetRecordSet()
		{
			return settings.W;
		}

		public ObjectHashtable GetFieldValues()
		{
			return fieldTypes;
		}

		public ObjectHashtable GetUpdateRecord()
		{
			return operators;
		}

		public bool IsConnectionOpen()
		{
			if (activeConnection != null)
			{
				return activeConnection.GetFlag();
			}
			return false;
		}

		public void SetConnectionOpen(bool value)
		{
			if (activeConnection != null)
			{
				activeConnection.SetFlag(value);
			}
		}

		public int GetConnectionState()
		{
			if (activeConnection != null)
			{
				return activeConnection.GetParamSize();
			}
			return 2;
		}

		public void SetConnectionState(int value)
		{
			if (activeConnection != null)
			{
				activeConnection.SetParamSize(value);
			}
		}

		/// <summary>
		/// Replaces all three tables at once. SetRecordAndFilter passes null operators, so every
		/// comparison in a WHERE built from those tables defaults to =.
		/// </summary>
		public void SetRecordParams(ObjectHashtable record, ObjectHashtable recordOperators, ObjectHashtable types)
		{
			settings.W = record;
			fieldTypes = types;
			operators = recordOperators;
		}

		public void SetRecordAndFilter(ObjectHashtable record, ObjectHashtable types)
		{
			this.SetRecordParams(record, null, types);
		}

		public ObjectHashtable GetFilterParams()
		{
			return columnMap;
		}

		public void SetFilterParams(ObjectHashtable value)
		{
			columnMap = value;
		}

		public string GetUser()
		{
			return user;
		}

		public string GetPassword()
		{
			return password;
		}

		public string GetServer()
		{
			return server;
		}

		public string GetDatabase()
		{
			return database;
		}

		public void SetConnectionInfo(string user, string password, string server, string database)
		{
			this.user = user;
			this.password = password;
			this.server = server;
			this.database = database;
		}

		public int GetTimeout()
		{
			return timeout;
		}

		public void SetTimeout(int value)
		{
			timeout = value;
		}

		public int GetResultCode()
		{
			return settings.J;
		}

		public void SetResultCode(int value)
		{
			settings.J = value;
		}

		public long GetRowLimit()
		{
			return rowLimit;
		}

		public void SetRowLimit(long value)
		{
			rowLimit = value;
		}

		public long GetRowOffset()
		{
			return rowOffset;
		}

		public void SetRowOffset(long value)
		{
			rowOffset = value;
		}

		public bool IsBatchMode()
		{
			return batchMode;
		}

		public void SetBatchMode(bool value)
		{
			batchMode = value;
		}

		public bool IsCached()
		{
			return cached;
		}

		public void SetCached(bool value)
		{
			cached = value;
		}

		public bool IsTrackingChanges()
		{
			return settings.D;
		}

		public void SetTrackingChanges(bool value)
		{
			settings.D = value;
		}

		public string GetTransactionId()
		{
			return transactionId;
		}

		public void SetTransactionId(string value)
		{
			transactionId = value;
		}

		public int GetRetryLimit()
		{
			return retryLimit;
		}

		public void SetRetryLimit(int value)
		{
			retryLimit = value;
		}

		/// <summary>
		/// Drops every parameter queued on the active command without closing anything.
		/// </summary>
		public void EndConnectionUse()
		{
			activeConnection.ClearParameters();
		}

		/// <summary>
		/// Adds an input parameter (direction 1), with GetDefaultSize() as its type and
		/// GetDefaultIndex() as its size.
		/// </summary>
		public void AddParameter(string name, object value)
		{
			AddCommandParameter(1, name, value, GetDefaultSize(), GetDefaultIndex());
		}

		public void AddParameter(string name, object value, int type)
		{
			AddCommandParameter(1, name, value, type, GetDefaultIndex());
		}

		public void AddParameter(string name, object value, int type, int size)
		{
			AddCommandParameter(1, name, value, type, size);
		}

		/// <summary>
		/// Output parameters use direction 2 and carry no value. The one-argument form takes
		/// GetDefaultCount() as the type and GetDefaultIndex() as the size.
		/// </summary>
		public void AddOutputParameter(string name)
		{
			AddOutputParameter(name, GetDefaultCount(), GetDefaultIndex());
		}

		public void AddOutputParameter(string name, int type)
		{
			AddOutputParameter(name, type, GetDefaultIndex());
		}

		public void AddOutputParameter(string name, int type, int size)
		{
			AddCommandParameter(2, name, null, type, size);
		}

		/// <summary>
		/// Appends the parameter to the active command, so it travels with the next statement
		/// prepared on that command. When a transaction id is set, PrepareCommand copies these
		/// parameters onto the transaction's command.
		/// </summary>
		public void AddCommandParameter(int direction, string name, object value, int type, int size)
		{
			CommandParameter parameter = new CommandParameter(direction, name, value, type, size);
			activeConnection.AddParameter(parameter);
		}

		/// <summary>
		/// Counts the parameters on the active command, not the result rows.
		/// </summary>
		public int GetRowCount()
		{
			return activeConnection.ParamCount();
		}

		public CommandParameter GetItemAt(int index)
		{
			return activeConnection.GetParameter(index);
		}

		public void ExecuteQuery(MIRORELContext rbfOut, string title, string query)
		{
			this.ExecuteWithOutputs(rbfOut, title, query, null, null);
		}

		/// <summary>
		/// Replaces this one literal placeholder with the connection's database name; any other
		/// value passes through unchanged.
		/// </summary>
		private string ResolveParameterValue(string value)
		{
			if (value == "@MELMETRO_Connection.getConnectionCatalog()")
			{
				return connection.GetDatabaseName();
			}
			return value;
		}

		/// <summary>
		/// Executes a query and writes every row of the result into the output.
		/// </summary>
		public void ExecuteWithOutputs(MIRORELContext rbfOut, string title, string query, string[] parametersNames, string[] parametersValues)
		{
			// Reads the reader directly instead of going through ReadResults. Each row sets one
			// output per column and is pushed as an item titled with the title plus #1, #2 and so
			// on.
			DataNode ds = null;
			// After construction this is the stored connection; PrepareCommand replaces it when a
			// transaction id is set.
			DbConnectionWrapper target = GetOrCreateConnection();
			try
			{
				try
				{
					ApplyConnectionInfo();
					PrepareCommand(target, query, 1);

					// Parameters are added only when both arrays are present and of equal length.
					// Otherwise the query runs without them and no error is raised.
					if (parametersNames != null && parametersValues != null && parametersNames.Length == parametersValues.Length)
					{
						for (int dim = 0; dim < parametersNames.Length; dim++)
						{
							string value = this.ResolveParameterValue(parametersValues[dim]);
							this.AddParameter(parametersNames[dim], (object)value, 1);
						}
					}

					ds = activeConnection.ExecuteReader3() as DataNode;
					int row = 0;
					while (ds.Read())
					{
						for (int i = 0; i < ds.GetFieldCount(); i++)
						{
							// A failing column is skipped silently, so the rest of the row is
							// still written.
							try
							{
								string name = ds.GetName(i);
								// A column named fakeschema is reported as schema; every other
								// name goes through StringUtil.aF.
								if (name == "fakeschema")
								{
									name = "schema";
								}
								else
								{
									name = StringUtil.aF(name);
								}
								string value = FormatOutputValue(ds.GetValue(i));
								rbfOut.SetOutput(name, value);
							}
							catch (Exception)
							{
							}
						}
						row++;
						rbfOut.PushItem(title + " #" + row, null);
					}
				}
				catch (MIRORELException)
				{
					// MIRORELException passes through unchanged. Database errors and other
					// failures are wrapped, the latter with a schemaquery prefix.
					throw;
				}
				catch (DbException sqlex)
				{
					throw WrapException(GetDbErrorMessage(sqlex), sqlex);
				}
				catch (Exception exp)
				{
					throw WrapException("schemaquery: " + GetDbErrorMessage(exp), exp);
				}
			}
			finally
			{
				// The command is released before the reader closes. The connection is closed only
				// in auto-commit mode, so a transaction's connection stays open. Errors while
				// closing are swallowed so they don't replace an exception thrown by the try
				// block.
				activeConnection.ReleaseCommand();
				try
				{
					if (ds != null)
					{
						ds.Close();
					}
					if (settings.f)
					{
						CloseConnectionQuietly();
					}
				}
				catch (Exception)
				{
				}
			}
		}

		public DataNode QueryOrExecute(string query)
		{
			return this.RunQueryOrExecute(null, query);
		}

		/// <summary>
		/// Runs the query as a select or as a statement, depending on the execution type.
		/// </summary>
		public DataNode RunQueryOrExecute(MIRORELContext rbfOut, string query)
		{
			DataNode returnValue;
			// GetTimeout() picks the path. A value of 0 always reads rows, and 2 reads rows only
			// when GetPathPart of the query passes the HasPrefix check against select. Any other
			// value counts affected rows.
			bool isSelect = GetTimeout() == 0 || (GetTimeout() == 2 && MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(query, 545, 534), "select", 974, 998));
			if (isSelect)
			{
				returnValue = QueryAll(rbfOut, query);
			}
			else
			{
				// For statements that return no rows, the affected count goes to the context when
				// one is given and tracking is on. It is always returned as a one-field NodeCursor
				// named affectedrows.
				int dd = this.ExecuteCount(rbfOut, query);
				if (rbfOut != null && settings.D)
				{
					rbfOut.GetOutputItem().ClearAttrs(GetOutputTitle());
					rbfOut.SetOutput("affectedrows", dd.ToString());
					rbfOut.PushItem("Excecuted the query successfully. ", "Affected records: " + dd);
				}
				DataNode tt = new NodeCursor();
				tt.AddField("affectedrows", (object)dd);
				returnValue = tt;
			}

			return returnValue;
		}

		public virtual DataNode QueryRows(string query)
		{
			return QueryAll(null, query);
		}

		public virtual DataNode QueryAll(MIRORELContext rbfOut, string query)
		{
			// Verification is opt-in per call. Only a context whose EnforceParameterizedQuery
			// input is true triggers CheckParameterizedQuery, and the check runs before any
			// connection work.
			if (this.IsParameterizedQueryEnforced(rbfOut))
			{
				CheckParameterizedQuery(query);
			}
			try
			{
				ApplyConnectionInfo();
				PrepareCommand(connection, query, 1);
				// With no context, or with tracking off, ReadResults returns the reader unread.
				return ReadResults(activeConnection, rbfOut);
			}
			catch (DbException)
			{
				// DbException and MIRORELException propagate unchanged; anything else is wrapped
				// with the query text in its message.
				throw;
			}
			catch (MIRORELException)
			{
				throw;
			}
			catch (Exception exp)
			{
				throw WrapException("query: " + query + ": " + GetDbErrorMessage(exp), exp);
			}
			finally
			{
				// A reader handed back unread keeps its connection open until the caller closes.
				if (rbfOut != null && settings.D)
				{
					ReleaseConnection();
				}
			}
		}

		public virtual int ExecuteNonQuery(string query)
		{
			return this.ExecuteCount(null, query);
		}

		public virtual int ExecuteCount(MIRORELContext rbfOut, string query)
		{
			if (this.IsParameterizedQueryEnforced(rbfOut))
			{
				CheckParameterizedQuery(query);
			}
			try
			{
				ApplyConnectionInfo();
				PrepareCommand(connection, query, 1);
				return activeConnection.ExecuteNonQuery2();
			}
			catch (DbException)
			{
				throw;
			}
			catch (MIRORELException)
			{
				throw;
			}
			catch (Exception exp)
			{
				throw WrapException("query: " + query + ": " + GetDbErrorMessage(exp), exp);
			}
			finally
			{
				// The connection is released even on failure, because nothing returned from this
				// call needs it afterwards.
				ReleaseConnection();
			}
		}

		public virtual void BeginTransaction2(string transaction)
		{
			this.BeginTransactionOn(null, transaction);
		}

		/// <summary>
		/// Starts a transaction and keeps its connection under the transaction id.
		/// </summary>
		public virtual void BeginTransactionOn(MIRORELContext rbfOut, string transaction)
		{
			// Order matters here. Expired transactions are purged first so they don't count toward
			// MaxTransactions. Then the id is chosen and checked for duplicates, the connection is
			// opened if needed, and only after that is the transaction registered and auto-commit
			// turned off.
			try
			{
				try
				{
					CleanupExpiredTransactions();
					string id = "";
					// An id for which StringUtil.aR returns true gets a fresh GUID; any other id
					// must not already be registered.
					if (StringUtil.aR(transaction))
					{
						id = NewTransactionId();
					}
					else
					{
						if (FindTransaction(transaction) != null)
						{
							throw new LocalizedException("The transaction " + transaction + " is exsited.");
						}
						id = transaction;
					}

					lock (TransactionLock)
					{
						if (Transactions.GetCount() > MaxTransactions)
						{
							throw new LocalizedException("db: the size of transactions has matched the max size (" + MaxTransactions + "), please end some transactions and try again.");
						}
					}

					// At nesting level 0 the connection first receives the credentials and calls
					// OnOpened, before BeginTransaction is requested.
					if (connection.GetNestingLevel() == 0)
					{
						ApplyConnectionInfo();
						connection.OnOpened();
					}

					IDbTransaction trx = (IDbTransaction)connection.GetInnerConnection().BeginTransaction();
					// The transaction is registered only when the nesting level is nonzero after
					// beginning it; at level 0 the call fails instead.
					if (connection.GetNestingLevel() != 0)
					{
						PutTransaction(id, new TransactionHolder(connection, retryLimit, trx));
						transactionId = id;

						if (rbfOut != null && settings.D)
						{
							rbfOut.GetOutputItem().ClearAttrs(GetOutputTitle());
							rbfOut.SetOutput("transactionid", id);
							rbfOut.PushItem("Save the transaction successfully.", "The transaction id is " + id);
						}

						// With auto-commit off, ReleaseConnection does nothing, so the finally
						// block here and later statements leave the transaction's connection open.
						SetAutoCommit(false);
					}
					else
					{
						throw new LocalizedException("db: the connection has been closed before save the transaction status.");
					}
				}
				catch (Exception exp)
				{
					// Every failure, including the duplicate-id and size-limit checks above, goes
					// through WrapException with a beginTransaction prefix.
					throw WrapException("beginTransaction: " + StringUtil.cP(exp), exp);
				}
			}
			finally
			{
				ReleaseConnection();
			}
		}

		public virtual void EndTransaction(bool ok)
		{
			CommitOrRollback(null, ok);
		}

		public virtual void CommitOrRollback(MIRORELContext rbfOut, bool ok)
		{
			// Looks up the holder registered under transactionId. Without one, the method throws
			// before touching the connection.
			TransactionHolder dbtv = FindTransaction(transactionId);
			if (dbtv != null)
			{
				// Auto-commit is turned back on and the stored connection is replaced before
				// ending, so the ReleaseConnection in the finally block closes the transaction's
				// connection.
				SetAutoCommit(true);
				connection = dbtv.GetConnection();

				try
				{
					try
					{
						if (ok)
						{
							dbtv.GetTransaction().Commit();
						}
						else
						{
							dbtv.GetTransaction().Rollback();
						}
						// A successful commit or rollback unregisters the id. If a commit throws,
						// the holder stays registered and transactionId stays set. If a rollback
						// throws, the holder is removed before the exception is rethrown.
						RemoveTransaction(transactionId);
					}
					catch (Exception exp)
					{
						if (!ok)
						{
							RemoveTransaction(transactionId);
						}
						throw WrapException(StringUtil.cP(exp), exp);
					}
				}
				finally
				{
					ReleaseConnection();
				}

				if (rbfOut != null && settings.D)
				{
					rbfOut.GetOutputItem().ClearAttrs(GetOutputTitle());
					rbfOut.SetOutput("transactionid", transactionId);
					rbfOut.PushItem("End the transaction successfully.", "The transaction id is " + transactionId);
				}
				transactionId = null;
			}
			else
			{
				throw new LocalizedException("The connection in transaction " + transactionId + " was not found.");
			}

			// Expired transactions are purged only on the success path; a failure above leaves the
			// method before this point.
			CleanupExpiredTransactions();
		}

		public DataNode QuerySingle(string query)
		{
			// Type 4 is the command type for which ReadResults writes the sp: outputs and reads
			// output parameters.
			return this.ExecuteQueryCore(null, query, 4);
		}

		public DataNode QueryWithType(string query, int type)
		{
			return this.ExecuteQueryCore(null, query, type);
		}

		public void RunQuery(MIRORELContext rbfOut, string query)
		{
			this.ExecuteQueryCore(rbfOut, query, 4);
		}

		public DataNode ExecuteQueryCore(MIRORELContext rbfOut, string query, int type)
		{
			try
			{
				ApplyConnectionInfo();
				PrepareCommand(connection, query, type);
				return ReadResults(activeConnection, rbfOut);
			}
			catch (DbException)
			{
				throw;
			}
			catch (MIRORELException)
			{
				throw;
			}
			catch (Exception exp)
			{
				throw WrapException("query: " + query + ": " + GetDbErrorMessage(exp), exp);
			}
			finally
			{
				ReleaseConnection();
			}
		}

		/// <summary>
		/// Updates the rows of a table that match the current record.
		/// </summary>
		public int UpdateRecord(MIRORELContext rbfOut, string tableName, ObjectHashtable values, ObjectHashtable types)
		{
			// The table name must be non-null and non-empty, and the values table non-null. The
			// name is then passed through QuoteName.
			if (tableName == null)
			{
				throw new LocalizedException("tableName can't be null.");
			}
			if (tableName == "")
			{
				throw new LocalizedException("tableName can't be empty.");
			}
			if (values == null)
			{
				throw new LocalizedException("new:* can't be null.");
			}
			tableName = settings.g.QuoteName(tableName);
			ObjectStack2 parameters = new ObjectStack2();
			// WHERE parameters are built first and set aside, so they take the lowest numbers but
			// are added after the SET parameters. Example on a fresh instance with an empty label,
			// record {id} and values {name, age}, taken in that key order: the SQL is UPDATE t set
			// name = ?, age = ? WHERE id = ? (column wrapping aside). The id gets p1 and name and
			// age get p2 and p3, queued in the order p2, p3, p1 to match the placeholder
			// positions.
			string where = BuildWhereClause(settings.W, columnMap, null, parameters);
			TextBuilder sets = new TextBuilder();
			ArrayListEnumerator names = values.GetKeyList();
			while (names.HasNext())
			{
				string name = (string)names.Next();
				string column = name;
				// A field listed in columnMap is written under its mapped column name, but its
				// value is still read by the original field name.
				if (columnMap != null && columnMap.ContainsKey(column))
				{
					column = (string)columnMap.Get(column);
				}
				string parameterName = NextParameterName();
				column = settings.g.WrapName(column);
				if (sets.Length > 0)
				{
					sets.Append(", ");
				}
				sets.Append(column).Append(" = ").Append(this.FormatParameter(parameterName));
				// The type comes from the types argument when it has the field, and from
				// GetDefaultSize() otherwise. ConvertValue uses the type to turn the string value
				// into file bytes, a date or plain text.
				int type = GetDefaultSize();
				if (types != null && types.ContainsKey(name))
				{
					type = (int)types[name];
				}
				this.AddParameter(parameterName, this.GetRecordValue(rbfOut, values, name, type), type);
			}

			for (int i = 0; i < parameters.GetCount(); i++)
			{
				CommandParameter parameter = (CommandParameter)parameters.ReadAt(i);
				AddParameter(parameter.GetParamName(), parameter.GetParamValue(), parameter.GetSize(), parameter.GetDirection());
			}

			TextBuilder sql = new TextBuilder();
			sql.Append("UPDATE ").Append(tableName).Append(" set ");
			sql.Append(sets);
			// An empty WHERE leaves the clause off, so the statement covers every row of the
			// table. This happens when no record is set or the record is empty.
			if (where.Length > 0)
			{
				sql.Append(" WHERE ").Append(where).Append(" ");
			}
			int affected = this.ExecuteCount(rbfOut, sql.ToString());
			// Output is written only with tracking on; the affected count is returned either way.
			if (settings.D)
			{
				rbfOut.GetOutputItem().ClearAttrs(GetOutputTitle());
				rbfOut.SetOutput("table", tableName);
				rbfOut.SetOutput("affectedrows", affected.ToString());
				rbfOut.PushItem("Updated Table: " + tableName.ToLower(), "Affected records: " + affected);
			}
			return affected;
		}

		/// <summary>
		/// Deletes the rows of a table that match the current record.
		/// </summary>
		public int DeleteRecord(MIRORELContext rbfOut, string tableName)
		{
			if (tableName == null)
			{
				throw new LocalizedException("tableName can't be null.");
			}
			if (tableName == "")
			{
				throw new LocalizedException("tableName can't be empty.");
			}
			tableName = settings.g.QuoteName(tableName);
			TextBuilder sql = new TextBuilder();
			ObjectStack2 parameters = new ObjectStack2();
			// Only the record and columnMap shape this WHERE. Operators are not passed, so every
			// comparison is =.
			string where = BuildWhereClause(settings.W, columnMap, null, parameters);
			sql.Append("DELETE FROM ").Append(tableName);
			if (where != null && where != "")
			{
				sql.Append(" WHERE ").Append(where).Append(" ");
			}

			for (int i = 0; i < parameters.GetCount(); i++)
			{
				CommandParameter parameter = (CommandParameter)parameters.ReadAt(i);
				AddParameter(parameter.GetParamName(), parameter.GetParamValue(), parameter.GetSize(), parameter.GetDirection());
			}

			int deleted = this.ExecuteCount(rbfOut, sql.ToString());
			if (settings.D)
			{
				rbfOut.GetOutputItem().ClearAttrs(GetOutputTitle());
				rbfOut.SetOutput("table", tableName);
				rbfOut.SetOutput("rowsdeleted", deleted.ToString());
				rbfOut.PushItem("Table: " + MelmeTro.includes.infoModal_rst.GetPathPart<string>(tableName, 166, 145), "Affected records: " + deleted);
			}
			return deleted;
		}

		public int InsertRecord(MIRORELContext rbfOut, string tableName)
		{
			// Uses the stored field types. InsertRecordCore stores whatever types it receives,
			// replacing them for later calls.
			return InsertRecordCore(rbfOut, tableName, fieldTypes);
		}

		/// <summary>
		/// Inserts the current record into a table.
		/// </summary>
		public int InsertRecordCore(MIRORELContext rbfOut, string tableName, ObjectHashtable types)
		{
			if (tableName == null)
			{
				throw new LocalizedException("tableName can't be null.");
			}
			if (tableName == "")
			{
				throw new LocalizedException("tableName can't be empty.");
			}
			if (settings.W == null)
			{
				throw new LocalizedException("rec:* can't be null.");
			}
			// The types argument replaces fieldTypes, so WHERE clauses built later by
			// BuildWhereClause use these types too.
			fieldTypes = types;
			tableName = settings.g.QuoteName(tableName);
			TextBuilder columns = new TextBuilder();
			TextBuilder values = new TextBuilder();
			// Each record field becomes one column and one placeholder, in the same order. Example
			// on a fresh instance with an empty label and record {a, b}: the SQL is INSERT INTO t
			// (a, b) VALUES (? , ? ) (column wrapping aside), and p1 and p2 are added as
			// parameters.
			ArrayListEnumerator names = settings.W.GetKeyList();
			while (names.HasNext())
			{
				string name = (string)names.Next();
				string column = name;
				if (columnMap != null && columnMap.ContainsKey(column))
				{
					column = (string)columnMap.Get(column);
				}
				string parameterName = NextParameterName();
				column = settings.g.WrapName(column);
				if (columns.Length > 0)
				{
					columns.Append(", ");
					values.Append(", ");
				}
				columns.Append(column);
				values.Append(this.FormatParameter(parameterName)).Append(" ");
				int type = GetDefaultSize();
				if (fieldTypes != null && fieldTypes.ContainsKey(name))
				{
					type = (int)fieldTypes[name];
				}
				this.AddParameter(parameterName, this.GetRecordValue(rbfOut, settings.W, name, type), type);
			}

			TextBuilder sql = new TextBuilder();
			sql.Append("INSERT INTO ").Append(tableName).Append(" (");
			sql.Append(columns).Append(") VALUES (").Append(values).Append(")");
			int inserted = this.ExecuteCount(rbfOut, sql.ToString());
			if (settings.D)
			{
				rbfOut.GetOutputItem().ClearAttrs(GetOutputTitle());
				rbfOut.SetOutput("table", tableName);
				rbfOut.SetOutput("rowsinserted", inserted.ToString());
				// A count of zero is reported as a failed insert, not raised as an exception.
				if (inserted > 0)
				{
					rbfOut.PushItem("Inserted in table: " + MelmeTro.includes.infoModal_rst.GetPathPart<string>(tableName, 540, 555), " New record was added.");
				}
				else
				{
					rbfOut.PushItem("Could not insert in table: " + tableName.ToLower(), "No new records were added.");
				}
			}
			return inserted;
		}

		/// <summary>
		/// Selects columns of the rows of a table that match the current record.
		/// </summary>
		public void SelectRecords(MIRORELContext rbfOut, string tableName, string[] columns, string[] orderBy)
		{
			if (tableName == null)
			{
				throw new LocalizedException("tableName can't be null.");
			}
			if (tableName == "")
			{
				throw new LocalizedException("tableName can't be empty.");
			}
			tableName = settings.g.QuoteName(tableName);
			TextBuilder columnList = new TextBuilder();
			// A * entry appends * and stops reading further columns. An empty array falls back to
			// selecting *.
			for (int i = 0; i < columns.Length; i++)
			{
				string column = MelmeTro.help.odata.IfHelpPage.NormalizeValue<string>(columns[i], 851, '\u0331');
				if (column == "*")
				{
					columnList.Append("*");
					break;
				}
				if (columnList.Length > 0)
				{
					columnList.Append(", ");
				}
				columnList.Append(settings.g.WrapName(column));
			}
			string selected = columnList.Length > 0 ? columnList.ToString() : "*";

			TextBuilder order = new TextBuilder();
			// Entries that pass HasPrefix with - get DESC, and entries that pass it with + are
			// left ascending. In both cases the first character is removed before the name is
			// wrapped.
			for (int i = 0; i < orderBy.Length; i++)
			{
				if (order.Length > 0)
				{
					order.Append(", ");
				}
				string column = MelmeTro.help.odata.IfHelpPage.NormalizeValue<string>(orderBy[i], 976, '\u03B2');
				string item;
				if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(column, "-", 90, 114))
				{
					item = settings.g.WrapName(ByteConverter.SubstringFrom(column, 1)) + " DESC";
				}
				else if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(column, "+", 252, 212))
				{
					item = settings.g.WrapName(ByteConverter.SubstringFrom(column, 1));
				}
				else
				{
					item = settings.g.WrapName(column);
				}
				order.Append(item);
			}
			string orderText = order.ToString();

			ObjectStack2 parameters = new ObjectStack2();
			// Unlike update and delete, this WHERE uses the operators table, so each field may use
			// its own comparison, which BuildWhereClause validates.
			string where = BuildWhereClause(settings.W, columnMap, operators, parameters);
			string sql = "SELECT " + selected + " FROM " + tableName;
			if (where.Length > 0)
			{
				sql = sql + " WHERE " + where;
			}
			if (order.Length > 0)
			{
				sql = sql + " ORDER BY " + orderText;
			}

			for (int i = 0; i < parameters.GetCount(); i++)
			{
				CommandParameter parameter = (CommandParameter)parameters.ReadAt(i);
				AddParameter(parameter.GetParamName(), parameter.GetParamValue(), parameter.GetSize(), parameter.GetDirection());
			}
			// Rows reach the context through ReadResults; the returned reader is discarded.
			QueryAll(rbfOut, sql);
		}

		/// <summary>
		/// Prepares an empty command and hands the connection to ListRecordsCore, which does
		/// nothing in this class. The connection is released afterwards.
		/// </summary>
		public virtual void ListRecords(MIRORELContext rbfOut, string tableName, object[] values)
		{
			try
			{
				try
				{
					ApplyConnectionInfo();
					PrepareCommand(connection, "", 1);
					ListRecordsCore(rbfOut, tableName, connection, values);
				}
				catch (DbException)
				{
					throw;
				}
				catch (MIRORELException)
				{
					throw;
				}
				catch (Exception exp)
				{
					throw WrapException("List: " + tableName + ": " + GetDbErrorMessage(exp), exp);
				}
			}
			finally
			{
				ReleaseConnection();
			}
		}

		/// <summary>
		/// List for generating a stored procedure result set.
		/// </summary>
		protected internal virtual void ListRecordsCore(MIRORELContext rbfOut, string tableName, DbConnectionWrapper sqlq, object[] values)
		{
		}

		/// <summary>
		/// Default data type for input parameters and record fields.
		/// </summary>
		public virtual int GetDefaultSize()
		{
			return 1;
		}

		public virtual int GetDefaultCount()
		{
			return 1;
		}

		/// <summary>
		/// Default parameter size, -1.
		/// </summary>
		public virtual int GetDefaultIndex()
		{
			return -1;
		}

		/// <summary>
		/// Chooses by data type. Types 4, 7, 10, 11 and 12 treat the value as a file path and
		/// return the file's bytes. Types 5 and 8 try the formats below in order and return the
		/// first that parses, falling back to StringUtil.Fa. Type 9 accepts only HH:mm:ss. Empty
		/// strings stay empty for the date types, and every other type returns the string
		/// unchanged.
		/// </summary>
		public object ConvertValue(MIRORELContext ctx, string value, int dataType)
		{
			bool isBinary = dataType == 4 || dataType == 7 || dataType == 10 || dataType == 11 || dataType == 12;
			if (isBinary)
			{
				return ReadFile(ctx, value);
			}

			if (dataType == 5 || dataType == 8)
			{
				if (value == "")
				{
					return "";
				}
				try
				{
					try
					{
						return StringUtil.eA(value, "MM/dd/yyyy HH:mm:ss");
					}
					catch (Exception)
					{
					}
					try
					{
						return StringUtil.eA(value, "MM/dd/yyyy");
					}
					catch (Exception)
					{
					}
					try
					{
						return StringUtil.eA(value, "yyyy-MM-dd HH:mm:ss");
					}
					catch (Exception)
					{
					}
					try
					{
						return StringUtil.eA(value, "yyyy-MM-dd");
					}
					catch (Exception)
					{
					}
					try
					{
						return StringUtil.eA(value, "HH:mm:ss");
					}
					catch (Exception)
					{
					}
					// Only an exception from this last fallback reaches the outer catch; each
					// earlier attempt swallows its own.
					return StringUtil.Fa(value);
				}
				catch (Exception)
				{
					throw new LocalizedException("The value is not a valid datetime format.");
				}
			}

			if (dataType == 9)
			{
				if (value == "")
				{
					return "";
				}
				try
				{
					return StringUtil.eA(value, "HH:mm:ss");
				}
				catch (Exception)
				{
					throw new LocalizedException("The value is not a valid datetime format.");
				}
			}

			return value;
		}

		private object GetRecordValue(MIRORELContext ctx, ObjectHashtable record, string name, int dataType)
		{
			// The record value is cast to string, so record entries must be strings or null.
			return this.ConvertValue(ctx, (string)record.Get(name), dataType);
		}

		/// <summary>
		/// Example: a fresh instance yields p1 and then p2, and the counter never goes back.
		/// </summary>
		private string NextParameterName()
		{
			string prefix = "p";
			int index = parameterIndex;
			parameterIndex = index + 1;
			return prefix + index;
		}

		private string FormatParameter(string parameter)
		{
			object prefix = this.GetLastValue();
			if (!(prefix is string) || (string)prefix == "")
			{
				return "?";
			}
			return (string)prefix + parameter;
		}

		/// <summary>
		/// Builds one column-operator-placeholder term per record field, each followed by a space
		/// and joined with AND. It queues one input parameter of size -1 per field into the
		/// parameters stack, not onto the command. Example with no operators and an empty label:
		/// record {id, name} gives id = ? AND name = ? plus two parameters with consecutive
		/// numbers. A null record yields an empty clause.
		/// </summary>
		private string BuildWhereClause(ObjectHashtable rec, ObjectHashtable keys, ObjectHashtable opts, ObjectStack2 parameters)
		{
			if (rec == null)
			{
				return "";
			}

			TextBuilder criteria = new TextBuilder();
			ArrayListEnumerator names = rec.GetKeyList();
			while (names.HasNext())
			{
				string name = (string)names.Next();
				string operat = "=";
				if (opts != null)
				{
					if (opts.ContainsKey(name))
					{
						operat = (string)opts.Get(name);
					}
				}

				string column = name;
				if (keys != null && keys.ContainsKey(column))
				{
					column = (string)keys.Get(column);
				}
				column = settings.g.WrapName(column);

				if (criteria.Length > 0)
				{
					criteria.Append("AND ");
				}
				string parameterName = NextParameterName();
				string placeholder = this.FormatParameter(parameterName);
				// The operator is checked by parsing a sample statement built from this column,
				// operator and placeholder. Anything IsSingleComparison rejects throws before the
				// term is appended.
				if (!IsSingleComparison(column, operat, placeholder))
				{
					throw new LocalizedException("The operator '" + operat + "' is not a valid comparison operator.");
				}
				criteria.Append(column).Append(" ").Append(operat).Append(" ").Append(placeholder).Append(" ");

				int type = GetDefaultSize();
				if (fieldTypes != null && fieldTypes.ContainsKey(name))
				{
					type = (int)fieldTypes.Get(name);
				}
				parameters.Add(new CommandParameter(1, parameterName, rec.Get(name), type, -1));
			}
			return criteria.ToString();
		}

		/// <summary>
		/// Returns false for a null operator, a sample statement that fails to parse, criteria that
		/// is not a single SqlCriteria, or a right side for which IntParser.B is false. Parse
		/// exceptions are swallowed as false.
		/// </summary>
		private static bool IsSingleComparison(string column, string operat, string placeholder)
		{
			if (operat == null)
			{
				return false;
			}
			try
			{
				SqlStatement statement = SqlParser.Parse("SELECT * FROM t WHERE " + column + " " + operat + " " + placeholder).GetStatement();
				if (statement == null)
				{
					return false;
				}
				SqlCriteria criteria = statement.GetCriteria() as SqlCriteria;
				return criteria != null && IntParser.B(criteria.GetRight());
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Acts only in auto-commit mode, so a transaction's connection stays open between
		/// statements. The new command that replaces the old one drops every parameter queued on
		/// it.
		/// </summary>
		protected internal virtual void ReleaseConnection()
		{
			if (settings.f && connection != null && connection.GetNestingLevel() != 0)
			{
				try
				{
					connection.CloseConnection();
					activeConnection.ReleaseCommand();
					activeConnection = connection.CreateCommand();
				}
				catch (Exception exp)
				{
					throw WrapException("db: " + GetDbErrorMessage(exp), exp);
				}
			}
		}

		/// <summary>
		/// Called before each statement, so changes made through SetConnectionInfo take effect on
		/// the next call.
		/// </summary>
		private void ApplyConnectionInfo()
		{
			connection.SetQueryText(GetUser());
			connection.SetDescription(GetPassword());
			connection.SetTitle(this.GetServer());
			connection.SetSchemaName(GetDatabase());
		}

		/// <summary>
		/// Returns the stored wrapper. When none is stored yet, as during construction, it creates
		/// one without storing it.
		/// </summary>
		public DbConnectionWrapper GetOrCreateConnection()
		{
			if (connection == null)
			{
				return this.CreateConnection();
			}
			return connection;
		}

		/// <summary>
		/// Returns the first non-empty text among the message, the inner exception's message, and
		/// the type name with the stack trace.
		/// </summary>
		private static string GetDbErrorMessage(Exception exp)
		{
			if (exp.Message != null && exp.Message.Length > 0)
			{
				return exp.Message;
			}
			if (exp.InnerException != null && exp.InnerException.Message != null && exp.InnerException.Message.Length > 0)
			{
				return exp.InnerException.Message;
			}
			if (exp != null && exp.GetType() != null)
			{
				return exp.GetType().Name + ": " + exp.StackTrace;
			}
			return exp.ToString();
		}

		/// <summary>
		/// Prepares the statement of the current connection, or of the connection of the active transaction.
		/// </summary>
		private void PrepareCommand(DbConnectionWrapper handler, string statement, int sqlExecType)
		{
			// With a transaction id set, the statement moves to the transaction's connection. A
			// fresh command is created there, the queued parameters and the keep flag are copied
			// onto it, and it is bound to the transaction. A nesting level other than 1, or an
			// unknown id, throws.
			if (!StringUtil.aR(transactionId))
			{
				TransactionHolder holder = FindTransaction(transactionId);
				if (holder != null)
				{
					handler = holder.GetConnection();
					if (handler.GetNestingLevel() == 1)
					{
						DbCommandBase sql = handler.CreateCommand();
						for (int n = 0; n < activeConnection.ParamCount(); n++)
						{
							sql.AddParameter(activeConnection.GetParameter(n));
						}
						sql.SetKeep(activeConnection.keepOpen);
						activeConnection = sql;
						activeConnection.SetTransaction(holder.GetTransaction());
					}
					else
					{
						throw new LocalizedException("The connection in transaction " + transactionId + " is closed.");
					}
				}
				else
				{
					throw new LocalizedException("The connection in transaction " + transactionId + " was not found.");
				}
			}

			// A connection at nesting level 0 is opened through OnOpened before the command text,
			// the type and the value of GetResultCode() are set.
			if (handler != null)
			{
				if (handler.GetNestingLevel() == 0)
				{
					handler.OnOpened();
				}
				activeConnection.SetCommandText(statement);
				activeConnection.SetCommandType(sqlExecType);
				activeConnection.SetTimeout(GetResultCode());
			}
		}

		/// <summary>
		/// Returns the reader unread when there is no context or tracking is off. Otherwise it
		/// writes every result set to the context and closes the reader. For command types 4 and 5
		/// it then reads output parameters and pushes them as a final item.
		/// </summary>
		private DataNode ReadResults(DbCommandBase sql, MIRORELContext rbfOut)
		{
			long skip = rowLimit;
			long max = rowOffset;

			DataNode records = sql.ExecuteReader3();
			if (!(rbfOut != null && settings.D))
			{
				return records;
			}

			if (records != null)
			{
				try
				{
					int count = 0;
					do
					{
						// A negative field count is treated as no columns.
						int fieldCount = records.GetFieldCount() < 0 ? 0 : records.GetFieldCount();
						string[] names = new string[fieldCount];

						for (int n = 0; n < fieldCount; n++)
						{
							// Spaces are removed from the column name before GetPathPart and
							// StringUtil.aF process it.
							names[n] = MelmeTro.includes.infoModal_rst.GetPathPart<string>(ItemCollector2.ReplaceText<string, string, string>(records.GetName(n), " ", "", 33, 105), 623, 600);
							if (names[n] == "")
							{
								// Unnamed columns are numbered by position, from 1.
								names[n] = "column" + (n + 1);
							}
							names[n] = StringUtil.aF(names[n]);
						}

						// Only the first row written from each result set also reports column
						// types, through WriteRecord's schemaOnce flag.
						bool firstRow = true;
						int row = 0;
						while (row < skip && records.Read())
						{
							row++;
						}

						row = 0;
						while ((max == -1L || row < max) && !records.IsClosed() && records.Read())
						{
							if (sql.GetCommandType() == 4)
							{
								rbfOut.SetOutput("sp:isreturnitem", "false");
								string parameterName = records.GetText();
								if (parameterName != null)
								{
									rbfOut.SetOutput("sp:parametername", parameterName);
								}
							}
							WriteRecord(rbfOut, records, names, null, null, firstRow);
							count++;
							firstRow = false;
							row++;
						}
					}
					while (records.NextResult());

					// The count spans every result set, not just the first.
					rbfOut.GetMetaItem().SetAttr("prov:count", "" + count);
				}
				finally
				{
					records.Close();
				}

				// Output parameters are read only after the reader is closed.
				if (sql.GetCommandType() == 4 || sql.GetCommandType() == 5)
				{
					sql.ReadOutputs(records);
				}

				if (records.HasData())
				{
					if (sql.GetCommandType() == 4 || sql.GetCommandType() == 5)
					{
						for (int i = 0; i < records.GetNameCount(); i++)
						{
							rbfOut.SetOutput(records.GetNameAt(i), FormatOutputValue(records.GetValueAt(i)));
						}
						rbfOut.SetOutput("sp:isreturnitem", "true");
						rbfOut.PushItem("Stored Procedure call.", "Succesfully executed Stored Procedure " + sql.GetCommandText());
					}
				}
			}
			return records;
		}

		private static string NewTransactionId()
		{
			return Guid.NewGuid().ToString();
		}

		/// <summary>
		/// Saves only byte arrays and returns null for anything else, so WriteRecord writes the
		/// formatted value instead. The directory comes from GetConnectionId with one trailing
		/// slash or backslash removed, and each blob gets a new GUID as its file name. For example,
		/// out/ becomes out\ followed by the GUID.
		/// </summary>
		private string SaveBlob(MIRORELContext rbfOut, DataNode ds, string item, object o)
		{
			if (!(o is byte[]))
			{
				return null;
			}
			byte[] bf = (byte[])o;
			string path;
			try
			{
				MelmeTro.MIRORELFileService service = GetFileService(rbfOut);
				path = settings.t;
				if (path.EndsWith("\\") || path.EndsWith("/"))
				{
					path = ByteConverter.Substring(path, 0, path.Length - 1);
				}
				path = path + "\\" + NewTransactionId();
				OutputStream stream = (OutputStream)service.OpenWrite(path, "w", true);
				stream.u(bf);
				stream.y();
			}
			catch (Exception exp)
			{
				throw WrapException("The output path '" + settings.t + "' can't be found.", exp);
			}

			return path;
		}

		/// <summary>
		/// Writes one output per column of the current row, then pushes the row as an item. When no
		/// code is passed, the item's code is the formatted value of the first column; ReadResults
		/// always passes null for both code and message.
		/// </summary>
		private void WriteRecord(MIRORELContext rbfOut, DataNode ds, string[] record_names, string noresultscode, string noresultsmessage, bool schemaOnce)
		{
			rbfOut.GetOutputItem().ClearAttrs(GetOutputTitle());

			for (int record_i = 0; record_i < record_names.Length; record_i++)
			{
				object name = ds.GetName(record_i);
				object val = null;
				try
				{
					// A value that can't be read is written as null instead of failing the row.
					val = ds.GetValue(record_i);
				}
				catch (Exception)
				{
				}

				if (noresultscode == null && record_i == 0)
				{
					noresultscode = FormatOutputValue(val);
				}

				string item = null;
				// With a non-empty GetConnectionId value, byte-array values go to files, and the
				// output named GetPrefix() plus a colon plus the column name holds the file path.
				if (settings.t != null && settings.t != "")
				{
					item = SaveBlob(rbfOut, ds, name as string, val);
				}

				if (item == null)
				{
					rbfOut.SetOutput(record_names[record_i], FormatOutputValue(val));
				}
				else
				{
					rbfOut.SetOutput(GetPrefix() + ":" + record_names[record_i], item);
				}

				if (schemaOnce)
				{
					rbfOut.SetOutput(record_names[record_i] + "@type", ds.GetDataTypeName(record_i));
				}
			}

			rbfOut.PushItem(noresultscode, noresultsmessage);
		}

		/// <summary>
		/// Null and DBNull become null, DateTime uses DateTimeFormat, byte arrays become (Binary
		/// Data), and anything else goes through ValueHelper2.ConvertToString.
		/// </summary>
		private string FormatOutputValue(object value)
		{
			if (value == null || value is DBNull)
			{
				return null;
			}
			if (value is DateTime)
			{
				FlexDate date = new FlexDate((DateTime)value);
				return date.FormatWith(DateTimeFormat);
			}
			if (value is byte[])
			{
				return "(Binary Data)";
			}
			return ValueHelper2.ConvertToString<object>(value, '\u03C2', 993);
		}

		/// <summary>
		/// Used by ExecuteWithOutputs in its cleanup; any failure while closing is swallowed.
		/// </summary>
		private void CloseConnectionQuietly()
		{
			try
			{
				if (connection != null && connection.GetNestingLevel() != 0)
				{
					connection.CloseConnection();
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Reads the whole file by repeating reads into one buffer until a read returns no bytes.
		/// The buffer is sized once, before reading starts.
		/// </summary>
		private static byte[] ReadFile(MIRORELContext rbfOut, string path)
		{
			MelmeTro.MIRORELFileService service = GetFileService(rbfOut);
			try
			{
				OutputStream stream = (OutputStream)service.Open(path, "r", false);
				int length = stream.j();
				byte[] buffer = new byte[length];
				int offset = 0;
				int read;
				while ((read = stream.n(buffer, offset, length - offset)) > 0)
				{
					offset += read;
				}
				stream.y();
				return buffer;
			}
			catch (Exception exp)
			{
				throw WrapException("The file '" + path + "' can't be read.", exp);
			}
		}

		/// <summary>
		/// The context must supply a file.service service; without one the call throws.
		/// </summary>
		private static MelmeTro.MIRORELFileService GetFileService(MIRORELContext rbfOut)
		{
			MelmeTro.MIRORELFileService service = (MelmeTro.MIRORELFileService)rbfOut.GetService("file.service");
			if (service == null)
			{
				throw new LocalizedException("The Service 'file.service' can not be found.");
			}
			return service;
		}

		/// <summary>
		/// Expired holders are removed under the lock, then rolled back and closed outside it, so
		/// no database call runs while TransactionLock is held. Every holder is processed even
		/// after a failure, and only the last error is rethrown.
		/// </summary>
		private void CleanupExpiredTransactions()
		{
			TypedStack<TransactionHolder> expired = new TypedStack<TransactionHolder>();
			lock (TransactionLock)
			{
				ArrayListEnumerator keys = (ArrayListEnumerator)Transactions.GetKeyList();
				while (keys.HasNext())
				{
					object key = keys.Next();
					TransactionHolder holder = (TransactionHolder)Transactions.Get(key);
					if (holder != null && holder.IsCompleted())
					{
						expired.Add(holder);
						Transactions.RemoveAndReturn(key);
					}
				}
			}

			Exception error = null;
			foreach (TransactionHolder holder in expired)
			{
				try
				{
					DbConnectionWrapper db = holder.GetConnection();
					if (db != null && db.GetNestingLevel() != 0)
					{
						try
						{
							holder.GetTransaction().Rollback();
						}
						finally
						{
							// The connection is closed even when the rollback throws.
							db.CloseConnection();
						}
					}
				}
				catch (Exception exp)
				{
					error = exp;
				}
			}

			if (error != null)
			{
				throw WrapException("db: " + GetDbErrorMessage(error), error);
			}
		}

		/// <summary>
		/// Only the text true, ignoring case, enables the check; a missing input or a null context
		/// disables it.
		/// </summary>
		private bool IsParameterizedQueryEnforced(MIRORELContext rbfOut)
		{
			if (rbfOut == null)
			{
				return false;
			}
			string value = rbfOut.GetInput("EnforceParameterizedQuery");
			return value != null && ByteConverter.EqualsOrdinalIgnoreCase(value, "true");
		}

		/// <summary>
		/// Parses the query and requires every comparison value and every inserted or updated
		/// column value to be a parameter. Statements other than select, insert, update and delete
		/// are rejected.
		/// </summary>
		private static void CheckParameterizedQuery(string query)
		{
			var emptyQuery = @"This query cannot be parsed for verification. Please set the EnforceParameterizedQuery option to false to execute this query.";

			ISqlCloneable sqlQ = null;

			if (query != null)
			{
				// The INSERT OR REPLACE form is rewritten to a plain INSERT INTO before parsing;
				// 23 is the length of the prefix being replaced.
				if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(query, "INSERT OR REPLACE INTO ", 745, 705))
				{
					query = "INSERT INTO " + ByteConverter.SubstringFrom(query, 23);
				}
			}

			try
			{
				sqlQ = SqlParser.Parse(query).GetStatement();
			}
			catch (Exception exp)
			{
				throw WrapException(emptyQuery, exp);
			}

			var e = @"A non-parameterized query was detected. Please use a parameterized query or set the EnforceParameterizedQuery option to false.";
			SqlStatement statement = sqlQ as SqlStatement;
			if (statement is SqlSelectStatement)
			{
				if (!CheckCriteria(statement.GetCriteria()))
				{
					throw new LocalizedException(e);
				}
			}
			else if (statement is SqlInsertStatement)
			{
				if (!CheckColumns(statement.GetColumns()))
				{
					throw new LocalizedException(e);
				}
			}
			else if (statement is SqlUpdateStatement)
			{
				if (!CheckColumns(statement.GetColumns()))
				{
					throw new LocalizedException(e);
				}
				if (!CheckCriteria(statement.GetCriteria()))
				{
					throw new LocalizedException(e);
				}
			}
			else if (statement is SqlDeleteStatement)
			{
				if (!CheckCriteria(statement.GetCriteria()))
				{
					throw new LocalizedException(e);
				}
			}
			else
			{
				throw new LocalizedException(emptyQuery);
			}
		}

		/// <summary>
		/// Walks SqlCondition nodes recursively and requires both sides to pass. A single
		/// SqlCriteria passes when its right side satisfies IntParser.B, when the operator is IS or
		/// IS NOT, or when the right side is a column. Any other node type passes.
		/// </summary>
		private static bool CheckCriteria(SqlConditionNode criteria)
		{
			if (criteria is SqlCriteria)
			{
				SqlCriteria c = (SqlCriteria)criteria;
				if (!IntParser.B(c.GetRight()))
				{
					if (c.GetOperator() == ComparisonType.IS || c.GetOperator() == ComparisonType.IS_NOT)
					{
						return true;
					}
					if (!(c.GetRight() is SqlColumn))
					{
						return false;
					}
				}
			}
			else if (criteria is SqlCondition)
			{
				SqlCondition c = (SqlCondition)criteria;
				if (!(CheckCriteria((SqlConditionNode)c.GetLeft()) && CheckCriteria((SqlConditionNode)c.GetRight())))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// A null collection passes; otherwise each SqlColumn entry must report IsValueParameter.
		/// </summary>
		private static bool CheckColumns(SqlCollection<SqlColumn> columns)
		{
			if (columns != null)
			{
				for (int i = 0; i < columns.Size(); i++)
				{
					ISqlElement e = columns.Get(i);
					if (e is SqlColumn && !((SqlColumn)e).IsValueParameter())
					{
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Serialized on TransactionLock, like every other registry access.
		/// </summary>
		private static void PutTransaction(object transactionId, object db)
		{
			lock (TransactionLock)
			{
				Transactions.Put(transactionId, db);
			}
		}

		private static TransactionHolder FindTransaction(object transactionId)
		{
			TransactionHolder db;
			lock (TransactionLock)
			{
				db = (TransactionHolder)Transactions.Get(transactionId);
			}
			return db;
		}

		/// <summary>
		/// Removing an id that is not registered does nothing.
		/// </summary>
		private static void RemoveTransaction(object transactionId)
		{
			lock (TransactionLock)
			{
				if (Transactions.ContainsKey(transactionId))
				{
					Transactions.RemoveAndReturn(transactionId);
				}
			}
		}

		/// <summary>
		/// Any other exception is wrapped with DbCrud as the source and msg as its message.
		/// </summary>
		private static MIRORELException WrapException(string msg, Exception cause)
		{
			// Exceptions that are already MIRORELException pass through unchanged, so their message is
			// not wrapped twice.
			if (cause is MIRORELException)
			{
				return (MIRORELException)cause;
			}
			return new MIRORELException("DbCrud", msg, cause);
		}

		/// <summary>
		/// Pairs a transaction with the connection it runs on and an expiry.
		/// CleanupExpiredTransactions rolls back and closes holders whose IsCompleted returns true.
		/// </summary>
		internal sealed class TransactionHolder
		{
			private DbConnectionWrapper connection;
			private FlexDate expiry;
			private Sqg.TransactionToken token = new Sqg.TransactionToken();

			/// <summary>
			/// The timeout argument, which BeginTransactionOn takes from retryLimit, is added to
			/// the expiry as hours.
			/// </summary>
			public TransactionHolder(DbConnectionWrapper connection, int timeout, IDbTransaction transaction)
			{
				this.connection = connection;
				expiry = FlexDate.Empty();
				expiry.AddHours(timeout);
				token.P = transaction;
			}

			/// <summary>
			/// Compares a fresh FlexDate.Empty() with the stored expiry and returns true once the
			/// fresh value is the greater.
			/// </summary>
			public bool IsCompleted()
			{
				return FlexDate.Empty().CompareTo(expiry) > 0;
			}

			public DbConnectionWrapper GetConnection()
			{
				return connection;
			}

			public IDbTransaction GetTransaction()
			{
				return (IDbTransaction)token.P;
			}
		}
	}
}
