using System;

using MelmeTro;

namespace Ciphers {
	
	internal sealed class HtmlFeedFormatter : MIRORELFeedFormatter {
		
		public string FeedStart(MIRORELItem item, string[] parameters) {
			return "<html><body>";
		}
		
		public string FormatItem(MIRORELItem item) {
			string fhtml = "<table>";
			string[] finames = item.ListAttrs();
			Array.Sort(finames);
			int i = 0;
			while ((i < finames.Length)) {
				string fivalue = item.GetAttr((finames[i] + "#1"));
				fhtml = string.Concat(fhtml, "<tr><td>", StringUtil.EscapeXml(finames[i]), "</td><td>", StringUtil.EscapeXml(fivalue), "</td></tr>");
				i = (i + 1);
			}
			fhtml = (fhtml + "</table>");
			return fhtml;
		}
		
		public string FeedEnd() {
			return "</body></html>";
		}
		
		public string Info() {
			return "<mirorel:info title='[item.*]' descr='Formats the attributes of an item as a HTML table.'/>";
		}
	}
}
