using System;
using System.Collections.Generic;
using System.Globalization;

namespace EvdeFen.Sql
{
	/// <summary>
	/// Reads one SQL statement into the model: SELECT (with WITH, joins, GROUP BY, HAVING,
	/// ORDER BY, LIMIT/OFFSET/TOP and UNION), INSERT, UPDATE and DELETE. A bare procedure name,
	/// or EXEC/EXECUTE/CALL name, is a stored procedure call. Text it can't read is kept: the
	/// parser then holds no statement and the error in failedParseException.
	/// </summary>
	public partial class SqlParser : ISqlCloneable
	{
		private readonly string _original;
		private SqlStatement _statement;
		private StatementType _type;
		public Exception failedParseException;

		public SqlParser(string original, SqlStatement statement, StatementType type)
		{
			_original = original;
			_statement = statement;
			_type = type;
		}

		public SqlParser(SqlStatement statement) : this(statement.ToSql(), statement, TypeOf(statement))
		{
		}

		public static SqlParser Parse(string sql)
		{
			return Parse(sql, null);
		}

		/// <summary>
		/// Parses the text, as Parse does.
		/// </summary>
		public SqlParser(string sql) : this(sql, null, StatementType.UNPARSED)
		{
			Read(this, null);
		}

		public static SqlParser Parse(string sql, Dialect dialect)
		{
			SqlParser parser = new SqlParser(sql, null, StatementType.UNPARSED);
			Read(parser, dialect);
			return parser;
		}

		private static void Read(SqlParser parser, Dialect dialect)
		{
			string sql = parser._original;
			try
			{
				if (sql != null && sql.TrimStart().StartsWith("<"))
				{
					parser._statement = new SqlXmlStatement(dialect, sql);
					parser._type = StatementType.UNKNOWN;
					return;
				}
				Reader reader = new Reader(new SqlTokenizer(sql), dialect);
				parser._statement = reader.IsProcedureCall() ? reader.ReadProcedureCall() : reader.ReadStatement();
				parser._type = TypeOf(parser._statement);
			}
			catch (Exception ex)
			{
				parser._statement = null;
				parser._type = StatementType.UNPARSED;
				parser.failedParseException = ex;
			}
		}

		/// <summary>
		/// Parses each of the statements that ';' separates (outside quotes and comments).
		/// </summary>
		public static SqlParser[] ParseAll(string sql)
		{
			List<SqlParser> parsers = new List<SqlParser>();
			if (sql != null && sql.TrimStart().StartsWith("<"))
			{
				// An updategram is one statement: its ';' belong to the XML.
				return new[] { Parse(sql) };
			}
			SqlTokenizer tokenizer;
			try
			{
				tokenizer = new SqlTokenizer(sql);
			}
			catch (Exception)
			{
				return new[] { Parse(sql) };
			}
			int start = 0;
			for (SqlToken token = tokenizer.NextToken(); ; token = tokenizer.NextToken())
			{
				if (token == null || token.Is(";"))
				{
					int end = token == null ? sql.Length : token.Position;
					string text = sql.Substring(start, end - start).Trim();
					if (text.Length > 0)
					{
						parsers.Add(Parse(text));
					}
					if (token == null)
					{
						break;
					}
					start = end + 1;
				}
			}
			return parsers.ToArray();
		}

		public string GetOriginal()
		{
			return _original;
		}

		/// <summary>
		/// Rewrites the statement by the steps option selects; a step that fails leaves the
		/// statement as the steps before it made it.
		/// </summary>
		public void Normalize(NormalizationOption option)
		{
			_statement = new Asn1Codec.SqlQueryRewriter().Normalize(option, _statement);
			_type = TypeOf(_statement);
		}

		public SqlStatement GetStatement()
		{
			return _statement;
		}

		/// <summary>
		/// The dialect the statement was read with; null where none was given.
		/// </summary>
		public Dialect GetDialect()
		{
			return _statement == null ? null : _statement.GetDialectProcessor();
		}

		public StatementType GetStatementType()
		{
			return _type;
		}

		public Exception GetFailedParseException()
		{
			return failedParseException;
		}

		public bool IsStoredProcedure()
		{
			return _type == StatementType.SP;
		}

		public bool IsSelect()
		{
			return _statement is SqlQueryStatement;
		}

		/// <summary>
		/// Whether the text is a query (SELECT, or a UNION of them); text that does not parse is
		/// not.
		/// </summary>
		public static bool IsSelect(string sql)
		{
			return Parse(sql).IsSelect();
		}

		public SqlQueryStatement GetSelect()
		{
			return _statement as SqlQueryStatement;
		}

		public SqlSelectIntoStatement GetSelectInto()
		{
			return _statement as SqlSelectIntoStatement;
		}

		public SqlInsertStatement GetInsert()
		{
			return _statement as SqlInsertStatement;
		}

		public SqlCacheStatement GetCache()
		{
			return _statement as SqlCacheStatement;
		}

		public SqlReplicateStatement GetReplicate()
		{
			return _statement as SqlReplicateStatement;
		}

		public SqlUpsertStatement GetUpsert()
		{
			return _statement as SqlUpsertStatement;
		}

		public SqlGetDeletedStatement GetGetDeleted()
		{
			return _statement as SqlGetDeletedStatement;
		}

		public SqlUpdateStatement GetUpdate()
		{
			return _statement as SqlUpdateStatement;
		}

		public SqlDeleteStatement GetDelete()
		{
			return _statement as SqlDeleteStatement;
		}

		/// <summary>
		/// The procedure call written EXEC[UTE] name or as the bare name.
		/// </summary>
		public SqlExecStatement GetExec()
		{
			SqlExecStatement exec = _statement as SqlExecStatement;
			return exec != null && !exec.IsCallable() ? exec : null;
		}

		/// <summary>
		/// The procedure call written CALL name(...) or {CALL name(...)}.
		/// </summary>
		public SqlExecStatement GetCallable()
		{
			SqlExecStatement exec = _statement as SqlExecStatement;
			return exec != null && exec.IsCallable() ? exec : null;
		}

		public SqlCreateTableStatement GetCreateTable()
		{
			return _statement as SqlCreateTableStatement;
		}

		public SqlDropStatement GetDrop()
		{
			return _statement as SqlDropStatement;
		}

