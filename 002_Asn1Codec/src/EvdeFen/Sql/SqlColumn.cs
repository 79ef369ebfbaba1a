using System;
using System.Text;

namespace EvdeFen.Sql
{
	/// <summary>
	/// A formula bound to a function column: evaluates the function against a row.
	/// </summary>
	public interface IFormula
	{
		object Evaluate(object row);

		SqlFormulaColumn GetColumn();

		IFunction GetFunction();
	}

	/// <summary>
	/// A column of a statement: in the select list, a condition, SET or ORDER BY. Its value
	/// expression is the value it is given in INSERT/UPDATE.
	/// </summary>
	public abstract partial class SqlColumn : SqlExpression
	{
		protected SqlTable _table;
		protected string _columnName;
		protected string _alias;
		protected SqlExpression _valueExpr;

		protected SqlColumn(SqlTable table, string columnName, string alias, SqlExpression valueExpr)
		{
			_table = table;
			_columnName = columnName;
			_alias = alias;
			_valueExpr = valueExpr;
		}

		public string GetColumnName()
		{
			return _columnName;
		}

		public bool HasAlias()
		{
			return _alias != null;
		}

		/// <summary>
		/// The alias, or the column's name where it has none.
		/// </summary>
		public string GetAlias()
		{
			return _alias ?? _columnName;
		}

		public SqlTable GetTable()
		{
			return _table;
		}

		/// <summary>
		/// The table's alias where it has one, else its name; null for a column named without a table.
		/// </summary>
		public string GetTableName()
		{
			return _table == null ? null : _table.GetAlias();
		}

		/// <summary>
		/// The expression the column stands for; plain, function and wildcard columns stand for themselves.
		/// </summary>
		public virtual SqlExpression GetExpr()
		{
			return this;
		}

		public SqlExpression GetValueExpr()
		{
			return _valueExpr;
		}

		public bool IsValueParameter()
		{
			SqlValueExpression value = _valueExpr as SqlValueExpression;
			return value != null && value.IsParameter();
		}

		public string GetValueParameterName()
		{
			SqlValueExpression value = _valueExpr as SqlValueExpression;
			return value == null ? null : value.GetParameterName();
		}

		public bool IsValueNull()
		{
			SqlValueExpression value = _valueExpr as SqlValueExpression;
			return value != null && !value.IsParameter() && value.Evaluate().GetValueType() == SqlValueType.NULL;
		}

		public SqlValue EvaluateValue()
		{
			// A column given no value (a selected column) evaluates to NULL.
			return _valueExpr == null ? SqlValue.GetNullValueInstance() : _valueExpr.Evaluate();
		}

		public override object Clone()
		{
			SqlColumn copy = (SqlColumn) MemberwiseClone();
			copy._table = _table == null ? null : (SqlTable) _table.Clone();
			copy._valueExpr = _valueExpr == null ? null : (SqlExpression) _valueExpr.Clone();
			return copy;
		}

		internal SqlColumn WithoutAlias()
		{
			SqlColumn copy = (SqlColumn) MemberwiseClone();
			copy._alias = null;
			return copy;
		}

		protected string WithAlias(string sql, SqlBuilder b)
		{
			return _alias == null ? sql : sql + " AS " + b.QuoteName(_alias);
		}
	}

	public class SqlGeneralColumn : SqlColumn
	{
		public SqlGeneralColumn(string columnName) : base(null, columnName, null, null)
		{
		}

		public SqlGeneralColumn(SqlTable table, string columnName) : base(table, columnName, null, null)
		{
		}

		public SqlGeneralColumn(string columnName, SqlExpression valueExpr) : base(null, columnName, null, valueExpr)
		{
		}

		public SqlGeneralColumn(string columnName, string alias) : base(null, columnName, alias, null)
		{
		}

		public SqlGeneralColumn(SqlTable table, string columnName, string alias) : base(table, columnName, alias, null)
		{
		}

		public SqlGeneralColumn(SqlTable table, string columnName, SqlExpression valueExpr) : base(table, columnName, null, valueExpr)
		{
		}

		public SqlGeneralColumn(SqlTable table, string columnName, string alias, SqlExpression valueExpr) : base(table, columnName, alias, valueExpr)
		{
		}

		internal override string ToSql(SqlBuilder b)
		{
			string name = b.QuoteName(_columnName);
			return WithAlias(_table == null ? name : b.QuoteName(_table.GetAlias()) + "." + name, b);
		}
	}

	/// <summary>
	/// table.* or *.
	/// </summary>
	public partial class SqlWildcardColumn : SqlGeneralColumn
	{
		public SqlWildcardColumn() : this(null)
		{
		}

		public SqlWildcardColumn(SqlTable table) : base(table, "*")
		{
		}

		internal override string ToSql(SqlBuilder b)
		{
			return _table == null ? "*" : b.QuoteName(_table.GetAlias()) + ".*";
		}
	}

	/// <summary>
	/// OVER (PARTITION BY ... ORDER BY ...) of a window function.
	/// </summary>
	public partial class SqlOverClause : ISqlCloneable
	{
		private readonly SqlCollection<SqlExpression> _partitionBy;
		private readonly SqlCollection<SqlOrderSpec> _orderBy;

		public SqlOverClause(SqlCollection<SqlExpression> partitionBy, SqlCollection<SqlOrderSpec> orderBy)
		{
			_partitionBy = partitionBy ?? new SqlCollection<SqlExpression>();
			_orderBy = orderBy ?? new SqlCollection<SqlOrderSpec>();
		}

		public SqlCollection<SqlExpression> GetPartitionBy()
		{
			return _partitionBy;
		}

		public SqlCollection<SqlOrderSpec> GetOrderBy()
		{
			return _orderBy;
		}

