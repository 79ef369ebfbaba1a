/*
 * Implements SQL scalar functions for date parts, building dates from parts, month, quarter and
 * week boundaries, math, text tests, formatting and operator or expression evaluation, each as a
 * ValidatedFunctionBase subclass. Most Evaluate methods begin with ValidateArguments and then
 * convert arguments through the shared ValidatedFunctionBase.converter. Bad input is reported by
 * throwing the NamedException from ErrorMessages.CreateError, with text passed through
 * ErrorMessages.Format, which returns Japanese text when the culture matches
 * Localizer.JapaneseCulture. FunctionRegistry2 lazily builds one shared name-to-function table
 * from EvdeFen.Functions types. DAYOFMONTH, GETDATE and GETUTCDATE hand their work to other
 * function objects.
 */
using EvdeFen.Sql;
using System;
namespace SqlFunctions
{
	/// <summary>
	/// Returns one component of a date as text, chosen by a case-insensitive date-part name in the
	/// first argument, with an optional third argument, datefirst, that sets the first day of the
	/// week for the week and weekday parts.
	/// </summary>
	internal class DatePartFunction : ValidatedFunctionBase
	{
		/// <summary>
		/// Shared by every instance and filled once by the static constructor; Evaluate looks names
		/// up in it only after lowercasing them.
		/// </summary>
		private static ExtraInfoMap datePartMap;
		public DatePartFunction() : base("DATEPART", 16, 2, 3)
		{
		}
		/// <summary>
		/// Aliases are grouped by the number passed with them to a; those numbers, 0 to 14, are the
		/// case labels in Evaluate's switch, so a new alias has to reuse an existing number, and a
		/// number with no case falls through to the invalid date-part error.
		/// </summary>
		static DatePartFunction()
		{
			DatePartFunction.datePartMap = new ExtraInfoMap();
			DatePartFunction.datePartMap.a("year", 0);
			DatePartFunction.datePartMap.a("yy", 0);
			DatePartFunction.datePartMap.a("yyyy", 0);
			DatePartFunction.datePartMap.a("quarter", 1);
			DatePartFunction.datePartMap.a("qq", 1);
			DatePartFunction.datePartMap.a("q", 1);
			DatePartFunction.datePartMap.a("month", 2);
			DatePartFunction.datePartMap.a("mm", 2);
			DatePartFunction.datePartMap.a("m", 2);
			DatePartFunction.datePartMap.a("dayofyear", 3);
			DatePartFunction.datePartMap.a("dy", 3);
			DatePartFunction.datePartMap.a("y", 3);
			DatePartFunction.datePartMap.a("day", 4);
			DatePartFunction.datePartMap.a("dd", 4);
			DatePartFunction.datePartMap.a("d", 4);
			DatePartFunction.datePartMap.a("week", 5);
			DatePartFunction.datePartMap.a("wk", 5);
			DatePartFunction.datePartMap.a("ww", 5);
			DatePartFunction.datePartMap.a("weekday", 6);
			DatePartFunction.datePartMap.a("dw", 6);
			DatePartFunction.datePartMap.a("hour", 7);
			DatePartFunction.datePartMap.a("hh", 7);
			DatePartFunction.datePartMap.a("minute", 8);
			DatePartFunction.datePartMap.a("mi", 8);
			DatePartFunction.datePartMap.a("n", 8);
			DatePartFunction.datePartMap.a("second", 9);
			DatePartFunction.datePartMap.a("ss", 9);
			DatePartFunction.datePartMap.a("s", 9);
			DatePartFunction.datePartMap.a("millisecond", 10);
			DatePartFunction.datePartMap.a("ms", 10);
			DatePartFunction.datePartMap.a("microsecond", 11);
			DatePartFunction.datePartMap.a("mcs", 11);
			DatePartFunction.datePartMap.a("nanosecond", 12);
			DatePartFunction.datePartMap.a("ns", 12);
			DatePartFunction.datePartMap.a("tzoffset", 13);
			DatePartFunction.datePartMap.a("tz", 13);
			DatePartFunction.datePartMap.a("iso_week", 14);
			DatePartFunction.datePartMap.a("isowk", 14);
			DatePartFunction.datePartMap.a("isoww", 14);
		}
		public override object Evaluate(object[] c)
		{
			this.ValidateArguments(c);
			// The date-part name is checked before anything else: null, or text of length zero, is
			// rejected here, so the lookup below never sees an empty name.
			bool flag = c[0] != null && ValidatedFunctionBase.converter.ToText(c[0], null).Length > 0;
			if (!flag)
			{
				throw ErrorMessages.CreateError("Function", ErrorMessages.Format("The date part cannot be null.", new object[0]), new object[0]);
			}
			// The date comes from the second argument as text and is converted below, with new
			// DateValue() handed to the converter as its fallback.
			string text = ValidatedFunctionBase.converter.ToText(c[1], null);
			string text2 = "";
			string text3 = ValidatedFunctionBase.converter.ToText(c[0], null).ToLower();
			// datefirst is read only when a third argument exists; otherwise text2 stays empty and
			// num keeps its default of 7.
			bool flag2 = c.Length > 2;
			if (flag2)
			{
				text2 = ValidatedFunctionBase.converter.ToText(c[2], null);
			}
			DateValue dateValue = ValidatedFunctionBase.converter.ToValue(text, new DateValue());
			int num = 7;
			bool flag3 = false;
			// int.Parse throws on non-numeric text, and the catch makes that end the same way as
			// an out-of-range number: flag3 stays false and the datefirst error is thrown.
			try
			{
				bool flag4 = text2 != null && text2.Length > 0;
				if (flag4)
				{
					num = int.Parse(text2);
				}
				bool flag5 = num >= 1 && num <= 7;
				if (flag5)
				{
					flag3 = true;
				}
			}
			catch (Exception)
			{
				flag3 = false;
			}
			bool flag6 = !flag3;
			if (flag6)
			{
				throw ErrorMessages.CreateError("Function", ErrorMessages.Format("The datefirst parameter must be an integer from 1 to 7.", new object[0]), new object[0]);
			}
			// Maps datefirst onto a 1-based System.DayOfWeek index: 7 gives 7 % 7 + 1 = 1, so
			// (DayOfWeek)(num - 1) is Sunday, and 1 gives 2, which is Monday. The week and weekday
			// cases both use this shifted value.
			num = (num % 7 + 1);
			// Stays -1 for a name not in the map, which matches no case and reaches the invalid
			// date-part error at the end.
			int num2 = -1;
			bool flag7 = DatePartFunction.datePartMap.ContainsKey(text3);
			if (flag7)
			{
				num2 = (int)DatePartFunction.datePartMap.GetValue(text3);
			}
			object result;
			switch (num2)
			{
			case 0:
				result = string.Concat(dateValue.Year());
				return result;
			case 1:
				// Quarter from month with integer division: month 5 gives (5 - 1) / 3 + 1 = 2,
				// months 1 to 3 give 1 and months 10 to 12 give 4.
				result = ((dateValue.Month() - 1) / 3 + 1).ToString();
				return result;
			case 2:
				result = string.Concat(dateValue.Month());
				return result;
			case 3:
				result = string.Concat(dateValue.DayOfYear());
				return result;
			case 4:
				result = string.Concat(dateValue.Day());
				return result;
			case 5:
				// CalendarWeekRule.FirstDay makes week 1 the week holding the first day of the
				// year, with weeks starting on the day chosen by datefirst; the calendar comes
				// from the current culture.
				result = string.Concat(System.Globalization.CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(dateValue.ToDateTime(), System.Globalization.CalendarWeekRule.FirstDay, (DayOfWeek)(num - 1)));
				return result;
			case 6:
				{
					// The weekday is counted from the datefirst day: with num 2, num3 2 gives 2 -
					// 2 + 1 = 1 and num3 1 gives 1 - 2 + 8 = 7, so the +8 branch wraps values
					// below num round to the end of the week.
					int num3 = dateValue.DayOfWeekNumber() + 1;
					bool flag8 = num3 >= num;
					if (flag8)
					{
						result = string.Concat(num3 - num + 1);
					}
					else
					{
						result = string.Concat(num3 - num + 8);
					}
					return result;
				}
			case 7:
				result = string.Concat(dateValue.Hour());
				return result;
			case 8:
				result = string.Concat(dateValue.Minute());
				return result;
			case 9:
				result = string.Concat(dateValue.Second());
				return result;
			case 10:
				result = string.Concat(dateValue.Millisecond());
				return result;
			case 11:
				result = dateValue.Format("");
				return result;
			case 12:
				result = dateValue.Format("");
				return result;
			case 13:
				{
					// tzoffset and tz are recognised names, but they always end in this error.
					string message = ErrorMessages.Format("TZoffset is not yet supported.");
					throw ErrorMessages.CreateError("Function", message, new object[0]);
				}
			case 14:
				// ISO 8601: weeks start on Monday and a week is in the year of its Thursday, whatever datefirst is.
				DateTime t = dateValue.ToDateTime();
				// Adding 3 - (DayOfWeek + 6) % 7 days moves any day to the Thursday of its
				// Monday-based week: Monday (1) gives 7 % 7 = 0 and moves +3, Sunday (0) gives 6
				// and moves -3. FirstFourDayWeek with Monday then numbers that Thursday's week.
				result = string.Concat(System.Globalization.CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(t.AddDays(3 - ((int)t.DayOfWeek + 6) % 7), System.Globalization.CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday));
				return result;
			}
			// Reached only when num2 matched no case, that is, when the lowercased name is not in
			// datePartMap.
			string message2 = ErrorMessages.Format("Invalid date-part string.");
			throw ErrorMessages.CreateError("Function", message2, new object[0]);
		}
	}
	/// <summary>
	/// Builds a DateValue from year, month, day, hour, minute and second, then adds a fraction of a
	/// second given as an integer together with a precision, eight arguments in all.
	/// </summary>
	internal class DateTime2FromPartsFunction : ValidatedFunctionBase
	{
		public DateTime2FromPartsFunction() : base("DATETIME2FROMPARTS", 6, 8, 8)
		{
		}
		public override object Evaluate(object[] c)
		{
			this.ValidateArguments(c);
			object result;
			int num;
			// Each of the eight arguments is converted on its own, so a failed conversion is
			// reported with a message naming that part; whatever exception ToInt32 throws is
			// replaced by that message.
			try
			{
				num = ValidatedFunctionBase.converter.ToInt32(c[0], 0);
			}
			catch (Exception)
			{
				string message = ErrorMessages.Format("Year is not a valid value.");
				throw ErrorMessages.CreateError("Function", message, new object[0]);
			}
			int num2;
			try
			{
				num2 = ValidatedFunctionBase.converter.ToInt32(c[1], 0);
			}
			catch (Exception)
			{
				string message2 = ErrorMessages.Format("Month is not a valid value.");
				throw ErrorMessages.CreateError("Function", message2, new object[0]);
			}
			int num3;
			try
			{
				num3 = ValidatedFunctionBase.converter.ToInt32(c[2], 0);
			}
			catch (Exception)
			{
				string message3 = ErrorMessages.Format("Day is not a valid value.");
				throw ErrorMessages.CreateError("Function", message3, new object[0]);
			}
			int num4;
			try
			{
				num4 = ValidatedFunctionBase.converter.ToInt32(c[3], 0);
			}
			catch (Exception)
			{
				string message4 = ErrorMessages.Format("Hour is not a valid value.");
				throw ErrorMessages.CreateError("Function", message4, new object[0]);
			}
			int num5;
			try
			{
				num5 = ValidatedFunctionBase.converter.ToInt32(c[4], 0);
			}
			catch (Exception)
			{
				string message5 = ErrorMessages.Format("Minutes is not a valid value.");
				throw ErrorMessages.CreateError("Function", message5, new object[0]);
			}
			int num6;
			try
			{
				num6 = ValidatedFunctionBase.converter.ToInt32(c[5], 0);
			}
			catch (Exception)
			{
				string message6 = ErrorMessages.Format("Seconds is not a valid value.");
				throw ErrorMessages.CreateError("Function", message6, new object[0]);
			}
			int num7;
			try
			{
				num7 = ValidatedFunctionBase.converter.ToInt32(c[6], 0);
			}
			catch (Exception)
			{
				string message7 = ErrorMessages.Format("Fraction is not valid.");
				throw ErrorMessages.CreateError("Function", message7, new object[0]);
			}
			int num8;
			try
			{
				num8 = ValidatedFunctionBase.converter.ToInt32(c[7], 0);
			}
			catch (Exception)
			{
				string message8 = ErrorMessages.Format("Precision parameter is not valid.");
				throw ErrorMessages.CreateError("Function", message8, new object[0]);
			}
			// Only the first six parts go to the constructor, and the fraction is added afterwards
			// as milliseconds; exceptions from the constructor itself are not caught here.
			DateValue dateValue = new DateValue(num, num2, num3, num4, num5, num6);
			// The fraction's digits are fitted to the precision. When the precision is longer,
			// zeros are put in front until the text has that many characters, so fraction 5 with
			// precision 3 becomes 005. A precision of zero or less drops the fraction. Otherwise
			// the text goes through StringUtil.h with 0 and the precision.
			string text = string.Concat(num7);
			bool flag2 = num8 > text.Length;
			if (flag2)
			{
				int num9;
				// Runs precision minus length times and adds one zero on each pass.
				for (int i = num8 - text.Length; i > 0; i = num9)
				{
					text = "0" + text;
					num9 = i - 1;
				}
			}
			else
			{
				bool flag3 = num8 <= 0;
				if (flag3)
				{
					text = "";
				}
				else
				{
					text = StringUtil.h(text, 0, num8);
				}
			}
			// Any exception while reading the adjusted text is swallowed and leaves num10 at 0, so
			// no fraction is added.
			long num10 = 0L;
			try
			{
				num10 = ValidatedFunctionBase.converter.ToInt32(text, 0);
			}
			catch (Exception)
			{
			}
			// The value is added as milliseconds, so fraction 5 with precision 3 adds 5 ms to the
			// built time.
			dateValue.AddMillisecondsLong(num10);
			result = dateValue;
			return result;
		}
	}
	/// <summary>
	/// Builds a DateValue from seven integer parts, the last being milliseconds, and reports the
	/// first part whose conversion fails.
	/// </summary>
	internal class DateTimeFromPartsFunction : ValidatedFunctionBase
	{
		public DateTimeFromPartsFunction() : base("DATETIMEFROMPARTS", 6, 7, 7)
		{
		}
		public override object Evaluate(object[] c)
		{
			this.ValidateArguments(c);
			int num;
			try
			{
				num = ValidatedFunctionBase.converter.ToInt32(c[0], 0);
			}
			catch (Exception)
			{
				string message = ErrorMessages.Format("Year is not a valid value.");
				throw ErrorMessages.CreateError("Function", message, new object[0]);
			}
			int num2;
			try
			{
				num2 = ValidatedFunctionBase.converter.ToInt32(c[1], 0);
			}
			catch (Exception)
			{
				string message2 = ErrorMessages.Format("Month is not a valid value.");
				throw ErrorMessages.CreateError("Function", message2, new object[0]);
			}
			int num3;
			try
			{
				num3 = ValidatedFunctionBase.converter.ToInt32(c[2], 0);
			}
			catch (Exception)
			{
				string message3 = ErrorMessages.Format("Day is not a valid value.");
				throw ErrorMessages.CreateError("Function", message3, new object[0]);
			}
			int num4;
			try
			{
				num4 = ValidatedFunctionBase.converter.ToInt32(c[3], 0);
			}
			catch (Exception)
			{
				string message4 = ErrorMessages.Format("Hour is not a valid value.");
				throw ErrorMessages.CreateError("Function", message4, new object[0]);
			}
			int num5;
			try
			{
				num5 = ValidatedFunctionBase.converter.ToInt32(c[4], 0);
			}
			catch (Exception)
			{
				string message5 = ErrorMessages.Format("Minutes is not a valid value.");
				throw ErrorMessages.CreateError("Function", message5, new object[0]);
			}
			int num6;
			try
			{
				num6 = ValidatedFunctionBase.converter.ToInt32(c[5], 0);
			}
			catch (Exception)
			{
				string message6 = ErrorMessages.Format("Seconds is not a valid value.");
				throw ErrorMessages.CreateError("Function", message6, new object[0]);
			}
			int num7;
			try
			{
				num7 = ValidatedFunctionBase.converter.ToInt32(c[6], 0);
			}
			catch (Exception)
			{
				string message7 = ErrorMessages.Format("Milliseconds are not a valid value.");
				throw ErrorMessages.CreateError("Function", message7, new object[0]);
			}
			// All seven values go to the constructor at once; exceptions it throws are not caught
			// here.
			object result2 = new DateValue(num, num2, num3, num4, num5, num6, num7);
			return result2;
		}
	}
	/// <summary>
	/// Returns Day() of the single argument after converting it to a DateValue, as a number rather
	/// than text.
	/// </summary>
	internal class DayFunction : ValidatedFunctionBase
	{
		public DayFunction() : base("DAY", 12, 1, 1)
		{
		}
		public override object Evaluate(object[] c)
		{
			this.ValidateArguments(c);
			DateValue dateValue = ValidatedFunctionBase.converter.ToValue(c[0], new DateValue());
			object obj = dateValue.Day();
			object result = obj;
			return result;
		}
	}
	/// <summary>
	/// Alias for DAY. It owns a DayFunction created in its constructor and passes the arguments
	/// straight to it, so validation and conversion happen in DayFunction.Evaluate, not here.
	/// </summary>
	internal class DayOfMonthFunction : ValidatedFunctionBase
	{
		private DayFunction dayFunction;
		public DayOfMonthFunction() : base("DAYOFMONTH", 12, 1, 1)
		{
			this.dayFunction = new DayFunction();
		}
		public override object Evaluate(object[] c)
		{
			object result = this.dayFunction.Evaluate(c);
			return result;
		}
	}
	/// <summary>
	/// Returns one more than DayOfWeekNumber(), the same figure DATEPART uses as num3 before
	/// datefirst is applied, but as a number rather than text.
	/// </summary>
	internal class DayOfWeekFunction : ValidatedFunctionBase
	{
		public DayOfWeekFunction() : base("DAYOFWEEK", 12, 1, 1)
		{
		}
		public override object Evaluate(object[] c)
		{
			this.ValidateArguments(c);
			DateValue dateValue = ValidatedFunctionBase.converter.ToValue(c[0], new DateValue());
			object result = (dateValue.DayOfWeekNumber() + 1);
			return result;
		}
	}
	/// <summary>
	/// Returns DayOfYear() of the single argument after converting it to a DateValue.
	/// </summary>
	internal class DayOfYearFunction : ValidatedFunctionBase
	{
		public DayOfYearFunction() : base("DAYOFYEAR", 12, 1, 1)
		{
		}
		public override object Evaluate(object[] c)
		{
			this.ValidateArguments(c);
			DateValue dateValue = ValidatedFunctionBase.converter.ToValue(c[0], new DateValue());
			object obj = dateValue.DayOfYear();
			object result = obj;
			return result;
		}
	}
	/// <summary>
	/// Holds one shared table from function name to IFunction, built on first use from the
	/// EvdeFen.Functions types rather than from the classes defined alongside it.
	/// </summary>
	internal class FunctionRegistry2
	{
		/// <summary>
		/// Null until the first GetFunctions call. After that every call returns this same table,
		/// so a change one caller makes to it is seen by all others.
		/// </summary>
		private static TypedHashtable<string, IFunction> functions;
		public static TypedHashtable<string, IFunction> GetFunctions()
		{
			// Built the first time the field is found null; later calls skip the whole block.
			bool flag = FunctionRegistry2.functions == null;
			if (flag)
			{
				FunctionRegistry2.functions = new TypedHashtable<string, IFunction>();
				// Keys are the upper-case names used for lookup, and each Replace call creates a
				// new function instance.
				FunctionRegistry2.functions.Replace("ABS", new EvdeFen.Functions.ABS());
				FunctionRegistry2.functions.Replace("EXPR", new EvdeFen.Functions.EXPR());
				FunctionRegistry2.functions.Replace("SUBSTRING", new EvdeFen.Functions.SUBSTRING());
				FunctionRegistry2.functions.Replace("JSON_EXTRACT", new EvdeFen.Functions.JSON_EXTRACT());
				FunctionRegistry2.functions.Replace("JSON_AVG", new EvdeFen.Functions.JSON_AVG());
				FunctionRegistry2.functions.Replace("JSON_COUNT", new EvdeFen.Functions.JSON_COUNT());
				FunctionRegistry2.functions.Replace("JSON_MAX", new EvdeFen.Functions.JSON_MAX());
				FunctionRegistry2.functions.Replace("JSON_MIN", new EvdeFen.Functions.JSON_MIN());
				FunctionRegistry2.functions.Replace("JSON_SUM", new EvdeFen.Functions.JSON_SUM());
				FunctionRegistry2.functions.Replace("CONCAT", new EvdeFen.Functions.CONCAT());
				FunctionRegistry2.functions.Replace("UPPER", new EvdeFen.Functions.UPPER());
				FunctionRegistry2.functions.Replace("ASCII", new EvdeFen.Functions.ASCII());
				FunctionRegistry2.functions.Replace("CHAR", new EvdeFen.Functions.CHAR());
				FunctionRegistry2.functions.Replace("CHARINDEX", new EvdeFen.Functions.CHARINDEX());
				FunctionRegistry2.functions.Replace("INDEXOF", new EvdeFen.Functions.INDEXOF());
				FunctionRegistry2.functions.Replace("CONTAINS", new EvdeFen.Functions.CONTAINS());
				FunctionRegistry2.functions.Replace("LEN", new EvdeFen.Functions.LEN());
				FunctionRegistry2.functions.Replace("LTRIM", new EvdeFen.Functions.LTRIM());
				FunctionRegistry2.functions.Replace("NCHAR", new EvdeFen.Functions.NCHAR());
				FunctionRegistry2.functions.Replace("SOUNDEX", new EvdeFen.Functions.SOUNDEX());
				FunctionRegistry2.functions.Replace("SPACE", new EvdeFen.Functions.SPACE());
				FunctionRegistry2.functions.Replace("TRIM", new EvdeFen.Functions.TRIM());
				FunctionRegistry2.functions.Replace("RTRIM", new EvdeFen.Functions.RTRIM());
				FunctionRegistry2.functions.Replace("UNICODE", new EvdeFen.Functions.UNICODE());
				FunctionRegistry2.functions.Replace("PATINDEX", new EvdeFen.Functions.PATINDEX());
				FunctionRegistry2.functions.Replace("STR", new EvdeFen.Functions.STR());
				FunctionRegistry2.functions.Replace("QUOTENAME", new EvdeFen.Functions.QUOTENAME());
				FunctionRegistry2.functions.Replace("STUFF", new EvdeFen.Functions.STUFF());
				FunctionRegistry2.functions.Replace("REPLACE", new EvdeFen.Functions.REPLACE());
				FunctionRegistry2.functions.Replace("FORMAT", new EvdeFen.Functions.FORMAT());
				FunctionRegistry2.functions.Replace("REPLICATE", new EvdeFen.Functions.REPLICATE());
				FunctionRegistry2.functions.Replace("LEFT", new EvdeFen.Functions.LEFT());
				FunctionRegistry2.functions.Replace("REVERSE", new EvdeFen.Functions.REVERSE());
				FunctionRegistry2.functions.Replace("RIGHT", new EvdeFen.Functions.RIGHT());
				FunctionRegistry2.functions.Replace("LOWER", new EvdeFen.Functions.LOWER());
				FunctionRegistry2.functions.Replace("STARTSWITH", new EvdeFen.Functions.STARTSWITH());
				FunctionRegistry2.functions.Replace("ENDSWITH", new EvdeFen.Functions.ENDSWITH());
				FunctionRegistry2.functions.Replace("XML_EXTRACT", new EvdeFen.Functions.XML_EXTRACT());
				FunctionRegistry2.functions.Replace("ISNULL", new EvdeFen.Functions.ISNULL());
				FunctionRegistry2.functions.Replace("TOSTRING", new EvdeFen.Functions.TOSTRING());
				FunctionRegistry2.functions.Replace("CURRENT_TIMESTAMP", new EvdeFen.Functions.CURRENT_TIMESTAMP());
				FunctionRegistry2.functions.Replace("DATEFROMPARTS", new EvdeFen.Functions.DATEFROMPARTS());
				FunctionRegistry2.functions.Replace("DATENAME", new EvdeFen.Functions.DATENAME());
				FunctionRegistry2.functions.Replace("DATEPART", new EvdeFen.Functions.DATEPART());
				FunctionRegistry2.functions.Replace("DATETIME2FROMPARTS", new EvdeFen.Functions.DATETIME2FROMPARTS());
				FunctionRegistry2.functions.Replace("EOMONTH", new EvdeFen.Functions.EOMONTH());
				FunctionRegistry2.functions.Replace("SMALLDATETIMEFROMPARTS", new EvdeFen.Functions.SMALLDATETIMEFROMPARTS());
				FunctionRegistry2.functions.Replace("ISDATE", new EvdeFen.Functions.ISDATE());
				FunctionRegistry2.functions.Replace("SYSUTCDATETIME", new EvdeFen.Functions.SYSUTCDATETIME());
				FunctionRegistry2.functions.Replace("DATETIMEFROMPARTS", new EvdeFen.Functions.DATETIMEFROMPARTS());
				FunctionRegistry2.functions.Replace("SYSUTCDATETIME", new EvdeFen.Functions.SYSUTCDATETIME());
				FunctionRegistry2.functions.Replace("TIMEFROMPARTS", new EvdeFen.Functions.TIMEFROMPARTS());
				FunctionRegistry2.functions.Replace("YEAR", new EvdeFen.Functions.YEAR());
				FunctionRegistry2.functions.Replace("MONTH", new EvdeFen.Functions.MONTH());
				FunctionRegistry2.functions.Replace("DAY", new EvdeFen.Functions.DAY());
				FunctionRegistry2.functions.Replace("DATEDIFF", new EvdeFen.Functions.DATEDIFF());
				FunctionRegistry2.functions.Replace("DATEADD", new EvdeFen.Functions.DATEADD());
				FunctionRegistry2.functions.Replace("FROM_UNIXTIME", new EvdeFen.Functions.FROM_UNIXTIME());
				FunctionRegistry2.functions.Replace("ACOS", new EvdeFen.Functions.ACOS());
				FunctionRegistry2.functions.Replace("ASIN", new EvdeFen.Functions.ASIN());
				FunctionRegistry2.functions.Replace("ATAN", new EvdeFen.Functions.ATAN());
				FunctionRegistry2.functions.Replace("ATN2", new EvdeFen.Functions.ATN2());
				FunctionRegistry2.functions.Replace("CEILING", new EvdeFen.Functions.CEILING());
				FunctionRegistry2.functions.Replace("COS", new EvdeFen.Functions.COS());
				FunctionRegistry2.functions.Replace("COT", new EvdeFen.Functions.COT());
				FunctionRegistry2.functions.Replace("DEGREES", new EvdeFen.Functions.DEGREES());
				FunctionRegistry2.functions.Replace("EXP", new EvdeFen.Functions.EXP());
				FunctionRegistry2.functions.Replace("FLOOR", new EvdeFen.Functions.FLOOR());
				FunctionRegistry2.functions.Replace("LOG", new EvdeFen.Functions.LOG());
				FunctionRegistry2.functions.Replace("LOG10", new EvdeFen.Functions.LOG10());
				FunctionRegistry2.functions.Replace("PI", new EvdeFen.Functions.PI());
				FunctionRegistry2.functions.Replace("POWER", new EvdeFen.Functions.POWER());
				FunctionRegistry2.functions.Replace("RADIANS", new EvdeFen.Functions.RADIANS());
				FunctionRegistry2.functions.Replace("RAND", new EvdeFen.Functions.RAND());
				FunctionRegistry2.functions.Replace("ROUND", new EvdeFen.Functions.ROUND());
				FunctionRegistry2.functions.Replace("SIGN", new EvdeFen.Functions.SIGN());
				FunctionRegistry2.functions.Replace("SIN", new EvdeFen.Functions.SIN());
				FunctionRegistry2.functions.Replace("SQRT", new EvdeFen.Functions.SQRT());
				FunctionRegistry2.functions.Replace("SQUARE", new EvdeFen.Functions.SQUARE());
				FunctionRegistry2.functions.Replace("TAN", new EvdeFen.Functions.TAN());
				FunctionRegistry2.functions.Replace("CURRENT_DATE", new EvdeFen.Functions.CURRENT_DATE());
				FunctionRegistry2.functions.Replace("GETDATE", new EvdeFen.Functions.GETDATE());
				FunctionRegistry2.functions.Replace("GETUTCDATE", new EvdeFen.Functions.GETUTCDATE());
				FunctionRegistry2.functions.Replace("SYSDATETIME", new EvdeFen.Functions.SYSDATETIME());
				FunctionRegistry2.functions.Replace("STRTODATE", new EvdeFen.Functions.STRTODATE());
				FunctionRegistry2.functions.Replace("HEX", new EvdeFen.Functions.HEX());
				FunctionRegistry2.functions.Replace("FDQUARTER", new EvdeFen.Functions.FDQUARTER());
				FunctionRegistry2.functions.Replace("LDQUARTER", new EvdeFen.Functions.LDQUARTER());
				FunctionRegistry2.functions.Replace("FDMONTH", new EvdeFen.Functions.FDMONTH());
				FunctionRegistry2.functions.Replace("LDMONTH", new EvdeFen.Functions.LDMONTH());
				FunctionRegistry2.functions.Replace("FDWEEK", new EvdeFen.Functions.FDWEEK());
				FunctionRegistry2.functions.Replace("LDWEEK", new EvdeFen.Functions.LDWEEK());
				FunctionRegistry2.functions.Replace("NEGATE", new EvdeFen.Functions.NEGATE());
				FunctionRegistry2.functions.Replace("QUARTER", new EvdeFen.Functions.QUARTER());
				FunctionRegistry2.functions.Replace("MOD", new EvdeFen.Functions.MOD());
				FunctionRegistry2.functions.Replace("WEEK", new EvdeFen.Functions.WEEK());
				FunctionRegistry2.functions.Replace("HOUR", new EvdeFen.Functions.HOUR());
				FunctionRegistry2.functions.Replace("MINUTE", new EvdeFen.Functions.MINUTE());
				FunctionRegistry2.functions.Replace("SECOND", new EvdeFen.Functions.SECOND());
				FunctionRegistry2.functions.Replace("DAYOFWEEK", new EvdeFen.Functions.DAYOFWEEK());
				FunctionRegistry2.functions.Replace("DAYOFMONTH", new EvdeFen.Functions.DAYOFMONTH());
				FunctionRegistry2.functions.Replace("DAYOFYEAR", new EvdeFen.Functions.DAYOFYEAR());
				FunctionRegistry2.functions.Replace("LOCATE", new EvdeFen.Functions.LOCATE());
				FunctionRegistry2.functions.Replace("ATAN2", new EvdeFen.Functions.ATAN2());
				FunctionRegistry2.functions.Replace("CHAR_LENGTH", new EvdeFen.Functions.CHAR_LENGTH());
				FunctionRegistry2.functions.Replace("OCTET_LENGTH", new EvdeFen.Functions.OCTET_LENGTH());
			}
			return FunctionRegistry2.functions;
		}
	}
	/// <summary>
	/// Converts an angle from radians to degrees.
	/// </summary>
	internal class DegreesFunction : ValidatedFunctionBase
	{
		public DegreesFunction() : base("DEGREES", 8, 1, 1)
		{
		}
		public override object Evaluate(object[] c)
		{
			this.ValidateArguments(c);
			double num = ValidatedFunctionBase.converter.ToDouble(c[0], 0.0);
			// 57.29577951308232 is 180 / π, so an argument of π gives 180 and 1 gives about 57.3.
			object obj = num * 57.29577951308232;
			object result = obj;
			return result;
		}
	}
	/// <summary>
	/// Tests, ignoring case, whether the first argument's text ends with the second argument's
	/// text.
	/// </summary>
	internal class EndsWithFunction : ValidatedFunctionBase
	{
		public EndsWithFunction() : base("ENDSWITH", 11, 2, 2)
		{
		}
		public override object Evaluate(object[] c)
		{
			this.ValidateArguments(c);
			object result;
			// A null first argument is not an error and yields boolean false, while non-null
			// arguments yield the integer 1 or 0, so callers get two result types.
			bool flag2 = c[0] == null;
			if (flag2)
			{
				result = false;
			}
			else
			{
				// A null suffix is rejected only after the first argument is known to be non-null.
				bool flag3 = c[1] == null;
				if (flag3)
				{
					string message = ErrorMessages.Format("The parameter is not a valid value.");
					throw ErrorMessages.CreateError("Function", message, new object[0]);
				}
				// Both texts are upper-cased so that case is ignored; string.EndsWith(string)
				// compares using the current culture.
				string text = ValidatedFunctionBase.converter.ToText(c[0], "").ToUpper();
				string value = ValidatedFunctionBase.converter.ToText(c[1], "").ToUpper();
				result = (text.EndsWith(value) ? 1 : 0);
			}
			return result;
		}
	}
	/// <summary>
	/// Returns the last day of the month of a start date, optionally moved by a whole number of
	/// months.
	/// </summary>
	internal class EomonthFunction2 : ValidatedFunctionBase
	{
		public EomonthFunction2() : base("EOMONTH", 5, 1, 2)
		{
		}
		public override object Evaluate(object[] c)
		{
			this.ValidateArguments(c);
			// Null is rejected first; text that converts to empty is rejected further down with
			// the start_date message.
			bool flag2 = c[0] == null;
			if (flag2)
			{
				string message = ErrorMessages.Format("The parameter is not a valid value.");
				throw ErrorMessages.CreateError("Function", message, new object[0]);
			}
			string text = ValidatedFunctionBase.converter.ToText(c[0], null);
			string text2 = "";
			bool flag3 = c.Length > 1;
			if (flag3)
			{
				text2 = ValidatedFunctionBase.converter.ToText(c[1], null);
			}
			int num = 0;
			bool flag4 = text == null || text.Length <= 0;
			if (flag4)
			{
				string message2 = ErrorMessages.Format("The value for start_date is not a valid date.");
				throw ErrorMessages.CreateError("Function", message2, new object[0]);
			}
			DateValue dateValue;
			try
			{
				// A conversion failure becomes the start_date error; DateValue(0L) is the fallback
				// handed to the converter.
				dateValue = ValidatedFunctionBase.converter.ToValue(text, new DateValue(0L));
			}
			catch (Exception)
			{
				string message3 = ErrorMessages.Format("The value for start_date is not a valid date.");
				throw ErrorMessages.CreateError("Function", message3, new object[0]);
			}
			// A missing or empty second argument leaves the offset at 0, which gives the end of
			// the start date's own month.
			bool flag5 = text2 != null && text2.Length > 0;
			if (flag5)
			{
				try
				{
					num = ValidatedFunctionBase.converter.ToInt32(text2, 0);
				}
				catch (Exception)
				{
					string message4 = ErrorMessages.Format("The value for month_to_add must be an integer.");
					throw ErrorMessages.CreateError("Function", message4, new object[0]);
				}
			}
			// Moves to the month after the target, builds the first of that month and steps back
			// one day. A January start with month_to_add 1 moves two months to March, builds the
			// first of March and ends on the last day of February. Starting from the first of the
			// month means the start's day number plays no part in the result.
			dateValue.AddMonths(num + 1);
			DateValue dateValue2 = new DateValue(dateValue.Year(), dateValue.Month(), 1);
			dateValue2.AddDays(-1);
			object result = dateValue2;
			return result;
		}
	}
	/// <summary>
	/// Returns e raised to the power of the argument.
	/// </summary>
	internal class ExpFunction2 : ValidatedFunctionBase
	{
		public ExpFunction2() : base("EXP", 8, 1, 1)
		{
		}
		public override object Evaluate(object[] c)
		{
			this.ValidateArguments(c);
			bool flag2 = c[0] == null;
			if (flag2)
			{
				string message = ErrorMessages.Format("The parameter is not a valid value.");
				throw ErrorMessages.CreateError("Function", message, new object[0]);
			}
			// The argument is converted to float, so it carries only single precision before being
			// widened for Math.Pow. 1f is the converter's fallback, and an argument of 1 gives e.
			float p = ValidatedFunctionBase.converter.ToSingle(c[0], 1f);
			object obj = Math.Pow(2.718281828459045, (double)p);
			object result = obj;
			return result;
		}
	}
	/// <summary>
	/// Evaluates either a binary operator with its two operands as separate arguments, or an
	/// expression string given as the first argument.
	/// </summary>
	internal class ExprFunction : ValidatedFunctionBase
	{
		public ExprFunction() : base("EXPR", -99, 1, 3)
		{
		}
		/// <summary>
		/// Maps six operator tokens, compared exactly with no trimming, to SqlOperationType; any
		/// other text, including a symbol with spaces around it, throws the invalid syntax error
		/// naming that text.
		/// </summary>
		public static SqlOperationType ParseOperator(string c)
		{
			bool flag = c.Equals("||");
			SqlOperationType result;
			if (flag)
			{
				result = SqlOperationType.CONCAT;
			}
			else
			{
				bool flag2 = c.Equals("+");
				if (flag2)
				{
					result = SqlOperationType.PLUS;
				}
				else
				{
					bool flag3 = c.Equals("-");
					if (flag3)
					{
						result = SqlOperationType.MINUS;
					}
					else
					{
						bool flag4 = c.Equals("*");
						if (flag4)
						{
							result = SqlOperationType.MULTIPLY;
						}
						else
						{
							bool flag5 = c.Equals("/");
							if (flag5)
							{
								result = SqlOperationType.DIVIDE;
							}
							else
							{
								bool flag6 = c.Equals("%");
								if (flag6)
								{
									result = SqlOperationType.MODULUS;
								}
								else
								{
									throw ErrorMessages.CreateError("Function", ErrorMessages.Format("Invalid expression syntax {0}.", new object[]
									{
										c
									}), new object[0]);
								}
							}
						}
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Returns true on every call, whatever the arguments.
		/// </summary>
		public override bool IsAggregate()
		{
			bool result = true;
			return result;
		}
		public override object Evaluate(object[] c)
		{
			this.ValidateArguments(c);
			object result;
			// Three arguments mean operator, left and right. With fewer, only the first is used
			// and a second argument is ignored.
			if (c.Length == 3)
			{
				// A null operator becomes empty text, which ParseOperator rejects.
				string text = (c[0] != null) ? ("" + c[0]) : "";
				SqlOperationType operatorType = ExprFunction.ParseOperator(text);
				SqlValue left;
				// Non-null operands are wrapped as STRING values from their text form and null
				// ones as NULL values; how strings combine under each operator is left to
				// SqlOperationExpression.
				if (c[1] == null)
				{
					left = new SqlValue(SqlValueType.NULL, (string)null);
				}
				else
				{
					left = new SqlValue(SqlValueType.STRING, "" + c[1]);
				}
				SqlValue right;
				if (c[2] == null)
				{
					right = new SqlValue(SqlValueType.NULL, (string)null);
				}
				else
				{
					right = new SqlValue(SqlValueType.STRING, "" + c[2]);
				}
				SqlValue sqlValue = new SqlOperationExpression(operatorType, new SqlValueExpression(left), new SqlValueExpression(right)).Evaluate();
				// A NULL-typed result comes back as C# null; any other result comes back as the
				// original value held by the SqlValue.
				bool flag = sqlValue.GetValueType() == SqlValueType.NULL;
				if (flag)
				{
					result = null;
					return result;
				}
				result = sqlValue.GetOriginalValue();
			}
			else
			{
				bool flag2 = c[0] is string;
				if (flag2)
				{
					string expr = (string) c[0];
					// A null or empty expression string is returned as it is, without parsing.
					bool flag3 = Utilities.IsNullOrEmpty(expr);
					if (flag3)
					{
						result = expr;
						return result;
					}
					try
					{
						// Parses the text and returns the result of EvaluateToString called with
						// null.
						object obj = Expression2.Parse(expr).EvaluateToString(null);
					    result = obj;
					}
					catch (ExpressionException ex)
					{
						string text2 = "";
						// A positive error position adds the expression on its own line with a
						// caret under it: position 5 writes four spaces and then ^ under the fifth
						// character. A position of zero or less gives the message with no marker.
						int num = ex.GetErrorPosition();
						bool flag4 = num > 0;
						if (flag4)
						{
							text2 = text2 + Utilities.NewLine + expr + Utilities.NewLine;
							int num2 = 0;
							while (num2 < ex.GetErrorPosition() - 1)
							{
								text2 += " ";
								num2++;
							}
							text2 += "^";
						}
						throw ErrorMessages.CreateError("Function", ErrorMessages.Format("Invalid expression syntax {0}.", new object[]
						{
							text2
						}), new object[0]);
					}
				}
				else
				{
					// A first argument that is not a string is passed back unchanged.
					result = c[0];
				}
			}
			return result;
		}
	}
	/// <summary>
	/// Returns the first day of the date's month after an optional month offset; only year, month
	/// and 1 are used, so the time of day is dropped.
	/// </summary>
	internal class FirstDayOfMonthFunction : ValidatedFunctionBase
	{
		public FirstDayOfMonthFunction() : base("FDMONTH", 6, 1, 2)
		{
		}
		public override object Evaluate(object[] c)
		{
			this.ValidateArguments(c);
			// DateValue.CreateNow() is the converter's fallback for the first argument.
			DateValue dateValue = ValidatedFunctionBase.converter.ToValue(c[0], DateValue.CreateNow());
			bool flag2 = c.Length >= 2;
			if (flag2)
			{
				int num = ValidatedFunctionBase.converter.ToInt32(c[1], 0);
				dateValue.AddMonths(num);
			}
			object obj = new DateValue(dateValue.Year(), dateValue.Month(), 1);
			object result = obj;
			return result;
		}
	}
	/// <summary>
	/// Returns the first day of the quarter holding the date, after an optional offset counted in
	/// quarters.
	/// </summary>
	internal class FirstDayOfQuarterFunction : ValidatedFunctionBase
	{
		public FirstDayOfQuarterFunction() : base("FDQUARTER", 6, 1, 2)
		{
		}
		public override object Evaluate(object[] c)
		{
			this.ValidateArguments(c);
			DateValue dateValue = ValidatedFunctionBase.converter.ToValue(c[0], DateValue.CreateNow());
			bool flag2 = c.Length >= 2;
			if (flag2)
			{
				int num = ValidatedFunctionBase.converter.ToInt32(c[1], 0);
				// The offset counts quarters, so an offset of 1 adds three months before the
				// quarter start is found.
				dateValue.AddMonths(num * 3);
			}
			// C# evaluates -1 * (month - 1) first and then % 3, and the remainder keeps the sign
			// of the left side, giving 0, -1 or -2. Month 5 gives -4 % 3 = -1 and moves to April,
			// month 3 gives -2 and moves to January, and month 1 stays put.
			dateValue.AddMonths(-1 * (dateValue.Month() - 1) % 3);
			object obj = new DateValue(dateValue.Year(), dateValue.Month(), 1);
			object result = obj;
			return result;
		}
	}
	/// <summary>
	/// Returns the start of the week holding the date, optionally moved by whole weeks, without the
	/// time of day.
	/// </summary>
	internal class FirstDayOfWeekFunction : ValidatedFunctionBase
	{
		public FirstDayOfWeekFunction() : base("FDWEEK", 6, 1, 2)
		{
		}
		public override object Evaluate(object[] c)
		{
			this.ValidateArguments(c);
			DateValue dateValue = ValidatedFunctionBase.converter.ToValue(c[0], DateValue.CreateNow());
			// Steps back DayOfWeekNumber() days, so a date whose number is 3 moves back three days
			// to the start of its week as DayOfWeekNumber counts it.
			dateValue.AddDays(-dateValue.DayOfWeekNumber());
			bool flag2 = c.Length >= 2;
			if (flag2)
			{
				int num = ValidatedFunctionBase.converter.ToInt32(c[1], 0);
				// Each offset unit is seven days, and the offset is applied after moving to the
				// week start.
				dateValue.AddDays(7 * num);
			}
			// Rebuilding from year, month and day drops the time.
			object obj = new DateValue(dateValue.Year(), dateValue.Month(), dateValue.Day());
			object result = obj;
			return result;
		}
	}
	/// <summary>
	/// Rounds the argument down and returns it as an integer.
	/// </summary>
	internal class FloorFunction : ValidatedFunctionBase
	{
		public FloorFunction() : base("FLOOR", 11, 1, 1)
		{
		}
		public override object Evaluate(object[] c)
		{
			this.ValidateArguments(c);
			bool flag2 = c[0] == null;
			if (flag2)
			{
				string message = ErrorMessages.Format("The parameter is not a valid value.");
				throw ErrorMessages.CreateError("Function", message, new object[0]);
			}
			// Math.Floor rounds toward negative infinity, so -2.5 gives -3 and 2.5 gives 2; the
			// double result is boxed and converted with ToInt32.
			double value = ValidatedFunctionBase.converter.ToDouble(c[0], 0.0);
			object obj = ValidatedFunctionBase.converter.ToInt32((object)Math.Floor(value), 0);
			object result = obj;
			return result;
		}
	}
	/// <summary>
	/// Formats a date or a number with a format string, with an optional culture used for parsing
	/// date text.
	/// </summary>
	internal class FormatFunction : ValidatedFunctionBase
	{
		public FormatFunction() : base("FORMAT", 16, 2, 3)
		{
		}
		public override object Evaluate(object[] c)
		{
			this.ValidateArguments(c);
			object result;
			object obj = c[0];
			bool flag2 = obj == null;
			if (flag2)
			{
				// Null input gives null without looking at the format.
				result = null;
			}
			else
			{
				string text = null;
				string culture = null;
				// The format is the second argument in both cases; the third, when present, is
				// read as a culture name.
				bool flag3 = c.Length > 2;
				if (flag3)
				{
					text = ValidatedFunctionBase.converter.ToText(c[1], null);
					culture = ValidatedFunctionBase.converter.ToText(c[2], null);
				}
				else
				{
					text = ValidatedFunctionBase.converter.ToText(c[1], null);
				}
				bool flag4 = obj is string;
				if (flag4)
				{
					// A string is first tried as a date, with the culture when one was given. Any
					// exception, including one from an unknown culture name, is swallowed, and the
					// string then goes on to the decimal attempt below.
					try
					{
						DateValue dateValue;
						bool flag5 = culture != null;
						if (flag5)
						{
							dateValue = DateValue.ParseWithCulture((string)obj, false, new System.Globalization.CultureInfo(culture));
						}
						else
						{
							dateValue = DateValue.Parse((string)obj);
						}
						result = dateValue.Format(text);
						return result;
					}
					catch (Exception)
					{
					}
				}
				else
				{
					bool flag6 = obj is DateValue;
					if (flag6)
					{
						result = ((DateValue)obj).Format(text);
						return result;
					}
				}
				// Values that are neither DateValue nor string, and strings that failed date
				// parsing, are tried as decimals with NumberStyles.Any and invariant parsing;
				// decimal.ToString(text) formats with the current culture, and the culture
				// argument plays no part here.
				string s = obj.ToString();
				decimal num;
				bool flag7 = decimal.TryParse(s, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out num);
				if (flag7)
				{
					result = num.ToString(text);
				}
				else
				{
					// Anything that does not parse as a decimal is returned unchanged.
					result = obj;
				}
			}
			return result;
		}
	}
	/// <summary>
	/// Converts a Unix timestamp to a DateValue, reading it as seconds unless the second argument
	/// is false, in which case it is read as milliseconds.
	/// </summary>
	internal class FromUnixTimeFunction : ValidatedFunctionBase
	{
		public FromUnixTimeFunction() : base("FROM_UNIXTIME", 6, 1, 2)
		{
		}
		public override object Evaluate(object[] c)
		{
			this.ValidateArguments(c);
			// -1 is the fallback handed to ToInt64.
			long num = ValidatedFunctionBase.converter.ToInt64(c[0], -1L);
			bool flag2 = true;
			bool flag3 = c.Length > 1;
			if (flag3)
			{
				flag2 = ValidatedFunctionBase.converter.ToBoolean(c[1], true);
			}
			bool flag4 = flag2;
			if (flag4)
			{
				// Seconds become milliseconds: 86400 becomes 86,400,000, one day after the epoch.
				num *= 1000L;
			}
			DateValue dateValue = this.ToDateValue(num);
			object result = dateValue;
			return result;
		}
		/// <summary>
		/// Adds the millisecond count to midnight at the Unix epoch in UTC. A result outside
		/// DateTime's range makes AddMilliseconds throw, and that exception's message is reissued
		/// through CreateError.
		/// </summary>
		private DateValue ToDateValue(long c)
		{
			try
			{
				DateTime e = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
				return new DateValue(e.AddMilliseconds((double)c));
			}
			catch (Exception ex)
			{
				throw ErrorMessages.CreateError("Function", ex.Message, new object[0]);
			}
		}
	}
	/// <summary>
	/// Supplies Japanese versions of the English error messages used by these functions, and sends
	/// formatting and error creation through Localizer with one shared instance.
	/// </summary>
	internal class ErrorMessages : ITranslator
	{
		/// <summary>
		/// Keyed by the English message exactly as callers pass it to Format; the value is what
		/// Localize returns for the Japanese culture, and some values are the same English text.
		/// </summary>
		private TypedHashtable<string, string> translations = null;
		/// <summary>
		/// Protected, so code outside the class uses the static Instance.
		/// </summary>
		protected ErrorMessages()
		{
			this.translations = new TypedHashtable<string, string>();
			this.translations.Replace("The parameter is not a valid value.", "The parameter is not a valid value.");
			this.translations.Replace("Convert String to Date fail.", "Convert String to Date fail.");
			this.translations.Replace("{0}  For xpath = {1}.", "{0}  For xpath = {1}.");
			this.translations.Replace("Invalid path :{0}, {1}.", "Invalid path :{0}, {1}.");
			this.translations.Replace("Invalid expression syntax {0}.", "Invalid expression syntax {0}.");
			this.translations.Replace("The value {0} is not a numeric.", "The value {0} is not a numeric.");
			this.translations.Replace("The parameters can't be null.", "The parameters can't be null.");
			this.translations.Replace("You must set {0} to {1} parameters.", "You must set {0} - {1} parameters.");
			this.translations.Replace("It doesn't support to convert the '{0}' to '{1}'.", "It doesn't support to convert the '{0}' to '{1}'.");
			this.translations.Replace("You must set one parameter.", "1つのパラメータを設定する必要があります。");
			this.translations.Replace("Two parameters are required.", "2つのパラメータを設定する必要があります。");
			this.translations.Replace("You must set three parameters.", "3つのパラメータを設定する必要があります。");
			this.translations.Replace("You must set four parameters.", "4つのパラメータを設定する必要があります。");
			this.translations.Replace("You must set five parameters.", "5つのパラメータを設定する必要があります。");
			this.translations.Replace("You must set seven parameters.", "7つのパラメータを設定する必要があります。");
			this.translations.Replace("Eight parameters are required.", "8つのパラメータを設定する必要があります。");
			this.translations.Replace("At least one parameter is required.", "少なくとも1つのパラメータを設定する必要があります。");
			this.translations.Replace("You must set at least two parameters.", "少なくとも2つのパラメータを設定する必要があります。");
			this.translations.Replace("You must set two parameters.", "最大で2つのパラメータを設定することができます。");
			this.translations.Replace("You can set at most three parameters.", "最大で3つのパラメータを設定することができます。");
			this.translations.Replace("You must provide a number to convert.", "変換する数値を設定する必要があります。");
			this.translations.Replace("You must specify a positive number for the length.", "長さの値に正数を設定する必要があります。");
			this.translations.Replace("You must provide a positive number for the decimal parameter.", "小数のパラメータの値に正数を設定する必要があります。");
			this.translations.Replace("You must specify an integer for the start position.", "開始位置の値に整数を指定する必要があります。");
			this.translations.Replace("You must specify an integer for the length.", "長さの値に整数を指定する必要があります。");
			this.translations.Replace("You must provide a positive number for the repeat count.", "繰り返して集計するために正数を設定する必要があります。");
			this.translations.Replace("The count value requires a positive number.", "集計する値に正数を設定する必要があります。");
			this.translations.Replace("You must provide a positive number for the characters to count.", "集計する文字の値に正数を設定する必要があります。");
			this.translations.Replace("Year is not a valid value.", "年の値が無効です。");
			this.translations.Replace("Month is not a valid value.", "月の値が無効です。");
			this.translations.Replace("Day is not a valid value.", "日付の値が無効です。");
			this.translations.Replace("The date part cannot be null.", "datepartの値をnullにすることはできません。");
			this.translations.Replace("Invalid date-time string.", "値は有効な日時文字列ではありません！");
			this.translations.Replace("TZoffset is not yet supported.", "TZoffsetはまだサポートされていません。");
			this.translations.Replace("You must specify a positive number for the length.", "長さの値に正数を指定する必要があります。");
			this.translations.Replace("No parameters are accepted.", "引数はありません。");
			this.translations.Replace("Invalid date-part string.", "datepartの文字列が無効です！");
			this.translations.Replace("The datefirst parameter must be an integer from 1 to 7.", "datefirstパラメータの値は、1～7間の整数値である必要があります。");
			this.translations.Replace("Hour is not a valid value.", "時間の値が無効です。");
			this.translations.Replace("Seconds is not a valid value.", "秒の値が無効です。");
			this.translations.Replace("Minutes is not a valid value.", "分の値が無効です。");
			this.translations.Replace("Fraction is not valid.", "小数部分の値が無効です。");
			this.translations.Replace("Precision parameter is not valid.", "有効桁数の値が無効です。");
			this.translations.Replace("Hour is not a valid value.", "時間の値が無効です。");
			this.translations.Replace("Milliseconds are not a valid value.", "ミリ秒の値が無効です！");
			this.translations.Replace("The value for start_date is not a valid date.", "start_dateは有効な日付ではありません。");
			this.translations.Replace("The value for month_to_add must be an integer.", "month_to_addは整数値である必要があります。");
			this.translations.Replace("Value of hour does not fall into the valid range.", "Value of hour does not fall into the valid range.");
			this.translations.Replace("Value of minute does not fall into the valid range.", "Value of minute does not fall into the valid range.");
			this.translations.Replace("Value of seconds does not fall into the valid range.", "Value of seconds does not fall into the valid range.");
			this.translations.Replace("Value of precision does not fall into the valid range.", "Value of precision does not fall into the valid range.");
			this.translations.Replace("The value is not a valid datetime. Provided [{0}].", "値は有効な日時文字列ではありません。[{0}]が提供されています。");
			this.translations.Replace("Year is not yet supported.", "年はまだサポートされていません。");
			this.translations.Replace("Quarter is not yet supported.", "四半期はまだサポートされていません。");
			this.translations.Replace("Month is not yet supported.", "月はまだサポートされていません。");
			this.translations.Replace("Dayofyear is not yet supported.", "年間積算日はまだサポートされていません。");
			this.translations.Replace("Week is not yet supported.", "週はまだサポートされていません。");
			this.translations.Replace("Weekday is not yet supported.", "曜日はまだサポートされていません。");
			this.translations.Replace("Microsecond is not yet supported.", "マイクロ秒はまだサポートされていません。");
			this.translations.Replace("Nanosecond is not yet supported.", "ナノ秒はまだサポートされていません。");
			this.translations.Replace("Invalid date part string [{0}],", "datepartの文字列が無効です。[{0}]。");
			this.translations.Replace("Wrong interval specified.", "Wrong interval specified.");
			this.translations.Replace("Invalid dataTypes for Function NEGATE.", "Invalid dataTypes for Function NEGATE.");
		}
		/// <summary>
		/// Explicit ITranslator member that passes the culture and text on to Localize.
		/// </summary>
		string ITranslator.v(string culture, string text) { return Localize(culture, text); }
		/// <summary>
		/// Returns the translation only when c equals Localizer.JapaneseCulture and the table has
		/// an entry for e; otherwise e comes back unchanged. c must not be null, because Equals is
		/// called on it.
		/// </summary>
		public string Localize(string c, string e)
		{
			string result = e;
			bool flag = c.Equals(Localizer.JapaneseCulture);
			if (flag)
			{
				string text = this.translations.Get(e);
				bool flag2 = text != null;
				if (flag2)
				{
					result = text;
				}
			}
			string result2 = result;
			return result2;
		}
		public static string Format(string c, params object[] e)
		{
			// Passes the shared Instance to Localizer.Translate together with the message and its
			// arguments.
			string result = Localizer.Translate(ErrorMessages.Instance, c, e);
			return result;
		}
		public static NamedException CreateError(string c, string e, params object[] g)
		{
			// Builds the NamedException that callers throw; every caller in this code passes
			// "Function" as c.
			NamedException result = Localizer.CreateError(ErrorMessages.Instance, c, e, g);
			return result;
		}
		/// <summary>
		/// Created when the class is first used; Format and CreateError both rely on it.
		/// </summary>
		public static ErrorMessages Instance = new ErrorMessages();
	}
	/// <summary>
	/// Returns the current timestamp by creating a new CURRENT_TIMESTAMP for each call and passing
	/// it the same argument array.
	/// </summary>
	internal class GetDateFunction : ValidatedFunctionBase
	{
		public GetDateFunction() : base("GETDATE", 6, 0, 0)
		{
		}
		public override object Evaluate(object[] c)
		{
			this.ValidateArguments(c);
			// A fresh instance per call, so nothing is kept between evaluations.
			EvdeFen.Functions.CURRENT_TIMESTAMP currentTimestamp = new EvdeFen.Functions.CURRENT_TIMESTAMP();
			object obj = currentTimestamp.Evaluate(c);
			object result = obj;
			return result;
		}
	}
	/// <summary>
	/// Returns the current UTC date and time by creating a new SYSUTCDATETIME for each call and
	/// passing it the same argument array.
	/// </summary>
	internal class GetUtcDateFunction : ValidatedFunctionBase
	{
		public GetUtcDateFunction() : base("GETUTCDATE", 6, 0, 0)
		{
		}
		public override object Evaluate(object[] c)
		{
			this.ValidateArguments(c);
			EvdeFen.Functions.SYSUTCDATETIME sysUtcDateTime = new EvdeFen.Functions.SYSUTCDATETIME();
			object obj = sysUtcDateTime.Evaluate(c);
			object result = obj;
			return result;
		}
	}
}
