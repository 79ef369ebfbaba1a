/*
 * Serializes a parsed document tree to a binary file: first a two-byte header, then the nodes
 * written depth-first from the root. Each string is written as a 32-bit length followed by its
 * UTF-8 bytes. A count comes before each node's entry list and child list, so a reader knows how
 * many items follow. Any exception while writing is wrapped in a CodecException, and an opened
 * stream is flushed in the finally block.
 */
using System;
using System.IO;
using SgmlParser = Asn1Codec.XmlParser;

namespace Ciphers
{
    internal sealed class StackWriter
    {
        public const byte HeaderMajor = 7;

        public const byte HeaderMinor = 2;

        public void SaveToFile(SgmlParser parser, string path)
        {
            StreamWrapper writer = null;
            try
            {
                writer = (StreamWrapper)(Stream)new FileStream(path, FileMode.Create);
                this.WriteHeader(writer);
                WriteNode(writer, parser.documentRoot as FeedNode);
            }
            catch (Exception e4)
            {
                throw new CodecException(e4);
            }
            finally
            {
                if (writer != null)
                {
                    try
                    {
                        // An IOException from Flush is swallowed so it cannot replace an exception
                        // already leaving the try block.
                        writer.Flush();
                    }
                    catch (IOException)
                    {
                    }
                }
            }
        }

        private void WriteHeader(StreamWrapper writer)
        {
            // These bytes are the same values as HeaderMajor and HeaderMinor, 7 then 2.
            byte[] header = new byte[2]
            {
                7,
                2
            };
            writer.WriteRange(header, 0, header.Length);
        }

        /// <summary>
        /// Node layout: name, content, the name index converted to a string, the entry count and
        /// each entry, then the child count and each child written recursively in sibling order.
        /// </summary>
        private void WriteNode(StreamWrapper b, FeedNode g)
        {
            this.WriteString(b, g.Name());
            this.WriteString(b, g.GetContent());
            this.WriteString(b, MelmeTro.FeedOps.MIRORELItemSorter.ConvertToString<object>(g.nameIndex, 425, 438));
            this.WriteInt(b, g.entries.GetCount());
            for (int i = 0; i < g.entries.GetCount(); i++)
            {
                object obj = (NamedValue)g.entries.Get(i);
                this.WriteEntry(b, (NamedValue)obj);
            }
            this.WriteInt(b, g.ChildCount());
            for (FeedNode child = (FeedNode)g.GetFirstChild(); child != null; child = (FeedNode)child.GetNextSibling())
            {
                WriteNode(b, child);
            }
        }

        private void WriteNamespace(StreamWrapper b, NamespaceDeclaration g)
        {
            this.WriteString(b, g.GetPrefix());
            this.WriteString(b, g.GetValue());
        }

        private void WriteEntry(StreamWrapper b, NamedValue g)
        {
            string text = g.GetPrefix();
            // A non-empty prefix is joined to the local name with a colon, and otherwise only the
            // local name is written. Group and content follow as two more strings.
            if (text != null && AtomFeedWriter3.GetStringLength<string>(text, 'Ϣ', 926) > 0)
            {
                this.WriteString(b, FeedSource.ConcatParts<object, object, object>(text, (object)':', g.GetLocalName(), 'Ǭ', 446));
            }
            else
            {
                this.WriteString(b, g.GetLocalName());
            }
            this.WriteString(b, g.GetGroup());
            this.WriteString(b, g.GetContent());
        }

        private void WriteString(StreamWrapper b, string g)
        {
            // Null and zero-length strings both write only a zero length and no bytes, so a reader
            // sees the same result for either.
            if (g == null || AtomFeedWriter3.GetStringLength<string>(g, 'Ơ', 476) == 0)
            {
                this.WriteInt(b, 0);
                return;
            }
            this.WriteInt(b, AtomFeedWriter3.GetStringLength<string>(g, 'ɯ', 531));
            byte[] array = EncodingUtilities.EncodeUtf8(g);
            b.WriteRange(array, 0, array.Length);
        }

        private void WriteInt(StreamWrapper b, int g)
        {
            byte[] array = Asn1Codec.PemEncodingHelper.ToBytes32(g);
            b.WriteRange(array, 0, array.Length);
        }

        internal static int GetPort<T0>(T0 endpoint, short key1, int key2) where T0 : System.Net.IPEndPoint
        {
            // Returns the endpoint's port only when the keys XOR to the expected constant.
            // Otherwise it returns key2 itself.
            if ((key1 ^ key2) - 14 == 0)
            {
                return endpoint.Port;
            }
            return key2;
        }
    }
}
