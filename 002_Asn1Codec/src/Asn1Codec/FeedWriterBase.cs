/*
 * Writes the extras of one RSS item: a title and a description, built in a TextBuilder and written
 * in one call. Each comes from RSS attributes, with Atom attributes and the buffered text as
 * fallbacks. ItemAttributes lists the attribute names these extras consume. IsSkipped reports
 * names that match that list, so a subclass that adds names extends the check.
 */
using System.Collections;
using System.IO;
using MelmeTro;

namespace Asn1Codec
{
	internal partial class FeedWriterBase : XmlItemFormatter
	{
		protected internal ObjectStack2 ItemAttributes = new ObjectStack2();

		internal FeedWriterBase()
		{
			EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.ItemAttributes, "rss:title", 468, '\u01C2');
			EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.ItemAttributes, "rss:description", 337, '\u0147');
			EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.ItemAttributes, "atom:content", 695, '\u02A1');
			this.ItemAttributes.Add((object)"atom:title");
		}

		protected internal override string RootTagName()
		{
			return "item";
		}

		protected internal override string GetNamespacePrefix()
		{
			return "rss";
		}

		protected internal override void WriteExtras(StreamWriter c)
		{
			MIRORELItem item = (MIRORELItem)GetContext().GetInputItem();
			string description = item.GetAttr("rss:description");
			string title = item.GetAttr("rss:title");
			// Description falls back from rss:description to atom:content and then to xmlBuffer's
			// text. Title falls back from rss:title to atom:title and then to "Untitled Item".
			if (description == null || MelmeTro.unauth_rst.StringsEqual<string, string>(description, "", 157, 224))
			{
				description = item.GetAttr("atom:content");
			}
			if (description == null || MelmeTro.unauth_rst.StringsEqual<string, string>(description, "", 612, 537))
			{
				description = ValueHelper2.ConvertToString<object>(xmlBuffer, '\u03ED', 974);
			}
			if (title == null || MelmeTro.unauth_rst.StringsEqual<string, string>(title, "", 946, 975))
			{
				title = item.GetAttr("atom:title");
			}
			if (title == null || MelmeTro.unauth_rst.StringsEqual<string, string>(title, "", 922, 999))
			{
				title = "Untitled Item";
			}
			TextBuilder builder = new TextBuilder();
			WriteElement(builder, "title", title);
			WriteElement(builder, "description", description);
			c.Write(builder.ToString());
		}

		protected internal override bool IsSkipped(string c)
		{
			// The scan stops at the first entry that HasPrefix matches against c. An empty list
			// means nothing is skipped.
			for (int num = 0; num < this.ItemAttributes.GetCount(); num++)
			{
				if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(c, (string)this.ItemAttributes.ReadAt(num), 134, 174))
				{
					return true;
				}
			}
			return false;
		}

	}
}
