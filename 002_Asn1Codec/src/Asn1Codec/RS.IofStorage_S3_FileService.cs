/*
 * Reads, writes, moves, deletes and dates objects in Amazon S3. The objects are addressed by URIs
 * whose scheme is s3 (sent over HTTP) or s3s (sent over HTTPS). Each public method turns its URI
 * into an S3Location, which splits out the host, bucket and path and the AccessKey, SecretKey and
 * ContentType query parameters. The method then builds a fresh S3Request for that location.
 * S3Request sets the HTTP method, adds an x-amz-date header, signs the request with HMAC-SHA1 over
 * the S3 string-to-sign and sends it. When S3 answers with an error body, S3Request turns that
 * body into a MIRORELException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using MelmeTro;

namespace Asn1Codec
{
    internal sealed partial class S3FileService : MIRORELFileService
    {
        /// <summary>
        /// These are the mode characters checked by Open and ValidateMode, and a mode may combine
        /// them: for example "wf" creates the bucket root and then returns a write stream.
        /// </summary>
        public const char ReadFlag = 'r';
        public const char WriteFlag = 'w';
        public const char AppendFlag = '+';
        public const char FolderFlag = 'f';
        /// <summary>
        /// GetLocation maps these URI schemes to HTTP and HTTPS before the location is parsed.
        /// </summary>
        public const string ServiceName = "s3";
        public const string SecureServiceName = "s3s";

        /// <summary>
        /// The mode is validated first, so "rw" or any '+' fails before any network call. With 'f',
        /// the bucket root is PUT first and any failure there is ignored. Then 'r' returns the body
        /// of a signed GET, and any other mode returns an S3ObjectStream for writing at the same
        /// location. A missing object surfaces as the MIRORELException built from S3's error body.
        /// </summary>
        public Stream Open(string resName, string mode, bool bThrowNotFound)
        {
            ValidateMode(mode);
            S3Location location = GetLocation(resName);
            if (mode.IndexOf(FolderFlag) >= 0)
            {
                TryCreateFolder(location.CreateRoot());
            }
            if (mode.IndexOf(ReadFlag) >= 0)
            {
                S3Request request = new S3Request(location);
                return request.PerformGetRequest();
            }
            else
            {
                return new S3ObjectStream(location);
            }
        }

        /// <summary>
        /// Appending 'w' sends Open down its write branch. A mode that already holds 'r' becomes
        /// "rw" and is rejected by ValidateMode.
        /// </summary>
        public Stream OpenWrite(string resName, string mode, bool bThrowNotFound)
        {
            return Open(resName, mode + "w", bThrowNotFound) as Stream;
        }

        /// <summary>
        /// Copies by streaming the source's GET body into a write stream on the target in 4096-byte
        /// chunks, so the whole object is never held in memory. The nested using blocks dispose the
        /// write stream before the read stream.
        /// </summary>
        public void Move(string from, string to)
        {
            S3Location source = GetLocation(from);
            S3Location target = GetLocation(to);
            S3Request request = new S3Request(source);
            using (Stream input = request.PerformGetRequest())
            {
                using (Stream output = new S3ObjectStream(target))
                {
                    byte[] buffer = new byte[4096];
                    int read;
                    while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        output.Write(buffer, 0, read);
                    }
                }
            }
        }

        /// <summary>
        /// Sends a signed DELETE for the object and closes the response. An S3 error status comes
        /// back as a MIRORELException.
        /// </summary>
        public void Delete(string c)
        {
            S3Location location = GetLocation(c);
            S3Request request = new S3Request(location);
            request.DeleteResource();
        }

        /// <summary>
        /// Sends a signed PUT with an empty body to the given location.
        /// </summary>
        public void CreateDir(string c)
        {
            S3Location location = GetLocation(c);
            S3Request request = new S3Request(location);
            request.CreateFolder();
        }

        /// <summary>
        /// Parses c straight into a Uri, without the s3/s3s scheme mapping that GetLocation does,
        /// and returns a part taken from its path.
        /// </summary>
        public string GetFileName(string c)
        {
            Uri ltUri = new Uri(c);
            return MelmeTro.includes.infoModal_rst.GetPathPart<string>(UriPathElement.GetUriPath<System.Uri>(ltUri, 489, 401), 544, 536);
        }

        /// <summary>
        /// A HEAD request fetches only the headers, so the object body is never downloaded. The
        /// using block disposes the response after the last-modified value is read and converted.
        /// </summary>
        public long GetLastModified(string c)
        {
            S3Location location = GetLocation(c);
            S3Request request = new S3Request(location);
            using (HttpWebResponse response = request.PerformHeadRequest())
            {
                DateTime lastModified = CacheCommandBase.GetLastModified<HttpWebResponse>(response, 816, '̣');
                lastModified = AsymmetricKeyBase2.ParseUtcTime(ref lastModified, 'ͤ', 'ͤ');
                return PathUtil.ConvertTicks(lastModified.Ticks);
            }
        }

        /// <summary>
        /// Swallows every exception, so a root that already exists or cannot be created does not
        /// stop Open from going on to its read or write.
        /// </summary>
        private void TryCreateFolder(S3Location c)
        {
            try
            {
                S3Request request = new S3Request(c);
                request.CreateFolder();
            }
            catch
            {
            }
        }

        private S3Location GetLocation(string c)
        {
            UriBuilder lub = new UriBuilder(c);
            if (MelmeTro.unauth_rst.StringsEqual<string, string>(ResourceLocator.ExtractScheme<System.UriBuilder>(lub, 581, 'Ȉ'), ServiceName, 286, 352))
            {
                MelmeTro.BeldeVio.ListFormatters.SetScheme<string, System.UriBuilder>(lub, Uri.UriSchemeHttp, 28, 61);
            }
            else
            if (MelmeTro.unauth_rst.StringsEqual<string, string>(ResourceLocator.ExtractScheme<System.UriBuilder>(lub, 94, '\u0013'), SecureServiceName, 894, 768))
            {
                lub.Scheme = Uri.UriSchemeHttps;
            }
            return new S3Location(lub.ToString());
        }

        /// <summary>
        /// Rejects a mode that holds both 'r' and 'w', and any mode that holds '+'. All other
        /// characters, including unknown ones, are let through.
        /// </summary>
        private void ValidateMode(string c)
        {
            if (ResponseState.FindCharIndex<string>(c, 'r', 'Ù', 'å') >= 0 && ResponseState.FindCharIndex<string>(c, 'w', 'Ʉ', 'ɸ') >= 0)
            {
                throw new MelmeTro.MIRORELException("s3:FileService", "Opening a file in Read/Write mode is not supported");
            }
            if (ResponseState.FindCharIndex<string>(c, '+', 'Ȍ', 'Ȱ') >= 0)
            {
                throw new MelmeTro.MIRORELException("s3:FileService", "Append mode not supported at this time");
            }
        }

        /// <summary>
        /// Parsed form of an S3 URI. The bucket, secret key, resource path, Comp, port and
        /// virtual-hosted flag live in state under its fields Key, Iv, Alias, Label, Position and
        /// Enabled. The host, scheme, access key and content type are plain fields.
        /// </summary>
        internal sealed class S3Location
        {
            private const string HostSuffix = ".s3.amazonaws.com";
            private string host;
            private string accessKey;
            private string contentType;
            private string scheme = Uri.UriSchemeHttp;

            private SymmetricCipher2.PendingState state;

            /// <summary>
            /// d must be an absolute URI, since Uri throws on a relative one. host has to be set
            /// before ExtractUriInfo, which reads it to detect a virtual-hosted bucket.
            /// ParseQueryString then throws if either key is missing.
            /// </summary>
            public S3Location(string d)
            {
                state.Alias = "";
                Uri lth = new Uri(d);
                this.host = lth.Host;
                this.scheme = lth.Scheme;
                state.Position = lth.Port;
                ExtractUriInfo(UriPathElement.GetUriPath<System.Uri>(lth, 799, 871));
                ParseQueryString(lth);
            }

            /// <summary>
            /// Empty instance for CreateRoot to fill field by field; Resource starts as an empty
            /// string, not null.
            /// </summary>
            public S3Location()
            {
                state.Alias = "";
            }

            public string Bucket
            {
                get
                {
                    return state.Key;
                }
            }

            public string SecretKey
            {
                get
                {
                    return state.Iv;
                }
            }

            public string AccessKey
            {
                get
                {
                    return accessKey;
                }
            }

            public string Resource
            {
                get
                {
                    return state.Alias;
                }
            }

            public string Comp
            {
                get
                {
                    return state.Label;
                }
                set
                {
                    state.Label = value;
                }
            }

            public bool VirtualHosted
            {
                get
                {
                    return state.Enabled;
                }
            }

            public string ContentType
            {
                get
                {
                    return contentType;
                }
            }

            /// <summary>
            /// Only the comp sub-resource reaches the request URI and the signed resource. For Comp
            /// "acl" this returns "?comp=acl"; otherwise it returns an empty string.
            /// </summary>
            public string GetQuery()
            {
                if (!string.IsNullOrEmpty(state.Label))
                {
                    return "?comp=" + Comp;
                }
                else
                {
                    return "";
                }
            }

            /// <summary>
            /// Copies the bucket, port, keys and host, and points Resource at the bucket root ("/",
            /// or "/bucket/" when the bucket is in the path) so the request
            /// targets the bucket itself; content type and Comp are not copied.
            /// </summary>
            public S3Location CreateRoot()
            {
                S3Location llbk = new S3Location();
                llbk.state.Key = state.Key;
                llbk.state.Position = state.Position;
                llbk.state.Iv = state.Iv;
                llbk.accessKey = AccessKey;
                llbk.host = this.host;
                llbk.scheme = this.scheme;
                llbk.state.Enabled = state.Enabled;
                llbk.state.Alias = state.Enabled ? "/" : "/" + state.Key + "/";
                return llbk;
            }

            /// <summary>
            /// Rebuilds the request URI from the parsed parts. The key and ContentType parameters
            /// of the original query are dropped, and only the comp query is kept.
            /// </summary>
            public Uri GetUri()
            {
                UriBuilder ltb = new UriBuilder();
                ltb.Scheme = this.scheme;
                ltb.Host = this.host;
                ltb.Port = state.Position;
                ltb.Path = state.Alias;
                ltb.Query = this.GetQuery();
                return ltb.Uri;
            }

            /// <summary>
            /// For a virtual-hosted bucket, the bucket comes from the host and Resource is the
            /// whole path. For path-style, Resource keeps the whole path, bucket included, and the
            /// bucket is the text between the leading '/' and the next one, so "/logs/a/b.txt"
            /// gives "logs". A path with no second '/', such as "/logs", leaves Bucket unset.
            /// </summary>
            private void ExtractUriInfo(string pstrPath)
            {
                state.Enabled = IsVirtualHostedBucket();
                state.Alias = pstrPath;
                if (!state.Enabled)
                {
                    if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(pstrPath, "/", 477, 501))
                    {
                        pstrPath = SyncStatusTable.SubstringFrom<string>(pstrPath, 1, 568, 565);
                    }
                    int loPos = pstrPath.IndexOf('/');
                    if (loPos > 0)
                    {
                        state.Key = pstrPath.Substring(0, loPos);
                    }
                }
            }

            /// <summary>
            /// Also stores the bucket as a side effect. Host "logs.s3.amazonaws.com" matches the
            /// suffix, compared ignoring case, and yields bucket "logs".
            /// </summary>
            private bool IsVirtualHostedBucket()
            {
                if (this.host.EndsWith(HostSuffix, StringComparison.CurrentCultureIgnoreCase))
                {
                    state.Key = this.host.Substring(0, this.host.Length - HostSuffix.Length);
                    return true;
                }
                else
                {
                    return false;
                }
            }

            /// <summary>
            /// Scans every name=value pair of the query; SharedKey and SecretKey both fill the
            /// secret key, and when a name repeats, the last value wins. Both keys must end up
            /// non-empty or the constructor throws, so a location without credentials never reaches
            /// the network.
            /// </summary>
            private void ParseQueryString(Uri pu)
            {
                ObjectStack2 pairs = NameValuePair.Parse(MelmeTro.help.odata.CalviLia_p_SSLServerCert_rst.GetUriPart<System.Uri>(pu, 74, 55), '&');
                foreach (NameValuePair kvp in pairs)
                {
                    if (kvp.MatchesName("ContentType"))
                    {
                        contentType = kvp.GetValue();
                    }
                    else if (kvp.MatchesName("SharedKey") || kvp.MatchesName("SecretKey"))
                    {
                        state.Iv = kvp.GetValue();
                    }
                    else
                    {
                        if (kvp.MatchesName("AccessKey"))
                        {
                            accessKey = kvp.GetValue();
                        }
                    }
                }

                if (string.IsNullOrEmpty(state.Iv))
                {
                    throw new MelmeTro.MIRORELException("s3:FileService", "The AWS SecretKey is required on the query string");
                }
                if (string.IsNullOrEmpty(accessKey))
                {
                    throw new MelmeTro.MIRORELException("s3:FileService", "The AWS AccessKey is required on the query string");
                }

                if (!string.IsNullOrEmpty(state.Iv))
                {
                    // A '+' in the secret key written unescaped in a query string can arrive as a
                    // space, so spaces are turned back into '+' before the key is used for
                    // signing.
                    state.Iv = state.Iv.Replace(' ', '+');
                }
            }
        }

        /// <summary>
        /// One signed HTTP exchange against one S3Location. The HttpWebRequest is created in the
        /// constructor, and each public method then sets the method and sends.
        /// </summary>
        private sealed class S3Request
        {
            public const string AuthorizationHeader = "Authorization";
            public const string AuthScheme = "AWS";
            public const string AmzHeaderPrefix = "x-amz-";
            public const string AmzAclHeader = "x-amz-acl";
            public const string AmzDateHeader = "x-amz-date";
            private S3Location location;
            private MelmeTro.Formatters.degrees.WebExchange exchange = new MelmeTro.Formatters.degrees.WebExchange();

            public S3Request(S3Location c)
            {
                location = c;
                InitWebRequest();
            }

            private void InitWebRequest()
            {
                exchange.Request = (HttpWebRequest)WebRequest.Create(location.GetUri());
                // HttpWebRequest.Timeout is in milliseconds, so this allows 500 seconds for the
                // response.
                exchange.Request.Timeout = 500000;
            }

            /// <summary>
            /// Returns the response body stream, which the caller disposes; the response object
            /// itself stays in exchange.
            /// </summary>
            public Stream PerformGetRequest()
            {
                exchange.Request.Method = "GET";
                PerformCommonRequestChanges();
                return exchange.Response.GetResponseStream();
            }

            /// <summary>
            /// The caller disposes the returned response, as GetLastModified does with its using
            /// block.
            /// </summary>
            public HttpWebResponse PerformHeadRequest()
            {
                exchange.Request.Method = "HEAD";
                PerformCommonRequestChanges();
                return exchange.Response;
            }

            /// <summary>
            /// Sets only the method and, when the location named one, the content type, then opens
            /// the request body stream. PerformCommonRequestChanges is not called here.
            /// </summary>
            public Stream PerformPutRequest()
            {
                exchange.Request.Method = "PUT";
                if (!string.IsNullOrEmpty(location.ContentType))
                {
                    exchange.Request.ContentType = location.ContentType;
                }
                return exchange.Request.GetRequestStream();
            }

            public void DeleteResource()
            {
                exchange.Request.Method = "DELETE";
                PerformCommonRequestChanges();
                exchange.Response.Close();
            }

            public void CreateFolder()
            {
                exchange.Request.Method = "PUT";
                // New folders are created with an empty body.
                exchange.Request.ContentLength = 0L;
                PerformCommonRequestChanges();
                exchange.Response.Close();
            }

            /// <summary>
            /// The x-amz-date header is added before SetSignature so that it is part of the signed
            /// canonical amz headers. A WebException that carries a response, meaning S3 returned
            /// an error status, is replaced by a MIRORELException parsed from the error XML. One
            /// without a response, such as a connection failure or timeout, is rethrown unchanged.
            /// </summary>
            public void PerformCommonRequestChanges()
            {
                exchange.Request.Headers.Add(AmzDateHeader, DateTime.UtcNow.ToString("R"));
                SetSignature();
                try
                {
                    exchange.Response = (HttpWebResponse)exchange.Request.GetResponse();
                }
                catch (WebException ex)
                {
                    if (ex.Response == null)
                    {
                        throw;
                    }
                    throw CreateException(ex.Response);
                }
            }

            /// <summary>
            /// Builds the S3 string-to-sign: the method, an empty Content-MD5 line, the content
            /// type, and an empty Date line, since the time travels in x-amz-date. The canonical
            /// amz headers and the canonical resource follow. A DELETE with no content type
            /// therefore starts "DELETE\n\n\n\n". Nothing is signed when the location has no secret
            /// key.
            /// </summary>
            private void SetSignature()
            {
                if (!string.IsNullOrEmpty(location.SecretKey))
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Append(exchange.Request.Method).Append('\n').Append('\n')
                        .Append(exchange.Request.ContentType).Append('\n').Append('\n')
                        .Append(GetCanonicalAmzHeaders()).Append(GetCanonicalResource());
                    exchange.Request.Headers[AuthorizationHeader] = "AWS " + location.AccessKey + ":" + Sign(sb.ToString());
                }
            }

            /// <summary>
            /// Takes every header that starts with x-amz-, sorted by name, and writes one
            /// "name:value\n" line for each. Any CR, LF or CRLF inside a value becomes a single
            /// space, so each header stays on one line of the signed text.
            /// </summary>
            private string GetCanonicalAmzHeaders()
            {
                List<string> ls = new List<string>();
                foreach (string lkey in exchange.Request.Headers.Keys)
                {
                    if (MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(lkey, AmzHeaderPrefix, 134, 174))
                    {
                        ls.Add(lkey);
                    }
                }
                ls.Sort();

                StringBuilder sb = new StringBuilder();
                int x = 0;
                while (x < ls.Count)
                {
                    string value = exchange.Request.Headers[ls[x]];
                    sb.Append(MelmeTro.includes.infoModal_rst.GetPathPart<string>(ls[x], 372, 323)).Append(':');
                    value = DistinguishedNameWrapper.TrimLeadingChars<string>(value, new char[0], 557, 569);
                    value = value.Replace("\r\n", " ").Replace("\r", " ").Replace("\n", " ");
                    sb.Append(value).Append('\n');
                    x++;
                }
                return sb.ToString();
            }

            /// <summary>
            /// For example, virtual-hosted bucket "logs" with Resource "/a/b.txt" gives
            /// "/logs/a/b.txt"; a path-style Resource already holds the bucket and is used as it
            /// is; a path without a leading '/' gets one added.
            /// </summary>
            private string GetCanonicalResource()
            {
                string resource = location.VirtualHosted ? "/" + location.Bucket : "";
                string path = location.Resource;
                if (!string.IsNullOrEmpty(path))
                {
                    if (!MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(path, "/", 215, 255))
                    {
                        resource = resource + '/';
                    }
                    resource = resource + path;
                }
                // The query is appended so that a comp sub-resource is covered by the signature,
                // for example "/logs/a.txt?comp=acl".
                return resource + location.GetQuery();
            }

            /// <summary>
            /// Computes HMAC-SHA1 keyed with the secret key's bytes over the string-to-sign. The
            /// Base64 result is placed in the Authorization header as "AWS accessKey:signature".
            /// </summary>
            private string Sign(string arq)
            {
                ConsoleOutput.WriteLineToConsole<string>(arq, 'ʵ', 'ʷ');
                byte[] key = MelmeTro.AppOps.GetAPIRequestLogs.EncodeBytes<string, Encoding>(CryptoHelper2.SelectEncoding('ɟ', 'Ȧ'), location.SecretKey, 290, 298);
                using (HMACSHA1 lhmacMgs1 = new HMACSHA1(key))
                {
                    byte[] lmsg = MelmeTro.AppOps.GetAPIRequestLogs.EncodeBytes<string, Encoding>(CryptoHelper2.SelectEncoding('ŝ', 'Ĥ'), arq, 882, 890);
                    return Convert.ToBase64String(lhmacMgs1.ComputeHash(lmsg));
                }
            }

            /// <summary>
            /// Scans the S3 error XML for an element named code or Code and reads its text. If the
            /// reader is not then on an element, it skips ahead to Message before reading that text
            /// as well. A typical result is "(NoSuchKey) The specified key does not exist."; with
            /// no code element both parts are null and the message is just "() ".
            /// </summary>
            private Exception CreateException(WebResponse pex)
            {
                string llsCode = null;
                string llsMsg = null;
                using (Stream stream = pex.GetResponseStream())
                {
                    using (XmlTextReader lxmlRd = new XmlTextReader(stream))
                    {
                        // With no resolver, DTDs or entities referenced in the response body are
                        // not fetched.
                        lxmlRd.XmlResolver = null;
                        while (FeedOperationBase.ReadXmlNodes<System.Xml.XmlReader>(lxmlRd, 'ɩ', 'ȉ'))
                        {
                            if (MelmeTro.help.odata.MirorelAdvancedHelpPage.ReadNodeType<System.Xml.XmlReader>(lxmlRd, 'C', '\u0008') == XmlNodeType.Element)
                            {
                                string name = DsaSplitKey.ReadLocalName<System.Xml.XmlReader>(lxmlRd, 'ɽ', 608);
                                if (name != null)
                                {
                                    if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "code", 560, 590) || MelmeTro.unauth_rst.StringsEqual<string, string>(name, "Code", 846, 816))
                                    {
                                        llsCode = CompressedArchive.ReadElementText<System.Xml.XmlReader>(lxmlRd, 131, 'Ã');
                                        if (MelmeTro.help.odata.MirorelAdvancedHelpPage.ReadNodeType<System.Xml.XmlReader>(lxmlRd, '˟', 'ʔ') != XmlNodeType.Element)
                                        {
                                            DotStuffingReader.SkipToNextSibling<System.Xml.XmlReader, string>(lxmlRd, "Message", 346, 333);
                                        }
                                        llsMsg = CompressedArchive.ReadElementText<System.Xml.XmlReader>(lxmlRd, 137, 'É');
                                    }
                                }
                            }
                        }
                    }
                }
                return new MelmeTro.MIRORELException("s3:FileService", string.Format("({0}) {1}", llsCode, llsMsg));
            }
        }
    }
}
