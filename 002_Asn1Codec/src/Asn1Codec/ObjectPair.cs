using System;
using System.IO;

namespace Asn1Codec
{
	/// <summary>
	/// An HTTP/1.1 client on top of the TCP control: builds the request line and headers, sends
	/// GET or POST with a body, reads the status line, the response headers and the body (plain,
	/// sized or chunked), follows redirects, and reports each step to an IHttpEventSink owner.
	/// </summary>
	internal partial class ObjectPair : TcpProxyControl
	{
		private const int HttpProtocolError = 151;
		private const int NoServerError = 152;
		private const int SchemeError = 153;
		private const int MaxRedirects = 20;

		private IHttpEventSink httpEvents;
		private long transferLimit = -1L;
		private string user = "";
		private string password = "";
		private int authScheme = 0;
		private string httpMethod = null;
		private string otherHeaders = "";
		private int timeoutSeconds = 60;
		private HttpAuthSettings proxy = null;
		private int followRedirects = 0;
		private byte[] postData = EmptyByteArrays.bcg;
		private string contentType = "";
		private string userAgent = "";
		private string statusLine = "";
		private string httpVersion = "";
		private string responseHeaders = "";
		private byte[] transferredData = EmptyByteArrays.bcg;
		private MemoryStream received = new MemoryStream();
		private DigestAuthenticator2 digest = null;

		public ObjectPair(object owner, object syncRoot) : base(owner, syncRoot)
		{
			httpEvents = owner as IHttpEventSink;
		}

		/// <summary>The most bytes of a body that are kept; -1 keeps all.</summary>
		public void iE(long limit)
		{
			transferLimit = limit;
		}

		public void id(string value)
		{
			user = value ?? "";
		}

		public void ig(string value)
		{
			password = value ?? "";
		}

		/// <summary>Auth scheme: 0 basic, 1 digest, 3 none, 4 NTLM (the codes of HttpAuthSettings).</summary>
		public void ik(int scheme)
		{
			authScheme = scheme;
		}

		/// <summary>The method of the next request; null or empty uses the action's own method.</summary>
		public void ic(string method)
		{
			httpMethod = method;
		}

		/// <summary>Extra header lines, "Name: value" separated by CRLF, sent with every request.</summary>
		public void iT(string headers)
		{
			otherHeaders = headers ?? "";
		}

		/// <summary>Seconds a request may take; 0 waits without a limit.</summary>
		public void nn(int seconds)
		{
			timeoutSeconds = seconds;
		}

		public void hO(HttpAuthSettings settings)
		{
			proxy = settings;
		}

		/// <summary>0 follows no redirect, 1 follows all, 2 only those that keep the scheme.</summary>
		public void iw(int value)
		{
			followRedirects = value;
		}

		/// <summary>The TLS versions the secure connection may use (192 TLS 1.0, 768 TLS 1.1, 3072 TLS 1.2).</summary>
		public void nk(int protocols)
		{
			SetSslEnabledProtocols(protocols);
		}

		public void hQ(byte[] data)
		{
			postData = data ?? EmptyByteArrays.bcg;
		}

		public void hc(string value)
		{
			contentType = value ?? "";
		}

		/// <summary>Posts the post data to the URL.</summary>
		public void x(string url)
		{
			Request("POST", url, true);
		}

		/// <summary>Gets the URL.</summary>
		public void U(string url)
		{
			Request("GET", url, false);
		}

		/// <summary>The body of the last response.</summary>
		public byte[] Yp()
		{
			return transferredData;
		}

		/// <summary>The status line of the last response, e.g. "HTTP/1.1 200 OK".</summary>
		public string Yk()
		{
			return statusLine;
		}

		/// <summary>The status code in a status line: "HTTP/1.1 304 Not Modified" gives "304".</summary>
		public string hB(string line)
		{
			string[] parts = (line ?? "").Split(new char[] { ' ' }, 3);
			if (parts.Length < 2 || parts[1].Length == 0)
			{
				throw new MimeCodecException(HttpProtocolError, "Http protocol error. Cannot parse status line \"" + line + "\".");
			}
			return parts[1];
		}

		/// <summary>The reason phrase of a status line: "HTTP/1.1 304 Not Modified" gives "Not Modified".</summary>
		private static string StatusText(string line)
		{
			string[] parts = line.Split(new char[] { ' ' }, 3);
			return parts.Length < 3 ? "" : parts[2].Trim();
		}

