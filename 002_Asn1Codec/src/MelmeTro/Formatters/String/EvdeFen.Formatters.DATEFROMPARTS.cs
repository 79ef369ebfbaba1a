/*
 * Builds a date from integer year, month and day parameters and returns the text that ToDateOnly
 * produces on the resulting DT. Each parameter is converted separately, year first, then month,
 * then day, so the exception names the part that failed.
 */
using System;

using MelmeTro;
using MelmeTro.Formatters;

namespace MelmeTro.Formatters.Strings
{
public class DATEFROMPARTS : StringFunctionFormatter, IFormatter
{
  public string GetInfo()
  {
    return @"<mirorel:info title='DATEFROMPARTS(integer_year, integer_month, integer_day)' desc='Returns the datetime value for the specified year, month, and day.'><ns prefix=SqlDate         name=http://www.melmetro.com/formatters/string /><input name='year' desc='The integer expression specifying the year.' req='true'/><input name='month' desc='The integer expression specifying the month.' req='true'/><input name='day' desc='The integer expression specifying the day.' req='true'/><output desc='The datetime expression for the specified year, month, and day.' xs:type='datetime'/></mirorel:info>";
  }
  public override string Format(string[] __params)
  {
    if (__params.Length < 1 || __params.Length > 3)
    {
      throw AppException.CreateException(FunctionName, "You must set three parameters.");
    }

    int years;
    try
    {
      // The conversion failure detail is dropped, and only a fixed message for this part is
      // raised.
      years = RH.ConvertToInt(__params[0]);
    }
    catch (Exception ex)
    {
      throw AppException.CreateException(FunctionName, "Year is not a valid value.");
    }

    int months;
    try
    {
      months = RH.ConvertToInt(__params[1]);
    }
    catch (Exception ex)
    {
      throw AppException.CreateException(FunctionName, "Month is not a valid value.");
    }

    int days;
    try
    {
      days = RH.ConvertToInt(__params[2]);
    }
    catch (Exception ex)
    {
      throw AppException.CreateException(FunctionName, "Day is not a valid value.");
    }

    // The converted integers go to the DT constructor as they are, with no range check in this
    // method, so a month of 13 is not rejected here.
    object result = (new DT(years, months, days)).ToDateOnly();
    return result as string;
  }
}
}
