/*
 * Builds a MIME mail message from plain text, HTML, embedded images, linked resources and
 * attachments, then hands it to the inherited send machinery. HTML arrives as a string, a stream
 * or a file. LoadHtml either copies it unchanged or feeds it to an XmlParser that calls back into
 * the IPathSink methods here. Those methods rebuild the HTML, derive a plain-text version, and
 * swap local image and stylesheet references for cid: links registered in two resource lists. Send
 * runs PerformAction, which marks the instance busy under SyncRoot, calls IsSslEnabled to lay out
 * the multipart body into a temp file or memory buffer, runs the transfer and cleans up. Status
 * and progress events go to an optional ITimeSink taken from the owner or the callbacks.
 */
using System;
using System.Collections;
using System.IO;

namespace Asn1Codec
{
    /// <summary>
    /// Serves as both the mailer session and the parser's sink: the parser stored in
    /// state.QueryOptions is created with this instance as its first argument, so its events land
    /// in the Write* methods below.
    /// </summary>
    internal class MimeMessageBuilder : SmtpMailer, IPathSink
    {
        /// <summary>
        /// Chooses where IsSslEnabled writes the encoded body. When true, the default, it goes to a
        /// file named by lastResponse. When false, it goes to an in-memory StreamBuffer whose bytes
        /// are appended to the message text.
        /// </summary>
        private bool useTempFile;
        /// <summary>
        /// Attachment records. Slots may be null until EnsureAttachment fills them, and
        /// IsSslEnabled places each record after the image parts.
        /// </summary>
        private EntryList attachments;
        /// <summary>
        /// Set only while a temp-file body is being built; PerformAction deletes the file and nulls
        /// this field in its finally block.
        /// </summary>
        protected internal FileNode TempFile;
        /// <summary>
        /// Plain-text body, either set directly or derived from the HTML by WriteText and
        /// WritePathTriple.
        /// </summary>
        private TextBuilder2 plainText;
        private TextBuilder2 htmlText;
        /// <summary>
        /// Header text taken from the writer after the body is laid out. GetBody appends it to the
        /// base body, and ResetState3 clears it.
        /// </summary>
        private string mimeHeaders;
        private string htmlFile;
        /// <summary>
        /// Last data buffer passed to OnDataWritten, returned by the TransferText property.
        /// </summary>
        private byte[] transferText;
        private StreamAdapter htmlStream;
        private ITimeSink timeSink;
        /// <summary>
        /// Holds many of the builder's settings. RowLimit is the running action code, 0 when idle.
        /// SourceFilter and TargetFilter are the image and linked-resource lists. CatalogName is
        /// the base directory, TableName the HTML string and SchemaName the BASE href.
        /// IncludeSystem routes HTML through the parser, IsCached marks text inside PRE, and
        /// QueryOptions is the parser itself.
        /// </summary>
        private MelmeTro.DbOps.ListViews.ListingState state;

        public MimeMessageBuilder(object owner, object syncRoot) : base(owner, syncRoot)
        {
            this.state = new MelmeTro.DbOps.ListViews.ListingState();
            this.state.RowLimit = 0;
            this.useTempFile = true;
            this.state.IsFiltered = false;
            this.state.IncludeSystem = false;
            this.state.IsCached = false;
            this.state.IsReadOnly = false;
            this.state.SchemaName = "";
            this.state.SourceFilter = new EntryList();
            this.state.TargetFilter = new EntryList();
            this.attachments = new EntryList();
            this.TempFile = null;
            this.plainText = null;
            this.htmlText = null;
            this.mimeHeaders = "";
            this.state.CatalogName = "";
            this.htmlFile = "";
            this.state.TableName = "";
            this.lastResponse = "";
            this.state.Timeout = 1;
            this.transferText = SessionBase.EmptyBytes;
            this.state.QueryText = "";
            this.htmlStream = null;
            this.state.QueryOptions = null;
            this.timeSink = null;
            // Owners that do not implement ITimeSink leave timeSink null, so each event forwarder
            // below does nothing until AssignCallbacks supplies one.
            if (owner is ITimeSink)
            {
                this.timeSink = (ITimeSink)owner;
            }
            // The fields set above are set again in InitializeFields, which also creates the text
            // builders and the parser.
            this.InitializeFields();
        }

        /// <summary>
        /// Returns the builder to its default settings. It gives it fresh resource and attachment
        /// lists, new text builders and a new parser; the parser starts with HTMLComments=true.
        /// </summary>
        private void InitializeFields()
        {
            this.state.RowLimit = 0;
            this.useTempFile = true;
            this.state.IsFiltered = false;
            this.state.IncludeSystem = false;
            this.state.IsCached = false;
            this.state.IsReadOnly = false;
            this.state.SchemaName = "";
            this.state.SourceFilter = new EntryList();
            this.state.TargetFilter = new EntryList();
            this.attachments = new EntryList();
            this.TempFile = null;
            this.plainText = null;
            this.htmlText = null;
            this.mimeHeaders = "";
            this.state.CatalogName = "";
            this.htmlFile = "";
            this.state.TableName = "";
            this.lastResponse = "";
            this.state.Timeout = 1;
            this.transferText = SessionBase.EmptyBytes;
            this.state.QueryText = "";
            this.htmlStream = null;
            this.state.QueryOptions = null;
            this.plainText = new TextBuilder2();
            this.htmlText = new TextBuilder2();
            // The parser is bound to this instance and SyncRoot, so its callbacks reach the
            // IPathSink methods of this builder.
            this.state.QueryOptions = new XmlParser(this, SyncRoot);
            this.state.QueryOptions.ReadProperty("HTMLComments=true");
        }

        /// <summary>
        /// Discards all content, attachments and settings by rerunning InitializeFields.
        /// </summary>
        public override void ResetState()
        {
            this.InitializeFields();
        }

        public override void ReleaseResources(bool disposing)
        {
            // The HTML parser holds nothing to release; the reference is dropped.
            this.state.QueryOptions = null;
            base.ReleaseResources(disposing);
        }

        /// <summary>
        /// A callbacks object that implements ITimeSink replaces the current event sink; the base
        /// class still receives the object either way.
        /// </summary>
        public override void AssignCallbacks(object callbacks)
        {
            if (callbacks is ITimeSink)
            {
                this.timeSink = (ITimeSink)callbacks;
            }
            base.AssignCallbacks(callbacks);
        }

        /// <summary>
        /// Starts a send through PerformAction with action code 1, which builds the message if
        /// needed and transfers it.
        /// </summary>
        public override void Send()
        {
            this.PerformAction(1);
        }

        /// <summary>
        /// Action code 0 only raises the interrupted signal in PerformAction.
        /// </summary>
        public void GetRecordFile()
        {
            this.PerformAction(0);
        }

        /// <summary>
        /// Returns the running action code: 0 when idle, 1 while a send is in progress.
        /// </summary>
        public int GetError()
        {
            return this.state.RowLimit;
        }

