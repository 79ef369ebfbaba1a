/*
 * Performs file operations on S3 with plain HTTP requests. Paths are URLs whose s3 or s3s scheme
 * is mapped to http or https and whose query string carries the access and secret keys. Each
 * public method turns its path into an S3Url, which parses the bucket, object path and keys, and
 * then builds S3Request objects that each make one signed request. Reads return the GET response
 * stream; writes return an S3RequestStream that fills the PUT body and finishes the upload when it
 * is closed. Read/write and append modes are refused before any request is made.
 */
namespace SqlFunctions
{
	using System;
	using System.Collections.Generic;
	using System.Net;
	using System.Text;
	using System.Xml;
	using Stream = System.IO.Stream;
	using UriBuilder = System.UriBuilder;

	/// <summary>
	/// Provides file operations on Amazon S3.
	/// The URL of your file must contain the following query string
	/// parameters. These are required for accessing AWS S3 instances:
	/// SecretKey (or SharedKey) and AccessKey.
	/// </summary>
	internal sealed class S3FileService : FileService
	{
		// Public Opening Methods
		public Stream OpenStream(string File, string mode, bool createMissing)
		{
			// Versions of the FileService may not support specific functionality.  You can set these
			// checks here.  Open for append is not supported
			checkFileMode(mode);

			// Mode flags: 'f' first tries to create the bucket root, 'r' opens a GET, and anything
			// else opens a PUT whose upload finishes only when the returned stream is closed.
			S3Url file = s3url(File);
			// We need to create the subdirectories if they don't exist

			if (mode.IndexOf('f') >= 0)
			{
				// createS3Folder swallows its failures, so a missing or unreachable bucket shows
				// up only on the request that follows.
				createS3Folder(file.ToBucketRoot());
			}

			if (mode.IndexOf('r') >= 0)
			{
				S3Request s3 = new S3Request(file);
				return s3.OpenReadStream();
			}
			else
			{
				return new S3RequestStream(file);
			}
		}

		public Stream OpenWriteStream(string file, string mode, bool createMissing)
		{
			// Appending "w" means a mode that already holds 'r' becomes read/write and is
			// rejected, and a mode with '+' is rejected as append.
			Stream os = this.OpenStream(file, mode + "w", createMissing);
			return os;
		}

		public void CopyFile(string File, string newFile)
		{
			S3Url file = s3url(File);
			S3Url nFile = s3url(newFile);

			// Streams the object from a GET into a PUT in 4096-byte chunks without holding it
			// whole. The inner using closes the upload stream first, which sends the PUT and waits
			// for its response, before the download stream is closed.
			S3Request s3 = new S3Request(file);
			using (Stream @is = s3.OpenReadStream())
			{
				using (Stream os = new S3RequestStream(nFile))
				{
					byte[] buffer = new byte[4096];

					int length;
					while ((length = @is.Read(buffer, 0, buffer.Length)) > 0)
					{
						os.Write(buffer, 0, length);
					}
				}
			}
		}

		public void DeleteFile(string File)
		{
			S3Url file = s3url(File);

			S3Request s3 = new S3Request(file);
			s3.DeleteObject();
		}

		public void MakePublic(string File)
		{
			S3Url file = s3url(File);
			S3Request s3 = new S3Request(file);
			s3.SetPublicRead();
		}

		public string GetFileName(string URL)
		{
			// Only the last segment of the URL path is used, with the query dropped and escapes
			// kept: .../dir/a.txt?AccessKey=k gives a.txt, and a space in the name stays as %20.
			Uri uri = new Uri(URL);
			string actual = System.IO.Path.GetFileName(uri.AbsolutePath);
			return actual;
		}

		public long GetLastModified(string File)
		{
			S3Url file = s3url(File);
			S3Request s3 = new S3Request(file);
			// A HEAD request fetches only the headers; Last-Modified is converted to local time
			// and its ticks are handed to UnixTime for milliseconds.
			HttpWebResponse head = s3.GetMetadata();
			DateTime date = head.LastModified;
			date = date.ToLocalTime();
			long cdate = UnixTime.ToUnixMillis(date.Ticks);
			return cdate;
		}

