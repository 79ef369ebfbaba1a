/*
 * Formats an item as an RSS element, with root name "item", attribute prefix "rss", and a Tags
 * list of attribute names that ShouldSkipName reports. WriteExtra writes title and description
 * rows, borrowing Atom values when the RSS ones are missing. AtomFormat reuses this class and
 * extends Tags.
 */
using System.IO;

using MelmeTro;

namespace Ciphers
{
    internal class RssFormat : XmlFormatHandler
    {
        /// <summary>
        /// Protected so subclasses can add names; entries are strings and are cast back in
        /// ShouldSkipName.
        /// </summary>
        protected internal ObjectList Tags = new ObjectList();

        internal RssFormat()
        {
            Tags.Add((object)"rss:title");
            Tags.Add((object)"rss:description");
            Tags.Add((object)"atom:content");
            Tags.Add((object)"atom:title");
        }

        protected internal override string GetRootElementName() { return "item"; }

        protected internal override string GetAttributePrefix() { return "rss"; }

        protected internal override void WriteExtra(StreamWriter writer)
        {
            object item = GetContext().GetInputItem();
            object description = ((MIRORELItem)item).GetAttr("rss:description");
            object title = ((MIRORELItem)item).GetAttr("rss:title");

            // Description tries rss:description, then atom:content, then the text in textBuffer.
            // Title tries rss:title, then atom:title, then "Untitled Item".
            if (!(description is string && !ObjectStack.AreStringsEqual<string, string>((string)description, "", 820, 842))) { description = ((MIRORELItem)item).GetAttr("atom:content"); }
            if (description == null || ObjectStack.AreStringsEqual<string, string>((string)description, "", 82, 44)) { description = MelmeTro.FeedOps.MIRORELItemSorter.ConvertToString<object>(textBuffer, 1009, 1006); }
            if (title == null || ObjectStack.AreStringsEqual<string, string>((string)title, "", 151, 233)) { title = ((MIRORELItem)item).GetAttr("atom:title"); }
            if (title == null || ObjectStack.AreStringsEqual<string, string>((string)title, "", 777, 887)) { title = "Untitled Item"; }

            TextBuilder builder = new TextBuilder();
            AddAttributeRow(builder, "title", (string)title);
            AddAttributeRow(builder, "description", (string)description);

            writer.Write(builder.ToString());
        }

        protected internal override bool ShouldSkipName(string name)
        {
            for (int i = 0; i < Tags.GetCount(); ++i)
            {
                // Returns true at the first Tags entry for which EvaluateStringCondition holds, so
                // order only affects how soon the loop stops.
                if (ZipEntryMetadata.EvaluateStringCondition<string, string>(name, (string)Tags.Get(i), 1002, 923)) { return true; }
            }
            return false;
        }
    }
}
