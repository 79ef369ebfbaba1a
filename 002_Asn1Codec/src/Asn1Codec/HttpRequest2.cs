using System;
using System.IO;

using MelmeTro;

namespace Asn1Codec
{
    public class HttpRequest2 {

        /// <summary>
        /// setDefaultParams passes this to connection.GG as "UserAgent=..." when the connection
        /// attributes carry no useragent; a given useragent replaces it entirely.
        /// </summary>
        private const string userAgent = "EvdeFen Data Provider Engine - www.dataprovider.example - Accepts: gzip";

        /// <summary>
        /// Shared by every instance: the number of NextData links validateHttpRequest follows in
        /// the current test file before it reads a block. A chained match raises it by one.
        /// ResetNextDataCount returns it to zero when the chain runs out, when a different test
        /// file is configured or when validation throws.
        /// </summary>
        private static int nextDataCount = 0;
        /// <summary>
        /// Path of the last __httptestfile seen by setFromParams; configuring a different path
        /// restarts the NextData walk at the file's first block.
        /// </summary>
        private static string lastTestFile = "";
        /// <summary>
        /// Static map from "connectionId:key" (or "connectionId:" when there is no key) to a
        /// wrapper around a shared handle. The constructor, ClearTestFiles and
        /// connectionCacheRemove change it inside lock (connectionCache), and an entry stays until
        /// ClearTestFiles or connectionCacheRemove takes it out.
        /// </summary>
        private static TypedHashtable<string, HttpRequest2.CachedSession> connectionCache = new TypedHashtable<string, HttpRequest2.CachedSession>();
        /// <summary>
        /// Substrings searched for in a failure message; while state.E is true, a match makes
        /// handleRequestError throw a FilterCondition3 carrying the status code rather than a
        /// LocalizedException.
        /// </summary>
        private static string[] timeoutErrors = new string[] { "System error: Connection timed out" };

        /// <summary>
        /// Owned by this instance in the uncached case, or shared with other instances through
        /// cachedSession; reset disposes it only when it is not cached.
        /// </summary>
        private ForwardingHandle connection;
        /// <summary>
        /// Created once per instance and passed to connection.J in the constructor's cache-hit
        /// branch and again at the start of every network send.
        /// </summary>
        private HttpRequest2.ConnectionEvents eventSink;
        /// <summary>
        /// Optional caller callback set by SetObserver. ConnectionEvents forwards each event to it,
        /// validateHttpRequest feeds it the replayed body, and reset clears it.
        /// </summary>
        private CallbackBase observer;
        /// <summary>
        /// The "id:key" string this instance was cached under, or null for an uncached instance;
        /// releaseSession clears it.
        /// </summary>
        private string connectionId;
        private HttpRequest2.CachedSession cachedSession;
        private string url;
        private string postCharSet = "utf-8";
        /// <summary>
        /// Text body; sendRequest encodes it with postCharSet only when postData is null, so bytes
        /// given through SetPostBytes take precedence.
        /// </summary>
        private string postDataText;
        private byte[] postData;
        /// <summary>
        /// Drives POST handling in sendRequest: "querystring" sends the form fields as a GET query,
        /// "multipartformdata" builds a multipart body, and any other value sends the caller's body
        /// or the form-encoded fields.
        /// </summary>
        private string postDataFormat = "URL";
        /// <summary>
        /// Set through SetCached and read back by IsFinishOnError. Inside sendRequest it only
        /// decides whether the logged request body goes through hideSensitiveValues in multipart
        /// mode.
        /// </summary>
        private bool multipart;
        /// <summary>
        /// Grows with every post(fieldName, fileName, content) call; only the upload path of
        /// sendRequest copies it into a body, and nothing in this class empties it.
        /// </summary>
        private byte[] postDataContent = new byte[0];
        /// <summary>
        /// Form fields keyed by name, holding strings or byte arrays; HashTable2String turns them
        /// into name=value pairs and getPostFieldData turns them into multipart parts.
        /// </summary>
        private ObjectHashtable queryData = new ObjectHashtable();
        /// <summary>
        /// Handed to connection.JR on the GET path only.
        /// </summary>
        private string queryString = "";
        /// <summary>
        /// sendRequest writes its request and response log only when StringUtil.aR(logFile) is
        /// false; setFromParams assigns it only when the attributes include verbosity.
        /// </summary>
        private string logFile;
        /// <summary>
        /// Request and response bodies are added to the log only at 1 or above; setFromParams also
        /// maps the value through toLogLevel for the handle.
        /// </summary>
        private int logVerbosity = 1;
        /// <summary>
        /// Taken from the connectionid attribute and used only as a "[Connection: ...]" prefix on
        /// log lines.
        /// </summary>
        private string connectionDesc;
        /// <summary>
        /// Comma-separated option list for generateTestFile, read from __genhttptestfileparams.
        /// </summary>
        private string testFileParams;
        /// <summary>
        /// True when the handle lives in connectionCache; reset then keeps the handle open for the
        /// other instances that share it.
        /// </summary>
        private bool useCachedSession;
        /// <summary>
        /// When true, a failed network send ends with connection.Lz in the finally block of
        /// sendRequest.
        /// </summary>
        private bool closeOnError;
        /// <summary>
        /// Last status code, written by ConnectionEvents during a send or parsed from StatusCode=
        /// during replay; handleRequestError branches on it.
        /// </summary>
        private int statusCode;
        /// <summary>
        /// Lower-case header name to value. sendRequest replaces it with a new map at the start of
        /// each network send, and it is filled lazily by updateResponseHeaders or, in replay mode,
        /// from the test file's ResponseHeaders range.
        /// </summary>
        private ObjectHashtable responseHeaders = new ObjectHashtable();
        /// <summary>
        /// Issuer and subject passed to ConnectionEvents.WriteFieldBinary for the most recent
        /// certificate callback.
        /// </summary>
        private string certIssuer = "";
        private string certSubject = "";
        /// <summary>
        /// Filled from errorcodepath attributes and handed to RssXmlCache.ValidateRequest when a
        /// request fails.
        /// </summary>
        private TypedStack<string> errorCodePaths;
        /// <summary>
        /// Per-request slots shared with ConnectionEvents; the main constructor sets every one of
        /// them before anything else runs.
        /// </summary>
        private HttpRequestHolders.RequestState state = new HttpRequestHolders.RequestState();

        /// <summary>
        /// Builds an uncached instance with a bare handle. With no attributes there is no
        /// connection id, no cache entry and no createConnection call, so the URL and options must
        /// come through the public setters.
        /// </summary>
        public HttpRequest2() : this((MIRORELItem)null) {
        }

        /// <summary>
        /// Leaves cID and key null, so the main constructor derives the id from the attributes
        /// through GetConnectionId.
        /// </summary>
        public HttpRequest2(MIRORELItem connectionString) :
                this(connectionString, (string)null, (string)null) {
        }

        /// <summary>
        /// The key comes from the "iterator@key" attribute, so connectionString must be non-null
        /// here.
        /// </summary>
        public HttpRequest2(MIRORELItem connectionString, string cID) :
                this(connectionString, cID, connectionString.GetAttr("iterator@key")) {
        }

        /// <summary>
        /// Chooses between a private handle and a shared one from connectionCache, then applies the
        /// attributes. A new handle gets the full createConnection; a reused one gets only
        /// updateConnection.
        /// </summary>
        public HttpRequest2(MIRORELItem connectionString, string cID, string key)
        {
            // Every request-state slot starts from a known value: state.g (the header map
            // addHeader fills) and state.T (the cookie map) start empty, state.U starts at "1.1",
            // state.E at true and state.Y as an empty array.
            state.l = null;
            state.h = null;
            state.i = null;
            state.d = null;
            state.g = new ObjectHashtable();
            state.A = null;
            state.k = false;
            state.m = false;
            state.B = null;
            state.r = null;
            state.V = null;
            state.ipl = "";
            state.U = "1.1";
            state.T = new ObjectHashtable();
            state.s = null;
            state.x = null;
            state.F = null;
            state.w = null;
            state.E = true;
            state.Y = new string[0];
            state.P = 0L;

            // Without an explicit id, one exists only when the attributes turn usehttpkeepalive on
            // and supply connectionid.
            if (cID == null) {
                cID = GetConnectionId(connectionString);
            }
            eventSink = new HttpRequest2.ConnectionEvents(this);

            // desc becomes the cache key: cID "orders" with key "7" gives "orders:7", and with no
            // key it gives "orders:". It stays null when StringUtil.aR(cID) is true, which selects
            // the uncached branch below.
            string desc = null;
            if (!StringUtil.aR(cID))
            {
                if (key != null)
                {
                    desc = StringUtil.FM("{0}:{1}", new string[] { cID, key });
                }
                else
                {
                    desc = StringUtil.FM("{0}:", new string[] { cID });
                }
            }

            // Uncached: this instance owns a fresh handle, and any attributes go through the full
            // createConnection.
            if (StringUtil.aR(desc)) {
                useCachedSession = false;
                connectionId = null;
                connection = new ForwardingHandle((CallbackBase)eventSink);
                if (connectionString != null) {
                    createConnection(connectionString);
                }
            } else {
                // Cached: the lookup and the possible creation run together under the cache lock,
                // so two constructors with the same key cannot both create a handle for it.
                useCachedSession = true;
                connectionId = desc;
                lock (connectionCache) {
                    // A hit refreshes the entry's timestamp so IsExpired restarts its 20-minute
                    // window. It also takes the handle's own lock while passing this instance's
                    // eventSink to connection.J, since other instances share the handle. Only
                    // updateConnection runs, so the login, cookie, proxy, firewall and timeout
                    // settings applied when the handle was created stay on it.
                    if (connectionCache.ContainsKey(desc)) {
                        cachedSession = connectionCache.Get2(desc);
                        cachedSession.Touch();
                        connection = cachedSession.Session;
                        lock (connection) {
                            connection.J((IFieldSink)eventSink);
                        }
                        if (connectionString != null) {
                            updateConnection(connectionString);
                        }
                    } else {
                        // A miss creates the handle with KeepAlive on and configures it before the
                        // Put, so a createConnection that throws leaves nothing in the cache.
                        connection = new ForwardingHandle((CallbackBase)eventSink);
                        connection.GG("KeepAlive=True");
                        cachedSession = new HttpRequest2.CachedSession(connection);
                        if (connectionString != null) {
                            createConnection(connectionString);
                        }
                        connectionCache.Put(desc, cachedSession);
                    }
                }
            }
            // Applied on every path, including a reused handle.
            connection.GG("AllowNTLMFallback=True");
        }

        #region Public Methods

        /// <summary>
        /// One- and two-letter aliases that forward to get, post, addHeader, setPostData and reset.
        /// </summary>
        public string a(string url) { return get(url); }
        public string x(string url) { return post(url); }
        public void g(string sKey, string sValue) { addHeader(sKey, sValue); }
        public void yw(string value) { setPostData(value); }
        public void z() { reset(); }

        /// <summary>
        /// Only connection.Lp is called; the handle and any cache entry for it stay in place.
        /// </summary>
        public void Disconnect() {
            connection.Lp();
        }

        /// <summary>
        /// Sends a GET to whatever url was last stored, without changing it.
        /// </summary>
        public string GetText() {
            sendRequest("get");
            return ReadResponse();
        }

        /// <summary>
        /// Each verb method below follows the same pattern: store the URL when one is given, run
        /// sendRequest with the lower-case verb name, then decode through ReadResponse.
        /// </summary>
        public string get(string url) {
            this.url = url;
            sendRequest("get");
            return ReadResponse();
        }

        public string post() {
            sendRequest("post");
            return ReadResponse();
        }

        public string post(string url) {
            this.url = url;
            sendRequest("post");
            return ReadResponse();
        }

        public string put() {
            sendRequest("put");
            return ReadResponse();
        }

        public string put(string url) {
            this.url = url;
            sendRequest("put");
            return ReadResponse();
        }

        public string patch() {
            sendRequest("patch");
            return ReadResponse();
        }

        public string patch(string url) {
            this.url = url;
            sendRequest("patch");
            return ReadResponse();
        }

        public string delete() {
            sendRequest("delete");
            return ReadResponse();
        }

        public string delete(string url) {
            this.url = url;
            sendRequest("delete");
            return ReadResponse();
        }

        public string head() {
            sendRequest("head");
            return ReadResponse();
        }

        public string head(string url) {
            this.url = url;
            sendRequest("head");
            return ReadResponse();
        }

        /// <summary>
        /// Posts a multipart body made of the form fields plus every file part collected by
        /// post(fieldName, fileName, content), closed with the final boundary.
        /// </summary>
        public string upload() {
            sendRequest("upload");
            return ReadResponse();
        }

        /// <summary>
        /// The name is matched case-insensitively in sendRequest; a name that matches none of its
        /// branches gets no connection.JT or connection.JC call and is dispatched through
        /// connection.GP.
        /// </summary>
        public string send(string method) {
            sendRequest(method);
            return ReadResponse();
        }

        public string upload(string url) {
            this.url = url;
            sendRequest("upload");
            return ReadResponse();
        }

        /// <summary>
        /// Reads the whole file through LockHandle and StringUtil.B and adds it as a multipart file
        /// part; nothing is sent until upload is called.
        /// </summary>
        public void post(string fieldName, string fileName) {
            OutputStream currIn = null;
            try
            {
                try
                {
                    currIn = new LockHandle(fileName);
                    byte[] content = StringUtil.B(currIn);
                    post(fieldName, fileName, content);
                }
                catch (Exception)
                {
                    // Any failure in the block, including one thrown by the three-argument post,
                    // is reported as this single message.
                    throw new LocalizedException("Unable to open the file.");
                }
            }
            finally
            {
                // The handle is released whether or not the read succeeded, and errors while
                // releasing are ignored so they cannot replace the original exception.
                try
                {
                    if (currIn as LockHandle != null) {
                        ((LockHandle)currIn).y();
                    }
                }
                catch (Exception) {}
            }
        }

