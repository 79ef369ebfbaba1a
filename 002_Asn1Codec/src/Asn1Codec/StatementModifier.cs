using System;
using System.Globalization;
using EvdeFen.Sql;

namespace Asn1Codec
{
	/// <summary>
	/// Rewrites numeric literals written in invariant form into the connection's culture, using the
	/// column types to decide how to read them. Runs before selects and DML statements.
	/// </summary>
	internal class StatementModifier : SqlModifier
	{
		private const int DecimalType = 7;
		private const int DoubleType = 8;
		private const int StringType = 16;

		private ApiServerConnectionBase connection;

		public StatementModifier(ApiServerConnectionBase connection)
		{
			this.connection = connection;
		}

		/// <summary>
		/// In the column list only columns that carry a value (insert or update assignments) are
		/// rewritten.
		/// </summary>
		protected override SqlColumn Visit(SqlColumn column)
		{
			if (_clause == CLAUSE_TYPE.COLUMNS && column is SqlGeneralColumn && column.GetValueExpr() != null)
			{
				return (SqlColumn)ConvertLiteral((SqlGeneralColumn)column, null);
			}
			return base.Visit(column);
		}

		protected override SqlConditionNode Visit(SqlConditionNode node)
		{
			SqlCriteria criteria = node as SqlCriteria;
			if (criteria == null)
			{
				return node;
			}
			SqlExpression left = criteria.GetLeft();
			SqlExpression right = criteria.GetRight();
			// A literal on the left is rebuilt as a typed literal, so the column/literal pairing
			// below sees a plain value. A parsed number keeps its text as its value, so its type
			// tells it from a string.
			if (SqlFunctions.ExpressionChecker.IsLiteral(left))
			{
				SqlValue value = ((SqlValueExpression)left).Evaluate();
				object original = value.GetOriginalValue();
				if (original == null)
				{
					left = new SqlValueExpression(SqlValue.GetNullValueInstance());
				}
				else if (SqlFunctions.SchemaHelper.IsNumeric(original) || value.GetValueType() == SqlValueType.NUMBER)
				{
					left = new SqlValueExpression(SqlValueType.NUMBER, value.GetValueAsString((string)null));
				}
				else if (original is bool || value.GetValueType() == SqlValueType.BOOLEAN)
				{
					left = new SqlValueExpression(SqlValueType.BOOLEAN, value.GetValueAsString((string)null));
				}
				else
				{
					left = new SqlValueExpression(SqlValueType.STRING, value.GetValueAsString((string)null));
				}
			}
			// The literal may stand on either side; the column on the other side gives the type.
			if (left is SqlGeneralColumn && right is SqlValueExpression)
			{
				right = ConvertLiteral((SqlGeneralColumn)left, (SqlValueExpression)right);
			}
			else if (left is SqlValueExpression && right is SqlGeneralColumn)
			{
				left = ConvertLiteral((SqlGeneralColumn)right, (SqlValueExpression)left);
			}
			if (!ReferenceEquals(left, criteria.GetLeft()) || !ReferenceEquals(right, criteria.GetRight()))
			{
				return new SqlCriteria(left, criteria.GetOperator(), criteria.GetCustomOp(), right);
			}
			return node;
		}

		/// <summary>
		/// With no literal given, the column's own value is converted and a column is returned;
		/// otherwise the converted literal is returned.
		/// </summary>
		private SqlExpression ConvertLiteral(SqlGeneralColumn column, SqlValueExpression literal)
		{
			bool returnLiteral = true;
			if (literal == null)
			{
				literal = column.GetValueExpr() as SqlValueExpression;
				returnLiteral = false;
			}
			if (literal != null && !literal.IsParameter())
			{
				SqlValue value = literal.Evaluate();
				if (value != null && value.GetValueType() != SqlValueType.NULL)
				{
					object original = value.GetOriginalValue();
					CultureInfo culture = connection.GetSettings().GetCulture();
					// Only numbers held as text are rewritten, and only when the connection's
					// culture is not the invariant one.
					if (original is string && value.GetValueType() == SqlValueType.NUMBER && !SameCulture(culture, CultureInfo.InvariantCulture))
					{
						SqlTable table = _statement.GetResolvedTable(column.GetTable() == null ? null : column.GetTable().GetAlias());
						ColumnInfoCollection columns = connection.CollectStatementColumns(_statement).Get2(table.GetName().ToLower());
						string converted = ConvertNumber(columns, column.GetColumnName(), (string)original, CultureInfo.InvariantCulture, culture);
						// ConvertNumber gives back the same instance when it changes nothing.
						if (!ReferenceEquals(converted, original))
						{
							literal = new SqlValueExpression((string)null, new SqlValue(value.GetValueType(), converted, culture));
							if (returnLiteral)
							{
								return literal;
							}
							if (column.HasAlias())
							{
								return new SqlGeneralColumn(column.GetTable(), column.GetColumnName(), column.GetAlias(), literal);
							}
							return new SqlGeneralColumn(column.GetTable(), column.GetColumnName(), literal);
						}
					}
				}
			}
			return returnLiteral ? (SqlExpression)literal : column;
		}

		private static bool SameCulture(CultureInfo first, CultureInfo second)
		{
			return first == null ? second == null : first.Equals(second);
		}

		/// <summary>
		/// Reads the text in one culture and writes it in the other, for double and decimal
		/// columns; text that does not parse, an unknown column or no metadata keep the text.
		/// </summary>
		private static string ConvertNumber(ColumnInfoCollection columns, string columnName, string text, CultureInfo from, CultureInfo to)
		{
			if (text == null || text.Length == 0 || columns == null || columns.Count() <= 0)
			{
				return text;
			}
			int dataType = StringType;
			if (columns.ContainsKey(columnName))
			{
				try
				{
					dataType = columns.DataTypeByName(columnName);
				}
				catch (Exception)
				{
					return text;
				}
			}
			try
			{
				if (dataType == DoubleType)
				{
					return double.Parse(text, from.NumberFormat).ToString((string)null, to);
				}
				if (dataType == DecimalType)
				{
					return decimal.Parse(text, from.NumberFormat).ToString((string)null, to);
				}
			}
			catch (Exception)
			{
			}
			return text;
		}
	}
}
