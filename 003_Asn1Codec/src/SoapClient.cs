using System;
using System.Collections;
using System.Threading;

namespace Asn1Codec {
    internal sealed class SoapClient : ClientBase {
        public const int BusyErrorCode = 168;
        public const int ReadyErrorCode = 169;
        public const int ParseErrorCode = 170;
        public const int MissingMethodNameError = 171;
        public const int MissingMethodUriError = 172;
        public const int SoapFaultError = 173;
        public const int ParameterNotFoundError = 174;

        private const int OperationReset = 0;
        private const int OperationExecute = 1;
        private const int OperationInvoke = 2;
        private const int OperationSendRequest = 3;
        private const int OperationReceiveResponse = 4;
        private const int OperationProcessFault = 5;
        private const int SoapVersion11 = 0;
        private const int SoapVersion12 = 1;
        private const int MaxChunkSize = 65536;
        private const string DefaultEnvelopePrefix = "SOAP-ENV";

        private const string Soap11EnvelopeNamespace = "http://schemas.xmlsoap.org/soap/envelope/";

        private const string Soap12EnvelopeNamespace = "http://www.w3.org/2003/05/soap-envelope";
        private const string Soap11EncodingStyle = "http://schemas.xmlsoap.org/soap/encoding/";
        private const string Soap12EncodingStyleNone = "http://www.w3.org/2003/05/soap-envelope/encoding/none";

        public const int StateNone = 0;
        public const int StateReady = 1;
        public const int StateBusy = 2;

        private int paramStyle;
        private string encodingStyle;
        private string methodName;
        private string soapAction;
        private EntryList parameters;
        private string methodNamespacePrefix;
        private string methodAttributes;
        private XmlParser parser;
        protected internal bool parseResponse;

        private zt.ClientContext context;

        // 
        // Creates a new instance of the class.
        // 
        public SoapClient(object owner, object config) : base(owner, config) {
            context = new zt.ClientContext();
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
            if (owner is IChunkWriter2) {
                this.context.S = (IChunkWriter2)owner;
            }
            this.ie(0L);
            this.parser = new XmlParser(null, config);
            try {
                this.parser.SetUnbalancedAllowed(true);
                this.parser.SetBuildDom(true);
                this.SetParameterCount(0);
            }
            catch (OpmlException) {
            }
            this.O(false);
        }

        public override void ReleaseResources(bool disposing) {
            if (parser != null)
            {
                parser.Dispose();
            }
            base.ReleaseResources(disposing);
        }

        public string GetPayload() {
            return PemEncodingHelper.TrimNulTerminator(xW());
        }

        protected internal override string ApplyConfigProperty(IConfigReader setting) {
            if (setting.X("IgnoreBadAttributePrefixes") || setting.X("IgnoreBadElementPrefixes") || setting.X("CacheContent") || setting.X("PreserveWhitespace"))
            {
                return parser.ApplySetting(setting);
            }
            else if (setting.X("MethodNamespacePrefix"))
            {
                if (setting.t())
                {
                    return methodNamespacePrefix;
                }
                this.methodNamespacePrefix = setting.b();
            }
            else if (setting.X("EncodingStyleNamespacePrefix"))
            {
                if (setting.t())
                {
                    return context.L;
                }
                this.context.L = setting.b();
            }
            else if (setting.X("XSubTree") && setting.t())
            {
                return GetNodeText();
            }
            else if (setting.X("RequestPacket") && setting.t())
            {
                return GetPayload();
            }
            else if (setting.X("MethodAttributes"))
            {
                if (setting.t())
                {
                    return methodAttributes;
                }
                this.methodAttributes = setting.b();
            }
            else if (setting.X("ParseResponse"))
            {
                if (setting.t())
                {
                    return "" + parseResponse;
                }
                this.parseResponse = setting.u();
            }
            else
            {
                return base.ApplyConfigProperty(setting);
            }
            return "";
        }

        public void SendRequest() {
            this.RunOperation(OperationSendRequest);
        }

        public void ProcessFault() {
            this.RunOperation(OperationProcessFault);
        }

        public void Reset() {
            this.RunOperation(OperationReset);
        }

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
            for (int index = 0; index < parameters.GetCount(); index++) {
                TextPayload parameter = (TextPayload)this.parameters.GetItem(index);
                if (parameter.GetText() == name)
                {
                    return parameter.CloneText();
                }
            }
            throw new OpmlException(ParameterNotFoundError, "The requested parameter was not found.");
        }

