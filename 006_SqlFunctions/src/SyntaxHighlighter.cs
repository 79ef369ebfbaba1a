/*
 * Turns tag-based script text into HTML: each tag is wrapped in colored spans, and all other text
 * only has its angle brackets escaped. The constructor builds the color table and both regexes,
 * which Format needs before it runs. Format walks the tag matches, ColorizeTag splits each tag
 * into start, element, arguments and end, and ColorizeArgumentValue styles each quoted =value
 * inside the arguments.
 */
using System;
using System.Text.RegularExpressions;
using System.Collections.Specialized;

namespace SqlFunctions
{
	// <summary>
	// Colorizes a script for easier viewing.
	// @returns The colorized HTML string.
	// </summary>
	internal class SyntaxHighlighter : FormatterBase, RssFormatterBase
	{
		private Regex tagPattern;
		private Regex argumentValuePattern;
		/// <summary>
		/// Maps a role name to the CSS color used for its spans. It is filled once in the
		/// constructor.
		/// </summary>
		private NameValueCollection colors;
		
		public string Info() { return "<mirorel:info title='[rss:attr | " + Utilities.GetTypeName(this) + "()]' desc='Colorizes MIRORELScript for easier viewing.'>" +
				"<ns prefix=HTML             name=http://www.formatters.example/formatters/html />" +
				"<output desc='The colorized HTML string.' /></mirorel:info>"; }


		public override string Format(string value, string[] args) {
			string result = "";
			int last = 0;
			// The text between matches is copied escaped, and last marks where the previous match
			// ended. For "a<b>c", the match "<b>" is at index 1, so "a" is copied, last becomes 4,
			// and the tail "c" is added after the loop.
			foreach (Match match in tagPattern.Matches(value)) {
				result += EscapeMarkup(value.Substring(last, match.Index - last));
				result += ColorizeTag(match);
				last = match.Index + match.Length;
			}
			result += EscapeMarkup(value.Substring(last));
			return result;
		}

		public SyntaxHighlighter() {
			colors = new NameValueCollection();
			colors.Add("tag", "#0000FF");
			colors.Add("element", "#0000FF");
			colors.Add("args", "#0000A0");
			colors.Add("arg value", "#FF0080");
			colors.Add("comment", "#008000");
			colors.Add("equals", "#000000");

			// starttag takes < plus any slashes and question marks, and element runs up to
			// whitespace, ? or >. args is taken lazily, so it stops at the first endtag, which may
			// include slashes, question marks or dashes before >.
			tagPattern = new Regex("(?<starttag></*\\?*)(?<element>[^\\s?>]+)(?<args>\\s*[^>]*?)(?<endtag>/*\\?*-*>)", RegexOptions.Singleline);
			// Matches an = with optional whitespace, then the shortest run from one quote
			// character to the next.
			argumentValuePattern = new Regex("=\\s*[\"|'].*?[\"|']", RegexOptions.Compiled | RegexOptions.Singleline);
		}

		private string ColorizeTag(Match match) {
			string result = "";
			string startTag = match.Groups["starttag"].Value;
			string element = match.Groups["element"].Value;
			string arguments = match.Groups["args"].Value;
			string endTag = match.Groups["endtag"].Value;

			// This branch is taken only when whitespace follows <!--. For <!--x-->, element
			// becomes "!--x--" and the text is colored as an ordinary tag.
			if (element == "!--" && endTag == "-->") {
				result += "<span style='color:" + colors["comment"] + "'>&lt;!--" + EscapeMarkup(arguments) + "--&gt;</span>";
			}
			else {
				result += "<span style='color:" + colors["tag"] + "'>" + startTag.Replace("<", "&lt;").Replace(">", "&gt;") + "</span>";
				result += "<span style='color:" + colors["element"] + "'>" + EscapeMarkup(element) + "</span>";
				// Arguments are split the same way Format splits the whole text: plain parts are
				// escaped, and each =value match is colored.
				if (arguments != "") {
					string colored = "";
					int last = 0;
					foreach (Match argMatch in argumentValuePattern.Matches(arguments)) {
						colored += EscapeMarkup(arguments.Substring(last, argMatch.Index - last));
						colored += ColorizeArgumentValue(argMatch);
						last = argMatch.Index + argMatch.Length;
					}
					colored += EscapeMarkup(arguments.Substring(last));
					result += "<span style='color:" + colors["args"] + "'>" + colored + "</span>";
				}
				result += "<span style='color:" + colors["tag"] + "'>" + endTag.Replace("<", "&lt;").Replace(">", "&gt;") + "</span>";
			}
			return result;
		}

		/// <summary>
		/// Substring(1) drops the = already written in its own span, so the whitespace and quotes
		/// stay in the value span.
		/// </summary>
		private string ColorizeArgumentValue(Match match) {
			return "<span style='color:" +
					colors["equals"] +
					"'>=</span><span style='color:" +
					colors["arg value"] +
					"'>" +
					EscapeMarkup(match.Value.Substring(1)) +
					"</span>";
		}

		/// <summary>
		/// Only &lt; and &gt; are replaced; &amp; and quotes pass through unchanged.
		/// </summary>
		private static string EscapeMarkup(string text) {
			return text.Replace("<", "&lt;").Replace(">", "&gt;");
		}
	}
}
