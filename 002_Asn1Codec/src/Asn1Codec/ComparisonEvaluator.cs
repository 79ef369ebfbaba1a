using EvdeFen.Sql;
using EvdeFen.Functions;
using MelmeTro;

using System;
using System.Data.Common;
using System.Data.SqlClient;


namespace Asn1Codec
{
	public class ComparisonEvaluator
	{
		private static ValueTypeConverter Converter = new ValueTypeConverter();

		//This is the precedence of different types while performing a comparison
		private const int CompareNone = 0; //Don't compare
		private const int CompareString = 1; //String comparison.
		private const int CompareInteger = 2; //Integer comparison
		private const int CompareFloat = 3; //Floating point comparison
		private const int CompareDate = 4; //Date comparison

		/// <summary>
		/// Returns true if the lhs operand and rhs operand satisfies the condition type
		/// </summary>
		/// <param name="lhs"></param>
		/// <param name="rhs"></param>
		/// <param name="type"></param>
		/// <returns></returns>
		public bool Compare(object lhs, object rhs, EvdeFen.Sql.ComparisonType type)
		{
			switch (type)
			{
				case EvdeFen.Sql.ComparisonType.EQUAL:
					return AreEqual(lhs, rhs);
				case EvdeFen.Sql.ComparisonType.NOT_EQUAL:
					return !AreEqual(lhs, rhs);
				case EvdeFen.Sql.ComparisonType.BIGGER:
					return IsGreater(lhs, rhs, false);
				case EvdeFen.Sql.ComparisonType.BIGGER_EQUAL:
					return IsGreater(lhs, rhs, true);
				case EvdeFen.Sql.ComparisonType.SMALLER:
					return IsSmaller(lhs, rhs, false);
				case EvdeFen.Sql.ComparisonType.SMALLER_EQUAL:
					return IsSmaller(lhs, rhs, true);
				case EvdeFen.Sql.ComparisonType.IN:
					return IsIn(lhs, rhs);
				case EvdeFen.Sql.ComparisonType.NOT_IN:
					return !IsIn(lhs, rhs);
				case EvdeFen.Sql.ComparisonType.CONTAINS:
					return Contains(lhs, rhs);
				case EvdeFen.Sql.ComparisonType.LIKE:
					return IsLike(lhs, rhs);
				case EvdeFen.Sql.ComparisonType.IS:
					return IsSame(lhs, rhs);
				case EvdeFen.Sql.ComparisonType.IS_NOT:
					return !IsSame(lhs, rhs);
			}

			return false;
		}

		/// <summary>
		/// Returns the precedence to compare the objects.
		/// </summary>
		/// <param name="lhs"></param>
		/// <param name="rhs"></param>
		/// <returns></returns>
		private static int GetPrecedence(object lhs, object rhs)
		{
			// Booleans compare as integers, ahead of dates and floats, so true equals 1 and false
			// equals 0.
			if (IsBoolean(lhs) || IsBoolean(rhs))
			{
				return 2;
			}
			else if (IsDate(lhs) || IsDate(rhs))
			{
				return 4;
			}
			else if (IsFloatingPoint(lhs) || IsFloatingPoint(rhs))
			{
				return 3;
			}
			else if (IsInteger(lhs) || IsInteger(rhs))
			{
				return 2;
			}

			return 1;
		}
		
		/// <summary>
		/// Returns true of the object is Integer based
		/// </summary>
		/// <returns></returns>
		private static bool IsInteger(object e)
		{
			return e is sbyte || e is byte || e is short || e is ushort || e is int || e is uint || e is long || e is ulong;
		}
		
		/// <summary>
		/// Returns true if the object is floating point based.
		/// </summary>
		/// <returns></returns>
		private static bool IsFloatingPoint(object e)
		{
			return e is float || e is double || e is decimal;
		}
		
		//Returns true if the object is date based.
		private static bool IsDate(object e)
		{
			return e is FlexDate;
		}
		
		private static bool IsBoolean(object e)
		{
			return e is bool;
		}
		
