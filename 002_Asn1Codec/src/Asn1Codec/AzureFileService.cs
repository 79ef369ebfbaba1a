using System;
using System.Collections;

using MelmeTro;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Xml;
using System.Text;
using System.Collections.Generic;

using System.Collections.Specialized;


using System.Security.AccessControl;

namespace Asn1Codec
{
	internal sealed partial class AzureFileService : MelmeTro.MIRORELFileService
	{
		/// <summary>
		/// Mode letters for the mode string. Open, OpenWrite and ValidateMode test the literal
		/// characters rather than these constants, so editing a constant alone changes no
		/// behaviour.
		/// </summary>
		public const char ReadMode = 'r';

		public const char WriteMode = 'w';

		public const char AppendMode = '+';

		public const char CreateFlag = 'f';

		/// <summary>
		/// URL schemes that ParseLocation rewrites: "mscs" becomes http and "mscss" becomes https.
		/// </summary>
		public const string ProviderPrefix = "mscs";

		public const string SecureProviderPrefix = "mscss";

		public System.IO.Stream Open(string path, string mode, bool overwrite)
		{
			// Validation runs before any network call, so a rejected mode such as "rw" or "r+"
			// never reaches the service.
			this.ValidateMode(mode);
			AzureFileService.StorageLocation location = this.ParseLocation(path);
			// When the mode contains 'f', CreateParentDirectory gets a clone cut back to the
			// parent path. For "/docs/a.txt" that is "/docs". Its failures are swallowed, so
			// opening continues even if the share already exists.
			if (ResponseState.FindCharIndex<string>(mode, 'f', '̱', '̍') >= 0)
			{
				CreateParentDirectory(location.Clone());
			}
			// A mode containing 'r' sends a GET and returns the response stream. Any other
			// accepted mode, including one with only 'f' or 'w', falls through to a write stream
			// on the same location.
			if (ResponseState.FindCharIndex<string>(mode, 'r', 'ʫ', 'ʗ') >= 0)
			{
				AzureFileService.StorageRequest request = new AzureFileService.StorageRequest(location);
				return request.OpenReadStream();
			}
			return new AzureFileService.StorageWriteStream(location);
		}

		public System.IO.Stream OpenWrite(string path, string mode, bool overwrite)
		{
			// Appends "w" to the caller's mode before delegating. A caller mode of "f" becomes
			// "fw", while a mode of "r" becomes "rw" and Open rejects it.
			return Open(path, MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(mode, "w", 473, 'Ǡ'), overwrite);
		}

		public void Move(string source, string destination)
		{
			// Both URLs are parsed before any request is made, so a missing SharedKey on either
			// side throws before data is read.
			AzureFileService.StorageLocation sourceLocation = this.ParseLocation(source);
			AzureFileService.StorageLocation destinationLocation = this.ParseLocation(destination);
			AzureFileService.StorageRequest request = new AzureFileService.StorageRequest(sourceLocation);
			using (System.IO.Stream input = request.OpenReadStream())
			{
				using (System.IO.Stream output = new AzureFileService.StorageWriteStream(destinationLocation))
				{
					// The GET response is copied into a write stream in 4096-byte blocks until a
					// read returns zero. Both streams are disposed in reverse order of opening.
					byte[] buffer = new byte[4096];
					int count;
					while ((count = StreamFileHelper.ReadBlock<System.IO.Stream>(input, buffer, 0, buffer.Length, 90, 14)) > 0)
					{
						ChunkWriter.WriteChunks<System.IO.Stream>(output, buffer, 0, count, 946, 1003);
					}
				}
			}
		}

		public void Delete(string path)
		{
			// A single DELETE on the parsed location. The response is closed inside
			// DeleteResource, and errors propagate as MIRORELException.
			AzureFileService.StorageRequest request = new AzureFileService.StorageRequest(this.ParseLocation(path));
			request.DeleteResource();
		}

