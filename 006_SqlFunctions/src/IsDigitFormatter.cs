using System;

namespace SqlFunctions
{
	// <summary>
	// Returns true if the attribute value is completely numeric, false otherwise.
	// @param The optional value returned if the attribute value is numeric.
	// @param The optional value returned if the attribute value is not numeric.
	// @returns The string true/false or ifnum/ifnotnum as described.
	// </summary>
	internal class IsDigitFormatter : FormatterBase, RssFormatterBase {
		public string Info() { return "<mirorel:info title='[rss:attr | " + Utilities.GetTypeName(this) + "([ifnum][, ifnotnum])]' desc='Returns true (or ifnum) if all characters in the attribute value are digits and there is at least one character, false (or ifnotnum) otherwise.'>" +
				"<ns prefix=String         name=http://www.formatters.example/formatters/string />" +
				"<input name='ifnum' desc='The optional value returned if the attribute value is numeric.' default= 'true' />" +
				"<input name='ifnotnum' desc='The optional value returned if the attribute value is not numeric.' default= 'false' />" +
				"<output desc='The string true/false or ifnum/ifnotnum as described.'/>" +
				"</mirorel:info>"; }

		public override string Format(string value, string[] args) {
			string ifNum = args != null && args.Length > 0 ? args[0] : "true";
			string ifNotNum = args != null && args.Length > 1 ? args[1] : "false";

			if( Utilities.IsNullOrEmpty(value) )
				return ifNotNum;

			int index = 0;
			char current;
			while(index < value.Length) {
				current = value[index];
				// Char.IsDigit accepts any Unicode decimal digit. Signs and decimal points fail
				// the check, so "-1" returns ifnotnum.
				if( ! Char.IsDigit(current)) return ifNotNum;

				index++;
			}

			return ifNum;
		}
	}
}
