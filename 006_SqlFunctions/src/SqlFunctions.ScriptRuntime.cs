/*
 * Fetches, caches and merges feed items, parses script markup into a tree of keyword elements, and
 * renders items as an HTML table. FeedCacheSource pulls items from a source into a list, can read
 * a cache file back through FileFeedSource, and can write the list out through CacheFeedItems.
 * ScriptParser receives MarkupReader callbacks, turns text, doctypes and processing instructions
 * into print nodes, and calls KeywordFactory.Create as each element closes, so each node's
 * UserData carries its keyword object. The keyword and condition classes check their attributes
 * and parent when constructed and run or emit their children later. HtmlResponseWriter buffers
 * markup and flushes it to the request's output stream after each row.
 */
namespace SqlFunctions {
    using System;

    /// <summary>
    /// Holds the items of one feed for a request, with index 0 kept as the feed or channel header
    /// item, and applies one of the update modes to combine them with a cache file.
    /// </summary>
    internal sealed class FeedCacheSource : ISchemaApplier {

        /// <summary>
        /// Writes a header-plus-items list to file p. Item 0 is treated as the header and given to
        /// the CacheWriter whole; items 1 and up are passed one at a time through its ApplySchema.
        /// Throws when p is null but the list has items.
        /// </summary>
        public static void CacheFeedItems(RequestContext l, ObjectList m, string p) {
            bool hasItems = (m != null) && (m.GetCount() != 0);
            bool noFileName;
            bool hasResource;
            StreamWrapper stream;
            CacheWriter feedWriter;
            // A null or empty list returns before the file name is checked, so nothing is written
            // and no exception is raised.
            if (!hasItems) {
                return;
            }
            noFileName = (p == null);
            if (!noFileName) {
                AttributeItem feed = (AttributeItem) m.GetAt(0);
                // Formatted with the "r" pattern from local time, and stored on the header as the
                // cached date.
                string cachedDate = DateTime.Now.ToString("r");
                FileService fileService = (FileService) l.CreateService("file.service");
                stream = null;
                feedWriter = null;
                try {
                    feed.SetAttr("mirorel:cached_date", cachedDate != null ? cachedDate : "");
                    stream = (StreamWrapper) fileService.sH(p, "wf", true);
                    feedWriter = new CacheWriter();
                    feedWriter.J = feed;
                    feedWriter.bfc = stream;
                    // Starts at 1 because item 0 was already attached as the writer's header.
                    for (int index = 1; index < m.GetCount(); index++) {
                        feedWriter.ApplySchema(null, (AttributeItem) m.GetAt(index));
                    }
                } catch (System.IO.IOException e) {
                    // Only I/O failures are rethrown, and they are wrapped in a cache error.
                    throw new NamedException("mirorel:cache", "Failed to cache the feed due to the following error. " + ErrorFormatter.k(e));
                } catch (NamedException serr) {
                    // A NamedException is handed to the writer's cF together with the exception
                    // and is not rethrown, so the caller sees a normal return.
                    hasResource = (feedWriter != null);
                    if (hasResource) {
                        feedWriter.cF(null, serr);
                    }
                } finally {
                    // The writer's NQ runs before the stream is closed, and on every path,
                    // including when the try block failed part way.
                    hasResource = (feedWriter != null);
                    if (hasResource) {
                        feedWriter.NQ(null);
                    }
                    hasResource = (stream != null);
                    if (hasResource) {
                        // Failures while closing the stream are ignored, so they cannot hide an
                        // exception already on its way out.
                        try {
                            stream.Close();
                        } catch (System.Exception) {}
                    }
                }
            } else {
                throw new NamedException("mirorel:cache", "A file name should be specified to use feed caching.");
            }
        }

        /// <summary>
        /// Set by LoadCache from the cache file's last-modified value each time a cache file is
        /// found.
        /// </summary>
        public string LastModified = null;
        public string CacheFileName = null;
        /// <summary>
        /// LoadCache reads the file only when this equals ModeCache. As declared, ModeDefault is 0
        /// and ModeCache is 1, so a new instance skips reading the file until this is changed.
        /// </summary>
        public int CacheMode = ModeDefault;
        /// <summary>
        /// When true, ItemsMatch falls back to comparing links, and merge references also record
        /// the link.
        /// </summary>
        public bool MatchByLink = false;
        private ObjectList items = new ObjectList(); // This will contain the RSS objects.
        /// <summary>
        /// Chooses the ProcessItems path. It is compared with ModeMerge, ModeNone, ModeAppend and
        /// ModeUpdate, in that order of tests.
        /// </summary>
        public int UpdateMode = ModeNone;
        public AttributeItem ChannelHeader = null;
        /// <summary>
        /// During a merge, holds the freshly parsed list while items is rebuilt.
        /// </summary>
        private ObjectList previousItems = new ObjectList();
        private FeedCallBase source = null;
        public int ItemLimit = 0;
        private string url = "";
        /// <summary>
        /// Controls whether ProcessItems pushes its own output item and whether LoadCache builds
        /// its URL from the current output item. It must not change during ProcessItems, because
        /// the pop depends on the same test as the push.
        /// </summary>
        public bool IsCached = false;

        /// <summary>
        /// Each constructor chooses how source is obtained. The first two also keep the URL that
        /// LoadCache uses.
        /// </summary>
        public FeedCacheSource(string l, string m) {
            url = m;
            source = StringHelpers2.OpenResource(l, m);
        }

        public FeedCacheSource(RequestContext l, string m, string p) {
            url = p;
            source = StringHelpers2.CreateResourceFromUrl(l, m, p);
        }

        /// <summary>
        /// Only the operation is wrapped here, and url stays empty.
        /// </summary>
        public FeedCacheSource(RequestContext l, string m, Definition p) {
            source = new OperationTag(p);
        }

        /// <summary>
        /// Two items match on equal rss:guid values when both have one. Only when either guid is
        /// missing, and p is true, are both rss:link values compared. For example, guids "a" and
        /// "b" give false even if the links are equal, while no guids, equal links and p true give
        /// true.
        /// </summary>
        private bool ItemsMatch(AttributeItem l, AttributeItem m, bool p) {
            string s = l.FindFirstValue("rss:guid", false);
            string u = m.FindFirstValue("rss:guid", false);
            string v = l.FindFirstValue("rss:link", false);
            string z = m.FindFirstValue("rss:link", false);
            if ((s != null) && (u != null)) {
                return s.Equals(u);
            } else if ((v != null) && (z != null) && (p)) {
                return v.Equals(z);
            }

            return false;
        }

