using System;

namespace EvdeFen.Functions
{
	/// <summary>
	/// This function returns the character for a given character code.
	/// </summary>
	public class CHAR : DbFunction
	{
		/// <summary>
		/// This function returns the character for a given character code.
		/// </summary>
		public CHAR() : base("CHAR", 16, 1, 1)
		{
		}

		/// <summary>
		/// Evaluate function
		/// </summary>
		public override object Evaluate(object[] parameters)
		{
			CheckParameters(parameters);

			if (parameters[0] == null)
			{
				return "" + '\0';
			}

			int c = Converter.GetValueAsInt(parameters[0], -1);
			if (c >= 0 && c <= 255)
			{
				return "" + (char)c;
			}
			else
			{
				return null;
			}
		}
	}
}
