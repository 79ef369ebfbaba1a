using System;
namespace SqlFunctions
{
	// <summary>
	// Returns true if the attribute value is completely alphabetic (with at least one character), false otherwise.
	// @param The optional value returned if the attribute value is alphabetic.
	// @param The optional value returned if the attribute value is not alphabetic.
	// @returns The string true/false or ifalpha/ifnotalpha as described.
	// </summary>
	internal class IsAlphaFormatter : FormatterBase, RssFormatterBase {
		public string Info() { return "<mirorel:info title='[rss:attr | " + Utilities.GetTypeName(this) + "([ifalpha][, ifnotalpha])]' desc='Returns true (or ifalpha) if all characters in the attribute value are alphabetic and there is at least one character, false (or ifnotalpha) otherwise.'>" +
				"<ns prefix=String         name=http://www.formatters.example/formatters/string />" +
				"<input name='ifalpha' desc='The optional value returned if the attribute value is alphabetic.' default= 'true' />" +
				"<input name='ifnotalpha' desc='The optional value returned if the attribute value is not alphabetic.' default= 'false' />" +
				"<output desc='The string true/false or ifalpha/ifnotalpha as described.'/>" +
				"</mirorel:info>"; }

		public override string Format(string value, string[] args) {
			// The return strings are read before the empty check, so ifnotalpha also applies to
			// empty input.
			string ifAlpha = args != null && args.Length > 0 ? args[0] : "true";
			string ifNotAlpha = args != null && args.Length > 1 ? args[1] : "false";

			if( Utilities.IsNullOrEmpty(value) )
				return ifNotAlpha;

			int index = 0;
			char current;
			while(index < value.Length) {
				current = value[index];
				// Char.IsLetter accepts Unicode letters, so "é" passes while a space or a digit
				// fails the check.
				if( ! Char.IsLetter(current) ) return ifNotAlpha;

				index++;
			}

			return ifAlpha;
		}
	}
}