		public SqlAlterTableStatement GetAlterTable()
		{
			return _statement as SqlAlterTableStatement;
		}

		internal void SetStatement(SqlStatement statement)
		{
			_statement = statement;
		}

		public object Clone()
		{
			SqlParser copy = new SqlParser(_original, _statement == null ? null : (SqlStatement) _statement.Clone(), _type);
			copy.failedParseException = failedParseException;
			return copy;
		}

		private static StatementType TypeOf(SqlStatement statement)
		{
			if (statement is SqlQueryStatement)
			{
				return StatementType.SELECT;
			}
			if (statement is SqlInsertStatement)
			{
				return StatementType.INSERT;
			}
			if (statement is SqlUpsertStatement)
			{
				return StatementType.UPSERT;
			}
			if (statement is SqlGetDeletedStatement)
			{
				return StatementType.GETDELETED;
			}
			if (statement is SqlReplicateStatement)
			{
				return StatementType.REPLICATE;
			}
			if (statement is SqlCacheStatement)
			{
				return StatementType.CACHE;
			}
			if (statement is SqlUpdateStatement)
			{
				return StatementType.UPDATE;
			}
			if (statement is SqlDeleteStatement)
			{
				return StatementType.DELETE;
			}
			if (statement is SqlExecStatement)
			{
				return StatementType.SP;
			}
			if (statement is SqlCreateTableStatement)
			{
				return StatementType.CREATE;
			}
			if (statement is SqlDropStatement)
			{
				return StatementType.DROP;
			}
			if (statement is SqlAlterTableStatement)
			{
				return StatementType.ALTERTABLE;
			}
			if (statement is SqlResetStatement)
			{
				return StatementType.RESET;
			}
			return StatementType.UNKNOWN;
		}

		/// <summary>
		/// Adds the parameters an expression or condition names to the list, in order.
		/// </summary>
		internal static void CollectParameters(SqlExpression expr, SqlCollection<SqlValueExpression> parameters)
		{
			if (expr == null)
			{
				return;
			}
			SqlValueExpression value = expr as SqlValueExpression;
			if (value != null)
			{
				if (value.IsParameter())
				{
					parameters.Add(value);
				}
			}
			else if (expr is SqlOperationExpression)
			{
				CollectParameters(((SqlOperationExpression) expr).GetLeft(), parameters);
				CollectParameters(((SqlOperationExpression) expr).GetRight(), parameters);
			}
			else if (expr is SqlExpressionList)
			{
				foreach (SqlExpression item in ((SqlExpressionList) expr).GetExprList())
				{
					CollectParameters(item, parameters);
				}
			}
			else if (expr is SqlCondition)
			{
				CollectParameters(((SqlCondition) expr).GetLeft(), parameters);
				CollectParameters(((SqlCondition) expr).GetRight(), parameters);
			}
			else if (expr is SqlConditionNot)
			{
				CollectParameters(((SqlConditionNot) expr).GetCondition(), parameters);
			}
			else if (expr is SqlCriteria)
			{
				CollectParameters(((SqlCriteria) expr).GetLeft(), parameters);
				CollectParameters(((SqlCriteria) expr).GetRight(), parameters);
			}
			else if (expr is SqlConditionInSelect)
			{
				CollectParameters(((SqlConditionInSelect) expr).GetLeft(), parameters);
				parameters.AddAll(((SqlConditionInSelect) expr).GetRightQuery().GetParameterList());
			}
			else if (expr is SqlConditionExists)
			{
				parameters.AddAll(((SqlConditionExists) expr).GetSubQuery().GetParameterList());
			}
			else if (expr is SqlSubQueryExpression)
			{
				parameters.AddAll(((SqlSubQueryExpression) expr).GetQuery().GetParameterList());
			}
			else if (expr is SqlFormulaColumn)
			{
				foreach (SqlExpression parameter in ((SqlFormulaColumn) expr).GetParameters())
				{
					CollectParameters(parameter, parameters);
				}
			}
			else if (expr is SqlColumn && ((SqlColumn) expr).GetExpr() != expr)
			{
				CollectParameters(((SqlColumn) expr).GetExpr(), parameters);
			}
		}

		/// <summary>
		/// The dialect CREATE TABLE is read with where the caller names none.
		/// </summary>
		internal sealed class StandardDialect : Dialect
		{
			internal static readonly StandardDialect Instance = new StandardDialect();
		}

		/// <summary>
		/// Reads one expression from the tokens in the dialect of the statement it belongs to.
		/// </summary>
		internal static SqlExpression ReadExpression(SqlTokenizer tokens, SqlStatement statement)
		{
			return new Reader(tokens, statement == null ? null : statement.GetDialectProcessor()).ReadValue();
		}

		/// <summary>
		/// A recursive-descent reader over the tokens of one statement.
		/// </summary>
		private sealed partial class Reader
		{
			private static readonly string[] Reserved = { "FROM", "WHERE", "GROUP", "HAVING", "ORDER", "LIMIT", "OFFSET", "UNION", "INTERSECT", "EXCEPT", "JOIN", "INNER", "LEFT", "RIGHT", "FULL", "CROSS", "NATURAL", "OUTER", "ON", "AND", "OR", "NOT", "SET", "VALUES", "SELECT", "AS", "ASC", "DESC", "INTO", "IS", "IN", "LIKE", "BETWEEN", "ESCAPE", "NULLS", "FETCH", "OVER", "WITH" };

			private readonly SqlTokenizer _tokens;
			private readonly Dialect _dialect;
			// The '?' placeholders read so far: outside a procedure call the n-th is named @n, the
			// name its value is given under (as UpdatableResultSet names them); a call binds by place.
			private int _placeholders;
			private bool _inCall;

			internal Reader(SqlTokenizer tokens, Dialect dialect)
			{
				_tokens = tokens;
				_dialect = dialect;
			}

