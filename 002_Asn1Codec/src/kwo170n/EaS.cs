/*
 * Wraps one connection object, state.G, behind verb methods that store a URL, send a request and
 * return the response as decoded text. Constructors either reuse a connection from a static pool
 * keyed by connection id and item key or build a new one, then apply settings read from an
 * IScriptItem through the Read* helpers. Every verb method goes through SendRequest, which
 * assembles headers and body, sends, parses headers, logs, records and routes failures to
 * ThrowRequestError. When a test file is set, SendRequest replays a recorded exchange through
 * PlaybackTestFile instead. The nested Wn receives connection events and writes status, version
 * and cookies back into the owning instance.
 */
namespace kwo170n {
	internal class EaS {
		// Authentication schemes
		private const int AuthBasic = 0;
		private const int AuthDigest = 1;
		private const int AuthNegotiate = 5;
		private const int AuthNone = 3;
		private const int AuthNtlm = 4;
		private const int AuthProprietary = 2;

		// Redirect modes
		private const int RedirectAlways = 1;
		/// <summary>
		/// dC passes 1 to state.G.TN when autoRedirect is true and 0 when false, and ApplyDefaults
		/// starts each new connection at 1.
		/// </summary>
		private const int RedirectNever = 0;
		private const int RedirectSameScheme = 2;

		/// <summary>
		/// ApplyDefaults sends this as the UserAgent setting only when the config has no useragent
		/// value.
		/// </summary>
		private const string UserAgentText = "EvdeFen Data Provider Engine - www.dataprovider.example - Accepts: gzip";

		// Connection pool
		private static int testEntryIndex = 0;
		/// <summary>
		/// Both fields are shared by all instances. testEntryIndex counts how far PlaybackTestFile
		/// has walked the NextData chain. lastTestFile lets ReadLoggingAndTesting call bV when a
		/// different test file is configured, so playback of a new file starts at its first entry.
		/// </summary>
		private static string lastTestFile = "";
		/// <summary>
		/// Pool of connection holders keyed by text built from the pattern "{0}:{1}" or "{0}:". The
		/// constructor and dB lock it around their work, and ReleaseConnection locks it while
		/// taking and removing an entry.
		/// </summary>
		private static nn<string,EaS.Wq> pooledConnections = new nn<string, EaS.Wq>();
		/// <summary>
		/// ThrowRequestError checks result texts against these entries only while
		/// throwOnServerError is on; a hit throws EHM with the status code.
		/// </summary>
		private static string[] alwaysThrowErrors = { "System error: Connection timed out" };

		// Class attributes
		private EaS.Wn eventHandler = null;
		/// <summary>
		/// connectionKey and pooledConnection are set only for pooled instances and cleared by
		/// DetachConnection.
		/// </summary>
		private string connectionKey = null;
		private EaS.Wq pooledConnection = null;
		private string url = null;
		private string charset = "utf-8";
		private string postData = null;
		private string requestType = "URL";
		/// <summary>
		/// responseText caches the decoded form of responseBytes. SendRequest and bE reset it, and
		/// bY fills it on first read.
		/// </summary>
		private string responseText;
		private byte[] responseBytes = null;
		private bool redactLog = false;
		/// <summary>
		/// Multipart file parts appended by i(string,string,byte[]). The upload branch of
		/// SendRequest places them after the leading boundary and any form fields.
		/// </summary>
		private byte[] uploadData = new byte[0];
		/// <summary>
		/// boundary is created on first need by CreateBoundary; boundaryBytes holds "--" plus
		/// boundary encoded with the charset in effect at that moment and is reused for every part.
		/// </summary>
		private string boundary = null;
		private byte[] boundaryBytes = null;
		private nk requestHeaders = new nk();
		private nk responseCookies = new nk();
		private nk responseHeaders = new nk();
		private string otherHeaders = "";
		private string logFile = null;
		private int logVerbosity = 1;
		/// <summary>
		/// ReadLoggingAndTesting leaves this non-null. Redact copies it on every call.
		/// </summary>
		private ng<string> sensitiveUrlParams = null;
		private bool hideRequest = false;
		private bool hideResponse = false;
		private string connectionId = null;
		private string testFile = null;
		private string recordFile = null;
		private string sslCert = null;
		private bool pooled = false;
		/// <summary>
		/// lastHttpMessage and lastHttpVersion come from Wn.F; httpVersion from Wn.ep; statusCode
		/// from Wn.Rc, Wn.RR, Wn.ep or a replayed StatusCode option.
		/// </summary>
		private string lastHttpMessage = "";
		private string httpVersion = "1.1";
		private int statusCode = 0;
		private string lastHttpVersion = "";
		private string errorMessageEncoding = null;
		private bool throwOnServerError = true;
		/// <summary>
		/// customErrors is checked by ThrowRequestError whether or not throwOnServerError is on;
		/// the two path lists are passed to EQg.t to build error messages.
		/// </summary>
		private string[] customErrors = new string[0];
		private T<string> errorMessagePaths = null;
		private T<string> errorCodePaths = null;
		/// <summary>
		/// Per-instance values shared with Wn: G is the connection, f an optional listener that Wn
		/// forwards events to, w raw form bytes, C form parameters, V the test-file options, b
		/// whether to call LE after a failed request, e the status text, J the bytes from Wn.F, u
		/// the retry rules, h the value passed to Js before each send.
		/// </summary>
		private nXn.R state = new nXn.R();

		// Class constructors
		public EaS() : this((IScriptItem) null) {}
		public EaS(IScriptItem config) : this(config, null, null) {}
		/// <summary>
		/// The pool key suffix comes from config.YY("iterator@key"), so two configs with the same
		/// connection id but different keys get separate pooled connections.
		/// </summary>
		public EaS(IScriptItem config, string connId) : this(config, connId, config.YY("iterator@key")) {}
		/// <summary>
		/// Resets the shared state fields first. connId falls back to dz(config) when null. Unless
		/// StringTools.jd(connId) holds, a pool key is built with key as the suffix, or with an
		/// empty suffix when key is null, and the instance joins the pool; otherwise it owns an
		/// unpooled connection.
		/// </summary>
		public EaS(IScriptItem config, string connId, string key) {
			state.G = null;
			state.f = null;
			state.w = null;
			state.I = new byte[0];
			state.C = new nk();
			state.V = null;
			state.b = false;
			state.e = "";
			state.J = null;
			state.u = null;
			state.h = 0L;

			// Setup the server layer
			if (connId == null)
				connId = dz(config);
			eventHandler = new EaS.Wn(this);
			string poolKey = null;
			if (!StringTools.jd(connId)) {
				if (key != null) {
					poolKey = StringTools.RO("{0}:{1}", new string[] { connId, key });
				} else {
					poolKey = StringTools.RO("{0}:", new string[] { connId });
				}
			}
			if (!StringTools.jd(poolKey)) {
				pooled = true;
				connectionKey = poolKey;

				// Lookup and insert run under one lock, so two constructors with the same key
				// cannot both create a connection for it.
				lock (pooledConnections) {
					if (OrdinalKeyList.b<object, System.Collections.Hashtable>(pooledConnections, poolKey, 572, 'ȸ')) {
						pooledConnection = pooledConnections.e(poolKey);
						// Re-stamps the holder's idle time. dB releases holders whose C() reports
						// true, so this keeps a just-reused connection from being reclaimed.
						pooledConnection.Q();
						state.G = pooledConnection.f;
						state.G.Q((IHttpTransferEvents) eventHandler);
						// A reused connection keeps the transport, authentication, proxy and
						// firewall settings from its first configuration; ConfigurePooled reads
						// again only the URL, headers, error handling and logging settings.
						if (config != null)
							ConfigurePooled(config);
					} else {
						state.G = new EwC((EYO) eventHandler);
						// Keep-alive is set on connections meant for the pool, because later
						// instances with the same key reuse them.
						state.G.ConfigSetting("KeepAlive=True");
						pooledConnection = new EaS.Wq(state.G);
						if (config != null)
							ConfigureNew(config);

						pooledConnections.t(poolKey, pooledConnection);
					}
				}
			} else {
				pooled = false;
				connectionKey = null;
				state.G = new EwC((EYO) eventHandler);
				if (config != null)
					ConfigureNew(config);
			}

			// Applied to every connection this constructor ends with, pooled or not, after all
			// config has been read.
			state.G.ConfigSetting("AllowNTLMFallback=True");
		}

		// Public Methods
		public void E() {
			state.G.Lr();
		}
		/// <summary>
		/// Each verb method sends through SendRequest and returns bY's decoded text. Overloads that
		/// take a url replace the stored url first, and that url stays in place for later calls
		/// without one.
		/// </summary>
		public string g() {
			SendRequest("get");

			return (string)bY();
		}
		public string a(string url) {
			this.url = url;

			SendRequest("get");

			return bY() as string;
		}
		public string O() {
			SendRequest("post");

			return bY() as string;
		}
		public string C(string url) {
			this.url = url;

			SendRequest("post");

			return (string)bY();
		}
		public string r() {
			SendRequest("put");

			return (string)bY();
		}
		public string r(string url) {
			this.url = url;

			SendRequest("put");

			return (string)bY();
		}
		public string w() {
			SendRequest("patch");

			return (string)bY();
		}
		public string H(string url) {
			this.url = url;

			SendRequest("patch");

			return bY() as string;
		}
		public string m() {
			SendRequest("delete");

			return (string)bY();
		}
		public string O(string url) {
			this.url = url;

			SendRequest("delete");

			return (string)bY();
		}
		public string i() {
			SendRequest("head");

			return bY() as string;
		}
		public string i(string url) {
			this.url = url;

			SendRequest("head");

			return (string)bY();
		}
		/// <summary>
		/// "upload" sends a multipart body made of the leading boundary, any form fields, the parts
		/// in uploadData and a closing "--".
		/// </summary>
		public string f() {
			SendRequest("upload");

			return (string)bY();
		}
		/// <summary>
		/// SendRequest sets a method and body only for patch, put, post, get, delete and upload.
		/// Any other name reaches the send step with whatever was set before, and it is dispatched
		/// to JU unless it is get, head or put.
		/// </summary>
		public string J(string method) {
			SendRequest(method);

			return (string)bY();
		}
		public string y(string url) {
			this.url = url;

			SendRequest("upload");

			return (string)bY();
		}
		/// <summary>
		/// Reads the whole file through Ep and StringTools.w and adds it as a multipart part named
		/// fileParam, with filePath as the filename. Any failure, including one inside i, becomes
		/// the same "Unable to open the file." exception; file.I() runs in the finally block and
		/// its own errors are ignored.
		/// </summary>
		public void f(string fileParam, string filePath) {
			Ep file = null;
			try {
				file = new Ep(filePath);
				byte[] fileData = StringTools.w(file);
				i(fileParam, filePath, fileData);
			} catch (System.Exception) {
				throw new Asn1Codec.LocalizedException("Unable to open the file.");
			}	finally {
				try {
					if (file != null)
						file.I();
				} catch (System.Exception) {}
			}
		}
		/// <summary>
		/// Adds one part to uploadData laid out as CRLF, header, file bytes, CRLF, boundary bytes.
		/// Example: with uploadData empty, a 100-byte header, 50 file bytes and 40 boundary bytes,
		/// the length grows to 102, then 152, then 194. SendRequest adds the leading boundary and
		/// the closing "--" around all parts.
		/// </summary>
		public void i(string fileParam, string fileName, byte[] fileData) {
			// Create the header for the file
			string fileHeader = (string)("Content-Disposition: form-data; name=\"" + fileParam + "\"; filename=\"" + fileName + "\"\r\nContent-Type: application/octet-stream\r\n\r\n");

			// Remember where the new part starts
			int startByte = uploadData.Length;

			// Create the boundary if it doesn't already exist
			if (StringTools.jd(boundary))
				CreateBoundary();

			// Append our file header
			byte[] tempByte = (byte[]) StringTools.RZ(fileHeader, charset);
			// The two extra bytes hold the CRLF (13, 10) that separates this part from the
			// boundary line before it.
			uploadData = ResizeBytes(uploadData, uploadData.Length + tempByte.Length + 2);
			uploadData[startByte] = 13;
			uploadData[startByte+1] = 10;
			CopyBytes(tempByte, uploadData, startByte+2);

			// Append the new file data
			tempByte = (byte[]) fileData;
			startByte = uploadData.Length;
			uploadData = ResizeBytes(uploadData, uploadData.Length + tempByte.Length);
			CopyBytes(tempByte, uploadData, startByte);

			// Append the boundary
			startByte = uploadData.Length;
			// The trailing CRLF plus boundary closes this part and opens the next one, so parts
			// can be added one after another.
			uploadData = ResizeBytes(uploadData, uploadData.Length + boundaryBytes.Length + 2);
			uploadData[startByte] = 13;
			uploadData[startByte+1] = 10;
			CopyBytes(boundaryBytes, uploadData, startByte+2);
		}
		/// <summary>
		/// Form parameters go into state.C. BuildQueryString or BuildMultipartFields turn them into
		/// the body, depending on the method and request type.
		/// </summary>
		public void w(string paramKey, string paramValue) {
			state.C.R(paramKey, paramValue);
		}
		/// <summary>
		/// byte[] values are written through StringTools.uF, and in multipart bodies they get a
		/// Content-Transfer-Encoding: base64 line.
		/// </summary>
		public void C(string paramKey, byte[] paramValue) {
			state.C.R(paramKey, paramValue);
		}
		/// <summary>
		/// Headers are held here and joined into one block by SendRequest on every send.
		/// </summary>
		public void J(string headerKey, string headerValue) {
			requestHeaders.R(headerKey, headerValue);
		}
		public void u(string cookieKey, string cookieValue) {
			state.G.f(cookieKey, cookieValue);
		}
		public void X() {
			state.G.a();
		}
		public int J() {
			return state.G.f();
		}
		public string S(string selection) {
			return (string)state.G.ConfigSetting(selection);
		}
		/// <summary>
		/// Drops cached response data. An unpooled instance also detaches and disposes its
		/// connection, leaving state.G null; a pooled instance keeps the shared connection for
		/// reuse. The listener is removed in both cases.
		/// </summary>
		public void bE() {
			responseText = null;
			responseBytes = null;
			if (!bs()) {
				DetachConnection();
				DisposeConnection();
			}
			state.f = null;
		}

