/*
 * Collects insert, update, delete and upsert statements into per-table staging tables, then
 * applies each staging table to its target with one set-based statement. AddBatch classifies a
 * parsed statement and derives the target and staging names. It inserts the row into the staging
 * table right away and records a BatchItem both in the matching BatchEntry and in the shared
 * ordered list state.Observers. ExecuteBatch runs the entries grouped by operation, reads per-row
 * outcomes back, and then commits or rolls back. ClearBatch drops the staging tables and resets
 * the shared state, and AddBatch calls it itself once a batch has executed.
 */
using System;
using System.Collections;
using System.Globalization;
using EvdeFen.Sql;
using MelmeTro;

namespace Asn1Codec
{
	public class SqlBatchManager : IBatchOperationMgr
	{
		/// <summary>
		/// One BatchEntry per staging key. Several AddBatch calls aimed at one table and operation
		/// share a single entry.
		/// </summary>
		protected internal TypedHashtable<string, BatchEntry> statements;
		/// <summary>
		/// Set after a successful ExecuteBatch. It makes repeated ExecuteBatch calls return an
		/// empty array and makes the next AddBatch start a fresh batch.
		/// </summary>
		private bool executed;
		/// <summary>
		/// Passed to each generated statement as the batchid variable. It grows after every
		/// execution attempt, whether it succeeded or failed.
		/// </summary>
		private int batchId = 1;
		/// <summary>
		/// Settings holds the connection. Observers holds every BatchItem in AddBatch order, which
		/// is also the order of the returned results.
		/// </summary>
		private CipherLogBase.CipherConfig state = new CipherLogBase.CipherConfig();

		public SqlBatchManager(ApiServerConnectionBase connection)
		{
			state.Settings = connection;
			statements = new TypedHashtable<string, BatchEntry>();
			state.Observers = new TypedList<BatchItem>();
			executed = false;
		}

		public void AddBatch(SqlParser parser)
		{
			AddBatch(parser, null);
		}

