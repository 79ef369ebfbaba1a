/*
 * Models parsed SQL: table references (QueryNode), lexical tokens (Token), a tokenizer facade over
 * SqlLexer, and the UPDATE and UPSERT statement types. UpdateStatement's parsing constructor pulls
 * tokens from an SqlTokenizer in grammar order and builds QueryNode, ColumnAssignment and
 * Condition nodes with SqlParser helpers. TableCollector walks these nodes as an INodeVisitor and
 * appends table references to a caller-owned list. An ITableSelector decides which roles (table,
 * join, subquery, nested join) are followed and how each node is copied. Nested queries and nested
 * joins are collected with a fresh AllTablesSelector, so their tables are gathered whatever the
 * outer selector is.
 */
using System;
using System.Text;

namespace EvdeFen.jdbc
{
	/// <summary>
	/// A table reference in a query: a plain table, an aliased table, a nested SELECT, or a wrapper
	/// around another QueryNode. Every convenience constructor funnels into the eight-argument one.
	/// Those given no alias pass the table name as the alias, so GetAlias is not null for them.
	/// Only _tableInfo is mutable after construction.
	/// </summary>
	public sealed class QueryNode : Node, IQueryNode
	{
		private readonly string _catalog;

		private readonly string _schema;

		private readonly string _table;

		private readonly string _alias;

		private readonly JoinInfo _join;

		private readonly QueryNode _target;

		private readonly SelectStatement _query;

		private readonly SelectFilter _filter;

		private TableInfo _tableInfo;

		/// <summary>
		/// The filter's table name is used as both table and alias.
		/// </summary>
		public QueryNode(SelectFilter sf)
			: this(null, null, sf.GetTableName(), sf.GetTableName(), null, null, null, sf)
		{
		}

		public QueryNode(string table) : this(null, null, table, table, null, null, null, null)
		{
		}

		public QueryNode(string table, string alias)
			: this(null, null, table, alias, null, null, null, null)
		{
		}

		public QueryNode(string catalog, string schema, string table)
			: this(catalog, schema, table, table, null, null, null, null)
		{
		}

		public QueryNode(string catalog, string schema, string table, string alias)
			: this(catalog, schema, table, alias, null, null, null, null)
		{
		}

		public QueryNode(SelectStatement query, string table, string alias)
			: this(null, null, table, alias, null, null, query, null)
		{
		}

		/// <summary>
		/// A subquery gets the fixed table name NESTED_QUERY, so name lookups depend on GetName's
		/// fallback to the alias.
		/// </summary>
		public QueryNode(SelectStatement query, string alias)
			: this(null, null, "NESTED_QUERY", alias, null, null, query, null)
		{
		}

		public QueryNode(string catalog, string schema, string table, string alias, JoinInfo join)
			: this(catalog, schema, table, alias, join, null, null, null)
		{
		}

		/// <summary>
		/// Wraps another node under an alias. GetBaseTableName and GetSourceNode follow _target
		/// through the wrapper.
		/// </summary>
		public QueryNode(string alias, QueryNode target)
			: this(null, null, "NESTED_JOIN", alias, null, target, null, null)
		{
		}

		public QueryNode(string catalog, string schema, string table, string alias, QueryNode target)
			: this(catalog, schema, table, alias, null, target, null, null)
		{
		}

        public QueryNode(string catalog, string schema, string table, string alias, JoinInfo join,
            QueryNode target, SelectStatement query, SelectFilter filter)
        {
            _catalog = catalog;
            _schema = schema;
            _table = table;
            _alias = alias;
            _join = join;
            _target = target;
            _query = query;
            _filter = filter;
        }

		/// <summary>
		/// The copy holds the same join, target, query and filter objects as this node. _tableInfo
		/// is copied by hand because the constructor does not take it.
		/// </summary>
		public object Clone()
		{
			Node copy = new QueryNode(_catalog, _schema, _table, _alias, _join, _target, _query, _filter);
			((QueryNode)copy)._tableInfo = _tableInfo;
			return copy;
		}

		public string GetCatalog()
		{
			object result = _catalog;
			return (string)result;
		}

		public string GetSchema()
		{
			object result = _schema;
			return (string)result;
		}

		public string GetTableName()
		{
			return _table;
		}

		public string GetAlias()
		{
			object result = _alias;
			return (string)result;
		}

        public JoinInfo GetJoinInfo()
        {
            JoinInfo result = _join;
            return result;
        }

