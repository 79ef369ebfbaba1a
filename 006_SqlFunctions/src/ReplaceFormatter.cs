/*
 * Replaces every occurrence of one string in the value with another. A third parameter of "true"
 * makes the search string a hexadecimal character code instead of literal text.
 */
using System;
using SqlFunctions;

namespace SqlFunctions {
	/// <summary>
	/// ReplaceFormatter replaces all occurences of the  first parameter with the second parameter.
	/// </summary>
	internal class ReplaceFormatter : FormatterBase, RssFormatterBase {

		public string Info() {
			string info = "<mirorel:info title='[rss:attr | replace(oldvalue, newvalue[, ishex])]' desc='Replaces all occurrences of the first parameter in the string represented by the attribute value with the value of the second parameter.'>";
			info += "<ns prefix=String         name=http://www.scriptvendor.example/formatters/string />";
			info += "<input name='oldvalue' desc='The string to be replaced.' required='true' />";
			info += "<input name='newvalue' desc='The string to replace all occurrences of the first parameter.' required='true' />";
			info += "<input name='ishex' desc='The optional boolean value specifying whether the first parameter is a hex representation of a character to replace. Default is false.' default='false' />";
			info += "<output desc='The attribute value with all occurrences of the first parameter replaced with the value of the second parameter.'/>";
			info += "</mirorel:info>";


			return info;
		}

		public override string Format(string value, string[] parameters) {
			
			// Both the old and the new text are required.
			if (parameters.Length < 2) {
				throw new NamedException(Utilities.GetTypeName(this), "You must set at least one parameter.");
			}

			// Null or empty values are returned unchanged.
			if (Utilities.IsNullOrEmpty(value)) {
				return value;
			}

			// The "true" test ignores case; the converted character is written back into
			// parameters[0], so the caller's array holds it afterwards.
			if (parameters.Length > 2 && "true".Equals(parameters[2].ToLower())) {
				parameters[0] = this.HexToChar(parameters[0]);
			}

			// An empty search string makes the whole result the new text alone.
			if (parameters[0] == "") {
				return parameters[1];
			}

			value = Utilities.ReplaceIfNotEmpty(value, parameters[0], parameters[1]);
			return value;
		}

		/// <summary>
		/// The text is read as base-16, so "41" gives "A"; non-hex text throws a FormatException
		/// and codes above FFFF throw an OverflowException.
		/// </summary>
		private string HexToChar(string hex) {
			int code = Convert.ToInt32(hex,16);
			string result = Convert.ToChar(code).ToString();
			return result;
		}
	}
}
