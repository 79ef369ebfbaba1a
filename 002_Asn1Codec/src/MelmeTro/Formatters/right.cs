/*
 * Returns the last N characters of a string. Format takes exactly two arguments and passes a null
 * string through as null. It parses the count with Convert.ToInt32, rejects negative counts and
 * cuts the matching tail with Substring.
 */
using System;
using System.Linq;

namespace MelmeTro.Formatters
{
	public partial class right : function, MIRORELFormatter
	{

		public string Info()
		{
			string info = "<mirorel:info title='RIGHT ( character_expression , integer_expression )" + "' desc='Returns the right part of the string with the specified number of characters.'>";
			info += "<ns prefix=SqlString         name=http://www.formatters.example/formatters/string />";
			info += "<input name='character_expression' desc='The character expression.' required='true' />";
			info += "<input name='integer_expression' desc='The positive integer that specifies how many characters of the character expression will be returned.' required='true' />";
			info += "<output desc='The substring.'/>";
			info += "</mirorel:info>";
			return info;
		}

		public override string Format(string[] param)
		{
			if (param.Length != 2)
			{
				throw Asn1Codec.MessageFactory.CreateException("right", "You must set two parameters.", new object[0]);
			}

			if (param[0] == null)
				return null;

			string value = param[0];
			// num starts at -1, so a count that fails to convert stays negative and falls into the
			// error below instead of being used.
			int num = -1;

			try
			{
				// A null count converts to 0, which returns an empty string.
				num = System.Convert.ToInt32(param[1]);
			}
			catch (System.Exception)
			{
			}

			if (num < 0)
			{
				throw Asn1Codec.MessageFactory.CreateException("right", "You must provide a positive number for the characters to count.", new object[0]);
			}

			// Math.Max clamps the start at 0 when the count exceeds the length. For "abc" with 5,
			// the start is max(0, -2) = 0, which returns "abc". With 2, the start is 1, which
			// returns "bc".
			return value.Substring(Math.Max(0, value.Length - num));
		}
	}
}
