/*
 * Removes every whitespace character from a value, and describes the function as XML through Info.
 */
using System;
using System.Text.RegularExpressions;
using SqlFunctions;

namespace SqlFunctions {
	/// <summary>
	/// NoWhitespaceFormatter removes any white space from the string represented by the attribute value.
	/// </summary>
	internal class NoWhitespaceFormatter : FormatterBase, RssFormatterBase {

		public string Info() {
			string info = "<mirorel:info title='[rss:attr | nowhitespace() ]' desc='Removes the white space from the string represented by the atttribute value.'>";
			info += "<ns prefix=String         name=http://www.scriptvendor.example/formatters/string />";
			info += "<output desc='The string without the space.'/>";
			info += "</mirorel:info>";
			
			return info;
		}

		public override string Format(string value, string[] parameters) {
			
			// \s matches spaces, tabs, newlines and other Unicode whitespace, so "a b\n c" gives
			// "abc"; the Multiline and IgnoreCase options do not change what \s matches.
			string result = Regex.Replace(value, @"\s+", "", RegexOptions.Multiline | RegexOptions.IgnoreCase);
			
			return result;
		}
	}
}
