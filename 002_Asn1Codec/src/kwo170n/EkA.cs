/*
 * Implements JSON_COUNT. Iq returns the function's descriptor markup. Wq takes the values that
 * json_sum.GetValues extracts from the arguments, counts the non-null ones and returns that count
 * as text through StringTools.KZ. A null first argument gives a null result, not zero.
 */
using System.Collections.Generic;
using System.Collections;

namespace kwo170n
{
	/// <summary>
	/// JSON_COUNT ( json , jsonpath )
	/// </summary>
	public class Eka : TemplateFunctionBase, iw
	{
		public string Iq()
		{
			return @"<mirorel:info title='JSON_COUNT(json, jsonpath)' desc='Returns the number of occurrences in json according to the JSONPath expression. Return value is numeric or null.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='json' desc='The JSON document to compute.' required='true'/><input name='jsonpath' desc='The JSONPath used to select the nodes, [x], [2..], [..8] or [1..12] are accepted.'/><output desc='Returns the number of occurrences in json according to the JSONPath expression. Return value is numeric or null.' xsi:type='string'/></mirorel:info>";
		}

		public override string Wq (string[] args)
		{
			object s;
			int count;
			System.Collections.Generic.IEnumerable<char> value;
			// At least one argument is required; an empty array throws before args[0] is read.
			bool cgr = args.Length >= 1;
			
                        if (!cgr)
				throw SqlFunctionMessages.f("JSON_COUNT", "You must set at least one parameter.");
			
                        cgr = args [0] == null;

			if (cgr)			
				value = null;
			
                        else {
				s = MelmeTro.Formatters.json_sum.GetValues(args);
				count = 0;

				// The as-cast treats the result of GetValues as an ArrayList. Null items are
				// skipped, so the values {"1", null, "3"} give a count of 2.
				foreach (object item in (s as System.Collections.ArrayList)) {
					cgr = item != null;

					if (cgr)					
                                                ++count;
				}
                                
				value = StringTools.KZ(count);
			}
                        
                        // value is typed as IEnumerable<char>, so this as-cast returns null on the
                        // null-json path and otherwise returns KZ's result if it is a string.
                        return (value as string);
		}
	}
}
