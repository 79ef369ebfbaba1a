/*
 * Sums every element of a multi-valued attribute as a double and returns the total through
 * DoubleToString.
 */
using System;
using SqlFunctions;

namespace SqlFunctions
{
	[Serializable]
	internal class ArraySumFormatter : RssFormatterBase
	{
		public string Info()
		{
			string result = "<mirorel:info title='[rss:attr | arraysum]' desc='Returns the sum of the attribute array elements.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><output desc='A double value.'/></mirorel:info>";
			return result;
		}

		public string Format(string[] values, string[] parameters)
		{
			double sum = 0.0;
			int i = 0;
			while (i < values.Length)
			{
				// Unreadable elements add 0, and an empty array returns the sum 0.
				sum += Utilities.ParseDouble(values[i], 0.0);
				i++;
			}
			string result = Utilities.DoubleToString(sum);
			return result;
		}
	}
}