        /// <summary>
        /// Each item the parse delivers here is deep-cloned before it is appended, so later changes
        /// to the item passed in do not reach the stored list.
        /// </summary>
        public void ApplySchema(RequestContext l, AttributeItem m) {
            AttributeItem r;

            r = AttributeItem.DeepClone(m, false);

            items.AddItem(r);
        }

        public ObjectList GetItems() {
            ObjectList l = items;
            return l;
        }

        /// <summary>
        /// Runs ProcessItems with an empty input item, which then becomes the header at index 0.
        /// </summary>
        public void Process(RequestContext l) {
            ProcessItems(l, new AttributeItem());
        }

        /// <summary>
        /// Fills items according to UpdateMode. Merge, none and append parse the source with this
        /// object pushed as handler; update only reads the cache. Merge then works out which fresh
        /// items are not yet cached. Finally, when CacheFileName is set, the chosen list is written
        /// back.
        /// </summary>
        public void ProcessItems(RequestContext l, AttributeItem m) {
            if ((UpdateMode == ModeMerge) ||
                    (UpdateMode == ModeNone) ||
                    (UpdateMode == ModeAppend)) {
                AttributeItem p = new AttributeItem();
                // Meta, input and optional output items are pushed before the handler, so the
                // parse runs against this request state. The finally block pops all of them even
                // when the parse throws.
                l.PushMeta(p);
                l.PushInput(m);
                try {
                    if (!IsCached) {
                        l.PushOutput(new AttributeItem());
                    }
                    // Parse the feed.
                    l.PushHandler(this);
                    // The source is run while this object is the top handler, and items should
                    // grow through ApplySchema during this call.
                    source.Hj(l, false);

                    // In append mode an empty parse result falls back to the cache. Otherwise the
                    // input item m is placed at index 0 as the header.
                    if ((UpdateMode == ModeAppend) && (items.GetCount() <= 0)) {
                        LoadCache(l);
                    } else {
                        items.InsertItem(m, 0);
                    }
                }
                finally {
                    l.PopHandler();
                    l.PopMeta();
                    l.PopInput();
                    if (!IsCached) {
                        l.PopOutput();
                    }
                }
            } else if (UpdateMode == ModeUpdate) {
                LoadCache(l);
            }

            ObjectList o = null;

            // Merge: fresh items move to previousItems, the cache is loaded into a new items list
            // and kept as o, and then items is rebuilt from the fresh header plus only the fresh
            // items that o does not yet contain.
            if (UpdateMode == ModeMerge) {
                previousItems = items;

                items = new ObjectList();
                LoadCache(l);
                o = items;

                // Now find the difference.
                items = new ObjectList();
                // The new list keeps the fresh header, so callers still see the current channel
                // data.
                items.InsertItem(previousItems.GetAt(0), 0);
                AttributeItem header = new AttributeItem();
                // The cached header is replaced by a bare item with an empty rss:treatas
                // attribute. The removal is guarded, because an absent cache file leaves o empty.
                header.SetAttr("rss:treatas", "");
                if (o.GetCount() > 0)
                    o.RemoveIndex(0);
                o.InsertItem(header, 0);
                int i;
                // For example, fresh [h, A, B] against cache [hc, B]: o becomes [H, B]. For A, the
                // search from j=1 finds nothing, so A is added to items and a reference for A to
                // o. For B, the forward search from j=2 misses, and the backward search hits at
                // j=1. The result is items [h, A] and o [H, B, refA].
                for (i = 1; i < previousItems.GetCount(); i++) {
                    AttributeItem v = (AttributeItem) previousItems.GetAt(i);
                    bool found = false;
                    int j;
                    // The forward search starts at the fresh item's own index, because cached
                    // order usually lines up with the feed order.
                    for (j = i; j < o.GetCount();
                         j++) {
                        if (ItemsMatch(v, (AttributeItem) o.GetAt(j), MatchByLink)) {
                            found = true;
                            break;
                        }
                    }
                    if (!found) {
                        // The backward search covers indexes below i down to 1, skipping the
                        // header at 0. The j < o.GetCount() test stops the loop at once when o is
                        // shorter than i.
                        for (j = i - 1;
                             (j >= 1) && (j < o.GetCount());
                             j--) {
                            if (ItemsMatch(v, (AttributeItem) o.GetAt(j), MatchByLink)) {
                                found = true;
                                break;
                            }
                        }
                    }
                    // Unmatched items count as new. They are returned in items and recorded in o,
                    // so the next merge treats them as already seen.
                    if (!found) {
                        items.Add(v);
                        AttributeItem reference = new AttributeItem();
                        bool hasKey = false;
                        if (v.GetAttrValue("rss:guid") != null) {
                            reference.ReplaceAttr("rss:guid", v.GetAttrValue("rss:guid"));
                            hasKey = true;
                        }
                        if ((v.GetAttrValue("rss:link") != null) && (MatchByLink)) {
                            reference.ReplaceAttr("rss:link", v.GetAttrValue("rss:link"));
                            hasKey = true;
                        }
                        // An item with no guid, and no link usable under MatchByLink, is still
                        // returned as new but leaves no reference behind. It will therefore count
                        // as new again on the next merge.
                        if (hasKey) {
                            o.Add(reference);
                        }
                    }
                }
            }

            // None and append save the full list, and merge saves the header plus the references
            // in o. Update mode never writes the cache.
            if (CacheFileName != null) {
                if ((UpdateMode == ModeNone) ||
                    (UpdateMode == ModeAppend)) {
                    CacheFeedItems(l, items, CacheFileName);
                } else if (UpdateMode == ModeMerge) {
                    CacheFeedItems(l, o, CacheFileName);
                }
            }
        }

        /// <summary>
        /// Appends "?" and the query string only when it is non-empty. For example, "feed" with
        /// query "a=1" gives "feed?a=1", and an empty query returns l unchanged.
        /// </summary>
        private string BuildQueryUrl(string l, AttributeItem m) {
            string p = l;
            string q = StringHelpers2.BuildQueryString(m);
            if (!q.Equals("")) {
                p = p + '?' + q;
            }
            return p;
        }

        /// <summary>
        /// Any failure, such as an out-of-range index, returns null instead of throwing.
        /// </summary>
        public AttributeItem GetItem(int l) {
            try {
                return (AttributeItem) items.GetAt(l);
            } catch (System.Exception) {
                return null;
            }
        }

        public int GetItemCount() {
            int l = items.GetCount();
            return l;
        }

