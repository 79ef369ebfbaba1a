/*
 * Wraps the attribute value in an HTML span element whose style attribute is the required first
 * parameter.
 */
using System;
using SqlFunctions;

namespace SqlFunctions
{
	[Serializable]
	internal class StyleFormatter : FormatterBase, 
		RssFormatterBase
	{
		public string Info()
		{
			string result = "<mirorel:info title='[rss:attr | " + Utilities.GetTypeName(this) + "(style)]' desc='Adds style to the string represented by the attribute value.'><ns prefix=HTML             name=http://www.melmetro.com/formatters/html /><input  name='style' desc='The style to apply to the string represented by the attribute value.' required='true' /><output desc='The string after the style was added.' /></mirorel:info>";
			return result;
		}

		public override string Format(string value, string[] parameters)
		{
			if (parameters.Length < 1)
			{
				throw new NamedException(Utilities.GetTypeName(this), "You must set one parameter.");
			}
			// The style and the value are both inserted verbatim. For example, the value hi with
			// the parameter color:red gives a span with style color:red around hi.
			string result = "<span style=\"" + parameters[0] + "\">" + value + "</span>";
			return result;
		}
	}
}