		protected internal override string ApplyOption(ConnectionOptions7 option)
		{
			if (option.MatchesName("useragent"))
			{
				if (option.IsBare())
				{
					return userAgent;
				}
				userAgent = option.GetValue();
				return "";
			}
			return base.ApplyOption(option);
		}

		private void Request(string action, string url, bool sendBody)
		{
			string method = (httpMethod != null && httpMethod.Length > 0) ? httpMethod.ToUpper() : action;
			digest = null;
			for (int redirects = 0; ; redirects++)
			{
				Uri uri = ParseUrl(url);
				Exchange(method, uri, sendBody);
				string code = hB(statusLine);
				if (code.Equals("401") && digest == null && AnswerDigest(method, uri, sendBody))
				{
					// The digest challenge is answered once, with the same request.
					Exchange(method, uri, sendBody);
					code = hB(statusLine);
				}
				string location = FindHeader("Location");
				if (!code.StartsWith("3") || code.Equals("304") || code.Equals("305") || location == null || followRedirects == 0)
				{
					break;
				}
				Uri next = new Uri(uri, location);
				if (followRedirects == 2 && next.Scheme != uri.Scheme)
				{
					break;
				}
				bool[] accept = new bool[] { true };
				if (httpEvents != null)
				{
					httpEvents.OnRedirect(next.AbsoluteUri, accept);
				}
				if (!accept[0] || redirects >= MaxRedirects)
				{
					break;
				}
				// 303, and 301/302 after a POST, repeat as a GET without a body.
				if (code.Equals("303") || (sendBody && (code.Equals("301") || code.Equals("302"))))
				{
					method = "GET";
					sendBody = false;
				}
				url = next.AbsoluteUri;
			}
			string status = hB(statusLine);
			if (!status.StartsWith("2"))
			{
				throw new MimeCodecException(HttpProtocolError, "HTTP protocol error. " + status + " " + StatusText(statusLine));
			}
		}

		private Uri ParseUrl(string url)
		{
			Uri uri;
			if (url == null || !Uri.TryCreate(url, UriKind.Absolute, out uri) || uri.Host.Length == 0)
			{
				throw new MimeCodecException(NoServerError, "No server specified in URL.");
			}
			if (uri.Scheme != "http" && uri.Scheme != "https")
			{
				throw new MimeCodecException(SchemeError, "Specified URLScheme (" + uri.Scheme + ") is invalid.");
			}
			return uri;
		}

		/// <summary>
		/// The proxy a request to the URL goes through, or null: the manual host and port, or with
		/// auto-detect the system's proxy unless it bypasses the host.
		/// </summary>
		private string[] FindProxy(Uri uri)
		{
			if (proxy == null)
			{
				return null;
			}
			if (!proxy.GetPreferSsl())
			{
				return proxy.GetHost().Length > 0 ? new string[] { proxy.GetHost(), proxy.GetPort().ToString() } : null;
			}
			if (!HttpAuthSettings.IsProxyEnabled(false) || HttpAuthSettings.IsProxyBypassed(uri.Host, uri.Port, uri.Scheme))
			{
				return null;
			}
			// "host:port", or per scheme "http=host:port;https=host:port".
			string server = null;
			foreach (string entry in HttpAuthSettings.GetProxyServer(false).Split(';'))
			{
				int equals = entry.IndexOf('=');
				if (equals < 0)
				{
					server = server ?? entry.Trim();
				}
				else if (entry.Substring(0, equals).Trim().Equals(uri.Scheme, StringComparison.OrdinalIgnoreCase))
				{
					server = entry.Substring(equals + 1).Trim();
				}
			}
			if (server == null || server.Length == 0)
			{
				return null;
			}
			int colon = server.LastIndexOf(':');
			return colon < 0 ? new string[] { server, "80" } : new string[] { server.Substring(0, colon), server.Substring(colon + 1) };
		}

