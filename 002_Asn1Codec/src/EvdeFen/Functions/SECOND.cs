/*
 * Converts the argument to a FlexDate, passing a new FlexDate as the converter's default, and
 * returns its GetMinuteOfHour value boxed.
 */
using System;
using Asn1Codec;

namespace EvdeFen.Functions
{
	public partial class SECOND : DbFunction
	{
		public SECOND() : base("SECOND", 12, 1, 1) { }

		public override object Evaluate(object[] parameters)
		{
			CheckParameters(parameters);

			FlexDate date = DbFunction.Converter.GetValueAsMIRORELDateTime(parameters[0], new FlexDate());

			object second = date.GetMinuteOfHour();

			return second;
		}
	}
}
