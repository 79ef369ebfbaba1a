using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace EvdeFen.Sql
{
	public enum ComparisonType
	{
		EQUAL,
		NOT_EQUAL,
		BIGGER,
		BIGGER_EQUAL,
		SMALLER,
		SMALLER_EQUAL,
		IS,
		IS_NOT,
		LIKE,
		IN,
		NOT_IN,
		CONTAINS,
		FALSE,
		CUSTOM
	}

	public enum SqlLogicalOperator
	{
		And,
		Or
	}

	/// <summary>
	/// A node of a WHERE, HAVING or ON clause.
	/// </summary>
	public abstract class SqlConditionNode : SqlExpression
	{
	}

	/// <summary>
	/// Two conditions joined by AND or OR.
	/// </summary>
	public class SqlCondition : SqlConditionNode
	{
		private SqlExpression _left;
		private readonly SqlLogicalOperator _op;
		private SqlExpression _right;

		public SqlCondition(SqlExpression left, SqlLogicalOperator op, SqlExpression right)
		{
			_left = left;
			_op = op;
			_right = right;
		}

		public SqlExpression GetLeft()
		{
			return _left;
		}

		public SqlExpression GetRight()
		{
			return _right;
		}

		public SqlLogicalOperator GetLogicOp()
		{
			return _op;
		}

		public override bool IsEvaluatable()
		{
			return _left.IsEvaluatable() && _right.IsEvaluatable();
		}

		public override SqlValue Evaluate()
		{
			bool left = _left.Evaluate().GetValueAsBool(false);
			bool right = _right.Evaluate().GetValueAsBool(false);
			bool result = _op == SqlLogicalOperator.And ? left && right : left || right;
			return new SqlValue(SqlValueType.BOOLEAN, result ? "true" : "false");
		}

		public override object Clone()
		{
			return new SqlCondition((SqlExpression) _left.Clone(), _op, (SqlExpression) _right.Clone());
		}

		internal override string ToSql(SqlBuilder b)
		{
			return "(" + _left.ToSql(b) + (_op == SqlLogicalOperator.And ? " AND " : " OR ") + _right.ToSql(b) + ")";
		}
	}

	public class SqlConditionNot : SqlConditionNode
	{
		private SqlExpression _condition;

		public SqlConditionNot(SqlExpression condition)
		{
			_condition = condition;
		}

		public SqlExpression GetCondition()
		{
			return _condition;
		}

		public override bool IsEvaluatable()
		{
			return _condition.IsEvaluatable();
		}

		public override SqlValue Evaluate()
		{
			return new SqlValue(SqlValueType.BOOLEAN, _condition.Evaluate().GetValueAsBool(false) ? "false" : "true");
		}

		public override object Clone()
		{
			return new SqlConditionNot((SqlExpression) _condition.Clone());
		}

		internal override string ToSql(SqlBuilder b)
		{
			return "NOT " + _condition.ToSql(b);
		}
	}

	/// <summary>
	/// A comparison: left op right. Operators with no ComparisonType of their own (NOT LIKE,
	/// BETWEEN's parts aside) are CUSTOM and keep their text in the custom operator.
	/// </summary>
	public class SqlCriteria : SqlConditionNode
	{
		private SqlExpression _left;
		private readonly ComparisonType _op;
		private readonly string _customOp;
		private SqlExpression _right;
		private readonly SqlExpression _escape;

		public SqlCriteria(SqlExpression left, ComparisonType op, SqlExpression right) : this(left, op, null, right, null)
		{
		}

		public SqlCriteria(SqlExpression left, string customOp, SqlExpression right) : this(left, ComparisonType.CUSTOM, customOp, right, null)
		{
		}

		public SqlCriteria(SqlExpression left, ComparisonType op, string customOp, SqlExpression right) : this(left, op, customOp, right, null)
		{
		}

		public SqlCriteria(SqlExpression left, ComparisonType op, string customOp, SqlExpression right, SqlExpression escape)
		{
			_left = left;
			_op = op;
			_customOp = customOp;
			_right = right;
			_escape = escape;
		}

		public SqlExpression GetLeft()
		{
			return _left;
		}

		public SqlExpression GetRight()
		{
			return _right;
		}

		public ComparisonType GetOperator()
		{
			return _op;
		}

		public string GetCustomOp()
		{
			return _customOp;
		}

		/// <summary>
		/// The ESCAPE character of LIKE, a literal; null where none is given.
		/// </summary>
		public SqlExpression GetEscape()
		{
			return _escape;
		}

		public bool IsLeftParameter()
		{
			SqlValueExpression value = _left as SqlValueExpression;
			return value != null && value.IsParameter();
		}

		public bool IsRightParameter()
		{
			SqlValueExpression value = _right as SqlValueExpression;
			return value != null && value.IsParameter();
		}

		/// <summary>
		/// The left column's name, or the left side's SQL where it is no column.
		/// </summary>
		public string GetResolvedLeftName()
		{
			SqlColumn column = _left as SqlColumn;
			return column != null ? column.GetColumnName() : (_left == null ? null : _left.ToSql());
		}

		public string GetOperatorAsString()
		{
			switch (_op)
			{
				case ComparisonType.EQUAL:
					return "=";
				case ComparisonType.NOT_EQUAL:
					return "<>";
				case ComparisonType.BIGGER:
					return ">";
				case ComparisonType.BIGGER_EQUAL:
					return ">=";
				case ComparisonType.SMALLER:
					return "<";
				case ComparisonType.SMALLER_EQUAL:
					return "<=";
				case ComparisonType.IS:
					return "IS";
				case ComparisonType.IS_NOT:
					return "IS NOT";
				case ComparisonType.LIKE:
					return "LIKE";
				case ComparisonType.IN:
					return "IN";
				case ComparisonType.NOT_IN:
					return "NOT IN";
				case ComparisonType.CONTAINS:
					return "CONTAINS";
				case ComparisonType.FALSE:
					return "FALSE";
				default:
					return _customOp;
			}
		}

		public override bool IsEvaluatable()
		{
			if (_op == ComparisonType.CUSTOM || _op == ComparisonType.CONTAINS || _left == null || !_left.IsEvaluatable())
			{
				return false;
			}
			SqlExpressionList list = _right as SqlExpressionList;
			if (list != null)
			{
				foreach (SqlExpression item in list.GetExprList())
				{
					if (!item.IsEvaluatable())
					{
						return false;
					}
				}
				return true;
			}
			return _right != null && _right.IsEvaluatable();
		}

		/// <summary>
		/// SQL's rules: a comparison with NULL is false except for IS / IS NOT; numbers compare
		/// as numbers, the rest as text.
		/// </summary>
		public override SqlValue Evaluate()
		{
			return new SqlValue(SqlValueType.BOOLEAN, Compare() ? "true" : "false");
		}

		private bool Compare()
		{
			SqlValue left = _left.Evaluate();
			if (_op == ComparisonType.IN || _op == ComparisonType.NOT_IN)
			{
				bool found = false;
				SqlExpressionList list = _right as SqlExpressionList;
				SqlExpression[] items = list != null ? list.GetExprList() : new[] { _right };
				foreach (SqlExpression item in items)
				{
					if (CompareValues(left, item.Evaluate()) == 0)
					{
						found = true;
						break;
					}
				}
				return left.GetValueType() != SqlValueType.NULL && (_op == ComparisonType.IN ? found : !found);
			}
			SqlValue right = _right.Evaluate();
			bool leftNull = left.GetValueType() == SqlValueType.NULL;
			bool rightNull = right.GetValueType() == SqlValueType.NULL;
			if (_op == ComparisonType.IS)
			{
				return rightNull ? leftNull : CompareValues(left, right) == 0;
			}
			if (_op == ComparisonType.IS_NOT)
			{
				return rightNull ? !leftNull : CompareValues(left, right) != 0;
			}
			if (_op == ComparisonType.FALSE || leftNull || rightNull)
			{
				return false;
			}
			switch (_op)
			{
				case ComparisonType.EQUAL:
					return CompareValues(left, right) == 0;
				case ComparisonType.NOT_EQUAL:
					return CompareValues(left, right) != 0;
				case ComparisonType.BIGGER:
					return CompareValues(left, right) > 0;
				case ComparisonType.BIGGER_EQUAL:
					return CompareValues(left, right) >= 0;
				case ComparisonType.SMALLER:
					return CompareValues(left, right) < 0;
				case ComparisonType.SMALLER_EQUAL:
					return CompareValues(left, right) <= 0;
				case ComparisonType.LIKE:
					return Like(left.GetValueAsString(""), right.GetValueAsString(""), _escape == null ? null : _escape.Evaluate().GetValueAsString(null));
				default:
					throw new InvalidOperationException("The operator " + GetOperatorAsString() + " can't be evaluated here.");
			}
		}

		private static int CompareValues(SqlValue left, SqlValue right)
		{
			if (left.GetValueType() == SqlValueType.NULL || right.GetValueType() == SqlValueType.NULL)
			{
				return left.GetValueType() == right.GetValueType() ? 0 : (left.GetValueType() == SqlValueType.NULL ? -1 : 1);
			}
			if (left.GetValueType() == SqlValueType.NUMBER || right.GetValueType() == SqlValueType.NUMBER)
			{
				double a = left.GetValueAsDouble(double.NaN);
				double b = right.GetValueAsDouble(double.NaN);
				if (!double.IsNaN(a) && !double.IsNaN(b))
				{
					return a.CompareTo(b);
				}
			}
			if (left.GetValueType() == SqlValueType.BOOLEAN || right.GetValueType() == SqlValueType.BOOLEAN)
			{
				return left.GetValueAsBool(false).CompareTo(right.GetValueAsBool(false));
			}
			return string.CompareOrdinal(left.GetValueAsString(""), right.GetValueAsString(""));
		}

		/// <summary>
		/// LIKE with % and _; a character after the escape character stands for itself.
		/// </summary>
		internal static bool Like(string text, string pattern, string escape)
		{
			System.Text.StringBuilder regex = new System.Text.StringBuilder("^");
			char escapeChar = string.IsNullOrEmpty(escape) ? '\0' : escape[0];
			for (int i = 0; i < pattern.Length; i++)
			{
				char c = pattern[i];
				if (escapeChar != '\0' && c == escapeChar && i + 1 < pattern.Length)
				{
					regex.Append(Regex.Escape(pattern[++i].ToString()));
				}
				else if (c == '%')
				{
					regex.Append(".*");
				}
				else if (c == '_')
				{
					regex.Append('.');
				}
				else
				{
					regex.Append(Regex.Escape(c.ToString()));
				}
			}
			return Regex.IsMatch(text, regex.Append('$').ToString(), RegexOptions.Singleline | RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
		}

		public override object Clone()
		{
			return new SqlCriteria(_left == null ? null : (SqlExpression) _left.Clone(), _op, _customOp, _right == null ? null : (SqlExpression) _right.Clone(), _escape == null ? null : (SqlExpression) _escape.Clone());
		}

		internal override string ToSql(SqlBuilder b)
		{
			string sql = _left.ToSql(b) + " " + GetOperatorAsString();
			if (_right != null)
			{
				sql += " " + _right.ToSql(b);
			}
			if (_escape != null)
			{
				sql += " ESCAPE " + _escape.ToSql(b);
			}
			return sql;
		}
	}

	/// <summary>
	/// EXISTS (sub-query).
	/// </summary>
	public partial class SqlConditionExists : SqlConditionNode
	{
		private readonly SqlQueryStatement _query;

		public SqlConditionExists(SqlQueryStatement query)
		{
			_query = query;
		}

		public SqlQueryStatement GetSubQuery()
		{
			return _query;
		}

		public override object Clone()
		{
			return new SqlConditionExists((SqlQueryStatement) _query.Clone());
		}

		internal override string ToSql(SqlBuilder b)
		{
			return "EXISTS (" + _query.ToSql(b) + ")";
		}
	}

	/// <summary>
	/// left IN (sub-query), or left op ANY/ALL (sub-query).
	/// </summary>
	public class SqlConditionInSelect : SqlConditionNode
	{
		private readonly SqlExpression _left;
		private readonly SqlQueryStatement _rightQuery;
		private readonly bool _all;
		private readonly ComparisonType _op;

		public SqlConditionInSelect(SqlExpression left, SqlQueryStatement rightQuery, bool all, ComparisonType op)
		{
			_left = left;
			_rightQuery = rightQuery;
			_all = all;
			_op = op;
		}

		public SqlExpression GetLeft()
		{
			return _left;
		}

		public SqlQueryStatement GetRightQuery()
		{
			return _rightQuery;
		}

		public SqlQueryStatement GetRight()
		{
			return _rightQuery;
		}

		public bool IsAll()
		{
			return _all;
		}

		public ComparisonType GetOperator()
		{
			return _op;
		}

		public override object Clone()
		{
			return new SqlConditionInSelect((SqlExpression) _left.Clone(), (SqlQueryStatement) _rightQuery.Clone(), _all, _op);
		}

		internal override string ToSql(SqlBuilder b)
		{
			string op;
			switch (_op)
			{
				case ComparisonType.IN:
					return _left.ToSql(b) + " IN (" + _rightQuery.ToSql(b) + ")";
				case ComparisonType.NOT_IN:
					return _left.ToSql(b) + " NOT IN (" + _rightQuery.ToSql(b) + ")";
				default:
					op = new SqlCriteria(_left, _op, null).GetOperatorAsString();
					break;
			}
			return _left.ToSql(b) + " " + op + (_all ? " ALL (" : " ANY (") + _rightQuery.ToSql(b) + ")";
		}
	}
}
