/*
 * Finds the most frequent element strings in the attribute array. It parses the tied winners as
 * numbers, sorts them ascending and returns the one chosen by a 1-based index parameter.
 */
using System;
using SqlFunctions;

namespace SqlFunctions
{
	[Serializable]
	internal class ArrayModeFormatter : RssFormatterBase
	{
		public string Info()
		{
			string result = "<mirorel:info title='[rss:attr | arraymode([index])]' desc='Returns the mode of the attribute array elements.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='index' desc='The index of modes.' required='1' /><output desc='Return the mode value when the mode exist in the array, or return an empty.'/></mirorel:info>";
			return result;
		}

		public string Format(string[] values, string[] parameters)
		{
			NameSet modes = new NameSet();
			// The index defaults to 1, and any value below 1 is raised to 1.
			int index = 1;
			if (parameters != null && parameters.Length > 0)
			{
				index = Utilities.ParseInt(parameters[0], 1);
				index = ((index < 1) ? 1 : index);
			}
			// Counts are keyed by the raw string, so "1" and "1.0" are tallied separately.
			ExtraInfoMap counts = new ExtraInfoMap();
			int maxCount = 0;
			int i = 0;
			while (values != null && i < values.Length)
			{
				string item = values[i];
				int count = 1;
				if (counts.ContainsKey(item))
				{
					// The stored count is read back as text and reparsed before it is incremented.
					count = Utilities.ParseInt(counts.GetValue(item).ToString(), 0) + 1;
				}
				counts.PutValue(item, count);
				if (count > maxCount)
				{
					maxCount = count;
				}
				i++;
			}
			ListEnumerator keys = counts.GetKeys();
			while (keys.HasMore())
			{
				string name = (string)keys.NextItem();
				if (maxCount == Utilities.ParseIntStrict(counts.GetValue(name).ToString()))
				{
					modes.Add(name);
				}
			}
			double[] numbers = new double[modes.GetCount()];
			for (int j = 0; j < modes.GetCount(); j++)
			{
				numbers[j] = Utilities.ParseDouble(modes.GetItem(j).ToString(), 0.0);
			}
			Array.Sort(numbers);
			string result;
			// There is no mode when every element is distinct, and an index past the number of
			// tied modes also gives an empty string. For example, 3, 1, 3, 1, 2 gives the modes 1
			// and 3: index 1 returns 1, index 2 returns 3 and index 3 returns an empty string.
			if (counts.GetCount() == values.Length || numbers.Length < index)
			{
				result = "";
			}
			else
			{
				result = Utilities.DoubleToString(numbers[index - 1]);
			}
			return result;
		}
	}
}