        public QueryNode GetQueryNode()
        {
            QueryNode result = _target;
            return result;
        }

		public SelectStatement GetQuery()
		{
			SelectStatement result = _query;
			return result;
		}

		public SelectFilter GetFilter()
		{
			object result = _filter;
			return (SelectFilter)result;
		}

		public string getNameChar()
		{
			return getNameChar('\0');
		}

		public string getNameChar(char prefix)
		{
			return getNameChar(prefix, prefix);
		}

		/// <summary>
		/// Builds a dotted qualified name, wrapping each non-null part in startChar and endChar,
		/// where '\0' means no wrapper. Example: catalog null, schema "dbo", table "t", chars '['
		/// and ']': the catalog is skipped, the schema gives "[dbo]", and the table adds ".[t]",
		/// giving "[dbo].[t]".
		/// </summary>
		public string getNameChar(char startChar, char endChar)
		{
			object v = new StringBuilder();
			if (_catalog != null)
			{
				if (startChar != 0)
				{
					object v2 = v;
					((StringBuilder)v2).Append(startChar);
				}
				object v3 = v;
				((StringBuilder)v3).Append(_catalog);
				if (endChar != 0)
				{
					((StringBuilder)v).Append(endChar);
				}
			}
			if (_schema != null)
			{
				// A dot is added only after something has been written, so a null catalog leaves
				// no leading dot.
				if (((StringBuilder)v).Length > 0)
				{
					((StringBuilder)v).Append(".");
				}
				if (startChar != 0)
				{
					((StringBuilder)v).Append(startChar);
				}
				object v4 = v;
				((StringBuilder)v4).Append(_schema);
				if (endChar != 0)
				{
					object v5 = v;
					((StringBuilder)v5).Append(endChar);
				}
			}
			if (_table != null)
			{
				if (((StringBuilder)v).Length > 0)
				{
					object v6 = v;
					((StringBuilder)v6).Append(".");
				}
				if (startChar != 0)
				{
					((StringBuilder)v).Append(startChar);
				}
				((StringBuilder)v).Append(_table);
				if (endChar != 0)
				{
					((StringBuilder)v).Append(endChar);
				}
			}
			object result = ((StringBuilder)v).ToString();
			return (string)result;
		}

		/// <summary>
		/// Falls back to the alias when SqlParser.IsValidName rejects the table name, as may happen
		/// for the NESTED_QUERY and NESTED_JOIN placeholders. It keeps the table name if no alias
		/// exists.
		/// </summary>
		public string GetName()
		{
			string name = GetTableName();
			if (!SqlParser.IsValidName(name) && _alias != null)
			{
				name = _alias;
			}
			return name;
		}

		public TableInfo GetTableInfo()
		{
			object result = _tableInfo;
			return (TableInfo)result;
		}

		/// <summary>
		/// Descends to the innermost real table. It follows the _target chain first, otherwise the
		/// first table of a nested query when that table is a QueryNode. In every other case it
		/// returns this node.
		/// </summary>
		public QueryNode GetSourceNode()
		{
			if (_target != null)
			{
				return _target.GetSourceNode();
			}
			if (_query != null)
			{
				object source = _query.GetFirstTable();
				if (source as QueryNode != null)
				{
					return ((QueryNode)source).GetSourceNode();
				}
			}
			return this;
		}

		/// <summary>
		/// Only _target is followed, not _query. A node built as a nested query therefore reports
		/// its own table name, for example NESTED_QUERY.
		/// </summary>
		public string GetBaseTableName()
		{
			if (_target != null)
			{
				return _target.GetBaseTableName();
			}
			return GetTableName();
		}

		/// <summary>
		/// Descends into the target only when the table name and alias match per Util.NamesMatch. A
		/// distinct alias given on the wrapper takes precedence over the inner one.
		/// </summary>
		public string GetBaseAlias()
		{
			if (_target != null && Util.NamesMatch(GetTableName(), GetAlias()))
			{
				return _target.GetBaseAlias();
			}
			return GetAlias();
		}

		public void Accept(INodeVisitor visitor)
		{
			visitor.Visit(this);
		}

        public bool isNestedQuery()
        {
            bool result = _query != null;
            return result;
        }

        public bool isCompoundNode()
        {
            bool result = _target != null;
            return result;
        }

        public bool isFilterSet()
        {
            bool result = _filter != null;
			return result;
		}

