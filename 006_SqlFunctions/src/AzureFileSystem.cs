using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

namespace SqlFunctions {
internal sealed class AzureFileSystem : FileService {
	/// <summary>
	/// The mode letters drive the flow. 'f' first tries to create the parent container, 'r' returns
	/// the body of a signed GET, and any other mode returns a write stream whose PUT is sent on
	/// dispose.
	/// </summary>
	public Stream OpenAzureStream(string url, string mode, bool flag) {
		this.ValidateMode(mode);
		AzureFileLocation location = this.ParseLocation(url);
		// For example, mode "wf" on a path /box/file.txt first issues a container PUT for /box,
		// then opens the write stream.
		bool createParent = mode.IndexOf('f') >= 0;
		if (createParent) {
			this.CreateParentContainer(location.GetParent());
		}

		// Any mode without 'r', including an empty one, is treated as a write.
		bool reading = mode.IndexOf('r') >= 0;
		Stream stream;
		if (reading) {
			AzureRequest request = new AzureRequest(location);
			stream = request.OpenRead();
		} else {
			stream = new AzureWriteStream(location);
		}

		return stream;
	}

	public Stream CreateAzureStream(string url, string mode, bool flag) {
		// Appending 'w' forces the write branch; a caller mode that already holds 'r' is then
		// rejected by ValidateMode.
		Stream stream = this.OpenAzureStream(url, mode + "w", flag);
		return stream;
	}

	/// <summary>
	/// Streams the source's GET body into a write stream for the target in 4096-byte chunks.
	/// </summary>
	public void MoveAzureFile(string source, string target) {
		AzureFileLocation sourceLocation = this.ParseLocation(source);
		AzureFileLocation targetLocation = this.ParseLocation(target);
		AzureRequest request = new AzureRequest(sourceLocation);
		Stream input = request.OpenRead();
		Stream output;
		try {
			output = new AzureWriteStream(targetLocation);
			// The inner finally disposes the write stream, which is what sends the PUT, so
			// whatever was written is sent even if the copy loop throws partway.
			try {
				byte[] buffer = new byte[4096];
				int read;
				while ((read = input.Read(buffer, 0, buffer.Length)) > 0) {
					output.Write(buffer, 0, read);
				}
			} finally {
				bool opened = output != null;
				if (opened) {
					((IDisposable) output).Dispose();
				}
			}
		} finally {
			bool opened = input != null;
			if (opened) {
				((IDisposable) input).Dispose();
			}
		}
	}

	/// <summary>
	/// Sends a signed DELETE and closes the response; an HTTP error status surfaces as a
	/// NamedException built from the error body.
	/// </summary>
	public void DeleteAzureFile(string url) {
		AzureFileLocation location = this.ParseLocation(url);
		AzureRequest request = new AzureRequest(location);
		request.Delete();
	}

	/// <summary>
	/// A directory maps to a container, created by a PUT with an empty body.
	/// </summary>
	public void CreateAzureDirectory(string url) {
		AzureFileLocation location = this.ParseLocation(url);
		AzureRequest request = new AzureRequest(location);
		request.CreateContainer();
	}

	public string GetAzureFileName(string url) {
		Uri uri = new Uri(url);
		string name = Path.GetFileName(uri.AbsolutePath);
		return name;
	}

	/// <summary>
	/// Issues a HEAD request, then converts the Last-Modified value to local time and passes its
	/// ticks to UnixTime.ToUnixMillis.
	/// </summary>
	public long GetAzureLastModified(string url) {
		AzureFileLocation location = this.ParseLocation(url);
		AzureRequest request = new AzureRequest(location);
		HttpWebResponse response = request.Head();
		long millis;
		DateTime modified = response.LastModified;
		// The response is closed before conversion, since only the header value is needed.
		response.Close();
		modified = modified.ToLocalTime();
		millis = UnixTime.ToUnixMillis(modified.Ticks);
		return millis;
	}

	/// <summary>
	/// Any exception from the create request is swallowed, so opening continues even when the
	/// container could not be created.
	/// </summary>
	private void CreateParentContainer(AzureFileLocation location) {
		try {
			AzureRequest request = new AzureRequest(location);
			request.CreateContainer();
		} catch (Exception) {
		}
	}

