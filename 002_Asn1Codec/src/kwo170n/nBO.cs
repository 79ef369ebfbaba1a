/*
 * Evaluates one comparison between two values for a PredicateOperator, returning false for
 * operators it does not handle. GetKind chooses how both sides are compared from their runtime
 * types, checking in this order: a bool on either side, then EHa, then float, double or decimal,
 * then the integer types, and text for anything else. Both sides then go through the shared nin
 * converter for that kind. AreEqual, and the text, integer and real branches of IsGreater and
 * IsLess, return false when the right operand is null.
 */
namespace kwo170n
{
	using System;

	internal class nBO
	{
		/// <summary>
		/// Static, so one converter serves every instance.
		/// </summary>
		private static nin Converter = new nin();

		private const int KindNone = 0;

		private const int KindText = 1;

		private const int KindInteger = 2;

		private const int KindReal = 3;

		private const int KindTemporal = 4;

		/// <summary>
		/// Each operator maps to one helper. M, D and k invert the results of AreEqual, IsIn and
		/// MatchesBoolean, and Y and j pass orEqual as true.
		/// </summary>
		public bool i(object left, object right, PredicateOperator operation)
		{
			bool result;
			switch (operation)
			{
				case PredicateOperator.W:
					result = AreEqual(left, right);
					break;
				case PredicateOperator.M:
					result = !AreEqual(left, right);
					break;
				case PredicateOperator.F:
					result = IsGreater(left, right, false);
					break;
				case PredicateOperator.Y:
					result = IsGreater(left, right, true);
					break;
				case PredicateOperator.e:
					result = IsLess(left, right, false);
					break;
				case PredicateOperator.j:
					result = IsLess(left, right, true);
					break;
				case PredicateOperator.X:
					result = IsIn(left, right);
					break;
				case PredicateOperator.D:
					result = !IsIn(left, right);
					break;
				case PredicateOperator.h:
					result = Contains(left, right);
					break;
				case PredicateOperator.B:
					result = IsLike(left, right);
					break;
				case PredicateOperator.P:
					result = MatchesBoolean(left, right);
					break;
				case PredicateOperator.k:
					result = !MatchesBoolean(left, right);
					break;
				default:
					result = false;
					break;
			}
			return result;
		}

		private static int GetKind(object left, object right)
		{
			// A bool on either side forces an integer comparison, even against a double or an EHa.
			// Real is tested before integer, so 2.5 against 3 is compared as 2.5 < 3.0.
			if (IsBoolean(left) || IsBoolean(right))
			{
				return KindInteger;
			}
			if (IsTemporal(left) || IsTemporal(right))
			{
				return KindTemporal;
			}
			if (IsReal(left) || IsReal(right))
			{
				return KindReal;
			}
			if (IsInteger(left) || IsInteger(right))
			{
				return KindInteger;
			}
			return KindText;
		}

		private static bool IsInteger(object value)
		{
			return value is sbyte || value is byte || value is short || value is ushort || value is int || value is uint || value is long || value is ulong;
		}

		private static bool IsReal(object value)
		{
			return value is float || value is double || value is decimal;
		}

		private static bool IsTemporal(object value)
		{
			return value is EHa;
		}

		private static bool IsBoolean(object value)
		{
			return value is bool;
		}

		private static bool AreEqual(object left, object right)
		{
			int kind = GetKind(left, right);
			if (kind == KindText)
			{
				if (right == null)
				{
					return false;
				}
				// Both sides become strings with "" as the fallback and are compared with
				// StringTools.Fg.
				string leftText = Converter.w(left, "");
				string rightText = Converter.w(right, "");
				return StringTools.Fg(leftText, rightText);
			}
			if (kind == KindInteger)
			{
				if (right == null)
				{
					return false;
				}
				return Converter.H(left, 0L) == Converter.H(right, 0L);
			}
			if (kind == KindReal)
			{
				if (right == null)
				{
					return false;
				}
				return Converter.g(left, 0d) == Converter.g(right, 0d);
			}
			if (kind == KindTemporal)
			{
				if (right == null)
				{
					return false;
				}
				// Temporal values are equal when the converted EHa values give the same yF().
				object leftValue = Converter.C(left, null);
				object rightValue = Converter.C(right, null);
				// Both sides are checked after conversion; a value that does not convert to EHa
				// gives false.
				if (leftValue as EHa == null || rightValue as EHa == null)
				{
					return false;
				}
				return (leftValue as EHa).yF() == (rightValue as EHa).yF();
			}
			return left == right;
		}