		// Instance cleanup
		private void DisposeConnection() {
			state.G.Dispose();
			state.G = null;
		}

		// Attribute getters
		public string bY() {
			// Decode the response bytes with the response charset
			if (responseText == null && responseBytes != null) {
				string responseCharset = (string) dG((string)bt());
				if (!StringTools.jd(responseCharset)) {
					try {
						responseText = StringTools.Qw(responseBytes,responseCharset);
					} catch (System.Exception) {
						responseText = StringTools.Qw(responseBytes,charset);
					}
				} else
					responseText = StringTools.Qw(responseBytes,charset);
			}
			return (string)responseText;
		}
		public byte[] bp() {
			return responseBytes;
		}
		public nk bU() {
			return responseCookies as nk;
		}
		/// <summary>
		/// Headers are parsed on demand. ParseResponseHeaders fills the map only while it is empty,
		/// so repeated calls return the same map.
		/// </summary>
		public nk bg() {
			ParseResponseHeaders();

			return (nk)responseHeaders;
		}
		public string bO() {
			return (string)lastHttpMessage;
		}
		public string bd() {
			return (string)lastHttpVersion;
		}
		/// <summary>
		/// Gathers the pieces "HTTP/", httpVersion, a space, statusCode, a space and the status
		/// text. For example, version 1.1, code 404 and text "Not Found" give those six pieces. br
		/// gathers the same pieces and differs only in the arguments it passes to nXk.Y.
		/// </summary>
		public string bn() {
			EF statusLine = new EF();
			statusLine.l("HTTP/");
			statusLine.l(httpVersion);
			statusLine.l(" ");
			statusLine.l((object) statusCode);
			statusLine.l(" ");
			statusLine.l(state.e);
			return (string) nXk.Y<object>(statusLine, 479, 'ƒ');
		}
		/// <summary>
		/// Looks up the key "content-type", so this depends on the key form that
		/// ParseResponseHeaders stores through Http2ConnectionState.T. A non-string value gives
		/// null.
		/// </summary>
		public string bt() {
			ParseResponseHeaders();

			object ct = responseHeaders.K("content-type");
			return ct is string ? (string) ct : null;
		}
		public string br() {
			EF statusLine = new EF();
			statusLine.l("HTTP/");
			statusLine.l(httpVersion);
			statusLine.l(" ");
			statusLine.l((object) statusCode);
			statusLine.l(" ");
			statusLine.l(state.e);
			return (string) nXk.Y<object>(statusLine, 732, 'ʑ');
		}
		public int bk() {
			return statusCode;
		}
		public bool bw() {
			return state.G.qj() == 1;
		}
		public nk bm() {
			return requestHeaders as nk;
		}
		public string bi() {
			return url as string;
		}
		/// <summary>
		/// Returns postData when it is non-empty or when state.C is empty; otherwise it builds the
		/// text from state.C. So "" with parameters present gives BuildQueryString(state.C), and
		/// null with no parameters gives null.
		/// </summary>
		public string bf() {
			return (string)((postData != null && (!postData.Equals(""))) || state.C.x() <= 0 ? postData : BuildQueryString(state.C));
		}
		/// <summary>
		/// A ua thrown while reading the setting is reported as false.
		/// </summary>
		public bool bq() {
			try {
				return StringTools.FV(state.G.ConfigSetting("KeepAlive"),false);
			} catch (ua) {
				return false;
			}
		}
		public string bX() {
			return otherHeaders as string;
		}

		// Attribute setters
		public void T(string path) {
			try {
				w((System.IO.Stream)(Eg) new Ep(path));
			} catch (System.Exception) {
				throw new Asn1Codec.LocalizedException("Unable to open the file.");
			}
		}
		/// <summary>
		/// A null stream is ignored, so any body stream set earlier stays in place.
		/// </summary>
		public void w(System.IO.Stream postData) {
			if (postData != null)
				state.G.Jy(postData);
		}
		public void v(long timeout) {
			state.h = timeout;
		}
		public void B(string charset) {
			this.charset = charset;
		}
		/// <summary>
		/// Sets the target on the connection at once as well. SendRequest sets the target again
		/// from url before each send anyway.
		/// </summary>
		public void da(string url) {
			this.url = url;
			state.G.SetTargetUrl(url);
		}
		public void dd(string formParams) {
			postData = formParams;
			if (!StringTools.jd(formParams) && Fwa.K<string, string>(formParams, "file://", 'ɷ', 564)) {
				try {
					dU(StringTools.w(new Ep(Ek.n(formParams, aR.h<string>("file://", '˵', 'ʐ')))));
				}	catch (System.Exception e){
					throw new Asn1Codec.LocalizedException(e);
				} finally {
					postData = "";
				}
			}
		}
		/// <summary>
		/// When set, state.w is the request body in SendRequest in place of postData encoded with
		/// charset.
		/// </summary>
		public void dU(byte[] formData) {
			state.w = formData;
		}
		public void dC(bool autoRedirect) {
			if (autoRedirect)
				state.G.TN(1);
			else
				state.G.TN(0);
		}
		/// <summary>
		/// Wn forwards connection events to this listener, and PlaybackTestFile feeds it replayed
		/// response chunks.
		/// </summary>
		public void dr(EYO httpListener) {
			state.f = httpListener as EYO;
		}
		/// <summary>
		/// A non-empty value is sent inside double quotes; an empty one clears the Authorization
		/// setting.
		/// </summary>
		public void dl(string additionalAuthorization) {
			if (!StringTools.jd(additionalAuthorization))
				state.G.ConfigSetting("Authorization=\"" + additionalAuthorization + "\"");
			else
				state.G.ConfigSetting("Authorization=");
		}
		/// <summary>
		/// Accepts null, "1", "1.0" and "1.1"; null maps to 1.1 and anything else throws. Only the
		/// connection setting changes; the httpVersion field used by bn comes from Wn.ep.
		/// </summary>
		public void dH(string protocolVersion) {
			string newHttpVersion = "1.1";
			if (protocolVersion == null)
				newHttpVersion = "1.1";
			else if (protocolVersion.Equals("1.0") || protocolVersion.Equals("1"))
				newHttpVersion = "1.0";
			else if (protocolVersion.Equals("1.1"))
				newHttpVersion = "1.1";
			else
				throw new Asn1Codec.LocalizedException("Unknown HTTP Protocol version: " + protocolVersion);
			state.G.ConfigSetting("HTTPVersion=" + newHttpVersion);
		}
		public void dx(string httpVersion) {
			state.G.cm(httpVersion);
		}
		public void dO(bool keepAlive) {
			if (keepAlive == true)
				state.G.ConfigSetting("KeepAlive=true");
			else
				state.G.ConfigSetting("KeepAlive=false");
		}
		/// <summary>
		/// Stored in otherHeaders. SendRequest passes it to state.G.Th only on the get branch, and
		/// bX returns it.
		/// </summary>
		public void dF(string method) {
			otherHeaders = method;
		}
		/// <summary>
		/// Only "querystring" and "multipartformdata" change how SendRequest handles post; an empty
		/// value is stored as "URL".
		/// </summary>
		public void di(string method) {
			this.requestType = method;
			if (StringTools.jd(this.requestType))
				this.requestType = "URL";
		}
		public void dq(string appDataFolder) {
			state.G.Tm(appDataFolder);
		}
		public void dJ(string keystore) {
			state.G.T(keystore);
		}
		public void dy(string clientCert) {
			state.G.a(clientCert);
		}

		public void dp(int log) {
			state.G.Js(log);
		}
		public void dS(int mode) {
			logVerbosity = mode;
		}
		/// <summary>
		/// When true, SendRequest calls state.G.LE after a failed request.
		/// </summary>
		public void dk(bool active) {
			state.b = active;
		}
		public void dn(bool disable) {
			hideRequest = disable;
		}
		public void dM(bool disable) {
			hideResponse = disable;
		}
		public bool bs() {
			return pooled;
		}
		public void de(bool throwOnServerError) {
			this.throwOnServerError = throwOnServerError;
		}
		/// <summary>
		/// ThrowRequestError checks these even when throwOnServerError is off.
		/// </summary>
		public void dT(string[] throwOnCustomError) {
			customErrors = throwOnCustomError;
		}
		/// <summary>
		/// Re-reads error paths, retry rules and error encoding from the given item; a null item
		/// changes nothing.
		/// </summary>
		public void dw(IScriptItem httpListener){
			ReadErrorHandling(httpListener);
		}
		public bool bl() {
			return redactLog;
		}
		public void dv(bool redactLog) {
			this.redactLog = redactLog;
		}
		/// <summary>
		/// Splits the value at ';' through Ek.C and looks at each part after SE.V. The first part
		/// that Fwa.K matches against "charset" and that splits at '=' into exactly two pieces
		/// supplies the result. Returns "" for null input or when no part qualifies.
		/// </summary>
		public static string dG(string obj) {
			string returnValue = "";
			if (obj != null && StringEqualityProxy.N<string, string>(obj, "", 182, 135)) {
				string[] parts = (string[]) Ek.C(obj, ";");
				for (int i = 0; i < parts.Length; i++) {
					string currentPart = SE.V<string>(parts[i], 174, 158);
					if (Fwa.K<string, string>(Http2ConnectionState.T<string>(currentPart, 505, 'Ǟ'), "charset", 'Ē', 337)) {
						string[] kvPair = (string[]) Ek.C(currentPart, "=");
						if (kvPair.Length == 2) {
							returnValue = SE.V<string>(kvPair[1], 885, 837);
							break;
						}
					}
				}
			}
			return (string) returnValue;
		}
		/// <summary>
		/// Collects keys under the lock. A key qualifies when Fwa.K(connId, keyPrefix) holds,
		/// keyPrefix being built from the argument and ':', or when its holder's C() reports idle.
		/// The keys are released after the lock is left; ReleaseConnection locks again for each
		/// removal and disposes the connection outside the lock.
		/// </summary>
		public static void dB(string future) {
			T<string> conns = new T<string>();

			lock (pooledConnections) {
				a connKeys = (a) pooledConnections.c();
				string keyPrefix = TwoPartConcatProxy.B<string, string>(future, ":", 'ɀ', 592);
				while (connKeys.l()) {
					string connId = (string)connKeys.A();
					EaS.Wq wq = pooledConnections.e(connId) as EaS.Wq;
					if (Fwa.K<string, string>(connId, keyPrefix, '̹', 890) || wq.C()) {
						// These are connections to be cleaned up below
						ListAddProxy.R<object, System.Collections.ArrayList>(conns, connId, 429, 462);
					}
				}
			}

			System.Collections.IEnumerator staleConns = (System.Collections.IEnumerator) FgQ.R<System.Collections.ArrayList>(conns, 'ȭ', 528);
			try {
				while (staleConns.MoveNext())
					ReleaseConnection((string) staleConns.Current);
			} finally {
				System.IDisposable disposable = staleConns as System.IDisposable;
				if (disposable != null)
					disposable.Dispose();
			}
		}
		/// <summary>
		/// Playback then starts again at the first entry of the test file.
		/// </summary>
		public static void bV() {
			testEntryIndex = 0;
		}
		/// <summary>
		/// Returns the connectionid value only when StringTools.FV reads that same value as true;
		/// otherwise, or with a null config, it returns null and the constructor builds an unpooled
		/// connection.
		/// </summary>
		protected internal static string dz(IScriptItem config){
			string connId = null;
			if (config != null && StringTools.FV(config.YY("connectionid"), false))
				connId = config.YY("connectionid");

			return (string) connId;
		}

