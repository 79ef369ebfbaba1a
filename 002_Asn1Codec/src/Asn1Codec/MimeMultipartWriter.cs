using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Security.Principal;
using System.Web;
using MelmeTro;
using System.Security;
namespace Asn1Codec
{
    sealed partial class MimeMultipartWriter : ScriptSession 
    {
        internal void WriteMessage(StreamAdapter input, long length)
        {
            ProgressStream progress = new ProgressStream(input, length, 0, 100, this, SyncRoot);
            StreamAdapter reader = new DelimitedStream(progress, SessionBase.DoubleCrLfBytes);
            // PerformAction preloads RawBytes from the current part's header text. Header bytes
            // are read from the stream only when that text is empty. The trailing CRLF is appended
            // so the parsed block ends with a line break.
            if (state.RawBytes.Length == 0)
            {
                ByteBuilder headerBytes = new ByteBuilder();
                headerBytes.Assign(((DelimitedStream)reader).ReadAllBytes());
                headerBytes.Append(SessionBase.CrLfBytes);
                state.RawBytes = headerBytes.ToArray();
            }
            // The root headers must be parsed before GetCurrentBoundary is called below. Parsing
            // them is what sets the boundary the split depends on.
            ReadPartHeaders(currentPart);
            // The MIME-Version check applies only when RequireVersionHeader is set. In that case a
            // missing header leaves version empty and fails the same way as a wrong one.
            if (state.IsEnabled)
            {
                EntryList headers = (EntryList)currentPart.GetDivFlag();
                string version = "";
                for (int i = 0; i < headers.GetCount(); ++i)
                {
                    TextAccumulator header = ((TextAccumulator)headers.GetItem(i));
                    if (header.MatchesName("MIME-Version"))
                    {
                        version = header.GetValue();
                        // Parenthesised comments are removed before comparing. For example, "1.0
                        // (produced by x)" is compared as "1.0" apart from whatever the
                        // normalising call does to the remainder.
                        version = MelmeTro.help.odata.IfHelpPage.NormalizeValue<string>(AlgorithmNameRegex.Replace(version, "(\\([^\\)]*\\))", ""), 931, '\u03C1');
                        break;
                    }
                }
                if (!MelmeTro.unauth_rst.StringsEqual<string, string>(version, "1.0", 412, 481))
                {
                    throw new OpmlException(281, "Unknown MIME Version.");
                }
            }
            // Body offsets are absolute positions in the source and start right after the root
            // header block. WritePart later seeks to them.
            currentPart.Position = ((DelimitedStream)reader).GetPosition();
            // With no boundary, the whole rest of the message becomes one part. For example, a
            // length of 1000 with a position of 120 gives a body of 880 bytes.
            if (ValueHelper.MeasureStringLength<string>(GetCurrentBoundary(), 46, 59) == 0)
            {
                currentPart.BodyLength = length - currentPart.Position;
                EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(parts, currentPart, 818, '\u0324');
            }
            else
            {
                ((DelimitedStream)reader).SetRequireLineEnd(true);
                ((DelimitedStream)reader).SetBoundary(BufferHelper.Ux("--" + GetCurrentBoundary()));
                ((DelimitedStream)reader).ReadAllText(Settings);
                // The boundary is non-empty here, so this subtracts the delimiter "--" plus the
                // boundary. For boundary "xyz" that is 3 + 2 = 5 bytes. The reader's position
                // already lies past the delimiter it stopped at.
                currentPart.BodyLength = ((DelimitedStream)reader).GetPosition() - currentPart.Position - (ValueHelper.MeasureStringLength<string>(GetCurrentBoundary(), 702, 683) + 2);
                string boundary = "--" + GetCurrentBoundary();
                // This is the delimiter text plus two more bytes, and it is subtracted from every
                // following part's body length. For boundary "xyz", "--xyz" is 5 bytes, so 7 are
                // removed. The first body at the line above subtracts only 5, so keep the two
                // formulas apart.
                int boundaryLength = ValueHelper.MeasureStringLength<string>(boundary, 983, 962) + 2;
                // A ChunkCount of -1 means no limit on the number of parts. Otherwise parsing
                // stops once that many parts are held. Both the constructor and ResetState default
                // it to 100.
                while (ChunkCount == -1 || parts.GetCount() < ChunkCount)
                {
                    ((DelimitedStream)reader).SetRequireLineEnd(false);
                    ((DelimitedStream)reader).SetBoundary(SessionBase.DoubleCrLfBytes);
                    byte[] headerBlock = ((DelimitedStream)reader).ReadAllBytes();
                    // With AllowBlankLineBeforeHeaders set, an empty block means a blank line
                    // directly followed the delimiter. The real header block is then read again.
                    if (headerBlock.Length == 0 && allowBlankLineBeforeHeaders)
                    {
                        headerBlock = ((DelimitedStream)reader).ReadAllBytes();
                        if (headerBlock.Length > 0 && !ByteBuilder.StartsWith(headerBlock, BufferHelper.Ux("--")))
                        {
                            // A CRLF is put back in front of the re-read block so it takes the
                            // same "starts with CRLF" path below as a normal header block.
                            if (!ByteBuilder.StartsWith(headerBlock, SessionBase.CrLfBytes))
                            {
                                ByteBuilder prefixed = new ByteBuilder(SessionBase.CrLfBytes);
                                prefixed.Append(headerBlock);
                                headerBlock = prefixed.ToArray();
                            }
                        }
                    }
                    // A block starting with "--" follows a closing delimiter ("--boundary--"), so
                    // no more parts are read.
                    if (ByteBuilder.StartsWith(headerBlock, BufferHelper.Ux("--")))
                    {
                        break;
                    }
                    
                    MimePart part = CreateBoundaryPart();
                    // A normal block starts with the CRLF that ends the delimiter line. Those two
                    // bytes are dropped and one CRLF is appended, so the header parser gets a
                    // terminated header list. For example, "\r\nA: b" becomes "A: b\r\n".
                    if (ByteBuilder.StartsWith(headerBlock, SessionBase.CrLfBytes))
                    {
                        ByteBuilder partHeaders = new ByteBuilder();
                        partHeaders.AssignSegment(headerBlock, 2, headerBlock.Length - 2);
                        partHeaders.Append(SessionBase.CrLfBytes);
                        state.RawBytes = partHeaders.ToArray();
                    }
                    else
                    {
                        // If the block does not start with CRLF, the part is parsed with no
                        // headers at all.
                        state.RawBytes = SessionBase.EmptyBytes;
                    }
                    ReadPartHeaders(part);
                    part.Position = ((DelimitedStream)reader).GetPosition();
                    ((DelimitedStream)reader).SetRequireLineEnd(true);
                    ((DelimitedStream)reader).SetBoundary(BufferHelper.UD(boundary));
                    // A missing closing delimiter is tolerated only when AllowMissingBoundary is
                    // set. The last part then runs to the reader's current position and parsing
                    // stops. Otherwise error 282 is raised.
                    if (!((DelimitedStream)reader).DrainToBoundary())
                    {
                        if (GetError())
                        {
                            part.BodyLength = ((DelimitedStream)reader).GetPosition() - part.Position;
                            AddPart(part);
                            break;
                        }
                        else
                        {
                            throw new OpmlException(282, "No MIME-boundary found.");
                        }
                    }
                    // A delimiter was found, so the body ends boundaryLength bytes before the
                    // reader's position.
                    part.BodyLength = ((DelimitedStream)reader).GetPosition() - part.Position - boundaryLength;
                    AddPart(part);
                }
            }
            try
            {
                input.Seek(-((DelimitedStream)reader).ToArray());
            }
            catch (System.IO.IOException e)
            {
                throw new OpmlException((System.Exception)e);
            }
        }
        internal void SetNeedsLeadingNewline(bool value) 
        {
            needsLeadingNewline = value;
        }

