using System;
using System.Data;

namespace EvdeFen.Functions
{
	/// <summary>
	/// <para>The SQUARE function returns the square of the specified number. The function accepts the following parameter type: number.</para>
	/// To use the SQUARE function in a query, you can use the following syntax:
	/// <code>
	/// SELECT * FROM Customers WHERE NumberOfOrders = SQUARE(9)
	/// </code>
	/// </summary>
	public class SQUARE : DbFunction
	{
		/// <summary>
		/// Constructor for the class <b>SQUARE</b>.
		/// </summary>
		public SQUARE() : base("SQUARE", DbType.Double, 1, 1) { }

		/// <summary>
		/// The method <b>Evaluate</b>/<b>DbFunction.Evaluate</b> checks if the parameters are 
		/// correct and then calculate square of a number.
		/// <para>The number of parameters for SQUARE function usually is "1". The example of parameter is (9).</para>
		/// </summary>
		/// <param name="parameters">Array of Objects with parameters.</param>
		/// <returns>Double.</returns>
		public override object Evaluate(object[] parameters)
		{
			base.CheckParameters(parameters);

            // Null is rejected instead of being squared as the converter default of zero.
            if (parameters[0] == null)
            {
                throw FunctionExceptions.Exception("Function", FunctionExceptions.LocalizedMessage("The parameter is not a valid value."));
            }

            // get number 
            var number = Converter.GetValueAsDouble(parameters[0],0);

			// Large inputs overflow to infinity rather than throwing, since this is double
			// arithmetic.
			var value = number * number;

			return value;
		} // Evaluate
	} // SQUARE
}