		// Connection Methods
		private void ReadUrl(IScriptItem config) {
			url = config.YY("url");
			if (url != null && !Fwa.K<string, string>(Http2ConnectionState.T<string>(url, 51, '\u0014'), "http://", 'ʟ', 732) && !Fwa.K<string, string>(Http2ConnectionState.T<string>(url, 712, '˯'), "https://", 'S', 16))
				throw Eav.y("HttpException", "The url must begin with http:// or https://", new object[0]);
		}
		/// <summary>
		/// Scheme names map to basic 0, digest 1, none 3, ntlm 4 and negotiate 5; an unknown name
		/// leaves the connection's scheme as it was. User and password are passed on only when
		/// StringTools.jd does not hold for them.
		/// </summary>
		private void ReadAuthentication(IScriptItem config) {
			object httpUser = config.YY("user");
			object httpPass = config.YY("password");
			object authScheme = config.YY("authscheme");
			object kerberosSPN = config.YY("kerberosspn");
			object kerberosRealm = config.YY("kerberosrealm");
			object kerberosKDC = config.YY("kerberoskdc");
			object kerberosToken = config.YY("kerberostoken");
			if (!StringTools.jd((string) authScheme)) {
				if (Ek.p((string) authScheme,"basic"))
					state.G.P(0);
				else if (Ek.p((string) authScheme,"digest"))
					state.G.P(1);
				else if (Ek.p((string) authScheme,"none"))
					state.G.P(3);
				else if (Ek.p((string) authScheme,"ntlm"))
					state.G.P(4);
				else if (Ek.p((string) authScheme,"negotiate"))
					state.G.P(5);
			}
			if (!StringTools.jd((string) kerberosSPN))
				state.G.ConfigSetting("KerberosSPN=\"" + kerberosSPN + "\"");
			if (!StringTools.jd((string) kerberosToken)) {
				state.G.ConfigSetting("KerberosToken=\"" + kerberosToken + "\"");
			}
      if (!StringTools.jd((string) httpUser))
        state.G.Ja((string) httpUser);
      if (!StringTools.jd((string) httpPass))
			  state.G.TK((string) httpPass);
		}
		/// <summary>
		/// Each internalconfig entry is passed to ConfigSetting as given. UseInternalSecurityAPI
		/// takes priority over UseManagedSecurityAPI, and UsePlatformHTTP also turns keep-alive on.
		/// </summary>
		private void ReadNetworkSettings(IScriptItem config) {
			// Handle the raw networking settings
			if (config.Yk("internalconfig") > 0) {
				int len = config.Yk("internalconfig");
				for (int i = 0; i < len; i++)
					state.G.ConfigSetting(config.xV("internalconfig",i));
			}

			// Handle the connection side logging
			object recordFile = config.YY("recordtofile");
			if (!StringTools.jd((string) recordFile)) {
				state.G.ConfigSetting("RecordToFile=\"" + recordFile + "\"");
			}

			// Handle the security layer
			if (StringTools.FV(config.YY("UseInternalSecurityAPI"), false)) {
				state.G.ConfigSetting("UseInternalSecurityAPI=true");
			}	else if (StringTools.FV(config.YY("UseManagedSecurityAPI"), false)) {
				state.G.ConfigSetting("UseManagedSecurityAPI=true");
			}
			if (StringTools.FV(config.YY("UsePlatformHTTP"), false)) {
				state.G.ConfigSetting("UsePlatformHTTPClient=true");
				state.G.ConfigSetting("KeepAlive=True");
			}
      if (!StringTools.jd(config.YY("SSLEnabledProtocols"))) {
          state.G.ConfigSetting("SSLEnabledProtocols=" + config.YY("SSLEnabledProtocols"));
      }
		}
		/// <summary>
		/// Retry rules are built only when errorretrypath and errorretryvalue have entries and the
		/// same count; with differing counts no rules are built. Rule i pairs path i with value i,
		/// and uses CONTAINS matching when retrymatch says so, otherwise EQUALS. Max retries and
		/// wait time are set on rule i only when those lists have more than i entries, with -1 as
		/// FK's default.
		/// </summary>
		private void ReadErrorHandling(IScriptItem config) {
			// Handle the response validation
			if (config != null) {
				// Validate the error messages
				if (config.Yk("errormessagepath") > 0) {
					errorMessagePaths = new T<string>();
					for (int i = 0; i < config.Yk("errormessagepath"); i++)
						ListAddProxy.R<object, System.Collections.ArrayList>(errorMessagePaths, config.xV("errormessagepath",i), 497, 402);
				}

				if (config.Yk("errorcodepath") > 0) {
					errorCodePaths = new T<string>();
					for (int i = 0; i < config.Yk("errorcodepath"); i++)
						ListAddProxy.R<object, System.Collections.ArrayList>(errorCodePaths, config.xV("errorcodepath",i), 424, 459);
				}

				// Validate the error retries
				if (config.Yk("errorretrypath") > 0 && config.Yk("errorretryvalue") > 0 && config.Yk("errorretrypath") == config.Yk("errorretryvalue")) {
					string errorMatch = "EQUALS";
					if (!StringTools.jd(config.YY("retrymatch")) && StringTools.Fb(config.YY("retrymatch"),"CONTAINS"))
						errorMatch = "CONTAINS";
					state.u = new T<EHM>();
					for (int i = 0; i < config.Yk("errorretrypath"); i++) {
						EHM retryMatch = new EHM("");
						retryMatch.J(config.xV("errorretrypath",i));
						retryMatch.H(config.xV("errorretryvalue",i));
						if (config.Yk("errormaxreqretries") > i)
							retryMatch.r(StringTools.FK(config.YY("errormaxreqretries"),-1));
						if (config.Yk("errorretrywaittime") > i)
							retryMatch.C(StringTools.FK(config.YY("errorretrywaittime"),-1));
						retryMatch.f(errorMatch);
						ListAddProxy.R<object, System.Collections.ArrayList>(state.u, retryMatch, 509, 414);
					}
				}

				if (!StringTools.jd(config.YY("errormessageencoding"))) {
					errorMessageEncoding = config.YY("errormessageencoding");
				}
			}
		}

		/// <summary>
		/// Names and values are paired by position, so their counts must match or the whole call
		/// throws before any header is added.
		/// </summary>
		private void ReadHeaders(IScriptItem config) {
			// Put the headers in from the config
			if (config.Yk("header:name") > 0) {
				int nameLen = config.Yk("header:name");
				int valueLen = config.Yk("header:value");
				if (nameLen != valueLen)
					throw new Asn1Codec.LocalizedException("Mismatch between header:name and header:value parameters");
				for (int i = 0; i < nameLen; i++) {
					string headerName = config.xV("header:name",i);
					string headerValue = config.xV("header:value",i);
					requestHeaders.R(headerName, headerValue);
				}
			}
		}
		/// <summary>
		/// When proxy_auto is "true" after Http2ConnectionState.T, manual proxy values are ignored;
		/// only RaiseProxyReadErrors=false and TZ(true) are applied. Otherwise a proxy_server sets
		/// server and port (FK's default is 0), the auth scheme (basic 0, digest 1, proprietary 2,
		/// none 3, ntlm 4, negotiate 5), credentials, and the SSL type (auto 0, always 1, never 2,
		/// tunnel 3).
		/// </summary>
		private void ReadProxy(IScriptItem config) {
			string proxyServer = null;
			string proxyAuto = "false";
			int proxyPort = -1;
			string proxyUser = null;
			string proxyPass = null;
			string proxyAuth = null;
			string proxyAuthToken = null;
			string proxySSLType = "auto";
			string proxyExceptions = null;
			proxyServer = config.YY("proxy_server");
			proxyAuto = config.YY("proxy_auto");

			// Start proxy logic
			if (StringTools.jd(proxyAuto))
				proxyAuto = "false";
			else
    			proxyAuto = Http2ConnectionState.T<string>(proxyAuto, 842, 'ͭ');

			if (!StringTools.jd(proxyServer) && !StringEqualsProxy.Q<string, string>(proxyAuto, "true", 1015, 973)) {
				proxyPort = StringTools.FK(config.YY("proxy_port"),0);
				proxyUser = config.YY("proxy_user");
				proxyPass = config.YY("proxy_password");
				proxyAuthToken = config.YY("proxy_authtoken");
				proxyAuth = config.YY("");
				proxyExceptions = config.YY("proxy_exceptions");
				string tempSSLType = config.YY("proxy_ssltype") as string;
				if (tempSSLType != null)
					proxySSLType = tempSSLType;
			}
			if (!StringTools.jd(proxyServer) && !StringEqualsProxy.Q<string, string>(proxyAuto, "true", 21, 47)) {
				state.G.S(proxyServer, proxyPort);
				if (!StringTools.jd(proxyAuth)) {
					if (Ek.p(proxyAuth, "basic"))
						state.G.Te(0);
					else if (Ek.p(proxyAuth, "digest"))
						state.G.Te(1);
					else if (Ek.p(proxyAuth, "proprietary"))
						state.G.Te(2);
					else if (Ek.p(proxyAuth, "none"))
						state.G.Te(3);
					else if (Ek.p(proxyAuth, "ntlm"))
						state.G.Te(4);
					else if (Ek.p(proxyAuth, "negotiate"))
						state.G.Te(5);
				}
				if (!StringTools.jd(proxyUser))
					state.G.cP(proxyUser);
				if (!StringTools.jd(proxyPass))
					state.G.cQ(proxyPass);
				if (!StringTools.jd(proxyAuthToken)) {
					state.G.ConfigSetting("ProxyAuthorization=" + proxyAuthToken);
				}

				// proxySSLType starts as "auto", so when proxy_ssltype is absent the connection
				// gets 0 here.
				if (Ek.p(proxySSLType,"auto"))
					state.G.cw(0);
				else if (Ek.p(proxySSLType, "always"))
					state.G.cw(1);
				else if (Ek.p(proxySSLType, "never"))
					state.G.cw(2);
				else if (Ek.p(proxySSLType, "tunnel"))
					state.G.cw(3);

				if (!StringTools.jd(proxyExceptions))
					state.G.ConfigSetting("ProxyExceptionsList=" + proxyExceptions);
			}
			if (StringEqualsProxy.Q<string, string>(proxyAuto, "true", 240, 202)) {
				state.G.ConfigSetting("RaiseProxyReadErrors=false");
				state.G.TZ(true);
			}
			// End proxy logic
		}
		/// <summary>
		/// Runs only when firewall_server is set. The password is passed only when a user is given,
		/// and the type maps none 0, tunnel 1, socks4 2, socks5 3; an unknown type leaves the
		/// connection's default.
		/// </summary>
		private void ReadFirewall(IScriptItem config) {
			// Start firewall logic
			string firewallServer = config.YY("firewall_server");
			if (!StringTools.jd(firewallServer)) {
				int firewallPort = StringTools.FK(config.YY("firewall_port"),0);
				string firewallUser = config.YY("firewall_user");
				string firewallPass = config.YY("firewall_password");
				string firewallType = StringTools.FI(config.YY("firewall_type"),"");
				state.G.O();
				state.G.TJ(firewallServer);
				state.G.Tb(firewallPort);
				if (!StringTools.jd(firewallUser)) {
					state.G.Td(firewallUser);
					state.G.Tw(firewallPass);
				}

				if (Ek.p(firewallType,"none"))
					state.G.Tc(0);
				else if (Ek.p(firewallType,"tunnel"))
					state.G.Tc(1);
				else if (Ek.p(firewallType,"socks4"))
					state.G.Tc(2);
				else if (Ek.p(firewallType,"socks5"))
					state.G.Tc(3);
			}
			// End firewall logic
		}

		/// <summary>
		/// Logging fields are read only when verbosity is present, and ToLogLevel maps that
		/// verbosity onto the connection's LogLevel. sensitiveUrlParams is non-null when this
		/// returns. A client certificate needs a type that StringTools.Fn accepts; -1 throws.
		/// </summary>
		private void ReadLoggingAndTesting(IScriptItem config) {
			// Set up some connection-specific request variables -- the security settings are copied during the connection
			object requestCharset = config.YY("charset");
  		if (!StringTools.jd((string) requestCharset))
  			charset = (string) requestCharset;

			// Logging
			if (!StringTools.jd(config.YY("verbosity"))) {
				logFile = (string) config.YY("logfile");
				logVerbosity = StringTools.FK(config.YY("verbosity"),1);
				hideRequest = StringTools.FV(config.YY("hiderequestfromlogfile"),false);
				hideResponse = StringTools.FV(config.YY("hideresponsefromlogfile"),false);
				connectionId = (string) config.YY("connectionid");
				try {
					state.G.ConfigSetting("LogLevel=" + ToLogLevel(logVerbosity));
				} catch (System.Exception) {}

				if (!StringTools.jd((string) config.YY("sensitiveurlparams"))) {
					sensitiveUrlParams = new ng<string>();
					sensitiveUrlParams.N(StringTools.RM((string) config.YY("sensitiveurlparams"),true));
				}
			}

			if (sensitiveUrlParams == null) {
				sensitiveUrlParams = new ng<string>();
			}

			// Communication settings
			testFile = config.YY("") as string;
			if (!StringTools.jd(testFile)) {
				// A different test file from the one last seen resets the shared playback index,
				// so its first entry is replayed first.
				if (!StringEqualsProxy.Q<string, string>(testFile, lastTestFile, 940, 918)) {
					bV();
				}
				lastTestFile = testFile;
			}
			recordFile = config.YY("") as string;
			this.state.V = config.YY("") as string;

			sslCert = config.YY("sslcert");

			// Set Local Host
			if (!StringTools.jd(config.YY("localhost"))) {
				state.G.To(config.YY("localhost"));
			}

			// SSL Client Certificate Configuration
			object clientCert = config.YY("SSLClientCert");
			if(!StringTools.jd((string)clientCert)) {
				int clientCertType = StringTools.Fn((string)config.YY("SSLClientCertType"));
				object clientCertStore = config.YY("SSLClientCert");
				object clientCertPassword = StringTools.jd((string) config.YY("SSLClientCertPassword")) ? "" : config.YY("SSLClientCertPassword");
				object clientCertSubject = StringTools.jd((string) config.YY("SSLClientCertSubject")) ? "*" : config.YY("SSLClientCertSubject");
        if(clientCertType == -1) {
            throw new Asn1Codec.LocalizedException("The OAuthJWTCertType value '" + config.YY("SSLClientCertType") + "' is invalid.");
        }
				state.G.J(clientCertType, clientCertStore as string, (string) clientCertPassword, clientCertSubject as string);
			}
		}

