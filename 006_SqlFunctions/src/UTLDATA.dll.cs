/*
 * Implements scalar SQL functions, one class per function, each deriving from
 * ValidatedFunctionBase and giving its function name to the base constructor. Each Evaluate
 * receives the call's arguments as an object array, runs ValidateArguments first (ATAN2 through
 * its inner instance), converts arguments through the shared converter, and computes its result
 * with System.Math, string operations or DateValue. Errors are raised by throwing the result of
 * ErrorMessages.CreateError. ATAN2 forwards to an ATN2 instance it owns, and CHAR_LENGTH passes
 * non-string input to OctetLengthFunction. The three date-part functions each keep a static map
 * from lowercase part names to codes that pick a switch case.
 */
using EvdeFen.Sql;

namespace SqlFunctions {
 internal class AbsFunction2 : ValidatedFunctionBase {
   public AbsFunction2() : base("ABS", 8, 1, 1) {
   }
   public override object Evaluate(object[] c) {
     ValidateArguments(c);
     if (c[0] == null) {
       throw ErrorMessages.CreateError("Function", ErrorMessages.Format("You must set one parameter.", new object[0]), new object[0]);
     }

     double p = converter.ToDouble(c[0], 0d);
     return System.Math.Abs(p);
   }
 }
}


namespace SqlFunctions {
 internal class AcosFunction2 : ValidatedFunctionBase {
   public AcosFunction2() : base("ACOS", 8, 1, 1) {
   }
   public override object Evaluate(object[] c) {
     ValidateArguments(c);
     if (c[0] == null) {
       throw ErrorMessages.CreateError("Function", ErrorMessages.Format("The parameter is not a valid value.", new object[0]), new object[0]);
     }

     // Inputs outside [-1, 1] return null instead of the NaN that Math.Acos would give; the -2
     // passed to ToFloat also lies outside that range, so if it is used the result is null.
     float first = converter.ToFloat(c[0], -2f);
     if ((-1 > first) || (first > 1)) {
       return null;
     } else {
       return System.Math.Acos(first);
     }
   }
 }
}


namespace SqlFunctions {
 internal class AsciiFunction2 : ValidatedFunctionBase {
   public AsciiFunction2() : base("ASCII", 11, 1, 1) {
   }
   public override object Evaluate(object[] c) {
     ValidateArguments(c);
     // An empty string returns 0; otherwise the UTF-16 code of the first character is returned, so
     // "AB" gives 65.
     string p = converter.ToStringValue(c[0], "\0");
     if (p.Length <= 0) {
       return 0;
     } else {
       return (int)p[0];
     }
   }
 }
}


namespace SqlFunctions {
 internal class AsinFunction2 : ValidatedFunctionBase {
   public AsinFunction2() : base("ASIN", 8, 1, 1) {
   }
   public override object Evaluate(object[] c) {
     ValidateArguments(c);
     if (c[0] == null) {
       throw ErrorMessages.CreateError("Function", ErrorMessages.Format("The parameter is not a valid value.", new object[0]), new object[0]);
     }

     // No range check here: Math.Asin returns NaN for inputs outside [-1, 1], where ACOS returns
     // null.
     double p = converter.ToDouble(c[0], 0d);
     return System.Math.Asin(p);
   }
 }
}


namespace SqlFunctions {
 internal class AtanFunction2 : ValidatedFunctionBase {
   internal static char[] SeparatorChars;
   public AtanFunction2() : base("ATAN", 8, 1, 1) {
   }
   public override object Evaluate(object[] c) {
     ValidateArguments(c);
     if (c[0] == null) {
       throw ErrorMessages.CreateError("Function", ErrorMessages.Format("The parameter is not a valid value.", new object[0]), new object[0]);
     }

     // Math.Atan accepts any double and returns an angle in radians between -π/2 and π/2.
     double p = converter.ToDouble(c[0], 0d);
     return System.Math.Atan(p);
   }
 }
}


