/*
 * Repeats a string a given number of times. Format checks for exactly two arguments and converts
 * the count with Convert.ToInt32. It then appends the string to a StringBuilder once per count. A
 * null string gives an empty result, while a count below one gives null.
 */
using System;
using System.Linq;
using System.Text;

namespace MelmeTro.Formatters
{
	public class replicate : function, MIRORELFormatter
	{

		public string Info()
		{
			string info = "<mirorel:info title='REPLICATE ( string_expression ,integer_expression ) ' desc='Repeats the string value the specified number of times.'>";
			info += "<ns prefix=SqlString         name=http://www.formatters.example/formatters/string />";
			info += "<input name='string_expression' desc='The string to replicate.' req='true' />";
			info += "<input name='integer_expression' desc='The repeat count.' req='true' />";
			info += "<output desc='The replicated string.'/>";
			info += "</mirorel:info>";
			return info;
		}

		public override string Format(string[] param)
		{
			if (param.Length != 2)
			{
				throw Asn1Codec.MessageFactory.CreateException(Asn1Codec.StringUtil.Fn(this), "You must set two parameters.", new object[0]);
			}

			System.Text.StringBuilder result = new System.Text.StringBuilder();

			if (param[0] == null)
				return "";

			int lim = 0;

			try
			{
				// Convert.ToInt32 parses with the current culture, so "2.5" or an out-of-range
				// number throws and is reported as a count error. A null count converts to 0 and
				// so returns null below.
				lim = System.Convert.ToInt32(param[1]);
			}
			catch (System.Exception)
			{
				throw Asn1Codec.MessageFactory.CreateException("replicate", "You must provide a positive number for the repeat count.", new object[0]);
			}

			// Zero and negative counts return null, not an empty string.
			if (lim < 1)
				return null;

			// For "ab" with a count of 3, the loop runs three times and gives "ababab".
			while (lim > 0)
			{
				result.Append(param[0]);
				lim--;
			}

			return result.ToString();
		}
	}
}
