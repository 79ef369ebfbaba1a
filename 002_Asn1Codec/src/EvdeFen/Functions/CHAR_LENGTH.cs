using System;

namespace EvdeFen.Functions
{
	/// <summary>
	/// This function returns the length of a string in character.
	/// </summary>
	public class CHAR_LENGTH : DbFunction
	{
		/// <summary>
		/// This function returns the length of a string in character.
		/// </summary>
		public CHAR_LENGTH() : base("CHAR_LENGTH", 8, 1, 1)
		{
		}

		/// <summary>
		/// Evaluate function
		/// </summary>
		public override object Evaluate(object[] parameters)
		{
			CheckParameters(parameters);

			if (parameters[0] is String)
			{
				return ((string)parameters[0]).Length;
			}
			else
			{
				OCTET_LENGTH octet_length = new OCTET_LENGTH();
				return octet_length.Evaluate(parameters);
			}
		}
	}
}
