/*
 * Loads a document into one of two parsers: a MarkupParser for XML or a JsonDomNavigator for JSON.
 * The parser is picked by whether the string from xA contains "xml" or "json". Queries are
 * answered from whichever parser was loaded last. UseMemoryCache records that choice: CommitCache
 * sets it true and ParseJson sets it false. Most getters branch on it and return empty values
 * where the JSON side has no counterpart. Named settings go through GetField, and parser events
 * reach the owner when it implements IDirectoryHandler.
 */
namespace Asn1Codec
{
    using nsoftware.core;
    using System.Collections;
    using System.Threading;

    internal sealed class XmlCacheSession : AtomFeedBase, IPathHandler, IMessageSink
    {
        protected internal const int ModeRead = 0;
        protected internal const int ModeWrite = 1;
        protected internal const int ModeAppend = 2;
        protected internal const int ModeDefault = 3;

        /// <summary>
        /// The XML parser. HasEntries and SetIncludeEmpty read and set it even when JSON was loaded
        /// last.
        /// </summary>
        protected internal MarkupParser CacheData;

        /// <summary>
        /// True after CommitCache and false after ParseJson. It starts true, so queries go to
        /// CacheData before any load.
        /// </summary>
        protected internal bool UseMemoryCache = true;

        private JsonDomNavigator json;
        /// <summary>
        /// Set only when the owner implements IDirectoryHandler. Otherwise it stays null, and every
        /// forwarding method does nothing.
        /// </summary>
        private IDirectoryHandler handler;
        /// <summary>
        /// A path that CommitCache and ParseJson look for after each load; Reset clears it.
        /// </summary>
        private string cacheKey;
        /// <summary>
        /// Kept between 0 and 3 by SetProcessingOptions. CommitCache maps it to a parser position,
        /// and ParseJson passes it on unchanged.
        /// </summary>
        private int processingOptions = 0;

        /// <summary>
        /// Both parsers must exist before Reset runs, because Reset calls into each of them. A
        /// PgpException from Reset is swallowed, so construction still succeeds.
        /// </summary>
        public XmlCacheSession(object owner, object settings) : base(owner, settings)
        {
            if (owner is IDirectoryHandler)
            {
                this.handler = (IDirectoryHandler)owner;
            }
            this.CacheData = new MarkupParser(this, aqf);
            this.json = new JsonDomNavigator(this, aqf);
            try
            {
                this.Reset();
            }
            catch (PgpException)
            {
            }
        }

