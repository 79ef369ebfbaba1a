/*
 * Renders one feed item as Atom-style markup by reusing the RSS machinery of RssFormat and
 * overriding its tag names and item output. ListItem resolves a title and content with Atom keys
 * first and RSS keys as fallback. WriteElements and WriteElement then emit category and link
 * elements whose attributes come from item keys of the form name@attribute, with a #n suffix when
 * the name occurs more than once.
 */
using System;
using System.IO;

namespace MelmeTro.Core
{
	internal sealed class AtomFormat : RssFormat
	{
		/// <summary>
		/// Runs after the RssFormat constructor, so the accepted prefixes are the four RSS and Atom
		/// title and content keys plus these two.
		/// </summary>
		public AtomFormat()
		{
			AcceptableTags.Add("atom:category");
			AcceptableTags.Add("atom:link");
		}

		protected internal override string GetMainItemTag()
		{
			return "entry";
		}

		protected internal override string GetMainTag()
		{
			return "atom";
		}

		protected internal override void ListItem(StreamWriter writer)
		{
			FeedItem item = Context().CurrentItem();
			string content = item.Get("atom:content");
			string title = item.Get("atom:title");

			if ( content == null || content == "" )
			{
				content = item.Get("rss:description");
			}

			// Uses the accumulated item text only when both content keys are missing or empty.
			if ( content == null || content == "" )
			{
				content = ItemText.ToString();
			}

			if ( title == null || title == "" )
			{
				title = item.Get("rss:title");
			}

			if ( title == null || title == "" )
			{
				title = "Untitled Item";
			}

			TextBuffer buffer = new TextBuffer();

			AppendElement(buffer, "title", title);
			AppendElement(buffer, "content", content);

			WriteElements(item, buffer, "atom:category", new string[] { "label", "scheme", "term" });
			WriteElements(item, buffer, "atom:link", new string[] { "href", "rel", "type", "title" });

			writer.Write(buffer.ToString());
		}

		private void WriteElements(FeedItem item, TextBuffer buffer, string name, string[] attributes)
		{
			int count = item.Count(name);

			// A count of 0 or 1 takes the unsuffixed keys; only repeated elements use the 1-based
			// suffixes, e.g. atom:link#1 and atom:link#2.
			if ( count > 1 )
			{
				for ( int index = 1; index <= count; index++ )
				{
					WriteElement(item, buffer, name, attributes, index);
				}
			}
			else
			{
				WriteElement(item, buffer, name, attributes, 0);
			}
		}

		private void WriteElement(FeedItem item, TextBuffer buffer, string name, string[] attributes, int index)
		{
			// Drops the five-character "atom:" prefix, so atom:category becomes the tag category.
			string tag = name.Substring(5);
			string value;

			if ( index > 0 )
			{
				value = item.Get(String.Concat(name, "#", index));
			}
			else
			{
				value = item.Get(name);
			}

			buffer.Append("<" + tag);

			for ( int position = 0; position < attributes.Length; position++ )
			{
				string attribute;

				if ( index > 0 )
				{
					attribute = item.Get(String.Concat(new object[] { name, "@", attributes[position], "#", index }));
				}
				else
				{
					attribute = item.Get(name + "@" + attributes[position]);
				}

				// Only non-empty attributes are written, each escaped, wrapped in double quotes
				// and followed by a trailing space.
				if ( attribute != null && attribute != "" )
				{
					buffer.Append(String.Concat(new string[] { " ", attributes[position], "=\"", FeedFormat.EscapeXml(attribute), "\" " }));
				}
			}

			buffer.Append(">");
			// The element value is appended with XML escaping, as attribute values are
			// escaped.
			buffer.Append(value != null ? FeedFormat.EscapeXml(value) : value);
			buffer.Append("</" + tag + ">");
		}
	}
}
