using System;

namespace EvdeFen.Functions
{
	/// <summary>
	/// This function returns the Ceiling of a given number.
	/// </summary>
	public class CEILING : DbFunction
	{
		/// <summary>
		/// This function returns the Ceiling of a given number.
		/// </summary>
		public CEILING() : base("CEILING", 11, 1, 255)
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
			// This should handle negative and positive numbers
			object rv = Converter.GetValueAsInt(Math.Ceiling(d1), 0);

			return rv;
		}
	}
}
