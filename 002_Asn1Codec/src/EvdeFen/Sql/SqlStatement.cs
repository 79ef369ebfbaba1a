using System;
using System.Collections.Generic;
using System.Text;

namespace EvdeFen.Sql
{
	public enum StatementType
	{
		UNKNOWN,
		UNPARSED,
		SELECT,
		INSERT,
		UPDATE,
		DELETE,
		UPSERT,
		SP,
		GETDELETED,
		CACHE,
		CHECKCACHE,
		REPLICATE,
		DROP,
		CREATE,
		ALTERTABLE,
		RESET
	}

	/// <summary>
	/// A parsed statement: its columns, its (first) table with the joins that follow it, its
	/// WHERE condition and the dialect it was read with.
	/// </summary>
	public abstract class SqlStatement : ISqlElement, ISqlCloneable
	{
		protected SqlCollection<SqlColumn> _columns = new SqlCollection<SqlColumn>();
		private SqlCollection<SqlTable> _tables = new SqlCollection<SqlTable>();
		protected SqlConditionNode _criteria;
		protected SqlCollection<SqlTable> _withClause;
		protected Dialect _dialect;

		protected SqlStatement(Dialect dialect)
		{
			_dialect = dialect;
		}

		public SqlCollection<SqlColumn> GetColumns()
		{
			return _columns;
		}

		/// <summary>
		/// The select-list columns that call the named function (names compare without case), of
		/// the named table or, with none, of any.
		/// </summary>
		public SqlCollection<SqlColumn> GetColumns(string functionName, string tableName)
		{
			SqlCollection<SqlColumn> found = new SqlCollection<SqlColumn>();
			foreach (SqlColumn column in _columns)
			{
				if (column is SqlFormulaColumn && string.Equals(column.GetColumnName(), functionName, StringComparison.OrdinalIgnoreCase)
					&& (tableName == null || (column.GetTable() != null && string.Equals(column.GetTable().GetName(), tableName, StringComparison.OrdinalIgnoreCase))))
				{
					found.Add(column);
				}
			}
			return found;
		}

		public void SetColumns(SqlCollection<SqlColumn> columns)
		{
			_columns = columns ?? new SqlCollection<SqlColumn>();
		}

		/// <summary>
		/// The first table of FROM (the statement's table for INSERT, UPDATE, DELETE ...).
		/// </summary>
		public SqlTable GetTable()
		{
			return _tables.Size() > 0 ? _tables.Get(0) : null;
		}

		public void SetTable(SqlTable table)
		{
			_tables = new SqlCollection<SqlTable>();
			if (table != null)
			{
				_tables.Add(table);
			}
		}

		/// <summary>
		/// The tables of FROM, as the commas separate them; each may be followed by joins.
		/// </summary>
		public SqlCollection<SqlTable> GetTables()
		{
			return _tables;
		}

		protected void SetTableList(SqlCollection<SqlTable> tables)
		{
			_tables = tables ?? new SqlCollection<SqlTable>();
		}

		/// <summary>
		/// The name of the statement's table; "" for a select without a table (SELECT 1), which is
		/// how the statement factory and the cached statements tell it.
		/// </summary>
		public string GetTableName()
		{
			return GetTable() == null ? "" : GetTable().GetName();
		}

		public SqlConditionNode GetCriteria()
		{
			return _criteria;
		}

		public void SetCriteria(SqlConditionNode criteria)
		{
			_criteria = criteria;
		}

		/// <summary>
		/// ANDs a condition to the WHERE clause.
		/// </summary>
		public void AddCondition(SqlConditionNode condition)
		{
			_criteria = _criteria == null ? condition : new SqlCondition(_criteria, SqlLogicalOperator.And, condition);
		}

		/// <summary>
		/// The common table expressions of WITH: each a table named by the CTE whose query is its body.
		/// </summary>
		public SqlCollection<SqlTable> GetWithClause()
		{
			return _withClause;
		}

		public void SetWithClause(SqlCollection<SqlTable> withClause)
		{
			_withClause = withClause;
		}

		public Dialect GetDialectProcessor()
		{
			return _dialect;
		}

