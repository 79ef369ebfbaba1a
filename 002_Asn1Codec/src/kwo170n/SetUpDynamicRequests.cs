/*
 * Connects a feed-element model to SOAP. Settings are read and written through requests to an
 * "appSettings" section, backed by a shared static cache. An incoming SOAP body is flattened into
 * the "_input" element, and a reply envelope or fault is written from collected result items. A
 * WSDL is generated for the same operation. The response writer and the WSDL generator both take
 * the operation name from nRY.w(), and both choose between a generic attribute-list item shape and
 * a per-column shape, so the advertised schema and the written reply follow the same columns.
 * Small helpers compare file timestamps and hold namespace fragments and plain field sets.
 */
using System;
using System.Collections;
namespace kwo170n {
    /// <summary>
    /// Exposes settings stored under keys built from "settings:" and a name. Reads go through
    /// LoadSettings, which sends GET or GETIFNEW to the "appSettings" section and returns the
    /// static cachedSettings. Writes send SET or DELETE and then drop the cache. The lock and the
    /// cache are static and shared by every instance, so a write through one instance makes the
    /// next read on any instance issue a full GET.
    /// </summary>
    internal sealed class nRT : Zi, iu {
        public const string k = "_settings";
        private const string SettingsSection = "appSettings";
        private const string SettingsName = "settings";
        /// <summary>
        /// h is cleared and then assigned the context, and f is set to "_settings", the same value
        /// as the public constant k.
        /// </summary>
        public nRT(nnH context) {
            h = null;
            this.h = context;
            this.f = nRT.k;
        }
        /// <summary>
        /// Ignores both arguments and returns a new instance on the same context. Because all
        /// settings state is static, the new instance sees the same cache.
        /// </summary>
        public override IFeedElement xI(string name, bool flag) {
            object item = new nRT(this.h);
            return item as IFeedElement;
        }
        /// <summary>
        /// Accepts an optional "#index" suffix. For example, "color#3" reads the third value of
        /// color. With no suffix, or when parsing throws (the exception is swallowed), the index
        /// stays 1, and FK is also given 1 as its fallback. A name that StringTools.jd flags skips
        /// the split and goes straight to lY.
        /// </summary>
        public override string xk(string name, bool flag) {
            int index = 1;
            if (!StringTools.jd(name)) {
                // Only the first two parts are used, so anything after a second '#' is dropped.
                string[] parts = (string[])Asn1Codec.StringUtil.SplitTrimmed(name, true, '#');
                name = parts[0];
                if (parts.Length > 1) {
                    try {
                        index = StringTools.FK(parts[1], 1);
                    } catch (Exception) {
                    }
                }
            }
            return this.lY(name, flag, index);
        }
        /// <summary>
        /// The index is 1-based, matching the loops in this file that read values from 1 up to the
        /// count. A value that is not a string comes back as null through the as cast.
        /// </summary>
        public override string lY(string name, bool flag, int index) {
            object value = LoadSettings(this.h, this).L(TwoPartConcatProxy.B<string, string>("settings:", name, '˚', 714), index);
            return value as string;
        }
        /// <summary>
        /// A ua thrown while loading or reading becomes null, so a failed load and a missing entry
        /// both yield null. Other exception types propagate.
        /// </summary>
        public override p xU(string name, bool flag) {
            try {
                return LoadSettings(this.h, this).xU(TwoPartConcatProxy.B<string, string>("settings:", name, '¾', 174), flag);
            } catch (ua) {
                return null;
            }
        }
        /// <summary>
        /// Builds one SET request holding the prefixed key and the value, and sends it under the
        /// SyncRoot lock. The cache is dropped afterwards, so the next read sends GET rather than
        /// GETIFNEW.
        /// </summary>
        public override void xo(string name, string value) {
            IFeedElement request = this.h.m();
            request.xo("action", "SET");
            request.xo(TwoPartConcatProxy.B<string, string>("settings:", name, 'Ř', 328), value);
            object syncRoot;
            // Yd.w is paired with the Monitor.Exit in the finally block. Dispatch and ClearCache
            // run between them, and a failing dispatch still reaches the release.
            Yd.w<object>(syncRoot = SyncRoot, 371, 324);
            try {
                Dispatch(this.h, SettingsSection, request, this);
                ClearCache();
            } finally {
                System.Threading.Monitor.Exit(syncRoot);
            }
        }
        /// <summary>
        /// Lists setting names that match name, with an empty name widened to "*". The "settings:"
        /// prefix is cut from each returned key. Any exception, including a failed load, is logged
        /// through "log.service", and the names gathered so far are returned, so the result is
        /// never null.
        /// </summary>
        public override p xp(string name, bool flag) {
            p result = new p();
            if (StringTools.jd(name)) {
                name = "*";
            }
            try {
                p names = LoadSettings(this.h, this).m(TwoPartConcatProxy.B<string, string>("settings:", name, 'ȡ', 561));
                object enumerator = FgQ.R<ArrayList>(names, 'u', 72);
                try {
                    while (((IEnumerator)enumerator).MoveNext()) {
                        object current = ((IEnumerator)enumerator).Current;
                        // The cut starts one past the value aR.h gives for "settings". If that
                        // value is the length 8, the offset is 9, and "settings:color" becomes
                        // "color".
                        ListAddProxy.R<object, ArrayList>(result, RjB.m<string>((string)current, aR.h<string>(SettingsName, 'Ʉ', 'ȡ') + 1, 935, 916), 23, 116);
                    }
                } finally {
                    // The enumerator is disposed when it implements IDisposable, even if adding a
                    // name throws.
                    IDisposable disposable = enumerator as IDisposable;
                    if (disposable != null) {
                        disposable.Dispose();
                    }
                }
            } catch (Exception ex) {
                iM log = (iM)this.h.yt("log.service");
                log.In(ex);
            }
            return result;
        }
        /// <summary>
        /// Removes one setting by sending DELETE with an empty value, then drops the cache. Names
        /// containing ':' are rejected with ua before any request is built.
        /// </summary>
        public override void RW(string name) {
            if (StringIndexOfProxy.V<string>(name, ':', 'Ú', 151) > -1) {
                throw new ua("clearAttr", "The Settings item only supports delete one attribute at one time.");
            }
            IFeedElement request = this.h.m();
            request.xo("action", "DELETE");
            request.xo(TwoPartConcatProxy.B<string, string>("settings:", name, '̪', 826), "");
            object syncRoot;
            Yd.w<object>(syncRoot = SyncRoot, 706, 757);
            try {
                Dispatch(this.h, SettingsSection, request, this);
                ClearCache();
            } finally {
                System.Threading.Monitor.Exit(syncRoot);
            }
        }
        /// <summary>
        /// Copies every attribute of source into one SET request. Each value of each attribute is
        /// added under a key made of "settings:", the name and a trailing "#". An attribute with
        /// values a and b therefore adds two entries under that same key, in order. Only one
        /// dispatch is made, after the loop, and flag is not used.
        /// </summary>
        public override void xY(IFeedElement source, bool flag) {
            IFeedElement request = this.h.m();
            request.xo("action", "SET");
            object enumerator = FgQ.R<ArrayList>(source.m("*"), '£', 158);
            try {
                while (((IEnumerator)enumerator).MoveNext()) {
                    object current = ((IEnumerator)enumerator).Current;
                    object attributeName = nXk.Y<object>(current, 192, '\u008D');
                    // The count is re-read on each pass. Values are read with 1-based indexes,
                    // hence i + 1, and the name for the read is fetched again from current through
                    // a separate nXk.Y call.
                    for (int i = 0; i < source.O(attributeName as string); i++) {
                        object value = source.L(nXk.Y<object>(current, 942, 'ϣ'), i + 1);
                        request.xo(RvB.J<string, string, string>("settings:", attributeName as string, "#", 'ǟ', 489), value as string);
                    }
                }
            } finally {
                IDisposable disposable = enumerator as IDisposable;
                if (disposable != null) {
                    disposable.Dispose();
                }
            }
            // Locking matches xo: the dispatch and the cache drop happen under SyncRoot, which is
            // released in finally.
            object syncRoot;
            Yd.w<object>(syncRoot = SyncRoot, 535, 544);
            try {
                Dispatch(this.h, SettingsSection, request, this);
                ClearCache();
            } finally {
                System.Threading.Monitor.Exit(syncRoot);
            }
        }
        /// <summary>
        /// Returns how many values the prefixed setting has in the loaded settings. Unlike in xU,
        /// errors from loading are not caught here.
        /// </summary>
        public override int xt(string name, bool flag) {
            int count = LoadSettings(this.h, this).O(TwoPartConcatProxy.B<string, string>("settings:", name, 'Ƹ', 424));
            return count;
        }
        /// <summary>
        /// Receives a dispatch result and, under SyncRoot, replaces the static cache with a new
        /// element filled from result through xY. This is the only method that stores a non-null
        /// cache, so LoadSettings returns something other than null only once a result has come
        /// through here.
        /// </summary>
        public void lq(nnH context, IFeedElement result) {
            object syncRoot;
            Yd.w<object>(syncRoot = SyncRoot, 561, 518);
            try {
                cachedSettings = this.h.m();
                cachedSettings.xY(result, false);
            } finally {
                MonitorExitProxy.e<object>(syncRoot, 619, 'ȟ');
            }
        }
        /// <summary>
        /// Nulls the shared cache under SyncRoot, so the next LoadSettings sends GET instead of
        /// GETIFNEW.
        /// </summary>
        private static void ClearCache() {
            object syncRoot;
            Yd.w<object>(syncRoot = SyncRoot, 704, 759);
            try {
                cachedSettings = null;
            } finally {
                MonitorExitProxy.e<object>(syncRoot, 714, 'ʾ');
            }
        }
        /// <summary>
        /// Sends GET when nothing is cached and GETIFNEW otherwise, then returns whatever
        /// cachedSettings holds after Dispatch. All of this happens under SyncRoot, so a concurrent
        /// ClearCache cannot null the field between the dispatch and the return. If no new result
        /// arrives, the earlier cache is returned, which is null on the very first call.
        /// </summary>
        private static IFeedElement LoadSettings(nnH context, iu owner) {
            object syncRoot;
            Yd.w<object>(syncRoot = SyncRoot, 965, 1010);
            try {
                IFeedElement request = context.m();
                request.xo("action", (cachedSettings == null ? "GET" : "GETIFNEW"));
                Dispatch(context, SettingsSection, request, owner);
                return cachedSettings;
            } finally {
                MonitorExitProxy.e<object>(syncRoot, 334, 'ĺ');
            }
        }
        /// <summary>
        /// Hands the section, request and owner to the context, together with a fresh element from
        /// context.m() and a null last argument. Every call in this class passes this instance as
        /// owner.
        /// </summary>
        private static void Dispatch(nnH context, string section, IFeedElement request, iu owner) {
            context.y(section, request, owner, context.m(), (IFeedElement)null);
        }
        /// <summary>
        /// Shared by all instances. Every read and write of cachedSettings outside the static
        /// constructor happens while this lock is held.
        /// </summary>
        private static object SyncRoot;
        private static IFeedElement cachedSettings;
        static nRT() {
            SyncRoot = new object();
            cachedSettings = null;
        }
    }
    /// <summary>
    /// Turns the body of an incoming SOAP request into attributes of the context's "_input"
    /// element, one value per finished element, so later steps can read request values by element
    /// name.
    /// </summary>
    internal sealed class nRj : uj {
        /// <summary>
        /// Builds the ua message from the exception's nXk.Y value, prefixed with "Failure parsing
        /// SOAP: ".
        /// </summary>
        private string FormatParseError(Exception error) {
            object message = nXk.Y<object>(error, 244, '¹');
            return TwoPartConcatProxy.B<string, string>("Failure parsing SOAP: ", message as string, 'ʺ', 682);
        }
        private void ParsePacket(string packet, IFeedElement target) {
            try {
                SoapHandler handler = new SoapHandler(target);
                vY parser = new vY(handler, new object());
                parser.@as(false);
                parser.ak(packet);
            } catch (Exception ex) {
                throw new ua("mirorel:parse_soap_packet", this.FormatParseError(ex));
            }
        }
        public IFeedElement lh(nnH context, nki request) {
            IFeedElement input = (IFeedElement)context.yk("_input");
            input.RW("*");
            input.xo("@soap", "@soap");
            try {
                this.ParsePacket(request.Rh(), input);
            } catch (System.IO.IOException ex) {
                throw new ua("mirorel:soap_input_check", this.FormatParseError(ex));
            }
            return input;
        }
        public nRj() {
        }