			/// <summary>
			/// EXEC/EXECUTE/CALL, or text that is only a (dotted) name.
			/// </summary>
			internal bool IsProcedureCall()
			{
				SqlToken first = _tokens.LookaheadToken2();
				if (first == null)
				{
					throw _tokens.Error("A statement expected");
				}
				if (first.Is("EXEC") || first.Is("EXECUTE") || first.Is("CALL") || (first.Is("{") && (PeekAt(1, "CALL") || PeekAt(1, "?"))))
				{
					return true;
				}
				for (int i = 0; ; i += 2)
				{
					SqlToken name = _tokens.LookaheadToken(i);
					SqlToken next = _tokens.LookaheadToken(i + 1);
					if (name == null || name.Kind != SqlTokenKind.Identifier || (!name.WasQuoted && IsKeyword(name)))
					{
						return false;
					}
					if (next == null || next.Is(";"))
					{
						return true;
					}
					if (!next.Is("."))
					{
						return false;
					}
				}
			}

			private static bool IsKeyword(SqlToken token)
			{
				foreach (string word in new[] { "SELECT", "WITH", "INSERT", "UPSERT", "UPDATE", "DELETE", "GETDELETED", "CREATE", "DROP", "ALTER", "CACHE", "REPLICATE", "KILL", "RESET", "METAQUERY", "MEMORYQUERY", "LOADMEMORYQUERY", "QUERYCACHE", "COMMIT" })
				{
					if (token.Is(word))
					{
						return true;
					}
				}
				return false;
			}

			internal SqlStatement ReadStatement()
			{
				SqlStatement statement = ReadStatementNoEnd();
				if (Accept(";") == null && !_tokens.EOF())
				{
					throw _tokens.Error("End of statement expected");
				}
				return statement;
			}

			private SqlStatement ReadStatementNoEnd()
			{
				SqlStatement statement;
				SqlToken first = _tokens.LookaheadToken2();
				if (first.Is("SELECT") || first.Is("WITH") || first.Is("("))
				{
					statement = ReadQuery();
				}
				else if (first.Is("INSERT") || first.Is("UPSERT"))
				{
					statement = ReadInsert();
				}
				else if (first.Is("ALTER"))
				{
					_tokens.NextToken();
					_tokens.EnsureNextToken("TABLE");
					bool ifExists = Accept("IF") != null;
					if (ifExists)
					{
						_tokens.EnsureNextToken("EXISTS");
					}
					SqlTable table = ReadTableName();
					SqlAlterTableStatement alter = new SqlAlterTableStatement(_dialect, ifExists, (_dialect ?? StandardDialect.Instance).ParseAlterAction(_tokens));
					alter.SetTable(table);
					statement = alter;
				}
				else if (first.Is("CACHE") || first.Is("REPLICATE"))
				{
					statement = ReadCache();
				}
				else if (first.Is("GETDELETED"))
				{
					_tokens.NextToken();
					_tokens.EnsureNextToken("FROM");
					SqlGetDeletedStatement deleted = new SqlGetDeletedStatement(_dialect);
					SqlTable table = ReadTableName();
					deleted.SetTable(new SqlTable(table.GetCatalog(), table.GetSchema(), table.GetName(), ReadAlias()));
					if (Accept("WHERE") != null)
					{
						deleted.SetCriteria(ReadCondition());
					}
					statement = deleted;
				}
				else if (first.Is("UPDATE"))
				{
					statement = ReadUpdate();
				}
				else if (first.Is("DELETE"))
				{
					statement = ReadDelete();
				}
				else if (first.Is("CREATE"))
				{
					statement = ReadCreateTable();
				}
				else if (first.Is("DROP"))
				{
					_tokens.NextToken();
					_tokens.EnsureNextToken("TABLE");
					bool ifExists = Accept("IF") != null;
					if (ifExists)
					{
						_tokens.EnsureNextToken("EXISTS");
					}
					statement = new SqlDropStatement(_dialect, ReadTableName(), ifExists);
				}
				else if (IsControlStatement(first))
				{
					statement = ReadControlStatement();
				}
				else
				{
					throw _tokens.Error("SELECT, INSERT, UPDATE, DELETE, CREATE TABLE or DROP TABLE expected");
				}
				return statement;
			}

			/// <summary>
			/// EXEC[UTE] name [@p = value | value, ...], CALL name[(values)] or name.
			/// </summary>
			internal SqlExecStatement ReadProcedureCall()
			{
				// {CALL name(...)} and {? = CALL name(...)}: the ODBC escape.
				_inCall = true;
				bool escaped = Accept("{") != null;
				if (escaped && Accept("?") != null)
				{
					_tokens.EnsureNextToken("=");
				}
				bool call = Accept("CALL") != null;
				if (escaped && !call)
				{
					throw _tokens.Error("CALL expected");
				}
				if (!call && Accept("EXEC") == null)
				{
					Accept("EXECUTE");
				}
				SqlTable procedure = ReadTableName();
				SqlCollection<SqlColumn> arguments = new SqlCollection<SqlColumn>();
				bool parenthesized = Accept("(") != null;
				if (!_tokens.EOF() && !Peek(";") && !(parenthesized && Peek(")")))
				{
					do
					{
						SqlToken token = _tokens.LookaheadToken2();
						string name = (arguments.Size() + 1).ToString(CultureInfo.InvariantCulture);
						if (token.Kind == SqlTokenKind.Parameter && PeekAt(1, "="))
						{
							name = _tokens.NextToken().Value;
							_tokens.NextToken();
						}
						arguments.Add(new SqlGeneralColumn(null, name, ReadExpression()));
					}
					while (Accept(",") != null);
				}
				if (parenthesized)
				{
					_tokens.EnsureNextToken(")");
				}
				if (escaped)
				{
					_tokens.EnsureNextToken("}");
				}
				if (Accept(";") == null && !_tokens.EOF())
				{
					throw _tokens.Error("End of statement expected");
				}
				return new SqlExecStatement(_dialect, procedure, arguments, call);
			}