		/// <summary>
		/// The tables of FROM and every table joined to them, in order; nested joins are walked into.
		/// </summary>
		internal SqlCollection<SqlTable> AllTables()
		{
			SqlCollection<SqlTable> tables = new SqlCollection<SqlTable>();
			foreach (SqlTable table in _tables)
			{
				CollectTables(table, tables);
			}
			return tables;
		}

		private static void CollectTables(SqlTable table, SqlCollection<SqlTable> tables)
		{
			for (SqlTable current = table; current != null; current = current.GetJoin() == null ? null : current.GetJoin().GetTable())
			{
				tables.Add(current);
				if (current.IsNestedJoinTable())
				{
					CollectTables(current.GetNestedJoin(), tables);
				}
			}
		}

		public SqlCollection<SqlJoin> GetJoins()
		{
			SqlCollection<SqlJoin> joins = new SqlCollection<SqlJoin>();
			foreach (SqlTable table in AllTables())
			{
				if (table.GetJoin() != null)
				{
					joins.Add(table.GetJoin());
				}
			}
			return joins;
		}

		public bool IsJoinQuery()
		{
			return GetJoins().Size() > 0;
		}

		/// <summary>
		/// The table that a name or alias stands for; null where none does.
		/// </summary>
		public SqlTable GetResolvedTable(string nameOrAlias)
		{
			if (nameOrAlias == null)
			{
				return GetTable();
			}
			foreach (SqlTable table in AllTables())
			{
				if (string.Equals(table.GetAlias(), nameOrAlias, StringComparison.OrdinalIgnoreCase))
				{
					return table;
				}
			}
			foreach (SqlTable table in AllTables())
			{
				if (string.Equals(table.GetName(), nameOrAlias, StringComparison.OrdinalIgnoreCase))
				{
					return table;
				}
			}
			return null;
		}

		/// <summary>
		/// The real name of the table that a name or alias stands for; the name itself where no
		/// table matches.
		/// </summary>
		public string GetResolvedTableName(string nameOrAlias)
		{
			SqlTable table = GetResolvedTable(nameOrAlias);
			return table == null ? nameOrAlias : table.GetValidName();
		}

		/// <summary>
		/// The selected column that a reference (table or alias, and name or column alias) stands
		/// for; null where none does.
		/// </summary>
		public SqlColumn GetResolvedColumn(string tableName, string columnName)
		{
			foreach (SqlColumn column in _columns)
			{
				if (tableName != null && column.GetTable() != null && !string.Equals(column.GetTableName(), tableName, StringComparison.OrdinalIgnoreCase) && !string.Equals(column.GetTable().GetName(), tableName, StringComparison.OrdinalIgnoreCase))
				{
					continue;
				}
				if (string.Equals(column.GetAlias(), columnName, StringComparison.OrdinalIgnoreCase) || string.Equals(column.GetColumnName(), columnName, StringComparison.OrdinalIgnoreCase))
				{
					return column;
				}
			}
			return null;
		}

		/// <summary>
		/// Visits the statement, then its tables, columns and the nodes of its WHERE clause.
		/// </summary>
		public void Accept(ISqlQueryVisitor visitor)
		{
			visitor.Visit(this);
			foreach (SqlTable table in AllTables())
			{
				visitor.Visit(table);
			}
			foreach (SqlColumn column in _columns)
			{
				visitor.Visit(column);
			}
			VisitCondition(_criteria, visitor);
		}

		private static void VisitCondition(SqlConditionNode node, ISqlQueryVisitor visitor)
		{
			if (node == null)
			{
				return;
			}
			visitor.Visit(node);
			SqlCondition condition = node as SqlCondition;
			if (condition != null)
			{
				VisitCondition(condition.GetLeft() as SqlConditionNode, visitor);
				VisitCondition(condition.GetRight() as SqlConditionNode, visitor);
			}
			else if (node is SqlConditionNot)
			{
				VisitCondition(((SqlConditionNot) node).GetCondition() as SqlConditionNode, visitor);
			}
			else if (node is SqlCriteria)
			{
				SqlColumn left = ((SqlCriteria) node).GetLeft() as SqlColumn;
				SqlColumn right = ((SqlCriteria) node).GetRight() as SqlColumn;
				if (left != null)
				{
					visitor.Visit(left);
				}
				if (right != null)
				{
					visitor.Visit(right);
				}
			}
		}

