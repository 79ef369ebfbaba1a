/*
 * Wraps a DefaultHttpSession configured from Binding settings, and can share sessions between
 * instances through a static pool keyed by "connectionId:suffix". The constructor either creates a
 * private session and runs the full Configure, or works under a lock on the pool. There it reuses
 * a pooled session, rebinding its event handler and running the lighter Reconfigure, or it
 * creates, configures and registers a new one. ConnectionEventSink is the session's handler: each
 * callback first goes to the optional ClientHandler, then the sink records status, cookies and the
 * server certificate on the owning instance. Certificate acceptance is decided by
 * CertificateValidator using the sslcert setting.
 */
using System;
using System.Threading;

namespace SqlFunctions
{
	internal class HttpConnection
	{
		private static int requestCount = 0;
		private static string lastSessionTag = "";
		/// <summary>
		/// Shared by every instance. The constructor and the pool-management methods take a Monitor
		/// lock on this table itself around their lookups, inserts and removals.
		/// </summary>
		private static TypedHashtable<string, HttpConnection.PooledConnection> pool = new TypedHashtable<string, HttpConnection.PooledConnection>();

		private static string[] timeoutErrors = new string[] { "System error: Connection timed out" };

		private string url;

		/// <summary>
		/// Receives session callbacks on behalf of one HttpConnection. When the owner has a
		/// handler, that handler sees each event before the owner's own fields are updated.
		/// </summary>
		internal sealed class ConnectionEventSink : ClientHandler, HandlerBase
		{
			private HttpConnection owner;

			public ConnectionEventSink(HttpConnection connection)
			{
				owner = connection;
			}

			public void SetStatus(int code, string message)
			{
				bool noHandler = owner.handler == null;
				if (!noHandler)
				{
					((HandlerBase) owner.handler).SetStatus(code, message);
				}
				owner.statusCode = code;
				owner.statusMessage = message;
				Notify();
			}

			public void SetHeader(string field, int index, string value)
			{
				bool noHandler = owner.handler == null;
				if (!noHandler)
				{
					owner.handler.SetHeader(field, index, value);
				}
				Notify();
			}

			/// <summary>
			/// Clears only this instance's pool fields. The pool entry stays in place, so later
			/// connections with the same key can still pick up the session.
			/// </summary>
			public void OnClosed(int code, string description)
			{
				bool noHandler = owner.handler == null;
				if (!noHandler)
				{
					owner.handler.OnClosed(code, description);
				}
				noHandler = owner.IsPooled();
				if (!noHandler)
				{
					owner.ClearPoolState();
				}
			}

			public void SetTimeout(int seconds)
			{
				bool noHandler = owner.handler == null;
				if (!noHandler)
				{
					owner.handler.SetTimeout(seconds);
				}
				Notify();
			}

			public void SetErrorStatus(int code, string message)
			{
				bool noHandler = owner.handler == null;
				if (!noHandler)
				{
					owner.handler.SetErrorStatus(code, message);
				}
				// The status is copied to the owner only when Utilities.IsDisabled() returns true.
				noHandler = Utilities.IsDisabled();
				if (!noHandler)
				{
					owner.statusCode = code;
					owner.statusMessage = message;
				}
				Notify();
			}

			public void SetRequestHeader(string name, string value)
			{
				bool noHandler = owner.handler == null;
				if (!noHandler)
				{
					owner.handler.SetRequestHeader(name, value);
				}
				Notify();
			}

			/// <summary>
			/// reset is an out-parameter array. Its first element is set to true, and the stored
			/// response headers and cookies are dropped, only when IsConnected() reports true.
			/// </summary>
			public void ClearCache(string target, bool[] reset)
			{
				bool noHandler = owner.handler == null;
				if (!noHandler)
				{
					owner.handler.ClearCache(target, reset);
				}
				noHandler = !owner.IsConnected();
				if (!noHandler)
				{
					reset[0] = true;
					owner.responseHeaders.Clear();
					owner.responseCookies.Clear();
				}
				Notify();
			}

