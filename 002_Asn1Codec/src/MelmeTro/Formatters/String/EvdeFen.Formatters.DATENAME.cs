/*
 * Returns one named part of a parsed date as text. A static table built once maps lower-cased
 * aliases, including tzoffset, to numeric codes. Format checks for exactly two parameters and a
 * non-empty part, parses the date, then dispatches on the code. Numeric parts are written as
 * decimal strings, while month and weekday are produced with the "MMMM" and "dddd" format strings.
 */
using System;
using System.Collections;
using System.Globalization;

using MelmeTro;
using MelmeTro.Formatters;

namespace MelmeTro.Formatters.Strings
{

public class DATENAME : StringFunctionFormatter, IFormatter
{
  /// <summary>
  /// Maps lower-case alias keys to part codes; unlike the adding and difference tables, it also
  /// holds tzoffset and tz.
  /// </summary>
  private static Hashtable _dom = new Hashtable();
  private const int _year = 0;
  private const int _quarter = 1;
  private const int _month = 2;
  private const int _dayOfYear = 3;
  private const int _day = 4;
  private const int _week = 5;
  private const int _weekday = 6;
  private const int _hour = 7;
  private const int _minute = 8;
  private const int _second = 9;
  private const int _millisecond = 10;
  private const int _microsecond = 11;
  private const int _nanosecond = 12;
  private const int _tzOffset = 13;

  static DATENAME()
  {
    //build dom
    _dom.Add("year", _year);
    _dom.Add("yy", _year);
    _dom.Add("yyyy", _year);

    _dom.Add("quarter", _quarter);
    _dom.Add("qq", _quarter);
    _dom.Add("q", _quarter);

    _dom.Add("month", _month);
    _dom.Add("mm", _month);
    _dom.Add("m", _month);

    _dom.Add("dayofyear", _dayOfYear);
    _dom.Add("dy", _dayOfYear);
    _dom.Add("y", _dayOfYear);

    _dom.Add("day", _day);
    _dom.Add("dd", _day);
    _dom.Add("d", _day);

    _dom.Add("week", _week);
    _dom.Add("wk", _week);
    _dom.Add("ww", _week);

    _dom.Add("weekday", _weekday);
    _dom.Add("dw", _weekday);

    _dom.Add("hour", _hour);
    _dom.Add("hh", _hour);

    _dom.Add("minute", _minute);
    _dom.Add("mi", _minute);
    _dom.Add("n", _minute);

    _dom.Add("second", _second);
    _dom.Add("ss", _second);
    _dom.Add("s", _second);

    _dom.Add("millisecond", _millisecond);
    _dom.Add("ms", _millisecond);

    _dom.Add("microsecond", _microsecond);
    _dom.Add("mcs", _microsecond);

    _dom.Add("nanosecond", _nanosecond);
    _dom.Add("ns", _nanosecond);

    _dom.Add("tzoffset", _tzOffset);
    _dom.Add("tz", _tzOffset);
  }

  public string GetInfo()
  {
    return @"<mirorel:info title='DATENAME(datepart , date)' desc='Returns the character string that represents the specified date part of the specified date.'><ns prefix=SqlDate         name=http://www.melmetro.com/formatters/string /><input name='datepart' desc='The part of the date to return. The valid values and abbreviations are year (yy, yyyy), quarter (qq, q), month (mm, m), dayofyear (dy, y), day (dd, d), week (wk, ww), weekday (dw), hour (hh), minute (mi, n), second (ss, s), millisecond (ms), microsecond (mcs), nanosecond (ns), and TZoffset (tz).' req='true'/><input name='date' desc='The datetime expression.' req='true'/><output desc='The string that represents the specified date part of the specified date.' /></mirorel:info>";
  }
  public override string Format(string[] __params)
  {
    if (__params.Length != 2)
    {
      throw AppException.CreateException(FunctionName, "Two parameters are required.");
    }

    // Rejects a null or empty part before the date is parsed, so a blank part is reported even
    // when the date is also bad.
    if (__params[0] == null || RH.ConvertToString(__params[0]).Length <= 0)
    {
      throw AppException.CreateException(FunctionName, "The date part cannot be null.");
    }

    string dateString = __params[1];

    DT timeStamp;
    try
    {
      timeStamp = DT.Parse(dateString);
    }
    catch (Exception ex)
    {
      throw AppException.CreateException(FunctionName, "Invalid date-time string.");
    }

    int choice = -1;
    // The part is lower-cased for both the key test and the lookup, so matching ignores case.
    if (_dom.ContainsKey(RH.ConvertToString(__params[0]).ToLower()))
    {
      choice = (int)_dom[RH.ConvertToString(__params[0]).ToLower()];
    }

    object result;
    switch (choice)
    {
      case _year:
        result = "" + (timeStamp.Year);
        break;
      case _quarter:
        // Integer division maps months to quarters: month 8 gives (8 - 1) / 3 + 1 = 3, month 1
        // gives 1 and month 12 gives 4.
        result = "" + ((timeStamp.Month - 1) / 3 + 1);
        break;
      case _month:
        result = timeStamp.ToString("MMMM");
        break;
      case _dayOfYear:
        result = "" + (timeStamp.DayOfYear);
        break;
      case _day:
        result = "" + (timeStamp.Day);
        break;
      case _week:
        // Uses the Gregorian calendar with weeks starting on Sunday and week 1 being the week that
        // holds January 1, so any date in the first partial week is week 1.
        result = "" + new GregorianCalendar().GetWeekOfYear(timeStamp.DateTime, CalendarWeekRule.FirstDay, DayOfWeek.Sunday);
        break;
      case _weekday:
        result = timeStamp.ToString("dddd");
        break;
      case _hour:
        result = "" + (timeStamp.Hour);
        break;
      case _minute:
        result = "" + (timeStamp.Minute);
        break;
      case _second:
        result = ""+timeStamp.Second;
        break;
      case _millisecond:
        result = ""+timeStamp.Millisecond;
        break;
      case _microsecond:
        // Microsecond and nanosecond both pass an empty format string to ToString instead of
        // computing a sub-millisecond value.
        result = timeStamp.ToString("");
        break;
      case _nanosecond:
        result = timeStamp.ToString("");
        break;
      case _tzOffset:
        throw AppException.CreateException(FunctionName, "TZoffset is not yet supported.");
      default:
        // Unknown parts raise DataException directly, unlike the tzoffset branch, which goes
        // through AppException.CreateException.
        throw new DataException(AppException.SR("Invalid date-part string."));
    }

    return result as string;
  }
}
}
