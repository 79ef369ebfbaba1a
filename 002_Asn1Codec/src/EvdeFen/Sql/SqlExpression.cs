using System;
using System.Globalization;
using System.Text;

namespace EvdeFen.Sql
{
	/// <summary>
	/// A node of a parsed statement that stands for a value: a literal or parameter, a column, a
	/// function, an operation, a sub-query or a condition.
	/// </summary>
	public abstract class SqlExpression : ISqlElement, ISqlCloneable
	{
		/// <summary>
		/// SQL text of nodes that keep it as written.
		/// </summary>
		protected string Text { get; set; }

		/// <summary>
		/// True where the node's value is known without a row: literals and operations on them.
		/// </summary>
		public virtual bool IsEvaluatable()
		{
			return false;
		}

		public virtual SqlValue Evaluate()
		{
			throw new InvalidOperationException("The expression " + ToSql() + " has no value without a row.");
		}

		/// <summary>
		/// The node as SQL text, names and parameters written the standard way (SqlBuilder writes
		/// them for a database).
		/// </summary>
		public virtual string ToSql()
		{
			return ToSql(SqlBuilder.Standard);
		}

		internal virtual string ToSql(SqlBuilder b)
		{
			return Text;
		}

		public virtual object Clone()
		{
			return MemberwiseClone();
		}

		public override string ToString()
		{
			return ToSql();
		}

		internal static string Quote(string text)
		{
			return "'" + text.Replace("'", "''") + "'";
		}
	}

	/// <summary>
	/// A literal, or a parameter (@name, :name or ?) whose value is bound later.
	/// </summary>
	public class SqlValueExpression : SqlExpression
	{
		private readonly string _parameterName;
		private SqlValue _value;

		public SqlValueExpression(string parameterName) : this(parameterName, (SqlValue) null)
		{
		}

		public SqlValueExpression(SqlValue value) : this((string) null, value)
		{
		}

		public SqlValueExpression(SqlValueType type, string value) : this((string) null, new SqlValue(type, value))
		{
		}

		public SqlValueExpression(string parameterName, SqlValue value)
		{
			_parameterName = parameterName;
			_value = value ?? (parameterName == null ? SqlValue.GetNullValueInstance() : null);
		}

		public bool IsParameter()
		{
			return _parameterName != null;
		}

		public string GetParameterName()
		{
			return _parameterName;
		}

		public object GetParameterValue()
		{
			return _value == null ? null : _value.GetOriginalValue();
		}

		public string GetParameterValueAsString()
		{
			return _value == null ? null : _value.GetValueAsString(null);
		}

		public int GetParameterDataType()
		{
			return _value == null ? SqlValue.DATA_TYPE_VARCHAR : _value.GetDataType();
		}

		/// <summary>
		/// The parameter as the database the options are for writes it; a literal as SQL text.
		/// </summary>
		public string GetValueAsNamedParameter(RebuildOptions options)
		{
			return _parameterName == null ? ToSql() : options.FormatParameter(_parameterName);
		}

		/// <summary>
		/// Binds a value to a parameter (or replaces a literal's value).
		/// </summary>
		public void UpdateValue(SqlValue value)
		{
			_value = value;
		}

		public override bool IsEvaluatable()
		{
			return _value != null;
		}

		public override SqlValue Evaluate()
		{
			if (_value == null)
			{
				throw new InvalidOperationException("The parameter " + _parameterName + " has no value.");
			}
			return _value;
		}

		internal override string ToSql(SqlBuilder b)
		{
			if (_parameterName != null && (_value == null || !b.ResolvesParameterValues()))
			{
				return b.Parameter(_parameterName);
			}
			switch (_value.GetValueType())
			{
				case SqlValueType.NULL:
					return "NULL";
				case SqlValueType.STRING:
				case SqlValueType.DATE:
				case SqlValueType.TIME:
				case SqlValueType.TIMESTAMP:
				case SqlValueType.DATETIME:
					return Quote(_value.GetValueAsString(""));
				default:
					return _value.GetValueAsString("");
			}
		}
	}

	public enum SqlOperationType
	{
		PLUS,
		MINUS,
		MULTIPLY,
		DIVIDE,
		MODULUS,
		CONCAT
	}

	/// <summary>
	/// A binary arithmetic or concatenation (||) operation.
	/// </summary>
	public class SqlOperationExpression : SqlExpression
	{
		private readonly SqlOperationType _operator;
		private SqlExpression _left;
		private SqlExpression _right;

		public SqlOperationExpression(SqlOperationType op, SqlExpression left, SqlExpression right)
		{
			_operator = op;
			_left = left;
			_right = right;
		}