namespace SqlFunctions {
 internal class Atan2Function2 : ValidatedFunctionBase {
   private Atn2Function atn2;
   public Atan2Function2() : base("ATAN2", 8, 2, 2) {
     // ATAN2 keeps one ATN2 instance and passes the arguments straight to it, so argument
     // validation and null checks happen there.
     atn2 = new Atn2Function();
   }
   public override object Evaluate(object[] c) {
     return atn2.Evaluate(c);
   }
 }
}


namespace SqlFunctions {
 internal class Atn2Function : ValidatedFunctionBase {
   public Atn2Function() : base("ATN2", 8, 2, 2) {
   }
   public override object Evaluate(object[] c) {
     ValidateArguments(c);

     if ((c[0] == null) || (c[1] == null)) {
       throw ErrorMessages.CreateError("Function", ErrorMessages.Format("The parameter is not a valid value.", new object[0]), new object[0]);
     }

     double p = converter.ToDouble(c[0], 0d);
     double q = converter.ToDouble(c[1], 0d);
     // The first argument is the y coordinate and the second the x coordinate, so (1, 1) gives
     // about 0.785 radians (π/4).
     return System.Math.Atan2(p, q);
   }
 }
}


namespace SqlFunctions {
 internal class CeilingFunction2 : ValidatedFunctionBase {
   public CeilingFunction2() : base("CEILING", 11, 1, 255) {
   }
   public override object Evaluate(object[] c) {
     ValidateArguments(c);
     if (c[0] == null) {
       throw ErrorMessages.CreateError("Function", ErrorMessages.Format("The parameter is not a valid value.", new object[0]), new object[0]);
     }

     double p = converter.ToDouble(c[0], 0d);
     // The value is rounded up and then converted to int: 2.1 gives 3 and -2.1 gives -2.
     return converter.ToInt(System.Math.Ceiling(p), 0);
   }
 }
}


namespace SqlFunctions {
 internal class CharFunction2 : ValidatedFunctionBase {
   public CharFunction2() : base("CHAR", 16, 1, 1) {
   }
   public override object Evaluate(object[] c) {
     ValidateArguments(c);
     if (c[0] == null) {
       // A null argument yields a one-character string holding the null character.
       return '\0'.ToString();
     } else {
       int p = converter.ToInt(c[0], -1);
       // Only codes 0-255 produce a character, e.g. 65 gives "A"; anything else returns null.
       if ((p >= 0) && (p <= 255)) {
         return ((char)p).ToString();
       } else {
         return null;
       }
     }
   }
 }
}


namespace SqlFunctions {
 internal class CharIndexFunction2 : ValidatedFunctionBase {
   private static IndexOfFormatter indexOfFormatter = new IndexOfFormatter();
   public CharIndexFunction2() : base("CHARINDEX", 11, 2, 3) {
   }
   public override object Evaluate(object[] c) {
     ValidateArguments(c);
     if ((c[0] == null) || (c[1] == null)) {
       throw ErrorMessages.CreateError("Function", ErrorMessages.Format("The parameter is not a valid value.", new object[0]), new object[0]);
     }

     string result;
     // The arguments are passed in swapped order: the second SQL argument is handed to
     // indexOfFormatter first, and the first SQL argument, plus the third when present, go in the
     // array. The formatter's string result is then turned into an int.
     if (c.Length == 2) {
       result = indexOfFormatter.Evaluate(converter.ToStringValue(c[1], null), new string[1] {
                     converter.ToStringValue(c[0], null)

                 }
                );
     } else {
       result = indexOfFormatter.Evaluate(converter.ToStringValue(c[1], null), new string[2] {

                     converter.ToStringValue(c[0], null), converter.ToStringValue(c[2], null)
                 }

                );
     }

     return converter.ToInt(result, -1);
   }
 }
}


namespace SqlFunctions {
 internal class CharLengthFunction : ValidatedFunctionBase {
   public CharLengthFunction() : base("CHAR_LENGTH", 8, 1, 1) {
   }
   public override object Evaluate(object[] c) {
     ValidateArguments(c);
     // Strings give their character count, e.g. "abc" gives 3; any other value, null included, is
     // handed to a new OctetLengthFunction on each call.
     if (c[0] is string) {
       return ((string)c[0]).Length;
     } else {
       return new OctetLengthFunction().Evaluate(c);
     }
   }
 }
}