	private AzureFileLocation ParseLocation(string url) {
		UriBuilder builder = new UriBuilder(url);
		bool plain = builder.Scheme == "mscs";
		if (plain) {
			builder.Scheme = Uri.UriSchemeHttp;
		} else {
			plain = builder.Scheme == "mscss";
			if (plain) {
				builder.Scheme = Uri.UriSchemeHttps;
			}

		}

		AzureFileLocation location = new AzureFileLocation(builder.ToString());
		return location;
	}

	/// <summary>
	/// Rejects a mode holding both 'r' and 'w', and any mode holding '+'; e.g. "r" and "wf" pass,
	/// while "rw" and "w+" throw a NamedException.
	/// </summary>
	private void ValidateMode(string mode) {
		bool ok = mode.IndexOf('r') < 0 || mode.IndexOf('w') < 0;
		if (!ok) {
			throw new NamedException("mscs:FileService", "Opening a file in Read/Write mode is not supported.");
		}

		ok = mode.IndexOf('+') < 0;
		if (!ok) {
			throw new NamedException("mscs:FileService", "Append mode is not supported at this time.");
		}

	}

	/// <summary>
	/// Holds what is needed to build and sign a request: transport scheme, host, port, path,
	/// account, shared key, and the optional content type and comp query value.
	/// </summary>
	internal sealed class AzureFileLocation {
		private string host;
		private string scheme = Uri.UriSchemeHttp;
		private int port;
		private string account;
		private string sharedKey;
		private string component;
		private string contentType;
		/// <summary>
		/// True when the account came from a .core.windows.net host, in which case the path is not
		/// searched for an account.
		/// </summary>
		private bool accountInHost;
		private string path = "";
		/// <summary>
		/// Order matters here: ParsePath needs host already set because it calls
		/// ParseAccountFromHost. ParseQuery throws when the URL carries no SharedKey.
		/// </summary>
		public AzureFileLocation(string url) {
			Uri uri = new Uri(url);
			host = uri.Host;
			scheme = uri.Scheme;
			this.port = uri.Port;
			this.ParsePath(uri.AbsolutePath);
			this.ParseQuery(uri);
		}

		/// <summary>
		/// GetParent uses this blank form and fills the fields directly, so the SharedKey check in
		/// ParseQuery is not run.
		/// </summary>
		public AzureFileLocation() {
		}

		public string GetAccount() {
			string value = account;
			return value;
		}

		public string GetSharedKey() {
			string value = this.sharedKey;
			return value;
		}

		public string GetPath() {
			string value = path;
			return value;
		}

		public string GetComponent() {
			string value = component;
			return value;
		}

		public string GetContentType() {
			string value = contentType;
			return value;
		}

		/// <summary>
		/// Returns "?comp=&lt;value&gt;" when a component is set and an empty string otherwise; the
		/// same text ends both the request URL and the canonical resource that is signed.
		/// </summary>
		public string BuildQueryString() {
			string query;
			bool hasComponent = !string.IsNullOrEmpty(this.component);
			if (hasComponent) {
				query = "?comp=" + this.GetComponent();
			} else {
				query = "";
			}

			return query;
		}

		/// <summary>
		/// Copies the connection fields and drops the last path segment, without copying
		/// contentType or component. For example, /acct/box/f.txt gives /acct/box, while /f.txt
		/// (slash at index 0) or a path with no slash gives an empty path.
		/// </summary>
		public AzureFileLocation GetParent() {
			AzureFileLocation parent = new AzureFileLocation();
			parent.account = account;
			parent.port = this.port;
			parent.sharedKey = this.sharedKey;
			parent.host = host;
			parent.scheme = scheme;
			int slash = path.LastIndexOf('/');
			bool nested = slash > 0;
			if (nested) {
				parent.path = path.Substring(0, slash);
			} else {
				parent.path = "";
			}

			return parent;
		}

		/// <summary>
		/// The query carries only the comp value, so SharedKey and ContentType from the original
		/// URL are not part of the request URL.
		/// </summary>
		public Uri ToUri() {
			UriBuilder builder = new UriBuilder();
			builder.Scheme = scheme;
			builder.Host = host;
			builder.Port = this.port;
			builder.Path = path;
			builder.Query = this.BuildQueryString();
			Uri uri = builder.Uri;
			return uri;
		}