		public void CreateDir(string path)
		{
			// Creates the share at the full location, not its parent. Unlike
			// CreateParentDirectory, a failure here propagates to the caller.
			AzureFileService.StorageRequest request = new AzureFileService.StorageRequest(this.ParseLocation(path));
			request.CreateShare();
		}

		public string GetFileName(string path)
		{
			// Works on a plain Uri built from the raw path, without ParseLocation. No SharedKey is
			// needed and the mscs scheme is not rewritten.
			System.Uri uri = new System.Uri(path);
			return MelmeTro.includes.infoModal_rst.GetPathPart<string>(UriPathElement.GetUriPath<System.Uri>(uri, 1, 121), 252, 196);
		}

		public long GetLastModified(string path)
		{
			AzureFileService.StorageRequest request = new AzureFileService.StorageRequest(this.ParseLocation(path));
			// A HEAD request supplies the last-modified value. The response is closed before the
			// value is converted, so no connection stays open during conversion.
			System.Net.HttpWebResponse response = request.GetProperties();
			System.DateTime modified = CacheCommandBase.GetLastModified<System.Net.HttpWebResponse>(response, 86, 'E');
			response.Close();
			modified = AsymmetricKeyBase2.ParseUtcTime(ref modified, 'Ů', 'Ů');
			return PathUtil.ConvertTicks(modified.Ticks);
		}

		/// <summary>
		/// Any exception from the PUT is discarded, which lets Open go ahead when the parent share
		/// is already there.
		/// </summary>
		private void CreateParentDirectory(AzureFileService.StorageLocation location)
		{
			try
			{
				AzureFileService.StorageRequest request = new AzureFileService.StorageRequest(location);
				request.CreateShare();
			}
			catch (System.Exception)
			{
			}
		}

		private AzureFileService.StorageLocation ParseLocation(string path)
		{
			System.UriBuilder builder = new System.UriBuilder(path);
			if (MelmeTro.unauth_rst.StringsEqual<string, string>(ResourceLocator.ExtractScheme<System.UriBuilder>(builder, 956, 'ϱ'), "mscs", 506, 388))
			{
				MelmeTro.BeldeVio.ListFormatters.SetScheme<string, System.UriBuilder>(builder, System.Uri.UriSchemeHttp, 907, 938);
			}
			else if (MelmeTro.unauth_rst.StringsEqual<string, string>(ResourceLocator.ExtractScheme<System.UriBuilder>(builder, 201, '\u0084'), SecureProviderPrefix, 189, 195))
			{
				builder.Scheme = System.Uri.UriSchemeHttps;
			}
			return new AzureFileService.StorageLocation(builder.ToString());
		}

		private void ValidateMode(string mode)
		{
			// Read and write together are refused because one StorageRequest carries only one HTTP
			// method. Any '+' is refused as append.
			if (ResponseState.FindCharIndex<string>(mode, 'r', 'Ƞ', 'Ȝ') >= 0 && ResponseState.FindCharIndex<string>(mode, 'w', 'ƪ', 'Ɩ') >= 0)
			{
				throw new MelmeTro.MIRORELException("mscs:FileService", "Opening a file in Read/Write mode is not supported.");
			}
			if (ResponseState.FindCharIndex<string>(mode, '+', 'U', 'i') >= 0)
			{
				throw new MelmeTro.MIRORELException("mscs:FileService", "Append mode is not supported at this time.");
			}
		}

		/// <summary>
		/// Holds the parsed target of one request. Share name, host, scheme, port and path feed
		/// ToUri and the canonical resource used for signing. The account key and content type come
		/// from the query string.
		/// </summary>
		internal sealed class StorageLocation
		{
			/// <summary>
			/// Host ending that marks a host-style address, where the share name is taken from the
			/// first host label rather than the path.
			/// </summary>
			private const string HostSuffix = ".core.windows.net";
			private string host;
			private string scheme = System.Uri.UriSchemeHttp;
			private string shareName;
			private bool isHostStyle;
			private execmodel.ServerSourcePath.LocationData data;

