/*
 * Replaces every match of a regular expression in the value with replacement text. An optional
 * start index leaves the prefix before that index untouched.
 */
using System;
using SqlFunctions;
using System.Text.RegularExpressions;

namespace SqlFunctions {
	/// <summary>
	/// RegexReplaceFormatter replaces an occurrence of anything matching the specified regular expression pattern with the specified value.
	/// </summary>
	internal class RegexReplaceFormatter : FormatterBase, RssFormatterBase {

		public string Info() {
			string info = "<mirorel:info title='[rss:attr | regexreplace(search, replacewith[, integer_startat])]' desc='Replaces all occurrences of the regular expression pattern found in the attribute value with replacewith.'>";
			info += "<ns prefix=String         name=http://www.scriptvendor.example/formatters/string />";
			info += "<input name='search'        desc='The regular expression to search with.'   required=true />";
			info += "<input name='replacewith'   desc='The text to replace the match with.'      required=true />";
			info += "<input name='startat'       desc='The optional character index at which to start replacement. Default is 0.' default='0' />";
			info += "<output                     desc='The regex replaced string.'/>";
			info += "</mirorel:info>";

			return info;
		}

		public override string Format(string value, string[] parameters) {

			string result = value;

			// Both the pattern and the replacement are required even when the value is empty.
			if (parameters.Length < 2) {
				throw new NamedException(Utilities.GetTypeName(this), "You must provide both the search string and the replacement text to regexreplace.");
			}

			// Null or empty values are returned as they came in, before any parameter is parsed.
			if (Utilities.IsNullOrEmpty(value)) {
				return result;
			}

			int beginIndex = 0;

			if (parameters.Length > 2) {
				// An unreadable start index falls back to 0, which replaces across the whole
				// value.
				beginIndex = Utilities.ParseInt(parameters[2], 0);
			}

			// An empty pattern makes the whole result the replacement text alone, not a
			// replacement at every position.
			if (parameters[0] == "") {
				return parameters[1];
			}

			// The value is cut at beginIndex; only the tail is searched, so "aaa" with pattern
			// "a", replacement "b" and start 1 gives "a" + "bb" = "abb".
			string baseString = StringUtil.Substring(value, 0, beginIndex);
			String searchString = StringUtil.Substring(value, beginIndex);

			// Multiline lets ^ and $ match at each line break; an invalid pattern throws here.
			Regex regex = new Regex(parameters[0], RegexOptions.Multiline);

			// Regex.Replace interprets $1 and similar group references in the replacement text.
			String replaced = regex.Replace(searchString, parameters[1]);

			return (baseString + replaced);
		}
	}
}
