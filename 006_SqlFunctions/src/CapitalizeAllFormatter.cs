/*
 * Title-cases text by upper-casing the first letter after each separator. Every other character is
 * left as it was, including existing capitals, so the rest of each word is not lowercased.
 */
using System;
using SqlFunctions;

namespace SqlFunctions
{
	[Serializable]
	internal class CapitalizeAllFormatter : FormatterBase, 
		RssFormatterBase
	{
		public string Info()
		{
			string result = "<mirorel:info title='[rss:attr | capitalizeall()]' desc='Returns the original attribute value with the first character of all words capitalized.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><output desc='The attribute value with the first letter of all words capitalized.'/></mirorel:info>";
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
				TextBuilder builder = new TextBuilder();
				char[] array = value.ToCharArray();
				// The flag starts true, so the first letter of the text is capitalized.
				bool capitalizeNext = true;
				int i = 0;
				while (i < array.Length)
				{
					char c = array[i];
					// A non-letter right after a separator keeps the flag set, so "(hello" becomes
					// "(Hello".
					if (capitalizeNext && char.IsLetter(c))
					{
						builder.AppendChar(char.ToUpper(c));
						capitalizeNext = false;
					}
					else
					{
						builder.AppendChar(c);
					}
					// Space, period, line feed, carriage return and double quote end a word, so
					// "hi.there you" becomes "Hi.There You". Tabs and hyphens do not end a word.
					bool continuesWord = c != ' ' && c != '.' && c != '\n' && c != '"' && c != '\r';
					if (!continuesWord)
					{
						capitalizeNext = true;
					}
					i++;
				}
				result = builder.ToString();
			}
			return result;
		}
	}
}