        /// <summary>
        /// Reads the cache file into items through FileFeedSource, with this object as handler, and
        /// then puts a fresh input item at index 0. A missing file leaves items as it was.
        /// </summary>
        private void LoadCache(RequestContext l) {
            if (IsCached) {
                StringHelpers2.DecodeComponent(this.BuildQueryUrl(url, l.PeekOutput()));
            } else {
                StringHelpers2.DecodeComponent(url);
            }
            if (CacheMode == ModeCache) {
                FileHandle p;
                bool t;
                // When the cache mode is on, a missing file name is an error even before any file
                // check.
                if (CacheFileName == null) {
                    throw new NamedException("mirorel:cache", "A file name should be specified to use feed caching.");
                }
                p = new FileHandle(CacheFileName);
                t = p.IsPresent();

                if (t) {
                    // The file's last-modified value is passed to DateTime as ticks and then
                    // formatted with the "r" pattern.
                    LastModified = ((new DateTime(p.GetLastModified()))).ToString("r");
                    try {
                        // The same push-handler pattern as ProcessItems is used, so cached items
                        // arrive through ApplySchema. Input, meta and handler are popped in
                        // finally even if the read throws.
                        AttributeItem r = l.NewItem();
                        AttributeItem z = new AttributeItem();
                        l.PushInput(z);
                        l.PushMeta(r);
                        l.PushHandler(this);
                        string u = CacheFileName;
                        if (u.IndexOf("://") != -1) {
                            u = "file://" + u;
                        }
                        new FileFeedSource(u, true).ReadFile(l, false);
                        // The input item pushed for the read becomes the header at index 0, in
                        // front of the cached items.
                        items.InsertAt(0, z);
                    } finally {
                        l.PopInput();
                        l.PopMeta();
                        l.PopHandler();
                    }
                }
            }
        }

        /// <summary>
        /// These mode values are static and writable, not constants. ModeCache and ModeNone share
        /// the value 1, and ModeMerge and ModeDefault share 0.
        /// </summary>
        public static int ModeCache = 1;
        public static int ModeNone = 1;
        public static int ModeUpdate = 2;
        public static int ModeAppend = 3;
        public static int ModeMerge = 0;
        public static int ModeDefault = 0;

    }

    /// <summary>
    /// Reads a feed file named by baseName plus suffix, through the request's file service, into an
    /// RssFeedParser.
    /// </summary>
    internal sealed class FileFeedSource : FeedCallBase
    {

        private string suffix = "";
        private RssFeedParser parser = null;
        private string baseName = "";


        public FileFeedSource(
            string c) {
            baseName = c;
        }

        /// <summary>
        /// The flag argument is not stored, so this constructor behaves like the one-argument one.
        /// </summary>
        public FileFeedSource(string c, bool e) {
            baseName = c;
        }

        public void SetSuffix(string c) {
            suffix = c;
        }

        /// <summary>
        /// Reads the file in 2048-byte chunks, converts each chunk to text and feeds it to a new
        /// parser. Then it raises any error code the parser reports.
        /// </summary>
        public void ReadFile(RequestContext c, bool e) {

            String fileName = baseName + suffix;

            StreamWrapper g = null;

            int m;
            string n;
            FileService p;

            try {
                byte[] buffer = new byte[2048];
                m = 0;
                n = fileName;
                p = (FileService) c.CreateService("file.service");
                g = (StreamWrapper) p.sH(n, "r", false);
                parser = new RssFeedParser(c);

                // The loop ends only when ReadBuffer returns -1. m is the count of bytes from the
                // last read that are passed on for conversion.
                while ((m = g.ReadBuffer(buffer)) != -1) {
                    String text = ByteConverter.I(buffer, 0, m);
                    parser.Feed(text);
                }

                // A parser error is turned into a NamedException that uses the parser's own code
                // and message.
                if (parser.GetErrorCode() != null) {
                    throw new NamedException(parser.GetErrorCode(), parser.GetErrorMessage()); // pass on the error from the XML parser.
                }
            } catch (System.IO.IOException readError) {
                throw new NamedException("mirorel:call", "The feed file " + fileName + " could not be read because of the following error. " + ErrorFormatter.k(readError));
            }
            finally
            {
                // Close failures are ignored, so the stream is closed without hiding the main
                // exception.
                try {
                    if (g != null) {
                        g.Close();
                    }
                } catch (System.IO.IOException) { }
            }
        }

        /// <summary>
        /// File feeds offer no operation info, so this always throws.
        /// </summary>
        public ServiceOperation GetInfo(RequestContext c) {
            throw new NamedException("info_not_available", "Info is not available for file calls.");
        }

    }

    /// <summary>
    /// Acts as both content handler and markup handler for a MarkupReader, building an element tree
    /// whose root UserData is the ScriptElement. Text is gathered into print nodes, and errors from
    /// node creation are collected into one string that ParseDocument checks once the parse has
    /// finished.
    /// </summary>
    internal sealed class ScriptParser : IMarkupHandler, Handler
    {
        public XmlElementNode RootElement = null;
        public ScriptElement ScriptRoot = null;
        private string scriptName = null;
        /// <summary>
        /// When true, ParseDocument wraps the source in a script root element.
        /// </summary>
        public bool WrapInScript = true;
        private TextBuilder text = new TextBuilder();
        private bool hasText = false;
        private string source = "";
        private bool captureEnabled = false;
        /// <summary>
        /// The print node that later text may be merged into. It is valid only while printParent is
        /// still the reader's current node.
        /// </summary>
        private PrintTag currentPrint;
        /// <summary>
        /// Collects error text from the callbacks. ParseDocument resets it to an empty string
        /// before each parse.
        /// </summary>
        private string errors;
        private XmlElementNode printParent;
        private string scriptPath;
        private MarkupReader reader;
        private string encoding = null;


        /// <summary>
        /// With a path, the path is resolved without a request context, and scriptName is set from
        /// ReadUrlContent of that resolved path.
        /// </summary>
        public ScriptParser(string c) {
            if (c != null)
            {
                scriptPath = StringHelpers2.ResolvePath((RequestContext)null, c);
                scriptName = StringHelpers2.ReadUrlContent(scriptPath);
            }
            printParent = null;
            currentPrint = null;
        }

        public ScriptParser(string c, string e) {
            scriptPath = c;
            scriptName = e;
            printParent = null;
            currentPrint = null;
        }

        public ScriptElement GetRoot() {
            ScriptElement c = ScriptRoot;
            return c;
        }

        /// <summary>
        /// When scriptName is set, it is pushed onto the context's scope names with C before
        /// execution and removed with q in finally, so the scope is restored even when execution
        /// throws.
        /// </summary>
        public void Run(RequestContext c) {
            try {
                if (scriptName != null)
                    c.scopeNames.C(scriptName);

                if (ScriptRoot != null)
                    ScriptRoot.Execute2(c);

            } finally {
                if (scriptName != null)
                    c.scopeNames.q();
            }
        }

