/*
 * Builds and reuses parameterized INSERT, UPDATE, DELETE and SELECT commands for the current cache
 * table from a result set's column metadata, and runs the CHECKCACHE comparison between the cache
 * and its data source. CacheCommandBuilder builds each SQL text and its column-index list on first
 * request, then on every request binds the current row into one shared parameter list that callers
 * read back through GetResultColumns. CacheChecker reads key values (and a time column, if one is
 * configured) from both sides into hash tables and sorts the differences into three lists in
 * CompareRecords. With repair requested, it re-caches or deletes rows from those lists inside a
 * cache-database transaction. The remaining helpers classify functions and formula columns by the
 * JsonFunctions list, append a suffix to a key, and read result-set metadata.
 */
using System;
using System.Data;
using System.Data.Common;
using EvdeFen.Sql;

namespace SqlFunctions
{
	/// <summary>
	/// Builds and keeps the parameterized commands that write result set rows to the cache table.
	/// </summary>
	internal sealed class CacheCommandBuilder
	{
		/// <summary>
		/// SQL texts are null until the matching Get...Command call first builds them; the getters
		/// below return them as they stand, so reading one earlier yields null.
		/// </summary>
		private string insertSql;

		private string updateSql;

		private string deleteSql;

		private string selectSql;

		/// <summary>
		/// Each command is created once and reused; after DisposeCommands nulls it, the next
		/// Get...Command call rebuilds both the SQL and its column list.
		/// </summary>
		private System.Data.Common.DbCommand insertCommand;

		private System.Data.Common.DbCommand updateCommand;

		private System.Data.Common.DbCommand deleteCommand;

		private System.Data.Common.DbCommand selectCommand;

		/// <summary>
		/// Result-set column indices in parameter order: entry i is the column whose value fills
		/// parameter i when BindParameters runs for that statement.
		/// </summary>
		private ExpressionList<int> insertColumns;

		private ExpressionList<int> updateColumns;

		private ExpressionList<int> deleteColumns;

		private ExpressionList<int> selectColumns;

		/// <summary>
		/// Created on the first bind against the table that is current at that moment, then reused
		/// for all later binds.
		/// </summary>
		private ResultColumnBinder binder;

		/// <summary>
		/// Values of the most recent bind, shared by all four commands; each bind clears it, so
		/// GetResultColumns reflects only the last Get...Command call.
		/// </summary>
		private ExpressionList<QueryParameter2> parameters;

		private CacheDataAccess access;

		private DbSession session;

		/// <summary>
		/// A one-element array so BuildUpdateSql can report through its parameter whether it fell
		/// back to a SELECT; starts false.
		/// </summary>
		private bool[] selectRequired;

		public CacheCommandBuilder(CacheDataAccess dataAccess)
		{
			access = dataAccess;
			// The session is fetched once, and every command this builder creates is made on it.
			session = dataAccess.GetDriver();
			parameters = new ExpressionList<QueryParameter2>();
			selectRequired = new bool[] {false};
		}

		public void DisposeCommands()
		{
			// A command is disposed only if it was built. The stored SQL texts and column lists
			// are left in place and are overwritten when the commands are next built.
			if (insertCommand != null)
			{
				insertCommand.Dispose();
			}
			if (updateCommand != null)
			{
				updateCommand.Dispose();
			}
			if (deleteCommand != null)
			{
				deleteCommand.Dispose();
			}
			if (selectCommand != null)
			{
				selectCommand.Dispose();
			}
			insertCommand = null;
			updateCommand = null;
			deleteCommand = null;
			selectCommand = null;
		}

		public bool IsSelectRequired()
		{
			// Reflects the last BuildUpdateSql run, so it only has meaning after GetUpdateCommand
			// has built the update statement; before that it is false.
			return selectRequired[0];
		}

		private void BindParameters(IResultSet resultSet, ExpressionList<int> columns)
		{
			// The shared list is emptied first so its entries line up, index for index, with the
			// given column list.
			parameters.Clear();
			if (binder == null)
			{
				binder = new ResultColumnBinder(access, access.GetCurrentTable());
			}
			// The binder's parameter list is indexed by result-set column, which is why the lookup
			// below uses the column index rather than i. Example: columns [2, 0] give two
			// parameters, taken from binder positions 2 and 0 in that order.
			binder.BindResultSet(resultSet);
			ExpressionList<QueryParameter2> values = binder.GetParameters();
			for (int i = 0; i < columns.GetCount(); i++)
			{
				int column = columns.GetAt(i);
				// The type comes from the column's metadata data type, cast to DbType by
				// GetDbType.
				System.Data.DbType type = ResultSetHelper.GetDbType(resultSet, column);
				parameters.Add(new QueryParameter2(type, values.GetAt(column).GetValue()));
			}
		}

		public string GetInsertSql()
		{
			return insertSql;
		}

		public string GetUpdateSql()
		{
			return updateSql;
		}

		public string GetDeleteSql()
		{
			return deleteSql;
		}

		public string GetSelectSql()
		{
			return selectSql;
		}

		public System.Data.Common.DbCommand GetInsertCommand(IResultSet resultSet)
		{
			// SQL and column list are built from the first result set passed in and kept, so later
			// calls must pass result sets with the same column layout.
			if (insertCommand == (DbCommand)null)
			{
				insertColumns = new ExpressionList<int>();
				insertSql = BuildInsertSql(resultSet, insertColumns);
				insertCommand = session.CreateCommand(insertSql, true);
			}
			// Only the command's own parameter collection is cleared; the new values go into the
			// shared parameters list, not onto the command, and callers pick them up with
			// GetResultColumns.
			insertCommand.Parameters.Clear();
			BindParameters(resultSet, insertColumns);
			return insertCommand;
		}

		public System.Data.Common.DbCommand GetUpdateCommand(IResultSet resultSet)
		{
			if (updateCommand == (DbCommand)null)
			{
				updateColumns = new ExpressionList<int>();
				// Passing the flag array lets the build record whether the statement became a
				// SELECT, which IsSelectRequired then reports.
				updateSql = BuildUpdateSql(resultSet, updateColumns, selectRequired);
				updateCommand = session.CreateCommand(updateSql, true);
			}
			updateCommand.Parameters.Clear();
			BindParameters(resultSet, updateColumns);
			return updateCommand;
		}

