namespace SqlFunctions
{
	// <summary>
	// Converts the attribute value to an HTML-decoded string.
	// @attr htmldecode
	// @returns The result of HTML decoding.
	// </summary>
	internal class HtmlDecodeFormatter : FormatterBase, RssFormatterBase
	{
		internal static char[] SpecialChars;
		public string Info() { return "<mirorel:info title = '[rss:attr | htmldecode()]' desc='Converts the attribute value to an HTML-decoded string.'>" +
				"<ns prefix=HTML             name=http://www.formatters.example/formatters/html />" +
				"<output desc='The result of HTML decoding.'/>" +
				"</mirorel:info>"; }

		public override string Format(string value, string[] args) {
			// Null or empty input gives an empty string.
			return Utilities.IsNullOrEmpty(value) ? "" : Utilities.UnescapeXmlEntities(value);
		}
	}
}