		/// <summary>
		/// Used only for new connections. ConfigureNew calls it first so later config values
		/// override these defaults; for example, the JP(60) here is replaced by the timeout read in
		/// ConfigureNew.
		/// </summary>
		private void ApplyDefaults(IScriptItem config) {
			// Set up the standard config
			state.G.Js(0L);
			state.G.ConfigSetting("SynchronizeEvents=false");
			state.G.ConfigSetting("OutBufferSize=0x10100");
			state.G.ConfigSetting("InBufferSize=0x10100");
			state.G.ConfigSetting("SSLIncludeCertChain=True");
			if (StringTools.jd((string) config.YY("useragent")))
				state.G.ConfigSetting("UserAgent=" + UserAgentText);
			else
				state.G.ConfigSetting("UserAgent=" + config.YY("useragent"));
      state.G.ConfigSetting("HTTPVersion=1.1");
			state.G.J(true);
      state.G.TN(1);
      state.G.JP(60);
		}
		/// <summary>
		/// Cookie pairs are read up to the larger of the two counts. For example, 2 names and 3
		/// values give 3 calls to state.G.f, the third with whatever xV returns for the missing
		/// name index.
		/// </summary>
		private void ConfigureNew(IScriptItem config) {
			// Set up the standard config
			ApplyDefaults(config);

			// Set up the connection from the config
			ReadUrl(config);

			// Add some basic auth
			ReadAuthentication(config);

			// Pass in the cookies
			int cookieLen = config.Yk("cookiename");
			cookieLen = (cookieLen < config.Yk("cookievalue")) ? config.Yk("cookievalue") : cookieLen;
			for (int i = 0; i < cookieLen; i++)
				state.G.f(config.xV("cookiename",i),config.xV("cookievalue",i));

			// Put some headers in
			ReadHeaders(config);

			// Set the timeout
			state.G.JP(StringTools.FK(config.YY("timeout"),60));

			// Start proxy logic
			ReadProxy(config);

			// Start firewall logic
			ReadFirewall(config);

			// Configure networking and security settings
			ReadNetworkSettings(config);

			// Handle errors passed in from the config
			ReadErrorHandling(config);

			// Handle the logging and formatting
			ReadLoggingAndTesting(config);
		}
		/// <summary>
		/// Only settings that can differ per use of a pooled connection are read here; transport,
		/// authentication, proxy and firewall stay as first set.
		/// </summary>
		private void ConfigurePooled(IScriptItem config) {
			ReadUrl(config);

			// Pass in headers
			ReadHeaders(config);

			// Handle errors passed in from the config
			ReadErrorHandling(config);

			// Ready up the logic and formatting/http settings
			ReadLoggingAndTesting(config);
		}
		/// <summary>
		/// Playback is chosen before the lock, so test runs never touch state.G's send calls. The
		/// lock is on state.G, which pooled instances with the same key share, so their requests on
		/// one connection run one at a time.
		/// </summary>
		private void SendRequest(string method) {
			if (!StringTools.jd(testFile)) {
				PlaybackTestFile(method);
				return;
			}
			lock (state.G) {
				// Setup connection
				responseText = null;
				responseCookies = new nk();
				responseHeaders = new nk();
				state.G.SetTargetUrl(url);

				// See if we need to copy querystring to url
				if (Ek.p(method, "post")) {
					string reqType = requestType;
					if (!StringTools.jd(reqType) && Ek.p(reqType, "querystring")) {
						method = "get";
						state.G.SetTargetUrl(url + "?" + BuildQueryString(state.C));
					}
				}

				// Put in headers
				if (requestHeaders != null && (requestHeaders.x() > 0)) {
					EF headerString = new EF();
					a headerKeys = (a) requestHeaders.k();
					while (headerKeys.l()) {
						string headerKey = (string) headerKeys.A();
						string headerValue = (string) requestHeaders.K(headerKey);
						headerString.l(headerKey);
						headerString.l(": ");
						if (StringTools.jd(headerValue))
							headerString.l("\"\"");
						else
							headerString.l(headerValue);
						headerString.l("\r\n");
					}

					state.G.Ta(Rpj.t<string>((string) nXk.Y<object>(headerString, 204, '\u0081'), 0, headerString.x - 2, 607, 'ɇ'));
				} else
					state.G.Ta("");

				// Create our request payload
				byte[] requestData = state.w;
				if (requestData == null)
					requestData = StringTools.RZ(postData, charset);

				// Build the request
				if (Ek.p(method, "patch")) {
					state.G.Tg("PATCH");
					state.G.Tr(requestData);
				} else if (Ek.p(method, "put")) {
					state.G.Tg("PUT");
					state.G.Tr(requestData);
				} else if (Ek.p(method, "post")) {
					string reqType = requestType;
					if (Ek.p(reqType, "querystring")) {
						state.G.SetTargetUrl(url + "?" + BuildQueryString(state.C));
						state.G.Tg("GET");
					} else if (Ek.p(reqType, "multipartformdata")) {
						if (StringTools.jd(boundary))
							CreateBoundary();
						state.G.Tg("POST");
						state.G.a("multipart/form-data; boundary=\"" + boundary + "\"");

						requestData = new byte[0];
						int outLen = boundaryBytes.Length;
						requestData = ResizeBytes(requestData, outLen);
						CopyBytes(boundaryBytes, requestData, 0);

						if (state.C != null && state.C.x() > 0) {
							byte[] fieldData = StringTools.RZ(BuildMultipartFields(state.C), charset);
							outLen = requestData.Length;
							requestData = ResizeBytes(requestData, requestData.Length + fieldData.Length);
							CopyBytes(fieldData, requestData, outLen);
						}

						// Add the request closing boundary
						outLen = requestData.Length;
						// The bytes 45, 45 are "--", placed straight after the last boundary to
						// mark the final one.
						requestData = ResizeBytes(requestData, outLen+2);
						byte[] endBytes = new byte[2];
						endBytes[0]=45;
						endBytes[1]=45;
						CopyBytes(endBytes, requestData, outLen);

						// Set the request data
						state.G.Tr(requestData);
					} else {
						state.G.Tg("POST");

						// Create our request payload
						if (requestData == null || requestData.Length == 0)
							requestData = StringTools.RZ(BuildQueryString(state.C), charset);

						string contentType = state.G.y();
						if (StringTools.jd(contentType))
							state.G.a("application/x-www-form-urlencoded");

						// Set the request data
						state.G.Tr(requestData);
					}
				} else if (Ek.p(method, "get")) {
					// otherHeaders goes to the connection only on this branch.
					state.G.Th(otherHeaders);
					state.G.Tg("GET");
					state.G.Tr(requestData);
				} else if (Ek.p(method, "delete")) {
					state.G.Tg("DELETE");
					state.G.Tr(requestData);
				} else if (Ek.p(method, "upload")) {
					if (StringTools.jd(boundary))
						CreateBoundary();
					state.G.Tg("POST");
					state.G.a("multipart/form-data; boundary=\"" + boundary + "\"");

					requestData = new byte[0];
					int outLen = boundaryBytes.Length;
					requestData = ResizeBytes(requestData, outLen);
					CopyBytes(boundaryBytes, requestData, 0);

					// Append our field data
					if (state.C != null && state.C.x() > 0) {
						byte[] fieldData = StringTools.RZ(BuildMultipartFields(state.C), charset);
						outLen = requestData.Length;
						requestData = ResizeBytes(requestData, requestData.Length + fieldData.Length);
						CopyBytes(fieldData, requestData, outLen);
					}

					// Append our raw data
					if (uploadData != null && uploadData.Length > 0) {
						outLen = requestData.Length;
						requestData = ResizeBytes(requestData, requestData.Length + uploadData.Length);
						CopyBytes(uploadData, requestData, outLen);
					}

					// Add the request closing boundary
					outLen = requestData.Length;
					requestData = ResizeBytes(requestData, outLen+2);
					byte[] endBytes = new byte[2];
					endBytes[0]=45;
					endBytes[1]=45;
					CopyBytes(endBytes, requestData, outLen);

					// Set the request data
					state.G.Tr(requestData);
				}

				// Make the request
				bool requestFailed = false;
				string requestUrl = state.G.Lx();
				try {
					// Send data
					state.G.Js(state.h);

					// The request line is logged with the URL passed through RedactUrl; the
					// connection id is added when one is set.
					if (!StringTools.jd(logFile)) {
						requestUrl = state.G.Lx();
						requestUrl = RedactUrl(requestUrl);
						if (!StringTools.jd(connectionId))
							ELu.O(logFile).P(2, "[Connection: {0}]\t[Request] {1} {2}", new string[] { connectionId, ResultColumn.F<string>(method, 395, 'ƶ'), requestUrl });
						else
							ELu.O(logFile).P(2, "[Request] {0} {1}", new string[] { ResultColumn.F<string>(method, 577, 'ɼ'), requestUrl });
					}

					// get goes to JK, head to Jr, put to Ji and every other name to JU, using the
					// method as it may have been rewritten to get for querystring posts.
					if (Ek.p(method, "get"))
						state.G.JK(state.G.Lx());
					else if (Ek.p(method, "head"))
						state.G.Jr(state.G.Lx());
					else if (Ek.p(method, "put"))
						state.G.Ji(state.G.Lx());
					else {
						state.G.JU(state.G.Lx());
					}

					responseBytes = state.G.jZ();
					ParseResponseHeaders();
				} catch (System.Exception ex1) {
					string exMessage = StringTools.FK(ex1) as string;
					requestFailed = true;
					ThrowRequestError(exMessage, true);
				} finally {
					if (!StringTools.jd(logFile)) {
						if (!StringTools.jd(connectionId))
							ELu.O(logFile).P(2, "[Connection: {0}]\t[Response] {1}, {2} Bytes Transferred", new string[] { connectionId, state.G.jH(), state.G.ConfigSetting("BytesTransferred") });
						else
							ELu.O(logFile).P(2, "[Response] {0}, {1} Bytes Transferred", new string[] { state.G.jH(), state.G.ConfigSetting("BytesTransferred") });
						EF logText = new EF();
						if (!StringTools.jd(connectionId))
							logText.l("[Connection: ").l(connectionId).l("]\t");
						logText.l("[Request]\r\n[HTTP Headers]\r\n");
						logText.l("HTTP Auth Scheme: ").l((object) state.G.r());
						logText.l("\r\nUser: ").l(state.G.LM());
						logText.l("\r\nPassword: ").l(StringTools.la(state.G.qf(),".","*")).l("\r\n");
						// The extra NTLM lines are written when the scheme is 4 and neither user
						// nor password is set; a 401 status adds a second line.
						if (state.G.r() == 4 && StringTools.jd(state.G.LM()) && StringTools.jd(state.G.qf())) {
							logText.l("NTLM: User and password were not specified, using credentials from the credential cache.\r\n");
							if (statusCode == 401) {
								logText.l("NTLM: The server requested authentication but credentials were not specified and none were found in credential cache.\r\n");
							}
						}
						if (state.G.r() == 5) {
							logText.l("\r\nKerberos: ").l(state.G.ConfigSetting("KerberosLog")).l("\r\n");
						}
						logText.l(RedactUrl(state.G.ConfigSetting("SentHeaders")));
						// The sent body is logged only at verbosity 1 or more. hideRequest
						// replaces it with a notice, and redactLog passes it through Redact with
						// flip true.
						if (logVerbosity >= 1) {
							byte[] sentData = state.G.qd() as byte[];
							if (sentData != null) {
								if (hideRequest){
									logText.l("Request may contain sensitive data and has been redacted.");
								} else {
									logText.l(redactLog ? Redact(StringTools.up(sentData), true) : StringTools.up(sentData));
								}
							}
						}
						logText.l("\r\n");
						ELu.O(logFile).K(3, nXk.Y<object>(logText, 811, 'ͦ'));

						// Log the response
						logText.x = 0;
						if (!StringTools.jd(connectionId))
							logText.l("[Connection: " + connectionId + "]\t");
						logText.l("[Response]\r\n[HTTP Headers]\r\n").l(state.G.jH()).l("\r\n").l(state.G.Lq());
						// The response body is logged only at verbosity 1 or more with
						// hideResponse off, after RedactUrl.
						if (logVerbosity >= 1 && hideResponse != true) {
							byte[] receivedData = state.G.jZ();
							if (receivedData != null)
								logText.l(RedactUrl(StringTools.up(receivedData)));
						}
						ELu.O(logFile).K(3, nXk.Y<object>(logText, 167, 'ê'));
					}

					// Record the exchange to the test file
					if (!StringTools.jd(recordFile))
						RecordTestFile(state.G, method);
					// Handle deferred settings (Keep-alive)
					if (requestFailed && state.b) {
						state.G.LE();
					}
				}
			}
		}