		private static bool IsGreater(object left, object right, bool orEqual)
		{
			int kind = GetKind(left, right);
			if (kind == KindText)
			{
				if (right == null)
				{
					return false;
				}
				string leftText = Converter.w(left, "");
				string rightText = Converter.w(right, "");
				return orEqual ? HY.f<string, string>(leftText, rightText, 987, 'ϡ') >= 0 : HY.f<string, string>(leftText, rightText, 396, 'ƶ') > 0;
			}
			if (kind == KindInteger)
			{
				if (right == null)
				{
					return false;
				}
				long leftNumber = Converter.H(left, 0L);
				long rightNumber = Converter.H(right, 0L);
				return orEqual ? leftNumber >= rightNumber : leftNumber > rightNumber;
			}
			if (kind == KindReal)
			{
				if (right == null)
				{
					return false;
				}
				double leftNumber = Converter.g(left, 0d);
				double rightNumber = Converter.g(right, 0d);
				return orEqual ? leftNumber >= rightNumber : leftNumber > rightNumber;
			}
			if (kind == KindTemporal)
			{
				object leftValue = Converter.C(left, null);
				object rightValue = Converter.C(right, null);
				if ((EHa)rightValue == null || leftValue as EHa == null)
				{
					return false;
				}
				long leftTicks = (leftValue as EHa).yF();
				long rightTicks = (rightValue as EHa).yF();
				return orEqual ? leftTicks >= rightTicks : leftTicks > rightTicks;
			}
			return false;
		}

		private static bool IsLess(object left, object right, bool orEqual)
		{
			int kind = GetKind(left, right);
			if (kind == KindText)
			{
				if (right == null)
				{
					return false;
				}
				string leftText = Converter.w(left, "");
				string rightText = Converter.w(right, "");
				return orEqual ? HY.f<string, string>(leftText, rightText, 420, 'ƞ') <= 0 : HY.f<string, string>(leftText, rightText, 331, 'ű') < 0;
			}
			if (kind == KindInteger)
			{
				if (right == null)
				{
					return false;
				}
				long leftNumber = Converter.H(left, 0L);
				long rightNumber = Converter.H(right, 0L);
				return orEqual ? leftNumber <= rightNumber : leftNumber < rightNumber;
			}
			if (kind == KindReal)
			{
				if (right == null)
				{
					return false;
				}
				double leftNumber = Converter.g(left, 0d);
				double rightNumber = Converter.g(right, 0d);
				return orEqual ? leftNumber <= rightNumber : leftNumber < rightNumber;
			}
			if (kind == KindTemporal)
			{
				object leftValue = Converter.C(left, null);
				object rightValue = Converter.C(right, null);
				if (rightValue as EHa == null || leftValue as EHa == null)
				{
					return false;
				}
				long leftTicks = (leftValue as EHa).yF();
				long rightTicks = ((EHa)rightValue).yF();
				return orEqual ? leftTicks <= rightTicks : leftTicks < rightTicks;
			}
			return false;
		}

		/// <summary>
		/// This works only on the text kind. A number, bool or EHa on either side gives false.
		/// </summary>
		private static bool Contains(object left, object right)
		{
			if (GetKind(left, right) != KindText)
			{
				return false;
			}
			string leftText = Converter.w(left, "");
			string rightText = Converter.w(right, "");
			return FRH.f<string, string>(leftText, rightText, 320, 'ğ');
		}

		private static bool IsLike(object left, object right)
		{
			if (GetKind(left, right) != KindText)
			{
				return false;
			}
			string leftText = Converter.w(left, "");
			string patternText = Converter.w(right, "");
			// The right operand is transformed by StringTools.KQ before matching, so it is treated as a
			// pattern, not literal text.
			return EHu.a(leftText, StringTools.KQ(patternText));
		}

		/// <summary>
		/// The right operand must be an object[]. Each element is compared with AreEqual, so the
		/// kind is chosen separately for every element. A single value that is not an array gives
		/// false.
		/// </summary>
		private static bool IsIn(object left, object right)
		{
			object[] candidates = right as object[];
			if (candidates != null)
			{
				for (int index = 0; index < candidates.Length; index++)
				{
					if (AreEqual(left, candidates[index]))
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// A null right operand matches only a null left one. A bool right operand compares the two
		/// flags after converting both with false as the fallback. Any other right operand type
		/// gives false.
		/// </summary>
		private static bool MatchesBoolean(object left, object right)
		{
			if (right == null)
			{
				return left == null;
			}
			if (right is bool)
			{
				bool leftFlag = Converter.i(left, false);
				bool rightFlag = Converter.i(right, false);
				return leftFlag == rightFlag;
			}
			return false;
		}
	}
}
