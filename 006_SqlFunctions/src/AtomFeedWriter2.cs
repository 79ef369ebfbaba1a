/*
 * Streams an Atom feed as text. The feed root, its namespace declarations and the feed-level
 * content are written once, lazily, by whichever of ApplySchema, WriteFeedFooter or WriteError
 * runs first. After that, each ApplySchema call appends one entry and WriteFeedFooter closes the
 * root. Output builds up in a text buffer, which FlushBuffer encodes as UTF-8 and sends to
 * cacheStream, or else to the context's output stream, after every public write. The namespaces
 * map records each declaration already placed on the root, so none is repeated, and it is handed
 * to every FeedWriter. ResolveOperation sets the operation whose info the header embeds, so it
 * only has an effect if it runs before the header is written.
 */
using System;
using System.Linq;

namespace SqlFunctions
{
    internal sealed class AtomFeedWriter2 : FeedWriterBase, ISchemaApplier
    {
        /// <summary>
        /// Writes the feed opening up to and including the feed-level content. item may be null;
        /// when given, its namespace prefixes are also declared on the root, because no declaration
        /// can be added once the start tag is closed by the '&gt;' append below.
        /// </summary>
        private void WriteFeedHeader(RequestContext context, AttributeItem item)
        {
            // Set first, so the flag is already true even if a later step throws.
            headerWritten = true;
            buffer.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
            buffer.Append("<feed xmlns=\"http://www.w3.org/2005/Atom\" ");
            buffer.Append("");
            buffer.Append("xmlns:=\"http://purl.org/dc/elements/1.1/\" ");
            // This prefix is only recorded, not appended, so it counts as declared and the loops
            // below never append a declaration for it.
            namespaces.Put("mirorel", "xmlns:mirorel=\"http://www.melmetro.com/ns?BeldeVio/v2/\"");
            buffer.Append("xmlns:x=\"http://www.melmetro.com/ns?BeldeVio/v2/anonymous/\" ");
            namespaces.Put("x", "xmlns:x=\"http://www.melmetro.com/ns?BeldeVio/v2/anonymous/\"");
            // dc is recorded so the loops below don't declare it a second time.
            namespaces.Put("dc", "xmlns:dc=\"http://purl.org/dc/elements/1.1/\"");
            // The feed-level item is taken from the context's input once and kept in feedItem, so
            // later calls such as WriteError reuse it.
            if (context != null && feedItem == null)
            {
                feedItem = context.GetInputAt();
            }
            if (feedItem != null)
            {
                feedItem.TrySetAttr("rss:generator", StringHelpers2.EncodeXml("MelmeTro - http://www.melmetro.com"));
                ExtraInfoMap map = feedItem.GetAttributeMap();
                // Each prefix in the item's attribute map gets a declaration built from its mapped
                // URI. Prefixes already in namespaces are skipped, so the first URI seen for a
                // prefix wins.
                ListEnumerator prefixes = StringHelpers2.GetSchema(map);
                while (prefixes.HasMore())
                {
                    string prefix = (string)prefixes.NextItem();
                    string uri = (string)map.Get(prefix);
                    // namespaceDeclaration is one reused scratch object, so its Declaration must
                    // be read right after Create, before the next prefix overwrites it.
                    this.namespaceDeclaration.Create(prefix, uri);
                    if (namespaces.Get(prefix) == null)
                    {
                        namespaces.Put(prefix, this.namespaceDeclaration.Declaration);
                        buffer.Append(" " + this.namespaceDeclaration.Declaration);
                    }
                }
                this.WriteNamespaces(feedItem);
            }
            if (item != null)
            {
                this.WriteNamespaces(item);
            }
            // Closes the feed start tag; every xmlns attribute has to be appended before this
            // point.
            buffer.Append(">");
            if (operation != null)
            {
                buffer.Append(operation.BuildInfoXml());
            }
            if (feedItem != null)
            {
                // The feed item is rendered with the true flag and without a guid, unlike the
                // entries in ApplySchema, and it receives the shared namespaces map.
                FeedWriter writer = new FeedWriter(namespaces, true, feedItem);
                writer.rssMode = true;
                writer.AddGuid = false;
                buffer.Append(writer.Build());
            }
            else
            {
                // With no feed item, only a fixed generator element is written as feed-level
                // content.
                buffer.Append("<generator uri=\"http://www.melmetro.com\" version=\"v2\">" + StringHelpers2.EncodeXml("MelmeTro - http://www.melmetro.com") + "</generator>");
            }
        }

        /// <summary>
        /// Declares on the root each prefix used by the item's attribute names that isn't declared
        /// yet. For example, a name geo:lat whose prefix has no mapping on the item is declared
        /// with the same anonymous URI as x, while an unprefixed name such as title only makes sure
        /// x itself is declared. The rss prefix is never declared here.
        /// </summary>
        private void WriteNamespaces(AttributeItem item)
        {
            ObjectList names = item.ResolveAttrValues(null, false);
            for (int i = 0; i < names.GetCount(); i++)
            {
                string name = (string)names.GetAt(i);
                int colon = name.IndexOf(':');
                if (colon != -1)
                {
                    string prefix = StringUtil.Substring(name, 0, colon);
                    if (!prefix.Equals("rss") && namespaces.Get(prefix) == null)
                    {
                        string uri = item.GetMappedAttr(prefix);
                        if (uri != null)
                        {
                            this.namespaceDeclaration.Create(prefix, uri);
                            namespaces.Put(prefix, this.namespaceDeclaration.Declaration);
                            buffer.Append(" " + this.namespaceDeclaration.Declaration);
                        }
                        else
                        {
                            namespaces.Put(prefix, "xmlns:" + prefix + "=\"http://www.melmetro.com/ns?BeldeVio/v2/anonymous/\"");
                            buffer.Append(" xmlns:" + prefix + "=\"http://www.melmetro.com/ns?BeldeVio/v2/anonymous/\"");
                        }
                    }
                }
                else if (namespaces.Get("x") == null)
                {
                    namespaces.Put("x", "xmlns:x=\"http://www.melmetro.com/ns?BeldeVio/v2/anonymous/\"");
                    buffer.Append(" xmlns:x=\"http://www.melmetro.com/ns?BeldeVio/v2/anonymous/\"");
                }
            }
        }