			public void AddCookie(string name, string value, string expires, string domain, string path, bool secure)
			{
				bool skip = owner.handler == null;
				if (!skip)
				{
					((HandlerBase) owner.handler).AddCookie(name, value, expires, domain, path, secure);
				}
				// The stored cookie is its value followed by the attributes in a fixed order. For
				// example, value "a" with expires "X", path "/" and secure gives "a; expires=X;
				// path=/; secure".
				string cookie = value;
				skip = Utilities.IsNullOrEmpty(expires);
				if (!skip)
				{
					cookie = cookie + "; expires=" + expires;
				}
				skip = Utilities.IsNullOrEmpty(domain);
				if (!skip)
				{
					cookie = cookie + "; domain=" + domain;
				}
				skip = Utilities.IsNullOrEmpty(path);
				if (!skip)
				{
					cookie = cookie + "; path=" + path;
				}
				skip = !secure;
				if (!skip)
				{
					cookie += "; secure";
				}
				// The first cookie with a given name is stored as a plain string. A second one
				// turns the entry into an ObjectList holding both, and later ones are appended to
				// that list.
				skip = !owner.responseCookies.ContainsKey((object) name);
				if (!skip)
				{
					skip = !(owner.responseCookies.Get(name) is ObjectList);
					if (!skip)
					{
						((ObjectList) owner.responseCookies.Get(name)).Add((object)cookie);
					}
					else
					{
						ObjectList cookies = new ObjectList();
						cookies.Add((object)(string) owner.responseCookies.Get(name));
						cookies.Add((object)cookie);
						owner.responseCookies.Remove(name);
						owner.responseCookies.Put(name, cookies);
					}
				}
				else
				{
					owner.responseCookies.Put(name, cookie);
				}
				Notify();
			}

			public void SetStatusLine(string version, int code, string message)
			{
				bool noHandler = owner.handler == null;
				if (!noHandler)
				{
					owner.handler.SetStatusLine(version, code, message);
				}
				owner.httpVersion = version;
				owner.statusCode = code;
				owner.statusMessage = message;
				Notify();
			}

			public void SetIntOption(int value)
			{
				bool noHandler = owner.handler == null;
				if (!noHandler)
				{
					((HandlerBase) owner.handler).SetIntOption(value);
				}
				Notify();
			}

			public void SendData(int index, long offset, int length, byte[] data)
			{
				bool noHandler = owner.handler == null;
				if (!noHandler)
				{
					((HandlerBase) owner.handler).SendData(index, offset, length, data);
				}
				Notify();
			}

			public void SetLogMessage(string message)
			{
				bool noHandler = owner.handler == null;
				if (!noHandler)
				{
					owner.handler.SetLogMessage(message);
				}
				Notify();
			}

			/// <summary>
			/// accept is an in/out flag. Its incoming value serves as the validator's default, an
			/// exception in the validator leaves it unchanged, and the handler called afterwards
			/// sees the validator's verdict and can overwrite it.
			/// </summary>
			public void ReceiveResponse(byte[] certificate, string certEncoded, string certSubject, string certIssuer, bool[] accept)
			{
				try
				{
					accept[0] = CertificateValidator.ValidateCertificate(owner.sslCert, owner.logFile, certificate, accept[0]);
				}
				catch (Exception)
				{
				}
				bool noHandler = owner.handler == null;
				if (!noHandler)
				{
					((HandlerBase) owner.handler).ReceiveResponse(certificate, certEncoded, certSubject, certIssuer, accept);
				}
				owner.serverCertificate = certificate;
				owner.serverCertSubject = certSubject;
				owner.serverCertEncoded = certEncoded;
				Notify();
			}

			private void Notify()
			{
			}

			public void HandleEvent(int code, string name, string value)
			{
			}
		}

		/// <summary>
		/// Pairs a pooled session with the time it was last handed out, so idle entries can be
		/// found and evicted.
		/// </summary>
		internal sealed class PooledConnection
		{
			private DateTime lastUsed;
			private long maxIdleMinutes = 20L;
			public DefaultHttpSession Connection;

			public PooledConnection(DefaultHttpSession session)
			{
				Connection = session;
				MarkUsed();
			}

			/// <summary>
			/// An entry counts as expired only after strictly more than 20 minutes idle, measured
			/// with local clock time. Exactly 20 minutes is still fresh.
			/// </summary>
			public bool IsExpired()
			{
				TimeSpan idle = DateTime.Now - lastUsed;
				bool expired;
				bool fresh = !(idle.TotalMinutes > maxIdleMinutes);
				if (!fresh)
				{
					expired = true;
				}
				else
				{
					expired = false;
				}
				return expired;
			}

			public void MarkUsed()
			{
				lastUsed = DateTime.Now;
			}
		}

		public HttpConnection() : this((Binding)null)
		{
		}

		public HttpConnection(Binding settings) : this(settings, (string)null, (string)null)
		{
		}

		private DefaultHttpSession session = null;

		private HttpConnection.ConnectionEventSink eventSink = null;

		private ClientHandler handler = null;

		private string poolKey = null;

		private HttpConnection.PooledConnection pooledConnection = null;

		private string charset = "utf-8";

		private string requestContentType = null;

		private byte[] requestBody = null;

		private string sourceName = "URL";

		private string responseContentType = null;

		private byte[] responseBody = null;

		private bool responseReceived = false;

		private byte[] pendingBytes = new byte[0];

