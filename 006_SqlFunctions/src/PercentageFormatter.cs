/*
 * Formats a numeric value as a percentage with en-US number settings and a chosen number of
 * decimal places, two by default.
 */
using System;
using System.Globalization;
using SqlFunctions;

namespace SqlFunctions {
	/// <summary>
	/// PercentageFormatter returns a given number formatted as a percentage.
	/// </summary>
	internal class PercentageFormatter : FormatterBase, RssFormatterBase {

		public string Info() {
			string info = "<mirorel:info title='[rss:attr | percentage([integer_count])]' desc='Returns the numeric value formatted as a percentage.'>";
			info += "<ns prefix=String         name=http://www.scriptvendor.example/formatters/string />";
			info += "<input name='count' desc='The optional number that indicates how many places to the right of the decimal are displayed.' default='2'/>";
			info += "<output desc='The original value formated as a percentage.'/>";
			info += "</mirorel:info>";

			return info;
		}

		public override string Format(string value, string[] parameters) {
			int decimals = 2;

			if (parameters != null && parameters.Length > 0) {
				// A parameter that cannot be parsed also falls back to 2 decimals.
				decimals = Utilities.ParseInt(parameters[0], 2);
			}

			// Text that cannot be parsed becomes 0, so the output is a zero percentage rather than
			// an error.
			double number = Utilities.ParseDouble(value, 0);

			//Format with the requested number of decimal places instead of the default 2
			NumberFormatInfo format = new CultureInfo("en-US", false).NumberFormat;

			// A negative count leaves the culture's own percent decimals in place; .NET rejects
			// counts above 99 with an exception.
			if (decimals >= 0) {
				format.PercentDecimalDigits = decimals;
			}

			// "P" multiplies by 100, so 0.1234 with one decimal is shown as 12.3 percent.
			return number.ToString("P", format);
		}
	}
}
