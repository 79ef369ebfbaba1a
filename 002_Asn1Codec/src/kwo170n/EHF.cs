/*
 * Binary operator node in which op selects the operation by numeric code and both child nodes are
 * evaluated with the same arguments. Throughout, the second operand is the left-hand side: with
 * first 3 and second 10, code 42 gives 7 and code 32 gives about 3.33. Codes that are not handled
 * return G.
 */
using System;
using System.Text.RegularExpressions;

namespace kwo170n
{
	internal sealed class EHF : EHk
	{
		internal sealed class e
		{
			internal object f;

			internal ObjectVector l;

			internal ObjectVector K;
		}

		private int op;

		private EHk firstOperand;

		private EHk secondOperand;

		public EHF(int kind, EHk first, EHk second, int position)
			: base(position)
		{
			firstOperand = first;
			secondOperand = second;
			op = kind;
		}

		/// <summary>
		/// Both operands are always evaluated, first then second, even when the result ends up as
		/// G. Values go to EvaluateNumbers only when L accepts both; otherwise, if T() holds, each
		/// becomes a string through StringTools.jK(O(value)) when L accepts it, or nXk.Y when not.
		/// </summary>
		protected internal override object pG(string[] args)
		{
			object obj = firstOperand.pG(args);
			object obj2 = secondOperand.pG(args);
			if (!(L(obj) && L(obj2)))
			{
				if (!T())
				{
					return G;
				}
				return EvaluateStrings(L(obj) ? StringTools.jK(O(obj)) : nXk.Y<object>(obj, 658, '\u02DF'), L(obj2) ? StringTools.jK(O(obj2)) : nXk.Y<object>(obj2, 688, '\u02FD'));
			}
			return EvaluateNumbers(O(obj), O(obj2));
		}

		/// <summary>
		/// Codes 51 to 54 read the sign of HY.f(second, first) and map it the same way as the
		/// numeric versions: 51 &lt;, 52 &lt;=, 53 &gt;=, 54 &gt;.
		/// </summary>
		private object EvaluateStrings(string first, string second)
		{
			switch (op)
			{
			case 41:
				return TwoPartConcatProxy.B<string, string>(second, first, '\u0384', 916);
			case 51:
				return (HY.f<string, string>(second, first, 282, '\u0120') < 0) ? 1 : 0;
			case 52:
				return (HY.f<string, string>(second, first, 204, '\u00F6') > 0) ? 0 : 1;
			case 53:
				return (HY.f<string, string>(second, first, 951, '\u038D') < 0) ? 0 : 1;
			case 54:
				return (HY.f<string, string>(second, first, 806, '\u031C') > 0) ? 1 : 0;
			case 61:
				return (StringEqualsProxy.Q<string, string>(second, first, 548, 542) ? 1 : 0);
			case 62:
				return (StringEqualsProxy.Q<string, string>(second, first, 159, 165) ? 0 : 1);
			case 63:
				return (EHu.m(second, first) ? 1 : 0);
			case 64:
				// first is the pattern and second the input; a malformed pattern makes the Regex
				// constructor throw ArgumentException, which is not caught here.
				return (nBE.W<Group>(RdM.R<string, Regex>(new Regex(first), second, 'ê', 132), 795, 784) ? 1 : 0);
			case 101:
				// If the boolean conversion throws, the result falls back to StringTools.jd: 0 when either
				// string satisfies it, else 1.
				try
				{
					return (StringTools.FV(second, false) && StringTools.FV(first, false)) ? 1 : 0;
				}
				catch (Exception)
				{
					return (StringTools.jd(second) || StringTools.jd(first)) ? 0 : 1;
				}
			case 111:
				// Fallback for or: 0 only when both strings satisfy StringTools.jd.
				try
				{
					return ((StringTools.FV(second, false) || StringTools.FV(first, false)) ? 1 : 0);
				}
				catch (Exception)
				{
					return (StringTools.jd(second) && StringTools.jd(first)) ? 0 : 1;
				}
			default:
				return G;
			}
		}

		private object EvaluateNumbers(double first, double second)
		{
			switch (op)
			{
			case 21:
				return Raw.d(second, first, 798, '\u035E');
			case 31:
				return second * first;
			case 32:
				return second / first;
			case 33:
				return second % first;
			// Truncates toward zero: second 7 and first 2 give 3, and second -7 gives -3.
			case 34:
				return (int)(second / first);
			case 41:
				return second + first;
			case 42:
				return second - first;
			case 51:
				return (second < first) ? 1 : 0;
			case 52:
				return (second <= first) ? 1 : 0;
			case 53:
				return (second >= first) ? 1 : 0;
			case 54:
				return (second > first) ? 1 : 0;
			case 61:
				return (second == first) ? 1 : 0;
			case 62:
				return (second != first) ? 1 : 0;
			// Both values are truncated to int first, so 6.9 and 3.2 become 6 & 3 = 2.
			case 71:
			{
				int num = (int)first;
				int num2 = (int)second;
				return num2 & num;
			}
			case 81:
			{
				int num = (int)first;
				int num2 = (int)second;
				return num2 ^ num;
			}
			case 91:
			{
				int num = (int)first;
				int num2 = (int)second;
				return num2 | num;
			}
			// Only values above zero count as true, so -1 is false here.
			case 101:
				return ((second > 0.0 && first > 0.0) ? 1 : 0);
			case 111:
				return ((second > 0.0 || first > 0.0) ? 1 : 0);
			default:
				return G;
			}
		}

		/// <summary>
		/// Reports the oq of the second operand, which is the left-hand side.
		/// </summary>
		public override int oq()
		{
			int result = secondOperand.oq();
			return result;
		}
	}
}