        public bool IsStateIdle() { return state.Flags == ActionNone; } 
        public void RunAction(int action) { PerformAction(action); }
        protected internal const int ActionNone = 0;
        protected internal const int ActionParseFile = 1;
        protected internal const int ActionParseBuffer = 2;
        protected internal const int ActionEncodeFile = 3;
        protected internal const int ActionEncodeBuffer = 4;
        protected internal const int ActionReset = 5;
        protected internal const int ActionParseStream = 6;
        protected internal const int ActionEncodeStream = 7;

        public const int Encoding7Bit = 0;
        public const int EncodingQuotedPrintable = 1;
        public const int EncodingBase64 = 2;
        public const int Encoding8Bit = 3;
        public const int EncodingBinary = 4;
        public const int EncodingUUEncode = 5;

        private const int MaxLineLength = 76;

        private const int SourceFile = 1;
        private const int SourceBuffer = 2;
        private const int TargetFile = 1;
        private const int TargetBuffer = 2;

        private bool allowBlankLineBeforeHeaders;
        private byte[] sourceData;
        private bool needsLeadingNewline;
        private static System.Random random = new System.Random();

        private EntryList parts;
        private MimePart currentPart;
        private bool allowMissingBoundary;
        private string alternateCharsetNames;
        private ExtensionsSequenceCodec.ExtensionRecord state;
        /// <summary>
        /// The constructor sets the fields directly and then calls ResetState. ResetState also
        /// replaces the codec and creates the root part, which the constructor leaves null.
        /// </summary>
        public MimeMultipartWriter(object handler, object owner) : base(owner)
        {
            bool isNotSink;
            state = new ExtensionsSequenceCodec.ExtensionRecord();
            state.Subject = (TextCodec2)null;
            state.Flags = 0;
            RemainingBytes = 0;
            state.Name = "boundary";
            ChunkCount = 100;
            state.IsRequired = false;
            state.IsPresent = false;

            allowBlankLineBeforeHeaders = false;

            state.RawBytes = SessionBase.EmptyBytes;
            this.sourceData = SessionBase.EmptyBytes;
            state.Length = 0;
            state.Count = 0;
            state.HasValue = false;
            state.IsValid = false;

            needsLeadingNewline = true;

            state.Text = "";

            parts = new EntryList();
            currentPart = null;

            state.Issuer = null;
            state.Owner = null;
            state.Signature = null;
            state.IsEnabled = false;
            state.IsSealed = false;
            allowMissingBoundary = false;
            state.IsDirty = false;

            alternateCharsetNames = "";

            // Only a handler implementing IPayloadSink receives header and count notifications.
            // Any other handler is ignored.
            isNotSink = !(handler is IPayloadSink);
            if (!isNotSink) this.state.Signature = handler as IPayloadSink;

            ResetState();


        }
        /// <summary>
        /// This returns to the initial configuration and discards all parts and the root part. Any
        /// boundary, headers or body set earlier are lost.
        /// </summary>
        private void ResetState() 
        {
            state.Subject = new TextCodec2(null, new object());
            state.Flags = 0;
            RemainingBytes = 0;
            state.Name = "boundary";
            ChunkCount = 100;

            state.IsRequired = false;
            state.IsPresent = false;
            allowBlankLineBeforeHeaders = false;
            state.RawBytes = SessionBase.EmptyBytes;
            this.sourceData = SessionBase.EmptyBytes;
            state.Length = 0;
            state.Count = 0;
            state.HasValue = false;
            state.IsValid = false;
            needsLeadingNewline = true;
            state.Text = "";
            parts = new EntryList();
            state.Issuer = null;
            state.Owner = null;
            state.IsEnabled = false;

            state.IsSealed = false;
            allowMissingBoundary = false;
            state.IsDirty = false;

            currentPart = CreatePart();

        }
        public void IsAbsoluteTimeout() { ResetState(); }
        public void SetDontFoldHeaders(bool value) { state.HasValue = value; }
        public bool IsSecurityBypassed() { return state.HasValue; }
        public bool IsAutoJapaneseCharset() { return state.IsSealed; }
        public void SetAutoJapaneseCharset(bool value) { state.IsSealed = value; }
        public bool GetError() { return allowMissingBoundary; }
        public void SetPlatformSecurityApi(bool value) { allowMissingBoundary = value; }
        public bool AcquireMasterThread() { return state.IsDirty; }
        public void SetSanitizeFilename(bool value) { state.IsDirty = value; }