		public System.Data.Common.DbCommand GetDeleteCommand(IResultSet resultSet)
		{
			if (deleteCommand == (DbCommand)null)
			{
				deleteColumns = new ExpressionList<int>();
				deleteSql = BuildDeleteSql(resultSet, deleteColumns);
				deleteCommand = session.CreateCommand(deleteSql, true);
			}
			deleteCommand.Parameters.Clear();
			BindParameters(resultSet, deleteColumns);
			return deleteCommand;
		}

		public System.Data.Common.DbCommand GetSelectCommand(IResultSet resultSet)
		{
			if (selectCommand == (DbCommand)null)
			{
				selectColumns = new ExpressionList<int>();
				selectSql = BuildSelectSql(resultSet, selectColumns);
				// With no key column the SQL is null and no command is created. selectCommand then
				// stays null, so the build is attempted again on every call and null is returned.
				if (selectSql != (string)null)
				{
					selectCommand = session.CreateCommand(selectSql, true);
				}
			}
			if (selectCommand != (DbCommand)null)
			{
				selectCommand.Parameters.Clear();
				BindParameters(resultSet, selectColumns);
			}
			return selectCommand;
		}

		public ExpressionList<QueryParameter2> GetResultColumns()
		{
			return parameters;
		}

		/// <summary>
		/// Generates the <c>INSERT</c> statement for the given result set and collects the 
		/// indices of the columns that become its parameters.
		/// </summary>
		private string BuildInsertSql(EvdeFen.Sql.IResultSet resultSet, ExpressionList<int> columns)
		{
			// Placeholders are named by the column index itself, not a running counter. Example:
			// prefix "@" and three columns give @p0, @p1, @p2, and the column list [0, 1, 2].
			int columnCount = ResultSetHelper.GetColumnCount(resultSet);
			TextBuilder sql = new TextBuilder();
			string prefix = session.GetParameterPrefix();
			sql.TO("INSERT INTO ").TO(session.GetTableReference(access.GetCurrentTable())).TO(" (");
			int index = 0;
			while (index < columnCount)
			{
				if (!ResultSetHelper.IsExcludedColumn(resultSet, index))
				{
					// The separator is chosen by column index, so every column after index 0 is
					// preceded by a comma.
					if (index > 0)
					{
						sql.TO(", ");
					}
					sql.TO(ResultSetHelper.QuoteIdentifier(session, ResultSetHelper.GetColumnAliasAt(resultSet, index)));
				}
				index++;
			}
			sql.TO(") VALUES (");
			for (index = 0; index < columnCount; index++)
			{
				if (!ResultSetHelper.IsExcludedColumn(resultSet, index))
				{
					if (index > 0)
					{
						sql.TO(", ");
					}
					sql.TO(prefix + "p" + index);
					// Recording the index here keeps the column list in the same order as the
					// placeholders.
					columns.Add(index);
				}
			}
			sql.TO(")");
			return sql.ToString();
		}

		/// <summary>
		/// Generates the <c>DELETE</c> statement for the given result set and collects the 
		/// indices of the columns that become its parameters.
		/// </summary>
		/// <exception cref="System.Exception">Throws exception if the result set has no key columns.</exception>
		private string BuildDeleteSql(EvdeFen.Sql.IResultSet resultSet, ExpressionList<int> columns)
		{
			int columnCount = ResultSetHelper.GetColumnCount(resultSet);
			TextBuilder sql = new TextBuilder();
			string prefix = session.GetParameterPrefix();
			sql.TO("DELETE FROM ").TO(session.GetTableReference(access.GetCurrentTable())).TO(" WHERE ");
			int parameterIndex = 0;
			bool first = true;
			SqlStatement statement = access.GetCurrentStatement();
			// For a get-deleted statement every column goes into the WHERE clause, not only the
			// key columns.
			bool isGetDeleted = statement != (SqlStatement)null && statement is SqlGetDeletedStatement;
			for (int index = 0; index < columnCount; index++)
			{
				// Unlike the insert and update builders, this loop does not check
				// IsExcludedColumn.
				if (ResultSetHelper.IsKeyColumn(access, resultSet, index) || isGetDeleted)
				{
					if (!first)
					{
						sql.TO(" AND ");
					}
					// parameterIndex is a running counter. Example: key columns at indices 1 and 3
					// give conditions bound to p0 and p1, and the column list [1, 3].
					sql.TO(ResultSetHelper.QuoteIdentifier(session, ResultSetHelper.GetColumnAliasAt(resultSet, index))).TO(" = ").TO(prefix + "p" + parameterIndex++);
					columns.Add(index);
					first = false;
				}
			}
			// first still true means no condition was written, because no column was a key and the
			// statement is not get-deleted; the factory call's result is thrown.
			if (first)
			{
				throw ErrorFactory.W("QueryException", "Primary keys are required to update cached rows.", new object[0]);
			}
			return sql.ToString();
		}

