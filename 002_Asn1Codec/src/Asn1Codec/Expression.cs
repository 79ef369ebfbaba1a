/*
 * Parses an infix expression string into a tree of Expression nodes and turns its computed value
 * into text. BuildTokens reads tokens from Tokenizer3 and keeps leaf nodes on an operand stack and
 * integer operator codes on an operator stack. Each arriving operator first applies pending ones
 * of its own or a tighter group, and ApplyOperator folds the operands into UnaryExpression or
 * BinaryExpression nodes. The code of the last operator applied is stored on the root as
 * OperatorKind, which Evaluate uses to print comparison and logical results as "true" or "false".
 */
using System;
using System.Data.Common;

namespace Asn1Codec
{
	public abstract class Expression
	{
		/// <summary>
		/// Codes double as precedence: the tens digit is the group (lower binds tighter), each
		/// XxBase marks a group, and codes at or below PrecedenceLimit are parentheses rather than
		/// operators.
		/// </summary>
		public const int OpenParen = 1;
		public const int CloseParen = 2;
		public const int PrecedenceLimit = 10;
		public const int UnaryMinus = 11;
		public const int Not = 12;
		public const int BitwiseNot = 13;
		public const int PowerBase = 20;
		public const int Power = 21;
		public const int MulBase = 30;
		public const int Multiply = 31;
		public const int Divide = 32;
		public const int Modulo = 33;
		public const int IntegerDivide = 34;
		public const int AddBase = 40;
		public const int Add = 41;
		public const int Subtract = 42;
		public const int CompareBase = 50;
		public const int Less = 51;
		public const int LessOrEqual = 52;
		public const int GreaterOrEqual = 53;
		public const int Greater = 54;
		public const int EqualBase = 60;
		public const int Equal = 61;
		public const int NotEqual = 62;
		public const int RegexMatch = 63;
		public const int RegexNotMatch = 64;
		public const int BitwiseBase = 70;
		public const int BitwiseAnd = 71;
		public const int XorBase = 80;
		public const int BitwiseXor = 81;
		public const int OrBase = 90;
		public const int BitwiseOr = 91;
		public const int LogicalBase = 100;
		public const int LogicalAnd = 101;
		public const int LogicalOrBase = 110;
		public const int LogicalOr = 111;
		public const int MaxOperator = 120;
		/// <summary>
		/// Bottom marker of the operator stack; it exceeds every operator code, so both the
		/// precedence pops in the operator branch and the final drain stop on it.
		/// </summary>
		public const int SentinelValue = 0x186a0;
		internal int TokenKind;
		public const int NoToken = 0;
		public const int FirstToken = 1;
		/// <summary>
		/// Set only on the node BuildTokens returns, to the code of the last operator applied in
		/// the close-parenthesis or final loops; stays -1 if none ran there.
		/// </summary>
		internal int OperatorKind = -1;
		protected internal int Flags = 0;
		public const string ErrorMarker = "#Error!";
		/********************************************/
		/* Constructors                             */
		/********************************************/
		protected internal Expression(int precedence)
		{
			Flags = precedence;
		}
		/********************************************/
		/* Parse                                    */
		/********************************************/
		public static Expression Parse(string exprString)
		{
			return BuildTokens(exprString, 0);
		}
		public static Expression BuildTokens(string exprString, int position)
		{
			int lastOperator = -1;
			object rst = null;
			// When StringUtil.aR reports true for the input, null is returned instead of an
			// exception.
			if (StringUtil.aR(exprString) == true)
			{
				return rst as Expression;
			}
			// expr holds Expression operands; pstk holds boxed int operator codes, starting with
			// SentinelValue.
			ObjectStack3 expr = new ObjectStack3();
			ObjectStack3 pstk = new ObjectStack3();
			pstk.Push(SentinelValue);
			Tokenizer3 tokenizer = new Tokenizer3(exprString, position);
			// depth carries the previous operator code into ParseOperator, which needs it to tell
			// a binary '-' after ')' from a unary one.
			int depth = SentinelValue;
			int lastToken = -1;
			try
			{
				string curPart;
				while (StringUtil.aR(curPart = tokenizer.NextToken()) == false)
				{
					switch (tokenizer.State())
					{
						case 2:
							expr.Push(new ConstantNode(tokenizer.Position(), curPart, position));
							break;
						case 3:
							expr.Push(new ValueNode(tokenizer.Position(), curPart, position));
							break;
						case 1:
							depth = ParseOperator(curPart, lastToken, depth);
							if (depth > PrecedenceLimit)
							{
								// Pops pending operators of this tens group or tighter. For Add
								// (41) the limit is 50, so pending * and + apply first. The unary
								// operators (11-13) get limit 20, lowered to 10, so nothing is
								// popped before them; ** pops a pending ** and is left-associative.
								int minDepth = ((depth / PrecedenceLimit) + 1) * PrecedenceLimit;
								if (minDepth == PowerBase)
								{
									minDepth = PrecedenceLimit;
								}
								int d;
								for (d = PopInt(pstk); d < minDepth && d > PrecedenceLimit; d = PopInt(pstk))
								{
									ApplyOperator(expr, d, position);
								}
								// The code that ended the loop (a looser operator, an OpenParen or
								// the sentinel) goes back first, then the new operator on top.
								pstk.Push(d);
								pstk.Push(depth);
							}
							else if (depth == OpenParen)
							{
								// OpenParen is pushed as a barrier: being at or below
								// PrecedenceLimit, it stops the precedence pops in the branch
								// above.
								pstk.Push(depth);
							}
							else if (depth == CloseParen)
							{
								// Applies everything back to the nearest code at or below
								// PrecedenceLimit, normally the matching OpenParen, which is
								// popped and dropped; CloseParen itself is never pushed.
								int d;
								for (d = PopInt(pstk); d > PrecedenceLimit; d = PopInt(pstk))
								{
									lastOperator = d;
									ApplyOperator(expr, d, position);
								}
							}
							break;
						default:
							throw new SqlFunctions.ExpressionException(tokenizer.Position(), "Unknown token: " + curPart + ".");
					}
					lastToken = tokenizer.State();
				}
				// Drains what is left. For "1 + 2 * 3", + finds only the sentinel and is pushed; *
				// pops 41, which is not below its limit 40, so 41 goes back under 31; here 31
				// applies to 2 and 3, then 41 to that product and 1, leaving lastOperator 41.
				for (depth = PopInt(pstk); depth < SentinelValue; depth = PopInt(pstk))
				{
					lastOperator = depth;
					ApplyOperator(expr, depth, position);
				}
			}
			catch (SqlFunctions.ExpressionException ex)
			{
				// Errors raised with position -1, such as those from ParseOperator and
				// ApplyOperator, get the tokenizer's current position.
				if (ex.GetErrorPosition() == -1)
				{
					ex.SetPosition(tokenizer.Position());
				}
				throw ex;
			}
			catch (Exception oex)
			{
				throw new SqlFunctions.ExpressionException(tokenizer.Position(), StringUtil.cP(oex));
			}
			// Exactly one node must remain; two adjacent operands with no operator between them
			// leave two nodes and are rejected.
			if (expr.Count() != FirstToken)
			{
				throw new SqlFunctions.ExpressionException(-1, "Invalid expression");
			}
			Expression result = (Expression)expr.Pop();
			result.OperatorKind = lastOperator;
			rst = result;
			return rst as Expression;
		}
		/********************************************/
		/* Evaluate                                    */
		/********************************************/
		public string Evaluate(string[] parts)
		{
			var flag = Compute(parts);

			if (MelmeTro.MIRORELDataCollection.ValuesEqual<object, object>(flag, "#Error!", 748, 659) == true)
			{
				throw new SqlFunctions.ExpressionException(this.GetPosition(), "Unable to evaluate the expr. Index: " + this.GetPosition() + ".");
			}
			else if (IsConstant() == true && IsNumber(flag) == false)
			{
				return ValueHelper2.ConvertToString<object>(flag, '|', 95);
			}
			else
			{
				double double3 = ToDouble(flag);
				return IsNumber(flag) == true && ((OperatorKind == Less) || (OperatorKind == LessOrEqual) || (OperatorKind == GreaterOrEqual) || (OperatorKind == Greater) || (OperatorKind == Equal) || (OperatorKind == NotEqual) || (OperatorKind == LogicalAnd) || (OperatorKind == LogicalOr) || (OperatorKind == Not) || (OperatorKind == RegexMatch) || (OperatorKind == RegexNotMatch)) ?
					(double3 > 0 ? "true" : "false") : StringUtil.RP(double3);
			}
		}
		/********************************************/
		/* misc */
		/********************************************/
		protected internal bool IsConstant()
		{
			return ((Flags & FirstToken) == FirstToken);
		}
		/********************************************/
		/* Private Methods                          */
		/********************************************/
		static int PopInt(ObjectStack3 stack) => (int)stack.Pop();
		/// <summary>
		/// Maps one operator token to its code; text not listed throws with position -1, which
		/// BuildTokens replaces with the tokenizer position.
		/// </summary>
		static int ParseOperator(string part, int lastToken, int depth)
		{
			if (part.Equals("("))
			{
				return OpenParen;
			}
			else if (part.Equals(")"))
			{
				return CloseParen;
			}
			else if (part.Equals("-"))
			{
				// '-' is binary only after a token of kind 2 or 3 or directly after a closing
				// parenthesis; otherwise it is unary.
				return (lastToken == 2 || lastToken == 3 || (lastToken == 1 && depth == CloseParen)) ? Subtract : UnaryMinus;
			}
			else if (part.Equals("!"))
			{
				return Not;
			}
			else if (part.Equals("~"))
			{
				return BitwiseNot;
			}
			else if (part.Equals("**"))
			{
				return Power;
			}
			else if (part.Equals("*"))
			{
				return Multiply;
			}
			else if (part.Equals("/"))
			{
				return Divide;
			}
			else if (part.Equals("%"))
			{
				return Modulo;
			}
			else if (part.Equals("\\"))
			{
				return IntegerDivide;
			}
			else if (part.Equals("+"))
			{
				return Add;
			}
			else if (part.Equals("<"))
			{
				return Less;
			}
			else if (part.Equals("<="))
			{
				return LessOrEqual;
			}
			else if (part.Equals(">="))
			{
				return GreaterOrEqual;
			}
			else if (part.Equals(">"))
			{
				return Greater;
			}
			else if (part.Equals("=="))
			{
				return Equal;
			}
			else if (part.Equals("!="))
			{
				return NotEqual;
			}
			else if (part.Equals("=~"))
			{
				return RegexMatch;
			}
			else if (part.Equals("=#"))
			{
				return RegexNotMatch;
			}
			else if (part.Equals("&"))
			{
				return BitwiseAnd;
			}
			else if (part.Equals("^"))
			{
				return BitwiseXor;
			}
			else if (part.Equals("|"))
			{
				return BitwiseOr;
			}
			else if (part.Equals("&&"))
			{
				return LogicalAnd;
			}
			else if (part.Equals("||"))
			{
				return LogicalOr;
			}
			else
			{
				throw new SqlFunctions.ExpressionException(-1, "Cannot parse operator: " + part + ".");
			}
		}
		/// <summary>
		/// Reverse of ParseOperator, used only for error messages; UnaryMinus and Subtract both
		/// print "-".
		/// </summary>
		static string OperatorText(int cmd)
		{
			switch (cmd)
			{
				case OpenParen:
					return "(";
				case CloseParen:
					return ")";
				case UnaryMinus:
					return "-";
				case Not:
					return "!";
				case BitwiseNot:
					return "~";
				case Power:
					return "**";
				case Multiply:
					return "*";
				case Divide:
					return "/";
				case Modulo:
					return "%";
				case IntegerDivide:
					return "\\";
				case Add:
					return "+";
				case Subtract:
					return "-";
				case Less:
					return "<";
				case LessOrEqual:
					return "<=";
				case GreaterOrEqual:
					return ">=";
				case Greater:
					return ">";
				case Equal:
					return "==";
				case NotEqual:
					return "!=";
				case RegexMatch:
					return "=~";
				case RegexNotMatch:
					return "=#";
				case BitwiseAnd:
					return "&";
				case BitwiseXor:
					return "^";
				case BitwiseOr:
					return "|";
				case LogicalAnd:
					return "&&";
				case LogicalOr:
					return "||";
				default:
					throw new SqlFunctions.ExpressionException(-1, "Unknown operator index.");
			}
		}
		/// <summary>
		/// The first node popped is the later operand in the source text; it becomes the single
		/// operand of a unary node, or the first constructor argument of a binary node ahead of the
		/// earlier operand. Either missing operand throws.
		/// </summary>
		static void ApplyOperator(ObjectStack3 sss, int cmd, int idx)
		{
			if (sss.Count() < FirstToken)
			{
				throw new SqlFunctions.ExpressionException(-1, "Missing operands for " + OperatorText(cmd) + ".");
			}
			Expression lhs = (Expression)sss.Pop();
			if (cmd == UnaryMinus || cmd == Not || cmd == BitwiseNot)
			{
				sss.Push(new UnaryExpression(cmd, lhs, idx));
				return;
			}
			if (sss.Count() < FirstToken)
			{
				throw new SqlFunctions.ExpressionException(-1, "Missing operands for " + OperatorText(cmd) + ".");
			}
			Expression rhs = (Expression)sss.Pop();
			sss.Push(new BinaryExpression(cmd, lhs, rhs, idx));
		}
		/// <summary>
		/// Only boxed double and int count; a boxed long, float or decimal is not treated as a
		/// number.
		/// </summary>
		protected internal static bool IsNumber(object arg)
		{
			return arg is double || arg is int;
		}
		/// <summary>
		/// Doubles are unboxed directly, ints pass through MelmeTro.AppOps.Notify.ComputeValue, and
		/// any other value, including null, becomes NaN.
		/// </summary>
		protected internal static double ToDouble(object arg)
		{
			if (arg is double)
			{
				return (double)arg;
			}
			else if (arg is int)
			{
				return (double)MelmeTro.AppOps.Notify.ComputeValue<object>(arg, 1019, 915);
			}
			else
			{
				return double.NaN;
			}
		}
		internal static void SetSourceColumn<T0, T1>(T0 param, T1 value, short index, short column)
			where T0: DbParameter
			where T1: class
		{
			param.SourceColumn = value as string;
		}
		public abstract int GetPosition();
		protected internal abstract object Compute(string[] parts);
	}
}
