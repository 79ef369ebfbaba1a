/*
 * Returns the current timestamp by handing off to one shared GETDATE formatter after rejecting any
 * parameter; the returned text is exactly what that formatter's Format produces.
 */
using System;

using MelmeTro;
using MelmeTro.Formatters;

namespace MelmeTro.Formatters.Strings
{
public class CURRENT_TIMESTAMP : StringFunctionFormatter, IFormatter
{
  /// <summary>
  /// Static, so every CURRENT_TIMESTAMP instance reuses this one GETDATE object.
  /// </summary>
  private static GETDATE _getDate = new GETDATE();

  public virtual string GetInfo()
  {
    return @"<mirorel:info title='CURRENT_TIMESTAMP()' desc='Returns the current time stamp of the database system as a datetime value. This value is equal to GETDATE and SYSDATETIME.'><ns prefix=SqlDate         name=http://www.melmetro.com/formatters/string /><output desc='Returns the current system time stamp as a datetime value.' xs:type='datetime'/></mirorel:info>";
  }
  public override string Format(string[] __params)
  {
    if (__params.Length > 0)
    {
      throw AppException.CreateException(FunctionName, "No parameters are accepted.");
    }
    // An empty name and an empty parameter array are passed on, whatever the caller supplied.
    object result = _getDate.Format("", new string[0]);
    return result as string;
  }
}
}
