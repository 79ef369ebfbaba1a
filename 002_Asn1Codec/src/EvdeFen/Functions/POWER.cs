/*
 * Raises the first argument to the power of the second with Math.Pow and returns a boxed double.
 */
using MelmeTro;
using System;

namespace EvdeFen.Functions
{
	public class POWER : DbFunction
	{
		public POWER() : base("POWER", 8, 2, 2) { }

		public override object Evaluate(object[] parameters)
		{
			CheckParameters(parameters);

			// A null in either argument throws an error instead of giving a null result.
			if (parameters[0] == null || parameters[1] == null) {
				throw FunctionExceptions.Exception("Function", FunctionExceptions.LocalizedMessage("The parameter is not a valid value."));
			}

			double num = DbFunction.Converter.GetValueAsDouble(parameters[0], 0);
			double power = DbFunction.Converter.GetValueAsDouble(parameters[1], 0);

			object result = Math.Pow(num, power);

			return result;
		}
	}
}
