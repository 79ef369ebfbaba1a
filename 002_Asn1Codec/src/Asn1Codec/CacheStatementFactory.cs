/*
 * Picks and sets up a statement handler for a SQL command on a connection. CreateStatement first
 * rewrites the text when the connection says SQL is not pre-escaped. For plain SQL it parses every
 * statement and builds each through BuildStatement, wrapping several in a StatementBatch. Stored
 * procedure text gets its own statement. BuildStatement routes each parsed statement to a handler
 * class by testing its parts in a fixed order. The result carries the connection, the first parser
 * and the command type.
 */
using EvdeFen.Sql;
using System;

namespace Asn1Codec
{
    public class CacheStatementFactory : StatementCache
	{
        public BaseDataStatement CreateStatement(ApiServerConnectionBase connection, int commandType, string sql)
		{
			IDataStatement statement = null;
			// Both options come from the connection. offline defaults to false and EscapedSQL to
			// true, so the backslash doubling below runs only when EscapedSQL is set to false.
			bool offline = connection.GetConnectionBool("offline", false);
			bool escapedSql = connection.GetConnectionBool("EscapedSQL", true);
			TextBuilder builder;
			int index;
			char ch;
			ISqlCloneable parsed;
			SqlParser[] parsers;
			BaseDataStatement[] statements;
			string innerSql;
			BaseDataStatement result;

			// Doubles every backslash, so the text a\b becomes a\\b before parsing; a null sql
			// skips this step.
			if (!escapedSql && sql != null) {
				builder = new TextBuilder();
				for (index = 0; index < sql.Length; index++) {
					ch = sql[index];
					if (ch == '\\')
						builder.Append('\\');

					builder.Append(ch);
				}
				sql = builder.ToString();
			}

			parsed = null;
			// Command type 1 may hold several statements, and the first parser is kept as the
			// result's parser even for a batch.
			if (commandType == 1) {
				parsers = SqlParser.ParseAll(sql);
				if (parsers.Length == 1) {
					parsed = parsers[0];
					statement = BuildStatement(connection, parsers[0]);
				} else if (parsers.Length > 1) {
					parsed = parsers[0];
					statements = new BaseDataStatement[parsers.Length];
					// Builds one statement per parsed statement, in order. When the parse yields
					// zero statements, statement stays null and the check below throws.
					for (index = 0; index < statements.Length; statements[index] = BuildStatement(connection, parsers[index]), index++) ;
					statement = new StatementBatch(connection, statements);
				}
			} else if (commandType == 4) {
				statement = new StoredProcedureStatement();
				if (sql == null || sql.Length <= 2 || !sql.Trim().StartsWith("{") || !sql.EndsWith("}"))
					parsed = new SqlParser(sql, null, StatementType.SP);
				else {
					innerSql = ByteConverter.Substring(sql.Trim(), 1, sql.Trim().Length - 1).Trim();
					parsed = SqlParser.Parse(innerSql);
				}
			}

			// Any other command type, or SQL that parsed to no statements, arrives here with no
			// statement.
			if (!(statement is BaseDataStatement))
				throw ErrorFactory2.Y("EvdeFenStatement", "Invalid statement for the command type specified. " + sql, new object[0]);

			// A recorded parse failure is rethrown only when the connection is neither offline nor
			// a passthrough query, and never for SP-type parsers, so those cases go on with text
			// the parser could not fully read.
			if (!(offline || connection.IsPassthroughQuery()))
			{
				if (parsed is SqlParser && ((SqlParser)parsed).GetFailedParseException() != null && ((SqlParser)parsed).GetStatementType() != StatementType.SP)
					throw ((SqlParser)parsed).GetFailedParseException();
			}

			result = (BaseDataStatement)statement;
			result.ConnectionContext = connection;
			result.Parser = parsed as SqlParser;
			result.CommandType = commandType;
			return result;
		}

