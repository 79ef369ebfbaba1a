/*
 * Joins all values of a multi-valued attribute into one string with a delimiter. Unlike the
 * single-value formatters, it takes an array of values and does not derive from FormatterBase.
 */
using System;
using SqlFunctions;

namespace SqlFunctions {
	/// <summary>
	/// PrintFormatter returns a string by concatenating all the values of an attribute using the specified delimiter
	/// </summary>
	internal class PrintFormatter : RssFormatterBase {

		public string Info() {
			string info = "<mirorel:info title='[rss:attr | print([delim])]' desc='Returns a string with all the values of the attribute concatenated using the specified delimiter.'>";
			info += "<ns prefix=String         name=http://www.scriptvendor.example/formatters/string />";
			info += "<input name='delim' desc='The optional delimiter to separate values with. Default is a comma.' default=','/>";
			info += "<output desc='The concatenated values.'/>";
			info += "</mirorel:info>";


			return info;
		}

		public string Format(string[] values, string[] parameters) {
			
			// A null or empty array is an error rather than an empty result.
			if (values == null || values.Length < 1) {
				throw new NamedException(Utilities.GetTypeName(this), "Attribute value is required.");
			}

			string delimiter = ",";

			// Null parameters are allowed and keep the comma; an empty first parameter joins the
			// values with nothing between them.
			if (parameters != null && parameters.Length > 0) {
				delimiter = parameters[0];
			}

			string result = "";
			for (int i = 0; i < values.Length; i++) {
				// The delimiter is placed only between values, so {"a","b","c"} with ";" gives
				// "a;b;c".
				result = result + values[i] + (i == (values.Length - 1)?"":delimiter);
			}

			return result;
		}

	}
}