		/// <summary>
		/// Throws on every path. With throwOnServerError on, 504 and 502 throw EHM with fixed text,
		/// 429 throws EHM with the result text, and a connect-failure case with statusCode 32000
		/// and alwaysThrowErrors entries throw EHM too. customErrors are checked after that in
		/// either mode. Any other case throws a LocalizedException whose text EQg.t builds from the
		/// response text, the error encoding or Content-Type, the error paths and the retry rules.
		/// </summary>
		private void ThrowRequestError(string resultCode, bool setData) {
			// Build the error if it exists
			if (throwOnServerError == true) {
				// Some serverside errors are of a high enough priority that they must always be received
			  if (statusCode == 504)
			  	throw new EHM("504","Gateway Timeout");
			  if (statusCode == 502)
			  	throw new EHM("502","Bad Gateway");
				if (statusCode == 429)
					throw new EHM("429",resultCode);
				if (StringEqualsProxy.Q<string, string>(resultCode, "Action impossible while not connected.", 804, 798) && StringEqualsProxy.Q<string, string>(state.e, "Could not establish connection.", 381, 327) && statusCode == 32000)
				  throw new EHM(System.Convert.ToString(statusCode),state.e);
				foreach (string csp in alwaysThrowErrors) {
					if (FRH.f<string, string>(resultCode, csp, 148, 'Ë'))
						throw new EHM(System.Convert.ToString(statusCode),resultCode);
				}
			}
			foreach (string csp in customErrors) {
				if (FRH.f<string, string>(resultCode, csp, 538, 'Ʌ'))
					throw new EHM(System.Convert.ToString(statusCode),resultCode);
			}
			// setData re-decodes the connection's bytes with charset; playback passes false to
			// keep the replayed responseText.
			if (setData)
				responseText = StringTools.Qw(state.G.jZ(),charset);
			object exMessage = EQg.t(responseText,!StringTools.jd(errorMessageEncoding)?errorMessageEncoding:bt(),"500",resultCode,errorMessagePaths,errorCodePaths,state.u);
			throw new Asn1Codec.LocalizedException(exMessage as string);
		}
		/// <summary>
		/// Fills responseHeaders only while it is empty. Lines without ": ", such as a status line,
		/// are skipped. The name is the text before ": " after Http2ConnectionState.T, and the
		/// value is the text after it. Set-Cookie lines are left out because Wn.I collects cookies
		/// into responseCookies.
		/// </summary>
		private void ParseResponseHeaders() {
			if (responseHeaders.x() == 0 && !StringTools.jd(state.G.Lq())) {
				string[] headerLines = (string[]) StringTools.RY(state.G.Lq(),"\r\n");
				for (int i = 0; i < headerLines.Length; i++) {
					string tempHeader = headerLines[i];
					if (MelmeTro.OdataOps.DeleteTable.t<string, string>(tempHeader, ": ", 685, 743) > -1) {
						string tempHeaderValue = Ek.n(tempHeader, MelmeTro.OdataOps.DeleteTable.t<string, string>(tempHeader, ": ", 519, 589) + 2);
						tempHeader = Ek.M(tempHeader, 0, MelmeTro.OdataOps.DeleteTable.t<string, string>(tempHeader, ": ", 992, 938));
						if (!Ek.p(tempHeader,"Set-Cookie")) {
							responseHeaders.R(Http2ConnectionState.T<string>(tempHeader, 942, 'Ή'), tempHeaderValue);
						}
					}
				}
			}
		}
		/// <summary>
		/// RedactUrl passes flip false; request-body logging with redactLog passes true.
		/// </summary>
		private string RedactUrl(string result) {
			return Redact(result, false) as string;
		}
		private string Redact(string result, bool flip) {
			ng<string> tempRedact = new ng<string>();
			tempRedact.N(sensitiveUrlParams);
			return (string) StringTools.z(tempRedact,result,state.G.y(),flip);
		}
		/// <summary>
		/// Builds the boundary from a time value and fixed text, then stores "--" plus that
		/// boundary encoded with the current charset for reuse by every part.
		/// </summary>
		private void CreateBoundary() {
			System.DateTime now = FYu.f(642, 745);
			boundary = "####MelmeTro.IHttpService." + EnF.l(nkw.T(ref now, 'ı', 'Ř'), 487, 398) + ".MelmeTro.IHttpService####";
			boundaryBytes = StringTools.RZ("--"+boundary,charset);
		}
		/// <summary>
		/// Appends one exchange to recordFile. An entry is a meta line of options joined by " | ",
		/// each block after it preceded by a blank line. The existing chain is walked through
		/// NextData values, and the last meta line in the chain gets NextData pointing at the new
		/// entry. An existing file whose text has neither CRLF nor LF is left as is and nothing is
		/// recorded.
		/// </summary>
		private void RecordTestFile(EwC wt,string method) {
			string existingText = "";
			bool fileExists = new L(recordFile).P();
			if (fileExists)
				existingText = StringTools.C(recordFile);
			string lineBreak = "\r\n";
			if (MelmeTro.OdataOps.DeleteTable.t<string, string>(existingText,"\r\n",753,699) <= -1) {
				if (MelmeTro.OdataOps.DeleteTable.t<string, string>(existingText,"\n",190,244) > -1) {
					lineBreak = "\n";
				} else if (fileExists) {
					return;
				}
			}
			int lineIndex = 1;
			int nextDataLine = 1;
			string[] existingLines = new string[0];
			if (fileExists)
				existingLines = (string[]) StringTools.RY(existingText, lineBreak);
			EF fileText = new EF();
			foreach (string line in existingLines) {
				if (lineIndex == nextDataLine) {
					string[] entries = (string[]) StringTools.RY(line,"|");
					foreach (string entry in entries) {
						if (Fwa.K<string, string>(Http2ConnectionState.T<string>(entry, 327, 'Š'), "nextdata=", '͛', 792)) {
							nextDataLine = StringTools.Kn(Ek.n(entry,9));
						}
					}
				}
				if (lineIndex == nextDataLine) {
					fileText.l(line).l(" | NextData=").l((object)(existingLines.Length + 3)).l(lineBreak);
				} else {
					fileText.l(line).l(lineBreak);
				}
				lineIndex++;
			}
			bool statusCodeParam = false;
			bool responseHeadersParam = false;
			bool responseLinesParam = false;
			bool requestLinesParam = false;
			bool validateUrlParam = false;
			bool validateMethodParam = false;
			bool caseInsensitiveParam = false;
			bool ignoreOrderParam = false;
			bool encodeRequestParam = false;
			bool encodeResponseParam = false;

			string[] testParams = new string[0];
			if (!StringTools.jd(state.V))
				testParams = (string[]) StringTools.RY(Http2ConnectionState.T<string>(state.V, 517, 'Ȣ'), ",");

			// With no options, both request and response lines are recorded; an option that is not
			// recognised throws.
			if (testParams.Length == 0) {
				requestLinesParam = true;
				responseLinesParam = true;
			}

			foreach (string ts in testParams) {
				if (StringEqualsProxy.Q<string, string>(ts,"statuscode",33,27)) {
					statusCodeParam = true;
				}	else if (StringEqualsProxy.Q<string, string>(ts,"responseheaders",935,925)) {
					responseHeadersParam = true;
				} else if (StringEqualsProxy.Q<string, string>(ts,"responselines",829,775)) {
					responseLinesParam = true;
				} else if (StringEqualsProxy.Q<string, string>(ts,"requestlines",120,66)) {
					requestLinesParam = true;
				} else if (StringEqualsProxy.Q<string, string>(ts,"validateurl",622,596)) {
					validateUrlParam = true;
				} else if (StringEqualsProxy.Q<string, string>(ts,"validatehttpmethod",457,499)) {
					validateMethodParam = true;
				} else if (StringEqualsProxy.Q<string, string>(ts,"ignoreorder",873,851)) {
					ignoreOrderParam = true;
				} else if (StringEqualsProxy.Q<string, string>(ts,"caseinsensitive",871,861)) {
					caseInsensitiveParam = true;
				} else if (StringEqualsProxy.Q<string, string>(ts,"encoderequest",369,331)) {
					encodeRequestParam = true;
				} else if (StringEqualsProxy.Q<string, string>(ts,"encoderesponse",0,58)) {
					encodeResponseParam = true;
				} else if (!StringTools.jd(ts)) {
					throw new Asn1Codec.LocalizedException("Unknown GenerateHTTPTestFileParam: " + ts);
				}
			}

			EF metaText = new EF();
			EF bodyText = new EF();

			// lineIndex now equals the new meta line's number: 1 for a new file, or the existing
			// count plus 3.
			if (fileExists) {
				lineIndex += 2;
			}

			if (validateMethodParam) {
				if (metaText.x > 0)
					metaText.l(" | ");
				metaText.l("ValidateHTTPMethod=").l(ResultColumn.F<string>(method, 600, 'ɥ'));
			}
			if (requestLinesParam) {
				string httpSentText = null;
				if (encodeRequestParam) {
					// Encode the sent request
					if (state.w != null)
						httpSentText = StringTools.uF(state.w);
					else
						httpSentText = StringTools.uu(postData);
				} else {
					httpSentText = StringTools.Qw(state.w,charset);
					if (StringTools.jd(httpSentText))
						httpSentText = postData;
				}
				// Each block starts two lines after lineIndex and ends lineCount lines later,
				// inclusive. Example: in a new file, a 3-line request gives RequestLines=3,5 and
				// leaves lineIndex at 5; a following 4-line header block gives
				// ResponseHeaders=7,10.
				if (aR.h<string>(SE.V<string>(StringTools.FI(httpSentText,""),256,304), '˦', 'ʃ') > 0 && !hideRequest) {
					lineIndex += 2;
					if (metaText.x > 0)
						metaText.l(" | ");
					int lineCount = StringTools.v(StringTools.FI(httpSentText,""),false,lineBreak,false).Length - 1;
					metaText.l("RequestLines=").l((object) lineIndex).l(",").l((object)(lineIndex + lineCount));
					bodyText.l(lineBreak + lineBreak).l(StringTools.FI(httpSentText,""));
					lineIndex += lineCount;
					string valType = "TEXT";
					// The validation type follows the first character as matched by Fwa.K: "<"
					// gives XML, "{" gives JSON, anything else gives TEXT.
					if (Fwa.K<string, string>(SE.V<string>(StringTools.FI(httpSentText,""),680,664), "<", '\u0096', 213)) {
						valType = "XML";
					} else if (Fwa.K<string, string>(SE.V<string>(StringTools.FI(httpSentText,""),526,574), "{", 'ʏ', 716)) {
						valType = "JSON";
					}
					if (metaText.x > 0)
						metaText.l(" | ");
					metaText.l("ValidateRequest=").l(valType);
					if (encodeRequestParam) {
						metaText.l(" | ");
						metaText.l("EncodeRequest");
					}
				} else {
					if (metaText.x > 0)
						metaText.l(" | ");
					// -1,-1 marks a recorded entry with no request text, or with hideRequest on.
					metaText.l("RequestLines=-1,-1");
				}
			}

			// Capture HTTP Status
			if (statusCodeParam) {
				// The status code is the second space-separated piece of the status line from
				// wt.jH().
				string[] statusParts = (string[]) StringTools.lZ(wt.jH(), true, " ");
				if (statusParts.Length >= 2) {
					if (metaText.x > 0)
						metaText.l(" | ");
					metaText.l("StatusCode=").l(statusParts[1]);
				}
			}

			if (responseHeadersParam && hideResponse != true) {
				lineIndex += 2;
				if (metaText.x > 0)
					metaText.l(" | ");
				string rawHeaders = SE.V<string>(wt.Lq(),630,582);
				int lineCount = StringTools.RY(rawHeaders, lineBreak).Length - 1;
				metaText.l("ResponseHeaders=").l((object) lineIndex).l(",").l((object)(lineIndex + lineCount));
				bodyText.l(lineBreak + lineBreak).l(rawHeaders);
				lineIndex += lineCount;
			}

			// Append Result
			if (responseLinesParam && hideResponse != true) {
				lineIndex += 2;
				if (metaText.x > 0)
					metaText.l(" | ");
				string httpText = "";
				if (encodeResponseParam) {
					httpText = StringTools.uF(wt.jZ());
				} else {
					httpText = StringTools.up(wt.jZ());
				}
				int lineCount = StringTools.RY(httpText, lineBreak).Length - 1;
				metaText.l("ResponseLines=").l((object) lineIndex).l(",").l((object)(lineIndex + lineCount));
				if (encodeResponseParam) {
					metaText.l(" | ");
					metaText.l("EncodeResponse");
				}
				bodyText.l(lineBreak + lineBreak).l(httpText);
				lineIndex += lineCount;
			}

			if (ignoreOrderParam) {
				if (metaText.x > 0)
					metaText.l(" | ");
				metaText.l("IgnoreOrder");
			}

			if (caseInsensitiveParam) {
				if (metaText.x > 0)
					metaText.l(" | ");
				metaText.l("CaseInsensitive");
			}

			if (validateUrlParam) {
				if (metaText.x > 0)
					metaText.l(" | ");
				// A "|" in the URL is written as %7C so it cannot split the meta line; playback
				// turns %7C back into "|".
				metaText.l("ValidateURL=").l(StringTools.Kx(wt.Lx(),"|","%7C"));
			}

			if (fileExists)
				fileText.l(lineBreak + lineBreak);
			fileText.l(metaText.ToString()).l(bodyText.ToString());

			StringTools.KX(recordFile);
			StringTools.g(fileText.ToString(),recordFile);
		}

