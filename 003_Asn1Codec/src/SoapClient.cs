/*
 * Builds SOAP 1.1 or 1.2 request envelopes from a method name, a method URI, optional header XML,
 * declared namespaces and a list of named parameters, and parses the reply with an XmlParser. The
 * reply becomes either the same parameter list or a fault exception. Each of the six operation
 * methods goes through RunOperation and ExecuteOperation, which take the SyncRoot lock so that
 * only one operation runs at a time, and the finally block clears the running operation. Execute
 * chains WriteRequest, a call to hU(2) and, when parseResponse is set, ParseFault; SendRequest,
 * ReceiveResponse and ProcessFault run those steps one by one, so a caller must keep that order.
 * Most node accessors forward to the parser, and transport callbacks reach the owner only when it
 * implements IIndexedSink.
 */
using System;
using System.Collections;
using System.Threading;

namespace Asn1Codec {
    internal sealed class SoapClient : ClientBase {
        /// <summary>
        /// Error codes raised in this class: 168 when an operation starts while another is running,
        /// 171 and 172 from WriteRequest, 173 when the response body holds a Fault, and 174 when
        /// GetParameterValue finds no match.
        /// </summary>
        public const int BusyErrorCode = 168;
        public const int ReadyErrorCode = 169;
        public const int ParseErrorCode = 170;
        public const int MissingMethodNameError = 171;
        public const int MissingMethodUriError = 172;
        public const int SoapFaultError = 173;
        public const int ParameterNotFoundError = 174;

        /// <summary>
        /// Operation numbers passed to ExecuteOperation; OperationReset also serves as the idle
        /// value of the stored operation, so any nonzero stored value means an operation is
        /// running.
        /// </summary>
        private const int OperationReset = 0;
        private const int OperationExecute = 1;
        private const int OperationInvoke = 2;
        private const int OperationSendRequest = 3;
        private const int OperationReceiveResponse = 4;
        private const int OperationProcessFault = 5;
        /// <summary>
        /// Values of the stored SOAP version; the checks in this class test only for SoapVersion12
        /// and treat any other value as 1.1, except WriteHandshake, which tests for SoapVersion11
        /// exactly.
        /// </summary>
        private const int SoapVersion11 = 0;
        private const int SoapVersion12 = 1;
        /// <summary>
        /// Largest slice copied from a byte parameter per Append in WriteRequest; a 150000-byte
        /// value is written as 65536, 65536 and 18928 bytes.
        /// </summary>
        private const int MaxChunkSize = 65536;
        /// <summary>
        /// Envelope prefix used when no declared namespace matches the current envelope namespace.
        /// </summary>
        private const string DefaultEnvelopePrefix = "SOAP-ENV";

        private const string Soap11EnvelopeNamespace = "http://schemas.xmlsoap.org/soap/envelope/";

        private const string Soap12EnvelopeNamespace = "http://www.w3.org/2003/05/soap-envelope";
        private const string Soap11EncodingStyle = "http://schemas.xmlsoap.org/soap/encoding/";
        private const string Soap12EncodingStyleNone = "http://www.w3.org/2003/05/soap-envelope/encoding/none";

        public const int StateNone = 0;
        public const int StateReady = 1;
        public const int StateBusy = 2;

        /// <summary>
        /// Chooses how parameters and body content are encoded: 0 escapes text values, 1 (the
        /// default) writes raw bytes and escapes attribute text, and any other value writes raw
        /// bytes with unescaped attributes; GetBodyContent also reads it, and there 2 returns
        /// element markup.
        /// </summary>
        private int paramStyle;
        private string encodingStyle;
        private string methodName;
        private string soapAction;
        /// <summary>
        /// Holds TextPayload items: the request parameters before sending, and the children of the
        /// response element after ParseFault has replaced them.
        /// </summary>
        private EntryList parameters;
        private string methodNamespacePrefix;
        /// <summary>
        /// Raw attribute text for the method element's start tag; WriteRequest appends it without
        /// escaping.
        /// </summary>
        private string methodAttributes;
        private XmlParser parser;
        /// <summary>
        /// When false, Execute skips ParseFault after a successful transfer, so the parameter list
        /// keeps the request parameters.
        /// </summary>
        protected internal bool parseResponse;

        /// <summary>
        /// Holds the running operation, the method URI, the header XML, the SOAP version, the name
        /// of the encoding-style attribute and the optional event sink, each read through the
        /// accessors below.
        /// </summary>
        private SoapClientHolders.ClientContext context;

