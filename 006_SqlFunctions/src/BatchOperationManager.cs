/*
 * Queues INSERT, UPDATE, DELETE and UPSERT statements as rows in per-table staging tables and
 * later applies each staging table to its real table with one set-based statement. AddBatch
 * classifies a statement, rewrites its values and criteria into an INSERT into a staging table
 * named after the target and the operation, runs that insert at once, and records an entry both in
 * the matching BatchCommandGroup and in one ordered list. ExecuteBatch runs the groups by
 * operation kind, reads per-row outcomes from a LastResultInfo table, commits or rolls back, and
 * returns one value per queued statement in queue order. ClearBatch drops the staging tables and
 * resets state, and an AddBatch after a run clears first, so one manager holds one batch at a
 * time.
 */
using System;

using EvdeFen.Sql;

namespace SqlFunctions
{
	internal class BatchOperationManager: IBatchOperationMgr
	{
		/// <summary> SqlFunctions.CacheDataConnection </summary>
		private CacheDataConnection connection;

		/// <summary> SqlFunctions.TypedHashtable&lt;string, SqlFunctions.BatchCommandGroup&gt; </summary>
		protected internal TypedHashtable<string, BatchCommandGroup> groups;

		/// <summary> SqlFunctions.ExpressionList&lt;SqlFunctions.BatchEntry&gt; </summary>
		private ExpressionList<BatchEntry> entries;

		/// <summary> bool </summary>
		private bool executed;

		/// <summary> int </summary>
		private int batchId = 1;

		/// <summary> SqlFunctions.BatchOperationManager(SqlFunctions.CacheDataConnection) </summary>
		/// <param name="connection"> connection </param>
		public BatchOperationManager(CacheDataConnection connection)
		{
			this.connection = connection;
			groups = new TypedHashtable<string, BatchCommandGroup>();
			entries = new ExpressionList<BatchEntry>();
			executed = false;
		}

		/// <summary> public void AddBatch(SqlParser query); </summary>
		/// <param name="query"> query </param>
		public void AddBatch(SqlParser query)
		{
			AddBatch(query, null);
		}

