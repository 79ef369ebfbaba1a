/*
 * Concatenates the first argument, as a string, as many times as the second argument says, so ab
 * and 3 give ababab.
 */
using System;
using Asn1Codec;

namespace EvdeFen.Functions
{
	public partial class REPLICATE : DbFunction
	{
		public REPLICATE() : base("REPLICATE", 16, 2, 2) { }

		public override object Evaluate(object[] parameters)
		{
			CheckParameters(parameters);

			// A null string gives an empty string, but a count below 1 gives null.
			if (parameters[0] == null) { return ""; }

			int count = 0;
			count = DbFunction.Converter.GetValueAsInt(parameters[1], 0);

			if (count < 1) { return null; }

			object ret = new TextBuilder();

			IComparable arg = DbFunction.Converter.GetValueAsString(parameters[0], null);
			while (count > 0) {
				((TextBuilder)ret).Append((string)arg);
				count--;
			}
			return ((TextBuilder) ret).ToString();
		}

	}
}
