/*
 * Writes the extra elements of one Atom entry for an item: a title, a content element, and one
 * element for each atom:category and atom:link value set. Title and content come from Atom
 * attributes, with RSS attributes and the buffered text as fallbacks. The class overrides
 * FeedWriterBase's root tag and prefix. It adds the two list names to ItemAttributes, so the
 * inherited IsSkipped check also covers them. WriteExtras builds all the markup in a TextBuilder
 * and writes it to the stream in one call.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;
using MelmeTro;

namespace Asn1Codec
{
	internal sealed partial class AtomFeedWriter2 : FeedWriterBase
	{
		public AtomFeedWriter2()
		{
			// Adds the two list-valued Atom names to the names the base constructor registers, so
			// IsSkipped matches them too.
			EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.ItemAttributes, "atom:category", 172, '\u00BA');
			EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.ItemAttributes, "atom:link", 278, '\u0100');
		}

		protected internal override string RootTagName()
		{
			return "entry";
		}

		protected internal override string GetNamespacePrefix()
		{
			return "atom";
		}

		protected internal override void WriteExtras(StreamWriter c)
		{
			MIRORELItem item = (MIRORELItem)GetContext().GetInputItem();
			string content = item.GetAttr("atom:content");
			string title = item.GetAttr("atom:title");
			// Content falls back from atom:content to rss:description and then to the text of
			// xmlBuffer. An empty string counts as missing at each step.
			if (content == null || MelmeTro.unauth_rst.StringsEqual<string, string>(content, "", 954, 967))
			{
				content = item.GetAttr("rss:description");
			}
			if (content == null || MelmeTro.unauth_rst.StringsEqual<string, string>(content, "", 814, 851))
			{
				content = ValueHelper2.ConvertToString<object>(xmlBuffer, '\u03B1', 914);
			}
			if (title == null || MelmeTro.unauth_rst.StringsEqual<string, string>(title, "", 637, 512))
			{
				title = item.GetAttr("rss:title");
			}
			// Title falls back from atom:title to rss:title and finally to "Untitled Item", so it
			// is never null or empty when written.
			if (title == null || MelmeTro.unauth_rst.StringsEqual<string, string>(title, "", 936, 981))
			{
				title = "Untitled Item";
			}
			TextBuilder builder = new TextBuilder();
			WriteElement(builder, "title", title);
			WriteElement(builder, "content", content);
			WriteAttributeElements(item, builder, "atom:category", new string[3]
			{
				"label",
				"scheme",
				"term"
			});
			WriteAttributeElements(item, builder, "atom:link", new string[4]
			{
				"href",
				"rel",
				"type",
				"title"
			});
			c.Write(builder.ToString());
		}

		private void WriteAttributeElements(MIRORELItem c, TextBuilder d, string f, string[] j)
		{
			// With more than one value, the keys are numbered from 1 to count. With zero or one
			// value, the unnumbered name is used, so one element is still written when the
			// attribute is absent.
			int count = c.GetAttrCount(f);
			if (count > 1)
			{
				for (int num = 1; num <= count; num++)
				{
					WriteAttributeElement(c, d, f, j, num);
				}
			}
			else
			{
				WriteAttributeElement(c, d, f, j, 0);
			}
		}

		private void WriteAttributeElement(MIRORELItem c, TextBuilder d, string f, string[] j, int o)
		{
			// Drops the five-character "atom:" prefix, so "atom:link" becomes the tag "link".
			string tag = ByteConverter.SubstringFrom(f, 5);
			string text;
			// A positive o selects numbered keys built from f, "#" and o. Zero uses f itself.
			if (o > 0)
			{
				text = c.GetAttr((string)MessageFormatter2.r<object, object, object>(f, "#", o, '\u036A', '\u0363'));
			}
			else
			{
				text = c.GetAttr(f);
			}
			d.Append(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("<", tag, 580, '\u027D'));
			for (int num = 0; num < j.Length; num++)
			{
				string value;
				if (o > 0)
				{
					value = c.GetAttr(ColumnLookup.a(new object[5]
					{
						f,
						"@",
						j[num],
						"#",
						o
					}, '\u0170', 377));
				}
				else
				{
					value = c.GetAttr(MessageFormatter.y<string, string, string>(f, "@", j[num], '\u0317', 827));
				}
				// Only non-empty values become XML attributes, and each is escaped with EscapeText
				// first.
				if (value != null && !MelmeTro.unauth_rst.StringsEqual<string, string>(value, "", 922, 999))
				{
					d.Append(MelmeTro.help.odata.pg_datevalueformatters_rst.ConcatStrings(new string[5]
					{
						" ",
						j[num],
						"=\"",
						XmlItemFormatter.EscapeText(value),
						"\" "
					}, 896, 925));
				}
			}
			d.Append(">");
			if (text != null)
			{
				d.Append(XmlItemFormatter.EscapeText(text));
			}
			d.Append("</" + tag + ">");
		}

		[StructLayout(LayoutKind.Auto)]
		internal struct AttributePair
		{
			internal string Name;

			internal string Value;

			internal string Prefix;

			internal string Uri;
		}
	}
}
