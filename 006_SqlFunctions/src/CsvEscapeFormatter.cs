/*
 * Returns the attribute value quoted for CSV by Utilities.QuoteCsv. Through the array-shaped
 * Format, FormatterBase has already rejected a missing value.
 */
using System;
using SqlFunctions;

namespace SqlFunctions
{
	[Serializable]
	internal class CsvEscapeFormatter : FormatterBase, 
		RssFormatterBase
	{
		public string Info()
		{
			string result = "<mirorel:info title='[rss:attr | csvescape()]' desc='Converts the attribute value to a CSV-escaped, single-line string.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><output desc='A CSV-escaped version of the attribute value.'/></mirorel:info>";
			return result;
		}

		public override string Format(string value, string[] parameters)
		{
			string result = Utilities.QuoteCsv(value);
			return result;
		}
	}
}