namespace SqlFunctions {
 internal class ConcatFunction2 : ValidatedFunctionBase {
   public ConcatFunction2() : base("CONCAT", 16, 2, -1) {
   }
   public override object Evaluate(object[] c) {
     ValidateArguments(c);
     string[] array = new string[c.Length];
     for (int i = 0; i < c.Length; i++) {
       // Each argument becomes text before joining, and the join uses an empty separator, so
       // CONCAT('a', 1, 'b') gives "a1b".
       array[i] = converter.ToStringValue(c[i], "");
     }

     return Utilities.JoinStrings("", array);
   }
 }
}


namespace SqlFunctions {
 internal class ContainsFunction2 : ValidatedFunctionBase {
   public ContainsFunction2() : base("CONTAINS", 11, 1, 3) {
   }
   public override object Evaluate(object[] c) {
     ValidateArguments(c);
     if (c[1] == null) {
       throw ErrorMessages.CreateError("CONTAINS", ErrorMessages.Format("The parameter is not a valid value.", new object[0]), new object[0]);
     }

     // String.IndexOf(string) is case-sensitive and culture-aware; the result is the int 1 or 0
     // rather than a bool, and an empty search text is found at position 0, so it gives 1.
     return (converter.ToStringValue(c[0], null).IndexOf(converter.ToStringValue(c[1], null)) >= 0) ? 1 : 0;
   }
 }
}


namespace SqlFunctions {
 internal class CosFunction2 : ValidatedFunctionBase {
   public CosFunction2() : base("COS", 8, 1, 1) {
   }
   public override object Evaluate(object[] c) {
     ValidateArguments(c);
     if (c[0] == null) {
       throw ErrorMessages.CreateError("Function", ErrorMessages.Format("The parameter is not a valid value.", new object[0]), new object[0]);
     }

     double p = converter.ToDouble(c[0], 0d);
     return System.Math.Cos(p);
   }
 }
}


namespace SqlFunctions {
 internal class CotFunction2 : ValidatedFunctionBase {
   public CotFunction2() : base("COT", 8, 1, 1) {
   }
   public override object Evaluate(object[] c) {
     ValidateArguments(c);
     if (c[0] == null) {
       throw ErrorMessages.CreateError("COT", ErrorMessages.Format("The parameter is not a valid value.", new object[0]), new object[0]);
     }

     double p = converter.ToDouble(c[0], 0d);
     // Computed as cosine over sine; at 0 the sine is 0 and double division gives positive
     // infinity rather than an exception.
     return System.Math.Cos(p) / System.Math.Sin(p);
   }
 }
}


namespace SqlFunctions {
 internal class CurrentDateFunction : ValidatedFunctionBase {
   public CurrentDateFunction() : base("CURRENT_DATE", 5, 0, 0) {
   }
   public override object Evaluate(object[] c) {
     ValidateArguments(c);
     DateValue now = DateValue.CreateNow();
     // Rebuilding from year, month and day drops the time of day from the current moment.
     return new DateValue(now.Year(), now.Month(), now.Day());
   }
 }
}


namespace SqlFunctions {
 internal class CurrentTimestampFunction : ValidatedFunctionBase {
   public CurrentTimestampFunction() : base("CURRENT_TIMESTAMP", 6, 0, 0) {
   }
   public override object Evaluate(object[] c) {
     ValidateArguments(c);
     DateValue now = DateValue.CreateNow();
     // Unlike CURRENT_DATE, the current moment is returned with its time part kept.
     return now;
   }
 }
}