		/// <summary>
		/// The parameters the statement names, in order of their place in the text.
		/// </summary>
		public virtual SqlCollection<SqlValueExpression> GetParameterList()
		{
			SqlCollection<SqlValueExpression> parameters = new SqlCollection<SqlValueExpression>();
			foreach (SqlColumn column in _columns)
			{
				SqlParser.CollectParameters(column, parameters);
				SqlParser.CollectParameters(column.GetValueExpr(), parameters);
			}
			foreach (SqlTable table in AllTables())
			{
				if (table.IsNestedQueryTable())
				{
					parameters.AddAll(table.GetQuery().GetParameterList());
				}
				if (table.GetJoin() != null)
				{
					SqlParser.CollectParameters(table.GetJoin().GetCondition(), parameters);
				}
			}
			SqlParser.CollectParameters(_criteria, parameters);
			return parameters;
		}

		public SqlCollection<string> GetColumnNames()
		{
			SqlCollection<string> names = new SqlCollection<string>();
			foreach (SqlColumn column in _columns)
			{
				names.Add(column.GetColumnName());
			}
			return names;
		}

		public virtual object Clone()
		{
			SqlStatement copy = (SqlStatement) MemberwiseClone();
			copy._columns = _columns.Clone();
			copy._tables = _tables.Clone();
			copy._criteria = _criteria == null ? null : (SqlConditionNode) _criteria.Clone();
			copy._withClause = _withClause == null ? null : _withClause.Clone();
			return copy;
		}

		/// <summary>
		/// The statement as SQL text, names and parameters written the standard way (SqlBuilder
		/// writes them for a database).
		/// </summary>
		public string ToSql()
		{
			return ToSql(SqlBuilder.Standard);
		}

		internal abstract string ToSql(SqlBuilder b);

		public override string ToString()
		{
			return ToSql();
		}

		protected string WithSql(SqlBuilder b)
		{
			if (_withClause == null || _withClause.Size() == 0)
			{
				return "";
			}
			StringBuilder sql = new StringBuilder("WITH ");
			for (int i = 0; i < _withClause.Size(); i++)
			{
				SqlTable cte = _withClause.Get(i);
				sql.Append(i > 0 ? ", " : "").Append(b.QuoteName(cte.GetAlias())).Append(" AS (").Append(cte.GetQuery().ToSql(b)).Append(')');
			}
			return sql.Append(' ').ToString();
		}

		internal static string JoinSql<T>(IEnumerable<T> items, SqlBuilder b)
		{
			StringBuilder sql = new StringBuilder();
			foreach (T item in items)
			{
				if (sql.Length > 0)
				{
					sql.Append(", ");
				}
				SqlExpression expr = item as SqlExpression;
				SqlOrderSpec spec = item as SqlOrderSpec;
				SqlTable table = item as SqlTable;
				sql.Append(expr != null ? expr.ToSql(b) : spec != null ? spec.ToSql(b) : table != null ? table.ToSql(b) : Convert.ToString(item));
			}
			return sql.ToString();
		}
	}

	/// <summary>
	/// A statement that gives rows: a SELECT or a UNION of them.
	/// </summary>
	public abstract class SqlQueryStatement : SqlStatement
	{
		protected SqlCollection<SqlOrderSpec> _orderBy = new SqlCollection<SqlOrderSpec>();
		protected SqlExpression _limitExpr;
		protected internal SqlExpression _offsetExpr;
		protected bool _fromLast;

		protected SqlQueryStatement(Dialect dialect) : base(dialect)
		{
		}

		public SqlCollection<SqlOrderSpec> GetOrderBy()
		{
			return _orderBy;
		}

		public void SetOrderBy(SqlCollection<SqlOrderSpec> orderBy)
		{
			_orderBy = orderBy ?? new SqlCollection<SqlOrderSpec>();
		}

		public SqlExpression GetLimitExpr()
		{
			return _limitExpr;
		}

		public void SetLimitExpr(SqlExpression limitExpr)
		{
			_limitExpr = limitExpr;
		}

		public SqlExpression GetOffsetExpr()
		{
			return _offsetExpr;
		}