        /// <summary>
        /// Appends one file part to postDataContent laid out as CRLF, the Content-Disposition and
        /// octet-stream headers, a blank line, the raw bytes, CRLF and the "--boundary" delimiter.
        /// With 10 bytes already held, a 40-byte header block, 100 bytes of content and a 30-byte
        /// delimiter, the buffer grows to 52, then 152, then 184 bytes.
        /// </summary>
        public void post(string fieldName, string fileName, byte[] content)
        {
            string contentDispoField = string.Concat(new string[] {
                            "Content-Disposition: form-data; name=\"",
                            fieldName,
                            "\"; filename=\"",
                            fileName,
                            "\"\r\nContent-Type: application/octet-stream\r\n\r\n"
                        });

            int numBytes = postDataContent.Length;
            // The delimiter bytes in state.d are appended below, so a boundary must exist before
            // the first part is built.
            if (StringUtil.aR(state.i))
            {
                generateBoundary();
            }

            byte[] content1 = StringUtil.FO(contentDispoField, postCharSet);

            // setBytes returns a longer copy with the old bytes at the front; bytes 13 and 10 are
            // CR and LF, placed just before the header block.
            postDataContent = setBytes(postDataContent, postDataContent.Length + content1.Length + 2);
            postDataContent[numBytes] = 13;
            postDataContent[numBytes + 1] = 10;
            setBytes(content1, postDataContent, numBytes + 2);

            numBytes = postDataContent.Length;
            postDataContent = setBytes(postDataContent, postDataContent.Length + content.Length);
            setBytes(content, postDataContent, numBytes);

            // Each part ends with CRLF and the delimiter, so consecutive parts chain without extra
            // separators; the upload body then needs only a leading delimiter and a trailing "--".
            numBytes = postDataContent.Length;
            postDataContent = setBytes(postDataContent, postDataContent.Length + state.d.Length + 2);
            postDataContent[numBytes] = 13;
            postDataContent[numBytes + 1] = 10;
            setBytes(state.d, postDataContent, numBytes + 2);
        }

        /// <summary>
        /// Form fields persist across requests on this instance and feed every body format that
        /// draws on queryData.
        /// </summary>
        public void addFormField(string sKey, string sValue) {
            queryData.Put(sKey, sValue);
        }

        /// <summary>
        /// Byte values go through StringUtil.cS in both HashTable2String and getPostFieldData, and
        /// multipart parts announce them with a base64 transfer-encoding header.
        /// </summary>
        public void addFormField(string sKey, byte[] bValue) {
            queryData.Put(sKey, bValue);
        }

        /// <summary>
        /// Stored in state.g, which sendRequest turns into a single header block on every send;
        /// reset does not clear it.
        /// </summary>
        public void addHeader(string sKey, string sValue) {
            state.g.Put(sKey, sValue);
        }

        /// <summary>
        /// Goes straight to the handle, so on a cached handle it applies to every instance sharing
        /// it.
        /// </summary>
        public void addCookie(string sCookie, string sValue) {
            connection.r(sCookie, sValue);
        }

        public void resetKeepAlive()
        {
            connection.kk();
        }

        public int readKeepAlive()
        {
            return connection.kA();
        }

        /// <summary>
        /// Returns whatever connection.GG gives for the string; elsewhere the same method receives
        /// "Name=Value" strings.
        /// </summary>
        public string getConfigString(string var)
        {
            return connection.GG(var);
        }

        /// <summary>
        /// Drops the response text and bytes and the observer. An uncached instance also disposes
        /// its handle and is left with connection null, so later calls that use connection need a
        /// new instance; a cached handle stays open in connectionCache.
        /// </summary>
        public void reset() {
            state.l = null;
            state.h = null;
            if (!IsCachedSession()) {
                releaseSession();
                libResetConnection();
            }
            observer = null;
        }

        private void libResetConnection() {
            connection.Dispose();
            connection = null;
        }

        /// <summary>
        /// Decodes state.h once and keeps the text in state.l, so repeated calls return the same
        /// string. The charset comes from the Content-Type header: "text/plain; charset=iso-8859-1"
        /// decodes as iso-8859-1, while no charset, or one that makes StringUtil.Fz throw, falls
        /// back to postCharSet.
        /// </summary>
        public string ReadResponse() {
            // In replay mode validateHttpRequest has already set state.l, so no decoding happens.
            if (state.l == null && state.h != null) {
                string charset = ParseCharset(GetContentTypeHeader());
                if (!StringUtil.aR(charset)) {
                    try {
                        state.l = StringUtil.Fz(state.h, charset);
                    } catch (Exception) {
                        state.l = StringUtil.Fz(state.h, postCharSet);
                    }
                } else {
                    state.l = StringUtil.Fz(state.h, postCharSet);
                }
            }
            return state.l;
        }

        /// <summary>
        /// Raw bytes from connection.LM after a successful send, or the replayed body in test mode;
        /// null before the first request and after reset.
        /// </summary>
        public byte[] GetResponseBytes() {
            return state.h;
        }

        /// <summary>
        /// Returns the cookie map that ConnectionEvents.WriteFieldRecord fills; a fresh map is made
        /// at the start of each network send.
        /// </summary>
        public ObjectHashtable GetRequestBody() {
            return state.T;
        }

        /// <summary>
        /// sendRequest parses headers after a successful send; this call parses them from the
        /// handle when the map is still empty, as it is after a failed send.
        /// </summary>
        public ObjectHashtable GetResponseHeaders() {
            updateResponseHeaders();
            return responseHeaders;
        }

        /// <summary>
        /// Returns the certificate issuer recorded by ConnectionEvents.WriteFieldBinary, or "" when
        /// no certificate callback has occurred.
        /// </summary>
        public string GetResponseBodyText() {
            return certIssuer;
        }

        /// <summary>
        /// Returns the certificate subject recorded by ConnectionEvents.WriteFieldBinary, or ""
        /// when none has occurred.
        /// </summary>
        public string GetContentType() {
            return certSubject;
        }

        /// <summary>
        /// Joins the version from the last status callback (state.U, "1.1" by default), the status
        /// code and its description, for example "HTTP/1.1 404 Not Found".
        /// </summary>
        public string BuildStatusLine() {
            TextBuilder statusLine = new TextBuilder();
            statusLine.Append("HTTP/");
            statusLine.Append(state.U);
            statusLine.Append(" ");
            statusLine.Append((object)statusCode);
            statusLine.Append(" ");
            statusLine.Append(state.ipl);
            return statusLine.ToString();
        }

        /// <summary>
        /// The key is lower-case because updateResponseHeaders lower-cases every name; a missing or
        /// non-string value gives null.
        /// </summary>
        public string GetContentTypeHeader() {
            updateResponseHeaders();
            object contentType = responseHeaders.Get("content-type");
            return contentType is string ? (string)contentType : null;
        }

        /// <summary>
        /// Builds exactly the same text as BuildStatusLine.
        /// </summary>
        public string BuildStatusLineText() {
            TextBuilder statusLine = new TextBuilder();
            statusLine.Append("HTTP/");
            statusLine.Append(state.U);
            statusLine.Append(" ");
            statusLine.Append((object)statusCode);
            statusLine.Append(" ");
            statusLine.Append(state.ipl);
            return statusLine.ToString();
        }

        public int GetStatusCode() {
            return statusCode;
        }

        /// <summary>
        /// Compares connection.kM() with 1; ConnectionEvents.WriteFieldFlags uses the result to
        /// decide whether to accept and clear the header and cookie maps.
        /// </summary>
        public bool IsConnected() {
            return connection.kM() == 1;
        }

        public ObjectHashtable GetRequestHeaders() {
            return state.g;
        }

        public string getUrl() {
            return url;
        }

        /// <summary>
        /// Falls back to the form fields only when no text body was set: with postDataText empty
        /// and fields a and b stored, the result is the HashTable2String output for them in
        /// key-list order.
        /// </summary>
        public string getPostData() {
            if ((postDataText == null || string.Equals(postDataText, "")) && queryData.GetCount() > 0) {
                return HashTable2String(queryData);
            }
            return postDataText;
        }

        /// <summary>
        /// Reads the KeepAlive setting back through connection.GG and StringUtil.rg with false as
        /// its second argument; a MIRORELException from the handle also gives false.
        /// </summary>
        public bool IsKeepAlive() {
            try {
                return StringUtil.rg(connection.GG("KeepAlive"), false);
            } catch (MIRORELException) {
                return false;
            }
        }

        public string GetQueryString() {
            return queryString;
        }

        #endregion

        /// <summary>
        /// Opens the file through LockHandle; any failure, including one raised while the handle
        /// writes the response, is reported as "Unable to open the file."
        /// </summary>
        public void saveResponse(string filePath) {
            try {
                saveResponse((Stream)(OutputStream)new LockHandle(filePath));
            } catch (Exception) {
                throw new LocalizedException("Unable to open the file.");
            }
        }

        /// <summary>
        /// A null stream is ignored; otherwise the stream goes to connection.GT.
        /// </summary>
        public void saveResponse(Stream stream) {
            if (stream != null) {
                connection.GT(stream);
            }
        }

        /// <summary>
        /// Stored in state.P and passed to connection.Xl just before each network send; the
        /// constructor starts it at 0.
        /// </summary>
        public void setContentLength(long length) {
            state.P = length;
        }

        /// <summary>
        /// Used to encode text bodies, form fields and boundaries and as the fallback charset for
        /// responses; a charset attribute seen by setFromParams replaces it.
        /// </summary>
        public void SetCharset(string s) {
            postCharSet = s;
        }

        /// <summary>
        /// Unlike the url arguments of the verb methods, this also pushes the URL to the handle at
        /// once; sendRequest sets it on the handle again before sending.
        /// </summary>
        public void SetRequestUrl(string url) {
            this.url = url;
            connection.Xz(url);
        }

        public void setPostData(string value) {
            postDataText = value;
            if (!StringUtil.aR(value) && value.StartsWith("file://")) {
                try {
                    try {
                        SetPostBytes(StringUtil.B((OutputStream)new LockHandle(ByteConverter.SubstringFrom(value, "file://".Length))));
                    } catch (Exception ex) {
                        throw new LocalizedException(ex);
                    }
                } finally {
                    postDataText = "";
                }
            }
        }

        /// <summary>
        /// Takes precedence over postDataText in sendRequest and in test validation for as long as
        /// it is non-null.
        /// </summary>
        public void SetPostBytes(byte[] data) {
            postData = data;
        }

        /// <summary>
        /// Passes 1 or 0 to connection.JP; setDefaultParams starts new handles at 1.
        /// </summary>
        public void SetProxyMode(bool use) {
            if (use) {
                connection.JP(1);
            } else {
                connection.JP(0);
            }
        }

        public void SetObserver(CallbackBase callback) {
            observer = callback;
        }

        /// <summary>
        /// When StringUtil.aR is false for the value, it is passed quoted as Authorization="value";
        /// otherwise the setting is sent with nothing after the equals sign.
        /// </summary>
        public void SetAuthorization(string authorization) {
            if (!StringUtil.aR(authorization)) {
                connection.GG("Authorization=\"" + authorization + "\"");
            } else {
                connection.GG("Authorization=");
            }
        }

        /// <summary>
        /// Accepts null and "1.1" as 1.1 and "1.0" and "1" as 1.0, and throws for anything else,
        /// such as "2".
        /// </summary>
        public void SetHttpVersion(string HTTPVersion) {
            string val = "1.1";
            if (HTTPVersion == null) {
                val = "1.1";
            } else {
                if (string.Equals(HTTPVersion, "1.0") || string.Equals(HTTPVersion, "1")) {
                    val = "1.0";
                } else if (string.Equals(HTTPVersion, "1.1")) {
                    val = "1.1";
                } else {
                    throw new LocalizedException("Unknown HTTP Protocol version: " + HTTPVersion);
                }
            }
            connection.GG("HTTPVersion=" + val);
        }

        public void SetUserAgent(string agent) {
            connection.ua(agent);
        }

        /// <summary>
        /// The setting is made on the handle, so on a cached handle it applies to every instance
        /// sharing it.
        /// </summary>
        public void SetKeepAlive(bool keepAlive) {
            if (keepAlive) {
                connection.GG("KeepAlive=true");
            } else {
                connection.GG("KeepAlive=false");
            }
        }

        public void SetQueryString(string value) {
            queryString = value;
        }

        /// <summary>
        /// A format for which StringUtil.aR is true becomes "URL", which sendRequest sends as a
        /// plain form-encoded POST.
        /// </summary>
        public void SetPostDataFormat(string format) {
            postDataFormat = format;
            if (StringUtil.aR(postDataFormat)) {
                postDataFormat = "URL";
            }
        }

        public void SetTimeoutText(string value) {
            connection.Jo(value);
        }

        public void SetHostName(string value) {
            connection.Q(value);
        }

        public void SetCredentials(string value) {
            connection.a(value);
        }

        public void SetTimeout(int value) {
            connection.Xl(value);
        }

        /// <summary>
        /// Changes only the body-logging gates in sendRequest; unlike setFromParams, it passes no
        /// new LogLevel to the handle.
        /// </summary>
        public void SetLogVerbosity(int verbosity) {
            logVerbosity = verbosity;
        }

        /// <summary>
        /// Consulted only after a failed network send, where true closes the handle through
        /// connection.Lz.
        /// </summary>
        public void SetFinishOnError(bool value) {
            closeOnError = value;
        }

        /// <summary>
        /// Stored in state.k: the logged request body is replaced by a redaction notice, and
        /// generateTestFile records no request lines.
        /// </summary>
        public void SetHideRequestFromLog(bool value) {
            state.k = value;
        }

        /// <summary>
        /// Stored in state.m: the response body is left out of the log, and generateTestFile
        /// records neither response headers nor response lines.
        /// </summary>
        public void SetHideResponseFromLog(bool value) {
            state.m = value;
        }

        public bool IsCachedSession() {
            return useCachedSession;
        }

        /// <summary>
        /// Stored in state.E, which gates the status-specific and timeout exceptions at the top of
        /// handleRequestError.
        /// </summary>
        public void SetRedactSensitive(bool value) {
            state.E = value;
        }

        /// <summary>
        /// Stored in state.Y; handleRequestError throws a FilterCondition3 for any failure message
        /// containing one of these strings, whatever state.E holds.
        /// </summary>
        public void SetAllowedHeaders(string[] values) {
            state.Y = values;
        }

        /// <summary>
        /// Applies only the error-message, error-code, retry and error-encoding attributes, so it
        /// can be called after construction.
        /// </summary>
        public void setErrorSettings(MIRORELItem connectionString) {
            setErrorResponse(connectionString);
        }

        /// <summary>
        /// Returns the flag set by SetCached, which is also the multipart-redaction switch used in
        /// request logging.
        /// </summary>
        public bool IsFinishOnError() {
            return multipart;
        }

        public void SetCached(bool value) {
            multipart = value;
        }

