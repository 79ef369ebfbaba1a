/*
 * Computes the difference between two parsed dates in one chosen unit and returns it as decimal
 * text. The same alias-to-code table shape is built once in the static constructor. Format
 * requires exactly three parameters and parses the start and end dates before it resolves the
 * part. For day, hour, minute, second and millisecond it calls Diff on the end date, passing the
 * start date and a unit code. Every other recognised part raises a not-supported exception, and an
 * unknown part raises an invalid-part exception.
 */
using System;
using System.Collections;

using MelmeTro;
using MelmeTro.Formatters;

namespace MelmeTro.Formatters.Strings
{
public class DATEDIFF : StringFunctionFormatter, IFormatter
{
  /// <summary>
  /// Shared lookup from a lower-cased alias to a part code; several aliases map to one code, and
  /// every key must be distinct, because Hashtable.Add throws on a repeat.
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

  static DATEDIFF()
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
    return @"<mirorel:info title='DATEDIFF ( datepart , startdate , enddate )' desc='Returns the difference (a signed integer) of the specified time interval between the specified start date and end date.'><ns prefix=SqlDate         name=http://www.melmetro.com/formatters/string /><input name='datepart' desc='The part of the date that is the time interval of the difference between the start date and end date. The valid values and abbreviations are day (dd, d), hour (hh), minute (mi, n), second (ss, s), and millisecond (ms).' req=true/><input name='startdate' desc='The datetime expression of the start date.' req=true/><input name='enddate' desc='The datetime expression of the end date.' req=true/><output desc='The difference (integer).' xs:type='int'/></mirorel:info>";
  }
  public override string Format(string[] __params)
  {
    // The order is fixed: datepart, startdate, enddate.
    if (__params.Length != 3)
    {
      throw AppException.CreateException(FunctionName, "You must set three parameters.");
    }

    DT startTimeStamp;
    DT endTimeStamp;
    try
    {
      // Each date has its own try block, so the message quotes the exact value that failed to
      // parse; the start date is checked first.
      startTimeStamp = DT.Parse(__params[1]);
    }
    catch (Exception ex)
    {
      throw AppException.CreateException(FunctionName, "The value is not a valid datetime. Provided [{0}].", __params[1]);
    }

    try
    {
      endTimeStamp = DT.Parse(__params[2]);
    }
    catch (Exception ex)
    {
      throw AppException.CreateException(FunctionName, "The value is not a valid datetime. Provided [{0}].", __params[2]);
    }

    // Lower-casing lets "HH" or "Hour" match; a null part becomes "" and falls through to the
    // default branch.
    string datePart = (__params[0] == null) ? "" : __params[0].ToLower();
    int choice = -1;
    if (_dom.ContainsKey(datePart))
    {
       choice = (int)_dom[datePart];
    }

    object result;
    switch (choice)
    {
      // Year through dayofyear, week, weekday, microsecond and nanosecond are recognised aliases
      // but stop with a not-supported message here, rather than the invalid-part one.
      case _year:
        throw AppException.CreateException("datediff", "Year is not yet supported.");
      case _quarter:
        throw AppException.CreateException("datediff", "Quarter is not yet supported.");
      case _month:
        throw AppException.CreateException("datediff", "Month is not yet supported.");
      case _dayOfYear:
        throw AppException.CreateException("datediff", "Dayofyear is not yet supported.");
      case _day:
        // Each supported unit passes its own code to Diff, from 0 for day up to 4 for millisecond,
        // on the end date with the start date as argument; concatenating with "" turns the
        // returned value into its string form.
        result = "" + (endTimeStamp.Diff(startTimeStamp, 0));
        break;
      case _week:
        throw AppException.CreateException("datediff", "Week is not yet supported.");
      case _weekday:
        throw AppException.CreateException("datediff", "Weekday is not yet supported.");
      case _hour:
        result = "" + (endTimeStamp.Diff(startTimeStamp, 1));
        break;
      case _minute:
        result = "" + (endTimeStamp.Diff(startTimeStamp, 2));
        break;
      case _second:
        result = "" + (endTimeStamp.Diff(startTimeStamp, 3));
        break;
      case _millisecond:
        result = "" + (endTimeStamp.Diff(startTimeStamp, 4));
        break;
      case _microsecond:
        throw AppException.CreateException("datediff", "Microsecond is not yet supported.");
      case _nanosecond:
        throw AppException.CreateException("datediff", "Nanosecond is not yet supported.");
      default:
        throw AppException.CreateException("DataException", "Invalid date part string [{0}].", datePart);
    }

    return result as string;
  }
}
}
