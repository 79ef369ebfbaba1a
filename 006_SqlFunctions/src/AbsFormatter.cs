/*
 * Reads the attribute as a double, takes its absolute value and writes it back as text through
 * DoubleToString. Info returns help markup whose title includes the type name from GetTypeName.
 */
using System;
using SqlFunctions;

namespace SqlFunctions
{
	[Serializable]
	internal class AbsFormatter : FormatterBase, 
		RssFormatterBase
	{
		public string Info()
		{
			string result = "<mirorel:info title='[rss:attr | " + Utilities.GetTypeName(this) + "()]' desc='Returns the absolute value of the numeric attribute value.'><ns prefix=Math             name=http://www.melmetro.com/formatters/math /><output desc='The absolute value of the specified attribute value.'/></mirorel:info>";
			return result;
		}

		public override string Format(string value, string[] parameters)
		{
			// ParseDouble gets 0.0 as its fallback, so text it cannot read yields 0. For example,
			// "-3.5" becomes 3.5.
			string result = Utilities.DoubleToString(Math.Abs(Utilities.ParseDouble(value, 0.0)));
			return result;
		}
	}
}