			public StorageLocation(string url)
			{
				// The LocationData is created and its Path set to "" before parsing, so Path is
				// never null even if parsing stops early.
				data = new execmodel.ServerSourcePath.LocationData();
				data.Path = "";
				System.Uri uri = new System.Uri(url);
				this.host = ProviderSession.ExtractHost<System.Uri>(uri, 607, 585);
				data.Port = SessionBase2.GetPort<System.Uri>(uri, 246, 'Ý');
				this.scheme = uri.Scheme;
				SetPath(UriPathElement.GetUriPath<System.Uri>(uri, 348, 292));
				// ParseQuery runs last and throws when SharedKey is absent. Every URL given to
				// this constructor must therefore carry a key.
				this.ParseQuery(uri);
			}

			public StorageLocation()
			{
				data = new execmodel.ServerSourcePath.LocationData();
				data.Path = "";
			}

			public string ShareName
			{
				get
				{
					return shareName;
				}
			}

			public string AccountKey
			{
				get
				{
					return data.AccountKey;
				}
			}

			public string Path
			{
				get
				{
					return data.Path;
				}
			}

			public string Component
			{
				get
				{
					return data.Component;
				}
				set
				{
					data.Component = value;
				}
			}

			public string ContentType
			{
				get
				{
					return data.ContentType;
				}
			}

			/// <summary>
			/// Example: a Component of "list" yields "?comp=list". An unset or empty Component
			/// yields "", which leaves both the URI and the signed resource without a query.
			/// </summary>
			public string BuildQueryString()
			{
				if (!NameValidator.IsNullOrEmpty<string>(data.Component, 343, 'ŭ'))
				{
					return MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("?comp=", Component, 709, '˼');
				}
				return "";
			}

			/// <summary>
			/// Copies host, scheme, port, share name and key, and trims the path to its parent.
			/// Example: "/docs/sub/a.txt" becomes "/docs/sub". Both "/a.txt" (index 0) and a path
			/// with no '/' become "". Component and ContentType are not copied.
			/// </summary>
			public AzureFileService.StorageLocation Clone()
			{
				AzureFileService.StorageLocation copy = new AzureFileService.StorageLocation();
				copy.shareName = shareName;
				copy.data.Port = data.Port;
				copy.data.AccountKey = data.AccountKey;
				copy.host = this.host;
				copy.scheme = this.scheme;
				int index = MelmeTro.Formatters.SqrtFormatter.LastIndexOfChar<string>(data.Path, '/', 15, 51);
				if (index > 0)
				{
					copy.data.Path = Annotation.SliceText<string>(data.Path, 0, index, 293, 'ſ');
				}
				else
				{
					copy.data.Path = "";
				}
				return copy;
			}

			public System.Uri ToUri()
			{
				// Rebuilds the request URI from the parsed parts plus the comp query. Any other
				// query parameters, including SharedKey, are not carried over.
				System.UriBuilder builder = new System.UriBuilder();
				NamedList.SetHost<System.UriBuilder, string>(builder, this.host, 'æ', 218);
				builder.Scheme = this.scheme;
				MelmeTro.Formatters.odataFilterHasColumn.SetUriPort<System.UriBuilder>(builder, data.Port, '˼', 713);
				AsnNode.SetPath<string, System.UriBuilder>(builder, data.Path, 345, 'ļ');
				builder.Query = BuildQueryString();
				return builder.Uri;
			}

			private void SetPath(string path)
			{
				// Host-style detection runs first, and the path-based share name is only used when
				// it fails. The full original path is stored either way.
				isHostStyle = ParseAccountFromHost();
				data.Path = path;
				if (!isHostStyle)
				{
					// Path style: a leading '/' is dropped and the share name is the text before
					// the next '/'. Example: "/docs/a.txt" gives "docs". With "/docs" alone the
					// index is -1 and shareName stays null.
					if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(path, "/", 439, 415))
					{
						path = SyncStatusTable.SubstringFrom<string>(path, 1, 630, 635);
					}
					int index = ResponseState.FindCharIndex<string>(path, '/', '˒', 'ˮ');
					if (index > 0)
					{
						shareName = path.Substring(0, index);
					}
				}
			}

