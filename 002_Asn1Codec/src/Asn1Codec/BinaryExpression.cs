using System.Text.RegularExpressions;

namespace Asn1Codec
{
	/// <summary>
	/// A binary operator over two operands, kept right then left as the parser pops them. With
	/// quoted values allowed, a pair that is not two numbers is compared as text (numbers formatted
	/// first); otherwise it gives the error marker.
	/// </summary>
	internal sealed partial class BinaryExpression : Expression
	{
		private Expression rightOperand;
		private Expression leftOperand;
		private int operatorCode;

		public BinaryExpression(int operatorCode, Expression right, Expression left, int flags) : base(flags)
		{
			this.operatorCode = operatorCode;
			rightOperand = right;
			leftOperand = left;
		}

		protected internal override object Compute(string[] parts)
		{
			object right = rightOperand.Compute(parts);
			object left = leftOperand.Compute(parts);
			if (!IsNumber(right) || !IsNumber(left))
			{
				if (IsConstant())
				{
					return ComputeText(IsNumber(right) ? StringUtil.RP(ToDouble(right)) : right.ToString(), IsNumber(left) ? StringUtil.RP(ToDouble(left)) : left.ToString());
				}
				return ErrorMarker;
			}
			return ComputeNumbers(ToDouble(right), ToDouble(left));
		}

		private object ComputeText(string right, string left)
		{
			switch (operatorCode)
			{
				case Add:
					return left + right;
				case Less:
					return left.CompareTo(right) < 0 ? 1 : 0;
				case LessOrEqual:
					return left.CompareTo(right) > 0 ? 0 : 1;
				case GreaterOrEqual:
					return left.CompareTo(right) < 0 ? 0 : 1;
				case Greater:
					return left.CompareTo(right) > 0 ? 1 : 0;
				case Equal:
					return left.Equals(right) ? 1 : 0;
				case NotEqual:
					return left.Equals(right) ? 0 : 1;
				case RegexMatch:
					return WildcardMatcher.MatchPattern(left, right) ? 1 : 0;
				case RegexNotMatch:
					return new Regex(right).Match(left).Success ? 1 : 0;
				case LogicalAnd:
					return StringUtil.ParseBool(left, false) && StringUtil.ParseBool(right, false) ? 1 : 0;
				case LogicalOr:
					return StringUtil.ParseBool(left, false) || StringUtil.ParseBool(right, false) ? 1 : 0;
				default:
					return ErrorMarker;
			}
		}

		private object ComputeNumbers(double right, double left)
		{
			switch (operatorCode)
			{
				case Power:
					return System.Math.Pow(left, right);
				case Multiply:
					return left * right;
				case Divide:
					return left / right;
				case Modulo:
					return left % right;
				case IntegerDivide:
					return (int)(left / right);
				case Add:
					return left + right;
				case Subtract:
					return left - right;
				case Less:
					return left < right ? 1 : 0;
				case LessOrEqual:
					return left <= right ? 1 : 0;
				case GreaterOrEqual:
					return left >= right ? 1 : 0;
				case Greater:
					return left > right ? 1 : 0;
				case Equal:
					return left == right ? 1 : 0;
				case NotEqual:
					return left == right ? 0 : 1;
				case BitwiseAnd:
					return (int)left & (int)right;
				case BitwiseXor:
					return (int)left ^ (int)right;
				case BitwiseOr:
					return (int)left | (int)right;
				case LogicalAnd:
					return (left > 0 && right > 0) ? 1 : 0;
				case LogicalOr:
					return (left > 0 || right > 0) ? 1 : 0;
				default:
					return ErrorMarker;
			}
		}

		/// <summary>Errors are reported at the left operand.</summary>
		public override int GetPosition()
		{
			return leftOperand.GetPosition();
		}
	}
}