        /// <summary>
        /// Collects character data into a buffer created with size 16. When the l callback fires,
        /// it stores that text under the element's name. The x callback empties the buffer, so only
        /// text received after the last x call is stored. Callbacks with empty bodies ignore their
        /// events.
        /// </summary>
        private sealed class SoapHandler : vM {
            private IFeedElement target;
            private nkT.s state;
            public SoapHandler(IFeedElement target) {
                state = new nkT.s();
                state.y = new EF(16);
                this.target = target;
            }
            public void lk(string text) {
                state.y.l(text);
            }
            public void lt(string text) {
            }
            /// <summary>
            /// Stores the buffered text as the next numbered value of name. For a prefixed name it
            /// also stores the text under the part after the colon that t finds, so lookups work
            /// with or without the prefix. For example, one "&lt;m:City&gt;Oslo&lt;/m:City&gt;"
            /// adds "m:City#1" and "City#1", both "Oslo"; a second City would add "#2" entries.
            /// Names flagged by CO.m are skipped, and errors are swallowed so one bad element does
            /// not stop the parse.
            /// </summary>
            public void l(string uri, string name, string qualifiedName, bool flag) {
                if (CO.m(name)) {
                    return;
                }
                try {
                    int count = this.target.O(name);
                    object key = StringConcatProxy.K<object, object, object>(name, '#', count + 1, 'ʽ', 749);
                    this.target.xo(key as string, nXk.Y<object>(state.y, 792, '͕'));
                    int colon = MelmeTro.OdataOps.DeleteTable.t<string, string>(name, ":", 518, 588);
                    if (colon != -1) {
                        name = Ek.n(name, colon + 1);
                        count = this.target.O(name);
                        key = StringConcatProxy.K<object, object, object>(name, '#', count + 1, 'ʓ', 707);
                        this.target.xo(key as string, nXk.Y<object>(state.y, 951, 'Ϻ'));
                    }
                    // Emptying the buffer here keeps one element's text out of the next element's
                    // value.
                    state.y.j(0);
                } catch (Exception) {
                }
            }
            public void lU(string text) {
            }
            public void R(int number, string text) {
            }
            public void Y(string name, string[] values) {
            }
            public void lW(string text) {
            }
            public void lp(string text) {
            }
            public void ln(string text) {
            }
            public void k(string name, string value) {
            }
            /// <summary>
            /// Resets the buffer so that text appearing before a nested element is not stored with
            /// it.
            /// </summary>
            public void x(string uri, string name, string qualifiedName, bool flag) {
                state.y.j(0);
            }
            public void t(string name, string value) {
            }
        }
    }
    /// <summary>
    /// Writes the SOAP reply for an operation. Iq picks the operation description, lq gathers
    /// result items, lG records an error, and Io writes an envelope holding either the items or a
    /// fault to the context's output. The state shared by these calls lives in the aO.abe instance
    /// created by the constructor, so Io must run after the items or the error have been delivered.
    /// </summary>
    internal sealed class nRw : iZ, iu {
        internal const string A = "http://schemas.xmlsoap.org/soap/envelope/";
        /// <summary>
        /// Holds the context element that is read for "_opname". It is filled from context.X() on
        /// the first Iq call and kept for later calls.
        /// </summary>
        public IFeedElement r;
        private aO.abe state;
        /// <summary>
        /// Writes the opening tag of the response element, followed by the namespace string that
        /// the generated WSDL also uses as its target namespace.
        /// </summary>
        private void WriteResponseStart(string elementName) {
            this.state.q.l('<').l(elementName).l("").l("http://www.vendor.example/ns?BeldeVio/v2/anonymous/").l("'>");
        }
        private void WriteEnvelopeStart(nnH context) {
            this.state.q.l("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
            this.state.q.l("<soap:Envelope xmlns:soap='").l(nRw.A).l("'>").l("<soap:Body>");
        }
        private void WriteElementEnd(string elementName) {
            this.state.q.l("</").l(elementName).l(">");
        }
        private void WriteEnvelopeEnd() {
            this.state.q.l("</soap:Body></soap:Envelope>");
        }
        /// <summary>
        /// Appends the element returned by IFeedElement.f(result, false) to the item list, which Io
        /// writes out in order.
        /// </summary>
        public void lq(nnH context, IFeedElement result) {
            object copy = IFeedElement.f(result, false);
            ListAddProxy.R<object, ArrayList>(this.state.x, (IFeedElement)copy, 306, 337);
        }
        /// <summary>
        /// Writes the whole envelope in one pass. With no recorded error, a response element named
        /// from nRY.w() plus "Response" wraps every collected item in collection order. Once lG has
        /// stored an error, the items are skipped and only a fault is written. The text is then
        /// sent by WriteResponse.
        /// </summary>
        public void Io(nnH context) {
            this.WriteEnvelopeStart(context);
            if (this.state.K == null) {
                string responseName = TwoPartConcatProxy.B<string, string>(nRY.w(), "Response", 'ʃ', 659);
                this.WriteResponseStart(responseName);
                for (int i = 0; i < this.state.x.R(); i++) {
                    this.WriteItem((IFeedElement)this.state.x.c(i));
                }
                this.WriteElementEnd(responseName);
            } else {
                this.WriteFault();
            }
            this.WriteEnvelopeEnd();
            this.WriteResponse(context);
        }
        /// <summary>
        /// Converts the accumulated text with Su.hT and, when the context's cub is an Eg, writes
        /// the bytes to it and calls R. If cub is not an Eg, nothing is written and no error is
        /// raised. Failures become ua with code "mirorel:soap_repsonse", carrying the text from
        /// vk.L.
        /// </summary>
        private void WriteResponse(nnH context) {
            try {
                object data = Su.hT(nXk.Y<object>(this.state.q, 53, 'x'));
                Eg output = context.cub as Eg;
                if (output != null) {
                    output.c(data as byte[]);
                    output.R();
                }
            } catch (Exception ex) {
                throw new ua("mirorel:soap_repsonse", TwoPartConcatProxy.B<string, string>("Unable to write SOAP to the response.The write failed because of the following error.", vk.L(ex), 'Ĭ', 316));
            }
        }
        /// <summary>
        /// Recording an error switches Io to fault output. The collected items stay in the list but
        /// are not written.
        /// </summary>
        public void lG(nnH context, ua error) {
            this.state.K = error;
        }
        /// <summary>
        /// Writes one Item element. When the operation lists no output columns, or exactly one
        /// column named "*", every attribute becomes an Attr with a Name and one Value per value.
        /// Otherwise each output column becomes an element repeated once per value, so an attribute
        /// with three values yields three sibling elements.
        /// </summary>
        private void WriteItem(IFeedElement item) {
            this.state.q.l("<Item>");
            p names = item.m("*");
            if (names.R() > 0) {
                // RaF.I is applied to the names only when there is at least one.
                RaF.I<ArrayList>(names, 609, 515);
            }
            bool allAttributes = this.state.f.a == null || this.state.f.a.R() == 1 && StringEqualsProxy.Q<string, string>(((CL)this.state.f.a.c(0)).H, "*", 182, 140);
            if (allAttributes) {
                for (int i = 0; i < names.R(); i++) {
                    this.state.q.l("<Attr>").l("<Name");
                    string attributeName = (string)names.c(i);
                    int colon = StringIndexOfProxy.V<string>(attributeName, ':', '-', 96);
                    // Because the test is colon > 0, a name starting with ':' gets no prefix
                    // declaration. When the item knows no namespace for the prefix, a fixed
                    // namespace string is used, so the declaration is never empty.
                    if (colon > 0) {
                        string prefix = Ek.M(attributeName, 0, colon);
                        string namespaceUri = item.Rn(prefix);
                        if (namespaceUri == null) {
                            namespaceUri = "http://backend.userland.com/rss2";
                        }
                        this.state.q.l("").l(prefix).l("='").l(namespaceUri).l("'");
                    }
                    this.state.q.l(">").l(attributeName).l("</Name>");
                    // Value indexes run from 1 to the count, and each value passes through CO.X
                    // before it is written.
                    for (int v = 1; v <= item.O(attributeName); v++) {
                        string value = CO.X(item.L(attributeName, v));
                        this.state.q.l("<Value>").l(value).l("</Value>");
                    }
                    this.state.q.l("</Attr>");
                }
            } else {
                for (int i = 0; i < this.state.f.a.R(); i++) {
                    CL column = (CL)this.state.f.a.c(i);
                    // The element name is the column's X, or H when X is null or aR.h gives 0 for
                    // it. When FRC.F matches "#", the last character is then cut.
                    string elementName = column.X;
                    if (elementName == null || aR.h<string>(elementName, '˹', 'ʜ') == 0) {
                        elementName = column.H;
                    }
                    if (FRC.F<string, string>(elementName, "#", 828, 774)) {
                        elementName = Ek.M(elementName, 0, aR.h<string>(elementName, 'ϖ', 'γ') - 1);
                    }
                    // The attribute is read using the name passed through Http2ConnectionState.T,
                    // while the written tag uses the name without that step.
                    for (int v = 1; v <= item.O(Http2ConnectionState.T<string>(elementName, 490, 'Ǎ')); v++) {
                        string value = CO.X(item.L(Http2ConnectionState.T<string>(elementName, 1003, 'ό'), v));
                        this.state.q.l("<").l(elementName).l(">").l(value).l("</").l(elementName).l(">");
                    }
                }
            }
            this.state.q.l("</Item>");
        }
        /// <summary>
        /// Chooses "soap:Client" when the error's O() matches "soap:Client" or "Client" under CO.g,
        /// and "soap:Server" otherwise. The fault carries the vk.L text passed through CO.X,
        /// followed by the nXk.Y value inside detail.
        /// </summary>
        private void WriteFault() {
            string faultCode = "soap:Server";
            if (CO.g("soap:Client", this.state.K.O()) || CO.g("Client", this.state.K.O())) {
                faultCode = "soap:Client";
            }
            this.state.q.l("<soap:Fault>").l("<faultcode>").l(faultCode).l("</faultcode>").l("").l(CO.X(vk.L(this.state.K))).l("").l("<detail>").l(nXk.Y<object>(this.state.K, 626, 'ȿ')).l("</detail>").l("</soap:Fault>");
        }
        /// <summary>
        /// Finds the operation whose columns drive WriteItem. If context.cty.cnr holds entries, it
        /// takes the operation from Q() on it. Otherwise it looks up the operation named by r's
        /// "_opname" in context.cty.Y. If neither path runs, state.f keeps its earlier value, which
        /// is null after construction.
        /// </summary>
        public void Iq(nnH context) {
            if (this.r == null) {
                this.r = context.X();
            }
            if (context.cty.cnr.x() > 0) {
                nEC operation = (nEC)context.cty.cnr.Q();
                if (operation != null) {
                    // An operation whose P() result is not an nnS sets state.f to null through the
                    // as cast.
                    this.state.f = operation.P() as nnS;
                }
            } else {
                string operationName = (string)this.r.xW("_opname", false);
                if (operationName != null) {
                    this.state.f = (nnS)context.cty.Y.K(operationName);
                }
            }
        }
        /// <summary>
        /// Sets up the empty item list and buffers, and leaves f and r null until Iq fills them.
        /// </summary>
        public nRw() {
            this.state = new aO.abe();
            this.state.x = new p();
            this.state.q = new EF();
            this.state.h = new CX();
            this.state.m = new nk();
            this.state.f = null;
            this.r = null;
        }
    }
    /// <summary>
    /// Builds a WSDL document describing a single document/literal operation. The operation is
    /// named from the current request path, and its request and response schemas are generated from
    /// the operation's input and output columns.
    /// </summary>
    internal sealed class nRY {
        internal const string n = "soapReq";
        internal const string u = "soapResp";
        internal const string t = "http://schemas.xmlsoap.org/soap/http";
        internal const string d = "http://schemas.xmlsoap.org/wsdl/soap/";
        internal const string E = "tns";
        internal const string P = "http://schemas.xmlsoap.org/wsdl/";
        internal const string Y = "http://www.w3.org/2001/XMLSchema";
        internal const string k = "http://www.vendor.example/ns?BeldeVio/v2/anonymous/";
        /// <summary>
        /// Takes the path of the current request's address, passes it through CO.bu and cuts at the
        /// first '.' after position 0. For example, if CO.bu returns "GetOrders.aspx", the name is
        /// "GetOrders". Without a current request, or when any step throws, "MIRORELCall" is used.
        /// nRw names its response element from this same value.
        /// </summary>
        internal static string w() {
            if (nFg.y() != null) {
                object request = nFg.y().Re();
                try {
                    Epk address = new Epk(((nki)request).Rj());
                    string name = CO.bu(address.P());
                    int dot = StringIndexOfProxy.V<string>(name, '.', '4', 121);
                    if (dot > 0) {
                        name = Ek.M(name, 0, dot);
                    }
                    return name;
                } catch (Exception) {
                }
            }
            return "MIRORELCall";
        }
        public string S(nnS operation, IFeedElement input) {
            string serviceUrl = this.GetServiceUrl();
            string targetNamespace = nRY.k;
            string operationName = nRY.w();
            string responseName = TwoPartConcatProxy.B<string, string>(operationName, "Response", 'Ν', 909);
            EF builder = new EF();
            builder.l("<definitions name='MelmeTro' ").l("targetNamespace='").l(targetNamespace).l("' ").l("").l(targetNamespace).l("' ").l("").l(nRY.d).l("' ").l("").l(nRY.P).l("'>\r\n");
            builder.l("<types>\r\n");
            this.WriteSchema(builder, operationName, responseName, operation.b, operation.a, input);
            builder.l("</types>\r\n");
            this.WriteMessage(builder, nRY.n, TwoPartConcatProxy.B<string, string>("tns:", operationName, 'ˤ', 756));
            this.WriteMessage(builder, nRY.u, TwoPartConcatProxy.B<string, string>("tns:", responseName, 'Ǽ', 492));
            this.WritePortType(builder, operationName, nRY.n, nRY.u);
            this.WriteBinding(builder, operationName);
            this.WriteService(builder, operationName, operation.OperationTitle, TwoPartConcatProxy.B<string, string>(serviceUrl, "?@soap=", 'Ƈ', 407));
            builder.l("</definitions>");
            return builder.ToString();
        }
        private string GetServiceUrl() {
            object url = CO.g();
            return (string)url;
        }
        /// <summary>
        /// Returns true when input has more than one attribute; WriteSchema then lists only the
        /// columns that input actually carries.
        /// </summary>
        private bool HasMultipleAttributes(IFeedElement input) {
            return input.m("*").R() > 1;
        }
        /// <summary>
        /// Declares document style with literal bodies. The soapAction is the target namespace,
        /// then '#', then the operation name.
        /// </summary>
        private void WriteBinding(EF builder, string operationName) {
            builder.l("<binding name='").l(operationName).l("Binding' ").l("type='").l(nRY.E).l(':').l(operationName).l("PortType'>\r\n").l("<soap:binding transport='").l(nRY.t).l("'/>\r\n").l("<operation name='").l(operationName).l("'>\r\n").l("<soap:operation style='document' soapAction='").l(nRY.k).l('#').l(operationName).l("'/>\r\n").l("<input>").l("<soap:body use='literal'/>").l("</input>\r\n").l("<output>").l("<soap:body use='literal'/>").l("</output>\r\n").l("</operation>\r\n").l("</binding>\r\n");
        }
        private void WriteMessage(EF builder, string messageName, string elementName) {
            builder.l("<message name='").l(messageName).l("'>\r\n").l("<part name='parameters' element='").l(elementName).l("'/>\r\n").l("</message>\r\n");
        }
        private void WritePortType(EF builder, string operationName, string inputMessage, string outputMessage) {
            builder.l("<portType name='").l(operationName).l("PortType'>\r\n").l("<operation name='").l(operationName).l("'>\r\n").l("<input message='").l(nRY.E).l(':').l(inputMessage).l("'/>\r\n").l("<output message='").l(nRY.E).l(':').l(outputMessage).l("'/>\r\n").l("</operation>\r\n").l("</portType>\r\n");
        }
        /// <summary>
        /// Declares the two item shapes that nRw.WriteItem writes. If any output column is named
        /// "*", the generic Attr and Item types are declared, with Name and a repeatable Value.
        /// Otherwise a named Item type gets one element per output column. The request element
        /// always has one element per input column.
        /// </summary>
        private void WriteSchema(EF builder, string operationName, string responseName, p inputs, p outputs, IFeedElement input) {
            bool multiple = this.HasMultipleAttributes(input);
            builder.l("<schema targetNamespace='").l(nRY.k).l("' ").l("").l(nRY.Y).l("' ").l("elementFormDefault='qualified'>\r\n");
            bool wildcard = false;
            for (int i = 0; i < outputs.R(); i++) {
                if (StringEqualsProxy.Q<string, string>(((CL)outputs.c(i)).H, "*", 424, 402)) {
                    wildcard = true;
                }
            }
            if (wildcard) {
                builder.l("<complexType name='MIRORELAttr'>\r\n").l("<sequence>\r\n").l("<element name='Name' type='string' />\r\n").l("<element name='Value' type='string' minOccurs='0' maxOccurs='unbounded' />\r\n").l("</sequence>\r\n").l("</complexType>\r\n").l("<complexType name='MIRORELItem'>\r\n").l("<sequence>\r\n").l("<element name='Attr' type='tns:MIRORELAttr' minOccurs='0' maxOccurs='unbounded' />\r\n").l("</sequence>\r\n").l("</complexType>\r\n");
            } else {
                builder.l(RvB.J<string, string, string>("<complexType name='", responseName, "Item'>\r\n", '\u03A2', 916)).l("<sequence>\r\n");
                for (int i = 0; i < outputs.R(); i++) {
                    CL column = (CL)outputs.c(i);
                    string columnName = column.H;
                    int count = 0;
                    try {
                        count = input.O(columnName);
                    } catch (Exception) {
                    }
                    // With several input attributes, a column is listed only if input holds at
                    // least one value for it; with one attribute or none, every column is listed.
                    // A lookup that throws counts as zero.
                    if (!multiple || count > 0) {
                        string maxOccurs = "1";
                        // A '#' after position 0 marks a repeatable column: the last character is
                        // cut and maxOccurs becomes unbounded, so "Tag#" yields element Tag with
                        // no upper limit. Every element is optional through minOccurs 0.
                        if (StringIndexOfProxy.V<string>(columnName, '#', 'Α', 988) > 0) {
                            columnName = Ek.M(columnName, 0, aR.h<string>(columnName, 'ǃ', 'Ʀ') - 1);
                            maxOccurs = "unbounded";
                        }
                        string[] parts = new string[7];
                        parts[0] = "<element name='";
                        parts[1] = columnName;
                        parts[2] = "' type='";
                        parts[3] = this.GetElementType(column);
                        parts[4] = "' minOccurs='0' maxOccurs='";
                        parts[5] = maxOccurs;
                        parts[6] = "' />\r\n";
                        builder.l(EkR.f(parts, 'X', 126));
                    }
                }
                builder.l("</sequence>\r\n").l("</complexType>\r\n");
            }
            // The request element is named after the operation, and its input-column elements are
            // filtered and shaped by the same rules as the output columns.
            builder.l("<element name='").l(operationName).l("'>\r\n").l("<complexType><sequence>\r\n");
            for (int i = 0; i < inputs.R(); i++) {
                CL column = (CL)inputs.c(i);
                string columnName = column.H;
                int count = 0;
                try {
                    count = input.O(columnName);
                } catch (Exception) {
                }
                if (!multiple || count > 0) {
                    string maxOccurs = "1";
                    if (StringIndexOfProxy.V<string>(columnName, '#', '\u001F', 82) > 0) {
                        columnName = Ek.M(columnName, 0, aR.h<string>(columnName, 'Ą', 'š') - 1);
                        maxOccurs = "unbounded";
                    }
                    string[] parts = new string[7];
                    parts[0] = "<element name='";
                    parts[1] = columnName;
                    parts[2] = "' type='";
                    parts[3] = this.GetElementType(column);
                    parts[4] = "' minOccurs='0' maxOccurs='";
                    parts[5] = maxOccurs;
                    parts[6] = "' />\r\n";
                    builder.l(EkR.f(parts, 'Ŋ', 364));
                }
            }
            // The response type holds any number of Item elements, using whichever item type was
            // chosen above.
            builder.l("</sequence></complexType>\r\n").l("</element>\r\n").l("<complexType name='").l(responseName).l("'><sequence>\r\n");
            if (wildcard) {
                builder.l("<element name='Item' type='tns:MIRORELItem' minOccurs='0' maxOccurs='unbounded'/>");
            } else {
                builder.l("<element name='Item' type='tns:" + responseName + "Item' minOccurs='0' maxOccurs='unbounded'/>");
            }
            builder.l("</sequence></complexType>\r\n").l("<element name='").l(responseName).l("' type='tns:").l(responseName).l("' />\r\n").l("</schema>\r\n");
        }
        private void WriteService(EF builder, string operationName, string documentation, string location) {
            builder.l("<service name='").l(operationName).l("Service'>\r\n").l("<documentation>").l(documentation).l("</documentation>\r\n").l("<port name='").l(operationName).l("Port' binding='").l(nRY.E).l(':').l(operationName).l("Binding'>\r\n").l("<soap:address location='").l(location).l("'/>\r\n").l("</port>\r\n").l("</service>\r\n");
        }
        /// <summary>
        /// A column whose type CO.m flags is declared as string; any other type is written as
        /// given.
        /// </summary>
        private string GetElementType(CL column) {
            if (CO.m(column.t)) {
                return "string";
            }
            return column.t;
        }
        public nRY() {
        }
    }
    /// <summary>
    /// Holds public fields in which J starts at -1, G starts at 60, and every string starts null.
    /// </summary>
    public class nRa {
        public int J = -1;
        public string a;
        public string d;
        public string U;
        public string C;
        public string r;
        public string l;
        public int G = 60;
        public string H;
        public string x;
        public string O;
        public string cwk;
        public string i;
        public string q;
        public string cwl;
        public string y;
        public nRa() {
        }
        /// <summary>
        /// R, F and h are static fields rather than constants, holding 0, 1 and 2.
        /// </summary>
        public static int R = 0;
        public static int F = 1;
        public static int h = 2;
    }
    internal sealed class nRO {
        /// <summary>
        /// Calls Fdg.L on path only when FileExistsProxy.x reports that it is missing. Any
        /// exception is written to the console and not rethrown.
        /// </summary>
        internal static void i(string path) {
            try {
                if (!FileExistsProxy.x<string>(path, 'Ē', 264)) {
                    Fdg.L<string>(path, '!', '\u000B');
                }
            } catch (Exception ex) {
                System.Console.WriteLine(EYR.T<Exception>(ex, 879, '̏'));
            }
        }
        /// <summary>
        /// Returns true only when the .info file for name is newer than its binary, looking for
        /// name.dll first and then name.exe in binaryDirectory. It returns false when the times are
        /// equal, when neither binary exists, or when any step throws.
        /// </summary>
        internal static bool f(string infoDirectory, string binaryDirectory, string name) {
            try {
                DateTime infoTime = ESR.u<string>(nYQ.W<string, string>(infoDirectory, TwoPartConcatProxy.B<string, string>(name, ".info", 'Ŝ', 332), 770, 873), 'ʸ', 758);
                DateTime binaryTime = default(DateTime);
                if (FileExistsProxy.x<string>(nYQ.W<string, string>(binaryDirectory, TwoPartConcatProxy.B<string, string>(name, ".dll", '\u0354', 852), 571, 592), 'ʹ', 674)) {
                    binaryTime = ESR.u<string>(nYQ.W<string, string>(binaryDirectory, TwoPartConcatProxy.B<string, string>(name, ".dll", 'ƍ', 413), 101, 14), '~', 48);
                } else if (FileExistsProxy.x<string>(nYQ.W<string, string>(binaryDirectory, TwoPartConcatProxy.B<string, string>(name, ".exe", '\u0095', 133), 339, 312), 'ʘ', 643)) {
                    // The .exe branch reads the time directly with File.GetLastWriteTime on the
                    // path built by Path.Combine.
                    binaryTime = System.IO.File.GetLastWriteTime(System.IO.Path.Combine(binaryDirectory, (name + ".exe")));
                } else {
                    return false;
                }
                // CompareTo above zero means strictly later, so equal times fall through to false.
                if (infoTime.CompareTo(binaryTime) > 0) {
                    return true;
                }
            } catch (Exception) {
            }
            return false;
        }
        internal static string Q(nnS operation) {
            object text = operation.WS();
            return (string)text;
        }
        public nRO() {
        }
        /// <summary>
        /// Each fragment is an ns element pairing a prefix with a name; G and y below hold XML file
        /// names.
        /// </summary>
        internal static string u = "<ns prefix='rfc' name=http://www.vendor.example/ns?rfc1123/>";
        internal static string t = "<ns prefix='mirorel' name='http://www.vendor.example/ns?BeldeVio/v2/'/>";
        internal static string q = "<ns prefix='info' name='http://www.vendor.example/ns?BeldeVio/v2/'/>";
        internal static string B = "<ns prefix='file' name='http://www.vendor.example/ns?BeldeVio/v2/'/>";
        internal static string e = "<ns prefix='feed' name='http://www.vendor.example/ns?BeldeVio/v2/'/>";
        internal static string cwm = "<ns prefix='date' name='http://www.vendor.example/formatters/date' />";
        internal static string d = "<ns prefix='html' name='http://www.vendor.example/formatters/html' />";
        internal static string V = "<ns prefix='misc' name='http://www.vendor.example/formatters/misc' />";
        internal static string P = "<ns prefix='math' name='http://www.vendor.example/formatters/math' />";
        internal static string K = "<ns prefix='format' name='http://www.vendor.example/formatters/format' />";
        internal static string M = "<ns prefix='string' name='http://www.vendor.example/formatters/string' />";
        internal static string G = "oplist.xml";
        internal static string y = "evallist.xml";
    }
    /// <summary>
    /// Holds five string fields that start empty rather than null.
    /// </summary>
    internal sealed class nRX {
        public string N = "";
        public string u = "";
        public string c = "";
        public string k = "";
        public string w = "";
        public nRX() {
        }
    }
}
