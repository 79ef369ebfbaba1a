using System;
using System.Data;

namespace EvdeFen.Functions
{
	/// <summary>
	/// <para>The SYSDATETIME function returns the current local date and time. The function accepts the following parameter type: Datetime.</para>
	/// To use the SYSDATETIME function in a query, you can use the following syntax:
	/// <code>
	/// SELECT * FROM Customers WHERE Birthday = SYSDATETIME()
	/// </code>
	/// </summary>
	public partial class SYSDATETIME : DbFunction
	{
		/// <summary>
		/// Constructor for the class <b>SYSDATETIME</b>.
		/// </summary>
		public SYSDATETIME() : base("SYSDATETIME", DbType.DateTime, 0, 0) { }

		/// <summary>
		/// The method <b>Evaluate</b>/<b>DbFunction.Evaluate</b> checks if the parameters are 
		/// correct and return the local date and time.
		/// <para>The method doesn't have parameters.</para>
		/// </summary>
		/// <param name="parameters">Array of Objects with parameters.</param>
		/// <returns>DateTime.</returns>
		public override object Evaluate(object[] parameters)
		{
			base.CheckParameters(parameters);

            // The work is delegated to CURRENT_TIMESTAMP, so both return the same kind of value.
            var func = new CURRENT_TIMESTAMP();
            var value = func.Evaluate(parameters);
            return value;
		} // Evaluate
	} // SYSDATETIME
}