		/// <summary>
		/// Generates the <c>UPDATE</c> statement for the given result set and collects the 
		/// indices of the columns that become its parameters.
		/// </summary>
		/// <remarks>
		/// If there are no columns to set, a <c>SELECT</c> on the key columns is generated instead
		/// and the first element of the flag array is set to <c>true</c>.
		/// </remarks>
		/// <exception cref="System.Exception">Throws exception if the result set has no key columns.</exception>
		private string BuildUpdateSql(EvdeFen.Sql.IResultSet resultSet, ExpressionList<int> columns, bool[] selectFlag)
		{
			TextBuilder sql = new TextBuilder();
			// Reset first, because the flag array is shared with IsSelectRequired and may hold
			// true from an earlier build.
			selectFlag[0] = false;
			string prefix = session.GetParameterPrefix();
			int parameterIndex = 0;
			sql.TO("UPDATE ").TO(session.GetTableReference(access.GetCurrentTable())).TO(" SET ");
			bool first = true;
			// Key columns are held back so that they end up in the WHERE clause after every SET
			// column.
			ExpressionList<int> keyColumns = new ExpressionList<int>();
			int columnCount = ResultSetHelper.GetColumnCount(resultSet);
			for (int index = 0; index < columnCount; index++)
			{
				if (!ResultSetHelper.IsExcludedColumn(resultSet, index))
				{
					if (ResultSetHelper.IsKeyColumn(access, resultSet, index))
					{
						keyColumns.Add(index);
					}
					else
					{
						if (!first)
						{
							sql.TO(", ");
						}
						// SET placeholders are numbered first and key placeholders continue from
						// there. Example: id (key), name, qty give SET name=p0, qty=p1 WHERE
						// id=p2, with the column list [1, 2, 0], so binding follows the same
						// order.
						sql.TO(ResultSetHelper.QuoteIdentifier(session, ResultSetHelper.GetColumnAliasAt(resultSet, index))).TO(" = " + prefix + "p" + parameterIndex++);
						columns.Add(index);
						first = false;
					}
				}
			}
			// This check runs after the SET pass, so an error is thrown whenever no key column is
			// present, whether or not any SET column was written.
			if (keyColumns.GetCount() <= 0)
			{
				throw ErrorFactory.W("QueryException", "Primary keys are required to update cached rows.", new object[0]);
			}
			// Every included column is a key, so there is nothing to set. The buffer is cleared
			// and a SELECT on the table is written instead, and the WHERE clause below serves both
			// forms. Numbering still starts at p0 because parameterIndex never advanced.
			if (first)
			{
				selectFlag[0] = true;
				sql.SetLength(0);
				sql.TO("SELECT * FROM ");
				sql.TO(session.GetTableReference(access.GetCurrentTable()));
			}
			first = true;
			sql.TO(" WHERE ");
			for (int keyIndex = 0; keyIndex < keyColumns.GetCount(); keyIndex++)
			{
				if (!first)
				{
					sql.TO(" AND ");
				}
				int column = keyColumns.GetAt(keyIndex);
				sql.TO(ResultSetHelper.QuoteIdentifier(session, ResultSetHelper.GetColumnAliasAt(resultSet, column))).TO(" = " + prefix + "p" + parameterIndex++);
				columns.Add(column);
				first = false;
			}
			return sql.ToString();
		}

		/// <summary>
		/// Generates a <c>SELECT</c> statement that looks up a row by its key columns and collects
		/// the indices of the key columns.  Returns <c>null</c> if the result set has no key columns.
		/// </summary>
		private string BuildSelectSql(EvdeFen.Sql.IResultSet resultSet, ExpressionList<int> columns)
		{
			int columnCount = ResultSetHelper.GetColumnCount(resultSet);
			// Key columns are gathered in column order without an exclusion check; this list also
			// sets the placeholder order.
			for (int index = 0; index < columnCount; index++)
			{
				if (ResultSetHelper.IsKeyColumn(access, resultSet, index))
				{
					columns.Add(index);
				}
			}
			if (columns.GetCount() > 0)
			{
				TextBuilder sql = new TextBuilder();
				String prefix = session.GetParameterPrefix();
				sql.TO("SELECT * FROM ").TO(session.GetTableReference(access.GetCurrentTable())).TO(" WHERE ");
				int parameterIndex = 0;
				for (int keyIndex = 0; keyIndex < columns.GetCount(); keyIndex++)
				{
					if (keyIndex > 0)
					{
						sql.TO(" AND ");
					}
					int column = columns.GetAt(keyIndex);
					String alias = ResultSetHelper.GetColumnAliasAt(resultSet, column);
					// A separate counter numbers the placeholders p0, p1, … in the same order as
					// the column list. Example: keys at columns 2 and 5 give p0 for column 2 and
					// p1 for column 5.
					sql.TO(ResultSetHelper.QuoteIdentifier(session, alias)).TO("=").TO(prefix + "p" + parameterIndex++);
				}
				return sql.ToString();
			}
			// A null return tells GetSelectCommand to create no command.
			return (String)null;
		}
	}

	/// <summary>
	/// A function resolver that treats every function as server-side, except the functions
	/// listed in <see cref="CacheDataAccess.JsonFunctions" />.
	/// </summary>
	internal sealed class FunctionResolver : IFunctionResolver
	{
		public IFunction ResolveFunction(string name)
		{
			// Resolution and registration do nothing here: no function is ever returned and
			// Register keeps nothing.
			return (IFunction)null;
		}

		public IFunction GetRegisteredFunction(string name)
		{
			return (IFunction)null;
		}

		public void Register(IFunction function)
		{
		}

		public bool IsServerSideFunction(string source, string name)
		{
			// Only the name is compared, ignoring case; source plays no part. A name that matches
			// any listed entry gives false, and every other name gives true.
			for (int index = 0; index < CacheDataAccess.JsonFunctions.Length; index++)
			{
				if (Utilities.EqualsIgnoreCase(name, CacheDataAccess.JsonFunctions[index]))
				{
					return false;
				}
			}
			return true;
		}
	}

	#region -------------------- Formula Result Set Provider -----------------

	/// <summary>
	/// Collects the formula columns of a <c>SELECT</c> statement that call one of the functions
	/// listed in <see cref="CacheDataAccess.JsonFunctions" />, keyed by their upper-case alias.
	/// </summary>
	internal sealed class ServerFormulaRegistry : FormulaResolverBase
	{
		private CacheDataConnection connection;

		/// <summary>
		/// Keys are aliases upper-cased with ToUpper, so FindFormula upper-cases its argument the
		/// same way before looking it up.
		/// </summary>
		private TypedHashtable<string, IFormula> formulaMap;

		public ServerFormulaRegistry(CacheDataConnection dataConnection)
		{
			formulaMap = new TypedHashtable<string, IFormula>();
			connection = dataConnection;
		}

		public void CollectFormulas(EvdeFen.Sql.SqlStatement statement)
		{
			// Cleared on every call, so formulas from an earlier statement never remain; a
			// statement that is not a SELECT, or has no columns, leaves the map empty.
			formulaMap.Clear();
			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns = statement.GetColumns();
			if (statement is SqlSelectStatement && columns != (EvdeFen.Sql.SqlCollection<SqlColumn>)null)
			{
				for (int index = 0; index < columns.Size(); index++)
				{
					EvdeFen.Sql.SqlColumn column = columns.Get(index);
					if (column is SqlFormulaColumn)
					{
						SqlFormulaColumn formulaColumn = (SqlFormulaColumn)column;
						for (int functionIndex = 0; functionIndex < CacheDataAccess.JsonFunctions.Length; functionIndex++)
						{
							// The formula column's name is matched ignoring case against each
							// listed function. Replace means that a later column with the same
							// upper-cased alias overwrites an earlier one.
							if (Utilities.EqualsIgnoreCase(formulaColumn.GetColumnName(), CacheDataAccess.JsonFunctions[functionIndex]))
							{
								formulaMap.Replace(column.GetAlias().ToUpper(), FormulaBuilder.Create(connection, statement, formulaColumn, statement.GetTableName(), null, null));
							}
						}
					}
				}
			}
		}

