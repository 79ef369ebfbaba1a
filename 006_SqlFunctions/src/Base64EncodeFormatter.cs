/*
 * Encodes the attribute value as base 64 text with EncodeBase64 and returns the encoded string.
 */
using System;
using SqlFunctions;

namespace SqlFunctions
{
	[Serializable]
	internal class Base64EncodeFormatter : FormatterBase, 
		RssFormatterBase
	{
		public string Info()
		{
			string result = "<mirorel:info title = '[rss:attr | base64encode()]' desc='Converts the attribute value to a base 64 encoded string.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><output desc='The result of base 64 encoding.'/></mirorel:info>";
			return result;
		}

		public override string Format(string value, string[] parameters)
		{
			string result;
			// Null or empty input returns an empty string without calling the encoder. Calls
			// through the array-shaped Format never reach this point with null, because
			// FormatterBase rejects it.
			if (Utilities.IsNullOrEmpty(value))
			{
				result = "";
			}
			else
			{
				result = Utilities.EncodeBase64(value);
			}
			return result;
		}
	}
}
