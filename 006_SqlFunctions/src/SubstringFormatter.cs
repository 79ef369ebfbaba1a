/*
 * Takes a substring from a zero-based index, either to the end or for an optional length. The
 * third argument of StringUtil.Substring serves here as an end position.
 */
using System;
using SqlFunctions;

namespace SqlFunctions {
	/// <summary>
	/// SubstringFormatter returns a substring of the original value.
	/// </summary>
	internal class SubstringFormatter : FormatterBase, RssFormatterBase {

		public string Info() {
			string info = "<mirorel:info title='[rss:attr | substring(integer_index[, integer_length])]' desc='Returns a substring of the attribute value; starts at the index specified by the parameter.'>";
			info += "<ns prefix=String         name=http://www.scriptvendor.example/formatters/string />";
			info += "<input name='index' desc='The zero-based index at which the substring starts.' required='true' />";
			info += "<input name='length' desc='The optional length of characters from the start index. A substring to the end of the string is returned if length is not specified.'/>";
			info += "<output desc='The substring.'/>";
			info += "</mirorel:info>";
			

			return info;
		}

		public override string Format(string value, string[] parameters) {
			
			if (parameters.Length < 1) {
				throw new NamedException(Utilities.GetTypeName(this), "You must set one parameter.");
			}

			// An unreadable index becomes 0 and an unreadable or missing length becomes -1, which
			// means read to the end.
			int index = Utilities.ParseInt(parameters[0], 0);
			int length = parameters.Length > 1? Utilities.ParseInt(parameters[1], -1): -1;

			// A negative index or one at or past the length leaves the value unchanged rather than
			// failing.
			if (index >= 0 && value.Length > index) {
				
				if (length < 0) {
					// "abcdef" with index 2 gives "cdef".
					value= StringUtil.Substring(value, index);
				
				} else {
					
					// The end position is capped at the string length, so "abcdef" with index 2
					// and length 3 gives "cde", and index 4 with length 10 gives "ef".
					length = Math.Min(value.Length, (index + length));
					value= StringUtil.Substring(value, index, length);
				}
			}

			return value;
		}
	}
}
