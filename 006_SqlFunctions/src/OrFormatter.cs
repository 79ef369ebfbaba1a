/*
 * Returns the text "true" when either the value or the first parameter reads as true, and "false"
 * otherwise.
 */
using System;
using SqlFunctions;

namespace SqlFunctions {
	/// <summary>
	/// OrFormatter provides the OR logical function.
	/// </summary>
	internal class OrFormatter : FormatterBase, RssFormatterBase {

		public string Info() {
			string info = "<mirorel:info title='[rss:attr | or(value)]' desc='Returns the OR of two values.  The values provided on each side must be 1/0, yes/no or true/false.'>";
			info += "<ns prefix=Math             name=http://www.scriptvendor.example/formatters/math />";
			info += "<input name='value' desc='The boolean value to compare by.' required='true' />";
			info += "<output desc='The binary OR of the two inputs.'/>";
			info += "</mirorel:info>";

			return info;
		}

		public override string Format(string value, string[] parameters) {

			// The second operand must be present even though the value alone could already decide
			// the result.
			if (parameters.Length < 1) {
				throw new NamedException(Utilities.GetTypeName(this), "You must provide at least one parameter.");
			}

			try {
				// Any exception from parsing is swallowed, so a value that cannot be read counts
				// as false and the parameter is still checked; for example value "no" with
				// parameter "yes" gives "true".
				if (Utilities.ParseBool(value, false)) {
					return "true";
				}
			}
			catch (Exception ex) { ex=null; }

			try {
				if (Utilities.ParseBool(parameters[0], false)) {
					return "true";
				}
			}
			catch (Exception ex) { ex=null; }

			return "false";			
		}
	}
}
