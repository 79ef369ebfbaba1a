/*
 * Produces random text of a given length that mixes digits with upper- and lowercase ASCII letters
 * in a fixed pattern of positions.
 */
using System;
using SqlFunctions;

namespace MelmeTro.Formatters {
	/// <summary>
	/// randomtext returns random text.
	/// </summary>
	internal class randomtext : ExtendedFormatterBase, RssFormatterBase {

		public string Info() {
			string info = "<mirorel:info title='[ rss:attr | randomtext([integer_count])]' desc='Returns random text for the specified amount of characters.'>";
			info += "<ns prefix=Miscellaneous    name=http://www.scriptvendor.example/formatters/misc />";
			info += "<input name='count' desc='The optional number of characters to return. The default is 8.' default='8'/>";
			info += "<output desc='The random text.'/>";
			info += "</mirorel:info>";

			return info;
		}

		public override string Format(string value, string[] parameters) {
			int count = 8;

			// The count is read only when exactly one parameter is given; any other number of
			// parameters keeps 8.
			if (parameters.Length == 1) {
				try {
					count = Utilities.ParseInt(parameters[0], 8);
				}
				catch (Exception ex) { ex=null; }
			}

			string result = "";
			for (int i = 0; i < count; i++) {
				// Even positions get a digit (48 is '0'), odd positions that are multiples of 3
				// get an uppercase letter (65 is 'A'), and other odd positions get a lowercase
				// letter (97 is 'a'); count 8 gives the pattern digit, lower, digit, upper, digit,
				// lower, digit, lower.
				if ((i % 2) == 0) {
					result += (char) (48 + random.Next(10));
				} else if ((i % 3) == 0) {
					result += (char) (65 + random.Next(26));
				} else {
					result += (char) (97 + random.Next(26));
				}
			}
			return result;
		}

		/// <summary>
		/// The generator is shared by all instances, so the sequence continues across calls.
		/// </summary>
		private static Random random = new Random();
	}
}
