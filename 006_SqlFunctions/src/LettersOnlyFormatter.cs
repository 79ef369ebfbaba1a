/*
 * Keeps only the ASCII letters of a value, and describes the function as XML through Info.
 */
using System;
using SqlFunctions;

namespace SqlFunctions {
	/// <summary>
	/// LettersOnlyFormatter removes all the non-alphabetical characters from a string.
	/// </summary>
	internal class LettersOnlyFormatter : FormatterBase, RssFormatterBase {

		public string Info() {
			string info = "<mirorel:info title='[rss:attr | " + Utilities.GetTypeName(this) + "()]' desc='Returns only the letters in a string.'>";
			info += "<ns prefix=String         name=http://www.scriptvendor.example/formatters/string />";
			info += "<output desc='A string of letters.'/>";
			info += "</mirorel:info>";

			return info;
		}

		public override string Format(string value, string[] parameters) {

			string result = "";
			char[] chars = value.ToCharArray();

			for (int i = 0; i < chars.Length; i++) {
				char c = chars[i];
				// Digits, spaces, punctuation and non-ASCII letters are all dropped; for example
				// "R2-D2 é" gives "RD".
				if(((c >= 'a') && (c <= 'z')) || ((c >= 'A') && (c <= 'Z'))) {
					result = result.ToString() + c;
				}
			}

			return result;
		}
	}
}
