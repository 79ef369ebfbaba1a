/*
 * Returns the argument's string form with trailing white space removed by TrimEnd.
 */
using System;

namespace EvdeFen.Functions {
	public class RTRIM : DbFunction {
		public RTRIM() : base("RTRIM", 16, 1, 1) { }

		public override object Evaluate(object[] parameters) {
			CheckParameters(parameters);

			object result = DbFunction.Converter.GetValueAsString(parameters[0], null).TrimEnd();

			return result;
		}
	}
}