        protected internal override string ApplyConfigProperty(IConfigReader reader) 
        {
            if (reader.r("TempFilePath")) { if(reader.i()) return this.GetBoundary(); SetBoundary(reader.K()); }
            else if (reader.r("MaxParts")) { if(reader.i()) return "" + GetSyncRoot(); this.SetMaxParts(reader.c()); }
            else if (reader.r("IncludeHeaders")) { if(reader.i()) return "" + state.IsPresent; state.IsPresent = reader.a(); } 
            else if (reader.r("RequireVersionHeader")) { if(reader.i()) return "" + state.IsEnabled; state.IsEnabled = reader.a(); } 
            else if (reader.r("DontFoldHeaders")) { if(reader.i()) return "" + this.IsSecurityBypassed(); SetDontFoldHeaders(reader.a()); } 
            else if (reader.r("FoldHeaders")) { if(reader.i()) return "" + !this.IsSecurityBypassed(); SetDontFoldHeaders(!reader.a()); } 
            else if (reader.r("DontQuoteBoundary")) { if(reader.i()) return "" + IsBlankLineBeforeHeaders(); SetBlankLineBeforeHeaders(reader.a()); } 
            else if (reader.r("AllowBlankLineBeforeHeaders")) { if(reader.i()) return "" + IsAllowBlankLineBeforeHeaders(); this.BooleanToDigit(reader.a()); } 
            else if (reader.r("IgnoreInvalidQPEncoding")) { if(reader.i()) return "" + state.IsValid; state.IsValid = reader.a(); }
            else if (reader.r("AutoJapaneseCharset")) { if(reader.i()) return "" + IsAutoJapaneseCharset(); SetAutoJapaneseCharset(reader.a()); }
            else if (reader.r("AllowMissingBoundary")) { if(reader.i()) return "" + GetError(); this.SetPlatformSecurityApi(reader.a()); }
            else if (reader.r("SanitizeFilename")) { if(reader.i()) return "" + this.AcquireMasterThread(); SetSanitizeFilename(reader.a()); }
            else if (reader.r("AlternateCharsetNames")) { if(reader.i()) return alternateCharsetNames; alternateCharsetNames = reader.B(); }
            else return base.ApplyConfigProperty(reader);
            return ""; 
        }

        public void SetMaxParts(int maxParts)
        {
            ChunkCount = maxParts;
            // Lowering the limit drops already parsed parts beyond it. A limit of -1 keeps all of
            // them.
            if (parts.GetCount() > maxParts && maxParts != -1) { parts.TruncateTo(maxParts); } 
        }
        public int GetSyncRoot() { return ChunkCount; }
        public void IsRunningOnMono() { TableInfoCollection.ClearList<System.Collections.ArrayList>(parts, 795, 828); currentPart = CreatePart(); } 
        public void GetTimeout2() { RunAction(ActionParseFile); }
        public void AreEventsSynchronized() { RunAction(ActionParseBuffer); }

