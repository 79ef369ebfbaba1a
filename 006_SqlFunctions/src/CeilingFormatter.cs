/*
 * Rounds the numeric attribute value up to the nearest integer and returns it through
 * DoubleToString.
 */
using System;
using SqlFunctions;

namespace SqlFunctions
{
	[Serializable]
	internal class CeilingFormatter : FormatterBase, 
		RssFormatterBase
	{
		public string Info()
		{
			string result = "<mirorel:info title='[rss:attr | " + Utilities.GetTypeName(this) + "()]' desc='Returns the smallest integer greater than or equal to a numeric attribute value.'><ns prefix=Math             name=http://www.melmetro.com/formatters/math /><output desc='The smallest integer greater than or equal to the specified attribute value.'/></mirorel:info>";
			return result;
		}

		public override string Format(string value, string[] parameters)
		{
			// Unreadable input becomes 0 first. Ceiling rounds toward positive infinity, so 2.1
			// gives 3 and -2.5 gives -2.
			string result = Utilities.DoubleToString(Math.Ceiling(Utilities.ParseDouble(value, 0.0)));
			return result;
		}
	}
}
