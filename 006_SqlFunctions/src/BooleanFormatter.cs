using System;
namespace SqlFunctions
{
	// <summary>
	// Returns true or false depending on the attribute's boolean value.
	// @param The optional value returned if the attribute value is true.
	// @param The optional value returned if the attribute value is false.
	// @returns The string true/false or iftrue/iffalse as described.
	// </summary>
	internal class BooleanFormatter : ExtendedFormatterBase, RssFormatterBase {
		public string Info() { return "<mirorel:info title='[rss:attr | " + Utilities.GetTypeName(this) + "([iftrue][, iffalse])]' desc='Checks the attribute value and returns true (or iftrue) if true and false (or iffalse) if false.'>" +
				"<ns prefix=String         name=http://www.formatters.example/formatters/string />" +
				"<input name='iftrue' desc='The optional value returned if the attribute value is true.' default= 'true' />" +
				"<input name='iffalse' desc='The optional value returned if the attribute value is false.' default= 'false' />" +
				"<output desc='The string true/false or iftrue/iffalse as described.'/>" +
				"</mirorel:info>"; }

		public override string Format(string value, string[] args) {
			string ifTrue = "true";
			string ifFalse = "false";
			// Args is used without a null check here, so a null array would throw before parsing.
			if (args.Length > 0)
				ifTrue = args[0];

			if (args.Length > 1)
				ifFalse = args[1];

			try {
				// Unparsable input defaults to false, and any exception from parsing also returns
				// iffalse.
				return Utilities.ParseBool(value, false) ? ifTrue : ifFalse;
			} catch (System.Exception) {
				return ifFalse;
			}
		}
	}
}
