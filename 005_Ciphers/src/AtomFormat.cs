/*
 * Writes an item as an Atom-style entry on top of the RSS formatter. The root element is "entry",
 * the attribute prefix is "atom", and atom:category and atom:link are added to the inherited Tags
 * list so ShouldSkipName reports them. WriteExtra emits title and content rows, falling back to
 * RSS attributes. It then writes each category and link as its own element through WriteElements
 * and WriteElement. The nested FormatState and FormatContext types only hold fields.
 */
using System.IO;
using System.Runtime.InteropServices;

using MelmeTro;
using ItemAttributes = Asn1Codec.ItemAttributes;
using SgmlParser = Asn1Codec.XmlParser;

namespace Ciphers
{
    internal sealed class AtomFormat : RssFormat
    {
        public AtomFormat()
        {
            // These two names are written as elements by WriteExtra below, so they join the names
            // ShouldSkipName matches.
            Tags.Add((object)"atom:category");
            Tags.Add((object)"atom:link");
        }

        protected internal override string GetRootElementName() { return "entry"; }

        protected internal override string GetAttributePrefix() { return "atom"; }

        protected internal override void WriteExtra(StreamWriter writer)
        {
            object item = GetContext().GetInputItem();
            object content = ((MIRORELItem)item).GetAttr("atom:content");
            object title = ((MIRORELItem)item).GetAttr("atom:title");

            // Content tries atom:content, then rss:description, then the text held in textBuffer,
            // and each step runs only while the value so far is not a non-empty string. Title
            // likewise tries atom:title, then rss:title, then the fixed text "Untitled Item".
            if (!(content is string && !ObjectStack.AreStringsEqual<string, string>((string)content, "", 103, 25))) { content = ((MIRORELItem)item).GetAttr("rss:description"); }
            if (!(content is string && !ObjectStack.AreStringsEqual<string, string>((string)content, "", 452, 442))) { content = MelmeTro.FeedOps.MIRORELItemSorter.ConvertToString<object>(textBuffer, 321, 350); }
            if (title == null || ObjectStack.AreStringsEqual<string, string>((string)title, "", 772, 890)) { title = ((MIRORELItem)item).GetAttr("rss:title"); }
            if (title == null || ObjectStack.AreStringsEqual<string, string>((string)title, "", 34, 92)) { title = "Untitled Item"; }

            TextBuilder builder = new TextBuilder();
            AddAttributeRow(builder, "title", (string)title);
            AddAttributeRow(builder, "content", content as string);
            // Categories carry label, scheme and term; links carry href, rel, type and title, each
            // written only when it has a non-empty value.
            WriteElements((MIRORELItem)item, builder, "atom:category", new string[] { "label", "scheme", "term" });
            WriteElements((MIRORELItem)item, builder, "atom:link", new string[] { "href", "rel", "type", "title" });
            writer.Write(builder.ToString());
        }

        private void WriteElements(MIRORELItem item, TextBuilder builder, string name, string[] attributes)
        {
            // More than one instance is stored under 1-based suffixed keys, so a count of 3 writes
            // atom:link#1, #2 and #3. A count of 0 or 1 writes a single element from the plain
            // name, and index 0 marks that case.
            int count = item.GetAttrCount(name);
            if (count > 1)
            {
                for (int index = 1; index <= count; ++index) { WriteElement(item, builder, name, attributes, index); }
            }
            else { WriteElement(item, builder, name, attributes, 0); }
        }

        private void WriteElement(MIRORELItem item, TextBuilder builder, string name, string[] attributes, int index)
        {
            // Dropping the first five characters strips the "atom:" prefix, so "atom:category"
            // becomes the tag "category".
            string tagName = ByteConverter.SubstringFromIndex(name, 5);
            string value = (index > 0) ? item.GetAttr(FeedSource.ConcatParts<object, object, object>(name, "#", index, '\u0222', 624)) : item.GetAttr(name);

            builder.AppendString(MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>("<", tagName, 594, 553));
            for (int i = 0; i < attributes.Length; ++i)
            {
                // Attribute keys follow name@attribute, with #index added for repeated elements,
                // as in atom:link@href#2. Only non-empty string values are written, XML-escaped
                // inside double quotes.
                object attributeValue = (index > 0)
                    ? item.GetAttr(BreakException2.JoinParts(new object[] { name, "@", attributes[i], "#", index }, 776, '\u035C'))
                    : item.GetAttr(Pbkdf2.JoinStrings<string, string, string>(name, "@", attributes[i], '\u0085', '\u008D'));
                if (attributeValue is string && !ObjectStack.AreStringsEqual<string, string>((string)attributeValue, "", 489, 407))
                {
                    builder.AppendString(CommandBase.JoinParts(new string[] { " ", attributes[i], "=\"", XmlFormatHandler.EscapeXml((string)attributeValue), "\" " }, 847, ';'));
                }
            }
            builder.AppendString(">");

            // A missing value is passed on as null rather than escaped.
            builder.AppendString(value == null ? value : XmlFormatHandler.EscapeXml(value));

            builder.AppendString("</" + tagName + ">");
        }

        internal static void LockFile<T0>(T0 stream, long position, long length, int token, short check) where T0 : FileStream
        {
            // Locks length bytes from position on the stream; only those three arguments reach the
            // call.
            stream.Lock(position, length);
        }

        internal sealed class FormatState
        {
            internal string Name;
            internal SgmlParser Parser;
            internal TextBuilder Text;
            internal string Value;
            internal bool IsOpen;
            internal string Prefix;
            internal string Output;

            internal FormatState()
            {
            }
        }

        [StructLayout(LayoutKind.Auto)]
        internal struct FormatContext
        {
            internal ItemAttributes Attributes;
            internal ObjectList Items;
            internal ArgumentTable Arguments;
        }
    }
}