        public void LoadFromStream(StreamAdapter input)
        {
            try {
                // Parsed parts keep absolute offsets, and bodies are re-read by seeking later, so
                // a non-seekable stream is refused up front.
                if (!input.IsAvailable()) {
                    throw new OpmlException(SeekRequired, "InputStream must have seeking enabled.");
                }
            }
            catch ( System.IO.IOException e )  {
                throw new OpmlException((System.Exception)e, SeekRequired, "InputStream must have seeking enabled.");
            }
            // The stream is kept for later on-demand decoding. It is not closed by this object.
            state.Issuer = input;
            RunAction(ActionParseStream);
        }

        public void ExportToFile() { RunAction(ActionEncodeFile); } 
        public void ExportToBuffer() { RunAction(ActionEncodeBuffer); } 
        public void WriteToStream(StreamAdapter output) { state.Owner = output; RunAction(ActionEncodeStream); } 
        public void ResetParts() { RunAction(ActionReset); } 
        public void SetBoundary(string path) { state.Text = BufferHelper.U(path); }
        public string GetBoundary() { return state.Text; } 
        public int GetState() { return state.Flags; }
        public string GetCurrentBoundary() { return currentPart.GetBoundary(); }
        public void SetCharset(string value) { currentPart.SetBoundary(value); }
        public string GetCurrentPartContent() { return currentPart.GetRoot(); }
        public void SetCurrentContentId(string value) { if (!MelmeTro.unauth_rst.StringsEqual<string, string>(value, currentPart.GetRoot(), 850, 815)) { currentPart.SetMediaType(value); } }
        public string GetCurrentPartName() { return currentPart.GetTypeParams(); }
        public void ParseInteger(string value) { if (!MelmeTro.unauth_rst.StringsEqual<string, string>(value, currentPart.GetTypeParams(), 18, 111)) { currentPart.ParseContentTypeParams(value); } }

        public byte[] GetCurrentPartBytes() 
        {
            byte[] result;
            // Bodies are decoded on demand only after a parse from a file or buffer. In every
            // other state, Body is returned as it stands. A decoding failure yields an empty array
            // rather than an exception.
            if (RemainingBytes != SourceBuffer && RemainingBytes != SourceFile) {
                result = currentPart.Body;
            }
            else {
                try {
                    WritePart(currentPart, false);
                    result = currentPart.Body;
                } catch (OpmlException) {
                    result = SessionBase.EmptyBytes;
                }
            }
            return result;
        }

        public void SetPartBytesRange(byte[] data, int offset, int count) { SetCurrentPartBytes(BufferHelper.F(data, offset, count)); }
        public void SetCurrentPartBytes(byte[] data) { currentPart.Body = data != null ? data : SessionBase.EmptyBytes; } 
        public void SetPartBytes(int index, byte[] data, int offset, int count) { SetPartBytesAt(index, BufferHelper.F(data, offset, count)); } 
        public EntryList GetPartList() { return currentPart.GetDivFlag(); } 
        public void SetPartList(EntryList headers) { currentPart.LoadHeaders(headers); } 
        public string GetCurrentPartValue() { return currentPart.GetHeaderText(); } 
        public void SetCurrentPartValue(string text) { currentPart.LoadHeaderText(text); } 
        public bool IsBlankLineBeforeHeaders() { return state.IsRequired; }
        public void SetBlankLineBeforeHeaders(bool value) { state.IsRequired = value; } 
        public bool IsAllowBlankLineBeforeHeaders() { return allowBlankLineBeforeHeaders; }
        public void BooleanToDigit(bool value) { allowBlankLineBeforeHeaders = value; } 