		private byte[] receivedBytes = new byte[0];

		private string redirectLocation = null;

		private byte[] rawResponse = null;

		private ExtraInfoMap headers = new ExtraInfoMap();

		private ExtraInfoMap extraHeaders = new ExtraInfoMap();

		private string queryText = "";

		private string logFile = null;

		private int verbosity = 1;

		private ExpressionList<string> sensitiveParams = null;

		private bool hideRequest = false;

		private bool hideResponse = false;

		private string logConnectionId = null;

		private string sessionTag = null;

		private string extraOption = null;

		private string extraOption2 = null;

		private string sslCert = null;

		private bool isPooled = false;

		private bool isClosed = false;

		private string statusMessage = "";

		private string httpVersion = "1.1";

		private int statusCode = 0;

		private ExtraInfoMap responseCookies = new ExtraInfoMap();

		private ExtraInfoMap responseHeaders = new ExtraInfoMap();

		private byte[] serverCertificate = null;

		private string serverCertSubject = "";

		private string serverCertEncoded = "";

		private TypedList<string> errorMessagePaths = null;

		private TypedList<string> errorCodePaths = null;

		private TypedList<FieldCondition> retryConditions = null;

		private string errorMessageEncoding = null;

		private bool enabled = true;

		private string[] extraValues = new string[0];

		private long contentLength = 0L;

		/// <summary>
		/// A null connectionId is looked up from settings. A null or empty id leaves the key empty,
		/// which makes the connection unpooled.
		/// </summary>
		public HttpConnection(Binding settings, string connectionId, string poolSuffix)
		{
			bool skip = !(connectionId == null);
			if (!skip)
			{
				connectionId = GetConnectionId(settings);
			}
			eventSink = new HttpConnection.ConnectionEventSink(this);
			string key = null;
			skip = Utilities.IsNullOrEmpty(connectionId);
			if (!skip)
			{
				skip = poolSuffix == null;
				string[] parts;
				if (!skip)
				{
					// For example, id "c1" with suffix "x" gives key "c1:x", and with no suffix
					// gives "c1:". ClosePooledConnections relies on the shared "c1:" prefix.
					string keyFormat = "{0}:{1}";
					parts = new string[2];
					parts[0] = connectionId;
					parts[1] = poolSuffix;
					key = Utilities.FormatWith(keyFormat, parts);
				}
				else
				{
					string idFormat = "{0}:";
					parts = new string[1];
					parts[0] = connectionId;
					key = Utilities.FormatWith(idFormat, parts);
				}
			}
			skip = !Utilities.IsNullOrEmpty(key);
			if (!skip)
			{
				isPooled = false;
				poolKey = null;
				// On the unpooled path, a private session gets the full configuration.
				session = new DefaultHttpSession((ClientHandler)eventSink);
				skip = settings == null;
				if (!skip)
				{
					Configure(settings);
				}
			}
			else
			{
				isPooled = true;
				poolKey = key;
				TypedHashtable<string, HttpConnection.PooledConnection> lockObject;
				Monitor.Enter((object)(lockObject = pool));
				try
				{
					// A reused session keeps the defaults, authentication, cookies, proxy and
					// firewall settings from its first Configure. Only the URL, headers, error
					// handling and general settings are reapplied, and from now on the session
					// reports its events to this instance's sink.
					skip = !pool.ContainsKey((object)key);
					if (!skip)
					{
						pooledConnection = pool.Get(key);
						pooledConnection.MarkUsed();
						session = pooledConnection.Connection;
						session.SetHandler(eventSink);
						skip = settings == null;
						if (!skip)
						{
							Reconfigure(settings);
						}
					}
					else
					{
						// The new session is configured before it is published in the pool, with
						// the lock held throughout, so another constructor using the same key
						// waits until the session is ready.
						session = new DefaultHttpSession((ClientHandler)eventSink);
						session.Lookup("KeepAlive=True");
						pooledConnection = new HttpConnection.PooledConnection(session);
						skip = settings == null;
						if (!skip)
						{
							Configure(settings);
						}
						pool.Replace(key, pooledConnection);
					}
				}
				finally
				{
					Monitor.Exit((object)lockObject);
				}
			}
			// Applied on every path, including reused pooled sessions.
			session.Lookup("AllowNTLMFallback=True");
		}

		/// <summary>
		/// Returns true only when the session's GetRetryCount() returns 1.
		/// </summary>
		public bool IsConnected()
		{
			bool connected = session.GetRetryCount() == 1;
			return connected;
		}

		public bool IsPooled()
		{
			bool pooled = isPooled;
			return pooled;
		}

