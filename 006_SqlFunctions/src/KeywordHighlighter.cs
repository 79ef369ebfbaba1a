using System;
using System.Text.RegularExpressions;
using System.Net;

namespace SqlFunctions
{
	// <summary>
	// Highlights a keyword in string value.
	// @param The keyword to highlight.
	// @returns The highlighted HTML string.
	// </summary>
	internal class KeywordHighlighter : FormatterBase, RssFormatterBase
	{
		public string Info() { return "<mirorel:info title='[rss:attr | " + Utilities.GetTypeName(this) + "(keyword)]' desc='Highlights occurrences of the specified keyword for easier viewing.'>" +
				"<ns prefix=HTML             name=http://www.formatters.example/formatters/html />" +
				"<input name='keyword' desc='The keyword to highlight.' required='true'/>" +
				"<output desc='The highlighted HTML string.' /></mirorel:info>"; }


		public override string Format(string value, string[] args) {
			if(args.Length < 1) throw new NamedException(Utilities.GetTypeName(this), "You must set one parameter.");
			// An empty keyword returns the input unchanged, without escaping.
			if(Utilities.IsNullOrEmpty(args[0])) return value;

			// The dollar sign is doubled so that Regex.Replace does not read $ in the keyword as a
			// group substitution.
			string replacement = "<span style='background-color:#FFFF00'>" + WebUtility.HtmlEncode(args[0]).Replace("$", "$$") + "</span>";
			// The keyword is escaped so that regex metacharacters match literally. The \b anchors
			// restrict matches to whole words, and the match ignores case.
			string pattern = "\\b" + Utilities.EscapeRegex(args[0]) + "\\b";
			
			return System.Text.RegularExpressions.Regex.Replace(value, pattern, replacement, RegexOptions.IgnoreCase);
		}
	}
}
