using System;
using EvdeFen.Sql;

namespace EvdeFen.Functions
{
	/// <summary>
	/// The <see cref="!:http://msdn.microsoft.com/en-us/library/hh213226.aspx">DATETIME2FROMPARTS</see> function returns a datetime2 type..
	/// <para>Usage</para>
	/// <code>
	/// » DATETIME2FROMPARTS ( year , month , day , hour , minutes , seconds , fractions , precision )
	/// </code>
	/// <para>Exceptions</para>
	/// <list type="bullet">
	/// <item>
	/// <term>FormatException</term>
	/// <description>
	/// <para>The value of year, month, day, hour, minutes, seconds, milliseconds, or fractions is not an integer.</para>
	/// </description>
	/// </item>
	/// <item>
	/// <term>FunctionException</term>
	/// <description>
	/// <para>The length of the year is less than 1 or more than 4.</para> 
	/// <para>The month is less than 1 or more than 12.</para>
	/// <para>The day is less than 1 or more than the total number of days for the month specified by months.</para>
	/// <para>The hour is less than 0 or more than 23.</para>
	/// <para>The minutes is less than 0 or more than 59.</para>
	/// <para>The seconds is less than 0 or more than 59.</para>
	/// <para>The milliseconds is less than 0 or more than 999.</para>
	/// </description>
	/// </item>
	/// </list>
	/// </summary>
	public partial class DATETIME2FROMPARTS: DbFunction
	{
		/// <summary>
		/// The base arguments register the name "DATETIME2FROMPARTS"; the last two values give
		/// one-argument-count bounds, so exactly eight arguments are required.
		/// </summary>
		public DATETIME2FROMPARTS() : 
				base(@"DATETIME2FROMPARTS", 6, 8, 8)
		{
		}
		
		public override object Evaluate(object[] parameters)
		{
			// Runs before any indexing, so parameters[0] through parameters[7] can be read without
			// further length checks.
			CheckParameters(parameters);
			
			int year;
			// Each part is converted separately so that the error names the part that failed to
			// convert.
			try
			{
				year = Converter.GetValueAsInt(parameters[0], default(int));
			}
			catch(Exception ex)
			{
				throw FunctionExceptions.Exception("Function", FunctionExceptions.LocalizedMessage("Year is not a valid value."));
			}
			
			int month;
			try
			{
				month = Converter.GetValueAsInt(parameters[1], default(int));
			}
			catch(Exception ex)
			{
				throw FunctionExceptions.Exception("Function", FunctionExceptions.LocalizedMessage("Month is not a valid value."));
			}
			
			int day;
			try
			{
				day = Converter.GetValueAsInt(parameters[2], default(int));
			}
			catch(Exception ex)
			{
				throw FunctionExceptions.Exception("Function", FunctionExceptions.LocalizedMessage("Day is not a valid value."));
			}
			
			int hour;
			try
			{
				hour = Converter.GetValueAsInt(parameters[3], default(int));
			}
			catch(Exception ex)
			{
				throw FunctionExceptions.Exception("Function", FunctionExceptions.LocalizedMessage("Hour is not a valid value."));
			}
			
			int minutes;
			try
			{
				minutes = Converter.GetValueAsInt(parameters[4], default(int));
			}
			catch(Exception ex)
			{
				throw FunctionExceptions.Exception("Function", FunctionExceptions.LocalizedMessage("Minutes is not a valid value."));
			}
			
			int seconds;
			try
			{
				seconds = Converter.GetValueAsInt(parameters[5], default(int));
			}
			catch(Exception ex)
			{
				throw FunctionExceptions.Exception("Function", FunctionExceptions.LocalizedMessage("Seconds is not a valid value."));
			}

			int milliseconds;
			try
			{
				milliseconds = Converter.GetValueAsInt(parameters[6], default(int));
			}
			catch(Exception ex)
			{
				throw FunctionExceptions.Exception("Function", FunctionExceptions.LocalizedMessage("Fraction is not valid."));
			}

			int precision;
			try
			{
				precision = Converter.GetValueAsInt(parameters[7], default(int));
			}
			catch(Exception ex)
			{
				throw FunctionExceptions.Exception("Function", FunctionExceptions.LocalizedMessage("Precision parameter is not valid."));
			}

			// The fractions and precision arguments are not passed here; they are only applied
			// afterwards as ticks.
			object date = new Asn1Codec.FlexDate(year, month, day, hour, minutes, seconds);
			
			// The fraction digits are fitted to precision. Fractions 5 with precision 3 pads to
			// "005". Fractions 12345 with precision 2 keeps only "12". A negative fraction keeps
			// its "-" sign as one of the digits.
			string prec = milliseconds.ToString();
			// This test comes before the precision <= 0 test. A negative precision is always
			// smaller than the digit count, so it still reaches the else-if branch.
			if(precision > prec.Length)
			{
				for (int i = precision - prec.Length; i > 0; i--)
				{
					prec = "0" + prec;
				}
			}
			else if (precision <= 0)
			{
				// Zero or negative precision drops the fraction entirely.
				prec = "";
			}
			else
			{
				prec = prec.Substring(0, precision);
			}
			// AddTicks adds milliseconds, so the digits are fitted to three: "5" is 500 ms and
			// "1234567" is 123 ms.
			prec = prec.PadRight(3, '0').Substring(0, 3);

			long l = 0;
			
			// A failed conversion, for example of the empty string, is ignored. In that case l
			// stays 0 and no ticks are added.
			try
			{
				l = Converter.GetValueAsInt(prec, default(int));
			}
			catch(Exception ex)
			{
			}

			((Asn1Codec.FlexDate)date).AddTicks(l);
			
			object result = (Asn1Codec.FlexDate)date;

			return result;
		}
	}
}