		/// <summary>
		/// Tests the parser's parts in a fixed order, and the first match wins. Because offline is
		/// tested before the cache, temp, SELECT and DML checks, an offline connection sends all of
		/// those to QueryRewriter. The chosen statement is then initialized with the connection and
		/// parser.
		/// </summary>
		public BaseDataStatement BuildStatement(ApiServerConnectionBase connection, SqlParser parser)
		{
			bool offline = connection.GetConnectionBool("offline", false);
			bool allowUpdategrams = connection.GetConnectionBool("allowupdategrams", false);
			connection.GetSchemaCache();
			IDataStatement statement = null;
			if (allowUpdategrams && parser.GetXml() != null)
				statement = new UpdategramCommand();
			else if (parser.GetCommit() != null)
				statement = new MiscCommand();
			else if (parser.GetReplicate() != null)
				statement = new ReplicateCommand2();
			else if (parser.GetKill() != null)
				statement = new KillStatementHandler();
			else if (parser.GetMetaQuery() != null)
				statement = new MetaQueryProvider();
			else if (parser.GetMemoryQuery() != null)
				statement = new CacheQueryCommand();
			else if (parser.GetLoadMemoryQuery() != null)
				statement = new CacheLoadCommand();
			else if (parser.GetQueryCacheQuery() != null)
				statement = new QueryCacheCommand();
			else if (parser.GetReset() != null)
				statement = new ResetStatementHandler();
			else if (IsSystemTableQuery(connection, parser))
				statement = new UserTableSelectStatement();
			else if (offline)
				statement = new QueryRewriter();
			else if (IsCacheTableStatement(parser))
				statement = new CacheExecuteCommand();
			else if (IsTempTableStatement(parser))
				statement = new MetadataQuery();
			else if (parser.GetCache() != null)
				statement = new CacheExecutor();
			else if (parser.GetCheckCache() != null)
				statement = new CheckCacheCommand();
			else if (parser.GetSelectInto() != null)
				statement = new SelectIntoProcessor();
			else if (parser.GetSelect() != null) {
				// Within a SELECT, FROM-last wins over SCOPE_IDENTITY, which wins over the dual
				// table option.
				if (parser.GetSelect().GetFromLast())
					statement = new FilteredTable();
				else if (IsScopeIdentityQuery(parser, parser.GetSelect().GetTableName()))
					statement = new SelectWithRewrite();
				else if (connection.GetConnectionBool("IncludeDualTable", false) && parser.GetSelect().GetTableName() != null && parser.GetSelect().GetTableName().Trim().Equals("dual", StringComparison.InvariantCultureIgnoreCase) == true)
					statement = new DualTableStatement();
				else
					statement = new StandardStatement();
			} else if (parser.GetUpdate() != null)
				statement = new UpdateCommandBase();
			else if (parser.GetInsert() != null)
				statement = new DmlExecutor();
			else if (parser.GetDelete() != null)
				statement = new DeleteCommand();
			else if (parser.GetUpsert() != null)
				statement = new UpsertCommand();
			else if (parser.GetExec() != null)
				statement = new IndexFinder();
			else if (parser.GetGetDeleted() != null)
				statement = new SelectCommand();
			else if (parser.GetCreateTable() != null)
				statement = new SqlQueryTable();
			else if (parser.GetDrop() != null)
				statement = new SysTablesQuery();
			else if (parser.GetAlterTable() != null)
				statement = new SysTablesEnumerable();
			else if (connection.GetConnectionBool("autocache", false))
				statement = new CacheExecutor();
			else if (parser.IsStoredProcedure())
				statement = new StoredProcedureStatement();
			else if (connection.GetConnectionBool(ConnectionOptions4.QueryPassthroughSetting, false))
				statement = new CachedResultTable();

			// When no branch matched, the parser's own failure is thrown in preference to the
			// generic error.
			if (!(statement is BaseDataStatement)) {
				if (parser.failedParseException != null)
					throw parser.failedParseException;
				throw ErrorFactory2.Y("EvdeFenStatement", "Invalid statement for the command type specified. " + parser.GetOriginal(), new object[0]);
			}
			((BaseDataStatement)statement).Initialize(connection, parser, 1);
			return (BaseDataStatement)statement;
		}

		/// <summary>
		/// True only for a SELECT whose trimmed table name starts with sys_ (case-sensitive) and
		/// which SqlMetadataHelper also reports as a system table.
		/// </summary>
		private static bool IsSystemTableQuery(ApiServerConnectionBase connection, SqlParser parser)
		{
			string tableName;
			if (parser.GetSelect() != null) {
				tableName = parser.GetSelect().GetTableName();
				if (!StringUtil.aR(tableName)) {
					tableName = tableName.Trim();
					if (tableName.StartsWith("sys_"))
						return SqlMetadataHelper.IsSystemTable(tableName);
				}
			}
			return false;
		}

		/// <summary>
		/// Matches a SELECT whose table name is an empty string rather than null, with a single
		/// formula column whose name, upper-cased, is SCOPE_IDENTITY.
		/// </summary>
		private static bool IsScopeIdentityQuery(SqlParser parser, string tableName) => 
			(tableName != null) &&
			tableName.Equals("") &&
			parser.GetSelect() != null &&
			(parser.GetSelect().GetColumns().Size() == 1) &&
			(parser.GetSelect().GetColumns().Get(0) is SqlFormulaColumn) &&
			parser.GetSelect().GetColumns().Get(0).GetColumnName().ToUpper().Equals("SCOPE_IDENTITY");

		/// <summary>
		/// Uses GetStatement rather than GetSelect, so this check and the temp-table one apply to
		/// any statement kind that has a table name.
		/// </summary>
		private static bool IsCacheTableStatement(SqlParser parser)
		{
			string tableName;
			bool result;
			if (parser.GetStatement() == null)
				result = false;
			else {
				tableName = parser.GetStatement().GetTableName();
				result = tableName != null && SqlUtilities.IsCacheTable(tableName);
			}
			return result;
		}

		private static bool IsTempTableStatement(SqlParser parser)
		{
			string tableName;
			bool result;
			if (parser.GetStatement() == null)
				result = false;
			else {
				tableName = parser.GetStatement().GetTableName();
				result = tableName != null && SqlUtilities.IsTempTable(tableName);
			}
			return result;
		}
	}
}
