/*
 * Computes the median of the attribute's elements. It parses each element into a double array,
 * sorts that copy and takes the middle.
 */
using System;
using SqlFunctions;

namespace SqlFunctions
{
	[Serializable]
	internal class ArrayMedianFormatter : RssFormatterBase
	{
		public string Info()
		{
			string result = "<mirorel:info title='[rss:attr | arraymedian]' desc='Returns the median of the attribute array elements.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><output desc='A double value.'/></mirorel:info>";
			return result;
		}

		public string Format(string[] values, string[] parameters)
		{
			double median = 0.0;
			double[] numbers = new double[values.Length];
			int i = 0;
			while (values != null && i < values.Length)
			{
				numbers[i] = Utilities.ParseDouble(values[i], 0.0);
				i++;
			}
			Array.Sort(numbers);
			// An odd count takes the middle element, which is index 2 for five values. An even
			// count averages the two central elements: 5, 1, 3, 2 sorts to 1, 2, 3, 5 and gives
			// 2.5. Zero elements leave the median at 0.
			if (numbers.Length % 2 == 1)
			{
				int middle = (numbers.Length - 1) / 2;
				median = numbers[middle];
			}
			else if (numbers.Length > 0)
			{
				int middle = numbers.Length / 2;
				median = (numbers[middle - 1] + numbers[middle]) / 2.0;
			}
			string result = Utilities.DoubleToString(median);
			return result;
		}
	}
}
