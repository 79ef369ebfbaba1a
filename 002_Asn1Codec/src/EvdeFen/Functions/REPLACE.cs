/*
 * Replaces every occurrence of the second argument in the first with the third. Any null argument,
 * or an empty input string, gives null.
 */
using System;

namespace EvdeFen.Functions
{
	public class REPLACE : DbFunction
	{

		public REPLACE() : base("REPLACE", 16, 3, 3) { }

		public override object Evaluate(object[] parameters)
		{
			CheckParameters(parameters);

			if (parameters[0] == null || parameters[1] == null || parameters[2] == null) { return null; }

			IConvertible input = DbFunction.Converter.GetValueAsString(parameters[0], null);

			if (input.ToString().Length == 0) {
				return null;
			}

			object search = DbFunction.Converter.GetValueAsString(parameters[1], null);

			// An empty search string returns the replacement itself, so abc with an empty search
			// and x gives x.
			if (search as string == "") { return DbFunction.Converter.GetValueAsString(parameters[2], null); }

			input = input.ToString().Replace(search as string, DbFunction.Converter.GetValueAsString(parameters[2], null));
				
			return (string)input;
		}
	}
}