			/// <summary>
			/// CACHE|REPLICATE [table] [WITH option ...] [SCHEMA ONLY] [query | GETDELETED ...].
			/// </summary>
			private SqlCacheStatement ReadCache()
			{
				SqlCacheStatement cache = _tokens.NextToken().Is("REPLICATE") ? new SqlReplicateStatement(_dialect) : new SqlCacheStatement(_dialect);
				if (PeekName() && !Peek("SCHEMA") && !Peek("GETDELETED"))
				{
					SqlTable table = ReadTableName();
					cache.SetTable(table);
				}
				bool with = Accept("WITH") != null;
				while (true)
				{
					SqlToken word = _tokens.LookaheadToken2();
					SqlToken next = _tokens.LookaheadToken(1);
					if (word == null || word.Kind != SqlTokenKind.Identifier)
					{
						break;
					}
					if (word.Is("CONTINUE") && next != null && next.Is("ON") && PeekAt(2, "ERROR"))
					{
						_tokens.NextToken();
						_tokens.NextToken();
						_tokens.NextToken();
						cache.SetContinueOnError(true);
						continue;
					}
					bool two = next != null && next.Kind == SqlTokenKind.Identifier && cache.SetOption(word.Value, next.Value);
					if (two)
					{
						_tokens.NextToken();
						_tokens.NextToken();
						continue;
					}
					if (with && cache.SetOption(word.Value))
					{
						_tokens.NextToken();
						continue;
					}
					break;
				}
				if (Peek("SELECT") || Peek("WITH") || Peek("("))
				{
					cache.SetCacheStatement(ReadQuery());
				}
				else if (Peek("GETDELETED"))
				{
					cache.SetCacheStatement(ReadStatementNoEnd());
				}
				else if (!_tokens.EOF() && !Peek(";"))
				{
					throw _tokens.Error("A query expected");
				}
				if (cache.GetTable() == null && cache.GetCacheStatement() != null && cache.GetCacheStatement().GetTable() != null)
				{
					SqlTable source = cache.GetCacheStatement().GetTable();
					cache.SetTable(new SqlTable(source.GetCatalog(), source.GetSchema(), source.GetName()));
				}
				return cache;
			}

			private SqlCreateTableStatement ReadCreateTable()
			{
				_tokens.EnsureNextToken("CREATE");
				_tokens.EnsureNextToken("TABLE");
				SqlCreateTableStatement create = new SqlCreateTableStatement(_dialect);
				if (Accept("IF") != null)
				{
					_tokens.EnsureNextToken("NOT");
					_tokens.EnsureNextToken("EXISTS");
					create.SetCreateIfNotExists(true);
				}
				create.SetTable(ReadTableName());
				_tokens.EnsureNextToken("(");
				SqlCollection<SqlColumnDefinition> definitions = new SqlCollection<SqlColumnDefinition>();
				Dialect dialect = _dialect ?? StandardDialect.Instance;
				do
				{
					if (Accept("PRIMARY") != null)
					{
						// PRIMARY KEY (a, b) marks the columns defined before it.
						_tokens.EnsureNextToken("KEY");
						_tokens.EnsureNextToken("(");
						do
						{
							string key = ReadName();
							bool found = false;
							foreach (SqlColumnDefinition definition in definitions)
							{
								if (string.Equals(definition.ColumnName, key, StringComparison.OrdinalIgnoreCase))
								{
									definition.IsKey = true;
									definition.IsNullable = false;
									found = true;
								}
							}
							if (!found)
							{
								throw _tokens.Error("The key column " + key + " is not defined");
							}
						}
						while (Accept(",") != null);
						_tokens.EnsureNextToken(")");
					}
					else
					{
						definitions.Add(dialect.ParseColumnDefinition(_tokens));
					}
				}
				while (Accept(",") != null);
				_tokens.EnsureNextToken(")");
				create.SetColumnDefinition(definitions);
				return create;
			}

			private SqlToken Accept(string word)
			{
				SqlToken token = _tokens.LookaheadToken2();
				return token != null && token.Is(word) ? _tokens.NextToken() : null;
			}

			private bool Peek(string word)
			{
				SqlToken token = _tokens.LookaheadToken2();
				return token != null && token.Is(word);
			}

			private bool PeekAt(int ahead, string word)
			{
				SqlToken token = _tokens.LookaheadToken(ahead);
				return token != null && token.Is(word);
			}

			private string ReadName()
			{
				SqlToken token = _tokens.LookaheadToken2();
				if (token == null || token.Kind != SqlTokenKind.Identifier || (!token.WasQuoted && IsReserved(token)))
				{
					throw _tokens.Error("A name expected");
				}
				_tokens.NextToken();
				return _dialect == null ? token.Value : _dialect.ParseIdentifierName(token);
			}

			private static bool IsReserved(SqlToken token)
			{
				foreach (string word in Reserved)
				{
					if (token.Is(word))
					{
						return true;
					}
				}
				return false;
			}

			private bool PeekName()
			{
				SqlToken token = _tokens.LookaheadToken2();
				return token != null && token.Kind == SqlTokenKind.Identifier && (token.WasQuoted || !IsReserved(token));
			}

			/// <summary>
			/// [AS] alias, where one follows.
			/// </summary>
			private string ReadAlias()
			{
				if (Accept("AS") != null)
				{
					SqlToken token = _tokens.LookaheadToken2();
					if (token != null && token.Kind == SqlTokenKind.String)
					{
						return _tokens.NextToken().Value;
					}
					return ReadName();
				}
				return PeekName() ? ReadName() : null;
			}

			// ---- queries

			private SqlQueryStatement ReadQuery()
			{
				SqlCollection<SqlTable> with = null;
				if (Accept("WITH") != null)
				{
					with = new SqlCollection<SqlTable>();
					do
					{
						string name = ReadName();
						_tokens.EnsureNextToken("AS");
						_tokens.EnsureNextToken("(");
						SqlQueryStatement body = ReadQuery();
						_tokens.EnsureNextToken(")");
						with.Add(new SqlTable(null, null, null, name, null, null, body, null));
					}
					while (Accept(",") != null);
				}
				SqlQueryStatement query = ReadQueryTerm();
				while (Peek("UNION") || Peek("INTERSECT") || Peek("EXCEPT"))
				{
					string unionType = _tokens.NextToken().Value.ToUpperInvariant();
					if (Accept("ALL") != null)
					{
						unionType += " ALL";
					}
					else
					{
						Accept("DISTINCT");
					}
					SqlSelectUnionStatement union = new SqlSelectUnionStatement(query, _dialect);
					union.SetUnionType(unionType);
					union.SetRight(ReadQueryTerm());
					query = union;
				}
				if (query is SqlSelectUnionStatement)
				{
					ReadOrderAndLimit(query);
				}
				if (with != null)
				{
					query.SetWithClause(with);
				}
				return query;
			}

