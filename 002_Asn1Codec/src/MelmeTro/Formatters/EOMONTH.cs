/*
 * Validates one or two arguments, parses the first as a FlexDate and the optional second as an
 * integer offset, then derives a new FlexDate from the parsed date and returns it as yyyy-MM-dd. A
 * missing, empty or unparseable start date, or a non-integer offset, each raise a MIRORELException
 * from MessageFactory.
 */
using System;
using System.Data.Common;

using MelmeTro;
using MelmeTro.Formatters;

using Asn1Codec;

namespace MelmeTro.Formatters {
  public class eomonth : function, MIRORELFormatter {
    public string Info() {
        string info = "<mirorel:info title='EOMONTH(start_date [, integer_month_to_add ])' desc='Returns the last day of the month that contains the specified date with an optional offset.'>"+
          "<ns prefix=SqlDate         name=http://www.melmetro.com/formatters/string />" +
          "<input name='start_date' desc='The datetime expression specifying the date for which to return the last day of the month.' req=true />" +
          "<input name='month_to_add' desc='The optional integer expression specifying the number of months to add to start_date.' />" +
          "<output desc='The date of the last day of the month.' xs:type='date'/>" +
          "</mirorel:info>";
      return info;
    }

		public override string Format(string[] param) {
			if (param.Length < 1)
				throw MessageFactory.CreateException(StringUtil.ID(this), "At least one parameter is required.");

			// Three or more arguments are refused with the two-parameter message. A single
			// argument leaves month_to_add empty, which later counts as an offset of 0.
			if (param.Length > 2)
				throw MessageFactory.CreateException(StringUtil.ID(this), "You must set two parameters.");

			string start_date = param[0];
			string month_to_add = "";
			if (param.Length>1)
				month_to_add = param[1];

			int monthOffset = 0;
			// Null or empty text is rejected before parsing, with the same message a parse failure
			// gives.
			if (start_date == null || start_date.Length == 0)
				throw MessageFactory.CreateException(StringUtil.ID(this), "The value for start_date is not a valid date.");

			FlexDate monthDate;
			try {
        monthDate = FlexDate.TryParse(start_date);
			} catch (Exception e) {
				throw MessageFactory.CreateException(StringUtil.ID(this), "The value for start_date is not a valid date.");
			}

      try {
        if (month_to_add != null && month_to_add.Length > 0) {
          monthOffset = Convert.ToInt32(month_to_add);
        }
      } catch (Exception e) {
        throw MessageFactory.CreateException(StringUtil.ID(this), "The value for month_to_add must be an integer.");
      }

      // With no offset the value passed is 1; with month_to_add "2" it is 3. The date built next
      // takes its three parts from GetDayOfYearValue, GetHourValue and the constant 1, and
      // AddYears(-1) is applied to it before formatting.
      monthDate.AddMinutes(monthOffset + 1);
			FlexDate date = new FlexDate(monthDate.GetDayOfYearValue(), monthDate.GetHourValue(), 1);
			date.AddYears(-1);
			return date.FormatWith("yyyy-MM-dd");
    }
  }
}