		public void AddBatch(SqlParser parser, QueryParameterCollection parameters)
		{
			int operation;
			string suffix;
			string tableName;
			string tempTableName;
			SqlParser insertParser;

			// Batching requires the bulk-mode option. The same check guards ClearBatch and
			// ExecuteBatch.
			if (!ConfigReader.i.GetConfigAsBoolean(DbOptions.IsBulkModeSupport))
			{
				throw new Exception(ErrorFactory2.a("Batch operations are not supported.", new object[0]));
			}
			// A batch that has already run is cleared first, so its staging tables and results do
			// not mix with the new rows.
			if (executed)
			{
				ClearBatch();
			}
			// Each statement kind maps to an operation code and a suffix that makes the staging
			// table name unique per operation.
			ISqlCloneable statement = parser.GetStatement();
			if (statement is SqlInsertStatement)
			{
				operation = 1;
				suffix = "@INSERT";
			}
			else
			{
				if (statement is SqlUpdateStatement)
				{
					operation = 2;
					suffix = "@UPDATE";
				}
				else
				{
					if (statement is SqlDeleteStatement)
					{
						operation = 3;
						suffix = "@DELETE";
					}
					else
					{
						if (statement is SqlUpsertStatement)
						{
							operation = 4;
							suffix = "@UPSERT";
						}
						else
						{
							throw new Exception(ErrorFactory2.a("The query cannot be executed: {0} is not supported.", new object[1] { parser.GetOriginal() }));
						}
					}
				}
			}
			tableName = "";
			tempTableName = "";
			// Catalog, schema and name each add a bracketed segment to both names. Example:
			// catalog C, schema S, table T and an insert give target [C].[S].[T] and staging
			// [C].[S].[T@INSERT#Temp].
			SqlTable table = parser.GetStatement().GetTable();
			if (table != null && !StringUtil.aR(table.GetCatalog()))
			{
				tableName = ParameterHandlerBase.ConcatStrings<string, string, string, string>(tableName, "[", table.GetCatalog(), "].", '\u0082', 171);
				tempTableName = ParameterHandlerBase.ConcatStrings<string, string, string, string>(tempTableName, "[", table.GetCatalog(), "].", '\u0128', 257);
			}
			if (table != null && !StringUtil.aR(table.GetSchema()))
			{
				tableName = ParameterHandlerBase.ConcatStrings<string, string, string, string>(tableName, "[", table.GetSchema(), "].", '\u02C6', 751);
				tempTableName = ParameterHandlerBase.ConcatStrings<string, string, string, string>(tempTableName, "[", table.GetSchema(), "].", '\u014A', 355);
			}
			if (table != null && !StringUtil.aR(table.GetName()))
			{
				tableName = ParameterHandlerBase.ConcatStrings<string, string, string, string>(tableName, "[", table.GetName(), "]", '\u03D8', 1009);
				tempTableName = MelmeTro.help.odata.pg_datevalueformatters_rst.ConcatStrings(new string[5] { tempTableName, "[", table.GetName(), suffix, "#Temp]" }, 946, 943);
			}
			try
			{
				TextBuilder columns = new TextBuilder();
				TextBuilder values = new TextBuilder();
				// Whatever the operation, the statement's column list and any column comparisons
				// in its criteria become one row of an INSERT into the staging table.
				CollectColumnsAndValues(parser, columns, values);
				TextBuilder sql = new TextBuilder();
				sql.Append("INSERT INTO ").Append(tempTableName).Append(" (").Append(ValueHelper2.ConvertToString<object>(columns, '\u0174', 343)).Append(") VALUES (").Append(ValueHelper2.ConvertToString<object>(values, '\u029A', 697)).Append(")");
				insertParser = SqlParser.Parse(ValueHelper2.ConvertToString<object>(sql, '\u02B1', 658));
			}
			catch (Exception ex)
			{
				// Rethrown with the inner text only. Nothing has been staged or recorded yet.
				throw new Exception(MimeCodecException.GetExceptionText(ex));
			}
			// A new entry is built on every call but stored only when its key is new. Otherwise
			// the stored entry for the same staging table is used and the new one is dropped.
			BatchEntry entry = new BatchEntry(tableName, tempTableName, operation);
			string key = entry.ComputeKey();
			if (MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(statements, key, 376, 327))
			{
				entry = statements.Get2(key);
			}
			else
			{
				statements.Put(key, entry);
			}
			// Items are recorded only after the staging insert succeeds, so each item's position
			// matches its staged row.
			BatchItem item = new BatchItem(insertParser, parameters);
			// The staging row is written immediately, with the caller's parameters bound to the
			// parameter names copied into the VALUES list.
			BaseDataStatement query = new MetadataQuery();
			query.ConnectionContext = state.Settings;
			query.Behavior = 0;
			query.CommandType = 1;
			query.Parser = insertParser;
			try
			{
				query.ExecuteQuery2(parameters);
			}
			catch (Exception ex)
			{
				throw new Exception(MimeCodecException.GetExceptionText(ex));
			}
			finally
			{
				query.CloseResources();
			}
			entry.AddItem(item);
			state.Observers.Add(item);
			entry.IncrementExecutionCount();
			// Columns of every staged row are merged into the entry, so BuildSql covers any column
			// that any row used.
			foreach (SqlColumn column in insertParser.GetInsert().GetColumns())
			{
				entry.AddColumn(column.GetColumnName());
			}
		}

		/// <summary>
		/// Drops every staging table named by the stored entries, then empties the entries and the
		/// item list and clears executed. Errors while dropping are swallowed so that the reset in
		/// finally still runs.
		/// </summary>
		public void ClearBatch()
		{
			if (!ConfigReader.i.GetConfigAsBoolean(DbOptions.IsBulkModeSupport))
			{
				throw new Exception(ErrorFactory2.a("Batch operations are not supported.", new object[0]));
			}
			try
			{
				if (statements != null)
				{
					ArrayListEnumerator keys = statements.GetKeyList();
					BulkRowsStore store = state.Settings.GetQueryBuilder();
					while (keys.HasNext())
					{
						string key = (string)keys.Next();
						BatchEntry entry = statements.Get2(key);
						if (entry != null)
						{
							store.DropTable(entry.GetCommandText());
						}
					}
				}
			}
			catch (Exception)
			{
			}
			finally
			{
				ConnectionObserver.ResetTable<Hashtable>(statements, 90, 6);
				state.Observers.Clear();
				executed = false;
			}
		}