		private void createS3Folder(S3Url url)
		{
			// Sends an empty PUT to the bucket root and ignores any exception, including a
			// rejected request.
			try
			{
				S3Request s3 = new S3Request(url);
				s3.OpenWriteStream().Close();
				s3.Send();
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Returns URL of S3 File
		/// </summary>
		private S3Url s3url(string File)
		{
			// Only the scheme is changed; host, path and query, keys included, are kept for S3Url
			// to parse, and other schemes pass through as they are.
			UriBuilder uri = new UriBuilder(File);
			if (uri.Scheme == "s3")
			{
				uri.Scheme = Uri.UriSchemeHttp;
			}
			else if (uri.Scheme == "s3s")
			{
				uri.Scheme = Uri.UriSchemeHttps;
			}
			S3Url url = new S3Url(uri.ToString());
			return url;
		}

		private void checkFileMode(string mode)
		{
			// Only the characters in the mode are checked, so "rw" and "w+" fail while "wf"
			// passes.
			if (mode.IndexOf('r') >= 0 && mode.IndexOf('w') >= 0)
			{
				throw new NamedException("s3:FileService", "Opening a file in Read/Write mode is not supported");
			}
			if (mode.IndexOf('+') >= 0)
			{
				throw new NamedException("s3:FileService", "Append mode not supported at this time");
			}
		}

		/// <summary>
		/// This is a class to hold all the disparate info about the connection.  
		/// </summary>
		internal sealed class S3Url
		{
			/// <summary>
			/// Host suffix that marks virtual-hosted style, where the bucket is the part of the
			/// host before it.
			/// </summary>
			private const string S3_AMAZON = ".s3.amazonaws.com";

			private string scheme;
			private string host;
			private int port;
			private string bucket;
			private string secretKey;
			private string accessKey;
			private string subResource;
			private string contentType;
			/// <summary>
			/// True when the bucket came from the host; ToUri then uses path as it is instead of
			/// putting the bucket in front.
			/// </summary>
			private bool virtualHost;
            /// <summary>
            /// After parsing, the object path starts with '/' in both styles; ToBucketRoot sets it
            /// to "/".
            /// </summary>
            private string path = "";
            public S3Url(string url)
			{
				Uri uri = new Uri(url);
				scheme = uri.Scheme;
				host = uri.Host;
				port = uri.Port;

				// The host must be read first because parsePath uses it to choose the style.
				parsePath(uri.AbsolutePath);
				parseQS(uri);
			}

			public S3Url()
			{
			}

			public string GetBucket()
			{
				return bucket;
			}

			public string GetSecretKey()
			{
				return secretKey;
			}

			public string GetAccessKey()
			{
				return accessKey;
			}

			public string GetPath()
			{
				return path;
			}

			public string GetSubResource()
			{
				return subResource;
			}

			public string GetContentType()
			{
				return contentType;
			}

			public string GetSubResourceQuery()
			{
				string rtn;
				if (!string.ReferenceEquals(subResource, null) && subResource.Length > 0)
				{
					rtn = "?comp=" + GetSubResource();
				}
				else
				{
					rtn = "";
				}
				return rtn;
			}

			public S3Url ToBucketRoot()
			{
				// The copy keeps the connection and key fields but not the content type or
				// sub-resource, and points at "/".
				S3Url rtn = new S3Url();
				rtn.scheme = scheme;
				rtn.bucket = bucket;
				rtn.port = port;
				rtn.secretKey = secretKey;
				rtn.accessKey = GetAccessKey();
				rtn.host = host;
				rtn.virtualHost = virtualHost;
				rtn.path = "/";
				return rtn;
			}

			public Uri ToUri()
			{
				UriBuilder bldr = new UriBuilder();
				bldr.Scheme = scheme;
				bldr.Host = host;
				bldr.Port = port;
				// Path style rebuilds /bucket/path: bucket photos with path /dir/a.txt gives
				// /photos/dir/a.txt. The query carries only the comp sub-resource, so the keys
				// from the incoming query are not part of the request URL.
				bldr.Path = (virtualHost || bucket == null) ? path : "/" + bucket + path;
				bldr.Query = GetSubResourceQuery();
				Uri uri = bldr.Uri;
				return uri;
			}

			private void parsePath(string path)
			{
				// Virtual-hosted: photos.s3.amazonaws.com gives bucket photos and the path is kept
				// whole. Path style: /photos/dir/a.txt gives bucket photos and path /dir/a.txt,
				// while a path with no second '/' leaves bucket null and path unchanged.
				virtualHost = isAmazonHost();
				this.path = path;
				if (!virtualHost)
				{

					if (path.StartsWith("/"))
					{
						path = path.Substring(1);
					}
					int idx = path.IndexOf('/');
					if (idx > 0)
					{
						bucket = path.Substring(0, idx);
						this.path = path.Substring(idx);
					}
				}
			}

			private bool isAmazonHost()
			{
				if (host.EndsWith(S3_AMAZON, StringComparison.CurrentCultureIgnoreCase))
				{
					string bucket = host.Substring(0, host.Length - S3_AMAZON.Length);
					this.bucket = bucket;
					return true;
				}
				return false;
			}

			private void parseQS(Uri uri)
			{
				// Later entries with the same name overwrite earlier ones, and SharedKey and
				// SecretKey fill the same field.
				ObjectList kv = ConnectionStringEntry.ParseAttributes(uri.Query, '&');
				foreach (ConnectionStringEntry e in kv)
				{
					if (e.MatchesName("ContentType"))
					{
						contentType = e.GetValue();
					}
					else if (e.MatchesName("SharedKey") || e.MatchesName("SecretKey"))
					{
						secretKey = e.GetValue();
					}
					else if (e.MatchesName("AccessKey"))
					{
						accessKey = e.GetValue();
					}
				}
				// Both keys are required, so an S3Url cannot be built from a URL that lacks either
				// of them.
				if (string.IsNullOrEmpty(secretKey))
				{
					throw new NamedException("s3:FileService", "The AWS SecretKey is required on the query string");
				}
				if (string.IsNullOrEmpty(accessKey))
				{
					throw new NamedException("s3:FileService", "The AWS AccessKey is required on the query string");
				}
				if (!string.ReferenceEquals(secretKey, null) && secretKey.Length > 0)
				{
					// Spaces in the secret key become '+' before the key is used for signing.
					secretKey = secretKey.Replace(' ', '+');
				}
			}
		}
		/// <summary>
		/// Do the various HTTP Request methods 
		/// </summary>
		private sealed class S3Request
		{
			/// <summary>
			/// Each instance holds one HTTP request: its method is set by whichever operation is
			/// called, and Send stores the response that OpenReadStream and GetMetadata read.
			/// </summary>
			private HttpWebRequest request;
			private HttpWebResponse response;
			private S3Url url;
			public S3Request (S3Url s3Url)
			{
				url = s3Url;

				construct();
			}

			private void construct()
			{
				request = (HttpWebRequest)HttpWebRequest.Create(url.ToUri());
				// The timeout is in milliseconds, so this is 500 seconds.
				request.Timeout = 500000;
			}

			public Stream OpenReadStream()
			{
				request.Method = "GET";
				Send();
				Stream @is = response.GetResponseStream();
				return @is;
			}

			public HttpWebResponse GetMetadata()
			{
				request.Method = "HEAD";
				Send();
				return response;
			}

			public Stream OpenWriteStream()
			{
				request.Method = "PUT";

				if (!string.IsNullOrEmpty(url.GetContentType()))
				{
					request.ContentType = url.GetContentType();
				}
				Stream os = request.GetRequestStream();
				return os;
			}

			public void DeleteObject()
			{
				request.Method = "DELETE";
				Send();
			}

			public void SetPublicRead()
			{
				request.Method = "PUT";
				request.Headers["x-amz-acl"] = "public-read";
				request.ContentLength = 0;
				Send();
			}

			public void Send()
			{
				// The date header is set before sign so that it is part of the canonical headers
				// being signed.
				request.Headers["x-amz-date"] = DateTime.UtcNow.ToString("R");
				sign();
				try
				{
					response = (HttpWebResponse)request.GetResponse();
				}
				catch (WebException ex)
				{
					// Errors without a response, such as timeouts, propagate unchanged; errors
					// with a response body become a named error built from the S3 error XML.
					if (ex.Response == null)
					{
						throw;
					}
					throw toException(ex.Response);
				}
			}

			/// <summary>
			/// Compute and store the signature in the HTTP headers
			/// </summary>
			private void sign()
			{
				if (!string.IsNullOrEmpty(url.GetSecretKey()))
				{
					StringBuilder buf = new StringBuilder();
					// String to sign: the method, an empty Content-MD5 line, the content type, an
					// empty Date line (the x-amz-date header carries the time), the canonical
					// x-amz headers and the resource. The header then reads "AWS
					// accessKey:signature".
					buf.Append(request.Method).Append('\n').Append('\n').Append(request.ContentType).Append('\n').Append('\n').Append(canonicalHeaders()).Append(canonicalResource());
					request.Headers["Authorization"] = "AWS " + url.GetAccessKey() + ":" + computeSignature(buf.ToString());
				}
			}

			private string canonicalHeaders()
			{
				List<string> arr = new List<string>();
				// Header names are matched with a case-sensitive prefix test, sorted and written
				// in lower case; values lose leading whitespace and have line breaks turned into
				// spaces. For SetPublicRead this gives the x-amz-acl:public-read line followed by
				// the x-amz-date line.
				foreach (string e in request.Headers)
				{
					if (e.StartsWith("x-amz-"))
					{
						arr.Add(e);
					}
				}
				arr.Sort();
				StringBuilder sb = new StringBuilder();
				for (int i = 0; i < arr.Count; i++)
				{
					string val = request.Headers[arr[i]];
					sb.Append(arr[i].ToLower()).Append(':');
					val = val.TrimStart(null);
					val = val.Replace("\r\n", " ");
					val = val.Replace("\r", " ");
					val = val.Replace("\n", " ");
					sb.Append(val).Append('\n');
				}
				string rtn = sb.ToString();
				return rtn;
			}

			private string canonicalResource()
			{
				// The resource always starts with the bucket, even for virtual-hosted URLs where
				// the bucket came from the host: bucket photos with path /dir/a.txt gives
				// /photos/dir/a.txt.
				string rtn = '/' + url.GetBucket();
				string xpath = url.GetPath();
				if (!string.ReferenceEquals(xpath, null) && xpath.Length != 0)
				{
					if (!xpath.StartsWith("/"))
					{
						rtn += '/';
					}
					rtn += xpath;
				}
				rtn += url.GetSubResourceQuery();
				return rtn;
			}

			private string computeSignature(string str)
			{
				System.Console.WriteLine(str);
				// The signature is an HMAC-SHA1 keyed with the UTF-8 bytes of the secret key,
				// returned as Base64.
				byte[] sk = Encoding.UTF8.GetBytes(url.GetSecretKey());
				System.Security.Cryptography.HMACSHA1 hmac = new System.Security.Cryptography.HMACSHA1(sk);
				try
				{
					byte[] bytes = Encoding.UTF8.GetBytes(str);
					return Convert.ToBase64String(hmac.ComputeHash(bytes));
				}
				finally
				{
					if (hmac != null)
					{
						hmac.Dispose();
					}
				}
			}

			private Exception toException(WebResponse errorResponse)
			{
				string code = null;
				string msg = null;

				using (Stream @is = errorResponse.GetResponseStream())
				{
					XmlTextReader textReader = new XmlTextReader(@is);
					textReader.DtdProcessing = DtdProcessing.Ignore;
					textReader.XmlResolver = null;
					using (XmlReader reader = textReader)
					{
						// Looks for a Code element in either case. After its text is read the
						// reader sits on the next node, and if that node is not an element it
						// moves to the Message sibling before reading it. With no Code element
						// found, code and message are both empty in the text.
						while (reader.Read())
						{
							if (reader.NodeType == XmlNodeType.Element)
							{
								switch (reader.LocalName)
								{
									case "code":
									case "Code":
										code = reader.ReadElementContentAsString();
										if (reader.NodeType != XmlNodeType.Element)
										{
											reader.ReadToNextSibling("Message");
										}
										msg = reader.ReadElementContentAsString();
										break;
								}
							}
						}
					}
				}
				Exception e = new NamedException("s3:FileService", string.Format("({0}) {1}", code, msg));
				return e;
			}
		}
		/// <summary>
		/// This is a proxy class to the request stream of the PUT request.
		/// This takes the PUT data and after the close call does what ever finishing
		/// it needs to receive a quality HTTP response ( i.e. this does block! )
		/// 
		/// </summary>
		private sealed class S3RequestStream : Stream
		{
			private S3Request request;
			private Stream inner;

			public S3RequestStream(S3Url url)
			{
				// Opening the request stream here starts the PUT when the object is built, and
				// writes go straight into the request body.
				request = new S3Request(url);
				inner = request.OpenWriteStream();
			}

			protected override void Dispose(bool close)
			{
				// Close and using both end here: the body is closed, the PUT is sent and its
				// response awaited, and inner is cleared so that a second dispose does nothing.
				// Upload errors therefore surface from Close or Dispose.
				if (close && inner != null)
				{
					inner.Close();
					request.Send();
					inner = null;
				}
			}

			public override int EndRead(System.IAsyncResult result)
			{
				int i = inner.EndRead(result);
				return i;
			}

			public override void EndWrite(System.IAsyncResult result)
			{
				inner.EndWrite(result);
			}

			public override void Flush()
			{
				inner.Flush();
			}

			public override int Read(byte[] buffer, int offset, int count)
			{
				int i = inner.Read(buffer, offset, count);
				return i;
			}

			public override int ReadByte()
			{
				int i = inner.ReadByte();
				return i;
			}

			public override long Seek(long position, System.IO.SeekOrigin origin)
			{
				long l = this.inner.Seek(position, origin);
				return l;
			}

			public override void SetLength(long value)
			{
				inner.SetLength(value);
			}

			public override void Write(byte[] value, int offset, int count)
			{
				inner.Write(value, offset, count);
			}

			public override void WriteByte(byte value)
			{
				inner.WriteByte(value);
			}

			public override bool CanRead
			{
				get
				{
					bool canRead = inner.CanRead;
					return canRead;
				}
			}

			public override bool CanSeek
			{
				get
				{
					bool canSeek = inner.CanSeek;
					return canSeek;
				}
			}

			public override bool CanWrite
			{
				get
				{
					bool canWrite = inner.CanWrite;
					return canWrite;
				}
			}

			public override long Length
			{
				get
				{
					long length = inner.Length;
					return length;
				}
			}

			public override long Position
			{
				get
				{
					long position = inner.Position;
					return position;
				}
				set
				{
					inner.Position = value;
				}
			}
		}
	}
}
