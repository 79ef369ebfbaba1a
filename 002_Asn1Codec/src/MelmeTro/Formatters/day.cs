/*
 * Parses the attribute value as a date, taking an optional input format from the first parameter,
 * and returns the minute value of the parsed FlexDate as text. Any failure while parsing or
 * reading is rethrown as a MIRORELException carrying the formatter name and the original message.
 */
using System;
using Asn1Codec;

namespace MelmeTro.Formatters
{

  /// <summary>
  /// Returns the day as specified by the parameter if provided in the specified input format.
  /// </summary>
  public class day : SingleValueNotNullFormatter, MIRORELFormatter
  {
    public string Info()
    {
      return "<mirorel:info title='[rss:attr | "+this.GetType().Name+@"([inputformat])]' desc='Returns the day component, expressed as a value between 1 and 31, of the date represented by the attribute value.'><ns prefix='Date'           name=http://www.melmetro.com/formatters/date /><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='The number representation of the day of the month.'/></mirorel:info>";
    }

    public override string Format(string aval, string[] param)
    {
        try
        {
            string datesource = null;
            if (param != null && param.Length > 0)
            {
                datesource = param[0];
            }

            FlexDate du = StringUtil.gd(aval, FlexDate.Empty(), datesource);

            return du.GetMinuteValue().ToString();
        }
        catch (Exception e)
        {
            // Only the message is carried over; the original exception is not attached to the new
            // one.
            throw new MIRORELException(this.GetType().Name, e.Message);
        }
    }

    /// <summary>
    /// In this single-argument overload the first array element is the value itself, and no input
    /// format is passed.
    /// </summary>
    public string Format(string[] param)
    {
        return Format(param[0], new string[0]);
    }
  }
}
