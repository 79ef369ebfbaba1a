/*
 * Finds the last position of a substring in the value, searching backward from an optional start
 * index, and returns it as text, or -1 when not found.
 */
using System;
using SqlFunctions;

namespace SqlFunctions {
	/// <summary>
	/// ReverseFindFormatter returns the highest index of a case-sensitive search for the specified parameter value.
	/// </summary>
	internal class ReverseFindFormatter : FormatterBase, RssFormatterBase {

		public string Info() {
			string info = "<mirorel:info title='[rss:attr | rfind(substring[, integer_startindex]) ]' desc='Returns the highest zero-based index at which the substring is found in the attribute value.'>";
			info += "<ns prefix=String         name=http://www.scriptvendor.example/formatters/string />";
			info += "<input name='substring' desc='The string to search for in the original value.' required='true' />";
			info += "<input name='startindex' desc='The optional index at which to start the search.' />";
			info += "<output desc='The index at which the substring is found.  If the substring is not found, -1 is returned.'/>";
			info += "</mirorel:info>";


			return info;
		}

		public override string Format(string value, string[] parameters) {

			if (parameters.Length < 1) {
				throw new NamedException(Utilities.GetTypeName(this), "You must set at least one parameter.");
			}

			// The start index defaults to the last character and is clamped to the range 0 through
			// the last index, so out-of-range values do not throw.
			int startIndex = parameters.Length > 1 ? Utilities.ParseInt(parameters[1], value.Length - 1): value.Length - 1;
			startIndex = Math.Min(startIndex, value.Length - 1);
			startIndex = Math.Max(startIndex, 0);

			// The search runs backward from startIndex and uses culture-sensitive comparison; a
			// match must lie entirely at or before startIndex, so "abcabc" with "bc" gives 4, and
			// with start 3 gives 1.
			return Utilities.IntToString(value.LastIndexOf(parameters[0], startIndex));
		}
	}
}
