/*
 * Splits the value on a delimiter and returns one token counted from the right. Index 1 is the
 * last token; negative indexes count from the left.
 */
using System;
using SqlFunctions;

namespace SqlFunctions {
	/// <summary>
	/// RightSplitFormatter splits the string represented by the attribute value into tokens delimited by the specified parameter, in lexically backwards order and returns the specified token.
	/// </summary>
	internal class RightSplitFormatter : FormatterBase, RssFormatterBase {

		public string Info() {
			string info = "<mirorel:info title='[rss:attr | rsplit(delimiter, integer_index)]' desc='Splits the string represented by the attribute value into tokens delimited with the first parameter and returns the token at the index specified by the second parameter; counts from the right.'>";
			info += "<ns prefix=String         name=http://www.scriptvendor.example/formatters/string />";
			info += "<input name='delimiter' desc='The string used as a separator for splitting the string into tokens.' required='true' />";
			info += "<input name='index' desc='The index of the token requested where the first token is at index 1.' required='true' />";
			info += "<output desc='The requested token.'/>";
			info += "</mirorel:info>";
			
			return info;
		}

		public override string Format(string value, string[] parameters) {

			if (parameters.Length < 2) {
				throw new NamedException(Utilities.GetTypeName(this), "You must set two paramters.");
			}

			// An unreadable index falls back to 1, the last token.
			int index = Utilities.ParseInt(parameters[1], 1);

			// Index 0 and null or empty values give an empty string.
			if (index == 0 || Utilities.IsNullOrEmpty(value)) {
				return "";
			}

			// An empty delimiter falls back to a single space.
			string delimiter = Utilities.IsNullOrEmpty(parameters[0])? (" "): (parameters[0]);

			string[] tokens = Utilities.SplitString(value,false, delimiter);
			int count = tokens.Length;
			
			// Positive indexes map to count - index, so "a,b,c" with index 1 gives "c" and index 3
			// gives "a".
			if (index >= 1 && index <= count) {
				index = count - index;
			} else if (index < 0 && ((count+index)>= 0)) {
				index = -1 - index;
			} else {
				return "";
			}

			return tokens[index];
		}
	}
}
