/*
 * Counts the non-null values that json_sum.GetValues extracts from a JSON document for the
 * optional JSONPath. It uses the same extraction as the sum and average formatters, so the three
 * stay consistent.
 */
using System;
using MelmeTro;
using Asn1Codec;

namespace MelmeTro.Formatters{
/* -------------------------------------------------------------------
 *
 * Object: json_count
 * 
 * Description: Count the occurrences in json
 *
 * -------------------------------------------------------------------
 */

public partial class json_count : function, MIRORELFormatter
{
	
	
	public string Info()
	{
		string returnString = "<mirorel:info title='JSON_COUNT(json, jsonpath)' desc='Returns the number of occurrences in json according to the JSONPath expression. Return value is numeric or null.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='json' desc='The JSON document to compute.' required='true'/><input name='jsonpath' desc='The JSONPath used to select the nodes, [x], [2..], [..8] or [1..12] are accepted.'/><output desc='Returns the number of occurrences in json according to the JSONPath expression. Return value is numeric or null.' xsi:type='string'/></mirorel:info>";
		return returnString; 
	}

    public override String Format(String[] param)
    {
		if (param.Length < 1)
		{
			throw MessageFactory.CreateException("JSON_COUNT", "You must set at least one parameter.", new object[0]);
		}

		// A null document yields null rather than "0", so callers can tell missing input from an
		// empty match.
		if(param[0]==null)
		{
			return null;
		}
		
		// The whole parameter array is forwarded so the JSONPath, when present, reaches the
		// extractor.
		ObjectStack2 result =	json_sum.GetValues(param);

		int count = 0;
		
		foreach(Object o in result)
		{
			// Null entries are skipped. Values 1, null and 3 give a count of 2.
			if(o!=null)
			{
				count++;
			}
		}
		
		// The count is returned as text, so an empty selection gives the formatted zero rather
		// than null.
		return StringUtil.FormatInt(count);
	}

}
}