			private SqlQueryStatement ReadQueryTerm()
			{
				if (Accept("(") != null)
				{
					SqlQueryStatement inner = ReadQuery();
					_tokens.EnsureNextToken(")");
					return inner;
				}
				return ReadSelect();
			}

			private SqlSelectStatement ReadSelect()
			{
				_tokens.EnsureNextToken("SELECT");
				SqlCollection<SqlValueExpression> parameters = new SqlCollection<SqlValueExpression>();
				bool distinct = Accept("DISTINCT") != null;
				if (!distinct)
				{
					Accept("ALL");
				}
				SqlExpression limit = null;
				if (Accept("TOP") != null)
				{
					limit = Accept("(") != null ? ReadExpressionThen(")") : ReadPrimary();
				}
				SqlCollection<SqlColumn> columns = new SqlCollection<SqlColumn>();
				do
				{
					columns.Add(ReadSelectColumn());
				}
				while (Accept(",") != null);
				SqlTable into = null;
				string database = null;
				if (Accept("INTO") != null)
				{
					into = ReadTableName();
					if (Accept("IN") != null)
					{
						SqlToken name = _tokens.NextToken();
						if (name == null || name.Kind != SqlTokenKind.String)
						{
							throw _tokens.Error("A database name expected");
						}
						database = name.Value;
					}
				}
				SqlCollection<SqlTable> tables = new SqlCollection<SqlTable>();
				if (Accept("FROM") != null)
				{
					tables = ReadFrom();
				}
				SqlConditionNode criteria = Accept("WHERE") != null ? ReadCondition() : null;
				SqlCollection<SqlExpression> groupBy = new SqlCollection<SqlExpression>();
				bool each = false;
				if (Accept("GROUP") != null)
				{
					each = Accept("EACH") != null;
					_tokens.EnsureNextToken("BY");
					do
					{
						groupBy.Add(ReadExpression());
					}
					while (Accept(",") != null);
				}
				SqlConditionNode having = Accept("HAVING") != null ? ReadCondition() : null;
				SqlSelectStatement select = new SqlSelectStatement(columns, having, criteria, new SqlCollection<SqlOrderSpec>(), groupBy, each, tables, parameters, false, limit, null, distinct, _dialect);
				if (!(Peek("UNION") || Peek("INTERSECT") || Peek("EXCEPT")))
				{
					ReadOrderAndLimit(select);
				}
				foreach (SqlColumn column in columns)
				{
					CollectParameters(column, parameters);
				}
				foreach (SqlTable from in select.AllTables())
				{
					if (from.IsNestedQueryTable())
					{
						parameters.AddAll(from.GetQuery().GetParameterList());
					}
					if (from.GetJoin() != null)
					{
						CollectParameters(from.GetJoin().GetCondition(), parameters);
					}
				}
				CollectParameters(criteria, parameters);
				foreach (SqlExpression expr in groupBy)
				{
					CollectParameters(expr, parameters);
				}
				CollectParameters(having, parameters);
				foreach (SqlOrderSpec spec in select.GetOrderBy())
				{
					CollectParameters(spec.GetExpr(), parameters);
				}
				CollectParameters(select.GetLimitExpr(), parameters);
				CollectParameters(select.GetOffsetExpr(), parameters);
				return into == null ? select : new SqlSelectIntoStatement(select, into, database);
			}

			/// <summary>
			/// ORDER BY ...; LIMIT n [OFFSET m] | LIMIT m, n | OFFSET m ROWS FETCH NEXT n ROWS ONLY.
			/// </summary>
			private void ReadOrderAndLimit(SqlQueryStatement query)
			{
				if (Accept("ORDER") != null)
				{
					_tokens.EnsureNextToken("BY");
					SqlCollection<SqlOrderSpec> orderBy = new SqlCollection<SqlOrderSpec>();
					do
					{
						SqlExpression expr = ReadExpression();
						SortOrder order = Accept("DESC") != null ? SortOrder.Desc : SortOrder.Asc;
						if (order == SortOrder.Asc)
						{
							Accept("ASC");
						}
						bool hasNulls = false;
						bool nullsFirst = false;
						if (Accept("NULLS") != null)
						{
							hasNulls = true;
							nullsFirst = Accept("FIRST") != null;
							if (!nullsFirst)
							{
								_tokens.EnsureNextToken("LAST");
							}
						}
						orderBy.Add(new SqlOrderSpec(expr, order, nullsFirst, hasNulls));
					}
					while (Accept(",") != null);
					query.SetOrderBy(orderBy);
				}
				if (Accept("LIMIT") != null)
				{
					SqlExpression limit = ReadExpression();
					if (Accept(",") != null)
					{
						query._offsetExpr = limit;
						limit = ReadExpression();
					}
					query.SetLimitExpr(limit);
				}
				if (Accept("OFFSET") != null)
				{
					query._offsetExpr = ReadExpression();
					if (Accept("ROWS") == null)
					{
						Accept("ROW");
					}
				}
				if (Accept("FETCH") != null)
				{
					if (Accept("FIRST") == null)
					{
						_tokens.EnsureNextToken("NEXT");
					}
					query.SetLimitExpr(ReadExpression());
					if (Accept("ROWS") == null)
					{
						_tokens.EnsureNextToken("ROW");
					}
					_tokens.EnsureNextToken("ONLY");
				}
			}

			private SqlColumn ReadSelectColumn()
			{
				// [*] too: the query engine selects every column of a source so (CompilationResult.BuildPushedQuery).
				SqlToken star = _tokens.LookaheadToken2();
				if (Accept("*") != null || (star != null && star.WasQuoted && star.Value == "*" && _tokens.NextToken() != null))
				{
					return new SqlWildcardColumn(null);
				}
				// name.* and schema.name.*
				int mark = _tokens.Mark();
				if (PeekName())
				{
					List<string> parts = new List<string>();
					parts.Add(ReadName());
					while (Accept(".") != null)
					{
						if (Accept("*") != null)
						{
							return new SqlWildcardColumn(TableOf(parts));
						}
						if (!PeekName())
						{
							break;
						}
						parts.Add(ReadName());
					}
					_tokens.Reset(mark);
				}
				SqlExpression expr = ReadExpression();
				string alias = ReadAlias();
				return ColumnOf(expr, alias);
			}

