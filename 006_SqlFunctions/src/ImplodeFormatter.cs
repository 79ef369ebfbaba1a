using System;

namespace SqlFunctions
{
	// <summary>
	// Implodes the value of multiple attributes into one string.
	// @param The optional separator.
	// @returns All the values of the attribute concatenated using the separator.
	// </summary>
	internal class ImplodeFormatter : RssFormatterBase {
		public string Info() { return "<mirorel:info title='[rss:attr | " + Utilities.GetTypeName(this) + "([separator])]' desc='Implodes multiple values to a string separated by a separator.'>" +
				"<ns prefix=String         name=http://www.formatters.example/formatters/string />" +
				"<input name='separator' desc='The optional separator.' default=' ' />" +
				"<output desc='All the values of the attribute concatenated using the separator.'/>.'" +
				"</mirorel:info>"; }

		/// <summary>
		/// Values is required. A null list throws, while an empty list returns an empty string. The
		/// separator defaults to one space and is placed only between items.
		/// </summary>
		public string Format(string[] values, string[] args) {
			string separator = " ";
			string result = "";

			if( values == null )
				throw new NamedException(Utilities.GetTypeName(this), "The attribute must exist for it to be exploded.");

			if (args != null && args.Length > 0)
				separator = args[0];

			for (int index = 0; index < values.Length; index++) {
				if (index != 0)
					result += separator;
				result += values[index];
			}
			return result;
		}
	}
}
