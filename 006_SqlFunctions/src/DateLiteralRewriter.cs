/*
 * Rewrites SQL condition trees so that a date-literal name, written as a formula column inside a
 * comparison, becomes comparisons against concrete DATETIME bounds. Visit(SqlConditionNode) passes
 * each SqlCriteria to RewriteDateCriteria. That method asks DateLiteralResolver.FindStrategy for a
 * handler on either operand and puts in the handler's StartOfRange or EndOfRange. Visit(SqlColumn)
 * separately renames scalar functions that carry an 'fn ' prefix. MySqlDbOptions settings switch
 * each rewrite on or off. SetConnection must run first, because the stored connection is the one
 * FindStrategy binds new handlers to.
 */
using EvdeFen.Sql;
using System;
using System.Runtime.CompilerServices;

// Statement modifier that intercepts date-literal formula columns in
// comparisons and rewrites them into plain comparisons using the computed
// date values.
namespace SqlFunctions
{
	internal class DateLiteralRewriter : SqlModifier
	{
		// Connection object, injected via SetConnection().
		protected internal CacheDataConnection Connection;

		/// <summary>
		/// Stores the connection passed to every FindStrategy call; Clone does not carry it over.
		/// </summary>
		public void SetConnection(CacheDataConnection c)
		{
			this.Connection = c;
		}

		// Visit column expressions: when scalar functions are allowed, strip
		// the "fn " prefix from scalar function columns and remap UCASE/LCASE
		// to UPPER/LOWER before delegating to the base visitor.
		protected override SqlColumn Visit(SqlColumn c)
		{
			// Scalar-function renaming is on unless the option is set false; when it is off,
			// columns go straight to the base visitor.
			bool config = MySqlDbOptions.Config.GetConfigAsBoolean(DbOptions.AllowScalarFunctions, true);
			if (config)
			{
				bool flag = c is SqlFormulaColumn && ((SqlFormulaColumn)c).IsScalarFunction();
				if (flag)
				{
					string columnName = c.GetColumnName();
					string text = "";
					// The prefix test is exact and case-sensitive. Other names leave text empty,
					// so the rebuild below is skipped.
					bool flag2 = columnName.StartsWith("fn ");
					if (flag2)
					{
						text = StringUtil.h(columnName, "fn ".Length, columnName.Length);
						// UCASE and LCASE are matched ignoring case and renamed; any other name in
						// text is kept as is.
						bool flag3 = Utilities.EqualsIgnoreCase("UCASE", text);
						if (flag3)
						{
							text = "UPPER";
						}
						else
						{
							bool flag4 = Utilities.EqualsIgnoreCase("LCASE", text);
							if (flag4)
							{
								text = "LOWER";
							}
						}
					}
					bool flag5 = !Utilities.IsNullOrEmpty(text);
					if (flag5)
					{
						// The replacement column keeps the original alias, parameters and over
						// clause, so only the function name changes.
						c = new SqlFormulaColumn(text, c.GetAlias(), ((SqlFormulaColumn)c).GetParameters(), ((SqlFormulaColumn)c).GetOverClause());
					}
				}
			}
			SqlColumn result = base.Visit(c);
			return result;
		}

		// Visit condition nodes: criteria whose operands involve date
		// literals are rewritten into equivalent range criteria.
		protected override SqlConditionNode Visit(SqlConditionNode c)
		{
			// Only leaf criteria are rewritten. The node passed on to the base visitor may now be
			// an AND of two criteria.
			bool flag = c is SqlCriteria;
			if (flag)
			{
				c = this.RewriteDateCriteria((SqlCriteria)c);
			}
			SqlConditionNode result = base.Visit(c);
			return result;
		}