        /// <summary>
        /// Reads the file with ReadFile when no encoding is set, otherwise with ReadTextFile. It
        /// then parses the text with the file path as the reader's default text and no prefix or
        /// suffix markup.
        /// </summary>
        private void LoadFile(string c) {
            string e = null;
            if (StringHelpers2.IsNullOrEmpty(encoding)) {
                e = StringHelpers2.ReadFile((ElementFactory) null, c, ServiceManager.ShareAcrossThreads);
            }
            else {
                e = StringHelpers2.ReadTextFile((ElementFactory) null, c, encoding);
            }
            ParseDocument(scriptName, c, e, null, null);
        }

        /// <summary>
        /// If k returns -1, the whole buffer text is used. Otherwise the cut point is stepped back
        /// by one when S(c - 1) is a carriage return, so a CR just before that position is left out
        /// of the string u builds. For example, "ab\r\ncd" gives c=3, then c=2, and "ab" is passed
        /// on.
        /// </summary>
        private void FlushLine() {
            int c = text.k("\n");
            string e = null;
            if (c != -1) {
                if (c > 0 && text.S(c - 1) == '\r')
                    c--;
                e = StringUtil.u(text, 0, c);
            }
            else {
                e = text.ToString();
            }
            AddPrintNode(e);
        }

        /// <summary>
        /// Adds text under the reader's current node. Nothing happens when there is no current
        /// node.
        /// </summary>
        private void AddPrintNode(string c) {
            try {
                XmlElementNode e = reader.CurrentNode;
                if (e == null)
                    return;

                // Consecutive text under the same parent is appended to the existing print node
                // instead of creating a sibling. CloseTag clears currentPrint, so the next element
                // starts a new node.
                if (printParent == e && currentPrint != null)
                {
                    currentPrint.Append(c);
                    return;
                }

                // The node is built as a print element with no attributes or children and the
                // reader's current line number. KeywordFactory.Create must run before UserData is
                // read as the PrintTag.
                XmlElementNode g = new XmlElementNode(e, "http://www.melmetro.com/ns?BeldeVio/v2/", "mirorel:print",
                                "mirorel", "print", (new ObjectList()), new ObjectList(),
                                -1, -1, reader, reader.LineNumber);
                g.TextBuffer.TO(c);
                KeywordFactory.Create(g);
                e.AppendChild(g);
                printParent = e;
                currentPrint = (PrintTag) g.UserData;
            } catch (NamedException h) {
                string n = errors;
                {
                    string[] q = new string[6] {n, "Code: ", h.GetCategory(), "\nMessage: ",
                        ErrorFormatter.k(h), "\n"};
                    errors = string.Concat(q);
                }
            }
        }

        /// <summary>
        /// Empty or null text is ignored. Otherwise the buffer's contents go to AddPrintNode at
        /// once, and hasText records that the current element received text.
        /// </summary>
        public void WriteText(string c) {
            if ((c != null) && (c.Length != 0))
            {
                text.TO(c);
                AddPrintNode(text.ToString());
                hasText = true;
                text.h(0);
            }
        }

        public void OnDocumentStart(string c) {}

        /// <summary>
        /// On a closing tag, any pending text is flushed first. Then the keyword object for the
        /// element that is closing is created, so children are built before their parent's keyword.
        /// </summary>
        public void CloseTag(string c, string e, string g, bool h) {

            if (hasText) {
                FlushLine();
            }

            text.h(0);
            hasText = false;
            XmlElementNode m = reader.CurrentNode;
            try {
                KeywordFactory.Create(m);

                // Resetting currentPrint means text after this close will not merge into a print
                // node created inside the element.
                if (currentPrint != null) {
                    currentPrint = null;
                }
            } catch (NamedException error) {
                string n = errors;

                {
                    string[] q = new string[7] {n, error.GetCategory(), " -- ",
                                                error.GetFullMessage(), " -- ", ErrorFormatter.k(error), "\n"};
                    errors = string.Concat(q);
                }
            }
        }

        public void OnDocumentEnd(string c) {}
        public void OnProcessingStart(int c, string e) {}

        public void OnProcessingEnd(string c, string[] e) {}

        /// <summary>
        /// Unlike WriteText, this does not set hasText or create a node. The text reaches FlushLine
        /// only when hasText is already true at the next tag end.
        /// </summary>
        public void WriteData(string c) {
            text.TO(c);
        }

        /// <summary>
        /// The same flush and reset as CloseTag, but no keyword is created.
        /// </summary>
        public void EndTag(string c, string e, string g, bool h) {

            if (hasText) {
                FlushLine();
            }

            text.h(0);
            hasText = false;
        }

        /// <summary>
        /// A doctype is kept as a separate print node holding "&lt;!" plus the text plus "&gt;". It
        /// is not merged with currentPrint.
        /// </summary>
        public void WriteDoctype(string c) {
            if ((c != null) && (c.Length != 0))
            {
                XmlElementNode e = reader.CurrentNode;
                if (e != null)
                {
                    try {
                        XmlElementNode g = new XmlElementNode(e, "http://www.melmetro.com/ns?BeldeVio/v2/", "mirorel:print", "mirorel", "print", (new ObjectList()), new ObjectList(), -1, -1, reader, reader.LineNumber);
                        g.TextBuffer.TO("<!" + c + ">");
                        KeywordFactory.Create(g);
                        e.AppendChild(g);
                    } catch (NamedException h) {
                        string m = errors;

                        {
                            string[] q = new string[6] {m, "Code: ", h.GetCategory(),
                                                        "\nMessage: ", ErrorFormatter.k(h), "\n"};
                            errors = string.Concat(q);
                        }
                    }
                    // hasText is set even when node creation failed, so the next tag end still
                    // flushes the buffer.
                    hasText = true;
                }
            }
        }

        /// <summary>
        /// A processing instruction becomes its own print node, wrapped in "&lt;?" and "?&gt;", and
        /// is handled like a doctype.
        /// </summary>
        public void WriteProcessingInstruction(string c) {
            if ((c != null) && (c.Length != 0))
            {
                XmlElementNode e = reader.CurrentNode;
                if (e != null)
                {
                    try {
                        XmlElementNode g = new XmlElementNode(e, "http://www.melmetro.com/ns?BeldeVio/v2/", "mirorel:print", "mirorel", "print", (new ObjectList()), new ObjectList(), -1, -1, reader, reader.LineNumber);
                        g.TextBuffer.TO("<?" + c + "?>");
                        KeywordFactory.Create(g);
                        e.AppendChild(g);
                    } catch (NamedException h) {
                        string m = errors;

                        {
                            string[] q = new string[6] {m, "Code: ", h.GetCategory(),
                                                        "\nMessage: ", ErrorFormatter.k(h), "\n"};
                            errors = string.Concat(q);
                        }
                    }
                    hasText = true;
                }
            }
        }

