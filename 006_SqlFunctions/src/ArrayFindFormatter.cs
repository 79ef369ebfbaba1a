/*
 * Searches the attribute's values for an element equal to the first parameter. It returns that
 * element's 1-based position as text, or -1 when no element matches.
 */
using System;
using SqlFunctions;

namespace SqlFunctions
{
	[Serializable]
	internal class ArrayFindFormatter : RssFormatterBase
	{
		public string Info()
		{
			string result = "<mirorel:info title='[rss:attr | arrayfind(substring)]' desc='Returns the index at which the string is found in the attribute array. The index is 1 based.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='searchstring' desc='The string to search for in the original value.' required='true' /><output desc='The index at which the string is found.  If the string is not found, -1 is returned.'/></mirorel:info>";
			return result;
		}

		public string Format(string[] values, string[] parameters)
		{
			// A missing search term is an error and is not treated as "not found".
			if (parameters.Length < 1)
			{
				throw new NamedException(Utilities.GetTypeName(this), "You must set one parameter.");
			}
			int i = 0;
			while (i < values.Length)
			{
				// Null elements are skipped. The comparison is ordinal and case-sensitive, so for
				// the values a, B, b and the parameter b the result is 3.
				if (values[i] != null && values[i].Equals(parameters[0]))
				{
					string result = Utilities.IntToString(i + 1);
					return result;
				}
				i++;
			}
			string notFound = Utilities.IntToString(-1);
			return notFound;
		}
	}
}
