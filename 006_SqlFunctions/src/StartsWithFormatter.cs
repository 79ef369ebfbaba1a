/*
 * Tests whether the value starts with the first parameter and returns "true" or "false", or the
 * caller's own texts from the second and third parameters.
 */
using System;
using SqlFunctions;

namespace SqlFunctions {
	/// <summary>
	/// StartsWithFormatter returns true if the attribute represented by the value starts with a parameter value.
	/// </summary>
	internal class StartsWithFormatter : FormatterBase, RssFormatterBase {

		public string Info() {
			string info = "<mirorel:info title='[rss:attr | startswith(substring[, iftrue][, iffalse])]' desc='Returns true (or iftrue) if the attribute value starts with the specified parameter, false (or iffalse) otherwise.'>";
			info += "<ns prefix=String         name=http://www.scriptvendor.example/formatters/string />";
			info += "<input name='substring' desc='The string expected at the begining.' required='true' />";
			info += "<input name='iftrue' desc='The optional value returned if the attribute value starts with the parameter value.' default= 'true' />";
			info += "<input name='iffalse' desc='The optional value returned if the attribute value does not start with the parameter value.' default= 'false' />";
			info += "<output desc='The string true/false or iftrue/iffalse as described.'/>";
			info += "</mirorel:info>";
			
			return info;
		}

		public override string Format(string value, string[] parameters) {
			
			if (parameters.Length < 1) {
				throw new NamedException(Utilities.GetTypeName(this), "You must set one parameter.");
			}

			// Each result text has its own default, so giving only iftrue keeps "false" for the
			// other case.
			string ifTrue = parameters != null && parameters.Length > 1 ? parameters[1]:"true";
			string ifFalse = parameters != null && parameters.Length > 2 ? parameters[2]:"false";

			// The test is culture-sensitive and an empty substring always matches; "hello" with
			// "he", "Y", "N" gives "Y".
			return ((value.StartsWith(parameters[0])? ifTrue: ifFalse));
		}
	}
}