        public override void Dispose(bool disposing)
        {
            if (this.CacheData != null)
            {
                this.CacheData.Dispose();
            }
            if (this.json != null)
            {
                this.json.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Handles five setting names. For each one, when setting.t() is true the current value
        /// comes back as a string; otherwise the setting's value is applied and "" is returned.
        /// Names it does not know go to the base. Example: "StringProcessingOptions" with t() false
        /// passes setting.C() to SetProcessingOptions, which throws for any value outside 0 to 3.
        /// </summary>
        protected internal override string GetField(ConfigEntry2 setting)
        {
            if (setting.X("From"))
            {
                if (setting.t())
                {
                    return AtomFeed.ConcatValues<string, string>("", this.yy(), 807, 798);
                }
                this.ix(setting.b());
            }
            else if (setting.X("CacheContent"))
            {
                if (setting.t())
                {
                    return NumberBlock.JoinPair<object, object>("", this.CacheData.IsCachingContent(), 906, 975);
                }
                this.CacheData.SetCachingContent(setting.u());
            }
            else if (setting.X("ParseJSON"))
            {
                // ParseJSON has no value to read. With t() false it runs ParseJson, and with t()
                // true it only returns "".
                if (!setting.t())
                {
                    ParseJson();
                }
            }
            else if (setting.X("AttachedFile"))
            {
                if (setting.t())
                {
                    return base.Y();
                }
                this.r(setting.W());
            }
            else if (setting.X("StringProcessingOptions"))
            {
                if (setting.t())
                {
                    return NumberBlock.JoinPair<object, object>("", this.GetProcessingOptions(), 157, 216);
                }
                this.SetProcessingOptions(setting.C());
            }
            else
            {
                return base.GetField(setting);
            }
            return "";
        }

        /// <summary>
        /// Resets the path and processing options, passes 4 to WL and "text/xml" to Wy. It then
        /// makes the same first call on each parser that CommitCache and ParseJson make.
        /// </summary>
        public override void Reset()
        {
            this.ie(-1L);
            this.cacheKey = "";
            this.processingOptions = 0;
            this.WK(BufferDefaults.v);
            this.WL(4);
            this.Wy("text/xml");
            this.CacheData.FinishNode();
            this.json.GetCompressionLevel();
        }

        public override void ResetFrom(string source)
        {
            this.Load(source, 1);
        }

        public override void SetContent(string source)
        {
            this.Load(source, 2);
        }

        public override void SetFile(string source)
        {
            this.Load(source, 5);
        }

        /// <summary>
        /// Hands source to Wh and mode to WL, then tests xA for "xml" before "json". If neither is
        /// found, the text from TextCodec3.fh goes to ForwardEntity. A PgpException from WL is held
        /// back so parsing still runs. If both steps fail, the exception from WL is the one thrown.
        /// Example: SetFile passes mode 5, and an xA containing "json" but not "xml" ends in
        /// ParseJson.
        /// </summary>
        private void Load(string source, int mode)
        {
            PgpException pending = null;
            this.Wh(source);
            try
            {
                this.WL(mode);
            }
            catch (PgpException ex)
            {
                pending = ex;
            }
            try
            {
                if (nsoftware.core.CHTTPContextWrapper.IndexOfString<string, string>(this.xA(), "xml", 315, 'Đ') >= 0)
                {
                    this.CommitCache();
                }
                else if (CHTTPContextWrapper.IndexOfString<string, string>(this.xA(), "json", 935, 'Ό') >= 0)
                {
                    this.ParseJson();
                }
                else
                {
                    this.ForwardEntity(TextCodec3.fh(this.yH(), this.Dc()));
                }
            }
            catch (PgpException ex)
            {
                if (pending == null)
                {
                    throw ex;
                }
            }
            if (pending != null)
            {
                throw pending;
            }
        }

        /// <summary>
        /// Switches queries to the XML side and feeds the parser the decoded text from yH. A
        /// processingOptions of 0 or 1 gives position 0, and 2 or 3 gives 1. When
        /// StringLengthHelper.J is positive for cacheKey and that XPath exists, ValidateXPath is
        /// called on it. The load then ends with a PgpException, code 0, that carries
        /// GetNodeAttributes instead of returning normally.
        /// </summary>
        protected internal void CommitCache()
        {
            this.UseMemoryCache = true;
            this.CacheData.FinishNode();
            this.CacheData.SetCurrentPosition(this.processingOptions <= 1 ? 0 : 1);
            this.CacheData.WriteName(TextCodec3.DecodeDefaultText(this.yH()));
            if (StringLengthHelper.J<string>(this.cacheKey, 637, 606) > 0 && this.CacheData.HasXPathNode(this.cacheKey))
            {
                this.CacheData.ValidateXPath(this.cacheKey);
                throw new PgpException(0, this.CacheData.GetNodeAttributes());
            }
        }

        /// <summary>
        /// The JSON counterpart of CommitCache. A matching cacheKey path ends the load with a
        /// PgpException, code 0, that carries GetTrailingText.
        /// </summary>
        private void ParseJson()
        {
            this.UseMemoryCache = false;
            this.json.GetCompressionLevel();
            this.json.SetMode4(this.processingOptions);
            this.json.AppendText(TextCodec3.DecodeDefaultText(this.yH()));
            if (StringLengthHelper.J<string>(this.cacheKey, 704, 739) > 0 && this.json.HasNode(this.cacheKey))
            {
                this.json.RequireNode(this.cacheKey);
                throw new PgpException(0, this.json.GetTrailingText());
            }
        }

        /// <summary>
        /// The JSON side has no attribute lookup, so this returns "" after a JSON load.
        /// GetCacheDirectory, GetContentType and GetCacheList behave the same way.
        /// </summary>
        public string GetCacheValue(string name)
        {
            return (this.UseMemoryCache ? this.CacheData.GetAttributeOrEmpty(name) : "") as string;
        }

        public bool ContainsKey(string path)
        {
            return this.UseMemoryCache ? this.CacheData.HasElement(path) : this.json.HasNode(path);
        }

        public bool HasEntries()
        {
            return this.CacheData.IsUnbalancedAllowed();
        }

        public void SetIncludeEmpty(bool value)
        {
            this.CacheData.SetUnbalancedAllowed(value);
        }

        public bool IsModified()
        {
            return this.UseMemoryCache ? this.CacheData.IsBuildingDom() : this.json.IsFlagSet();
        }

        /// <summary>
        /// Sets both parsers, so the value holds whichever kind of document is loaded next.
        /// </summary>
        public void SetReadOnly(bool value)
        {
            this.CacheData.SetBuildDom(value);
            this.json.SetTreeMode(value);
        }

        public int GetProcessingOptions()
        {
            return this.processingOptions;
        }

        /// <summary>
        /// Any value outside 0 to 3 throws PgpException 202 and leaves the old value in place.
        /// </summary>
        public void SetProcessingOptions(int value)
        {
            if (value < 0 || value > 3)
            {
                throw new PgpException(202, "StringProcessingOptions may be set to 0, 1, 2, or 3.");
            }
            this.processingOptions = value;
        }

        public NamespaceList GetEntries()
        {
            return (this.UseMemoryCache ? this.CacheData.GetNamespaceList() : new NamespaceList());
        }

        /// <summary>
        /// After a JSON load, each child PathNode becomes a parentless XmlElement with only its
        /// name and text set. This gives callers the same element type either way, and no children
        /// gives an empty list.
        /// </summary>
        public NamespaceList GetAllEntries()
        {
            if (this.UseMemoryCache)
            {
                return this.CacheData.GetChildNodes() as NamespaceList;
            }
            var children = this.json.GetChildren() as NamespaceList;
            var entries = new NamespaceList();
            for (int i = 0; i < children.ItemCount(); i++)
            {
                var node = (PathNode)children.GetItemAt(i);
                var element = new XmlElement((XmlElement)null, "", node.GetName(), "", "", new NamespaceList(), new NamespaceList(), 0, 0);
                element.SetText(node.GetText());
                DavLockEntry.AddAndGetIndex<ArrayList, object>(entries, element, 'n', 126);
            }
            return entries;
        }

        public string GetCacheFile()
        {
            return (this.UseMemoryCache ? this.CacheData.GetNodePrefix() : this.json.GetNodeText()) as string;
        }

        public string GetCacheDirectory()
        {
            return (this.UseMemoryCache ? this.CacheData.GetNodeUri() : "") as string;
        }

        public string GetCacheName()
        {
            return (this.UseMemoryCache ? this.CacheData.GetNodeContent() : this.json.GetNodeValue()) as string;
        }

        public string GetCacheTag()
        {
            return (this.UseMemoryCache ? this.CacheData.GetCurrentXPath() : this.json.GetRawValue()) as string;
        }

        public void SetValue(string path)
        {
            if (this.UseMemoryCache)
            {
                this.CacheData.ValidateXPath(path);
            }
            else
            {
                this.json.RequireNode(path);
            }
        }

        public string GetContentType()
        {
            return (this.UseMemoryCache ? this.CacheData.GetNodeKey() : "") as string;
        }

        public string GetChars()
        {
            return (this.UseMemoryCache ? this.CacheData.GetNodeText() : this.json.GetCurrentText()) as string;
        }

        public string GetCharSequence()
        {
            return (this.UseMemoryCache ? this.CacheData.GetNodeAttributes() : this.json.GetTrailingText()) as string;
        }

        public NamespaceList GetCacheList()
        {
            return (this.UseMemoryCache ? this.CacheData.GetNodeList() : new NamespaceList()) as NamespaceList;
        }

        public string GetCacheKey()
        {
            return this.cacheKey;
        }

        public void SetCacheKey(string value)
        {
            this.cacheKey = value;
        }

        /// <summary>
        /// Each On... override below passes one parser event to handler when there is one and drops
        /// it otherwise.
        /// </summary>
        public override void OnStartTag(int code, string text)
        {
            if (this.handler != null)
            {
                this.handler.O(code, text);
            }
        }

        public override void OnEndTag(int code)
        {
            if (this.handler != null)
            {
                this.handler.w(code);
            }
        }

        public override void OnBinaryData(int kind, long position, int length, byte[] data)
        {
            if (this.handler != null)
            {
                this.handler.V(kind, position, length, data);
            }
        }

        public override void OnWarning(int code)
        {
            if (this.handler != null)
            {
                this.handler.r(code);
            }
        }

        public override void OnProcessingInstruction(string target, int code, string data, string extra)
        {
            if (this.handler != null)
            {
                this.handler.l(target, code, data);
            }
        }

        public override void OnAttributeList(string name, bool[] flags)
        {
            if (this.handler != null)
            {
                this.handler.r(name, flags);
            }
        }

        public override void OnComment(int code, string text)
        {
            if (this.handler != null)
            {
                this.handler.w(code, text);
            }
        }

        /// <summary>
        /// This override, like OnDocumentType, is also skipped while aqc is not null.
        /// </summary>
        public override void OnEntity(string name, string value)
        {
            if (this.handler != null && aqc == null)
            {
                this.handler.a(name, value);
            }
        }

        public override void OnDocumentType(string name, string publicId, string systemId, string subset, string extra, bool flag)
        {
            if (this.handler != null && aqc == null)
            {
                this.handler.L(name, publicId, systemId, subset, extra, flag);
            }
        }

        public override void ReportMessage(int code, string text)
        {
            if (this.handler != null)
            {
                this.handler.S(code, text);
            }
        }

        public override void OnNamespace(string prefix, int code, string uri)
        {
            if (this.handler != null)
            {
                this.handler.q(prefix, code, uri);
            }
        }

        public override void OnNotation(int code, string name, string value)
        {
            if (this.handler != null)
            {
                this.handler.O(code, name, value);
            }
        }

        /// <summary>
        /// The public Write and Forward methods below send output to handler with the same null
        /// check. ForwardDoctype and ForwardEvdeFen fill in prefix "", uri "" and flag false.
        /// </summary>
        public void ForwardEntity(string text)
        {
            if (this.handler != null)
            {
                this.handler.s(text);
            }
        }

        public void WriteAttribute(string text)
        {
            if (this.handler != null)
            {
                this.handler.b(text);
            }
        }

        public void WriteStartElement(string prefix, string name, string uri, bool flag)
        {
            if (this.handler != null)
            {
                this.handler.r(prefix, name, uri, flag);
            }
        }

        public void ForwardDoctype(string text)
        {
            if (this.handler != null)
            {
                this.handler.r("", text, "", false);
            }
        }

        public void WriteEvdeFen(string text)
        {
            if (this.handler != null)
            {
                this.handler.o(text);
            }
        }

        public void WriteArray(string name, string[] values)
        {
            if (this.handler != null)
            {
                this.handler.l(name, values);
            }
        }

        public void ForwardComment(string text)
        {
            if (this.handler != null)
            {
                this.handler.M(text);
            }
        }

        public void WriteComment(string text)
        {
            if (this.handler != null)
            {
                this.handler.y(text);
            }
        }

        public void AddProcessingInstruction(string text)
        {
            if (this.handler != null)
            {
                this.handler.c(text);
            }
        }

        public void WriteDeclaration(string name, string value)
        {
            if (this.handler != null)
            {
                this.handler.j(name, value);
            }
        }

        public void WriteEntity(string prefix, string name, string uri, bool flag)
        {
            if (this.handler != null)
            {
                this.handler.f(prefix, name, uri, flag);
            }
        }

        public void ForwardEvdeFen(string text)
        {
            if (this.handler != null)
            {
                this.handler.f("", text, "", false);
            }
        }

        public void WriteAttributeValue(string name, string value)
        {
            if (this.handler != null)
            {
                this.handler.t(name, value);
            }
        }

        /// <summary>
        /// Returns the current SynchronizationContext, which is null when the calling thread has
        /// none.
        /// </summary>
        internal static SynchronizationContext CaptureSyncContext(short check1, short check2)
        {
            return SynchronizationContext.Current;
        }
    }
}