		/// <summary>
		/// Removes every entry whose key starts with "connectionId:", and also every expired entry
		/// under any id. Keys are gathered under the lock; RemovePooledConnection then takes them
		/// one at a time, so no disposal runs while this loop holds the lock.
		/// </summary>
		public static void ClosePooledConnections(string connectionId)
		{
			TypedList<string> staleKeys = new TypedList<string>();
			ListEnumerator keys;
			string prefix, key;
			HttpConnection.PooledConnection entry;
			TypedHashtable<string, HttpConnection.PooledConnection> lockObject;
			Monitor.Enter((object)(lockObject = pool));
			try
			{
				keys = pool.GetKeyList();
				prefix = connectionId + ":";
				while (keys.HasMore())
				{
					key = (string) keys.NextItem();
					entry = pool.Get(key);
					bool keep = !key.StartsWith(prefix) && !entry.IsExpired();
					if (!keep)
					{
						staleKeys.Add((object) key);
					}
				}
			}
			finally
			{
				Monitor.Exit((object)lockObject);
			}
			foreach (string staleKey in staleKeys)
			{
				RemovePooledConnection(staleKey);
			}
		}

		public static void ResetRequestCount()
		{
			requestCount = 0;
		}

		/// <summary>
		/// Returns connectionid only when the boolean setting read first parses as true; a missing
		/// or unparsable value counts as false. Otherwise it returns null, which leaves the
		/// connection unpooled.
		/// </summary>
		protected internal static string GetConnectionId(Binding settings)
		{
			string connectionId = null;
			string result;
			bool skip = settings == null || !Utilities.ParseBool(settings.GetValue(""), false);
			if (!skip)
			{
				connectionId = settings.GetValue("connectionid");
			}
			result = connectionId;
			return result;
		}

		private void ReadUrl(Binding settings)
		{
			this.url = settings.GetValue("url");
			bool valid = this.url == null || this.url.ToLower().StartsWith("http://") || this.url.ToLower().StartsWith("https://");
			if (!valid)
			{
				throw LocalizedErrors.CreateException("HttpException", "The url must begin with http:// or https://", new object[0]);
			}
		}

		private void ConfigureAuth(Binding settings)
		{
			string user = settings.GetValue("user");
			string password = settings.GetValue("password");
			string authScheme = settings.GetValue("");
			string kerberosSpn = settings.GetValue("kerberosspn");
			string kerberosRealm = settings.GetValue("kerberosrealm");
			string kerberosKdc = settings.GetValue("kerberoskdc");
			string kerberosToken = settings.GetValue("kerberostoken");
			// Scheme names match case-insensitively and map to SetRetryCount values: basic 0,
			// digest 1, none 3, ntlm 4, negotiate 5. Any other name sets nothing.
			bool skip = Utilities.IsNullOrEmpty(authScheme);
			if (!skip)
			{
				skip = !StringUtil.EqualsIgnoreCase(authScheme, "basic");
				if (!skip)
				{
					this.session.SetRetryCount(0);
				}
				else
				{
					skip = !StringUtil.EqualsIgnoreCase(authScheme, "digest");
					if (!skip)
					{
						this.session.SetRetryCount(1);
					}
					else
					{
						skip = !StringUtil.EqualsIgnoreCase(authScheme, "none");
						if (!skip)
						{
							this.session.SetRetryCount(3);
						}
						else
						{
							skip = !StringUtil.EqualsIgnoreCase(authScheme, "ntlm");
							if (!skip)
							{
								this.session.SetRetryCount(4);
							}
							else
							{
								skip = !StringUtil.EqualsIgnoreCase(authScheme, "negotiate");
								if (!skip)
								{
									this.session.SetRetryCount(5);
								}
							}
						}
					}
				}
			}
			skip = Utilities.IsNullOrEmpty(kerberosSpn);
			if (!skip)
			{
				this.session.Lookup("KerberosSPN=\"" + kerberosSpn + "\"");
			}
			skip = Utilities.IsNullOrEmpty(kerberosToken);
			if (!skip)
			{
				this.session.Lookup("KerberosToken=\"" + kerberosToken + "\"");
			}
			skip = Utilities.IsNullOrEmpty(user);
			if (!skip)
			{
				this.session.SetVersion(user);
			}
			skip = Utilities.IsNullOrEmpty(password);
			if (!skip)
			{
				this.session.SetCharset(password);
			}
		}

