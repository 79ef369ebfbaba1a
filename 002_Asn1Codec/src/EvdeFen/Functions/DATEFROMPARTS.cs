using System;

namespace EvdeFen.Functions
{
	/// <summary>
	/// This function creates a DateTime from the specified year, month and day
	/// </summary>
	public partial class DATEFROMPARTS : DbFunction
	{
		/// <summary>
		/// This function creates a DateTime from the specified year, month and day
		/// </summary>
		public DATEFROMPARTS() : base("DATEFROMPARTS", 5, 3, 3)
		{
		}

		/// <summary>
		/// Evaluate function
		/// </summary>
		public override object Evaluate(object[] parameters)
		{
			CheckParameters(parameters);

			if (parameters[0] == null || parameters[1] == null || parameters[2] == null)
			{
				throw FunctionExceptions.Exception("Function", FunctionExceptions.LocalizedMessage("The parameter is not a valid value."));
			}
			int year = Converter.GetValueAsInt(parameters[0], 0);
			int month = Converter.GetValueAsInt(parameters[1], 0);
			int day = Converter.GetValueAsInt(parameters[2], 0);

			return new Asn1Codec.FlexDate(year, month, day);
		}
	}
}