		private void Exchange(string method, Uri uri, bool sendBody)
		{
			bool secure = uri.Scheme == "https";
			string host = uri.Host;
			int port = uri.Port;
			string target = uri.PathAndQuery;
			string[] through = FindProxy(uri);
			if (through != null)
			{
				if (secure)
				{
					// A secure URL goes through the proxy as a tunnel.
					FirewallSettings2 tunnel = new FirewallSettings2();
					tunnel.SetFirewallType(FirewallTunnel);
					tunnel.SetHost(through[0]);
					tunnel.SetPort(int.Parse(through[1]));
					tunnel.SetUser(proxy.GetUsername());
					tunnel.SetPassword(proxy.GetOperatingSystemMajor());
					SetFirewallSettings(tunnel);
				}
				else
				{
					host = through[0];
					port = int.Parse(through[1]);
					target = uri.AbsoluteUri;
				}
			}
			SetFirewallStartMode(secure ? SslStartImplicit : SslStartNone);

			statusLine = "";
			httpVersion = "";
			responseHeaders = "";
			transferredData = EmptyByteArrays.bcg;
			received.SetLength(0);

			byte[] body = sendBody ? postData : EmptyByteArrays.bcg;
			byte[] head = PemEncodingHelper.EncodeDefault(BuildRequest(method, uri, target, sendBody, body.Length, through != null && !secure));

			SetAttempts(timeoutSeconds);
			UpdateStartTime();
			SetRemoteHost(host);
			SetRemotePort(port);
			if (httpEvents != null)
			{
				httpEvents.OnConnectionStatus("Connecting", 0, host + ":" + port);
			}
			Connect(true);
			// Without a timeout the connect does not block: wait for it to finish.
			while (IsConnecting())
			{
				WaitRemaining();
			}
			if (!IsConnected3())
			{
				throw (bcq != null) ? bcq : new MimeCodecException(ConnectionClosedCode, "Could not establish connection.");
			}
			if (httpEvents != null)
			{
				httpEvents.OnConnected(0, "OK");
			}
			try
			{
				SetReceiveEnabled(true);
				SendBytes(head);
				if (body.Length > 0)
				{
					SendBytes(body);
				}
				ReadResponse(method);
			}
			finally
			{
				if (IsConnected3())
				{
					Disconnect();
				}
				if (httpEvents != null)
				{
					httpEvents.OnDisconnected(0, "OK");
				}
			}
		}

		private string BuildRequest(string method, Uri uri, string target, bool sendBody, int bodyLength, bool viaProxy)
		{
			System.Text.StringBuilder request = new System.Text.StringBuilder();
			request.Append(method).Append(' ').Append(target).Append(" HTTP/1.1\r\n");
			request.Append("Host: ").Append(uri.IsDefaultPort ? uri.Host : uri.Host + ":" + uri.Port).Append("\r\n");
			if (userAgent.Length > 0)
			{
				request.Append("User-Agent: ").Append(userAgent).Append("\r\n");
			}
			request.Append("Accept: */*\r\n");
			string authorization = BuildAuthorization(uri);
			if (authorization.Length > 0)
			{
				request.Append("Authorization: ").Append(authorization).Append("\r\n");
			}
			if (viaProxy && proxy.GetAuthorization() != null && proxy.GetAuthorization().Length > 0)
			{
				request.Append("Proxy-Authorization: ").Append(proxy.GetAuthorization()).Append("\r\n");
			}
			if (sendBody)
			{
				if (contentType.Length > 0)
				{
					request.Append("Content-Type: ").Append(contentType).Append("\r\n");
				}
				request.Append("Content-Length: ").Append(bodyLength).Append("\r\n");
			}
			request.Append("Connection: close\r\n");
			foreach (string line in otherHeaders.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries))
			{
				request.Append(line).Append("\r\n");
			}
			request.Append("\r\n");
			return request.ToString();
		}

		/// <summary>
		/// Basic credentials, or the answer to a digest challenge, from the user and password or
		/// from the URL's user part. Other schemes send nothing.
		/// </summary>
		private string BuildAuthorization(Uri uri)
		{
			string[] credentials = Credentials(uri);
			if (authScheme == HttpAuthSettings.AuthDigest && digest != null)
			{
				return digest.BuildAuthorizationHeader();
			}
			if (authScheme != HttpAuthSettings.AuthBasic || credentials[0].Length == 0)
			{
				return "";
			}
			return "Basic " + Convert.ToBase64String(PemEncodingHelper.EncodeDefault(credentials[0] + ":" + credentials[1]));
		}

		private string[] Credentials(Uri uri)
		{
			if (user.Length == 0 && uri.UserInfo.Length > 0)
			{
				int colon = uri.UserInfo.IndexOf(':');
				return new string[] { Uri.UnescapeDataString(colon < 0 ? uri.UserInfo : uri.UserInfo.Substring(0, colon)), colon < 0 ? "" : Uri.UnescapeDataString(uri.UserInfo.Substring(colon + 1)) };
			}
			return new string[] { user, password };
		}