		/// <summary> public void AddBatch(SqlParser query, QueryParameterCollection queryParameters); </summary>
		/// <param name="query"> query </param>
		/// <param name="queryParameters"> queryParameters </param>
		public void AddBatch(SqlParser query, QueryParameterCollection queryParameters)
		{
			if (!(MySqlDbOptions.optionBuilder.GetConfigAsBoolean(DbOptions.IsBulkModeSupport)))
			{
				throw new Exception(ErrorFactory.Format("Batch operations are not supported.", new object[] {  }));
			}
			// Adding after a completed run discards the previous batch and drops its staging
			// tables.
			if (executed)
			{
				ClearBatch();
			}
			// The suffix keeps different operations on one table in separate staging tables, e.g.
			// "[T@INSERT#Temp]" and "[T@DELETE#Temp]".
			int operation = 0;
			string operationStr = null;
			SqlStatement statement = query.GetStatement();
			if (statement is SqlInsertStatement)
			{
				operation = 1;
				operationStr = "@INSERT";
			}
			else if (statement is SqlUpdateStatement)
			{
				operation = 2;
				operationStr = "@UPDATE";
			}
			else if (statement is SqlDeleteStatement)
			{
				operation = 3;
				operationStr = "@DELETE";
			}
			else if (statement is SqlUpsertStatement)
			{
				operation = 4;
				operationStr = "@UPSERT";
			}
			else
			{
				throw new Exception(ErrorFactory.Format("The query cannot be executed: {0} is not supported.", new object[] { query.GetOriginal() }));
			}
			// With catalog "db", schema "dbo", name "T" and an update, the target becomes
			// "[db].[dbo].[T]" and the staging table "[db].[dbo].[T@UPDATE#Temp]"; empty parts are
			// skipped, and a null table leaves both paths empty.
			string sourcePath = "";
			string destPath = "";
			SqlTable table = query.GetStatement().GetTable();
			if ((table != null) && (!(Utilities.IsNullOrEmpty(table.GetCatalog()))))
			{
				sourcePath += "[" + table.GetCatalog() + "].";
				destPath += "[" + table.GetCatalog() + "].";
			}
			if ((table != null) && (!(Utilities.IsNullOrEmpty(table.GetSchema()))))
			{
				sourcePath += "[" + table.GetSchema() + "].";
				destPath += "[" + table.GetSchema() + "].";
			}
			if ((table != null) && (!(Utilities.IsNullOrEmpty(table.GetName()))))
			{
				sourcePath += "[" + table.GetName() + "]";
				destPath += "[" + table.GetName() + operationStr + "#Temp]";
			}
			SqlParser insQ = null;
			try
			{
				// The staging row holds the statement's own columns followed by the columns named
				// in its criteria; parameter markers are kept so the caller's parameters bind when
				// the insert runs.
				TextBuilder insQCols = new TextBuilder();
				TextBuilder insQVals = new TextBuilder();
				CollectColumns(query, insQCols, insQVals);
				TextBuilder sb = new TextBuilder();
				sb.Append("INSERT INTO ").Append(destPath).Append(" (").Append(insQCols.ToString()).Append(") VALUES (").Append(insQVals.ToString()).Append(")");
				insQ = SqlParser.Parse(sb.ToString());
			}
			catch (Exception sqlex)
			{
				// Rewrite or parse failures surface as a plain Exception carrying the formatted
				// message.
				throw new Exception(ErrorFormatter.GetMessage(sqlex));
			}
			// If a group with the same key exists it is reused and the new object discarded, so
			// all statements of one kind on one table share a group.
			BatchCommandGroup batchJobInfo = new BatchCommandGroup(sourcePath, destPath, operation);
			string batchJobKey = batchJobInfo.GetKey();
			if (groups.ContainsKey(batchJobKey))
			{
				batchJobInfo = groups.Get(batchJobKey);
			}
			else
			{
				groups.Replace(batchJobKey, batchJobInfo);
			}
			BatchEntry insInfo = new BatchEntry(insQ, queryParameters);
			{
				StatementBase cmd = new SqliteTempTableCommand();
				cmd.Context = connection;
				cmd.Behavior = 0;
				cmd.CommandType = 1;
				cmd.ParsedQuery = insQ;
				try
				{
					// The row is written at once with the caller's parameters, so a bad row throws
					// here and is never added to the run, nor listed.
					cmd.Execute(queryParameters);
				}
				catch (Exception ex)
				{
					throw new Exception(ErrorFormatter.GetMessage(ex));
				}
				finally
				{
					// Runs whether or not the insert threw.
					cmd.ClearState();
				}
			}
			// Reached only after the staging insert succeeded, so the group and the overall list
			// stay in step.
			batchJobInfo.AddEntry(insInfo);
			entries.Add(insInfo);
			batchJobInfo.IncrementUse();
			// Merges this row's columns into the group, so the group's column list is the union
			// over its entries in first-seen order.
			foreach (SqlColumn col in insQ.GetInsert().GetColumns())
			{
				batchJobInfo.AddColumn(col.GetColumnName());
			}
		}

		/// <summary> public void ClearBatch(); </summary>
		public void ClearBatch()
		{
			if (!(MySqlDbOptions.optionBuilder.GetConfigAsBoolean(DbOptions.IsBulkModeSupport)))
			{
				throw new Exception(ErrorFactory.Format("Batch operations are not supported.", new object[] {  }));
			}
			try
			{
				if (groups != null)
				{
					ListEnumerator keys = groups.GetKeyList();
					{
						// Each group's staging table is dropped through the connection's command
						// factory.
						BulkRowsTable cmdDdl = connection.GetCommandFactory();
						while (keys.HasMore())
						{
							string batchTableName = (string)keys.NextItem();
							BatchCommandGroup insInfo = groups.Get(batchTableName);
							if (insInfo != null)
							{
								cmdDdl.DropTable(insInfo.GetTempTableName());
							}
						}
					}
				}
			}
			catch (Exception)
			{
			}
			finally
			{
				// State is reset whether or not the drops succeed; an exception from a drop is
				// caught and discarded above.
				groups.Clear();
				entries.Clear();
				executed = false;
			}
		}

