using System;
using System.Data;

namespace EvdeFen.Functions
{
	/// <summary>
	/// <para>The SQRT function returns the square root of the specified number. The function accepts the following parameter type: number.</para>
	/// To use the SQRT function in a query, you can use the following syntax:
	/// <code>
	/// SELECT SQRT(25)
	/// </code>
	/// </summary>
	public class SQRT : DbFunction
	{
		/// <summary>
		/// Constructor for the class <b>SQRT</b>.
		/// </summary>
		public SQRT() : base("SQRT", DbType.Double, 1, 1) { }

		/// <summary>
		/// The method <b>Evaluate</b>/<b>DbFunction.Evaluate</b> checks if the parameters are 
		/// correct and then calculate square root of the number.
		/// <para>The number of parameters for SQRT function usually is "1". The example of parameter is (25).</para>
		/// </summary>
		/// <param name="parameters">Array of Objects with parameters.</param>
		/// <returns>Double.</returns>
		public override object Evaluate(object[] parameters)
		{
			base.CheckParameters(parameters);

            // Null is rejected here, unlike functions that pass null through.
            if (parameters[0] == null)
            {
                throw FunctionExceptions.Exception("Function", FunctionExceptions.LocalizedMessage("The parameter is not a valid value."));
            }
            // get number 
            var number = Converter.GetValueAsDouble(parameters[0],0);

			// Math.Sqrt of a negative number yields NaN, not an exception.
			var value = Math.Sqrt(number);

			return value;
		}
	} // SQRT
}