		public SqlOperationType GetOperator()
		{
			return _operator;
		}

		public SqlExpression GetLeft()
		{
			return _left;
		}

		public SqlExpression GetRight()
		{
			return _right;
		}

		public string GetOperatorAsString()
		{
			switch (_operator)
			{
				case SqlOperationType.PLUS:
					return "+";
				case SqlOperationType.MINUS:
					return "-";
				case SqlOperationType.MULTIPLY:
					return "*";
				case SqlOperationType.DIVIDE:
					return "/";
				case SqlOperationType.MODULUS:
					return "%";
				default:
					return "||";
			}
		}

		public override bool IsEvaluatable()
		{
			return _left.IsEvaluatable() && _right.IsEvaluatable();
		}

		/// <summary>
		/// NULL on either side gives NULL. A string operand of + concatenates, as || does; the
		/// other operators need numbers.
		/// </summary>
		public override SqlValue Evaluate()
		{
			SqlValue left = _left.Evaluate();
			SqlValue right = _right.Evaluate();
			if (left.GetValueType() == SqlValueType.NULL || right.GetValueType() == SqlValueType.NULL)
			{
				return SqlValue.GetNullValueInstance();
			}
			bool numbers = left.GetValueType() == SqlValueType.NUMBER && right.GetValueType() == SqlValueType.NUMBER;
			if (_operator == SqlOperationType.CONCAT || (_operator == SqlOperationType.PLUS && !numbers))
			{
				return new SqlValue(SqlValueType.STRING, left.GetValueAsString("") + right.GetValueAsString(""));
			}
			double a = left.GetValueAsDouble(double.NaN);
			double b = right.GetValueAsDouble(double.NaN);
			if (double.IsNaN(a) || double.IsNaN(b))
			{
				throw new InvalidOperationException("The operator " + GetOperatorAsString() + " needs numbers: " + ToSql());
			}
			double result;
			switch (_operator)
			{
				case SqlOperationType.PLUS:
					result = a + b;
					break;
				case SqlOperationType.MINUS:
					result = a - b;
					break;
				case SqlOperationType.MULTIPLY:
					result = a * b;
					break;
				case SqlOperationType.DIVIDE:
					if (b == 0)
					{
						throw new DivideByZeroException("Division by zero: " + ToSql());
					}
					result = a / b;
					break;
				default:
					if (b == 0)
					{
						throw new DivideByZeroException("Division by zero: " + ToSql());
					}
					result = a % b;
					break;
			}
			return new SqlValue(SqlValueType.NUMBER, result.ToString("R", CultureInfo.InvariantCulture));
		}

		public override object Clone()
		{
			return new SqlOperationExpression(_operator, (SqlExpression) _left.Clone(), (SqlExpression) _right.Clone());
		}

		internal override string ToSql(SqlBuilder b)
		{
			return "(" + _left.ToSql(b) + " " + GetOperatorAsString() + " " + _right.ToSql(b) + ")";
		}
	}

	/// <summary>
	/// A parenthesized list of expressions, as the right side of IN.
	/// </summary>
	public partial class SqlExpressionList : SqlExpression
	{
		private readonly SqlExpression[] _items;

		public SqlExpressionList(SqlExpression[] items)
		{
			_items = items;
		}

		public SqlExpressionList(SqlCollection<SqlExpression> items)
		{
			_items = new SqlExpression[items.Size()];
			for (int i = 0; i < _items.Length; i++)
			{
				_items[i] = items.Get(i);
			}
		}

		public SqlExpression[] GetExprList()
		{
			return _items;
		}

		public override object Clone()
		{
			SqlExpression[] copy = new SqlExpression[_items.Length];
			for (int i = 0; i < copy.Length; i++)
			{
				copy[i] = (SqlExpression) _items[i].Clone();
			}
			return new SqlExpressionList(copy);
		}

		internal override string ToSql(SqlBuilder b)
		{
			StringBuilder sql = new StringBuilder("(");
			for (int i = 0; i < _items.Length; i++)
			{
				if (i > 0)
				{
					sql.Append(", ");
				}
				sql.Append(_items[i].ToSql(b));
			}
			return sql.Append(")").ToString();
		}
	}

	public class SqlSubQueryExpression : SqlExpression
	{
		private readonly SqlQueryStatement _query;

		public SqlSubQueryExpression(SqlQueryStatement query)
		{
			_query = query;
		}

		public SqlQueryStatement GetQuery()
		{
			return _query;
		}

		public override object Clone()
		{
			return new SqlSubQueryExpression((SqlQueryStatement) _query.Clone());
		}

		internal override string ToSql(SqlBuilder b)
		{
			return "(" + _query.ToSql(b) + ")";
		}
	}
}