		public object Clone()
		{
			return new SqlOverClause(_partitionBy.Clone(), _orderBy.Clone());
		}

		internal string ToSql(SqlBuilder b)
		{
			StringBuilder sql = new StringBuilder("OVER (");
			if (_partitionBy.Size() > 0)
			{
				sql.Append("PARTITION BY ").Append(SqlStatement.JoinSql(_partitionBy, b));
			}
			if (_orderBy.Size() > 0)
			{
				sql.Append(_partitionBy.Size() > 0 ? " " : "").Append("ORDER BY ").Append(SqlStatement.JoinSql(_orderBy, b));
			}
			return sql.Append(")").ToString();
		}
	}

	/// <summary>
	/// A function call: name(parameters), optionally with OVER (...).
	/// </summary>
	public class SqlFormulaColumn : SqlColumn
	{
		internal static readonly string[] Aggregates = { "COUNT", "SUM", "AVG", "MIN", "MAX", "COUNT_BIG", "STDEV", "VAR", "GROUP_CONCAT" };

		private SqlCollection<SqlExpression> _parameters;
		private SqlOverClause _over;

		public SqlFormulaColumn(string name, SqlCollection<SqlExpression> parameters) : this(name, null, parameters, null)
		{
		}

		public SqlFormulaColumn(string name, string alias, SqlCollection<SqlExpression> parameters) : this(name, alias, parameters, null)
		{
		}

		public SqlFormulaColumn(string name, SqlCollection<SqlExpression> parameters, SqlOverClause over) : this(name, null, parameters, over)
		{
		}

		public SqlFormulaColumn(string name, string alias, SqlCollection<SqlExpression> parameters, SqlOverClause over) : base(null, name, alias, null)
		{
			_parameters = parameters ?? new SqlCollection<SqlExpression>();
			_over = over;
		}

		public SqlCollection<SqlExpression> GetParameters()
		{
			return _parameters;
		}

		public SqlOverClause GetOverClause()
		{
			return _over;
		}

		/// <summary>
		/// False for the aggregates, which take their value from a group of rows, and for window
		/// functions.
		/// </summary>
		public bool IsScalarFunction()
		{
			if (_over != null)
			{
				return false;
			}
			foreach (string aggregate in Aggregates)
			{
				if (string.Equals(aggregate, _columnName, StringComparison.OrdinalIgnoreCase))
				{
					return false;
				}
			}
			return true;
		}

		public override object Clone()
		{
			SqlFormulaColumn copy = (SqlFormulaColumn) base.Clone();
			copy._parameters = _parameters.Clone();
			copy._over = _over == null ? null : (SqlOverClause) _over.Clone();
			return copy;
		}

		internal override string ToSql(SqlBuilder b)
		{
			string sql = _columnName + "(" + SqlStatement.JoinSql(_parameters, b) + ")";
			if (_over != null)
			{
				sql += " " + _over.ToSql(b);
			}
			return WithAlias(sql, b);
		}
	}

	/// <summary>
	/// A selected arithmetic or concatenation, e.g. a + b AS total.
	/// </summary>
	public partial class SqlOperationColumn : SqlColumn
	{
		private SqlOperationExpression _expr;

		public SqlOperationColumn(string alias, SqlOperationExpression expr) : base(null, alias, alias, null)
		{
			_expr = expr;
		}

		public override SqlExpression GetExpr()
		{
			return _expr;
		}

		public override bool IsEvaluatable()
		{
			return _expr.IsEvaluatable();
		}

		public override SqlValue Evaluate()
		{
			return _expr.Evaluate();
		}

		public override object Clone()
		{
			SqlOperationColumn copy = (SqlOperationColumn) base.Clone();
			copy._expr = (SqlOperationExpression) _expr.Clone();
			return copy;
		}

		internal override string ToSql(SqlBuilder b)
		{
			return WithAlias(_expr.ToSql(b), b);
		}
	}

	/// <summary>
	/// A selected literal or parameter, e.g. 1 AS one.
	/// </summary>
	public class SqlConstantColumn : SqlColumn
	{
		private SqlValueExpression _expr;

		public SqlConstantColumn(SqlValueExpression expr) : this(null, expr)
		{
		}

		public SqlConstantColumn(string alias, SqlValueExpression expr) : base(null, alias ?? expr.ToSql(), alias, null)
		{
			_expr = expr;
		}

		public override SqlExpression GetExpr()
		{
			return _expr;
		}

		public override bool IsEvaluatable()
		{
			return _expr.IsEvaluatable();
		}

		public override SqlValue Evaluate()
		{
			return _expr.Evaluate();
		}

		public override object Clone()
		{
			SqlConstantColumn copy = (SqlConstantColumn) base.Clone();
			copy._expr = (SqlValueExpression) _expr.Clone();
			return copy;
		}

		internal override string ToSql(SqlBuilder b)
		{
			return WithAlias(_expr.ToSql(b), b);
		}
	}

	/// <summary>
	/// A selected scalar sub-query, e.g. (SELECT MAX(x) FROM t) AS m.
	/// </summary>
	public class SqlSubQueryColumn : SqlColumn
	{
		private SqlSubQueryExpression _expr;

		public SqlSubQueryColumn(string alias, SqlSubQueryExpression expr) : base(null, alias, alias, null)
		{
			_expr = expr;
		}

		public override SqlExpression GetExpr()
		{
			return _expr;
		}

		public override object Clone()
		{
			SqlSubQueryColumn copy = (SqlSubQueryColumn) base.Clone();
			copy._expr = (SqlSubQueryExpression) _expr.Clone();
			return copy;
		}

		internal override string ToSql(SqlBuilder b)
		{
			return WithAlias(_expr.ToSql(b), b);
		}
	}
}