        /// <summary>
        /// Returns the charset parameter of a Content-Type value, or "" when there is none.
        /// "text/html; charset=UTF-8" splits into "text/html" and "charset=UTF-8", whose "=" split
        /// gives two parts and so "UTF-8"; a part such as "charset" with no "=" gives one part, and
        /// the search moves on.
        /// </summary>
        public static string ParseCharset(string contentType) {
            string charset = "";
            if (contentType != null && !string.Equals(contentType, "")) {
                string[] parts = ByteConverter.SplitOnSeparator(contentType, ";");
                for (int i = 0; i < parts.Length; i++) {
                    string part = parts[i].Trim();
                    // The name is checked case-insensitively by prefix, so "Charset=" and
                    // "CHARSET=" match as well.
                    if (part.ToLower().StartsWith("charset")) {
                        string[] pair = ByteConverter.SplitOnSeparator(part, "=");
                        if (pair.Length == 2) {
                            charset = pair[1].Trim();
                            break;
                        }
                    }
                }
            }
            return charset;
        }

        /// <summary>
        /// Collects, under the cache lock, every key starting with prefix + ":" and every entry
        /// whose IsExpired is true, then removes each through connectionCacheRemove, which disposes
        /// its handle. With prefix "orders", "orders:7" goes, while "orders2:7" stays unless it has
        /// expired.
        /// </summary>
        public static void ClearTestFiles(string prefix) {
            TypedStack<string> expired = new TypedStack<string>();
            string keyPrefix = prefix + ":";
            lock (connectionCache) {
                ArrayListEnumerator keys = (ArrayListEnumerator)connectionCache.GetKeyList();
                while (keys.HasNext()) {
                    string key = (string)keys.Next();
                    HttpRequest2.CachedSession session = connectionCache.Get2(key);
                    if (key.StartsWith(keyPrefix) || session.IsExpired()) {
                        expired.Add(key);
                    }
                }
            }
            foreach (string key in expired) {
                connectionCacheRemove(key);
            }
        }

        /// <summary>
        /// Restarts the NextData walk, so the next replayed request reads the test file's first
        /// block.
        /// </summary>
        public static void ResetNextDataCount() {
            nextDataCount = 0;
        }

        /// <summary>
        /// Returns the connectionid attribute only when usehttpkeepalive passes StringUtil.rg with
        /// false as its second argument; otherwise null, which keeps the instance uncached unless
        /// an id is passed explicitly.
        /// </summary>
        protected internal static string GetConnectionId(MIRORELItem connectionString) {
            string c = null;
            if (connectionString != null && StringUtil.rg(connectionString.GetAttr("usehttpkeepalive"), false)) {
                c = connectionString.GetAttr("connectionid");
            }
            return c;
        }

        private void setUrl(MIRORELItem connectionString) {
            url = connectionString.GetAttr("url");
            if (url != null && !url.ToLower().StartsWith("http://") && !url.ToLower().StartsWith("https://")) {
                throw LocalizedMessages.CreateException("HttpException", "The url must begin with http:// or https://", new object[0]);
            }
        }

        /// <summary>
        /// Scheme names map case-insensitively to the values given to connection.w: basic 0, digest
        /// 1, none 3, ntlm 4, negotiate 5; any other name sets nothing. Kerberos values are passed
        /// quoted, and the user and password are each applied only when StringUtil.aR is false for
        /// them.
        /// </summary>
        private void setLogin(MIRORELItem connectionString) {
            string user = connectionString.GetAttr("user");
            string password = connectionString.GetAttr("password");
            string authScheme = connectionString.GetAttr("authscheme");
            string kerberosSpn = connectionString.GetAttr("kerberosspn");
            string kerberosToken = connectionString.GetAttr("kerberostoken");

            if (!StringUtil.aR(authScheme)) {
                if (ByteConverter.EqualsOrdinalIgnoreCase(authScheme, "basic")) {
                    connection.w(0);
                } else if (ByteConverter.EqualsOrdinalIgnoreCase(authScheme, "digest")) {
                    connection.w(1);
                } else if (ByteConverter.EqualsOrdinalIgnoreCase(authScheme, "none")) {
                    connection.w(3);
                } else if (ByteConverter.EqualsOrdinalIgnoreCase(authScheme, "ntlm")) {
                    connection.w(4);
                } else if (ByteConverter.EqualsOrdinalIgnoreCase(authScheme, "negotiate")) {
                    connection.w(5);
                }
            }
            if (!StringUtil.aR(kerberosSpn)) {
                connection.GG("KerberosSPN=\"" + kerberosSpn + "\"");
            }
            if (!StringUtil.aR(kerberosToken)) {
                connection.GG("KerberosToken=\"" + kerberosToken + "\"");
            }
            if (!StringUtil.aR(user)) {
                connection.GX(user);
            }
            if (!StringUtil.aR(password)) {
                connection.JS(password);
            }
        }

        /// <summary>
        /// Each internalconfig entry is passed to connection.GG unchanged and in attribute order,
        /// before the named options below.
        /// </summary>
        private void setMisc(MIRORELItem connectionString) {
            if (connectionString.GetAttrCount("internalconfig") > 0) {
                int count = connectionString.GetAttrCount("internalconfig");
                for (int i = 0; i < count; i++) {
                    connection.GG(connectionString.GetAttr("internalconfig", i));
                }
            }
            string recordToFile = connectionString.GetAttr("recordtofile");
            if (!StringUtil.aR(recordToFile)) {
                connection.GG("RecordToFile=\"" + recordToFile + "\"");
            }
            // UseInternalSecurityAPI is checked first; UseManagedSecurityAPI is applied only when
            // the first is not turned on.
            if (StringUtil.rg(connectionString.GetAttr("UseInternalSecurityAPI"), false)) {
                connection.GG("UseInternalSecurityAPI=true");
            } else if (StringUtil.rg(connectionString.GetAttr("UseManagedSecurityAPI"), false)) {
                connection.GG("UseManagedSecurityAPI=true");
            }
            // Turning on UsePlatformHTTP also sends KeepAlive=True.
            if (StringUtil.rg(connectionString.GetAttr("UsePlatformHTTP"), false)) {
                connection.GG("UsePlatformHTTPClient=true");
                connection.GG("KeepAlive=True");
            }
            if (!StringUtil.aR(connectionString.GetAttr("SSLEnabledProtocols"))) {
                connection.GG("SSLEnabledProtocols=" + connectionString.GetAttr("SSLEnabledProtocols"));
            }
        }

        /// <summary>
        /// Does nothing for a null item. Each list is replaced only when its attributes are
        /// present, so a later call through setErrorSettings without them keeps the earlier values.
        /// </summary>
        private void setErrorResponse(MIRORELItem connectionString) {
            if (connectionString != null) {
                if (connectionString.GetAttrCount("errormessagepath") > 0) {
                    state.x = new TypedStack<string>();
                    for (int i = 0; i < connectionString.GetAttrCount("errormessagepath"); i++) {
                        state.x.Add(connectionString.GetAttr("errormessagepath", i));
                    }
                }
                if (connectionString.GetAttrCount("errorcodepath") > 0) {
                    errorCodePaths = new TypedStack<string>();
                    for (int i = 0; i < connectionString.GetAttrCount("errorcodepath"); i++) {
                        errorCodePaths.Add(connectionString.GetAttr("errorcodepath", i));
                    }
                }
                // Retry conditions are built only when errorretrypath and errorretryvalue occur
                // the same non-zero number of times; otherwise state.F is left as it was.
                if (connectionString.GetAttrCount("errorretrypath") > 0 && connectionString.GetAttrCount("errorretryvalue") > 0 &&
                        connectionString.GetAttrCount("errorretrypath") == connectionString.GetAttrCount("errorretryvalue")) {
                    string match = "EQUALS";
                    // The match mode is "CONTAINS" only when retrymatch compares as "CONTAINS"
                    // through StringUtil.ru; anything else keeps "EQUALS". One mode applies to
                    // every condition.
                    if (!StringUtil.aR(connectionString.GetAttr("retrymatch")) && StringUtil.ru(connectionString.GetAttr("retrymatch"), "CONTAINS")) {
                        match = "CONTAINS";
                    }
                    state.F = new TypedStack<FilterCondition3>();
                    for (int i = 0; i < connectionString.GetAttrCount("errorretrypath"); i++) {
                        FilterCondition3 retry = new FilterCondition3("");
                        retry.h(connectionString.GetAttr("errorretrypath", i));
                        retry.P(connectionString.GetAttr("errorretryvalue", i));
                        // Maximum retries and wait times pair with paths by index and are
                        // optional: with two paths but one errormaxreqretries, only the first
                        // condition gets a value through retry.J. Both values go through
                        // StringUtil.rW with -1 as its second argument.
                        if (connectionString.GetAttrCount("errormaxreqretries") > i) {
                            retry.J(StringUtil.rW(connectionString.GetAttr("errormaxreqretries", i), -1));
                        }
                        if (connectionString.GetAttrCount("errorretrywaittime") > i) {
                            retry.Q(StringUtil.rW(connectionString.GetAttr("errorretrywaittime", i), -1));
                        }
                        retry.T(match);
                        state.F.Add(retry);
                    }
                }
                // handleRequestError hands this to RssXmlCache.ValidateRequest in place of the
                // response Content-Type.
                if (!StringUtil.aR(connectionString.GetAttr("errormessageencoding"))) {
                    state.w = connectionString.GetAttr("errormessageencoding");
                }
            }
        }

        /// <summary>
        /// header:name and header:value pair up by index, and unequal counts throw before any
        /// header is stored. Each pair goes into state.g alongside the headers added with
        /// addHeader.
        /// </summary>
        private void setHeaders(MIRORELItem connectionString) {
            if (connectionString.GetAttrCount("header:name") > 0) {
                int names = connectionString.GetAttrCount("header:name");
                int values = connectionString.GetAttrCount("header:value");
                if (names != values) {
                    throw new LocalizedException("Mismatch between header:name and header:value parameters");
                }
                for (int i = 0; i < names; i++) {
                    string name = connectionString.GetAttr("header:name", i);
                    string value = connectionString.GetAttr("header:value", i);
                    state.g.Put(name, value);
                }
            }
        }

        /// <summary>
        /// With proxy_auto "true" in any case, the explicit proxy settings are ignored even when
        /// proxy_server is given, and only the automatic mode is switched on. Otherwise a given
        /// proxy_server is applied together with its port, credentials, scheme, SSL mode and
        /// exception list.
        /// </summary>
        private void setProxy(MIRORELItem connectionString) {
            string proxyServer = connectionString.GetAttr("proxy_server");
            string proxyAuto = connectionString.GetAttr("proxy_auto");
            int proxyPort = -1;
            string proxyUser = null;
            string proxyPassword = null;
            string proxyAuthScheme = null;
            string proxyAuthToken = null;
            string proxySslType = "auto";
            string proxyExceptions = null;

            // Lower-casing lets "TRUE" and "True" match the comparisons below; a value for which
            // StringUtil.aR is true counts as "false".
            if (StringUtil.aR(proxyAuto)) {
                proxyAuto = "false";
            } else {
                proxyAuto = proxyAuto.ToLower();
            }

            if (!StringUtil.aR(proxyServer) && !string.Equals(proxyAuto, "true")) {
                // The port goes through StringUtil.rW with 0 as its second argument, and
                // proxy_ssltype keeps "auto" unless the attribute is present.
                proxyPort = StringUtil.rW(connectionString.GetAttr("proxy_port"), 0);
                proxyUser = connectionString.GetAttr("proxy_user");
                proxyPassword = connectionString.GetAttr("proxy_password");
                proxyAuthToken = connectionString.GetAttr("proxy_authtoken");
                proxyAuthScheme = connectionString.GetAttr("proxy_authscheme");
                proxyExceptions = connectionString.GetAttr("proxy_exceptions");
                string sslType = connectionString.GetAttr("proxy_ssltype");
                if (sslType != null) {
                    proxySslType = sslType;
                }
            }

            // Same condition as above, so the details are read and applied together. Scheme names
            // map to connection.JE as basic 0, digest 1, proprietary 2, none 3, ntlm 4 and
            // negotiate 5; an unknown name sets nothing.
            if (!StringUtil.aR(proxyServer) && !string.Equals(proxyAuto, "true")) {
                connection.o(proxyServer, proxyPort);
                if (!StringUtil.aR(proxyAuthScheme)) {
                    if (ByteConverter.EqualsOrdinalIgnoreCase(proxyAuthScheme, "basic")) {
                        connection.JE(0);
                    } else if (ByteConverter.EqualsOrdinalIgnoreCase(proxyAuthScheme, "digest")) {
                        connection.JE(1);
                    } else if (ByteConverter.EqualsOrdinalIgnoreCase(proxyAuthScheme, "proprietary")) {
                        connection.JE(2);
                    } else if (ByteConverter.EqualsOrdinalIgnoreCase(proxyAuthScheme, "none")) {
                        connection.JE(3);
                    } else if (ByteConverter.EqualsOrdinalIgnoreCase(proxyAuthScheme, "ntlm")) {
                        connection.JE(4);
                    } else if (ByteConverter.EqualsOrdinalIgnoreCase(proxyAuthScheme, "negotiate")) {
                        connection.JE(5);
                    }
                }
                if (!StringUtil.aR(proxyUser)) {
                    connection.uo(proxyUser);
                }
                if (!StringUtil.aR(proxyPassword)) {
                    connection.uQ(proxyPassword);
                }
                if (!StringUtil.aR(proxyAuthToken)) {
                    connection.GG("ProxyAuthorization=" + proxyAuthToken);
                }
                // SSL modes map to connection.uT as auto 0, always 1, never 2 and tunnel 3; an
                // unknown value sets nothing.
                if (ByteConverter.EqualsOrdinalIgnoreCase(proxySslType, "auto")) {
                    connection.uT(0);
                } else if (ByteConverter.EqualsOrdinalIgnoreCase(proxySslType, "always")) {
                    connection.uT(1);
                } else if (ByteConverter.EqualsOrdinalIgnoreCase(proxySslType, "never")) {
                    connection.uT(2);
                } else if (ByteConverter.EqualsOrdinalIgnoreCase(proxySslType, "tunnel")) {
                    connection.uT(3);
                }
                if (!StringUtil.aR(proxyExceptions)) {
                    connection.GG("ProxyExceptionsList=" + proxyExceptions);
                }
            }

            if (string.Equals(proxyAuto, "true")) {
                connection.GG("RaiseProxyReadErrors=false");
                connection.uJ(true);
            }
        }

