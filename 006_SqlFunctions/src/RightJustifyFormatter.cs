/*
 * Pads the value to a given width with a filler character, on the left for a positive width and on
 * the right for a negative one. A value already as long as the width is returned whole, never
 * truncated.
 */
using System;
using SqlFunctions;

namespace SqlFunctions {
	/// <summary>
	/// RightJustifyFormatter right-aligns the attribute value; pads on the beginning with the specified amount of filler.
	/// </summary>
	internal class RightJustifyFormatter : FormatterBase, RssFormatterBase {

		public string Info() {
			string info = "<mirorel:info title='[rss:attr | rjust(integer_width[, character])]' desc='Returns the right-justified attribute value in a string of length specified by the second parameter. Padding is done using the fillchar specified by the first parameter.'>";
			info += "<ns prefix=String         name=http://www.scriptvendor.example/formatters/string />";
			info += "<input name='width'     desc='The total width of the output string.' required='true'/>";
			info += "<input name='character' desc='The optional character used for padding, if not specified this defaults to a space.' default=' ' />";
			info += "<output desc='The string right justified with the required padding.  The original string is returned if the requested width is less than length of the attribute.'/>";
			info += "</mirorel:info>";
			

			return info;
		}

		public override string Format(string value, string[] parameters) {
			
			if (parameters.Length < 1) {
				throw new NamedException(Utilities.GetTypeName(this), "You must set at least one parameter.");
			}

			char filler = ' ';
			// Only the first character of the second parameter is used as filler.
			if (parameters.Length > 1) {
				filler = parameters[1][0];
			}

			// An unreadable width becomes 0, so the value comes back unchanged.
			int width = Utilities.ParseInt(parameters[0], 0);
			// The sign of the width only chooses the padding side; its size is the absolute value.
			int alignWidth = Math.Abs(width);

			if (value.Length < alignWidth) {
				
				int paddingLength = alignWidth - value.Length;

				string padding = "";
				for (int i = 0; i < paddingLength; i++) {
					padding += filler;
				}

				// For "42" with filler "0", width 5 gives "00042" and width -5 gives "42000".
				return ((width >= 0) ? (padding + value) : (value + padding));
			}

			return value;
		}
	}
}
