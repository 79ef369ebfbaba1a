/*
 * Counts the non-overlapping occurrences of the first parameter in the attribute value and returns
 * the count as text.
 */
using System;
using SqlFunctions;

namespace SqlFunctions
{
	[Serializable]
	internal class CountFormatter : FormatterBase, 
		RssFormatterBase
	{
		public string Info()
		{
			string result = "<mirorel:info title='[rss:attr | count(substring)]' desc='Returns the number of occurrences in the attribute value of a substring specified by the first parameter.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='substring' desc='The substring to search for in the attribute value.' required='true' /><output desc='The number of occurrences of the substring.'/></mirorel:info>";
			return result;
		}

		public override string Format(string value, string[] parameters)
		{
			if (parameters.Length < 1)
			{
				throw new NamedException(Utilities.GetTypeName(this), "You must set at least one parameter.");
			}
			string search = parameters[0];
			int count = 0;
			int position = 0;
			// An empty search string returns 0 instead of looping forever, because IndexOf would
			// match it at every position.
			while (!Utilities.IsNullOrEmpty(search) && (position = value.IndexOf(search, position)) != -1)
			{
				// Skipping past the whole match keeps the count non-overlapping: "aa" in "aaaa"
				// gives 2, not 3.
				position += search.Length;
				count++;
			}
			string result = Utilities.IntToString(count);
			return result;
		}
	}
}
