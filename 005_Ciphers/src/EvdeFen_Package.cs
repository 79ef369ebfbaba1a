/*
 * Fetches feed entries through a FeedContext, keeps them in memory, and merges them with a cache
 * file on disk (FeedCache). It reads feed files back through a file service and a FeedParser
 * (FeedFileReader). It also parses script markup into a tree of statement nodes and emits source
 * code for three builder types (ScriptFeedParser). FeedCache pushes itself onto the context as the
 * current function while its source or a FeedFileReader runs, and AddEntry stores each entry
 * reported to it as a handler. In every list FeedCache keeps or writes, entry 0 is the channel and
 * entries 1 onward are items. ScriptFeedParser receives parser callbacks in document order and
 * collects parse errors into one string that ParseScript checks when the input ends.
 */
namespace Ciphers {
    using MelmeTro;
    using MelmeTro.FeedOps;

    using System;
    using System.Collections;
    using System.IO;
    using System.Reflection;
    /// <summary>
    /// Persist fills items, LoadCache adds the cached file's entries, and WriteEntries saves a
    /// channel-plus-items list to CacheFileName. Operation and CacheMode select the steps.
    /// </summary>
    internal sealed class FeedCache : IMetadataHandler {
        /// <summary>
        /// These mode values are compared as plain ints. ModeWrite and ModeAppend are both 1, and
        /// ModeRebuild and ModeDefault are both 0, so the paired names cannot be told apart at run
        /// time.
        /// </summary>
        public static int ModeWrite = 1;
        public static int ModeAppend = 1;
        public static int ModeSync = 2;
        public static int ModeMerge = 3;
        public static int ModeRebuild = 0;
        public static int ModeDefault = 0;
        /// <summary>
        /// LoadCache sets this from the cache file's last write time. It stays null while no
        /// readable cache file has been loaded.
        /// </summary>
        public string CachedDate = null;
        public string CacheFileName = null;
        /// <summary>
        /// LoadCache reads the cache file only when this equals ModeWrite (1). With the default of
        /// 0, no cache is ever loaded.
        /// </summary>
        public int CacheMode = ModeDefault;
        /// <summary>
        /// When true, two entries that lack a matching guid pair may still match on rss:link, and
        /// Rebuild reference entries also keep their link.
        /// </summary>
        public bool MatchOnLink = false;
        /// <summary>
        /// Holds entries in channel-first layout once Persist or LoadCache has inserted the feed at
        /// index 0. Rebuild replaces this list with a new one.
        /// </summary>
        private ObjectList items = new ObjectList();
        /// <summary>
        /// Chooses the path through Persist. Rebuild (0), Append (1) and Merge (3) call the source.
        /// Sync (2) only loads the cache.
        /// </summary>
        public int Operation = ModeAppend;
        public AnnotationSource CurrentFeed = null;
        /// <summary>
        /// During Rebuild this holds the freshly fetched list: the channel at 0 and the new entries
        /// after it.
        /// </summary>
        private ObjectList previousItems = new ObjectList();
        private FunctionCall source = null;
        public int counter = 0;
        private string sourcePath = "";
        /// <summary>
        /// When true, Persist pushes no extra row, and LoadCache builds its path from sourcePath
        /// plus a query made from the current row.
        /// </summary>
        public bool skipWrite = false;
        /// <summary>
        /// Both string constructors keep the path for LoadCache. The operation constructor leaves
        /// sourcePath as the empty string.
        /// </summary>
        public FeedCache(string name, string path) {
            this.sourcePath = path;
            this.source = StringUtil.CreateDefaultExecutor(name, path);
        }
        public FeedCache(FeedContext context, string name, string path) {
            this.sourcePath = path;
            this.source = StringUtil.ResolveExecutor(context, name, path);
        }
        public FeedCache(FeedContext context, string name, MelmeTro.MIRORELOperation operation) {
            this.source = new FeedOperation(operation);
        }
        /// <summary>
        /// Guids take priority. If both entries carry a guid, the result is the guid comparison
        /// alone, even when links would match. Links are compared only when a guid is missing on
        /// either side and MatchOnLink is set. Entries with no usable key never match anything.
        /// </summary>
        private bool ItemsMatch(AnnotationSource first, AnnotationSource second, bool matchOnLink) {
            string firstGuid = first.fd("rss:guid", false);
            string secondGuid = second.fd("rss:guid", false);
            string firstLink = first.fd("rss:link", false);
            string secondLink = second.fd("rss:link", false);
            if (firstGuid != null && secondGuid != null) {
                return ObjectStack.AreStringsEqual<string, string>(firstGuid, secondGuid, 132, 250);
            }
            if (firstLink != null && secondLink != null && matchOnLink) {
                return ObjectStack.AreStringsEqual<string, string>(firstLink, secondLink, 782, 880);
            }
            return false;
        }
        /// <summary>
        /// Stores the result of Y on the item, cast with as. A result that is not an
        /// AnnotationSource is stored as null.
        /// </summary>
        public void AddEntry(FeedContext context, AnnotationSource item) {
            object copy = AnnotationSource.Y(item, false);
            this.items.AddItem(copy as AnnotationSource);
        }
        public ObjectList GetEntries() {
            return this.items;
        }
        public void Write(FeedContext context) {
            // Persists with a fresh, empty feed object as the channel.
            this.Persist(context, new AnnotationSource());
        }
        /// <summary>
        /// The result is left in items, and in merged for Rebuild. The cache file is written only
        /// for Append, Merge and Rebuild, and only when CacheFileName is set.
        /// </summary>
        public void Persist(FeedContext context, AnnotationSource feed) {
            // The try and finally keep the context's pending, item, row and function stacks
            // balanced, even when fL throws.
            if (this.Operation == FeedCache.ModeRebuild || this.Operation == FeedCache.ModeAppend || this.Operation == FeedCache.ModeMerge) {
                AnnotationSource pending = new AnnotationSource();
                context.PushPendingRow(pending);
                context.PushItem(feed);
                try {
                    if (!this.skipWrite) {
                        context.PushRow(new AnnotationSource());
                    }
                    // While fL runs, this object is the context's current function. Any entries
                    // reported to it through IMetadataHandler.WriteEntry go into items.
                    context.PushFunction(this);
                    this.source.fL(context, false);
                    // A Merge that fetched nothing falls back to the cache file's entries. In that
                    // case the new feed object is not inserted.
                    if (this.Operation == FeedCache.ModeMerge && this.items.GetCount() <= 0) {
                        this.LoadCache(context);
                    } else {
                        // Putting the channel at index 0 gives items the layout that WriteEntries
                        // and the Rebuild step expect.
                        this.items.InsertAt((object)feed, 0);
                    }
                } finally {
                    context.PopFunction();
                    context.PopPending();
                    context.PopItem();
                    if (!this.skipWrite) {
                        context.PopRow();
                    }
                }
            } else if (this.Operation == FeedCache.ModeSync) {
                // Sync calls no source. It only loads the cached entries into items.
                this.LoadCache(context);
            }
            ObjectList merged = null;
            // Rebuild writes to the cache the cached entries plus key-only references to new
            // entries, and leaves in items the fresh channel plus only the entries the cache did
            // not hold. For example, fresh [ch, A, B] and cached [cch, B] give merged [hdr, B,
            // ref(A)] and items [ch, A].
            if (this.Operation == FeedCache.ModeRebuild) {
                // previousItems needs an element at index 0. Persist supplies it by inserting feed
                // above before this point is reached.
                this.previousItems = this.items;
                this.items = new ObjectList();
                this.LoadCache(context);
                merged = this.items;
                // The output list starts again, holding only the fresh channel.
                this.items = new ObjectList();
                this.items.InsertAt(this.previousItems.ItemAt(0), 0);
                AnnotationSource header = new AnnotationSource();
                header.kT("rss:treatas", "");
                // The cached channel at index 0 is dropped and replaced by the header built above,
                // so the cache file's channel comes from here.
                if (merged.GetCount() > 0) {
                    MelmeTro.FileOps.ReadLine.RemoveItem<System.Collections.ArrayList, object>(merged, (object)0, 58, 5);
                }
                merged.InsertAt((object)header, 0);
                // Index 0 is the channel, so the scan starts at 1. Each fresh entry is first
                // sought from its own position onward in merged, and then backward from the
                // position before it down to 1.
                for (int index = 1; index < this.previousItems.GetCount(); index++) {
                    AnnotationSource item = (AnnotationSource)this.previousItems.ItemAt(index);
                    bool found = false;
                    for (int other = index; other < merged.GetCount(); other++) {
                        if (this.ItemsMatch(item, (AnnotationSource)merged.ItemAt(other), this.MatchOnLink)) {
                            found = true;
                            break;
                        }
                    }
                    if (!found) {
                        for (int other = index - 1; other >= 1 && other < merged.GetCount(); other--) {
                            if (this.ItemsMatch(item, (AnnotationSource)merged.ItemAt(other), this.MatchOnLink)) {
                                found = true;
                                break;
                            }
                        }
                    }
                    // An unmatched entry counts as new. It is kept in full in items, and merged
                    // gets a reference carrying only its guid, plus its link when MatchOnLink is
                    // set.
                    if (!found) {
                        FinallyElement.AppendItem<object, System.Collections.ArrayList>(this.items, item, 638, 'Ȼ');
                        AnnotationSource reference = new AnnotationSource();
                        bool hasKey = false;
                        if (item.H("rss:guid") != null) {
                            reference.kf("rss:guid", item.H("rss:guid"));
                            hasKey = true;
                        }
                        if (item.H("rss:link") != null && this.MatchOnLink) {
                            reference.kf("rss:link", item.H("rss:link"));
                            hasKey = true;
                        }
                        // An entry with neither key is not added to merged, so the next Rebuild
                        // will see it as new again.
                        if (hasKey) {
                            FinallyElement.AppendItem<object, System.Collections.ArrayList>(merged, reference, 115, '6');
                        }
                    }
                }
            }
            // With no CacheFileName, Persist writes nothing to disk.
            if (this.CacheFileName != null) {
                if (this.Operation == FeedCache.ModeAppend || this.Operation == FeedCache.ModeMerge) {
                    FeedCache.WriteEntries(context, this.items, this.CacheFileName);
                } else if (this.Operation == FeedCache.ModeRebuild) {
                    FeedCache.WriteEntries(context, merged, this.CacheFileName);
                }
            }
        }
        /// <summary>
        /// Adds "?" and the query only when the query built from parameters is non-empty. For
        /// example, path "feed" with an empty query stays "feed".
        /// </summary>
        private string AppendQuery(string path, AnnotationSource parameters) {
            string query = StringUtil.BuildQueryString(parameters);
            if (!ObjectStack.AreStringsEqual<string, string>(query, "", 1013, 907)) {
                path = Pbkdf2.JoinStrings<string, string, string>(path, "?", query, 'ϰ', 'ϸ');
            }
            return path;
        }
        /// <summary>
        /// Any failure, such as an index out of range, gives null instead of an exception.
        /// </summary>
        public AnnotationSource GetEntry(int index) {
            AnnotationSource entry;
            try {
                entry = (AnnotationSource)this.items.ItemAt(index);
            } catch (System.Exception) {
                entry = null;
            }
            return entry;
        }
        public int EntryCount() {
            return this.items.GetCount();
        }
        /// <summary>
        /// Appends the cached file's entries to items and puts the cache's channel at index 0. If
        /// the file cannot be accessed, items and CachedDate are left unchanged.
        /// </summary>
        private void LoadCache(FeedContext context) {
            if (this.skipWrite) {
                StringUtil.EscapeValue(AppendQuery(this.sourcePath, context.GetCurrentRow()));
            } else {
                StringUtil.EscapeValue(this.sourcePath);
            }
            // Only CacheMode ModeWrite reads the file, and in that mode a missing file name is an
            // error rather than a silent skip.
            if (this.CacheMode == FeedCache.ModeWrite) {
                if (this.CacheFileName == null) {
                    throw new MelmeTro.MIRORELException("mirorel:cache", "A file name should be specified to use feed caching.");
                }
                Asn1Codec.FileItem cacheFile = new Asn1Codec.FileItem(this.CacheFileName);
                if (cacheFile.IsAccessible()) {
                    System.DateTime lastWrite = new System.DateTime(cacheFile.GetLastWriteTicks());
                    // The file's last write ticks become the cached date, formatted with "r".
                    this.CachedDate = UshortKeyEncryptor.FormatValue<string>(ref lastWrite, "r", 568, 615);
                    try {
                        // The reader runs with this object as the current function, so the entries
                        // it reports reach items through WriteEntry. The feed object pushed here
                        // then becomes entry 0.
                        AnnotationSource pending = context.NewItem();
                        AnnotationSource feed = new AnnotationSource();
                        context.PushItem(feed);
                        context.PushPendingRow(pending);
                        context.PushFunction(this);
                        string path = this.CacheFileName;
                        if (CatchKeyword.CompareText<string, string>(path, "://", 278, 290) != -1) {
                            path = MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>("file://", path, 848, 811);
                        }
                        // The second constructor argument is not used by FeedFileReader.
                        FeedFileReader reader = new FeedFileReader(path, true);
                        reader.Read(context, false);
                        this.items.InsertSafe(0, (object)feed);
                    } finally {
                        context.PopItem();
                        context.PopPending();
                        context.PopFunction();
                    }
                }
            }
        }
        /// <summary>
        /// Writes entry 0 as the channel and entries 1 onward as items. A null or empty list
        /// returns before the file name is checked.
        /// </summary>
        public static void WriteEntries(FeedContext context, ObjectList entries, string fileName) {
            if (entries == null || entries.GetCount() == 0) {
                return;
            }
            if (fileName == null) {
                throw new MelmeTro.MIRORELException("mirorel:cache", "A file name should be specified to use feed caching.");
            }
            // Entry 0 becomes the channel and gets a fresh mirorel:cached_date. The items written are
            // entries 1 onward.
            AnnotationSource channel = (AnnotationSource)entries.ItemAt(0);
            // The current time is stored on the channel as mirorel:cached_date, in the same "r"
            // format that LoadCache uses for CachedDate.
            System.DateTime now = OaepParameters.GetTimestamp(429, 485);
            string cachedDate = UshortKeyEncryptor.FormatValue<string>(ref now, "r", 382, 289);
            MelmeTro.MIRORELFileService fileService = (MelmeTro.MIRORELFileService)context.CreateService("file.service");
            StreamWrapper stream = null;
            RssResponseWriter writer = null;
            try {
                try {
                    // This changes entry 0 of the caller's list, so the channel object passed in
                    // keeps the new cached date afterward.
                    channel.kT("mirorel:cached_date", MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>("", cachedDate, 202, 177));
                    // The file is opened through the context's file.service in "wf" mode.
                    stream = (StreamWrapper)fileService.Open(fileName, "wf", true);
                    writer = new RssResponseWriter();
                    writer.Channel = channel;
                    writer.OutputStream = stream;
                    for (int index = 1; index < entries.GetCount(); index++) {
                        writer.WriteItem(null, (AnnotationSource)entries.ItemAt(index));
                    }
                } catch (System.IO.IOException ex) {
                    throw new MelmeTro.MIRORELException("mirorel:cache", MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>("Failed to cache the feed due to the following error. ", CodecException.GetMessage(ex), 547, 600));
                } catch (MelmeTro.MIRORELException ex) {
                    if (writer != null) {
                        writer.WriteError(null, ex);
                    }
                }
            } finally {
                // The channel is ended and the stream flushed even after a failure. A failing
                // flush is ignored.
                if (writer != null) {
                    writer.EndChannel(null);
                }
                if (stream != null) {
                    try {
                        stream.Flush();
                    } catch (System.Exception) {
                    }
                }
            }
        }
        /// <summary>
        /// This is how parsers and sources running with this cache as the current function hand it
        /// entries.
        /// </summary>
        void IMetadataHandler.WriteEntry(FeedContext context, AnnotationSource item)
        {
            AddEntry(context, item);
        }
    }
    internal sealed partial class FeedFileReader : FunctionCall {
        /// <summary>
        /// Set in Read for each call. It is null until the first Read.
        /// </summary>
        private FeedParser parser;
        /// <summary>
        /// The file name Read uses is Value followed by Key. Value is the location given at
        /// construction, and Key is set by SetLocation or Load.
        /// </summary>
        private RssPushKeyword.AttributePair path;
        /// <summary>
        /// Key starts empty, so until SetLocation is called the file name is just the location.
        /// </summary>
        public FeedFileReader(string location) {
            this.path = new RssPushKeyword.AttributePair();
            this.path.Key = "";
            this.parser = null;
            this.path.Value = "";
            this.path.Value = location;
        }
        public FeedFileReader(string location, bool flag) {
            this.path = new RssPushKeyword.AttributePair();
            this.path.Key = "";
            this.parser = null;
            this.path.Value = "";
            this.path.Value = location;
        }
        /// <summary>
        /// Sets the suffix, not the base. For example, location "/data/" with SetLocation("a.xml")
        /// reads "/data/a.xml".
        /// </summary>
        public void SetLocation(string location) {
            this.path.Key = location;
        }
        /// <summary>
        /// The flag argument is not used.
        /// </summary>
        public void Read(FeedContext context, bool flag) {
            string fileName = MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>(this.path.Value, this.path.Key, 539, 608);
            StreamWrapper stream = null;
            try {
                try {
                    // The file is read in 2048-byte chunks, and each chunk is decoded on its own
                    // and fed to the parser in order.
                    byte[] buffer = new byte[2048];
                    int count;
                    MelmeTro.MIRORELFileService fileService = (MelmeTro.MIRORELFileService)context.CreateService("file.service");
                    stream = (StreamWrapper)fileService.Open(fileName, "r", false);
                    this.parser = new FeedParser(context);
                    // A result of -1 ends the loop, so the stream's Read marks the end of input
                    // with -1, not 0.
                    while ((count = stream.Read(buffer)) != -1) {
                        this.parser.ParseString(Asn1Codec.PemEncodingHelper.DecodeRangeDefault(buffer, 0, count));
                    }
                    // Parser errors are checked only after the whole file has been fed, and are
                    // then raised with the parser's own code and message.
                    if (this.parser.GetErrorCode() != null) {
                        throw new MelmeTro.MIRORELException(this.parser.GetErrorCode(), this.parser.GetErrorMessage());
                    }
                } catch (System.IO.IOException ex) {
                    throw new MelmeTro.MIRORELException("mirorel:call", IdleFilter.ConcatStrings<string, string, string, string>("The feed file ", fileName, " could not be read because of the following error. ", CodecException.GetMessage(ex), 126, 93));
                }
            } finally {
                // The stream is only flushed here, and a failing flush is ignored.
                try {
                    if (stream != null) {
                        stream.Flush();
                    }
                } catch (System.IO.IOException) {
                }
            }
        }
        /// <summary>
        /// File calls have no operation info, so this always throws.
        /// </summary>
        public OperationInfo GetInfo(FeedContext context) {
            throw new MelmeTro.MIRORELException("info_not_available", "Info is not available for file calls.");
        }
        void FunctionCall.Load(string path)
        {
            SetLocation(path);
        }

