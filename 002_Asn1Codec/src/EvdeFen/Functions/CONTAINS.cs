using System;
using EvdeFen.Sql;

namespace EvdeFen.Functions
{
	/// <summary>
	/// This function returns an integer value indicating whether a pattern String occurs in a specified source String
	/// </summary>
	public partial class CONTAINS : DbFunction
	{
		/// <summary>
		/// This function returns an integer value indicating whether a pattern String occurs in a specified source String
		/// </summary>
		public CONTAINS() : base("CONTAINS", 11, 1, 3)
		{
		}

		/// <summary>
		/// Evaluate function
		/// </summary>
		public override object Evaluate(object[] parameters)
		{
			CheckParameters(parameters);

			if (parameters[1] == null)
			{
				throw FunctionExceptions.Exception("CONTAINS", FunctionExceptions.LocalizedMessage("The parameter is not a valid value."));
			}
			object rv;
			if (Sql92TextComparator.Compare(Converter.GetValueAsString(parameters[0], null),
				Converter.GetValueAsString(parameters[1], null)) < 0)
			{
				rv = 0;
			}
			else
			{
				rv = 1;
			}

			return rv;
		}
	}
}