		private void ConfigureInternal(Binding settings)
		{
			// Each internalconfig value is passed to Lookup verbatim, in the order given.
			bool skip = settings.GetValueCount("internalconfig") <= 0;
			if (!skip)
			{
				int count = settings.GetValueCount("internalconfig");
				for (int index = 0; index < count; index++)
				{
					this.session.Lookup(settings.GetValueAt("internalconfig", index));
				}
			}
			string recordFile = settings.GetValue("recordtofile");
			skip = Utilities.IsNullOrEmpty(recordFile);
			if (!skip)
			{
				this.session.Lookup("RecordToFile=\"" + recordFile + "\"");
			}
			// When both are requested, the internal security API wins and the managed one is not
			// applied.
			skip = !Utilities.ParseBool(settings.GetValue("UseInternalSecurityAPI"), false);
			if (!skip)
			{
				this.session.Lookup("UseInternalSecurityAPI=true");
			}
			else
			{
				skip = !Utilities.ParseBool(settings.GetValue("UseManagedSecurityAPI"), false);
				if (!skip)
				{
					this.session.Lookup("UseManagedSecurityAPI=true");
				}
			}
			skip = !Utilities.ParseBool(settings.GetValue("UsePlatformHTTP"), false);
			if (!skip)
			{
				this.session.Lookup("UsePlatformHTTPClient=true");
				this.session.Lookup("KeepAlive=True");
			}
			skip = Utilities.IsNullOrEmpty(settings.GetValue("SSLEnabledProtocols"));
			if (!skip)
			{
				this.session.Lookup("SSLEnabledProtocols=" + settings.GetValue("SSLEnabledProtocols"));
			}
		}

		private void ConfigureErrorHandling(Binding settings)
		{
			bool skip = settings == null;
			if (!skip)
			{
				skip = settings.GetValueCount("errormessagepath") <= 0;
				if (!skip)
				{
					this.errorMessagePaths = new TypedList<string>();
					for (int index = 0; index < settings.GetValueCount("errormessagepath"); index++)
					{
						this.errorMessagePaths.Add((object) settings.GetValueAt("errormessagepath", index));
					}
				}
				skip = settings.GetValueCount("errorcodepath") <= 0;
				if (!skip)
				{
					this.errorCodePaths = new TypedList<string>();
					for (int index = 0; index < settings.GetValueCount("errorcodepath"); index++)
					{
						this.errorCodePaths.Add((object) settings.GetValueAt("errorcodepath", index));
					}
				}
				// Retry conditions are built only when errorretrypath and errorretryvalue are both
				// present with equal counts. Otherwise retryConditions keeps its earlier value.
				skip = settings.GetValueCount("errorretrypath") <= 0 || settings.GetValueCount("errorretryvalue") <= 0 || !(settings.GetValueCount("errorretrypath") == settings.GetValueCount("errorretryvalue"));
				if (!skip)
				{
					string matchMode = "EQUALS";
					// The match mode is CONTAINS only when retrymatch equals it, ignoring case.
					// Anything else, including a missing value, leaves EQUALS.
					skip = Utilities.IsNullOrEmpty(settings.GetValue("retrymatch")) || !Utilities.EqualsIgnoreCase(settings.GetValue("retrymatch"), "CONTAINS");
					if (!skip)
					{
						matchMode = "CONTAINS";
					}
					this.retryConditions = new TypedList<FieldCondition>();
					for (int index = 0; index < settings.GetValueCount("errorretrypath"); index++)
					{
						FieldCondition condition = new FieldCondition("");
						condition.SetFieldValue(settings.GetValueAt("errorretrypath", index));
						condition.SetFieldName(settings.GetValueAt("errorretryvalue", index));
						// errormaxreqretries and errorretrywaittime are optional per index, and
						// unparsable values become -1. For example, with two retry paths and a
						// single errormaxreqretries value, only the first condition gets a start
						// index.
						skip = settings.GetValueCount("errormaxreqretries") <= index;
						if (!skip)
						{
							condition.SetStartIndex(Utilities.ParseInt(settings.GetValueAt("errormaxreqretries", index), -1));
						}
						skip = settings.GetValueCount("errorretrywaittime") <= index;
						if (!skip)
						{
							condition.SetEndIndex(Utilities.ParseInt(settings.GetValueAt("errorretrywaittime", index), -1));
						}
						condition.SetOperator(matchMode);
						this.retryConditions.Add((object) condition);
					}
				}
				skip = Utilities.IsNullOrEmpty(settings.GetValue("errormessageencoding"));
				if (!skip)
				{
					this.errorMessageEncoding = settings.GetValue("errormessageencoding");
				}
			}
		}

		private void ReadHeaders(Binding settings)
		{
			bool skip = settings.GetValueCount("header:name") <= 0;
			if (!skip)
			{
				int nameCount = settings.GetValueCount("header:name");
				int valueCount = settings.GetValueCount("header:value");
				// header:name and header:value pair up by position, so their counts must match or
				// configuration fails.
				bool matched = nameCount == valueCount;
				if (!matched)
				{
					throw new LocalizedFailure("Mismatch between header:name and header:value parameters");
				}
				for (int index = 0; index < nameCount; index++)
				{
					string name = settings.GetValueAt("header:name", index);
					string value = settings.GetValueAt("header:value", index);
					this.headers.Put(name, value);
				}
			}
		}