        public void AddNamespace(string prefix, string uri) {
            this.parser.GetNamespaceList().Add(new NameValueAttribute(uri, prefix));
        }

        public void AddParameter(string name, string value) {
            this.parameters.Add(new TextPayload(name, value));
        }

        public void AddBinaryParameter(string name, byte[] data, int length) {
            this.parameters.Add(new TextPayload(name, data, length));
        }

        public int GetOperationState() {
            return context.Q;
        }

        public string GetSoapAction() {
            return soapAction;
        }

        public void SetSoapAction(string value) {
            this.soapAction = value != null ? value : "";
        }

        public string GetMethodName() {
            return methodName;
        }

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
            context.h = version;
            if (version == SoapVersion12 && this.encodingStyle == Soap11EncodingStyle)
            {
                this.encodingStyle = Soap12EncodingStyleNone;
            }
        }

        public NameValueAttribute GetAttributeAt(int index) {
            return parser.GetNamespaceAt(index);
        }

        public string GetNodeText() {
            return parser.GetNodeText();
        }

        public string GetNodeValue() {
            return parser.GetNodeValue();
        }

        public EntryList GetChildNodes() {
            object namespaces = this.parser.GetNamespaceList();
            return namespaces as EntryList;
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
            return parser.GetAttributeOrEmpty(path);
        }

        public void RemoveParameter(int index) {
            parameters.RemoveAtIndex(index);
        }

        public bool HasNode(string path) {
            return parser.HasElement(path);
        }

        public bool NodeExists(string path) {
            return parser.HasXPathTarget(path);
        }

        public string GetFirstParameterValue() {
            if (parameters.GetCount() == 0)
            {
                return "";
            }
            TextPayload first = (TextPayload)parameters.GetItem(0);
            return first != null ? first.CloneText() : "";
        }

        public string GetEncodingStyle() {
            return encodingStyle;
        }

        public void SetEncodingStyle(string value) {
            encodingStyle = value != null ? value : "";
        }

        public string GetHeaderXml() {
            return context.j;
        }

        public void SetHeaderXml(string value) {
            context.j = value != null ? value : "";
        }

        public string GetRawResponse() {
            object response = this.yH();
            return PemEncodingHelper.TrimNulTerminator((response as byte[]).Length != 0 ? (byte[])response : xW());
        }

        public void SetRequestData(string data) {
            WK(data != null ? PemEncodingHelper.EncodeUtf8Bytes(data) : SessionBase.v);
        }

        public int GetParamStyle() {
            return paramStyle;
        }

        public void SetParamStyle(int value) {
            paramStyle = value;
        }

        public int GetNodeDepth() {
            return parser.GetOptions();
        }

        public void SetPosition(int value) {
            parser.SetOptions(value);
        }

        public EntryList GetChildList() {
            return (EntryList)parser.GetNodeList();
        }

        public EntryList GetAttributes() {
            return (EntryList)parser.GetChildNodes();
        }

        public int GetNodeType() {
            return parser.GetNodeIndex();
        }

        public string GetNodeName() {
            return parser.GetNodePrefix();
        }

        public XPathNode FindNode(string path) {
            return parser.SelectNode(path) as XPathNode;
        }

        public string GetNodeTextValue() {
            return parser.GetNodeUri();
        }

        public string GetNodeData() {
            return parser.GetNodeContent();
        }

        public bool HasPath(string path) {
            return parser.HasXPathNode(path);
        }

        public string GetPathValue() {
            return parser.GetCurrentXPath();
        }

        public void SelectPath(string path) {
            parser.ValidateXPath(path);
        }

        public string GetCurrentText() {
            return parser.GetNodeKey();
        }

        public string GetBodyContent() {
            string content = "";
            switch (paramStyle) {
                case 0:
                    content = EscapeXml(parser.GetNodeAttributes(), false);
                    break;
                case 1:
                    content = parser.GetNodeAttributes();
                    break;
                case 2:
                    content = BuildInnerXml();
                    break;
            }
            return content;
        }

        public string GetPathText(string path) {
            return parser.GetAttributeValueByName(path);
        }

        public int GetNodeIndex() {
            return parser.GetAttributeCount();
        }

        public string GetNodeNameAt(int index) {
            return parser.GetAttributeNameAt(index);
        }

        public string GetNodeValueAt(int index) {
            return parser.GetAttributeValueAt(index);
        }

        // 
        // Returns the XML markup for the element in its current location.
        // 
        public string BuildInnerXml() {
            if (parser.GetNodeAttributes().Length > 0) {
                return "<" + parser.GetNodePrefix() + ">" + parser.GetNodeAttributes() + "</" + parser.GetNodePrefix() + ">";
            }
            return "<" + parser.GetNodePrefix() + "/>";
        }

        public string GetEnvelopeNamespace() {
            if (GetSoapVersion() == SoapVersion12) {
                return Soap12EnvelopeNamespace;
            }
            return Soap11EnvelopeNamespace;
        }

        public string GetContentType() {
            if (GetSoapVersion() == SoapVersion12) {
                return "application/soap+xml; action=\"" + soapAction + "\";charset=UTF-8";
            }
            return "text/xml;charset=UTF-8";
        }

        public void RunOperation(int operation) {
            ExecuteOperation(operation);
        }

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
            if (operation == OperationReset) {
                DJ();
            }
            else {
                lock (aqf) {
                    if (this.context.Q != OperationReset) {
                        throw new OpmlException(BusyErrorCode, "Busy performing current operation.");
                    }
                    xo();
                    this.context.Q = operation;
                }
                try {
                    try {
                        switch (operation) {
                            case OperationExecute:
                                WriteRequest();
                                try {
                                    WL(2);
                                }
                                catch (OpmlException ex) {
                                    if (ex.GetCode() == 151 && nsoftware.core.CHTTPContextWrapper.IndexOfString<string, string>(base.xA(), "xml", 180, '\u009F') >= 0) {
                                        WK(yH());
                                        ParseFault();
                                    }
                                    throw ex;
                                }
                                if (parseResponse) {
                                    ParseFault();
                                }
                                break;
                            case OperationInvoke:
                                WK(SessionBase.v);
                                this.parser.CompleteNode();
                                this.SetParameterCount(0);
                                WL(4);
                                break;
                            case OperationSendRequest:
                                WriteRequest();
                                break;
                            case OperationReceiveResponse:
                                try {
                                    WL(2);
                                }
                                catch (OpmlException ex) {
                                    if (ex.GetCode() == 151 && nsoftware.core.CHTTPContextWrapper.IndexOfString<string, string>(base.xA(), "xml", 752, '˛') >= 0) {
                                        WK(yH());
                                        ParseFault();
                                    }
                                    throw ex;
                                }
                                WK(SessionBase.v);
                                break;
                            case OperationProcessFault:
                                ParseFault();
                                break;
                        }
                    }
                    catch (OpmlException ex) {
                        WK(SessionBase.v);
                        ReportError(ex);
                    }
                }
                finally {
                    lock (aqf) {
                        this.context.Q = OperationReset;
                        if (aqc != null) {
                            if (aqc.r() == 201) {
                                SD();
                            }
                            IsFlagSet();
                        }
                    }
                }
            }
        }

        protected internal override void WriteHandshake(TextBuilder2 headers) {
            if (GetSoapVersion() == SoapVersion11) {
                headers.Append("SOAPAction: " + soapAction + "\r\n");
            }
        }

        private string GetEnvelopePrefix() {
            string envelopeNamespace = GetEnvelopeNamespace();
            for (int i = 0; i < GetChildNodes().GetCount(); ++i) {
                NameValueAttribute declaration = (NameValueAttribute)GetChildNodes().PeekItem(i);
                if (PemEncodingHelper.EqualsIgnoreCase(envelopeNamespace, declaration.GetOsMajor())) {
                    return declaration.GetTag();
                }
            }
            return DefaultEnvelopePrefix;
        }

        protected internal void AddParameterWithType(string name, string attributes, string value) {
            AddParameterItem(new TextPayload(name, value, attributes));
        }

        protected internal void WriteRequest() {
            if (methodName.Length == 0) {
                throw new OpmlException(MissingMethodNameError, "No method name. Please specify a valid MethodName.");
            }
            if (context.K.Length == 0) {
                throw new OpmlException(MissingMethodUriError, "No method URI. Please specify a valid MethodURI.");
            }
            if (PemEncodingHelper.IsNullOrShort(xj())) {
                this.Wy(GetContentType());
            }

            string prefix = GetEnvelopePrefix();
            string envelopeNamespace = GetEnvelopeNamespace();

            ByteBuffer3 request = new ByteBuffer3();
            request.f("UTF-8");
            request.O("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
            request.O("<" + prefix + ":Envelope xmlns:" + prefix + "=\"" + envelopeNamespace + "\"");
            if (encodingStyle.Length > 0) {
                request.O(" " + prefix + ":" + context.L + "=\"" + encodingStyle + "\"");
            }

            for (int i = 0; i < parser.GetNamespaceCount(); ++i) {
                NameValueAttribute declaration = parser.GetNamespaceAt(i);
                if (!declaration.MatchesValue(envelopeNamespace)) {
                    request.O(" xmlns:" + declaration.GetTag() + "=\"" + declaration.GetOsMajor() + "\"");
                }
            }
            request.O(">");

            if (context.j.Length > 0) {
                request.O("<" + prefix + ":Header>" + context.j + "</" + prefix + ":Header>");
            }
            request.O("<" + prefix + ":Body><");
            if (methodNamespacePrefix.Length > 0) {
                request.O(methodNamespacePrefix + ":");
            }
            request.O(methodName);
            if (context.K.Length > 0) {
                request.O(" ");
                if (methodNamespacePrefix.Length > 0) {
                    request.O(":" + methodNamespacePrefix);
                }
                request.O("=\"" + context.K + "\"");
            }
            if (methodAttributes != null && methodAttributes.Length > 0) {
                if (!TripleDesHelper.MatchStrings<string, string>(methodAttributes, " ", 863, 876)) {
                    request.O(" ");
                }
                request.O(methodAttributes);
            }
            request.O(">");

            for (int i = 0; i < parameters.GetCount(); ++i) {
                TextPayload parameter = (TextPayload)parameters.GetItem(i);
                if (parameter == null) {
                    continue;
                }

                string name = parameter.GetText();
                if (name == null) {
                    name = "";
                }

                string attributes = parameter.GetLabel();
                if (attributes == null) {
                    attributes = "";
                }
                else if (attributes.Length > 0) {
                    if (paramStyle == 1) {
                        attributes = EscapeXml(attributes, true);
                    }
                    attributes = " " + attributes;
                }
                request.O("<" + name + attributes + ">");

                int length = parameter.GetLength();
                if (length == 0) {
                    request.O("");
                }
                else if (paramStyle == 0) {
                    string value = parameter.CloneText();
                    value = EscapeXml(value, false);
                    request.O(value);
                }
                else {
                    int offset = 0, remaining = length;
                    while (remaining > 0) {
                        int chunkSize = remaining > MaxChunkSize ? MaxChunkSize : remaining;
                        request.K(parameter.GetBytes(offset, chunkSize));
                        remaining -= chunkSize;
                        offset += chunkSize;
                    }
                }
                request.O("</" + name + ">");
            }

            if (methodNamespacePrefix.Length > 0) {
                request.O("</" + methodNamespacePrefix + ":");
            }
            else {
                request.O("</");
            }
            request.O(methodName + "></" + prefix + ":Body>");
            request.O("</" + prefix + ":Envelope>");
            WK(request.r());
        }

        protected internal void SendXml() {
            parser.WriteElement(GetRawResponse(), false);
        }

        protected internal void ParseFault() {
            SendXml();

            if (this.parser.HasXPathNode("/Envelope/Body/Fault")) {
                this.parser.ValidateXPath("/Envelope/Body/Fault");
                throw new OpmlException(SoapFaultError, "SOAP Fault. See the FaultCode or FaultString property for details.");
            }
            this.SetParameterCount(0);
            if (!(this.parser.HasXPathTarget("/Envelope/Body/[1]"))) {
                return;
            }

            int count = this.parser.GetChildNodes().GetCount();
            for (int index = 1; index <= count; index++) {
                if (!(this.parser.HasXPathTarget("/Envelope/Body/[1]/[" + index + "]"))) {
                    break;
                }

                TextBuilder2 attributes = new TextBuilder2();
                bool first = true;
                for (int i = 0; i < this.parser.attributeList.GetCount(); i++) {
                    SettingEntry attribute = (SettingEntry)this.parser.attributeList.GetItem(i);
                    if (!first) {
                        attributes.Append(' ');
                    }
                    attributes.Append(attribute.GetLocalName()).Append("=\"").Append(attribute.GetValue()).Append("\"");
                    first = false;
                }
                parameters.Add(new TextPayload(this.parser.GetNodePrefix(), this.parser.GetNodeAttributes(), attributes.ToText()));
            }
        }

        public string GetFaultCode() {
            string faultCode = "";
            if (GetSoapVersion() == SoapVersion12) {
                if (this.parser.HasXPathNode("/Envelope/Body/Fault/Code/Value")) {
                    this.parser.ValidateXPath("/Envelope/Body/Fault/Code/Value");
                    faultCode = this.parser.GetNodeAttributes();
                    if (this.parser.HasXPathNode("../Subcode/Value")) {
                        this.parser.ValidateXPath("../Subcode/Value");
                        faultCode = faultCode + " " + this.parser.GetNodeAttributes();
                    }
                }
            }
            else if (this.parser.HasXPathNode("/Envelope/Body/Fault/faultcode")) {
                this.parser.ValidateXPath("/Envelope/Body/Fault/faultcode");
                faultCode = this.parser.GetNodeAttributes();
            }
            return faultCode;
        }

        public string GetFaultString() {
            if (GetSoapVersion() == SoapVersion12) {
                if (this.parser.HasXPathNode("/Envelope/Body/Fault/Reason/Text")) {
                    this.parser.ValidateXPath("/Envelope/Body/Fault/Reason/Text");
                    return this.parser.GetNodeAttributes();
                }
            }
            else if (this.parser.HasXPathNode("/Envelope/Body/Fault/faultstring")) {
                this.parser.ValidateXPath("/Envelope/Body/Fault/faultstring");
                return this.parser.GetNodeAttributes();
            }
            return "";
        }

        public string GetFaultActor() {
            if (GetSoapVersion() == SoapVersion12) {
                if (this.parser.HasXPathNode("/Envelope/Body/Fault/Role")) {
                    this.parser.ValidateXPath("/Envelope/Body/Fault/Role");
                    return this.parser.GetNodeAttributes();
                }
            }
            else if (this.parser.HasXPathNode("/Envelope/Body/Fault/faultactor")) {
                this.parser.ValidateXPath("/Envelope/Body/Fault/faultactor");
                return this.parser.GetNodeAttributes();
            }
            return "";
        }

        public string GetFaultErrorCode() {
            if (GetSoapVersion() == SoapVersion12) {
                if (this.parser.HasXPathNode("/Envelope/Body/Fault/Detail/errorcode")) {
                    this.parser.ValidateXPath("/Envelope/Body/Fault/Detail/errorcode");
                    return this.parser.GetNodeAttributes();
                }
            }
            else if (this.parser.HasXPathNode("/Envelope/Body/Fault/detail/errorcode")) {
                this.parser.ValidateXPath("/Envelope/Body/Fault/detail/errorcode");
                return this.parser.GetNodeAttributes();
            }
            return "";
        }

        public string GetFaultErrorString() {
            if (GetSoapVersion() == SoapVersion12) {
                if (this.parser.HasXPathNode("/Envelope/Body/Fault/Detail/errorstring")) {
                    this.parser.ValidateXPath("/Envelope/Body/Fault/Detail/errorstring");
                    return this.parser.GetNodeAttributes();
                }
            }
            else if (this.parser.HasXPathNode("/Envelope/Body/Fault/detail/errorstring")) {
                this.parser.ValidateXPath("/Envelope/Body/Fault/detail/errorstring");
                return this.parser.GetNodeAttributes();
            }
            return "";
        }

        public override void ReportIndexedText(int code, string text) {
            if (context.S != null) {
                context.S.L(code, text);
            }
        }

        public override void ReportElement(string name, int count, string type, string extra) {
            if (context.S != null) {
                context.S.A(name, count, type);
            }
        }

        public override void ReportFlags(string name, bool[] values) {
            if (context.S != null) {
                context.S.W(name, values);
            }
        }

        public override void ReportIntText(int code, string text) {
            base.ReportIntText(code, text);
            if (context.S != null) {
                context.S.N(code, text);
            }
        }

        public override void ReportPair(string name, string value) {
            if (context.S != null) {
                context.S.k(name, value);
            }
        }

        public override void ReportRecord(string first, string second, string third, string fourth, string fifth, bool flag) {
            if (context.S != null) {
                context.S.v(first, second, third, fourth, fifth, flag);
            }
        }

        public override void OnProgress(int direction) {
            if (direction == 1) {
                if (context.S != null) {
                    context.S.O(direction);
                }
            }
        }

        public override void OnDataWritten(int direction, long position, byte[] data) {
            if (direction == 1) {
                if (context.S != null) {
                    context.S.P(direction, position, aud[direction].Q(position));
                }
            }
        }

        public override void OnFinished(int direction) {
            if (direction == 1) {
                if (context.S != null) {
                    context.S.j(direction);
                }
            }
        }

        public override void OnErrorReported(int code, string text) {
            if (context.S != null) {
                context.S.g(code, text);
            }
        }

        public override void ReportTriple(int code, string name, string value) {
            if (context.S != null) {
                context.S.G(code, name, value);
            }
        }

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
