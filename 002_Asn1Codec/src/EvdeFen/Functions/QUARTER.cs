/*
 * Maps the number from GetHourValue of the converted FlexDate to a quarter from 1 to 4.
 */
using System;
using Asn1Codec;

namespace EvdeFen.Functions
{
	public class QUARTER : DbFunction
	{
		public QUARTER() : base("QUARTER", 12, 1, 1) { }

		public override object Evaluate(object[] parameters)
		{
			CheckParameters(parameters);

			FlexDate date = DbFunction.Converter.GetValueAsMIRORELDateTime(parameters[0], new FlexDate());
			int month = date.GetHourValue();

			// Values 1 to 3 give 1, 4 to 6 give 2, and so on, while 0, negatives and anything
			// above 12 throw.
			if (month > 0 && month <= 3) {
				return 1;
			} else if (month > 3 && month <= 6) {
				return 2;
			} else if (month > 6 && month <= 9) {
				return 3;
			} else if (month > 9 && month <= 12) {
				return 4;
			} else {
				throw FunctionExceptions.Exception("Function", FunctionExceptions.LocalizedMessage("Month is not a valid value."));
			}
		}
	}
}