		private void ConfigureProxy(Binding settings)
		{
			string server = null;
			string auto = "false";
			int port = -1;
			string user = null;
			string password = null;
			string authScheme = null;
			string authToken = null;
			string sslType = "auto";
			string exceptions = null;
			server = settings.GetValue("proxy_server");
			auto = settings.GetValue("proxy_auto");
			// A missing proxy_auto counts as "false", and any given value is lowercased. So "TRUE"
			// counts as true, which skips the explicit proxy settings below and applies the two
			// calls at the end instead.
			bool skip = !Utilities.IsNullOrEmpty(auto);
			if (!skip)
			{
				auto = "false";
			}
			else
			{
				auto = auto.ToLower();
			}
			skip = Utilities.IsNullOrEmpty(server) || auto.Equals("true");
			if (!skip)
			{
				// A missing or unparsable proxy_port becomes 0.
				port = Utilities.ParseInt(settings.GetValue("proxy_port"), 0);
				user = settings.GetValue("proxy_user");
				password = settings.GetValue("proxy_password");
				authToken = settings.GetValue("proxy_authtoken");
				authScheme = settings.GetValue("");
				exceptions = settings.GetValue("proxy_exceptions");
				string configuredSslType = settings.GetValue("proxy_ssltype");
				skip = configuredSslType == null;
				if (!skip)
				{
					sslType = configuredSslType;
				}
			}
			skip = Utilities.IsNullOrEmpty(server) || auto.Equals("true");
			if (!skip)
			{
				this.session.SetProxyAddress(server, port);
				// Proxy scheme names map to SetMaxLength values: basic 0, digest 1, proprietary 2,
				// none 3, ntlm 4, negotiate 5. An unknown name sets nothing.
				skip = Utilities.IsNullOrEmpty(authScheme);
				if (!skip)
				{
					skip = !StringUtil.EqualsIgnoreCase(authScheme, "basic");
					if (!skip)
					{
						this.session.SetMaxLength(0);
					}
					else
					{
						skip = !StringUtil.EqualsIgnoreCase(authScheme, "digest");
						if (!skip)
						{
							this.session.SetMaxLength(1);
						}
						else
						{
							skip = !StringUtil.EqualsIgnoreCase(authScheme, "proprietary");
							if (!skip)
							{
								this.session.SetMaxLength(2);
							}
							else
							{
								skip = !StringUtil.EqualsIgnoreCase(authScheme, "none");
								if (!skip)
								{
									this.session.SetMaxLength(3);
								}
								else
								{
									skip = !StringUtil.EqualsIgnoreCase(authScheme, "ntlm");
									if (!skip)
									{
										this.session.SetMaxLength(4);
									}
									else
									{
										skip = !StringUtil.EqualsIgnoreCase(authScheme, "negotiate");
										if (!skip)
										{
											this.session.SetMaxLength(5);
										}
									}
								}
							}
						}
					}
				}
				skip = Utilities.IsNullOrEmpty(user);
				if (!skip)
				{
					this.session.SetValue(user);
				}
				skip = Utilities.IsNullOrEmpty(password);
				if (!skip)
				{
					this.session.SetName(password);
				}
				skip = Utilities.IsNullOrEmpty(authToken);
				if (!skip)
				{
					this.session.Lookup("ProxyAuthorization=" + authToken);
				}
				// proxy_ssltype defaults to "auto", which gives SetLimit 0; always, never and
				// tunnel give 1, 2 and 3. An unknown value sets nothing.
				skip = !StringUtil.EqualsIgnoreCase(sslType, "auto");
				if (!skip)
				{
					this.session.SetLimit(0);
				}
				else
				{
					skip = !StringUtil.EqualsIgnoreCase(sslType, "always");
					if (!skip)
					{
						this.session.SetLimit(1);
					}
					else
					{
						skip = !StringUtil.EqualsIgnoreCase(sslType, "never");
						if (!skip)
						{
							this.session.SetLimit(2);
						}
						else
						{
							skip = !StringUtil.EqualsIgnoreCase(sslType, "tunnel");
							if (!skip)
							{
								this.session.SetLimit(3);
							}
						}
					}
				}
				skip = Utilities.IsNullOrEmpty(exceptions);
				if (!skip)
				{
					this.session.Lookup("ProxyExceptionsList=" + exceptions);
				}
			}
			skip = !auto.Equals("true");
			if (!skip)
			{
				this.session.Lookup("RaiseProxyReadErrors=false");
				this.session.SetFlag(true);
			}
		}

