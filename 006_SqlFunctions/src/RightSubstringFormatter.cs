/*
 * Takes a substring measured from the right end of the value. The index says how many characters
 * are skipped at the end, and the optional length says how many are taken before them. The third
 * argument of StringUtil.Substring serves here as an end position.
 */
using System;
using SqlFunctions;

namespace SqlFunctions {

	/// <summary>
	/// RightSubstringFormatter begins at the index specified by the first parameter and counts for the specified amount of characters to the right.
	/// </summary>
	internal class RightSubstringFormatter : FormatterBase, RssFormatterBase {

		public string Info() {
			string info = "<mirorel:info title='[rss:attr | substring(integer_index[, integer_length])]' desc='Returns a substring of the attribute value; starts at the index specified by the parameter and counts to the right.'>";
			info += "<ns prefix=String         name=http://www.scriptvendor.example/formatters/string />";
			info += "<input name='index' desc='The zero-based index at which the substring starts from the right.' required='true' />";
			info += "<input name='length' desc='The optional length of characters from the start index. The substring to the end is returned if length is not specified.'/>";
			info += "<output desc='The substring.'/>";
			info += "</mirorel:info>";
			

			return info;
		}

		public override string Format(string value, string[] parameters) {

			if (parameters.Length < 1) {
				throw new NamedException(Utilities.GetTypeName(this), "You must set one parameter.");
			}

			// An unreadable index becomes 0 and an unreadable or missing length becomes -1, which
			// means take everything.
			int index = Utilities.ParseInt(parameters[0], 0);
			int length = parameters.Length > 1? Utilities.ParseInt(parameters[1], -1): -1;

			// A negative index or one at or past the length leaves the value unchanged.
			if (index >= 0 && value.Length > index) {
				
				if (length < 0) {
					// Without a length, the last index characters are dropped, so "abcdef" with
					// index 2 gives "abcd".
					value= StringUtil.Substring(value, 0, (value.Length-index));
				
				} else {

					// The span is capped at the whole string; "abcdef" with index 1 and length 2
					// gives positions 3 to 5, "de".
					length = Math.Min(value.Length, (index + length));
					value= StringUtil.Substring(value, (value.Length-length), (value.Length-index));

				}
			}

			return value;
		}
	}
}