        // 
        // Creates a new instance of the class.
        // 
        public SoapClient(object owner, object config) : base(owner, config) {
            // The context is created first because every later default is stored in it or beside
            // it: SOAP 1.1 with the 1.1 encoding style, empty method name, URI, action and header,
            // method prefix "m", and "encodingStyle" as the attribute name.
            context = new SoapClientHolders.ClientContext();
            this.context.Q = OperationReset;
            paramStyle = 1;
            this.encodingStyle = Soap11EncodingStyle;
            this.context.j = "";
            this.methodName = "";
            this.context.K = "";
            this.soapAction = "";
            this.context.h = SoapVersion11;
            this.parameters = new EntryList();
            this.methodNamespacePrefix = "m";
            this.context.L = "encodingStyle";
            this.methodAttributes = "";
            this.parser = null;
            this.context.S = null;
            this.parseResponse = true;
            // The owner is kept as the event sink only when it implements IIndexedSink; otherwise
            // every callback override at the end of the class drops its event.
            if (owner is IIndexedSink) {
                this.context.S = (IIndexedSink)owner;
            }
            this.iT(0L);
            this.parser = new XmlParser(null, config);
            // Any OpmlException raised while the new parser is set up and the list is emptied is
            // caught here, so construction still reaches the final call.
            try {
                this.parser.SetDocumentFlag(false);
                this.parser.SetBuildDom(true);
                this.SetParameterCount(0);
            }
            catch (OpmlException) {
            }
            this.h(false);
        }

        /// <summary>
        /// The parser is disposed before the base class releases its own resources.
        /// </summary>
        public override void ReleaseResources(bool disposing) {
            if (parser != null)
            {
                parser.Dispose();
            }
            base.ReleaseResources(disposing);
        }

        /// <summary>
        /// Decodes the bytes returned by fi() with DecodeTrimmedNull; ApplyConfigProperty serves
        /// this value as the read-only RequestPacket setting.
        /// </summary>
        public string GetPayload() {
            return PemEncodingHelper.DecodeTrimmedNull(fi());
        }

        /// <summary>
        /// The four parser options are handed to the parser whole; for the other names a get
        /// returns the current text and a set stores the value and returns an empty string.
        /// XSubTree and RequestPacket are read-only here, so a set of either fails both checks and
        /// falls through to the base class, as unknown names do. ParseResponse reads as "True" or
        /// "False" because the bool is concatenated into a string.
        /// </summary>
        protected internal override string ApplyConfigProperty(IConfigReader setting) {
            if (setting.IsNamed("IgnoreBadAttributePrefixes") || setting.IsNamed("IgnoreBadElementPrefixes") || setting.IsNamed("CacheContent") || setting.IsNamed("PreserveWhitespace"))
            {
                return parser.ApplySetting(setting);
            }
            else if (setting.IsNamed("MethodNamespacePrefix"))
            {
                if (setting.IsGet())
                {
                    return methodNamespacePrefix;
                }
                this.methodNamespacePrefix = setting.GetValue();
            }
            else if (setting.IsNamed("EncodingStyleNamespacePrefix"))
            {
                if (setting.IsGet())
                {
                    return context.L;
                }
                this.context.L = setting.GetValue();
            }
            else if (setting.IsNamed("XSubTree") && setting.IsGet())
            {
                return GetNodeText();
            }
            else if (setting.IsNamed("RequestPacket") && setting.IsGet())
            {
                return GetPayload();
            }
            else if (setting.IsNamed("MethodAttributes"))
            {
                if (setting.IsGet())
                {
                    return methodAttributes;
                }
                this.methodAttributes = setting.GetValue();
            }
            else if (setting.IsNamed("ParseResponse"))
            {
                if (setting.IsGet())
                {
                    return "" + parseResponse;
                }
                this.parseResponse = setting.GetBool();
            }
            else
            {
                return base.ApplyConfigProperty(setting);
            }
            return "";
        }

        /// <summary>
        /// Only builds the envelope through WriteRequest; the reply needs a later ReceiveResponse
        /// and then ProcessFault.
        /// </summary>
        public void SendRequest() {
            this.RunOperation(OperationSendRequest);
        }

        public void ProcessFault() {
            this.RunOperation(OperationProcessFault);
        }

        /// <summary>
        /// OperationReset goes to RaiseInterrupted without the lock or the busy check, so it can be
        /// called while another operation runs.
        /// </summary>
        public void Reset() {
            this.RunOperation(OperationReset);
        }

        /// <summary>
        /// Runs OperationInvoke, not OperationReset: it clears the parsed document and the
        /// parameter list and then calls hU(4).
        /// </summary>
        public override void ResetState() {
            this.RunOperation(OperationInvoke);
        }

        public void ReceiveResponse() {
            this.RunOperation(OperationReceiveResponse);
        }

        public void Execute() {
            this.RunOperation(OperationExecute);
        }

        // 
        // Returns the value of the parameter, specified by the name.
        // 
        public string GetParameterValue(string name) {
            // Scans in list order and returns the first item whose name is exactly equal (ordinal,
            // case-sensitive), so a later duplicate is never returned; when nothing matches it
            // throws error 174 and does not return an empty string.
            for (int index = 0; index < parameters.GetCount(); index++) {
                TextPayload parameter = (TextPayload)this.parameters.GetItem(index);
                if (parameter.GetDivFlag() == name)
                {
                    return parameter.GetEncodedText();
                }
            }
            throw new OpmlException(ParameterNotFoundError, "The requested parameter was not found.");
        }

