/*
 * Returns the argument's string form run through TextBuilder.Reverse, or null when the argument is
 * null.
 */
using System;
using Asn1Codec;

namespace EvdeFen.Functions
{
	public class REVERSE : DbFunction
	{
		public REVERSE() : base("REVERSE", 16, 1, 1) { }

		public override object Evaluate(object[] parameters)
		{
			CheckParameters(parameters);

			if (parameters[0] == null) { return null; }

			object str = new TextBuilder(DbFunction.Converter.GetValueAsString(parameters[0], null));
			return ((TextBuilder)str).Reverse().ToString();
		}
	}
}
