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

			// Each match is HTML-encoded and placed in the span with its original casing, so $ in the
			// text is not read as a group substitution.
			string replacement = "<span style='background-color:#FFFF00'>{0}</span>";
			// The keyword is escaped so that regex metacharacters match literally. The \b anchors
			// restrict matches to whole words, and the match ignores case.
			string pattern = "\\b" + Utilities.EscapeRegex(args[0]) + "\\b";
			
			return System.Text.RegularExpressions.Regex.Replace(value, pattern, m => string.Format(replacement, WebUtility.HtmlEncode(m.Value)), RegexOptions.IgnoreCase);
		}
	}
}