        /// <summary>
        /// Declarations go into the parser's namespace list, which WriteRequest writes on the
        /// Envelope tag and GetEnvelopePrefix searches for the envelope prefix.
        /// </summary>
        public void AddNamespace(string prefix, string uri) {
            this.parser.GetNamespaceList().Add(new NameValueAttribute(uri, prefix));
        }

        public void AddParameter(string name, string value) {
            this.parameters.Add(new TextPayload(name, value));
        }

        /// <summary>
        /// WriteRequest copies byte values in slices unless paramStyle is 0, in which case it
        /// writes their escaped text form.
        /// </summary>
        public void AddBinaryParameter(string name, byte[] data, int length) {
            this.parameters.Add(new TextPayload(name, data, length));
        }

        /// <summary>
        /// Returns the number of the running operation, or OperationReset (0) when idle; these are
        /// operation numbers, not the StateNone, StateReady and StateBusy values.
        /// </summary>
        public int GetOperationState() {
            return context.Q;
        }

        public string GetSoapAction() {
            return soapAction;
        }

        public void SetSoapAction(string value) {
            // Null is stored as an empty string; a later SetMethodName or SetMethodUri overwrites
            // this value whenever the URI or the name is nonempty.
            this.soapAction = value != null ? value : "";
        }

        public string GetMethodName() {
            return methodName;
        }

        /// <summary>
        /// Rebuilds the action as URI + "#" + name whenever either part is nonempty, e.g. URI
        /// "urn:calc" and name "Add" give "urn:calc#Add", and name "Add" with no URI gives "#Add";
        /// when both are empty, the earlier action stays.
        /// </summary>
        public void SetMethodName(string value) {
            this.methodName = value != null ? value : "";
            if (this.context.K.Length > 0 || this.methodName.Length > 0)
            {
                this.soapAction = this.context.K + "#" + this.methodName;
            }
        }

        public string GetMethodUri() {
            return context.K;
        }

        public void SetMethodUri(string value) {
            // The URI is stored in the context, and the action is rebuilt exactly as in
            // SetMethodName; WriteRequest refuses to run while the URI is empty.
            context.K = value != null ? value : "";
            if (this.context.K.Length > 0 || this.methodName.Length > 0)
            {
                this.soapAction = this.context.K + "#" + this.methodName;
            }
        }

        // 
        // Current SOAP version.
        // 
        public int GetSoapVersion() {
            return context.h;
        }

        // 
        // Sets the SOAP version.
        // 
        public void SetSoapVersion(int version) {
            // Moving to 1.2 swaps the encoding style to the 1.2 "none" value only while it still
            // holds the 1.1 default, so a custom style survives; moving back to 1.1 never restores
            // the 1.1 style, and the value is stored without a range check.
            context.h = version;
            if (version == SoapVersion12 && this.encodingStyle == Soap11EncodingStyle)
            {
                this.encodingStyle = Soap12EncodingStyleNone;
            }
        }

        /// <summary>
        /// These accessors forward straight to the parser; the names on the two sides differ, so go
        /// by the parser method called, e.g. GetNodeType returns parser.GetNodeDepth and
        /// GetChildNodes returns the namespace list.
        /// </summary>
        public NameValueAttribute GetAttributeAt(int index) {
            return parser.GetNamespaceNode(index);
        }

        public string GetNodeText() {
            return parser.GetNodeText();
        }

        public string GetNodeValue() {
            return parser.GetNodeInfo();
        }

        public ObjectStack2 GetChildNodes() {
            return this.parser.GetNamespaceList();
        }

        public int GetNodeCount() {
            return parser.GetNamespaceCount();
        }

        public EntryList GetParameters() {
            return parameters;
        }

        public int GetParameterCount() {
            return parameters.GetCount();
        }

        /// <summary>
        /// Rejects a negative count with error 202 before passing it to TruncateTo; every call in
        /// this class passes 0 to empty the list.
        /// </summary>
        private void SetParameterCount(int count) {
            if (count < 0)
            {
                throw new OpmlException(202, "SOAPParamCount must be greater than or equal to 0.");
            }
            this.parameters.TruncateTo(count);
        }

        public void AddParameterItem(TextPayload item) {
            this.parameters.Add(item);
        }

        public string SelectNodeText(string path) {
            return parser.GetXPathText(path);
        }

        public void RemoveParameter(int index) {
            parameters.RemoveAtIndex(index);
        }

        public bool HasNode(string path) {
            return parser.HasXPathMatch(path);
        }

        public bool NodeExists(string path) {
            return parser.SelectNode(path);
        }

