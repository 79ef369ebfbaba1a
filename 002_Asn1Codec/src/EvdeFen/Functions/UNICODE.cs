using System;
using System.Data;

namespace EvdeFen.Functions
{
	/// <summary>
	/// <para>The UNICODE function returns the decimal Unicode value of the first character of the string, or NULL if the string is empty.</para>
	/// <para>The method accepts following parameter data types: string.</para>
	/// To use the UNICODE function in a query, you can use the following syntax:
	/// <code>
	/// SELECT UNICODE('Functional Alfabet 54 Cyrillic')
	/// </code>
	/// </summary>
	public class UNICODE : DbFunction
	{
		public UNICODE() : base("UNICODE", DbType.Int32, 1, 1) { }

		public override object Evaluate(object[] parameters)
		{
			base.CheckParameters(parameters);

			// A null argument yields 0, while an empty string yields null.
			if (parameters[0] == null)
            {
                return 0;
			}

			var value = Converter.GetValueAsString(parameters[0], null);
			if (string.IsNullOrEmpty(value))
				return null;
            // Only the first UTF-16 code unit is returned, so a surrogate pair gives its high
            // surrogate.
            return (int)value[0];
		}
	}
}