		/// <summary>Takes the server's digest challenge when the scheme is digest; false when there is none to answer.</summary>
		private bool AnswerDigest(string method, Uri uri, bool sendBody)
		{
			string challenge = FindHeader("WWW-Authenticate");
			string[] credentials = Credentials(uri);
			if (authScheme != HttpAuthSettings.AuthDigest || challenge == null || credentials[0].Length == 0 || !challenge.StartsWith("Digest", StringComparison.OrdinalIgnoreCase))
			{
				return false;
			}
			digest = new DigestAuthenticator2();
			digest.SetCredentials(credentials[0], credentials[1]);
			digest.SetRequestInfo(method, uri.PathAndQuery, sendBody ? postData : null);
			digest.ParseChallenge(challenge.Substring(6).Trim());
			return true;
		}

		/// <summary>
		/// Waits for the connection to bring in the whole response: headers, then a body of
		/// Content-Length bytes, a chunked body up to its last chunk, or everything up to the close.
		/// </summary>
		private void ReadResponse(string method)
		{
			int headerEnd = -1;
			while (true)
			{
				// The state is read before the data, so when it says closed, all the server sent is in the data.
				bool open = IsConnected3();
				byte[] data = received.ToArray();
				if (headerEnd < 0)
				{
					headerEnd = FindHeaderEnd(data);
					if (headerEnd >= 0)
					{
						ParseHead(PemEncodingHelper.DecodeAsciiRange(data, 0, headerEnd));
						if (hB(statusLine).StartsWith("1"))
						{
							// An interim response (100 Continue) is dropped; the final one follows.
							received.SetLength(0);
							received.Write(data, headerEnd + 4, data.Length - headerEnd - 4);
							headerEnd = -1;
							continue;
						}
						if (httpEvents != null)
						{
							httpEvents.OnStartTransfer(1);
						}
					}
				}
				if (headerEnd >= 0 && BodyComplete(method, data, headerEnd + 4))
				{
					break;
				}
				if (!open)
				{
					if (headerEnd < 0)
					{
						throw (bcq != null) ? bcq : new MimeCodecException(ConnectionClosedCode, "Connection closed.");
					}
					break;
				}
				if (timeoutSeconds > 0 && StartTime + (long)timeoutSeconds * MillisecondsPerSecond - Clock.F() <= 0L)
				{
					throw new MimeCodecException(ErrorCode13001, "Timeout: the response did not arrive within " + timeoutSeconds + " seconds.");
				}
				WaitRemaining();
			}
			byte[] all = received.ToArray();
			byte[] body = PemEncodingHelper.CopyRange(all, headerEnd + 4, all.Length - headerEnd - 4);
			if (IsChunked())
			{
				body = Unchunk(body);
			}
			if (transferLimit >= 0L && body.Length > transferLimit)
			{
				body = PemEncodingHelper.CopyRange(body, 0, (int)transferLimit);
			}
			transferredData = body;
			if (httpEvents != null)
			{
				httpEvents.OnTransfer(1, body.Length, 100, body);
				httpEvents.OnEndTransfer(1);
			}
		}

		public override void RaiseDataReceived(byte[] data, bool complete)
		{
			received.Write(data, 0, data.Length);
			base.RaiseDataReceived(data, complete);
		}

		private static int FindHeaderEnd(byte[] data)
		{
			for (int i = 0; i + 3 < data.Length; i++)
			{
				if (data[i] == 13 && data[i + 1] == 10 && data[i + 2] == 13 && data[i + 3] == 10)
				{
					return i;
				}
			}
			return -1;
		}

		private void ParseHead(string head)
		{
			string[] lines = head.Split(new string[] { "\r\n" }, StringSplitOptions.None);
			statusLine = lines[0];
			string code = hB(statusLine);
			httpVersion = statusLine.Substring(0, statusLine.IndexOf(' '));
			int number;
			int.TryParse(code, out number);
			string text = StatusText(statusLine);
			if (httpEvents != null)
			{
				httpEvents.OnStatus(httpVersion.Replace("HTTP/", ""), number, text);
			}
			System.Text.StringBuilder headers = new System.Text.StringBuilder();
			for (int i = 1; i < lines.Length; i++)
			{
				int colon = lines[i].IndexOf(':');
				if (colon <= 0)
				{
					continue;
				}
				string name = lines[i].Substring(0, colon).Trim();
				string value = lines[i].Substring(colon + 1).Trim();
				headers.Append(name).Append(": ").Append(value).Append("\r\n");
				if (httpEvents != null)
				{
					httpEvents.OnHeader(name, value);
				}
				if (name.Equals("Set-Cookie", StringComparison.OrdinalIgnoreCase))
				{
					FireSetCookie(value);
				}
			}
			responseHeaders = headers.ToString();
		}

