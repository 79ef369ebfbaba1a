using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace Asn1Codec
{
	/// <summary>
	/// The HTTP engine the web clients (OAuth, RSS/Atom, WebDAV, OData, multipart, WebSocket) stand
	/// on: builds the request, sends it over the file-transfer connection (TLS for https), reads the
	/// status line, headers and body (sized, chunked or up to the close, gzip/deflate undone),
	/// follows redirects and reports each step to the owner when it is an IIndexedSink.
	/// </summary>
	internal class ClientBase : FileTransferClient
	{
		public const int BusyError = 143;
		public const int HttpProtocolError = 151;
		public const int NoServerError = 152;
		public const int SchemeError = 153;
		private const int MaxRedirects = 20;
		/// <summary>The actions of hU: 1 GET, 2 POST, 3 HEAD, 5 PUT, 6 DELETE; 4 resets the client.</summary>
		private static readonly string[] ActionMethods = { null, "GET", "POST", "HEAD", null, "PUT", "DELETE" };

		private IIndexedSink listener;
		private int currentAction;
		private string url;
		private string user;
		private string password;
		private string authorization;
		private int authScheme;
		private string contentType;
		private byte[] postData;
		private string httpMethod;
		private string otherHeaders;
		private int followRedirects;
		private long transferLimit;
		private bool allowCompression;
		private string statusLine;
		private EntryList responseHeaders;
		private EntryList cookies;
		private byte[] transferredData;
		private MemoryStream received;
		private string accept;
		private string from;
		private string ifModifiedSince;
		private string pragma;
		private string referer;
		private string range;
		private string httpVersion;
		private string transferredHeaders;
		private AuthSettings proxy;
		private bool keepOpen;
		/// <summary>The host connected to instead of the URL's, when set (WebSocketClient.ConnectTo).</summary>
		protected internal string connectHost = "";
		private string userAgent = "";
		private bool keepAlive;
		private string sentHeaders = "";
		/// <summary>The response phase: 3 once the headers of an upgrade (101) are read; later bytes belong to the new protocol.</summary>
		protected internal int vk;
		/// <summary>The scheme names: gnh the default, hY the plain one, hP the one over TLS.</summary>
		protected internal string gnh;
		protected internal string hY;
		protected internal string hP;
		/// <summary>The head and the body of the last request sent.</summary>
		protected internal byte[] gnk = SessionBase.EmptyBytes;
		protected internal byte[] gnl = SessionBase.EmptyBytes;

		public ClientBase(object owner, object listener) : base(owner, listener)
		{
			this.listener = owner as IIndexedSink;
			ClearProperties();
		}

		private void ClearProperties()
		{
			currentAction = 0;
			url = "";
			user = "";
			password = "";
			authorization = "";
			authScheme = 0;
			contentType = "";
			postData = SessionBase.EmptyBytes;
			httpMethod = "";
			otherHeaders = "";
			followRedirects = 0;
			transferLimit = 0L;
			allowCompression = true;
			statusLine = "";
			responseHeaders = new EntryList();
			cookies = new EntryList();
			transferredData = SessionBase.EmptyBytes;
			received = new MemoryStream();
			accept = "";
			from = "";
			ifModifiedSince = "";
			pragma = "";
			referer = "";
			range = "";
			httpVersion = "1.1";
			transferredHeaders = "";
			proxy = new AuthSettings();
			keepOpen = false;
			vk = 0;
			gnh = hY = "HTTP";
			hP = "HTTPS";
		}

		public override void ResetState()
		{
			ResetClient();
		}

		private void ResetClient()
		{
			base.ResetState();
			ClearProperties();
			OnReset();
		}

		/// <summary>A subclass clears its own state with the client's.</summary>
		protected internal virtual void OnReset()
		{
		}

		/// <summary>A subclass adds its own request headers (a WebSocket upgrade, for one).</summary>
		protected internal virtual void WriteHandshake(TextBuilder2 request)
		{
		}

		/// <summary>True keeps the connection open after the response (an upgraded connection).</summary>
		public void h(bool value)
		{
			keepOpen = value;
		}

		/// <summary>The reason of a status line.</summary>
		public string he(string line)
		{
			string[] parts = line.Split(new char[] { ' ' }, 3);
			return parts.Length > 2 ? parts[2] : "";
		}

		public bool oG()
		{
			return IsConnected();
		}

		/// <summary>The response headers, as TextAccumulator name/value pairs.</summary>
		protected internal EntryList gnp
		{
			get { return responseHeaders; }
		}

		/// <summary>The maximum line length (the MaxLineLength setting).</summary>
		public int os()
		{
			return GetSendBufferSize();
		}

		/// <summary>Starts the transfer of the new protocol: line mode on or off, with the maximum line length.</summary>
		public void Y(bool singleLine, long maxLine)
		{
			SetSingleLineMode(singleLine);
			SetSendBufferSize((int)maxLine);
		}

		/// <summary>Accepts data from the connection or stops it.</summary>
		public void cY(bool value)
		{
			SetReadEnabled(value);
		}

		/// <summary>0 follows no redirect, 1 follows all, 2 only those that keep the scheme.</summary>
		public void ic(int value)
		{
			followRedirects = value;
		}

		public string fr()
		{
			return authorization;
		}

		/// <summary>The Authorization header sent as given; empty builds one from the user and password.</summary>
		public void iJ(string value)
		{
			authorization = value ?? "";
		}

		/// <summary>0 basic, 1 digest, 3 none (the auth scheme codes).</summary>
		public void @if(int value)
		{
			authScheme = value;
		}

		public void iV(string value)
		{
			user = value ?? "";
		}

		public void iL(string value)
		{
			password = value ?? "";
		}

		public void hR(string value)
		{
			url = value ?? "";
		}

		public void hd(byte[] data)
		{
			postData = data ?? SessionBase.EmptyBytes;
		}

		public void hs(string value)
		{
			contentType = value ?? "";
		}

		/// <summary>The method sent instead of the action's own; empty keeps the action's.</summary>
		public void @is(string value)
		{
			httpMethod = value ?? "";
		}

		/// <summary>Extra header lines, "Name: value" separated by CRLF.</summary>
		public void iA(string value)
		{
			otherHeaders = value ?? "";
		}

		/// <summary>The most bytes of a body that are kept; 0 (what the components start with) keeps all.</summary>
		public void iT(long value)
		{
			transferLimit = value;
		}

		public void hZ(bool value)
		{
			allowCompression = value;
		}

		public bool fK()
		{
			return allowCompression;
		}

		/// <summary>The Accept header; empty sends */*.</summary>
		public string fE()
		{
			return accept;
		}

		public void @in(string value)
		{
			accept = value ?? "";
		}

		public int fh()
		{
			return authScheme;
		}

		public string fD()
		{
			return contentType;
		}

		/// <summary>The Content-Type of the last response, or "".</summary>
		public string fa()
		{
			return FindHeader("Content-Type") ?? "";
		}

		public int QJ()
		{
			return followRedirects;
		}

		public string fl()
		{
			return from;
		}

		public void iK(string value)
		{
			from = value ?? "";
		}

		public string Qa()
		{
			return httpMethod;
		}

		public string QN()
		{
			return httpVersion;
		}

		/// <summary>The version the request line names: "1.0" or "1.1".</summary>
		public void iR(string value)
		{
			if (value != "1.0" && value != "1.1")
			{
				throw new OpmlException(202, "Invalid HTTP version: " + value + ".");
			}
			httpVersion = value;
		}

		/// <summary>True while no request runs.</summary>
		public bool ff()
		{
			return currentAction == 0;
		}

		public string fY()
		{
			return ifModifiedSince;
		}

		public void iq(string value)
		{
			ifModifiedSince = value ?? "";
		}

		public string QP()
		{
			return otherHeaders;
		}

		public string fc()
		{
			return password;
		}

		public byte[] fi()
		{
			return postData;
		}

		public string fz()
		{
			return pragma;
		}

		public void ig(string value)
		{
			pragma = value ?? "";
		}

		/// <summary>The HTTP proxy the requests go through (a tunnel to its host and port); no host, none.</summary>
		public AuthSettings fW()
		{
			return proxy;
		}

		public void hp(AuthSettings value)
		{
			proxy = value ?? new AuthSettings();
		}

		public void i(string value)
		{
			referer = value ?? "";
		}

		public string GetReferer()
		{
			return referer;
		}

		public string fb()
		{
			return range;
		}

		public void iM(string value)
		{
			range = value ?? "";
		}

		public long Qv()
		{
			return transferLimit;
		}

		/// <summary>The header lines of the last response, status line first.</summary>
		public string QS()
		{
			return transferredHeaders;
		}

		public string fQ()
		{
			return url;
		}

		public string fm()
		{
			return user;
		}

		public string fU()
		{
			return UrlPart().Path;
		}

		public void hO(string value)
		{
			UriBuilder parts = UrlPart();
			parts.Path = value ?? "";
			url = parts.Uri.AbsoluteUri;
		}

		public int fv()
		{
			return UrlPart().Port;
		}

		public void hx(int value)
		{
			UriBuilder parts = UrlPart();
			parts.Port = value;
			url = parts.Uri.AbsoluteUri;
		}

		public string fN()
		{
			return UrlPart().Scheme;
		}

		public void hc(string value)
		{
			UriBuilder parts = UrlPart();
			parts.Scheme = value ?? "";
			url = parts.Uri.AbsoluteUri;
		}

		public string fJ()
		{
			return UrlPart().Host;
		}

		public void hT(string value)
		{
			UriBuilder parts = UrlPart();
			parts.Host = value ?? "";
			url = parts.Uri.AbsoluteUri;
		}

		/// <summary>The parts of the URL; an empty URL is http with no host.</summary>
		private UriBuilder UrlPart()
		{
			return url.Length == 0 ? new UriBuilder("http", "") : new UriBuilder(url);
		}

		/// <summary>The HTTP settings: the user agent, protocol version, authorization and keep-alive; the bytes and headers of the last exchange.</summary>
		protected internal override string ApplyConfigProperty(IConfigReader reader)
		{
			if (reader.r("UserAgent")) { if (reader.i()) return userAgent; userAgent = reader.B() ?? ""; }
			else if (reader.r("HTTPVersion")) { if (reader.i()) return httpVersion; httpVersion = reader.B() ?? "1.1"; }
			else if (reader.r("Authorization")) { if (reader.i()) return authorization; authorization = reader.B() ?? ""; }
			else if (reader.r("KeepAlive")) { if (reader.i()) return keepAlive.ToString(); keepAlive = reader.a(); }
			else if (reader.r("BytesTransferred")) { return transferredData.Length.ToString(); }
			else if (reader.r("SentHeaders")) { return sentHeaders; }
			// NTLM, event threading and log levels have no setting in this engine: accepted, as they change nothing here.
			else if (!(reader.r("AllowNTLMFallback") || reader.r("SynchronizeEvents") || reader.r("LogLevel"))) { return base.ApplyConfigProperty(reader); }
			return "";
		}

		/// <summary>The value of a setting, or "" after setting it ("Name=value").</summary>
		public string w(string setting)
		{
			return QueryProperty(setting);
		}

		/// <summary>The response body goes to this stream (the local stream) as well.</summary>
		public void c(StreamAdapter stream)
		{
			SetLocalStream(stream);
		}

		/// <summary>The request body is read from this stream (the input stream) instead of the post data.</summary>
		public void U(StreamAdapter stream)
		{
			SetInputStream(stream);
		}

		public string Qf()
		{
			return statusLine;
		}

		/// <summary>The status code of a status line ("HTTP/1.1 404 Not Found" gives "404").</summary>
		protected internal static string hK(string statusLine)
		{
			string[] parts = statusLine.Split(' ');
			return parts.Length > 1 ? parts[1] : "";
		}

		/// <summary>The body of the last response.</summary>
		public byte[] Qo()
		{
			return transferredData;
		}

		/// <summary>The response headers, as TextAccumulator name/value pairs.</summary>
		public EntryList Qi()
		{
			return responseHeaders;
		}

		/// <summary>The cookies sent with each request; a response's Set-Cookie adds or replaces one.</summary>
		public EntryList QU()
		{
			return cookies;
		}

		/// <summary>Clears the request headers: authorization, content type, post data, method and extra headers.</summary>
		public void a()
		{
			authorization = "";
			contentType = "";
			postData = SessionBase.EmptyBytes;
			httpMethod = "";
			otherHeaders = "";
		}

		public virtual void Ok(string target)
		{
			hR(target);
			hU(1);
		}

		public virtual void OE(string target)
		{
			hR(target);
			hU(2);
		}

		public virtual void Os(string target)
		{
			hR(target);
			hU(3);
		}

		public virtual void Ot(string target)
		{
			hR(target);
			hU(5);
		}

		public virtual void OH(string target)
		{
			hR(target);
			hU(6);
		}

		/// <summary>A request with the method given; it sends the post data (or upload stream) when there is any.</summary>
		public void U(string method, string target)
		{
			httpMethod = method ?? "";
			hR(target);
			hU(postData.Length > 0 || InputStream != null || InputPath.Length > 0 ? 2 : 1);
		}

		/// <summary>Runs one request with its redirects; any action while another runs is refused.</summary>
		public void hU(int action)
		{
			if (action == 4)
			{
				ResetClient();
				return;
			}
			if (currentAction != 0)
			{
				throw new OpmlException(BusyError, "Busy performing other action.");
			}
			currentAction = action;
			try
			{
				string method = httpMethod.Length > 0 ? httpMethod.ToUpper() : ActionMethods[action];
				bool sendBody = action == 2 || action == 5;
				string target = url;
				for (int redirects = 0; ; redirects++)
				{
					Uri uri = ParseUrl(target);
					Exchange(method, uri, sendBody);
					int code = StatusCode();
					string location = FindHeader("Location");
					if (code < 300 || code > 399 || code == 304 || code == 305 || location == null || followRedirects == 0)
					{
						break;
					}
					Uri next = new Uri(uri, location);
					bool[] accept = new bool[] { followRedirects == 1 || next.Scheme == uri.Scheme };
					ReportFlags(next.AbsoluteUri, accept);
					if (!accept[0] || redirects >= MaxRedirects)
					{
						break;
					}
					// 303, and 301/302 after a POST, go on as a GET without a body.
					if (code == 303 || (sendBody && (code == 301 || code == 302)))
					{
						method = "GET";
						sendBody = false;
					}
					target = next.AbsoluteUri;
				}
				int status = StatusCode();
				if ((status < 200 || status > 299) && vk != 3)
				{
					throw new OpmlException(HttpProtocolError, "HTTP protocol error. " + statusLine.Substring(Math.Min(statusLine.Length, statusLine.IndexOf(' ') + 1)));
				}
			}
			finally
			{
				currentAction = 0;
			}
		}

		private Uri ParseUrl(string target)
		{
			Uri uri;
			if (!Uri.TryCreate(target, UriKind.Absolute, out uri) || uri.Host.Length == 0)
			{
				throw new OpmlException(NoServerError, "No server specified in URL.");
			}
			if (!uri.Scheme.Equals(hY, StringComparison.OrdinalIgnoreCase) && !uri.Scheme.Equals(hP, StringComparison.OrdinalIgnoreCase))
			{
				throw new OpmlException(SchemeError, "Specified URLScheme is invalid.");
			}
			return uri;
		}

		private void Exchange(string method, Uri uri, bool sendBody)
		{
			statusLine = "";
			responseHeaders.Clear();
			transferredData = SessionBase.EmptyBytes;
			received.SetLength(0L);
			vk = 0;
			byte[] body = !sendBody ? SessionBase.EmptyBytes : RequestBody();
			byte[] head = System.Text.Encoding.ASCII.GetBytes(BuildRequest(method, uri, sendBody, body.Length));
			gnk = head;
			gnl = body;
			// Mode 1 starts TLS as soon as the connection is up, 3 runs plain.
			SetConnectionMode(uri.Scheme.Equals(hP, StringComparison.OrdinalIgnoreCase) ? 1 : 3);
			((ScriptSession)this).GetSyncRoot();
			SetFirewallSettings(proxy.GetHostName().Length == 0 ? null : new FirewallSettings(proxy.GetHostName(), proxy.GetPassword3(), proxy.GetPassword(), 1, proxy.GetUserName()));
			ConnectTo(connectHost.Length > 0 ? connectHost : uri.Host, uri.Port);
			try
			{
				SetReadEnabled(true);
				SendRaw(head);
				if (body.Length > 0)
				{
					SendRaw(body);
				}
				ReadResponse(method);
			}
			finally
			{
				if (IsConnected() && !(keepOpen && vk == 3))
				{
					BeginDisconnect();
				}
			}
		}

		private string BuildRequest(string method, Uri uri, bool sendBody, int bodyLength)
		{
			StringBuilder request = new StringBuilder();
			request.Append(method).Append(' ').Append(uri.PathAndQuery).Append(" HTTP/").Append(httpVersion).Append("\r\n");
			request.Append("Host: ").Append(uri.IsDefaultPort ? uri.Host : uri.Host + ":" + uri.Port).Append("\r\n");
			request.Append("Accept: ").Append(accept.Length > 0 ? accept : "*/*").Append("\r\n");
			AppendHeader(request, "From", from);
			AppendHeader(request, "If-Modified-Since", ifModifiedSince);
			AppendHeader(request, "Pragma", pragma);
			AppendHeader(request, "Referer", referer);
			AppendHeader(request, "Range", range);
			AppendHeader(request, "User-Agent", userAgent);
			if (allowCompression)
			{
				request.Append("Accept-Encoding: gzip, deflate\r\n");
			}
			string auth = authorization;
			if (auth.Length == 0 && authScheme == 0 && user.Length > 0)
			{
				auth = "Basic " + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(user + ":" + password));
			}
			if (auth.Length > 0)
			{
				request.Append("Authorization: ").Append(auth).Append("\r\n");
			}
			if (cookies.Count > 0)
			{
				request.Append("Cookie: ");
				for (int i = 0; i < cookies.Count; i++)
				{
					Cookie cookie = (Cookie)cookies[i];
					request.Append(i > 0 ? "; " : "").Append(cookie.GetDivFlag()).Append('=').Append(cookie.GetValue());
				}
				request.Append("\r\n");
			}
			if (sendBody)
			{
				if (contentType.Length > 0)
				{
					request.Append("Content-Type: ").Append(contentType).Append("\r\n");
				}
				request.Append("Content-Length: ").Append(bodyLength).Append("\r\n");
			}
			TextBuilder2 extra = new TextBuilder2();
			WriteHandshake(extra);
			string extraHeaders = extra.ToText();
			request.Append(extraHeaders.StartsWith("Connection:") || extraHeaders.Contains("\nConnection:") ? extraHeaders : "Connection: close\r\n" + extraHeaders);
			foreach (string line in otherHeaders.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries))
			{
				request.Append(line).Append("\r\n");
			}
			return sentHeaders = request.Append("\r\n").ToString();
		}

		private static void AppendHeader(StringBuilder request, string name, string value)
		{
			if (value.Length > 0)
			{
				request.Append(name).Append(": ").Append(value).Append("\r\n");
			}
		}

		/// <summary>The input stream's rest, the attached (input) file, or the post data.</summary>
		private byte[] RequestBody()
		{
			if (InputStream != null)
			{
				MemoryStream all = new MemoryStream();
				((Stream)InputStream).CopyTo(all);
				return all.ToArray();
			}
			if (InputPath.Length > 0)
			{
				if (!File.Exists(InputPath))
				{
					throw new OpmlException(303, "Specified file does not exist.");
				}
				return File.ReadAllBytes(InputPath);
			}
			return postData;
		}

		/// <summary>
		/// Waits for the whole response: headers, then a body of Content-Length bytes, a chunked body
		/// up to its last chunk, or everything up to the close.
		/// </summary>
		private void ReadResponse(string method)
		{
			int headerEnd = -1;
			while (true)
			{
				byte[] data = received.ToArray();
				if (headerEnd < 0 && (headerEnd = FindBytes(data, 0, "\r\n\r\n")) >= 0)
				{
					ParseHead(System.Text.Encoding.ASCII.GetString(data, 0, headerEnd));
					if (StatusCode() == 101 && keepOpen)
					{
						// The connection now speaks the protocol it was upgraded to: the bytes after the headers are its own.
						vk = 3;
						byte[] rest = BufferHelper.F(data, headerEnd + 4, data.Length - headerEnd - 4);
						received.SetLength(0L);
						if (rest.Length > 0)
						{
							RaiseDataReceived(rest, false);
						}
						return;
					}
					if (StatusCode() < 200)
					{
						// An interim response (100 Continue) is dropped; the final one follows.
						received.SetLength(0L);
						received.Write(data, headerEnd + 4, data.Length - headerEnd - 4);
						headerEnd = -1;
						continue;
					}
					OnProgress(1);
				}
				if (headerEnd >= 0 && BodyComplete(method, data, headerEnd + 4))
				{
					break;
				}
				if (!IsConnected())
				{
					if (headerEnd < 0)
					{
						throw PendingError ?? new OpmlException(ProxySocket.ConnectionClosedError, "Connection closed.");
					}
					break;
				}
				WaitUntilDeadline();
			}
			byte[] all = received.ToArray();
			byte[] content = BufferHelper.F(all, headerEnd + 4, all.Length - headerEnd - 4);
			string transfer = FindHeader("Transfer-Encoding");
			if (transfer != null && transfer.ToLower().Contains("chunked"))
			{
				content = Unchunk(content);
			}
			content = Decode(content, FindHeader("Content-Encoding"));
			if (transferLimit > 0L && content.Length > transferLimit)
			{
				content = BufferHelper.F(content, 0, (int)transferLimit);
			}
			transferredData = content;
			// The body goes to the local stream or the local (output) file too, when one is set.
			if (IsMasterThreadEnabled())
			{
				if (LocalStream == null)
				{
					OpenForWriting(0L);
				}
				SendRawBytes(content, SessionBase.EmptyBytes);
				IsSslEnabled();
			}
			ReportTransfer(1, content.Length, 100, content);
			OnFinished(1);
		}

		private static byte[] Decode(byte[] content, string encoding)
		{
			if (encoding == null || content.Length == 0)
			{
				return content;
			}
			encoding = encoding.Trim().ToLower();
			Stream source = new MemoryStream(content);
			if (encoding == "gzip")
			{
				source = new GZipStream(source, CompressionMode.Decompress);
			}
			else if (encoding == "deflate")
			{
				// The zlib header (two bytes) comes before the raw deflate data.
				source = new DeflateStream(new MemoryStream(content, 2, content.Length - 2), CompressionMode.Decompress);
			}
			else
			{
				return content;
			}
			MemoryStream plain = new MemoryStream();
			source.CopyTo(plain);
			return plain.ToArray();
		}

		public override void RaiseDataReceived(byte[] data, bool lineComplete)
		{
			if (currentAction == 0)
			{
				base.RaiseDataReceived(data, lineComplete);
				return;
			}
			received.Write(data, 0, data.Length);
		}

		private void ParseHead(string head)
		{
			string[] lines = head.Split(new string[] { "\r\n" }, StringSplitOptions.None);
			statusLine = lines[0];
			transferredHeaders = head;
			responseHeaders.Clear();
			string[] parts = statusLine.Split(new char[] { ' ' }, 3);
			ReportStatus(parts[0].Replace("HTTP/", ""), StatusCode(), parts.Length > 2 ? parts[2] : "");
			for (int i = 1; i < lines.Length; i++)
			{
				int colon = lines[i].IndexOf(':');
				if (colon <= 0)
				{
					continue;
				}
				string name = lines[i].Substring(0, colon).Trim();
				string value = lines[i].Substring(colon + 1).Trim();
				responseHeaders.Add(new TextAccumulator(name, value));
				ReportPair(name, value);
				if (name.Equals("Set-Cookie", StringComparison.OrdinalIgnoreCase))
				{
					AddCookie(Cookie.Parse(value));
				}
			}
		}

		private void AddCookie(Cookie cookie)
		{
			if (cookie == null)
			{
				return;
			}
			for (int i = 0; i < cookies.Count; i++)
			{
				if (((Cookie)cookies[i]).GetDivFlag() == cookie.GetDivFlag())
				{
					cookies.RemoveAt(i);
					break;
				}
			}
			cookies.Add(cookie);
			ReportRecord(cookie.GetDivFlag(), cookie.GetValue(), cookie.GetExpires(), cookie.GetDomain(), cookie.GetPath(), cookie.IsSecure());
		}

		/// <summary>The status code of the last status line: "HTTP/1.1 304 Not Modified" gives 304.</summary>
		private int StatusCode()
		{
			string[] parts = statusLine.Split(' ');
			int code;
			if (parts.Length < 2 || !int.TryParse(parts[1], out code))
			{
				throw new OpmlException(HttpProtocolError, "Http protocol error. Cannot parse status line \"" + statusLine + "\".");
			}
			return code;
		}

		/// <summary>The value of a response header, or null.</summary>
		private string FindHeader(string name)
		{
			foreach (TextAccumulator header in responseHeaders)
			{
				if (header.GetName().Equals(name, StringComparison.OrdinalIgnoreCase))
				{
					return header.GetValue();
				}
			}
			return null;
		}

		private bool BodyComplete(string method, byte[] data, int bodyStart)
		{
			int code = StatusCode();
			if (method == "HEAD" || code == 204 || code == 304)
			{
				return true;
			}
			string transfer = FindHeader("Transfer-Encoding");
			if (transfer != null && transfer.ToLower().Contains("chunked"))
			{
				return ChunkEnd(data, bodyStart, null) >= 0;
			}
			long size;
			if (long.TryParse(FindHeader("Content-Length"), out size))
			{
				return data.Length - bodyStart >= size;
			}
			// Without a length the body ends when the server closes the connection.
			return false;
		}

		private static byte[] Unchunk(byte[] data)
		{
			MemoryStream body = new MemoryStream();
			ChunkEnd(data, 0, body);
			return body.ToArray();
		}

		/// <summary>Walks the chunks from a position, copying their data to body if given; -1 while the last chunk has not come.</summary>
		private static int ChunkEnd(byte[] data, int position, MemoryStream body)
		{
			while (true)
			{
				int lineEnd = FindBytes(data, position, "\r\n");
				if (lineEnd < 0)
				{
					return -1;
				}
				string line = System.Text.Encoding.ASCII.GetString(data, position, lineEnd - position);
				int semicolon = line.IndexOf(';');
				int size;
				try
				{
					size = Convert.ToInt32((semicolon < 0 ? line : line.Substring(0, semicolon)).Trim(), 16);
				}
				catch (FormatException)
				{
					throw new OpmlException(HttpProtocolError, "Http protocol error. Bad chunk size \"" + line + "\".");
				}
				if (size == 0)
				{
					return lineEnd + 2;
				}
				if (lineEnd + 2 + size + 2 > data.Length)
				{
					return -1;
				}
				if (body != null)
				{
					body.Write(data, lineEnd + 2, size);
				}
				position = lineEnd + 2 + size + 2;
			}
		}

		private static int FindBytes(byte[] data, int start, string text)
		{
			for (int i = start; i + text.Length <= data.Length; i++)
			{
				int k = 0;
				while (k < text.Length && data[i + k] == text[k])
				{
					k++;
				}
				if (k == text.Length)
				{
					return i;
				}
			}
			return -1;
		}

		public override void RaiseConnectionError(int code, string text)
		{
			if (listener != null)
			{
				listener.WriteIndexedTag(code, text);
			}
		}

		public override void RaiseStatus(string message, int code, string text, string extra)
		{
			if (listener != null)
			{
				listener.WriteIndexedNamed(message, code, text);
			}
		}

		public override void RaiseClosed(int code, string text)
		{
			if (listener != null)
			{
				listener.WriteIndexedKey(code, text);
			}
		}

		public override void OnErrorReported(int code, string text)
		{
			if (listener != null)
			{
				listener.WriteIndexedValue(code, text);
			}
		}

		/// <summary>A body starts coming in (direction 1) or going out (0).</summary>
		public override void OnProgress(int direction)
		{
			if (listener != null)
			{
				listener.WriteIndexedNumber(direction);
			}
		}

		public override void OnDataWritten(int direction, long position, byte[] data)
		{
			ReportTransfer(direction, position, -1, data);
		}

		public override void OnFinished(int direction)
		{
			if (listener != null)
			{
				listener.WriteIndexedCount(direction);
			}
		}

		public virtual void ReportTransfer(int direction, long bytes, int percent, byte[] data)
		{
			if (listener != null)
			{
				listener.WriteIndexedBlock(direction, bytes, percent, data);
			}
		}

		/// <summary>A response header.</summary>
		public virtual void ReportPair(string name, string value)
		{
			if (listener != null)
			{
				listener.WriteIndexedPair(name, value);
			}
		}

		/// <summary>A redirect: the listener may set accept[0] to follow it or not.</summary>
		public virtual void ReportFlags(string location, bool[] accept)
		{
			if (listener != null)
			{
				listener.WriteIndexedFlags(location, accept);
			}
		}

		/// <summary>A cookie the server set.</summary>
		public virtual void ReportRecord(string name, string value, string expires, string domain, string path, bool secure)
		{
			if (listener != null)
			{
				listener.WriteIndexedRecord(name, value, expires, domain, path, secure);
			}
		}

		/// <summary>The status line: HTTP version, code and reason.</summary>
		public virtual void ReportStatus(string version, int code, string description)
		{
			if (listener != null)
			{
				listener.WriteIndexedEntry(version, code, description);
			}
		}

		public virtual void ReportTriple(int level, string message, string type)
		{
			if (listener != null)
			{
				listener.WriteIndexedRange(level, message, type);
			}
		}
	}
}