		/// <summary>
		/// Returns an empty array when the batch has already run. Otherwise it may switch off
		/// auto-commit, applies the entries by operation, commits, and returns one result code per
		/// item in AddBatch order.
		/// </summary>
		public int[] ExecuteBatch()
		{
			bool autoCommitChanged;
			if (!ConfigReader.i.GetConfigAsBoolean(DbOptions.IsBulkModeSupport))
			{
				throw new Exception(ErrorFactory2.a("Batch operations are not supported.", new object[0]));
			}
			if (executed)
			{
				return new int[0];
			}
			autoCommitChanged = false;
			try
			{
				// The connection option defaults to true. If switching fails, the error is only
				// logged, and autoCommitChanged stays false, so finally does not switch
				// auto-commit back on.
				if (state.Settings.GetConnectionBool("DisableAutoCommitInBatch", true) && IsAutoCommitEnabled())
				{
					autoCommitChanged = ChangeAutoCommit(false);
				}
			}
			catch (Exception ex)
			{
				state.Settings.LogMessage(OperationDispatcher.GetExceptionMessage<Exception>(ex, '\u00B8', 151), 2);
			}
			try
			{
				// Inserts run first and deletes last. Statement failures are caught inside
				// ExecuteOperation and stored on the items, so they do not trigger the rollback
				// below.
				ExecuteOperation(BatchEntry.Insert);
				ExecuteOperation(BatchEntry.Update);
				ExecuteOperation(BatchEntry.Upsert);
				ExecuteOperation(BatchEntry.Delete);
				state.Settings.CommitPendingTransaction();
				int count = 0;
				if (state.Observers != null)
				{
					count = state.Observers.GetCount();
				}
				int[] results = new int[count];
				// Example: three AddBatch calls whose result rows report Success as true, false
				// and true yield {1, 0, 1}.
				for (int index = 0; index < count; index++)
				{
					results[index] = state.Observers.Get(index).GetResultCode();
				}
				executed = true;
				return results;
			}
			catch (Exception ex)
			{
				state.Settings.RollbackPendingTransaction();
				throw new MIRORELException("Batch", MimeCodecException.GetExceptionText(ex));
			}
			finally
			{
				// batchId advances even on failure. Auto-commit is restored only if this call
				// turned it off.
				batchId++;
				if (autoCommitChanged)
				{
					ChangeAutoCommit(true);
				}
			}
		}

		public int GetBatchAffectedRows(int index)
		{
			// Out-of-range indexes return 0, and null in the two methods below, instead of
			// throwing. Valid indexes follow AddBatch order.
			return ((index > -1 && index < state.Observers.GetCount()) ? state.Observers.Get(index).GetResultCode() : 0);
		}

		public Exception GetBatchError(int index)
		{
			return ((index > -1 && index < state.Observers.GetCount()) ? state.Observers.Get(index).GetError() : null);
		}

		public QueryParameterCollection GetBatchParameters(int index)
		{
			return ((index > -1 && index < state.Observers.GetCount()) ? state.Observers.Get(index).GetParameters() : null);
		}

		public int GetBatchCount()
		{
			return state.Observers.GetCount();
		}