		// Core rewrite logic: when date literals are allowed, a '<', '>' or '='
		// comparison involving a date literal is expanded into comparisons
		// against the literal's start and end bounds.
		protected internal virtual SqlConditionNode RewriteDateCriteria(SqlCriteria c)
		{
			// Date literals are off unless the option is set true; while they are off, every
			// criteria is returned untouched.
			bool flag = !MySqlDbOptions.Config.GetConfigAsBoolean(DbOptions.AllowDateLiterals, false);
			SqlConditionNode result;
			if (flag)
			{
				result = c;
			}
			else
			{
				ComparisonType @operator = c.GetOperator();
				SqlExpression left = c.GetLeft();
				SqlExpression right = c.GetRight();
				SqlValueExpression left2 = null;
				SqlValueExpression right2 = null;
				// flag2 and flag3 record whether the left or the right operand resolved to a date
				// literal; together they pick the replacement in each operator branch.
				bool flag2 = false;
				bool flag3 = false;
				SqlConditionNode sqlConditionNode = null;

				// Case: '<' operator
				bool flag4 = @operator == ComparisonType.SMALLER;
				// For '<', 'TODAY < col' becomes 'TODAY.end <= col', and 'col < TODAY' becomes
				// 'col < TODAY.start'. With two literals the result is 'left.end <= right.start'.
				if (flag4)
				{
					bool flag5 = left is SqlFormulaColumn;
					if (flag5)
					{
						// FindStrategy returns null for unknown names. It can throw when the
						// literal's parameter is not a single positive integer.
						DateLiteral literal = DateLiteralResolver.FindStrategy((SqlFormulaColumn)left, this.Connection);
						bool flag6 = literal != null;
						if (flag6)
						{
							left2 = literal.EndOfRange();
							flag2 = true;
						}
					}
					bool flag7 = right is SqlFormulaColumn;
					if (flag7)
					{
						DateLiteral literal = DateLiteralResolver.FindStrategy((SqlFormulaColumn)right, this.Connection);
						bool flag8 = literal != null;
						if (flag8)
						{
							right2 = literal.StartOfRange();
							flag3 = true;
						}
					}
					bool flag9 = flag2 && !flag3;
					if (flag9)
					{
						sqlConditionNode = new SqlCriteria(left2, ComparisonType.SMALLER_EQUAL, c.GetCustomOp(), right, c.GetEscape());
					}
					else
					{
						bool flag10 = !flag2 && flag3;
						if (flag10)
						{
							sqlConditionNode = new SqlCriteria(left, @operator, c.GetCustomOp(), right2, c.GetEscape());
						}
						else
						{
							bool flag11 = flag2 && flag3;
							if (flag11)
							{
								sqlConditionNode = new SqlCriteria(left2, ComparisonType.SMALLER_EQUAL, c.GetCustomOp(), right2, c.GetEscape());
							}
						}
					}
				}
				else
				{
					// Case: '>' operator
					bool flag12 = @operator == ComparisonType.BIGGER;
					// For '>' the bounds swap: 'TODAY > col' becomes 'TODAY.start > col', and 'col
					// > TODAY' becomes 'col >= TODAY.end'.
					if (flag12)
					{
						bool flag13 = left is SqlFormulaColumn;
						if (flag13)
						{
							DateLiteral literal = DateLiteralResolver.FindStrategy((SqlFormulaColumn)left, this.Connection);
							bool flag14 = literal != null;
							if (flag14)
							{
								left2 = literal.StartOfRange();
								flag2 = true;
							}
						}
						bool flag15 = right is SqlFormulaColumn;
						if (flag15)
						{
							DateLiteral literal = DateLiteralResolver.FindStrategy((SqlFormulaColumn)right, this.Connection);
							bool flag16 = literal != null;
							if (flag16)
							{
								right2 = literal.EndOfRange();
								flag3 = true;
							}
						}
						bool flag17 = flag2 && !flag3;
						if (flag17)
						{
							sqlConditionNode = new SqlCriteria(left2, @operator, c.GetCustomOp(), right, c.GetEscape());
						}
						else
						{
							bool flag18 = !flag2 && flag3;
							if (flag18)
							{
								sqlConditionNode = new SqlCriteria(left, ComparisonType.BIGGER_EQUAL, c.GetCustomOp(), right2, c.GetEscape());
							}
							else
							{
								bool flag19 = flag2 && flag3;
								if (flag19)
								{
									sqlConditionNode = new SqlCriteria(left2, ComparisonType.BIGGER_EQUAL, c.GetCustomOp(), right2, c.GetEscape());
								}
							}
						}
					}
					else
					{
						// Case: '=' operator
						bool flag20 = @operator == ComparisonType.EQUAL;
						// For '=' the side that resolves supplies both bounds in left2 and right2.
						// If both sides resolve, the right side's bounds overwrite the left's
						// before the exception below.
						if (flag20)
						{
							bool flag21 = left is SqlFormulaColumn;
							if (flag21)
							{
								DateLiteral literal = DateLiteralResolver.FindStrategy((SqlFormulaColumn)left, this.Connection);
								bool flag22 = literal != null;
								if (flag22)
								{
									left2 = literal.StartOfRange();
									right2 = literal.EndOfRange();
									flag2 = true;
								}
							}
							bool flag23 = right is SqlFormulaColumn;
							if (flag23)
							{
								DateLiteral literal = DateLiteralResolver.FindStrategy((SqlFormulaColumn)right, this.Connection);
								bool flag24 = literal != null;
								if (flag24)
								{
									left2 = literal.StartOfRange();
									right2 = literal.EndOfRange();
									flag3 = true;
								}
							}
							// Example: 'THIS_MONTH = col' with a reference day of 15 May gives
							// 'col >= 1 May 00:00 AND col < 1 June 00:00'.
							bool flag25 = flag2 && !flag3;
							if (flag25)
							{
								// Only the left side is a date literal:
								// (right >= start) AND (right < end)
								SqlCriteria left3 = new SqlCriteria(right, ComparisonType.BIGGER_EQUAL, c.GetCustomOp(), left2, c.GetEscape());
								SqlCriteria right3 = new SqlCriteria(right, ComparisonType.SMALLER, c.GetCustomOp(), right2, c.GetEscape());
								sqlConditionNode = new SqlCondition(left3, SqlLogicalOperator.And, right3);
							}
							else
							{
								bool flag26 = !flag2 && flag3;
								if (flag26)
								{
									// Only the right side is a date literal
									SqlCriteria left4 = new SqlCriteria(left, ComparisonType.BIGGER_EQUAL, c.GetCustomOp(), left2, c.GetEscape());
									SqlCriteria right4 = new SqlCriteria(left, ComparisonType.SMALLER, c.GetCustomOp(), right2, c.GetEscape());
									sqlConditionNode = new SqlCondition(left4, SqlLogicalOperator.And, right4);
								}
								else
								{
									bool flag27 = flag2 && flag3;
									if (flag27)
									{
										// An equality between two date literals is rejected, not
										// rewritten.
										throw new Exception(MessageCatalog.Format("Equals is not supported in date literals.", new object[0]));
									}
								}
							}
						}
					}
				}
				// Nothing is built for other operators such as '<=' or '<>', or when neither
				// operand is a known literal; in those cases the original criteria is returned.
				bool flag28 = sqlConditionNode != null;
				if (flag28)
				{
					result = sqlConditionNode;
				}
				else
				{
					result = c;
				}
			}
			return result;
		}

		// Clone this modifier: returns null for null input, otherwise a new
		// instance of the dynamically-typed modifier.
		public static DateLiteralRewriter Clone(DateLiteralRewriter c)
		{
			// Creates a new instance of the runtime type through its parameterless constructor. No
			// field is copied, so the clone needs its own SetConnection call.
			bool flag = c == null;
			DateLiteralRewriter result;
			if (flag)
			{
				result = null;
			}
			else
			{
				result = (DateLiteralRewriter)Activator.CreateInstance(c.GetType());
			}
			return result;
		}
	}
}