		public IFormula FindFormula(string alias)
		{
			string key = alias.ToUpper();
			if (formulaMap.ContainsKey(key))
			{
				return formulaMap.Get(key);
			}
			return (IFormula)null;
		}

		public EvdeFen.Sql.SqlValue FindValue(string name)
		{
			// Plain values are never resolved here; null is returned for every name.
			return (EvdeFen.Sql.SqlValue)null;
		}

		public bool HasFormulas()
		{
			// True when at least one listed function was found by the last CollectFormulas call.
			return formulaMap.Size() > 0;
		}
	}

	#endregion

	/// <summary>
	/// Processes the <c>CHECKCACHE</c> statement and finds rows that are out of sync between
	/// the data source and the cache.
	/// </summary>
	internal class CacheChecker
	{
		/// <summary>
		/// Holds the key values and the last update time of a row.
		/// </summary>
		internal sealed class CacheRecord
		{
			/// <summary>
			/// One string per key column, in query column order; the time column is not included
			/// here.
			/// </summary>
			public string[] keyValues = null;

			/// <summary>
			/// Last update time
			/// </summary>
			public DateValue timestamp = new DateValue(0L);
		}

		private CacheDataConnection connection;

		/// <summary>
		/// The connection itself, used as the target for progress and log messages along with their
		/// levels.
		/// </summary>
		private IAttributeSetter statusSetter;

		/// <summary>
		/// Read again at the start of each RunCheck and applied to the date-range parameters in
		/// ReadRecords.
		/// </summary>
		private bool convertDateTimeToGmt;

		/// <summary>
		/// Source rows whose key is missing from the cache, filled by CompareRecords and re-cached
		/// on repair.
		/// </summary>
		private ExpressionList<CacheChecker.CacheRecord> outOfSyncInCache = new ExpressionList<CacheChecker.CacheRecord>();

		/// <summary>
		/// Cache rows whose key is missing from the source, filled by CompareRecords and deleted or
		/// refreshed on repair unless deleted rows are skipped.
		/// </summary>
		private ExpressionList<CacheChecker.CacheRecord> outOfSyncInSource = new ExpressionList<CacheChecker.CacheRecord>();

		/// <summary>
		/// Rows present on both sides whose timestamps differ, filled by CompareRecords and
		/// re-cached on repair.
		/// </summary>
		private ExpressionList<CacheChecker.CacheRecord> outOfSyncInBoth = new ExpressionList<CacheChecker.CacheRecord>();

		public CacheChecker(CacheDataConnection dataConnection)
		{
			connection = dataConnection;
			statusSetter = dataConnection;
		}

		/// <summary>
		/// Executes the CHECKCACHE operation and returns a result that holds the number of out-of-sync rows.
		/// </summary>
		public EvdeFen.Sql.IResultSet RunCheck(EvdeFen.Sql.SqlCheckCacheStatement statement)
		{
			convertDateTimeToGmt = connection.GetBooleanProperty("convertdatetimetogmt", false);

			EvdeFen.Sql.SqlTable sourceTable = statement.GetTable();
			// When a source query is given, its table supplies the schema and the key and time
			// columns instead of the CHECKCACHE target table.
			if (statement.GetSrcQueryStatement() != (EvdeFen.Sql.SqlStatement)null)
			{
				sourceTable = statement.GetSrcQueryStatement().GetTable();
			}
			EvdeFen.Sql.ColumnInfo[] columns = SchemaHelper.GetColumnsOrThrow((EvdeFen.Sql.IDataConnection)connection, sourceTable.GetCatalog(), sourceTable.GetSchema(), sourceTable.GetName());
			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> keyColumns = GetKeyColumns(columns);
			string timeColumn = GetTimeColumn(columns);
			EvdeFen.Sql.ColumnInfo parentIdColumn = GetParentIdColumn(columns);

			EvdeFen.Sql.IResultSet result;
			try
			{
				// The transaction is committed and the connection released in the finally block,
				// so the commit runs even when the check throws.
				connection.GetSchemaCache().CacheDatabase.BeginTransaction();

				bool useParentId = MySqlDbOptions.Config.GetConfigAsBoolean(EvdeFen.Sql.DbOptions.CheckCacheUseParentId);
				EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> cacheColumns;
				EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> sourceColumns;
				// Parent-id mode reads the cache by its referencing key column and the source by
				// the referenced column. That column is the second piece of the reference split on
				// ".", so the reference must contain a dot. Example: "orders.id" gives "id".
				if (useParentId && parentIdColumn != (EvdeFen.Sql.ColumnInfo)null)
				{
					cacheColumns = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
					cacheColumns.Add(new EvdeFen.Sql.SqlGeneralColumn(parentIdColumn.GetColumnName()));
					String[] referenceParts = Utilities.SplitString(parentIdColumn.GetReference(), true, ".");
					String referencedColumn = referenceParts[1];
					sourceColumns = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
					sourceColumns.Add(new EvdeFen.Sql.SqlGeneralColumn(referencedColumn));
				}
				else
				{
					// Otherwise both sides read the same key columns, so their key strings are
					// built from matching values.
					cacheColumns = keyColumns;
					sourceColumns = keyColumns;
				}
				EvdeFen.Sql.SqlStatement sourceQuery = BuildSourceQuery(statement, sourceColumns, timeColumn);
				EvdeFen.Sql.SqlStatement cacheQuery = BuildCacheQuery(statement, cacheColumns, timeColumn);
				// Both reads apply the same date range, and each uses its own data access: the
				// cache database first, then the data source.
				TypedHashtable<string, CacheChecker.CacheRecord> cacheRecords = ReadRecords(connection.GetSchemaCache().CacheDatabase, cacheQuery, timeColumn, statement.GetStartDate(), statement.GetEndDate());
				TypedHashtable<string, CacheChecker.CacheRecord> sourceRecords = ReadRecords(connection.GetDataAccess(), sourceQuery, timeColumn, statement.GetStartDate(), statement.GetEndDate());
				// sourceColumns are passed only to label the key names in log messages.
				int outOfSyncCount = CompareRecords(cacheRecords, sourceRecords, sourceColumns, timeColumn);
				if (statement.IsWithRepair())
				{
					RefreshRows(statement.GetTable(), sourceTable, cacheColumns, outOfSyncInCache);
					RefreshRows(statement.GetTable(), sourceTable, cacheColumns, outOfSyncInBoth);
				}
				// Rows found only in the cache are repaired only when deleted rows are not
				// skipped.
				if (statement.IsWithRepair() && !statement.IsSkipDeleted())
				{
					RefreshDeletedRows(statement.GetTable(), sourceTable, cacheColumns, outOfSyncInSource);
				}
				// The in-sync message is sent only when all three lists are empty; the completion
				// message is sent in every case.
				if (outOfSyncInCache.GetCount() == 0 && outOfSyncInBoth.GetCount() == 0 && outOfSyncInSource.GetCount() == 0)
				{
					statusSetter.SetAttribute("No inconsistencies found. Database is in-sync.", 1);
				}
				statusSetter.SetAttribute("CheckCache complete.", 1);
				// The result carries only the out-of-sync count; the row counts returned by the
				// repair calls are not used.
				result = new EmptyDataReader(outOfSyncCount);
			}
			finally
			{
				connection.GetSchemaCache().CacheDatabase.CommitTransaction();
				connection.GetSchemaCache().CacheDatabase.ReleaseConnection();
			}
			return result;

		}