		public bool isJoinSet()
		{
			bool result = GetJoinInfo() != null;
			return result;
		}

		/// <summary>
		/// True when only an alias exists, or when both exist and Util.SameIdentifier says they
		/// differ. Example: table "orders" with alias "o" gives true.
		/// </summary>
		public bool isAliasSet()
		{
            bool result = GetTableName() == null && GetAlias() != null;
			result = result || GetTableName() != null && GetAlias() != null && !Util.SameIdentifier(GetTableName(), GetAlias());
			return result;
		}
	}

	/// <summary>
	/// A plain mutable holder. QueryNode returns it through GetTableInfo and passes it on in Clone.
	/// </summary>
	public class TableInfo
	{
		public string Catalog;

		public string Schema;

		public string Table;

		public TableInfo()
		{
		}
	}

	/// <summary>
	/// An immutable lexical unit. Quoted marks text that came quoted, which excludes it from
	/// keyword and symbol matching.
	/// </summary>
	public sealed class Token
	{
		public readonly TokenType Type;

		public readonly string Value;

		public readonly bool Quoted;

		public Token(string value, TokenType type) : this(value, false, type)
		{
		}

		public Token(string value, bool quoted, TokenType type)
		{
			Type = type;
			Value = value;
			Quoted = quoted;
		}

		/// <summary>
		/// Compares against the shared Empty instance (an empty keyword) through
		/// ObjectUtil.AreEqual.
		/// </summary>
		public bool IsEmpty()
		{
			bool result = ObjectUtil.AreEqual<object, object>(this, Empty, 86, 107);
			return result;
		}

		public override string ToString()
		{
			object result = Value;
			return result as string;
		}

		/// <summary>
		/// A quoted token spelled like a keyword is never treated as one; the type must also be
		/// Keyword.
		/// </summary>
		public bool IsKeyword(string keyword)
		{
			if (Type != TokenType.Keyword)
			{
				return false;
			}
			if (Quoted)
			{
				return false;
			}
			return TextUtil.Matches(Value, keyword);
		}

		public bool IsSymbol(string symbol)
		{
			if (Type != TokenType.Symbol)
			{
				return false;
			}
			if (Quoted)
			{
				return false;
			}
			return TextUtil.Matches(Value, symbol);
		}

		/// <summary>
		/// Combines a hash of the type and a hash of the normalized value, starting from 7 with
		/// multiplier 97.
		/// </summary>
		public override int GetHashCode()
		{
			int hash = 7;
			hash = 97 * hash + HashUtil.Of<object>((object)Type, 'Ų', 297);
			hash = 97 * hash + HashUtil.Of<object>(CaseUtil.Normalize<string>(Value, 463, 'Ǩ'), 'ſ', 292);
			return hash;
		}

		/// <summary>
		/// Against another Token, both value and type must match. Against a string, only the value
		/// is compared, so a token can be tested directly against literal text. The
		/// non-short-circuit &amp; evaluates both operands.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj is Token)
			{
				Token other = (Token)obj;
				return TextUtil.Matches(Value, other.Value) & other.Type == Type;
			}
			if (obj is string)
			{
				return TextUtil.Matches(Value, (string)obj);
			}
			return false;
		}

		public bool IsParameter()
		{
			bool result = ObjectUtil.AreEqual<object, object>(this, Parameter, 950, 907) || Type == TokenType.Parameter || Type == TokenType.Identifier && PrefixUtil.Has<string, string>(Value, "@", 'q', 50);
			return result;
		}

		/// <summary>
		/// Returns null for the shared Null token. A Boolean token yields true only when its
		/// lowercased value matches "true", and false otherwise, including a null value. Every
		/// other token returns its raw string.
		/// </summary>
		public object GetValue()
		{
			if (ObjectUtil.AreEqual<object, object>(this, Null, 899, 958))
			{
				return null;
			}
			if (Type == TokenType.Boolean)
			{
				if (Value == null)
				{
					return false;
				}
				if (Same("true", TextCase.Lower<string>(Value, 293, 277)))
				{
					return true;
				}
				return false;
			}
			return Value;
		}

		private static bool Same(string first, string second)
		{
			bool result = TextUtil.Matches(first, second);
			return result;
		}

		/// <summary>
		/// Shared singleton tokens used as comparison targets by IsEmpty, IsParameter and GetValue,
		/// and as literal text in UpdateStatement.
		/// </summary>
		public static Token Empty = new Token("", TokenType.Keyword);