		private void FireSetCookie(string value)
		{
			string[] parts = value.Split(';');
			int equals = parts[0].IndexOf('=');
			string name = equals < 0 ? parts[0].Trim() : parts[0].Substring(0, equals).Trim();
			string cookie = equals < 0 ? "" : parts[0].Substring(equals + 1).Trim();
			string expires = "", domain = "", path = "";
			bool secure = false;
			for (int i = 1; i < parts.Length; i++)
			{
				string part = parts[i].Trim();
				int eq = part.IndexOf('=');
				string key = (eq < 0 ? part : part.Substring(0, eq)).ToLower();
				string val = eq < 0 ? "" : part.Substring(eq + 1);
				if (key == "expires") expires = val;
				else if (key == "domain") domain = val;
				else if (key == "path") path = val;
				else if (key == "secure") secure = true;
			}
			if (httpEvents != null)
			{
				httpEvents.OnSetCookie(name, cookie, expires, domain, path, secure);
			}
		}

		/// <summary>The value of a response header, or null.</summary>
		private string FindHeader(string name)
		{
			foreach (string line in responseHeaders.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries))
			{
				int colon = line.IndexOf(':');
				if (colon > 0 && line.Substring(0, colon).Equals(name, StringComparison.OrdinalIgnoreCase))
				{
					return line.Substring(colon + 1).Trim();
				}
			}
			return null;
		}

		private bool IsChunked()
		{
			string encoding = FindHeader("Transfer-Encoding");
			return encoding != null && encoding.ToLower().Contains("chunked");
		}

		private bool BodyComplete(string method, byte[] data, int bodyStart)
		{
			string code = hB(statusLine);
			if (method == "HEAD" || code.Equals("204") || code.Equals("304"))
			{
				return true;
			}
			if (IsChunked())
			{
				return ChunkedComplete(data, bodyStart);
			}
			string length = FindHeader("Content-Length");
			long size;
			if (length != null && long.TryParse(length, out size))
			{
				return data.Length - bodyStart >= size;
			}
			// Without a length the body ends when the server closes the connection.
			return false;
		}

		private static bool ChunkedComplete(byte[] data, int position)
		{
			while (true)
			{
				int lineEnd = FindLineEnd(data, position);
				if (lineEnd < 0)
				{
					return false;
				}
				int size = ParseChunkSize(PemEncodingHelper.DecodeAsciiRange(data, position, lineEnd - position));
				if (size == 0)
				{
					return true;
				}
				position = lineEnd + 2 + size + 2;
				if (position > data.Length)
				{
					return false;
				}
			}
		}

		private static byte[] Unchunk(byte[] data)
		{
			MemoryStream body = new MemoryStream();
			int position = 0;
			while (true)
			{
				int lineEnd = FindLineEnd(data, position);
				if (lineEnd < 0)
				{
					break;
				}
				int size = ParseChunkSize(PemEncodingHelper.DecodeAsciiRange(data, position, lineEnd - position));
				if (size == 0 || lineEnd + 2 + size > data.Length)
				{
					break;
				}
				body.Write(data, lineEnd + 2, size);
				position = lineEnd + 2 + size + 2;
			}
			return body.ToArray();
		}

		private static int FindLineEnd(byte[] data, int position)
		{
			for (int i = position; i + 1 < data.Length; i++)
			{
				if (data[i] == 13 && data[i + 1] == 10)
				{
					return i;
				}
			}
			return -1;
		}

		private static int ParseChunkSize(string line)
		{
			int semicolon = line.IndexOf(';');
			string size = (semicolon < 0 ? line : line.Substring(0, semicolon)).Trim();
			try
			{
				return Convert.ToInt32(size, 16);
			}
			catch (FormatException)
			{
				throw new MimeCodecException(HttpProtocolError, "Http protocol error. Bad chunk size \"" + line + "\".");
			}
		}
	}
}