		/// <summary>
		/// The full path is kept as given, even when its first segment is the account. For a host
		/// outside .core.windows.net, the first segment becomes the account only if another slash
		/// follows it: /acct/box/f gives acct, but /acct alone leaves the account null.
		/// </summary>
		private void ParsePath(string absolutePath) {
			accountInHost = this.ParseAccountFromHost();
			path = absolutePath;
			bool check = !accountInHost;
			if (check) {
				check = absolutePath.StartsWith("/");
				if (check) {
					absolutePath = absolutePath.Substring(1);
				}

				int slash = absolutePath.IndexOf('/');
				check = slash > 0;
				if (check) {
					account = absolutePath.Substring(0, slash);
				}

			}

		}

		/// <summary>
		/// Strips the .core.windows.net suffix (matched ignoring case) and takes the text before
		/// the first dot. For example, acct.blob.core.windows.net leaves acct.blob and gives
		/// account acct. A remainder with no dot, or with a leading dot, returns false.
		/// </summary>
		private bool ParseAccountFromHost() {
			bool azureHost = host.EndsWith(".core.windows.net", StringComparison.CurrentCultureIgnoreCase);
			if (azureHost) {
				string prefix = host.Substring(0, host.Length - ".core.windows.net".Length);
				int dot = prefix.IndexOf('.');
				azureHost = dot > 0;
				if (azureHost) {
					account = prefix.Substring(0, dot);
					return true;
				}

			}

			return false;
		}

		/// <summary>
		/// Reads ContentType and SharedKey from &amp;-separated query attributes through
		/// ConnectionStringEntry and ignores all other attributes.
		/// </summary>
		private void ParseQuery(Uri uri) {
			foreach (ConnectionStringEntry entry in ConnectionStringEntry.ParseAttributes(uri.Query, '&')) {
				bool matches = entry.MatchesName("ContentType");
				if (matches) {
					contentType = entry.GetValue();
				} else {
					matches = entry.MatchesName("SharedKey");
					if (matches) {
						this.sharedKey = entry.GetValue();
					}

				}

			}

			bool hasKey = !string.IsNullOrEmpty(this.sharedKey);
			if (hasKey) {
				// Turns spaces back into '+', restoring characters that query-string handling may
				// have changed, because ComputeSignature base64-decodes this key.
				this.sharedKey = this.sharedKey.Replace(' ', '+');
			} else {
				throw new NamedException("mscs:FileService", "The Azure SharedKey is required on the query string");
			}

		}

		}

	/// <summary>
	/// Wraps one HttpWebRequest for one location. The verb is set by whichever of OpenRead,
	/// OpenWrite, Head, Delete or CreateContainer is called, and an HttpWebRequest sends only once,
	/// so each operation needs a new AzureRequest.
	/// </summary>
	private sealed class AzureRequest {
		private HttpWebRequest request;
		private HttpWebResponse response;
		private AzureFileLocation location;
		public AzureRequest(AzureFileLocation location) {
			this.location = location;
			this.CreateRequest();
		}

		private void CreateRequest() {
			request = (HttpWebRequest) WebRequest.Create(location.ToUri());
			// Timeout is in milliseconds, so this allows 500 seconds.
			request.Timeout = 500000;
		}

		/// <summary>
		/// The caller owns the returned stream and must dispose it to release the response.
		/// </summary>
		public Stream OpenRead() {
			request.Method = "GET";
			this.Execute();
			Stream stream = this.response.GetResponseStream();
			return stream;
		}

		/// <summary>
		/// Sets PUT and the content type, then opens the body stream without signing or sending;
		/// Execute must run after the body is written, as AzureWriteStream does on dispose.
		/// </summary>
		public Stream OpenWrite() {
			request.Method = "PUT";
			bool hasType = !string.IsNullOrEmpty(this.location.GetContentType());
			if (hasType) {
				request.ContentType = this.location.GetContentType();
			}

			Stream stream = request.GetRequestStream();
			return stream;
		}

		/// <summary>
		/// The caller owns the returned response and must close it.
		/// </summary>
		public HttpWebResponse Head() {
			request.Method = "HEAD";
			this.Execute();
			HttpWebResponse result = this.response;
			return result;
		}

