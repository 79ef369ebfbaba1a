using System;
using System.Data;

namespace EvdeFen.Functions
{
	/// <summary>
	/// <para>The TRIM function removes leading blanks. The function accepts the following parameter type: string.</para>
	/// To use the TRIM function in a query, you can use the following syntax:
	/// <code>
	/// SELECT * FROM Customers WHERE Name = TRIM('       DataDirect       ')
	/// </code>
	/// </summary>
	public class TRIM : DbFunction
	{
		/// <summary>
		/// Constructor for the class <b>TRIM</b>.
		/// </summary>
		public TRIM() : base("TRIM", DbType.String, 1, 1) { }

		/// <summary>
		/// The method <b>Evaluate</b>/<b>DbFunction.Evaluate</b> checks if the parameters are 
		/// correct and then removes leading blanks of the string.
		/// <para>The number of parameters for TRIM function usually is "1". The example of parameter is ('       DataDirect       ').</para>
		/// </summary>
		/// <param name="parameters">Array of Objects with parameters.</param>
		/// <returns>Sring without leading blanks.</returns>
		public override object Evaluate(object[] parameters)
		{
			base.CheckParameters(parameters);

			var value1 = Converter.GetValueAsString(parameters[0], null);

			// Both ends are trimmed, and a null input yields an empty string rather than null.
			var value = (string.ReferenceEquals(value1, null)) ? "": value1.Trim();

			return value;
		} // Evaluate
	} // TRIM
}