		private void ConfigureFirewall(Binding settings)
		{
			string server = settings.GetValue("firewall_server");
			// Nothing is written without firewall_server. Otherwise Send() starts the sequence,
			// the server and port follow, credentials come only when a user is given, and the type
			// comes last: none 0, tunnel 1, socks4 2, socks5 3. An empty or unknown type writes
			// nothing.
			bool skip = Utilities.IsNullOrEmpty(server);
			if (!skip)
			{
				int port = Utilities.ParseInt(settings.GetValue("firewall_port"), 0);
				string user = settings.GetValue("firewall_user");
				string password = settings.GetValue("firewall_password");
				string firewallType = Utilities.ValueOrDefault(settings.GetValue("firewall_type"), "");
				this.session.Send();
				this.session.WriteString(server);
				this.session.WriteNumber(port);
				skip = Utilities.IsNullOrEmpty(user);
				if (!skip)
				{
					this.session.WriteText(user);
					this.session.WriteLine(password);
				}
				skip = !StringUtil.EqualsIgnoreCase(firewallType, "none");
				if (!skip)
				{
					this.session.WriteInt(0);
				}
				else
				{
					skip = !StringUtil.EqualsIgnoreCase(firewallType, "tunnel");
					if (!skip)
					{
						this.session.WriteInt(1);
					}
					else
					{
						skip = !StringUtil.EqualsIgnoreCase(firewallType, "socks4");
						if (!skip)
						{
							this.session.WriteInt(2);
						}
						else
						{
							skip = !StringUtil.EqualsIgnoreCase(firewallType, "socks5");
							if (!skip)
							{
								this.session.WriteInt(3);
							}
						}
					}
				}
			}
		}

		private void ApplySettings(Binding settings)
		{
			string configuredCharset = settings.GetValue("charset");
			bool skip = Utilities.IsNullOrEmpty(configuredCharset);
			if (!skip)
			{
				this.charset = configuredCharset;
			}
			// The log file, verbosity, hiding flags and sensitive URL parameters are read only
			// when verbosity is set. Errors while setting the session log level are ignored.
			skip = Utilities.IsNullOrEmpty(settings.GetValue("verbosity"));
			if (!skip)
			{
				this.logFile = settings.GetValue("logfile");
				this.verbosity = Utilities.ParseInt(settings.GetValue("verbosity"), 1);
				this.hideRequest = Utilities.ParseBool(settings.GetValue("hiderequestfromlogfile"), false);
				this.hideResponse = Utilities.ParseBool(settings.GetValue("hideresponsefromlogfile"), false);
				this.logConnectionId = settings.GetValue("connectionid");
				try
				{
					this.session.Lookup("LogLevel=" + HttpConnection.MapLogLevel(this.verbosity));
				}
				catch (Exception)
				{
				}
				string sensitive = settings.GetValue("sensitiveurlparams");
				skip = Utilities.IsNullOrEmpty(sensitive);
				if (!skip)
				{
					this.sensitiveParams = new ExpressionList<string>();
					this.sensitiveParams.AddRange(Utilities.SplitCsv(sensitive, true));
				}
			}
			// From here on sensitiveParams is never null, even without logging settings.
			skip = !(this.sensitiveParams == null);
			if (!skip)
			{
				this.sensitiveParams = new ExpressionList<string>();
			}
			this.sessionTag = settings.GetValue("");
			skip = Utilities.IsNullOrEmpty(this.sessionTag);
			if (!skip)
			{
				// A session tag that differs from the last one seen by any instance resets the
				// shared request counter.
				skip = this.sessionTag.Equals(HttpConnection.lastSessionTag);
				if (!skip)
				{
					HttpConnection.ResetRequestCount();
				}
				HttpConnection.lastSessionTag = this.sessionTag;
			}
			this.extraOption = settings.GetValue("");
			this.extraOption2 = settings.GetValue("");
			this.sslCert = settings.GetValue("sslcert");
			skip = Utilities.IsNullOrEmpty(settings.GetValue("localhost"));
			if (!skip)
			{
				this.session.SetAgent(settings.GetValue("localhost"));
			}
			skip = Utilities.IsNullOrEmpty(settings.GetValue("SSLClientCert"));
			if (!skip)
			{
				// GetKeyStoreType returns -1 for an unrecognized type, which stops configuration.
				// A missing password becomes "" and a missing subject becomes "*".
				int certType = Utilities.GetKeyStoreType(settings.GetValue("SSLClientCertType"));
				string clientCert = settings.GetValue("SSLClientCert");
				string certPassword = Utilities.IsNullOrEmpty(settings.GetValue("SSLClientCertPassword")) ? "" : settings.GetValue("SSLClientCertPassword");
				string certSubject = Utilities.IsNullOrEmpty(settings.GetValue("SSLClientCertSubject")) ? "*" : settings.GetValue("SSLClientCertSubject");
				bool valid = !(certType == -1);
				if (!valid)
				{
					throw new LocalizedFailure("The OAuthJWTCertType value '" + settings.GetValue("SSLClientCertType") + "' is invalid.");
				}
				this.session.Write(certType, clientCert, certPassword, certSubject);
			}
		}

