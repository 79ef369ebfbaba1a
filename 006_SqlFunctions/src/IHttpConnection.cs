/*
 * Implements an HTTP client on top of TransferChannel: it builds requests from its fields, sends
 * them over its own socket as HTTP/1.x or HTTP/2 or through HttpWebRequest, and turns the reply
 * into a status, headers, cookies and a body. A public action such as Post or Head stores the URL
 * through SetUrl, and DoAction then runs a loop that builds authorization, calls SendRequest and,
 * when the reply leaves an error stored, retries for a redirect or an authentication challenge.
 * Reply bytes arrive through OnDataAvailable or OnHttp2Event, which advance responseState and
 * transferMode while ReceiveResponse or SendHttp2Request waits on them. Results and progress reach
 * the owner through listener callbacks, and ApplyConfig exposes many settings by name.
 */
namespace SqlFunctions {
    using System;
    using System.IO;
    using System.Net;
    using System.Collections;
    using System.Security.Cryptography.X509Certificates;

    /// <summary>
    /// Request settings, per-transfer counters and parser state all live in fields of one instance,
    /// so only one action can run at a time; DoActionCore refuses a second one with error 143 while
    /// currentAction is non-zero.
    /// </summary>
    internal sealed class IHttpConnection : TransferChannel {
        /// <summary>
        /// Action in progress. DoActionCore maps 1 to GET, 2 to POST, 3 to HEAD, 5 to PUT and 6 to
        /// DELETE, and 4 only clears the request; 0 means idle. CheckStatus can switch a running
        /// action to 1 after a 303 reply, or after a 302 when GetOn302Redirect is set.
        /// </summary>
        int currentAction = 0;
        /// <summary>
        /// Reply parser stage: 0 waits for a status line, 1 reads header lines, 2 reads the body, 3
        /// marks the reply as finished, and 4 marks the end of an HTTP/2 stream. ReceiveResponse
        /// and SendHttp2Request poll it while the data callbacks move it forward.
        /// </summary>
        protected internal int responseState = 0;
        /// <summary>
        /// Body framing chosen from the reply headers: 0 none seen yet, 1 Content-Length, 2 waiting
        /// for a chunk-size line, 3 inside chunk data, 4 reading trailer lines after the zero-size
        /// chunk.
        /// </summary>
        int transferMode = 0;
        /// <summary>
        /// Where body bytes go: 1 into transferredData, 2 through WriteData to the output file or
        /// stream, and 0 nowhere, which is the state after a write has failed.
        /// </summary>
        protected internal int contentMode = 0;
        /// <summary>
        /// Bytes still owed by the Content-Length body or by the current chunk; each data block
        /// lowers it, and AdvanceChunk changes the read mode or ends the reply when it reaches
        /// zero.
        /// </summary>
        long remainingBytes = 0;
        long bytesTransferred = 0;
        /// <summary>
        /// Keep-alive flag, written by SetPlatformSecurity and read by GetKerberosSpn under the
        /// KeepAlive setting. When false, HTTP/1.1 requests send Connection: close and DoActionCore
        /// waits for the socket to close after each reply.
        /// </summary>
        bool keepAlive = false;
        /// <summary>
        /// Set when a challenge is parsed, and by ClearRequest or SetAuthScheme for scheme values 4
        /// and 5. It also keeps Connection: close out of the request, so a handshake spread over
        /// several requests can stay on one socket.
        /// </summary>
        bool persistAuth = false;
        bool allowCompression = true;
        bool useChunked = false;
        string currentUrl = "";
        string urlScheme = "";
        string urlServer = "";
        string urlPath = "";
        ByteEncoder urlEncoder = null;
        bool encodeUrl = false;
        bool encodeQueryString = true;
        bool encodeRedirectLocation = false;
        bool getOn302Redirect = false;
        /// <summary>
        /// 0 leaves redirects to the caller, 1 follows any Location, 2 follows only when the target
        /// keeps the current scheme (see TryRedirect). On the platform-client path any non-zero
        /// value lets HttpWebRequest follow redirects itself.
        /// </summary>
        int followRedirects = 0;
        /// <summary>
        /// Location of the current 3xx reply. While it is non-empty, body bytes are counted but not
        /// stored, and the progress and completion events for that body are skipped.
        /// </summary>
        string redirectLocation = "";
        string user = "";
        string password = "";
        /// <summary>
        /// Value of the Authorization header. BuildAuthorization rebuilds it before each attempt
        /// for the schemes it has a case for; for scheme 2 the value given to SetAuthorization is
        /// sent as it is.
        /// </summary>
        string authorization = "";
        string accept = "";
        string acceptEncoding = "gzip, deflate";
        string fromAddress = "";
        string ifModifiedSince = "";
        string referer = "";
        string pragma = "";
        /// <summary>
        /// Extra header text written verbatim after the built headers and just before the blank
        /// line, so it has to consist of complete CRLF-terminated lines.
        /// </summary>
        string otherHeaders = "";
        string statusLine = "";
        string httpVersion = "1.1";
        /// <summary>
        /// Default User-Agent value. Setting it to null or an empty string leaves the header out,
        /// because BuildRequestHeaders skips empty fields.
        /// </summary>
        string userAgent = "IPWorks HTTP Component - www.componentvendor.example";
        /// <summary>
        /// Version written in the request line. SendRequest sets it to httpVersion,
        /// SendHttp2Request lowers it to 1.1 on fallback, and OnDataAvailable reads it to decide
        /// whether bytes belong to the HTTP/2 session.
        /// </summary>
        string negotiatedVersion = "";
        bool usePlatformClient = false;
        /// <summary>
        /// Set by Interrupt and polled by CheckAborted on the HttpWebRequest path; SendHttp1Request
        /// clears it only right before each platform-client send.
        /// </summary>
        bool aborted = false;
        /// <summary>
        /// True while the reply status is 401 or 407. The body of such a challenge reply is still
        /// stored, but no transfer events are raised for it.
        /// </summary>
        bool authRetryPending = false;
        bool append = false;
        /// <summary>
        /// Number of authentication retries made in the current DoAction. CanSendBody reads it for
        /// Digest and TryAuthenticate reads it to allow a single Digest retry; DoAction clears it
        /// when it ends, and a followed redirect clears it too.
        /// </summary>
        int authAttempts = 0;
        string authChallenge = "";
        string proxyAuthChallenge = "";
        /// <summary>
        /// First word of an NTLM or Negotiate challenge, and authToken holds the word after it;
        /// both are passed to ComputeNtlmToken when the next Authorization value is built.
        /// </summary>
        string authPackage = "NTLM";
        string authToken = "";
        /// <summary>
        /// When true, NTLM and Negotiate authorization are built only after a challenge has
        /// arrived. When false, the first request already carries a token, and the platform client
        /// sets PreAuthenticate.
        /// </summary>
        bool authenticateAfterHeader = true;
        /// <summary>
        /// When true, CanSendBody holds the body back while a Digest, NTLM or Negotiate handshake
        /// is still incomplete, and a Content-Length of 0 is sent in its place.
        /// </summary>
        bool postDataAfterNegotiate = true;
        bool keepCookiesOnUrlChange = false;
        bool proxyAuthenticateAfterHeader = true;
        /// <summary>
        /// Separate Digest state for the server and for the proxy; ApplyUrl and ClearRequest clear
        /// both, so a nonce never carries over to another URL.
        /// </summary>
        DigestAuthenticator digest = new DigestAuthenticator();
        DigestAuthenticator proxyDigest = new DigestAuthenticator();
        /// <summary>
        /// HTTP/2 session, recreated by ThrowPendingError. It reports back through OnHttp2Event and
        /// needs to exist before ClearRequest runs.
        /// </summary>
        Http2Session http2 = null;
        int urlPort = 80; //HTTP Port
        /// <summary>
        /// Port used when a URL names none. ApplyUrl sets it to 80 or 443 from the scheme prefix of
        /// each new, non-redirect URL.
        /// </summary>
        int defaultPort = 80;
        protected internal string defaultScheme = "http";
        /// <summary>
        /// Request body bytes. CheckStatus empties them when a 303 reply turns the action into a
        /// GET.
        /// </summary>
        byte[] postData = SessionBase.EmptyBytes;
        /// <summary>
        /// Byte range for the Range header, set through SendText. When it is set, CheckStatus
        /// accepts only a 206 reply.
        /// </summary>
        string range = "";
        string contentType = "";
        string returnedContentType = "";
        string proxyProtocol = "";
        /// <summary>
        /// When non-empty, replaces the method chosen by the action. It is applied after
        /// PrepareConnection, so the route log line still names the action's own method.
        /// </summary>
        string httpMethodOverride = "";
        /// <summary>
        /// Method of the last built header block; BuildAuthorization and BuildProxyAuthorization
        /// pass it to the Digest state as the request method.
        /// </summary>
        string lastMethod = "";
        /// <summary>
        /// Largest number of body bytes kept in transferredData; 0 means no limit.
        /// SetTransferredDataLimit turns negative values into 0.
        /// </summary>
        long transferredDataLimit = 0;
        /// <summary>
        /// Bytes of the last request header block; the SentHeaders setting returns them with the
        /// SecureHeaderFields values masked.
        /// </summary>
        protected internal byte[] sentHeaders = null;
        /// <summary>
        /// Copy of each request byte sent while the TransferredRequest setting is On; null while
        /// recording is off.
        /// </summary>
        protected internal ByteBuilder transferredRequest = null;
        NodeList cookies = new NodeList();
        /// <summary>
        /// Raw Cookie header value from the HttpCookies setting. It is used for one request and
        /// then cleared, and while set it takes the place of the cookies list.
        /// </summary>
        string cookieHeader = "";
        /// <summary>
        /// Raw reply header lines, each stored with CRLF, returned by GetTransferredHeaders; each
        /// new attempt resets it.
        /// </summary>
        ByteBuilder transferredHeaders = new ByteBuilder();
        ByteBuilder transferredData = new ByteBuilder();
        /// <summary>
        /// Settings of the HTTP proxy. FirewallSettings, used alongside it, configures tunnel
        /// connections instead.
        /// </summary>
        protected internal ProxyConfig proxy = new ProxyConfig();
        /// <summary>
        /// Owner that receives the events; it stays null when the owner does not implement
        /// IBlockWriter, and then every event is dropped.
        /// </summary>
        IBlockWriter listener = null;
        /// <summary>
        /// -1 means no limit; otherwise AddCookie appends new cookies only while the list holds
        /// fewer than this many. maxHeaders works the same way for response headers.
        /// </summary>
        int maxCookies = -1;
        int maxHeaders = -1;
        protected internal NodeList responseHeaders = new NodeList();
        /// <summary>
        /// Created by ProcessHeader when Content-Encoding names gzip or deflate and compression is
        /// allowed; while it is null, Decompress returns body bytes unchanged.
        /// </summary>
        fPe decompressor = null;
        int compressionType = -1;
        ByteBuffer2 decompressedBuffer = null;
        /// <summary>
        /// Output buffer for each inflate round; ProcessHeader sizes it to 65536 bytes whenever a
        /// decompressor is created.
        /// </summary>
        byte[] inflateBuffer = SessionBase.EmptyBytes;
        bool gzipHeaderStripped = false; //Indicates if the GZIP header has been stripped
        /// <summary>
        /// Collects body bytes until a complete GZIP header has arrived, because the header can be
        /// split across several reads.
        /// </summary>
        ByteBuilder gzipHeaderBuffer = new ByteBuilder();
        /// <summary>
        /// When true, the request line carries currentUrl exactly as given and no Host header is
        /// written.
        /// </summary>
        bool absoluteUri = false;
        int maxRedirectAttempts = 20;
        /// <summary>
        /// Read size for chunked uploads; the ChunkSize setting also copies it into the HTTP/2
        /// maximum frame size.
        /// </summary>
        int chunkSize = 16384;
        /// <summary>
        /// Scheme names that URLs are compared against when a port or an SSL mode is chosen.
        /// </summary>
        protected internal string httpScheme = "HTTP";
        protected internal string httpsScheme = "HTTPS";
        bool allowIdenticalRedirect = false;
        bool kerberosInUse = false;
        /// <summary>
        /// Comma-separated header names whose values are replaced by asterisks when SentHeaders is
        /// read.
        /// </summary>
        string secureHeaderFields = "";
        bool allowNtlmFallback = false;
        bool allowHttpFallback = true;
        /// <summary>
        /// Highest level passed on to FireLog: LogInfo uses 1, LogDetail 2, and LogVerbose 3, which
        /// includes dumps of headers and bodies.
        /// </summary>
        int logLevel = 1;
        /// <summary>
        /// Cache for the reflection lookup in AttachCertificateValidation, so the property is
        /// searched for once per instance.
        /// </summary>
        bool validationCallbackChecked = false;
        System.Reflection.PropertyInfo validationCallbackProperty = null;

