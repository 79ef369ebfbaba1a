using System;
using System.Data;

namespace EvdeFen.Functions
{
	/// <summary>
	/// <para>The TIMEFROMPARTS function returns a time value for the specified hour, minute, and seconds with the specified precision. </para>
	/// <para>The function accepts the following parameter types:</para>
	/// <para>1. Integer.</para>
	/// <para>2. Integer.</para>
	/// <para>3. Integer.</para>
	/// <para>4. Integer.</para>
	/// <para>5. Integer.</para>
	/// To use the TIMEFROMPARTS function in a query, you can use the following syntax:
	/// <code>
	/// SELECT * FROM Customers WHERE Name = TIMEFROMPARTS(7, 2, 2, 0, 7)
	/// </code>
	/// </summary>
	public partial class TIMEFROMPARTS : DbFunction
	{
		/// <summary>
		/// Constructor for the class <b>TIMEFROMPARTS</b>.
		/// </summary>
		public TIMEFROMPARTS() : base("TIMEFROMPARTS", DbType.String, 5, 5) { }

		/// <summary>
		/// The method <b>Evaluate</b>/<b>DbFunction.Evaluate</b> checks if the parameters are 
		/// correct and then calculate time value for the specified hour, minute, and seconds.
		/// <para>The method accepts 5 parameters.</para>
		/// <para>The first parameter has int type and means the number of the hour (from 0 to 23).</para>
		/// <para>The second int parameter - the number of minutes (from 0 to 59).</para>
		/// <para>The third int parameter - the number of the seconds (from 0 to 59).</para>
		/// <para>The fourth int parameter - the number of the fraction.</para>
		/// <para>The fifth int parameter - allow to get fixed decimal value (from 0 to 7).</para>
		/// The example of parameters is (7, 2, 2, 0, 7).
		/// </summary>
		/// <param name="parameters">Array of Objects with parameters.</param>
		/// <returns>String.</returns>
		public override object Evaluate(object[] parameters)
		{
			// All five parts are converted before any range check, so a conversion failure is
			// reported ahead of a range error.
			base.CheckParameters(parameters);
			int hour, minutes, seconds, fraction, precision;
			try
			{
				hour = Converter.GetValueAsInt(parameters[0], 0);
			}
			catch (Exception ex)
			{
				throw FunctionExceptions.Exception("Function", FunctionExceptions.LocalizedMessage("Hour is not a valid value."));
			}

			try
			{
				minutes = Converter.GetValueAsInt(parameters[1], 0);
			}
			catch (Exception ex)
			{
				throw FunctionExceptions.Exception("Function", FunctionExceptions.LocalizedMessage("Minutes is not a valid value."));
			}

			try
			{
				seconds = Converter.GetValueAsInt(parameters[2], 0);
			}
			catch (Exception ex)
			{
				throw FunctionExceptions.Exception("Function", FunctionExceptions.LocalizedMessage("Seconds is not a valid value."));
			}

			try
			{
				fraction = Converter.GetValueAsInt(parameters[3], 0);
			}
			catch (Exception ex)
			{
				throw FunctionExceptions.Exception("Function", FunctionExceptions.LocalizedMessage("Fraction is not valid."));
			}

			try
			{
				precision = Converter.GetValueAsInt(parameters[4], 0);
			}
			catch (Exception ex)
			{
				throw FunctionExceptions.Exception("Function", FunctionExceptions.LocalizedMessage("Precision parameter is not valid."));
			}

			if (hour < 0 || hour > 23)
				throw FunctionExceptions.Exception("Function", FunctionExceptions.LocalizedMessage("Value of hour does not fall into the valid range."));
			if (minutes < 0 || minutes > 59)
				throw FunctionExceptions.Exception("Function", FunctionExceptions.LocalizedMessage("Value of minute does not fall into the valid range."));
			if (seconds < 0 || seconds > 59)
				throw FunctionExceptions.Exception("Function", FunctionExceptions.LocalizedMessage("Value of seconds does not fall into the valid range."));
			// Fraction itself is not range-checked; only precision is limited to 0–7.
			if (precision < 0 || precision > 7)
				throw FunctionExceptions.Exception("Function", FunctionExceptions.LocalizedMessage("Value of precision does not fall into the valid range."));


			// Parts are not zero-padded, so 7, 2, 2 gives "7:2:2", not "07:02:02".
			var value = "" + hour + ":" + minutes + ":" + seconds ;
			var value2 = "" + fraction;



			// The fraction is padded with zeros on the left or cut to the precision; fraction 5
			// with precision 3 gives "005", and 12345 with precision 2 gives "12".
			if (precision > value2.Length)
			{
				int x = precision - value2.Length;
				while (x > 0)
				{
					value2 = "0" + value2;
					x--;
				}
			}
			else
			{
				if (precision <= 0)
				{
					value2 = "";
				}
				else
				{
					value2 = value2.Substring(0, precision);
				}
			}

			// With precision zero the seconds carry no decimal point.
			if (value2.Length > 0)
				value = value + "." + value2;

			return value;
		} // Evaluate
	} // TIMEFROMPARTS
}
