/*
 * Implements DATETIMEFROMPARTS. Seven string arguments are converted in order to year, month, day,
 * hour, minute, seconds and milliseconds, passed to the seven-part FlexDate constructor and
 * formatted with a fractional field. The count check comes first, and each failed conversion
 * raises a MIRORELException from MessageFactory naming the failing part.
 */
using System;
using System.Data.Common;

using MelmeTro;

using Asn1Codec;

namespace MelmeTro.Formatters {
  public class datetimefromparts : function, MIRORELFormatter {
    public string Info() {
        string info = "<mirorel:info title='DATETIMEFROMPARTS(integer_year, integer_month, integer_day, integer_hour, integer_minute, integer_seconds, integer_milliseconds)' desc='Returns the datetime value for the specified year, month, and day.'>"+
          "<ns prefix=SqlDate         name=http://www.melmetro.com/formatters/string />" +
          "<input name='year' desc='The integer expression specifying the year.' req=true/>" +
          "<input name='month' desc='The integer expression specifying the month.' req=true/>" +
          "<input name='day' desc='The integer expression specifying the day.' req=true/>" +
          "<input name='hour' desc='The integer expression specifying the hour.' req=true/>" +
          "<input name='minute' desc='The integer expression specifying the minute.' req=true/>" +
          "<input name='seconds' desc='The integer expression specifying the seconds.' req=true/>" +
          "<input name='milliseconds' desc='The integer expression specifying the milliseconds.' req=true/>" +
          "<output desc='The datetime value for the specified date and time.' xs:type='datetime'/>" +
          "</mirorel:info>";
      return info;
    }

    public override string Format(string[] param) {
      // Exactly seven arguments are required. The literal equals
      // MessageFactory.SevenParametersMessage, which has a Japanese entry in the table.
      if (param.Length != 7)
        throw MessageFactory.CreateException(StringUtil.ID(this), "You must set seven parameters.");

      int year = 0;
      try {
        // Convert.ToInt32 throws on text such as "12.0" or "x", and that becomes the year error.
        // Null text converts to 0 and passes.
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

			int milliseconds = 0;
			try {
        // Milliseconds go into FlexDate as an integer, not padded as text the way
        // DATETIME2FROMPARTS pads its fraction.
        milliseconds = Convert.ToInt32(param[6]);
			}	catch (Exception e) {
        throw MessageFactory.CreateException(StringUtil.ID(this), "Milliseconds are not a valid value.");
			}

      FlexDate date = new FlexDate(year, month, day, hour, minute, seconds, milliseconds);
      // The pattern ends in .fff, a three-digit fractional-second field in .NET custom date format
      // notation.
      return date.FormatWith("yyyy-MM-dd HH:mm:ss.fff");
    }
  }
}