		/// <summary> public int[] ExecuteBatch(); </summary>
		public int[] ExecuteBatch()
		{
			if (!(MySqlDbOptions.optionBuilder.GetConfigAsBoolean(DbOptions.IsBulkModeSupport)))
			{
				throw new Exception(ErrorFactory.Format("Batch operations are not supported.", new object[] {  }));
			}
			// A second call without new AddBatch calls runs nothing and returns an empty array.
			if (executed)
			{
				return new int[] {  };
			}
			bool oldAutoCommit = false;
			try
			{
				// Autocommit is turned off only if the connection property allows it (default
				// true) and it is currently on; oldAutoCommit records whether it was switched, so
				// the finally block restores only what was changed.
				if (connection.GetBooleanProperty("DisableAutoCommitInBatch", true) && GetAutoCommit())
				{
					oldAutoCommit = SetAutoCommit(false);
				}
			}
			catch (Exception ignore)
			{
				// A failure while switching autocommit is recorded on the connection with level 2
				// and the batch goes on.
				connection.SetAttribute(ignore.Message, 2);
			}
			try
			{
				// Groups run inserts first, then updates, then upserts, and deletes last.
				ExecuteOperation(1);
				ExecuteOperation(2);
				ExecuteOperation(4);
				ExecuteOperation(3);
				// Failures inside ExecuteOperation are stored on entries, not thrown, so reaching
				// the commit does not mean every row succeeded; only an exception escaping here
				// leads to the rollback below.
				connection.CommitChanges();
				int size = 0;
				if (entries != null)
				{
					size = entries.GetCount();
				}
				// Each value is the 1 or 0 status ExecuteOperation set, in queue order.
				int[] results = new int[size];
				for (int i = 0; i < size; ++i)
				{
					results[i] = entries.GetAt(i).GetAffectedRows();
				}
				executed = true;
				return results;
			}
			catch (Exception ex)
			{
				connection.RollbackChanges();
				// executed stays false after a failure, so ExecuteBatch can be called again on the
				// same queue.
				throw new NamedException("Batch", ErrorFormatter.GetMessage(ex));
			}
			finally
			{
				batchId++;
				if (oldAutoCommit)
				{
					SetAutoCommit(true);
				}
			}
		}

		/// <summary> public int GetBatchAffectedRows(int index); </summary>
		/// <param name="index"> index </param>
		public int GetBatchAffectedRows(int index)
		{
			// An out-of-range index returns 0 instead of throwing; GetBatchError likewise returns
			// null.
			if ((index > -1) && (index < entries.GetCount()))
			{
				return entries.GetAt(index).GetAffectedRows();
			}
			return 0;
		}

		/// <summary> public Exception GetBatchError(int index); </summary>
		/// <param name="index"> index </param>
		public Exception GetBatchError(int index)
		{
			if ((index > -1) && (index < entries.GetCount()))
			{
				return entries.GetAt(index).GetError();
			}
			return null;
		}

		/// <summary> public int GetBatchCount(); </summary>
		public int GetBatchCount()
		{
			int result = entries.GetCount();
			return result;
		}

		/// <summary> void SqlFunctions.BatchOperationManager.ExecuteOperation(int) </summary>
		/// <param name="op"> op </param>
		private void ExecuteOperation(int op)
		{
			int logLv = connection.GetVerbosity();
			// Runs one statement per group of the given kind; a failure is kept in bgEx instead of
			// thrown, so the remaining groups still run.
			BatchCommandGroup[] jobInfos = this.GetGroups(op);
			foreach (BatchCommandGroup jobInfo in jobInfos)
			{
				string insQ = null;
				{
					StatementBase cmd = null;
					System.Exception bgEx = null;
					try
					{
						insQ = jobInfo.BuildQuery();
						cmd = new StatementFactory().CreateStatement(connection, 1, insQ);
						cmd.SetVariable("batchid", batchId);
						cmd.Execute(null);
					}
					catch (System.Exception ex)
					{
						bgEx = ex;
						if (logLv > 0)
						{
							connection.SetAttribute(ErrorFormatter.GetMessage(ex), 0);
						}
					}
					finally
					{
						if (cmd != null)
						{
							cmd.ClearState();
						}
					}
					BulkRowsTable c = connection.GetCommandFactory();
					Binding[] results;
					// Per-row outcomes are read only when the group's statement succeeded and
					// LastResultInfo exists; otherwise every entry gets status 0.
					if (bgEx == null && c.TableExists("LastResultInfo"))
					{
						results = c.QueryRows("LastResultInfo");
					}
					else
					{
						results = new Binding[] {  };
					}
					BatchEntry[] infos = jobInfo.GetEntries();
					// Result row i is matched to entry i by position; entries past the end of the
					// results get status 0 and no error.
					for (int i = 0; i < infos.Length; ++i)
					{
						System.Exception error = null;
						BatchEntry info = infos[i];
						int status = 0;
						if (i < results.Length)
						{
							var tagsMap = results[i];
							if (tagsMap != null)
							{
								if (Utilities.ParseBool(tagsMap.GetString("Success"), false))
								{
									status = 1;
								}
								string errMsg = tagsMap.GetString("ErrorMessage");
								string errCode = tagsMap.GetString("ErrorStatusCode");
								// A missing status code falls back to "BatchException", and an
								// error is created only when a message is present.
								errCode = Utilities.IsNullOrEmpty(errCode) ? "BatchException" : errCode;
								if (!(Utilities.IsNullOrEmpty(errMsg)))
								{
									error = ErrorFactory.Create(errCode, errMsg, new object[] {  });
								}
							}
						}
						// A statement-level failure overrides any per-row error, so every entry of
						// a failed group carries the same exception.
						System.Exception ex = ((bgEx == null) ? error : bgEx);
						info.SetAffectedRows(status);
						info.SetError(ex);
						if ((logLv > 0) && (ex != null))
						{
							connection.SetAttribute(ErrorFormatter.GetMessage(ex), 0);
						}
					}
				}
			}
		}