			private bool ParseAccountFromHost()
			{
				if (DsaPrivateKey.EndsWith<string, string>(this.host, HostSuffix, System.StringComparison.CurrentCultureIgnoreCase, 169, 227))
				{
					// The host minus the suffix is cut at its first '.'. Example:
					// "acct.file.core.windows.net" leaves "acct.file", giving shareName "acct" and
					// true. Plain "acct.core.windows.net" leaves "acct", which has no '.', so it
					// returns false.
					string prefix = Annotation.SliceText<string>(this.host, 0, ValueHelper.MeasureStringLength<string>(this.host, 513, 532) - ValueHelper.MeasureStringLength<string>(HostSuffix, 169, 188), 664, '˂');
					int index = ResponseState.FindCharIndex<string>(prefix, '.', '̳', '̏');
					if (index > 0)
					{
						shareName = prefix.Substring(0, index);
						return true;
					}
				}
				return false;
			}

			private void ParseQuery(System.Uri uri)
			{
				// The query is split on '&'. Only ContentType and SharedKey are kept, and a
				// repeated name overwrites the earlier value.
				System.Collections.ArrayList pairs = NameValuePair.Parse(MelmeTro.help.odata.CalviLia_p_SSLServerCert_rst.GetUriPart<System.Uri>(uri, 234, 151), '&');
				System.Collections.IEnumerator enumerator = (System.Collections.IEnumerator)MelmeTro.help.odata.pg_op_xmlclose_rst.GetArrayEnumerator<System.Collections.ArrayList>((ObjectStack2)(object)pairs, 'Ɋ', 589);
				try
				{
					while (enumerator.MoveNext())
					{
						NameValuePair pair = (NameValuePair)enumerator.Current;
						if (pair.MatchesName("ContentType"))
						{
							data.ContentType = pair.GetValue();
						}
						else if (pair.MatchesName("SharedKey"))
						{
							data.AccountKey = pair.GetValue();
						}
					}
				}
				finally
				{
					System.IDisposable disposable = enumerator as System.IDisposable;
					if (disposable != null)
					{
						disposable.Dispose();
					}
				}
				if (NameValidator.IsNullOrEmpty<string>(data.AccountKey, 409, 'ƣ'))
				{
					throw new MelmeTro.MIRORELException("mscs:FileService", "The Azure SharedKey is required on the query string");
				}
				// The key is passed through DecodeString with ' ' and '+' after the presence
				// check. ComputeSignature later Base64-decodes this result as the HMAC key.
				data.AccountKey = ByteTransforms.DecodeString<string>(data.AccountKey, ' ', '+', 969, 'Ϗ');
			}
		}

		/// <summary>
		/// Wraps one HttpWebRequest for one location. Each public operation sets the method on the
		/// request made in the constructor and sends it, so each instance is good for a single
		/// call.
		/// </summary>
		private sealed class StorageRequest
		{
			public const string AuthorizationHeader = "Authorization";
			public const string SharedKeyScheme = "SharedKey";
			public const string MsHeaderPrefix = "x-ms-";
			public const string PublicAccessHeader = "x-ms-prop-publicaccess";
			public const string DateHeader = "x-ms-date";
			private AzureFileService.StorageLocation location;
			private MelmeTro.Formatters.degrees.WebExchange exchange = new MelmeTro.Formatters.degrees.WebExchange();

			public StorageRequest(AzureFileService.StorageLocation location)
			{
				this.location = location;
				CreateRequest();
			}

			private void CreateRequest()
			{
				exchange.Request = (System.Net.HttpWebRequest)RssControlBuilder.CreateWebRequest<System.Uri>(location.ToUri(), 434, 481);
				// HttpWebRequest.Timeout is in milliseconds, so this allows 500 seconds before a
				// WebException with no response.
				exchange.Request.Timeout = 500000;
			}

