using System;

namespace EvdeFen.Functions
{
	/// <summary>
	/// This function returns the cotangent of a given number.
	/// </summary>
	public class COT : DbFunction
	{
		/// <summary>
		/// This function returns the cotangent of a given number.
		/// </summary>
		public COT() : base("COT", 8, 1, 1)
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
				throw FunctionExceptions.Exception("COT", FunctionExceptions.LocalizedMessage("The parameter is not a valid value."));
			}
			double d1 = Converter.GetValueAsDouble(parameters[0], 0);

			object rv = Math.Cos(d1) / Math.Sin(d1);
			return rv;
		}
	}
}
