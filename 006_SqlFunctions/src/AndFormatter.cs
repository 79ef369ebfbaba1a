/*
 * Computes the logical AND of the attribute value and one required parameter. Each operand is read
 * by ParseBool with false as the fallback, and the result is the text "true" or "false".
 */
using System;
using SqlFunctions;

namespace SqlFunctions
{
	[Serializable]
	internal class AndFormatter : FormatterBase, 
		RssFormatterBase
	{
		public string Info()
		{
			string result = "<mirorel:info title='[rss:attr | and(value)]' desc='Returns the AND of two values.  The values provided on each side must be 1/0, yes/no or true/false.'><ns prefix=Math             name=http://www.melmetro.com/formatters/math /><input name='value' desc='The boolean value to compare by.' required='true' /><output desc='The binary AND of the two inputs.'/></mirorel:info>";
			return result;
		}

		public override string Format(string value, string[] parameters)
		{
			// This check runs before any parsing, so a missing operand is reported as an error
			// rather than being treated as false.
			if (parameters.Length < 1)
			{
				throw new NamedException(Utilities.GetTypeName(this), "You must provide one parameter.");
			}
			try
			{
				// The attribute is tested first. If it is false or fails to parse, the method
				// returns "false" without reading the parameter, and any exception from parsing
				// becomes false instead of being rethrown.
				if (!Utilities.ParseBool(value, false))
				{
					return "false";
				}
			}
			catch (Exception)
			{
				return "false";
			}
			try
			{
				if (!Utilities.ParseBool(parameters[0], false))
				{
					return "false";
				}
			}
			catch (Exception)
			{
				return "false";
			}
			string result = "true";
			return result;
		}
	}
}
