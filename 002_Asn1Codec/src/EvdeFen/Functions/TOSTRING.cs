using System;
using System.Data;
namespace EvdeFen.Functions
{
	/// <summary>
	/// <para>The TOSTRING function returns a string representing the datetime value. The function accepts the following parameter type: Double.</para>
	/// To use the TOSTRING function in a query, you can use the following syntax:
	/// <code>
	/// SELECT * FROM Customers WHERE NumberOfItems = TOSTRING(56.29)
	/// </code>
	/// </summary>
	public partial class TOSTRING : DbFunction
	{
		/// <summary>
		/// Constructor for the class <b>TOSTRING</b>.
		/// </summary>
		public TOSTRING() : base("TOSTRING", DbType.String, 1, 1) { }

		/// <summary>
		/// The method <b>Evaluate</b>/<b>DbFunction.Evaluate</b> checks if the parameters are 
		/// correct and then returns a string representing the double value.
		/// <para>The number of parameters for TOSTRING function usually is "1". The example of parameter is (56.29).</para>
		/// </summary>
		/// <param name="parameters">Array of Objects with parameters.</param>
		/// <returns>String.</returns>
		public override object Evaluate(object[] parameters)
		{
			base.CheckParameters(parameters);
			String value;

			// CheckParameters should already guarantee one argument; this guard also covers a null
			// or empty array.
			if (parameters != null && parameters.Length > 0)
			{
				value = Converter.GetValueAsString(parameters[0],"");
			}
			else
			{
				value = "";
			}

			return value;
		} // Evaluate
	} // TOSTRING
}