        public string GetFirstParameterValue() {
            // Unlike GetParameterValue, this returns an empty string, rather than throwing, when
            // the list is empty or its first item is null.
            if (parameters.GetCount() == 0)
            {
                return "";
            }
            TextPayload first = (TextPayload)parameters.GetItem(0);
            return first != null ? first.GetEncodedText() : "";
        }

        public string GetEncodingStyle() {
            return encodingStyle;
        }

        public void SetEncodingStyle(string value) {
            // An empty style, which includes null, makes WriteRequest leave the encoding-style
            // attribute off the Envelope tag.
            encodingStyle = value != null ? value : "";
        }

        public string GetHeaderXml() {
            return context.j;
        }

        public void SetHeaderXml(string value) {
            // The text is placed unescaped inside the envelope's Header element, and an empty
            // value leaves out the Header element.
            context.j = value != null ? value : "";
        }

        public string GetRawResponse() {
            // Decodes the array from Qo() when it has any bytes and otherwise the one from fi();
            // SendXml parses whichever is chosen.
            object response = this.Qo();
            return PemEncodingHelper.DecodeTrimmedNull((response as byte[]).Length != 0 ? (byte[])response : fi());
        }

        public void SetRequestData(string data) {
            // Passes the text to hd as UTF-8 bytes, or SessionBase.EmptyBytes when it is null.
            hd(data != null ? PemEncodingHelper.EncodeWithCharset(data, "UTF-8") : SessionBase.EmptyBytes);
        }

        public int GetParamStyle() {
            return paramStyle;
        }

        public void SetParamStyle(int value) {
            // Any int is accepted; values other than 0, 1 and 2 make GetBodyContent return an
            // empty string and make WriteRequest write raw bytes with unescaped attributes.
            paramStyle = value;
        }

        public int GetNodeDepth() {
            return parser.GetFlags();
        }

        public void SetPosition(int value) {
            parser.SetFlags(value);
        }

        public ObjectStack2 GetChildList() {
            return parser.GetCurrentNodes();
        }

        public ObjectStack2 GetAttributes() {
            return parser.GetChildNodes();
        }

        public int GetNodeType() {
            return parser.GetNodeDepth();
        }

        public string GetNodeName() {
            return parser.GetNodeValueText();
        }

        public PathNode2 FindNode(string path) {
            return parser.FindNode(path);
        }

        // The namespaces, the current element's attributes and children, and its parent's name, as the DataConnection component reads them.
        public EntryList PC() { return XPathNode.ToNamespaces(parser.GetNamespaceList()); }
        public EntryList PE() { return XPathNode.ToAttributes(parser.GetCurrentNodes()); }
        public EntryList PO() { return XPathNode.FromParsed(parser.GetChildNodes()); }
        public string PX() { return parser.GetNodeLabel(); }

        public string GetNodeTextValue() {
            return parser.GetNodeData();
        }

        public string GetNodeData() {
            return parser.GetNodeContent();
        }

        public bool HasPath(string path) {
            return parser.HasXPathNode(path);
        }

        public string GetPathValue() {
            return parser.GetXPathValue();
        }

        public void SelectPath(string path) {
            parser.CheckXPath(path);
        }

        public string GetCurrentText() {
            return parser.GetNodeKey();
        }

        public string GetBodyContent() {
            string content = "";
            // Style 0 escapes <, > and & but keeps quotes, 1 returns the content as stored, 2
            // wraps it in the element's tags, and any other style returns an empty string.
            switch (paramStyle) {
                case 0:
                    content = EscapeXml(parser.GetNodeContent(), false);
                    break;
                case 1:
                    content = parser.GetNodeContent();
                    break;
                case 2:
                    content = BuildInnerXml();
                    break;
            }
            return content;
        }

        public string GetPathText(string path) {
            return parser.GetAttributeText(path);
        }

        public int GetNodeIndex() {
            return parser.GetCurrentNodes().GetCount();
        }

        public string GetNodeNameAt(int index) {
            return parser.GetNodeName(index);
        }

        public string GetNodeValueAt(int index) {
            return parser.GetNodeValue(index);
        }

        // 
        // Returns the XML markup for the element in its current location.
        // 
        public string BuildInnerXml() {
            // Empty content gives a self-closing tag, e.g. name "x" gives <x/>, while content "5"
            // gives <x>5</x>; the content is inserted as the parser returns it, without escaping.
            if (parser.GetNodeContent().Length > 0) {
                return "<" + parser.GetNodeValueText() + ">" + parser.GetNodeContent() + "</" + parser.GetNodeValueText() + ">";
            }
            return "<" + parser.GetNodeValueText() + "/>";
        }

        public string GetEnvelopeNamespace() {
            if (GetSoapVersion() == SoapVersion12) {
                return Soap12EnvelopeNamespace;
            }
            return Soap11EnvelopeNamespace;
        }

