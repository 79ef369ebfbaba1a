using System;
using MelmeTro;

namespace Asn1Codec
{
	/// <summary>
	/// Formats a HTML table from the attributes of an item.
	/// </summary>
	internal sealed partial class HtmlFeedFormatter : MIRORELFeedFormatter
	{

		public string FeedEnd()
		{
			string result2 = "</body></html>";
			return (string)((object)result2);
		}

		public string FeedStart(MIRORELItem c, string[] d)
		{
			string result2 = "<html><body>";
			return (string)((object)result2);
		}

		public string FormatItem(MIRORELItem c)
		{
			string text = "<table>";
			Array array = c.ListAttrs();
			Array.Sort<string>(array as string[]);
			for (int i = 0; i < ((object)array as string[]).Length; i++)
			{
				IComparable result = (IComparable)c.GetAttr(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(((object)array as string[])[i], "#1", 54, '\u000F'));

				object text2 = text;
				text = MelmeTro.help.odata.pg_datevalueformatters_rst.ConcatStrings(new string[]
				{
					(string)text2,
					"<tr><td>",
					Utilities2.XmlEscape(((string[])array)[i]),
					"</td><td>",
					(result == null) ? null : Utilities2.XmlEscape((string)result),
					"</td></tr>"
				}, 291, 318);
			}
			text = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(text, "</table>", 358, 'ş');
			return (string)((object)text);
		}

		public string Info()
		{
			return "<mirorel:info title='[item.*]' descr='Formats the attributes of an item as a HTML table.'/>";
		}
	}
}