		/// <summary>
		/// The LIMIT/TOP count, or -1 where none is given or it is a parameter not yet bound.
		/// </summary>
		public int GetLimit()
		{
			return _limitExpr != null && _limitExpr.IsEvaluatable() ? _limitExpr.Evaluate().GetValueAsInt(-1) : -1;
		}

		/// <summary>
		/// The OFFSET count, or 0.
		/// </summary>
		public int GetOffset()
		{
			return _offsetExpr != null && _offsetExpr.IsEvaluatable() ? _offsetExpr.Evaluate().GetValueAsInt(0) : 0;
		}

		/// <summary>
		/// True where the limit counts from the last row.
		/// </summary>
		public bool GetFromLast()
		{
			return _fromLast;
		}

		public void SetFromLast(bool fromLast)
		{
			_fromLast = fromLast;
		}

		public virtual SqlCollection<SqlExpression> GetGroupBy()
		{
			return new SqlCollection<SqlExpression>();
		}

		public virtual bool GetEachGroupBy()
		{
			return false;
		}

		public virtual bool IsDistinct()
		{
			return false;
		}

		/// <summary>
		/// True where the select list holds a * (of any table).
		/// </summary>
		public bool IsAsteriskQuery()
		{
			foreach (SqlColumn column in _columns)
			{
				if (column is SqlWildcardColumn)
				{
					return true;
				}
			}
			return false;
		}

		public override object Clone()
		{
			SqlQueryStatement copy = (SqlQueryStatement) base.Clone();
			copy._orderBy = _orderBy.Clone();
			copy._limitExpr = _limitExpr == null ? null : (SqlExpression) _limitExpr.Clone();
			copy._offsetExpr = _offsetExpr == null ? null : (SqlExpression) _offsetExpr.Clone();
			return copy;
		}

		protected string OrderLimitSql(SqlBuilder b)
		{
			StringBuilder sql = new StringBuilder();
			if (_orderBy.Size() > 0)
			{
				sql.Append(" ORDER BY ").Append(JoinSql(_orderBy, b));
			}
			if (_limitExpr != null && b.WritesLimit())
			{
				sql.Append(" LIMIT ").Append(_limitExpr.ToSql(b));
			}
			if (_offsetExpr != null && b.WritesOffset())
			{
				sql.Append(" OFFSET ").Append(_offsetExpr.ToSql(b));
			}
			return sql.ToString();
		}
	}

	public partial class SqlSelectStatement : SqlQueryStatement
	{
		private SqlConditionNode _having;
		private SqlCollection<SqlExpression> _groupBy = new SqlCollection<SqlExpression>();
		private bool _eachGroupBy;
		private SqlCollection<SqlValueExpression> _parameters = new SqlCollection<SqlValueExpression>();
		private bool _distinct;

		public SqlSelectStatement(Dialect dialect) : base(dialect)
		{
		}

		public SqlSelectStatement(SqlCollection<SqlColumn> columns, SqlConditionNode having, SqlConditionNode criteria, SqlCollection<SqlOrderSpec> orderBy, SqlCollection<SqlExpression> groupBy, bool eachGroupBy, SqlTable table, SqlCollection<SqlValueExpression> parameters, bool fromLast, SqlExpression limitExpr, SqlExpression offsetExpr, bool distinct, Dialect dialect) : this(columns, having, criteria, orderBy, groupBy, eachGroupBy, table == null ? null : new SqlCollection<SqlTable> { table }, parameters, fromLast, limitExpr, offsetExpr, distinct, dialect)
		{
		}

		public SqlSelectStatement(SqlCollection<SqlColumn> columns, SqlConditionNode having, SqlConditionNode criteria, SqlCollection<SqlOrderSpec> orderBy, SqlCollection<SqlExpression> groupBy, bool eachGroupBy, SqlCollection<SqlTable> tables, SqlCollection<SqlValueExpression> parameters, bool fromLast, SqlExpression limitExpr, SqlExpression offsetExpr, bool distinct, Dialect dialect) : base(dialect)
		{
			SetColumns(columns);
			_having = having;
			_criteria = criteria;
			SetOrderBy(orderBy);
			SetGroupByClause(groupBy);
			_eachGroupBy = eachGroupBy;
			SetTableList(tables);
			_parameters = parameters ?? new SqlCollection<SqlValueExpression>();
			_fromLast = fromLast;
			_limitExpr = limitExpr;
			_offsetExpr = offsetExpr;
			_distinct = distinct;
		}

