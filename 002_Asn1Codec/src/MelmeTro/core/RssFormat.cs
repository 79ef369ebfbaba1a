/*
 * Writes one feed item as RSS title and description elements, taking RSS keys first and Atom keys
 * as fallback, and serves as the base that AtomFormat extends with its own tag names and prefixes.
 */
using System;
using System.IO;

namespace MelmeTro.Core
{
	internal class RssFormat : FeedFormat
	{
		protected internal TagList AcceptableTags = new TagList();

		internal RssFormat()
		{
			AcceptableTags.Add("rss:title");
			AcceptableTags.Add("rss:description");
			AcceptableTags.Add("atom:content");
			AcceptableTags.Add("atom:title");
		}

		protected internal override string GetMainItemTag()
		{
			return "item";
		}

		protected internal override string GetMainTag()
		{
			return "rss";
		}

		protected internal override void ListItem(StreamWriter writer)
		{
			FeedItem item = Context().CurrentItem();
			string description = item.Get("rss:description");
			string title = item.Get("rss:title");

			if ( description == null || description == "" )
			{
				description = item.Get("atom:content");
			}

			// When neither key has text the description falls back to ItemText, and a missing
			// title becomes Untitled Item.
			if ( description == null || description == "" )
			{
				description = ItemText.ToString();
			}

			if ( title == null || title == "" )
			{
				title = item.Get("atom:title");
			}

			if ( title == null || title == "" )
			{
				title = "Untitled Item";
			}

			TextBuffer buffer = new TextBuffer();

			AppendElement(buffer, "title", title);
			AppendElement(buffer, "description", description);

			writer.Write(buffer.ToString());
		}

		protected internal override bool ForbiddenTag(string tag)
		{
			// Matches by prefix and returns true on the first hit, so a key such as
			// atom:title@lang matches the entry atom:title.
			for ( int index = 0; index < AcceptableTags.Size(); index++ )
			{
				if ( tag.StartsWith((string)AcceptableTags.Get(index)) )
				{
					return true;
				}
			}

			return false;
		}
	}
}
