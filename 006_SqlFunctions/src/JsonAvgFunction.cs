/*
 * Implements JSON_AVG. It extracts the values selected by the JSON and path arguments with
 * JsonSumFunction2.ExtractValues, sums the non-null ones as doubles, and returns their mean as
 * text. A null JSON argument, or a selection with no non-null values, returns null.
 */
using System;
namespace SqlFunctions
{
	internal class JsonAvgFunction : FunctionBase, RssFormatterBase
	{
		public string Info()
		{
			string text = "<mirorel:info title='JSON_AVG(json, jsonpath)' desc='Compute the average value in json according to the JSONPath expression. Return value is numeric or null.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='json' desc='The JSON document to compute.' required='true'/><input name='jsonpath' desc='The JSONPath used to select the nodes, [x], [2..], [..8] or [1..12] are accepted.'/><output desc='Compute the average value in json according to the JSONPath expression. Return value is numeric or null.' xsi:type='string'/></mirorel:info>";
			return text;
		}
		public override string Evaluate(string[] args)
		{
			bool flag = args.Length < 1;
			if (flag)
			{
				throw ErrorMessages2.CreateException("JSON_AVG", "You must set at least one parameter.", new object[0]);
			}
			flag = (args[0] == null);
			string result;
			if (flag)
			{
				result = null;
			}
			else
			{
				ObjectList values = JsonSumFunction2.ExtractValues(args);
				double num = 0.0;
				int num2 = 0;
                foreach (object current in values)
                {
                    // Null entries are skipped and do not count toward the divisor. For "2", null,
                    // "4" the sum is 6 over 2 values, giving 3.
                    flag = (current != null);
                    if (flag)
                    {
                        num2++;
                        string value = (string)current;
                        try
                        {
                            // Each non-null entry is cast to string before parsing; an exception
                            // from ParseDouble becomes a LocalizedFailure that names the value.
                            num += Utilities.ParseDouble(value, 0.0);
                        }
                        catch (Exception)
                        {
                            throw new LocalizedFailure("The value " + current + " is not a numeric.");
                        }
                    }
                }
				// When no values are found, null is returned, as the help text states.
				flag = (num2 == 0);
				if (flag)
				{
					result = null;
				}
				else
				{
					result = Utilities.DoubleToString(num / (double)num2);
				}
			}
			return result;
		}
	}
}