        public void OnEntity(string c, string e) {}

        public void OnAttribute(string c, string e) {}

        /// <summary>
        /// Requires a non-empty scriptPath and checks that the file exists through a
        /// FileServiceRouter. A missing file and an I/O failure both become the same "does not
        /// exist" parse error.
        /// </summary>
        public void LoadScriptFile() {
            string c;
            FileServiceRouter e;
            if (scriptPath == null || scriptPath.Equals("")) {
                throw new NamedException("mirorel:parse", "The script filename should be specified.");
            }
            c = scriptPath;
            e = new FileServiceRouter(null);
            try {
                if (!e.FileExists(c, "")) {
                    throw new System.IO.IOException();
                }
            } catch (System.IO.IOException) {
                throw new NamedException("mirorel:parse", "The file '" + scriptPath + "' does not exist.");
            }
            LoadFile(scriptPath);
        }

        /// <summary>
        /// Parses source g under name c with default text e, placing markup h before it and m after
        /// it. Inside the optional script wrapper, the pieces are fed to one reader in order:
        /// wrapper open, h, g, m, wrapper close.
        /// </summary>
        public void ParseDocument(string c, string e, string g, string h, string m) {
            try {
                scriptName = c;
                reader = new MarkupReader(this, this);

                // Capture and namespace handling are set before any markup is fed. The "mirorel:"
                // prefix filter is applied to the whole document.
                reader.EnableCapture(captureEnabled);

                reader.SetNamespaceAware(true);
                // A null default text is stored as an empty string.
                if (e == null)
                    e = "";
                reader.DefaultText = e;
                reader.PendingText = c;
                reader.SetPrefixFilter("mirorel:");

                errors = "";

                source = g;

                if (WrapInScript) {
                    reader.ParseString("<mirorel:script xmlns:mirorel=\"http://www.melmetro.com/ns?BeldeVio/v2/\" xmlns:MIROREL=\"http://www.melmetro.com/ns?BeldeVio/v2/\">");
                }

                if (h != null) {
                    reader.ParseString(h);
                }

                // Records the reader's line and position just before the source text, after the
                // wrapper and prefix markup have been fed.
                reader.PendingDepth = reader.LineNumber - 1;
                reader.LineStart = reader.Position;
                reader.ParseString(g);

                if (m != null) {
                    reader.ParseString(m);
                }

                if (WrapInScript) {
                    reader.ParseString("</mirorel:script>");
                }

                // Errors gathered by the callbacks fail the parse. This throw is itself caught
                // below and rewrapped, so every failure leaves as a parse error that carries the
                // collected errors text.
                if (!errors.Equals("")) {
                    throw new NamedException("mirorel:parse", "\n" + errors);
                }

                this.LoadRoot();

                // A document whose root has no ScriptElement keyword, as can happen when the
                // wrapper is off and the root is some other element, is rejected.
                if (ScriptRoot == null) {
                    throw new NamedException("mirorel:parse", "The MIRORELScript being parsed is not a well structured XML document.");
                }
            } catch (Exception e2) {
                throw new NamedException("mirorel:parse", "\n" + errors + "\n " + ErrorFormatter.k(e2));
            }
        }

        /// <summary>
        /// Moves the reader to the document root and takes the root's keyword object as ScriptRoot.
        /// The cast fails if that root keyword is not a ScriptElement.
        /// </summary>
        private void LoadRoot() {
            reader.ValidateXPath("/");
            RootElement = reader.CurrentNode;
            ScriptRoot = (ScriptElement) RootElement.UserData;
        }

    }

    /// <summary>
    /// Keyword element that runs or emits its children. The constructor refuses any parent other
    /// than the four listed kinds.
    /// </summary>
    internal sealed class FinallyElement : KeywordBase {
        private XmlElementNode element;
        public FinallyElement(XmlElementNode c) {
            element = c;
            // The parent's keyword is created first, before the parent check.
            KeywordFactory.Create(element.GetParent());
            bool e = element.GetParent().GetNamespaceUri().Equals("call") || element.GetParent().GetNamespaceUri().Equals("try") || element.GetParent().GetNamespaceUri().Equals("render") || element.GetParent().GetNamespaceUri().Equals("script");
            if (!e) {
                throw new LocatedMirorelException("mirorel:finally", "mirorel:finally is not allowed as a child of " + element.GetParent().GetPrefix() + ".", element);
            }
        }

        /// <summary>
        /// Flushes the context settings and sets the status code to the element depth. It then runs
        /// each child's keyword through Ni in document order, skipping children that have no
        /// keyword.
        /// </summary>
        public void RunChildren(RequestContext c) {
            c.FlushSettings();
            c.SetStatusCode(element.Depth);
            ObjectList e = element.GetChildren();
            ListEnumerator g = e.CreateReader();
            while (g.HasMore()) {
                XmlElementNode i = (XmlElementNode) g.NextItem();
                KeywordBase l = (KeywordBase) i.UserData;
                if (l != null) {
                    l.Ni(c);
                }
            }
        }

        /// <summary>
        /// Only DefaultCodeBuilder can emit this element. Any other builder gets ThrowNotSupported.
        /// </summary>
        public void EmitTo(CodeBuilderBase c) {
            if (c is DefaultCodeBuilder) {
                EmitChildren((DefaultCodeBuilder) c);
            } else {
                c.ThrowNotSupported("mirorel:finally");
            }
        }

        /// <summary>
        /// A comment marker is written first, and then each child keyword emits through NF in
        /// order.
        /// </summary>
        private void EmitChildren(DefaultCodeBuilder c) {
            c.WriteComment("mirorel:finally").NewLine();
            ObjectList e = element.GetChildren();
            ListEnumerator g = e.CreateReader();
            while (g.HasMore()) {
                XmlElementNode i = (XmlElementNode) g.NextItem();
                KeywordBase l = (KeywordBase) i.UserData;
                if (l != null) {
                    l.NF(c);
                }
            }

        }

    }

    /// <summary>
    /// Keyword element allowed only directly inside a call or enum keyword, and with no attributes
    /// at all.
    /// </summary>
    internal sealed class FirstElement : KeywordBase {
        private XmlElementNode element;