		/// <summary>
		/// Replays the entry selected by testEntryIndex instead of sending. It checks the submitted
		/// URL, method and body against the entry, loads the recorded headers and body as the
		/// response, feeds an attached listener, and applies the recorded status. Any exception
		/// resets the index and is rethrown as ua "Validate HTTP Request".
		/// </summary>
		private void PlaybackTestFile(string method) {
			string testText = StringTools.C(testFile);
			string lineBreak = "\r\n";
			if (MelmeTro.OdataOps.DeleteTable.t<string, string>(testText,"\r\n",80,26) <= -1) {
				if (MelmeTro.OdataOps.DeleteTable.t<string, string>(testText,"\n",358,300) > -1) {
					lineBreak = "\n";
				} else {
					lineBreak = "";
				}
			}
			string validateType = "xml";
			int headersStart = -1;
			int headersEnd = -1;
			int requestStart = -1;
			int requestEnd = -1;
			int responseStart = -1;
			int responseEnd = -1;
			string expectedStatus = "";
			string expectedUrl = "";
			string expectedMethod = "";
			bool caseSensitive = true;
			bool ignoreOrder = false;
			bool encodeRequest = false;
			bool encodeResponse = false;
			string[] testLines = (string[]) StringTools.v(testText,false,lineBreak,false);
			try {
				if (aR.h<string>(lineBreak, 'ʿ', '˚') > 0) {
					int lineNo = 0;
					int pairedEntries = 0;
					string[] entries = null;
					while (true) {
						if (!(lineNo < testLines.Length)) {
							throw new Asn1Codec.LocalizedException("The working line: " + lineNo + " is greater than file lines.");
						}
						entries = (string[]) StringTools.RY(testLines[lineNo],"|");
						for (int j = 0; j < entries.Length; j++) {
							entries[j] = StringTools.Kx(entries[j],"%7C","|");
						}
						// Walks the NextData chain testEntryIndex times; each NextData value is a
						// 1-based line number, so 1 is subtracted. Example: index 2 follows two
						// links. On reaching the entry, a meta line that carries nextdata=
						// advances the index; one that does not resets it to 0, so a single-entry
						// file replays the same entry every time.
						if (testEntryIndex > 0 && pairedEntries != testEntryIndex && FRH.f<string, string>(Http2ConnectionState.T<string>(testLines[lineNo], 306, 'ĕ'), "nextdata=", 805, 'ͺ')) {
							foreach (string entry in entries) {
								if (Fwa.K<string, string>(Http2ConnectionState.T<string>(entry, 27, '<'), "nextdata=", 'ɢ', 545)) {
									lineNo = StringTools.Kn(Ek.n(entry,9)) - 1;
									pairedEntries++;
									break;
								}
							}
						} else {
							if (pairedEntries == testEntryIndex && FRH.f<string, string>(Http2ConnectionState.T<string>(testLines[lineNo], 230, 'Á'), "nextdata=", 284, 'Ń')) {
								testEntryIndex++;
								break;
							}
							bV();
							break;
						}
					}
					// Each numeric argument to RjB.m equals the length of the option name it
					// follows, for example 13 for "requestlines=" and 19 for
					// "validatehttpmethod=". Line ranges are read only when a comma sits inside
					// the value.
					for (int j = 0; j < entries.Length; j++) {
						entries[j] = SE.V<string>(entries[j],125,77);
						if (Fwa.K<string, string>(Http2ConnectionState.T<string>(entries[j], 619, 'Ɍ'), "requestlines=", '\u008A', 201)) {
							entries[j] = RjB.m<string>(entries[j], 13, 892, 847);
							if (MelmeTro.OdataOps.DeleteTable.t<string, string>(entries[j],",",522,576) > 0 && MelmeTro.OdataOps.DeleteTable.t<string, string>(entries[j],",",886,828) < aR.h<string>(entries[j], 'Ƀ', 'Ȧ')) {
								requestStart = StringTools.Kn(Rpj.t<string>(entries[j], 0, MelmeTro.OdataOps.DeleteTable.t<string, string>(entries[j],",",16,90), 681, 'ʱ'));
								requestEnd = StringTools.Kn(RjB.m<string>(entries[j], MelmeTro.OdataOps.DeleteTable.t<string, string>(entries[j],",",360,290) + 1, 374, 325));
							}
						}
						else if (Fwa.K<string, string>(Http2ConnectionState.T<string>(entries[j], 618, 'ɍ'), "responselines=", 'Ö', 149)) {
							entries[j] = RjB.m<string>(entries[j], 14, 291, 272);
							if (MelmeTro.OdataOps.DeleteTable.t<string, string>(entries[j],",",498,440) > 0 && MelmeTro.OdataOps.DeleteTable.t<string, string>(entries[j],",",740,686) < aR.h<string>(entries[j], 'Ŷ', 'ē')) {
								responseStart = StringTools.Kn(Rpj.t<string>(entries[j], 0, MelmeTro.OdataOps.DeleteTable.t<string, string>(entries[j],",",745,675), 510, 'Ǧ'));
								responseEnd = StringTools.Kn(RjB.m<string>(entries[j], MelmeTro.OdataOps.DeleteTable.t<string, string>(entries[j],",",764,694) + 1, 659, 672));
							}
						}
						else if (Fwa.K<string, string>(Http2ConnectionState.T<string>(entries[j], 245, 'Ò'), "responseheaders=", '̓', 768)) {
							entries[j] = RjB.m<string>(entries[j], 16, 74, 121);
							if (MelmeTro.OdataOps.DeleteTable.t<string, string>(entries[j],",",967,909) > 0 && MelmeTro.OdataOps.DeleteTable.t<string, string>(entries[j],",",602,528) < aR.h<string>(entries[j], 'Ǹ', 'Ɲ')) {
								headersStart = StringTools.Kn(Rpj.t<string>(entries[j], 0, MelmeTro.OdataOps.DeleteTable.t<string, string>(entries[j],",",159,213), 171, '³'));
								headersEnd = StringTools.Kn(RjB.m<string>(entries[j], MelmeTro.OdataOps.DeleteTable.t<string, string>(entries[j],",",9,67) + 1, 811, 792));
							}
						}
						else if (Fwa.K<string, string>(Http2ConnectionState.T<string>(entries[j], 872, '\u034F'), "validaterequest=", 'ͽ', 830)) {
							validateType = RjB.m<string>(entries[j], 16, 504, 459);
						}
						else if (StringEqualsProxy.Q<string, string>(Http2ConnectionState.T<string>(entries[j], 575, 'Ș'), "caseinsensitive", 740, 734)) {
							caseSensitive = false;
						}
						else if (StringEqualsProxy.Q<string, string>(Http2ConnectionState.T<string>(entries[j], 414, 'ƹ'), "ignoreorder", 343, 365)) {
							ignoreOrder = true;
						}
						else if (StringEqualsProxy.Q<string, string>(Http2ConnectionState.T<string>(entries[j], 112, 'W'), "encoderequest", 409, 419)) {
							encodeRequest = true;
						}
						else if (StringEqualsProxy.Q<string, string>(Http2ConnectionState.T<string>(entries[j], 48, '\u0017'), "encoderesponse", 625, 587)) {
							encodeResponse = true;
						}
						else if (Fwa.K<string, string>(Http2ConnectionState.T<string>(entries[j], 946, 'Ε'), "statuscode=", 'ƽ', 510)) {
							expectedStatus = RjB.m<string>(entries[j], 11, 608, 595);
						}
						else if (Fwa.K<string, string>(Http2ConnectionState.T<string>(entries[j], 490, 'Ǎ'), "validateurl=", 'Ô', 151)) {
							expectedUrl = RjB.m<string>(entries[j], 12, 439, 388);
						}
						else if (Fwa.K<string, string>(Http2ConnectionState.T<string>(entries[j], 1016, 'ϟ'), "validatehttpmethod=", 'Ȥ', 615)) {
							expectedMethod = RjB.m<string>(entries[j], 19, 529, 546);
						}
					}
				}

				EF requestBody = new EF();
				EF responseBody = new EF();
				bool validateRequest = false;
				// The base URLs must match after StringTools.jY, and both sides must have the same
				// number of query parameters. Each expected parameter must appear somewhere among
				// the submitted ones, so order does not matter: expected ?a=1&b=2 accepts
				// submitted ?b=2&a=1.
				if (!StringTools.jd(expectedUrl)) {
					T<string> submittedParams = new T<string>();
					T<string> expectedParams = new T<string>();
					string expectedBase = expectedUrl;
					string submittedBase = url;
					if (StringIndexOfProxy.V<string>(expectedUrl, '?', 'Ƙ', 469) > 0 && aR.h<string>(expectedUrl, '^', ';') > StringIndexOfProxy.V<string>(expectedUrl, '?', 'ȋ', 582)) {
						string query = Ek.n(expectedUrl, StringIndexOfProxy.V<string>(expectedUrl, '?', 'ʈ', 709) + 1);
						expectedParams = (T<string>) StringTools.un(StringTools.RY(query,"&"));
						for (int j = 0; j < expectedParams.x(); j++) {
							expectedParams.q(StringTools.jY((string) MM.E<System.Collections.ArrayList>(expectedParams, j, 891, 885)), j);
						}
						expectedBase = Ek.M(expectedUrl, 0, StringIndexOfProxy.V<string>(expectedUrl, '?', '͋', 774));
					}
					if (StringIndexOfProxy.V<string>(submittedBase, '?', '~', 51) > 0 && aR.h<string>(submittedBase, 'Ί', 'ϯ') > StringIndexOfProxy.V<string>(submittedBase, '?', '0', 125)) {
						string query = Ek.n(submittedBase, StringIndexOfProxy.V<string>(submittedBase, '?', 'ƞ', 467) + 1);
						submittedParams = (T<string>) StringTools.un(StringTools.RY(query,"&"));
						for (int j = 0; j < submittedParams.x(); j++) {
							submittedParams.q(StringTools.jY((string) MM.E<System.Collections.ArrayList>(submittedParams, j, 337, 351)), j);
						}
						submittedBase = Ek.M(submittedBase, 0, StringIndexOfProxy.V<string>(submittedBase, '?', 'Χ', 1002));
					}
					if (!StringEqualsProxy.Q<string, string>(StringTools.jY(submittedBase), StringTools.jY(expectedBase), 621, 599)) {
						throw new Asn1Codec.LocalizedException("The submitted url does not match the expected url.\r\nSubmitted " + url + ".\r\nExpected " + expectedUrl + ".");
					} else if (submittedParams.x() != expectedParams.x()) {
						throw new Asn1Codec.LocalizedException("The number of submitted parameters does not match the expected parameters.\r\nSubmitted " + url + ".\r\nExpected " + expectedUrl + ".");
					} else {
						EF missingParams = new EF();
						for (int j = 0; j < expectedParams.x(); j++) {
							if (!RXu.K<System.Collections.ArrayList, object>(submittedParams, expectedParams.x(j), '̎', 824)) {
								missingParams.l((missingParams.x > 0 ? "&" : "") + expectedParams.x(j));
							}
						}
						if (missingParams.x > 0) {
							throw new Asn1Codec.LocalizedException("The submitted parameters do not match the expected parameters.\r\nMissing parameters include " + (string) nXk.Y<object>(missingParams, 838, '̋') + ".");
						}
					}
				}
				if (!StringTools.jd(expectedMethod)) {
					if (!Ek.p(expectedMethod,method))
						throw new Asn1Codec.LocalizedException("The submitted method does not match the expected method. Submitted " + method + ". Expected " + expectedMethod + ".");
				}
				if (requestEnd > -1 || requestStart > -1) {
					validateRequest = true;
					// Ranges are 1-based and inclusive and must lie inside the file.
					// RequestLines=3,5 reads array indices 2 to 4, adding CRLF after each line; an
					// out-of-range pair throws.
					if (requestEnd > requestStart - 1 && requestStart - 1 > -1 && requestEnd <= testLines.Length) {
						for (int j = requestStart - 1; j < requestEnd; j++) {
							requestBody.l(testLines[j] + "\r\n");
						}
					} else {
						throw new Asn1Codec.LocalizedException("There is a problem with the test. Please make sure the RequestLines are set properly.");
					}
				}
				if (headersEnd > -1 || headersStart > -1) {
					if (headersEnd > headersStart - 1 && headersStart - 1 > -1 && headersEnd <= testLines.Length) {
						for (int j = headersStart - 1; j < headersEnd; j++) {
							string resHead = testLines[j];
							try {
								string headName = Ek.M(resHead, 0, MelmeTro.OdataOps.DeleteTable.t<string, string>(resHead, ": ", 513, 587));
								string headValue = Ek.n(resHead, MelmeTro.OdataOps.DeleteTable.t<string, string>(resHead, ": ", 7, 77) + 2);
								responseHeaders.R(Http2ConnectionState.T<string>(headName, 697, 'ʞ'), headValue);
								// Recorded headers go both into responseHeaders, for bg and bt,
								// and to the connection through IW.
								state.G.IW(Http2ConnectionState.T<string>(headName, 5, '"'), headValue);
							} catch (System.Exception) {
								throw new Asn1Codec.LocalizedException("There is a problem with the test. Please make sure the ResponseHeaders are specified properly.");
							}
						}
					} else {
						throw new Asn1Codec.LocalizedException("There is a problem with the test. Please make sure the ResponseHeaders are set properly.");
					}
				}
				if (responseEnd > -1 || responseStart > -1) {
					if (responseEnd > responseStart - 1 && responseStart - 1 > -1 && responseEnd <= testLines.Length) {
						for (int j = responseStart - 1; j < responseEnd; j++) {
							responseBody.l(testLines[j] + "\r\n");
						}
					} else {
						throw new Asn1Codec.LocalizedException("There is a problem with the test. Please make sure the ResponseLines are set properly.");
					}
				}
				string expectedRequest = (string) nXk.Y<object>(requestBody, 335, 'Ă');
				if (validateRequest) {
					// Validation needs a submitted body, either postData or state.w.
					if (StringTools.jd(postData) && state.w == null) {
						throw new Asn1Codec.LocalizedException("Component failed to submit postdata when postdata was expected.");
					}
					// The url type normalizes both sides with StringTools.jY, overwriting
					// postData, and is then compared as text.
					if (StringEqualsProxy.Q<string, string>(Http2ConnectionState.T<string>(validateType, 462, 'ǩ'), "url", 447, 389)) {
						expectedRequest = StringTools.jY(SE.V<string>(expectedRequest, 328, 376));
						postData = StringTools.jY(SE.V<string>(postData, 982, 998));
						validateType = "text";
					}
					// Both documents are loaded with XPath resolution on set turned off and
					// positioned at their root element before the recursive comparison.
					if (StringEqualsProxy.Q<string, string>(Http2ConnectionState.T<string>(validateType, 210, 'õ'), "xml", 587, 625)) {
						FBB submittedXml = new FBB();
						FBB expectedXml = new FBB();
						submittedXml.ya("ResolveXPathOnSet=false");
						expectedXml.ya("ResolveXPathOnSet=false");
						submittedXml.yo(postData);
						expectedXml.yo(expectedRequest);
						submittedXml.yt("/[1]");
						expectedXml.yt("/[1]");
						CompareXml(submittedXml, expectedXml, caseSensitive, ignoreOrder);
					} else if (StringEqualsProxy.Q<string, string>(Http2ConnectionState.T<string>(validateType, 533, 'Ȳ'), "json", 402, 424)) {
						EYd submittedJson = new EYd();
						EYd expectedJson = new EYd();
						submittedJson.w(postData);
						expectedJson.w(expectedRequest);
						submittedJson.xK("/");
						expectedJson.xK("/");
						CompareJson(submittedJson, expectedJson, caseSensitive, ignoreOrder);
					} else if (StringEqualsProxy.Q<string, string>(Http2ConnectionState.T<string>(validateType, 819, '̔'), "ndjson", 307, 265)) {
						string[] submittedLines = (string[]) StringTools.lZ(postData, true, "\n");
						string[] expectedLines = (string[]) StringTools.lZ(expectedRequest, true, "\n");
						if (submittedLines.Length != expectedLines.Length) {
							throw new Asn1Codec.LocalizedException("Unable to validate NDJSON request.  The number of submitted lines does not match the number of lines in the file.");
						}
						for (int j = 0; j < submittedLines.Length; j++) {
							EYd submittedJson = new EYd();
							EYd expectedJson = new EYd();
							submittedJson.w(submittedLines[j]);
							expectedJson.w(expectedLines[j]);
							submittedJson.xK("/");
							expectedJson.xK("/");
							CompareJson(submittedJson, expectedJson, caseSensitive, ignoreOrder);
						}
					} else if (validateType.ToLower().Equals("text")) {
						string httpSentText = null;
						if (encodeRequest) {
							// Encode the sent request
							if (state.w != null)
								httpSentText = StringTools.uF(state.w);
							else
								httpSentText = StringTools.uu(postData.Trim());
						} else {
							httpSentText = StringTools.Qw(state.w,charset);
							if (StringTools.jd(httpSentText))
								httpSentText = postData.Trim();
						}
						if (!expectedRequest.Trim().Equals(httpSentText)) {
							throw new Asn1Codec.LocalizedException("The submitted request text does not match the expected request text.\r\nSubmitted: "+httpSentText+".\r\nExpected: "+expectedRequest.Trim());
						}
					} else {
						throw new Asn1Codec.LocalizedException("Unable to validate a request of type " + validateType + ". Only XML, JSON, NDJSON, and TEXT are currently supported.");
					}
				}
				// The response text is the selected lines with CRLF after each one; encodeResponse
				// picks StringTools.uh over ur to produce the bytes.
				responseText = responseBody.ToString();
				if (encodeResponse) {
					responseBytes = StringTools.uh(responseText);
				} else {
					responseBytes = StringTools.ur(responseText);
				}
				if (state.f != null) {
					int chunkStart = 0;
					int chunkEnd = 0;
					// Sends chunks of up to 1024 bytes. Example: 2500 bytes give chunks of 1024,
					// 1024 and 452, each passed to le, and oc(1) follows. With no bytes, only
					// oc(1) is called.
					while (chunkEnd < responseBytes.Length) {
						chunkStart = chunkEnd;
						chunkEnd += chunkEnd + 1024 < responseBytes.Length ? 1024 : responseBytes.Length - chunkEnd;
						byte[] chunk = new byte[chunkEnd - chunkStart];
						for (int j = 0; j < chunk.Length; j++) {
							chunk[j] = responseBytes[chunkStart + j];
						}
						state.f.le(1, chunkEnd - chunkStart, 10, chunk);
					}
					state.f.oc(1);
				}
				// FK gives 200 when the StatusCode text is not a number. A status not starting
				// with "2" raises a request error with setData false, so the replayed text is used
				// to build the message; the catch below wraps that error as well.
				if (!StringTools.jd(expectedStatus)) {
					statusCode = StringTools.FK(expectedStatus, 200);
					if (!expectedStatus.StartsWith("2")) {
						ThrowRequestError("HTTP protocol error: " + expectedStatus, false);
					}
				}
			} catch (System.Exception e) {
				bV();
				throw new ua("Validate HTTP Request",e.Message);
			}
		}