        public string GetContentType() {
            // SOAP 1.2 carries the action inside the media type, e.g. application/soap+xml;
            // action="urn:calc#Add";charset=UTF-8, while 1.1 uses text/xml and sends the action as
            // a SOAPAction header in WriteHandshake.
            if (GetSoapVersion() == SoapVersion12) {
                return "application/soap+xml; action=\"" + soapAction + "\";charset=UTF-8";
            }
            return "text/xml;charset=UTF-8";
        }

        /// <summary>
        /// Public entry to ExecuteOperation, so any number can be passed; numbers other than 0 to 5
        /// pass the busy check, match no case and only mark the client as busy until the finally
        /// block clears it.
        /// </summary>
        public void RunOperation(int operation) {
            ExecuteOperation(operation);
        }

        /// <summary>
        /// Replaces &lt;, &gt; and &amp; with entities, and " with &amp;quot; only when
        /// escapeQuotes is set; every other character is copied, e.g. a&lt;"b" becomes a&amp;lt;"b"
        /// when quotes are not escaped.
        /// </summary>
        private static string EscapeXml(string text, bool escapeQuotes) {
            TextBuilder2 result = new TextBuilder2();
            for (int i = 0; i < text.Length; i++) {
                char current = text[i];
                switch (current) {
                    case '<':
                        result.Append("&lt;");
                        break;
                    case '>':
                        result.Append("&gt;");
                        break;
                    case '&':
                        result.Append("&amp;");
                        break;
                    case '"':
                        if (escapeQuotes) {
                            result.Append("&quot;");
                        }
                        else {
                            result.Append(current);
                        }
                        break;
                    default:
                        result.Append(current);
                        break;
                }
            }
            return result.ToText();
        }

        private void ExecuteOperation(int operation) {
            // Under SyncRoot, any operation other than reset fails with error 168 when one is
            // already running, throws errors still pending from earlier work, and then records
            // itself; the finally block always clears the record under the same lock, so a failed
            // operation does not leave the client busy.
            if (operation == OperationReset) {
                RaiseInterrupted();
            }
            else {
                lock (SyncRoot) {
                    if (this.context.Q != OperationReset) {
                        throw new OpmlException(BusyErrorCode, "Busy performing current operation.");
                    }
                    ((SessionBase)this).ThrowPendingErrors();
                    this.context.Q = operation;
                }
                try {
                    try {
                        switch (operation) {
                            case OperationExecute:
                                WriteRequest();
                                try {
                                    hU(2);
                                }
                                catch (OpmlException ex) {
                                    // When hU throws error 151 and IndexOfString on fa() with
                                    // "xml" returns a position, the response is loaded through
                                    // hd(Qo()) and parsed, so a SOAP fault in the body raises
                                    // error 173 in place of 151; if ParseFault returns normally,
                                    // the original exception is rethrown.
                                    if (ex.GetCode() == 151 && nsoftware.core.CHTTPContextWrapper.IndexOfString<string, string>(base.fa(), "xml", 180, '\u009F') >= 0) {
                                        hd(Qo());
                                        ParseFault();
                                    }
                                    throw ex;
                                }
                                if (parseResponse) {
                                    ParseFault();
                                }
                                break;
                            case OperationInvoke:
                                // Passes empty bytes to hd, discards the parsed document and
                                // empties the parameter list before calling hU(4).
                                hd(SessionBase.EmptyBytes);
                                this.parser.ResetDocument();
                                this.SetParameterCount(0);
                                hU(4);
                                break;
                            case OperationSendRequest:
                                WriteRequest();
                                break;
                            // Unlike Execute, this path never parses a successful reply;
                            // ProcessFault must run afterwards to read parameters or a fault.
                            case OperationReceiveResponse:
                                try {
                                    hU(2);
                                }
                                catch (OpmlException ex) {
                                    if (ex.GetCode() == 151 && nsoftware.core.CHTTPContextWrapper.IndexOfString<string, string>(base.fa(), "xml", 752, '˛') >= 0) {
                                        hd(Qo());
                                        ParseFault();
                                    }
                                    throw ex;
                                }
                                hd(SessionBase.EmptyBytes);
                                break;
                            case OperationProcessFault:
                                ParseFault();
                                break;
                        }
                    }
                    catch (OpmlException ex) {
                        // Every OpmlException from the steps above, SOAP faults included, passes
                        // empty bytes to hd and goes to SetError instead of leaving here; the
                        // finally block throws through ThrowPendingErrors when PendingError is
                        // set.
                        hd(SessionBase.EmptyBytes);
                        SetError(ex);
                    }
                }
                finally {
                    lock (SyncRoot) {
                        this.context.Q = OperationReset;
                        if (PendingError != null) {
                            // A pending timeout error calls ProcessConnection(false, false) before
                            // the pending errors are thrown.
                            if (PendingError.GetCode() == SessionBase.TimeoutErrorCode) {
                                ProcessConnection(false, false);
                            }
                            ((SessionBase)this).ThrowPendingErrors();
                        }
                    }
                }
            }
        }

