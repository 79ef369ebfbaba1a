/*
 * Upper-cases only the first character of the attribute value when it is a letter and leaves the
 * rest untouched.
 */
using System;
using SqlFunctions;

namespace SqlFunctions
{
	[Serializable]
	internal class CapitalizeFormatter : FormatterBase, 
		RssFormatterBase
	{
		public string Info()
		{
			string result = "<mirorel:info title='[rss:attr | capitalize()]' desc='Returns the original attribute value with only its first character capitalized.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><output desc='The attribute value with its first letter capitalized.'/></mirorel:info>";
			return result;
		}

		public override string Format(string value, string[] parameters)
		{
			string result;
			if (Utilities.IsNullOrEmpty(value))
			{
				result = "";
			}
			else
			{
				char c = value[0];
				if (char.IsLetter(c))
				{
					c = char.ToUpper(c);
				}
				// Joins the possibly upper-cased first character to the remainder from
				// StringUtil.TailOf, which starts at index 1. "apple" gives "Apple", and "1st" is
				// unchanged because its first character is not a letter.
				result = c + StringUtil.TailOf(value, 1);
			}
			return result;
		}
	}
}