		public void Delete() {
			request.Method = "DELETE";
			this.Execute();
			this.CloseResponse();
		}

		/// <summary>
		/// ContentLength is set to 0 because no request body is written for a container PUT.
		/// </summary>
		public void CreateContainer() {
			request.Method = "PUT";
			request.Headers["x-ms-prop-publicaccess"] = "true";
			request.ContentLength = 0L;
			this.Execute();
			this.CloseResponse();
		}

		public void CloseResponse() {
			if (this.response != null) {
				this.response.Close();
			}
		}

		/// <summary>
		/// Stamps x-ms-date with the current UTC time in RFC1123 form before signing, since that
		/// header is part of the canonical headers. A WebException carrying an HTTP response
		/// becomes a NamedException parsed from the error body; one without a response, such as a
		/// connection failure, is rethrown unchanged.
		/// </summary>
		public void Execute() {
			request.Headers["x-ms-date"] = DateTime.UtcNow.ToString("R");
			this.Sign();
			try {
				this.response = (HttpWebResponse) request.GetResponse();
			} catch (WebException ex) {
				bool hasResponse = ex.Response != null;
				if (!hasResponse) {
					throw;
				}
				throw this.CreateException(ex.Response);
			}
		}

		/// <summary>
		/// Builds the Shared Key string to sign in this order: verb, an empty Content-MD5 slot,
		/// content type, an empty Date slot, then the canonical x-ms- headers and the canonical
		/// resource. The result is sent as "SharedKey account:signature", and without a key no
		/// Authorization header is added.
		/// </summary>
		private void Sign() {
			bool hasKey = !string.IsNullOrEmpty(this.location.GetSharedKey());
			if (hasKey) {
				StringBuilder text = new StringBuilder();
				text.Append(request.Method).Append('\n').Append('\n').Append(request.ContentType).Append('\n').Append('\n').Append(this.GetCanonicalHeaders()).Append(this.GetCanonicalResource());
				request.Headers["Authorization"] = "SharedKey " + this.location.GetAccount() + ":" + this.ComputeSignature(text.ToString());
			}

		}

		/// <summary>
		/// Each x-ms- header becomes a line of the form lowercase-name:value followed by a newline,
		/// sorted by name. Leading whitespace is trimmed and line breaks inside values become
		/// spaces. For example, x-ms-date and x-ms-prop-publicaccess give two lines in that order.
		/// </summary>
		private string GetCanonicalHeaders() {
			List<string> names = new List<string>();
			foreach (string name in request.Headers.Keys) {
				bool storageHeader = name.StartsWith("x-ms-");
				if (storageHeader) {
					names.Add(name);
				}

			}

			names.Sort();
			StringBuilder text = new StringBuilder();
			int index = 0;
			while (index < names.Count) {
				string value = request.Headers[names[index]];
				text.Append(names[index].ToLower()).Append(':');
				value = value.TrimStart(new char[0]);
				value = value.Replace("\r\n", " ");
				value = value.Replace("\r", " ");
				value = value.Replace("\n", " ");
				text.Append(value).Append('\n');
				index++;
			}

			string result = text.ToString();
			return result;
		}

		/// <summary>
		/// Joins /account and the path, inserting a slash if the path lacks one, then appends the
		/// comp query; e.g. account acct with path /box/f gives /acct/box/f.
		/// </summary>
		private string GetCanonicalResource() {
			string resource = "/" + this.location.GetAccount();
			string path = this.location.GetPath();
			bool hasPath = !string.IsNullOrEmpty(path);
			if (hasPath) {
				hasPath = !path.StartsWith("/");
				if (hasPath) {
					resource = resource + '/';
				}

				resource = resource + path;
			}

			string result = resource + this.location.BuildQueryString();
			return result;
		}

