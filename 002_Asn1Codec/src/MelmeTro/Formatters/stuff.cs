/*
 * Deletes part of a string and inserts another string in its place. Format needs exactly four
 * arguments and returns null for a null source. It converts the 1-based start to a 0-based index
 * and reads the length, both with Convert.ToInt32. It returns null for a start outside the string
 * or a negative length. Otherwise it joins the head before the index, the insert, and the tail
 * after the deleted span.
 */
using System;
using System.Linq;

namespace MelmeTro.Formatters
{
	public class stuff : function, MIRORELFormatter
	{

		public string Info()
		{
			string info = "<mirorel:info title='STUFF(character_expression , integer_start , integer_length , replaceWith_expression)" + "' desc='Inserts a string into another string. It deletes the specified length of characters in the first string at the start position and then inserts the second string into the first string at the start position.'>";
			info += "<ns prefix=SqlString         name=http://www.formatters.example/formatters/string />";
			info += "<input name='character_expression' desc='The string expression.' req='true' />";
			info += "<input name='start' desc='The integer value that specifies the location to start deletion and insertion. If start or length is negative, null is returned. If start is longer than the string to be modified, character_expression, null is returned.' req='true' />";
			info += "<input name='length' desc='The integer that specifies the number of characters to delete. If length is longer than character_expression, deletion occurs up to the last character in replaceWith_expression.' req='true' />";
			info += "<input name='replaceWith_expression' desc='The expression of character data that will replace length characters of character_expression beginning at the start value.' req='true' />";
			info += "<output desc='The new string.'/>";
			info += "</mirorel:info>";
			return info;
		}

		public override string Format(string[] param)
		{
			if (param == null || param.Length != 4)
			{
				throw Asn1Codec.MessageFactory.CreateException(Asn1Codec.StringUtil.Fn(this), "You must set four parameters.", new object[0]);
			}

			if (param[0] == null)
				return null;

			string s = param[0];
			// The insert may be null: string concatenation treats null as empty, so the span is
			// simply deleted.
			string ins = param[3];

			int index = 0;
			int len = 0;

			try
			{
				// Start is 1-based, and subtracting 1 turns it into a Substring index, so start 1
				// means the first character. A null start converts to 0, which becomes -1 and
				// returns null below.
				index = System.Convert.ToInt32(param[1]) - 1;
			}
			catch (System.Exception)
			{
				throw Asn1Codec.MessageFactory.CreateException(Asn1Codec.StringUtil.Fn(this), "You must specify an integer for the start position.", new object[0]);
			}

			try
			{
				len = System.Convert.ToInt32(param[2]);
			}
			catch (System.Exception)
			{
				throw Asn1Codec.MessageFactory.CreateException(Asn1Codec.StringUtil.Fn(this), "You must specify an integer for the length.", new object[0]);
			}

			// A start past the last character is rejected, so an empty source always returns null
			// here.
			if (index < 0 || index >= s.Length || len < 0)
				return null;

			// Math.Min keeps the tail from starting past the end when the length runs over. For
			// "abcdef" with start 2, length 3 and "XY", the result is "a" + "XY" + "ef" = "aXYef".
			// With length 10, the tail is empty and the result is "aXY".
			return s.Substring(0, index) + ins + s.Substring(Math.Min(s.Length, index + len));
		}
	}
}
