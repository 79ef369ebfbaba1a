using System;

namespace EvdeFen.Functions
{
	/// <summary>
	/// This function combines all the input strings into a single string
	/// </summary>
	public class CONCAT : DbFunction
	{
		/// <summary>
		/// This function combines all the input strings into a single string
		/// </summary>
		public CONCAT() : base("CONCAT", 16, 2, -1)
		{
		}

		/// <summary>
		/// Evaluate function
		/// </summary>
		public override object Evaluate(object[] parameters)
		{
			CheckParameters(parameters);
			string[] values = new string[parameters.Length];

			for (int i = 0; i < parameters.Length; i++)
			{
				object o = parameters[i];

				values[i] = Converter.GetValueAsString(o, "");
			}

			return string.Join("", values);
		}
	}
}