        /// <summary>
        /// Keeps the owner as the listener only when it implements IBlockWriter; every event method
        /// tests listener for null, so any other owner gets no events. ThrowPendingError then gives
        /// all fields their starting values.
        /// </summary>
        public IHttpConnection(object owner, object syncRoot) : base(owner, syncRoot) {
            bool notListener = !(owner is IBlockWriter);
            if (!notListener) {
                listener = (IBlockWriter)owner;
            }
            ThrowPendingError();
        }
        /// <summary>
        /// Sets every field back to its starting value, then creates a new URL encoder and a new
        /// HTTP/2 session and calls ClearRequest; the constructor and ResetState both use it.
        /// </summary>
        public void ThrowPendingError() {
            currentAction = 0;
            responseState = 0;
            transferMode = 0;
            contentMode = 0;
            this.remainingBytes = 0;
            bytesTransferred = 0;
            keepAlive = false;
            persistAuth = false;
            allowCompression = true;
            useChunked = false;
            currentUrl = "";
            urlScheme = "";
            urlServer = "";
            urlPath = "";
            urlEncoder = null;
            encodeUrl = false;
            encodeQueryString = true;
            encodeRedirectLocation = false;
            this.getOn302Redirect = false;
            followRedirects = 0;
            redirectLocation = "";
            user = "";
            password = "";
            authorization = "";
            accept = "";
            acceptEncoding = "gzip, deflate";
            fromAddress = "";
            ifModifiedSince = "";
            referer = "";
            pragma = "";
            otherHeaders = "";
            statusLine = "";
            httpVersion = "1.1";
            userAgent = "IPWorks HTTP Component - www.componentvendor.example";
            usePlatformClient = false;
            aborted = false;
            authRetryPending = false;
            append = false;
            authAttempts = 0;
            this.authChallenge = "";
            proxyAuthChallenge = "";
            authPackage = "NTLM";
            authToken = "";
            authenticateAfterHeader = true;
            postDataAfterNegotiate = true;
            keepCookiesOnUrlChange = false;
            proxyAuthenticateAfterHeader = true;
            digest = new DigestAuthenticator();
            proxyDigest = new DigestAuthenticator();
            http2 = null;
            urlPort = 80;
            this.defaultPort = 80;
            defaultScheme = "http";
            postData = SessionBase.EmptyBytes;
            this.range = "";
            contentType = "";
            returnedContentType = "";
            this.proxyProtocol = "";
            httpMethodOverride = "";
            lastMethod = "";
            transferredDataLimit = 0;
            sentHeaders = null;
            transferredRequest = null;
            cookies = new NodeList();
            this.cookieHeader = "";
            transferredHeaders = new ByteBuilder();
            transferredData = new ByteBuilder();
            proxy = new ProxyConfig();
            maxCookies = -1;
            maxHeaders = -1;
            responseHeaders = new NodeList();
            decompressor = null;
            compressionType = -1;
            decompressedBuffer = null;
            inflateBuffer = SessionBase.EmptyBytes;
            gzipHeaderStripped = false;
            gzipHeaderBuffer = new ByteBuilder();
            absoluteUri = false;
            maxRedirectAttempts = 20;
            chunkSize = 16384;
            httpScheme = "HTTP";
            this.httpsScheme = "HTTPS";
            allowIdenticalRedirect = false;
            kerberosInUse = false;
            secureHeaderFields = "";
            // Creates the encoder that EncodeUrlPart reconfigures on each call; it has to exist
            // before a URL is parsed with encoding turned on.
            urlEncoder = new ByteEncoder(null, SyncRoot);
            urlEncoder.C(3);
            urlEncoder.V('&', true);
            // Created before ClearRequest because ClearRequest calls http2.ResetSettings.
            http2 = new Http2Session(this);
            // Reading stays off until a request is sent; ReceiveResponse and SendHttp2Request turn
            // it on and SetReadMode keeps the current state while it switches modes.
            SetReadEnabled(false);
            ReadyState = 80;
            ClearRequest();
            this.logLevel = 1;
        }
        public override void ResetState() {
            ThrowPendingError();
        }
        /// <summary>
        /// Disposes the URL encoder, then lets the base class finish its own disposal.
        /// </summary>
        public override void DisposeCore(bool disposing) {
            bool noEncoder = urlEncoder == null;
            if (!noEncoder) {
                urlEncoder.Dispose();
            }
            base.DisposeCore(disposing);
        }
        /// <summary>
        /// Sets the keep-alive flag. Turning it off while a connection is open also calls
        /// InterruptWaiters; turning it on, or changing it with no connection, does nothing more.
        /// </summary>
        public void SetPlatformSecurity(bool value) {
            keepAlive = value;
            bool skip = value || !IsConnected();
            if (!skip) {
                InterruptWaiters();
            }
        }
        /// <summary>
        /// Returns the keep-alive flag; ApplyConfig reads it for the KeepAlive setting.
        /// </summary>
        public bool GetKerberosSpn() {
            bool value = keepAlive;
            return value;
        }
        /// <summary>
        /// Stores the byte range used for the Range header; null becomes an empty string, which
        /// leaves the header out.
        /// </summary>
        public void SendText(string value) {
            this.range = value != null ? value : "";
        }
        /// <summary>
        /// Sets authenticateAfterHeader; ApplyConfig calls it with the AllowNTLMFallback value.
        /// </summary>
        public void SetUseNtlmV2(bool value) {
            authenticateAfterHeader = value;
        }
        /// <summary>
        /// Runs a DELETE request against url, because DoActionCore maps action 6 to that method.
        /// </summary>
        public void SetCustomText(string url) {
            SetUrl(url);
            DoAction(6);
        }
        /// <summary>
        /// Runs a GET request against url (action 1).
        /// </summary>
        public void SetEncoding(string url) {
            SetUrl(url);
            DoAction(1);
        }
        /// <summary>
        /// Runs a HEAD request (action 3); ReceiveResponse then stops waiting as soon as the
        /// headers have been read.
        /// </summary>
        public void Head(string url) {
            SetUrl(url);
            DoAction(3);
        }
        /// <summary>
        /// Sets the flag polled by CheckAborted on the HttpWebRequest path, then interrupts the
        /// base channel.
        /// </summary>
        public override void Interrupt() {
            aborted = true;
            base.Interrupt();
        }
        /// <summary>
        /// Runs a POST (action 2), sending postData followed by the upload stream or the attached
        /// file.
        /// </summary>
        public void Post(string url) {
            SetUrl(url);
            DoAction(2);
        }
        /// <summary>
        /// Runs a PUT (action 5), with the same body sources as Post.
        /// </summary>
        public void Put(string url) {
            SetUrl(url);
            DoAction(5);
        }
        /// <summary>
        /// Linear search with HeaderEntry2.Equals that returns the first matching index or -1;
        /// AddCookie uses it to replace a cookie in place instead of adding a duplicate.
        /// </summary>
        public int FindCookie(HeaderEntry2 cookie) {
            int index = 0;
            while (index < cookies.C()) {
                bool differs = !cookie.Equals(cookies.a(index));
                if (!differs) {
                    return index;
                }
                index++;
            }
            return -1;
        }
        /// <summary>
        /// Called by ApplyUrl when a new, non-redirect URL changes host or port. It returns at once
        /// when DontClearCookiesOnUrlChange is on or the list is empty; otherwise it rebuilds the
        /// list from the cookies for which cookie.u() is true.
        /// </summary>
        public void ReleaseMasterThread() {
            bool skip = !keepCookiesOnUrlChange && cookies.C() != 0;
            if (!skip) {
                return;
            }
            NodeList kept = new NodeList();
            for (int index = 0; index < cookies.C(); index++) {
                HeaderEntry2 cookie = (HeaderEntry2)cookies.f(index);
                bool drop = !cookie.u();
                if (!drop) {
                    kept.S(cookie);
                }
            }
            cookies = kept;
        }
        /// <summary>
        /// Installs the stream as the body source. A non-null stream clears LocalPath so that only
        /// one upload source remains; a null stream leaves LocalPath alone.
        /// </summary>
        public void SetUploadStream(StreamWrapper2 stream) {
            SetSink(stream);
            bool noStream = stream == null;
            if (!noStream) {
                LocalPath = "";
            }
        }
        /// <summary>
        /// Fills FirewallSettings from the system proxy entry for protocol, creating the settings
        /// object on first use. When IsMonoRuntime and IsMacProxyAvailable both hold, a host and
        /// port found by TryGetMacProxy replace the system values. The proxy type then follows the
        /// protocol only when both a host and a non-zero port are known.
        /// </summary>
        private void ConfigureSystemProxy(string protocol) {
            // GetPromptUser, which clears the request, runs only when a protocol had been stored
            // before and an empty one is passed now.
            bool skip = this.proxyProtocol.Length == 0 || protocol.Length != 0;
            if (!skip) {
                GetPromptUser();
            }
            this.proxyProtocol = protocol;
            skip = !(FirewallSettings == null);
            if (!skip) {
                FirewallSettings = new ProxySettings();
            }
            FirewallSettings.SetHost(GetSystemProxyHost(protocol));
            FirewallSettings.SetPort(GetSystemProxyPort(protocol));
            skip = !SessionBase.IsMonoRuntime();
            if (!skip) {
                skip = !IsMacProxyAvailable();
                if (!skip) {
                    string macHost = "";
                    int macPort = -1;
                    TryGetMacProxy(currentUrl, ref macHost, ref macPort);
                    // The values from TryGetMacProxy are used only when the host is non-empty and
                    // the port is not negative; otherwise the system values stay.
                    skip = macHost.Length <= 0 || !(macPort > -1);
                    if (!skip) {
                        FirewallSettings.SetHost(macHost);
                        FirewallSettings.SetPort(macPort);
                    }
                }
            }
            string host = FirewallSettings.GetHost();
            int port = FirewallSettings.GetPort();
            // A missing host or a zero port gives type 0, meaning no firewall; otherwise http,
            // https and socks each map to their own type value, and any other protocol also gives
            // 0.
            skip = host.Length != 0 && port != 0;
            if (!skip) {
                FirewallSettings.SetProxyType(0);
            } else {
                skip = !protocol.Equals("http");
                if (!skip) {
                    FirewallSettings.SetProxyType(7);
                } else {
                    skip = !protocol.Equals("https");
                    if (!skip) {
                        FirewallSettings.SetProxyType(1);
                    } else {
                        skip = !protocol.Equals("socks");
                        if (!skip) {
                            FirewallSettings.SetProxyType(3);
                        } else {
                            FirewallSettings.SetProxyType(0);
                        }
                    }
                }
            }
        }
        private string GetSystemProxyHost(string protocol) {
            bool enabled = ProxyConfig.IsSystemProxyEnabled(RaiseProxyReadErrors);
            if (!enabled) {
                return "";
            }
            PathStep entries = new PathStep(ProxyConfig.GetSystemProxyServer(RaiseProxyReadErrors), ";");
            while (entries.S()) {
                string entry = entries.W();
                int start = entry.IndexOf("=");
                bool skip = start >= 0;
                if (!skip) {
                    start = entry.IndexOf("://");
                    skip = start < 0;
                    if (!skip) {
                        start += 2;
                    }
                }
                int colon = entry.LastIndexOf(":");
                // The indices passed below mark the start of the host (0, or the character after
                // '=' or '://') and the last colon, so the port text is not part of the host.
                skip = start >= 0 || colon <= -1 || protocol.Equals("socks");
                if (!skip) {
                    return ByteUtils.B(entry, 0, colon);
                }
                skip = colon <= -1 || !entry.StartsWith(protocol + "=");
                if (!skip) {
                    return ByteUtils.B(entry, start + 1, colon);
                }
                skip = colon <= 0 || !entry.StartsWith(protocol + "://");
                if (!skip) {
                    return ByteUtils.B(entry, start + 1, colon);
                }
            }
            return "";
        }
        /// <summary>
        /// Walks the same list and parses the text after the last colon with int.Parse, returning 0
        /// when the system proxy is off or no entry applies. An entry counts when it has a colon
        /// and either has no '=' (for a protocol other than socks) or starts with protocol=; a
        /// non-numeric port makes int.Parse throw.
        /// </summary>
        private int GetSystemProxyPort(string protocol) {
            bool enabled = ProxyConfig.IsSystemProxyEnabled(RaiseProxyReadErrors);
            if (!enabled) {
                return 0;
            }
            PathStep entries = new PathStep(ProxyConfig.GetSystemProxyServer(RaiseProxyReadErrors), ";");
            while (entries.S()) {
                string entry = entries.W();
                int equals = entry.IndexOf("=");
                int colon = entry.LastIndexOf(":");
                bool skip = colon <= -1 || (equals >= 0 || protocol.Equals("socks")) && !entry.StartsWith(protocol + "=");
                if (!skip) {
                    return int.Parse(ByteUtils.V(entry, colon + 1).Trim());
                }
            }
            return 0;
        }
        /// <summary>
        /// Fills FirewallSettings for the scheme, and tries the socks entry when that gives type 0.
        /// For http and https with a proxy found, host and port move into the HTTP proxy settings
        /// and the firewall type goes back to 0, so PrepareConnection then routes the request
        /// through the proxy instead of a tunnel.
        /// </summary>
        public void ApplySystemProxy(string protocol) {
            ConfigureSystemProxy(protocol);
            bool skip = !(FirewallSettings.GetProxyType() == 0);
            if (!skip) {
                ConfigureSystemProxy("socks");
            } else {
                skip = !protocol.Equals("http") && !protocol.Equals("https");
                if (!skip) {
                    proxy.SetHost(FirewallSettings.GetHost());
                    proxy.SetPort(FirewallSettings.GetPort());
                    FirewallSettings.SetProxyType(0);
                }
            }
        }
        /// <summary>
        /// Checks the URL, chooses between a direct connection, an HTTP proxy and a firewall
        /// tunnel, sets the remote host, port and SSL mode, and logs one line describing the route
        /// with secrets masked. It runs only when no connection is open.
        /// </summary>
        private void PrepareConnection(string method) {
            // An empty server means the URL had no host; error 152 stops the request before any
            // socket work.
            bool skip = !(urlServer.Length == 0);
            if (!skip) {
                throw new AuthException(152, "No server specified in URL.");
            }
            // The scheme has to pass ByteUtils.S against httpScheme or httpsScheme; anything else
            // is error 153.
            skip = ByteUtils.S(urlScheme, httpScheme);
            if (!skip) {
                skip = ByteUtils.S(urlScheme, httpsScheme);
                if (!skip) {
                    throw new AuthException(153, "Specified URLScheme (" + urlScheme + ") is invalid.");
                }
            }
            string message = "Sending Request: " + method + " (HTTP " + httpVersion + ") to " + GetUrl();
            string proxyInfo = "";
            // With BypassOnLocal on, system settings take part: a server that the system does not
            // bypass gets the system proxy, while a bypassed one clears both the firewall type and
            // any proxy host.
            skip = !proxy.GetBypassOnLocal();
            if (!skip) {
                skip = ProxyConfig.IsBypassedBySystem(urlServer, urlPort, urlScheme);
                if (!skip) {
                    ApplySystemProxy(urlScheme);
                } else {
                    skip = FirewallSettings == null;
                    if (!skip) {
                        FirewallSettings.SetProxyType(0);
                    }
                    skip = proxy.GetHost().Length <= 0;
                    if (!skip) {
                        proxy.SetHost("");
                    }
                }
            }
            // The bypass list from GetRecordToFile decides for this host whether proxy credentials
            // are sent and whether the firewall may fall back, and it forces a direct connection
            // below.
            bool bypassed = ProxyConfig.MatchesBypassList(this.GetRecordToFile(), urlServer, urlPort, urlScheme);
            skip = FirewallSettings == null;
            if (!skip) {
                FirewallSettings.SetAllowFallback(!bypassed);
            }
            skip = proxy == null;
            if (!skip) {
                proxy.SetSendCredentials(!bypassed);
            }
            // The socket connects to the proxy when a proxy host is set, its default scheme for
            // this URL is not 3, and the host is not on the bypass list; BuildRequestHeaders then
            // writes an absolute URL. In every other case the socket goes straight to the URL
            // host.
            skip = proxy.GetHost().Length <= 0 || proxy.GetDefaultScheme(ByteUtils.S(urlScheme, httpsScheme)) == 3 ? true : bypassed;
            if (!skip) {
                FirewallSettings.SetProxyType(0);
                SetRemoteHost(proxy.GetHost());
                SetRemotePort(proxy.GetPort());
                proxyInfo = " via proxy server '" + proxy.GetHost() + ":" + proxy.GetPort() + "' with credentials '" + proxy.GetUsername() + "\\" + MaskSecret(proxy.GetPassword()) + "' (" + proxy.GetSchemeName() + ")";
            } else {
                SetRemoteHost(urlServer);
                SetRemotePort(urlPort);
            }
            // The user agent is handed to FirewallSettings.SetProxyScheme unless
            // ByteUtils.wk(userAgent) holds.
            skip = ByteUtils.wk(userAgent);
            if (!skip) {
                FirewallSettings.SetProxyScheme(userAgent);
            }
            // SSL mode 3 is set for the plain scheme and 1 for the secure one; BuildRequestHeaders
            // later tests for mode 3 to decide whether 80 or 443 is the default port.
            skip = !ByteUtils.S(urlScheme, httpScheme);
            if (!skip) {
                ((ProxiedSocketClient)this).SetSslMode(3);
            } else {
                skip = !ByteUtils.S(urlScheme, httpsScheme);
                if (!skip) {
                    ((ProxiedSocketClient)this).SetSslMode(1);
                } else {
                    throw new AuthException(153, "Specified URLScheme is invalid.");
                }
            }
            // For a proxy in use, its default scheme can set the SSL mode toward the proxy (1 or
            // 2), or, with 3, turn the proxy into a firewall tunnel whose type follows the proxy
            // auth scheme and which takes over the proxy host, port and credentials.
            skip = proxy.GetHost().Length <= 0 ? true : bypassed;
            if (!skip) {
                switch (proxy.GetDefaultScheme(ByteUtils.S(urlScheme, httpsScheme))) {
                    case 1:
                        ((ProxiedSocketClient)this).SetSslMode(1);
                        break;
                    case 2:
                        ((ProxiedSocketClient)this).SetSslMode(3);
                        break;
                    case 3:
                        switch (proxy.GetScheme()) {
                            case 0:
                            case 3:
                                FirewallSettings.SetProxyType(1);
                                break;
                            case 1:
                                FirewallSettings.SetProxyType(8);
                                FirewallSettings.SetNoProxy(GetUrlPath());
                                break;
                            case 4:
                                FirewallSettings.SetProxyType(4);
                                break;
                            case 5:
                                FirewallSettings.SetProxyType(5);
                                break;
                        }
                        FirewallSettings.SetHost(proxy.GetHost());
                        FirewallSettings.SetPort(proxy.GetPort());
                        FirewallSettings.SetUser(proxy.GetUsername());
                        FirewallSettings.SetPassword(proxy.GetPassword());
                        break;
                }
            }
            // When a firewall type is active and the host is not bypassed, the log names the
            // tunnel instead of the proxy; the password appears only in masked form.
            skip = FirewallSettings.GetProxyType() == 0 ? true : bypassed;
            if (!skip) {
                proxyInfo = " via proxy server '" + FirewallSettings.GetHost() + ":" + FirewallSettings.GetPort() + "' with credentials '" + FirewallSettings.GetUser() + "\\" + MaskSecret(FirewallSettings.GetPassword()) + "' (" + proxy.GetSchemeName() + ")";
            }
            this.LogInfo(message + proxyInfo);
        }
        /// <summary>
        /// Full header block including the request line; GetRequestHeaderBytes encodes it for the
        /// socket.
        /// </summary>
        public string BuildRequestHeaders(string method) {
            string headers = BuildRequestHeaders(method, true);
            return headers;
        }
        /// <summary>
        /// Builds the HTTP/1.x header block as text, with the request line only when asked; HTTP/2
        /// and the platform client pass false and take just the header lines. It records the method
        /// for Digest, writes each optional header only when its field is non-empty, and ends with
        /// otherHeaders and the blank line.
        /// </summary>
        public string BuildRequestHeaders(string method, bool withRequestLine) {
            lastMethod = method;
            // Whether urlPort is the default port for the scheme: mode 3 compares with 80 and any
            // other mode with 443. For an https URL on port 8443 this is false, so ':8443' is
            // added to the Host value.
            bool defaultPortUsed = urlPort == 80;
            bool skip = GetSslMode() == 3;
            if (!skip) {
                defaultPortUsed = urlPort == 443;
            }
            SpecWriter writer = new SpecWriter();
            skip = !withRequestLine;
            if (!skip) {
                writer.wb(method + " ");
                // Going through a proxy that is not a tunnel (default scheme other than 3) needs
                // the absolute form, so the scheme and host, plus any non-default port, come
                // before the path.
                skip = proxy.GetHost().Length <= 0 || proxy.GetDefaultScheme(ByteUtils.S(urlScheme, httpsScheme)) == 3;
                if (!skip) {
                    writer.wb(urlScheme + "://" + urlServer);
                    skip = defaultPortUsed;
                    if (!skip) {
                        writer.wb(":" + urlPort);
                    }
                }
                // urlPath already carries the query string that ParseUrl appended; with
                // absoluteUri on, currentUrl is written exactly as the caller gave it.
                skip = !absoluteUri;
                if (!skip) {
                    writer.wb(currentUrl);
                } else {
                    writer.wb(urlPath);
                }
                // negotiatedVersion is used unless ByteUtils.wk(negotiatedVersion) holds, in which
                // case httpVersion is used; after an HTTP/2 fallback this writes HTTP/1.1.
                writer.wb(" HTTP/" + (ByteUtils.wk(negotiatedVersion) ? httpVersion : negotiatedVersion) + "\r\n");
            }
            // Host is left out when otherHeaders already starts with its own host line (its first
            // five characters tested against 'host:' with ByteUtils.S) or when absoluteUri is on.
            string prefix = otherHeaders.Length > 4 ? ByteUtils.B(otherHeaders, 0, 5) : "";
            bool hasHost = ByteUtils.S(prefix, "host:");
            skip = hasHost || absoluteUri;
            if (!skip) {
                writer.wb("Host: " + urlServer);
                skip = defaultPortUsed;
                if (!skip) {
                    writer.wb(":" + urlPort);
                }
                writer.wb("\r\n");
            }
            skip = authorization.Length <= 0;
            if (!skip) {
                writer.wb("Authorization: " + authorization + "\r\n");
            }
            skip = proxy.GetAuthorization().Length <= 0;
            if (!skip) {
                writer.wb("Proxy-Authorization: " + proxy.GetAuthorization() + "\r\n");
            }
            skip = accept.Length <= 0;
            if (!skip) {
                writer.wb("Accept: " + accept + "\r\n");
            }
            // Compression is requested only when ProcessHeader is allowed to set up a decompressor
            // for the reply.
            skip = !allowCompression || !(acceptEncoding.Length > 0);
            if (!skip) {
                writer.wb("Accept-Encoding: " + acceptEncoding + "\r\n");
            }
            skip = fromAddress.Length <= 0;
            if (!skip) {
                writer.wb("From: " + fromAddress + "\r\n");
            }
            skip = userAgent.Length <= 0;
            if (!skip) {
                writer.wb("User-Agent: " + userAgent + "\r\n");
            }
            skip = ifModifiedSince.Length <= 0;
            if (!skip) {
                writer.wb("If-Modified-Since: " + ifModifiedSince + "\r\n");
            }
            skip = referer.Length <= 0;
            if (!skip) {
                writer.wb("Referer: " + referer + "\r\n");
            }
            skip = pragma.Length <= 0;
            if (!skip) {
                writer.wb("Pragma: " + pragma + "\r\n");
            }
            // Range and Connection: close apply to versions 1.1 and 2.0. Connection: close is left
            // out when keep-alive is on, when persistAuth holds for a handshake, or when a proxy
            // host is set. For 1.0 a persistent connection has to be asked for with Keep-Alive.
            skip = !httpVersion.Equals("1.1") && !httpVersion.Equals("2.0");
            if (!skip) {
                skip = this.range.Length <= 0;
                if (!skip) {
                    writer.wb("Range: bytes=" + this.range + "\r\n");
                }
                skip = keepAlive || persistAuth || proxy.GetHost().Length != 0;
                if (!skip) {
                    writer.wb("Connection: close\r\n");
                }
            } else {
                skip = !httpVersion.Equals("1.0");
                if (!skip) {
                    skip = !keepAlive;
                    if (!skip) {
                        writer.wb("Connection: Keep-Alive\r\n");
                    }
                }
            }
            // A raw HttpCookies value is sent once and then cleared. Otherwise every stored cookie
            // goes on one line as its ToString form, joined by '; ', with no domain or path
            // filtering here.
            skip = this.cookieHeader.Length <= 0;
            if (!skip) {
                writer.wb("Cookie: ").wb(this.cookieHeader).wb("\r\n");
                this.cookieHeader = "";
            } else {
                skip = cookies.C() <= 0;
                if (!skip) {
                    writer.wb("Cookie: ").wb(this.GetCookie(0).ToString());
                    int count = cookies.C();
                    int index = 1;
                    while (index < count) {
                        writer.wb("; ").wb(this.GetCookie(index).ToString());
                        index++;
                    }
                    writer.wb("\r\n");
                }
            }
            // Hook that adds nothing in this class; it is called after the cookie header and
            // before the body headers.
            AppendCustomHeaders(writer);
            bool noBody;
            // noBody holds only when there is no post data, no upload stream and no local file and
            // the action is neither POST (2) nor PUT (5); a POST with nothing to send still gets
            // body headers.
            if ((postData == null || postData.Length <= 0) && base.Sink == null && (LocalPath == null || LocalPath.Length <= 0)) {
                noBody = currentAction != 2 && currentAction != 5;
            } else {
                noBody = false;
            }
            skip = noBody;
            if (!skip) {
                // GET, HEAD and DELETE never get body headers, even with post data set. While
                // CanSendBody reports an unfinished handshake, Content-Length: 0 announces an
                // empty body, which matches SendHttp1Request skipping the upload in that case.
                skip = currentAction == 1 || currentAction == 3 || currentAction == 6;
                if (!skip) {
                    skip = CanSendBody();
                    if (!skip) {
                        writer.wb("Content-Length: 0\r\n");
                    } else {
                        skip = contentType.Length <= 0;
                        if (!skip) {
                            writer.wb("Content-Type: " + contentType + "\r\n");
                        }
                        skip = !useChunked;
                        if (!skip) {
                            writer.wb("Transfer-Encoding: chunked\r\n");
                        } else {
                            // The declared length is the post data plus GetEncoding(), the same
                            // sum SendHttp1Request uses as the upload size; 100 bytes of post data
                            // with GetEncoding() at 0 give Content-Length: 100.
                            long length = postData.Length + GetEncoding();
                            writer.wb("Content-Length: " + length + "\r\n");
                        }
                    }
                }
            }
            skip = otherHeaders.Length <= 0;
            if (!skip) {
                writer.wb(otherHeaders);
            }
            writer.wb("\r\n");
            string result = writer.P();
            return result;
        }
        /// <summary>
        /// Decides whether the body goes out with this attempt. PostDataAfterNegotiate off or the
        /// platform client always send it. Scheme 1 waits for the first retry; schemes 4 and 5 wait
        /// for a parsed challenge token, except that Negotiate resolved to Kerberos sends at once.
        /// Any other scheme sends immediately.
        /// </summary>
        private bool CanSendBody() {
            bool skip = postDataAfterNegotiate;
            if (!skip) {
                return true;
            }
            skip = !usePlatformClient;
            if (!skip) {
                return true;
            }
            switch (base.interval) {
                case 1:
                    return authAttempts > 0;
                case 4:
                case 5:
                    skip = base.interval != 5 || !kerberosInUse;
                    if (!skip) {
                        return true;
                    }
                    return authToken != null && authToken.Length > 0;
            }
            return true;
        }
        /// <summary>
        /// Returns the headers with the values of the listed fields replaced by asterisks, for logs
        /// and for the SentHeaders setting. If nothing matched, or parsing throws, the original
        /// text comes back untouched; otherwise the block is rebuilt as 'name: value' lines, so its
        /// spacing can differ from the input.
        /// </summary>
        private string MaskHeaderFields(string headers, string fieldList) {
            bool skip = !ByteUtils.wk(fieldList);
            if (!skip) {
                return headers;
            }
            try {
                string[] fields = ByteUtils.y(fieldList, ",", true);
                skip = !(fields.Length == 0);
                if (!skip) {
                    return headers;
                }
                int lineEnd = headers.IndexOf("\r\n");
                int colon = headers.IndexOf(":");
                string firstLine = "";
                string rest = headers;
                // lineEnd before the first colon means the block opens with a line that has no
                // colon, such as a request line whose first ':' appears only in the Host line;
                // that line is kept apart and copied back unchanged.
                skip = lineEnd >= colon;
                if (!skip) {
                    firstLine = ByteUtils.B(headers, 0, lineEnd + "\r\n".Length);
                    rest = ByteUtils.V(headers, lineEnd + "\r\n".Length);
                }
                NodeList lines = new NodeList();
                HeaderParser.Parse(lines, rest);
                bool masked = false;
                int index = 0;
                while (index < lines.C()) {
                    HeaderLine line = (HeaderLine)lines.f(index);
                    int field = 0;
                    while (field < fields.Length) {
                        skip = !line.MatchesName(fields[field]);
                        if (!skip) {
                            line.SetValue("******");
                            masked = true;
                            break;
                        }
                        field++;
                    }
                    index++;
                }
                skip = masked;
                if (!skip) {
                    return headers;
                }
                SpecWriter writer = new SpecWriter();
                writer.wb(firstLine);
                index = 0;
                while (index < lines.C()) {
                    HeaderLine line = (HeaderLine)lines.f(index);
                    writer.wb(line.GetName());
                    writer.wb(": ");
                    writer.wb(line.GetValue());
                    writer.wb("\r\n");
                    index++;
                }
                writer.wb("\r\n");
                string result = writer.P();
                return result;
            } catch (Exception) {
                return headers;
            }
        }
        /// <summary>
        /// Builds the flat name/value list for an HTTP/2 request: the four pseudo-headers first,
        /// then every 'Name: value' line from the HTTP/1 builder except Host, whose role :authority
        /// takes. Even positions hold names and odd positions values, and the text stored in
        /// sentHeaders is rebuilt from that layout at the end.
        /// </summary>
        private NodeList BuildHttp2Headers(string method) {
            NodeList headers = new NodeList();
            headers.Add((object)":method");
            headers.Add((object)method.ToUpper());
            headers.Add((object)":scheme");
            headers.Add((object)urlScheme);
            headers.Add((object)":path");
            bool skip = !absoluteUri;
            if (!skip) {
                headers.Add((object)currentUrl);
            } else {
                headers.Add((object)urlPath);
            }
            headers.Add((object)":authority");
            // :authority leaves out the port only when it is 80; any other port, 443 included, is
            // written as 'server:port'.
            skip = !(urlPort == 80);
            if (!skip) {
                headers.Add((object)urlServer);
            } else {
                headers.Add((object)(urlServer + ":" + urlPort));
            }
            // sentHeaders first takes the HTTP/1 form and is overwritten at the end with the list
            // actually sent.
            sentHeaders = GetRequestHeaderBytes(method);
            string[] lines = ByteUtils.n(BuildRequestHeaders(method, false), "\r\n");
            int index = 0;
            while (index < lines.Length) {
                string line = lines[index];
                int colon = line.IndexOf(":");
                // Lines without a colon, such as the empty lines that close the block, are
                // skipped.
                skip = colon >= 0;
                if (!skip) {
                    index++;
                    continue;
                }
                string name = ByteUtils.B(line, 0, colon).Trim();
                string value = ByteUtils.V(line, colon + 1).Trim();
                skip = ByteUtils.S(name, "Host");
                if (!skip) {
                    headers.Add((object)name);
                    headers.Add((object)value);
                }
                index++;
            }
            string text = "";
            index = 0;
            while (index < headers.C()) {
                text = text + (string)headers.f(index) + ": " + (string)headers.f(index + 1) + "\r\n";
                index += 2;
            }
            sentHeaders = ((SessionBase)this).Options.q(text);
            return headers;
        }
        /// <summary>
        /// Encodes the full header block with the session's Options, giving the bytes that are
        /// written and logged.
        /// </summary>
        protected internal byte[] GetRequestHeaderBytes(string method) {
            byte[] bytes = ((SessionBase)this).Options.q(BuildRequestHeaders(method));
            return bytes;
        }
        protected internal void AppendCustomHeaders(SpecWriter writer) {
        }
        /// <summary>
        /// Sends the request through HttpWebRequest instead of the channel's own socket, copying
        /// headers, credentials, proxy and timeouts onto it, uploading the body in 4096-byte writes
        /// and reading the reply into the same fields and events the socket path fills. Both Begin
        /// calls are polled so that Interrupt can abort them. It ends with CheckStatus, which
        /// throws for replies outside 2xx.
        /// </summary>
        void SendWithPlatformClient(string method, bool sendBody) {
            // IsSecurityBypassed() is multiplied by millisecondsPerUnit to give the timeout; a
            // result of 0 becomes -1 below, which HttpWebRequest takes as no timeout.
            int timeout = IsSecurityBypassed() * millisecondsPerUnit;
            int protocols = 0;
            // A protocol group is copied from GetPrecision() only when all of its bits are set
            // there; 768 and 3072 are first checked with Enum.IsDefined, so a runtime whose
            // SecurityProtocolType lacks those values skips them.
            int enabled = this.GetPrecision();
            bool ci = !((48 & enabled) == 48);
            if (!ci) {
                protocols |= 48;
            }
            ci = !((192 & enabled) == 192);
            if (!ci) {
                protocols |= 192;
            }
            ci = !System.Enum.IsDefined(typeof(System.Net.SecurityProtocolType), (System.Net.SecurityProtocolType)768);
            if (!ci) {
                ci = !((768 & enabled) == 768);
                if (!ci) {
                    protocols |= 768;
                }
            }
            ci = !System.Enum.IsDefined(typeof(System.Net.SecurityProtocolType), (System.Net.SecurityProtocolType)3072);
            if (!ci) {
                ci = !((3072 & enabled) == 3072);
                if (!ci) {
                    protocols |= 3072;
                }
            }
            // ServicePointManager.SecurityProtocol is process-wide, so it is changed only when at
            // least one group was chosen; a zero mask leaves the runtime default alone.
            ci = protocols == 0;
            if (!ci) {
                System.Net.ServicePointManager.SecurityProtocol = (System.Net.SecurityProtocolType)protocols;
            }
            string url = (urlScheme + "://" + urlServer + ":" + urlPort + urlPath);
            System.Net.HttpWebRequest request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(new System.Uri(url));
            request.Method = method;
            bool sendAuthorizationHeader = false;
            // Scheme 2 means a ready-made Authorization value (see SetAuthorization), which is put
            // on the request directly.
            ci = !(base.interval == 2);
            if (!ci) {
                request.Headers["Authorization"] = authorization;
            }
            // Credentials: schemes 4 and 5 with no user use the process's default credentials; a
            // user name gives a NetworkCredential with DomainName; otherwise the built
            // Authorization header is copied later through sendAuthorizationHeader, unless scheme
            // 2 has already set it.
            ci = user != null && user.Length != 0 || base.interval != 4 && base.interval != 5;
            if (!ci) {
                request.Credentials = System.Net.CredentialCache.DefaultCredentials;
            } else {
                ci = user == null || user.Length == 0;
                if (!ci) {
                    request.Credentials = new System.Net.NetworkCredential(user, password, ((ProxiedSocketClient)this).DomainName);
                } else {
                    ci = base.interval == 2;
                    if (!ci) {
                        sendAuthorizationHeader = true;
                    }
                }
            }
            request.AllowAutoRedirect = !(followRedirects == 0);
            request.SendChunked = useChunked;
            request.KeepAlive = keepAlive;
            // PreAuthenticate is the opposite of authenticateAfterHeader, so a request that may
            // authenticate before any challenge also does so here.
            request.PreAuthenticate = !authenticateAfterHeader;
            ci = !allowCompression;
            if (!ci) {
                request.AutomaticDecompression = System.Net.DecompressionMethods.GZip | System.Net.DecompressionMethods.Deflate;
            }
            request.Timeout = timeout == 0 ? -1 : timeout;
            request.ReadWriteTimeout = timeout == 0 ? -1 : timeout;
            AttachCertificateValidation(request);
            ci = contentType == null || !(contentType.Length > 0);
            if (!ci) {
                request.ContentType = contentType;
            }
            // With write buffering off, HttpWebRequest needs ContentLength or SendChunked to be
            // set before the request stream is written; both are copied from the built headers and
            // settings.
            request.AllowWriteStreamBuffering = false;
            sentHeaders = GetRequestHeaderBytes(method);
            // Headers come from the same builder as on the socket path, without the request line,
            // so both paths send the same set.
            NodeList headerLines = new NodeList();
            HeaderParser.Parse(headerLines, BuildRequestHeaders(method, false));
            IEnumerator lines = headerLines.GetEnumerator();
            try {
                while (lines.MoveNext()) {
                    HeaderLine line = (HeaderLine)lines.Current;
                    // HttpWebRequest rejects restricted headers set through its Headers
                    // collection, so these go to properties or are dropped; Host, Connection,
                    // Transfer-Encoding and Proxy-Authorization follow from the URI, KeepAlive,
                    // SendChunked and the proxy credentials. Authorization reaches the collection
                    // only when sendAuthorizationHeader is set.
                    switch (line.GetName()) {
                        case "Authorization":
                            ci = !sendAuthorizationHeader;
                            if (!ci) {
                                break;
                            }
                            continue;
                        case "Connection":
                        case "Host":
                        case "Proxy-Authorization":
                        case "Transfer-Encoding":
                            continue;
                        case "Accept":
                            request.Accept = line.GetValue();
                            continue;
                        case "Content-Type":
                            request.ContentType = line.GetValue();
                            continue;
                        case "Content-Length":
                            request.ContentLength = long.Parse(line.GetValue());
                            continue;
                        case "If-Modified-Since":
                            request.IfModifiedSince = System.DateTime.Parse(line.GetValue());
                            continue;
                        case "Referer":
                            request.Referer = line.GetValue();
                            continue;
                        case "User-Agent":
                            request.UserAgent = line.GetValue();
                            continue;
                    }
                    request.Headers[line.GetName()] = line.GetValue();
                }
            }
            finally {
                // The enumerator is disposed by hand when it implements IDisposable, as a foreach
                // loop would do.
                System.IDisposable disposable;
                disposable = lines as System.IDisposable;
                ci = disposable == null;
                if (!ci) {
                    disposable.Dispose();
                }
            }
            // Proxy selection: auto-detection takes the system default proxy; firewall types 1, 4
            // and 5 become a WebProxy with the firewall's own credentials or the default ones;
            // type 0 means no firewall; any other type cannot be expressed through HttpWebRequest
            // and raises error 118.
            bool proxySet = false;
            ci = !FirewallSettings.GetAutoDetect();
            if (!ci) {
                request.Proxy = WebProxy.GetDefaultProxy();
                proxySet = true;
            } else {
                switch (FirewallSettings.GetProxyType()) {
                    case 1:
                    case 4:
                    case 5:
                        request.Proxy = new WebProxy(FirewallSettings.GetHost(), FirewallSettings.GetPort());
                        proxySet = true;
                        ci = FirewallSettings.GetUser() == null || !(FirewallSettings.GetUser().Length > 0);
                        if (!ci) {
                            request.Proxy.Credentials = new System.Net.NetworkCredential(FirewallSettings.GetUser(), FirewallSettings.GetPassword());
                        } else {
                            request.Proxy.Credentials = System.Net.CredentialCache.DefaultCredentials;
                        }
                        break;
                    case 0:
                        break;
                    default:
                        throw new AuthException(118, "Only HTTP/NTLM/NEGOTIATE firewall tunnels are support with platform client.");
                }
            }
            // When no firewall proxy was applied, BypassOnLocal selects the system default proxy;
            // otherwise a configured HTTP proxy host is used with its own credentials or the
            // default ones.
            ci = proxySet;
            if (!ci) {
                ci = !proxy.GetBypassOnLocal();
                if (!ci) {
                    request.Proxy = WebProxy.GetDefaultProxy();
                } else {
                    ci = ByteUtils.wk(proxy.GetHost());
                    if (!ci) {
                        request.Proxy = new WebProxy(proxy.GetHost(), proxy.GetPort());
                        ci = ByteUtils.wk(proxy.GetUsername());
                        if (!ci) {
                            request.Proxy.Credentials = new System.Net.NetworkCredential(proxy.GetUsername(), proxy.GetPassword());
                        } else {
                            request.Proxy.Credentials = System.Net.CredentialCache.DefaultCredentials;
                        }
                    }
                }
            }
            // state.exclusive is the completion flag that OnAsyncComplete raises; the loop polls
            // it so that each pass can check for Interrupt and wait one timeout slice.
            System.IAsyncResult asyncResult = null;
            PriorityOptions state = new PriorityOptions();
            ci = !sendBody;
            if (!ci) {
                System.IO.Stream requestStream = null;
                try {
                    asyncResult = request.BeginGetRequestStream(new System.AsyncCallback(this.OnAsyncComplete), state);
                    while (!state.exclusive) {
                        CheckAborted(request);
                        WaitForTimeout();
                    }
                    requestStream = request.EndGetRequestStream(asyncResult);
                    // A successful connection is reported with a null result; a WebException here
                    // is reported and then thrown as error 151.
                    this.SetConnectionResult(null);
                }
                catch (System.Net.WebException webError) {
                    AuthException error = new AuthException(webError, 151, "Cannot get HTTP request stream: " + AuthException.D(webError));
                    this.SetConnectionResult(error);
                    throw error;
                }
                using (System.IO.Stream output = requestStream) {
                    System.IO.Stream upload = (System.IO.Stream)base.Sink;
                    bool closeUpload = CloseAfterTransfer;
                    string uploadName = "UploadStream";
                    // A file named by LocalPath is opened only when no upload stream is set, and
                    // it is closed after sending, whereas a caller's stream is closed only when
                    // CloseAfterTransfer says so.
                    ci = upload != null || LocalPath == null || !(LocalPath.Length > 0);
                    if (!ci) {
                        try {
                            upload = new System.IO.FileStream(LocalPath, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                            uploadName = "AttachedFile";
                            closeUpload = true;
                        }
                        catch (System.IO.IOException ioError) {
                            throw new AuthException(ioError, 151, "Cannot open AttachedFile: " + AuthException.D(ioError));
                        }
                    }
                    // Segments[0].m holds the upload total that progress percentages are based on;
                    // the progress event fires only when there is something to send.
                    BytesReceived = 0;
                    base.Segments[0].m = 0;
                    ci = postData == null;
                    if (!ci) {
                        base.Segments[0].m += postData.Length;
                    }
                    ci = upload == null;
                    if (!ci) {
                        base.Segments[0].m += upload.Length;
                    }
                    ci = base.Segments[0].m <= 0;
                    if (!ci) {
                        this.OnProgress(0);
                    }
                    ci = postData == null;
                    if (!ci) {
                        try {
                            // Post data goes out in slices of at most 4096 bytes so that an abort
                            // is noticed between them; 10000 bytes are written as 4096, 4096 and
                            // 1808.
                            int remaining = postData.Length;
                            int offset = 0;
                            int count = System.Math.Min(remaining, 4096);
                            while (count > 0) {
                                CheckAborted(request);
                                output.Write(postData, offset, count);
                                ci = transferredRequest == null;
                                if (!ci) {
                                    transferredRequest.AppendRange(postData, offset, count);
                                }
                                BytesReceived += count;
                                this.OnSegment(0, BytesReceived, postData);
                                remaining -= count;
                                offset += count;
                                count = System.Math.Min(remaining, 4096);
                            }
                        }
                        catch (System.IO.IOException ioError) {
                            throw new AuthException(ioError, 151, "Cannot upload data: " + AuthException.D(ioError));
                        }
                    }
                    ci = upload == null;
                    if (!ci) {
                        try {
                            int read;
                            byte[] buffer = new byte[4096];
                            // The stream is copied through a 4096-byte buffer until Read returns
                            // 0, with an abort check and a transfer event for every block.
                            while ((read = upload.Read(buffer, 0, buffer.Length)) > 0) {
                                CheckAborted(request);
                                output.Write(buffer, 0, read);
                                ci = transferredRequest == null;
                                if (!ci) {
                                    transferredRequest.AppendRange(buffer, 0, read);
                                }
                                BytesReceived += read;
                                OnBlock(0, BytesReceived, buffer, 0, read);
                            }
                        }
                        catch (System.IO.IOException ioError) {
                            throw new AuthException(ioError, 151, "Cannot upload " + uploadName + ": " + AuthException.D(ioError));
                        }
                        finally {
                            ci = !closeUpload;
                            if (!ci) {
                                upload.Close();
                            }
                        }
                    }
                    ci = base.Segments[0].m <= 0;
                    if (!ci) {
                        OnComplete(0);
                    }
                }
            }
            int statusCode = 0;
            string statusText = "";
            // The same flag object serves the response call, so it has to be lowered first.
            state.exclusive = false;
            System.Net.HttpWebResponse response = null;
            AuthException failure = null;
            try {
                asyncResult = request.BeginGetResponse(new System.AsyncCallback(this.OnAsyncComplete), state);
                while (!state.exclusive) {
                    CheckAborted(request);
                    WaitForTimeout();
                }
                response = (System.Net.HttpWebResponse)request.EndGetResponse(asyncResult);
            }
            catch (System.Net.WebException webError) {
                // A WebException that carries a response, such as for a 404, still yields that
                // response, so its status, headers and body are read; only errors without a
                // response become failures.
                ci = webError.Response == null;
                if (!ci) {
                    response = (System.Net.HttpWebResponse)webError.Response;
                } else {
                    failure = new AuthException(webError, 151, "Cannot retrieve HTTP response: " + AuthException.D(webError));
                }
            }
            catch (AuthException authError) {
                failure = authError;
            }
            catch (System.Exception error) {
                failure = new AuthException(error, 151, "Cannot retrieve HTTP response: " + AuthException.D(error));
            }
            // When no body was sent, the connection result has not been reported yet, so it is
            // reported here with the failure or null.
            ci = sendBody;
            if (!ci) {
                this.SetConnectionResult(failure);
            }
            ci = failure == null;
            if (!ci) {
                throw failure;
            }
            using (System.Net.HttpWebResponse ownedResponse = response) {
                statusCode = (int)response.StatusCode;
                statusText = response.StatusDescription;
                this.FireStatus(GetHttpVersion(), statusCode, statusText);
                this.statusLine = "HTTP/" + GetHttpVersion() + " " + statusCode + " " + statusText;
                headerLines.Clear();
                transferredHeaders.Reset();
                // Every header value is recorded in transferredHeaders and passed through
                // ProcessHeader, so cookies, content type, Location and challenges are handled as
                // on the socket path.
                foreach (string name in response.Headers.Keys) {
                    string[] values = response.Headers.GetValues(name);
                    for (int index = 0; index < values.Length; index++) {
                        string value = values[index];
                        transferredHeaders.AppendOrSet(ByteUtils.FM(name + ": " + value + "\r\n", ((SessionBase)this).Options.B()));
                        this.ProcessHeader(name, value);
                    }
                }
                try {
                    try {
                        using (System.IO.Stream input = response.GetResponseStream()) {
                            base.GetPromptUser();
                            transferredData.Reset();
                            // HasContent decides whether the body goes to the output file or
                            // stream (contentMode 2, creating the file at GetAppendOffset() when
                            // FilePath is set) or into transferredData (contentMode 1).
                            bool skip = !HasContent();
                            if (!skip) {
                                contentMode = 2;
                                skip = FilePath == null || !(FilePath.Length > 0);
                                if (!skip) {
                                    CreateFile(GetAppendOffset());
                                }
                            } else {
                                contentMode = 1;
                            }
                            int read = 0;
                            byte[] buffer = new byte[4096];
                            this.OnProgress(1);
                            while ((read = input.Read(buffer, 0, buffer.Length)) > 0) {
                                CheckAborted(request);
                                bytesTransferred += read;
                                if (contentMode == 1) {
                                    int kept = read;
                                    if (transferredDataLimit > 0) {
                                        // The limit applies to the bytes kept. For example, a
                                        // limit of 100 with 120 transferred before this read gives
                                        // 100 - 120 = -20, so nothing is appended.
                                        kept = System.Math.Min(read, (int)(transferredDataLimit - (bytesTransferred - read)));
                                    }
                                    if (kept > 0) {
                                        transferredData.AppendRange(buffer, 0, kept);
                                    }
                                    this.OnSegment(1, bytesTransferred, ByteUtils.q(buffer, 0, read));
                                } else if (contentMode == 2) {
                                    try {
                                        WriteData(buffer, 0, read, SessionBase.EmptyBytes);
                                        this.OnSegment(1, bytesTransferred, SessionBase.EmptyBytes);
                                    }
                                    catch (AuthException writeError) {
                                        contentMode = 0;
                                        this.SetError(writeError);
                                        this.ReportResult(writeError);
                                    }
                                }
                            }
                            OnComplete(1);
                        }
                        // A clean end is reported as a disconnect with no error; a read failure is
                        // reported as the disconnect reason and then thrown as error 151.
                        HandleDisconnect(null);
                    }
                    catch (System.Exception error) {
                        AuthException readError = new AuthException(error, 151, "HTTP protocol error. Cannot read reply: " + AuthException.D(error));
                        HandleDisconnect(readError);
                        throw readError;
                    }
                }
                finally {
                    // CheckStatus runs even after a read failure, so a status outside 2xx still
                    // raises its own error.
                    CheckStatus();
                }
            }
        }
        /// <summary>
        /// Looks up HttpWebRequest.ServerCertificateValidationCallback by reflection once per
        /// instance, so the code also runs on a framework without that property. When found,
        /// OnServerCertificate is attached to this request; either way a message states whether the
        /// certificate event will fire.
        /// </summary>
        private void AttachCertificateValidation(System.Net.HttpWebRequest request) {
            bool checkedBefore = validationCallbackChecked;
            if (!checkedBefore) {
                validationCallbackChecked = true;
                validationCallbackProperty = typeof(System.Net.HttpWebRequest).GetProperty("ServerCertificateValidationCallback");
            }
            bool missing = validationCallbackProperty == null;
            if (!missing) {
                validationCallbackProperty.SetValue(request, new System.Net.Security.RemoteCertificateValidationCallback(this.OnServerCertificate), null);
                NotifyMessage(".NET 4.5 or higher is present on this system. The SSLServerAuthentication event will be fired.");
            } else {
                NotifyMessage(".NET 4.5 or higher is not present on this system. The SSLServerAuthentication event will not be fired.");
            }
        }
        /// <summary>
        /// Starts from acceptance only when the runtime reported no policy errors, lets
        /// ValidateServerCertificate change the verdict under the sync lock, and returns the result
        /// to HttpWebRequest. The error text passed on is 'SslPolicyErrors.' plus the enum name,
        /// such as SslPolicyErrors.RemoteCertificateNameMismatch.
        /// </summary>
        private bool OnServerCertificate(object sender, X509Certificate certificate, X509Chain chain, System.Net.Security.SslPolicyErrors errors) {
            bool[] accept = new bool[] { errors == System.Net.Security.SslPolicyErrors.None };
            lock (SyncRoot) {
                ValidateServerCertificate(certificate.GetRawCertData(), certificate.Subject, certificate.Issuer, "SslPolicyErrors." + errors.ToString(), accept);
            }
            return accept[0];
        }
        /// <summary>
        /// Aborts the HttpWebRequest once Interrupt has set the flag and then calls
        /// SessionBase.ThrowPendingError; the platform path calls it in every poll loop and for
        /// every block it reads or writes.
        /// </summary>
        private void CheckAborted(System.Net.HttpWebRequest request) {
            bool skip = !aborted;
            if (!skip) {
                request.Abort();
                ((SessionBase)this).ThrowPendingError();
            }
        }
        /// <summary>
        /// Callback for both Begin calls; it only raises the flag that the polling loops wait on.
        /// </summary>
        private void OnAsyncComplete(System.IAsyncResult result) {
            PriorityOptions state = result.AsyncState as PriorityOptions;
            state.exclusive = true;
        }
        /// <summary>
        /// Entry point that DoActionCore uses for every method. It checks the version (error 202
        /// for anything else), starts negotiatedVersion at the requested version, clears the
        /// session id when no connection is open, and sends over HTTP/2 only when 2.0 was
        /// requested.
        /// </summary>
        protected internal void SendRequest(string method, bool sendBody) {
            this.ValidateHttpVersion(httpVersion);
            LogDetail("HTTP Method: " + method, "Info");
            LogDetail("HTTP Version: " + httpVersion, "Info");
            negotiatedVersion = httpVersion;
            bool connected = IsConnected();
            if (!connected) {
                this.SetSessionId("");
            }
            LogVerbose("UsePlatformHTTPClient: " + usePlatformClient, "Info");
            LogVerbose("UseInternalSecurityAPI: " + ((SessionBase)this).IsSecurityBypassed(), "Info");
            bool skip = !httpVersion.Equals("2.0");
            if (!skip) {
                this.SendHttp2Request(method, sendBody);
            } else {
                SendHttp1Request(method, sendBody);
            }
        }
        /// <summary>
        /// Sends one HTTP/1.x request and reads its reply. Per-reply state is cleared first and the
        /// route is prepared only for a new connection; then either the platform client takes over
        /// or the headers and body are written to the socket. The reply is read in a finally block,
        /// so a server that answers before the whole body is sent, for example with 401, is still
        /// parsed, and the send error is rethrown afterwards.
        /// </summary>
        protected internal void SendHttp1Request(string method, bool sendBody) {
            // Clears the download total that receive progress percentages are based on.
            base.Segments[1].m = 0;
            statusLine = "";
            this.authChallenge = "";
            proxyAuthChallenge = "";
            responseHeaders.Clear();
            transferredHeaders.Reset();
            bool skip = IsConnected();
            if (!skip) {
                PrepareConnection(method);
            }
            skip = httpMethodOverride.Length <= 0;
            if (!skip) {
                method = httpMethodOverride;
            }
            skip = !usePlatformClient;
            if (!skip) {
                aborted = false;
                SendWithPlatformClient(method, sendBody);
            } else {
                skip = IsConnected();
                if (!skip) {
                    GetTransportFlag();
                }
                // Headers are built after the method override, so the override reaches the request
                // line.
                sentHeaders = GetRequestHeaderBytes(method);
                LogVerbose("Sending Headers", "Info");
                // The header dump is written only at log level 3, with both Authorization fields
                // masked.
                skip = this.logLevel < 3;
                if (!skip) {
                    LogVerbose(MaskHeaderFields(ByteUtils.R(sentHeaders), "Authorization,Proxy-Authorization"), "RequestHeaders");
                }
                System.Exception failure = null;
                try {
                    try {
                        WriteDefault(sentHeaders, 1);
                        skip = !useChunked;
                        if (!skip) {
                            // Chunked uploads set this flag; the finally block below clears it
                            // again whatever happens.
                            SetNeedsResend(true);
                        }
                        long uploadSize = 0;
                        // The upload size counts only when this action sends a body and
                        // CanSendBody allows it; during a handshake it stays 0, which matches the
                        // Content-Length: 0 header.
                        skip = !sendBody || !CanSendBody();
                        if (!skip) {
                            uploadSize = GetEncoding() + postData.Length;
                        }
                        // The body step runs when there are bytes to send, or when a chunked
                        // upload has an upload stream set.
                        skip = uploadSize <= 0 && (!useChunked || base.Sink == null);
                        if (!skip) {
                            LogDetail("Upload Size: " + uploadSize, "Info");
                            base.Segments[0].m = uploadSize;
                            BytesReceived = 0;
                            // Upload progress and completion events are skipped while a redirect
                            // is being followed.
                            skip = !(redirectLocation.Length == 0);
                            if (!skip) {
                                this.OnProgress(0);
                            }
                            skip = postData.Length == 0;
                            if (!skip) {
                                LogDetail("Preparing PostData", "Info");
                                // Post data goes first, then exactly one of the upload stream or
                                // the local file, with the stream taking precedence.
                                SendBody(new fPd(postData), "PostData", true);
                            }
                            skip = base.Sink == null;
                            if (!skip) {
                                SendBody(base.Sink, "UploadStream", CloseAfterTransfer);
                                skip = !CloseAfterTransfer;
                                if (!skip) {
                                    // A stream that has been closed after transfer is dropped, so
                                    // a later retry does not read from it again.
                                    base.Sink = null;
                                }
                            } else {
                                skip = LocalPath == null || !(LocalPath.Length > 0);
                                if (!skip) {
                                    try {
                                        SendBody(new fyy(new BlockReader(LocalPath)), "AttachedFile", true);
                                    }
                                    catch (System.IO.IOException ioError) {
                                        throw new AuthException(ioError, 151, "Cannot open AttachedFile: " + AuthException.D(ioError));
                                    }
                                }
                            }
                            skip = !useChunked;
                            if (!skip) {
                                // The zero-size chunk and the empty trailer end a chunked body.
                                SendTextMode("0\r\n\r\n", 1);
                                LogDetail("Sending Chunk: 0\r\n\r\n", "Info");
                            }
                            skip = !(redirectLocation.Length == 0);
                            if (!skip) {
                                OnComplete(0);
                            }
                        }
                        LogDetail("Request Sent", "Info");
                    }
                    catch (System.Exception error) {
                        failure = error;
                    }
                }
                finally {
                    // ReceiveResponse gets the send failure so it can decide whether to rethrow it
                    // or let the server's reply stand.
                    ReceiveResponse(failure);
                    SetNeedsResend(false);
                }
                skip = failure == null;
                if (!skip) {
                    throw new AuthException(failure);
                }
            }
        }
        /// <summary>
        /// Sends the request over HTTP/2 when the TLS handshake agreed on h2 through ALPN, or falls
        /// back to HTTP/1.1 when that is allowed and the connection is encrypted. Headers go out
        /// through BuildHttp2Headers and the body as DATA frames, and the method then waits until
        /// OnHttp2Event marks the end of the stream with responseState 4.
        /// </summary>
        protected internal void SendHttp2Request(string method, bool sendBody) {
            responseHeaders.Clear();
            transferredHeaders.Reset();
            bool cv = IsConnected();
            if (!cv) {
                PrepareConnection(method);
            }
            cv = httpMethodOverride.Length <= 0;
            if (!cv) {
                method = httpMethodOverride;
            }
            // A new connection is opened with SetSuppressed(true) unless SslHandshake.X holds, and
            // the earlier value is restored in the finally block even when connecting fails. With
            // keep-alive on, the HTTP/2 session is reset for the new connection.
            cv = IsConnected();
            if (!cv) {
                bool suppressed = ((SessionBase)this).IsSuppressed;
                cv = SslHandshake.X;
                if (!cv) {
                    SetSuppressed(true);
                }
                try {
                    GetTransportFlag();
                    cv = !keepAlive;
                    if (!cv) {
                        http2.ResetSession();
                    }
                } finally {
                    SetSuppressed(suppressed);
                }
            }
            bool supportsH2 = false;
            // GetDoubleByteFlag gives the ALPN result as a comma-separated list; 'h2' anywhere in
            // it selects HTTP/2, and for 'h2,http/1.1' the loop stops at the first entry.
            cv = this.GetDoubleByteFlag().Length <= 0;
            if (!cv) {
                LogDetail("Received ALPN: " + this.GetDoubleByteFlag(), "Info");
                string[] protocols = ByteUtils.n(this.GetDoubleByteFlag(), ",");
                int index = 0;
                while (index < protocols.Length) {
                    cv = !protocols[index].Equals("h2");
                    if (!cv) {
                        supportsH2 = true;
                        break;
                    }
                    index++;
                }
            }
            // Without h2, AllowHTTPFallback off is error 161, and so is a connection without SSL
            // mode; otherwise the request goes out as HTTP/1.1 on the same connection.
            cv = supportsH2;
            if (!cv) {
                cv = allowHttpFallback;
                if (!cv) {
                    throw new AuthException(161, "Server does not support HTTP/2 and AllowHTTPFallback is False.");
                }
                cv = !IsSslModeSet();
                if (!cv) {
                    NotifyMessage("Server does not support ALPN protocol h2. Falling back to HTTP/1.1");
                } else {
                    throw new AuthException(161, "Plaintext URLs are not supported over HTTP/2.");
                }
                negotiatedVersion = "1.1";
                SendHttp1Request(method, sendBody);
            } else {
                try {
                    // The connection preface is sent once per connection, before the first stream.
                    cv = http2.IsPrefaceSent();
                    if (!cv) {
                        http2.SendPreface();
                    }
                    cv = !useChunked;
                    if (!cv) {
                        SetNeedsResend(true);
                    }
                    long uploadSize = 0;
                    cv = !sendBody || !CanSendBody();
                    if (!cv) {
                        uploadSize = GetEncoding() + postData.Length;
                    }
                    NodeList headers = BuildHttp2Headers(method);
                    // This flag is true when there is no body to send; it is passed to OpenStream
                    // and also decides whether the body block below runs.
                    cv = uploadSize <= 0 && (!useChunked || base.Sink == null);
                    http2.OpenStream(headers, cv);
                    if (!cv) {
                        LogDetail("Upload Size: " + uploadSize, "Info");
                        base.Segments[0].m = uploadSize;
                        BytesReceived = 0;
                        cv = !(redirectLocation.Length == 0);
                        if (!cv) {
                            this.OnProgress(0);
                        }
                        cv = postData.Length == 0;
                        if (!cv) {
                            LogDetail("Preparing PostData", "Info");
                            SendHttp2Body(new fPd(postData), "PostData", true);
                        }
                        cv = base.Sink == null;
                        if (!cv) {
                            SendHttp2Body(base.Sink, "UploadStream", CloseAfterTransfer);
                            cv = !CloseAfterTransfer;
                            if (!cv) {
                                base.Sink = null;
                            }
                        } else {
                            cv = LocalPath == null || !(LocalPath.Length > 0);
                            if (!cv) {
                                try {
                                    SendHttp2Body(new fyy(new BlockReader(LocalPath)), "AttachedFile", true);
                                }
                                catch (System.IO.IOException ioError) {
                                    throw new AuthException(ioError, 151, "Cannot open AttachedFile: " + AuthException.D(ioError));
                                }
                            }
                        }
                        // A final empty frame with the last argument true closes the body;
                        // SendHttp2Body passes false for every frame it sends.
                        http2.SendStreamData(null, 0, 0, true);
                    }
                    LogDetail("Request Sent", "Info");
                    SetReadEnabled(true);
                    // Reading is turned on and the method waits until OnHttp2Event sets state 4 or
                    // the connection drops.
                    while (IsConnected() && responseState != 4) {
                        WaitForTimeout();
                    }
                } catch (System.Exception error) {
                    throw new AuthException(error);
                }
                try {
                    // The stream is ended and the status checked; completion is reported in the
                    // finally block even when CheckStatus throws.
                    http2.EndStream();
                    cv = keepAlive;
                    if (!cv) {
                        http2.ResetSession();
                    }
                    CheckStatus();
                } finally {
                    OnComplete(0);
                }
            }
        }
        /// <summary>
        /// Copies one body source to the socket. With chunked encoding each read becomes one chunk:
        /// a size line from ByteUtils.wt(read), the data, then CRLF, while SendHttp1Request writes
        /// the closing zero chunk. Every failure is wrapped as error 151 naming the source, and the
        /// source is closed when asked, ignoring an IOException from Close.
        /// </summary>
        void SendBody(StreamWrapper2 source, string sourceName, bool closeSource) {
            try {
                int read = 0;
                byte[] buffer = null;
                // Reads are chunkSize bytes for a chunked upload with a positive chunk size, and
                // 8192 bytes otherwise, so a ChunkSize of 0 falls back to 8192.
                bool skip = !useChunked || !(chunkSize > 0);
                if (!skip) {
                    buffer = new byte[chunkSize];
                } else {
                    buffer = new byte[8192];
                }
                LogDetail("Sending Body: ", "Info");
                while ((read = source.ReadRange(buffer, 0, buffer.Length)) > 0) {
                    skip = !useChunked;
                    if (!skip) {
                        skip = this.logLevel < 3;
                        if (!skip) {
                            LogVerbose(ByteUtils.wt(read) + "\r\n", "RequestBody");
                        }
                        SendTextMode(ByteUtils.wt(read) + "\r\n", 1);
                    }
                    skip = this.logLevel < 3;
                    if (!skip) {
                        LogVerbose(ByteUtils.V(buffer, 0, read), "RequestBody");
                    }
                    WriteSegment(buffer, 0, read, 2);
                    skip = !useChunked;
                    if (!skip) {
                        skip = this.logLevel < 3;
                        if (!skip) {
                            LogVerbose("\r\n", "RequestBody");
                        }
                        WriteDefault(SessionBase.CrLfBytes, 1);
                    }
                }
            }
            catch (System.Exception error) {
                string message = "Cannot upload " + sourceName + ": " + AuthException.D(error);
                throw new AuthException(error, 151, message);
            }
            finally {
                bool keep = !closeSource;
                if (!keep) {
                    try {
                        source.Close();
                    } catch (System.IO.IOException) {
                    }
                }
            }
        }
        /// <summary>
        /// Reads the source in blocks of the session's maximum frame size, so each read fits one
        /// DATA frame, and sends each one without the final flag. Error wrapping and closing work
        /// as in SendBody.
        /// </summary>
        void SendHttp2Body(StreamWrapper2 source, string sourceName, bool closeSource) {
            try {
                LogDetail("Sending Body: ", "Info");
                int read = 0;
                byte[] buffer = new byte[http2.GetMaxFrameSize()];
                while ((read = source.ReadRange(buffer, 0, buffer.Length)) > 0) {
                    bool skip = this.logLevel < 3;
                    if (!skip) {
                        LogVerbose(ByteUtils.ww(ByteUtils.y(8, buffer, 0, read, true)), "RequestBody");
                    }
                    http2.SendStreamData(buffer, 0, read, false);
                }
            }
            catch (System.Exception error) {
                string message = "Cannot upload " + sourceName + ": " + AuthException.D(error);
                throw new AuthException(error, 151, message);
            }
            finally {
                bool keep = !closeSource;
                if (!keep) {
                    try {
                        source.Close();
                    } catch (System.IO.IOException) {
                    }
                }
            }
        }
        /// <summary>
        /// Returns the second token that PathStep.W yields, which every caller treats as the
        /// numeric status code; any exception, including one from a null line, becomes error 151
        /// quoting the line.
        /// </summary>
        protected internal string GetStatusCode(string line) {
            try {
                PathStep tokens = new PathStep(line);
                tokens.W();
                return tokens.W();
            } catch (System.Exception) {
                string message = "Http protocol error. Cannot parse status line";
                bool noLine = line == null;
                if (!noLine) {
                    message = message + " \"" + line + "\"";
                }
                message += ".";
                throw new AuthException(151, message);
            }
        }
        /// <summary>
        /// Returns the text that follows the code and one separator character; when the line cannot
        /// be split, it returns an empty string instead of throwing.
        /// </summary>
        protected internal string GetStatusText(string line) {
            try {
                PathStep tokens = new PathStep(line);
                tokens.W();
                string code = tokens.W();
                string text = ByteUtils.V(line, line.IndexOf(code) + code.Length + 1);
                return text;
            } catch (System.Exception) {
                return "";
            }
        }
        /// <summary>
        /// Reads the reply on the socket path. The status line is read with ExecuteCommand, while
        /// header and body lines arrive through OnDataAvailable, which moves responseState forward
        /// as this method waits. An interim 1xx reply sets responseState back to 0, so the outer
        /// loop reads the next status line: a '100 Continue' followed by a blank line leads
        /// straight to reading the final status.
        /// </summary>
        void ReceiveResponse(System.Exception sendError) {
            try {
                Transport.eH(true);
                responseState = 0;
                // Line mode with a CRLF terminator is needed for the status line and the header
                // lines.
                SetReadMode(true, 0);
                while (IsConnected() && responseState == 0) {
                    LogDetail("Response Received", "Info");
                    statusLine = ExecuteCommand(0, GetSynchronizeEvents());
                    // A code that int.Parse rejects becomes error 151 quoting ResponseText.
                    try {
                        string code = GetStatusCode(statusLine);
                        string text = GetStatusText(statusLine);
                        this.FireStatus(GetHttpVersion(), int.Parse(code.Trim()), text);
                        LogDetail("Status Line: " + statusLine, "Info");
                    } catch (FormatException) {
                        string message = "Http protocol error. Cannot parse response code in \"" + ResponseText + "\".";
                        throw new AuthException(151, message);
                    }
                    statusLine = ResponseText;
                    transferredHeaders.Reset();
                    responseHeaders.Clear();
                    // Header lines go to OnDataAvailable in state 1, and the wait ends when the
                    // blank line moves the state on or the socket closes.
                    responseState = 1;
                    SetReadEnabled(true);
                    while (IsConnected() && responseState == 1) {
                        WaitForTimeout();
                    }
                }
                // An error stored while the headers were handled is thrown here, except when a
                // send error is pending, which is dealt with further down.
                bool skip = sendError != null || ((SessionBase)this).Error == null;
                if (!skip) {
                    throw ((SessionBase)this).Error;
                }
                // Waits for the body: state 3 ends it, and for HEAD (action 3) state 2 is enough
                // because no body follows.
                while (IsConnected()) {
                    skip = responseState != 3 && (currentAction != 3 || !(responseState == 2));
                    if (!skip) {
                        break;
                    }
                    WaitForTimeout();
                }
                LogDetail("Transfer Complete", "Info");
                this.LogInfo("Response: " + statusLine + ", " + bytesTransferred + " Bytes Transferred");
                // A send failure is rethrown only when ByteUtils.wk(statusLine) holds; otherwise
                // the server's reply stands and CheckStatus judges it.
                skip = sendError == null || !ByteUtils.wk(statusLine);
                if (!skip) {
                    throw new AuthException(sendError);
                }
                CheckStatus();
            }
            finally {
                // Reading is turned off whatever happens, so no bytes are handled between replies.
                SetReadEnabled(false);
                Transport.eH(false);
            }
            // Download completion is not reported for the body of a redirect reply.
            bool redirecting = !(redirectLocation.Length == 0);
            if (!redirecting) {
                OnComplete(1);
            }
        }
        /// <summary>
        /// Turns the final status into an exception. Any status outside 2xx other than 101 throws,
        /// 407 as error 157 and the rest as 151 with the status text, and DoActionCore catches
        /// these codes to decide on a redirect or an authentication retry. Before throwing it
        /// handles 304/305 on GET or HEAD and the 303/302 switch to GET.
        /// </summary>
        void CheckStatus() {
            string code = GetStatusCode(statusLine);
            // A challenge received while the scheme is set to authNone (3 for the server, 3 for
            // the proxy) cannot be answered, so it becomes error 160 before any retry is tried.
            bool skip = this.authChallenge.Length <= 0 || !(base.interval == 3);
            if (!skip) {
                throw new AuthException(160, "Server requires authentication and AuthScheme was set to authNone.");
            }
            skip = proxyAuthChallenge.Length <= 0 || !(proxy.GetScheme() == 3);
            if (!skip) {
                throw new AuthException(160, "Server requires proxy authentication and proxy AuthScheme was set to authNone.");
            }
            // A range request has to be answered with 206; a 200 carrying the whole body would
            // otherwise be taken as the requested part.
            skip = this.range.Length <= 0 || code.Equals("206");
            if (!skip) {
                string message = "HTTP protocol error. " + code + " " + GetStatusText(statusLine);
                throw new AuthException(151, message);
            }
            skip = code.StartsWith("2") || code.Equals("101");
            if (!skip) {
                // A 304 or 305 reply to GET or HEAD clears the redirect target, so TryRedirect
                // does not follow it.
                skip = currentAction != 1 && currentAction != 3 || !code.Equals("304") && !code.Equals("305");
                if (!skip) {
                    redirectLocation = "";
                }
                // 303, or 302 with GetOn302Redirect on, turns the next attempt into a GET without
                // post data, closing the upload stream first when CloseAfterTransfer is set.
                skip = !code.Equals("303") && (!code.Equals("302") || !this.getOn302Redirect);
                if (!skip) {
                    currentAction = 1;
                    postData = SessionBase.EmptyBytes;
                    skip = !CloseAfterTransfer || base.Sink == null;
                    if (!skip) {
                        try {
                            base.Sink.Close();
                        } catch (System.IO.IOException) {
                        }
                    }
                    base.Sink = null;
                }
                string error = "HTTP protocol error. " + ByteUtils.V(statusLine, statusLine.IndexOf(' ') + 1) + ".";
                skip = !code.Equals("407");
                if (!skip) {
                    throw new AuthException(157, "Proxy error: " + error);
                }
                throw new AuthException(151, error);
            }
        }
        /// <summary>
        /// Parses a decimal Content-Length or a hexadecimal chunk size; a negative or unparsable
        /// value is error 151 naming the text. '1A' in base 16 gives 26, while '-5' in base 10 is
        /// rejected.
        /// </summary>
        long ParseLength(string text, int radix) {
            try {
                long value = radix != 10 ? System.Convert.ToInt64(text, radix) : long.Parse(text);
                bool negative = value < 0;
                if (!negative) {
                    return value;
                }
            } catch (System.Exception) {
            }
            string message = "HTTP protocol error. Value " + text + " not valid.";
            throw new AuthException(151, message);
        }
        /// <summary>
        /// Marks the connection as carrying authentication state and, for NTLM and Negotiate
        /// challenges, splits the header into the package name and the optional token used by
        /// ComputeNtlmToken. 'Negotiate abc' gives package 'Negotiate' and token 'abc', and a bare
        /// 'NTLM' leaves the token empty. An empty challenge changes nothing.
        /// </summary>
        void ParseAuthChallenge(string challenge) {
            bool skip = !(challenge.Length == 0);
            if (!skip) {
                return;
            }
            persistAuth = true;
            string lower = challenge.ToLower();
            skip = !lower.StartsWith("ntlm") && !lower.StartsWith("negotiate");
            if (!skip) {
                PathStep tokens = new PathStep(challenge);
                authPackage = tokens.W();
                skip = !tokens.S();
                if (!skip) {
                    authToken = tokens.W();
                } else {
                    authToken = "";
                }
            }
        }
        /// <summary>
        /// Stores each reply header and reacts to the ones that change how the reply is handled.
        /// Names are lowercased and tested with StartsWith, so only the prefix has to match. A
        /// server challenge is kept only when it fits the scheme value (7 accepts each listed kind)
        /// and a proxy challenge only when it fits the proxy scheme (6 accepts each kind).
        /// </summary>
        void ProcessHeader(string name, string value) {
            AddResponseHeader(name, value);
            name = name.ToLower();
            // ':status' is the HTTP/2 pseudo-header; a status line is built from it with the text
            // from Http2Stream.t, so later code can parse it like an HTTP/1 line.
            bool skip = !name.Equals(":status");
            if (!skip) {
                int code = int.Parse(value.Trim());
                string text = Http2Stream.t(code);
                this.statusLine = "HTTP/" + GetHttpVersion() + " " + value + " " + text;
                this.FireStatus(GetHttpVersion(), code, text);
            } else {
                // Location is kept only for 3xx replies and only when redirects are followed; a
                // status line that cannot be parsed leaves it unset.
                skip = !name.StartsWith("location") || followRedirects == 0;
                if (!skip) {
                    try {
                        skip = !GetStatusCode(statusLine).StartsWith("3");
                        if (!skip) {
                            redirectLocation = value;
                        }
                    } catch (AuthException) {
                    }
                } else {
                    skip = !name.StartsWith("www-authenticate");
                    if (!skip) {
                        string lower = value.ToLower();
                        skip = base.interval != 7 && base.interval != 0 || !(lower.IndexOf("basic") > -1);
                        if (!skip) {
                            this.authChallenge = value;
                            ParseAuthChallenge(this.authChallenge);
                        } else {
                            skip = base.interval != 7 && base.interval != 1 || !(lower.IndexOf("digest") > -1);
                            if (!skip) {
                                this.authChallenge = value;
                                digest.ParseChallenge(this.authChallenge);
                            } else {
                                skip = base.interval != 7 && base.interval != 4 || !(lower.IndexOf("ntlm") > -1);
                                if (!skip) {
                                    this.authChallenge = value;
                                    ParseAuthChallenge(this.authChallenge);
                                } else {
                                    skip = base.interval != 7 && base.interval != 5 || !(lower.IndexOf("negotiate") > -1);
                                    if (!skip) {
                                        this.authChallenge = value;
                                        ParseAuthChallenge(this.authChallenge);
                                    } else {
                                        // With AllowNTLMFallback on and scheme 5, an NTLM
                                        // challenge is kept when ByteUtils.wk holds for the stored
                                        // challenge; BuildAuthorization then answers it with NTLM
                                        // instead of Negotiate.
                                        skip = !allowNtlmFallback || base.interval != 5 || !ByteUtils.wk(this.authChallenge) || !(lower.IndexOf("ntlm") > -1);
                                        if (!skip) {
                                            this.authChallenge = value;
                                            ParseAuthChallenge(this.authChallenge);
                                        }
                                    }
                                }
                            }
                        }
                    } else {
                        skip = !name.StartsWith("proxy-authenticate");
                        if (!skip) {
                            int scheme = proxy.GetScheme();
                            string lower = value.ToLower();
                            skip = scheme != 6 && scheme != 0 || !(lower.IndexOf("basic") > -1);
                            if (!skip) {
                                proxyAuthChallenge = value;
                                ParseAuthChallenge(proxyAuthChallenge);
                            } else {
                                skip = scheme != 6 && scheme != 1 || !(lower.IndexOf("digest") > -1);
                                if (!skip) {
                                    proxyAuthChallenge = value;
                                    proxyDigest.ParseChallenge(proxyAuthChallenge);
                                } else {
                                    skip = scheme != 6 && scheme != 4 || lower.IndexOf("ntlm") <= -1 && !(lower.IndexOf("negotiate") > -1);
                                    if (!skip) {
                                        proxyAuthChallenge = value;
                                        ParseAuthChallenge(proxyAuthChallenge);
                                    }
                                }
                            }
                        } else {
                            // gzip is tested before deflate, so a value naming both picks gzip.
                            // Each new decompressor starts with fresh buffers and with GZIP header
                            // stripping not yet done.
                            skip = !allowCompression || !name.StartsWith("content-encoding");
                            if (!skip) {
                                skip = value.IndexOf("gzip") <= -1;
                                if (!skip) {
                                    compressionType = ModeConstants.h;
                                } else {
                                    skip = value.IndexOf("deflate") <= -1;
                                    if (!skip) {
                                        compressionType = ModeConstants.J;
                                    }
                                }
                                skip = compressionType == -1;
                                if (!skip) {
                                    decompressor = new fPe();
                                    decompressedBuffer = new ByteBuffer2();
                                    inflateBuffer = new byte[65536];
                                    gzipHeaderStripped = false;
                                }
                            } else {
                                // Content-Length counts only while no framing mode is set, so a
                                // chunked header seen before it wins. A bad value is reported, the
                                // connection is reset with BeginConnect(false), and the error is
                                // stored for ReceiveResponse to throw.
                                skip = !name.StartsWith("content-length") || transferMode != 0;
                                if (!skip) {
                                    try {
                                        this.remainingBytes = ParseLength(value.Trim(), 10);
                                        base.Segments[1].m = this.remainingBytes;
                                        transferMode = 1;
                                    } catch (AuthException lengthError) {
                                        this.ReportResult(lengthError);
                                        try {
                                            BeginConnect(false);
                                        } catch (AuthException) {
                                        }
                                        this.SetError(lengthError);
                                    }
                                } else {
                                    // Only a Transfer-Encoding of 'chunked', compared with
                                    // ByteUtils.S, switches to chunked framing; that can replace a
                                    // Content-Length seen earlier.
                                    skip = !name.StartsWith("transfer-encoding");
                                    if (!skip) {
                                        skip = !ByteUtils.S(value.Trim(), "chunked");
                                        if (!skip) {
                                            transferMode = 2;
                                        }
                                    } else {
                                        skip = !name.StartsWith("content-type");
                                        if (!skip) {
                                            // The media type is kept without parameters, so
                                            // 'text/html; charset=utf-8' becomes 'text/html'.
                                            int end = value.IndexOf(";");
                                            skip = !(end == -1);
                                            if (!skip) {
                                                end = value.Length;
                                            }
                                            returnedContentType = ByteUtils.B(value, 0, end);
                                        } else {
                                            skip = !name.StartsWith("set-cookie");
                                            if (!skip) {
                                                // HeaderEntry2.J parses the value, and a null result
                                                // is ignored.
                                                HeaderEntry2 cookie = HeaderEntry2.J(value);
                                                skip = cookie == null;
                                                if (!skip) {
                                                    AddCookie(cookie);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Receives each line or block from the socket and moves the reply state forward. On an
        /// HTTP/2 connection it only hands the bytes to the session, which reports back through
        /// OnHttp2Event. Otherwise state 1 handles header lines and the blank line after them, and
        /// state 2 handles chunk-size lines, trailers and body data according to transferMode.
        /// </summary>
        public override void OnDataAvailable(byte[] data, bool lineComplete) {
            // HTTP/2 is in use only when both the requested and the negotiated versions are 2.0,
            // so after a fallback the bytes take the HTTP/1 route.
            bool http1 = this.httpVersion.Equals("2.0") ? !this.negotiatedVersion.Equals("2.0") : true;
            bool skip = http1;
            if (!skip) {
                http2.SendStreamBytes(data, lineComplete);
                return;
            }
            switch (responseState) {
                case 1:
                    // A non-empty line is a header: it is stored raw with its CRLF, logged and
                    // passed to ProcessHeader.
                    skip = data.Length <= 0;
                    if (!skip) {
                        transferredHeaders.AppendOrSet(data).AppendBytes(SessionBase.CrLfBytes);
                        string line = ByteUtils.wC(data);
                        string name = HeaderParser.ParseName(line);
                        string value = HeaderParser.ParseValue(line);
                        LogVerbose(line, "ResponseHeaders");
                        this.ProcessHeader(name, value);
                    } else {
                        // The blank line ends the header block. A 1xx status other than 101 is
                        // interim: framing and state go back to 0 and reading pauses, so
                        // ReceiveResponse reads the next status line.
                        try {
                            bool finalResponse;
                            if (statusLine.Length != 0) {
                                finalResponse = GetStatusCode(statusLine).StartsWith("1") ? GetStatusCode(statusLine).StartsWith("101") : true;
                            } else {
                                finalResponse = false;
                            }
                            skip = finalResponse;
                            if (!skip) {
                                transferMode = 0;
                                responseState = 0;
                                SetReadEnabled(false);
                                return;
                            }
                        } catch (AuthException statusError) {
                            this.ReportResult(statusError);
                        }
                        int code = int.Parse(GetStatusCode(statusLine).Trim());
                        this.authRetryPending = code == 401 || code == 407;
                        // There is no body when Content-Length is 0 or the status is 204, 304 or
                        // 101, and the state goes straight to 3. With no length header (mode 0) a
                        // body is assumed, and it is read until the connection closes because
                        // AdvanceChunk has no case for that mode.
                        bool hasBody = (transferMode != 1 || this.remainingBytes != 0) && code != 204 && code != 304 && code != 101;
                        skip = hasBody;
                        if (!skip) {
                            responseState = 3;
                            SetReadMode(true, 0);
                            return;
                        }
                        responseState = 2;
                        skip = !(redirectLocation.Length == 0);
                        if (!skip) {
                            bool toFile = HasContent();
                            // Only 200, 201, 206 or a range request write the body to the output
                            // file or stream; any other status, such as an error page, goes into
                            // transferredData.
                            bool acceptable = code == 200 || code == 201 || code == 206 || this.range.Length != 0;
                            if (!acceptable) {
                                toFile = false;
                            }
                            skip = !toFile;
                            if (!skip) {
                                contentMode = 2;
                                skip = FilePath.Length == 0;
                                if (!skip) {
                                    try {
                                        CreateFile(GetAppendOffset());
                                    } catch (AuthException fileError) {
                                        this.SetError(fileError);
                                        this.ReportResult(fileError);
                                    }
                                }
                            } else {
                                contentMode = 1;
                            }
                            this.OnProgress(1);
                        }
                        // Chunked replies stay in line mode to read the size line. A
                        // Content-Length below GetMaxLineLength() reads exactly that many bytes,
                        // and larger bodies read in blocks of that size; with 500 bytes left and a
                        // maximum of 16384, the next read asks for 500.
                        skip = transferMode == 2;
                        if (!skip) {
                            skip = transferMode != 1 || this.remainingBytes >= this.GetMaxLineLength();
                            if (!skip) {
                                SetReadMode(false, this.remainingBytes);
                            } else {
                                SetReadMode(false, this.GetMaxLineLength());
                            }
                        }
                    }
                    return;
                case 2:
                    // In chunked mode 2 a complete line is a chunk-size line.
                    skip = transferMode != 2 || !lineComplete;
                    if (!skip) {
                        // The CRLF after each chunk's data arrives as an empty line and is skipped
                        // here.
                        skip = data.Length <= 0;
                        if (!skip) {
                            try {
                                string sizeLine = ByteUtils.wC(data).Trim();
                                skip = this.logLevel < 3;
                                if (!skip) {
                                    LogVerbose(sizeLine, "ResponseBody");
                                }
                                // A ';' after at least one character starts a chunk extension,
                                // which is cut off before ParseLength; a size of 0 marks the last
                                // chunk and switches to trailer lines (mode 4), any other size to
                                // chunk data (mode 3).
                                int extension = sizeLine.IndexOf(";");
                                skip = extension <= 0;
                                if (!skip) {
                                    sizeLine = ByteUtils.B(sizeLine, 0, extension);
                                }
                                this.remainingBytes = ParseLength(sizeLine, 16);
                                skip = !(this.remainingBytes == 0);
                                if (!skip) {
                                    transferMode = 4;
                                } else {
                                    transferMode = 3;
                                    SetReadMode(false, this.remainingBytes);
                                }
                            } catch (AuthException chunkError) {
                                try {
                                    OpenSocket(false, false);
                                } catch (AuthException) {
                                }
                                this.SetError(chunkError);
                            }
                        }
                    } else {
                        // Trailer lines after the last chunk are stored like headers, but only
                        // outside a redirect; the blank line after them ends the reply with state
                        // 3.
                        skip = transferMode != 4;
                        if (!skip) {
                            skip = data.Length <= 0;
                            if (!skip) {
                                transferredHeaders.AppendOrSet(data).AppendBytes(SessionBase.CrLfBytes);
                                string line = ByteUtils.wC(data);
                                string name = HeaderParser.ParseName(line);
                                string value = HeaderParser.ParseValue(line);
                                LogVerbose("Header: " + line, "ResponseHeaders");
                                skip = !(redirectLocation.Length == 0);
                                if (!skip) {
                                    AddResponseHeader(name, value);
                                }
                            } else {
                                responseState = 3;
                            }
                        } else {
                            skip = !(redirectLocation.Length == 0);
                            if (!skip) {
                                int count = data.Length;
                                // Only the bytes that the body or chunk still owes are counted,
                                // and remainingBytes is lowered by that amount.
                                skip = transferMode != 3 && transferMode != 1;
                                if (!skip) {
                                    count = (int)System.Math.Min((long)count, this.remainingBytes);
                                    this.remainingBytes = this.remainingBytes - count;
                                }
                                // complete starts as true; Decompress sets it to false while a
                                // GZIP header is still incomplete, and then the block stays
                                // buffered and only the next read is set up.
                                bool[] complete = new bool[] { true };
                                int received = count;
                                data = this.Decompress(data, complete);
                                skip = complete[0];
                                if (!skip) {
                                    this.AdvanceChunk();
                                    return;
                                }
                                count = data.Length;
                                // The limit is compared with the bytes transferred before this
                                // block: with 100 allowed and 80 already transferred, at most 20
                                // bytes are kept, and past the limit the count turns negative so
                                // nothing is stored.
                                skip = contentMode != 1 || !(transferredDataLimit > 0);
                                if (!skip) {
                                    count = System.Math.Min(count, (int)(transferredDataLimit - bytesTransferred));
                                }
                                // bytesTransferred counts bytes as received from the wire, before
                                // decompression.
                                bytesTransferred = bytesTransferred + received;
                                skip = this.logLevel < 3;
                                if (!skip) {
                                    LogVerbose(ByteUtils.ww(data), "ResponseBody");
                                }
                                skip = contentMode != 1;
                                if (!skip) {
                                    skip = count <= 0;
                                    if (!skip) {
                                        transferredData.AppendRange(data, 0, count);
                                    }
                                    // Transfer events are skipped for 401 and 407 replies, whose
                                    // bodies only come before a retry.
                                    skip = authRetryPending;
                                    if (!skip) {
                                        this.OnSegment(1, bytesTransferred, data);
                                    }
                                } else {
                                    skip = contentMode != 2;
                                    if (!skip) {
                                        try {
                                            WriteData(data, 0, count, SessionBase.EmptyBytes);
                                            skip = authRetryPending;
                                            if (!skip) {
                                                this.OnSegment(1, bytesTransferred, SessionBase.EmptyBytes);
                                            }
                                        } catch (AuthException writeError) {
                                            contentMode = 0;
                                            this.SetError(writeError);
                                            this.ReportResult(writeError);
                                        }
                                    }
                                }
                            } else {
                                // The body of a redirect reply is counted and logged but neither
                                // stored nor reported.
                                bytesTransferred = bytesTransferred + data.Length;
                                skip = this.logLevel < 3;
                                if (!skip) {
                                    LogVerbose(ByteUtils.ww(data), "ResponseBody");
                                }
                            }
                            // Every body block ends by choosing the next read, which can also
                            // finish the reply.
                            this.AdvanceChunk();
                        }
                    }
                    break;
            }
        }
        /// <summary>
        /// Inflates one block of a gzip or deflate body; with no decompressor the data comes back
        /// unchanged. For gzip, bytes first collect in gzipHeaderBuffer until the whole GZIP header
        /// has arrived and been skipped, and only the bytes after it reach the inflater. While the
        /// header is incomplete the block comes back as it is and complete[0] becomes false, which
        /// only a caller passing an array can see.
        /// </summary>
        private byte[] Decompress(byte[] data, bool[] complete) {
            bool canWait = complete != null && complete.Length > 0;
            if (decompressor != null)
            {
                if (compressionType == ModeConstants.h && !gzipHeaderStripped)
                {
                    gzipHeaderBuffer.AppendBytes(data);
                    int pos = 0;
                    byte[] header = gzipHeaderBuffer.ToArray();
                    // The first three bytes have to be the GZIP magic pair and compression method
                    // 8 (deflate); with fewer than three buffered the method waits for more.
                    if (pos + 3 > header.Length)
                    {
                        if (canWait)
                        {
                            complete[0] = false;
                        }
                        return data; //Wait for the rest of the GZIP header
                    }
                    bool valid = header[pos++] == 0x1f && header[pos++] == 0x8b && header[pos++] == 0x08;
                    if (!valid)
                    {
                        throw new AuthException(102, "The GZIP header is invalid.");
                    }
                    // The fixed header is ten bytes long: those three, a flag byte, four time
                    // bytes, an extra-flags byte and an OS byte. With six bytes buffered, 3 + 7 >
                    // 6, so the method waits.
                    if (pos + 7 > header.Length)
                    {
                        if (canWait)
                        {
                            complete[0] = false;
                        }
                        return data; //Wait for the rest of the GZIP header
                    }
                    int flags = header[pos++];
                    // The three highest flag bits are reserved and have to be zero.
                    if ((flags & 0xE0) != 0)
                    {
                        throw new AuthException(102, "The GZIP header is invalid.");
                    }
                    pos += 4; // Skip Modification Time
                    pos++; //Skip Extra Flags
                    pos++; //Skip Operating System
                    // The extra field begins with a two-byte little-endian length; a low byte of 4
                    // and a high byte of 1 give 4 + 256 = 260 bytes to skip.
                    if ((flags & 0x04) != 0) // FEXTRA
                    {
                        if (pos + 2 > header.Length)
                        {
                            if (canWait)
                            {
                                complete[0] = false;
                            }
                            return data; //Wait for the rest of the GZIP header
                        }
                        int value = header[pos++];
                        if (value == -1)
                        {
                            throw new AuthException(102, "The GZIP header is invalid.");
                        }
                        int low = (byte)(value & 0xFF);
                        value = header[pos++];
                        if (value == -1)
                        {
                            throw new AuthException(102, "The GZIP header is invalid.");
                        }
                        int high = (byte)(value & 0xFF);
                        int extraLength = low + (high << 8);
                        if (pos + extraLength > header.Length)
                        {
                            if (canWait)
                            {
                                complete[0] = false;
                            }
                            return data; //Wait for the rest of the GZIP header
                        }
                        int index = 0;
                        while (index < extraLength)
                        {
                            pos++;
                            index++;
                        }
                    }
                    bool more;
                    // The name and the comment are each ended by a zero byte; reaching the end of
                    // the buffer during the scan means the header is not complete yet.
                    if ((flags & 0x08) != 0) // FNAME
                    {
                        do
                        {
                            more = pos < header.Length && header[pos++] != 0;
                        } while (more);

                        if (pos >= header.Length)
                        {
                            if (canWait)
                            {
                                complete[0] = false;
                            }
                            return data; //Wait for the rest of the GZIP header
                        }
                    }
                    if ((flags & 0x10) != 0) // FCOMMENT
                    {
                        do
                        {
                            more = pos < header.Length && header[pos++] != 0;
                        } while (more);

                        if (pos >= header.Length)
                        {
                            if (canWait)
                            {
                                complete[0] = false;
                            }
                            return data; //Wait for the rest of the GZIP header
                        }
                    }
                    // The two header CRC bytes are skipped without being checked.
                    if ((flags & 0x02) != 0) // FHCRC
                    {
                        if (pos + 2 > header.Length)
                        {
                            if (canWait)
                            {
                                complete[0] = false;
                            }
                            return data; //Wait for the rest of the GZIP header
                        }
                        pos++;
                        pos++;
                    }
                    // Once stripped, the header is not parsed again for this reply until
                    // ResetDecompression or ProcessHeader clears the flag; the bytes handed on are
                    // everything buffered after the header, which can include earlier blocks.
                    gzipHeaderStripped = true;
                    data = ByteUtils.q(header, pos, header.Length - pos);
                    gzipHeaderBuffer.Reset();
                }
                // The inflater gets the whole block and is drained in inflateBuffer-sized rounds
                // into decompressedBuffer while decompressor.h() stays positive; the collected
                // bytes replace data.
                decompressor.o(data, 0, data.Length);
                int count = 0;
                do
                {
                    count = decompressor.C(inflateBuffer, 0, inflateBuffer.Length);
                    decompressedBuffer.jx(inflateBuffer, 0, count);
                } while (decompressor.h() > 0);
                data = decompressedBuffer.a();
                decompressedBuffer.h();
            }
            return data;
        }
        /// <summary>
        /// Handles events from the HTTP/2 session: 0 is one header (a two-item list of name and
        /// value), 1 the end of the headers, 2 a DATA payload, and 3 the end of the stream. They
        /// mirror what OnDataAvailable does for HTTP/1, and event 3 sets responseState 4, which
        /// releases the wait in SendHttp2Request.
        /// </summary>
        public void OnHttp2Event(int eventType, object payload) {
            bool skip = !(eventType == 0);
            if (!skip) {
                string name = (string)((NodeList)payload).f(0);
                string value = (string)((NodeList)payload).f(1);
                byte[] line = ByteUtils.wD(name + ":" + value);
                transferredHeaders.AppendOrSet(line).AppendBytes(SessionBase.CrLfBytes);
                skip = this.logLevel < 3;
                if (!skip) {
                    LogVerbose(ByteUtils.ww(line), "ResponseHeaders");
                }
                this.ProcessHeader(name, value);
            }
            else {
                skip = !(eventType == 1);
                if (!skip) {
                    LogDetail("Response: " + statusLine, "Info");
                    int code = int.Parse(GetStatusCode(statusLine).Trim());
                    authRetryPending = code == 401 || code == 407;
                    // A reply without a body (zero length, 204, 304 or 101) is marked finished at
                    // once.
                    skip = (transferMode != 1 || this.remainingBytes != 0) && code != 204 && code != 304 && code != 101;
                    if (!skip) {
                        responseState = 3;
                    }
                    skip = !(redirectLocation.Length == 0);
                    if (!skip) {
                        bool toFile = HasContent();
                        // Only 200, 206 or a range request send the body to the output file or
                        // stream; every other status fills transferredData.
                        bool acceptable = code == 200 || code == 206 || this.range.Length != 0;
                        if (!acceptable) {
                            toFile = false;
                        }
                        skip = !toFile;
                        if (!skip) {
                            contentMode = 2;
                            skip = FilePath.Length == 0;
                            if (!skip) {
                                try {
                                    CreateFile(GetAppendOffset());
                                } catch (AuthException fileError) {
                                    this.SetError(fileError);
                                    this.ReportResult(fileError);
                                }
                            }
                        } else {
                            contentMode = 1;
                        }
                        this.OnProgress(1);
                    }
                }
                else {
                    skip = !(eventType == 2);
                    if (!skip) {
                        byte[] data = (byte[])payload;
                        skip = !(redirectLocation.Length == 0);
                        if (!skip) {
                            int received = data.Length;
                            data = this.Decompress(data, null);
                            int count = data.Length;
                            skip = contentMode != 1 || !(transferredDataLimit > 0);
                            if (!skip) {
                                // The same limit rule as on the HTTP/1 path: the bytes already
                                // transferred are subtracted from the limit before this block is
                                // stored.
                                count = System.Math.Min(count, (int)(transferredDataLimit - bytesTransferred));
                            }
                            skip = this.logLevel < 3;
                            if (!skip) {
                                LogVerbose(ByteUtils.ww(data), "ResponseBody");
                            }
                            bytesTransferred += received;
                            skip = contentMode != 1;
                            if (!skip) {
                                skip = count <= 0;
                                if (!skip) {
                                    transferredData.AppendRange(data, 0, count);
                                }
                                skip = authRetryPending;
                                if (!skip) {
                                    this.OnSegment(1, bytesTransferred, data);
                                }
                            }
                            else {
                                skip = contentMode != 2;
                                if (!skip) {
                                    try {
                                        WriteData(data, 0, count, SessionBase.EmptyBytes);
                                        skip = authRetryPending;
                                        if (!skip) {
                                            this.OnSegment(1, bytesTransferred, SessionBase.EmptyBytes);
                                        }
                                    } catch (AuthException writeError) {
                                        contentMode = 0;
                                        this.SetError(writeError);
                                        this.ReportResult(writeError);
                                    }
                                }
                            }
                        }
                        else {
                            bytesTransferred += data.Length;
                        }
                    }
                    else {
                        skip = !(eventType == 3);
                        if (!skip) {
                            responseState = 4;
                            LogDetail("Response Received", "Info");
                            this.LogInfo("Response:" + statusLine + ", " + GetTransferredData().Length + " Bytes Transferred");
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Chooses the next read after a body block. Inside a chunk (mode 3), a finished chunk goes
        /// back to line mode for the next size line; otherwise, when fewer bytes remain than
        /// GetMaxLineLength(), the next read asks for exactly those. A Content-Length body (mode 1)
        /// ends with state 3 at zero. Other modes, including 0 for a body read until close, change
        /// nothing.
        /// </summary>
        void AdvanceChunk() {
            bool skip;
            switch (transferMode) {
                case 3:
                    skip = !(this.remainingBytes == 0);
                    if (!skip) {
                        transferMode = 2;
                        SetReadMode(true, 0);
                    } else {
                        skip = this.remainingBytes >= this.GetMaxLineLength();
                        if (!skip) {
                            SetReadMode(false, this.remainingBytes);
                        }
                    }
                    break;
                case 1:
                    skip = !(this.remainingBytes == 0);
                    if (!skip) {
                        responseState = 3;
                        SetReadMode(true, 0);
                    } else {
                        skip = this.remainingBytes >= this.GetMaxLineLength();
                        if (!skip) {
                            SetReadMode(false, this.remainingBytes);
                        }
                    }
                    // During a redirect the reply is also marked finished once bytesTransferred is
                    // no smaller than remainingBytes.
                    skip = (redirectLocation.Length <= 0 || bytesTransferred < this.remainingBytes);
                    if (!skip) {
                        responseState = 3;
                    }
                    break;
            }
        }
        /// <summary>
        /// Switches the transport between line reads ending at CRLF and block reads of length
        /// bytes. Reading is switched off while the settings change and then put back to its
        /// earlier state, so no read happens between the separate setting calls.
        /// </summary>
        protected internal void SetReadMode(bool lineMode, long length) {
            bool readEnabled = IsReadEnabled();
            SetReadEnabled(false);
            SetKeepOpen(lineMode);
            this.SetOutgoingData(lineMode ? SessionBase.CrLfBytes : SessionBase.EmptyBytes);
            Transport.ec((int)length);
            SetReadEnabled(readEnabled);
        }
        /// <summary>
        /// Clears the request through ClearRequest; DoActionCore uses it for action 4, and
        /// ConfigureSystemProxy when an empty protocol replaces a stored one.
        /// </summary>
        protected internal void GetPromptUser() {
            ClearRequest();
        }
        /// <summary>
        /// With Append on, returns file.P() for FilePath when file.l() holds, as the offset given
        /// to CreateFile; when Append is off, the check fails or the lookup throws, the offset is
        /// 0.
        /// </summary>
        long GetAppendOffset() {
            bool skip = !append;
            if (!skip) {
                try {
                    FileLocator file = new FileLocator(FilePath);
                    return file.l() ? file.P() : 0;
                } catch (System.Exception) {
                    return 0;
                }
            }
            return 0;
        }
        /// <summary>
        /// Resets everything tied to one request: the URL parts to their defaults, the header
        /// fields, post data, local and output paths, server and proxy credentials, Digest state,
        /// cookies, response headers, HTTP/2 settings and decompression. persistAuth is set again
        /// for schemes 4 and 5.
        /// </summary>
        void ClearRequest() {
            urlPort = this.defaultPort;
            urlScheme = defaultScheme;
            postData = SessionBase.EmptyBytes;
            currentUrl = urlServer = urlPath = contentType = returnedContentType = accept = fromAddress = ifModifiedSince = referer = pragma = otherHeaders = statusLine = LocalPath = FilePath = httpMethodOverride = redirectLocation = this.range = lastMethod = "";
            digest.ClearAll();
            proxyDigest.ClearAll();
            persistAuth = base.interval == 4 || base.interval == 5;
            authToken = this.authChallenge = proxyAuthChallenge = "";
            authAttempts = 0;
            proxy.SetUsername("");
            proxy.SetPassword("");
            proxy.Authorization = "";
            user = password = authorization = "";
            cookies.Clear();
            responseHeaders.Clear();
            http2.ResetSettings();
            ResetDecompression();
        }
        /// <summary>
        /// Drops the decompressor and its buffers so the next reply starts without one;
        /// ProcessHeader creates a new one when a Content-Encoding arrives.
        /// </summary>
        void ResetDecompression() {
            decompressor = null;
            compressionType = -1;
            decompressedBuffer = null;
            inflateBuffer = SessionBase.EmptyBytes;
            gzipHeaderStripped = false;
            gzipHeaderBuffer.Reset();
        }
        /// <summary>
        /// Zeroes the counters and framing state before each attempt in DoActionCore and empties
        /// the recorded request without turning recording off.
        /// </summary>
        internal void ResetTransfer() {
            GetUseMasterThread();
            this.remainingBytes = 0;
            bytesTransferred = 0;
            transferMode = 0;
            contentMode = 0;
            bool noRequest = transferredRequest == null;
            if (!noRequest) {
                transferredRequest.Reset();
            }
        }
        /// <summary>
        /// After a reply that left an error, decides whether to retry at redirectLocation. Mode 1
        /// always follows; mode 2 parses the target into copies of the current parts and follows
        /// only when the scheme stays the same. Within the attempt budget FireRedirect may veto; on
        /// approval the error is cleared and the new URL applied. With no attempts left, error 310
        /// replaces the error. Returns true only when the redirect is taken.
        /// </summary>
        bool TryRedirect(int attemptsLeft) {
            bool skip = redirectLocation.Length == 0;
            if (!skip) {
                bool follow = false;
                switch (followRedirects) {
                    case 1:
                        follow = true;
                        break;
                    case 2:
                        string[] scheme = new string[] { urlScheme };
                        string[] server = new string[] { urlServer };
                        int[] port = new int[] { urlPort };
                        string[] path = new string[] { urlPath };
                        string[] redirectUser = new string[] { user };
                        string[] redirectPassword = new string[] { password };
                        ParseUrl(redirectLocation, scheme, server, path, redirectUser, redirectPassword, port, true);
                        follow = ByteUtils.S(urlScheme, scheme[0]);
                        break;
                    default:
                        follow = false;
                        break;
                }
                skip = !follow;
                if (!skip) {
                    skip = attemptsLeft <= 0;
                    if (!skip) {
                        bool[] allowed = new bool[] { true };
                        FireRedirect(redirectLocation, allowed);
                        skip = !allowed[0];
                        if (!skip) {
                            this.SetError(null);
                            this.ApplyUrl(redirectLocation, true);
                        }
                        return allowed[0];
                    } else {
                        this.SetError(null);
                        this.SetError(new AuthException(310, "There were too many redirects."));
                        return false;
                    }
                }
            } else {
                string code = "";
                try {
                    code = GetStatusCode(statusLine);
                } catch (Exception) {
                }
                bool noError;
                // With no Location, a 3xx other than 304 or 305 on GET, HEAD or POST with
                // redirects on becomes a protocol error that replaces the stored status error.
                if (followRedirects != 0 && (currentAction == 1 || currentAction == 3 || currentAction == 2) && (code.StartsWith("3") && !code.Equals("304"))) {
                    noError = code.Equals("305");
                } else {
                    noError = true;
                }
                skip = noError;
                if (!skip) {
                    this.SetError(null);
                    this.SetError(new AuthException(151, "HTTP protocol error. Expected header 'redirectlocation' was not found."));
                }
            }
            return false;
        }
        /// <summary>
        /// Decides whether a challenge justifies another attempt, by clearing the stored error; the
        /// result is true exactly when no error remains. A server challenge takes precedence over a
        /// proxy one. Digest retries only on the first attempt. NTLM and Negotiate stop once an
        /// Authorization value exists and no token came back: after '401 NTLM' and '401 NTLM
        /// &lt;token&gt;' both retry, a later bare 'NTLM' does not. Basic falls to the default case
        /// and is not retried.
        /// </summary>
        bool TryAuthenticate(bool[] closeConnection) {
            bool skip = this.authChallenge.Length == 0 && proxyAuthChallenge.Length == 0;
            if (!skip) {
                bool forProxy = this.authChallenge.Length == 0;
                string challenge = forProxy ? proxyAuthChallenge.ToLower() : this.authChallenge.ToLower();
                int scheme = forProxy ? proxy.GetScheme() : base.interval;
                switch (scheme) {
                    case 1:
                        skip = !challenge.StartsWith("digest");
                        if (!skip) {
                            skip = !(authAttempts == 0);
                            if (!skip) {
                                this.SetError(null);
                            }
                        }
                        break;
                    case 4:
                    case 5:
                        skip = !challenge.StartsWith("ntlm") && !challenge.StartsWith("negotiate");
                        if (!skip) {
                            skip = !forProxy;
                            if (!skip) {
                                skip = proxy.Authorization.Length != 0 && authToken.Length == 0;
                                if (!skip) {
                                    this.SetError(null);
                                }
                                // Proxy-Connection: close in the reply asks for a new socket
                                // before the next proxy attempt.
                                HeaderLine connection = HeaderParser.FindHeader(responseHeaders, "Proxy-Connection");
                                closeConnection[0] = connection != null && ByteUtils.S(connection.GetValue(), "close");
                            } else {
                                skip = authorization.Length != 0 && authToken.Length == 0;
                                if (!skip) {
                                    this.SetError(null);
                                    // A server handshake keeps the connection open, because the
                                    // next message has to travel on the same socket as the
                                    // challenge.
                                    closeConnection[0] = false;
                                }
                            }
                        }
                        break;
                    default:
                        break;
                }
            }
            return ((SessionBase)this).Error == null;
        }
        /// <summary>
        /// Runs the action and always resets authAttempts afterwards, so the next action starts
        /// with no handshake count.
        /// </summary>
        public void DoAction(int action) {
            try {
                DoActionCore(action);
            } finally {
                authAttempts = 0;
            }
        }
        /// <summary>
        /// Runs one action to completion, including redirects and authentication retries. Action 0
        /// only calls InterruptWaiters, and any other action while one is running throws error 143.
        /// Each pass resets per-reply state, builds authorization, sends, and then inspects the
        /// stored error: codes 151, 157 and 32000 may lead to a redirect or another auth attempt,
        /// and 201 forces the connection closed.
        /// </summary>
        public void DoActionCore(int action) {
            bool skip = !(action == 0);
            if (!skip) {
                InterruptWaiters();
            } else {
                skip = currentAction == 0;
                if (!skip) {
                    throw new AuthException(143, "Busy performing other action.");
                }
                LogDetail("URL: " + GetUrl(), "Info");
                currentAction = action;
                int attemptsLeft = maxRedirectAttempts;
                bool waitForClose = false;
                try {
                    while (true) {
                        ResetTransfer();
                        responseHeaders.Clear();
                        ResetDecompression();
                        statusLine = "";
                        redirectLocation = "";
                        returnedContentType = "";
                        responseState = 0;
                        transferredHeaders.Reset();
                        transferredData.Reset();
                        try {
                            // Authorization is built, with logging, for every action except 4,
                            // which only clears the request.
                            skip = currentAction == 4;
                            if (!skip) {
                                this.BuildAuthorization(true);
                                BuildProxyAuthorization();
                            }
                            // A challenge that BuildAuthorization could not answer, because no
                            // credentials exist, is stored as error 160 instead of sending another
                            // request; the proxy check below works the same way.
                            skip = (currentAction != 4 && this.authChallenge.Length > 0) ? !(authorization.Length == 0) : true;
                            if (!skip) {
                                string message = "Server requires authentication but valid authorization credentials could not be found.";
                                this.SetError(new AuthException(160, message));
                            } else {
                                skip = (currentAction != 4 && proxyAuthChallenge.Length > 0) ? !(proxy.Authorization.Length == 0) : true;
                                if (!skip) {
                                    string message = "Server requires proxy authentication but valid proxy authorization credentials could not be found.";
                                    this.SetError(new AuthException(160, message));
                                } else {
                                    switch (currentAction) {
                                        case 1: SendRequest("GET", false); break;
                                        case 2: SendRequest("POST", true); break;
                                        case 3: SendRequest("HEAD", false); break;
                                        case 4: GetPromptUser(); return;
                                        case 5: SendRequest("PUT", true); break;
                                        case 6: SendRequest("DELETE", false); break;
                                        default:
                                            break;
                                    }
                                }
                            }
                        }
                        catch (AuthException error) {
                            // Send errors are stored instead of thrown, so the code below can
                            // decide on a retry.
                            this.SetError(new AuthException(error));
                        }
                        // The connection is reused only with keep-alive on and no Connection:
                        // close in the reply.
                        bool reuse = keepAlive;
                        skip = !reuse;
                        if (!skip) {
                            HeaderLine connection = HeaderParser.FindHeader(responseHeaders, "Connection");
                            reuse = connection != null ? !ByteUtils.S(connection.GetValue(), "close") : true;
                        }
                        bool[] closeConnection = new bool[] { !reuse };
                        bool retry = false;
                        bool authRetry = false;
                        skip = ((SessionBase)this).Error == null;
                        if (!skip) {
                            int code = ((SessionBase)this).Error.GetCode();
                            switch (code) {
                                case 151:
                                case 157:
                                case 32000:
                                    skip = !TryRedirect(attemptsLeft);
                                    if (!skip) {
                                        attemptsLeft -= 1;
                                        authAttempts = 0;
                                        retry = true;
                                    } else {
                                        skip = !TryAuthenticate(closeConnection);
                                        if (!skip) {
                                            authAttempts = authAttempts + 1;
                                            retry = true;
                                            authRetry = true;
                                        }
                                    }
                                    break;
                                case 201:
                                    closeConnection[0] = true;
                                    break;
                                default:
                                    break;
                            }
                        }
                        // The socket is expected to close by itself when it is not reused, unless
                        // it is closed here or an auth retry keeps it open for the next handshake
                        // step; in either closing case the loop waits for the close to finish.
                        waitForClose = !reuse && !closeConnection[0] && !authRetry;
                        skip = !closeConnection[0];
                        if (!skip) {
                            OpenSocket(false, false);
                            waitForClose = true;
                        }
                        skip = !waitForClose;
                        if (!skip) {
                            // Waits until both the socket and any firewall tunnel report
                            // disconnected.
                            while (IsConnected() || (FirewallSettings != null && FirewallSettings.GetConnected())) {
                                WaitForTimeout();
                            }
                        }
                        skip = !retry;
                        if (skip) {
                            break;
                        }
                    }
                } finally {
                    // The finally block repeats the wait so an exception between the send and the
                    // close still leaves the socket closed before the next action.
                    skip = !waitForClose;
                    if (!skip) {
                        while (IsConnected() || (FirewallSettings != null && FirewallSettings.GetConnected())) {
                            WaitForTimeout();
                        }
                    }
                    // currentAction goes back to 0 before the remaining cleanup, so the busy check
                    // passes again for the next action.
                    currentAction = 0;
                    ((ProxiedSocketClient)this).NotifyConnected();
                    redirectLocation = "";
                    this.authChallenge = "";
                    proxyAuthChallenge = "";
                    ResetDecompression();
                    base.GetPromptUser();
                }
                ((SessionBase)this).ThrowPendingError();
            }
        }
        public string GetUrl() {
            string url = currentUrl;
            return url;
        }
        /// <summary>
        /// Applies url as a new request target, not as a redirect.
        /// </summary>
        public void SetUrl(string url) {
            this.ApplyUrl(url, false);
        }
        /// <summary>
        /// Parses url into scheme, server, port, path and credentials and stores them; an empty url
        /// resets them to the defaults. A redirect starts from the current parts, so a relative
        /// Location resolves against the current path. A change of scheme, server or port closes
        /// the socket, and outside a redirect a change of host or port also filters the cookies.
        /// Digest state is cleared and authorization rebuilt without logging.
        /// </summary>
        private void ApplyUrl(string url, bool redirect) {
            int[] port = new int[1];
            string[] scheme = new string[] { "" };
            string[] server = new string[] { "" };
            string[] path = new string[] { "" };
            string[] urlUser = new string[] { "" };
            string[] urlPassword = new string[] { "" };
            string previousServer = urlServer;
            int previousPort = urlPort;

            bool skip = !(url.Length == 0);
            if (!skip) {
                currentUrl = "";
                urlScheme = defaultScheme;
                urlServer = "";
                urlPort = this.defaultPort;
                urlPath = "";
                user = "";
                password = "";
            }
            else {
                skip = !redirect;
                if (!skip) {
                    // Redirecting to the same URL again is refused with error 151, and the socket
                    // is closed, unless AllowIdenticalRedirectURL is on.
                    skip = allowIdenticalRedirect || !url.Equals(currentUrl);
                    if (!skip) {
                        OpenSocket(false, false);
                        string message = "Attempting to redirect to identical URL.  Aborting connection.";
                        throw new AuthException(151, message);
                    }
                    scheme[0] = urlScheme;
                    server[0] = urlServer;
                    port[0] = urlPort;
                    path[0] = urlPath;
                }
                else {
                    // For a new URL the default port follows the scheme prefix, compared after
                    // ToUpper; an unknown prefix keeps the previous default.
                    string upper = url.ToUpper();
                    skip = !upper.StartsWith(httpScheme + ":");
                    if (!skip) {
                        this.defaultPort = 80;
                    } else {
                        skip = !upper.StartsWith(httpsScheme + ":");
                        if (!skip) {
                            this.defaultPort = 443;
                        }
                    }
                    port[0] = this.defaultPort;
                    scheme[0] = defaultScheme;
                }
                currentUrl = url;
                ParseUrl(url, scheme, server, path, urlUser, urlPassword, port, redirect);
                urlPath = path[0];
                // The parsed parts are compared with the current ones before they are stored; any
                // difference closes the socket so that the next send reconnects.
                skip = ByteUtils.S(urlScheme, scheme[0]) && ByteUtils.S(urlServer, server[0]) && urlPort == port[0];
                if (!skip) {
                    OpenSocket(false, false);
                }
                skip = scheme[0].Length <= 0;
                if (!skip) {
                    urlScheme = scheme[0];
                }
                skip = server[0].Length <= 0;
                if (!skip) {
                    urlServer = server[0];
                }
                skip = port[0] == 0;
                if (!skip) {
                    urlPort = port[0];
                }
                digest.ClearAll();
                proxyDigest.ClearAll();
                urlScheme = scheme[0];
                urlServer = server[0];
                urlPort = port[0];
                // Credentials from the URL replace the stored ones when present; on a redirect
                // with FollowRedirects other than 1 they always replace them, even when empty.
                skip = (!redirect || followRedirects == 1) && urlUser[0].Length <= 0 && !(urlPassword[0].Length > 0);
                if (!skip) {
                    user = urlUser[0];
                    password = urlPassword[0];
                }
                skip = redirect;
                if (!skip) {
                    skip = urlPort == previousPort && ByteUtils.S(urlServer, previousServer);
                    if (!skip) {
                        ReleaseMasterThread();
                    }
                }
                this.BuildAuthorization(false);
                authAttempts = 0;
            }
        }
        /// <summary>
        /// Splits a URL into its parts, writing each into the first slot of its array; a part the
        /// URL lacks keeps the caller's value. A bracketed IPv6 host is lifted out, the query cut
        /// off, the scheme sets the port to 80 or 443, and then a relative redirect is resolved or
        /// the authority and path are split. In 'user:pw@host:8080' the first colon has an '@'
        /// after it, so the colon before 8080 is taken as the port separator.
        /// </summary>
        private void ParseUrl(string url, string[] scheme, string[] server, string[] path, string[] urlUser, string[] urlPassword, int[] port, bool redirect) {
            string query = "";
            string ipv6Host = null;
            int pos = url.IndexOf("[");
            // '[' counts as an IPv6 host only at the very start or right after '://'. The
            // bracketed text is removed so its colons are not taken for a port separator, and it
            // is put back as the server at the end.
            if (pos > -1) {
                string before = ByteUtils.B(url, 0, pos).Trim();
                bool hostStart = before.EndsWith("://") || before.Length == 0;
                if (hostStart) {
                    int end = url.IndexOf("]", pos);
                    ipv6Host = ByteUtils.B(url, pos, end + 1);
                    url = ByteUtils.B(url, 0, pos) + ByteUtils.V(url, end + 1);
                }
            }
            pos = url.IndexOf("?");
            if (pos > -1) {
                query = ByteUtils.V(url, pos + 1);
                url = ByteUtils.B(url, 0, pos);
            }
            pos = url.IndexOf("://");
            if (pos > -1) {
                string parsedScheme = scheme[0] = ByteUtils.B(url, 0, pos);
                if (ByteUtils.S(parsedScheme, httpScheme)) {
                    port[0] = 80;
                } else if (ByteUtils.S(parsedScheme, httpsScheme)) {
                    port[0] = 443;
                }
                url = ByteUtils.V(url, pos + 3);
                path[0] = "";
            }
            // A redirect Location without '://' is relative. A leading '/' replaces the path;
            // otherwise the name, with a leading './' handled first, goes after the current path's
            // last '/': 'c' against '/a/b' gives '/a/c', and against an empty path gives '/c'.
            bool relative = pos < 0 && redirect;
            if (relative) {
                if (url[0] == '/') {
                    path[0] = url;
                } else {
                    if (url[0] == '.' && url[1] == '/') {
                        url = ByteUtils.V(url, 2);
                    }
                    int length = path[0].Length;
                    while ((length > 0) && !(path[0][length - 1] == '/')) {
                        length--;
                    }
                    if (length == 0) {
                        path[0] = "/" + url;
                    } else {
                        path[0] = path[0].Substring(0, length) + url;
                    }
                }
            }
            else {
                pos = url.IndexOf("/");
                if (pos > -1) {
                    path[0] = ByteUtils.V(url, pos);
                    url = ByteUtils.B(url, 0, pos);
                }
                pos = url.IndexOf(":");
                if (pos > -1) {
                    // When an '@' follows the first colon, that colon separates the user from the
                    // password, and the port separator is searched for after it.
                    bool hasCredentials = url.IndexOf("@", pos) > -1;
                    if (hasCredentials) {
                        pos = url.IndexOf(":", pos + 1);
                    }
                }
                if (pos > -1) {
                    port[0] = int.Parse(ByteUtils.V(url, pos + 1).Trim());
                    url = ByteUtils.B(url, 0, pos);
                }
                server[0] = url;
                pos = url.IndexOf("@");
                if (pos > -1) {
                    server[0] = ByteUtils.V(url, pos + 1);
                    url = ByteUtils.B(url, 0, pos);
                    pos = url.IndexOf(":");
                    if (pos > -1) {
                        urlPassword[0] = ByteUtils.V(url, pos + 1);
                        url = ByteUtils.B(url, 0, pos);
                    }
                    urlUser[0] = url;
                }
            }
            if (ipv6Host != null) {
                server[0] = ipv6Host;
                SetUseIpv6(true);
            }
            // Redirects use EncodeRedirectLocation and other URLs EncodeURL; the query is encoded
            // only when EncodeQueryString is also on, and is put back after '?' either way.
            bool encode = redirect ? encodeRedirectLocation : encodeUrl;
            if (path[0].Length == 0) {
                path[0] = "/";
            }
            if (encode) {
                if (path[0].Length > 0) {
                    path[0] = EncodeUrlPart(path[0], false);
                }
                if (query.Length > 0) {
                    if (encodeQueryString) {
                        query = EncodeUrlPart(query, true);
                    }
                }
            }
            if (query.Length > 0) {
                path[0] = path[0] + "?" + query;
            }
        }
        /// <summary>
        /// Encodes one URL part with the shared urlEncoder, passing '/' the flag !isQuery and '='
        /// the flag isQuery before encoding. Because the encoder is shared, these flags are set
        /// again on every call; paths pass isQuery as false and query strings as true.
        /// </summary>
        protected internal string EncodeUrlPart(string text, bool isQuery) {
            urlEncoder.V('/', !isQuery);
            urlEncoder.V('=', isQuery);
            urlEncoder.R(ByteUtils.wy(text));
            urlEncoder.q();
            string encoded = ByteUtils.R(urlEncoder.a());
            return encoded;
        }
        public string GetUrlPath() {
            string path = urlPath;
            return path;
        }
        public ProxyConfig GetProxy() {
            ProxyConfig value = proxy;
            return value;
        }
        public void SetProxy(ProxyConfig value) {
            proxy = value;
        }
        public byte[] GetPostData() {
            byte[] value = postData;
            return value;
        }
        public void SetPostData(byte[] value) {
            postData = ByteUtils.D(value);
        }
        public string GetContentType() {
            string value = contentType;
            return value;
        }
        public void SetContentType(string value) {
            contentType = value != null ? value : "";
        }
        public string GetReturnedContentType() {
            string value = returnedContentType;
            return value;
        }
        /// <summary>
        /// Turning recording on starts a new, empty buffer each time, dropping earlier content;
        /// turning it off discards the buffer.
        /// </summary>
        public void SetTransferredRequestEnabled(bool enabled) {
            bool skip = !enabled;
            if (!skip) {
                transferredRequest = new ByteBuilder();
            }
            else {
                transferredRequest = null;
            }
        }
        /// <summary>
        /// Returns an empty string while recording is off.
        /// </summary>
        public string GetTransferredRequest() {
            string value;
            bool skip = !(transferredRequest == null);
            if (!skip) {
                value = "";
            }
            else {
                value = ByteUtils.R(transferredRequest.ToArray());
            }
            return value;
        }
        public bool GetAllowCompression() {
            bool value = allowCompression;
            return value;
        }
        public void SetAllowCompression(bool value) {
            allowCompression = value;
        }
        public bool GetUseChunkedEncoding() {
            bool value = useChunked;
            return value;
        }
        public void SetUseChunkedEncoding(bool value) {
            useChunked = value;
        }
        /// <summary>
        /// Rebuilds the value without logging before returning it, so it matches the current
        /// credentials and challenge; scheme 2 has no case in BuildAuthorization, so a value set by
        /// SetAuthorization comes back unchanged.
        /// </summary>
        public string GetAuthorization() {
            this.BuildAuthorization(false);
            string value = authorization;
            return value;
        }
        /// <summary>
        /// The masked form is built only from the secret's length and the character 'x', so no
        /// character of the secret reaches the log line.
        /// </summary>
        private string MaskSecret(string secret) {
            DnTokenizer mask = new DnTokenizer();
            mask.l(secret.Length, 'x');
            string masked = mask.B();
            return masked;
        }
        /// <summary>
        /// Builds proxy.Authorization for the proxy scheme. Basic (0) is sent when a user or
        /// password is set, Digest (1) also needs a stored proxy challenge, and scheme 4 computes a
        /// token from authPackage and authToken, before any challenge only when
        /// ProxyAuthenticateAfterHeader is off. Other schemes leave the value as it was. When a
        /// scheme applied, the value and credentials are logged masked.
        /// </summary>
        private void BuildProxyAuthorization() {
            string scheme = "";
            bool skip;
            switch (proxy.GetScheme()) {
                case 0:
                    proxy.Authorization = "";
                    skip = proxy.GetUsername().Length == 0 && proxy.GetPassword().Length == 0;
                    if (!skip) {
                        scheme = proxy.GetSchemeName();
                        LogDetail("Proxy AuthScheme: " + scheme, "Info");
                        proxy.Authorization = "Basic " + ByteUtils.q(1, proxy.GetUsername() + ":" + proxy.GetPassword());
                    }
                    break;
                case 1:
                    proxy.Authorization = "";
                    skip = proxy.GetUsername().Length == 0 && proxy.GetPassword().Length == 0 || !(proxyAuthChallenge.Length > 0);
                    if (!skip) {
                        scheme = proxy.GetSchemeName();
                        LogDetail("Proxy AuthScheme: " + scheme, "Info");
                        proxyDigest.SetCredentials(proxy.GetUsername(), proxy.GetPassword());
                        proxyDigest.SetRequest(lastMethod, GetUrlPath(), GetPostData());
                        proxy.Authorization = proxyDigest.BuildHeader();
                    }
                    break;
                case 4:
                    proxy.Authorization = "";
                    skip = proxyAuthenticateAfterHeader && proxyAuthChallenge.Length == 0;
                    if (!skip) {
                        scheme = proxy.GetSchemeName();
                        LogDetail("Proxy AuthScheme: " + scheme, "Info");
                        proxy.Authorization = authPackage + " " + ComputeNtlmToken(authPackage, proxy.GetUsername(), proxy.GetPassword(), urlServer, authToken);
                        LogDetail(((ProxiedSocketClient)this).GetUseMasterThread(), "ProxyRequest");
                    }
                    break;
            }
            skip = ByteUtils.wk(scheme);
            if (!skip) {
                LogDetail("Proxy Authorization: " + MaskSecret(proxy.Authorization ?? ""), "Info");
                string message = "Authenticating to Proxy: Server '" + proxy.GetHost() + "' on port " + proxy.GetPort() + " with AuthScheme " + scheme + ". User:'" + proxy.GetUsername() + "', Password:'" + MaskSecret(proxy.GetPassword()) + "'";
                LogDetail(message, "Info");
            }
        }
        /// <summary>
        /// Builds the Authorization header for the server scheme; a scheme without a case, such as
        /// 2, keeps the value from SetAuthorization. With AllowNTLMFallback on, scheme 5 and an
        /// NTLM challenge, NTLM is used. Basic needs only credentials and Digest also a challenge,
        /// while NTLM and Negotiate wait for a challenge only while AuthenticateAfterHeader is on.
        /// </summary>
        private void BuildAuthorization(bool log) {
            kerberosInUse = false;
            int scheme = base.interval;
            bool skip = !allowNtlmFallback || scheme != 5 || !(this.authChallenge.ToLower().IndexOf("ntlm") > -1);
            if (!skip) {
                scheme = 4;
            }
            switch (scheme) {
                case 0:
                    authorization = "";
                    skip = user.Length == 0 && password.Length == 0;
                    if (!skip) {
                        if (log) {
                            LogDetail("AuthScheme: Basic", "Info");
                        }
                        authorization = "Basic " + ByteUtils.q(1, user + ":" + password);
                    }
                    break;
                case 1:
                    authorization = "";
                    skip = user.Length == 0 && password.Length == 0 || !(this.authChallenge.Length > 0);
                    if (!skip) {
                        if (log) {
                            LogDetail("AuthScheme: Digest", "Info");
                        }
                        digest.SetCredentials(user, password);
                        digest.SetRequest(lastMethod, GetUrlPath(), GetPostData());
                        authorization = digest.BuildHeader();
                    }
                    break;
                case 4:
                    authorization = "";
                    skip = authenticateAfterHeader && !(this.authChallenge.Length > 0);
                    if (!skip) {
                        if (log) {
                            LogDetail("AuthScheme: NTLM", "Info");
                        }
                        authorization = authPackage + " " + ComputeNtlmToken(authPackage, user, password, urlServer, authToken);
                        if (log) {
                            LogDetail(((ProxiedSocketClient)this).GetUseMasterThread(), "Info");
                        }
                    }
                    break;
                case 5:
                    authorization = "";
                    skip = authenticateAfterHeader && !(this.authChallenge.Length > 0);
                    if (!skip) {
                        if (log) {
                            LogDetail("AuthScheme: Negotiate", "Info");
                        }
                        // Negotiate uses the configured service name, or 'HTTP/' followed by the
                        // server name when none is set.
                        string spn = base.GetKerberosSpn();
                        skip = spn != null && spn.Length != 0;
                        if (!skip) {
                            spn = "HTTP/" + urlServer;
                        }
                        authorization = ComputeNtlmToken("Negotiate", user, password, spn, authToken);
                        if (log) {
                            LogDetail(((ProxiedSocketClient)this).GetUseMasterThread(), "Info");
                        }
                        // The token is inspected before the 'Negotiate ' prefix is added;
                        // CanSendBody reads the Kerberos result to send the body at once.
                        kerberosInUse = NtlmAuthenticator.IsKerberosPackage(authorization);
                        authorization = "Negotiate " + authorization;
                    }
                    break;
            }
            if (log) {
                LogDetail("Authorization: " + MaskSecret(authorization ?? ""), "Info");
            }
        }
        public string GetUser() {
            string value = user;
            return value;
        }
        public void SetUser(string value) {
            user = ByteUtils.C(value);
        }
        public string GetPassword() {
            string value = password;
            return value;
        }
        public void SetPassword(string value) {
            password = ByteUtils.C(value);
        }
        /// <summary>
        /// Stores a ready-made Authorization value and switches the scheme to 2 unless it is
        /// already 2 or 6; BuildAuthorization has no case for either value, so the value is sent as
        /// given.
        /// </summary>
        public void SetAuthorization(string value) {
            authorization = ByteUtils.C(value);
            bool skip = base.interval == 2 || base.interval == 6;
            if (!skip) {
                base.interval = 2;
            }
        }
        public int GetAuthScheme() {
            int value = base.interval;
            return value;
        }
        /// <summary>
        /// Changing the scheme clears the user, password and authorization, so credentials have to
        /// be set after the scheme; setting the same value keeps them. persistAuth is recomputed in
        /// both cases.
        /// </summary>
        public void SetAuthScheme(int value) {
            bool skip = base.interval == value;
            if (!skip) {
                base.interval = value;
                user = password = authorization = "";
            }
            persistAuth = base.interval == 4 || base.interval == 5;
        }
        public void SetAccept(string value) {
            accept = value != null ? value : "";
        }
        public string GetUserAgent() {
            string value = userAgent;
            return value;
        }
        public void SetUserAgent(string value) {
            userAgent = value != null ? value : "";
        }
        public string GetIfModifiedSince() {
            string value = ifModifiedSince;
            return value;
        }
        public void SetIfModifiedSince(string value) {
            ifModifiedSince = value != null ? value : "";
        }
        public void SetReferer(string value) {
            referer = value != null ? value : "";
        }

        public string GetOtherHeaders() {
            string value = otherHeaders;
            return value;
        }

        public void SetOtherHeaders(string value) {
            otherHeaders = TransferChannel.SetRecordToFile(value);
        }

        public string GetStatusLine() {
            string value = statusLine;
            return value;
        }

        public bool GetUsePlatformClient() {
            bool value = usePlatformClient;
            return value;
        }

        public void SetUsePlatformClient(bool value) {
            usePlatformClient = value;
        }

        public string GetHttpVersion() {
            string value = httpVersion;
            return value;
        }

        /// <summary>
        /// Accepts only 1.0, 1.1 and 2.0; anything else, including a value for which ByteUtils.wk
        /// holds, is error 202.
        /// </summary>
        public void ValidateHttpVersion(string version) {
            bool valid = !ByteUtils.wk(version) && ("1.0".Equals(version) || "1.1".Equals(version) || "2.0".Equals(version));
            if (!valid) {
                throw new AuthException(202, "Invalid HTTP version. Please use a supported HTTP version (1.0, 1.1, 2.0).");
            }
        }

        /// <summary>
        /// Version 2.0 also asks for h2 in the ALPN extension, the value SendHttp2Request later
        /// looks for in GetDoubleByteFlag.
        /// </summary>
        public void SetHttpVersion(string version) {
            httpVersion = version != null ? version : "";
            this.ValidateHttpVersion(version);
            bool skip = !httpVersion.Equals("2.0");
            if (!skip) {
                ConfigureProperty("ALPNExtension=h2");
            }
        }

        public int GetFollowRedirects() {
            int value = followRedirects;
            return value;
        }

        public void SetFollowRedirects(int value) {
            followRedirects = value;
        }

        /// <summary>
        /// Negative values become 0, which means no limit.
        /// </summary>
        public void SetTransferredDataLimit(long value) {
            transferredDataLimit = value >= 0 ? value : 0;
        }

        public NodeList GetCookies() {
            NodeList value = cookies;
            return value;
        }

        /// <summary>
        /// Checks the index and fills an empty slot before reading it, so out-of-range indices
        /// raise error 156 instead of failing inside the list.
        /// </summary>
        public HeaderEntry2 GetCookie(int index) {
            EnsureCookie(index);
            HeaderEntry2 cookie = (HeaderEntry2)cookies.a(index);
            return cookie;
        }

        /// <summary>
        /// An index outside the list is error 156; a null slot inside it is filled with a blank
        /// HeaderEntry2.
        /// </summary>
        internal void EnsureCookie(int index) {
            bool valid = index >= 0 && index < cookies.C();
            if (!valid) {
                throw new AuthException(156, "Invalid cookie index.");
            }
            valid = !(cookies.a(index) == null);
            if (!valid) {
                cookies.u(new HeaderEntry2(), index);
            }
        }

        /// <summary>
        /// Sets the method that replaces the action's own method when the request is sent; an empty
        /// value turns the replacement off.
        /// </summary>
        public void SetHttpMethod(string method) {
            httpMethodOverride = ByteUtils.C(method);
        }

        public byte[] GetTransferredData() {
            byte[] value = transferredData.ToArray();
            return value;
        }

        public string GetTransferredHeaders() {
            string value = transferredHeaders.ToText();
            return value;
        }

        public int GetLogLevel() {
            int value = this.logLevel;
            return value;
        }

        public void SetLogLevel(int value) {
            this.logLevel = value;
        }

        /// <summary>
        /// Runs a two-message NTLM exchange inside SOAP security-token requests posted to the
        /// current URL and returns the result joined with ';'. The first POST carries an opening
        /// NTLM token; the BinaryExchange element of the reply supplies the challenge for the
        /// authenticate token in the second POST. From the final reply it unseals the encrypted key
        /// with the same NTLM object and appends the context token, its identifier, the expiry and
        /// the response node value.
        /// </summary>
        private string GetSpnegoSecurityData() {
            NtlmAuthenticator ntlm = new NtlmAuthenticator(false, false, false);
            ntlm.SetSessionSecurityEnabled(((ProxiedSocketClient)this).GetEncoding());
            ntlm.SetSealingEnabled(true);
            Asn1Codec.XmlParser parser = new Asn1Codec.XmlParser(null, SyncRoot);
            parser.SetBuildDomFlag(true);
            // With an empty challenge, GetAuthenticationToken produces the opening message of the
            // exchange.
            string negotiateToken = ByteUtils.X(ntlm.GetAuthenticationToken("NTLM", user, "", password, "", SessionBase.EmptyBytes, null));
            string messageId = ByteUtils.l();
            string contextId = ByteUtils.l();
            string request = "<s:Envelope xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:a=\"http://www.w3.org/2005/08/addressing\">" +
                        "  <s:Header>" +
                        "    <a:Action s:mustUnderstand=\"1\">http://schemas.xmlsoap.org/ws/2005/02/trust/RST/Issue</a:Action>" +
                        "    <a:MessageID>urn:uuid:" + messageId + "</a:MessageID>" +
                        "    <a:ReplyTo>" +
                        "      <a:Address>http://www.w3.org/2005/08/addressing/anonymous</a:Address>" +
                        "    </a:ReplyTo>" +
                        "    <a:To s:mustUnderstand=\"1\">" + GetUrl() + "</a:To>" +
                        "  </s:Header>" +
                        "  <s:Body>" +
                        "    <t:RequestSecurityToken Context=\"uuid-" + contextId + "-1\" xmlns:t=\"http://schemas.xmlsoap.org/ws/2005/02/trust\">" +
                        "      <t:TokenType>http://schemas.xmlsoap.org/ws/2005/02/sc/sct</t:TokenType>" +
                        "      <t:RequestType>http://schemas.xmlsoap.org/ws/2005/02/trust/Issue</t:RequestType>" +
                        "      <t:KeySize>256</t:KeySize>" +
                        "      <t:BinaryExchange ValueType=\"http://schemas.xmlsoap.org/ws/2005/02/trust/spnego\" EncodingType=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary\">"
                        + negotiateToken + "</t:BinaryExchange>" +
                        "    </t:RequestSecurityToken>" +
                        "  </s:Body>" +
                        "</s:Envelope>";
            // Each DoAction replaces post data and transferred data, so afterwards both hold the
            // second exchange.
            SetPostData(((SessionBase)this).Options.q(request));
            DoAction(2);
            string reply = ((SessionBase)this).Options.m(GetTransferredData());
            parser.AppendName(reply);
            parser.CheckXPath("/Envelope/Body/RequestSecurityTokenResponse/BinaryExchange");
            byte[] challenge = ByteUtils.n(parser.GetNodeContent());
            string authenticateToken = ByteUtils.X(ntlm.GetAuthenticationToken("NTLM", user, "", password, "", challenge, null));
            messageId = ByteUtils.l();
            string response = "<s:Envelope xmlns:s=\"http://www.w3.org/2003/05/soap-envelope\" xmlns:a=\"http://www.w3.org/2005/08/addressing\">" +
                        "  <s:Header>" +
                        "    <a:Action s:mustUnderstand=\"1\">http://schemas.xmlsoap.org/ws/2005/02/trust/RSTR/Issue</a:Action>" +
                        "    <a:MessageID>urn:uuid:" + messageId + "</a:MessageID>" +
                        "    <a:ReplyTo>" +
                        "      <a:Address>http://www.w3.org/2005/08/addressing/anonymous</a:Address>" +
                        "    </a:ReplyTo>" +
                        "    <a:To s:mustUnderstand=\"1\">" + GetUrl() + "</a:To>" +
                        "  </s:Header>" +
                        "  <s:Body>" +
                        "    <t:RequestSecurityTokenResponse Context=\"uuid-" + contextId + "-1\" xmlns:t=\"http://schemas.xmlsoap.org/ws/2005/02/trust\"" +
                        "  xmlns:u=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\">" +
                        "      <t:BinaryExchange ValueType=\"http://schemas.xmlsoap.org/ws/2005/02/trust/spnego\" EncodingType=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary\">" +
                        authenticateToken + "</t:BinaryExchange>" +
                        "    </t:RequestSecurityTokenResponse>" +
                        "  </s:Body>" +
                        "</s:Envelope>";
            SetPostData(((SessionBase)this).Options.q(response));
            DoAction(2);
            string finalReply = ((SessionBase)this).Options.m(GetTransferredData());
            parser.ResetDocument();
            parser.AppendName(finalReply);
            bool[] secure = new bool[] { ByteUtils.S(urlScheme, httpsScheme) };
            parser.CheckXPath("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse/RequestedProofToken/EncryptedKey/CipherData/CipherValue");
            byte[] cipherValue = ByteUtils.n(parser.GetNodeContent());
            string result = ByteUtils.X(ntlm.UnsealMessage(cipherValue, 0, secure));
            parser.CheckXPath("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse/RequestedSecurityToken/SecurityContextToken");
            result = result + ";" + parser.GetNodeValue(0);
            parser.CheckXPath("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse/RequestedSecurityToken/SecurityContextToken/Identifier");
            result = result + ";" + parser.GetNodeContent();
            parser.CheckXPath("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse/Lifetime/Expires");
            result = result + ";" + parser.GetNodeContent();
            parser.CheckXPath("/Envelope/Body/RequestSecurityTokenResponseCollection/RequestSecurityTokenResponse");
            result = result + ";" + parser.GetNodeValue(0);
            return result;
        }

        public void LogInfo(string message) {
            LogMessage(message, "Info");
        }

        public void LogMessage(string message, string type) {
            Log(1, message, type);
        }

        private void LogVerbose(string message, string type) {
            Log(3, message, type);
        }

        public void LogDetail(string message, string type) {
            Log(2, message, type);
        }

        /// <summary>
        /// Passes a message on only when its level is at or below logLevel. With logLevel 2, info
        /// (1) and detail (2) messages reach FireLog, while verbose (3) dumps of headers and bodies
        /// are dropped.
        /// </summary>
        private void Log(int level, string message, string type) {
            bool enabled = level <= this.logLevel;
            if (!enabled) {
                return;
            }

            FireLog(level, message, type);
        }

        /// <summary>
        /// After the base class has handled incoming bytes, a printable copy is logged; any
        /// exception from formatting or logging is swallowed so it cannot interrupt the transfer.
        /// </summary>
        protected override void OnDataReceived(byte[] data) {
            base.OnDataReceived(data);
            try {
                LogMessage(this.FormatFirewallData(data), "FirewallResponse");
            } catch (System.Exception) {
            }
        }

        /// <summary>
        /// Outgoing bytes are logged the same way after the base class has sent them.
        /// </summary>
        protected override void SendToSocket(byte[] data) {
            base.SendToSocket(data);
            try {
                LogMessage(this.FormatFirewallData(data), "FirewallRequest");
            } catch (System.Exception) {
            }
        }

        /// <summary>
        /// Keeps CR, LF and every byte from 32 up as characters and writes each other byte as '0x'
        /// followed by ByteUtils.k of its value, so a tab byte (9) appears in that form.
        /// </summary>
        private string FormatFirewallData(byte[] data) {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            int index = 0;
            while (index < data.Length) {
                byte value = data[index];
                bool printable = value >= 32 || value == 13 /*CR*/ || value == 10 /*LF*/;
                if (!printable) {
                    builder.Append("0x" + ByteUtils.k((long)value, 1));
                }
                else {
                    builder.Append((char)value);
                }
                index++;
            }
            string text = builder.ToString();
            return text;
        }
        /// <summary>
        /// Handles the named settings of this class: a bare key returns the current value as text,
        /// and a key with a value sets it and returns an empty string. Read-only names answer only
        /// as bare keys and otherwise fall through to the base class, as unknown names do. Some
        /// names reach methods named differently: KeepAlive uses GetKerberosSpn and
        /// SetPlatformSecurity, and AllowNTLMFallback also sets AuthenticateAfterHeader.
        /// </summary>
        protected internal override string ApplyConfig(AttributeParser setting) {
            if (setting.NameEquals("UsePlatformHTTPClient")) {
                if (setting.IsBareKey()) {
                    return "" + GetUsePlatformClient();
                }
                SetUsePlatformClient(setting.AsBool());
            } else if (setting.NameEquals("HttpVersion")) {
                if (setting.IsBareKey()) {
                    return GetHttpVersion();
                }
                SetHttpVersion(setting.GetRawValue());
            } else if (setting.NameEquals("UseChunkedEncoding")) {
                if (setting.IsBareKey()) {
                    return "" + GetUseChunkedEncoding();
                }
                SetUseChunkedEncoding(setting.AsBool());
            } else if (setting.NameEquals("IgnoreInvalidChunkHeaders")) {
            } else if (setting.NameEquals("AllowHTTPCompression")) {
                if (setting.IsBareKey()) {
                    return "" + GetAllowCompression();
                }
                SetAllowCompression(setting.AsBool());
            } else if (setting.NameEquals("UserAgent")) {
                if (setting.IsBareKey()) {
                    return GetUserAgent();
                }
                SetUserAgent(setting.GetRawValue());
            } else if (setting.NameEquals("Authorization")) {
                if (setting.IsBareKey()) {
                    return GetAuthorization();
                }
                SetAuthorization(setting.GetRawValue());
            } else if (setting.NameEquals("TransferredDataLimit") || setting.NameEquals("MaxTransferredData")) {
                if (setting.IsBareKey()) {
                    return "" + transferredDataLimit;
                }
                transferredDataLimit = setting.AsLong();
            } else if (setting.NameEquals("TransferredData") && setting.IsBareKey()) {
                return ByteUtils.R(GetTransferredData());
            } else if (setting.NameEquals("TransferredHeaders") && setting.IsBareKey()) {
                return GetTransferredHeaders();
            } else if (setting.NameEquals("StatusLine") && setting.IsBareKey()) {
                return GetStatusLine();
            } else if (setting.NameEquals("TransferredRequest")) {
                if (setting.IsBareKey()) {
                    return GetTransferredRequest() ?? "";
                }
                // Recording is turned on only when ByteUtils.S matches the value against 'On'; any
                // other value turns it off and discards what was recorded.
                SetTransferredRequestEnabled(ByteUtils.S(setting.GetValue(), "On"));
            } else if (setting.NameEquals("SentHeaders") && setting.IsBareKey()) {
                // Returns the last request headers with the SecureHeaderFields values masked, or
                // an empty string before any request.
                return (sentHeaders == null ? "" : MaskHeaderFields(ByteUtils.R(sentHeaders), secureHeaderFields));
            } else if (setting.NameEquals("SecureHeaderFields")) {
                if (setting.IsBareKey()) {
                    return secureHeaderFields;
                }
                secureHeaderFields = setting.GetValue();
            } else if (setting.NameEquals("ReturnedContentType") && setting.IsBareKey()) {
                return GetReturnedContentType();
            } else if (setting.NameEquals("KeepAlive")) {
                if (setting.IsBareKey()) {
                    return "" + GetKerberosSpn();
                }
                this.SetPlatformSecurity(setting.AsBool());
            } else if (setting.NameEquals("ProxyAuthScheme")) {
                if (setting.IsBareKey()) {
                    return "" + proxy.GetScheme();
                }
                proxy.SetScheme(setting.AsInt());
            } else if (setting.NameEquals("ProxyAuthorization")) {
                if (setting.IsBareKey()) {
                    return proxy.GetAuthorization();
                }
                proxy.SetPreAuthorization(setting.GetRawValue());
            } else if (setting.NameEquals("ProxyPassword")) {
                if (setting.IsBareKey()) {
                    return proxy.GetPassword();
                }
                proxy.SetPassword(setting.GetRawValue());
            } else if (setting.NameEquals("ProxyUser")) {
                if (setting.IsBareKey()) {
                    return proxy.GetUsername();
                }
                proxy.SetUsername(setting.GetRawValue());
            } else if (setting.NameEquals("ProxyServer")) {
                if (setting.IsBareKey()) {
                    return proxy.GetHost();
                }
                proxy.SetHost(setting.GetRawValue());
            } else if (setting.NameEquals("ProxyPort")) {
                if (setting.IsBareKey()) {
                    return "" + proxy.GetPort();
                }
                proxy.SetPort(setting.AsInt());
            } else if (setting.NameEquals("ProxySSL")) {
                if (setting.IsBareKey()) {
                    return "" + proxy.GetForcedScheme();
                }
                proxy.SetForcedScheme(setting.AsInt());
            } else if (setting.NameEquals("IfModifiedSince")) {
                if (setting.IsBareKey()) {
                    return GetIfModifiedSince();
                }
                this.SetIfModifiedSince(setting.GetValue());
            } else if (setting.NameEquals("LocalFile")) {
                if (setting.IsBareKey()) {
                    return GetThreadCulture();
                }
                SetFilePath(setting.GetValue());
            } else if (setting.NameEquals("MaxHTTPCookies")) {
                if (setting.IsBareKey()) {
                    return "" + maxCookies;
                }
                maxCookies = setting.AsInt();
            } else if (setting.NameEquals("MaxHeaders")) {
                if (setting.IsBareKey()) {
                    return "" + maxHeaders;
                }
                maxHeaders = setting.AsInt();
            } else if (setting.NameEquals("AcceptEncoding")) {
                if (setting.IsBareKey()) {
                    return acceptEncoding ?? "";
                }
                acceptEncoding = setting.GetRawValue();
            } else if (setting.NameEquals("EncodeURL")) {
                if (setting.IsBareKey()) {
                    return "" + encodeUrl;
                }
                encodeUrl = setting.AsBool();
            } else if (setting.NameEquals("EncodeQueryString")) {
                if (setting.IsBareKey()) {
                    return "" + encodeQueryString;
                }
                encodeQueryString = setting.AsBool();
            } else if (setting.NameEquals("EncodeRedirectLocation")) {
                if (setting.IsBareKey()) {
                    return "" + encodeRedirectLocation;
                }
                encodeRedirectLocation = setting.AsBool();
            } else if (setting.NameEquals("GetOn302Redirect")) {
                if (setting.IsBareKey()) {
                    return "" + this.getOn302Redirect;
                }
                this.getOn302Redirect = setting.AsBool();
            } else if (setting.NameEquals("AbsoluteURI")) {
                if (setting.IsBareKey()) {
                    return "" + absoluteUri;
                }
                absoluteUri = setting.AsBool();
            } else if (setting.NameEquals("AuthenticateAfterHeader")) {
                if (setting.IsBareKey()) {
                    return "" + authenticateAfterHeader;
                }
                authenticateAfterHeader = setting.AsBool();
            } else if (setting.NameEquals("Append")) {
                if (setting.IsBareKey()) {
                    return "" + append;
                }
                append = setting.AsBool();
            } else if (setting.NameEquals("PostDataAfterNegotiate")) {
                if (setting.IsBareKey()) {
                    return "" + postDataAfterNegotiate;
                }
                postDataAfterNegotiate = setting.AsBool();
            } else if (setting.NameEquals("DontClearCookiesOnUrlChange")) {
                if (setting.IsBareKey()) {
                    return "" + keepCookiesOnUrlChange;
                }
                keepCookiesOnUrlChange = setting.AsBool();
            } else if (setting.NameEquals("FollowRedirects")) {
                if (setting.IsBareKey()) {
                    return "" + GetFollowRedirects();
                }
                this.SetFollowRedirects(setting.AsInt());
            } else if (setting.NameEquals("MaxRedirectAttempts")) {
                if (setting.IsBareKey()) {
                    return "" + maxRedirectAttempts;
                }
                maxRedirectAttempts = setting.AsInt();
            } else if (setting.NameEquals("HttpCookies")) {
                if (setting.IsBareKey()) {
                    return this.cookieHeader ?? "";
                }
                this.cookieHeader = setting.GetRawValue();
            } else if (setting.NameEquals("BytesTransferred") && setting.IsBareKey()) {
                return "" + bytesTransferred;
            } else if (setting.NameEquals("ChunkSize")) {
                if (setting.IsBareKey()) {
                    return "" + chunkSize;
                }
                // The chunk size also sets the HTTP/2 maximum frame size, which in turn sizes the
                // buffer in SendHttp2Body.
                chunkSize = setting.AsInt();
                http2.SetMaxFrameSize(chunkSize);
            } else if (setting.NameEquals("AllowIdenticalRedirectURL")) {
                if (setting.IsBareKey()) {
                    return "" + allowIdenticalRedirect;
                }
                allowIdenticalRedirect = setting.AsBool();
            } else if (setting.NameEquals("ProxyAuthenticateAfterHeader")) {
                if (setting.IsBareKey()) {
                    return "" + proxyAuthenticateAfterHeader;
                }
                proxyAuthenticateAfterHeader = setting.AsBool();
            } else if (setting.NameEquals("SpnegoSecurityData") && setting.IsBareKey()) {
                return GetSpnegoSecurityData();
            } else if (setting.NameEquals("OtherHeaders")) {
                if (setting.IsBareKey()) {
                    return GetOtherHeaders() ?? "";
                }
                SetOtherHeaders(setting.GetRawValue());
            } else if (setting.NameEquals("KerberosToken") && !setting.IsBareKey()) {
                // Scheme 2 is set first, which clears any stored credentials, and the token is
                // then stored as a Negotiate Authorization value that BuildAuthorization leaves
                // untouched.
                SetAuthScheme(2);
                SetAuthorization("Negotiate " + setting.GetValue());
            } else if (setting.NameEquals("NegotiatedHTTPVersion") && setting.IsBareKey()) {
                return negotiatedVersion;
            } else if (setting.NameEquals("LogLevel")) {
                if (setting.IsBareKey()) {
                    return "" + GetLogLevel();
                }
                SetLogLevel(setting.AsInt());
            } else if (setting.NameEquals("AllowNTLMFallback")) {
                if (setting.IsBareKey()) {
                    return "" + allowNtlmFallback;
                }
                allowNtlmFallback = setting.AsBool();
                // The same value also sets authenticateAfterHeader through SetUseNtlmV2.
                this.SetUseNtlmV2(allowNtlmFallback);
            } else if (setting.NameEquals("AllowHTTPFallback")) {
                if (setting.IsBareKey()) {
                    return "" + allowHttpFallback;
                }
                allowHttpFallback = setting.AsBool();
            } else if (setting.NameEquals("HTTP2HeadersWithoutIndexing")) {
                if (setting.IsBareKey()) {
                    return http2.GetAuthority();
                }
                http2.SetAuthority(setting.GetRawValue());
            } else {
                return base.ApplyConfig(setting);
            }
            return "";
        }

        /// <summary>
        /// Forwards the event to the listener when there is one; the other event overrides below
        /// follow the same pattern and drop the event when listener is null.
        /// </summary>
        public override void OnConnectComplete(int code, string description) {
            bool skip = listener == null;
            if (!skip) {
                listener.WriteNamed(code, description);
            }
        }

        public override void OnStatusMessage(string message, int code, string description, string extra) {
            bool skip = listener == null;
            if (!skip) {
                listener.WriteTagged(message, code, description);
            }
        }

        public override void OnDisconnect(int code, string description) {
            bool skip = listener == null;
            if (!skip) {
                listener.WriteRecordLine(code, description);
            }
        }

        public override void OnProgress(int direction) {
            bool skip = listener == null;
            if (!skip) {
                listener.WriteIndex(direction);
            }
        }

        /// <summary>
        /// Adds a percentage, computed by Segments[direction].X from the bytes so far, before
        /// raising the transfer event.
        /// </summary>
        public override void OnSegment(int direction, long bytes, byte[] data) {
            FireTransfer(direction, bytes, base.Segments[direction].X(bytes), data);
        }

        public void FireTransfer(int direction, long bytes, int percent, byte[] data) {
            bool skip = listener == null;
            if (!skip) {
                listener.WriteBlock(direction, bytes, percent, data);
            }
        }

        /// <summary>
        /// Copies each block into transferredRequest while recording is on, before the base class
        /// handles it.
        /// </summary>
        public override void OnReadyData(int direction, byte[] data) {
            bool skip = transferredRequest == null;
            if (!skip) {
                transferredRequest.AppendRange(data, 0, data.Length);
            }
            base.OnReadyData(direction, data);
        }

        public override void OnComplete(int direction) {
            bool skip = listener == null;
            if (!skip) {
                listener.WriteCode(direction);
            }
        }

        public override void OnResult(int code, string description) {
            bool skip = listener == null;
            if (!skip) {
                listener.WriteSlot(code, description);
            }
        }

        /// <summary>
        /// An empty name marks a continuation line, whose value is appended to the HeaderLine
        /// returned by responseHeaders.q(). A named header is added only while the list is below
        /// maxHeaders, with -1 meaning no limit, so a limit of 2 keeps the first two. FireHeader
        /// runs for each header, stored or not.
        /// </summary>
        public void AddResponseHeader(string name, string value) {
            bool skip = name.Length != 0 || maxHeaders != -1 && responseHeaders.C() > maxHeaders;
            if (!skip) {
                ((HeaderLine)responseHeaders.q()).AppendValue(value);
            } else {
                skip = maxHeaders != -1 && !(responseHeaders.C() < maxHeaders);
                if (!skip) {
                    responseHeaders.S(new HeaderLine(name, value));
                }
            }
            FireHeader(name, value);
        }

        /// <summary>
        /// Header events are suppressed once an error has been stored.
        /// </summary>
        public void FireHeader(string name, string value) {
            bool skip = listener == null || ((SessionBase)this).Error != null;
            if (!skip) {
                listener.WriteMeta(name, value);
            }
        }

        public void FireStatus(string version, int code, string description) {
            bool skip = listener == null;
            if (!skip) {
                listener.WriteEntry(version, code, description);
            }
        }

        public void FireLog(int level, string message, string type) {
            bool skip = listener == null;
            if (!skip) {
                listener.WriteTriple(level, message, type);
            }
        }

        /// <summary>
        /// A cookie equal to a stored one replaces it in place; a new cookie is appended only while
        /// the list is below maxCookies, with -1 meaning no limit. The set-cookie event fires in
        /// both cases unless an error is stored.
        /// </summary>
        public void AddCookie(HeaderEntry2 cookie) {
            int index = FindCookie(cookie);
            bool skip = index == -1;
            if (!skip) {
                cookies.u(cookie, index);
            } else {
                skip = maxCookies != -1 && !(cookies.C() < maxCookies);
                if (!skip) {
                    cookies.S(cookie);
                }
            }
            this.FireSetCookie(cookie.E(), cookie.h(), cookie.q(), cookie.I(), cookie.S(), cookie.n());
        }

        public void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure) {
            bool skip = listener == null || ((SessionBase)this).Error != null;
            if (!skip) {
                listener.WriteHeaderRow(name, value, expires, domain, path, secure);
            }
        }
        /// <summary>
        /// accept is passed as an array so the listener can refuse the redirect by setting
        /// accept[0] to false; without a listener it stays as the caller set it.
        /// </summary>
        public void FireRedirect(string location, bool[] accept) {
            bool skip = listener == null;
            if (!skip) {
                listener.WriteFlags(location, accept);
            }
        }

    }
}
