/*
 * Exposes blob storage reached through mscs and mscss URIs as a file service. Each public
 * operation turns its URI into a StorageAccount, builds a StorageRequest for it and runs one HTTP
 * verb. StorageAccount splits the URI into host, port, account name, path and the required
 * SharedKey query value, and Clone derives the container address from it. StorageRequest fixes its
 * URI when constructed, stamps an x-ms-date header, signs with HMAC-SHA256 over the method,
 * content type, x-ms- headers and resource, and turns error replies into MIRORELException. Each
 * StorageRequest wraps one HttpWebRequest, so every operation builds a new one.
 */
using System;
using System.IO;
using System.Xml;
using System.Text;
using System.Net;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using MelmeTro;

namespace Ciphers {
	internal sealed partial class AzureFileService : MIRORELFileService, Asn1Codec.FileService {
		/// <summary>
		/// Mode letters for Open; Open and ValidateOpenMode test the same characters as literals,
		/// so a change here must be made there too.
		/// </summary>
		public const char ReadModeFlag = 'r';
		public const char WriteModeFlag = 'w';
		public const char AppendModeFlag = '+';
		public const char FileFlag = 'f';
		/// <summary>
		/// CreateAccount maps these schemes to http and https; any other scheme passes through
		/// unchanged.
		/// </summary>
		public const String MirorelScheme = "mscs";
		public const String MirorelSecureScheme = "mscss";
		/// <summary>
		/// Validation runs first, so an 'rw' or '+' mode throws before any network call. With 'f',
		/// the container is created before the blob is touched; with 'r', a signed GET returns the
		/// response stream; any other mode returns a WrappedStream over the account.
		/// </summary>
		public Stream Open(String b, String e, bool g) {
			ValidateOpenMode(e);
			StorageAccount account = CreateAccount(b);
			Stream stream;
			bool hasFlag = e.IndexOf('f') >= 0;
			if (hasFlag) {
				// Clone trims the path to the container, and EnsureContainer ignores any failure,
				// so opening goes on either way.
				EnsureContainer(account.Clone());
			}
			hasFlag = e.IndexOf('r') >= 0;
			if (hasFlag) {
				StorageRequest request = new StorageRequest(account);
				stream = request.GetReadStream();
			}
			else {
				stream = new WrappedStream(account);
			}
			return stream;
		}
		public Stream OpenWrite(String b, String e, bool g) {
			// Adding 'w' means a mode that already holds 'r' is rejected by ValidateOpenMode.
			Stream stream = Open(b, e + "w", g);
			return stream;
		}
		/// <summary>
		/// Copies the source blob into a new WrappedStream in 4096-byte chunks. The source GET
		/// response is disposed last, after the target stream, whatever happens during the copy.
		/// </summary>
		public void Move(String b, String e) {
			StorageAccount oriFile = CreateAccount(b);
			StorageAccount newFile = CreateAccount(e);
			StorageRequest source = new StorageRequest(oriFile);
			Stream stream = source.GetReadStream();
			try {
				Stream newStream = new WrappedStream(newFile);
				try {
					byte[] buffer = new byte[4096];
					int size;
					while ((size = stream.Read(buffer, 0, buffer.Length)) > 0) {
						newStream.Write(buffer, 0, size);
					}
				}
				finally {
					if (newStream != null) {
						((IDisposable)newStream).Dispose();
					}
				}
			}
			finally {
				if (stream != null) {
					((IDisposable)stream).Dispose();
				}
			}
		}
		public void Delete(String b) {
			StorageAccount oriFile = CreateAccount(b);
			StorageRequest to = new StorageRequest(oriFile);
			to.Delete2();
		}
		public void CreateDir(String b) {
			StorageAccount oriFile = CreateAccount(b);
			StorageRequest to = new StorageRequest(oriFile);
			to.CreateContainer();
		}
		public String GetFileName(String b) {
			Uri uri = new Uri(b);
			// The two numeric arguments are passed to NormalizeEntryName as they stand.
			String fileName = AesEncryptStream.NormalizeEntryName(uri.AbsolutePath, 552, 532) as String;
			return fileName;
		}
		public long GetLastModified(String b) {
			StorageAccount oriFile = CreateAccount(b);
			StorageRequest request = new StorageRequest(oriFile);
			// A HEAD request only fetches headers; the response is closed as soon as its
			// Last-Modified value has been read.
			HttpWebResponse response = request.GetProperties();
			DateTime time = response.LastModified;
			response.Close();
			time = AesKeyDeriver.ToLocalTimeValue(ref time, '\u03FB', '\u03A4');
			return EpochMilliseconds.E(time.Ticks);
		}
		// The members of 002's FileService, as in StreamFileService.
		public void MoveTo(String b, String e, String f) {
			Move(b, e);
		}
		public void CopyTo(String b, String e, String f) {
			Move(b, e);
			Delete(b);
		}
		public void Rename(String b, String f) {
			if (ReadText(b, f) == "file") {
				Delete(b);
			}
		}
		public void ReplaceFile(String b, String f) {
		}
		/// <summary>
		/// Only a trailing slash in the URI path marks a directory; no request is made.
		/// </summary>
		public String ReadText(String b, String f) {
			return new Uri(b).AbsolutePath.EndsWith("/") ? "dir" : "file";
		}
		/// <summary>
		/// A directory URI counts as existing without a request. A file exists only when the HEAD
		/// request in GetLastModified succeeds, and any exception, not just not-found, gives false.
		/// </summary>
		public bool FileExists(String b, String f) {
			if (ReadText(b, f) == "dir") {
				return true;
			}
			try {
				GetLastModified(b);
				return true;
			}
			catch (Exception) {
				return false;
			}
		}
		public String GetMimeType(String b) {
			return ReadText(b, "") == "file" ? new Uri(new Uri(b), ".").AbsoluteUri : b;
		}
		/// <summary>
		/// Lists the blobs under the URI's container with a GET on '?comp=list'. The prefix passed
		/// on is the account path minus the container path, so '/c/dir/' with container '/c' gives
		/// 'dir/'.
		/// </summary>
		public Asn1Codec.ServerInfo[] ListFiles(String b, String d, String e) {
			StorageAccount account = CreateAccount(b);
			StorageAccount container = account.Clone();
			container.Component = "list";
			XmlDocument doc = new XmlDocument();
			using (Stream stream = new StorageRequest(container).GetReadStream()) {
				doc.Load(stream);
			}
			return StreamFileService.ListEntries(b, account.Path.Substring(container.Path.Length).TrimStart('/'), doc.GetElementsByTagName("Blob"), "Name", "Size", d, e);
		}
		private void EnsureContainer(StorageAccount b) {
			try {
				StorageRequest request = new StorageRequest(b);
				request.CreateContainer();
			}
			catch (Exception) {
			}
		}
		/// <summary>
		/// UriBuilder changes only the scheme; host, port, path and query reach StorageAccount
		/// untouched.
		/// </summary>
		private StorageAccount CreateAccount(String b) {
			UriBuilder uriBuilder = new UriBuilder(b);
			if (uriBuilder.Scheme == "mscs") {
				uriBuilder.Scheme = Uri.UriSchemeHttp;
			}
			else if (uriBuilder.Scheme == "mscss") {
				uriBuilder.Scheme = Uri.UriSchemeHttps;
			}
			String sURL = uriBuilder.ToString();
			StorageAccount file = new StorageAccount(sURL);
			return file;
		}
		private void ValidateOpenMode(String b) {
			bool unsupported = b.IndexOf('r') >= 0 && b.IndexOf('w') >= 0;
			if (unsupported) {
				throw new MIRORELException("mscs:FileService", "Opening a file in Read/Write mode is not supported.");
			}
			unsupported = b.IndexOf('+') >= 0;
			if (unsupported) {
				throw new MIRORELException("mscs:FileService", "Append mode is not supported at this time.");
			}
		}
		/// <summary>
		/// The parsed form of one storage URI. The two-label host form 'name.x.core.windows.net'
		/// takes the account from the host; any other host takes it from the first path segment.
		/// </summary>
		internal sealed class StorageAccount {
			private const String StorageDomainSuffix = ".core.windows.net";
			private bool isAzureHost;
			private String scheme = Uri.UriSchemeHttp;
			/// <summary>
			/// Holds every field of the account in one struct: Target is the account name, Message
			/// the shared key, Hint the path, Path the comp value, Tag the content type, Source the
			/// host and Code the port.
			/// </summary>
			private BusException.ErrorDetails state;
			public StorageAccount(String b) {
				state.Hint = "";
				Uri uri = new Uri(b);
				state.Source = uri.Host;
				state.Code = uri.Port;
				scheme = uri.Scheme;
				// Host must already be stored, because SetPathAndAccount reads it to detect the
				// hosted form.
				SetPathAndAccount(uri.AbsolutePath);
				ParseQuery(uri);
			}
			public StorageAccount() {
				state.Hint = "";
			}
			public String AccountName {
				get {
					String result = state.Target;
					return result;
				}
			}
			public String SharedKey {
				get {
					String result = state.Message;
					return result;
				}
			}
			public String Path {
				get {
					String result = state.Hint;
					return result;
				}
			}
			public String Component {
				get {
					String result = state.Path;
					return result;
				}
				set {
					state.Path = value;
				}
			}
			public String ContentType {
				get {
					String result = state.Tag;
					return result;
				}
			}
			public String GetQueryString() {
				String result;
				bool hasComponent = !String.IsNullOrEmpty(state.Path);
				if (hasComponent) {
					result = "?comp=" + Component;
				}
				else {
					result = "";
				}
				return result;
			}
			/// <summary>
			/// Copies host, port, scheme, account and key but not Component or ContentType, so the
			/// copy starts without a comp query. The path is cut at the container: for the hosted
			/// form '/c/b/x' gives '/c'; otherwise '/acct/c/b' searches from 6 and gives '/acct/c'.
			/// With no further slash the path becomes empty.
			/// </summary>
			public StorageAccount Clone() {
				StorageAccount file = new StorageAccount();
				file.state.Target = state.Target;
				file.state.Code = state.Code;
				file.scheme = scheme;
				file.state.Message = state.Message;
				file.state.Source = state.Source;
				int index = state.Hint.IndexOf('/', isAzureHost ? 1 : state.Hint.IndexOf('/', 1) + 1);
				if (index > 0) {
					file.state.Hint = state.Hint.Substring(0, index);
				}
				else {
					file.state.Hint = "";
				}
				return file;
			}
			public Uri BuildUri() {
				UriBuilder uriBuilder = new UriBuilder();
				uriBuilder.Host = state.Source;
				uriBuilder.Scheme = scheme;
				uriBuilder.Port = state.Code;
				uriBuilder.Path = state.Hint;
				uriBuilder.Query = GetQueryString();
				Uri uri = uriBuilder.Uri;
				return uri;
			}
			/// <summary>
			/// The path is always stored whole; only for a non-hosted host is the account name
			/// taken from its first segment, e.g. '/acct/c/b' gives 'acct'. A path with no second
			/// slash leaves the account name unset.
			/// </summary>
			private void SetPathAndAccount(String b) {
				isAzureHost = DetectAzureHost();
				state.Hint = b;
				if (isAzureHost == true) {
					return;
				}
				if (b.StartsWith("/")) {
					b = b.Substring(1);
				}
				int last = b.IndexOf('/');
				if (last > 0) {
					state.Target = b.Substring(0, last);
				}
			}
			/// <summary>
			/// For 'acct.blob.core.windows.net' the rest is 'acct.blob' and the account is 'acct';
			/// 'blob.core.windows.net' has no dot left and is not treated as hosted.
			/// </summary>
			private bool DetectAzureHost() {
				bool result = false;
				bool isAzure = state.Source.EndsWith(StorageDomainSuffix, StringComparison.CurrentCultureIgnoreCase);
				if (isAzure) {
					String z = state.Source.Substring(0, state.Source.Length - StorageDomainSuffix.Length);
					int pos = z.IndexOf('.');
					isAzure = pos > 0;
					if (isAzure) {
						state.Target = z.Substring(0, pos);
						result = true;
					}
				}
				return result;
			}
			private void ParseQuery(Uri b) {
				ObjectList parameters = NameValueAttribute.ParseAttributes(b.Query.TrimStart('?'), '&');
				IEnumerator iter = parameters.GetEnumerator();
				try {
					while (iter.MoveNext() == true) {
						NameValueAttribute parameter = (NameValueAttribute) iter.Current;
						bool matches = parameter.MatchesName("ContentType");
						if (matches) {
							state.Tag = parameter.GetName();
						}
						else {
							matches = parameter.MatchesName("SharedKey");
							if (matches) {
								state.Message = parameter.GetName();
							}
						}
					}
				}
				finally {
					IDisposable disposable = iter as IDisposable;
					bool canDispose = disposable != null;
					if (canDispose) {
						disposable.Dispose();
					}
				}
				// Spaces become '+' because ComputeSignature decodes this key as Base64, which
				// uses '+' but never spaces. A missing key throws, so every constructed account
				// carries one.
				bool hasKey = !String.IsNullOrEmpty(state.Message);
				if (hasKey) {
					state.Message = state.Message.Replace(' ', '+');
				}
				else {
					throw new MIRORELException("mscs:FileService", "The Azure SharedKey is required on the query string");
				}
			}
		}
		private sealed class StorageRequest {
			public const String AuthorizationHeader = "Authorization";
			public const String SharedKeyScheme = "SharedKey";
			public const String MsHeaderPrefix = "x-ms-";
			public const String PublicAccessHeader = "x-ms-prop-publicaccess";
			public const String DateHeader = "x-ms-date";
			private StorageAccount account;
			private RequestResponse webRequest;
			public StorageRequest(StorageAccount b) {
				account = b;
				CreateRequest();
			}
			/// <summary>
			/// The URI, query included, is fixed here; setting Component afterwards doesn't change
			/// the address being requested.
			/// </summary>
			private void CreateRequest() {
				webRequest.Request = (HttpWebRequest) WebRequest.Create(account.BuildUri());
				webRequest.Request.Timeout = 500000;
			}
			public Stream GetReadStream() {
				webRequest.Request.Method = "GET";
				Execute();
				Stream stream = webRequest.Response.GetResponseStream();
				return stream;
			}
			/// <summary>
			/// Unlike the other verbs it does not call Execute, so no date header or signature is
			/// added here.
			/// </summary>
			public Stream GetWriteStream() {
				webRequest.Request.Method = "PUT";
				bool hasContentType = !String.IsNullOrEmpty(account.ContentType);
				if (hasContentType) {
					webRequest.Request.ContentType = account.ContentType;
				}
				Stream stream = webRequest.Request.GetRequestStream();
				return stream;
			}
			public HttpWebResponse GetProperties() {
				webRequest.Request.Method = "HEAD";
				Execute();
				HttpWebResponse response = webRequest.Response;
				return response;
			}
			public void Delete2() {
				webRequest.Request.Method = "DELETE";
				Execute();
				CloseResponse();
			}
			/// <summary>
			/// Sends an empty PUT marked for public access; the header is set before Execute so it
			/// is signed as well.
			/// </summary>
			public void CreateContainer() {
				webRequest.Request.Method = "PUT";
				webRequest.Request.Headers.Set("x-ms-prop-publicaccess", "true");
				webRequest.Request.ContentLength = 0;
				Execute();
				CloseResponse();
			}
			public void CloseResponse() {
				if (webRequest.Response != null) {
					webRequest.Response.Close();
				}
			}
			/// <summary>
			/// The date header must be set before SignRequest because it is part of the signed
			/// headers. A failure with no HTTP reply becomes a plain exception; one with a reply is
			/// parsed for its error code and message.
			/// </summary>
			public void Execute() {
				String value = DateTime.UtcNow.ToString("R");
				webRequest.Request.Headers.Set("x-ms-date", value);
				SignRequest();
				try {
					HttpWebResponse response = webRequest.Request.GetResponse() as HttpWebResponse;
					webRequest.Response = response;
				}
				catch (WebException e) {
					if (e.Response == null) {
						throw new MIRORELException("rd:FileService", e.Message);
					}
					throw this.ParseErrorResponse(e.Response);
				}
			}
			private void SignRequest() {
				String sharedKey = account.SharedKey;
				bool hasKey = !String.IsNullOrEmpty(sharedKey);
				if (hasKey) {
					StringBuilder builder = new StringBuilder();
					// Builds Method, blank, ContentType, blank, then headers and resource; a GET
					// with no content type gives 'GET\n\n\n\nx-ms-date:...\n/acct/c/b'.
					builder.Append(webRequest.Request.Method).Append('\n').Append('\n').Append(webRequest.Request.ContentType).Append('\n').Append('\n').Append(this.BuildCanonicalizedHeaders()).Append(BuildCanonicalizedResource());
					webRequest.Request.Headers["Authorization"] = "SharedKey " + account.AccountName + ":" + this.ComputeSignature(builder.ToString());
				}
			}
			/// <summary>
			/// Collects x-ms- names, sorts them, and writes each as lowercase 'name:value\n' with
			/// the value trimmed and line breaks turned into spaces, e.g.
			/// 'x-ms-date:...\nx-ms-prop-publicaccess:true\n'.
			/// </summary>
			private string BuildCanonicalizedHeaders() {
				String canonicalized = "";
				List<String> header = new List<String>();
				IEnumerator iter = webRequest.Request.Headers.Keys.GetEnumerator();
				try {
					while (iter.MoveNext() == true) {
						string key = (string) iter.Current;
						bool isMsHeader = key.StartsWith("x-ms-");
						if (isMsHeader) {
							header.Add(key);
						}
					}
				}
				finally {
					IDisposable disposable = iter as IDisposable;
					bool canDispose = disposable != null;
					if (canDispose) {
						disposable.Dispose();
					}
				}
				header.Sort();
				StringBuilder builder = new StringBuilder();
				for (int i = 0; i < header.Count; i++) {
					String value = webRequest.Request.Headers[header[i]];
					builder.Append(header[i].ToLower()).Append(':');
					value = value.Trim();
					value = value.Replace("\r\n", " ");
					value = value.Replace("\r", " ");
					value = value.Replace("\n", " ");
					builder.Append(value).Append('\n');
				}
				canonicalized = builder.ToString();
				return canonicalized;
			}
			/// <summary>
			/// Joins '/', the account, the path (adding '/' if it has none in front) and the comp
			/// query; account 'acct' with path '/c' and comp 'list' gives '/acct/c?comp=list'.
			/// </summary>
			private String BuildCanonicalizedResource() {
				String name = "/" + account.AccountName;
				String path = account.Path;
				bool hasPath = !String.IsNullOrEmpty(path);
				if (hasPath) {
					bool rooted = path.StartsWith("/");
					if (!rooted) {
						name = name + "/";
					}
					name = name + path;
				}
				name = name + account.GetQueryString();
				return name;
			}
			/// <summary>
			/// HMAC-SHA256 keyed with the Base64-decoded shared key over the UTF-8 text, returned
			/// as Base64; a key that is not valid Base64 makes Convert throw.
			/// </summary>
			private String ComputeSignature(String b) {
				byte[] key = Convert.FromBase64String(account.SharedKey);
				HMAC hmac = new HMACSHA256(key);
				try {
					Encoding ae = Encoding.UTF8;
					byte[] value = ae.GetBytes(b);
					byte[] hashBuffer = hmac.ComputeHash(value);
					String hashValue = Convert.ToBase64String(hashBuffer);
					return hashValue;
				}
				finally {
					bool canDispose = hmac != null;
					if (canDispose) {
						((IDisposable) hmac).Dispose();
					}
				}
			}
			/// <summary>
			/// Reads the XML error body with DTDs ignored and no resolver. After the text of a
			/// 'code' or 'Code' element, it moves to a following 'Message' sibling when not already
			/// on an element. The exception is returned for the caller to throw; with no code
			/// element both parts are null and the text is '() '.
			/// </summary>
			private Exception ParseErrorResponse(WebResponse b) {
				String code = null;
				String message = null;
				Stream stream = b.GetResponseStream();
				try {
					XmlTextReader reader = new XmlTextReader(stream);
					reader.DtdProcessing = DtdProcessing.Ignore;
					reader.XmlResolver = null;
					try {
						while (reader.Read() == true) {
							bool isElement = reader.NodeType == XmlNodeType.Element;
							if (isElement) {
								String name = reader.Name;
								bool isCode = name == "code" || name == "Code";
								if (isCode) {
									code = reader.ReadString();
									isElement = reader.NodeType == XmlNodeType.Element;
									if (!isElement) {
										reader.ReadToNextSibling("Message");
									}
									message = reader.ReadString();
								}
							}
						}
					}
					finally {
						bool canDispose = reader != null;
						if (canDispose) {
							((IDisposable) reader).Dispose();
						}
					}
				}
				finally {
					if (stream != null) {
						((IDisposable) stream).Dispose();
					}
				}
				return new MIRORELException("rd:FileService", String.Format("({0}) {1}", code, message));
			}
			/// <summary>The request being made and the response it got.</summary>
			private struct RequestResponse {
				internal HttpWebResponse Response;
				internal HttpWebRequest Request;
			}
		}
		/// <summary>
		/// Sets Position directly, so a stream that cannot seek makes Stream throw
		/// NotSupportedException.
		/// </summary>
		internal static void SetStreamPosition<T0>(T0 stream, long position, int key1, int key2) where T0 : System.IO.Stream
		{
			stream.Position = position;
		}
	}
}