        public EntryList GetPartsList() 
        {
            return parts;
        }
        public MimePart GetPart(int index) 
        {
            MimePart result;
            // Indexes are checked against the parts held, not against the MaxParts limit.
            if (index < 0 || index >= parts.GetCount()) {
                throw new OpmlException(202, "MIMEPart index was outside the bounds of the array.");
            }
            result = (MimePart)parts.PeekItem(index);
            return result;
        }
        public string GetPartHeaderValue(int index) { return this.GetPart(index).GetContentId(); } 
        public void SetPartHeaderValue(int index, string value) { this.GetPart(index).SetContentId(value); } 
        public string GetPartHeaderName(int index) { return this.GetPart(index).GetRoot(); } 
        public void SetPartHeaderName(int index, string value) { this.GetPart(index).SetMediaType(value); } 
        public string GetPartContentType(int index) { return this.GetPart(index).GetTypeParams(); } 
        public void SetPartContentType(int index, string value) { this.GetPart(index).ParseContentTypeParams(value); } 
        public string GetPartCharset(int index) { return this.GetPart(index).GetDisposition(); } 
        public void SetPartCharset(int index, string value) { this.GetPart(index).SetDisposition(value); } 
        public string GetPartEncoding(int index) { return this.GetPart(index).GetContentText(); } 
        public void SetPartEncoding(int index, string value) { this.GetPart(index).ParseDispositionParameters(value); } 
        public int GetPartLength(int index) { return this.GetPart(index).GetTransferEncodingIndex(); }
        public void SetPartLength(int index, int value) { this.GetPart(index).SetTransferEncodingIndex(value); } 
        /// <summary>
        /// This decodes one part body out of the last parsed source. Decoded bytes go to part.Body,
        /// or with toFile to a temporary file whose path goes to the part's source. The source is
        /// chosen by the last action code kept in RemainingBytes.
        /// </summary>
        public void WritePart(MimePart part, bool toFile)
        {
            object source = null;
            int startPosition = 0;
            bool closeSource;
            try {
                closeSource = true;
                switch (RemainingBytes) {
                case SourceFile:
                    try {
                        string path;
                        if (ValueHelper.MeasureStringLength<string>(Settings.GetCharset(), 815, 826) > 0) {
                            path = BufferHelper.hT(this.sourceData, Settings.GetCharset());
                        }
                        else {
                            path = BufferHelper.Us(this.sourceData);
                        }
                        source = (StreamAdapter)new ChunkedStream(new FileStreamReader(path));
                    }
                    catch (System.IO.IOException) {
                        throw new OpmlException(303, "Could not open file \"" + BufferHelper.Us(currentPart.Body) + "\".");
                    }
                    break;
                case SourceBuffer:
                    source = new ByteStream2(this.sourceData);
                    break;
                case ActionParseStream:
                    source = state.Issuer;
                    try {
                        // The caller's current stream position is remembered so it can be restored
                        // in finally. If it cannot be read, 0 is used.
                        startPosition = state.Issuer.ReadLength();
                    }
                    catch (System.IO.IOException ) {
                    }
                    // The caller owns this stream, so the limited view must not close it.
                    closeSource = false;
                    break;
                }
                // The decoder sees only the part's bytes, from Position for BodyLength bytes, not
                // the whole message.
                state.Subject.inputStream = new LimitedStream(source as StreamAdapter, part.Position, part.BodyLength, closeSource);
                FileNode tempFile = null;
                if (toFile) {
                    try {
                        tempFile = FileNode.FromDirectory(state.Text);
                        state.Subject.outputStream = new ByteTable(new FileOutputStream(tempFile));
                    }
                    catch (System.IO.IOException) {
                        throw new OpmlException(306, "Could not create temporary file.");
                    }
                }
                else {
                    state.Subject.outputStream = new StreamBuffer();
                }
                try {
                    // These index values follow the encoding constants: 1 is quoted-printable, 2
                    // is base64, 5 is uuencode. Any other index, including 7bit, 8bit and binary,
                    // copies the bytes unchanged.
                    switch (part.GetTransferEncodingIndex()) {
                    case 1:
                        state.Subject.DecodeBinHexBody(state.IsValid);
                        break;
                    case 2:
                        state.Subject.DecodeBase64StreamLines();
                        break;
                    case 5:
                        state.Subject.ReadMultiline();
                        state.Subject.DecodeUUStream();
                        break;
                    default:
                        byte[] buffer;
                        buffer = new byte[SessionBase.DefaultBufferSize];
                        int count;
                        while ((count = state.Subject.inputStream.Read(buffer)) > 0) {
                                state.Subject.outputStream.Write(buffer, 0, count);
                        }
                        break;
                    }
                }
                catch (System.IO.IOException ) {
                    throw new OpmlException(SessionBase.RecordWriteErrorCode, "Could not write to file.");
                }
                if (toFile) {
                    part.SetSource(tempFile.GetRawPath());
                }
                else {
                    part.Body = ((StreamBuffer)state.Subject.outputStream).ToBytes();
                }
            }
            finally {
                    // Stream input is not closed here either. Its position is restored below
                    // instead.
                    if (state.Subject.inputStream != null && ActionParseStream != RemainingBytes) {
                        try {
                            state.Subject.inputStream.Close();
                        }
                        catch (System.IO.IOException ) {
                        }
                    }
                    if (state.Subject.outputStream != null) {
                        try {
                            state.Subject.outputStream.Close();
                        }
                        catch (System.IO.IOException ) {
                        }
                    }
                // The stream is moved back by the distance between its current position and the
                // one remembered at the start of this method.
                if (ActionParseStream == RemainingBytes) {
                    if (state.Issuer != null) try { 
                            state.Issuer.Seek(state.Issuer.ReadLength() - startPosition); 
                        } catch (System.IO.IOException) 
                        { 
                        }
                }
                // The shared codec streams are cleared so the next part or write does not reuse
                // them.
                state.Subject.inputStream = null;
                state.Subject.outputStream = null;
            }
        }
        public string GetPartFileName(int index) { return this.GetPart(index).GetSourceText(); } 
        public void SetPartFileName(int index, string value) { this.GetPart(index).SetSource(value); } 

        public byte[] GetPartData(int index) 
        {
            KeyBase part = this.GetPart(index);
            // This slices currentPart.Body at the part's absolute offsets, which only makes sense
            // when Body holds the whole parsed message. The casts to int limit it to offsets below
            // 2 GB.
            byte[] result = BufferHelper.F(currentPart.Body, (int)((MimePart)part).Position, (int)((MimePart)part).BodyLength);
            return result;
        }