		/// <summary> SqlFunctions.BatchCommandGroup[] SqlFunctions.BatchOperationManager.GetGroups(int) </summary>
		/// <param name="operation"> operation </param>
		private BatchCommandGroup[] GetGroups(int operation)
		{
			// Keeps the groups whose operation code matches, in the order the hashtable enumerates
			// its keys.
			ExpressionList<BatchCommandGroup> infoList = new ExpressionList<BatchCommandGroup>();
			if (groups != null)
			{
				ListEnumerator keys = groups.GetKeyList();
				while (keys.HasMore())
				{
					string key = (string)keys.NextItem();
					BatchCommandGroup info = groups.Get(key);
					if (info.GetOperationType() == operation)
					{
						infoList.Add(info);
					}
				}
			}
			BatchCommandGroup[] result = infoList.ToTypedArray(typeof(BatchCommandGroup));
			return result;
		}

		/// <summary> void SqlFunctions.BatchOperationManager.CollectColumns(EvdeFen.Sql.SqlParser, SqlFunctions.TextBuilder, SqlFunctions.TextBuilder) </summary>
		/// <param name="parser"> parser </param>
		/// <param name="cols"> cols </param>
		/// <param name="vals"> vals </param>
		private static void CollectColumns(SqlParser parser, TextBuilder cols, TextBuilder vals)
		{
			// For "UPDATE T SET A = @a WHERE Id = @id" the columns become "[A], [Id]" and the
			// values "@a, @id", set columns first and criteria columns after.
			SqlStatement stmt = parser.GetStatement();
			AppendColumns(stmt.GetColumns(), cols, vals);
			AppendCriteria(stmt.GetCriteria(), cols, vals);
		}

		/// <summary> void SqlFunctions.BatchOperationManager.AppendColumns(EvdeFen.Sql.SqlCollection&lt;EvdeFen.Sql.SqlColumn&gt;, SqlFunctions.TextBuilder, SqlFunctions.TextBuilder) </summary>
		/// <param name="cols"> cols </param>
		/// <param name="colSqlExp"> colSqlExp </param>
		/// <param name="valSqlExp"> valSqlExp </param>
		private static void AppendColumns(SqlCollection<SqlColumn> cols, TextBuilder colSqlExp, TextBuilder valSqlExp)
		{
			foreach (SqlColumn col in cols)
			{
				if (colSqlExp.GetLength() > 0)
				{
					colSqlExp.Append(", ");
					valSqlExp.Append(", ");
				}
				colSqlExp.Append("[").Append(col.GetColumnName()).Append("]");
				// Parameter markers are copied by name; literal values are evaluated, a NULL value
				// is written as NULL and anything else is quoted, so O'Brien becomes 'O''Brien'.
				if (col.IsValueParameter())
				{
					valSqlExp.Append(((SqlGeneralColumn)col).GetValueParameterName());
				}
				else
				{
					SqlValue val = col.EvaluateValue();
					if (val.GetValueType() == SqlValueType.NULL)
					{
						valSqlExp.Append("NULL");
					}
					else
					{
						valSqlExp.Append("'").Append(EscapeLiteral(val.GetValueAsString(""))).Append("'");
					}
				}
			}
		}

