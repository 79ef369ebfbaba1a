using System;
namespace SqlFunctions
{
	// <summary>
	// Returns true if the attribute value is completely alphanumeric (with at least one character), false otherwise.
	// @param The optional value returned if the attribute value contains only alphabetic or numeric characters.
	// @param The optional value returned if the attribute value contains nonalphabetic or nonnumeric characters.
	// @returns The string true/false or ifalphanum/ifnotalphanum as described.
	// </summary>
	internal class IsAlphaNumFormatter : FormatterBase, RssFormatterBase {
		public string Info() { return "<mirorel:info title='[rss:attr | " + Utilities.GetTypeName(this) + "([ifalphanum][, ifnotalphanum]) ]' desc='Returns true (or ifalphanum) if all characters in the attribute value are alphanumeric and there is at least one character, false (or ifnotalphanum) otherwise.'>" +
				"<ns prefix=String         name=http://www.formatters.example/formatters/string />" +
				"<input name='ifalphanum' desc='The optional value returned if the attribute value contains only alphabetic or numeric characters.' default= 'true' />" +
				"<input name='ifnotalphanum' desc='The optional value returned if the attribute value contains nonalphabetic or nonnumeric characters.' default= 'false' />" +
				"<output desc='The string true/false or ifalphanum/ifnotalphanum as described.'/>" +
				"</mirorel:info>"; }

		public override string Format(string value, string[] args) {
			string ifAlphaNum = args != null && args.Length > 0 ? args[0] : "true";
			string ifNotAlphaNum = args != null && args.Length > 1 ? args[1] : "false";

			// A value needs at least one character, so empty input is not alphanumeric.
			if( Utilities.IsNullOrEmpty(value) ) {
				return ifNotAlphaNum;
			}

			int index = 0;
			char current;
			while(index < value.Length) {
				current = value[index];
				// Char.IsLetterOrDigit accepts Unicode letters and decimal digits. Underscores,
				// signs and punctuation make the result ifnotalphanum.
				if( ! Char.IsLetterOrDigit(current) ) return ifNotAlphaNum;

				index++;
			}

			return ifAlphaNum;
		}
	}
}
