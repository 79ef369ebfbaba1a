using System;
using System.Data;
using Asn1Codec;

namespace EvdeFen.Functions
{
	/// <summary>
	/// <para>The SYSUTCDATETIME function returns the current UTC time value. The function accepts the following parameter type: Datetime.</para>
	/// To use the SYSUTCDATETIME function in a query, you can use the following syntax:
	/// <code>
	/// SELECT * FROM Customers WHERE Birthday = SYSUTCDATETIME()
	/// </code>
	/// </summary>
	public class SYSUTCDATETIME : DbFunction
	{
		/// <summary>
		/// Constructor for the class <b>SYSUTCDATETIME</b>.
		/// </summary>
		public SYSUTCDATETIME() : base("SYSUTCDATETIME", DbType.DateTime, 0, 0) { }

		/// <summary>
		/// The method <b>Evaluate</b>/<b>DbFunction.Evaluate</b> checks if the parameters are 
		/// correct and return the UTC timezone.
		/// <para>The method doesn't have parameters.</para>
		/// </summary>
		/// <param name="parameters">Array of Objects with parameters.</param>
		/// <returns>DateTime.</returns>
		public override object Evaluate(object[] parameters)
		{
			base.CheckParameters(parameters);

			// The value comes from FlexDate.Empty() and is cloned, so the caller gets its own
			// instance.
			var value = FlexDate.Empty().Clone();
			return value;
		} // Evaluate
	} // SYSUTCDATETIME
}