		/// <summary>
		/// Returns true if the two objects are equal.
		/// </summary>
		/// <param name="lhs"></param>
		/// <param name="rhs"></param>
		/// <returns></returns>
		private static bool AreEqual(object lhs, object rhs)
		{
			int j = GetPrecedence(lhs, rhs);
			if (j == CompareString)
			{
				// A null right side never matches in any typed branch. A null left side is
				// converted with the default value ("", 0 or 0.0) instead.
				if (rhs == null)
				{
					return false;
				}
				string k = Converter.GetValueAsString(lhs, "");
				string n = Converter.GetValueAsString(rhs, "");

				return StringUtil.rP(k, n);

			}
			else if (j == CompareInteger)
			{
				if (rhs == null)
				{
					return false;
				}
				long o = Converter.GetValueAsLong(lhs, 0L);
				long p = Converter.GetValueAsLong(rhs, 0L);

				return (o == p);
			}
			else if (j == CompareFloat)
			{
				if (rhs == null)
				{
					return false;
				}
				double q = Converter.GetValueAsDouble(lhs, 0d);
				double s = Converter.GetValueAsDouble(rhs, 0d);

				return (q == s);
			}
			else if (j == CompareDate)
			{

				if (rhs == null)
				{
					return false;
				}

				FlexDate lv = Converter.GetValueAsMIRORELDateTime(lhs, null);
				FlexDate rv = Converter.GetValueAsMIRORELDateTime(rhs, null);

				if (lv == null || rv == null)
				{
					return false;
				}

				long lvi = lv.GetTicks();
				long rvi = rv.GetTicks();
				return (lvi == rvi);
			}

			// Only reached when the precedence is outside 1 to 4. This is reference equality, not
			// value equality.
			return lhs == rhs;
		}

		/// <summary>
		/// Returns true if the left value is greater than the right value.
		/// 
		/// </summary>
		/// <param name="lhs"></param>
		/// <param name="rhs"></param>
		/// <param name="orEqual"></param>
		/// <returns></returns>
		private static bool IsGreater(object lhs, object rhs, bool orEqual)
		{
			var precedence = GetPrecedence(lhs, rhs);

			if (precedence == CompareString)
			{

				if (rhs == null)
				{
					return false;
				}

				String l = Converter.GetValueAsString(lhs, "");
				String r = Converter.GetValueAsString(rhs, "");

				return (orEqual ? SetElement.CompareValues<string, string>(l, r, 'Σ', 961) >= 0 : SetElement.CompareValues<string, string>(l, r, 'ɫ', 521) > 0);

			}
			else if (precedence == CompareInteger)
			{

				if (rhs == null)
				{
					return false;
				}

				long l = Converter.GetValueAsLong(lhs, 0L);
				long r = Converter.GetValueAsLong(rhs, 0L);

				return (orEqual ? l >= r : l > r);

			}
			else if (precedence == CompareFloat)
			{

				if (rhs == null)
				{
					return false;
				}

				double l = Converter.GetValueAsDouble(lhs, 0d);
				double r = Converter.GetValueAsDouble(rhs, 0d);

				return (orEqual ? l >= r : l > r);

			}
			else if (precedence == CompareDate)
			{
				FlexDate l = Converter.GetValueAsMIRORELDateTime(lhs, null);

				FlexDate r = Converter.GetValueAsMIRORELDateTime(rhs, null);
				if (l == null || r == null)
				{
					return false;
				}

				long li = l.GetTicks();
				long ri = r.GetTicks();

				return (orEqual ? li >= ri : li > ri);
			}

			return false;
		}
		
