using System;
using System.Text;

namespace EvdeFen.Sql
{
	public enum SortOrder
	{
		Asc,
		Desc
	}

	/// <summary>
	/// A table of a statement: a named table ([catalog.][schema.]name), a sub-query, a
	/// parenthesized join or a table-valued function, with its alias and the join that follows it.
	/// </summary>
	public class SqlTable : ISqlElement, ISqlCloneable
	{
		private readonly string _catalog;
		private readonly string _schema;
		private readonly string _name;
		private readonly string _alias;
		private SqlJoin _join;
		private SqlTable _nestedJoin;
		private SqlQueryStatement _query;
		private SqlFormulaColumn _tableValueFunction;

		public SqlTable(string name) : this(null, null, name, null)
		{
		}

		public SqlTable(string name, string alias) : this(null, null, name, alias)
		{
		}

		/// <summary>
		/// A parenthesized join: the table the join starts at, under an alias.
		/// </summary>
		public SqlTable(string alias, SqlTable nestedJoin) : this(null, null, null, alias, null, nestedJoin, null, null)
		{
		}

		/// <summary>
		/// A sub-query in FROM, under an alias.
		/// </summary>
		public SqlTable(SqlQueryStatement query, string alias) : this(null, null, null, alias, null, null, query, null)
		{
		}

		/// <summary>
		/// A sub-query in FROM, under a name and an alias.
		/// </summary>
		public SqlTable(SqlQueryStatement query, string name, string alias) : this(null, null, name, alias, null, null, query, null)
		{
		}

		/// <summary>
		/// A table-valued function in FROM.
		/// </summary>
		public SqlTable(SqlFormulaColumn tableValueFunction) : this(null, null, null, null, null, null, null, tableValueFunction)
		{
		}

		public SqlTable(string catalog, string schema, string name) : this(catalog, schema, name, null)
		{
		}

		public SqlTable(string catalog, string schema, string name, string alias) : this(catalog, schema, name, alias, null, null, null, null)
		{
		}

		public SqlTable(string catalog, string schema, string name, string alias, SqlJoin join, SqlTable nestedJoin, SqlQueryStatement query, SqlFormulaColumn tableValueFunction)
		{
			_catalog = catalog;
			_schema = schema;
			_name = name;
			_alias = alias;
			_join = join;
			_nestedJoin = nestedJoin;
			_query = query;
			_tableValueFunction = tableValueFunction;
		}

		public string GetCatalog()
		{
			return _catalog;
		}

		public string GetSchema()
		{
			return _schema;
		}

		public string GetName()
		{
			return _name;
		}

		public bool HasAlias()
		{
			return _alias != null;
		}

		/// <summary>
		/// The alias, or the name where the table has none.
		/// </summary>
		public string GetAlias()
		{
			return _alias ?? _name;
		}

		/// <summary>
		/// The name the table's columns are looked up by: its name, or its alias where it has no
		/// name (a sub-query or nested join).
		/// </summary>
		public string GetValidName()
		{
			return _name ?? _alias;
		}

		public string GetFullName()
		{
			return GetFullName('\0', '\0');
		}

		/// <summary>
		/// catalog.schema.name, each part between the quote characters given ('\0' for none).
		/// </summary>
		public string GetFullName(char quote)
		{
			return GetFullName(quote, quote);
		}

		public string GetFullName(char open, char close)
		{
			StringBuilder name = new StringBuilder();
			foreach (string part in new[] { _catalog, _schema, _name })
			{
				if (part == null)
				{
					continue;
				}
				if (name.Length > 0)
				{
					name.Append('.');
				}
				if (open != '\0')
				{
					name.Append(open).Append(part).Append(close);
				}
				else
				{
					name.Append(part);
				}
			}
			return name.ToString();
		}

		public SqlJoin GetJoin()
		{
			return _join;
		}

		public bool HasJoin()
		{
			return _join != null;
		}

		public SqlTable GetNestedJoin()
		{
			return _nestedJoin;
		}

		public bool IsNestedJoinTable()
		{
			return _nestedJoin != null;
		}

		public SqlQueryStatement GetQuery()
		{
			return _query;
		}

		public bool IsNestedQueryTable()
		{
			return _query != null;
		}

		public SqlFormulaColumn GetTableValueFunction()
		{
			return _tableValueFunction;
		}

		public bool IsFunctionValueTable()
		{
			return _tableValueFunction != null;
		}

		internal void SetJoin(SqlJoin join)
		{
			_join = join;
		}

		public object Clone()
		{
			return new SqlTable(_catalog, _schema, _name, _alias, _join == null ? null : (SqlJoin) _join.Clone(), _nestedJoin == null ? null : (SqlTable) _nestedJoin.Clone(), _query == null ? null : (SqlQueryStatement) _query.Clone(), _tableValueFunction == null ? null : (SqlFormulaColumn) _tableValueFunction.Clone());
		}

		/// <summary>
		/// The named table (a procedure's too) that this reference stands for, apart from its alias
		/// and joins; a name written in one quoted piece with dots is read as catalog.schema.name.
		/// </summary>
		public SqlTable Resolve()
		{
			if (_name == null || _query != null || _tableValueFunction != null)
			{
				return this;
			}
			string[] parts = _name.Split('.');
			if (parts.Length == 1 || parts.Length > 3 || _catalog != null || _schema != null)
			{
				return new SqlTable(_catalog, _schema, _name);
			}
			string name = parts[parts.Length - 1];
			string schema = parts[parts.Length - 2];
			string catalog = parts.Length == 3 ? parts[0] : null;
			return new SqlTable(catalog, schema, name);
		}