		/// <summary>
		/// Reads the key values and, if there is a time column, the last update time of all rows
		/// returned by the statement, keyed by the concatenated key values.
		/// </summary>
		private TypedHashtable<string, CacheChecker.CacheRecord> ReadRecords(EvdeFen.Sql.IDataAccess dataAccess, EvdeFen.Sql.SqlStatement statement, string timeColumn, Asn1Codec.FlexDate start, Asn1Codec.FlexDate end)
		{
			// Each FlexDate is converted through DateTime into a DateValue, and a null bound stays
			// null.
			return ReadRecords(dataAccess, statement, timeColumn, start == null ? null : new DateValue(start.ToDateTime()), end == null ? null : new DateValue(end.ToDateTime()));
		}

		private TypedHashtable<string, CacheChecker.CacheRecord> ReadRecords(EvdeFen.Sql.IDataAccess dataAccess, EvdeFen.Sql.SqlStatement statement, string timeColumn, DateValue startDate, DateValue endDate)
		{
			TypedHashtable<string, CacheChecker.CacheRecord> records;
			bool hasTimeColumn = !Utilities.IsNullOrEmpty(timeColumn);
			EvdeFen.Sql.QueryParameterCollection parameters = new EvdeFen.Sql.QueryParameterCollection();
			if (hasTimeColumn)
			{
				// The range filter is applied only when both bounds are present; a time column
				// with just one bound reads all rows.
				if (startDate != (DateValue)null && endDate != (DateValue)null)
				{
					// The placeholders @1 and @2 correspond to the parameters named "1" and "2"
					// added below.
					EvdeFen.Sql.SqlCriteria startCriteria = new EvdeFen.Sql.SqlCriteria((EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlGeneralColumn(timeColumn), EvdeFen.Sql.ComparisonType.BIGGER_EQUAL, (EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlValueExpression("@1"));
					EvdeFen.Sql.SqlCriteria endCriteria = new EvdeFen.Sql.SqlCriteria((EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlGeneralColumn(timeColumn), EvdeFen.Sql.ComparisonType.SMALLER_EQUAL, (EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlValueExpression("@2"));
					// The given statement is changed in place: the range is ANDed onto its
					// existing criteria, or becomes its only criteria.
					if (statement.GetCriteria() == (EvdeFen.Sql.SqlConditionNode)null)
					{
						statement.SetCriteria(new EvdeFen.Sql.SqlCondition((EvdeFen.Sql.SqlConditionNode)startCriteria, EvdeFen.Sql.SqlLogicalOperator.And, (EvdeFen.Sql.SqlConditionNode)endCriteria));
					}
					else
					{
						statement.SetCriteria(new EvdeFen.Sql.SqlCondition(statement.GetCriteria(), EvdeFen.Sql.SqlLogicalOperator.And, new EvdeFen.Sql.SqlCondition((EvdeFen.Sql.SqlConditionNode)startCriteria, EvdeFen.Sql.SqlLogicalOperator.And, (EvdeFen.Sql.SqlConditionNode)endCriteria)));
					}
					parameters.Add(new EvdeFen.Sql.QueryParameter("1", EvdeFen.Sql.ColumnInfo.DATA_TYPE_TIMESTAMP, (object)(convertDateTimeToGmt ? startDate.ToUtcValue() : startDate)));
					parameters.Add(new EvdeFen.Sql.QueryParameter("2", EvdeFen.Sql.ColumnInfo.DATA_TYPE_TIMESTAMP, (object)(convertDateTimeToGmt ? endDate.ToUtcValue() : endDate)));
				}
			}
			else
			{
				// Without a time column any date bound is rejected, because there is nothing to
				// filter on.
				if (startDate != (DateValue)null || endDate != (DateValue)null)
				{
					throw new Exception("This table does not support a date range for the CHECKCACHE statement.");
				}
			}
			EvdeFen.Sql.SqlBuilder builder = EvdeFen.Sql.SqlBuilder.CreateBuilder();
			builder.SetStatement(statement);
			// The statement object is rendered to SQL text and parsed again so it can be wrapped
			// in an SQLQuery.
			EvdeFen.Sql.SqlParser parser = EvdeFen.Sql.SqlParser.Parse(builder.Build());

			IResultSet resultSet = null;
			try
			{
				resultSet = dataAccess.ExecuteQuery(new EvdeFen.Sql.SQLQuery(parser, 1), parameters, 0);

				TypedHashtable<string, CacheChecker.CacheRecord> found = new TypedHashtable<string, CacheChecker.CacheRecord>();
				int columnCount = resultSet.GetColumnCount();
				while (resultSet.Next())
				{
					string key = "";
					CacheChecker.CacheRecord record = new CacheChecker.CacheRecord();
					// The time column is always the last column, because BuildSourceQuery and
					// BuildCacheQuery append it after the keys. Example: two keys plus the time
					// column give columnCount 3, a keyValues array of length 2, and index 2 read
					// as the timestamp.
					record.keyValues = hasTimeColumn ? new string[columnCount - 1] : new string[columnCount];
					for (int index = 0; index < columnCount; index++)
					{
						if (hasTimeColumn && index == columnCount - 1)
						{
							record.timestamp = (DateValue)resultSet.GetValue(index, EvdeFen.Sql.ColumnInfo.DATA_TYPE_TIMESTAMP);
						}
						else
						{
							record.keyValues[index] = (string)resultSet.GetValue(index, EvdeFen.Sql.ColumnInfo.DATA_TYPE_VARCHAR);
							// Each key value is prefixed with its length, so "1" + "23" and "12" + "3"
							// give different keys. A null value is written as "N".
							string keyValue = record.keyValues[index];
							key += keyValue == null ? "N" : keyValue.Length + ":" + keyValue;
						}
					}
					// Replace means that rows with the same key string collapse, and the last one
					// read wins.
					found.Replace(key, record);
				}
				records = found;
			}
			finally
			{
				if (resultSet != (EvdeFen.Sql.IResultSet)null)
				{
					// The result set is closed even if reading fails partway through.
					resultSet.Close();
				}
			}
			return records;
		}

		/// <summary>
		/// Builds the query for the data source: the source query of the statement, or else a
		/// select on its table, reading the given columns and the time column.
		/// </summary>
		private EvdeFen.Sql.SqlStatement BuildSourceQuery(EvdeFen.Sql.SqlCheckCacheStatement statement, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns, string timeColumn)
		{
			EvdeFen.Sql.SqlStatement query;
			if (statement.GetSrcQueryStatement() != (EvdeFen.Sql.SqlStatement)null)
			{
				query = statement.GetSrcQueryStatement();
			}
			else
			{
				query = new EvdeFen.Sql.SqlSelectStatement((EvdeFen.Sql.Dialect)null);
				query.SetTable(statement.GetTable());
			}
			// The columns are cloned because cacheColumns and sourceColumns can be the same
			// collection, and appending the time column must not change the caller's list. Any
			// select list the source query had is replaced.
			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> queryColumns = (EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>)columns.Clone();
			if (!Utilities.IsNullOrEmpty(timeColumn))
			{
				queryColumns.Add(new EvdeFen.Sql.SqlGeneralColumn(timeColumn));
			}
			query.SetColumns(queryColumns);
			return query;
		}

		private EvdeFen.Sql.SqlStatement BuildCacheQuery(EvdeFen.Sql.SqlCheckCacheStatement statement, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns, string timeColumn)
		{
			EvdeFen.Sql.SqlStatement query;
			query = new EvdeFen.Sql.SqlSelectStatement((EvdeFen.Sql.Dialect)null);
			// The cache side always reads the CHECKCACHE target table, with the time column last,
			// as ReadRecords expects.
			query.SetTable(statement.GetTable());
			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> queryColumns = (EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>)columns.Clone();
			if (!Utilities.IsNullOrEmpty(timeColumn))
			{
				queryColumns.Add(new EvdeFen.Sql.SqlGeneralColumn(timeColumn));
			}
			query.SetColumns(queryColumns);
			return query;
		}

		/// <summary>
		/// Gets the table key columns
		/// </summary>
		private EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> GetKeyColumns(EvdeFen.Sql.ColumnInfo[] columns)
		{
			// Key columns keep schema order, which fixes the order of values in each key string
			// and in keyValues.
			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> keyColumns = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
			foreach (EvdeFen.Sql.ColumnInfo column in columns)
			{
				String name = column.GetColumnName();
				if (column.GetIsKey())
				{
					EvdeFen.Sql.SqlColumn keyColumn = new EvdeFen.Sql.SqlGeneralColumn(name);
					keyColumns.Add(keyColumn);
				}
			}
			return keyColumns;
		}

		/// <summary>
		/// Gets the first key column that has a reference.
		/// </summary>
		private EvdeFen.Sql.ColumnInfo GetParentIdColumn(EvdeFen.Sql.ColumnInfo[] columns)
		{
			foreach (EvdeFen.Sql.ColumnInfo column in columns)
			{
				if (column.GetIsKey())
				{
					String reference = column.GetReference();
					if (!Utilities.IsNullOrEmpty(reference))
					{
						return column;
					}
				}
			}
			return (EvdeFen.Sql.ColumnInfo)null;
		}

		/// <summary>
		/// Gets the first of the configured replication time check columns that exists in the table.
		/// </summary>
		private string GetTimeColumn(EvdeFen.Sql.ColumnInfo[] columns)
		{
			// Configured order takes priority, and names are compared case-sensitively. Example:
			// with the configuration ["modified", "updated"] and a table that has both, "modified"
			// is chosen. An empty configuration or no match gives null, meaning no time column.
			string[] timeColumns = MySqlDbOptions.Config.GetConfigAsStringArray(EvdeFen.Sql.DbOptions.ReplicationTimeCheckColumns, new string[0]);
			String found = (string)null;
			foreach (String timeColumn in timeColumns)
			{
				foreach (EvdeFen.Sql.ColumnInfo column in columns)
				{
					if (timeColumn.Equals(column.GetColumnName()))
					{
						found = timeColumn;
						break;
					}
				}
				if (!Utilities.IsNullOrEmpty(found))
				{
					break;
				}
			}
			return found;
		}

		#region ---------------------------- Process Cache values

		/// <summary>
		/// Compares the rows of the source with the rows of the cache, including their update times
		/// if there is a time column, and collects the rows that are out of sync.
		/// </summary>
		/// <returns>The number of out-of-sync rows.</returns>
		private int CompareRecords(TypedHashtable<string, CacheChecker.CacheRecord> cacheRecords, TypedHashtable<string, CacheChecker.CacheRecord> sourceRecords, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns, string timeColumn)
		{
			// Each source key is looked up in the cache, and a match is removed from cacheRecords
			// with Take, so whatever is left afterwards exists only in the cache. This empties the
			// cache table passed in.
			ListEnumerator sourceKeys = sourceRecords.GetKeyList();
			bool hasTimeColumn = !Utilities.IsNullOrEmpty(timeColumn);
			int count = 0;
			while (sourceKeys.HasMore())
			{
				string key = (string)sourceKeys.NextItem();
				CacheChecker.CacheRecord sourceRecord = sourceRecords.Get(key);
				if (cacheRecords.ContainsKey(key))
				{
					// Without a time column a key present on both sides is never counted as out of
					// sync.
					if (hasTimeColumn)
					{
						CacheChecker.CacheRecord cacheRecord = cacheRecords.Get(key);
						if (!cacheRecord.timestamp.EqualsValue(sourceRecord.timestamp))
						{
							outOfSyncInBoth.Add(sourceRecord);
							LogRecord("Record from source with [{0}] = '{1}' is out of date in the cache.", columns, sourceRecord, 4);
							count++;
						}
					}
					cacheRecords.Take(key);
				}
				else
				{
					LogRecord("Record from source with [{0}] = '{1}' could not be found in the cache.", columns, sourceRecord, 4);
					outOfSyncInCache.Add(sourceRecord);
					count++;
				}
			}
			// Example: source {A, B, C} and cache {B, C, D}, with C's timestamps differing, puts A
			// in outOfSyncInCache, C in outOfSyncInBoth and D in outOfSyncInSource, and returns 3.
			if (cacheRecords.Size() > 0)
			{
				ListEnumerator cacheKeys = cacheRecords.GetKeyList();
				while (cacheKeys.HasMore())
				{
					string key = (string)cacheKeys.NextItem();
					CacheChecker.CacheRecord cacheRecord = cacheRecords.Get(key);
					outOfSyncInSource.Add(cacheRecord);
					LogRecord("Record from cache with [{0}] = '{1}' could not be found in the data source.", columns, cacheRecord, 4);
					count++;
				}
			}
			return count;
		}

		private string BuildCacheSql(EvdeFen.Sql.SqlTable cacheTable, EvdeFen.Sql.SqlTable sourceTable, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> keyColumns)
		{
			// Selects every column of the source rows that match the keys, then wraps that select
			// in a cache statement aimed at the cache table, so running it copies the source row
			// into the cache.
			EvdeFen.Sql.SqlSelectStatement select = new EvdeFen.Sql.SqlSelectStatement((EvdeFen.Sql.Dialect)null);
			select.SetTable(sourceTable);
			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
			columns.Add(new EvdeFen.Sql.SqlWildcardColumn());
			select.SetColumns(columns);
			select.SetCriteria(BuildKeyCriteria(keyColumns));
			EvdeFen.Sql.SqlCacheStatement cache = new EvdeFen.Sql.SqlCacheStatement((EvdeFen.Sql.Dialect)null);
			cache.SetTable(cacheTable);
			cache.SetCacheStatement(select);
			EvdeFen.Sql.SqlBuilder builder = EvdeFen.Sql.SqlBuilder.CreateBuilder();
			builder.SetStatement(cache);
			string sql = builder.Build();
			return sql;
		}

		private string BuildDeleteSql(EvdeFen.Sql.SqlTable table, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> keyColumns)
		{
			// Deletes from the given table with the same key criteria as BuildCacheSql, bound
			// through the same p0, p1, … parameters.
			EvdeFen.Sql.SqlDeleteStatement delete = new EvdeFen.Sql.SqlDeleteStatement((EvdeFen.Sql.Dialect)null);
			delete.SetTable(table);
			delete.SetCriteria(BuildKeyCriteria(keyColumns));
			EvdeFen.Sql.SqlBuilder builder = EvdeFen.Sql.SqlBuilder.CreateBuilder();
			builder.SetStatement(delete);
			string sql = builder.Build();
			return sql;
		}

		private int RefreshRows(EvdeFen.Sql.SqlTable cacheTable, EvdeFen.Sql.SqlTable sourceTable, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> keyColumns, ExpressionList<CacheChecker.CacheRecord> records)
		{
			int affected = 0;
			EvdeFen.Sql.QueryParameterCollection parameters = new EvdeFen.Sql.QueryParameterCollection();
			string cacheSql = BuildCacheSql(cacheTable, sourceTable, keyColumns);
			int index = 0;
			// The parameters are named p0 … pn-1 to match the @p placeholders from
			// BuildKeyCriteria. They are created once, and their values are overwritten for each
			// record.
			while (index < keyColumns.Size())
			{
				parameters.Add(new EvdeFen.Sql.QueryParameter("p" + index, (object)null));
				index++;
			}
			for (int recordIndex = 0; recordIndex < records.GetCount(); recordIndex++)
			{
				CacheChecker.CacheRecord record = records.GetAt(recordIndex);
				for (int parameterIndex = 0; parameterIndex < parameters.Size(); parameterIndex++)
				{
					// Each record must hold at least as many key values as there are key columns,
					// taken in the same order.
					parameters.Get(parameterIndex).SetValue(record.keyValues[parameterIndex]);
				}
				// A new statement is created and run for each record, and the affected row counts
				// are summed.
				StatementBase command = new StatementFactory().CreateStatement(connection, 1, cacheSql);
				EvdeFen.Sql.IResultSet result = command.Execute(parameters);
				affected += result.GetRowsAffected();
			}
			return affected;
		}

		private int RefreshDeletedRows(EvdeFen.Sql.SqlTable cacheTable, EvdeFen.Sql.SqlTable sourceTable, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> keyColumns, ExpressionList<CacheChecker.CacheRecord> records)
		{
			int affected = 0;
			EvdeFen.Sql.QueryParameterCollection parameters = new EvdeFen.Sql.QueryParameterCollection();
			string cacheSql = BuildCacheSql(cacheTable, sourceTable, keyColumns);
			string deleteSql = BuildDeleteSql(cacheTable, keyColumns);
			int index = 0;
			while (index < keyColumns.Size())
			{
				parameters.Add(new EvdeFen.Sql.QueryParameter("p" + index, (object)null));
				index++;
			}
			for (int recordIndex = 0; recordIndex < records.GetCount(); recordIndex++)
			{
				CacheChecker.CacheRecord record = records.GetAt(recordIndex);
				for (int parameterIndex = 0; parameterIndex < parameters.Size(); parameterIndex++)
				{
					parameters.Get(parameterIndex).SetValue(record.keyValues[parameterIndex]);
				}
				StatementBase command = new StatementFactory().CreateStatement(connection, 1, cacheSql);
				EvdeFen.Sql.IResultSet result = command.Execute(parameters);
				// When re-caching touches no row, the row no longer exists in the source, so it is
				// deleted from the cache instead.
				if (result.GetRowsAffected() < 1)
				{
					try
					{
						connection.GetSchemaCache().CacheDatabase.BeginTransaction();
						result = connection.GetSchemaCache().CacheDatabase.ExecuteQuery(new EvdeFen.Sql.SQLQuery(EvdeFen.Sql.SqlParser.Parse(deleteSql), 1), parameters, 0);
					}
					finally
					{
						// Only the connection is released here; the delete runs on the cache
						// database after BeginTransaction.
						connection.GetSchemaCache().CacheDatabase.ReleaseConnection();
					}
				}
				// Adds the delete's count when the delete ran, otherwise the re-cache count.
				affected += result.GetRowsAffected();
			}
			return affected;
		}

		private EvdeFen.Sql.SqlConditionNode BuildKeyCriteria(EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> keyColumns)
		{
			EvdeFen.Sql.SqlConditionNode criteria = (EvdeFen.Sql.SqlConditionNode)null;
			// Builds a left-nested AND chain. Example: three keys give ((k0 = @p0 AND k1 = @p1)
			// AND k2 = @p2). With no keys it returns null.
			for (int index = 0; index < keyColumns.Size(); index++)
			{
				EvdeFen.Sql.SqlColumn column = keyColumns.Get(index);
				EvdeFen.Sql.SqlCriteria equals = new EvdeFen.Sql.SqlCriteria((EvdeFen.Sql.SqlExpression)column, EvdeFen.Sql.ComparisonType.EQUAL, (EvdeFen.Sql.SqlExpression)new EvdeFen.Sql.SqlValueExpression("@p" + index));
				if (criteria == (EvdeFen.Sql.SqlConditionNode)null)
				{
					criteria = equals;
				}
				else
				{
					criteria = new EvdeFen.Sql.SqlCondition(criteria, EvdeFen.Sql.SqlLogicalOperator.And, equals);
				}
			}
			return criteria;
		}

		private void LogRecord(string format, EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns, CacheChecker.CacheRecord record, int level)
		{
			// Level -1 is always logged; any other level is logged only when it does not exceed
			// the connection's verbosity. Example: level 4 with verbosity 3 is skipped.
			if (level != -1 && level > connection.GetVerbosity())
			{
				return;
			}
			string names = "";
			string values = "";
			// Column names and key values are joined with commas, position by position. Example:
			// id and region with values 7 and EU give "id,region" and "7,EU". keyValues must be at
			// least as long as columns.
			for (int index = 0; index < columns.Size(); index++)
			{
				if (names.Length > 0)
				{
					names += ",";
					values += ",";
				}
				names += columns.Get(index).GetColumnName();
				values += record.keyValues[index];
			}
			statusSetter.SetAttribute(Utilities.FormatWith(format, new string[] { names, values }), level);

		}
		#endregion
	}

	/// <summary>
	/// Appends a suffix to a key.  For Java DB providers the key is shortened so that the result
	/// does not exceed the maximum length.
	/// </summary>
	internal class KeyTruncator
	{
		/// <param name="session">The session whose provider is checked.</param>
		/// <param name="maxLength">The maximum length; zero or less means no limit.</param>
		/// <param name="key">The key.</param>
		/// <param name="suffix">The suffix to append.</param>
		public static string TruncateKey(DbSession session, int maxLength, string key, string suffix)
		{
			String result = key + suffix;
			// Only Java DB providers with a positive limit are shortened, and only when the
			// combined length reaches the limit. Example: maxLength 10, key length 8 and suffix
			// length 3 give 11 ≥ 10, so StringUtil.h receives the key, 0 and 7 before the suffix
			// is appended again.
			if (session.IsJavaDbProvider() && maxLength > 0 && result.Length >= maxLength)
			{
				result = StringUtil.h(key, 0, maxLength - suffix.Length) + suffix;
			}
			return result;
		}
	}

	#region ---------------------------- Support Structures

	/// <summary>
	/// Utility class for methods that deal with processing result sets from MySQL.
	/// </summary>
	internal sealed class ResultSetHelper
	{
		/// <summary>
		/// Returns whether a column is left out of generated statements; no column is.
		/// </summary>
		/// <param name="resultSet">The result set.</param>
		/// <param name="column">The column index.</param>
		public static bool IsExcludedColumn(EvdeFen.Sql.IResultSet resultSet, int column)
		{
			return false;
		}

		/// <summary>
		/// Return the specified column's value from the given result set.
		/// </summary>
		/// <remarks>
		/// A <see cref="DateValue" /> value is returned as a <see cref="DateTime" />.
		/// </remarks>
		/// <param name="resultSet">The result set.</param>
		/// <param name="column">The column index.</param>
		/// <returns>The value.</returns>
		public static object GetColumnValue(EvdeFen.Sql.IResultSet resultSet, int column)
		{
			object value = resultSet.GetValue(column);
			if (value is DateValue)
			{
				value = ((DateValue)value).ToDateTime();
			}
			return value;
		}

		public static string GetColumnAliasAt(EvdeFen.Sql.IResultSet resultSet, int column)
		{
			// Metadata is indexed by the same column index that is used for values.
			return resultSet.GetMetadata()[column].GetColumnAlias();
		}

		public static int GetColumnCount(EvdeFen.Sql.IResultSet resultSet)
		{
			return resultSet.GetColumnCount();
		}

		public static bool IsKeyColumn(CacheDataAccess access, EvdeFen.Sql.IResultSet resultSet, int column)
		{
			// Key status comes only from the result-set metadata's key flag.
			return resultSet.GetMetadata()[column].GetIsKey();
		}

		public static System.Data.DbType GetDbType(EvdeFen.Sql.IResultSet resultSet, int column)
		{
			// The metadata data type is cast straight to the DbType enum, so the numbers must
			// already be DbType values.
			return (System.Data.DbType)resultSet.GetMetadata()[column].GetDataType();
		}

		public static string QuoteIdentifier(DbSession session, string name)
		{
			// Identifier quoting is delegated to the provider's FormatValue.
			return session.GetProvider().FormatValue(name);
		}

		public ResultSetHelper()
		{
		}
	}

	#endregion
}