        /// <summary>
        /// Combines the base body with mimeHeaders, so the header text captured after layout is
        /// part of what GetBody yields.
        /// </summary>
        public override string GetBody()
        {
            return (string)(object)MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(base.GetBody(), this.mimeHeaders, 855, 'ͮ');
        }

        public string GetTimeout2()
        {
            return this.lastResponse;
        }

        /// <summary>
        /// Stores the temp file location in the inherited lastResponse field after passing it
        /// through BufferHelper.U. IsSslEnabled reads it back when useTempFile is set.
        /// </summary>
        public void SetTls12SupportedGroups(string value)
        {
            this.lastResponse = BufferHelper.U(value);
        }

        public string IsSecurityBypassed()
        {
            return this.state.QueryText;
        }

        /// <summary>
        /// Overrides the outer multipart content type; when it is empty, IsSslEnabled picks
        /// multipart/related or multipart/mixed.
        /// </summary>
        public void SetContentType(string value)
        {
            this.state.QueryText = value;
        }

        public bool ThrowPendingErrors()
        {
            return this.useTempFile;
        }

        public void SetUseTempFile(bool value)
        {
            this.useTempFile = value;
        }

        /// <summary>
        /// Virtual hook consulted by IsSslEnabled to choose between temp file and memory output;
        /// here it returns useTempFile.
        /// </summary>
        protected internal virtual bool GetPollInterval()
        {
            return this.useTempFile;
        }

