/*
 * Deletes a run of characters from the value, starting at a zero-based index and running either
 * for a given count or to the end.
 */
using System;
using SqlFunctions;

namespace SqlFunctions {
	/// <summary>
	/// RemoveFormatter removes characters from the attribute value; begins at the zero-based index specified by the first parameter.
	/// </summary>
	internal class RemoveFormatter : FormatterBase, RssFormatterBase {

		public string Info() {
			string info = "<mirorel:info title='[rss:attr | remove(integer_index[, integer_count])]' desc='Deletes characters from the attribute value; begins at the zero-based index specified by the first parameter.'>";
			info += "<ns prefix=String         name=http://www.scriptvendor.example/formatters/string />";
			info += "<input name='index' desc='The position to begin deleting the characters.' required='true' />";
			info += "<input name='count' desc='The optional number of characters to delete. If not provided all characters starting from the specified index will be deleted.'  />";
			info += "<output desc='The string that represents the attribute value after the specified number of characters has been deleted.'/>";
			info += "</mirorel:info>";


			return info;
		}

		public override string Format(string value, string[] parameters) {
			
			if (parameters.Length < 1) {
				throw new NamedException(Utilities.GetTypeName(this), "You must set at least one parameter.");
			}

			// Null or empty values yield an empty string.
			if (Utilities.IsNullOrEmpty(value)) {
				return "";
			}

			// A negative or unreadable index becomes 0.
			int startIndex = Math.Max(Utilities.ParseInt(parameters[0], 0), 0);

			// An index at or past the end leaves the value unchanged rather than throwing.
			if (startIndex >= value.Length) { 
				return value;
			}

			// Without a count, or with an unreadable one, the count is the whole length, so
			// everything from the index on is deleted.
			int count = parameters.Length > 1? Utilities.ParseInt(parameters[1], value.Length): value.Length;
			
			// A zero or negative count deletes nothing.
			if (count <= 0) {
				return value;
			}

			// The count is capped at the characters left, so "abcdef" with index 2 and count 10
			// gives "ab", and index 1 with count 2 gives "adef".
			return value.Remove(startIndex, Math.Min(count, (value.Length - startIndex)));
		}
	}
}
