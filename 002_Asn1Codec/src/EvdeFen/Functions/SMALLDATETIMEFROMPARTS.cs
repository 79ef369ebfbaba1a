using System;
using System.Data;
using Asn1Codec;

namespace EvdeFen.Functions
{
	/// <summary>
	/// <para>The SMALLDATETIMEFROMPARTS function returns a datetime for the specified year, month, day, hour and minute. The function accepts the following parameter type: Integer.</para>
	/// To use the SMALLDATETIMEFROMPARTS function in a query, you can use the following syntax:
	/// <code>
	/// SELECT * FROM Customers WHERE Birthday = SMALLDATETIMEFROMPARTS(2017, 2, 2, 10, 30)
	/// </code>
	/// </summary>
	public partial class SMALLDATETIMEFROMPARTS : DbFunction
	{
		/// <summary>
		/// Constructor for the class <b>SMALLDATETIMEFROMPARTS</b>.
		/// </summary>
		public SMALLDATETIMEFROMPARTS() : base("SMALLDATETIMEFROMPARTS", DbType.DateTime, 5, 5) { }

		/// <summary>
		/// The method <b>Evaluate</b>/<b>DbFunction.Evaluate</b> checks if the parameters are 
		/// correct and then builds the datetime.
		/// <para>The number of parameters for SMALLDATETIMEFROMPARTS function usually is "5". The example of parameter is (2017, 2, 2, 10, 30).</para>
		/// </summary>
		/// <param name="parameters">Array of Objects with parameters.</param>
		/// <returns>DateTime.</returns>
		public override object Evaluate(object[] parameters)
		{
			// CheckParameters runs first, so the five indexed reads below rely on the count of
			// exactly five set in the constructor.
			base.CheckParameters(parameters);

			int year,month, day, hour, minutes;

			// Each part is converted in its own try block so the error names the part that failed;
			// the original exception is dropped.
			try
			{
				year = Converter.GetValueAsInt(parameters[0], 0);
			}
			catch (Exception ex)
			{
				throw FunctionExceptions.Exception("Function", FunctionExceptions.LocalizedMessage("Year is not a valid value."));
			}

			try
			{
				month = Converter.GetValueAsInt(parameters[1], 0);
			}
			catch (Exception ex)
			{
				throw FunctionExceptions.Exception("Function", FunctionExceptions.LocalizedMessage("Month is not a valid value."));
			}

			try
			{
				day = Converter.GetValueAsInt(parameters[2], 0);
			}
			catch (Exception ex)
			{
				throw FunctionExceptions.Exception("Function", FunctionExceptions.LocalizedMessage("Day is not a valid value."));
			}

			try
			{
				hour = Converter.GetValueAsInt(parameters[3], 0);
			}
			catch (Exception ex)
			{
				throw FunctionExceptions.Exception("Function", FunctionExceptions.LocalizedMessage("Hour is not a valid value."));
			}

			try
			{
				minutes = Converter.GetValueAsInt(parameters[4], 0);
			}
			catch (Exception ex)
			{
				throw FunctionExceptions.Exception("Function", FunctionExceptions.LocalizedMessage("Minutes is not a valid value."));
			}

			// Seconds are always zero here; no range check is done before the parts reach
			// FlexDate.
			var value = new FlexDate(year, month, day, hour, minutes, 0);

			return value;
		}
	} // SMALLDATETIMEFROMPARTS
}
