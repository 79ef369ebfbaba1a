using System;
using SqlFunctions;

namespace SqlFunctions {
	/// <summary>
	/// StripHtmlFormatter returns the string with any HTML markup removed.
	/// </summary>
	internal class StripHtmlFormatter : FormatterBase, RssFormatterBase {

		public string Info() {
			string info = "<mirorel:info title='[rss:attr | " + Utilities.GetTypeName(this) + "()]' desc='Returns the string with any HTML markup removed.'>";
			info += "<ns prefix=String         name=http://www.scriptvendor.example/formatters/string />";
			info += "<output desc='Returns the original string with any HTML markup removed.'/>";
			info += "</mirorel:info>";

			return info;
		}

		public override string Format(string value, string[] parameters) {
			
			string result = value;

			if (value.Length > 0) {

				int start = result.IndexOf('<');
				int end = start >= 0 ? result.IndexOf('>', start) : -1;
				
				// Each pass removes the first '<' through the first '>' after it. The loop stops when no
				// '>' follows a '<'. For example, "a<b>c" gives "ac".
				while (start >= 0 && end > 0 && end > start) {
				
					result = StringUtil.Substring(result, 0, start) + StringUtil.Substring(result, (end+1));
					start = result.IndexOf('<');
					end = start >= 0 ? result.IndexOf('>', start) : -1;
				}
			}

			return result;
		}
	}
}
