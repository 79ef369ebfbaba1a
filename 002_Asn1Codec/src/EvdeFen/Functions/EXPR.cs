/*
 * Evaluates a small arithmetic or string expression for a query. With three parameters, the first
 * is taken as an operator symbol and mapped by GetOperationType to a SqlOperationType. That
 * operation is then applied through SqlOperationExpression to the other two parameters, each
 * wrapped as a string SqlValue. With any other count only the first parameter is used: numeric
 * text and non-string values come back unchanged, and other text is parsed and evaluated as an
 * expression, with a parse error turned into a function exception that shows where it failed.
 */
using System;
using EvdeFen.Sql;

namespace EvdeFen.Functions
{
	/// <summary>
	/// The <see cref="EXPR"/> function executes a mathematical operation on the parameters.
	/// <para>Usage</para>
	/// <code>
	/// » EXPR (parameter [, operation] [, parameter])
	/// </code>
	/// </summary>
	public partial class EXPR: DbFunction
	{
		public EXPR() : 
				base(@"EXPR", -99, 1, 3)
		{
		}

		/// <summary>
		/// Always reports true, whatever the parameter count.
		/// </summary>
		public override bool IsPredictableReturnDataType()
		{
			bool result = true;
			return result;
		}

		/// <summary>
		/// Returns the EvdeFen.Sql.SqlOperationType represented by the provided operation string.
		/// </summary>
		public static SqlOperationType GetOperationType(string op)
		{
			SqlOperationType type;        
			// Operators are tested in a fixed order and the first match decides; a string that
			// matches none of the six throws, so callers never get a default operation type.
			if (MelmeTro.unauth_rst.StringsEqual<string, string>(op, "||", 124, 1))
			{
				type = SqlOperationType.CONCAT;
			}
			else if (MelmeTro.unauth_rst.StringsEqual<string, string>(op, "+", 708, 697))
			{
				type = SqlOperationType.PLUS;
			}
			else if (MelmeTro.unauth_rst.StringsEqual<string, string>(op, "-", 585, 564))
			{
				type = SqlOperationType.MINUS;
			}
			else if (MelmeTro.unauth_rst.StringsEqual<string, string>(op, "*", 955, 966))
			{
				type = SqlOperationType.MULTIPLY;
			}
			else if (MelmeTro.unauth_rst.StringsEqual<string, string>(op, "/", 580, 569))
			{
				type = SqlOperationType.DIVIDE;
			}
			else if (MelmeTro.unauth_rst.StringsEqual<string, string>(op, @"%", 368, 269))
			{
				type = SqlOperationType.MODULUS;
			}
			else
			{
				throw FunctionExceptions.Exception("Function", FunctionExceptions.LocalizedMessage("Invalid expression syntax {0}.", new object []{op}));
			}
			return type;
		}
		
		public override object Evaluate(object[] parameters)
		{
			CheckParameters(parameters);

			object result;
			if (parameters.Length == 3)
			{
				// The operator comes from the first parameter, ahead of the two operands; a null
				// operator becomes String.Empty and is then looked up like any other text.
				string operator_ = parameters[0] != null ? Asn1Codec.ColumnVisitor.ConcatToString<object, object>(parameters[0], "", 824, 884) : String.Empty;
				SqlOperationType type = EXPR.GetOperationType(operator_);

				SqlValue parameter1;
				// Both operands are passed on as text typed STRING, whatever their original type;
				// a null operand becomes a NULL-typed value, so SqlOperationExpression decides how
				// null combines.
				if (parameters[1] == null)
				{
					parameter1 = new SqlValue(SqlValueType.NULL, (string)null);
				}
				else
				{
					parameter1 = new SqlValue(SqlValueType.STRING, Asn1Codec.ColumnVisitor.ConcatToString<object, object>(parameters[1], "", 814, 866));
				}
				SqlValue parameter2;
				if (parameters[2] == null)
				{
					parameter2 = new SqlValue(SqlValueType.NULL, (string)null);
				}
				else
				{
					parameter2 = new SqlValue(SqlValueType.STRING, Asn1Codec.ColumnVisitor.ConcatToString<object, object>(parameters[2], "", 359, 299));
				}
				SqlOperationExpression exp = new SqlOperationExpression(type, new SqlValueExpression(parameter1), new SqlValueExpression(parameter2));
				
				SqlValue value = exp.Evaluate();
				
				// A NULL-typed result is mapped back to a plain null; otherwise the original value
				// is returned rather than the SqlValue wrapper.
				if (value.GetValueType() == SqlValueType.NULL)
				{
					result = null;
				}
				else
				{
					result = value.GetOriginalValue();
				}
			}
			else
			{
				// Reached for every parameter count other than three; any parameters after the
				// first are not read here.
				if (parameters[0] is string)
				{
					object obj = (string)parameters[0];
					// Numeric text is returned as the same string, not converted to a number, so
					// "42" comes back as "42".
					if (Asn1Codec.StringUtil.IsNumeric(obj as string))
					{
						result = obj as string;
					}
					else
					{
						
						try
						{
							// The parsed expression is evaluated with a null argument; exceptions
							// other than SqlFunctions.ExpressionException are not caught here and
							// reach the caller as thrown.
							Asn1Codec.Expression set = Asn1Codec.Expression.Parse(obj as string);
							result = set.Evaluate(null);
						}
						catch(SqlFunctions.ExpressionException ex)
						{
							// Stays empty when the error position is zero or less, so the thrown
							// message then carries no copy of the expression.
							object msg = "";
							// A positive error position is treated as a column. The message shows the
							// expression followed by a caret under that column. For example, position
							// 4 gives three spaces, then "^".
							if (ex.GetErrorPosition() > 0)
							{
								// The expression text is placed between two StringUtil.ebs
								// separators before the caret line is appended.
								msg = Asn1Codec.ParameterHandlerBase.ConcatStrings<string, string, string, string>(msg as string, Asn1Codec.StringUtil.ebs, obj as string, Asn1Codec.StringUtil.ebs, '\u03F4', 989);
								for (int i = 0; i < ex.GetErrorPosition() - 1; i++)
								{
									msg = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(msg as string, " ", 56, '\u0001');
								}
								msg = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(msg as string, "^", 94, 'g');
							}
							throw FunctionExceptions.Exception("Function", FunctionExceptions.LocalizedMessage("Invalid expression syntax {0}.", new object []{msg}));
						}                        
					}
				}
				else
				{
					// Non-string values such as numbers pass through untouched.
					result = parameters[0];
				}
			}

			return result;
		}
	}
}