		/// <summary>
		/// The table and the joins that follow it, as FROM text.
		/// </summary>
		public string ToSql()
		{
			return ToSql(SqlBuilder.Standard);
		}

		internal string ToSql(SqlBuilder b)
		{
			return _join == null ? TableSql(b) : TableSql(b) + _join.ToSql(b);
		}

		/// <summary>
		/// The table alone, without the joins that follow it.
		/// </summary>
		internal string TableSql(SqlBuilder b)
		{
			StringBuilder sql = new StringBuilder();
			if (_query != null)
			{
				sql.Append('(').Append(_query.ToSql(b)).Append(')');
			}
			else if (_nestedJoin != null)
			{
				sql.Append('(').Append(_nestedJoin.ToSql(b)).Append(')');
			}
			else if (_tableValueFunction != null)
			{
				sql.Append(_tableValueFunction.ToSql(b));
			}
			else
			{
				StringBuilder name = new StringBuilder();
				foreach (string part in new[] { _catalog, _schema, _name })
				{
					if (part != null)
					{
						name.Append(name.Length > 0 ? "." : "").Append(b.QuoteName(part));
					}
				}
				sql.Append(name);
			}
			if (_alias != null)
			{
				sql.Append(" AS ").Append(b.QuoteName(_alias));
			}
			return sql.ToString();
		}

		public override string ToString()
		{
			return ToSql();
		}
	}

	/// <summary>
	/// The join from one table to the next: its kind, the joined table and the ON condition.
	/// </summary>
	public class SqlJoin : ISqlElement, ISqlCloneable
	{
		private readonly JoinType _type;
		private readonly SqlTable _table;
		private readonly SqlConditionNode _condition;
		private readonly bool _each;
		private readonly bool _outer;

		public SqlJoin(JoinType type, SqlTable table, SqlConditionNode condition) : this(type, table, condition, false, false)
		{
		}

		public SqlJoin(JoinType type, SqlTable table, SqlConditionNode condition, bool each, bool outer)
		{
			_type = type;
			_table = table;
			_condition = condition;
			_each = each;
			_outer = outer;
		}

		public JoinType GetJoinType()
		{
			return _type;
		}

		public SqlTable GetTable()
		{
			return _table;
		}

		public string GetTableName()
		{
			return _table == null ? null : _table.GetName();
		}

		public SqlConditionNode GetCondition()
		{
			return _condition;
		}

		public bool IsEach()
		{
			return _each;
		}

		public bool HasOuter()
		{
			return _outer;
		}

		public object Clone()
		{
			return new SqlJoin(_type, (SqlTable) _table.Clone(), _condition == null ? null : (SqlConditionNode) _condition.Clone(), _each, _outer);
		}

		internal string ToSql(SqlBuilder b)
		{
			string keyword;
			switch (_type)
			{
				case JoinType.COMMA:
					keyword = ",";
					break;
				case JoinType.LEFT:
					keyword = _outer ? " LEFT OUTER JOIN" : " LEFT JOIN";
					break;
				case JoinType.RIGHT:
					keyword = _outer ? " RIGHT OUTER JOIN" : " RIGHT JOIN";
					break;
				case JoinType.FULL:
					keyword = _outer ? " FULL OUTER JOIN" : " FULL JOIN";
					break;
				case JoinType.CROSS:
					keyword = " CROSS JOIN";
					break;
				case JoinType.NATURAL:
					keyword = " NATURAL JOIN";
					break;
				default:
					keyword = " INNER JOIN";
					break;
			}
			// The joined table's own joins follow its ON condition.
			string sql = keyword + " " + _table.TableSql(b);
			if (_condition != null)
			{
				sql += " ON " + _condition.ToSql(b);
			}
			if (_table.GetJoin() != null)
			{
				sql += _table.GetJoin().ToSql(b);
			}
			return sql;
		}
	}

	public class SqlOrderSpec : ISqlElement, ISqlCloneable
	{
		private readonly SqlExpression _expr;
		private readonly SortOrder _order;
		private readonly bool _nullsFirst;
		private readonly bool _hasNulls;

		public SqlOrderSpec(SqlExpression expr, SortOrder order, bool nullsFirst, bool hasNulls)
		{
			_expr = expr;
			_order = order;
			_nullsFirst = nullsFirst;
			_hasNulls = hasNulls;
		}

		public SqlExpression GetExpr()
		{
			return _expr;
		}

		public SortOrder GetOrder()
		{
			return _order;
		}

		/// <summary>
		/// Whether NULLS FIRST / NULLS LAST was written, and which.
		/// </summary>
		public bool HasNulls()
		{
			return _hasNulls;
		}

		public bool IsNullsFirst()
		{
			return _nullsFirst;
		}

		public string GetResolvedColumnName()
		{
			SqlColumn column = _expr as SqlColumn;
			return column != null ? column.GetColumnName() : _expr.ToSql();
		}

		public object Clone()
		{
			return new SqlOrderSpec((SqlExpression) _expr.Clone(), _order, _nullsFirst, _hasNulls);
		}

		public override string ToString()
		{
			return ToSql(SqlBuilder.Standard);
		}

		internal string ToSql(SqlBuilder b)
		{
			// A select-list column the order points at is written without its alias.
			SqlColumn column = _expr as SqlColumn;
			string sql = (column != null && column.HasAlias() ? column.WithoutAlias() : _expr).ToSql(b) + (_order == SortOrder.Desc ? " DESC" : " ASC");
			if (_hasNulls)
			{
				sql += _nullsFirst ? " NULLS FIRST" : " NULLS LAST";
			}
			return sql;
		}
	}
}