		/// <summary>
		/// Compares element name and prefix, honouring caseSensitive, then child count, attribute
		/// count and attributes by position. The element value is checked unless the expected value
		/// is "*". Children are then compared by index, with both cursors saved and restored around
		/// each child so they return to this element.
		/// </summary>
		private void CompareXml(FBB actual, FBB expected, bool caseSensitive, bool ignoreOrder) {
			bool namesMatch = caseSensitive ? StringEqualsProxy.Q<string, string>(expected.lAR(), actual.lAR(), 315, 257) : StringEqualsProxy.Q<string, string>(Http2ConnectionState.T<string>(expected.lAR(), 840, 'ͯ'), Http2ConnectionState.T<string>(actual.lAR(), 699, 'ʜ'), 920, 930);
			if (!namesMatch) {
				throw new Asn1Codec.LocalizedException("Element names do not match. Expected "+expected.lAR()+" but found "+actual.lAR()+".");
			}
			bool prefixesMatch = caseSensitive ? StringEqualsProxy.Q<string, string>(expected.lAU(), actual.lAU(), 714, 752) : StringEqualsProxy.Q<string, string>(Http2ConnectionState.T<string>(expected.lAU(), 0, '\''), Http2ConnectionState.T<string>(actual.lAU(), 989, 'Ϻ'), 710, 764);
			if (!prefixesMatch) {
				throw new Asn1Codec.LocalizedException("Prefixes do not match. For element "+expected.lAR()+" expected prefix "+expected.lAU()+" but found "+actual.lAU());
			} else if (expected.lAI() != actual.lAI()) {
				throw new Asn1Codec.LocalizedException("Children count does not match for element "+expected.lAR()+".");
			} else if (expected.lAc() != actual.lAc()) {
				throw new Asn1Codec.LocalizedException("Attribute count does not match for element "+expected.lAR()+".");
			}
			for (int i = 0; i < expected.lAc(); i++) {
				bool attrNamesMatch = caseSensitive ? StringEqualsProxy.Q<string, string>(expected.yy(i), actual.yy(i), 702, 644) : StringEqualsProxy.Q<string, string>(Http2ConnectionState.T<string>(expected.yy(i), 476, 'ǻ'), Http2ConnectionState.T<string>(actual.yy(i), 652, 'ʫ'), 266, 304);
				bool attrPrefixesMatch = caseSensitive ? StringEqualsProxy.Q<string, string>(expected.yF(i), actual.yF(i), 596, 622) : StringEqualsProxy.Q<string, string>(Http2ConnectionState.T<string>(expected.yF(i), 875, '͌'), Http2ConnectionState.T<string>(actual.yF(i), 969, 'Ϯ'), 877, 855);
				if (!attrNamesMatch) {
					throw new Asn1Codec.LocalizedException("Attributes do not match for element "+expected.lAR()+". Expected attribute named "+expected.yy(i)+" but instead found "+actual.yy(i)+".");
				} else if (!attrPrefixesMatch) {
					throw new Asn1Codec.LocalizedException("Attribute prefixes do not match for element "+expected.lAR()+" attribute "+expected.yy(i)+". Expected prefix "+expected.yF(i)+" but instead found "+actual.yF(i)+".");
				} else if (!StringEqualsProxy.Q<string, string>(expected.ys(i), actual.ys(i), 575, 517)) {
					throw new Asn1Codec.LocalizedException("Attribute values do not match for element "+expected.lAR()+" attribute "+expected.yy(i)+". Expected value "+expected.ys(i)+" but instead found "+actual.ys(i)+".");
				}
			}

			if (!StringEqualsProxy.Q<string, string>(expected.lAp(), "*", 661, 687) && !StringEqualsProxy.Q<string, string>(expected.lAp(), actual.lAp(), 559, 533)) {
				throw new Asn1Codec.LocalizedException("Element values do not match. Expected element "+expected.lAR()+" to have value "+expected.lAp()+", but instead found "+actual.lAp()+".");
			}
			for (int ii = 0; ii < expected.lAI(); ii++) {
				string expectedPath = expected.lAt();
				string actualPath = actual.lAt();
				expected.yt(SystemCertificateStore.B(new object[] { expectedPath, "/[", ii+1, "]" }, 'Ɠ', 439));
				// Read while actual still points at the parent, so the search below covers all of
				// the parent's children.
				int innerRepeat = actual.lAI();
				actual.yt(SystemCertificateStore.B(new object[] { actualPath, "/[", ii+1, "]" }, '\u007F', 91));
				// With ignoreOrder, a child whose name differs at the same index is replaced by
				// the first actual child with that name, so repeated names always pair with the
				// first match.
				if (ignoreOrder && !StringTools.Fb(actual.lAR(),expected.lAR())) {
					bool found = false;
					for (int i = 0; i < innerRepeat; i++) {
						actual.yt(actualPath+"/["+(i+1)+"]");
						if (StringTools.Fb(actual.lAR(),expected.lAR())) {
							found = true;
							break;
						}
					}
					if (!found)
						throw new Asn1Codec.LocalizedException("Element name not found in submitted xml. Expected "+expected.lAR()+" but could not find it.");
				}
				CompareXml(actual,expected,caseSensitive,ignoreOrder);
				expected.yt(expectedPath);
				actual.yt(actualPath);
			}
		}
		/// <summary>
		/// Compares name, child count and value, then walks children by index using expected's path
		/// for both documents. With ignoreOrder, a mismatching child is replaced by the first
		/// actual child whose name and value both match; if none does, actual is left at the parent
		/// path and the recursive call compares that against the expected child.
		/// </summary>
		private void CompareJson(EYd actual, EYd expected, bool caseSensitive, bool ignoreOrder) {
			bool namesMatch = caseSensitive ? StringEqualsProxy.Q<string, string>(expected.J(), actual.J(), 786, 808) : StringEqualsProxy.Q<string, string>(Http2ConnectionState.T<string>(expected.J(), 380, 'ś'), Http2ConnectionState.T<string>(actual.J(), 29, ':'), 100, 94);
			if (!namesMatch) {
				throw new Asn1Codec.LocalizedException("Element names do not match. Expected "+expected.J()+" but found "+actual.J()+".");
			} else if (expected.g() != actual.g()) {
				throw new Asn1Codec.LocalizedException("Children count does not match for element "+expected.J()+".");
			} else if (!StringEqualsProxy.Q<string, string>(expected.xS(), actual.xS(), 111, 85)) {
				throw new Asn1Codec.LocalizedException("Element values do not match. Expected element "+expected.J()+" to have value "+expected.xS()+", but instead found "+actual.xS()+".");
			}
			for (int ii = 0; ii < expected.g(); ii++) {
				string path = (string) expected.xf();
				expected.xK(SystemCertificateStore.B(new object[] { path, "/[", ii+1, "]" }, 'Ν', 953));
				actual.xK(SystemCertificateStore.B(new object[] { path, "/[", ii+1, "]" }, 'ɰ', 596));
				if (ignoreOrder && !(Su.vX(actual.J(),expected.J()) && (!StringEqualsProxy.Q<string, string>(actual.J(), "", 548, 542) || !StringEqualsProxy.Q<string, string>(expected.J(), "", 82, 104) || StringTools.Fb(actual.xS(),expected.xS())))) {
					actual.xK(path);
					for (int i = 0; i < actual.g(); i++) {
						actual.xK(SystemCertificateStore.B(new object[] { path, "/[", i+1, "]" }, 'ϳ', 983));
						if (Su.vX(actual.J(),expected.J()) && StringTools.Fb(actual.xS(),expected.xS())) {
							break;
						} else {
							actual.xK(path);
						}
					}
				}
				CompareJson(actual,expected,caseSensitive,ignoreOrder);
				expected.xK(path);
				actual.xK(path);
			}
		}

