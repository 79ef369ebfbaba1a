/*
 * Averages the numeric values that json_sum.GetValues extracts from a JSON document. The full
 * parameter array, including any JSONPath, is passed through. Null entries are neither summed nor
 * counted, and a result with no counted values is null.
 */
using System;
using MelmeTro;
using Asn1Codec;

namespace MelmeTro.Formatters{
/* -------------------------------------------------------------------
 *
 * Object: json_avg
 * 
 * Description: Compute the average value in json
 *
 * -------------------------------------------------------------------
 */

public class json_avg : function, MIRORELFormatter
{
	
	
	public string Info()
	{
		string returnString = "<mirorel:info title='JSON_AVG(json, jsonpath)' desc='Compute the average value in json according to the JSONPath expression. Return value is numeric or null.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='json' desc='The JSON document to compute.' required='true'/><input name='jsonpath' desc='The JSONPath used to select the nodes, [x], [2..], [..8] or [1..12] are accepted.'/><output desc='Compute the average value in json according to the JSONPath expression. Return value is numeric or null.' xsi:type='string'/></mirorel:info>";
		return returnString; 
	}

    public override String Format(String[] param)
    {
		if (param.Length < 1)
		{
			throw MessageFactory.CreateException("JSON_AVG", "You must set at least one parameter.", new object[0]);
		}

		// A null document short-circuits to null before any extraction.
		if(param[0]==null)
		{
			return null;
		}
		
		ObjectStack2 result =	json_sum.GetValues(param);

		double sum = 0;
		int count = 0;
		
		foreach(Object o in result)
		{
			// Only non-null entries add to the count, so they alone form the divisor.
			if(o!=null)
			{
				count++;
				String value = (String)o;
				try
				{
					// Each entry is parsed with 0 as the fallback. Any exception during parsing is
					// reported as a non-numeric value.
					sum+= StringUtil.ToDouble(value, 0);
				}catch(Exception)
				{
					throw new LocalizedException("The value "+o+" is not a numeric.");
				}
			}
		}
		
		// With no values, the division is skipped and the result is null, as the help text states.
		if(count==0)
		{
		    return null;
		}
		else
		{
			// For example, "2", "4" and null give a count of 2 and a sum of 6, formatted as the
			// average 3.
			return StringUtil.FormatDouble(sum/count);
		}
    }

	
}
}