		/// <summary>
		/// For each entry of one operation, runs the entry's generated SQL with the current
		/// batchId, then reads the LastResultInfo rows and matches them to the entry's items by
		/// position.
		/// </summary>
		private void ExecuteOperation(int operation)
		{
			int verbosity = state.Settings.GetVerbosity();
			foreach (BatchEntry entry in GetEntries(operation))
			{
				BaseDataStatement statement = null;
				Exception failure = null;
				try
				{
					string sql = entry.BuildSql();
					statement = new CacheStatementFactory().CreateStatement(state.Settings, 1, sql);
					statement.SetVariable("batchid", batchId);
					statement.ExecuteQuery2(null);
				}
				catch (Exception ex)
				{
					// A failure of the whole statement is kept. Later every item in the entry gets
					// it as its error, with result code 0.
					failure = ex;
					if (verbosity > 0)
					{
						state.Settings.LogMessage(MimeCodecException.GetExceptionText(ex), 0);
					}
				}
				finally
				{
					if (statement != null)
					{
						statement.CloseResources();
					}
				}
				BulkRowsStore store = state.Settings.GetQueryBuilder();
				MIRORELItem[] results;
				// Result rows are read only when the statement succeeded and LastResultInfo
				// exists. Otherwise the array stays empty and every item keeps code 0.
				if (failure == null && store.TableExists("LastResultInfo"))
				{
					results = (MIRORELItem[])store.SelectRows("LastResultInfo");
				}
				else
				{
					results = new MIRORELItem[0];
				}
				BatchItem[] items = entry.GetItems();
				for (int index = 0; index < items.Length; index++)
				{
					Exception itemError = null;
					BatchItem item = items[index];
					int resultCode = 0;
					// Items beyond the number of result rows keep code 0 and no row-level error.
					if (index < results.Length)
					{
						MIRORELItem result = results[index];
						if (result != null)
						{
							// A successful row maps to code 1. An error message builds an item
							// error that uses ErrorStatusCode as its code, with BatchException as
							// the fallback.
							if (StringUtil.rg(result.GetAttr("Success"), false))
							{
								resultCode = 1;
							}
							string message = result.GetAttr("ErrorMessage");
							string code = result.GetAttr("ErrorStatusCode");
							code = (StringUtil.aR(code) ? "BatchException" : code);
							if (!StringUtil.aR(message))
							{
								itemError = ErrorFactory2.Y(code, message, new object[0]) as Exception;
							}
						}
					}
					// A statement-level failure replaces any row-level error.
					Exception error = (failure != null ? failure : itemError);
					item.SetResultCode(resultCode);
					item.SetError(error);
					if (verbosity > 0 && error != null)
					{
						state.Settings.LogMessage(MimeCodecException.GetExceptionText(error), 0);
					}
				}
			}
		}

		/// <summary>
		/// Filters the stored entries by operation code. Their order follows the key enumeration of
		/// statements.
		/// </summary>
		private BatchEntry[] GetEntries(int operation)
		{
			TypedList<BatchEntry> entries = new TypedList<BatchEntry>();
			if (statements != null)
			{
				ArrayListEnumerator keys = statements.GetKeyList();
				while (keys.HasNext())
				{
					string key = (string)keys.Next();
					BatchEntry entry = statements.Get2(key);
					if (entry.GetOperation() == operation)
					{
						entries.Add(entry);
					}
				}
			}
			return entries.ToArrayOf(typeof(BatchEntry));
		}

		/// <summary>
		/// Builds one staging row from the statement's column list, then from its criteria. Both
		/// helpers add a separator to names and values together, so the two lists stay aligned.
		/// </summary>
		private static void CollectColumnsAndValues(SqlParser parser, TextBuilder columns, TextBuilder values)
		{
			SqlStatement statement = parser.GetStatement();
			AppendColumns(statement.GetColumns(), columns, values);
			AppendCriteria(statement.GetCriteria(), columns, values);
		}

		private static void AppendColumns(SqlCollection<SqlColumn> columns, TextBuilder names, TextBuilder values)
		{
			foreach (SqlColumn column in columns)
			{
				if (names.Length > 0)
				{
					names.Append(", ");
					values.Append(", ");
				}
				names.Append("[").Append(column.GetColumnName()).Append("]");
				// A parameter column passes the parameter name through so that AddBatch binds it
				// at insert time. Literals are quoted with embedded quotes doubled, and NULL stays
				// unquoted.
				if (column.IsValueParameter())
				{
					values.Append(((SqlGeneralColumn)column).GetValueParameterName());
				}
				else
				{
					SqlValue value = column.EvaluateValue();
					if (value.GetValueType() == SqlValueType.NULL)
					{
						values.Append("NULL");
					}
					else
					{
						values.Append("'").Append(EscapeLiteral(value.GetValueAsString(""))).Append("'");
					}
				}
			}
		}

