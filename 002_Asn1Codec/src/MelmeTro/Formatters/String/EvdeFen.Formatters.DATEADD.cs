/*
 * Adds a signed integer amount to one part of a parsed date and returns the result as text. A
 * static alias table, filled once by the static constructor, turns a lower-cased date-part name
 * into a numeric code. Format checks the count, then parses the number, the date and the optional
 * output format in that order. It then looks up the part and dispatches on its code to a DT Roll
 * call. The output uses the caller's format when one is given, and RH.FormatDateTime otherwise.
 */
using System;
using System.Collections;

using MelmeTro;
using MelmeTro.Formatters;

namespace MelmeTro.Formatters.Strings
{
public class DATEADD : StringFunctionFormatter, IFormatter
{
  /// <summary>
  /// Keys are lower-case aliases and values are the boxed codes below, with several aliases sharing
  /// a code; each key must be unique, because Hashtable.Add throws on a repeat while the static
  /// constructor runs.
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

  static DATEADD()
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
  }

  public string GetInfo()
  {
    return @"<mirorel:info title='DATEADD (datepart , integer_number , date [, dateformat])' desc='Returns the datetime value that results from adding the specified number (a signed integer) to the specified date part of the date.'><ns prefix=SqlDate         name=http://www.melmetro.com/formatters/string /><input name='datepart' desc='The part of the date to add the specified number to. The valid values and abbreviations are year (yy, yyyy), quarter (qq, q), month (mm, m), dayofyear (dy, y), day (dd, d), week (wk, ww), weekday (dw), hour (hh), minute (mi, n), second (ss, s), and millisecond (ms).' req=true/><input name='number' desc='The number to be added.' req=true/><input name='date' desc='The expression of the datetime data type.' /><input name='dateformat' desc='The optional output date format.' /><output desc='The new date.' xs:type='date'/></mirorel:info>";
  }
  public override string Format(string[] __params)
  {
    // Three or four parameters are accepted: datepart, number, date and an optional output format.
    if (__params.Length < 3)
    {
      throw AppException.CreateException(FunctionName, "You must set one parameter.");
    }
    if (__params.Length > 4)
    {
      throw AppException.CreateException(FunctionName, "You must set one parameter.");
    }

    int number = 0;
    try
    {
      // The number is parsed before the date, so when both are invalid the number error is the one
      // raised.
      number = RH.ConvertToInt(__params[1]);
    }
    catch (Exception ex)
    {
      throw AppException.CreateException(FunctionName, "You must provide an integer. Provided [{0}].", __params[1]);
    }

    DT timeStamp;
    try
    {
      timeStamp = DT.Parse(__params[2]);
    }
    catch (Exception ex)
    {
      throw AppException.CreateException(FunctionName, "The value is not a valid datetime. Provided [{0}].", __params[2]);
    }

    object outputFormat = null;
    if (__params.Length > 3)
    {
      outputFormat = __params[3];
    }

    // Lower-casing makes aliases case-insensitive, so "YYYY" finds "yyyy"; a null part becomes "",
    // which matches no key, so choice stays -1 and the default branch raises the invalid-part
    // error.
    string datePart = (__params[0] == null) ? "" : __params[0].ToLower();
    int choice = -1;
    if (_dom.ContainsKey(datePart))
    {
      choice = (int)_dom[datePart];
    }

    switch (choice)
    {
      case _year:
        timeStamp.RollYear(number);
        break;
      case _quarter:
        // A quarter is three months, so a number of 2 becomes RollMonth(6).
        timeStamp.RollMonth(number * 3);
        break;
      case _month:
        timeStamp.RollMonth(number);
        break;
      // dayofyear, and weekday below, are handled the same as day: the number goes unchanged to
      // RollDay.
      case _dayOfYear:
        timeStamp.RollDay(number);
        break;
      case _day:
        timeStamp.RollDay(number);
        break;
      case _week:
        // Weeks are turned into days, so 3 weeks gives RollDay(21).
        timeStamp.RollDay(7 * number);
        break;
      case _weekday:
        timeStamp.RollDay(number);
        break;
      case _hour:
        timeStamp.RollHour(number);
        break;
      case _minute:
        timeStamp.RollMinute(number);
        break;
      case _second:
        timeStamp.RollSecond(number);
        break;
      case _millisecond:
        timeStamp.RollMillisecond(number);
        break;
      case _microsecond:
        throw AppException.CreateException("dateadd", "Microsecond is not yet supported.");
      case _nanosecond:
        throw AppException.CreateException("dateadd", "Nanosecond is not yet supported.");
      default:
        throw AppException.CreateException("dateadd", "Invalid date part string [{0}].", datePart);
    }

    object result;
    // A null fourth parameter also lands here, because outputFormat then stays null.
    if (outputFormat == null)
    {
      result = RH.FormatDateTime(timeStamp);
    }
    else
    {
      result = timeStamp.ToString(outputFormat as string);
    }

    return result as string;
  }
}
}
