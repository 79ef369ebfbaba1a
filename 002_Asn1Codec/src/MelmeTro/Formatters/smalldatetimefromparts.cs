/*
 * Builds a date-time string from five integer parts. Format requires exactly five arguments and
 * converts year, month, day, hour and minute in that order with Convert.ToInt32. Each conversion
 * has its own try block, so a failure is reported with the name of the part that was wrong. The
 * parts then go to a FlexDate with seconds fixed at zero, which is formatted as "yyyy-MM-dd
 * HH:mm:ss".
 */
using System;
using execmodel;

namespace MelmeTro.Formatters
{
	public partial class smalldatetimefromparts : function, MIRORELFormatter
	{

		public string Info()
		{
			string info = "<mirorel:info title='SMALLDATETIMEFROMPARTS(integer_year, integer_month, integer_day, integer_hour, integer_minute)" + "' desc='Returns the datetime value for the specified date and time.'>";
			info += "<ns prefix=SqlDate         name=http://www.formatters.example/formatters/string />";
			info += "<input name='year' desc='The integer expression specifying the year.' req='true'/>";
			info += "<input name='month' desc='The integer expression specifying the month.' req='true'/>";
			info += "<input name='day' desc='The integer expression specifying the day.' req='true'/>";
			info += "<input name='hour' desc='The integer expression specifying the hour.' req='true'/>";
			info += "<input name='minute' desc='The integer expression specifying the minute.' req='true'/>";
			info += "<output desc='The datetime value for the specified date and time.' xs:type='datetime'/>";
			info += "</mirorel:info>";
			return info;
		}

		public override string Format(string[] param)
		{
			if (param.Length != 5)
			{
				throw Asn1Codec.MessageFactory.CreateException(Asn1Codec.StringUtil.Fn(this), "You must set five parameters.", new object[0]);
			}

			int year;

			try
			{
				// A null part converts to 0 rather than failing here. Whether 0 is then accepted
				// as a year, month or day is left to FlexDate.
				year = System.Convert.ToInt32(param[0]);
			}
			catch (System.Exception)
			{
				throw Asn1Codec.MessageFactory.CreateException(Asn1Codec.StringUtil.Fn(this), "Year is not a valid value.", new object[0]);
			}

			int month;

			try
			{
				// Parts are only checked for being integers. This method does no range check, such
				// as month 1 to 12 or hour 0 to 23; any such check happens in FlexDate.
				month = System.Convert.ToInt32(param[1]);
			}
			catch (System.Exception)
			{
				throw Asn1Codec.MessageFactory.CreateException(Asn1Codec.StringUtil.Fn(this), "Month is not a valid value.", new object[0]);
			}

			int day;

			try
			{
				day = System.Convert.ToInt32(param[2]);
			}
			catch (System.Exception)
			{
				throw Asn1Codec.MessageFactory.CreateException(Asn1Codec.StringUtil.Fn(this), "Day is not a valid value.", new object[0]);
			}

			int hour;

			try
			{
				hour = System.Convert.ToInt32(param[3]);
			}
			catch (System.Exception)
			{
				throw Asn1Codec.MessageFactory.CreateException(Asn1Codec.StringUtil.Fn(this), "Hour is not a valid value.", new object[0]);
			}

			int minute;

			try
			{
				minute = System.Convert.ToInt32(param[4]);
			}
			catch (System.Exception)
			{
				throw Asn1Codec.MessageFactory.CreateException(Asn1Codec.StringUtil.Fn(this), "Minutes is not a valid value.", new object[0]);
			}

			// Seconds are always passed as 0, so the seconds field of the formatted result is
			// always "00".
			Asn1Codec.FlexDate result = new Asn1Codec.FlexDate(year, month, day, hour, minute, 0);

			return result.FormatWith("yyyy-MM-dd HH:mm:ss");
		}
	}
}
