using System;
using System.Data;

namespace EvdeFen.Functions
{
	/// <summary>
	/// <para>The TAN function returns the tangent of the passed in value. The function accepts the following parameter type: number.</para>
	/// To use the TAN function in a query, you can use the following syntax:
	/// <code>
	/// SELECT * FROM Customers WHERE Name = TAN(10)
	/// </code>
	/// </summary>
	public partial class TAN : DbFunction
	{
		/// <summary>
		/// Constructor for the class <b>TAN</b>.
		/// </summary>
		public TAN() : base("TAN", DbType.Double, 1, 1) { }

		/// <summary>
		/// The method <b>Evaluate</b>/<b>DbFunction.Evaluate</b> checks if the parameters are 
		/// correct and then calculate tangent of the given angle.
		/// <para>The number of parameters for TAN function usually is "1". The example of parameter is (10).</para>
		/// </summary>
		/// <param name="parameters">Array of Objects with parameters.</param>
		/// <returns>Tangent.</returns>
		public override object Evaluate(object[] parameters)
		{
			base.CheckParameters(parameters);

            // Null is rejected rather than taken as zero.
            if (parameters[0] == null)
            {
                throw FunctionExceptions.Exception("Function", FunctionExceptions.LocalizedMessage("The parameter is not a valid value."));
            }
            // get number
            var number = Converter.GetValueAsDouble(parameters[0], 0);

			// The argument is in radians.
			var value = Math.Tan(number);
			return value;
		} // Evaluate
	} // TAN
}
