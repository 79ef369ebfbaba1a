using System;
using System.Collections.Generic;
using SYSTEM = System.Collections.Generic;

namespace EvdeFen.Functions
{
	/// <summary>
	/// This function will return the location of the specified 
	/// expression in a character string.
	/// </summary>
	public class CHARINDEX : DbFunction
	{
		/// <summary>
		/// This function will return the location of the specified 
		/// expression in a character string.
		/// </summary>
		public CHARINDEX() : base("CHARINDEX", 11, 2, 3)
		{
		}

		/// <summary>
		/// Evaluate function
		/// </summary>
		public override object Evaluate(object[] parameters)
		{
			CheckParameters(parameters);

			if (parameters[0] == null || parameters[1] == null)
			{
				throw FunctionExceptions.Exception("Function", FunctionExceptions.LocalizedMessage("The parameter is not a valid value."));
			}
			System.Collections.Generic.IEnumerable<char> match;

			if (parameters.Length == 2)
			{
				match = finder.Format(Converter.GetValueAsString(parameters[1], null), new string[] { Converter.GetValueAsString(parameters[0], null) });
			}
			else
			{
				match = finder.Format(Converter.GetValueAsString(parameters[1], null), new string[] { Converter.GetValueAsString(parameters[0], null), Converter.GetValueAsString(parameters[2], null)});
			}
			object rv = Converter.GetValueAsInt(match as string, -1);

			return rv;
		}

		private static MelmeTro.Formatters.lfind finder = new MelmeTro.Formatters.lfind();
	}
}