		/// <summary> void SqlFunctions.BatchOperationManager.AppendCriteria(EvdeFen.Sql.SqlConditionNode, SqlFunctions.TextBuilder, SqlFunctions.TextBuilder) </summary>
		/// <param name="cn"> cn </param>
		/// <param name="colSqlExp"> colSqlExp </param>
		/// <param name="valSqlExp"> valSqlExp </param>
		private static void AppendCriteria(SqlConditionNode cn, TextBuilder colSqlExp, TextBuilder valSqlExp)
		{
			// Only a comparison with a column on one side adds a column; the other side supplies a
			// parameter or value, e.g. "Id = @id" adds [Id] with @id.
			if (cn is SqlCriteria)
			{
				SqlCriteria cri = (SqlCriteria)cn;
				string colNameStr = null;
				string paramName = null;
				SqlValue val = null;
				if (cri.IsLeftParameter())
				{
					paramName = ((SqlValueExpression)cri.GetLeft()).GetParameterName();
				}
				else if (cri.GetLeft() is SqlGeneralColumn)
				{
					colNameStr = ((SqlGeneralColumn)cri.GetLeft()).GetColumnName();
				}
				else if (cri.GetLeft() is SqlValueExpression)
				{
					val = ((SqlValueExpression)cri.GetLeft()).Evaluate();
				}
				else if (cri.GetLeft() is SqlFormulaColumn)
				{
					val = ((SqlFormulaColumn)cri.GetLeft()).Evaluate();
				}
				// Right-hand results overwrite left-hand ones, so with a column on both sides the
				// right column is used.
				if (cri.IsRightParameter())
				{
					paramName = ((SqlValueExpression)cri.GetRight()).GetParameterName();
				}
				else if (cri.GetRight() is SqlGeneralColumn)
				{
					colNameStr = ((SqlGeneralColumn)cri.GetRight()).GetColumnName();
				}
				else if (cri.GetRight() is SqlValueExpression)
				{
					val = ((SqlValueExpression)cri.GetRight()).Evaluate();
				}
				else if (cri.GetRight() is SqlFormulaColumn)
				{
					val = ((SqlFormulaColumn)cri.GetRight()).Evaluate();
				}
				if (!(Utilities.IsNullOrEmpty(colNameStr)))
				{
					if (colSqlExp.GetLength() > 0)
					{
						colSqlExp.Append(", ");
						valSqlExp.Append(", ");
					}
					colSqlExp.Append("[").Append(colNameStr).Append("]");
					if (paramName != null)
					{
						valSqlExp.Append(paramName);
					}
					else if (val.GetValueType() == SqlValueType.NULL)
					{
						valSqlExp.Append("NULL");
					}
					else
					{
						valSqlExp.Append("'").Append(EscapeLiteral(val.GetValueAsString(""))).Append("'");
					}
				}
			}
			else if (cn is SqlCondition)
			{
				// Both branches of a compound condition are walked left to right; the connective
				// joining them is not recorded.
				SqlCondition scn = (SqlCondition)cn;
				if (scn.GetLeft() is SqlConditionNode)
				{
					AppendCriteria((SqlConditionNode)scn.GetLeft(), colSqlExp, valSqlExp);
				}
				if (scn.GetRight() is SqlConditionNode)
				{
					AppendCriteria((SqlConditionNode)scn.GetRight(), colSqlExp, valSqlExp);
				}
			}
		}

		/// <summary> string SqlFunctions.BatchOperationManager.EscapeLiteral(string) </summary>
		/// <param name="value"> value </param>
		private static string EscapeLiteral(string value)
		{
			// Doubles single quotes so the value stays one SQL string literal; null passes
			// through.
			return (value == null) ? null : value.Replace("'", "''");
		}

		/// <summary> bool SqlFunctions.BatchOperationManager.GetAutoCommit() </summary>
		private bool GetAutoCommit()
		{
			IDataAccess access = connection.GetDataAccess();
			// With no data access, autocommit counts as off, so ExecuteBatch will not try to
			// change it.
			bool result = ((access != null) ? access.GetAutoCommit() : false);
			return result;
		}

		/// <summary> bool SqlFunctions.BatchOperationManager.SetAutoCommit(bool) </summary>
		/// <param name="autoCommit"> autoCommit </param>
		private bool SetAutoCommit(bool autoCommit)
		{
			IDataAccess access = connection.GetDataAccess();
			if (access != null)
			{
				access.SetAutoCommit(autoCommit);
				// True tells the caller the change was applied and should be undone later.
				return true;
			}
			return false;
		}
	}
}
