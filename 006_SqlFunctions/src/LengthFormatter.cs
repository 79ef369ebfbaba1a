namespace SqlFunctions
{
	// <summary>
	// Returns the number of characters in the attribute value.
	// @attr getlength
	// @returns The number of characters.
	// </summary>
	internal class LengthFormatter : FormatterBase, RssFormatterBase {
		public string Info() { return "<mirorel:info title='[rss:attr | getlength()]' desc='Returns the number of characters in the attribute value.'>" +
				"<ns prefix=String         name=http://www.formatters.example/formatters/string />" +
				"<output desc='The number of characters.'/>" +
				"</mirorel:info>"; }


		public override string Format(string value, string[] args) {
		    // Null and empty both count as zero characters. Length counts UTF-16 code units, so a
		    // surrogate pair counts as two.
		    return Utilities.IsNullOrEmpty(value) ? Utilities.IntToString(0) : Utilities.IntToString(value.Length);
		}
	}
}