        public FirstElement(XmlElementNode c) {
            element = c;
            KeywordFactory.Create(element.GetParent());
            // The parent's keyword must be created first, because the check below tests the
            // parent's UserData type.
            bool e = element.GetParent().UserData is CallKeyword || element.GetParent().UserData is EnumerateTag;
            if (!e) {
                throw new LocatedMirorelException("mirorel:first", "mirorel:first can only be within mirorel:call or mirorel:enum.", element);
            }
            e = c.Attributes == null || c.Attributes.GetCount() == 0;
            if (!e) {
                throw new LocatedMirorelException("mirorel:first", "mirorel:first should not have any attributes.", element);
            }

        }

        /// <summary>
        /// Runs the children the same way FinallyElement.RunChildren does: settings flushed, status
        /// code set to depth, then Ni on each child that has a keyword.
        /// </summary>
        public void RunFirstChildren(RequestContext c) {
            c.FlushSettings();
            c.SetStatusCode(element.Depth);
            ObjectList e = element.GetChildren();
            ListEnumerator g = e.CreateReader();
            while (g.HasMore()) {
                XmlElementNode h = (XmlElementNode) g.NextItem();
                KeywordBase i = (KeywordBase) h.UserData;
                if (i != null) {
                    i.Ni(c);
                }
            }
        }

        /// <summary>
        /// Only DefaultCodeBuilder is supported. Other builders receive ThrowNotSupported.
        /// </summary>
        public void EmitFirst(CodeBuilderBase c) {
            if (c is DefaultCodeBuilder) {
                EmitChildren((DefaultCodeBuilder) c);
            } else {
                c.ThrowNotSupported("mirorel:first");
            }
        }

        private void EmitChildren(DefaultCodeBuilder c) {
            c.WriteComment("mirorel:first").NewLine();
            ObjectList e = element.GetChildren();
            ListEnumerator g = e.CreateReader();
            while (g.HasMore()) {
                XmlElementNode h = (XmlElementNode) g.NextItem();
                KeywordBase i = (KeywordBase) h.UserData;
                if (i != null) {
                    i.NF(c);
                }
            }

        }

    }

    /// <summary>
    /// Streams items as an HTML page, with one table row per item. The page head is written before
    /// the first row or error, and the columns are fixed by the first item. The buffer is flushed
    /// to the output stream after each row and at the end.
    /// </summary>
    internal sealed class HtmlResponseWriter : AtomFeedWriter, FeedWriterBase, ISchemaApplier {
        private bool tableOpen = false;
        private int columnCount = 0;
        private bool excludeRss = false;
        private bool headWritten = false;
        /// <summary>
        /// Null until the first row. After that, the fixed list of attribute names that decides
        /// each later row's cells.
        /// </summary>
        private ObjectList columns = null;
        private TextBuilder buffer = new TextBuilder();
        private int rowCount = 0;
        private string headerRow = "";
        private string dataRow = "";

        public HtmlResponseWriter() {
        }

        /// <summary>
        /// For the first item, the columns are chosen from its sorted attribute names, and the
        /// header and first data row are built together. For later items, cells are built only for
        /// the stored columns, so attributes that first appear later are not shown.
        /// </summary>
        private void WriteColumns(AttributeItem g) {
            if (columns == null) {
                columns = new ObjectList();
                ObjectList r = g.ResolveAttrValues(null, false);
                if (r.GetCount() > 0)
                    r.Sort();

                for (int s = 0; s < r.GetCount(); s++) {
                    string z = (string) r.GetAt(s);
                    ParseState ag = StringHelpers2.ParseUri(z);

                    // A name that ParseUri cannot parse is skipped. When excludeRss is set, names
                    // under the rss key are skipped too.
                    if (ag == null || (ag.Key != null && ag.Key.Equals("rss") && excludeRss))
                        continue;
                    columns.Add(z);

                    // Header text is shortened to the property name unless UseAllProperties is
                    // set.
                    if (UseAllProperties == false) {
                        z = GetPropertyName(ag.ParentName);
                    }

                    string ah = FormatCell(g, ag.ElementValue);
                    headerRow = headerRow + "<th>" + StringHelpers2.EncodeXml(z) + "</th>";
                    dataRow = dataRow + "<td>" + ah + "</td>";
                    columnCount++;
                }
            }
            else
            {
                for (int s = 0; s < columns.GetCount(); s++)
                {
                    string ai = (string) columns.GetAt(s);
                    string ah = FormatCell(g, ai);
                    dataRow = dataRow + "<td>" + ah + "</td>";
                }
            }
        }

        /// <summary>
        /// Values are joined first. They are formatted as a typed literal only when both the type
        /// name from GetEdmTypeName and the joined value are non-empty.
        /// </summary>
        private string FormatCell(AttributeItem g, string r)
        {
            string s = GetEdmTypeName(r);
            string z = JoinValues(g.FindValues(r, true));
            if (!StringHelpers2.IsNullOrEmpty(s) && !StringHelpers2.IsNullOrEmpty(z))
                z = AtomFeedWriter.FormatLiteral(z, s, ProtocolVersion);
            return z;
        }

        /// <summary>
        /// Writes the head and opens the body. A "_profile" item whose value encodes to a non-null
        /// string adds a stylesheet link; otherwise an inline table style is used. Errors while
        /// reading the profile are ignored and lead to the inline style.
        /// </summary>
        private void WriteHead(RequestContext g)
        {
            string r = null;
            buffer.TO("");
            buffer.TO("<head>\n<meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf8\" />");
            bool s = true;
            if (g != null) {
                AttributeItem z = g.LookupItem("_profile");
                if (z != null) {
                    try {
                        r = StringHelpers2.EncodeXml(z.GetAttrValue(""));
                        if (r != null) {
                            s = false;
                            buffer.TO("<link href=\"" + r + "\" rel=\"stylesheet\" type=\"text/css\"></link>");
                        }
                    } catch (Exception) {}

                }
            }
            if (s) {
                buffer.TO("<style>table, td, th { font-family:verdana, arial; font-size:.85em; padding: 3; border:1px solid gainsboro; border-collapse: collapse} </style>\n");
            }
            buffer.TO("</head>\n");
            buffer.TO("<body>\n");
        }

        /// <summary>
        /// Called once per item. The head is written on the first call. The table opens and gets
        /// its header row only on the first row, and each row is flushed at once.
        /// </summary>
        public void ApplySchema(RequestContext g, AttributeItem r)
        {
            columnCount = 0;
            rowCount++;
            headerRow = "<tr>";
            dataRow = "<tr>";

            if (!headWritten) {
                WriteHead(g);
                headWritten = true;
            }

            WriteColumns(r);
            headerRow += "</tr>\n";
            dataRow += "</tr>\n";

            // rowCount reaches 1 only once per instance, so the header row is written a single
            // time.
            if (rowCount == 1) {
                if (tableOpen) {
                    buffer.TO("</table>");
                }

                buffer.TO("<table>");
                buffer.TO(headerRow);
                tableOpen = true;
            }

            buffer.TO(dataRow);
            FlushOutput(g);
        }