			public System.IO.Stream OpenReadStream()
			{
				dbops.DB2DataAccess.Db2DdlModifier.SetRequestMethod<string, System.Net.WebRequest>(exchange.Request, "GET", 'Ʉ', 518);
				Send();
				return (System.IO.Stream)MelmeTro.includes.api_security_rst.GetResponseStream<System.Net.WebResponse>(exchange.Response, '͜', 838);
			}

			/// <summary>
			/// Sets PUT and an optional content type, then returns the request body stream. Send is
			/// not called here, so no date or Authorization header is added by this method.
			/// </summary>
			public System.IO.Stream OpenWriteStream()
			{
				dbops.DB2DataAccess.Db2DdlModifier.SetRequestMethod<string, System.Net.WebRequest>(exchange.Request, "PUT", 'ļ', 382);
				if (!NameValidator.IsNullOrEmpty<string>(location.ContentType, 286, 'Ĥ'))
				{
					MelmeTro.FeedOps.Range.SetContentType<string, System.Net.WebRequest>(exchange.Request, location.ContentType, 14, 108);
				}
				return exchange.Request.GetRequestStream();
			}

			public System.Net.HttpWebResponse GetProperties()
			{
				dbops.DB2DataAccess.Db2DdlModifier.SetRequestMethod<string, System.Net.WebRequest>(exchange.Request, "HEAD", 'ɝ', 543);
				Send();
				return exchange.Response as System.Net.HttpWebResponse;
			}

			public void DeleteResource()
			{
				dbops.DB2DataAccess.Db2DdlModifier.SetRequestMethod<string, System.Net.WebRequest>(exchange.Request, "DELETE", '\u0380', 962);
				Send();
				exchange.Response.Close();
			}

			public void CreateShare()
			{
				dbops.DB2DataAccess.Db2DdlModifier.SetRequestMethod<string, System.Net.WebRequest>(exchange.Request, "PUT", 'ͼ', 830);
				// Marks the new share public through the x-ms-prop-publicaccess header. That
				// header starts with x-ms-, so it is also included in the signed canonical
				// headers.
				EntryInfo.SetValue<string, System.Collections.Specialized.NameValueCollection, string>(ByteStream.GetRequestHeaders<System.Net.WebRequest>(exchange.Request, 'ͼ', 887), AzureFileService.StorageRequest.PublicAccessHeader, "true", 645, 730);
				// An explicit zero length makes the PUT go out with an empty body.
				exchange.Request.ContentLength = 0L;
				Send();
				exchange.Response.Close();
			}

			public void Send()
			{
				System.Net.WebHeaderCollection headers = ByteStream.GetRequestHeaders<System.Net.WebRequest>(exchange.Request, 'Ͷ', 893);
				System.DateTime now = SystemClock.GetNow(';', 45);
				// The date header is set before SignRequest, so it appears among the canonical
				// x-ms- headers that are signed. "R" gives the RFC 1123 date form.
				EntryInfo.SetValue<string, System.Collections.Specialized.NameValueCollection, string>(headers, DateHeader, CertificateStoreManager.FormatTimestamp<string>(ref now, "R", 411, 'ƫ'), 640, 735);
				this.SignRequest();
				try
				{
					exchange.Response = (System.Net.HttpWebResponse)SignatureInfoBuilder.GetWebResponse<System.Net.WebRequest>(exchange.Request, 213, 132);
				}
				catch (System.Net.WebException ex)
				{
					// Every WebException is turned into a service error parsed from the response
					// body. A failure with no response, such as a timeout, is reported with the
					// exception's own message.
					if (ex.Response == null)
					{
						throw new MelmeTro.MIRORELException("rd:FileService", ex.Message);
					}
					throw this.CreateError(ex.Response);
				}
			}

