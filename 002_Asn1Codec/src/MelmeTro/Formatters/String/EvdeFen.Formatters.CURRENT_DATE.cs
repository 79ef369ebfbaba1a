/*
 * Formats the value from DT.Now() as a string, using the caller's single optional format specifier
 * or "G" when none is given; GetInfo returns fixed metadata describing the function, its input and
 * its output.
 */
using System;

using MelmeTro;
using MelmeTro.Formatters;

namespace MelmeTro.Formatters.Strings
{
public class CURRENT_DATE : StringFunctionFormatter, IFormatter
{
  public string GetInfo()
  {
    return @"<mirorel:info title='CURRENT_DATE()' desc='Returns the current datetime value.'><ns prefix=SqlDate         name=http://www.melmetro.com/formatters/string /><input name='outputformat' desc='The format specifier. Valid specifiers: d (short date pattern), D (long date pattern), f (long date/short time pattern), F (long date/time pattern), g (general short date/time pattern), G (general short date/long time pattern), r or R (RFC1123 pattern), s (sortable date/time pattern), t (short time pattern), T (long time pattern), file (Windows file time), MM/dd/yy, etc.' /><output desc='Returns the current system time stamp.' xs:type='datetime'/></mirorel:info>";
  }
  public override string Format(string[] __params)
  {
    if (__params.Length > 1)
    {
      throw AppException.CreateException("current_date", "You must set one parameter.");
    }
    // With no parameters "G" is used; with one, its text goes straight to ToString, so an empty or
    // unknown specifier is handled by that call and not checked here.
    object result = DT.Now().ToString((__params != null && __params.Length > 0) ? __params[0] : "G");
    return result as string;
  }
}
}