			private static SqlTable TableOf(List<string> parts)
			{
				int n = parts.Count;
				return new SqlTable(n > 2 ? parts[n - 3] : null, n > 1 ? parts[n - 2] : null, parts[n - 1]);
			}

			private SqlColumn ColumnOf(SqlExpression expr, string alias)
			{
				if (expr is SqlGeneralColumn)
				{
					SqlGeneralColumn column = (SqlGeneralColumn) expr;
					return alias == null ? column : new SqlGeneralColumn(column.GetTable(), column.GetColumnName(), alias);
				}
				if (expr is SqlFormulaColumn)
				{
					SqlFormulaColumn formula = (SqlFormulaColumn) expr;
					return alias == null ? formula : new SqlFormulaColumn(formula.GetColumnName(), alias, formula.GetParameters(), formula.GetOverClause());
				}
				if (expr is SqlValueExpression)
				{
					return new SqlConstantColumn(alias, (SqlValueExpression) expr);
				}
				if (expr is SqlOperationExpression)
				{
					return new SqlOperationColumn(alias ?? expr.ToSql(), (SqlOperationExpression) expr);
				}
				if (expr is SqlSubQueryExpression)
				{
					return new SqlSubQueryColumn(alias ?? expr.ToSql(), (SqlSubQueryExpression) expr);
				}
				throw _tokens.Error("A column expected");
			}

			// ---- FROM

			/// <summary>
			/// The tables the commas separate, each with its joins.
			/// </summary>
			private SqlCollection<SqlTable> ReadFrom()
			{
				SqlCollection<SqlTable> tables = new SqlCollection<SqlTable>();
				do
				{
					tables.Add(ReadTableWithJoins());
				}
				while (Accept(",") != null);
				return tables;
			}

			private SqlTable ReadTableWithJoins()
			{
				SqlTable first = ReadTableRef();
				SqlTable last = first;
				while (true)
				{
					JoinType type;
					bool outer = false;
					if (Accept("JOIN") != null)
					{
						type = JoinType.INNER;
					}
					else if (Peek("INNER") && PeekAt(1, "JOIN"))
					{
						_tokens.NextToken();
						_tokens.NextToken();
						type = JoinType.INNER;
					}
					else if (Peek("LEFT") || Peek("RIGHT") || Peek("FULL"))
					{
						string side = _tokens.NextToken().Value.ToUpperInvariant();
						type = side == "LEFT" ? JoinType.LEFT : side == "RIGHT" ? JoinType.RIGHT : JoinType.FULL;
						outer = Accept("OUTER") != null;
						_tokens.EnsureNextToken("JOIN");
					}
					else if (Peek("CROSS") || Peek("NATURAL"))
					{
						type = _tokens.NextToken().Is("CROSS") ? JoinType.CROSS : JoinType.NATURAL;
						_tokens.EnsureNextToken("JOIN");
					}
					else
					{
						return first;
					}
					bool each = Accept("EACH") != null;
					SqlTable joined = ReadTableRef();
					SqlConditionNode condition = null;
					if (type != JoinType.CROSS && type != JoinType.NATURAL)
					{
						_tokens.EnsureNextToken("ON");
						condition = ReadCondition();
					}
					last.SetJoin(new SqlJoin(type, joined, condition, each, outer));
					last = joined;
				}
			}

			private SqlTable ReadTableRef()
			{
				if (Accept("(") != null)
				{
					if (Peek("SELECT") || Peek("WITH") || Peek("("))
					{
						SqlQueryStatement query = ReadQuery();
						_tokens.EnsureNextToken(")");
						return new SqlTable(null, null, null, ReadAlias(), null, null, query, null);
					}
					SqlTable nested = ReadTableWithJoins();
					_tokens.EnsureNextToken(")");
					return new SqlTable(null, null, null, ReadAlias(), null, nested, null, null);
				}
				List<string> parts = new List<string>();
				parts.Add(ReadName());
				while (Accept(".") != null)
				{
					parts.Add(ReadName());
				}
				if (Peek("("))
				{
					SqlFormulaColumn function = ReadFunction(string.Join(".", parts.ToArray()));
					return new SqlTable(null, null, function.GetColumnName(), ReadAlias(), null, null, null, function);
				}
				if (parts.Count > 3)
				{
					throw _tokens.Error("A table name of at most three parts expected");
				}
				SqlTable table = TableOf(parts);
				return new SqlTable(table.GetCatalog(), table.GetSchema(), table.GetName(), ReadAlias());
			}

			// ---- INSERT, UPDATE, DELETE

			private SqlXsertStatement ReadInsert()
			{
				SqlXsertStatement insert = _tokens.NextToken().Is("UPSERT") ? (SqlXsertStatement) new SqlUpsertStatement(_dialect) : new SqlInsertStatement(_dialect);
				_tokens.EnsureNextToken("INTO");
				insert.SetTable(ReadTableName());
				List<string> names = new List<string>();
				if (Accept("(") != null)
				{
					do
					{
						names.Add(ReadName());
					}
					while (Accept(",") != null);
					_tokens.EnsureNextToken(")");
				}
				SqlCollection<SqlColumn> columns = new SqlCollection<SqlColumn>();
				if (Accept("VALUES") != null)
				{
					_tokens.EnsureNextToken("(");
					List<SqlExpression> values = new List<SqlExpression>();
					do
					{
						values.Add(ReadExpression());
					}
					while (Accept(",") != null);
					_tokens.EnsureNextToken(")");
					if (values.Count != names.Count)
					{
						throw _tokens.Error("The statement names " + names.Count + " columns and gives " + values.Count + " values");
					}
					for (int i = 0; i < names.Count; i++)
					{
						columns.Add(new SqlGeneralColumn(null, names[i], values[i]));
					}
				}
				else if (Peek("SELECT") || Peek("WITH") || Peek("("))
				{
					insert.SetSelect(ReadQuery());
					foreach (string name in names)
					{
						columns.Add(new SqlGeneralColumn(name));
					}
				}
				else
				{
					throw _tokens.Error("VALUES or SELECT expected");
				}
				insert.SetColumns(columns);
				return insert;
			}

