/*
 * Tests whether the attribute value contains the first parameter. It returns "true" or "false", or
 * two result strings supplied by the caller.
 */
using System;
using SqlFunctions;

namespace SqlFunctions
{
	[Serializable]
	internal class ContainsFormatter : FormatterBase, 
		RssFormatterBase
	{
		public string Info()
		{
			string result = "<mirorel:info title='[rss:attr | " + Utilities.GetTypeName(this) + "(value[, ifcontains][, ifnotcontains])]' desc='Returns true (or ifcontains) if the attribute value contains the parameter value, false (or ifnotcontains) otherwise.'><ns prefix=String         name=http://www.melmetro.com/formatters/string /><input name='value' desc='The string to find from the attribute value.' required='true' /><input name='ifcontains'    desc='The optional value returned if the attribute value contains the parameter value.' default='true'  /><input name='ifnotcontains' desc='The optional value returned if the attribute value does not contain the parameter value.' default='false' /><output desc='The string true/false or ifcontains/ifnotcontains as described.'/></mirorel:info>";
			return result;
		}

		public override string Format(string value, string[] parameters)
		{
			string ifContains = "true";
			string ifNotContains = "false";
			if (parameters.Length < 1)
			{
				throw new NamedException(Utilities.GetTypeName(this), "You must set at least one parameter.");
			}
			// The optional second and third parameters replace the returned strings, so the
			// parameters "x", "yes", "no" yield "yes" or "no".
			if (parameters.Length > 1)
			{
				ifContains = parameters[1];
			}
			if (parameters.Length > 2)
			{
				ifNotContains = parameters[2];
			}
			// IndexOf with a string argument uses a current-culture, case-sensitive comparison. An
			// empty search string matches at index 0, so it always counts as contained.
			string result = (value.IndexOf(parameters[0]) >= 0) ? ifContains : ifNotContains;
			return result;
		}
	}
}