        /// <summary>
        /// Writes one entry: the header first if nothing has been written yet, then the item
        /// through a FeedWriter with the false flag, then a flush, so each entry leaves the buffer
        /// as soon as it is built.
        /// </summary>
        public void ApplySchema(RequestContext context, AttributeItem item)
        {
            if (!headerWritten)
            {
                // The first item is passed along so its namespace prefixes can still go on the
                // root.
                WriteFeedHeader(context, item);
                headerWritten = true;
            }
            FeedWriter writer = new FeedWriter(namespaces, false, item);
            writer.rssMode = true;
            buffer.Append(writer.Build());
            this.FlushBuffer(context);
        }

        /// <summary>
        /// Closes the feed. If no entry or error came first, the header is written here, so the
        /// result is still a complete but empty feed.
        /// </summary>
        public void WriteFeedFooter(RequestContext context)
        {
            if (!headerWritten)
            {
                WriteFeedHeader(context, null);
                headerWritten = true;
            }
            buffer.Append("</feed>\n");
            this.FlushBuffer(context);
        }

        /// <summary>
        /// Sends the whole buffer as UTF-8 and then starts a new buffer. cacheStream takes priority
        /// over the context's output stream, and when neither exists the text is dropped. If the
        /// write throws, the buffer is not replaced and the error is rethrown as a NamedException
        /// that carries the cause's description.
        /// </summary>
        private void FlushBuffer(RequestContext context)
        {
            try
            {
                StreamWrapper stream = cacheStream;
                byte[] data = ByteConverter.GetUtf8Bytes(buffer.ToString());
                if (stream == null && context.outputStream != null)
                {
                    stream = context.outputStream;
                }
                if (stream != null)
                {
                    stream.Write(data);
                    stream.Flush();
                }
                buffer = new TextBuilder();
            }
            catch (System.Exception ex)
            {
                throw new NamedException("mirorel:atom_repsonse", "Unable to write an ATOM feed to the response stream." + "The write failed because of the following error." + ErrorFormatter.Describe(ex));
            }
        }

        /// <summary>
        /// Appends ecode and emessage elements for the error. When the header is still pending, the
        /// message is first set as the title and description of the feed item, so it shows up in
        /// the feed-level content. When entries were already written, the error elements simply
        /// follow them.
        /// </summary>
        public void WriteError(RequestContext context, NamedException error)
        {
            string message = "";
            message += error.GetMessage();
            if (!headerWritten)
            {
                if (context != null && feedItem == null)
                {
                    feedItem = context.GetInputAt();
                }
                if (feedItem != null)
                {
                    feedItem.SetAttr("rss:title", "Error code: " + error.GetMessage());
                    feedItem.SetAttr("rss:description", "Error : " + error.GetMessage());
                }
                WriteFeedHeader(context, null);
                headerWritten = true;
            }
            buffer.Append("<mirorel:ecode>" + StringHelpers2.EncodeXml(error.GetCategory()) + "</mirorel:ecode>");
            buffer.Append("<mirorel:emessage>" + StringHelpers2.EncodeXml(message) + "</mirorel:emessage>");
            this.FlushBuffer(context);
        }

        /// <summary>
        /// Chooses the operation whose info the header embeds. The top script on the response's
        /// script stack wins; only when that stack is empty is the operation looked up by the
        /// item's _opname value. A null top script or an unknown name leaves operation unchanged.
        /// </summary>
        public void ResolveOperation(RequestContext context)
        {
            if (feedItem == null)
            {
                feedItem = context.GetInputAt();
            }
            if (context.response.scriptStack.GetCount() > 0)
            {
                ScriptElement script = (ScriptElement)context.response.scriptStack.Peek();
                if (script != null)
                {
                    operation = script.GetInfo();
                }
            }
            else
            {
                string name = feedItem.FindFirstValue("_opname", false);
                if (name != null)
                {
                    operation = (ServiceOperation)context.response.operations.Get(name);
                }
            }
        }

        /// <summary>
        /// Holds text not yet flushed; FlushBuffer replaces it after each successful write.
        /// </summary>
        private TextBuilder buffer = new TextBuilder();
        private bool headerWritten = false;
        private AttributeItem feedItem = null;
        /// <summary>
        /// When set, output goes here instead of to the context's output stream.
        /// </summary>
        public StreamWrapper cacheStream = null;
        public bool writeToCache = true;
        private NamespaceDeclaration namespaceDeclaration = new NamespaceDeclaration();
        /// <summary>
        /// Maps a prefix to its full xmlns declaration text; a non-null entry means the prefix is
        /// already on the feed root.
        /// </summary>
        private ExtraInfoMap namespaces = new ExtraInfoMap();
        private ServiceOperation operation = null;
    }
}
