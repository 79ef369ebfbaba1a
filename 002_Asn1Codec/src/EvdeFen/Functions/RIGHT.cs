/*
 * Returns the last n characters of a string, where n is the second argument. A null string gives
 * null, and a negative n throws.
 */
using System;

namespace EvdeFen.Functions
{
	public partial class RIGHT : DbFunction
	{
		public RIGHT() : base("RIGHT", 16, 2, 2) { }

		public override object Evaluate(object[] parameters)
		{
			CheckParameters(parameters);

			if (parameters[0] == null) { return null; }

			IComparable str = DbFunction.Converter.GetValueAsString(parameters[0], null);
			int trim = -1;

			trim = DbFunction.Converter.GetValueAsInt(parameters[1], 0);

			if (trim < 0) {
				throw FunctionExceptions.Exception("Function", FunctionExceptions.LocalizedMessage("You must provide a positive number for the characters to count."));
			}
		
			// Clamping at 0 returns the whole string when n is larger than its length, while hello
			// with 2 starts at index 3 and gives lo.
			object remainingChars = Math.Max(0, (((string)str).Length - trim));

			object newStr = ((string) str).Substring((int) remainingChars);

			return newStr;
		}
	}
}