			private SqlTable ReadTableName()
			{
				List<string> parts = new List<string>();
				parts.Add(ReadName());
				while (Accept(".") != null)
				{
					parts.Add(ReadName());
				}
				if (parts.Count > 3)
				{
					throw _tokens.Error("A table name of at most three parts expected");
				}
				return TableOf(parts);
			}

			private SqlUpdateStatement ReadUpdate()
			{
				_tokens.EnsureNextToken("UPDATE");
				SqlUpdateStatement update = new SqlUpdateStatement(_dialect);
				SqlTable table = ReadTableName();
				update.SetTable(new SqlTable(table.GetCatalog(), table.GetSchema(), table.GetName(), ReadAlias()));
				_tokens.EnsureNextToken("SET");
				SqlCollection<SqlColumn> columns = new SqlCollection<SqlColumn>();
				do
				{
					SqlExpression target = ReadPrimary();
					SqlGeneralColumn column = target as SqlGeneralColumn;
					if (column == null)
					{
						throw _tokens.Error("A column expected");
					}
					_tokens.EnsureNextToken("=");
					columns.Add(new SqlGeneralColumn(column.GetTable(), column.GetColumnName(), ReadExpression()));
				}
				while (Accept(",") != null);
				update.SetColumns(columns);
				if (Accept("FROM") != null)
				{
					update.SetFromClause(ReadTableWithJoins());
				}
				if (Accept("WHERE") != null)
				{
					update.SetCriteria(ReadCondition());
				}
				return update;
			}

			private SqlDeleteStatement ReadDelete()
			{
				_tokens.EnsureNextToken("DELETE");
				Accept("FROM");
				SqlDeleteStatement delete = new SqlDeleteStatement(_dialect);
				SqlTable table = ReadTableName();
				delete.SetTable(new SqlTable(table.GetCatalog(), table.GetSchema(), table.GetName(), ReadAlias()));
				if (Accept("WHERE") != null)
				{
					delete.SetCriteria(ReadCondition());
				}
				return delete;
			}

			// ---- conditions

			private SqlConditionNode ReadCondition()
			{
				SqlConditionNode left = ReadAnd();
				while (Accept("OR") != null)
				{
					left = new SqlCondition(left, SqlLogicalOperator.Or, ReadAnd());
				}
				return left;
			}

			private SqlConditionNode ReadAnd()
			{
				SqlConditionNode left = ReadNot();
				while (Accept("AND") != null)
				{
					left = new SqlCondition(left, SqlLogicalOperator.And, ReadNot());
				}
				return left;
			}

			private SqlConditionNode ReadNot()
			{
				if (Accept("NOT") != null)
				{
					return new SqlConditionNot(ReadNot());
				}
				return ReadPredicate();
			}

			private SqlConditionNode ReadPredicate()
			{
				if (Accept("EXISTS") != null)
				{
					_tokens.EnsureNextToken("(");
					SqlQueryStatement query = ReadQuery();
					_tokens.EnsureNextToken(")");
					return new SqlConditionExists(query);
				}
				if (Peek("(") && !PeekAt(1, "SELECT") && !PeekAt(1, "WITH"))
				{
					// A parenthesized condition, unless what follows the ')' shows it was an
					// expression, as in (a + b) > 3.
					int mark = _tokens.Mark();
					_tokens.NextToken();
					try
					{
						SqlConditionNode inner = ReadCondition();
						_tokens.EnsureNextToken(")");
						if (!PeekComparison())
						{
							return inner;
						}
					}
					catch (MelmeTro.MIRORELException)
					{
					}
					_tokens.Reset(mark);
				}
				SqlExpression left = ReadExpression();
				bool not = Accept("NOT") != null;
				if (Accept("IN") != null)
				{
					_tokens.EnsureNextToken("(");
					if (Peek("SELECT") || Peek("WITH"))
					{
						SqlQueryStatement query = ReadQuery();
						_tokens.EnsureNextToken(")");
						return new SqlConditionInSelect(left, query, false, not ? ComparisonType.NOT_IN : ComparisonType.IN);
					}
					List<SqlExpression> items = new List<SqlExpression>();
					do
					{
						items.Add(ReadExpression());
					}
					while (Accept(",") != null);
					_tokens.EnsureNextToken(")");
					return new SqlCriteria(left, not ? ComparisonType.NOT_IN : ComparisonType.IN, new SqlExpressionList(items.ToArray()));
				}
				if (Accept("LIKE") != null)
				{
					SqlExpression pattern = ReadExpression();
					SqlExpression escape = null;
					if (Accept("ESCAPE") != null)
					{
						escape = ReadPrimary();
					}
					return not ? new SqlCriteria(left, ComparisonType.CUSTOM, "NOT LIKE", pattern, escape) : new SqlCriteria(left, ComparisonType.LIKE, null, pattern, escape);
				}
				if (Accept("BETWEEN") != null)
				{
					SqlExpression low = ReadExpression();
					_tokens.EnsureNextToken("AND");
					SqlExpression high = ReadExpression();
					SqlConditionNode between = new SqlCondition(new SqlCriteria(left, ComparisonType.BIGGER_EQUAL, low), SqlLogicalOperator.And, new SqlCriteria((SqlExpression) left.Clone(), ComparisonType.SMALLER_EQUAL, high));
					return not ? new SqlConditionNot(between) : between;
				}
				if (not)
				{
					throw _tokens.Error("IN, LIKE or BETWEEN expected");
				}
				if (Accept("IS") != null)
				{
					bool isNot = Accept("NOT") != null;
					SqlExpression right = ReadPrimary();
					return new SqlCriteria(left, isNot ? ComparisonType.IS_NOT : ComparisonType.IS, right);
				}
				if (!PeekComparison())
				{
					throw _tokens.Error("A comparison expected");
				}
				ComparisonType op = ComparisonOf(_tokens.NextToken().Value);
				if (Peek("ANY") || Peek("SOME") || Peek("ALL"))
				{
					bool all = _tokens.NextToken().Is("ALL");
					_tokens.EnsureNextToken("(");
					SqlQueryStatement query = ReadQuery();
					_tokens.EnsureNextToken(")");
					return new SqlConditionInSelect(left, query, all, op);
				}
				return new SqlCriteria(left, op, ReadExpression());
			}

			private bool PeekComparison()
			{
				foreach (string symbol in new[] { "=", "==", "<>", "!=", "<", "<=", ">", ">=" })
				{
					if (Peek(symbol))
					{
						return true;
					}
				}
				return false;
			}