        /// <summary>
        /// Applied only when firewall_server is given; connection.kH runs before the rest. The port
        /// goes through StringUtil.rW with 0, the password is set only together with a user, and
        /// firewall_type maps to connection.Jk as none 0, tunnel 1, socks4 2 and socks5 3, with
        /// other values setting nothing.
        /// </summary>
        private void setFirewall(MIRORELItem connectionString) {
            string firewallServer = connectionString.GetAttr("firewall_server");
            if (!StringUtil.aR(firewallServer)) {
                int firewallPort = StringUtil.rW(connectionString.GetAttr("firewall_port"), 0);
                string firewallUser = connectionString.GetAttr("firewall_user");
                string firewallPassword = connectionString.GetAttr("firewall_password");
                string firewallType = StringUtil.rj(connectionString.GetAttr("firewall_type"), "");
                connection.kH();
                connection.JG(firewallServer);
                connection.JQ(firewallPort);
                if (!StringUtil.aR(firewallUser)) {
                    connection.Jb(firewallUser);
                    connection.JD(firewallPassword);
                }
                if (ByteConverter.EqualsOrdinalIgnoreCase(firewallType, "none")) {
                    connection.Jk(0);
                } else if (ByteConverter.EqualsOrdinalIgnoreCase(firewallType, "tunnel")) {
                    connection.Jk(1);
                } else if (ByteConverter.EqualsOrdinalIgnoreCase(firewallType, "socks4")) {
                    connection.Jk(2);
                } else if (ByteConverter.EqualsOrdinalIgnoreCase(firewallType, "socks5")) {
                    connection.Jk(3);
                }
            }
        }

        /// <summary>
        /// Settings that both a new and a reused handle receive: charset, logging, sensitive URL
        /// parameters, test-file paths, the sslcert value, the local host and the client
        /// certificate.
        /// </summary>
        private void setFromParams(MIRORELItem connectionString)
        {
            string charset = connectionString.GetAttr("charset");
            if (!StringUtil.aR(charset)) {
                postCharSet = charset;
            }

            // The whole logging group depends on the verbosity attribute; without it logFile is
            // not assigned here. Errors from passing LogLevel to the handle are ignored.
            if (!StringUtil.aR(connectionString.GetAttr("verbosity"))) {
                logFile = connectionString.GetAttr("logfile");
                logVerbosity = StringUtil.rW(connectionString.GetAttr("verbosity"), 1);
                state.k = StringUtil.rg(connectionString.GetAttr("hiderequestfromlogfile"), false);
                state.m = StringUtil.rg(connectionString.GetAttr("hideresponsefromlogfile"), false);
                connectionDesc = connectionString.GetAttr("connectionid");
                try {
                    connection.GG("LogLevel=" + toLogLevel(logVerbosity));
                } catch (Exception) {
                }
                string sensitiveParams = connectionString.GetAttr("sensitiveurlparams");
                if (!StringUtil.aR(sensitiveParams)) {
                    state.A = new TypedList<string>();
                    state.A.AddRange(StringUtil.Fd(sensitiveParams, true));
                }
            }
            // state.A is always a list after this, since hideSensitiveValues copies it on every
            // log write.
            if (state.A == null) {
                state.A = new TypedList<string>();
            }

            // A test file that differs from the previous one restarts the shared NextData counter;
            // the same file keeps the position the last request left.
            state.B = connectionString.GetAttr("__httptestfile");
            if (!StringUtil.aR(state.B)) {
                if (!string.Equals(state.B, lastTestFile)) {
                    ResetNextDataCount();
                }
                lastTestFile = state.B;
            }
            // state.r names the file generateTestFile rewrites after each send; state.V is handed
            // to SslCertificateValidator in ConnectionEvents.WriteFieldBinary.
            state.r = connectionString.GetAttr("__genhttptestfile");
            testFileParams = connectionString.GetAttr("__genhttptestfileparams");
            state.V = connectionString.GetAttr("sslcert");

            if (!StringUtil.aR(connectionString.GetAttr("localhost"))) {
                connection.JM(connectionString.GetAttr("localhost"));
            }

            // A client certificate needs a type that StringUtil.Fe maps to something other than
            // -1, or this throws. The password defaults to "" and the subject to "*".
            if (!StringUtil.aR(connectionString.GetAttr("SSLClientCert"))) {
                int certType = StringUtil.Fe(connectionString.GetAttr("SSLClientCertType"));
                string cert = connectionString.GetAttr("SSLClientCert");
                string certPassword = StringUtil.aR(connectionString.GetAttr("SSLClientCertPassword")) ? "" : connectionString.GetAttr("SSLClientCertPassword");
                string certSubjectValue = StringUtil.aR(connectionString.GetAttr("SSLClientCertSubject")) ? "*" : connectionString.GetAttr("SSLClientCertSubject");
                if (certType == -1) {
                    throw new LocalizedException("The SSLClientCertType value '" + connectionString.GetAttr("SSLClientCertType") + "' is invalid.");
                }
                connection.B(certType, cert, certPassword, certSubjectValue);
            }
        }

        /// <summary>
        /// Baseline settings for a new handle, run first in createConnection so the
        /// attribute-driven steps after it come later; the 60 given to connection.Xi here is
        /// followed by a second connection.Xi call with the timeout attribute.
        /// </summary>
        private void setDefaultParams(MIRORELItem connectionString) {
            connection.Xl(0L);
            connection.GG("SynchronizeEvents=false");
            connection.GG("OutBufferSize=0x10100");
            connection.GG("InBufferSize=0x10100");
            connection.GG("SSLIncludeCertChain=True");
            if (StringUtil.aR(connectionString.GetAttr("useragent"))) {
                connection.GG("UserAgent=" + userAgent);
            } else {
                connection.GG("UserAgent=" + connectionString.GetAttr("useragent"));
            }
            connection.GG("HTTPVersion=1.1");
            connection.P(true);
            connection.JP(1);
            connection.Xi(60);
        }

        /// <summary>
        /// Full setup for a new handle, in this order: defaults, the URL check, login, cookies,
        /// headers, timeout, proxy, firewall, misc options, error settings and setFromParams.
        /// </summary>
        private void createConnection(MIRORELItem connectionString)
        {
            setDefaultParams(connectionString);
            setUrl(connectionString);
            setLogin(connectionString);
            // The loop runs to the larger of the two counts, so 3 names with 2 values give 3
            // calls, the third pairing a name with whatever GetAttr returns for a missing third
            // value.
            int cookieCount = connectionString.GetAttrCount("cookiename");
            cookieCount = cookieCount < connectionString.GetAttrCount("cookievalue") ? connectionString.GetAttrCount("cookievalue") : cookieCount;
            for (int i = 0; i < cookieCount; i++) {
                connection.r(connectionString.GetAttr("cookiename", i), connectionString.GetAttr("cookievalue", i));
            }
            setHeaders(connectionString);
            // The timeout attribute goes through StringUtil.rW with 60 as its second argument
            // before reaching connection.Xi.
            connection.Xi(StringUtil.rW(connectionString.GetAttr("timeout"), 60));
            setProxy(connectionString);
            setFirewall(connectionString);
            setMisc(connectionString);
            setErrorResponse(connectionString);
            setFromParams(connectionString);
        }

        /// <summary>
        /// Used when a cached handle is reused: only the URL, headers, error settings and
        /// setFromParams are applied, while login, cookies, proxy, firewall and timeout stay as the
        /// creating instance set them on the handle.
        /// </summary>
        private void updateConnection(MIRORELItem connectionString) {
            setUrl(connectionString);
            setHeaders(connectionString);
            setErrorResponse(connectionString);
            setFromParams(connectionString);
        }

