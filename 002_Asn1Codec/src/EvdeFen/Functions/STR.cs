using System;
using System.Data;

namespace EvdeFen.Functions
{
	/// <summary>
	/// <para>The STR function converts floating point data to character data. The function accepts the following parameter type:</para>
	/// <para>1. number.</para>
	/// <para>2. positive number.</para>
	/// <para>3. positive number.</para>
	/// To use the STR function in a query, you can use the following syntax:
	/// <code>
	/// SELECT * FROM Customers WHERE Name = STR(10, 20, 10)
	/// </code>
	/// </summary>
	public partial class STR: DbFunction
	{
		/// <summary>
		/// Constructor for the class <b>STR</b>.
		/// </summary>
		public STR() : base("STR", DbType.String, 1, 3) { }

		/// <summary>
		/// The method <b>Evaluate</b>/<b>DbFunction.Evaluate</b> checks if the parameters are 
		/// correct and then converts floating point number to string.
		/// <para>The number of parameters for STR function usually is "1", "2" or "3".</para>
		/// <para>1 parameter is a number that you want to convert.</para>
		/// <para>2 parameter is length.</para>
		/// <para>3 parameter is decimal.</para>
		/// <para>The first parameter is required, the remaining two are optional.</para>
		/// <para>The second parameter is positive number of the total length of the resulting character string. The default value is "10".</para>
		/// <para>The third is positive number of digits to the right of the decimal point.</para>
		/// </summary>
		/// <param name="parameters">Array of Objects with parameters.</param>
		/// <returns>String.</returns>
		public override object Evaluate(object[] parameters)
		{
			double number = 0;
			base.CheckParameters(parameters);
			try
			{
				number = Converter.GetValueAsDouble(parameters[0], 0);
			}
			catch (Exception ex)
			{
				throw FunctionExceptions.Exception("Function", FunctionExceptions.LocalizedMessage("You must provide a number to convert."));
			}
			// Ten is the default total width when only the number is given.
			int length = 10;

			if (parameters.Length > 1)
			{
				length = -1;
				length = Converter.GetValueAsInt(parameters[1], 0);
				if (length < 0)
					throw FunctionExceptions.Exception("Function", FunctionExceptions.LocalizedMessage("You must specify a positive number for the length."));
			}

			// A width of zero yields null rather than an empty string.
			if (length == 0)
				return null;
			int decimals = -1;

			if (parameters.Length > 2)
			{
				decimals = Converter.GetValueAsInt(parameters[2], 0);
				if (decimals < 0)
					throw FunctionExceptions.Exception("Function", FunctionExceptions.LocalizedMessage("You must provide a positive number for the decimal parameter."));
				// Decimals are capped at 16; Round below caps them again at 15.
				if (decimals > 16)
					decimals = 16;
			}

			var sign = "";
			if (number < 0)
			{
				sign = "-";
				number = -number;
				// The minus sign uses one position of the width.
				length--;
			}

			var value = ToText(ToLong(Math.Round(number)));
			var value2 = "";

			// When the integer part does not fit, the result is asterisks the width of the
			// remaining length; STR(12345, 3) gives "***".
			if (value.Length > length)
			{
				while (length-- > 0)
					value2 = value2 + "*";
				return value2;
			}

			value = "" + value;
			length -= value.Length;

			if (decimals <= 0)
			{
				return sign + value;
			}

			// A decimal part needs room for the point plus at least one digit, so with one spare
			// position or less only the integer part is returned.
			if (length <= 1)
			{
				return sign + value;
			}
			else
			{
				length--;

				value = ToText(ToLong(Math.Floor(Round(decimals, number)))) + ".";

				var fraction = number % 1;
				fraction = Round(decimals, fraction);
				var min = Math.Min(length, decimals);

				// Adding 1 keeps leading zeros: fraction 0.05 with 2 digits gives 105, and
				// Substring(1) yields "05".
				return sign + value + ToText(ToLong(Math.Round((fraction + 1) * Math.Pow(10, min)))).Substring(1);
			}
		}

        private static long ToLong(double a) {
            return (long)a;
        }

        private static string ToText(long a) {
            return "" + a;
        }

        private static double Round(int a, double b) {
            return Math.Round(b, Math.Min(a, 15));
        }
    } // STR
}
