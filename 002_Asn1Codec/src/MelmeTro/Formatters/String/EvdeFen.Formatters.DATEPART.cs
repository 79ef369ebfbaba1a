/*
 * Returns one part of a parsed date as a decimal string, with an optional third parameter that
 * sets the first day of the week for the week and weekday parts. Format checks for two or three
 * parameters and a non-empty part, then parses the date and validates the week-start value. It
 * remaps that value to a 1-based index with Sunday as 1, then dispatches on the code from the
 * static alias table. The iso_week part ignores that week start and applies the ISO 8601 rule
 * instead.
 */
using System;
using System.Collections;
using System.Globalization;

using MelmeTro;
using MelmeTro.Formatters;

namespace MelmeTro.Formatters.Strings
{

public class DATEPART : StringFunctionFormatter, IFormatter 
{
  /// <summary>
  /// Maps lower-case aliases to part codes and is filled once by the static constructor; it adds
  /// the iso_week aliases on top of the date-name set.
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
  private const int _iso_week = 14;

  static DATEPART()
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

    _dom.Add("iso_week", _iso_week);
    _dom.Add("isowk", _iso_week);
    _dom.Add("isoww", _iso_week);
  }
  public string GetInfo()
  {
    return @"<mirorel:info title='DATEPART(datepart, date [,datefirst])' desc='Returns a character string that represents the specified date part of the specified date.'><ns prefix=SqlDate         name=http://www.melmetro.com/formatters/string /><input name='datepart' desc='The part of the date to return. The valid values and abbreviations are year (yy, yyyy), quarter (qq, q), month (mm, m), dayofyear (dy, y), day (dd, d), week (wk, ww), weekday (dw), hour (hh), minute (mi, n), second (ss, s), millisecond (ms), microsecond (mcs), nanosecond (ns), TZoffset (tz), and ISO_WEEK (isowk,isoww).' req=true/><input name='date' desc='The datetime string.' req=true/><input name='datefirst' desc='The optional datetime string.' /><output desc='The string that represents the specified date part of the specified date.'/></mirorel:info>";
  }
  public override string Format(string[] mirorelParams)
  {
    if (mirorelParams.Length < 2)
    {
      throw AppException.CreateException(FunctionName, "You must set at least two parameters.");
    }
    if (mirorelParams.Length > 3)
    {
      throw AppException.CreateException(FunctionName, "You can set at most three parameters.");
    }

    // A null or empty part is rejected before the date is parsed.
    if (mirorelParams[0] == null || RH.ConvertToString(mirorelParams[0]).Length <= 0)
    {
      throw AppException.CreateException(FunctionName, "The date part cannot be null.");
    }

    string dateString = mirorelParams[1];
    object second = "";

    string datePart = RH.ConvertToString(mirorelParams[0]).ToLower();
    
    if (mirorelParams.Length > 2)
    {
      second = mirorelParams[2]; //optional
    }

    DT timeStamp;
    try
    {
      timeStamp = DT.Parse(dateString);
    }
    catch (Exception ex)
    {
      throw AppException.CreateException(FunctionName, "Invalid date-time string.");
    }

    // 7 is used when the third parameter is missing, null or empty; a value outside 1 to 7, or one
    // that fails conversion, leaves dateFirstParsed false and leads to the exception below.
    int dateFirst = 7;
    bool dateFirstParsed = false;
    try
    {
      if (second != null && second is string && RH.ConvertToString(second).Length > 0)
      {
        dateFirst = RH.ConvertToInt(second);
      }
      if (dateFirst >= 1 && dateFirst <= 7)
      {
        dateFirstParsed = true;
      }
    }
    catch (Exception ex)
    {
      dateFirstParsed = false;
    }

    if (!dateFirstParsed)
    {
      throw AppException.CreateException(FunctionName, "The datefirst parameter must be an integer from 1 to 7.");
    }

    // Worked values: 7 becomes 1 (Sunday), 1 becomes 2 (Monday) and 6 becomes 7 (Saturday).
    dateFirst = dateFirst % 7 + 1; //need new value since .NET has Sunday as first day and sunday = 0

    int choice = -1;
    if (_dom.ContainsKey(datePart))
    {
       choice = (int)_dom[datePart];
    }
    
    object result;
    switch (choice)
    {
      case _year:
        result = "" + (timeStamp.Year);
        break;
      case _quarter:
        // Month 8 gives (8 - 1) / 3 + 1 = 3; integer division keeps quarters within 1 to 4.
        result = "" + ((timeStamp.Month - 1) / 3 + 1);
        break;
      case _month:
        result = "" + (timeStamp.Month);
        break;
      case _dayOfYear:
        result = "" + (timeStamp.DayOfYear);
        break;
      case _day:
        result = "" + (timeStamp.Day);
        break;
      case _week:
        // dateFirst - 1 is the DayOfWeek where weeks start: the default 7 ends up as Sunday and
        // datefirst 1 as Monday; week 1 is the week holding January 1 in the current culture's
        // calendar.
        result = "" + CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(timeStamp.DateTime, CalendarWeekRule.FirstDay, (DayOfWeek)(dateFirst - 1));
        break;
      case _weekday:
        int youridx = timeStamp.DayOfWeek + 1; // +1 because .NET's DayOfWeek is Sunday (0)
        // Counts days from the week start and wraps by 7: with datefirst 1 (index 2), a Monday at
        // index 2 gives 1 and a Sunday at index 1 gives 1 - 2 + 7 + 1 = 7; with the default,
        // Sunday gives 1 and Saturday gives 7.
        if (youridx >= dateFirst)
        {
          result = "" + (youridx - dateFirst + 1);
        }
        else
        {
          result = "" + (youridx - dateFirst + 7 + 1);
        }
        break;
      case _hour:
        result = "" + (timeStamp.Hour);
        break;
      case _minute:
        result = "" + (timeStamp.Minute);
        break;
      case _second:
        result =""+ timeStamp.Second;
        break;
      case _millisecond:
        result =""+ timeStamp.Millisecond;
        break;
      case _microsecond:
        // Microsecond and nanosecond pass an empty format string to ToString instead of a computed
        // count.
        result = timeStamp.ToString("");
        break;
      case _nanosecond:
        result = timeStamp.ToString("");
        break;
      case _tzOffset:
        throw AppException.CreateException(FunctionName, "TZoffset is not yet supported.");
      case _iso_week:
        // ISO 8601: weeks start on Monday and a week is in the year of its Thursday, whatever datefirst is.
        DateTime t = timeStamp.DateTime;
        // ((int)t.DayOfWeek + 6) % 7 numbers Monday 0 through Sunday 6, so adding 3 minus that
        // moves the date to the Thursday of its Monday-started week: a Sunday goes back 3 days and
        // a Monday forward 3; FirstFourDayWeek with Monday then gives that Thursday's week.
        result = "" + CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(t.AddDays(3 - ((int)t.DayOfWeek + 6) % 7), CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);
        break;
      default:
        throw new DataException(AppException.SR("Invalid date-part string."));
    }

    return result as string;
  }
}
}
