/*
 * Implements the file service calls over an S3-style HTTP object store, reached through URIs with
 * the s3 or s3s scheme whose query string carries the access and secret keys. Operations that
 * reach the store parse the URI into a StreamFileOptions (bucket, key path, credentials), build a
 * StreamFileHandle for one signed HTTP request, and send GET, HEAD, PUT or DELETE. The adapter
 * methods map the other file service's calls onto Move, Delete and HEAD, treat a trailing '/' as a
 * folder, and list folders by parsing the bucket listing XML. Errors returned by the store surface
 * as MIRORELException, built from the Code and Message in the error body.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using MelmeTro;

namespace Ciphers {

	internal sealed partial class StreamFileService : MIRORELFileService, Asn1Codec.FileService {
		/// <summary>
		/// Open looks for mode letters anywhere in the mode string, so "fw" both creates the bucket
		/// and writes.
		/// </summary>
		public const char ReadMode = 'r';
		public const char WriteMode = 'w';
		public const char AppendMode = '+';
		public const char CreateBucketMode = 'f';
		public const string S3Scheme = "s3";
		public const string S3SecureScheme = "s3s";

		// Summary:
		//     Enables reading byte streams from a file.
		//
		// Parameters:
		//   fileMode:
		//     Can be used to specify whether a file is to be read or written.
		//
		// Returns:
		//     A byte-type stream.
		public Stream Open(string fileURI, string fileMode, bool bStore) {
			// A mode holding both 'r' and 'w', or any '+', is rejected before anything touches the
			// network.
			this.CheckMode(fileMode);

			StreamFileOptions url = this.GetURL(fileURI);
			// With 'f', the bucket is created first through a clone aimed at the bucket root;
			// TryCreateBucket swallows any failure, so opening goes on either way.
			if ((fileMode.IndexOf('f') >= 0)) {
				this.TryCreateBucket((url).Clone());
			}

			// 'r' sends a GET and returns the response body; every other mode returns a
			// StreamAdapter on the same URL, which is the write path OpenWrite takes.
			if ((fileMode.IndexOf('r') >= 0)) {
				StreamFileHandle connection = new StreamFileHandle(url);
				return connection.OpenRead();

			} else {
				return new StreamAdapter(url);
			}

		}

		public Stream OpenWrite(string fileURI, string fileMode, bool bStore) {
			// Appending 'w' means a mode that already holds 'r' gets CheckMode's read/write
			// exception.
			return this.Open(fileURI, (fileMode + "w"), bStore);
		}


		/// <summary>
		/// Copies the object by reading the source with GET and writing it through a StreamAdapter
		/// in 4096-byte chunks; the source object stays. The inner finally disposes the destination
		/// before the source stream is closed.
		/// </summary>
		public void Move(string src, string dst) {
			StreamFileOptions srcurl = this.GetURL(src);
			StreamFileOptions dsturl = this.GetURL(dst);

			StreamFileHandle s3connection = new StreamFileHandle(srcurl);
			Stream srcstream = s3connection.OpenRead();
			try {
				Stream dststream = new StreamAdapter(dsturl);
				try {
					byte[] buffer = new byte[4096];
					int j;
					while ((j = srcstream.Read(buffer, 0, buffer.Length))> 0) {
						dststream.Write(buffer, 0, j);
					}

				} finally {
					if ((dststream != null)) {
						dststream.Dispose();

					}

				}

			} finally {
				if ((srcstream != null)) {
					srcstream.Dispose();
				}

			}

		}

		public void Delete(string fileURI) {
			StreamFileOptions url = this.GetURL(fileURI);

			StreamFileHandle s3connection = new StreamFileHandle(url);

			s3connection.DeleteObject();

		}

		public void CreateDir(string dirURI) {
			StreamFileOptions url = this.GetURL(dirURI);

			StreamFileHandle s3connection = new StreamFileHandle(url);
			// Sends a PUT with an empty body; unlike TryCreateBucket, this lets errors propagate.
			s3connection.CreateBucket();

		}

		// Summary:
		//     Returns the filename and extension associated with the specified URI.
		//
		// Parameters:
		//   fileURI:
		//     The URI that is evaluated.
		//
		// Returns:
		//     The last part of the path of the specified URI.
		public string GetFileName(string fileURI) {
			// Only the URI path is used, so the query string holding the keys never ends up in the
			// name.
			Uri uri = new Uri(fileURI);
			return Path.GetFileName(uri.AbsolutePath);
		}

		// Summary:
		//     Returns the last modified time of a file.
		//
		// Parameters:
		//   fileURI:
		//     The file URI of the file being checked.
		//
		// Returns:
		//     The last modified time of the specified file.
		public long GetLastModified(string fileURI) {
			StreamFileOptions url = this.GetURL(fileURI);

			StreamFileHandle s3connection = new StreamFileHandle(url);

			// HEAD fetches headers only; the response is closed as soon as Last-Modified is read.
			HttpWebResponse resp = s3connection.Head();
			DateTime result = resp.LastModified;
			resp.Close();
			// The time is converted to local time before its ticks are passed to
			// EpochMilliseconds.E.
			result = result.ToLocalTime();

			return EpochMilliseconds.E(result.Ticks);
		}

		// The members of 002's FileService, which the file operations call through
		// FileServiceRouter. As in the local FileService2, MoveTo copies, CopyTo moves, Rename
		// deletes and ReplaceFile makes a folder.
		public void MoveTo(string src, string dst, string flags) {
			this.Move(src, dst);
		}

		public void CopyTo(string src, string dst, string flags) {
			this.Move(src, dst);
			// The delete runs only after Move returns, so a copy that throws leaves the source in
			// place.
			this.Delete(src);
		}

		// A folder is a key prefix: it goes with its last key, and there is nothing to make
		// (Open with 'f' makes the bucket).
		public void Rename(string fileURI, string flags) {
			// Folder URIs are skipped, so only object keys are ever deleted.
			if (this.ReadText(fileURI, flags) == "file") {
				this.Delete(fileURI);
			}
		}

		public void ReplaceFile(string dirURI, string flags) {
		}

		// A URI whose path ends in '/' is a folder.
		public string ReadText(string fileURI, string flags) {
			// The answer comes from the path alone, without contacting the store: '/b/docs/' is
			// "dir" and '/b/docs/a.txt' is "file".
			return new Uri(fileURI).AbsolutePath.EndsWith("/") ? "dir" : "file";
		}

		// A folder exists; a file exists when its HEAD request succeeds.
		public bool FileExists(string fileURI, string flags) {
			if (this.ReadText(fileURI, flags) == "dir") {
				return true;
			}
			// Any exception from the HEAD counts as not existing, including a 404 that ParseError
			// has turned into a MIRORELException.
			try {
				this.GetLastModified(fileURI);
				return true;
			} catch (Exception) {
				return false;
			}
		}

		// The folder of a file, as FileService2 gives it.
		public string GetMimeType(string fileURI) {
			// Resolving "." against a file URI drops the last path segment, so a path ending
			// '/x/y.txt' gives '/x/'; a folder URI comes back unchanged.
			return this.ReadText(fileURI, "") == "file" ? new Uri(new Uri(fileURI), ".").AbsoluteUri : fileURI;
		}

		public Asn1Codec.ServerInfo[] ListFiles(string dirURI, string mask, string type) {
			StreamFileOptions url = this.GetURL(dirURI);
			XmlDocument doc = new XmlDocument();
			// The clone's path is "/", so this GETs the bucket root, whose XML listing holds
			// Contents elements with Key and Size children.
			using (Stream stream = new StreamFileHandle(url.Clone()).OpenRead()) {
				doc.Load(stream);
			}
			// The prefix is the folder's key path without its leading '/'; '/photos/' becomes
			// 'photos/', which matches how keys appear in the listing.
			return ListEntries(dirURI, url.Path.TrimStart('/'), doc.GetElementsByTagName("Contents"), "Key", "Size", mask, type);
		}

		/// <summary>
		/// The entries of a bucket or container listing under a folder's prefix: a name with no
		/// further '/' is a file, the first segment of the others a folder (type "file", "dir" or
		/// "all"). Each full name is the folder's URI, keys and all, with the name added.
		/// </summary>
		internal static Asn1Codec.ServerInfo[] ListEntries(string dirURI, string prefix, XmlNodeList items, string nameTag, string sizeTag, string mask, string type) {
			List<Asn1Codec.ServerInfo> entries = new List<Asn1Codec.ServerInfo>();
			List<string> seen = new List<string>();
			foreach (XmlElement item in items) {
				string name = item.GetElementsByTagName(nameTag)[0].InnerText;
				// Keys outside the folder are skipped, and so is the folder's own key, because its
				// remainder would be empty.
				if (!name.StartsWith(prefix) || name.Length == prefix.Length) {
					continue;
				}
				name = name.Substring(prefix.Length);
				// With prefix 'photos/', the key 'a.jpg' stays a file and 'trip/b.jpg' becomes
				// folder 'trip'; a later 'trip/c.jpg' gives the same 'trip/' and is dropped by the
				// seen check.
				bool dir = name.IndexOf('/') >= 0;
				if (dir) {
					name = name.Substring(0, name.IndexOf('/'));
				}
				string entryName = dir ? name + "/" : name;
				// The mask is matched against the bare name, without the '/' that is added to
				// folder names.
				if (seen.Contains(entryName) || (type == "file" && dir) || (type == "dir" && !dir) || !Asn1Codec.Utilities2.PathsMatchInfo(name, mask)) {
					continue;
				}
				seen.Add(entryName);
				// UriBuilder keeps the folder URI's scheme, host and query, including the keys, so
				// the full name can be passed straight back to this service.
				UriBuilder full = new UriBuilder(dirURI);
				full.Path += entryName;
				Asn1Codec.ServerInfo entry = new Asn1Codec.ServerInfo();
				entry.Host = name;
				entry.UserName = full.ToString();
				entry.Token = dir ? "dir" : "file";
				XmlNodeList size = item.GetElementsByTagName(sizeTag);
				if (!dir && size.Count > 0) {
					// Size is read only for files; folders leave CreatedAt unset.
					entry.CreatedAt = long.Parse(size[0].InnerText);
				}
				entries.Add(entry);
			}
			return entries.ToArray();
		}

		/// <summary>
		/// Errors are dropped so that Open with 'f' goes on whether or not the PUT succeeded.
		/// </summary>
		private void TryCreateBucket(StreamFileOptions url) {
			try {
				StreamFileHandle s3connection = new StreamFileHandle(url);
				s3connection.CreateBucket();
			} catch(Exception) {
			}

		}

		private StreamFileOptions GetURL(string fileURI) {
			UriBuilder uri = new UriBuilder(fileURI);

			// s3 maps to http and s3s to https, comparing in the current culture and ignoring
			// case; any other scheme passes through unchanged.
			if (uri.Scheme.Equals("s3", StringComparison.CurrentCultureIgnoreCase)) {
				uri.Scheme = Uri.UriSchemeHttp;
			} else if (uri.Scheme.Equals("s3s", StringComparison.CurrentCultureIgnoreCase)) {
				uri.Scheme = Uri.UriSchemeHttps;
			}

			return new StreamFileOptions(uri.ToString());

		}

		private void CheckMode(string fileMode) {
			if ( (fileMode.IndexOf('r') >= 0) & (fileMode.IndexOf('w') >= 0)) {
				throw new MIRORELException("s3:FileService", "Opening a file in Read/Write mode is not supported");
			}

			if ((fileMode.IndexOf('+') >= 0)) {
				throw new MIRORELException("s3:FileService", "Append mode not supported at this time");
			}

		}
		
		/// <summary>
		/// Holds the parsed request target: scheme, host, port, bucket, key path, optional query
		/// and content type, plus the credentials read from the URI's query string.
		/// </summary>
		internal sealed class StreamFileOptions {
			private const string BUCKET_SUFFIX = ".s3.amazonaws.com";

			private string _scheme;
			private string _host;
			private string _bucket;
			private string _secretKey;
			private class StreamFileOptionValues {
				public string AccessKeyFC;
				public bool AWSDefaultName;
				public string ContentType;
				public string Path;
				public int Port;
				public string QueryString;
			}
			private readonly StreamFileOptionValues _vMD = new StreamFileOptionValues();

			public StreamFileOptions(string url) {
				_vMD.Path = "";
				var uri = new Uri(url);
				_scheme = uri.Scheme;
				_host = uri.Host;
				_vMD.Port = uri.Port;
				this.SetBucketAndKey(uri.AbsolutePath);
				this.SetAdditionalParameters(uri);
			}

			public StreamFileOptions() {
				_vMD.Path = "";
			}

			/// <summary>
			/// The clone copies the connection, bucket and credentials but resets the path to "/"
			/// and leaves ContentType and Query unset. That makes it the bucket-level target used
			/// for bucket creation and listing.
			/// </summary>
			public StreamFileOptions Clone() {
				StreamFileOptions result = new StreamFileOptions();
				result._bucket = this._bucket;
				result._vMD.Port = _vMD.Port;
				result._secretKey = this._secretKey;
				result._vMD.AccessKeyFC = this.AccessKey;
				result._scheme = _scheme;
				result._host = _host;
				result._vMD.AWSDefaultName = _vMD.AWSDefaultName;
				result._vMD.Path = "/";

				return result;
			}
			public string Bucket {
				get { 
					return _bucket;
				}
			}

			public string SecretKey {
				get { 
					return _secretKey;
				}
			}

			public string AccessKey {
				get { 
					return _vMD.AccessKeyFC;
				}
			}

			public string Path {
				get { 
					return _vMD.Path;
				}
			}

			public string Query {
				get { 
					return _vMD.QueryString;
				}
				set {
					this._vMD.QueryString = value;
				}
			}

			public string ContentType {
				get { 
					return _vMD.ContentType;
				}
			}

			/// <summary>
			/// Output appears only when Query is set, as "?comp=" plus its value;
			/// CanonicalizeResource appends the same text, so the signed resource matches the
			/// request.
			/// </summary>
			public string BuildQueryString() {
				string sresource = string.IsNullOrEmpty(_vMD.QueryString) ? "" : "?comp=" + this.Query;
				return sresource;
			}

			public Uri ToUri() {
				UriBuilder builder = new UriBuilder();
				builder.Scheme = this._scheme;
				builder.Host = this._host;
				builder.Port = this._vMD.Port;
				// A bucket taken from the path goes back in front of the key, so bucket 'b' with
				// path '/k/v' gives '/b/k/v'. When the bucket is in the host name, or there is
				// none, the path is used as it is.
				builder.Path = (_vMD.AWSDefaultName || _bucket == null ? "" : "/" + _bucket) + this._vMD.Path;

				builder.Query = this.BuildQueryString();

				return builder.Uri;
			}

			/// <summary>
			/// A host like "docs.s3.amazonaws.com" sets the bucket to "docs" and keeps the whole
			/// path as the key. Otherwise the first path segment is the bucket, and only when
			/// another '/' follows ("/docs" leaves the bucket null); the rest is the key, and
			/// ToUri puts the bucket back in front.
			/// </summary>
			private void SetBucketAndKey(string path) {
				_vMD.AWSDefaultName = this.IsAWSDefaultName();
				_vMD.Path = path;
				if (!_vMD.AWSDefaultName) {
					string absPath = path;
					if (absPath.StartsWith("/")) {
						absPath = absPath.Substring(1);
					}

					int bucketEnd = absPath.IndexOf('/');
					if (bucketEnd > 0) {
						_bucket = absPath.Substring(0, bucketEnd);
						_vMD.Path = absPath.Substring(bucketEnd);
					}
				}

			}

			private bool IsAWSDefaultName() {
				// The suffix test ignores case, and as a side effect the check stores the part of
				// the host before the suffix as the bucket.
				if (this._host.EndsWith(StreamFileOptions.BUCKET_SUFFIX, StringComparison.CurrentCultureIgnoreCase)) {
					_bucket = _host.Substring(0, _host.Length - BUCKET_SUFFIX.Length);
					return true;
				}

				return false;
			}

			private void SetAdditionalParameters(Uri uri) {
				// The recognized names are ContentType, SharedKey or SecretKey, and AccessKey; the
				// value each attribute returns from GetName is stored, and all other parameters
				// are ignored.
				ArrayList queries = NameValueAttribute.ParseAttributes(uri.Query.TrimStart('?'), '&');
				foreach (NameValueAttribute query in queries) {
					if (query.MatchesName("ContentType")) {
						_vMD.ContentType = query.GetName();
					} else if (query.MatchesName("SharedKey") || query.MatchesName("SecretKey")) {
						_secretKey = query.GetName();
					} else if (query.MatchesName("AccessKey")) {
						_vMD.AccessKeyFC = query.GetName();
					}
				}

				// Both keys are required, so a URI without them fails while it is being parsed,
				// before any request is made.
				if (string.IsNullOrEmpty(this._secretKey))
					throw new MIRORELException("s3:FileService", "The AWS SecretKey is required on the query string");

				if (string.IsNullOrEmpty(_vMD.AccessKeyFC))
					throw new MIRORELException("s3:FileService", "The AWS AccessKey is required on the query string");

				if (!string.IsNullOrEmpty(this._secretKey)) {
					// Spaces in the secret key are turned into '+' before the key is used for
					// signing.
					this._secretKey = this._secretKey.Replace(' ', '+');
				}
			}
		}

		/// <summary>
		/// Wraps one HttpWebRequest, created from the target's URI when the handle is constructed.
		/// Each operation sets the method and sends the request, and every caller in this class
		/// builds a new handle for each operation.
		/// </summary>
		private sealed class StreamFileHandle {
			public const string AuthorizationHeader = "Authorization";
			public const string AwsPrefix = "AWS";
			public const string AmzHeaderPrefix = "x-amz-";
			public const string DateHeader = "x-amz-date";

			private HttpWebRequest _request;
			private StreamFileOptions _url;
			private HttpWebResponse _response;

			public StreamFileHandle(StreamFileOptions url) {
				_url = url;
				this.InitRequest();
			}

			private void InitRequest() {
				_request = (HttpWebRequest)WebRequest.Create(_url.ToUri());
				// HttpWebRequest.Timeout is in milliseconds, so this is 500 seconds.
				_request.Timeout = 500000;
			}

			public Stream OpenRead() {
				_request.Method = "GET";
				SendRequest();
				return _response.GetResponseStream();
			}

			public HttpWebResponse Head() {
				_request.Method = "HEAD";
				SendRequest();
				return _response;
			}

			/// <summary>
			/// Unlike the other operations, this does not go through SendRequest; it hands back the
			/// body stream of the PUT request, and no response is read here.
			/// </summary>
			public Stream OpenWriteStream() {
				_request.Method = "PUT";
				if (!string.IsNullOrEmpty(_url.ContentType)) {
					_request.ContentType = _url.ContentType;
				}
				return _request.GetRequestStream();
			}

			public void DeleteObject() {
				_request.Method = "DELETE";
				SendRequest();
				_response.Close();
			}

			public void CreateBucket() {
				_request.Method = "PUT";
				// ContentLength 0 sends the PUT with no body.
				_request.ContentLength = 0L;
				SendRequest();
				_response.Close();
			}

			public void CloseResponse() {
				_response.Close();
			}

			public void SendRequest() {
				// The date goes into x-amz-date in RFC 1123 form ("R") and is set before signing,
				// so CanonicalizeHeaders includes it.
				_request.Headers[DateHeader] = DateTime.UtcNow.ToString("R");
				this.Sign();
				try {
					_response = (HttpWebResponse)_request.GetResponse();
				} catch (WebException ex) {
					// No response means a transport failure, which is rethrown as it is; when the
					// store does respond, its body is parsed for the error Code and Message.
					if (ex.Response == null) {
						throw;
					}
					throw this.ParseError(ex.Response);
				}
			}

			private void Sign() {
				if (!string.IsNullOrEmpty(_url.SecretKey)) {
					StringBuilder sb = new StringBuilder();
					// The string to sign is the method, a blank line, the content type, another
					// blank line, then the canonical x-amz- headers and the resource; the date is
					// covered through the x-amz-date header.
					sb.Append(_request.Method).Append('\n').Append('\n').Append(_request.ContentType).Append('\n').Append('\n').Append(CanonicalizeHeaders()).Append(CanonicalizeResource());
					_request.Headers[AuthorizationHeader] = string.Concat("AWS ", _url.AccessKey, ":", this.ComputeSignature(sb.ToString()));
				}
			}

			/// <summary>
			/// Header names starting with 'x-amz-' are sorted, lowercased and written as
			/// 'name:value' lines ending in '\n', with values trimmed and line breaks folded to
			/// spaces; with only the date header set, this is one line.
			/// </summary>
			private string CanonicalizeHeaders() {
				List<string> keys = new List<string>();
				foreach (string key in _request.Headers.Keys) {
					// The prefix test is case-sensitive, so a header spelled 'X-Amz-...' is left
					// out.
					if (key.StartsWith(AmzHeaderPrefix)) {
						keys.Add(key);
					}
				}

				keys.Sort();
				StringBuilder sb = new StringBuilder();
				for (int i = 0; i < keys.Count; i++) {
					string value = _request.Headers[keys[i]];
					sb.Append(keys[i].ToLower()).Append(':');
					value = value.Trim();
					value = value.Replace("\r\n", " ");
					value = value.Replace("\r", " ");
					value = value.Replace("\n", " ");
					sb.Append(value).Append('\n');
				}

				return sb.ToString();
			}

			private string CanonicalizeResource() {
				// Bucket 'b' and path '/k/v' give '/b/k/v', and a path without a leading '/' gets
				// one inserted. With a null bucket, the result is '/' followed by the path.
				string resource = "/" + _url.Bucket;
				string path = _url.Path;
				if (!string.IsNullOrEmpty(path)) {
					if (!path.StartsWith("/")) {
						resource = resource + '/';
					}
					resource = resource + path;
				}

				return resource + _url.BuildQueryString();
			}

			private string ComputeSignature(string stringToSign) {
				// The UTF-8 bytes of the secret key key an HMAC-SHA1 over the UTF-8 string to
				// sign, and the hash is returned as Base64.
				byte[] key = Encoding.UTF8.GetBytes(_url.SecretKey);
				using (HMACSHA1 hmac = new HMACSHA1(key)) {
					byte[] data = Encoding.UTF8.GetBytes(stringToSign);
					return Convert.ToBase64String(hmac.ComputeHash(data));
				}
			}

			private Exception ParseError(WebResponse response) {
				string code = null;
				string message = null;
				using (Stream stream = response.GetResponseStream()) {
					using (XmlTextReader reader = new XmlTextReader(stream)) {
						// DTDs are ignored and no resolver is set, so the reader loads no external
						// content while it reads the error body.
						reader.DtdProcessing = DtdProcessing.Ignore;
						reader.XmlResolver = null;
						while (ReadNext(reader)) {
							if (reader.NodeType == XmlNodeType.Element) {
								string name = reader.LocalName;
								// After ReadString the reader may already sit on the next element;
								// otherwise it moves on to the Message sibling before reading the
								// message text.
								if (name == "code" || name == "Code") {
									code = reader.ReadString();
									if (reader.NodeType != XmlNodeType.Element) {
										reader.ReadToNextSibling("Message");
									}
									message = reader.ReadString();
								}
							}
						}
					}
				}

				// If no Code element appears, both parts stay null and the message is "() ".
				return new MIRORELException("s3:FileService", string.Format("({0}) {1}", code, message));
			}

			// An empty or malformed body ends the read
			private static bool ReadNext(XmlReader reader) {
				try {
					return reader.Read();
				} catch (XmlException) {
					return false;
				}
			}
		}
	}
}