namespace SqlFunctions {
 internal class DateAddFunction : ValidatedFunctionBase {
   /// <summary>
   /// Maps each lowercase date-part name or abbreviation to a code 0-12 chosen by the switch in
   /// Evaluate; the static constructor fills it once before first use.
   /// </summary>
   private static ExtraInfoMap dateParts = new ExtraInfoMap();
   public DateAddFunction() : base("DATEADD", 6, 3, 3) {
   }
   static DateAddFunction() {
     dateParts.Put("year", 0);
     dateParts.Put("yy", 0);
     dateParts.Put("yyyy", 0);
     dateParts.Put("quarter", 1);
     dateParts.Put("qq", 1);
     dateParts.Put("q", 1);
     dateParts.Put("month", 2);
     dateParts.Put("mm", 2);
     dateParts.Put("m", 2);
     dateParts.Put("dayofyear", 3);
     dateParts.Put("dy", 3);
     dateParts.Put("y", 3);
     dateParts.Put("day", 4);
     dateParts.Put("dd", 4);
     dateParts.Put("d", 4);
     dateParts.Put("week", 5);
     dateParts.Put("wk", 5);
     dateParts.Put("ww", 5);
     dateParts.Put("weekday", 6);
     dateParts.Put("dw", 6);
     dateParts.Put("hour", 7);
     dateParts.Put("hh", 7);
     dateParts.Put("minute", 8);
     dateParts.Put("mi", 8);
     dateParts.Put("n", 8);
     dateParts.Put("second", 9);
     dateParts.Put("ss", 9);
     dateParts.Put("s", 9);
     dateParts.Put("millisecond", 10);
     dateParts.Put("ms", 10);
     dateParts.Put("microsecond", 11);
     dateParts.Put("mcs", 11);
     dateParts.Put("nanosecond", 12);
     dateParts.Put("ns", 12);
   }
   public override object Evaluate(object[] c) {
     ValidateArguments(c);
     long amount = converter.ToLong(c[1], 0L);
     DateValue date = converter.ToDate(c[2], new DateValue());
     // The part name is lowercased before lookup, so "YEAR" and "Yy" match; a null or unknown name
     // leaves part at -1, which reaches the default case and throws.
     string text = ((c[0] == null) ? "" : converter.ToStringValue(c[0], "").ToLower());
     int part = -1;
     if (dateParts.ContainsKey(text)) {
       part = (int)dateParts.Get(text);
     }

     switch (part) {
     case 0:
       date.AddYears((int)amount);
       break;
     case 1:
       // Quarters are added as months: an amount of 2 adds 6 months.
       date.AddMonths((int)amount * 3);
       break;
     case 2:
       date.AddMonths((int)amount);
       break;
     // Day of year and day both add whole days; weekday below does the same.
     case 3:
     case 4:
       date.AddDays((int)amount);
       break;
     case 5:
       // Weeks become days: an amount of 3 adds 21 days.
       date.AddDays(7 * (int)amount);
       break;
     case 6:
       date.AddDays((int)amount);
       break;
     case 7:
       date.AddHours((int)amount);
       break;
     case 8:
       date.AddMinutes((int)amount);
       break;
     case 9:
       // Only seconds and milliseconds receive the full long amount; the other cases cast to int,
       // which in the default unchecked context keeps only the low 32 bits of larger amounts.
       date.AddSecondsLong(amount);
       break;
     case 10:
       date.AddMillisecondsLong(amount);
       break;
     case 11:
       throw ErrorMessages.CreateError("Function", ErrorMessages.Format("Microsecond is not yet supported.", new object[0]), new object[0]);
     case 12:
       throw ErrorMessages.CreateError("Function", ErrorMessages.Format("Nanosecond is not yet supported.", new object[0]), new object[0]);
     default:
       throw ErrorMessages.CreateError("Function", ErrorMessages.Format("Invalid date part string [{0}],", new object[1] {

        text

       }

                                  ), new object[0]);
     }

     // The Add calls are made on date itself, and that same object is returned.
     return date;
   }
 }
}