		private void ApplyDefaults(Binding settings)
		{
			// Sets baseline values. Configure runs this first so later steps can override them;
			// for example, the timeout setting replaces the 60 seconds set here.
			this.session.SetContentLength(0L);
			this.session.Lookup("SynchronizeEvents=false");
			this.session.Lookup("OutBufferSize=0x10100");
			this.session.Lookup("InBufferSize=0x10100");
			this.session.Lookup("SSLIncludeCertChain=True");
			bool custom = !Utilities.IsNullOrEmpty(settings.GetValue("useragent"));
			if (!custom)
			{
				this.session.Lookup("UserAgent=EvdeFen Data Provider Engine - www.evdefen.com - Accepts: gzip");
			}
			else
			{
				this.session.Lookup("UserAgent=" + settings.GetValue("useragent"));
			}
			this.session.Lookup("HTTPVersion=1.1");
			this.session.SetKeepAlive(true);
			this.session.SetBufferSize(1);
			this.session.SetTimeoutSeconds(60);
		}

		private void Configure(Binding settings)
		{
			this.ApplyDefaults(settings);
			this.ReadUrl(settings);
			this.ConfigureAuth(settings);
			// Runs as many times as the longer of the cookiename and cookievalue lists. For
			// example, 2 names and 3 values give 3 calls.
			int cookieCount = settings.GetValueCount("cookiename");
			cookieCount = ((cookieCount < settings.GetValueCount("cookievalue")) ? settings.GetValueCount("cookievalue") : cookieCount);
			for (int index = 0; index < cookieCount; index++)
			{
				this.session.AddHeader(settings.GetValueAt("cookiename", index), settings.GetValueAt("cookievalue", index));
			}
			this.ReadHeaders(settings);
			// The timeout defaults to 60 seconds when missing or unparsable.
			this.session.SetTimeoutSeconds(Utilities.ParseInt(settings.GetValue("timeout"), 60));
			this.ConfigureProxy(settings);
			this.ConfigureFirewall(settings);
			this.ConfigureInternal(settings);
			this.ConfigureErrorHandling(settings);
			// ApplySettings runs last, after error handling, so its charset, logging and
			// client-certificate steps see the session in its fully configured state.
			this.ApplySettings(settings);
		}

		/// <summary>
		/// Used for reused pooled sessions. The steps that change defaults, authentication,
		/// cookies, proxy, firewall and internal options are not repeated.
		/// </summary>
		private void Reconfigure(Binding settings)
		{
			this.ReadUrl(settings);
			this.ReadHeaders(settings);
			this.ConfigureErrorHandling(settings);
			this.ApplySettings(settings);
		}

		private static void RemovePooledConnection(string key)
		{
			// The presence check runs before the lock. The entry is then read and removed under
			// the lock, and the session is disposed outside it, with any disposal error ignored.
			bool skip = key == null || !HttpConnection.pool.ContainsKey((object)key);
			if (!skip)
			{
				HttpConnection.PooledConnection entry = null;
				TypedHashtable<string, HttpConnection.PooledConnection> lockObject;
				Monitor.Enter((object)(lockObject = HttpConnection.pool));
				try
				{
					entry = HttpConnection.pool.Get(key);
					HttpConnection.pool.Take(key);
				}
				finally
				{
					Monitor.Exit((object)lockObject);
				}
				skip = entry == null || entry.Connection == null;
				if (!skip)
				{
					try
					{
						entry.Connection.SetFollowRedirects(false);
						entry.Connection.Dispose();
						entry.Connection = null;
					}
					catch (Exception)
					{
					}
				}
			}
		}

		private void ClearPoolState()
		{
			this.poolKey = null;
			this.isPooled = false;
			this.pooledConnection = null;
		}

		/// <summary>
		/// Maps verbosity to a session log level: 1 or less gives 0, 2 gives 1, 3 gives 2, and 4 or
		/// more gives 3.
		/// </summary>
		private static int MapLogLevel(int verbosity)
		{
			int level;
			bool above = verbosity > 1;
			if (!above)
			{
				level = 0;
			}
			else if (verbosity == 2)
			{
				level = 1;
			}
			else if (verbosity == 3)
			{
				level = 2;
			}
			else
			{
				level = 3;
			}
			return level;
		}
	}
}