        void FunctionCall.Execute(FeedContext context, bool includeOutput)
        {
            Read(context, includeOutput);
        }
    }
    internal sealed partial class ScriptFeedParser : ConnectionHandler, CompiledScript {
        /// <summary>
        /// The print node that text goes into while printParent is still the current node.
        /// FireEndElement clears it so that later text starts a new node.
        /// </summary>
        private PrintRenderer currentPrint;
        private FeedNode printParent;
        public FeedNode documentNode;
        public ODataSessionInfo Document;
        /// <summary>
        /// Set by the constructors and checked by LoadScriptFile.
        /// </summary>
        private string scriptFile;
        private string scriptRoot;
        /// <summary>
        /// When true, ParseScript surrounds the script with a mirorel:script element.
        /// </summary>
        public bool WrapScript;
        /// <summary>
        /// Set when print-bound text or markup has been seen since the last element boundary. The
        /// next start or end element then flushes the buffered text in state.L.
        /// </summary>
        private bool hasPendingText;
        private string language;
        private FormatState state;
        public string GetScriptKey() {
            return state.m;
        }
        public void SetScriptKey(string key) {
            this.state.m = key;
        }
        /// <summary>
        /// When fileName is given, scriptFile becomes the resolved full path and scriptRoot the
        /// text ReadFileText returns for it. Otherwise both stay null.
        /// </summary>
        public ScriptFeedParser(string fileName) {
            this.state = new FormatState();
            this.documentNode = null;
            this.Document = null;
            this.scriptRoot = null;
            this.WrapScript = true;
            this.state.L = new TextBuilder();
            this.hasPendingText = false;
            this.state.Y = "";
            this.state.K = false;
            this.state.m = null;
            this.language = null;
            this.state.O = null;
            if (fileName != null) {
                this.scriptFile = StringUtil.ResolveFullPath(null, fileName);
                this.scriptRoot = StringUtil.ReadFileText(this.scriptFile);
            }
            this.printParent = null;
            this.currentPrint = null;
        }
        /// <summary>
        /// Takes scriptFile and scriptRoot as given, without resolving or reading anything.
        /// </summary>
        public ScriptFeedParser(string fileName, string root) {
            this.state = new FormatState();
            this.documentNode = null;
            this.Document = null;
            this.scriptRoot = null;
            this.WrapScript = true;
            this.state.L = new TextBuilder();
            this.hasPendingText = false;
            this.state.Y = "";
            this.state.K = false;
            this.state.m = null;
            this.language = null;
            this.state.O = null;
            this.scriptFile = fileName;
            this.scriptRoot = root;
            this.printParent = null;
            this.currentPrint = null;
        }
        public ODataSessionInfo GetDocument() {
            return this.Document;
        }
        /// <summary>
        /// scriptRoot is pushed onto CurrentUser only for the duration of vr and is popped in
        /// finally. Nothing runs when Document is null, meaning ParseScript has not succeeded.
        /// </summary>
        public void Execute(FeedContext context) {
            try {
                if (this.scriptRoot != null) {
                    context.CurrentUser.Push(this.scriptRoot);
                }
                if (this.Document != null) {
                    this.Document.vr(context);
                }
            } finally {
                if (this.scriptRoot != null) {
                    context.CurrentUser.Pop();
                }
            }
        }
        /// <summary>
        /// Only the three known builder types are supported. Any other builder reports mirorel:script
        /// as unsupported.
        /// </summary>
        public void GenerateOutput(CodeBuilder builder, string path) {
            if ((object)builder is DefaultCodeBuilder) {
                this.GenerateDefault((DefaultCodeBuilder)(object)builder, path);
            } else if ((object)builder is AspxCodeBuilder) {
                this.GenerateAspx((AspxCodeBuilder)(object)builder, path);
            } else if ((object)builder is JspCodeBuilder) {
                this.GenerateJsp((JspCodeBuilder)(object)builder, path);
            } else {
                builder.ThrowUnsupported("mirorel:script");
            }
        }
        /// <summary>
        /// The emitted text is a class named from path whose body comes from Document's Y, U, Q and
        /// D writers. The Indent and Outdent calls must stay paired so the closing brace lines up.
        /// </summary>
        private void GenerateDefault(DefaultCodeBuilder builder, string path) {
            builder.Write("/*#");
            builder.Write("using MelmeTro.core").EndStatement();
            builder.Write("using System.Reflection").EndStatement();
            builder.Write("#*/").NewLine();
            // The package name is built from path by BuildNamespace with true. The attribute line
            // below uses the false variant plus the class name.
            builder.WriteFormat("package {0}", new string[] { CodeBuilder.BuildNamespace(path, true) }).EndStatement().NewLine();
            builder.Write("import core.*").EndStatement();
            builder.Write("import melmetro.*").EndStatement();
            builder.Write("import melmetro.oputils.common.*").EndStatement();
            builder.Write("import java.io.*").EndStatement();
            builder.NewLine();
            string className = CodeBuilder.GetClassName(path);
            string[] parts = new string[] {
                "/*#[Obfuscation(Feature = \"rename /type:",
                CodeBuilder.BuildNamespace(path, false),
                ".",
                className,
                "\", Exclude = true)]#*/"
            };
            builder.Write(CommandBase.JoinParts(parts, 552, 'ș')).NewLine();
            builder.WriteFormat("public class {0} extends MIRORELRootKeyWord implements MIRORELLocalExecutable ", new string[] { className }).Write("{").NewLine().NewLine().Indent();
            this.Document.Y(builder, className);
            this.Document.U(builder, false);
            this.Document.Q(builder, false);
            this.Document.D(builder, false);
            builder.Write("public MIRORELRootKeyWord getRootKeyWord() { return this; } ").NewLine().NewLine();
            builder.Write("public void execMIROREL(MIRORELIntContext ");
            // WriteContext supplies the context variable name in both the parameter list and the
            // Exec call, so the two names always agree.
            builder.WriteContext().Write(") throws MIRORELException { Exec(this, ");
            builder.WriteContext().Write("); }").NewLine();
            builder.Outdent().Write("}").NewLine();
        }
        /// <summary>
        /// A path with no directory part makes this emit nothing at all.
        /// </summary>
        private void GenerateAspx(AspxCodeBuilder builder, string path) {
            string fullPath = new Asn1Codec.FileItem(path).GetDirectoryName();
            if (StringUtil.IsNullOrEmpty(fullPath)) {
                return;
            }
            // Each section defaults to on. The header opens the "<%" block and a try block that
            // only the footer closes, so enabling one without the other leaves unbalanced output.
            if (builder.GetBoolAttribute("header", true)) {
                builder.Write("<%@ Page Language=\"C#\" %>").NewLine();
                builder.Write("<%@ import Namespace=\"EvdeFen\" %>").NewLine();
                builder.NewLine();
                builder.Write("<%").NewLine().Indent();
                builder.Write("MIRORELContext ").Write(builder.GetContextName()).Write(" = null").EndStatement();
                builder.Write("try {").NewLine().Indent();
                // The rtk attribute, or the empty string when it is absent, goes into the context
                // constructor call.
                builder.Write(builder.GetContextName()).Write(Pbkdf2.JoinStrings<string, string, string>(" = new MIRORELContext(\"", builder.GetAttributeOrDefault("rtk", ""), "\")", '͔', '͜')).EndStatement();
            }
            if (builder.GetBoolAttribute("info", true)) {
                this.Document.j(builder, fullPath);
            }
            if (builder.GetBoolAttribute("body", true)) {
                this.Document.O(builder, false);
            }
            if (builder.GetBoolAttribute("footer", true)) {
                builder.Outdent().Write("} catch (Exception ex) {").NewLine().Indent();
                // In the emitted page, an exception is sent to the context when one was created;
                // otherwise it is rethrown.
                builder.Write("if (").Write(builder.GetContextName()).Write(" != null) ").Write(builder.GetContextName()).Write(".Notify(ex)").EndStatement();
                builder.Write("else throw").EndStatement();
                builder.Outdent().Write("}").NewLine();
                builder.Outdent().Write("%>").NewLine();
            }
        }
        /// <summary>
        /// Same section layout as GenerateAspx, but with JSP directives, a context built from
        /// application, request and response, and Document's a and H writers.
        /// </summary>
        private void GenerateJsp(JspCodeBuilder builder, string path) {
            string fullPath = new Asn1Codec.FileItem(path).GetDirectoryName();
            if (StringUtil.IsNullOrEmpty(fullPath)) {
                return;
            }
            if (builder.GetBoolAttribute("header", true)) {
                // Unlike the ASPX header, these directives are written without NewLine, so they
                // share one output line.
                builder.Write("<%@ page contentType=\"text/html;charset=UTF-8\" language=\"java\" %>");
                builder.Write("<%@ page import=\"evdefen.*\" %>");
                builder.Write("<%").NewLine().Indent();
                builder.Write("MIRORELContext ").Write(builder.GetContextName()).Write(" = null").EndStatement();
                builder.Write("try {").NewLine().Indent();
                builder.Write(builder.GetContextName()).Write(Pbkdf2.JoinStrings<string, string, string>(" = new MIRORELContext(application, request, response, \"", builder.GetAttributeOrDefault("rtk", ""), "\")", 'ɮ', 'ɦ')).EndStatement();
            }
            if (builder.GetBoolAttribute("info", true)) {
                this.Document.a(builder, fullPath);
            }
            if (builder.GetBoolAttribute("body", true)) {
                this.Document.H(builder, false);
            }
            if (builder.GetBoolAttribute("footer", true)) {
                builder.Outdent().Write("} catch (Throwable ex) {").NewLine().Indent();
                builder.Write("if (").Write(builder.GetContextName()).Write(" != null) ").Write(builder.GetContextName()).Write(".notify(ex)").EndStatement();
                builder.Write("else throw ex").EndStatement();
                builder.Outdent().Write("}").NewLine();
                builder.Outdent().Write("%>");
            }
        }
        /// <summary>
        /// A script key in state.m selects the file encoding. Without one, the engine's
        /// usePlatformEncodedScripts setting decides how the file is read.
        /// </summary>
        private void ParseFile(string path) {
            string script;
            if (StringUtil.IsNullOrEmpty(this.state.m)) {
                script = StringUtil.ReadScriptText((MelmeTro.MIRORELContext)null, path, MelmeTro.MIRORELEngine.usePlatformEncodedScripts);
            } else {
                script = StringUtil.ReadFileWithEncoding((MelmeTro.MIRORELContext)null, path, this.state.m);
            }
            // The script is parsed with the current scriptRoot and no prefix or suffix.
            this.ParseScript(this.scriptRoot, path, script, null, null);
        }
        /// <summary>
        /// Prints the buffered text up to, but not including, its last newline, and drops a
        /// carriage return just before that newline. For example, "  \r\n  " prints "  ". A buffer
        /// with no newline is printed whole.
        /// </summary>
        private void FlushText() {
            int index = this.state.L.LastIndexOf("\n");
            string text;
            if (index != -1) {
                if (index > 0 && this.state.L[index - 1] == '\r') {
                    index--;
                }
                text = ByteConverter.SubstringRange(this.state.L, 0, index);
            } else {
                text = MelmeTro.FeedOps.MIRORELItemSorter.ConvertToString<object>(this.state.L, 694, 681);
            }
            this.AddPrintText(text);
        }
        /// <summary>
        /// Text is added as a mirorel:print child of the parser's current node. Consecutive text
        /// under the same node is appended to one print node instead of creating several.
        /// </summary>
        private void AddPrintText(string text) {
            try {
                FeedNode parent = this.state.p.documentRoot;
                // With no current node the text is dropped.
                if (parent == null) {
                    return;
                }
                if (this.printParent == parent && this.currentPrint != null) {
                    this.currentPrint.Append(text);
                    return;
                }
                FeedNode print = new FeedNode(parent, "http://www.melmetro.com/ns?BeldeVio/v2/", "mirorel:print", "mirorel", "print", new ObjectList(), new ObjectList(), -1, -1, this.state.p, this.state.p.lineNumber);
                print.nameIndex.AppendString(text);
                // CreateStatement on the new node is expected to leave a PrintRenderer in its tag,
                // which the cast below relies on.
                StatementParser.CreateStatement(print);
                parent.AppendChild(print);
                this.printParent = parent;
                this.currentPrint = (PrintRenderer)print.tag;
            } catch (MelmeTro.MIRORELException ex) {
                string[] parts = new string[] {
                    this.state.Q,
                    "Code: ",
                    LibraryResolver.ImportEntry.GetErrorText<MelmeTro.MIRORELException>(ex, '\u0378', 779),
                    "\nMessage: ",
                    CodecException.GetMessage(ex),
                    "\n"
                };
                this.state.Q = CommandBase.JoinParts(parts, 1019, 'ϊ');
            }
        }
        /// <summary>
        /// Text is printed at once and the buffer cleared, so state.L only keeps whitespace that
        /// arrives between character events.
        /// </summary>
        public void FireCharacters(string text) {
            if (text != null && AtomFeedWriter3.GetStringLength<string>(text, 'ɘ', 548) != 0) {
                this.state.L.AppendString(text);
                this.AddPrintText(MelmeTro.FeedOps.MIRORELItemSorter.ConvertToString<object>(this.state.L, 262, 281));
                this.hasPendingText = true;
                this.state.L.SetLength(0);
            }
        }
        /// <summary>
        /// Comments produce no output.
        /// </summary>
        public void FireComment(string text) {
        }
        /// <summary>
        /// Closing an element flushes pending text, then builds the element's statement with
        /// CreateStatement. Failures are collected in state.Q.
        /// </summary>
        public void FireEndElement(string namespaceUri, string localName, string qualifiedName, bool isEmpty) {
            if (this.hasPendingText) {
                this.FlushText();
            }
            this.state.L.SetLength(0);
            this.hasPendingText = false;
            FeedNode node = this.state.p.documentRoot;
            try {
                StatementParser.CreateStatement(node);
                // Clearing currentPrint makes the next text start a fresh print node, even under
                // the same parent.
                if (this.currentPrint != null) {
                    this.currentPrint = null;
                }
            } catch (MelmeTro.MIRORELException ex) {
                string[] parts = new string[] {
                    this.state.Q,
                    LibraryResolver.ImportEntry.GetErrorText<MelmeTro.MIRORELException>(ex, '̎', 893),
                    " -- ",
                    LibraryResolver.ImportEntry.GetErrorText<MelmeTro.MIRORELException>(ex, 'ʛ', 751),
                    " -- ",
                    CodecException.GetMessage(ex),
                    "\n"
                };
                this.state.Q = CommandBase.JoinParts(parts, 651, 'ʺ');
            }
        }
        public void FireEndPrefixMapping(string prefix) {
        }
        public void FireError(int code, string message) {
        }
        public void FireEvalEntity(string entity, string[] value) {
        }
        /// <summary>
        /// Whitespace is buffered without being marked pending. It is printed only if later text,
        /// meta or a processing instruction sets hasPendingText before an element boundary.
        /// </summary>
        public void FireIgnorableWhitespace(string text) {
            this.state.L.AppendString(text);
        }
        /// <summary>
        /// A declaration is printed again as "&lt;!text&gt;" in its own print node. It does not
        /// join or replace currentPrint.
        /// </summary>
        public void FireMeta(string text) {
            if (text == null || AtomFeedWriter3.GetStringLength<string>(text, 'ͨ', 788) == 0) {
                return;
            }
            FeedNode parent = this.state.p.documentRoot;
            if (parent == null) {
                return;
            }
            try {
                FeedNode print = new FeedNode(parent, "http://www.melmetro.com/ns?BeldeVio/v2/", "mirorel:print", "mirorel", "print", new ObjectList(), new ObjectList(), -1, -1, this.state.p, this.state.p.lineNumber);
                print.nameIndex.AppendString(Pbkdf2.JoinStrings<string, string, string>("<!", text, ">", 'ή', 'Φ'));
                StatementParser.CreateStatement(print);
                parent.AppendChild(print);
            } catch (MelmeTro.MIRORELException ex) {
                string[] parts = new string[] {
                    this.state.Q,
                    "Code: ",
                    LibraryResolver.ImportEntry.GetErrorText<MelmeTro.MIRORELException>(ex, 'ȅ', 630),
                    "\nMessage: ",
                    CodecException.GetMessage(ex),
                    "\n"
                };
                this.state.Q = CommandBase.JoinParts(parts, 512, 'ȱ');
            }
            // Marks buffered whitespace as pending, so it is flushed at the next element boundary.
            this.hasPendingText = true;
        }
        /// <summary>
        /// A processing instruction is printed again as "&lt;?text?&gt;" in its own print node, in
        /// the same way as FireMeta.
        /// </summary>
        public void FirePI(string text) {
            if (text == null || AtomFeedWriter3.GetStringLength<string>(text, 'ϕ', 937) == 0) {
                return;
            }
            FeedNode parent = this.state.p.documentRoot;
            if (parent == null) {
                return;
            }
            try {
                FeedNode print = new FeedNode(parent, "http://www.melmetro.com/ns?BeldeVio/v2/", "mirorel:print", "mirorel", "print", new ObjectList(), new ObjectList(), -1, -1, this.state.p, this.state.p.lineNumber);
                print.nameIndex.AppendString(Pbkdf2.JoinStrings<string, string, string>("<?", text, "?>", '̚', '̒'));
                StatementParser.CreateStatement(print);
                parent.AppendChild(print);
            } catch (MelmeTro.MIRORELException ex) {
                string[] parts = new string[] {
                    this.state.Q,
                    "Code: ",
                    LibraryResolver.ImportEntry.GetErrorText<MelmeTro.MIRORELException>(ex, 'Ώ', 1020),
                    "\nMessage: ",
                    CodecException.GetMessage(ex),
                    "\n"
                };
                this.state.Q = CommandBase.JoinParts(parts, 510, 'Ǐ');
            }
            this.hasPendingText = true;
        }
        public void FireSpecialSection(string name, string text) {
        }
        /// <summary>
        /// Only flushes pending text and resets the buffer. Element nodes are built at the end
        /// element.
        /// </summary>
        public void FireStartElement(string namespaceUri, string localName, string qualifiedName, bool isEmpty) {
            if (this.hasPendingText) {
                this.FlushText();
            }
            this.state.L.SetLength(0);
            this.hasPendingText = false;
        }
        public void FireStartPrefixMapping(string prefix, string uri) {
        }
        /// <summary>
        /// Moves the parser's position to "/" before reading the node, so the position is changed
        /// as a side effect.
        /// </summary>
        public FeedNode GetRootElement() {
            this.state.p.SetXPath("/");
            return this.state.p.documentRoot;
        }
        /// <summary>
        /// Needs a non-empty scriptFile. An access check that fails or throws an IOException is
        /// reported as a mirorel:parse "does not exist" error.
        /// </summary>
        public void LoadScriptFile() {
            if (this.scriptFile == null || ObjectStack.AreStringsEqual<string, string>(this.scriptFile, "", 174, 208)) {
                throw new MelmeTro.MIRORELException("mirorel:parse", "The script filename should be specified.");
            }
            FileServiceRouter fileService = new FileServiceRouter(null);
            try {
                if (!fileService.CanAccess(this.scriptFile, "")) {
                    throw new System.IO.IOException();
                }
            } catch (System.IO.IOException) {
                throw new MelmeTro.MIRORELException("mirorel:parse", Pbkdf2.JoinStrings<string, string, string>("The file '", this.scriptFile, "' does not exist.", '³', '»'));
            }
            this.ParseFile(this.scriptFile);
        }
        /// <summary>
        /// All input is written into a new SgmlParser in this order: wrapper start, prefix, script,
        /// suffix, wrapper end. The callbacks above then build the tree, and Document is taken from
        /// the root node's tag.
        /// </summary>
        public void ParseScript(string root, string source, string script, string prefix, string suffix) {
            try {
                this.scriptRoot = root;
                // A fresh parser per call means the tree and its position do not carry over from
                // an earlier parse.
                this.state.p = new SgmlParser(this, this);
                // Whitespace handling follows the SetKeepWhitespace setting, so that setting must
                // be made before parsing.
                this.state.p.SetCapturing(this.state.K);
                this.state.p.SetStandalone(true);
                // A null source label becomes the empty string.
                if (source == null) {
                    source = "";
                }
                this.state.p.sourceLabel = source;
                this.state.p.lastText = root;
                this.state.p.SetSchemaNamespace("mirorel:");
                // The error text is reset here, so only errors from this parse are reported.
                this.state.Q = "";
                this.state.Y = script;
                // The wrapper element gives the script a single root and declares the mirorel prefix
                // under both cases, so scripts can use these prefixes without declaring them.
                if (this.WrapScript) {
                    this.state.p.WriteTextChars("<mirorel:script xmlns:mirorel=\"http://www.melmetro.com/ns?BeldeVio/v2/\" xmlns:MIROREL=\"http://www.melmetro.com/ns?BeldeVio/v2/\">");
                }
                if (prefix != null) {
                    this.state.p.WriteTextChars(prefix);
                }
                // Records the parser's line and character count just before the script body, after
                // any wrapper and prefix.
                this.state.p.linePosition = this.state.p.lineNumber - 1;
                this.state.p.columnOffset = this.state.p.charCount;
                this.state.p.WriteTextChars(script);
                if (suffix != null) {
                    this.state.p.WriteTextChars(suffix);
                }
                if (this.WrapScript) {
                    this.state.p.WriteTextChars("</mirorel:script>");
                }
                // Any error collected by the callbacks fails the parse, with all collected
                // messages joined.
                if (!ObjectStack.AreStringsEqual<string, string>(this.state.Q, "", 762, 644)) {
                    throw new MelmeTro.MIRORELException("mirorel:parse", MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>("\n", this.state.Q, 256, 379));
                }
                this.SelectDocument();
                if (this.Document == null) {
                    throw new MelmeTro.MIRORELException("mirorel:parse", "The MIRORELScript being parsed is not a well structured XML document.");
                }
            } catch (System.Exception ex) {
                // Every failure, including the mirorel:parse errors thrown above, is rethrown as
                // mirorel:parse with the collected error text and the message of the caught
                // exception.
                throw new MelmeTro.MIRORELException("mirorel:parse", "\n" + this.state.Q + "\n " + CodecException.GetMessage(ex));
            }
        }
        /// <summary>
        /// Moves the parser to the root and takes the root node and its tag as documentNode and
        /// Document. Document is null when the tag is not an ODataSessionInfo.
        /// </summary>
        private void SelectDocument() {
            this.state.p.SetXPath("/");
            this.documentNode = this.state.p.documentRoot;
            this.Document = (ODataSessionInfo)this.documentNode.tag;
        }
        public string GetLanguage() {
            return this.language;
        }
        public string GetPackage() {
            return state.O;
        }
        public void SetKeepWhitespace(bool value) {
            this.state.K = value;
        }
    
        /// <summary>
        /// The parse state: the file's encoding (m), the text gathered for print (L), the script
        /// text (Y), whether whitespace is kept (K), the package (O), the joined name parts (Q) and
        /// the parser (p).
        /// </summary>
        internal sealed class FormatState {
            internal string m;
            internal TextBuilder L;
            internal string Y;
            internal bool K;
            internal string O;
            /// <summary>
            /// Accumulates the error text from the parser callbacks. ParseScript clears it at the
            /// start and checks it at the end.
            /// </summary>
            internal string Q;
            internal SgmlParser p;
        }
    }
}