		public static Token Null = new Token("NULL", TokenType.Null);

		public static Token Parameter = new Token("?", TokenType.Parameter);

		public static Token OpenBrace = new Token("{", TokenType.OpenBrace);

		public static Token CloseBrace = new Token("}", TokenType.CloseBrace);

		public static Token OpenParen = new Token("(", TokenType.OpenParen);

		public static Token CloseParen = new Token(")", TokenType.CloseParen);

		public static Token Dot = new Token(".", TokenType.Dot);
	}

	/// <summary>
	/// A facade that forwards every call to a single SqlLexer and casts its results to Token.
	/// GetPosition and SetPosition let callers save a spot and rewind to it.
	/// </summary>
	public sealed class SqlTokenizer
	{
		private readonly SqlLexer lexer;

		public SqlTokenizer(string sql)
		{
			lexer = new SqlLexer(sql);
		}

		public bool HasMoreTokens()
		{
			return lexer.HasMoreTokens();
		}

		public Token PeekToken()
		{
			object result = lexer.PeekToken();
			return (Token)result;
		}

		public Token NextToken()
		{
			object result = lexer.NextToken();
			return (Token)result;
		}

		public Token PreviousToken()
		{
			object result = lexer.PreviousToken();
			return (Token)result;
		}

		public Exception CreateException(string message)
		{
			object result = lexer.CreateException(message);
			return result as Exception;
		}

		/// <summary>
		/// Forwards to the lexer's NextToken overload that takes the expected keyword, not to
		/// Expect.
		/// </summary>
		public void ExpectKeyword(string keyword)
		{
			lexer.NextToken(keyword);
		}

		public void Expect(string value)
		{
			lexer.Expect(value);
		}

		public int GetPosition()
		{
			return lexer.GetPosition();
		}

		public void SetPosition(int position)
		{
			lexer.SetPosition(position);
		}

		public Token LastToken()
		{
			object result = lexer.LastToken();
			return (Token)result;
		}

		public string GetSql()
		{
			return lexer.GetSql();
		}

		public string GetRemainingText()
		{
			return lexer.GetRemainingText();
		}

		public void Reset()
		{
			lexer.Reset();
		}

		/// <summary>
		/// The overloads without a dialect format with SqlDialect.Default.
		/// </summary>
		public static string Format(SqlElement element)
		{
			return Format(element, SqlDialect.Default);
		}

		public static string Format(SqlElement element, SqlDialect dialect)
		{
			return SqlLexer.Format(element, dialect);
		}

		public static string Format(Token token)
		{
			return Format(token, SqlDialect.Default);
		}

		public static string Format(Token token, SqlDialect dialect)
		{
			return SqlLexer.Format(token, dialect);
		}
	}

	/// <summary>
	/// Pairs an int code, compared with FROM (1) or WHERE (2), with a column list. The
	/// single-argument constructor starts with an empty list.
	/// </summary>
	public class Clause
	{
		private readonly int value;

		private NodeList<ColumnNode> columns;

		public Clause(int value) : this(value, new NodeList<ColumnNode>())
		{
		}

		public Clause(int v, NodeList<ColumnNode> exp)
		{
			value = v;
			Clause inst = this;
			object v2 = exp;
			inst.columns = (NodeList<ColumnNode>)v2;
		}

		public int QueryCommand()
		{
			int result = value;
			return result;
		}

		public NodeList<ColumnNode> asFromXml()
		{
			object result = columns;
			return result as NodeList<ColumnNode>;
		}

		public static readonly int FROM = 1;

		public static readonly int WHERE = 2;
	}

	/// <summary>
	/// An UPDATE statement. columns holds ColumnAssignment nodes (or the target column names in the
	/// UPDATE-SELECT form), tables holds the extra FROM tables, and selectQuery holds the SELECT of
	/// the UPDATE-SELECT form.
	/// </summary>
	public class UpdateStatement : Statement
	{
		private NodeList<ColumnNode> columns;

		private Condition where;

		private NodeList<QueryNode> tables;

		private SelectStatement selectQuery;

		public UpdateStatement(ParserContext context) : base(context)
		{
			tables = new NodeList<QueryNode>();
		}

		public UpdateStatement(SqlTokenizer tokenizer, ParserContext context) : base(context)
		{
			tables = new NodeList<QueryNode>();
			// Consumes the leading command token without checking it, then reads the target table.
			tokenizer.NextToken();
			ParseTable(tokenizer);
			Token token = tokenizer.PeekToken();
			// SET is optional, so both "UPDATE t SET a = 1" and "UPDATE t a = 1" reach the
			// branches below.
			if (ObjectUtil.AreEqual<object, object>(token, "SET", 463, 498))
			{
				tokenizer.NextToken();
				token = tokenizer.PeekToken();
			}
			// The parenthesized form lists the target columns first, then takes either a SELECT or
			// a parenthesized list of values.
			if (ObjectUtil.AreEqual<object, object>(token, "(", 850, 879))
			{
				tokenizer.NextToken();
				columns = SqlParser.ParseColumnNames(tokenizer, this);
				tokenizer.Expect(Token.CloseParen.Value);
				// The "=" between the column list and its source is optional.
				if (ObjectUtil.AreEqual<object, object>(tokenizer.PeekToken(), "=", 7, 58))
				{
					tokenizer.NextToken();
				}
				if (SqlParser.IsSelect(tokenizer))
				{
					selectQuery = SqlParser.ParseSelect(tokenizer, context) as SelectStatement;
					// Target columns and selected columns must match one to one. Example: "(a, b)
					// = SELECT x FROM s" gives 2 against 1 and throws.
					if (selectQuery.GetColumns().Count() != columns.Count())
					{
						throw tokenizer.CreateException(Messages.Format("SQL column count does not match.", new object[0]));
					}
					for (int i = 0; i < columns.Count(); i++)
					{
						// '*' is rejected on either side, checked position by position, because
						// each target column needs one named source.
						if (NameUtil.Equal<string, string>(columns.Get(i).GetName(), "*", 168, 146) || NameUtil.Equal<string, string>(selectQuery.GetColumns().Get(i).GetName(), "*", 726, 748))
						{
							throw Messages.CreateException("QueryException", "Column name '*' cannot be used for UPDATE-SELECT query.", new object[0]);
						}
					}
				}
				else
				{
					// Reads exactly one expression per listed column, separated by commas, and
					// replaces the plain column list with ColumnAssignment nodes in the same
					// order.
					tokenizer.Expect(Token.OpenParen.Value);
					NodeList<ColumnNode> assignments = new NodeList<ColumnNode>();
					for (int i = 0; i < columns.Count(); i++)
					{
						if (i > 0)
						{
							tokenizer.Expect(",");
						}
						object value = SqlParser.ParseExpression(tokenizer, this);
						assignments.Add(new ColumnAssignment(columns.Get(i).GetName(), value as Expression));
					}
					tokenizer.Expect(Token.CloseParen.Value);
					columns = assignments;
					where = SqlParser.ParseWhere(tokenizer, this);
					SqlParser.ParseClauses(this, tokenizer);
				}
			}
			else
			{
				// The common "a = 1, b = 2" form. An optional FROM list is parsed into a temporary
				// FromStatement with a null context, and its tables replace the initially empty
				// list.
				ParseAssignments(tokenizer);
				token = tokenizer.PeekToken();
				if (ObjectUtil.AreEqual<object, object>(token, "FROM", 794, 807))
				{
					tokenizer.NextToken();
					FromStatement from = new FromStatement((ParserContext)null);
					SqlParser.ParseFrom(from, tokenizer);
					tables = from.GetTables();
				}
				where = SqlParser.ParseWhere(tokenizer, this);
				SqlParser.ParseClauses(this, tokenizer);
			}
		}

		/// <summary>
		/// Visits the statement, then each column in order, then the WHERE condition. The FROM
		/// tables and selectQuery are not passed to the visitor here.
		/// </summary>
		public override void Accept(INodeVisitor visitor)
		{
			visitor.Visit((Statement)this);
			using (NodeEnumerator<ColumnNode> enumerator = columns.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					visitor.Visit(enumerator.Current);
				}
			}
			visitor.Visit(where);
		}

		/// <summary>
		/// Falls back to the base implementation while columns is still null, as it is after the
		/// context-only constructor.
		/// </summary>
		public override NodeList<ColumnNode> GetColumns()
		{
			if (columns != null)
			{
				return columns;
			}
			return base.GetColumns();
		}

		public override void SetColumns(NodeList<ColumnNode> value)
		{
			columns = value;
		}

		public override Condition GetWhere()
		{
			return where;
		}

		public override void SetWhere(Condition condition)
		{
			where = condition;
		}

		/// <summary>
		/// Keeps any existing condition and ANDs the new one after it. Example: WHERE a = 1 plus b
		/// = 2 becomes (a = 1) AND (b = 2).
		/// </summary>
		public override void AddWhere(Condition condition)
		{
			if (where == null)
			{
				where = condition;
			}
			else
			{
				where = new LogicalCondition(where, LogicalOperator.And, condition);
			}
		}

		public SelectStatement GetSelectQuery()
		{
			return selectQuery;
		}

		public NodeList<QueryNode> GetTables()
		{
			return tables;
		}

		/// <summary>
		/// Starts from an empty statement and fills it with CopyFrom, so the copy shares no mutable
		/// nodes with the source.
		/// </summary>
		public override object Clone()
		{
			Statement copy = new UpdateStatement((ParserContext)null);
			((UpdateStatement)copy).CopyFrom(this);
			return copy;
		}

		protected override void CopyFrom(Statement source)
		{
			base.CopyFrom(source);
			UpdateStatement other = (UpdateStatement)source;
			// Each part is cloned when present. tables is cloned without a null check, relying on
			// both constructors having set it.
			selectQuery = other.selectQuery == null ? null : (SelectStatement)other.selectQuery.Clone();
			columns = other.columns == null ? null : (NodeList<ColumnNode>)other.columns.Clone();
			where = other.where == null ? null : (Condition)other.where.Clone();
			tables = (NodeList<QueryNode>)other.tables.Clone();
		}

		private void ParseTable(SqlTokenizer tokenizer)
		{
			// parts holds catalog, schema and table at indexes 0, 1 and 2.
			string[] parts = (string[])SqlParser.ParseTableName(tokenizer, identifierOptions);
			// A missing table name means the statement ended after the command token.
			if (!Util.HasValue(parts[2]))
			{
				throw tokenizer.CreateException(Messages.Format("Expected table name but statement ended prematurely.", new object[0]));
			}
			// Sets the inherited target fields. The alias equals the table name, so the target
			// reports no distinct alias.
			targetTableName = parts[2];
			targetTable = new QueryNode(parts[0], parts[1], targetTableName, targetTableName);
		}

		/// <summary>
		/// Reads "name = expression" pairs for as long as a comma follows. The name is the raw
		/// value of the next token, and a missing "=" raises the tokenizer's error.
		/// </summary>
		private void ParseAssignments(SqlTokenizer tokenizer)
		{
			columns = new NodeList<ColumnNode>();
			while (true)
			{
				string name = tokenizer.NextToken().Value;
				tokenizer.Expect("=");
				object value = SqlParser.ParseExpression(tokenizer, this);
				Node assignment = new ColumnAssignment(name, value as Expression);
				columns.Add(assignment as ColumnAssignment);
				if (ObjectUtil.AreEqual<object, object>(tokenizer.PeekToken(), ",", 978, 1007))
				{
					tokenizer.NextToken();
				}
				else
				{
					break;
				}
			}
		}
	}

	/// <summary>
	/// Parses exactly like InsertStatement. Only commandName changes, after the base constructor
	/// has run.
	/// </summary>
	public class UpsertStatement : InsertStatement
	{
		public UpsertStatement(ParserContext context) : base(context)
		{
			commandName = "UPSERT";
		}

		public UpsertStatement(SqlTokenizer tokenizer, ParserContext context) : base(tokenizer, context)
		{
			commandName = "UPSERT";
		}
	}

	/// <summary>
	/// Accepts the subquery, join and none roles unconditionally. The table role is accepted only
	/// when SqlParser.IsValidName approves the name. Copies keep catalog, schema and table but drop
	/// the alias.
	/// </summary>
	internal sealed class BaseTableSelector : ITableSelector
	{
		public QueryNode Copy(QueryNode node)
		{
			Node copy = new QueryNode(node.GetCatalog(), node.GetSchema(), node.GetTableName());
			return (QueryNode)copy;
		}

		public bool Accepts(QueryNode node, TableRole role)
		{
			bool result = TableRole.Subquery == role || role == TableRole.None || TableRole.Join == role || TableRole.Table == role && SqlParser.IsValidName(node.GetTableName());
			return result;
		}

		public BaseTableSelector()
		{
		}
	}

	/// <summary>
	/// Accepts every role and keeps the alias in copies. Nested collections use it.
	/// </summary>
	internal sealed class AllTablesSelector : ITableSelector
	{
		public QueryNode Copy(QueryNode node)
		{
			object copy = new QueryNode(node.GetCatalog(), node.GetSchema(), node.GetTableName(), node.GetAlias());
			return copy as QueryNode;
		}

		public bool Accepts(QueryNode node, TableRole role)
		{
			bool result = true;
			return result;
		}

		public AllTablesSelector()
		{
		}
	}

	/// <summary>
	/// Rejects only the join role, so tables reached through JoinInfo are not followed.
	/// </summary>
	internal sealed class NonJoinTableSelector : ITableSelector
	{
		public QueryNode Copy(QueryNode node)
		{
			IQueryNode copy = new QueryNode(node.GetCatalog(), node.GetSchema(), node.GetTableName(), node.GetAlias());
			return copy as QueryNode;
		}

		public bool Accepts(QueryNode node, TableRole role)
		{
			bool result = role != TableRole.Join;
			return result;
		}

		public NonJoinTableSelector()
		{
		}
	}

	/// <summary>
	/// Appends to the list passed in by the caller, so several collectors can feed the same list.
	/// </summary>
	internal sealed class TableCollector : INodeVisitor
	{
		private readonly NodeList<QueryNode> tables;

		private readonly ITableSelector selector;

		public TableCollector(NodeList<QueryNode> tables, ITableSelector selector)
		{
			this.tables = tables;
			this.selector = selector;
		}

		/// <summary>
		/// Order matters: a nested query's or nested join's tables come first, then the node itself
		/// if accepted, then the joined table. Nested contents use a fresh AllTablesSelector
		/// regardless of this collector's selector.
		/// </summary>
		public void Visit(QueryNode node)
		{
			if (node.isNestedQuery() && selector.Accepts(node, TableRole.Subquery))
			{
				SelectStatement query = node.GetQuery();
				NodeList<QueryNode> nested = new NodeList<QueryNode>();
				INodeVisitor collector = new TableCollector(nested, new AllTablesSelector());
				try
				{
					query.Accept(collector);
				}
				catch (Exception ex)
				{
					// Any failure inside the nested walk is rethrown as SqlProcessingException
					// carrying the original message.
					throw new SqlProcessingException("TableCollector", Util.GetMessage(ex));
				}
				tables.AddAll(nested);
			}
			else if (node.isCompoundNode() && selector.Accepts(node, TableRole.NestedJoin))
			{
				QueryNode target = node.GetQueryNode();
				NodeList<QueryNode> nested = new NodeList<QueryNode>();
				TableCollector collector = new TableCollector(nested, new AllTablesSelector());
				try
				{
					target.Accept(collector);
				}
				catch (Exception ex)
				{
					throw new SqlProcessingException("TableCollector", Util.GetMessage(ex));
				}
				tables.AddAll(nested);
			}
			if (selector.Accepts(node, TableRole.Table))
			{
				// The node is added even when it is a nested query or wrapper, if the selector
				// accepts the table role for it.
				tables.Add(selector.Copy(node));
			}
			// Recurses directly into the joined table, so a chain of joins is walked node by node
			// through each JoinInfo.
			if (node.isJoinSet() && selector.Accepts(node, TableRole.Join))
			{
				JoinInfo join = node.GetJoinInfo();
				object joined = join.GetTable();
				Visit(joined as QueryNode);
			}
		}

		/// <summary>
		/// Statements and columns add no tables. Only query nodes and IN or EXISTS conditions do.
		/// </summary>
		public void Visit(Statement statement)
		{
		}

		public void Visit(ColumnNode column)
		{
		}

		/// <summary>
		/// Subqueries inside IN and EXISTS are visited with this same collector, so unlike nested
		/// queries in FROM they keep the outer selector. Other condition types add nothing.
		/// </summary>
		public void Visit(Condition condition)
		{
			if ((object)condition is InCondition)
			{
				SelectStatement query = ((InCondition)(object)condition).GetQuery();
				try
				{
					query.Accept(this);
				}
				catch (Exception ex)
				{
					throw new SqlProcessingException("TableCollector", Util.GetMessage(ex));
				}
			}
			else if ((object)condition is ExistsCondition)
			{
				SelectStatement query = ((ExistsCondition)(object)condition).GetQuery();
				try
				{
					query.Accept(this);
				}
				catch (Exception ex)
				{
					throw new SqlProcessingException("TableCollector", Util.GetMessage(ex));
				}
			}
		}
	}
}
