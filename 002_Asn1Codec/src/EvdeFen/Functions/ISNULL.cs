/*
 * Returns the second argument when the first is null or converts to an empty string; otherwise it
 * returns the first argument unchanged.
 */
using System;
using System.Data.Common;
using MelmeTro;

namespace EvdeFen.Functions
{
	/// \internal
	public class ISNULL : DbFunction
	{
		/// \internal
		public ISNULL() : base("ISNULL", -1, 2, 2)
		{
		}

		/// \internal
		public override object Evaluate(object[] parameters)
		{
			CheckParameters(parameters);
			
			return (parameters[0] == null || Converter.GetValueAsString(parameters[0], null).Length <= 0) ? parameters[1] : parameters[0];
		}
	}
}
