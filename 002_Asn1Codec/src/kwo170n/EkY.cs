/*
 * Implements JSON_AVG. Wq takes the values that EkX.f extracts from the arguments, parses each
 * non-null one with StringTools.FY and returns the mean formatted by StringTools.jK. A null first
 * argument gives a null result. A value that fails to parse ends the call with a
 * LocalizedException that names the value.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace kwo170n
{
	/// <summary>
	/// JSON_AVG ( json , jsonpath )
	/// </summary>
	public class EkY : TemplateFunctionBase, iw
	{
		public string Iq()
		{
			object result = @"<mirorel:info title='JSON_AVG(json, jsonpath)' desc='Compute the average value in json according to the JSONPath expression. Return value is numeric or null.'><ns prefix=SqlString         name=http://www.melmetro.com/formatters/string /><input name='json' desc='The JSON document to compute.' required='true'/><input name='jsonpath' desc='The JSONPath used to select the nodes, [x], [2..], [..8] or [1..12] are accepted.'/><output desc='Compute the average value in json according to the JSONPath expression. Return value is numeric or null.' xsi:type='string'/></mirorel:info>";

			return result as string;
		}

		public override string Wq (string[] args)
		{
			System.Collections.ArrayList s;
			double sum;
			int count;
			string g;
			object error;
			System.Collections.IEnumerable result;
			bool cgr = args.Length >= 1;

			if (!cgr)
				throw SqlFunctionMessages.f("JSON_AVG", "You must set at least one parameter.");

			cgr = args [0] == null;

			if (cgr)			
				result = null;			
			else {
				s = EkX.f (args);
				sum = 0.0;
				count = 0;

				foreach (object item in s) {
					cgr = item != null;

					if (cgr) {
						//count
						++count;
						// The direct string cast treats each item from EkX.f as a string. Null
						// items neither add to the sum nor count toward the divisor, so {"2",
						// null, "4"} gives sum 6, count 2 and average 3.
						g = (string)item;

						try {
							sum += StringTools.FY(g, 0.0);
						} catch (System.Exception ex) {
							error = ex;
							// The caught exception is only stored in error; the new exception
							// carries just the message text.
							throw new Asn1Codec.LocalizedException ("The value " + item + " is not a numeric.");
						}
					}
				}

				// With no non-null values the sum, still 0.0, is formatted instead of dividing by
				// zero. An empty selection therefore yields jK(0.0) rather than NaN.
				cgr = count == 0;

				if (cgr)				
					result = StringTools.jK(sum);
				else
					result = StringTools.jK(sum / count);
			}

			return (result as string);
		}
	}
}
