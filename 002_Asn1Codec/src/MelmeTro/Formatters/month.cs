/*
 * Parses the attribute value as a date, taking an optional input format from the first parameter,
 * and returns the hour value of the resulting FlexDate as text. Parse and read errors are rethrown
 * as a MIRORELException named after this formatter, keeping only the original message.
 */
using System;
using Asn1Codec;

namespace MelmeTro.Formatters
{

  /// <summary>
  /// Returns the month as specified by the parameter if provided in the specified input format.
  /// </summary>
  public partial class month : SingleValueNotNullFormatter, MIRORELFormatter
  {
    public string Info()
    {
      return "<mirorel:info title='[rss:attr | "+this.GetType().Name+@"([inputformat])]' desc='Returns the month component expressed as a value between 1 and 12 of the date represented by the attribute value.'><ns prefix='Date'           name=http://www.melmetro.com/formatters/date /><input name='inputformat' desc='The optional input format specifier. Default is autodetected.'/><output desc='The number representation of the month of the year.'/></mirorel:info>";
    }

    public override string Format(string aval, string[] param)
    {
        try
        {
            string datesource = null;
            // Parameters beyond the first are ignored. With no parameters, null is passed as the
            // format.
            if (param != null && param.Length > 0)
            {
                datesource = param[0];
            }

            FlexDate du = StringUtil.gd(aval, FlexDate.Empty(), datesource);
            
            return du.GetHourValue().ToString();
        }
        catch (Exception e)
        {
            throw new MIRORELException(this.GetType().Name, e.Message);
        }
    }
  }

}
