namespace SqlFunctions
{
	// <summary>
	// Compares the Attr with another value.
	// @attr ifmatches
	// @param The value that will be compared with the attribute value.
	// @param The optional value returned if the attribute value matches the parameter value.
	// @param The optional value returned if the attribute value does not match the parameter value.
	// @returns The string true/false or ifmatch/ifnotmatch depending on if the Attr value matches the parameter value.
	// </summary>
	internal class IfMatchesFormatter : FormatterBase, RssFormatterBase {
		public string Info() { return "<mirorel:info title='[rss:attr | ifmatches(value[, ifmatch][, ifnotmatch])]' desc='Returns true (or ifmatch) if the attribute value matches the first parameter, otherwise false (or ifnotmatch).'>" +
				"<ns prefix=String         name=http://www.formatters.example/formatters/string />" +
				"<input name='value'      desc='The value that will be compared with the attribute value.' required='true' />" +
				"<input name='ifmatch'    desc='The optional value returned if the attribute value matches the parameter value.' default='true'  />" +
				"<input name='ifnotmatch' desc='The optional value returned if the attribute value does not match the parameter value.' default='false' />" +
				"<output desc='The result of the match.'/>" +
				"</mirorel:info>"; }

		public override string Format(string value, string[] args) {
			string ifMatch = "true";
			string ifNotMatch = "false";
			// The pattern argument is required. The return values come from positions 1 and 2 when
			// present.
			if (args.Length < 1) throw new NamedException(Utilities.GetTypeName(this), "You must set at least one parameter.");
			if (args.Length > 1) ifMatch = args[1];
			if (args.Length > 2) ifNotMatch = args[2];

			// Matching is delegated to WildcardMatcher2, with the attribute value first and the
			// pattern second.
			return WildcardMatcher2.IsMatch(value, args[0]) ? ifMatch : ifNotMatch;
		}
	}
}
