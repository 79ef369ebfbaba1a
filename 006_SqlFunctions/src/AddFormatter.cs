/*
 * Adds an optional numeric parameter to the numeric attribute value and returns the sum through
 * DoubleToString. The addend is 1 when no parameter is given.
 */
using System;
using SqlFunctions;

namespace SqlFunctions
{
	[Serializable]
	internal class AddFormatter : FormatterBase, 
		RssFormatterBase
	{
		public string Info()
		{
			string result = "<mirorel:info title='[rss:attr | " + Utilities.GetTypeName(this) + "([value])]' desc='Returns the sum of the numeric attribute value and the value specified by the parameter.'><ns prefix=Math             name=http://www.melmetro.com/formatters/math /><input name='value' desc='The optional numeric value to add to the specified attribute value. Default is 1.' default='1'/><output desc='Result of adding the specified parameter value to the attribute value.'/></mirorel:info>";
			return result;
		}

		public override string Format(string value, string[] parameters)
		{
			double number = Utilities.ParseDouble(value, 0.0);
			// The default addend is also the parse fallback below, so a missing parameter and an
			// unreadable one both add 1: "5" gives 6, and "5" with "2.5" gives 7.5.
			double addend = 1.0;
			if (parameters != null && parameters.Length > 0)
			{
				addend = Utilities.ParseDouble(parameters[0], 1.0);
			}
			string result = Utilities.DoubleToString(number + addend);
			return result;
		}
	}
}
