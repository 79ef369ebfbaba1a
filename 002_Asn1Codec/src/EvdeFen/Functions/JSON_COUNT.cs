/*
 * Counts the non-null entries that JSON_SUM.GetValues returns for the arguments after each is
 * converted to a string, and returns null when the first argument is null.
 */
using System;
using System.Collections;
using System.Data.Common;
using MelmeTro;

using MelmeTro.help.odata;

namespace EvdeFen.Functions
{
	/// \internal
	public class JSON_COUNT : DbFunction
	{
		/// \internal
		public JSON_COUNT() : base("JSON_COUNT", 11, 1, 2)
		{
		}

		/// \internal
		public override object Evaluate(object[] parameters)
		{
			CheckParameters(parameters);
			
			string[] parms = new string[parameters.Length];
			for (int i = 0; i < parameters.Length; ++i)
			{
				object o = parameters[i];
				// Null arguments become empty strings here, so the null test below has to read the
				// original parameters array instead of parms.
				parms[i] = Converter.GetValueAsString(o, "");
			}


			// Missing arguments return null; a single argument is accepted, as registered.
			if (parms.Length < 1 || parameters[0] == null)
				return null;
			
			ArrayList values = JSON_SUM.GetValues(parms);
			int total = 0;
			foreach (object value in values)
			{
				if (value != null)
				{
					total++;
				}
			}
			return total;
		}
	}
}
