/*
 * Implements DATETIME2FROMPARTS. Eight string arguments are converted one by one to integers, and
 * the first six build a FlexDate formatted to whole seconds. The seventh and eighth add a
 * fraction-of-second suffix sized by the precision. The argument count is checked before any
 * conversion, and each failed conversion raises a MIRORELException from MessageFactory naming the
 * part that failed.
 */
using System;
using System.Data.Common;

using MelmeTro;

using Asn1Codec;

namespace MelmeTro.Formatters {
  public partial class datetime2fromparts : function, MIRORELFormatter {
    /// <summary>
    /// Returns descriptive metadata listing the eight inputs and the output. Format does not read
    /// it.
    /// </summary>
    public string Info() {
        string info = "<mirorel:info title='DATETIME2FROMPARTS(integer_year, integer_month, integer_day, integer_hour, integer_minute, integer_seconds, integer_fractions, integer_precision)' desc='Returns the datetime value for the specified year, month, and day.'>"+
          "<ns prefix=SqlDate         name=http://www.melmetro.com/formatters/string />" +
          "<input name='year' desc='The integer expression specifying the year.' req=true/>" +
          "<input name='month' desc='The integer expression specifying the month.' req=true/>" +
          "<input name='day' desc='The integer expression specifying the day.' req=true/>" +
          "<input name='hour' desc='The integer expression specifying the hour.' req=true/>" +
          "<input name='minute' desc='The integer expression specifying the minute.' req=true/>" +
          "<input name='seconds' desc='The integer expression specifying the seconds.' req=true/>" +
          "<input name='fractions' desc='The integer expression specifying the fractions of the second.' req=true/>" +
          "<input name='precision' desc='The integer expression specifying the precision of the fraction.' req=true/>" +
          "<output desc='The datetime value for the specified date and time and with the specified precision.' xs:type='datetime'/>" +
          "</mirorel:info>";
      return info;
    }

    public override string Format(string[] param) {
      // The literal equals MessageFactory.EightParametersRequired, so it matches that table key.
      if (param.Length != 8)
        throw MessageFactory.CreateException(StringUtil.ID(this), "Eight parameters are required.");

      int year = 0;
      try {
        // Convert.ToInt32 accepts only whole-number text. "3.5" or "abc" throws and is reported as
        // an invalid year, while a null string converts to 0.
        year = Convert.ToInt32(param[0]);
      } catch (Exception e) {
        throw MessageFactory.CreateException(StringUtil.ID(this), "Year is not a valid value.");
      }

      int month = 0;
      try {
        month = Convert.ToInt32(param[1]);
      } catch (Exception e) {
        throw MessageFactory.CreateException(StringUtil.ID(this), "Month is not a valid value.");
      }

      int day = 0;
      try {
        day = Convert.ToInt32(param[2]);
      } catch (Exception e) {
        throw MessageFactory.CreateException(StringUtil.ID(this), "Day is not a valid value.");
      }

      int hour = 0;
      try {
        hour = Convert.ToInt32(param[3]);
      } catch (Exception e) {
        throw MessageFactory.CreateException(StringUtil.ID(this), "Hour is not a valid value.");
      }

      int minute = 0;
      try {
        minute = Convert.ToInt32(param[4]);
      } catch (Exception e) {
        throw MessageFactory.CreateException(StringUtil.ID(this), "Minutes is not a valid value.");
      }

			int seconds = 0;
			try {
        seconds = Convert.ToInt32(param[5]);
			}	catch (Exception e) {
        throw MessageFactory.CreateException(StringUtil.ID(this), "Seconds is not a valid value.");
			}

      int fraction = 0;
      try {
        fraction = Convert.ToInt32(param[6]);
      } catch (Exception e) {
        throw MessageFactory.CreateException(StringUtil.ID(this), "Fraction is not valid.");
      }

      // The initial 3 is always overwritten or replaced by an exception, so precision has no
      // default in practice.
      int precision = 3;
      try {
        precision = Convert.ToInt32(param[7]);
      } catch (Exception e) {
        throw MessageFactory.CreateException(StringUtil.ID(this), "Precision parameter is not valid.");
      }

      // The parts reach FlexDate without range checks here, so any rejection of values such as
      // month 13 is up to FlexDate.
      FlexDate date = new FlexDate(year, month, day, hour, minute, seconds);
      string result = date.FormatWith("yyyy-MM-dd HH:mm:ss");
      string fractionStr = ""+fraction;
      // For fraction 5 with precision 3, the text is left-padded to "005", giving a suffix of
      // .005. Fraction 12345 with precision 3 keeps the leading digits "123". Precision 0 or below
      // empties the text.
      if (precision > fractionStr.Length) {
        for (int i=precision-fractionStr.Length;i>0;i--)
          fractionStr = "0" + fractionStr;
      } else {
        if (precision > 0)
          fractionStr = fractionStr.Substring(0, precision);
        else
          fractionStr = "";
      }
      // The dot is added only when digits remain, so precision 0 returns plain yyyy-MM-dd HH:mm:ss
      // text.
      if (fractionStr.Length>0)
        result = result + "." + fractionStr;

      return result;
    }
  }
}