        /// <summary>
        /// Writes the head if no row or error came before it, closes any open table, closes the
        /// body and flushes.
        /// </summary>
        public void FinishResponse(RequestContext g)
        {
            if (!headWritten) {
                WriteHead(g);
                headWritten = true;
            }

            if (tableOpen) {
                buffer.TO("</table>");
            }

            tableOpen = false;
            buffer.TO("</body>\n");
            buffer.TO("");
            FlushOutput(g);
        }

        /// <summary>
        /// Sends the buffer's text as bytes to the request output stream, when there is one, and
        /// starts a new buffer. With no stream, the buffered text is dropped. Any failure is
        /// rethrown as a NamedException.
        /// </summary>
        protected internal void FlushOutput(RequestContext g)
        {
            try
            {
                byte[] bytes = ByteConverter.J(buffer.ToString());
                if (g.outputStream != null) {
                    g.outputStream.Write(bytes);
                    g.outputStream.Flush();
                }

                buffer = new TextBuilder();
            } catch (Exception ex) {
                throw new NamedException("mirorel:html_repsonse", "Unable to write HTML to the response." +
                                                  "The write failed because of the following error." +
                                                  ErrorFormatter.k(ex));
            }
        }

        /// <summary>
        /// A single value is only XML-encoded. With several values, commas inside each value become
        /// "/" before the values are joined with ",". For example, ["a,b","c"] gives "a/b,c". A
        /// null or empty list gives "".
        /// </summary>
        private string JoinValues(ObjectList g)
        {
            string r = "";
            if (g != null) {
                if (g.GetCount() == 1) {
                    r = StringHelpers2.EncodeXml((string) g.GetAt(0));
                } else {
                    for (int s = 0; s < g.GetCount(); s++) {
                        if (s != 0)
                            r = r + ',';
                        r = r + StringHelpers2.EncodeXml(StringHelpers2.ReplaceAnyWith((string) g.GetAt(s), new []{','}, '/'));
                    }

                }
            }

            return r;
        }

        /// <summary>
        /// Appends an error row pair to the page, opening the head and table first if needed, and
        /// flushes it at once.
        /// </summary>
        public void ReportError(RequestContext l, NamedException error) {
            string e = "";
            e += error.GetMessage();

            if (!headWritten) {
                WriteHead(l);
                headWritten = true;
            }

            if (!tableOpen) {
                buffer.TO("<table>\n");
                tableOpen = true;
            }

            buffer.TO("<tr><td>Error Code</td><td>Error Description</td></tr>\n");
            buffer.TO("<tr><td>" + StringHelpers2.EncodeXml(error.GetCategory()) + "</td>");
            buffer.TO("<td>" + StringHelpers2.EncodeXml(e) + "</td></tr>");
            FlushOutput(l);
        }

        /// <summary>
        /// Sets the HTML content type on the "" item. The trace flag must be seen here, before the
        /// first ApplySchema, because rss columns are filtered only while the columns are first
        /// chosen.
        /// </summary>
        public void PrepareResponse(RequestContext l)
        {
            base.PrepareResponse(l);
            AttributeItem headers = l.GetItem("");
            if (headers != null) {
                headers.SetAttr("Content-Type", "text/html");
            }
            if (StringHelpers2.ContainsTrace("ex_non_rss", l.response))
                excludeRss = true;
        }
    }

    /// <summary>
    /// Condition that compares the attr expression with the value expression. A case attribute of
    /// "ignore" or "insensitive", in any letter case, selects the case-ignoring operator.
    /// </summary>
    internal sealed class EqualsCondition : IfElement {

        public EqualsCondition(XmlElementNode c) {
            Node = c;
            ElseBranch = null;
            string caseMode = null;
            // Each attribute is matched by local name, and any other name is rejected. A repeated
            // attribute overwrites the earlier one.
            ListEnumerator g = Node.Attributes.CreateReader();
            while (g.HasMore()) {
                XmlAttributeNode h = (XmlAttributeNode) g.NextItem();
                string i = h.GetLocalName();
                string l = h.GetValue();
                if (StringUtil.n(i, "attr")) {
                    AttrExpr = new FormatTemplate(l, Node);
                } else if (StringUtil.n(i, "action")) {
                    this.ActionName = l;
                } else if (StringUtil.n(i, "item")) {
                    this.ItemExpr = new FormatTemplate(l, Node);
                } else if (StringUtil.n(i, "value")) {
                    this.ValueExpr = new FormatTemplate(l, Node);
                } else if (StringUtil.n(i, "case")) {
                    caseMode = l;
                } else {
                    throw new LocatedMirorelException("mirorel:equals", "Unknown attribute " + i + ".", Node);
                }
            }
            Operator = "equals";
            if (caseMode != null && (caseMode.ToLower().Equals("ignore") || caseMode.ToLower().Equals("insensitive"))) {
                Operator = "equalsignorecase";
            }
            // Both attr and value are required. item and action are optional.
            if (!(AttrExpr != null && this.ValueExpr != null)) {
                throw new LocatedMirorelException("mirorel:equals", "Attribute 'attr' and 'value' must be specified for mirorel:equals.", Node);
            }

        }
    }

    /// <summary>
    /// Condition that tests that a value is present, given either an attr or an item expression.
    /// </summary>
    internal sealed class NotNullCondition : IfElement {
        public NotNullCondition(XmlElementNode c) {
            Node = c;
            ElseBranch = null;
            ListEnumerator g = Node.Attributes.CreateReader();
            while (g.HasMore()) {
                XmlAttributeNode h = (XmlAttributeNode) g.NextItem();
                string i = h.GetLocalName();
                string l = h.GetValue();
                if (StringUtil.n(i, "attr")) {
                    AttrExpr = new FormatTemplate(l, Node);
                } else if (StringUtil.n(i, "action")) {
                    this.ActionName = l;
                } else if (StringUtil.n(i, "item")) {
                    this.ItemExpr = new FormatTemplate(l, Node);
                } else {
                    throw new LocatedMirorelException("mirorel:notnull", "Unknown attribute " + i + ".", Node);
                }
            }
            Operator = "notnull";
            // Either attr or item satisfies this check.
            if (!(AttrExpr != null || this.ItemExpr != null)) {
                throw new LocatedMirorelException("mirorel:notnull", "Attribute 'attr' must be specified for mirorel:notnull.", Node);
            }

        }
    }