        protected internal override void WriteHandshake(TextBuilder2 headers) {
            // Only SOAP 1.1 gets the header line, ended by CRLF and holding the action exactly as
            // stored, e.g. SOAPAction: urn:calc#Add.
            if (GetSoapVersion() == SoapVersion11) {
                headers.Append("SOAPAction: " + soapAction + "\r\n");
            }
        }

        private string GetEnvelopePrefix() {
            // Returns the prefix of the first declaration whose value equals the current envelope
            // namespace, ignoring case, or "SOAP-ENV" when none does.
            string envelopeNamespace = GetEnvelopeNamespace();
            for (int i = 0; i < GetChildNodes().GetCount(); ++i) {
                NameValueAttribute declaration = (NameValueAttribute)GetChildNodes().GetAt(i);
                if (PemEncodingHelper.EqualsIgnoreCase(envelopeNamespace, declaration.GetValue())) {
                    return declaration.GetProductLabel();
                }
            }
            return DefaultEnvelopePrefix;
        }

        protected internal void AddParameterWithType(string name, string attributes, string value) {
            AddParameterItem(new TextPayload(name, value, attributes));
        }

        /// <summary>
        /// Checks the method name and URI first (errors 171 and 172), passes GetContentType() to hs
        /// only when fD() is empty, and then builds the whole envelope in memory before handing its
        /// bytes to hd. For prefix SOAP-ENV, method prefix m, name Add and URI urn:calc, the body
        /// reads &lt;SOAP-ENV:Body&gt;&lt;m:Add
        /// xmlns:m="urn:calc"&gt;...&lt;/m:Add&gt;&lt;/SOAP-ENV:Body&gt;.
        /// </summary>
        protected internal void WriteRequest() {
            if (methodName.Length == 0) {
                throw new OpmlException(MissingMethodNameError, "No method name. Please specify a valid MethodName.");
            }
            if (context.K.Length == 0) {
                throw new OpmlException(MissingMethodUriError, "No method URI. Please specify a valid MethodURI.");
            }
            if (fD().Length == 0) {
                this.hs(GetContentType());
            }

            string prefix = GetEnvelopePrefix();
            string envelopeNamespace = GetEnvelopeNamespace();

            ByteBuffer3 request = new ByteBuffer3();
            request.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            // The envelope namespace is declared on the Envelope tag with the chosen prefix, and a
            // nonempty encoding style is written as prefix:name, the name coming from the
            // EncodingStyleNamespacePrefix setting, e.g. SOAP-ENV:encodingStyle="...".
            request.Append("<" + prefix + ":Envelope xmlns:" + prefix + "=\"" + envelopeNamespace + "\"");
            if (encodingStyle.Length > 0) {
                request.Append(" " + prefix + ":" + context.L + "=\"" + encodingStyle + "\"");
            }

            // Each other declaration is added as an xmlns attribute; declarations for which
            // IsMatch(envelopeNamespace) is true are left out, since the Envelope tag above
            // already declares that namespace.
            for (int i = 0; i < parser.GetNamespaceCount(); ++i) {
                NameValueAttribute declaration = parser.GetNamespaceNode(i);
                if (!declaration.IsMatch(envelopeNamespace)) {
                    request.Append(" xmlns:" + declaration.GetProductLabel() + "=\"" + declaration.GetValue() + "\"");
                }
            }
            request.Append(">");

            if (context.j.Length > 0) {
                request.Append("<" + prefix + ":Header>" + context.j + "</" + prefix + ":Header>");
            }
            request.Append("<" + prefix + ":Body><");
            if (methodNamespacePrefix.Length > 0) {
                request.Append(methodNamespacePrefix + ":");
            }
            request.Append(methodName);
            // Always true at this point because of the URI check above; the declaration takes the
            // method prefix, or is a plain default xmlns when the prefix is empty.
            if (context.K.Length > 0) {
                request.Append(" xmlns");
                if (methodNamespacePrefix.Length > 0) {
                    request.Append(":" + methodNamespacePrefix);
                }
                request.Append("=\"" + context.K + "\"");
            }
            if (methodAttributes != null && methodAttributes.Length > 0) {
                // A space is put before the attribute text unless MatchStrings reports a match
                // against a single space.
                if (!TripleDesHelper.MatchStrings<string, string>(methodAttributes, " ", 863, 876)) {
                    request.Append(" ");
                }
                request.Append(methodAttributes);
            }
            request.Append(">");

            // Each parameter becomes one element named by its TextPayload name; null items are
            // skipped, a null name gives an empty tag name, and nonempty attributes get a leading
            // space and, in style 1 only, escaping that includes quotes.
            for (int i = 0; i < parameters.GetCount(); ++i) {
                TextPayload parameter = (TextPayload)parameters.GetItem(i);
                if (parameter == null) {
                    continue;
                }

                string name = parameter.GetDivFlag();
                if (name == null) {
                    name = "";
                }

                string attributes = parameter.ContributorUri();
                if (attributes == null) {
                    attributes = "";
                }
                else if (attributes.Length > 0) {
                    if (paramStyle == 1) {
                        attributes = EscapeXml(attributes, true);
                    }
                    attributes = " " + attributes;
                }
                request.Append("<" + name + attributes + ">");

                int length = parameter.GetLength();
                // A zero-length value gives an empty element such as <a></a>; style 0 writes the
                // escaped text form, and every other style copies the bytes in slices of at most
                // MaxChunkSize.
                if (length == 0) {
                    request.Append("");
                }
                else if (paramStyle == 0) {
                    string value = parameter.GetEncodedText();
                    value = EscapeXml(value, false);
                    request.Append(value);
                }
                else {
                    int offset = 0, remaining = length;
                    while (remaining > 0) {
                        int chunkSize = remaining > MaxChunkSize ? MaxChunkSize : remaining;
                        request.Append(parameter.GetBytes(offset, chunkSize));
                        remaining -= chunkSize;
                        offset += chunkSize;
                    }
                }
                request.Append("</" + name + ">");
            }

            // The closing tag repeats the method prefix and name used in the opening tag.
            if (methodNamespacePrefix.Length > 0) {
                request.Append("</" + methodNamespacePrefix + ":");
            }
            else {
                request.Append("</");
            }
            request.Append(methodName + "></" + prefix + ":Body>");
            request.Append("</" + prefix + ":Envelope>");
            hd(request.r());
        }

