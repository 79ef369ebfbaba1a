/*
 * Implements JSON_COUNT by extracting the selected values with JsonSumFunction2.ExtractValues and
 * returning the count of the non-null ones as text.
 */
namespace SqlFunctions
{
	internal class JsonCountFunction2 : FunctionBase, RssFormatterBase
	{
		public string Info()
		{
			string text = "<mirorel:info title='JSON_COUNT(json, jsonpath)' desc='Returns the number of occurrences in json according to the JSONPath expression. Return value is numeric or null.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='json' desc='The JSON document to compute.' required='true'/><input name='jsonpath' desc='The JSONPath used to select the nodes, [x], [2..], [..8] or [1..12] are accepted.'/><output desc='Returns the number of occurrences in json according to the JSONPath expression. Return value is numeric or null.' xsi:type='string'/></mirorel:info>";
			return text;
		}
		public override string Evaluate(string[] args)
		{
			bool flag = args.Length < 1;
			if (flag)
			{
				throw ErrorMessages2.CreateException("JSON_COUNT", "You must set at least one parameter.", new object[0]);
			}
			// Only a null JSON argument yields null. A selection with no non-null values yields
			// "0", unlike JSON_AVG, which returns null in that case.
			flag = (args[0] == null);
			string result;
			if (flag)
			{
				result = null;
			}
			else
			{
				ObjectList values = JsonSumFunction2.ExtractValues(args);
				int num = 0;
                foreach (object current in values)
                {
                    // Null entries are not counted, so a selection of "a", null, "b" gives 2.
                    flag = (current != null);
                    if (flag)
                    {
                        num++;
                    }
                }
				result = Utilities.IntToString(num);
			}
			return result;
		}
	}
}