    /// <summary>
    /// Condition that compares attr and value for inequality, with no case option. Both attr and
    /// value are required.
    /// </summary>
    internal sealed class NotEqualsCondition : IfElement {
        public NotEqualsCondition(XmlElementNode c) {
            Node = c;
            ElseBranch = null;
            ListEnumerator g = Node.Attributes.CreateReader();
            while (g.HasMore()) {
                XmlAttributeNode h = (XmlAttributeNode) g.NextItem();
                string i = h.GetLocalName();
                string l = h.GetValue();
                if (StringUtil.n(i, "attr")) {
                    AttrExpr = new FormatTemplate(l, Node);
                } else if (StringUtil.n(i, "value")) {
                    this.ValueExpr = new FormatTemplate(l, Node);
                } else if (StringUtil.n(i, "item")) {
                    this.ItemExpr = new FormatTemplate(l, Node);
                } else if (StringUtil.n(i, "action")) {
                    this.ActionName = l;
                } else {
                    throw new LocatedMirorelException("mirorel:notequals", "Unknown attribute " + i + ".", Node);
                }
            }
            Operator = "notequals";
            if (!(AttrExpr != null && this.ValueExpr != null)) {
                throw new LocatedMirorelException("mirorel:notequals", "Attribute 'attr' and 'value' must be specified for mirorel:notequal.", Node);
            }

        }
    }

    /// <summary>
    /// Condition that tests that a value is absent. Like NotNullCondition, it needs attr or item.
    /// </summary>
    internal sealed class NullCondition : IfElement {
        public NullCondition(XmlElementNode c) {
            Node = c;
            ElseBranch = null;
            ListEnumerator g = Node.Attributes.CreateReader();
            while (g.HasMore()) {
                XmlAttributeNode h = (XmlAttributeNode) g.NextItem();
                string i = h.GetLocalName();
                string l = h.GetValue();
                if (StringUtil.n(i, "attr")) {
                    AttrExpr = new FormatTemplate(l, Node);
                } else if (StringUtil.n(i, "action")) {
                    this.ActionName = l;
                } else if (StringUtil.n(i, "item")) {
                    this.ItemExpr = new FormatTemplate(l, Node);
                } else {
                    throw new LocatedMirorelException("mirorel:notexist", "Unknown attribute " + i + ".", Node);
                }
            }
            Operator = "null";
            if (!(AttrExpr != null || this.ItemExpr != null)) {
                throw new LocatedMirorelException("mirorel:null", "Attribute 'attr' must be specified for mirorel:null.", Node);
            }

        }
    }


    /// <summary>
    /// Keyword that loads a library named by the lib attribute, with optional namespace and prefix
    /// expressions, when the script runs.
    /// </summary>
    internal sealed class ImportElement : KeywordBase {
        private FormatTemplate library;
        protected internal XmlElementNode Element;
        private FormatTemplate namespaceExpr;
        private FormatTemplate prefixExpr;
        private string scriptDirectory = null;

        public ImportElement(XmlElementNode c) {
            Element = c;
            // Taken from the document when the element is built. ResolveAndImport uses it as the
            // last base folder it tries.
            scriptDirectory = Element.Document.PendingText;
            KeywordFactory.Create(c.GetParent());
            ListEnumerator e = Element.Attributes.CreateReader();
            while (e.HasMore()) {
                XmlAttributeNode g = (XmlAttributeNode) e.NextItem();
                string h = g.GetLocalName();
                string i = g.GetValue();
                if (StringUtil.n(h, "lib")) {
                    library = new FormatTemplate(i, Element);
                } else if (StringUtil.n(h, "prefix")) {
                    prefixExpr = new FormatTemplate(i, Element);
                } else if (StringUtil.n(h, "ns")) {
                    namespaceExpr = new FormatTemplate(i, Element);
                } else {
                    throw new LocatedMirorelException("mirorel:import",
                    "Unknown attribute " + h + ".", Element);
                }
            }

            // lib is required, and prefix is accepted only together with ns.
            if (library == null) {
                throw new LocatedMirorelException("mirorel:import",
                "Attribute 'lib' must be specified for mirorel:import.", Element);
            }

            if (prefixExpr != null && namespaceExpr == null) {
                throw new LocatedMirorelException("mirorel:import", "Attribute 'ns' must be specified with the 'prefix' attribute in mirorel:import.", Element);
            }
        }

        /// <summary>
        /// Evaluates the library name and, for a relative name, picks the first existing file from
        /// a fixed search order. It then hands the chosen path, with the evaluated namespace and
        /// prefix or null, to the filter chain's sK.
        /// </summary>
        public void ResolveAndImport(RequestContext c) {
            string e = library.Evaluate(c);

            // The loop body runs at most once and serves as a block that every path leaves by
            // break. A rooted name skips the search and is used as is.
            while (!Utilities.IsRootedPath(e)) {
                // Each base is tried first with the bare name and then with ".dll" added. For
                // example, lib "util" tries response.J/util, then response.J/util.dll, then the
                // resolved "~" form when present, then scriptDirectory/util, then
                // scriptDirectory/util.dll.
                string g = Utilities.CombinePath(c.response.J, e);

                if (Utilities.FileExists(g)) {
                    e = g;
                    break;
                }

                if (Utilities.FileExists(g + ".dll")) {
                    e = g + ".dll";
                    break;
                }

                // The resolved path is tried only for names that contain "~".
                if (e.IndexOf('~') != -1)
                {
                    g = StringHelpers2.ResolvePath(c,
                        e);


                    if (Utilities.FileExists(g)) {
                        e = g;
                        break;
                    }

                    if (Utilities.FileExists(g + ".dll")) {
                        e = g + ".dll";
                        break;
                    }
                }
                g = Utilities.CombinePath(scriptDirectory, e);

                if (Utilities.FileExists(g)) {
                    e = g;
                    break;
                }

                if (Utilities.FileExists(g + ".dll")) {
                    e = g + ".dll";
                    break;
                }

                // When no candidate exists, e stays the name as given and is still passed on for
                // import.
                break;
            }

            c.GetFilterChain().sK(e,
                (namespaceExpr != null) ? namespaceExpr.Evaluate(c) :
                                          null,
                (prefixExpr != null) ? prefixExpr.Evaluate(c) :
                                          null);
        }

        /// <summary>
        /// Code emission is not supported for import elements, so this always throws.
        /// </summary>
        public void EmitImport(CodeBuilderBase c) {
            c.ThrowNotSupported("mirorel:import");
        }

    }
}
