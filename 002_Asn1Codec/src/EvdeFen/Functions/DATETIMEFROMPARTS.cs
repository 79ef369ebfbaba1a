using System;
using EvdeFen.Sql;

namespace EvdeFen.Functions
{
	/// <summary>
	/// The <see cref="!:http://msdn.microsoft.com/en-us/library/hh213232.aspx">DATETIMEFROMPARTS</see> function returns a datetime type.
	/// <para>Usage</para>
	/// <code>
	/// » DATETIMEFROMPARTS ( year , month , day , hour , minutes , seconds , milliseconds )
	/// </code>
	/// <para>Exceptions</para>
	/// <list type="bullet">
	/// <item>
	/// <term>FormatException</term>
	/// <description>
	/// <para>The value of year, month, day, hour, minutes, seconds, or milliseconds is not an integer.</para>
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
	public class DATETIMEFROMPARTS: DbFunction
	{
		/// <summary>
		/// Exactly seven arguments are required: year, month, day, hour, minutes, seconds and
		/// milliseconds.
		/// </summary>
		public DATETIMEFROMPARTS() : 
				base(@"DATETIMEFROMPARTS", 6, 7, 7)
		{
		}
		
		public override object Evaluate(object[] parameters)
		{
			// Validates the argument count before the seven fixed indexes are read.
			CheckParameters(parameters);
			
			int year;
			// Each part gets its own try block, so the error message names the part that is not a
			// valid integer.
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
				throw FunctionExceptions.Exception("Function", FunctionExceptions.LocalizedMessage("Milliseconds are not a valid value."));
			}

			// Unlike DATETIME2FROMPARTS, milliseconds are passed straight to the constructor, not
			// added as ticks.
			object date = new Asn1Codec.FlexDate(year, month, day, hour, minutes, seconds, milliseconds);
			return date;
		}
	}
}
