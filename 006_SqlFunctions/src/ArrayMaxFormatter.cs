/*
 * Returns the largest numeric value among the attribute's elements, parsing each one with 0.0 as
 * the fallback.
 */
using System;
using SqlFunctions;

namespace SqlFunctions
{
	[Serializable]
	internal class ArrayMaxFormatter : RssFormatterBase
	{
		public string Info()
		{
			string result = "<mirorel:info title='[rss:attr | arraysum]' desc='Returns the maximum value of the attribute array elements.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><output desc='A double value.'/></mirorel:info>";
			return result;
		}

		public string Format(string[] values, string[] parameters)
		{
			double max = 0.0;
			int i = 0;
			while (i < values.Length)
			{
				double number = Utilities.ParseDouble(values[i], 0.0);
				// The first element seeds the maximum, so arrays of only negative numbers work:
				// -4, -2, -9 gives -2. An empty array leaves the initial 0.0.
				if (i == 0)
				{
					max = number;
				}
				else
				{
					max = Math.Max(max, number);
				}
				i++;
			}
			string result = Utilities.DoubleToString(max);
			return result;
		}
	}
}