		/// <summary>
		/// Walks the condition tree depth first, left before right. Each comparison that names a
		/// column adds that column with the parameter or literal found on the other side.
		/// </summary>
		private static void AppendCriteria(SqlConditionNode node, TextBuilder names, TextBuilder values)
		{
			if (node is SqlCriteria)
			{
				SqlCriteria criteria = (SqlCriteria)node;
				string columnName = null;
				string parameterName = null;
				SqlValue value = null;
				if (criteria.IsLeftParameter())
				{
					parameterName = ((SqlValueExpression)criteria.GetLeft()).GetParameterName();
				}
				else
				{
					if (criteria.GetLeft() is SqlGeneralColumn)
					{
						columnName = ((SqlGeneralColumn)criteria.GetLeft()).GetColumnName();
					}
					else
					{
						if (criteria.GetLeft() is SqlValueExpression)
						{
							value = ((SqlValueExpression)criteria.GetLeft()).Evaluate();
						}
						else
						{
							if (criteria.GetLeft() is SqlFormulaColumn)
							{
								value = ((SqlFormulaColumn)criteria.GetLeft()).Evaluate();
							}
						}
					}
				}
				// The right side is read after the left, so when both sides yield a column,
				// parameter or value, the right one wins.
				if (criteria.IsRightParameter())
				{
					parameterName = ((SqlValueExpression)criteria.GetRight()).GetParameterName();
				}
				else
				{
					if (criteria.GetRight() is SqlGeneralColumn)
					{
						columnName = ((SqlGeneralColumn)criteria.GetRight()).GetColumnName();
					}
					else
					{
						if (criteria.GetRight() is SqlValueExpression)
						{
							value = ((SqlValueExpression)criteria.GetRight()).Evaluate();
						}
						else
						{
							if (criteria.GetRight() is SqlFormulaColumn)
							{
								value = ((SqlFormulaColumn)criteria.GetRight()).Evaluate();
							}
						}
					}
				}
				if (!StringUtil.aR(columnName))
				{
					if (names.Length > 0)
					{
						names.Append(", ");
						values.Append(", ");
					}
					names.Append("[").Append(columnName).Append("]");
					// A parameter name takes precedence over an evaluated value.
					if (parameterName != null)
					{
						values.Append(parameterName);
					}
					else
					{
						if (value.GetValueType() == SqlValueType.NULL)
						{
							values.Append("NULL");
						}
						else
						{
							values.Append("'").Append(EscapeLiteral(value.GetValueAsString(""))).Append("'");
						}
					}
				}
			}
			else
			{
				// Compound conditions recurse into both branches. Other node kinds add nothing.
				if (node is SqlCondition)
				{
					SqlCondition condition = (SqlCondition)node;
					if (condition.GetLeft() is SqlConditionNode)
					{
						AppendCriteria((SqlConditionNode)condition.GetLeft(), names, values);
					}
					if (condition.GetRight() is SqlConditionNode)
					{
						AppendCriteria((SqlConditionNode)condition.GetRight(), names, values);
					}
				}
			}
		}

		/// <summary>
		/// Example: O'Brien becomes O''Brien, and null is returned as null.
		/// </summary>
		private static string EscapeLiteral(string value)
		{
			return (value == null ? null : value.Replace("'", "''"));
		}

		/// <summary>
		/// Without a data-access object, auto-commit counts as off, so ExecuteBatch leaves it
		/// untouched.
		/// </summary>
		private bool IsAutoCommitEnabled()
		{
			IDataAccess access = state.Settings.GetDataAccess();
			bool enabled;
			if (access != null)
			{
				enabled = access.GetAutoCommit();
			}
			else
			{
				enabled = false;
			}
			return enabled;
		}

		/// <summary>
		/// Returns whether the setting was applied, which tells ExecuteBatch whether to restore it
		/// afterwards.
		/// </summary>
		private bool ChangeAutoCommit(bool autoCommit)
		{
			IDataAccess access = state.Settings.GetDataAccess();
			bool changed;
			if (access != null)
			{
				access.SetAutoCommit(autoCommit);
				changed = true;
			}
			else
			{
				changed = false;
			}
			return changed;
		}

		/// <summary>
		/// Wraps sbyte.TryParse with text cast to string. The two check arguments are not read.
		/// </summary>
		internal static bool TryParseSByte<T0, T1>(T0 text, NumberStyles style, T1 provider, ref sbyte result, int check1, short check2) where T0 : class where T1 : IFormatProvider
		{
			return sbyte.TryParse(text as string, style, provider, out result);
		}
	}
}
