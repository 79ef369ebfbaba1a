using System;
using System.Data;

namespace EvdeFen.Functions
{
	/// <summary>
	/// <para>The SPACE function returns a string of repeated spaces. The function accepts the following parameter type: number.</para>
	/// To use the SPACE function in a query, you can use the following syntax:
	/// <code>
	/// SELECT * FORM Customer WHERE Name = SPACE(10)
	/// </code>
	/// </summary>
	public class SPACE : DbFunction
	{
		/// <summary>
		/// Constructor for the class <b>SPACE</b>.
		/// </summary>
		public SPACE() : base("SPACE", DbType.String, 1, 1) { }

		/// <summary>
		/// The method <b>Evaluate</b>/<b>DbFunction.Evaluate</b> checks if the parameters are 
		/// correct and then calculate string of repeated spaces.
		/// <para>The number of parameters for SPACE function usually is "1". The example of parameter is (10).</para>
		/// </summary>
		/// <param name="parameters">Array of Objects with parameters.</param>
		/// <returns>String with repeated spaces.</returns>
		public override object Evaluate(object[] parameters)
		{
			base.CheckParameters(parameters);
			// A null count yields an empty string, not null.
			if (parameters[0] == null)
				return "";
			int number = 0;
			number = Converter.GetValueAsInt(parameters[0],0);
			string value = "";

			// Zero or a negative count leaves the loop unentered and returns an empty string.
			while (number>0)
			{
				value+=' ';
				number--;
			}

			return value;
		} // Evaluate
	} // SPACE
}