			private void SignRequest()
			{
				// With no account key the request is sent unsigned. ParseQuery already throws on
				// an empty key, so a parsed location always reaches the signing branch.
				if (!NameValidator.IsNullOrEmpty<string>(location.AccountKey, 89, 'c'))
				{
					System.Text.StringBuilder canonical = new System.Text.StringBuilder();
					// The builder returned by each append is the same StringBuilder as canonical,
					// which is why canonical.ToString() later holds the whole text. Newlines
					// separate the parts, followed by the canonical headers and resource.
					System.Text.StringBuilder chain = MelmeTro.Formatters.json_count.AppendText<string, System.Text.StringBuilder>(canonical, EventWorker.LookupText<System.Net.WebRequest>(exchange.Request, 394, 407), 433, 509);
					chain = CacheEntry4.AppendChar<System.Text.StringBuilder>(chain, '\n', 'ǒ', 417);
					chain = CacheEntry4.AppendChar<System.Text.StringBuilder>(chain, '\n', 'ε', 966);
					chain = MelmeTro.Formatters.json_count.AppendText<string, System.Text.StringBuilder>(chain, QueryCommand.GetContentType<System.Net.WebRequest>(exchange.Request, 869, 852), 992, 940);
					chain = CacheEntry4.AppendChar<System.Text.StringBuilder>(chain, '\n', 'ǋ', 440);
					chain = CacheEntry4.AppendChar<System.Text.StringBuilder>(chain, '\n', 'Ĭ', 351);
					chain.Append(BuildCanonicalHeaders()).Append(BuildCanonicalResource());
					// The header has the form "SharedKey <share>:<base64 hmac>", with the
					// location's share name used as the name before the colon.
					exchange.Request.Headers["Authorization"] = string.Concat("SharedKey ", location.ShareName, ":", ComputeSignature(canonical.ToString()));
				}
			}

			private string BuildCanonicalHeaders()
			{
				System.Collections.Generic.List<string> names = new System.Collections.Generic.List<string>();
				System.Collections.IEnumerator enumerator = MelmeTro.help.odata.pg_serveriis7dot5_rst.GetKeys<System.Collections.Specialized.NameObjectCollectionBase>(ByteStream.GetRequestHeaders<System.Net.WebRequest>(exchange.Request, 'ʁ', 650), 'Ǐ', 'ǎ').GetEnumerator();
				try
				{
					while (enumerator.MoveNext())
					{
						string name = (string)enumerator.Current;
						// Only headers starting with "x-ms-" are signed. They are sorted so the
						// canonical text is built in a fixed order.
						if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(name, "x-ms-", 836, 876))
						{
							names.Add(name);
						}
					}
				}
				finally
				{
					System.IDisposable disposable = enumerator as System.IDisposable;
					if (disposable != null)
					{
						disposable.Dispose();
					}
				}
				names.Sort();
				System.Text.StringBuilder builder = new System.Text.StringBuilder();
				for (int index = 0; index < names.Count; index++)
				{
					string value = RsaReaderKey.LookupValue<string, System.Collections.Specialized.NameValueCollection>(ByteStream.GetRequestHeaders<System.Net.WebRequest>(exchange.Request, '˳', 760), names[index], 847, '̇');
					CacheEntry4.AppendChar<System.Text.StringBuilder>(MelmeTro.Formatters.json_count.AppendText<string, System.Text.StringBuilder>(builder, MelmeTro.includes.infoModal_rst.GetPathPart<string>(names[index], 874, 861), 206, 130), ':', 'ͥ', 790);
					// Each line is "name:value\n", with CRLF, CR and LF inside values turned into
					// single spaces. Example: "x-ms-date:<date>\nx-ms-prop-publicaccess:true\n".
					value = DistinguishedNameWrapper.TrimLeadingChars<string>(value, new char[0], 138, 158);
					value = ItemCollector2.ReplaceText<string, string, string>(value, "\r\n", " ", 971, 899);
					value = ItemCollector2.ReplaceText<string, string, string>(value, "\r", " ", 397, 453);
					value = value.Replace("\n", " ");
					builder.Append(value).Append('\n');
				}
				return builder.ToString();
			}

