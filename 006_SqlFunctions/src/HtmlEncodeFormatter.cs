namespace SqlFunctions
{
	// <summary>
	// Converts the attribute value to an HTML-encoded string.
	// @attr htmlencode
	// @param The optional boolean value specifying whether or not to encode spaces in the value. The default value is false.
	// @returns The result of HTML encoding.
	// </summary>
	internal class HtmlEncodeFormatter : FormatterBase, RssFormatterBase {
		public string Info() { return "<mirorel:info title = '[rss:attr | htmlencode([escapespaces])]' desc='Converts the attribute value to an HTML-encoded string.'>" +
				"<ns prefix=HTML             name=http://www.formatters.example/formatters/html />" +
				"<input name='escapespaces' desc='The optional boolean value specifying whether or not to encode spaces in the value. The default value is false.'/>" +
				"<output desc='The result of HTML encoding.'/>" +
				"</mirorel:info>"; }

		public override string Format(string value, string[] args) {
			if (Utilities.IsNullOrEmpty(value))
				return "";

			if (args != null && args.Length > 0) {
				// Only the text "true", in any case, turns on space escaping. Any other argument
				// counts as false.
				return Utilities.EscapeXmlAttribute(value, args[0].ToLower().Equals("true"));
			}

			return Utilities.EscapeXmlAttribute(value, false);
		}
	}
}