namespace SqlFunctions {
 internal class DateDiffFunction : ValidatedFunctionBase {
   private static ExtraInfoMap dateParts = new ExtraInfoMap();
   public DateDiffFunction() : base("DATEDIFF", 12, 3, 3) {
   }
   static DateDiffFunction() {
     dateParts.Put("year", 0);
     dateParts.Put("yy", 0);
     dateParts.Put("yyyy", 0);
     dateParts.Put("quarter", 1);
     dateParts.Put("qq", 1);
     dateParts.Put("q", 1);
     dateParts.Put("month", 2);
     dateParts.Put("mm", 2);
     dateParts.Put("m", 2);
     dateParts.Put("dayofyear", 3);
     dateParts.Put("dy", 3);
     dateParts.Put("y", 3);
     dateParts.Put("day", 4);
     dateParts.Put("dd", 4);
     dateParts.Put("d", 4);
     dateParts.Put("week", 5);
     dateParts.Put("wk", 5);
     dateParts.Put("ww", 5);
     dateParts.Put("weekday", 6);
     dateParts.Put("dw", 6);
     dateParts.Put("hour", 7);
     dateParts.Put("hh", 7);
     dateParts.Put("minute", 8);
     dateParts.Put("mi", 8);
     dateParts.Put("n", 8);
     dateParts.Put("second", 9);
     dateParts.Put("ss", 9);
     dateParts.Put("s", 9);
     dateParts.Put("millisecond", 10);
     dateParts.Put("ms", 10);
     dateParts.Put("microsecond", 11);
     dateParts.Put("mcs", 11);
     dateParts.Put("nanosecond", 12);
     dateParts.Put("ns", 12);
   }
   public override object Evaluate(object[] c) {
     ValidateArguments(c);
     // A null start or end date makes the result null rather than an error.
     if ((c[1] == null) || (c[2] == null)) {
       return null;
     }

     DateValue startDate = converter.ToDate(c[1], new DateValue(0L));
     DateValue endDate = converter.ToDate(c[2], new DateValue(0L));
     string text = converter.ToStringValue(c[0], "").ToLower();
     int part = -1;
     if (dateParts.ContainsKey(text)) {
       part = (int)dateParts.Get(text);
     }

     // Only day, hour, minute, second and millisecond are computed, passing 0-4 in that order to
     // DifferenceIn; every other part throws.
     switch (part) {
     case 0:
       throw ErrorMessages.CreateError("Function", ErrorMessages.Format("Year is not yet supported.", new object[0]), new object[0]);
     case 1:
       throw ErrorMessages.CreateError("Function", ErrorMessages.Format("Quarter is not yet supported.", new object[0]), new object[0]);
     case 2:
       throw ErrorMessages.CreateError("Function", ErrorMessages.Format("Month is not yet supported.", new object[0]), new object[0]);
     case 3:
       throw ErrorMessages.CreateError("Function", ErrorMessages.Format("Dayofyear is not yet supported.", new object[0]), new object[0]);
     case 4:
       // endDate is the receiver and startDate the argument.
       return endDate.DifferenceIn(startDate, 0);
     case 5:
       throw ErrorMessages.CreateError("Function", ErrorMessages.Format("Week is not yet supported.", new object[0]), new object[0]);
     case 6:
       throw ErrorMessages.CreateError("Function", ErrorMessages.Format("Weekday is not yet supported.", new object[0]), new object[0]);
     case 7:
       return endDate.DifferenceIn(startDate, 1);
     case 8:
       return endDate.DifferenceIn(startDate, 2);
     case 9:
       return endDate.DifferenceIn(startDate, 3);
     case 10:
       return endDate.DifferenceIn(startDate, 4);
     case 11:
       throw ErrorMessages.CreateError("Function", ErrorMessages.Format("Microsecond is not yet supported.", new object[0]), new object[0]);
     case 12:
       throw ErrorMessages.CreateError("Function", ErrorMessages.Format("Nanosecond is not yet supported.", new object[0]), new object[0]);
     default:
       throw ErrorMessages.CreateError("Function", ErrorMessages.Format("Invalid date part string [{0}],", new object[1] {
        text

       }

                                  ), new object[0]);
     }
   }
 }
}


namespace SqlFunctions {
 internal class DateFromPartsFunction : ValidatedFunctionBase {
   public DateFromPartsFunction() : base("DATEFROMPARTS", 5, 3, 3) {
   }
   public override object Evaluate(object[] c) {
     ValidateArguments(c);
     // Arguments are taken as year, month and day in that order, and each must be non-null.
     if ((c[0] == null) || (c[1] == null) || (c[2] == null)) {
       throw ErrorMessages.CreateError("Function", ErrorMessages.Format("The parameter is not a valid value.", new object[0]), new object[0]);
     }

     return new DateValue(converter.ToInt(c[0], 0), converter.ToInt(c[1], 0), converter.ToInt(c[2], 0));
   }
 }
}


