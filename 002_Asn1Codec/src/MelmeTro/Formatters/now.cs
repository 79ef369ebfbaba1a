/*
 * Formatter that ignores the attribute value and formats FlexDate.Empty() with an optional format
 * string. Unlike the string formatters here, it derives from SingleValueFormatter, and the date
 * formatter inherits it unchanged.
 */
using Asn1Codec;

namespace MelmeTro.Formatters
{
  /// <summary>
  /// Returns the current date as specified by the parameter if provided.
  /// </summary>
  public partial class now : SingleValueFormatter, MIRORELFormatter
  {
    public string Info()
    {
      return "<mirorel:info title='[rss:attr | "+this.GetType().Name + @"([outputformat])]' desc='Returns the current system date and time in the format specified by the parameter if one was provided.'><ns prefix='Date'           name=http://www.melmetro.com/formatters/date /><input name='outputformat' desc='The optional format specifier. Valid specifiers include d (short date pattern), D (long date pattern), f (long date/short time pattern), F (long date/time pattern), g (general short date/time pattern), G (general short date/long time pattern), r or R (RFC1123 pattern), s (sortable date/time pattern), t (short time pattern), T long time pattern), file (Windows file time), MM/dd/yy, etc.' default=' ' /><output desc='The current system date formatted as specified.'/></mirorel:info>";
    }

    public override string Format(string aval, string[] param)
    {
      // Only the first parameter is used as the format, such as "MM/dd/yy". With a null or empty
      // array, FormatWith receives null.
      return FlexDate.Empty().FormatWith((param != null && param.Length > 0) ? param[0] : null);
    }
  }

}