        protected internal void SendXml() {
            // Parses the text from GetRawResponse into the parser's document; the true argument is
            // passed straight to ParseElement.
            parser.ParseElement(GetRawResponse(), true);
        }

        protected internal void ParseFault() {
            // A Fault element in Body is left selected and raises error 173. Otherwise the list is
            // emptied and refilled from the children of Body's first element, e.g.
            // <m:AddResponse><r a="1">5</r></m:AddResponse> gives one parameter r with content 5
            // and attributes a="1". When Body has no child, the list stays empty.
            SendXml();

            if (this.parser.HasXPathNode("/Envelope/Body/Fault")) {
                this.parser.CheckXPath("/Envelope/Body/Fault");
                throw new OpmlException(SoapFaultError, "SOAP Fault. See the FaultCode or FaultString property for details.");
            }
            this.SetParameterCount(0);
            if (!(this.parser.SelectNode("/Envelope/Body/[1]"))) {
                return;
            }

            // The child count is read once, while Body's first element is selected, because each
            // SelectNode below moves the selection to a child and GetChildNodes would then
            // describe that child; XPath positions start at 1.
            int count = this.parser.GetChildNodes().GetCount();
            for (int index = 1; index <= count; index++) {
                if (!(this.parser.SelectNode("/Envelope/Body/[1]/[" + index + "]"))) {
                    break;
                }

                TextBuilder2 attributes = new TextBuilder2();
                bool first = true;
                // Attributes of the selected child are joined as key="value" pairs separated by
                // single spaces, with the values copied unescaped, e.g. a="1" b="2".
                for (int i = 0; i < this.parser.GetCurrentNodes().GetCount(); i++) {
                    SettingEntry attribute = (SettingEntry)this.parser.GetCurrentNodes().GetAt(i);
                    if (!first) {
                        attributes.Append(' ');
                    }
                    attributes.Append(attribute.GetKey()).Append("=\"").Append(attribute.GetValue()).Append("\"");
                    first = false;
                }
                parameters.Add(new TextPayload(this.parser.GetNodeValueText(), this.parser.GetNodeContent(), attributes.ToText()));
            }
        }

        public string GetFaultCode() {
            // For SOAP 1.2, returns Code/Value followed by a space and the Subcode/Value found
            // relative to it, when there is one, e.g. "env:Sender m:BadInput"; for 1.1 it returns
            // faultcode. Missing nodes give an empty string, and each node found is left selected.
            string faultCode = "";
            if (GetSoapVersion() == SoapVersion12) {
                if (this.parser.HasXPathNode("/Envelope/Body/Fault/Code/Value")) {
                    this.parser.CheckXPath("/Envelope/Body/Fault/Code/Value");
                    faultCode = this.parser.GetNodeContent();
                    if (this.parser.HasXPathNode("../Subcode/Value")) {
                        this.parser.CheckXPath("../Subcode/Value");
                        faultCode = faultCode + " " + this.parser.GetNodeContent();
                    }
                }
            }
            else if (this.parser.HasXPathNode("/Envelope/Body/Fault/faultcode")) {
                this.parser.CheckXPath("/Envelope/Body/Fault/faultcode");
                faultCode = this.parser.GetNodeContent();
            }
            return faultCode;
        }

