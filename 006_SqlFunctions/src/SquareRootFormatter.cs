/*
 * Returns the square root of the numeric value as text.
 */
using System;
using SqlFunctions;

namespace SqlFunctions {
	/// <summary>
	/// SquareRootFormatter returns the square root of the numeric attribute value.
	/// </summary>
	internal class SquareRootFormatter : FormatterBase, RssFormatterBase {

		public string Info() {
			string info = "<mirorel:info title='[rss:attr | " + Utilities.GetTypeName(this) + "()]' desc='Returns the square root of the numeric attribute value.'>";
			info += "<ns prefix=Math             name=http://www.scriptvendor.example/formatters/math />";
			info += "<output desc='The square root of the attribute value.'/>";
			info += "</mirorel:info>";

			return info;
		}

		public override string Format(string value, string[] parameters) {

			// Unreadable text falls back to 0 and gives 0; a negative number makes Math.Sqrt
			// return NaN, which goes to DoubleToString as is.
			string result = Utilities.DoubleToString(Math.Sqrt(Utilities.ParseDouble(value, 0)));

			return result;
		}
	}
}
