/*
 * Keeps only the ASCII letters and digits of a value, and describes the function as XML through
 * Info.
 */
using System;
using SqlFunctions;

namespace SqlFunctions {
	/// <summary>
	/// AlphanumericFormatter removes all the non-alphanumeric characters from a string.
	/// </summary>
	internal class AlphanumericFormatter : FormatterBase, RssFormatterBase {

		public string Info() {
			string info = "<mirorel:info title='[rss:attr | " + Utilities.GetTypeName(this) + "()]' desc='Returns only the alphanumeric characters in a string.'>";
			info += "<ns prefix=String         name=http://www.scriptvendor.example/formatters/string />";
			info += "<output desc='An alphanumeric string.'/>";
			info += "</mirorel:info>";

			return info;
		}

		public override string Format(string value, string[] parameters) {

			string result = "";
			char[] chars = value.ToCharArray();

			for (int i = 0; i < chars.Length; i++) {
				char c = chars[i];
				// Only the ranges a–z, A–Z and 0–9 pass, so punctuation, spaces and accented or
				// other non-ASCII letters are dropped; for example "a-1 é!" gives "a1".
				if((((c >= 'a') && (c <= 'z')) || ((c >= 'A') && (c <= 'Z')) || ((c >= '0') && (c <= '9')))) {
					result = result.ToString() + c;
				}
			}

			return result;
		}
	}
}
