/*
 * Averages all values of a multi-valued attribute. It implements the array-shaped Format directly,
 * so it receives every element instead of going through a single-value adapter.
 */
using System;
using SqlFunctions;

namespace SqlFunctions
{
	[Serializable]
	internal class ArrayAverageFormatter : RssFormatterBase
	{
		public string Info()
		{
			string result = "<mirorel:info title='[rss:attr | arrayaverage]' desc='Returns the average of the attribute array elements.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><output desc='A double value.'/></mirorel:info>";
			return result;
		}

		public string Format(string[] values, string[] parameters)
		{
			double sum = 0.0;
			int i = 0;
			while (i < values.Length)
			{
				sum += Utilities.ParseDouble(values[i], 0.0);
				i++;
			}
			// Unreadable elements count as 0 but still count toward the divisor. An empty array
			// divides 0 by 0, which gives NaN.
			double average = sum / (double)values.Length;
			string result = Utilities.DoubleToString(average);
			return result;
		}
	}
}