		/// <summary>
		/// Each field is written as CRLF, a Content-Disposition line, an optional base64 line, a
		/// blank line, the value, CRLF, then the boundary text decoded back from boundaryBytes.
		/// SendRequest puts the leading boundary before this and "--" after it.
		/// </summary>
		private string BuildMultipartFields(nk ht) {
			EF result = new EF();
			a hashKeys = (a) ht.k();
			while (hashKeys.l()) {
				string hashKey = (string) hashKeys.A();
				object hashValue = ht.K(hashKey);
				string hashMessage = "Content-Disposition: form-data; name=\""+hashKey+"\"\r\n"+((hashValue is byte[]) ? "Content-Transfer-Encoding: base64\r\n" : "")+"\r\n";
				if (StringTools.jd(boundary)) {
					CreateBoundary();
				}
				result.l("\r\n");
				result.l(hashMessage);
				result.l((hashValue is byte[]) ? StringTools.uF((byte[]) hashValue) : (string) hashValue);
				result.l("\r\n");
				result.l(StringTools.Qw(boundaryBytes, charset));
			}
			return (string) nXk.Y<object>(result, 94, '\u0013');
		}

		// Connection cleanup
		private static void ReleaseConnection(string conn) {
			if (conn != null && OrdinalKeyList.b<object, System.Collections.Hashtable>(pooledConnections, conn, 251, 'ÿ')) {
				EaS.Wq wq = null;

				lock (pooledConnections) {
					wq = pooledConnections.e(conn);
					pooledConnections.K(conn);
				}

				if (wq != null && wq.f != null) {
					try {
						wq.f.m(false);
						wq.f.Dispose();
						wq.f = null;
					} catch (System.Exception) {}
				}
			}
		}
		/// <summary>
		/// Makes bs() report false, so a later bE disposes the connection instead of keeping it for
		/// the pool.
		/// </summary>
		private void DetachConnection() {
			connectionKey = null;
			pooled = false;
			pooledConnection = null;
		}

		// Internal static methods
		private static string BuildQueryString(nk paramMap) {
			EF paramString = new EF();
			a paramKeys = (a) paramMap.k();
			while (paramKeys.l()) {
				string param = (string) paramKeys.A();
				object value = paramMap.K(param);

				if (paramString.x > 0)
					paramString.l("&");
				paramString.l(param);
				paramString.l("=");
				try {
					paramString.l((value is byte[]) ? StringTools.uF((byte[]) value) : StringTools.jo((string) value));
				} catch (Asn1Codec.LocalizedException) {}
			}

			return (string) nXk.Y<object>(paramString, 816, 'ͽ');
		}
		/// <summary>
		/// Copies min(len, source.Length) bytes into a new array, so it can grow with zero fill or
		/// truncate. Example: 5 bytes resized to 8 keep the 5 bytes and add 3 zeros.
		/// </summary>
		private static byte[] ResizeBytes(byte[] source, int len) {
			byte[] target = new byte[len];
			int _len = len < source.Length ? len : source.Length;
			for (int i = 0; i < _len; i++)
				target[i] = source[i];
			return target;
		}
		/// <summary>
		/// Copies only what fits after start. Example: a 10-byte target, start 8 and a 5-byte
		/// source copy 2 bytes.
		/// </summary>
		private static void CopyBytes(byte[] source, byte[] target, int start) {
			int _len = (target.Length - start);
			_len = (_len < source.Length ? _len : source.Length);
			for (int i = 0; i < _len; i++)
				target[start+i] = source[i];
		}
		/// <summary>
		/// Verbosity 1 or less maps to 0, 2 to 1, 3 to 2, and anything higher to 3.
		/// </summary>
		private static int ToLogLevel(int objLogLvl) {
			if (objLogLvl <= 1) {
				return 0;
			} else if (objLogLvl == 2) {
				return 1;
			} else if (objLogLvl == 3) {
				return 2;
			} else {
				return 3;
			}
		}
		/// <summary>
		/// Maps in the opposite direction: 0 or less gives 1, 1 gives 2, 2 gives 3, higher gives 4.
		/// </summary>
		private static int FromLogLevel(int logInt) {
			if (logInt <= 0) {
				return 1;
			} else if (logInt == 1) {
				return 2;
			} else if (logInt == 2) {
				return 3;
			} else {
				return 4;
			}
		}

		/// <summary>
		/// Callbacks forward to the owner's state.f listener first, when one is set, and then
		/// update the owner; most end with Notify, whose body is empty.
		/// </summary>
		internal sealed class Wn : EYO, IHttpTransferEvents {
			private EpS.y owner = new EpS.y();

			public Wn(EaS ht) {
				owner.T = ht;
			}

			// EYO overrides
			public void Rc(int code, string text) {
				if (owner.T.state.f != null)
					owner.T.state.f.Rc(code, text);
				owner.T.statusCode = code;
				owner.T.state.e = (string) text;
				Notify();
			}
			public void eU(string senderPath, int perc, string message) {
				if (owner.T.state.f != null)
					owner.T.state.f.eU(senderPath,perc,message);
				Notify();
			}
			public void RI(int arg, string msg) {
				if (owner.T.state.f != null)
					owner.T.state.f.RI(arg,msg);
				// Only an unpooled owner is detached here; a pooled owner keeps its pool fields.
				if (!owner.T.bs())
					owner.T.DetachConnection();
			}
			public void oc(int arg) {
				if (owner.T.state.f != null)
					owner.T.state.f.oc(arg);
				Notify();
			}
			public void RR(int code, string text) {
				if (owner.T.state.f != null)
					owner.T.state.f.RR(code, text);
				// Status code and text are updated only when StringTools.y() is false.
				if (!StringTools.y()) {
					owner.T.statusCode = code;
					owner.T.state.e = (string) text;
				}
				Notify();
			}
			public void RY(string dataReceivedPath, string message) {
				if (owner.T.state.f != null)
					owner.T.state.f.RY(dataReceivedPath,message);
				Notify();
			}
      public void Rk(string url, bool[] responses) {
          if (owner.T.state.f != null)
              owner.T.state.f.Rk(url, responses);
          // When bw() holds, responses[0] is set to true and both response maps are passed to
          // FLS.K.
          if (owner.T.bw()) {
              responses[0] = true;
              FLS.K<System.Collections.Hashtable>(owner.T.responseHeaders, 421, 466);
              FLS.K<System.Collections.Hashtable>(owner.T.responseCookies, 434, 453);
          }
          Notify();
      }
			/// <summary>
			/// Builds the cookie entry as the value plus "; expires=", "; domain=", "; path=" and
			/// "; secure" parts when present; value "abc", path "/" and secure give "abc; path=/;
			/// secure". The first cookie under a name is stored as a string, a second turns it into
			/// a p list holding both, and later ones are appended.
			/// </summary>
			public void I(string name, string _value, string expires, string domain, string _path, bool secure) {
				if (owner.T.state.f != null)
					owner.T.state.f.I(name,_value,expires,domain,_path,secure);
				string _entry = _value;
				if (!StringTools.jd(expires))
					_entry = _entry + "; expires=" + expires;
				if (!StringTools.jd(domain))
					_entry = _entry + "; domain=" + domain;
				if (!StringTools.jd(_path))
					_entry = _entry + "; path=" + _path;
				if (secure == true)
					_entry = _entry + "; secure";
        if (OrdinalKeyList.b<object, System.Collections.Hashtable>(owner.T.responseCookies, name, 452, 'ǀ')) {
          if (owner.T.responseCookies.K(name) is p) {
            ListAddProxy.R<object, System.Collections.ArrayList>((p) owner.T.responseCookies.K(name), _entry, 742, 645);
          } else {
              p tempArrList = new p();
              ListAddProxy.R<object, System.Collections.ArrayList>(tempArrList, (string) owner.T.responseCookies.K(name), 1021, 926);
              ListAddProxy.R<object, System.Collections.ArrayList>(tempArrList, _entry, 544, 579);
              owner.T.responseCookies.H(name);
              owner.T.responseCookies.R(name, tempArrList);
          }
        } else
          owner.T.responseCookies.R(name, _entry);
				Notify();
			}
			/// <summary>
			/// These fields feed bn, br and ThrowRequestError's status checks.
			/// </summary>
			public void ep(string vers, int code, string msg) {
				if (owner.T.state.f != null)
					owner.T.state.f.ep(vers,code,msg);
				owner.T.httpVersion = vers;
				owner.T.statusCode = code;
				owner.T.state.e = (string) msg;
				Notify();
			}
			public void oR(int arg) {
				if (owner.T.state.f != null)
					owner.T.state.f.oR(arg);
				Notify();
			}
			public void le(int arg0, long finished, int total, byte[] cResult) {
				if (owner.T.state.f != null)
					owner.T.state.f.le(arg0,finished,total,cResult);
				Notify();
			}
			public void oI(string msg) {
				if (owner.T.state.f != null)
					owner.T.state.f.oI(msg);
				Notify();
			}
			/// <summary>
			/// EaH.O decides retry[0] from sslCert, logFile and the bytes; if it throws, retry[0]
			/// keeps its earlier value. The listener is called afterwards and can still change
			/// retry[0]. The bytes, message and version are stored for bO and bd.
			/// </summary>
			public void F(byte[] result, string vers, string httpMessage, string msg, bool[] retry) {
				try {
					retry[0] = EaH.O(owner.T.sslCert,owner.T.logFile,result,retry[0]);
				} catch (System.Exception) {}
				if (owner.T.state.f != null)
					owner.T.state.f.F(result,vers,httpMessage,msg,retry);
				owner.T.state.J = (byte[]) result;
				owner.T.lastHttpMessage = httpMessage;
				owner.T.lastHttpVersion = vers;
				Notify();
			}

			// IHttpTransferEvents overrides
			private void Notify() {}
			public void eW(int a, string b, string c) {}
		}

		// Pooled connection holder
		internal sealed class Wq {
			public EwC f;
			private Rnd.t idleTimer = new Rnd.t();
			public Wq(EwC wt) {
				// The idle threshold is set to 20 before the first stamp, which Q writes when the
				// holder is created.
				idleTimer.F = 20L;
				f = wt;
				Q();
			}
			/// <summary>
			/// Reports true when the span between FYu.f and the last stamp, converted through Ow.o,
			/// exceeds idleTimer.F; dB releases such holders.
			/// </summary>
			public bool C() {
				System.TimeSpan idle = nQk.R(FYu.f(983, 956), idleTimer.g, 'ć', 295);
				if (Ow.o(ref idle, 826, 893) > idleTimer.F) {
					return true;
				}	else {
					return false;
				}
			}
      /// <summary>
      /// Called on creation and each time the constructor reuses the holder from the pool.
      /// </summary>
      public void Q() {
          idleTimer.g = FYu.f(327, 300);
      }
		}
	}
}