        public byte[] GetPartBytes(int index) { return this.GetPart(index).GetBody(); } 
        public void SetPartBytesAt(int index, byte[] data) { this.GetPart(index).SetBody(data); } 
        public string GetPartText(int index) { return this.GetPart(index).GetFileName(); } 
        public void SetPartText(int index, string value) { this.GetPart(index).SetFileName(value); } 
        public string GetPartTransferEncoding(int index) { return this.GetPart(index).GetName(); } 
        public void SetPartTransferEncoding(int index, string value) { this.GetPart(index).SetName(value); } 
        public string GetPartDisposition(int index) { return this.GetPart(index).GetHeaderText(); } 
        public void SetPartDisposition(int index, string value) { this.GetPart(index).LoadHeaderText(value); } 
        public int GetPartSize(int index) { return this.GetPart(index).GetBodyLength(); }
        public int GetPartCount() { return parts.GetCount(); }

        public void RemovePart(int index)
        {
            if (index < 0 && index >= ChunkCount) {
                throw new OpmlException(InvalidPartIndex, "Invalid PartIdx index.");
            }
            parts.TruncateTo(index);
        }

        protected internal MimePart CreatePart()
        {
            return new MimePart(false, this);
        }

        protected internal MimePart CreateBoundaryPart()
        {
            return new MimePart(false, this);
        }

        internal void SetBoundaryText(string value)
        {
            state.Name = value;
        }

        private string BuildHeaderText(MimePart part)
        {
            if (part == currentPart)
            {
                if (ValueHelper.MeasureStringLength<string>(GetCurrentBoundary(), 559, 570) == 0)
                {
                    // When no boundary is set yet, one is made from the "boundary" prefix plus
                    // random digits. This happens only for the root part, and it is kept for later
                    // writes.
                    SetCharset(state.Name + BufferHelper.Uk(BufferHelper.x(1, BufferHelper.tt(Tokenizer.NextRandomInt<System.Random>(random, 79, 19)))));
                }
            }
            // An unset root content type defaults to multipart/mixed.
            if (part == currentPart && MelmeTro.unauth_rst.StringsEqual<string, string>(part.GetRoot(), "", 497, 396))
            {
                part.SetMediaType("multipart/mixed");
            }
            TextBuilder2 text = new TextBuilder2();
            EntryList headers = part.GetDivFlag();
            if (part == currentPart)
            {
                EntryList rootHeaders = part.GetDivFlag();
                // MIME-Version is added only to the root, at index 0 so that it is written first,
                // and only if it is absent.
                if (!HeaderCollection.ContainsName(rootHeaders, "MIME-Version"))
                {
                    rootHeaders.InsertItemAt(new TextAccumulator("MIME-Version", "1.0"), 0);
                }
            }
            for (int i = 0; i < headers.GetCount(); i++)
            {
                TextAccumulator header = (TextAccumulator)headers.GetItem(i);
                string prefix = header.GetName() + ": ";
                // Unless DontFoldHeaders is set, long header lines are folded at width 70.
                if (!state.HasValue)
                {
                    text.Append(Settings.EncodeWithCharset(prefix, header.GetValue(), 70));
                }
                else
                {
                    text.Append(prefix + header.GetValue());
                }
                text.Append("\r\n");
            }
            return text.ToText();
        }