        /// <summary>
        /// Lays out the whole message body. The part count is one body part plus one per image,
        /// attachment and linked resource. For 2 images, 1 attachment and no linked files it is 4:
        /// the body at 0, images at 1 and 2, the attachment at 3. On success state.IsReadOnly is
        /// set so PerformAction does not build again, and the output is closed in every case.
        /// </summary>
        protected internal void IsSslEnabled()
        {
            object output = null;
            try
            {
                if (this.GetPollInterval())
                {
                    // The temp file path comes from the TempFilePath property; failure to open the
                    // file becomes OpmlException 306.
                    this.TempFile = FileNode.FromDirectory(this.lastResponse);
                    try
                    {
                        output = (StreamAdapter)(Stream)new ByteTable((Stream)new FileOutputStream(this.TempFile));
                    }
                    catch (IOException)
                    {
                        throw new OpmlException(306, "Error creating temporary file.");
                    }
                }
                else
                {
                    // Without a temp file the body collects in memory and is appended to the
                    // message text at the end of this method.
                    output = new StreamBuffer();
                }
                MimeMultipartWriter alternative = null;
                MimeMultipartWriter writer = new MimeMultipartWriter(null, SyncRoot);
                int partCount = 1 + this.state.SourceFilter.GetCount() + this.attachments.GetCount() + this.state.TargetFilter.GetCount();
                // Only a lone plain-text body skips MIME layout. That needs no images, attachments
                // or linked files, and an empty HTML text.
                if (partCount == 1 && this.htmlText.Length == 0)
                {
                    this.SetMessageFile(this.plainText.ToText());
                    // Resets the body through GetBody so the current mimeHeaders are folded in.
                    this.SetBody(this.GetBody());
                }
                else
                {
                    ((SessionBase)writer).QueryProperty(MessageFormatter2.r<object, object, object>("MaxParts=", (object)partCount, (object)3, 'Ł', 'ň'));
                    // The parts list is cleared and refilled with one empty MimePart per counted
                    // part, so the index-based setters below always find a slot.
                    TableInfoCollection.ClearList<ArrayList>(writer.GetPartsList(), 138, 173);
                    for (int i = 0; i < partCount; i++)
                    {
                        EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(writer.GetPartsList(), new MimePart(), 91, 'M');
                    }
                    // With HTML present, both texts go into a nested multipart/alternative writer
                    // with two parts. The plain text sits at index 0 and the HTML at 1, and both
                    // get the MessageTextEncoding value through SetPartLength.
                    if (this.htmlText.Length > 0)
                    {
                        alternative = new MimeMultipartWriter(null, SyncRoot);
                        EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(alternative.GetPartsList(), new MimePart(), 47, '9');
                        EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(alternative.GetPartsList(), new MimePart(), 17, '\u0007');
                        alternative.SetTimeout(((SessionBase)this).GetTimeout2());
                        alternative.SetCurrentContentId("multipart/alternative");
                        alternative.SetPartBytesAt(0, Settings.h(this.plainText.ToText()));
                        alternative.SetPartHeaderName(0, "text/plain");
                        alternative.SetPartLength(0, this.state.Timeout);
                        alternative.SetPartBytesAt(1, Settings.h(this.htmlText.ToText()));
                        alternative.SetPartLength(1, this.state.Timeout);
                        alternative.SetPartHeaderName(1, "text/html");
                        string charset = Settings.S();
                        // A charset parameter is added to both text parts only when Settings.S()
                        // returns a non-empty value.
                        if (ValueHelper.MeasureStringLength<string>(charset, 245, 224) > 0)
                        {
                            alternative.SetPartContentType(0, MessageFormatter.y<string, string, string>("charset=\"", charset, "\"", 'ű', 349));
                            alternative.SetPartContentType(1, MessageFormatter.y<string, string, string>("charset=\"", charset, "\"", 'Ȅ', 552));
                        }
                        // With other parts present, the alternative block is exported and embedded
                        // as part 0 of the outer writer. On its own it is written straight to the
                        // output and forms the whole body.
                        if (partCount > 1)
                        {
                            alternative.ExportToBuffer();
                            writer.SetPartBytesAt(0, alternative.GetCurrentPartBytes());
                            writer.SetPartLength(0, 4);
                            writer.SetPartDisposition(0, alternative.GetCurrentPartValue());
                        }
                        else
                        {
                            alternative.WriteToStream((StreamAdapter)output);
                            // The alternative writer's part value becomes the message headers, and
                            // the message text is reduced to the MIME preamble.
                            this.mimeHeaders = alternative.GetCurrentPartValue();
                            this.SetMessageFile("\r\nThis is a message encoded in MIME format.\r\n\r\n");
                            if (this.GetPollInterval())
                            {
                                ((FileTransferClient)this).SetTls12SignatureAlgorithms(this.TempFile.GetRawPath());
                            }
                        }
                    }
                    else
                    {
                        // Without HTML, the plain text becomes part 0 of the outer writer. Its
                        // part length setting is 0 when a charset is added and 1 otherwise.
                        if (partCount > 1)
                        {
                            if (ValueHelper.MeasureStringLength<string>(Settings.S(), 155, 142) != 0)
                            {
                                writer.SetPartLength(0, 0);
                                writer.SetPartContentType(0, MessageFormatter.y<string, string, string>("charset=\"", Settings.S(), "\"", '\u0016', 58));
                            }
                            else
                            {
                                writer.SetPartLength(0, 1);
                            }
                            writer.SetPartHeaderName(0, "text/plain");
                            writer.SetPartBytesAt(0, this.plainText == null ? SessionBase.EmptyBytes : Settings.h(this.plainText.ToText()));
                        }
                        else
                        {
                            this.SetMessageFile(this.plainText.ToText());
                        }
                    }
                    // The outer content type is the OuterMimeContentType value when set. Otherwise
                    // it is multipart/related when images are embedded, else multipart/mixed.
                    if (partCount > 1)
                    {
                        if (ValueHelper.MeasureStringLength<string>(this.state.QueryText, 247, 226) > 0)
                        {
                            writer.SetCurrentContentId(this.state.QueryText);
                        }
                        else if (this.state.SourceFilter.GetCount() > 0)
                        {
                            writer.SetCurrentContentId("multipart/related");
                        }
                        else
                        {
                            writer.SetCurrentContentId("multipart/mixed");
                        }
                        // Part 0 is the text body, so resources start at index 1. partIndex
                        // advances once per image, attachment and linked file, in that order.
                        int partIndex = 1;
                        for (int i = 0; i < this.state.SourceFilter.GetCount(); i++)
                        {
                            string imagePath = this.GetImage(i).ReadText();
                            imagePath = this.ResolvePath(imagePath);
                            byte[] imageData = this.GetImage(i).GetBuffer();
                            // An image holding in-memory bytes is sent from those bytes as
                            // image/bmp. Otherwise its resolved path must name an existing file,
                            // or EnsureFileExists throws OpmlException 303.
                            if (imageData != null && imageData.Length > 0)
                            {
                                writer.SetPartBytesAt(partIndex, ((EncodedBuffer)this.state.SourceFilter.GetItem(i)).GetBuffer());
                                writer.SetPartHeaderName(partIndex, "image/bmp");
                            }
                            else
                            {
                                this.EnsureFileExists(imagePath);
                                writer.SetPartFileName(partIndex, imagePath);
                            }
                            // The content id stored with the image is passed with the literals "<"
                            // and ">" as the part's header value, pairing it with the cid:
                            // reference written into the HTML; "inline" is passed through
                            // SetPartCharset.
                            string contentId = this.GetImage(i).ContributorUri();
                            writer.SetPartHeaderValue(partIndex, MessageFormatter.y<string, string, string>("<", contentId, ">", '$', 8));
                            writer.SetPartCharset(partIndex, "inline");
                            partIndex++;
                        }
                        // Attachment records themselves are inserted into the outer parts list at
                        // partIndex.
                        for (int i = 0; i < this.GetSyncRoot(); i++)
                        {
                            EntryList parts = writer.GetPartsList();
                            AttachmentRecord attachment = (AttachmentRecord)this.attachments.PeekItem(i);
                            // When KeepSeparate (the OverrideFilename property) is on, each
                            // record's file name is first set from its name.
                            if (this.state.IsFiltered)
                            {
                                attachment.SetFileName(attachment.GetName());
                            }
                            parts.InsertAtIndex(attachment, partIndex);
                            partIndex++;
                        }
                        // Each linked resource is registered again by its own index, which returns
                        // its existing content id. Its resolved path must then exist before it is
                        // attached.
                        for (int i = 0; i < this.state.TargetFilter.GetCount(); i++)
                        {
                            string linkedPath = this.GetLinkedName(i);
                            string contentId = this.AddLinkedResource(i, linkedPath);
                            linkedPath = this.ResolvePath(linkedPath);
                            this.EnsureFileExists(linkedPath);
                            writer.SetPartFileName(partIndex, linkedPath);
                            writer.SetPartHeaderValue(partIndex, MessageFormatter.y<string, string, string>("<", contentId, ">", '\t', 37));
                            writer.SetPartLength(partIndex, 2);
                            // The extension is the text from the dot located by StringIndexer.N.
                            // ".css" gets text/css with part length 1; anything else keeps the
                            // content type stored for the resource, with length 2.
                            string extension = "";
                            if (IndexFinder.o<string, string>(linkedPath, ".", 593, 'ɷ') >= 0)
                            {
                                extension = BufferHelper.Substring2(linkedPath, StringIndexer.N<string, string>(linkedPath, ".", 828, 844));
                            }
                            if (MelmeTro.unauth_rst.StringsEqual<string, string>(extension, ".css", 103, 26))
                            {
                                writer.SetPartLength(partIndex, 1);
                                writer.SetPartHeaderName(partIndex, "text/css");
                            }
                            else
                            {
                                writer.SetPartLength(partIndex, 2);
                                writer.SetPartHeaderName(partIndex, this.GetLinkedContentType(i));
                            }
                            partIndex++;
                        }
                        // The outer writer streams the layout to the output, its part value
                        // becomes mimeHeaders, and the message text becomes the MIME preamble.
                        writer.WriteToStream((StreamAdapter)output);
                        this.mimeHeaders = writer.GetCurrentPartValue();
                        this.SetMessageFile("\r\nThis is a message encoded in MIME format.\r\n\r\n");
                        // In temp-file mode the file's raw path is passed to
                        // SetTls12SignatureAlgorithms.
                        if (this.GetPollInterval())
                        {
                            ((FileTransferClient)this).SetTls12SignatureAlgorithms(this.TempFile.GetRawPath());
                        }
                    }
                }
                // In memory mode the buffered bytes, turned into text by BufferHelper.Us, are
                // appended after the preamble or plain text set above.
                if (!this.GetPollInterval())
                {
                    this.SetMessageFile(string.Concat(this.GetMessageText(), BufferHelper.Us(((StreamBuffer)output).ToBytes())));
                }
                // Marks the body as built; PerformAction clears this flag in its finally block.
                this.state.IsReadOnly = true;
            }
            finally
            {
                // Close failures are ignored so they cannot replace an exception thrown during
                // layout.
                if (output != null)
                {
                    try
                    {
                        ((StreamAdapter)output).Close();
                    }
                    catch (IOException)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Runs an action. For code 1 it claims the session under SyncRoot and builds the body
        /// unless IsReadOnly says it is already built, then runs action 3. Cleanup always clears
        /// IsReadOnly and deletes any temp file. Under the lock it then resets the action code to 0
        /// before pending errors are thrown.
        /// </summary>
        private void PerformAction(int action)
        {
            if (action == 0)
            {
                this.RaiseInterrupted();
            }
            else if (action == 1)
            {
                object syncRoot;
                ItemForwarder.EnterLock<object>(syncRoot = SyncRoot, 'Ȕ', 636);
                try
                {
                    // A nonzero RowLimit means another action holds the builder. Testing and
                    // setting it inside the same lock keeps two sends from starting together.
                    if (this.state.RowLimit != 0)
                    {
                        throw new OpmlException(166, "Busy performing current action.");
                    }
                    this.ClaimSession();
                    this.state.RowLimit = action;
                }
                finally
                {
                    MelmeTro.ApiOps.Delete.ExitMonitor<object>(syncRoot, 235, 227);
                }
                try
                {
                    // A body already built by a direct IsSslEnabled call is reused rather than
                    // laid out again.
                    if (!this.state.IsReadOnly)
                    {
                        this.IsSslEnabled();
                    }
                    this.RunAction(3);
                }
                finally
                {
                    this.state.IsReadOnly = false;
                    if (this.TempFile != null)
                    {
                        try
                        {
                            // A failed delete is reported through ReportError rather than thrown.
                            // The field is cleared either way, so the next send starts without a
                            // temp file.
                            this.TempFile.TryRemove();
                        }
                        catch (Exception)
                        {
                            this.ReportError(new OpmlException(SessionBase.RecordWriteErrorCode, MessageFormatter.y<string, string, string>("Could not delete temporary file \"", this.TempFile.GetFileName(), "\".", 'ΐ', 956)));
                        }
                        this.TempFile = null;
                    }
                    ItemForwarder.EnterLock<object>(syncRoot = SyncRoot, '®', 198);
                    try
                    {
                        // Idle state is restored before pending errors are thrown, so an exception
                        // here still leaves the builder ready for another send.
                        this.state.RowLimit = 0;
                        this.FinishConnectCleanup();
                        ((SessionBase)this).ThrowPendingErrors();
                    }
                    finally
                    {
                        System.Threading.Monitor.Exit(syncRoot);
                    }
                }
            }
        }

        /// <summary>
        /// Empties the attachment list and runs the base reset, then clears mimeHeaders so GetBody
        /// no longer appends old headers.
        /// </summary>
        protected internal override void ResetState3()
        {
            if (this.attachments != null)
            {
                TableInfoCollection.ClearList<ArrayList>(this.attachments, 134, 161);
            }
            base.ResetState3();
            this.mimeHeaders = "";
        }

        /// <summary>
        /// Reads or writes one named property. For each name handled here, when config.i() is true
        /// the current value is returned as a string. Otherwise the setter runs with the value from
        /// config and "" is returned. Names not matched fall through to the base class.
        /// </summary>
        protected internal override string ApplyConfigProperty(IConfigReader config)
        {
            int index;
            if (config.r("CurrentDirectory"))
            {
                if (config.i())
                {
                    return this.GetBaseDirectory();
                }
                this.QueueRecipient(config.K());
            }
            else if (config.r("TempFilePath"))
            {
                if (config.i())
                {
                    return this.GetTimeout2();
                }
                this.SetTls12SupportedGroups(config.K());
            }
            else if (config.r("OuterMimeContentType"))
            {
                if (config.i())
                {
                    return this.IsSecurityBypassed();
                }
                this.SetContentType(config.K());
            }
            else if (config.r("OverrideFilename"))
            {
                if (config.i())
                {
                    return ColumnVisitor.ConcatToString<object, object>("", (object)this.IsAbsoluteTimeout(), 749, 673);
                }
                this.SetKeepSeparate(config.a());
            }
            else if (config.r("AttachmentType"))
            {
                // Indexed properties take the attachment index from config.Q() and reach the
                // record through PeekItem rather than GetAttachment.
                index = config.Q();
                if (config.i())
                {
                    return ((AttachmentRecord)this.attachments.PeekItem(index)).GetRoot();
                }
                ((AttachmentRecord)this.attachments.PeekItem(index)).SetMediaType(config.K());
            }
            else if (config.r("MessageTextEncoding"))
            {
                if (config.i())
                {
                    return ColumnVisitor.ConcatToString<object, object>("", (object)this.state.Timeout, 451, 399);
                }
                this.state.Timeout = config.c();
            }
            else
            {
                // MessageHeadersString and TransferText are answered only when config.i() is true.
                // Otherwise the name is tested against the later branches and ends at the base
                // class.
                if (config.r("MessageHeadersString") && config.i())
                {
                    return this.IsMasterThreadEnabled();
                }
                if (config.r("TransferText") && config.i())
                {
                    return BufferHelper.Uk(this.transferText);
                }
                // HTMLComments and its value are passed straight to the parser, whose answer is
                // returned.
                if (config.r("HTMLComments"))
                {
                    return this.state.QueryOptions.ReadProperty(config.GetText());
                }
                if (config.r("UseTempFile"))
                {
                    if (config.i())
                    {
                        return ColumnVisitor.ConcatToString<object, object>("", (object)this.ThrowPendingErrors(), 592, 540);
                    }
                    this.SetUseTempFile(config.a());
                }
                else if (config.r("AttachmentEncoding"))
                {
                    index = config.Q();
                    if (config.i())
                    {
                        return ColumnVisitor.ConcatToString<object, object>("", (object)((AttachmentRecord)this.attachments.PeekItem(index)).GetTransferEncodingIndex(), 303, 355);
                    }
                    ((AttachmentRecord)this.attachments.PeekItem(index)).SetTransferEncodingIndex(config.c());
                }
                else
                {
                    return base.ApplyConfigProperty(config);
                }
            }
            return "";
        }

        /// <summary>
        /// Replaces the HTML source with a stream and reloads at once. A non-empty HTML string in
        /// state.TableName still takes priority in LoadHtml.
        /// </summary>
        public void SetHtmlStream(StreamAdapter stream)
        {
            this.htmlStream = stream;
            this.LoadHtml();
        }

        /// <summary>
        /// Throws OpmlException 303 naming the path when the file is not accessible.
        /// </summary>
        private void EnsureFileExists(string path)
        {
            if (!new FileNode(path).IsAccessible())
            {
                throw new OpmlException(303, MessageFormatter.y<string, string, string>("File '", path, "' does not exist.", 'ö', 218));
            }
        }

        public EntryList SendSoml()
        {
            return this.attachments;
        }

        /// <summary>
        /// Returns the attachment at index, creating an empty record first if the slot is null.
        /// </summary>
        public AttachmentRecord GetAttachment(int index)
        {
            this.EnsureAttachment(index);
            return (AttachmentRecord)this.attachments.GetItem(index);
        }

        /// <summary>
        /// Valid indexes run from 0 to count-1; anything else throws OpmlException 202. A null slot
        /// is filled with a new AttachmentRecord.
        /// </summary>
        internal void EnsureAttachment(int index)
        {
            if (!(index >= 0 && index < this.attachments.GetCount()))
            {
                throw new OpmlException(202, "Invalid AttachmentIndex.");
            }
            if (this.attachments.GetItem(index) == null)
            {
                this.attachments.InsertAtIndex((object)new AttachmentRecord(), index);
            }
        }

        /// <summary>
        /// Returns the number of attachment slots; IsSslEnabled uses it as the bound of its
        /// attachment loop.
        /// </summary>
        public int GetSyncRoot()
        {
            return this.attachments.GetCount();
        }

        /// <summary>
        /// Negative counts are ignored.
        /// </summary>
        private void TruncateAttachments(int count)
        {
            if (count >= 0)
            {
                this.attachments.TruncateTo(count);
            }
        }

        public bool IsAbsoluteTimeout()
        {
            return this.state.IsFiltered;
        }

        public void SetKeepSeparate(bool value)
        {
            this.state.IsFiltered = value;
        }

        /// <summary>
        /// Adds an attachment. It asks for count+1 slots, then sets the title on the last index,
        /// where GetAttachment creates the record.
        /// </summary>
        public void SetRecordFile(string value)
        {
            this.TruncateAttachments(this.GetSyncRoot() + 1);
            this.GetAttachment(this.GetSyncRoot() - 1).SetTitle(value);
        }

        /// <summary>
        /// Empties both the image and linked-resource lists. LoadHtml calls it before reparsing so
        /// references from earlier HTML do not stay attached.
        /// </summary>
        private void ClearEmbedded()
        {
            TableInfoCollection.ClearList<ArrayList>(this.state.SourceFilter, 625, 598);
            this.state.TargetFilter.Clear();
        }

        /// <summary>
        /// Reloads the HTML. The texts, PRE mode, BASE href and parser are reset first, and the
        /// parser gets the current charset. The source is the HTML string in state.TableName when
        /// non-empty, else htmlStream; htmlFile is then read as well when set. Text moves in
        /// 4096-char blocks, to the parser when IncludeSystem is on, or else copied as-is into
        /// htmlText. An IOException becomes OpmlException 305, and ValidateEndState(false) ends the
        /// parse.
        /// </summary>
        private void LoadHtml()
        {
            this.ClearEmbedded();
            this.plainText.SetLength(0);
            this.htmlText.SetLength(0);
            this.state.IsCached = false;
            this.state.SchemaName = "";
            this.state.QueryOptions.ResetDocument();
            this.state.QueryOptions.SetCharset(this.GetCharset());
            char[] buffer = new char[4096];
            int count;
            try
            {
                // Skips this source when there is neither an HTML string nor a stream.
                if (!(ValueHelper.MeasureStringLength<string>(this.state.TableName, 517, 528) <= 0 && this.htmlStream == null))
                {
                    TextReader reader;
                    if (ValueHelper.MeasureStringLength<string>(this.state.TableName, 356, 369) > 0)
                    {
                        reader = new StringReader(this.state.TableName);
                    }
                    else
                    {
                        reader = SocketHelper.a(this.htmlStream, Settings.S());
                    }
                    while ((count = EvdeFen.Functions.RIGHT.ReadChars<TextReader>(reader, buffer, 0, buffer.Length, 182, 171)) > 0)
                    {
                        if (this.state.IncludeSystem)
                        {
                            this.state.QueryOptions.WriteChars(buffer, 0, count);
                        }
                        else
                        {
                            this.htmlText.AppendChars(buffer, 0, count);
                        }
                    }
                }
                if (ValueHelper.MeasureStringLength<string>(this.htmlFile, 479, 458) > 0)
                {
                    // The file stream is closed in every case and close errors are ignored.
                    StreamAdapter fileStream = null;
                    try
                    {
                        fileStream = (StreamAdapter)(Stream)new ChunkedStream((Stream)new FileStreamReader(this.htmlFile));
                        TextReader reader = SocketHelper.a(fileStream, Settings.S());
                        while ((count = EvdeFen.Functions.RIGHT.ReadChars<TextReader>(reader, buffer, 0, buffer.Length, 57, 36)) > 0)
                        {
                            if (this.state.IncludeSystem)
                            {
                                this.state.QueryOptions.WriteChars(buffer, 0, count);
                            }
                            else
                            {
                                this.htmlText.AppendChars(buffer, 0, count);
                            }
                        }
                    }
                    finally
                    {
                        try
                        {
                            if (fileStream != null)
                            {
                                fileStream.Close();
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            catch (IOException)
            {
                throw new OpmlException(305, "Cannot read file.");
            }
            this.state.QueryOptions.ValidateEndState(false);
        }

        /// <summary>
        /// Returns the image resource at index, creating an empty EncodedBuffer first if the slot
        /// is null.
        /// </summary>
        public EncodedBuffer GetImage(int index)
        {
            this.EnsureImage(index);
            return (EncodedBuffer)this.state.SourceFilter.GetItem(index);
        }

        internal void EnsureImage(int index)
        {
            if (!(index >= 0 && index < this.state.SourceFilter.GetCount()))
            {
                // Out-of-range image indexes throw OpmlException 202, the same code used for
                // attachments.
                throw new OpmlException(202, "Inavlid ImageIndex.");
            }
            if (this.state.SourceFilter.GetItem(index) == null)
            {
                this.state.SourceFilter.InsertAtIndex((object)new EncodedBuffer(), index);
            }
        }

        public EntryList GetImages()
        {
            return this.state.SourceFilter;
        }

        public string GetHtmlText()
        {
            return this.htmlText.ToText();
        }

        /// <summary>
        /// Sets the HTML as a string and reloads; this string wins over a stream in LoadHtml.
        /// </summary>
        public void SetThreadCulture(string html)
        {
            this.state.TableName = html;
            this.LoadHtml();
        }

        public string GetBaseDirectory()
        {
            return this.state.CatalogName;
        }

        /// <summary>
        /// An empty directory is stored as "." so relative resource paths resolve against the
        /// current directory.
        /// </summary>
        public void QueueRecipient(string directory)
        {
            if (MelmeTro.unauth_rst.StringsEqual<string, string>(directory, "", 626, 527))
            {
                directory = ".";
            }
            this.state.CatalogName = directory;
        }

        /// <summary>
        /// Paths that ResolveFlag accepts are kept unchanged; others are combined with the base
        /// directory through FileNode.
        /// </summary>
        private string ResolvePath(string path)
        {
            if (PrintTagHandler.ResolveFlag<string>(path, 639, 536))
            {
                return path;
            }
            return new FileNode(this.state.CatalogName, path).GetRawPath();
        }

        public string GetHtmlSource()
        {
            return this.htmlFile;
        }

        /// <summary>
        /// Stores the HTML file path and reloads. For a non-empty path it then sets the base
        /// directory to the prefix up to and including the separator found by IndexFinder.o. If
        /// that search returns -1, the prefix is empty and QueueRecipient stores ".".
        /// </summary>
        public void SetHtmlFile(string path)
        {
            this.htmlFile = BufferHelper.U(path);
            this.LoadHtml();
            if (ValueHelper.MeasureStringLength<string>(path, 96, 117) > 0)
            {
                this.QueueRecipient(BufferHelper.o(path, 0, IndexFinder.o<string, string>(path, FileNode.SeparatorText, 147, 'µ') + 1));
            }
        }

        /// <summary>
        /// Builds a content id by keeping characters that pass IsAlphanumericAt and replacing every
        /// other one with its decimal character code. For example "a.gif" becomes "a46gif" if '.'
        /// fails the test.
        /// </summary>
        private string ToContentId(string value)
        {
            TextBuilder2 builder = new TextBuilder2();
            for (int i = 0; i < ValueHelper.MeasureStringLength<string>(value, 390, 403); i++)
            {
                char ch = ColumnVisitor.ReadCharAt<string>(value, i, 'N', '!');
                if (NntpSession.IsAlphanumericAt(ch, 989, 1014))
                {
                    builder.Append(ch);
                }
                else
                {
                    builder.Append((object)(int)ch);
                }
            }
            return builder.ToText();
        }

        /// <summary>
        /// Linear search by title; returns -1 when no resource has that name.
        /// </summary>
        private int FindResourceIndex(string name, EntryList resources)
        {
            for (int i = 0; i < resources.GetCount(); i++)
            {
                if (MelmeTro.unauth_rst.StringsEqual<string, string>(((ResourceInfo)resources.GetItem(i)).GetTitle(), name, 336, 301))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Finds or registers a resource and returns its content id. An index of -1 or past the end
        /// triggers a search by path. If nothing matches, a new EncodedBuffer is added with a
        /// content type chosen from the extension, and the index points at it. A resource lacking a
        /// content id gets one from ToContentId, stored back so later calls return the same id. Two
        /// references to one path therefore share one part and one cid.
        /// </summary>
        private string AddResource(int index, EntryList resources, string path)
        {
            path = BufferHelper.i(3, path);
            if (!(index != -1 && index < resources.GetCount()))
            {
                index = this.FindResourceIndex(path, resources);
            }
            if (index == -1)
            {
                // The extension is the substring from the dot found by StringIndexer.N, or "" when
                // there is no dot. It is compared ordinally against upper-case forms.
                string extension = StringIndexer.N<string, string>(path, ".", 411, 491) >= 0 ? BufferHelper.Substring2(path, StringIndexer.N<string, string>(path, ".", 248, 136)) : "";
                if (BufferHelper.EqualsOrdinal(extension, ".GIF"))
                {
                    EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(resources, new EncodedBuffer(path, this.ToContentId(path), "image/gif"), 442, 'Ƭ');
                }
                else if (BufferHelper.EqualsOrdinal(extension, ".JPG") || BufferHelper.EqualsOrdinal(extension, ".JPEG"))
                {
                    EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(resources, new EncodedBuffer(path, this.ToContentId(path), "image/jpeg"), 198, 'Ð');
                }
                else
                {
                    EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(resources, new EncodedBuffer(path, this.ToContentId(path), "application/binary"), 345, 'ŏ');
                }
                index = resources.GetCount() - 1;
            }
            string contentId = ((EncodedBuffer)resources.GetItem(index)).ContributorUri();
            if (contentId == null)
            {
                contentId = this.ToContentId(path);
                ((EncodedBuffer)resources.GetItem(index)).SetSummary(contentId);
            }
            return contentId;
        }

        private string AddImageResource(int index, string path)
        {
            return this.AddResource(index, this.state.SourceFilter, path);
        }

        private string AddLinkedResource(int index, string path)
        {
            return this.AddResource(index, this.state.TargetFilter, path);
        }

        private string GetLinkedName(int index)
        {
            return ((ResourceInfo)this.state.TargetFilter.GetItem(index)).GetTitle();
        }

        /// <summary>
        /// The linked resource's content type is read through GetPassword.
        /// </summary>
        private string GetLinkedContentType(int index)
        {
            return ((ResourceInfo)this.state.TargetFilter.GetItem(index)).GetPassword();
        }

        public string GetPlainText()
        {
            return this.plainText.ToText();
        }

        /// <summary>
        /// Replaces the plain text; null leaves it empty.
        /// </summary>
        public void SetPlainText(string text)
        {
            this.plainText.SetLength(0);
            if (text != null)
            {
                this.plainText.Append(text);
            }
        }

        public bool IsPlainTextMode()
        {
            return this.state.IncludeSystem;
        }

        /// <summary>
        /// When true, LoadHtml runs HTML through the parser, so the plain text is derived and local
        /// references are rewritten. When false the HTML is copied unchanged.
        /// </summary>
        public void SetPlainTextMode(bool value)
        {
            this.state.IncludeSystem = value;
        }

        /// <summary>
        /// Joins a base location with a reference. If either side is empty, the other is returned.
        /// A reference with ':' as its second character, such as D:\x.gif, is returned as-is. A
        /// leading slash or backslash is dropped and the base is cut after the separator
        /// StringIndexer.N finds, '/' tried before '\'. A separator is added if the base lacks one:
        /// base C:\mail\ and pic.gif give C:\mail\pic.gif.
        /// </summary>
        private static string CombinePaths(string basePath, string relativePath)
        {
            if (BufferHelper.IsNullOrEmpty(basePath))
            {
                return relativePath;
            }
            if (BufferHelper.IsNullOrEmpty(relativePath))
            {
                return basePath;
            }
            if (ValueHelper.MeasureStringLength<string>(relativePath, 1014, 995) > 1 && ColumnVisitor.ReadCharAt<string>(relativePath, 1, 'Ǣ', 'ƍ') == ':')
            {
                return relativePath;
            }
            if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(relativePath, "/", 956, 916) || MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(relativePath, "\\", 665, 689))
            {
                int separator = StringIndexer.N<string, string>(basePath, "/", 486, 406);
                if (separator < 0)
                {
                    separator = StringIndexer.N<string, string>(basePath, "\\", 600, 552);
                }
                if (separator >= 0)
                {
                    basePath = BufferHelper.o(basePath, 0, separator + 1);
                }
                relativePath = BufferHelper.Substring2(relativePath, 1);
            }
            if (!(AuthenticatedAesStream.CheckSuffix<string, string>(basePath, "/", 659, 684) || basePath.EndsWith("\\")))
            {
                basePath += "/";
            }
            return string.Concat(basePath, relativePath);
        }

        /// <summary>
        /// Forwards to the ITimeSink when one is set; detail is not passed on.
        /// </summary>
        public override void RaiseStatus(string name, int code, string text, string detail)
        {
            if (this.timeSink != null)
            {
                this.timeSink.WriteTimeNamed(name, code, text);
            }
        }

        public override void OnStatus(int code, string text)
        {
            if (this.timeSink != null)
            {
                this.timeSink.WriteTimeKey(code, text);
            }
        }

        public override void OnProgress(int percent)
        {
            if (this.timeSink != null)
            {
                this.timeSink.WriteTimeCount(percent);
            }
        }

        /// <summary>
        /// The buffer is kept for the TransferText property even when no sink is set. The sink also
        /// receives what the direction's segment yields for count.
        /// </summary>
        public override void OnDataWritten(int direction, long count, byte[] data)
        {
            this.transferText = data;
            if (this.timeSink != null)
            {
                this.timeSink.WriteTimeSpan(direction, count, ((FileTransferClient)this).Segments[direction].S(count));
            }
        }

        public override void OnFinished(int code)
        {
            if (this.timeSink != null)
            {
                this.timeSink.WriteTimeNumber(code);
            }
        }

        public override void OnErrorReported(int code, string text)
        {
            if (this.timeSink != null)
            {
                this.timeSink.WriteTimeTag(code, text);
            }
        }

        /// <summary>
        /// Appends parser text to both outputs. Whitespace is copied to htmlText unchanged. In
        /// plain text it is kept inside PRE; elsewhere each run collapses to one space, and a run
        /// after a trailing space or newline is dropped. For "a  b" the HTML gets "a  b" and the
        /// plain text "a b". Control chars 1 to 5 from WritePathList become entities in HTML and
        /// literal characters in plain text.
        /// </summary>
        public void WriteText(string text)
        {
            bool afterSpace = false;
            // Starts in the after-space state when the plain text already ends with a space or
            // newline, so text continuing across calls gains no double space.
            if (this.plainText.Length > 0)
            {
                char last = BufferHelper.hk(this.plainText, this.plainText.Length - 1);
                if (last == ' ' || last == '\n')
                {
                    afterSpace = true;
                }
            }
            for (int i = 0; i < ValueHelper.MeasureStringLength<string>(text, 673, 692); i++)
            {
                char ch = ColumnVisitor.ReadCharAt<string>(text, i, 'ȕ', 'ɺ');
                switch (ch)
                {
                    case '\t':
                    case '\n':
                    case '\r':
                    case ' ':
                        this.htmlText.Append(ch);
                        if (this.state.IsCached)
                        {
                            this.plainText.Append(ch);
                        }
                        else
                        {
                            if (afterSpace)
                            {
                                break;
                            }
                            this.plainText.Append(' ');
                        }
                        afterSpace = true;
                        break;
                    case '\u0001':
                        this.plainText.Append('<');
                        afterSpace = false;
                        this.htmlText.Append("&lt;");
                        break;
                    case '\u0002':
                        this.plainText.Append('>');
                        afterSpace = false;
                        this.htmlText.Append("&gt;");
                        break;
                    case '\u0003':
                        this.plainText.Append('&');
                        afterSpace = false;
                        this.htmlText.Append("&amp;");
                        break;
                    case '\u0004':
                        this.plainText.Append(' ');
                        afterSpace = true;
                        this.htmlText.Append("&nbsp;");
                        break;
                    case '\u0005':
                        this.plainText.Append('"');
                        afterSpace = false;
                        this.htmlText.Append("&quot;");
                        break;
                    default:
                        this.plainText.Append(ch);
                        afterSpace = false;
                        this.htmlText.Append(ch);
                        break;
                }
            }
        }

        /// <summary>
        /// Nothing is written for this callback.
        /// </summary>
        public void WritePathText(string name, string text)
        {
        }

        /// <summary>
        /// Nothing is written for this callback.
        /// </summary>
        public void WritePathRoot(string text)
        {
        }

        /// <summary>
        /// Appends raw text to the HTML only. It first makes sure the plain text ends in a space or
        /// newline, so words on either side stay apart.
        /// </summary>
        public void WriteRaw(string text)
        {
            if (this.plainText.Length > 0)
            {
                char last = BufferHelper.hk(this.plainText, this.plainText.Length - 1);
                if (!(last == ' ' || last == '\n'))
                {
                    this.plainText.Append(' ');
                }
            }
            this.htmlText.Append(text);
        }

        /// <summary>
        /// Maps the entities lt, gt, amp, nbsp and quot to control chars 1 to 5 in result[0]; other
        /// entity names leave result unchanged. WriteText and WritePathTriple turn these markers
        /// back into entities for HTML.
        /// </summary>
        public void WritePathList(string entity, string[] result)
        {
            if (BufferHelper.EqualsOrdinal(entity, "lt"))
            {
                result[0] = ColumnVisitor.ConcatToString<object, object>("", (object)'\u0001', 694, 762);
            }
            else if (BufferHelper.EqualsOrdinal(entity, "gt"))
            {
                result[0] = ColumnVisitor.ConcatToString<object, object>("", (object)'\u0002', 603, 535);
            }
            else if (BufferHelper.EqualsOrdinal(entity, "amp"))
            {
                result[0] = ColumnVisitor.ConcatToString<object, object>("", (object)'\u0003', 745, 677);
            }
            else if (BufferHelper.EqualsOrdinal(entity, "nbsp"))
            {
                result[0] = ColumnVisitor.ConcatToString<object, object>("", (object)'\u0004', 523, 583);
            }
            else if (BufferHelper.EqualsOrdinal(entity, "quot"))
            {
                result[0] = string.Concat((object)"", (object)'\u0005');
            }
        }

        public void WritePathTriple(string prefix, string name, string tag, bool isEmpty)
        {
            this.htmlText.Append("<").Append(tag);
            bool isImage = BufferHelper.EqualsOrdinal(tag, "IMG");
            bool isLink = BufferHelper.EqualsOrdinal(tag, "LINK");
            bool isBody = BufferHelper.EqualsOrdinal(tag, "BODY");
            bool isBase = BufferHelper.EqualsOrdinal(tag, "BASE");
            // PRE makes WriteText keep whitespace until WritePathFlagged sees the closing PRE.
            if (BufferHelper.EqualsOrdinal(tag, "PRE"))
            {
                this.state.IsCached = true;
            }
            for (int i = 0; i < this.state.QueryOptions.GetAttributeCount(); i++)
            {
                // The parser's GetAttributeValue gives an attribute's name, GetAttributeName its value.
                string attributeName = this.state.QueryOptions.GetAttributeValue(i);
                string value = this.state.QueryOptions.GetAttributeName(i);
                if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(value, 767, 712), "file:///", 795, 819))
                {
                    value = BufferHelper.Substring2(value, 8);
                }
                this.htmlText.Append(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(" ", attributeName, 671, 'ʦ'));
                if (ValueHelper.MeasureStringLength<string>(value, 875, 894) > 0)
                {
                    // A value is absolute when it contains "://". Otherwise, if a BASE href is set
                    // and the value is not a data: URI, the BASE href's own "://" decides.
                    bool isAbsolute = StringIndexer.N<string, string>(value, "://", 159, 239) >= 0;
                    if (!(isAbsolute || BufferHelper.IsNullOrEmpty(this.state.SchemaName) || MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(value, "data:", 1007, 967)))
                    {
                        isAbsolute = StringIndexer.N<string, string>(this.state.SchemaName, "://", 566, 582) >= 0;
                    }
                    // Values containing a double quote after their first character are wrapped in
                    // single quotes.
                    char quote = StringIndexer.N<string, string>(value, "\"", 210, 162) > 0 ? '\'' : '"';
                    this.htmlText.Append(ColumnVisitor.ConcatToString<object, object>("=", (object)quote, 433, 509));
                    if (isImage && !isAbsolute && BufferHelper.EqualsOrdinal(attributeName, "SRC"))
                    {
                        if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(value, "data:", 393, 417))
                        {
                            this.htmlText.Append(value);
                        }
                        else
                        {
                            // A relative image source is resolved against the BASE href and
                            // replaced with cid: plus the content id of the registered image, so
                            // the image travels as an inline part.
                            this.htmlText.Append(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("cid:", this.AddImageResource(-1, CombinePaths(this.state.SchemaName, value)), 535, 'Ȯ'));
                        }
                    }
                    else if (isLink && !isAbsolute && BufferHelper.EqualsOrdinal(attributeName, "HREF") && ColumnVisitor.ReadCharAt<string>(value, 0, '˨', 'ʇ') != '/')
                    {
                        // A relative LINK HREF that does not start with '/' becomes a cid:
                        // reference to a linked resource.
                        this.htmlText.Append(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("cid:", this.AddLinkedResource(-1, CombinePaths(this.state.SchemaName, value)), 70, '\u007F'));
                    }
                    else if (isBody && !isAbsolute && BufferHelper.EqualsOrdinal(attributeName, "BACKGROUND"))
                    {
                        // A background with an image extension is registered as an image, anything
                        // else as a linked resource.
                        if (this.IsImageFile(value))
                        {
                            this.htmlText.Append(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("cid:", this.AddImageResource(-1, CombinePaths(this.state.SchemaName, value)), 541, 'Ȥ'));
                        }
                        else
                        {
                            this.htmlText.Append(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("cid:", this.AddLinkedResource(-1, CombinePaths(this.state.SchemaName, value)), 869, '͜'));
                        }
                    }
                    else if (isBase && BufferHelper.EqualsOrdinal(attributeName, "HREF"))
                    {
                        // The BASE href is recorded for later references and written unchanged.
                        this.state.SchemaName = value;
                        this.htmlText.Append(value);
                    }
                    else
                    {
                        // Ordinary values keep their text, except that entity markers 1 to 5 are
                        // written back as their entities.
                        char[] chars = CharArrays.i<string>(value, 'ɀ', 'ȭ');
                        for (int j = 0; j < chars.Length; j++)
                        {
                            switch (chars[j])
                            {
                                case '\u0001':
                                    this.htmlText.Append("&lt;");
                                    break;
                                case '\u0002':
                                    this.htmlText.Append("&gt;");
                                    break;
                                case '\u0003':
                                    this.htmlText.Append("&amp;");
                                    break;
                                case '\u0004':
                                    this.htmlText.Append("&nbsp;");
                                    break;
                                case '\u0005':
                                    this.htmlText.Append("&quot;");
                                    break;
                                default:
                                    this.htmlText.Append(chars[j]);
                                    break;
                            }
                        }
                    }
                    this.htmlText.Append(quote);
                }
            }
            this.htmlText.Append(">");
            // P adds a blank line to the plain text. BR, LI, DT, DD, UL, H1 to H9, DIV, OL and TR
            // add one line break.
            if (BufferHelper.EqualsOrdinal(tag, "P"))
            {
                this.plainText.Append("\r\n\r\n");
            }
            else if (BufferHelper.EqualsOrdinal(tag, "BR") || BufferHelper.EqualsOrdinal(tag, "LI") || BufferHelper.EqualsOrdinal(tag, "DT") || BufferHelper.EqualsOrdinal(tag, "DD") || BufferHelper.EqualsOrdinal(tag, "UL") || BufferHelper.EqualsOrdinal(tag, "H1") || BufferHelper.EqualsOrdinal(tag, "H2") || BufferHelper.EqualsOrdinal(tag, "H3") || BufferHelper.EqualsOrdinal(tag, "H4") || BufferHelper.EqualsOrdinal(tag, "H5") || BufferHelper.EqualsOrdinal(tag, "H6") || BufferHelper.EqualsOrdinal(tag, "H7") || BufferHelper.EqualsOrdinal(tag, "H8") || BufferHelper.EqualsOrdinal(tag, "H9") || BufferHelper.EqualsOrdinal(tag, "DIV") || BufferHelper.EqualsOrdinal(tag, "OL") || BufferHelper.EqualsOrdinal(tag, "TR"))
            {
                this.plainText.Append("\r\n");
            }
            // Table cells and list items are also indented by two spaces, so LI, DT and DD get
            // both a break and the indent.
            if (BufferHelper.EqualsOrdinal(tag, "TD") || BufferHelper.EqualsOrdinal(tag, "TH") || BufferHelper.EqualsOrdinal(tag, "LI") || BufferHelper.EqualsOrdinal(tag, "DT") || BufferHelper.EqualsOrdinal(tag, "DD"))
            {
                this.plainText.Append("  ");
            }
        }

        /// <summary>
        /// Handles a closing tag: it ends PRE mode, and writes the end tag only when isEmpty is
        /// false.
        /// </summary>
        public void WritePathFlagged(string prefix, string name, string tag, bool isEmpty)
        {
            if (BufferHelper.EqualsOrdinal(tag, "PRE"))
            {
                this.state.IsCached = false;
            }
            if (!isEmpty)
            {
                this.htmlText.Append(MessageFormatter.y<string, string, string>("</", tag, ">", '̓', 831));
            }
        }

        /// <summary>
        /// Processing instructions are kept in the HTML output.
        /// </summary>
        public void WritePathMarked(string text)
        {
            this.htmlText.Append(MessageFormatter.y<string, string, string>("<?", text, ">", 'Ψ', 900));
        }

        /// <summary>
        /// Comments are kept in the HTML output.
        /// </summary>
        public void WritePathPart(string text)
        {
            this.htmlText.Append(MessageFormatter.y<string, string, string>("<!--", text, "-->", 'Ĳ', 286));
        }

        /// <summary>
        /// Names starting with "if" or equal to "endif" are written as "&lt;![name]&gt;"; anything
        /// else is written as "&lt;![ name [text]]&gt;".
        /// </summary>
        public void WritePathPair(string name, string text)
        {
            if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(name, 253, 202), "if", 246, 222) || BufferHelper.EqualsOrdinal(name, "endif"))
            {
                this.htmlText.Append(MessageFormatter.y<string, string, string>("<![", name, "]>", 'Ĺ', 277));
            }
            else
            {
                string[] parts = new string[5];
                parts[0] = "<![ ";
                parts[1] = name;
                parts[2] = " [";
                parts[3] = text;
                parts[4] = "]]>";
                this.htmlText.Append(string.Concat(parts));
            }
        }

        public void WritePathQuoted(string text)
        {
            this.htmlText.Append(MessageFormatter.y<string, string, string>("<!", text, ">", 'ͨ', 836));
        }

        /// <summary>
        /// Checks the normalized path for a .jpg, .bmp, .png, .gif or .jpeg ending; BODY BACKGROUND
        /// uses it to choose between the image and linked lists.
        /// </summary>
        private bool IsImageFile(string path)
        {
            path = MelmeTro.help.odata.IfHelpPage.NormalizeValue<string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(path, 666, 685), 782, 'ͬ');
            return AuthenticatedAesStream.CheckSuffix<string, string>(path, ".jpg", 894, 833) || AuthenticatedAesStream.CheckSuffix<string, string>(path, ".bmp", 595, 620) || AuthenticatedAesStream.CheckSuffix<string, string>(path, ".png", 844, 883) || AuthenticatedAesStream.CheckSuffix<string, string>(path, ".gif", 425, 406) || path.EndsWith(".jpeg");
        }
    }
}