		/// <summary>
		/// A copy sharing the other select's parts.
		/// </summary>
		protected SqlSelectStatement(SqlSelectStatement other) : this(other.GetColumns(), other._having, other.GetCriteria(), other.GetOrderBy(), other._groupBy, other._eachGroupBy, other.GetTables(), other._parameters, other.GetFromLast(), other.GetLimitExpr(), other.GetOffsetExpr(), other._distinct, other.GetDialectProcessor())
		{
			SetWithClause(other.GetWithClause());
		}

		/// <summary>
		/// The INTO part written after the columns; none for a plain SELECT.
		/// </summary>
		internal virtual string IntoSql(SqlBuilder b)
		{
			return "";
		}

		public SqlConditionNode GetHavingClause()
		{
			return _having;
		}

		public void SetHavingClause(SqlConditionNode having)
		{
			_having = having;
		}

		public override SqlCollection<SqlExpression> GetGroupBy()
		{
			return _groupBy;
		}

		public void SetGroupByClause(SqlCollection<SqlExpression> groupBy)
		{
			_groupBy = groupBy ?? new SqlCollection<SqlExpression>();
		}

		public void SetGroupByClause(SqlCollection<SqlExpression> groupBy, bool eachGroupBy)
		{
			SetGroupByClause(groupBy);
			_eachGroupBy = eachGroupBy;
		}

		/// <summary>
		/// GROUP BY EACH: every group is computed separately.
		/// </summary>
		public override bool GetEachGroupBy()
		{
			return _eachGroupBy;
		}

		public override bool IsDistinct()
		{
			return _distinct;
		}

		public void SetDistinct(bool distinct)
		{
			_distinct = distinct;
		}

		public override SqlCollection<SqlValueExpression> GetParameterList()
		{
			return _parameters;
		}

		/// <summary>
		/// Sets the FROM list: the first table, then each other table not already joined to the
		/// ones before it, joined by a comma.
		/// </summary>
		public void SetTables(SqlCollection<SqlTable> tables)
		{
			SetTableList(tables);
		}

		internal void SetParameterList(SqlCollection<SqlValueExpression> parameters)
		{
			_parameters = parameters;
		}

		public override object Clone()
		{
			SqlSelectStatement copy = (SqlSelectStatement) base.Clone();
			copy._having = _having == null ? null : (SqlConditionNode) _having.Clone();
			copy._groupBy = _groupBy.Clone();
			copy._parameters = _parameters.Clone();
			return copy;
		}

		internal override string ToSql(SqlBuilder b)
		{
			StringBuilder sql = new StringBuilder(WithSql(b)).Append("SELECT ");
			if (_distinct)
			{
				sql.Append("DISTINCT ");
			}
			sql.Append(JoinSql(_columns, b)).Append(IntoSql(b));
			if (GetTables().Size() > 0)
			{
				sql.Append(" FROM ").Append(JoinSql(GetTables(), b));
			}
			if (_criteria != null)
			{
				sql.Append(" WHERE ").Append(_criteria.ToSql(b));
			}
			if (_groupBy.Size() > 0)
			{
				sql.Append(_eachGroupBy ? " GROUP EACH BY " : " GROUP BY ").Append(JoinSql(_groupBy, b));
			}
			if (_having != null)
			{
				sql.Append(" HAVING ").Append(_having.ToSql(b));
			}
			return sql.Append(OrderLimitSql(b)).ToString();
		}
	}

	/// <summary>
	/// left UNION [ALL] right; the right side may itself be a union.
	/// </summary>
	public class SqlSelectUnionStatement : SqlQueryStatement
	{
		private SqlQueryStatement _left;
		private SqlQueryStatement _right;
		private string _unionType = "UNION";

		public SqlSelectUnionStatement(SqlQueryStatement left, Dialect dialect) : base(dialect)
		{
			SetLeft(left);
		}