		/// <summary>
		/// HMAC-SHA256 over the UTF-8 bytes, keyed with the base64-decoded shared key and returned
		/// as base64; a key that is not valid base64 makes Convert.FromBase64String throw
		/// FormatException.
		/// </summary>
		private string ComputeSignature(string text) {
			byte[] key = Convert.FromBase64String(this.location.GetSharedKey());
			HMACSHA256 hmac = new HMACSHA256(key);
			try {
				byte[] data = Encoding.UTF8.GetBytes(text);
				return Convert.ToBase64String(hmac.ComputeHash(data));
			} finally {
				bool created = hmac != null;
				if (created) {
					((IDisposable) hmac).Dispose();
				}
			}
		}

		/// <summary>
		/// Reads the XML error body with DTDs ignored and no resolver. The text of a Code or code
		/// element becomes the code, and the element read after it becomes the message. Both are
		/// wrapped as "(code) message" in a NamedException, and missing values leave empty slots.
		/// </summary>
		private Exception CreateException(WebResponse errorResponse) {
			string code = null;
			string message = null;
			Stream stream = errorResponse.GetResponseStream();
			XmlReader reader;
			Exception error;
			try {
				XmlReaderSettings settings = new XmlReaderSettings();
				settings.DtdProcessing = DtdProcessing.Ignore;
				settings.XmlResolver = null;
				reader = XmlReader.Create(stream, settings);
				try {
					while (reader.Read()) {
						bool element = reader.NodeType == XmlNodeType.Element;
						if (element) {
							string name = reader.LocalName;
							if (name != null)
								switch (name) {
								case "code":
								case "Code":
									code = reader.ReadElementContentAsString();
									// After the code is read, the reader sits on the following
									// node; if that node is not an element, such as whitespace,
									// the reader skips to the sibling named Message before
									// reading.
									element = reader.NodeType == XmlNodeType.Element;
									if (!element) {
										reader.ReadToNextSibling("Message");
									}

									message = reader.ReadElementContentAsString();
								break;
								}

						}

					}

				} finally {
					bool opened = reader != null;
					if (opened) {
						((IDisposable) reader).Dispose();
					}
				}
			} finally {
				bool opened = stream != null;
				if (opened) {
					((IDisposable) stream).Dispose();
				}
			}

			error = new NamedException("rd:FileService", string.Format("({0}) {1}", code, message));
			return error;
		}

		}

	/// <summary>
	/// Forwards every stream call to the PUT request body opened in the constructor, so the upload
	/// is sent only when the stream is disposed.
	/// </summary>
	private sealed class AzureWriteStream : Stream {
		private AzureRequest request;
		private Stream stream;
		public AzureWriteStream(AzureFileLocation location) {
			request = new AzureRequest(location);
			stream = request.OpenWrite();
		}

		/// <summary>
		/// Closes the body, then signs and sends the request and closes its response; nulling
		/// stream makes a second Dispose do nothing.
		/// </summary>
		protected override void Dispose(bool disposing) {
			bool open = disposing && stream != null;
			if (open) {
				stream.Close();
				request.Execute();
				request.CloseResponse();
				stream = null;
			}

		}

		public override int EndRead(IAsyncResult result) {
			int count = stream.EndRead(result);
			return count;
		}

		public override void EndWrite(IAsyncResult result) {
			stream.EndWrite(result);
		}

		public override void Flush() {
			stream.Flush();
		}

		public override int Read(byte[] buffer, int offset, int count) {
			int read = stream.Read(buffer, offset, count);
			return read;
		}

		public override int ReadByte() {
			int value = stream.ReadByte();
			return value;
		}

		public override long Seek(long offset, SeekOrigin origin) {
			long position = stream.Seek(offset, origin);
			return position;
		}

		public override void SetLength(long length) {
			stream.SetLength(length);
		}

		public override void Write(byte[] buffer, int offset, int count) {
			stream.Write(buffer, offset, count);
		}

		public override void WriteByte(byte value) {
			stream.WriteByte(value);
		}

		public override bool CanRead {
			get {
				bool value = stream.CanRead;
				return value;
			}

		}

		public override bool CanSeek {
			get {
				bool value = stream.CanSeek;
				return value;
			}

		}

		public override bool CanWrite {
			get {
				bool value = stream.CanWrite;
				return value;
			}

		}

		public override long Length {
			get {
				long value = stream.Length;
				return value;
			}

		}

		public override long Position {
			get {
				long value = stream.Position;
				return value;
			}

			set {
				stream.Position = value;
			}

		}

		}
	}
}