        public string GetFaultString() {
            // The remaining fault readers follow one pattern: the element names differ between
            // SOAP 1.2 and 1.1 (Reason/Text or faultstring, Role or faultactor, Detail or detail),
            // a missing node gives an empty string, and a node that is found is left selected.
            if (GetSoapVersion() == SoapVersion12) {
                if (this.parser.HasXPathNode("/Envelope/Body/Fault/Reason/Text")) {
                    this.parser.CheckXPath("/Envelope/Body/Fault/Reason/Text");
                    return this.parser.GetNodeContent();
                }
            }
            else if (this.parser.HasXPathNode("/Envelope/Body/Fault/faultstring")) {
                this.parser.CheckXPath("/Envelope/Body/Fault/faultstring");
                return this.parser.GetNodeContent();
            }
            return "";
        }

        public string GetFaultActor() {
            if (GetSoapVersion() == SoapVersion12) {
                if (this.parser.HasXPathNode("/Envelope/Body/Fault/Role")) {
                    this.parser.CheckXPath("/Envelope/Body/Fault/Role");
                    return this.parser.GetNodeContent();
                }
            }
            else if (this.parser.HasXPathNode("/Envelope/Body/Fault/faultactor")) {
                this.parser.CheckXPath("/Envelope/Body/Fault/faultactor");
                return this.parser.GetNodeContent();
            }
            return "";
        }

        public string GetFaultErrorCode() {
            if (GetSoapVersion() == SoapVersion12) {
                if (this.parser.HasXPathNode("/Envelope/Body/Fault/Detail/errorcode")) {
                    this.parser.CheckXPath("/Envelope/Body/Fault/Detail/errorcode");
                    return this.parser.GetNodeContent();
                }
            }
            else if (this.parser.HasXPathNode("/Envelope/Body/Fault/detail/errorcode")) {
                this.parser.CheckXPath("/Envelope/Body/Fault/detail/errorcode");
                return this.parser.GetNodeContent();
            }
            return "";
        }

        public string GetFaultErrorString() {
            if (GetSoapVersion() == SoapVersion12) {
                if (this.parser.HasXPathNode("/Envelope/Body/Fault/Detail/errorstring")) {
                    this.parser.CheckXPath("/Envelope/Body/Fault/Detail/errorstring");
                    return this.parser.GetNodeContent();
                }
            }
            else if (this.parser.HasXPathNode("/Envelope/Body/Fault/detail/errorstring")) {
                this.parser.CheckXPath("/Envelope/Body/Fault/detail/errorstring");
                return this.parser.GetNodeContent();
            }
            return "";
        }

        public override void RaiseConnectionError(int code, string text) {
            // Each callback override forwards its arguments to the owner's sink and does nothing
            // when the owner did not implement IIndexedSink.
            if (context.S != null) {
                context.S.WriteIndexedTag(code, text);
            }
        }

        public override void RaiseStatus(string name, int count, string type, string extra) {
            // The extra argument is not passed on to the sink.
            if (context.S != null) {
                context.S.WriteIndexedNamed(name, count, type);
            }
        }

        public override void ReportFlags(string name, bool[] values) {
            if (context.S != null) {
                context.S.WriteIndexedFlags(name, values);
            }
        }

        public override void RaiseClosed(int code, string text) {
            if (context.S != null) {
                context.S.WriteIndexedKey(code, text);
            }
        }

        public override void ReportPair(string name, string value) {
            if (context.S != null) {
                context.S.WriteIndexedPair(name, value);
            }
        }

        public override void ReportRecord(string first, string second, string third, string fourth, string fifth, bool flag) {
            if (context.S != null) {
                context.S.WriteIndexedRecord(first, second, third, fourth, fifth, flag);
            }
        }

        public override void OnProgress(int direction) {
            // Only direction 1 is forwarded, and other directions are dropped; OnDataWritten and
            // OnFinished apply the same filter.
            if (direction == 1) {
                if (context.S != null) {
                    context.S.WriteIndexedNumber(direction);
                }
            }
        }

        public override void OnDataWritten(int direction, long position, byte[] data) {
            if (direction == 1) {
                if (context.S != null) {
                    context.S.WriteIndexedBlock(direction, position, -1, data);
                }
            }
        }

        public override void OnFinished(int direction) {
            if (direction == 1) {
                if (context.S != null) {
                    context.S.WriteIndexedCount(direction);
                }
            }
        }

        public override void OnErrorReported(int code, string text) {
            if (context.S != null) {
                context.S.WriteIndexedValue(code, text);
            }
        }

        public override void ReportTriple(int code, string name, string value) {
            if (context.S != null) {
                context.S.WriteIndexedRange(code, name, value);
            }
        }

        /// <summary>
        /// A plain holder whose constructor assigns nothing, so every field starts as null or zero.
        /// </summary>
        internal sealed class RequestState {
            internal ArrayList Items;
            internal string Key;
            internal int Index;
            internal EntryList Arguments;
            internal WaitCallback Callback;

            internal RequestState() {
            }
        }
    }
}
