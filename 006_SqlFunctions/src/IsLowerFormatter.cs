using System;

namespace SqlFunctions
{
	// <summary>
	// Checks if all letters in the Attr value are lowercase and there is at least one letter in the string.
	// @attr islower
	// @param The optional value returned if the attribute value is lowercase.
	// @param The optional value returned if the attribute value is not lowercase.
	// @returns The string true/false or iflower/ifnotlower as described.
	// </summary>
	internal class IsLowerFormatter : FormatterBase, RssFormatterBase {
		public string Info() { return "<mirorel:info title='[rss:attr | islower([iflower][, ifnotlower])]'desc='Returns true (or iflower) if all letters in the attribute value are lowercase and there is at least one character that is a letter, false (or ifnotlower) otherwise.'>" +
				"<ns prefix=String         name=http://www.formatters.example/formatters/string />" +
				"<input name='iflower' desc='The optional value returned if the attribute value is lowercase.' default= 'true' />" +
				"<input name='ifnotlower' desc='The optional value returned if the attribute value is not lowercase.' default= 'false' />" +
				"<output desc='The string true/false or iflower/ifnotlower as described.'/>" +
				"</mirorel:info>"; }

		public override string Format(string value, string[] args) {
			string ifLower = args != null && args.Length > 0 ? args[0] : "true";
			string ifNotLower = args != null && args.Length > 1 ? args[1] : "false";

			// Null or empty input returns ifnotlower.
			if (Utilities.IsNullOrEmpty(value))
				return ifNotLower;

			int index = 0;
			char current;
			bool hasLetter = false;
			while (index < value.Length) {
				current = value[index];
				// Only the letters must be lowercase. So "abc1" or "a b"
				// returns iflower.
				if (Char.IsLetter(current)) {
					if (!Char.IsLower(current))
						return ifNotLower;
					hasLetter = true;
				}

				index++;
			}

			return hasLetter ? ifLower : ifNotLower;
		}
	}
}