			private static ComparisonType ComparisonOf(string symbol)
			{
				switch (symbol)
				{
					case "=":
					case "==":
						return ComparisonType.EQUAL;
					case "<>":
					case "!=":
						return ComparisonType.NOT_EQUAL;
					case "<":
						return ComparisonType.SMALLER;
					case "<=":
						return ComparisonType.SMALLER_EQUAL;
					case ">":
						return ComparisonType.BIGGER;
					default:
						return ComparisonType.BIGGER_EQUAL;
				}
			}

			// ---- expressions

			/// <summary>
			/// One value expression (or condition) from the tokens, as a column reference reads it.
			/// </summary>
			internal SqlExpression ReadValue()
			{
				return ReadCondition();
			}

			private SqlExpression ReadExpressionThen(string close)
			{
				SqlExpression expr = ReadExpression();
				_tokens.EnsureNextToken(close);
				return expr;
			}

			private SqlExpression ReadExpression()
			{
				SqlExpression left = ReadTerm();
				while (Peek("+") || Peek("-") || Peek("||"))
				{
					string op = _tokens.NextToken().Value;
					SqlOperationType type = op == "+" ? SqlOperationType.PLUS : op == "-" ? SqlOperationType.MINUS : SqlOperationType.CONCAT;
					left = new SqlOperationExpression(type, left, ReadTerm());
				}
				return left;
			}

			private SqlExpression ReadTerm()
			{
				SqlExpression left = ReadUnary();
				while (Peek("*") || Peek("/") || Peek("%"))
				{
					string op = _tokens.NextToken().Value;
					SqlOperationType type = op == "*" ? SqlOperationType.MULTIPLY : op == "/" ? SqlOperationType.DIVIDE : SqlOperationType.MODULUS;
					left = new SqlOperationExpression(type, left, ReadUnary());
				}
				return left;
			}

			private SqlExpression ReadUnary()
			{
				if (Accept("-") != null)
				{
					SqlToken number = _tokens.LookaheadToken2();
					if (number != null && number.Kind == SqlTokenKind.Number)
					{
						_tokens.NextToken();
						return new SqlValueExpression(SqlValueType.NUMBER, "-" + number.Value);
					}
					return new SqlOperationExpression(SqlOperationType.MINUS, new SqlValueExpression(SqlValueType.NUMBER, "0"), ReadUnary());
				}
				Accept("+");
				return ReadPrimary();
			}

			private SqlExpression ReadPrimary()
			{
				SqlToken token = _tokens.LookaheadToken2();
				if (token == null)
				{
					throw _tokens.Error("An expression expected");
				}
				SqlExpression term = ReadDialectTerm(_tokens);
				if (term != null)
				{
					return term;
				}
				switch (token.Kind)
				{
					case SqlTokenKind.Number:
						_tokens.NextToken();
						return new SqlValueExpression(SqlValueType.NUMBER, token.Value);
					case SqlTokenKind.String:
						_tokens.NextToken();
						return new SqlValueExpression(SqlValueType.STRING, token.Value);
					case SqlTokenKind.Parameter:
						_tokens.NextToken();
						return new SqlValueExpression(token.Value == "?" && !_inCall ? "@" + ++_placeholders : token.Value);
				}
				if (Accept("(") != null)
				{
					if (Peek("SELECT") || Peek("WITH"))
					{
						SqlQueryStatement query = ReadQuery();
						_tokens.EnsureNextToken(")");
						return new SqlSubQueryExpression(query);
					}
					return ReadExpressionThen(")");
				}
				if (!token.WasQuoted && token.Kind == SqlTokenKind.Identifier)
				{
					if (token.Is("NULL"))
					{
						_tokens.NextToken();
						return new SqlValueExpression(SqlValue.GetNullValueInstance());
					}
					if (token.Is("TRUE") || token.Is("FALSE"))
					{
						_tokens.NextToken();
						return new SqlValueExpression(SqlValueType.BOOLEAN, token.Value.ToLowerInvariant());
					}
				}
				List<string> parts = new List<string>();
				parts.Add(ReadName());
				while (Accept(".") != null)
				{
					parts.Add(ReadName());
				}
				if (Peek("("))
				{
					return ReadFunction(string.Join(".", parts.ToArray()));
				}
				if (parts.Count > 4)
				{
					throw _tokens.Error("A column name of at most four parts expected");
				}
				string column = parts[parts.Count - 1];
				parts.RemoveAt(parts.Count - 1);
				return parts.Count == 0 ? new SqlGeneralColumn(column) : new SqlGeneralColumn(TableOf(parts), column);
			}

			/// <summary>
			/// name( [DISTINCT] * | args ) [OVER ( [PARTITION BY ...] [ORDER BY ...] )]. DISTINCT
			/// is kept as the function's first parameter, a DISTINCT literal.
			/// </summary>
			private SqlFormulaColumn ReadFunction(string name)
			{
				_tokens.EnsureNextToken("(");
				SqlCollection<SqlExpression> parameters = new SqlCollection<SqlExpression>();
				if (Accept(")") == null)
				{
					if (Accept("DISTINCT") != null)
					{
						parameters.Add(new SqlValueExpression(SqlValueType.STRING, "DISTINCT"));
					}
					do
					{
						parameters.Add(Accept("*") != null ? new SqlWildcardColumn(null) : ReadExpression());
					}
					while (Accept(",") != null);
					_tokens.EnsureNextToken(")");
				}
				SqlOverClause over = null;
				if (Accept("OVER") != null)
				{
					_tokens.EnsureNextToken("(");
					SqlCollection<SqlExpression> partitionBy = new SqlCollection<SqlExpression>();
					if (Accept("PARTITION") != null)
					{
						_tokens.EnsureNextToken("BY");
						do
						{
							partitionBy.Add(ReadExpression());
						}
						while (Accept(",") != null);
					}
					SqlSelectStatement holder = new SqlSelectStatement(_dialect);
					ReadOrderAndLimit(holder);
					_tokens.EnsureNextToken(")");
					over = new SqlOverClause(partitionBy, holder.GetOrderBy());
				}
				return new SqlFormulaColumn(name, parameters, over);
			}
		}
	}
}