        /// <summary>
        /// This parses RawBytes as a header block into the part. Each header is reported to the
        /// handler before the part processes it.
        /// </summary>
        private void ReadPartHeaders(MimePart part)
        {
            string headerText = Settings.BytesToText(state.RawBytes);
            EntryList headers = new EntryList();
            HeaderCollection.ParseInto(headers, headerText);
            for (int i = 0; i < headers.GetCount(); i++)
            {
                TextAccumulator header = (TextAccumulator)headers.GetItem(i);
                header.SetValue(Settings.DecodeHeader(header.GetValue()));
            }
            int partIndex = parts.GetCount() - 1;
            if (part == currentPart)
            {
                // Root headers are reported with index -1 to tell them from part headers.
                partIndex = -1;
            }
            for (int i = 0; i < headers.GetCount(); i++)
            {
                TextAccumulator header = (TextAccumulator)headers.GetItem(i);
                this.NotifyHandler(partIndex, header.GetName(), BufferHelper.Ux(header.GetValue()));
            }
            part.ProcessHeaders(headers, true, part == currentPart);
            // AlternateCharsetNames is a ";"-separated list of "name:replacement" pairs. If the
            // part's charset is "x" and the list holds "x:y", the charset becomes "y". The prefix
            // checks include the ":" so a longer name that only starts with "x" does not match.
            if (ValueHelper.MeasureStringLength<string>(alternateCharsetNames, 919, 898) > 0
                && ValueHelper.MeasureStringLength<string>(part.Charset, 633, 620) > 0
                && DsaSubjectKey.ContainsText<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(alternateCharsetNames, 376, 335), MelmeTro.includes.infoModal_rst.GetPathPart<string>(part.Charset, 891, 844) + ":", 617, 526))
            {
                string[] names = BufferHelper.Y(alternateCharsetNames, ";", true);
                for (int i = 0; i < names.Length; i++)
                {
                    if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(names[i], 992, 983), MelmeTro.includes.infoModal_rst.GetPathPart<string>(part.Charset, 519, 560) + ":", 618, 578))
                    {
                        // The replacement is everything after "x:", which is why the substring
                        // starts at the charset length plus 1.
                        part.Charset = names[i].Substring(part.Charset.Length + 1);
                    }
                }
            }
        }

        private void WritePartAt(StreamAdapter output, int index)
        {
            WritePartContent(output, this.GetPart(index));
        }

        /// <summary>
        /// The body source is taken in this order: an attached input source, then a named file,
        /// then the in-memory Body.
        /// </summary>
        private void WritePartContent(StreamAdapter output, MimePart part)
        {
            object source;
            try
            {
                if (part.GetInputSource() != null)
                {
                    source = part.GetInputSource();
                }
                else if (ValueHelper.MeasureStringLength<string>(part.GetSourceText(), 639, 618) > 0)
                {
                    try
                    {
                        source = (StreamAdapter)new ChunkedStream(new FileStreamReader(part.GetSourceText()));
                    }
                    catch (System.IO.IOException)
                    {
                        throw new OpmlException(4, "Could not open file \"" + part.GetSourceText() + "\" for read.");
                    }
                }
                else
                {
                    source = new ByteStream2(part.Body);
                }
                int size = part.GetBodyLength();
                // This part's share of the 0 to 100 progress range. With sizes 300 and 700,
                // state.Length is 1001, so the shares are 300*100/1001 = 29 and 69. Integer
                // division lets the total stay below 100.
                int progressShare = (int)(size * 100 / state.Length);
                state.Subject.inputStream = new ProgressStream((StreamAdapter)source, size, state.Count, state.Count + progressShare, this, SyncRoot);
                state.Subject.outputStream = output;
                // Progress ranges run back to back. Each part starts where the previous one ended.
                state.Count = state.Count + progressShare;
                try
                {
                    switch (part.GetTransferEncodingIndex())
                    {
                        // Cases 1 and 2 match the quoted-printable and base64 encoding constants.
                        // Every other encoding is copied raw.
                        case 1:
                            state.Subject.EncodeXXStream();
                            break;
                        case 2:
                            state.Subject.EncodeBase64StreamLines();
                            break;
                        default:
                            byte[] buffer = new byte[20000];
                            int count;
                            while ((count = state.Subject.inputStream.Read(buffer)) > 0)
                            {
                                state.Subject.outputStream.Write(buffer, 0, count);
                            }
                            break;
                    }
                }
                catch (System.IO.IOException)
                {
                    throw new OpmlException(SessionBase.RecordWriteErrorCode, "Could not write to file.");
                }
            }
            finally
            {
                if (state.Subject.inputStream != null)
                {
                    try
                    {
                        state.Subject.inputStream.Close();
                    }
                    catch (System.IO.IOException)
                    {
                    }
                }
                state.Subject.inputStream = null;
                state.Subject.outputStream = null;
            }
        }

        private static void WriteBytes(StreamAdapter output, byte[] data)
        {
            WriteBytes(output, data, 0, data.Length);
        }

        private static void WriteBytes(StreamAdapter output, byte[] data, int offset, int count)
        {
            try
            {
                output.WriteRange(data, offset, count);
            }
            catch (System.Exception e)
            {
                throw new OpmlException(e, SessionBase.RecordWriteErrorCode, "Could not write to file.");
            }
        }

        /// <summary>
        /// The layout is: optional root headers, optional CRLF, then "--boundary". Each part
        /// follows as CRLF, headers, CRLF, body, CRLF, "--boundary". The final delimiter is closed
        /// with "--" and CRLF.
        /// </summary>
        private void WriteMultipart(StreamAdapter output)
        {
            // This call runs even when root headers are not written. It is what creates the
            // boundary and the default content type used below.
            string rootHeaders = BuildHeaderText(currentPart);
            // Root headers are written only when IncludeHeaders is set.
            if (state.IsPresent)
            {
                WriteBytes(output, BufferHelper.UD(rootHeaders));
            }
            // With no parts, nothing after the root headers is written, not even a closing
            // delimiter.
            if (parts.GetCount() > 0)
            {
                if (needsLeadingNewline)
                {
                    WriteBytes(output, SessionBase.CrLfBytes);
                }
                byte[] boundary = BufferHelper.UD("--" + GetCurrentBoundary());
                WriteBytes(output, boundary);
                state.Count = 0;
                // Starting at 1 keeps the progress division non-zero when every part is empty.
                state.Length = 1L;
                for (int i = 0; i < parts.GetCount(); i++)
                {
                    state.Length = state.Length + GetPartSize(i);
                }
                for (int i = 0; i < parts.GetCount(); i++)
                {
                    MimePart part = this.GetPart(i);
                    WriteBytes(output, SessionBase.CrLfBytes);
                    WriteBytes(output, BufferHelper.UD(BuildHeaderText(part)));
                    WriteBytes(output, SessionBase.CrLfBytes);
                    WritePartAt(output, i);
                    WriteBytes(output, SessionBase.CrLfBytes);
                    WriteBytes(output, boundary);
                }
                WriteBytes(output, BufferHelper.UD("--\r\n"));
            }
        }

        /// <summary>
        /// Only the busy check and the flag claim run under the lock. The action itself runs
        /// unlocked, and a second caller gets error 284 instead of waiting.
        /// </summary>
        private void PerformAction(int action)
        {
            lock (SyncRoot)
            {
                if (state.Flags != ActionNone)
                {
                    throw new OpmlException(Busy, "Busy performing current action.");
                }
                state.Flags = action;
            }
            object input = null;
            object output = null;
            try
            {
                try
                {
                    switch (action)
                    {
                        case ActionParseFile:
                            // In this state, currentPart.Body holds the file name. It is saved
                            // before IsRunningOnMono replaces currentPart, and it is restored
                            // afterwards, because WritePart reopens the file from sourceData.
                            this.sourceData = currentPart.Body;
                            string path;
                            if (ValueHelper.MeasureStringLength<string>(Settings.GetCharset(), 692, 673) > 0)
                            {
                                state.RawBytes = BufferHelper.hs(GetCurrentPartValue(), Settings.GetCharset());
                                path = BufferHelper.hT(this.sourceData, Settings.GetCharset());
                            }
                            else
                            {
                                state.RawBytes = BufferHelper.Ux(GetCurrentPartValue());
                                path = BufferHelper.Us(this.sourceData);
                            }
                            input = (StreamAdapter)new ChunkedStream(new FileStreamReader(path));
                            // This clears parts and creates a fresh currentPart. It must run after
                            // the header bytes were taken from the old part, and before
                            // WriteMessage adds the new parts.
                            this.IsRunningOnMono();
                            currentPart.Body = this.sourceData;
                            WriteMessage(input as StreamAdapter, new FileNode(path).Size);
                            break;
                        case ActionParseBuffer:
                            // In this state, Body holds the message bytes themselves. The same
                            // save-and-restore order applies as for a file, since later decoding
                            // reads from sourceData.
                            this.sourceData = currentPart.Body;
                            if (ValueHelper.MeasureStringLength<string>(Settings.GetCharset(), 219, 206) > 0)
                            {
                                state.RawBytes = BufferHelper.hs(GetCurrentPartValue(), Settings.GetCharset());
                            }
                            else
                            {
                                state.RawBytes = BufferHelper.Ux(GetCurrentPartValue());
                            }
                            input = new ByteStream2(currentPart.Body);
                            this.IsRunningOnMono();
                            currentPart.Body = this.sourceData;
                            WriteMessage(input as StreamAdapter, this.sourceData.Length);
                            break;
                        case ActionParseStream:
                            this.sourceData = currentPart.Body;
                            if (ValueHelper.MeasureStringLength<string>(Settings.GetCharset(), 2, 23) > 0)
                            {
                                state.RawBytes = BufferHelper.hs(GetCurrentPartValue(), Settings.GetCharset());
                            }
                            else
                            {
                                state.RawBytes = BufferHelper.Ux(GetCurrentPartValue());
                            }
                            input = state.Issuer;
                            this.IsRunningOnMono();
                            currentPart.Body = this.sourceData;
                            // The stream's reported length serves as the total message length for
                            // progress and for a part with no boundary.
                            WriteMessage(input as StreamAdapter, (input as StreamAdapter).ReadLength());
                            break;
                        case ActionEncodeFile:
                            // For file export, currentPart.Body holds the target file name. For
                            // buffer export, the result replaces Body.
                            output = new ByteTable(new FileOutputStream(BufferHelper.Us(currentPart.Body)));
                            WriteMultipart(output as StreamAdapter);
                            break;
                        case ActionEncodeBuffer:
                            output = new StreamBuffer();
                            WriteMultipart(output as StreamAdapter);
                            currentPart.Body = ((StreamBuffer)output).ToBytes();
                            break;
                        case ActionEncodeStream:
                            output = state.Owner;
                            WriteMultipart((StreamAdapter)output);
                            break;
                        case ActionReset:
                            this.IsRunningOnMono();
                            break;
                    }
                }
                catch (System.IO.IOException)
                {
                    throw new OpmlException(303, "Could not open file.");
                }
            }
            finally
            {
                // A caller-supplied stream from LoadFromStream is left open. Only streams this
                // method opened are closed.
                if (input is StreamAdapter && ActionParseStream != action)
                {
                    try
                    {
                        ((StreamAdapter)input).Close();
                    }
                    catch (System.IO.IOException)
                    {
                    }
                }
                if (output != null)
                {
                    try
                    {
                        ((StreamAdapter)output).Close();
                    }
                    catch (System.IO.IOException)
                    {
                    }
                }
                input = null;
                output = null;
                // RemainingBytes keeps the last action code. The private SourceFile (1) and
                // SourceBuffer (2) constants equal ActionParseFile and ActionParseBuffer, and
                // WritePart also switches on ActionParseStream (6). Renumbering the actions would
                // break where part bodies are re-read from.
                RemainingBytes = action;
                // The flag is cleared in finally, so a failed action does not leave the object
                // busy.
                state.Flags = ActionNone;
            }
        }

        /// <summary>
        /// Notifications are dropped silently when no sink was given.
        /// </summary>
        public void NotifyHandler(int index, string name, byte[] value)
        {
            if (state.Signature != null)
            {
                state.Signature.WritePayloadBlock(index, name, value);
            }
        }

        public void NotifyHandlerIndex(int index)
        {
            if (state.Signature != null)
            {
                state.Signature.WritePayloadCount(index);
            }
        }

        public void AddPart(MimePart part)
        {
            EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(parts, part, 601, '\u024F');
        }
    }
}
