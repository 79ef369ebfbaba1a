using System;
using System.Data;

namespace EvdeFen.Functions
{
	/// <summary>
	/// <para>The SOUNDEX function returns a string that contains the phonetic representation of a string.</para>
	/// To use the SOUNDEX function in a query, you can use the following syntax:
	/// <code>
	/// SELECT SOUNDEX(string)
	/// </code>
	/// </summary>
	public partial class SOUNDEX : DbFunction
	{
		public SOUNDEX() : base("SOUNDEX", DbType.String, 1, 1) { }

		public override object Evaluate(object[] parameters)
		{
			base.CheckParameters(parameters);

			// A null argument yields the all-zero code rather than null.
			if (parameters[0] == null)
			{
                var value0 = "0000";

                return value0;
            }

			// Surrounding whitespace is trimmed and the text is upper-cased so that every letter
			// can match a case below.
			string value1 = Converter.GetValueAsString(parameters[0], null).Trim().ToUpperInvariant();

			if (value1.Length == 0)
				return "0000";

			String value = value1[0] + "";

			// The first character is kept as is and the loop stops once four characters are built;
			// letters outside the cases add nothing.
			char last = '0';
			for (int i = 0; i < value1.Length && value.Length < 4; i++)
			{
				char next = value1[i];
				char code = '0';

				switch (next)
				{
					case 'B':
					case 'F':
					case 'P':
					case 'V':
						code = '1';
						break;
					case 'C':
					case 'G':
					case 'J':
					case 'K':
					case 'Q':
					case 'S':
					case 'X':
					case 'Z':
						code = '2';
						break;
					case 'D':
					case 'T':
						code = '3';
						break;
					case 'L':
						code = '4';
						break;
					case 'M':
					case 'N':
						code = '5';
						break;
					case 'R':
						code = '6';
						break;
				}

				if (i > 0 && code != '0' && code != last)
					value = value + code;
				if (next != 'H' && next != 'W')
					last = code;
			}

			// Short codes are padded with zeros, so "BOB" gives "B100".
			while (value.Length < 4)
			{
				value += '0';

			}



			return value;
		}
	} // SOUNDEX
}