namespace SqlFunctions {
 internal class DateNameFunction : ValidatedFunctionBase {
   private static ExtraInfoMap dateParts = new ExtraInfoMap();
   public DateNameFunction() : base("DATENAME", 16, 2, 2) {
   }
   static DateNameFunction() {
     dateParts.Put("year", 0);
     dateParts.Put("yy", 0);
     dateParts.Put("yyyy", 0);
     dateParts.Put("quarter", 1);
     dateParts.Put("qq", 1);
     dateParts.Put("q", 1);
     dateParts.Put("month", 2);
     dateParts.Put("mm", 2);
     dateParts.Put("m", 2);
     dateParts.Put("dayofyear", 3);
     dateParts.Put("dy", 3);
     dateParts.Put("y", 3);
     dateParts.Put("day", 4);
     dateParts.Put("dd", 4);
     dateParts.Put("d", 4);
     dateParts.Put("week", 5);
     dateParts.Put("wk", 5);
     dateParts.Put("ww", 5);
     dateParts.Put("weekday", 6);
     dateParts.Put("dw", 6);
     dateParts.Put("hour", 7);
     dateParts.Put("hh", 7);
     dateParts.Put("minute", 8);
     dateParts.Put("mi", 8);
     dateParts.Put("n", 8);
     dateParts.Put("second", 9);
     dateParts.Put("ss", 9);
     dateParts.Put("s", 9);
     dateParts.Put("millisecond", 10);
     dateParts.Put("ms", 10);
     dateParts.Put("microsecond", 11);
     dateParts.Put("mcs", 11);
     dateParts.Put("nanosecond", 12);
     dateParts.Put("ns", 12);
     dateParts.Put("tzoffset", 13);
     dateParts.Put("tz", 13);
   }
   public override object Evaluate(object[] c) {
     ValidateArguments(c);
     // A null or empty date part throws before the date is converted; the date argument is first
     // turned into text and then into a DateValue.
     if ((c[0] == null) || (converter.ToStringValue(c[0], null).Length <= 0)) {
       throw ErrorMessages.CreateError("Function", ErrorMessages.Format("The date part cannot be null.", new object[0]), new object[0]);
     }

     string date = converter.ToStringValue(c[1], null);
     DateValue value = converter.ToDate(date, new DateValue());
     int part = -1;
     // The part name is matched in lowercase; unknown names reach the default case and throw.
     if (dateParts.ContainsKey(converter.ToStringValue(c[0], null).ToLower())) {
       part = (int)dateParts.Get(converter.ToStringValue(c[0], null).ToLower());
     }

     switch (part) {
     case 0:
       return (value.Year()).ToString();
     case 1:
       // Months 1-3 give quarter 1 and 4-6 give 2: month 5 gives (4 / 3) + 1 = 2 through integer
       // division.
       return (((value.Month() - 1) / 3) + 1).ToString();
     case 2:
       return value.Format("MMMM");
     case 3:
       return (value.DayOfYear()).ToString();
     case 4:
       return (value.Day()).ToString();
     case 5:
       // With CalendarWeekRule.FirstDay and Sunday as first day, week 1 runs from January 1 to the
       // following Saturday, and each Sunday starts a new week.
       return (new System.Globalization.GregorianCalendar().GetWeekOfYear(value.ToDateTime(), System.Globalization.CalendarWeekRule.FirstDay, System.DayOfWeek.Sunday)).ToString();
     case 6:
       return value.Format("dddd");
     case 7:
       return (value.Hour()).ToString();
     case 8:
       return (value.Minute()).ToString();
     case 9:
       return (value.Second()).ToString();
     case 10:
       return (value.Millisecond()).ToString();
     case 11:
       return value.Format("");
     case 12:
       return value.Format("");
     case 13:
       throw ErrorMessages.CreateError("Function", ErrorMessages.Format("TZoffset is not yet supported.", new object[0]), new object[0]);
     default:
       throw ErrorMessages.CreateError("Function", ErrorMessages.Format("Invalid date-part string.", new object[0]), new object[0]);
     }
   }
 }
}
