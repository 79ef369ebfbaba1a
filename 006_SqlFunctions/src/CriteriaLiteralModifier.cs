/*
 * Rewrites literals in a parsed statement so that numbers written as strings follow the
 * connection's culture. In a comparison, a literal on the left is first rebuilt as a typed NUMBER,
 * BOOLEAN or STRING value. Then any literal paired with a plain column goes through
 * ConvertLiteral. In the select list, a column's own value expression is converted instead.
 * ConvertLiteral reads the target column's data type from the connection's statement column cache,
 * and ConvertNumber reparses invariant-culture text into the connection culture.
 */
namespace SqlFunctions
{
	using System;
	using System.Globalization;
	using EvdeFen.Sql;

	internal class CriteriaLiteralModifier : SqlModifier
	{
		private const int StringType = 16;
		private const int DecimalType = 7;
		private const int DoubleType = 8;

		private CacheDataConnection _connection;

		public CriteriaLiteralModifier(CacheDataConnection connection)
		{
			_connection = connection;
		}

		protected override SqlColumn Visit(SqlColumn node)
		{
			// Only select-list columns that carry a value expression are converted; ConvertLiteral
			// then returns the column, rebuilt or unchanged, rather than the literal.
			if (_clause == SqlModifier.CLAUSE_TYPE.COLUMNS && node is SqlGeneralColumn)
			{
				var column = (SqlGeneralColumn)node;
				if (column.GetValueExpr() != null)
				{
					return (SqlColumn)ConvertLiteral(column, null);
				}
			}
			return base.Visit(node);
		}

		protected override SqlConditionNode Visit(SqlConditionNode node)
		{
			if (node is SqlCriteria)
			{
				var crit = (SqlCriteria)node;
				var left = crit.GetLeft();
				var right = crit.GetRight();
				// A literal on the left is re-created from its evaluated value so its type follows
				// the runtime value: null stays null, numeric values become NUMBER, bool becomes
				// BOOLEAN, and anything else becomes STRING.
				if (ExpressionChecker.IsLiteral(left))
				{
					var literal = (SqlValueExpression)left;
					if (literal != null)
					{
						var value = literal.Evaluate();
						var original = value.GetOriginalValue();
						if (original == null)
						{
							left = new SqlValueExpression(SqlValue.GetNullValueInstance());
						}
						else if (SchemaHelper.IsNumeric(original))
						{
							left = new SqlValueExpression(SqlValueType.NUMBER, value.GetValueAsString((string)null));
						}
						else if (original is bool)
						{
							left = new SqlValueExpression(SqlValueType.BOOLEAN, value.GetValueAsString((string)null));
						}
						else
						{
							left = new SqlValueExpression(SqlValueType.STRING, value.GetValueAsString((string)null));
						}
					}
				}
				// Only a column compared with a literal is handled, with the column on either
				// side; column-to-column and literal-to-literal criteria keep their operands.
				if (left is SqlGeneralColumn && right is SqlValueExpression)
				{
					right = ConvertLiteral((SqlGeneralColumn)left, (SqlValueExpression)right);
				}
				else if (left is SqlValueExpression && right is SqlGeneralColumn)
				{
					left = ConvertLiteral((SqlGeneralColumn)right, (SqlValueExpression)left);
				}
				// A new criteria node is built only when an operand object changed, so untouched
				// criteria keep their identity.
				if (!ReferenceEquals(left, crit.GetLeft()) || !ReferenceEquals(right, crit.GetRight()))
				{
					return new SqlCriteria(left, crit.GetOperator(), crit.GetCustomOp(), right);
				}
			}
			return node;
		}

		private SqlExpression ConvertLiteral(SqlGeneralColumn column, SqlValueExpression literal)
		{
			var returnLiteral = true;
			if (literal == null)
			{
				if (column.GetValueExpr() is SqlValueExpression)
				{
					literal = (SqlValueExpression)column.GetValueExpr();
				}
				returnLiteral = false;
			}
			// Parameters are left alone, and NULL values need no conversion.
			if (literal != null && !literal.IsParameter())
			{
				var value = literal.Evaluate();
				if (value != null && value.GetValueType() != SqlValueType.NULL)
				{
					var original = value.GetOriginalValue();
					var culture = _connection.GetConnectionOptions().GetCulture();
					var invariant = CultureInfo.InvariantCulture;
					// Conversion is skipped when the connection culture equals the invariant
					// culture, since reparsing would give back the same text.
					if (original is string && IsNumber(value.GetValueType()) && !SameCulture(culture, invariant))
					{
						var table = _statement.GetResolvedTable(column.GetTable() == null ? null : column.GetTable().GetAlias());
						var columns = _connection.GetStatementColumns(_statement).Get(table.GetName().ToLower());
						var converted = ConvertNumber(columns, column.GetColumnName(), (string)original, invariant, culture);
						// ConvertNumber returns the same string instance when it did not convert,
						// so this reference check detects a rewrite.
						if ((object)converted != original)
						{
							literal = new SqlValueExpression((string)null, new SqlValue(value.GetValueType(), converted, culture));
							if (returnLiteral)
							{
								return literal;
							}
							// The rebuilt column keeps its table, name and alias; only the value
							// expression is replaced.
							if (column.HasAlias())
							{
								return new SqlGeneralColumn(column.GetTable(), column.GetColumnName(), column.GetAlias(), (SqlExpression)literal);
							}
							return new SqlGeneralColumn(column.GetTable(), column.GetColumnName(), (SqlExpression)literal);
						}
					}
				}
			}
			return returnLiteral ? (SqlExpression)literal : column;
		}

		private bool SameCulture(CultureInfo first, CultureInfo second)
		{
			// Two null cultures count as equal; a null first culture against a non-null second
			// does not.
			if (first == null)
			{
				return second == null;
			}
			return first.Equals(second);
		}

		private string ConvertNumber(ColumnInfoCollection columns, string columnName, string text, CultureInfo from, CultureInfo to)
		{
			// Empty text, or a missing or empty column list, leaves the text unchanged.
			if (text == null || text.Length == 0 || columns == null || columns.Count() <= 0)
			{
				return text;
			}
			var result = text;
			// A column absent from the list keeps the string type, which matches neither numeric
			// branch, so its text is returned as is.
			var dataType = StringType;
			if (columns.Contains(columnName))
			{
				try
				{
					dataType = columns.GetDataTypeOf(columnName);
				}
				catch (Exception)
				{
					return result;
				}
			}
			// Example: with a culture using a comma as its decimal separator, "1.5" parses with
			// the invariant format as 1.5 and is formatted back as "1,5". Parse failures are
			// swallowed and keep the original text.
			if (dataType == DoubleType)
			{
				try
				{
					var number = double.Parse(text, from.NumberFormat);
					result = FormatDouble(number, to);
				}
				catch (Exception)
				{
				}
			}
			else if (dataType == DecimalType)
			{
				try
				{
					var number = decimal.Parse(result, from.NumberFormat);
					result = FormatDecimal(number, to);
				}
				catch (Exception)
				{
				}
			}
			return result;
		}

		private static bool IsNumber(SqlValueType type)
		{
			return type == SqlValueType.NUMBER;
		}

		public static string FormatDouble(double value, CultureInfo culture)
		{
			// A null format string gives the general numeric format for the given culture.
			var text = value.ToString((string)null, culture);
			return text;
		}

		public static string FormatDecimal(decimal value, CultureInfo culture)
		{
			var text = value.ToString((string)null, culture);
			return text;
		}
	}
}