		public SqlQueryStatement GetLeft()
		{
			return _left;
		}

		private void SetLeft(SqlQueryStatement left)
		{
			_left = left;
			_columns = left.GetColumns();
			SetTableList(left.GetTables());
			_criteria = left.GetCriteria();
		}

		public SqlQueryStatement GetRight()
		{
			return _right;
		}

		public void SetRight(SqlQueryStatement right)
		{
			_right = right;
		}

		/// <summary>
		/// "UNION", "UNION ALL", "INTERSECT" or "EXCEPT".
		/// </summary>
		public string GetUnionType()
		{
			return _unionType;
		}

		public void SetUnionType(string unionType)
		{
			_unionType = unionType;
		}

		public override SqlCollection<SqlValueExpression> GetParameterList()
		{
			SqlCollection<SqlValueExpression> parameters = new SqlCollection<SqlValueExpression>();
			parameters.AddAll(_left.GetParameterList());
			if (_right != null)
			{
				parameters.AddAll(_right.GetParameterList());
			}
			return parameters;
		}

		public override object Clone()
		{
			SqlSelectUnionStatement copy = (SqlSelectUnionStatement) base.Clone();
			copy.SetLeft((SqlQueryStatement) _left.Clone());
			copy._right = _right == null ? null : (SqlQueryStatement) _right.Clone();
			return copy;
		}

		internal override string ToSql(SqlBuilder b)
		{
			return WithSql(b) + _left.ToSql(b) + (_right == null ? "" : " " + _unionType + " " + _right.ToSql(b)) + OrderLimitSql(b);
		}
	}

	/// <summary>
	/// INSERT or UPSERT: INTO table (columns) VALUES (values), or INTO table (columns) SELECT ...;
	/// each column holds its value as its value expression.
	/// </summary>
	public abstract partial class SqlXsertStatement : SqlStatement
	{
		private SqlQueryStatement _select;
		private readonly string _keyword;

		protected SqlXsertStatement(Dialect dialect, string keyword) : base(dialect)
		{
			_keyword = keyword;
		}

		/// <summary>
		/// The query of INSERT ... SELECT; null for INSERT ... VALUES.
		/// </summary>
		public SqlQueryStatement GetSelect()
		{
			return _select;
		}

		public void SetSelect(SqlQueryStatement select)
		{
			_select = select;
		}

		public override SqlCollection<SqlValueExpression> GetParameterList()
		{
			SqlCollection<SqlValueExpression> parameters = base.GetParameterList();
			if (_select != null)
			{
				parameters.AddAll(_select.GetParameterList());
			}
			return parameters;
		}

		public override object Clone()
		{
			SqlXsertStatement copy = (SqlXsertStatement) base.Clone();
			copy._select = _select == null ? null : (SqlQueryStatement) _select.Clone();
			return copy;
		}

		internal override string ToSql(SqlBuilder b)
		{
			StringBuilder sql = new StringBuilder(_keyword).Append(" INTO ").Append(GetTable().ToSql(b));
			if (_columns.Size() > 0)
			{
				sql.Append(" (").Append(string.Join(", ", new List<string>(GetColumnNames()).ConvertAll(b.QuoteName).ToArray())).Append(')');
			}
			if (_select != null)
			{
				return sql.Append(' ').Append(_select.ToSql(b)).ToString();
			}
			SqlCollection<SqlExpression> values = new SqlCollection<SqlExpression>();
			foreach (SqlColumn column in _columns)
			{
				values.Add(column.GetValueExpr());
			}
			return sql.Append(" VALUES (").Append(JoinSql(values, b)).Append(')').ToString();
		}
	}

	public class SqlInsertStatement : SqlXsertStatement
	{
		public SqlInsertStatement(Dialect dialect) : base(dialect, "INSERT")
		{
		}
	}

	/// <summary>
	/// UPSERT: an INSERT that updates the row where its key is already there.
	/// </summary>
	public class SqlUpsertStatement : SqlXsertStatement
	{
		public SqlUpsertStatement(Dialect dialect) : base(dialect, "UPSERT")
		{
		}
	}

	/// <summary>
	/// GETDELETED FROM table [WHERE ...]: the rows deleted from the table.
	/// </summary>
	public class SqlGetDeletedStatement : SqlStatement
	{
		public SqlGetDeletedStatement(Dialect dialect) : base(dialect)
		{
		}