        /// <summary>
        /// Builds and sends one request, or replays it from a test file. The network path runs
        /// under the handle's lock: it resets per-request response state, sets the URL and header
        /// block, builds the body for the verb, sends, then stores the response bytes and parses
        /// headers. Any failure goes through handleRequestError, which always throws; the finally
        /// block logs, records a test-file block and closes the handle on error when asked.
        /// </summary>
        private void sendRequest(string method)
        {
            // When StringUtil.aR(state.B) is false, no network call is made at all.
            if (!StringUtil.aR(state.B)) {
                validateHttpRequest(method);
            } else {
                // The lock is on the handle itself, so instances sharing a cached handle send one
                // at a time; eventSink is passed to connection.J inside the lock because other
                // instances use the same handle.
                ForwardingHandle current = connection;
                lock (current) {
                    connection.J((IFieldSink)eventSink);
                    // The response text, cookie map and header map are reset here; state.h is
                    // replaced only when a send succeeds.
                    state.l = null;
                    state.T = new ObjectHashtable();
                    responseHeaders = new ObjectHashtable();
                    connection.Xz(url);

                    // For format "querystring" a POST becomes a GET: method turns into "get" and
                    // the form fields are appended to the URL, so base URL U with field a=1
                    // becomes U?a=1. The later branches then take the GET path.
                    if (ByteConverter.EqualsOrdinalIgnoreCase(method, "post")) {
                        string format = postDataFormat;
                        if (!StringUtil.aR(format) && ByteConverter.EqualsOrdinalIgnoreCase(format, "querystring")) {
                            method = "get";
                            connection.Xz(url + "?" + HashTable2String(queryData));
                        }
                    }

                    // Headers are joined as "Name: value" lines separated by CRLF, with a value
                    // for which StringUtil.aR is true written as two double quotes. {Accept: json,
                    // X-Id: ""} gives "Accept: json\r\nX-Id: \"\"", since the trailing CRLF is cut
                    // off by Substring.
                    if (state.g != null && state.g.GetCount() > 0) {
                        TextBuilder headers = new TextBuilder();
                        ArrayListEnumerator keys = state.g.GetKeyList();
                        while (keys.HasNext())
                        {
                            string key = (string)keys.Next();
                            string val = (string)state.g.Get(key);
                            headers.Append(key);
                            headers.Append(": ");
                            if (StringUtil.aR(val)) {
                                headers.Append("\"\"");
                            }
                            else {
                                headers.Append(val);
                            }
                            headers.Append("\r\n");
                        }
                        connection.Jy(headers.ToString().Substring(0, headers.Length - 2));
                    } else {
                        connection.Jy("");
                    }

                    // The body defaults to postData, falling back to postDataText encoded in
                    // postCharSet; the multipart and form branches below may replace it.
                    byte[] content = postData;
                    if (content == null) {
                        content = StringUtil.FO(postDataText, postCharSet);
                    }

                    if (ByteConverter.EqualsOrdinalIgnoreCase(method, "patch")) {
                        connection.JT("PATCH");
                        connection.JC(content);
                    }
                    else if (ByteConverter.EqualsOrdinalIgnoreCase(method, "put")) {
                        connection.JT("PUT");
                        connection.JC(content);
                    }
                    else if (ByteConverter.EqualsOrdinalIgnoreCase(method, "post")) {
                        string format = postDataFormat;
                        if (ByteConverter.EqualsOrdinalIgnoreCase(format, "querystring")) {
                            connection.Xz(url + "?" + HashTable2String(queryData));
                            connection.JT("GET");
                        } else if (ByteConverter.EqualsOrdinalIgnoreCase(format, "multipartformdata")) {
                            // Multipart POST body: "--boundary", one part per form field from
                            // getPostFieldData, then "--", which completes the closing delimiter
                            // "--boundary--". File parts in postDataContent are not included here,
                            // only on the upload path.
                            if (StringUtil.aR(state.i)) {
                                generateBoundary();
                            }
                            connection.JT("POST");
                            connection.a("multipart/form-data; boundary=\"" + state.i + "\"");

                            content = new byte[0];
                            int numBytes = state.d.Length;
                            content = setBytes(content, numBytes);
                            setBytes(state.d, content, 0);

                            if (queryData != null && queryData.GetCount() > 0) {
                                byte[] queryByte = StringUtil.FO(getPostFieldData(queryData), postCharSet);
                                numBytes = content.Length;
                                content = setBytes(content, content.Length + queryByte.Length);
                                setBytes(queryByte, content, numBytes);
                            }

                            numBytes = content.Length;
                            content = setBytes(content, numBytes + 2);
                            byte[] postTerm = new byte[2];
                            postTerm[0] = 45;
                            postTerm[1] = 45;
                            setBytes(postTerm, content, numBytes);

                            connection.JC(content);
                        } else {
                            // Plain POST: when neither postData nor postDataText gave any bytes,
                            // the form fields are sent form-encoded instead. The form content type
                            // is set only when StringUtil.aR is true for the type read back
                            // through connection.kO, so a type already on the handle is kept.
                            connection.JT("POST");
                            if (content == null || content.Length == 0) {
                                content = StringUtil.FO(HashTable2String(queryData), postCharSet);
                            }
                            string contentType = connection.kO();
                            if (StringUtil.aR(contentType)) {
                                connection.a("application/x-www-form-urlencoded");
                            }
                            connection.JC(content);
                        }
                    } else if (ByteConverter.EqualsOrdinalIgnoreCase(method, "get")) {
                        // GET passes queryString to connection.JR and still hands the body bytes
                        // to connection.JC.
                        connection.JR(queryString);
                        connection.JT("GET");
                        connection.JC(content);
                    } else if (ByteConverter.EqualsOrdinalIgnoreCase(method, "delete")) {
                        connection.JT("DELETE");
                        connection.JC(content);
                    } else if (ByteConverter.EqualsOrdinalIgnoreCase(method, "upload")) {
                        // Upload body: "--boundary", the form-field parts, every collected file
                        // part, then "--". With one field and one file the body is the delimiter,
                        // CRLF, field headers, value, CRLF, delimiter, CRLF, file headers, bytes,
                        // CRLF, delimiter, then "--".
                        if (StringUtil.aR(state.i)) {
                            generateBoundary();
                        }
                        connection.JT("POST");
                        connection.a("multipart/form-data; boundary=\"" + state.i + "\"");
                        content = new byte[0];

                        int numBytes = state.d.Length;
                        content = setBytes(content, numBytes);
                        setBytes(state.d, content, 0);

                        if (queryData != null && queryData.GetCount() > 0) {
                            byte[] queryByte = StringUtil.FO(getPostFieldData(queryData), postCharSet);
                            numBytes = content.Length;
                            content = setBytes(content, content.Length + queryByte.Length);
                            setBytes(queryByte, content, numBytes);
                        }
                        if (postDataContent != null && postDataContent.Length > 0) {
                            numBytes = content.Length;
                            content = setBytes(content, content.Length + postDataContent.Length);
                            setBytes(postDataContent, content, numBytes);
                        }
                        numBytes = content.Length;
                        content = setBytes(content, numBytes + 2);
                        byte[] postTerm = new byte[2];
                        postTerm[0] = 45;
                        postTerm[1] = 45;
                        setBytes(postTerm, content, numBytes);

                        connection.JC(content);
                    }

                    // failed records that the send threw, for the close-on-error step in the
                    // finally block.
                    bool failed = false;
                    string requestUrl;

                    try {
                        try {
                            // state.P, set through setContentLength, is passed to connection.Xl
                            // just before sending.
                            connection.Xl(state.P);

                            // The request line is logged before sending, with the URL passed
                            // through convertBodyToString, for example "[Request] POST " followed
                            // by the URL.
                            if (!StringUtil.aR(logFile)) {
                                requestUrl = connection.LI();
                                requestUrl = convertBodyToString(requestUrl);
                                if (!StringUtil.aR(connectionDesc)) {
                                    LogChannel.Find(logFile).LogFormat(2, "[Connection: {0}]\t[Request] {1} {2}", new string[] { connectionDesc, method.ToUpper(), requestUrl });
                                }
                                else {
                                    LogChannel.Find(logFile).LogFormat(2, "[Request] {0} {1}", new string[] { method.ToUpper(), requestUrl });
                                }
                            }

                            // GET, HEAD and PUT have their own handle calls; every other verb,
                            // including POST, PATCH, DELETE and upload, is dispatched through
                            // connection.GP.
                            if (ByteConverter.EqualsOrdinalIgnoreCase(method, "get")) {
                                connection.GQ(connection.LI());
                            } else if (ByteConverter.EqualsOrdinalIgnoreCase(method, "head")) {
                                connection.Gb(connection.LI());
                            } else if (ByteConverter.EqualsOrdinalIgnoreCase(method, "put")) {
                                connection.Gh(connection.LI());
                            } else {
                                connection.GP(connection.LI());
                            }
                            // Response bytes are stored and headers parsed only after a send that
                            // did not throw.
                            state.h = connection.LM();
                            updateResponseHeaders();
                        } catch (Exception e) {
                            // handleRequestError always throws, so after the finally block the
                            // exception leaves sendRequest and the calling verb method never
                            // reaches ReadResponse.
                            string msg = StringUtil.cP(e);
                            failed = true;
                            handleRequestError(msg, true);
                        }
                    } finally {
                        // Runs after success and failure alike: a one-line summary at level 2,
                        // then a request record and a response record at level 3.
                        if (!StringUtil.aR(logFile)) {
                            if (!StringUtil.aR(connectionDesc)) {
                                LogChannel.Find(logFile).LogFormat(2, "[Connection: {0}]\t[Response] {1}, {2} Bytes Transferred", new string[] { connectionDesc, connection.LG(), connection.GG("BytesTransferred") });
                            } else {
                                LogChannel.Find(logFile).LogFormat(2, "[Response] {0}, {1} Bytes Transferred", new string[] { connection.LG(), connection.GG("BytesTransferred") });
                            }

                            TextBuilder logMsg = new TextBuilder();

                            if (!StringUtil.aR(connectionDesc)) {
                                logMsg.Append("[Connection: ").Append(connectionDesc).Append("]\t");
                            }
                            logMsg.Append("[Request]\r\n[HTTP Headers]\r\n");
                            logMsg.Append("HTTP Auth Scheme: ").Append((object)connection.M());
                            logMsg.Append("\r\nUser: ").Append(connection.Lu());
                            // The password passes through StringUtil.gR with "." and "*" before it
                            // is written to the log.
                            logMsg.Append("\r\nPassword: ").Append(StringUtil.gR(connection.kb(), ".", "*")).Append("\r\n");

                            // The values 4 and 5 are the ones setLogin passes to connection.w for
                            // ntlm and negotiate; the NTLM notes are added only when neither user
                            // nor password is set, and the 401 note only for that status.
                            if (connection.M() == 4 && StringUtil.aR(connection.Lu()) && StringUtil.aR(connection.kb())) {
                                logMsg.Append("NTLM: User and password were not specified, using credentials from the credential cache.\r\n");
                                if (statusCode == 401) {
                                    logMsg.Append("NTLM: The server requested authentication but credentials were not specified and none were found in credential cache.\r\n");
                                }
                            }

                            if (connection.M() == 5) {
                                logMsg.Append("\r\nKerberos: ").Append(connection.GG("KerberosLog")).Append("\r\n");
                            }

                            logMsg.Append(convertBodyToString(connection.GG("SentHeaders")));

                            // The request body is logged only at verbosity 1 or more; state.k
                            // replaces it with a notice, and the multipart flag routes it through
                            // hideSensitiveValues in multipart mode.
                            if (logVerbosity >= 1) {
                                byte[] recordBody = connection.kz();
                                if (recordBody != null) {
                                    if (state.k) {
                                        logMsg.Append("Request may contain sensitive data and has been redacted.");
                                    } else {
                                        logMsg.Append(multipart ? hideSensitiveValues(StringUtil.cH(recordBody), true) : StringUtil.cH(recordBody));
                                    }
                                }
                            }

                            logMsg.Append("\r\n");

                            LogChannel.Find(logFile).Log(3, logMsg.ToString());

                            logMsg.Length = 0;
                            if (!StringUtil.aR(connectionDesc)) {
                                logMsg.Append("[Connection: " + connectionDesc + "]\t");
                            }
                            // The response record holds connection.LG and connection.LD and, at
                            // verbosity 1 or more unless state.m is set, the body passed through
                            // convertBodyToString.
                            logMsg.Append("[Response]\r\n[HTTP Headers]\r\n").Append(connection.LG()).Append("\r\n").Append(connection.LD());
                            if (logVerbosity >= 1 && !state.m) {
                                byte[] recordBody = connection.LM();
                                if (recordBody != null) {
                                    logMsg.Append(convertBodyToString(StringUtil.cH(recordBody)));
                                }
                            }

                            LogChannel.Find(logFile).Log(3, logMsg.ToString());
                        }

                        // When StringUtil.aR(state.r) is false, a test-file block is generated
                        // after every network send, including a failed one.
                        if (!StringUtil.aR(state.r)) {
                            generateTestFile(connection, method);
                        }
                        // Closing happens only for failures on the network path and only when
                        // SetFinishOnError(true) was called.
                        if (failed && closeOnError) {
                            connection.Lz();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Turns a failure into an exception; every path throws. First, while state.E is true,
        /// statuses 504, 502 and 429, the not-connected case and timeout messages become
        /// FilterCondition3 with the status code; then any state.Y substring does the same.
        /// Otherwise the error body goes to RssXmlCache.ValidateRequest, whose result becomes the
        /// LocalizedException message.
        /// </summary>
        private void handleRequestError(string msg, bool useBody) {
            if (state.E) {
                if (statusCode == 504) {
                    throw new FilterCondition3("504", "Gateway Timeout");
                }
                if (statusCode == 502) {
                    throw new FilterCondition3("502", "Bad Gateway");
                }
                if (statusCode == 429) {
                    throw new FilterCondition3("429", msg);
                }

                // This case needs all three: the not-connected message, the "Could not establish
                // connection." description and status 32000.
                if (string.Equals(msg, "Action impossible while not connected.")
                    && string.Equals(state.ipl, "Could not establish connection.")
                    && statusCode == 32000) {
                    throw new FilterCondition3(statusCode.ToString(), state.ipl);
                }

                // Matching is by substring, so a timeout message with extra text around it still
                // counts.
                foreach (string e in timeoutErrors) {
                    if (msg.Contains(e)) {
                        throw new FilterCondition3(statusCode.ToString(), msg);
                    }
                }
            }

            // Not gated by state.E: these substrings are checked for every failure that reaches
            // this point.
            foreach (string e in state.Y) {
                if (msg.Contains(e)) {
                    throw new FilterCondition3(statusCode.ToString(), msg);
                }
            }

            // On the network path the body is decoded fresh from the handle; in replay mode
            // useBody is false and state.l already holds the replayed response.
            if (useBody) {
                state.l = StringUtil.Fz(connection.LM(), postCharSet);
            }

            // The encoding hint is state.w from errormessageencoding when StringUtil.aR is false
            // for it, else the response Content-Type; "500", the failure message, the message and
            // code paths and the retry conditions go along with the body.
            string errMsg = RssXmlCache.ValidateRequest(state.l, !StringUtil.aR(state.w) ? state.w : GetContentTypeHeader(), "500", msg, state.x, errorCodePaths, state.F);

            throw new LocalizedException(errMsg);
        }

        /// <summary>
        /// Parses lazily: only when the map is empty and StringUtil.aR is false for connection.LD.
        /// Lines are split on CRLF and cut at their first ": ", so "Content-Type: text/html;
        /// charset=utf-8" gives key "content-type" and value "text/html; charset=utf-8"; lines
        /// without ": " are skipped.
        /// </summary>
        private void updateResponseHeaders()
        {
            if (responseHeaders.GetCount() == 0 && !StringUtil.aR(connection.LD())) {
                string[] rHArr = StringUtil.FA(connection.LD(), "\r\n");
                for (int x = 0; x < rHArr.Length; x++) {
                    string hdr = rHArr[x];

                    if (hdr.IndexOf(": ") > -1) {
                        string wkStr = ByteConverter.SubstringFrom(hdr, hdr.IndexOf(": ") + 2);
                        hdr = ByteConverter.Substring(hdr, 0, hdr.IndexOf(": "));

                        // Set-Cookie lines are left out; cookies reach state.T through
                        // ConnectionEvents.WriteFieldRecord instead.
                        if (!ByteConverter.EqualsOrdinalIgnoreCase(hdr, "Set-Cookie")) {
                            responseHeaders.Put(hdr.ToLower(), wkStr);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs hideSensitiveValues in non-multipart mode; used for the logged URL, the sent
        /// headers and the response body.
        /// </summary>
        private string convertBodyToString(string inputStr) {
            return hideSensitiveValues(inputStr, false);
        }

        /// <summary>
        /// Copies state.A into a new list and hands it, together with the text, the content type
        /// from connection.kO and the multipart flag, to StringUtil.J.
        /// </summary>
        private string hideSensitiveValues(string text, bool isMultipart) {
            TypedList<string> sensitiveParams = new TypedList<string>();
            sensitiveParams.AddRange(state.A);
            return StringUtil.J(sensitiveParams, text, connection.kO(), isMultipart);
        }

        /// <summary>
        /// The boundary embeds DateTime.Now.Ticks, so boundaries generated in different ticks
        /// differ. state.d holds "--" plus the boundary, encoded in the charset current at that
        /// moment; once set, both are reused for later requests of this instance.
        /// </summary>
        private void generateBoundary() {
            DateTime now = DateTime.Now;
            state.i = "####MelmeTro.IHttpService." + now.Ticks.ToString() + ".MelmeTro.IHttpService####";
            state.d = StringUtil.FO(string.Concat("--", state.i), postCharSet);
        }

        /// <summary>
        /// Appends a block describing the last request and response to the file at state.r, in the
        /// format validateHttpRequest reads. It first copies the existing blocks, adding " |
        /// NextData=N" to the option line where the chain stops so the chain reaches the new block.
        /// It then builds the new option line and its request, header and response sections with
        /// 1-based line ranges, and writes the whole text back.
        /// </summary>
        private void generateTestFile(ForwardingHandle current, string method) {
            string testLines = "";
            bool exists = new FileItem(state.r).IsAccessible();
            if (exists) {
                testLines = StringUtil.Q(state.r);
            }

            // An existing file must contain a line break: one with no "\n" at all, even an empty
            // one, is left untouched and nothing is recorded.
            string lineDelim = "\r\n";
            if (testLines.IndexOf("\r\n") <= -1) {
                if (testLines.IndexOf("\n") > -1) {
                    lineDelim = "\n";
                } else if (exists) {
                    return;
                }
            }

            int beginLine = 1;
            int nextDataLine = 1;
            string[] lines = new string[0];
            if (exists) {
                lines = StringUtil.FA(testLines, lineDelim);
            }

            TextBuilder testFileText = new TextBuilder();
            // Each copied line ends with the delimiter and two more are appended before the new
            // block, so the new option line lands at N+3 for an N-line file: in a 20-line file the
            // chain's last option line gets " | NextData=23".
            foreach (string line in lines) {
                if (beginLine == nextDataLine) {
                    string[] segments = StringUtil.FA(line, "|");
                    foreach (string segment in segments) {
                        if (segment.ToLower().StartsWith("nextdata=")) {
                            nextDataLine = StringUtil.Re(ByteConverter.SubstringFrom(segment, 9));
                        }
                    }
                }
                if (beginLine == nextDataLine) {
                    testFileText.Append(line).Append(" | NextData=").Append((object)(lines.Length + 3)).Append(lineDelim);
                } else {
                    testFileText.Append(line).Append(lineDelim);
                }
                beginLine++;
            }

            bool testStatusCode = false;
            bool testResponseHeaders = false;
            bool testResponseLines = false;
            bool testRequestLinesOption = false;
            bool testValidateURL = false;
            bool testValidateMethod = false;
            bool testCaseInsensitive = false;
            bool testIgnoreOrder = false;
            bool testEncodeRequest = false;
            bool testEncodeResponse = false;

            // An empty option list means requestlines and responselines. Otherwise only the named
            // options apply, compared after lower-casing, and an unknown non-empty name throws
            // before anything is written.
            string[] options = new string[0];
            if (!StringUtil.aR(testFileParams)) {
                options = StringUtil.FA(testFileParams.ToLower(), ",");
            }
            if (options.Length == 0) {
                testRequestLinesOption = true;
                testResponseLines = true;
            }

            foreach (string option in options) {
                if (string.Equals(option, "statuscode")) {
                    testStatusCode = true;
                } else if (string.Equals(option, "responseheaders")) {
                    testResponseHeaders = true;
                } else if (string.Equals(option, "responselines")) {
                    testResponseLines = true;
                } else if (string.Equals(option, "requestlines")) {
                    testRequestLinesOption = true;
                } else if (string.Equals(option, "validateurl")) {
                    testValidateURL = true;
                } else if (string.Equals(option, "validatehttpmethod")) {
                    testValidateMethod = true;
                } else if (string.Equals(option, "ignoreorder")) {
                    testIgnoreOrder = true;
                } else if (string.Equals(option, "caseinsensitive")) {
                    testCaseInsensitive = true;
                } else if (string.Equals(option, "encoderequest")) {
                    testEncodeRequest = true;
                } else if (string.Equals(option, "encoderesponse")) {
                    testEncodeResponse = true;
                } else if (!StringUtil.aR(option)) {
                    throw new LocalizedException("Unknown GenerateHTTPTestFileParam: " + option);
                }
            }

            TextBuilder testRequestLines = new TextBuilder();
            TextBuilder testResponseLinesText = new TextBuilder();

            // With an existing file, the new option line sits two lines below the copied text, so
            // beginLine moves from N+1 to N+3, the line the NextData value points at.
            if (exists) {
                beginLine += 2;
            }

            if (testValidateMethod) {
                if (testRequestLines.Length > 0) {
                    testRequestLines.Append(" | ");
                }
                testRequestLines.Append("ValidateHTTPMethod=").Append(method.ToUpper());
            }

            // Each section is written as two delimiters followed by its text, so it starts two
            // lines below the previous section's last line; hence the "+= 2" before each range and
            // the "+= count" after it. For a new file with a two-line request and a three-line
            // response the option line reads "RequestLines=3,4 | ValidateRequest=TEXT |
            // ResponseLines=6,8".
            if (testRequestLinesOption) {
                string actualRequest = null;

                // With encoderequest the body goes through StringUtil.cS for bytes or
                // StringUtil.aZ for text; otherwise postData is decoded with postCharSet and
                // postDataText is used when that gives nothing. validateHttpRequest makes the same
                // choice.
                if (testEncodeRequest) {
                    if (postData != null) {
                        actualRequest = StringUtil.cS(postData);
                    } else {
                        actualRequest = StringUtil.aZ(postDataText);
                    }
                } else {
                    actualRequest = StringUtil.Fz(postData, postCharSet);
                    if (StringUtil.aR(actualRequest)) {
                        actualRequest = postDataText;
                    }
                }

                // Nothing is recorded for a request that is blank after trimming or hidden by
                // state.k; "RequestLines=-1,-1" then tells validateHttpRequest to skip the request
                // check.
                if (StringUtil.rj(actualRequest, "").Trim().Length > 0 && !state.k) {
                    beginLine += 2;

                    if (testRequestLines.Length > 0) {
                        testRequestLines.Append(" | ");
                    }

                    // The count is the number of line breaks, one less than the number of lines,
                    // so a one-line body gives a range such as "3,3".
                    int actualRequestLines = StringUtil.g(StringUtil.rj(actualRequest, ""), false, lineDelim, false).Length - 1;

                    testRequestLines.Append("RequestLines=").Append((object)beginLine).Append(",").Append((object)(beginLine + actualRequestLines));
                    testResponseLinesText.Append(lineDelim + lineDelim).Append(StringUtil.rj(actualRequest, ""));

                    beginLine += actualRequestLines;
                    string actualRequestType = "TEXT";

                    // The validation type comes from the first non-space character: "<" gives XML,
                    // "{" gives JSON, anything else TEXT.
                    if (StringUtil.rj(actualRequest, "").Trim().StartsWith("<")) {
                        actualRequestType = "XML";
                    } else if (StringUtil.rj(actualRequest, "").Trim().StartsWith("{")) {
                        actualRequestType = "JSON";
                    }

                    if (testRequestLines.Length > 0) {
                        testRequestLines.Append(" | ");
                    }
                    testRequestLines.Append("ValidateRequest=").Append(actualRequestType);
                    if (testEncodeRequest) {
                        testRequestLines.Append(" | ");
                        testRequestLines.Append("EncodeRequest");
                    }
                } else {
                    if (testRequestLines.Length > 0) {
                        testRequestLines.Append(" | ");
                    }
                    testRequestLines.Append("RequestLines=-1,-1");
                }
            }

            // StatusCode takes the second space-separated token of current.LG(), so "HTTP/1.1 200
            // OK" gives "200"; with fewer than two tokens nothing is written.
            if (testStatusCode) {
                string[] temp = StringUtil.gy(current.LG(), true, " ");
                if (temp.Length >= 2) {
                    if (testRequestLines.Length > 0) {
                        testRequestLines.Append(" | ");
                    }
                    testRequestLines.Append("StatusCode=").Append(temp[1]);
                }
            }

            // Header and body sections are skipped when state.m is set. The header text is
            // trimmed, and both sections follow the same two-delimiters-then-text layout.
            if (testResponseHeaders && !state.m) {
                beginLine += 2;

                if (testRequestLines.Length > 0) {
                    testRequestLines.Append(" | ");
                }
                string responseHeadersValue = current.LD().Trim();
                int actualHeaderLines = StringUtil.FA(responseHeadersValue, lineDelim).Length - 1;
                testRequestLines.Append("ResponseHeaders=").Append((object)beginLine).Append(",").Append((object)(beginLine + actualHeaderLines));
                testResponseLinesText.Append(lineDelim + lineDelim).Append(responseHeadersValue);
                beginLine += actualHeaderLines;
            }

            if (testResponseLines && !state.m) {
                beginLine += 2;
                if (testRequestLines.Length > 0) {
                    testRequestLines.Append(" | ");
                }
                string actualResponse = "";
                if (testEncodeResponse) {
                    actualResponse = StringUtil.cS(current.LM());
                }
                else {
                    actualResponse = StringUtil.cH(current.LM());
                }
                int actualResponseLineCount = StringUtil.FA(actualResponse, lineDelim).Length - 1;
                testRequestLines.Append("ResponseLines=").Append((object)beginLine).Append(",").Append((object)(beginLine + actualResponseLineCount));
                if (testEncodeResponse) {
                    testRequestLines.Append(" | ");
                    testRequestLines.Append("EncodeResponse");
                }
                testResponseLinesText.Append(lineDelim + lineDelim).Append(actualResponse);
                beginLine += actualResponseLineCount;
            }

            if (testIgnoreOrder) {
                if (testRequestLines.Length > 0) {
                    testRequestLines.Append(" | ");
                }
                testRequestLines.Append("IgnoreOrder");
            }

            if (testCaseInsensitive) {
                if (testRequestLines.Length > 0) {
                    testRequestLines.Append(" | ");
                }
                testRequestLines.Append("CaseInsensitive");
            }

            // "|" in the URL is written as "%7C" so it cannot be split as a segment separator;
            // validateHttpRequest turns "%7C" back into "|" in every segment.
            if (testValidateURL) {
                if (testRequestLines.Length > 0) {
                    testRequestLines.Append(" | ");
                }
                testRequestLines.Append("ValidateURL=").Append(StringUtil.gh(current.LI(), "|", "%7C"));
            }

            // Two delimiters separate the copied blocks from the new option line, matching the +3
            // used for NextData.
            if (exists) {
                testFileText.Append(string.Concat(lineDelim, lineDelim));
            }
            testFileText.Append(testRequestLines.ToString()).Append(testResponseLinesText.ToString());

            // The whole file is rebuilt in memory: StringUtil.RY receives the path, then
            // StringUtil.l receives the complete text and the path.
            StringUtil.RY(state.r);
            StringUtil.l(testFileText.ToString(), state.r);
        }

        /// <summary>
        /// Replays a request from the test file in state.B. It picks the current block through the
        /// NextData chain, reads its options, checks the URL, method and request body, loads the
        /// recorded headers and body as the response, feeds the observer and applies a recorded
        /// status code. Any exception inside resets the chain and is rethrown as a MIRORELException
        /// carrying only the message.
        /// </summary>
        private void validateHttpRequest(string method) {

            string testLines = StringUtil.Q(state.B);

            // A file with no line break at all gets an empty delimiter, and then no option line is
            // parsed: no ranges are set, so no checks run and the replayed response is empty.
            string lineDelim = "\r\n";
            if (testLines.IndexOf("\r\n") <= -1) {
                if (testLines.IndexOf("\n") > -1) {
                    lineDelim = "\n";
                } else {
                    lineDelim = "";
                }
            }

            // Option defaults: request bodies compare as XML, matching is case-sensitive and in
            // order, and -1 marks a range end as not given.
            string testRequestType = "xml";

            int testResponseHeaderStart = -1, testResponseHeaderEnd = -1;
            int testRequestLineStart = -1, testRequestLineEnd = -1;
            int testResponseLineStart = -1, testResponseLineEnd = -1;

            string testResponseStatusCode = "", testValidateURL = "", testValidateMethod = "";

            bool testCaseSensitive = true;
            bool testIgnoreOrder = false;
            bool testEncodeRequest = false;
            bool testEncodeResponse = false;

            string[] lines = StringUtil.g(testLines, false, lineDelim, false);

            try {

                if (lineDelim.Length > 0)
                {
                    int currLine = 0;
                    int seenNextDatas = 0;
                    string[] segments = null;

                    while (true) {
                        if (currLine >= lines.Length) {
                            // A NextData value pointing past the end of the file stops the walk
                            // with this error.
                            throw new LocalizedException("The working line: " + currLine + " is greater than file lines.");
                        }

                        segments = StringUtil.FA(lines[currLine], "|");

                        // Segments are unescaped, so a recorded URL containing "%7C" compares as
                        // "|".
                        for (int l = 0; l < segments.Length; l++) {
                            segments[l] = StringUtil.gh(segments[l], "%7C", "|");
                        }

                        if (nextDataCount > 0 && seenNextDatas != nextDataCount && lines[currLine].ToLower().Contains("nextdata=")) {
                            foreach (string line in segments) {
                                if (line.ToLower().StartsWith("nextdata=")) {
                                    currLine = StringUtil.Re(ByteConverter.SubstringFrom(line, 9)) - 1;
                                    seenNextDatas++;
                                    break;
                                }
                            }
                        } else {
                            if (seenNextDatas == nextDataCount && lines[currLine].ToLower().Contains("nextdata=")) {
                                nextDataCount++;
                                break;
                            }
                            ResetNextDataCount();
                            break;
                        }
                    }

                    // Options are matched case-insensitively after trimming; a segment that
                    // matches none of them, NextData included, is ignored.
                    for (int l = 0; l < segments.Length; l++) {
                        segments[l] = segments[l].Trim();

                        if (segments[l].ToLower().StartsWith("requestlines=")) {
                            segments[l] = segments[l].Substring(13);
                            // A range needs a comma after at least one character, as in
                            // "RequestLines=3,5"; without one, both ends stay at -1.
                            if (segments[l].IndexOf(",") > 0 && segments[l].IndexOf(",") < segments[l].Length) {
                                testRequestLineStart = StringUtil.Re(segments[l].Substring(0, segments[l].IndexOf(",")));
                                testRequestLineEnd = StringUtil.Re(segments[l].Substring(segments[l].IndexOf(",") + 1));
                            }
                        } else if (segments[l].ToLower().StartsWith("responselines=")) {
                            segments[l] = segments[l].Substring(14);
                            if (segments[l].IndexOf(",") > 0 && segments[l].IndexOf(",") < segments[l].Length) {
                                testResponseLineStart = StringUtil.Re(segments[l].Substring(0, segments[l].IndexOf(",")));
                                testResponseLineEnd = StringUtil.Re(segments[l].Substring(segments[l].IndexOf(",") + 1));
                            }
                        } else if (segments[l].ToLower().StartsWith("responseheaders=")) {
                            segments[l] = segments[l].Substring(16);
                            if (segments[l].IndexOf(",") > 0 && segments[l].IndexOf(",") < segments[l].Length) {
                                testResponseHeaderStart = StringUtil.Re(segments[l].Substring(0, segments[l].IndexOf(",")));
                                testResponseHeaderEnd = StringUtil.Re(segments[l].Substring(segments[l].IndexOf(",") + 1));
                            }
                        } else if (segments[l].ToLower().StartsWith("validaterequest=")) {
                            testRequestType = segments[l].Substring(16);
                        } else if (string.Equals(segments[l].ToLower(), "caseinsensitive")) {
                            testCaseSensitive = false;
                        } else if (string.Equals(segments[l].ToLower(), "ignoreorder")) {
                            testIgnoreOrder = true;
                        } else if (string.Equals(segments[l].ToLower(), "encoderequest")) {
                            testEncodeRequest = true;
                        } else if (string.Equals(segments[l].ToLower(), "encoderesponse")) {
                            testEncodeResponse = true;
                        } else if (segments[l].ToLower().StartsWith("statuscode=")) {
                            testResponseStatusCode = segments[l].Substring(11);
                        } else if (segments[l].ToLower().StartsWith("validateurl=")) {
                            testValidateURL = segments[l].Substring(12);
                        } else if (segments[l].ToLower().StartsWith("validatehttpmethod=")) {
                            testValidateMethod = segments[l].Substring(19);
                        }
                    }
                }

                TextBuilder testRequestLines = new TextBuilder();
                TextBuilder testResponseLines = new TextBuilder();
                bool testValidateRequest = false;

                // URL check: the parts before "?" must match, the parameter counts must be equal,
                // and each expected parameter must appear among the submitted ones in any order,
                // so U?b=2&a=1 passes against U?a=1&b=2. Both sides go through StringUtil.ac
                // before comparison.
                if (!StringUtil.aR(testValidateURL)) {
                    TypedStack<string> submittedParams = new TypedStack<string>();
                    TypedStack<string> expectedParams = new TypedStack<string>();
                    string expectedUrl = testValidateURL;
                    string submittedUrl = url;

                    if (testValidateURL.IndexOf('?') > 0 && testValidateURL.Length > testValidateURL.IndexOf('?')) {
                        string query = ByteConverter.SubstringFrom(testValidateURL, testValidateURL.IndexOf('?') + 1);
                        TypedStack<string> rawExpected = StringUtil.ce(StringUtil.FA(query, "&"));
                        for (int i = 0; i < rawExpected.GetCount(); i++) {
                            expectedParams.Add(StringUtil.ac((string)rawExpected[i]));
                        }
                        expectedUrl = ByteConverter.Substring(testValidateURL, 0, testValidateURL.IndexOf('?'));
                    }

                    if (submittedUrl.IndexOf('?') > 0 && submittedUrl.Length > submittedUrl.IndexOf('?')) {
                        string query = ByteConverter.SubstringFrom(submittedUrl, submittedUrl.IndexOf('?') + 1);
                        TypedStack<string> rawSubmitted = StringUtil.ce(StringUtil.FA(query, "&"));
                        for (int i = 0; i < rawSubmitted.GetCount(); i++) {
                            submittedParams.Add(StringUtil.ac((string)rawSubmitted[i]));
                        }
                        submittedUrl = ByteConverter.Substring(submittedUrl, 0, submittedUrl.IndexOf('?'));
                    }

                    // Checks run in this order: base URL, parameter count, then the missing
                    // parameters, listed joined with "&".
                    if (!string.Equals(StringUtil.ac(submittedUrl), StringUtil.ac(expectedUrl))) {
                        throw new LocalizedException("The submitted url does not match the expected url.\r\nSubmitted " + url + ".\r\nExpected " + testValidateURL);
                    }

                    if (submittedParams.GetCount() != expectedParams.GetCount()) {
                        throw new LocalizedException("The number of submitted parameters does not match the expected parameters.\r\nSubmitted " + url + ".\r\nExpected " + testValidateURL);
                    }

                    TextBuilder missingParams = new TextBuilder();
                    for (int i = 0; i < expectedParams.GetCount(); i++) {
                        if (!submittedParams.Contains(expectedParams.ReadAt(i))) {
                            missingParams.Append((missingParams.Length > 0 ? "&" : "") + expectedParams.ReadAt(i));
                        }
                    }
                    if (missingParams.Length > 0) {
                        throw new LocalizedException("The submitted parameters do not match the expected parameters.\r\nMissing parameters include " + missingParams.ToString() + ".");
                    }
                }

                // The method is compared case-insensitively, so "POST" in the file matches "post".
                // A querystring-format POST is checked here as "post", because the rewrite to GET
                // happens only on the network path.
                if (!StringUtil.aR(testValidateMethod)) {
                    if (!ByteConverter.EqualsOrdinalIgnoreCase(testValidateMethod, method)) {
                        throw new LocalizedException(string.Concat(new string[] {
                            "The submitted method does not match the expected method. Submitted ",
                            method,
                            ". Expected ",
                            testValidateMethod,
                            "."
                        }));
                    }
                }

                if (testRequestLineEnd > -1 || testRequestLineStart > -1) {
                    testValidateRequest = true;
                    if (testRequestLineEnd > testRequestLineStart - 1 && testRequestLineStart - 1 > -1 && testRequestLineEnd <= lines.Length) {
                        for (int i = testRequestLineStart - 1; i < testRequestLineEnd; i++) {
                            testRequestLines.Append(lines[i] + "\r\n");
                        }
                    } else {
                        throw new LocalizedException("There is a problem with the test. Please make sure the RequestLines are set properly.");
                    }
                }

                // Each recorded header line is split at its first ": " into a lower-cased name and
                // a value, stored in responseHeaders and passed to connection.up; any exception
                // while splitting is reported with the ResponseHeaders message.
                if (testResponseHeaderEnd > -1 || testResponseHeaderStart > -1) {
                    if (testResponseHeaderEnd > testResponseHeaderStart - 1 && testResponseHeaderStart - 1 > -1 && testResponseHeaderEnd <= lines.Length) {
                        for (int i = testResponseHeaderStart - 1; i < testResponseHeaderEnd; i++) {
                            string header = lines[i];
                            try {
                                string headerName = ByteConverter.Substring(header, 0, header.IndexOf(": "));
                                string headerValue = ByteConverter.SubstringFrom(header, header.IndexOf(": ") + 2);
                                responseHeaders.Put(headerName.ToLower(), headerValue);
                                connection.up(headerName.ToLower(), headerValue);
                            } catch (Exception) {
                                throw new LocalizedException("There is a problem with the test. Please make sure the ResponseHeaders are specified properly.");
                            }
                        }
                    } else {
                        throw new LocalizedException("There is a problem with the test. Please make sure the ResponseHeaders are set properly.");
                    }
                }

                if (testResponseLineEnd > -1 || testResponseLineStart > -1) {
                    if (testResponseLineEnd > testResponseLineStart - 1 && testResponseLineStart - 1 > -1 && testResponseLineEnd <= lines.Length) {
                        for (int i = testResponseLineStart - 1; i < testResponseLineEnd; i++) {
                            testResponseLines.Append(lines[i] + "\r\n");
                        }
                    } else {
                        throw new LocalizedException("There is a problem with the test. Please make sure the ResponseLines are set properly.");
                    }
                }

                // The request check runs only when a RequestLines range was given; it fails at
                // once when StringUtil.aR(postDataText) is true and postData is null.
                string expectedRequest = testRequestLines.ToString();
                if (testValidateRequest) {
                    if (StringUtil.aR(postDataText) && postData == null) {
                        throw new LocalizedException("Component failed to submit postdata when postdata was expected.");
                    }

                    // Type "url" compares form-encoded bodies: both sides are trimmed, passed
                    // through StringUtil.ac and then compared as text. This overwrites
                    // postDataText.
                    if (string.Equals(testRequestType.ToLower(), "url")) {
                        expectedRequest = StringUtil.ac(expectedRequest.Trim());
                        postDataText = StringUtil.ac(postDataText.Trim());
                        testRequestType = "text";
                    }

                    // postData, decoded with postCharSet, takes precedence over postDataText for
                    // the XML, JSON and NDJSON checks.
                    string submittedText = postData != null ? StringUtil.Fz(postData, postCharSet) : postDataText;
                    if (string.Equals(testRequestType.ToLower(), "xml")) {
                        ConnectionOptions6 submitted = new ConnectionOptions6();
                        ConnectionOptions6 expected = new ConnectionOptions6();
                        submitted.hl("ResolveXPathOnSet=false");
                        expected.hl("ResolveXPathOnSet=false");
                        submitted.hi(submittedText);
                        expected.hi(expectedRequest);
                        // Both documents get the path "/[1]" through J before the recursive
                        // comparison starts.
                        submitted.J("/[1]");
                        expected.J("/[1]");
                        XMLValidate(submitted, expected, testCaseSensitive, testIgnoreOrder);
                    } else if (string.Equals(testRequestType.ToLower(), "json")) {
                        JsonDocumentWriter submitted = new JsonDocumentWriter();
                        JsonDocumentWriter expected = new JsonDocumentWriter();
                        submitted.WriteDocument(submittedText);
                        expected.WriteDocument(expectedRequest);
                        submitted.SetRootName("/");
                        expected.SetRootName("/");
                        JSONValidate(submitted, expected, testCaseSensitive, testIgnoreOrder);
                    } else if (string.Equals(testRequestType.ToLower(), "ndjson")) {
                        // NDJSON is compared line by line after splitting on "\n": the line counts
                        // must agree, and each pair of lines is compared as a separate JSON
                        // document.
                        string[] submittedLines = StringUtil.gy(submittedText, true, "\n");
                        string[] expectedLines = StringUtil.gy(expectedRequest, true, "\n");
                        if (submittedLines.Length != expectedLines.Length) {
                            throw new LocalizedException("Unable to validate NDJSON request.  The number of submitted lines does not match the number of lines in the file.");
                        }
                        for (int i = 0; i < submittedLines.Length; i++) {
                            JsonDocumentWriter submitted = new JsonDocumentWriter();
                            JsonDocumentWriter expected = new JsonDocumentWriter();
                            submitted.WriteDocument(submittedLines[i]);
                            expected.WriteDocument(expectedLines[i]);
                            submitted.SetRootName("/");
                            expected.SetRootName("/");
                            JSONValidate(submitted, expected, testCaseSensitive, testIgnoreOrder);
                        }
                    } else if (testRequestType.ToLower().Equals("text")) {
                        // Text comparison uses the same encoding choice as generateTestFile, and
                        // the expected text is trimmed, so the line breaks added when the range
                        // was copied do not count.
                        string actualRequest = null;
                        if (testEncodeRequest) {
                            if (postData != null) {
                                actualRequest = StringUtil.cS(postData);
                            } else {
                                actualRequest = StringUtil.aZ(postDataText.Trim());
                            }
                        } else {
                            actualRequest = StringUtil.Fz(postData, postCharSet);
                            if (StringUtil.aR(actualRequest)) {
                                actualRequest = postDataText.Trim();
                            }
                        }
                        if (!expectedRequest.Trim().Equals(actualRequest)) {
                            throw new LocalizedException("The submitted request text does not match the expected request text.\r\nSubmitted: " + actualRequest +
                                          ".\r\nExpected: " + expectedRequest.Trim());
                        }
                    } else {
                        throw new LocalizedException("Unable to validate a request of type " + testRequestType + ". Only XML, JSON, NDJSON, and TEXT are currently supported.");
                    }
                }

                // The response is the copied range with every line ending in CRLF, whatever
                // delimiter the file used; encoderesponse selects StringUtil.cB instead of
                // StringUtil.cJ to turn it into bytes.
                state.l = testResponseLines.ToString();
                if (testEncodeResponse) {
                    state.h = StringUtil.cB(state.l);
                } else {
                    state.h = StringUtil.cJ(state.l);
                }

                // The observer receives the body in blocks of at most 1024 bytes, followed by
                // WriteFieldCount(1): a 2500-byte body arrives as 1024, 1024 and 452 bytes, and an
                // empty body sends no blocks.
                if (observer != null) {
                    int chunkStart = 0;
                    int chunkEnd = 0;
                    while (chunkEnd < state.h.Length) {
                        chunkStart = chunkEnd;
                        chunkEnd += chunkEnd + 1024 < state.h.Length ? 1024 : state.h.Length - chunkEnd;
                        byte[] chunk = new byte[chunkEnd - chunkStart];
                        for (int i = 0; i < chunk.Length; i++) {
                            chunk[i] = state.h[chunkStart + i];
                        }
                        observer.WriteFieldBlock(1, chunkEnd - chunkStart, 10, chunk);
                    }
                    observer.WriteFieldCount(1);
                }

                // The status is applied after the body, so handleRequestError sees the replayed
                // text in state.l. The code goes through StringUtil.rW with 200 as its second
                // argument, and any code not starting with "2" is treated as a failure.
                if (!StringUtil.aR(testResponseStatusCode)) {
                    statusCode = StringUtil.rW(testResponseStatusCode, 200);
                    if (!testResponseStatusCode.StartsWith("2")) {
                        handleRequestError("HTTP protocol error: " + testResponseStatusCode, false);
                    }
                }
            } catch (Exception e) {
                // Resetting here sends the request after a failed validation back to the first
                // block.
                ResetNextDataCount();
                throw new MIRORELException("Validate HTTP Request", e.Message);
            }
        }

        /// <summary>
        /// Compares the current elements of both documents recursively, in this order: element
        /// names, prefixes, child counts, attribute counts, then each attribute by position (name,
        /// prefix, value), then the element value, then every child. Names and prefixes honour
        /// caseSensitive; attribute and element values compare exactly, except that an expected
        /// element value of "*" accepts any submitted value.
        /// </summary>
        private void XMLValidate(ConnectionOptions6 submitted, ConnectionOptions6 expected, bool caseSensitive, bool ignoreOrder) {
            bool namesMatch = caseSensitive ? string.Equals(expected.T(), submitted.T()) : string.Equals(expected.T().ToLower(), submitted.T().ToLower());
            if (!namesMatch) {
                throw new LocalizedException("Element names do not match. Expected " + expected.T() + " but found " + submitted.T());
            }

            bool prefixesMatch = caseSensitive ? string.Equals(expected.yU(), submitted.yU()) : string.Equals(expected.yU().ToLower(), submitted.yU().ToLower());
            if (!prefixesMatch) {
                throw new LocalizedException(string.Concat(new string[] {
                                "Prefixes do not match. For element ",
                                expected.T(),
                                " expected prefix ",
                                expected.yU(),
                                " but found ",
                                submitted.yU()
                            }));
            }

            if (expected.F() != submitted.F()) {
                throw new LocalizedException("Children count does not match for element " + expected.T() + ".");
            }

            if (expected.S() != submitted.S()) {
                throw new LocalizedException("Attribute count does not match for element " + expected.T() + ".");
            }
            for (int i = 0; i < expected.S(); i++) {

                bool attrNamesMatch = caseSensitive ? string.Equals(expected.T(i), submitted.T(i)) : string.Equals(expected.T(i).ToLower(), submitted.T(i).ToLower());
                if (!attrNamesMatch) {
                    throw new LocalizedException(string.Concat(new string[] {
                            "Attributes do not match for element ",
                            expected.T(),
                            ". Expected attribute named ",
                            expected.T(i),
                            " but instead found ",
                            submitted.T(i),
                            "."
                        }));
                }

                bool attrPrefixesMatch = caseSensitive ? string.Equals(expected.F(i), submitted.F(i)) : string.Equals(expected.F(i).ToLower(), submitted.F(i).ToLower());
                if (!attrPrefixesMatch) {
                    throw new LocalizedException(string.Concat(new string[] {
                            "Attribute prefixes do not match for element ",
                            expected.T(),
                            " attribute ",
                            expected.T(i),
                            ". Expected prefix ",
                            expected.F(i),
                            " but instead found ",
                            submitted.F(i),
                            "."
                        }));
                }

                if (!string.Equals(expected.w(i), submitted.w(i))) {
                    throw new LocalizedException(string.Concat(new string[] {
                            "Attribute values do not match for element ",
                            expected.T(),
                            " attribute ",
                            expected.T(i),
                            ". Expected value ",
                            expected.w(i),
                            " but instead found ",
                            submitted.w(i),
                            "."
                        }));
                }
            }

            if (!string.Equals(expected.yg(), "*") && !string.Equals(expected.yg(), submitted.yg())) {
                throw new LocalizedException(string.Concat(new string[] {
                            "Element values do not match. Expected element ",
                            expected.T(),
                            " to have value ",
                            expected.yg(),
                            ", but instead found ",
                            submitted.yg(),
                            "."
                        }));
            }

            // For each child, both documents get the child path built from yx() plus "/[i]"
            // through J, and are set back to the saved paths after the recursive call.
            for (int i = 0; i < expected.F(); i++) {

                string eL = expected.yx();
                string sL = submitted.yx();

                expected.J(string.Concat(new object[] { eL, "/[", i + 1, "]" }));

                int sChildrenCount = submitted.F();
                submitted.J(string.Concat(new object[] { sL, "/[", i + 1, "]" }));

                // With ignoreOrder, when the submitted child at the same position has another
                // name, the first submitted child whose name compares equal through StringUtil.ru
                // is used instead; if none does, this throws.
                if (ignoreOrder && !StringUtil.ru(submitted.T(), expected.T())) {
                    bool found = false;
                    for (int x = 0; x < sChildrenCount; x++) {
                        submitted.J(string.Concat(new object[] { sL, "/[", x + 1, "]" }));
                        if (StringUtil.ru(submitted.T(), expected.T())) {
                            found = true;
                            break;
                        }
                    }

                    if (!found) {
                        throw new LocalizedException("Element name not found in submitted xml. Expected " + expected.T() + " but could not find it.");
                    }
                }

                XMLValidate(submitted, expected, caseSensitive, ignoreOrder);
                expected.J(eL);
                submitted.J(sL);
            }
        }

        /// <summary>
        /// JSON counterpart of XMLValidate: compares names, child counts and values from
        /// GetQualifiedName, then recurses into every child. Both documents get the same child path
        /// built from the expected root, and both roots are restored after each child.
        /// </summary>
        private void JSONValidate(JsonDocumentWriter submitted, JsonDocumentWriter expected, bool caseSensitive, bool ignoreOrder) {
            bool namesMatch = caseSensitive ? string.Equals(expected.GetCurrentName(), submitted.GetCurrentName()) : string.Equals(expected.GetCurrentName().ToLower(), submitted.GetCurrentName().ToLower());
            if (!namesMatch) {
                throw new LocalizedException("Element names do not match. Expected " + expected.GetCurrentName() + " but found " + submitted.GetCurrentName());
            }

            if (expected.CountItems() != submitted.CountItems()) {
                throw new LocalizedException("Children count does not match for element " + expected.GetCurrentName() + ".");
            }

            if (!string.Equals(expected.GetQualifiedName(), submitted.GetQualifiedName())) {
                throw new LocalizedException(string.Concat(new string[] {
                            "Element values do not match. Expected element ",
                            expected.GetCurrentName(),
                            " to have value ",
                            expected.GetQualifiedName(),
                            ", but instead found ",
                            submitted.GetQualifiedName(),
                            "."
                        }));
            }

            for (int i = 0; i < expected.CountItems(); i++) {

                string eL = expected.GetRootName();
                expected.SetRootName(string.Concat(new object[] { eL, "/[", i + 1, "]" }));
                submitted.SetRootName(string.Concat(new object[] { eL, "/[", i + 1, "]" }));

                // A child counts as in place when the names match ignoring case and either name is
                // non-empty or the values compare equal through StringUtil.ru.
                bool inPlace = PemEncodingHelper.EqualsIgnoreCase(submitted.GetCurrentName(), expected.GetCurrentName()) &&
                        (!string.Equals(submitted.GetCurrentName(), "") || !string.Equals(expected.GetCurrentName(), "") ||
                         StringUtil.ru(submitted.GetQualifiedName(), expected.GetQualifiedName()));
                // Otherwise, with ignoreOrder, the submitted children are scanned for the first
                // whose name and value both match; when none does, submitted is left at the parent
                // path eL for the recursive call.
                if (ignoreOrder && !inPlace) {
                    submitted.SetRootName(eL);

                    for (int x = 0; x < submitted.CountItems(); x++) {
                        submitted.SetRootName(string.Concat(new object[] { eL, "/[", x + 1, "]" }));
                        if (PemEncodingHelper.EqualsIgnoreCase(submitted.GetCurrentName(), expected.GetCurrentName()) &&
                                StringUtil.ru(submitted.GetQualifiedName(), expected.GetQualifiedName())) {
                            break;
                        }

                        submitted.SetRootName(eL);
                    }
                }
                JSONValidate(submitted, expected, caseSensitive, ignoreOrder);
                expected.SetRootName(eL);
                submitted.SetRootName(eL);
            }
        }

        /// <summary>
        /// Builds one text part per form field: CRLF, the Content-Disposition header and a blank
        /// line, the value, CRLF and the delimiter decoded from state.d. Field a=1 gives
        /// "\r\nContent-Disposition: form-data; name=\"a\"\r\n\r\n1\r\n--" followed by the
        /// boundary; the caller encodes the result with postCharSet.
        /// </summary>
        private string getPostFieldData(ObjectHashtable fields) {
            TextBuilder chars = new TextBuilder();
            ArrayListEnumerator keys = fields.GetKeyList();
            while (keys.HasNext()) {
                string fieldName = (string)keys.Next();

                object fieldValue = fields.Get(fieldName);

                string disposition = string.Concat(new string[] {
                    "Content-Disposition: form-data; name=\"",
                    fieldName,
                    "\"\r\n",
                    fieldValue is byte[] ? "Content-Transfer-Encoding: base64\r\n" : "",
                    "\r\n"
                });

                if (StringUtil.aR(state.i)) {
                    generateBoundary();
                }

                chars.Append("\r\n");
                chars.Append(disposition);

                // Byte values go through StringUtil.cS and are announced with the base64
                // Content-Transfer-Encoding header; string values are written as they are.
                chars.Append(fieldValue is byte[] ? StringUtil.cS((byte[])fieldValue) : (string)fieldValue);
                chars.Append("\r\n");
                chars.Append(StringUtil.Fz(state.d, postCharSet));
            }
            return chars.ToString();
        }

        /// <summary>
        /// The entry is taken out under the cache lock and its handle shut down afterwards, outside
        /// the lock; connection.M(false) runs before Dispose, and errors during either are ignored.
        /// </summary>
        private static void connectionCacheRemove(string connectName) {
            if (connectName != null && connectionCache.ContainsKey(connectName)) {
                object libCon = null;
                lock (connectionCache) {
                    libCon = connectionCache.Get2(connectName);
                    connectionCache.RemoveAndReturn(connectName);
                }

                if (libCon is HttpRequest2.CachedSession && ((HttpRequest2.CachedSession)libCon).Session != null) {
                    try {
                        ((HttpRequest2.CachedSession)libCon).Session.M(false);
                        ((HttpRequest2.CachedSession)libCon).Session.Dispose();
                        ((HttpRequest2.CachedSession)libCon).Session = null;
                    } catch (Exception) {
                    }
                }
            }
        }

        /// <summary>
        /// Only cuts this instance's link to the cache; the entry and its handle stay in
        /// connectionCache.
        /// </summary>
        private void releaseSession() {
            connectionId = null;
            useCachedSession = false;
            cachedSession = null;
        }

        /// <summary>
        /// Joins the fields as "name=value" pairs in key-list order, with string values through
        /// StringUtil.aa and byte values through StringUtil.cS. If encoding a value throws
        /// LocalizedException, the pair stays with nothing after "=", as in "a=1&amp;b=".
        /// </summary>
        private static string HashTable2String(ObjectHashtable param) {
            TextBuilder postQuery = new TextBuilder();
            ArrayListEnumerator keys = param.GetKeyList();
            while (keys.HasNext()) {
                string fieldName = (string)keys.Next();
                object fieldValue = param.Get(fieldName);

                // Only add the separator '&' if postQuery is not empty
                if (postQuery.Length > 0) {
                    postQuery.Append("&");
                }

                postQuery.Append(fieldName);
                postQuery.Append("=");
                try {
                    postQuery.Append(fieldValue is byte[] ? StringUtil.cS((byte[])fieldValue) : StringUtil.aa((string)fieldValue));
                }
                catch (LocalizedException) {
                }
            }
            return postQuery.ToString();
        }

        /// <summary>
        /// Returns a new array of the requested length with the source copied to the front: 3
        /// source bytes into length 5 leave bytes 3 and 4 zero, and a shorter length truncates.
        /// </summary>
        private static byte[] setBytes(byte[] source, int length) {
            byte[] result = new byte[length];
            int count = length < source.Length ? length : source.Length;
            for (int i = 0; i < count; i++) {
                result[i] = source[i];
            }
            return result;
        }

        /// <summary>
        /// Copies as much of source as fits between offset and the end of target, never growing
        /// target: 10 source bytes at offset 95 of a 100-byte target copy only 5.
        /// </summary>
        private static void setBytes(byte[] source, byte[] target, int offset) {
            int count = target.Length - offset;
            count = count < source.Length ? count : source.Length;
            for (int i = 0; i < count; i++) {
                target[offset + i] = source[i];
            }
        }

        /// <summary>
        /// Maps verbosity to the handle's LogLevel: 1 or less gives 0, 2 gives 1, 3 gives 2, and 4
        /// or more gives 3.
        /// </summary>
        private static int toLogLevel(int verbosity) {
            if (verbosity <= 1) {
                return 0;
            } else if (verbosity == 2) {
                return 1;
            } else if (verbosity == 3) {
                return 2;
            }
            return 3;
        }

        /// <summary>
        /// Callback object handed to the handle. Every method forwards its event to the owner's
        /// observer when one is set, and several also record results on the owner: status and
        /// description, cookies and certificate details.
        /// </summary>
        internal sealed class ConnectionEvents : CallbackBase, IFieldSink {
            private HttpRequest2 owner;

            public ConnectionEvents(HttpRequest2 owner) {
                this.owner = owner;
            }

            /// <summary>
            /// Records the code and description, which BuildStatusLine and handleRequestError read.
            /// </summary>
            public void WriteFieldTag(int code, string description) {
                if (owner.observer != null) {
                    owner.observer.WriteFieldTag(code, description);
                }
                owner.statusCode = code;
                owner.state.ipl = description;
            }

            public void WriteFieldNamed(string name, int code, string description) {
                if (owner.observer != null) {
                    owner.observer.WriteFieldNamed(name, code, description);
                }
            }

            /// <summary>
            /// For an uncached owner releaseSession runs; a cached owner keeps its link to
            /// connectionCache.
            /// </summary>
            public void WriteFieldKey(int code, string description) {
                if (owner.observer != null) {
                    owner.observer.WriteFieldKey(code, description);
                }
                if (!owner.IsCachedSession()) {
                    owner.releaseSession();
                }
            }

            public void WriteFieldCount(int direction) {
                if (owner.observer != null) {
                    owner.observer.WriteFieldCount(direction);
                }
            }

            /// <summary>
            /// Status and description are taken from this event only when StringUtil.S() is false.
            /// </summary>
            public void WriteFieldValue(int code, string description) {
                if (owner.observer != null) {
                    owner.observer.WriteFieldValue(code, description);
                }
                if (!StringUtil.S()) {
                    owner.statusCode = code;
                    owner.state.ipl = description;
                }
            }

            public void WriteFieldPair(string field, string value) {
                if (owner.observer != null) {
                    owner.observer.WriteFieldPair(field, value);
                }
            }

            /// <summary>
            /// When the owner reports connected, accept[0] is set true and the header and cookie
            /// maps are emptied, after the observer has seen the event.
            /// </summary>
            public void WriteFieldFlags(string location, bool[] accept) {
                if (owner.observer != null) {
                    owner.observer.WriteFieldFlags(location, accept);
                }
                if (owner.IsConnected()) {
                    accept[0] = true;
                    owner.responseHeaders.Clear();
                    owner.state.T.Clear();
                }
            }

            /// <summary>
            /// Rebuilds a cookie string from the value and its attributes, such as "abc; domain=h;
            /// path=/; secure", and stores it under the cookie name. A second cookie with the same
            /// name turns the entry into an ObjectStack2 holding both strings, and later ones are
            /// added to that list.
            /// </summary>
            public void WriteFieldRecord(string name, string value, string expires, string domain, string path, bool secure) {
                if (owner.observer != null) {
                    owner.observer.WriteFieldRecord(name, value, expires, domain, path, secure);
                }
                string cookie = value;
                if (!StringUtil.aR(expires)) {
                    cookie = cookie + "; expires=" + expires;
                }
                if (!StringUtil.aR(domain)) {
                    cookie = cookie + "; domain=" + domain;
                }
                if (!StringUtil.aR(path)) {
                    cookie = cookie + "; path=" + path;
                }
                if (secure) {
                    cookie = cookie + "; secure";
                }
                if (owner.state.T.ContainsKey(name)) {
                    if (owner.state.T.Get(name) is ObjectStack2) {
                        ((ObjectStack2)owner.state.T.Get(name)).Add(cookie);
                    } else {
                        ObjectStack2 values = new ObjectStack2();
                        values.Add((string)owner.state.T.Get(name));
                        values.Add(cookie);
                        owner.state.T.RemoveAndReturn(name);
                        owner.state.T.Put(name, values);
                    }
                } else {
                    owner.state.T.Put(name, cookie);
                }
            }

            /// <summary>
            /// Keeps the HTTP version as well as the code and description, so BuildStatusLine shows
            /// the version from this callback.
            /// </summary>
            public void WriteFieldEntry(string httpVersion, int code, string description) {
                if (owner.observer != null) {
                    owner.observer.WriteFieldEntry(httpVersion, code, description);
                }
                owner.state.U = httpVersion;
                owner.statusCode = code;
                owner.state.ipl = description;
            }

            public void WriteFieldNumber(int direction) {
                if (owner.observer != null) {
                    owner.observer.WriteFieldNumber(direction);
                }
            }

            public void WriteFieldBlock(int direction, long bytesTransferred, int percentDone, byte[] text) {
                if (owner.observer != null) {
                    owner.observer.WriteFieldBlock(direction, bytesTransferred, percentDone, text);
                }
            }

            public void WriteFieldText(string method) {
                if (owner.observer != null) {
                    owner.observer.WriteFieldText(method);
                }
            }

            /// <summary>
            /// The validator decides first, using the sslcert value and the log file, and any
            /// exception rejects the certificate. The observer is called afterwards with the same
            /// accept array, and the certificate, issuer and subject are recorded whatever the
            /// outcome.
            /// </summary>
            public void WriteFieldBinary(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
                try {
                    accept[0] = SslCertificateValidator.VerifyCertificate(owner.state.V, owner.logFile, certEncoded, accept[0]);
                } catch (Exception) {
                    accept[0] = false;
                }
                if (owner.observer != null) {
                    owner.observer.WriteFieldBinary(certEncoded, certSubject, certIssuer, status, accept);
                }
                owner.state.s = certEncoded;
                owner.certIssuer = certIssuer;
                owner.certSubject = certSubject;
            }

            public void WriteFieldMarked(int logLevel, string message, string logType) {
            }
        }

        /// <summary>
        /// Pairs a shared handle with its last-use time, so ClearTestFiles can evict entries idle
        /// too long.
        /// </summary>
        internal sealed class CachedSession {
            public ForwardingHandle Session;
            private ProxyResultSet.TimestampHolder lastUsed;

            public CachedSession(ForwardingHandle session) {
                lastUsed = new ProxyResultSet.TimestampHolder();
                // lastUsed.Ticks holds a limit in minutes, which IsExpired compares against: 20
                // here.
                lastUsed.Ticks = 20L;
                Session = session;
                Touch();
            }

            /// <summary>
            /// True once more than lastUsed.Ticks minutes have passed since the last Touch: a
            /// handle touched 21 minutes ago is expired, one touched 19 minutes ago is not.
            /// </summary>
            public bool IsExpired() {
                TimeSpan elapsed = DateTime.Now - lastUsed.Timestamp;
                return elapsed.TotalMinutes > lastUsed.Ticks;
            }

            public void Touch() {
                lastUsed.Timestamp = DateTime.Now;
            }
        }
    }
}