		/// <summary>
		/// Returns true if l is smaller than r. 
		/// </summary>
		/// <param name="lhs"></param>
		/// <param name="rhs"></param>
		/// <param name="orEqual"></param>
		/// <returns></returns>
		private static bool IsSmaller(object lhs, object rhs, bool orEqual)
		{
			int precedence = GetPrecedence(lhs, rhs);

			if (precedence == CompareString)
			{

				if (rhs == null)
				{
					return false;
				}

				var l = Converter.GetValueAsString(lhs, "");
				var r = Converter.GetValueAsString(rhs, "");
				return (orEqual ? SetElement.CompareValues<string, string>(l, r, 'ǘ', 442) <= 0 : SetElement.CompareValues<string, string>(l, r, 'ƴ', 470) < 0);

			}
			else if (precedence == CompareInteger)
			{

				if (rhs == null)
				{
					return false;
				}

				long l = Converter.GetValueAsLong(lhs, 0L);
				long r = Converter.GetValueAsLong(rhs, 0L);

				return (orEqual ? l <= r : l < r);
			}
			else if (precedence == CompareFloat)
			{

				if (rhs == null)
				{
					return false;
				}

				double l = Converter.GetValueAsDouble(lhs, 0d);
				double r = Converter.GetValueAsDouble(rhs, 0d);

				return (orEqual ? l <= r : l < r);
			}
			else if (precedence == CompareDate)
			{

				FlexDate l = Converter.GetValueAsMIRORELDateTime(lhs, null);

				FlexDate r = Converter.GetValueAsMIRORELDateTime(rhs, null);

				if (l == null || r == null)
				{
					return false;
				}

				long li = l.GetTicks();
				long ri = r.GetTicks();

				return (orEqual ? li <= ri : li < ri);

			}

			return false;
		}
		
		/// <summary>
		/// Returns true if the rv string is found in the lv object
		/// </summary>
		/// <param name="lhs"></param>
		/// <param name="rhs"></param>
		/// <returns></returns>
		private static bool Contains(object lhs, object rhs)
		{
			int j = GetPrecedence(lhs, rhs);
			//Only string operation is available. Cast related data to string.
			if (j == CompareString)
			{

				String l = Converter.GetValueAsString(lhs, "");
				String r = Converter.GetValueAsString(rhs, "");
				return DsaSubjectKey.ContainsText<string, string>(l, r, 360, 271);
			}

			return false;
		}
		
		/// <summary>
		/// Returns true if the rv object is found in the lv object using LIKE format. 
		/// </summary>
		/// <param name="lhs"></param>
		/// <param name="rhs"></param>
		/// <returns></returns>
		private static bool IsLike(object lhs, object rhs)
		{
			int j = GetPrecedence(lhs, rhs);
			//Only string operation is available. Cast related data to string.
			if (j == CompareString)
			{

				String l = Converter.GetValueAsString(lhs, "");
				String r = Converter.GetValueAsString(rhs, "");
				// The LIKE pattern is turned into the matcher's (% to *, _ to ?) before matching; the left value is
				// used as it is.
				return WildcardMatcher.IsMatch(l, SqlFunctions.Utilities.ConvertLikePattern(r));
			}

			return false;
		}
		
		/// <summary>
		/// Returns true if rv object array contains the lv object as an element.
		/// </summary>
		/// <param name="lhs"></param>
		/// <param name="rhs"></param>
		/// <returns></returns>
		private static bool IsIn(Object lhs, Object rhs)
		{
			// A right side that is not an object array, including null, never matches, so NOT_IN
			// returns true for it.
			if (rhs is object[])
			{

				object[] l = (Object[])rhs;
				for (int i = 0; i < l.Length; i++)
				{
					Object r = l[i];
					if (AreEqual(lhs, r))
					{
						return true;
					}
				}
			}

			return false;
		}
		
		/// <summary>
		/// IS checks only null and booleans; any other right side gives false, so IS_NOT gives
		/// true.
		/// </summary>
		private static bool IsSame(object lhs, object rhs)
		{
			if (rhs == null)
			{
				return lhs == null ? true : false;
			}
			else if (rhs is bool)
			{

				bool l = Converter.GetValueAsBoolean(lhs, false);
				bool r = Converter.GetValueAsBoolean(rhs, false);

				return l == r;
			}

			return false;
		}
	
	}
}