		/// <summary>
		/// The query the statement's table and condition make: SELECT * FROM table [WHERE ...].
		/// </summary>
		public SqlQueryStatement GetSelect()
		{
			return SqlDeleteStatement.SelectOf(GetTable(), _criteria, _dialect);
		}

		internal override string ToSql(SqlBuilder b)
		{
			string sql = "GETDELETED FROM " + GetTable().ToSql(b);
			return _criteria == null ? sql : sql + " WHERE " + _criteria.ToSql(b);
		}
	}

	/// <summary>
	/// UPDATE table SET column = value, ... [FROM ...] [WHERE ...]; each column holds its new
	/// value as its value expression.
	/// </summary>
	public class SqlUpdateStatement : SqlStatement
	{
		private SqlTable _fromClause;

		public SqlUpdateStatement(Dialect dialect) : base(dialect)
		{
		}

		public SqlTable GetFromClause()
		{
			return _fromClause;
		}

		public void SetFromClause(SqlTable fromClause)
		{
			_fromClause = fromClause;
		}

		public override SqlCollection<SqlValueExpression> GetParameterList()
		{
			SqlCollection<SqlValueExpression> parameters = new SqlCollection<SqlValueExpression>();
			foreach (SqlColumn column in _columns)
			{
				SqlParser.CollectParameters(column.GetValueExpr(), parameters);
			}
			SqlParser.CollectParameters(_criteria, parameters);
			return parameters;
		}

		/// <summary>
		/// The select that feeds the statement its rows (UPDATE t (columns) (SELECT ...)), as its
		/// callers read it; an UPDATE that gives its values itself has none.
		/// </summary>
		public SqlQueryStatement GetSelect()
		{
			return null;
		}

		public override object Clone()
		{
			SqlUpdateStatement copy = (SqlUpdateStatement) base.Clone();
			copy._fromClause = _fromClause == null ? null : (SqlTable) _fromClause.Clone();
			return copy;
		}

		internal override string ToSql(SqlBuilder b)
		{
			StringBuilder sql = new StringBuilder("UPDATE ").Append(GetTable().ToSql(b)).Append(" SET ");
			for (int i = 0; i < _columns.Size(); i++)
			{
				SqlColumn column = _columns.Get(i);
				sql.Append(i > 0 ? ", " : "").Append(b.QuoteName(column.GetColumnName())).Append(" = ").Append(column.GetValueExpr().ToSql(b));
			}
			if (_fromClause != null)
			{
				sql.Append(" FROM ").Append(_fromClause.ToSql(b));
			}
			if (_criteria != null)
			{
				sql.Append(" WHERE ").Append(_criteria.ToSql(b));
			}
			return sql.ToString();
		}
	}

	/// <summary>
	/// DELETE FROM table [WHERE ...].
	/// </summary>
	public class SqlDeleteStatement : SqlStatement
	{
		public SqlDeleteStatement(Dialect dialect) : base(dialect)
		{
		}

		/// <summary>
		/// The select that feeds the statement the rows to delete, as its callers read it; a
		/// DELETE with its own WHERE has none.
		/// </summary>
		public SqlQueryStatement GetSelect()
		{
			return null;
		}

		internal static SqlQueryStatement SelectOf(SqlTable table, SqlConditionNode criteria, Dialect dialect)
		{
			SqlSelectStatement select = new SqlSelectStatement(dialect);
			select.GetColumns().Add(new SqlWildcardColumn(null));
			select.SetTable(table == null ? null : (SqlTable) table.Clone());
			select.SetCriteria(criteria == null ? null : (SqlConditionNode) criteria.Clone());
			SqlCollection<SqlValueExpression> parameters = new SqlCollection<SqlValueExpression>();
			SqlParser.CollectParameters(criteria, parameters);
			select.SetParameterList(parameters);
			return select;
		}

		internal override string ToSql(SqlBuilder b)
		{
			string sql = "DELETE FROM " + GetTable().ToSql(b);
			return _criteria == null ? sql : sql + " WHERE " + _criteria.ToSql(b);
		}
	}
}