			private string BuildCanonicalResource()
			{
				// Example: share "docs" with path "/docs/a.txt" and no component gives
				// "/docs/docs/a.txt". A path lacking a leading '/' gets one inserted, and an empty
				// path leaves just "/docs" plus any comp query.
				string resource = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("/", location.ShareName, 551, 'Ȟ');
				string path = location.Path;
				if (!NameValidator.IsNullOrEmpty<string>(path, 363, 'ő'))
				{
					if (!MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(path, "/", 70, 110))
					{
						resource = ColumnVisitor.ConcatToString<object, object>(resource, '/', 236, 160);
					}
					resource = string.Concat(resource, path);
				}
				return string.Concat(resource, location.BuildQueryString());
			}

			private string ComputeSignature(string text)
			{
				// The decoded key feeds HMACSHA256. The text is encoded to bytes, hashed, and the
				// hash is returned as Base64 for the Authorization header.
				byte[] key = CertificateFileLoader.DecodeBase64<string>(location.AccountKey, 246, '\u00A0');
				using (System.Security.Cryptography.HMACSHA256 hmac = new System.Security.Cryptography.HMACSHA256(key))
				{
					byte[] payload = MelmeTro.AppOps.GetAPIRequestLogs.EncodeBytes<string, System.Text.Encoding>(CryptoHelper2.SelectEncoding('ĩ', 'Ő'), text, 317, 309);
					return EvdeFen.Sql.ProxyIDataAccess.ToBase64Text(ReplaySocket.ComputeKeyedHash<System.Security.Cryptography.HashAlgorithm>(hmac, payload, 775, 781), 989, 'Ϊ');
				}
			}

			private System.Exception CreateError(System.Net.WebResponse response)
			{
				string code = null;
				string message = null;
				using (System.IO.Stream stream = (System.IO.Stream)MelmeTro.includes.api_security_rst.GetResponseStream<System.Net.WebResponse>(response, 'ſ', 357))
				{
					using (System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(stream))
					{
						// DTDs are ignored and no resolver is set, so parsing the error body
						// fetches no external resources.
						reader.DtdProcessing = System.Xml.DtdProcessing.Ignore;
						reader.XmlResolver = null;
						while (FeedOperationBase.ReadXmlNodes<System.Xml.XmlReader>(reader, 'ɂ', 'Ȣ'))
						{
							if (MelmeTro.help.odata.MirorelAdvancedHelpPage.ReadNodeType<System.Xml.XmlReader>(reader, 'ɨ', 'ȣ') != System.Xml.XmlNodeType.Element)
							{
								continue;
							}
							string name = DsaSplitKey.ReadLocalName<System.Xml.XmlReader>(reader, '̆', 795);
							if (name == null)
							{
								continue;
							}
							// Element names are matched only as "code" or "Code". Reading the text
							// advances the reader, and when it does not land on an element it is
							// moved toward the "Message" sibling before the message text is read.
							if (!MelmeTro.unauth_rst.StringsEqual<string, string>(name, "code", 776, 886) && !MelmeTro.unauth_rst.StringsEqual<string, string>(name, "Code", 386, 508))
							{
								continue;
							}
							code = CompressedArchive.ReadElementText<System.Xml.XmlReader>(reader, 536, 'ɘ');
							if (MelmeTro.help.odata.MirorelAdvancedHelpPage.ReadNodeType<System.Xml.XmlReader>(reader, 'ɀ', 'ȋ') != System.Xml.XmlNodeType.Element)
							{
								DotStuffingReader.SkipToNextSibling<System.Xml.XmlReader, string>(reader, "Message", 264, 287);
							}
							message = CompressedArchive.ReadElementText<System.Xml.XmlReader>(reader, 955, 'ϻ');
						}
					}
				}
				// A later code element overwrites an earlier one. With no code element found both
				// values stay null and the text becomes "() ".
				return new MelmeTro.MIRORELException("rd:FileService", string.Format("({0}) {1}", code, message));
			}
		}
	}
}
