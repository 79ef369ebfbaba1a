/*
 * Returns the sine of the argument, read as a double in radians, through Math.Sin. A null argument
 * throws instead of giving null.
 */
using MelmeTro;
using System;

namespace EvdeFen.Functions
{
	public partial class SIN : DbFunction
	{
		public SIN() : base("SIN", 8, 1, 1) { }

		public override object Evaluate(object[] parameters)
		{
			CheckParameters(parameters);

			if (parameters[0] == null) {
				throw FunctionExceptions.Exception("Function", FunctionExceptions.LocalizedMessage("The parameter is not a valid value."));
			}

			double num = DbFunction.Converter.GetValueAsDouble(parameters[0], 0);

			object result = Math.Sin(num);

			return result;
		}
	}
}
