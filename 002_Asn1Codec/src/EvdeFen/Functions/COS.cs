using System;

namespace EvdeFen.Functions
{
	/// <summary>
	/// This function returns the cosine of a given number.
	/// </summary>
	public class COS : DbFunction
	{
		/// <summary>
		/// This function returns the cosine of a given number.
		/// </summary>
		public COS() : base("COS", 8, 1, 1)
		{
		}

		/// <summary>
		/// Evaluate function
		/// </summary>
		public override object Evaluate(object[] parameters)
		{
			CheckParameters(parameters);

			if (parameters[0] == null)
			{
				throw FunctionExceptions.Exception("Function", FunctionExceptions.LocalizedMessage("The parameter is not a valid value."));
			}
			double d1 = Converter.GetValueAsDouble(parameters[0], 0);

			object rv = Math.Cos(d1);
			return rv;
		}
	}
}
