using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

namespace APIServer
{
    // File service backed by Amazon S3, addressed through s3:// (http) and s3s:// (https) urls.
    // The credentials are passed on the query string of the resource url.
    sealed internal partial class LocalFileService : IFileService
    {
        /// <summary>
        /// Mode letters are looked up anywhere in the mode string, so their order does not matter:
        /// "fw" and "wf" act the same.
        /// </summary>
        public const char ReadMode = 'r';
        public const char WriteMode = 'w';
        public const char AppendMode = '+';
        public const char ForceMode = 'f';
        public const string S3Scheme = "s3";
        public const string S3SecureScheme = "s3s";

        #region IFileService Members

        /// <summary>
        /// With 'f' the bucket is created first and failures are ignored. With 'r' a GET response
        /// stream is returned. Any other mode, including one with neither 'r' nor 'w', returns a
        /// WriteStream for the resource.
        /// </summary>
        public System.IO.Stream OpenRead(string uqid, string mode, bool useCache)
        {
            ValidateMode(mode);
            RInfo info = GetRInfo(uqid);

            // Make sure the bucket exists first
            if (mode.IndexOf(ForceMode) >= 0)
                CreateBucket(info.GetBucketInfo());

            if (mode.IndexOf(ReadMode) >= 0)
            {
                S3Request request = new S3Request(info);
                return request.GetResponseStream();
            }

            return new WriteStream(info);
        }

        public System.IO.Stream OpenWrite(string uqid, string mode, bool useCache)
        {
            // Appending 'w' makes a mode that already holds 'r' fail in ValidateMode, so "r"
            // becomes "rw" and throws. "f" becomes "fw", which creates the bucket and returns a
            // WriteStream.
            object retVal = OpenRead(uqid, mode + "w", useCache);
            
            return retVal as System.IO.Stream;
        }

        public void Copy(string from, string to)
        {
            RInfo fromInfo = GetRInfo(from);
            RInfo toInfo = GetRInfo(to);
            S3Request request = new S3Request(fromInfo);

            // Data moves through in 4 KB chunks rather than being held whole, and both streams are
            // disposed whether the loop ends or throws.
            using (Stream inStream = request.GetResponseStream())
            using (Stream outStream = new WriteStream(toInfo))
            {
                byte[] buffer = new byte[4 * 1024];
                int read;

                while ((read = inStream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    outStream.Write(buffer, 0, read);
                }
            }
        }

        public void Delete(string from)
        {
            object fromREst = GetRInfo(from);
            // Sends a signed DELETE for the resource and closes the response; a service error
            // surfaces as a ServiceException from Send.
            object request = new S3Request(fromREst as RInfo);

            (request as S3Request).Delete();
        }
        
        public void Create(string from)
        {
            object fromREst = GetRInfo(from);
            // Writes an empty, public-read object at the resource path; given a bucket root url,
            // this creates the bucket as CreateBucket does.
            object request = new S3Request(fromREst as RInfo);

            (request as S3Request).PutPublic();
        }

        public string GetFileName(string resource)
        {
            Uri uri = new Uri(resource);

            return System.IO.Path.GetFileName(uri.AbsolutePath);
        }

        public Int64 GetCreated(string resource)
        {
            RInfo info = GetRInfo(resource);
            S3Request request = new S3Request(info);
            // HEAD fetches only headers. The response is closed right after Last-Modified is
            // taken, and that time is converted to UTC before its ticks go to DateUtil.
            HttpWebResponse response = request.Head();
            DateTime timestamp = response.LastModified;
            response.Close();

            timestamp = timestamp.ToUniversalTime();

            return DateUtil.ToTimestamp(timestamp.Ticks);
        }
        #endregion

        // Creates the bucket, ignoring any failure (for example when it already exists)
        private void CreateBucket(RInfo info)
        {
            try
            {
                // The request targets the bucket root built by GetBucketInfo, so the PUT is aimed
                // at the bucket rather than an object inside it.
                S3Request request = new S3Request(info);
                request.PutPublic();
            }
            catch (Exception)
            {
            }
        }

        // Retrieves a converted RInfo object from the resource path
        private RInfo GetRInfo(string resource)
        {
            // Map the s3 schemes to their http counterparts
            UriBuilder url = new UriBuilder(resource);

            if (String.Equals(url.Scheme, S3Scheme))
                url.Scheme = Uri.UriSchemeHttp;
            else if (String.Equals(url.Scheme, S3SecureScheme))
                url.Scheme = Uri.UriSchemeHttps;

            // RInfo parses the rewritten url and throws a ServiceException if either key is
            // missing from its query string.
            return new RInfo(url.ToString());
        }

        // Reading and writing at once and appending are not supported
        private void ValidateMode(string mode)
        {
            // For example, "rw" and "wr" throw, "r+" throws on the append check, and "rf" and "w"
            // pass.
            bool readWrite = mode.IndexOf(ReadMode) >= 0 && mode.IndexOf(WriteMode) >= 0;

            if (readWrite)
                throw new ServiceException("s3:FileService", "Opening a file in Read/Write mode is not supported");
            if (mode.IndexOf(AppendMode) >= 0)
                throw new ServiceException("s3:FileService", "Append mode not supported at this time");
        }
        #region Classes

        /* 
        * Contains the host, bucket, path and credentials of an S3 resource.
        */
        internal sealed class RInfo
        {
            private const string BucketHostSuffix = ".s3.amazonaws.com";

            #region Fields

            private string bucket;
            /// <summary>
            /// Sub-resource name sent as ?comp=value; it is set only through the Comp property and
            /// is not copied by GetBucketInfo.
            /// </summary>
            private string comp;
            private string path;
            private string host;
            private int port;
            private string secretKey;
            private string accessKey;
            private string contentType;
            /// <summary>
            /// True when the bucket came from the host name, false when it is the first path
            /// segment.
            /// </summary>
            private bool virtualHosted;
            private string scheme;

            #endregion

            #region Life and Death

            // Construct from a fully specified public Url with url-encoded credentials
            public RInfo(string url)
            {
                path = "";
                Uri uri = new Uri(url);
                scheme = uri.Scheme;
                host = uri.Host;
                port = uri.Port;
                // ParsePath first checks the host for a bucket, so host must be set before this
                // call.
                ParsePath(uri.AbsolutePath);
                // ParseQuery runs last and throws if either key is absent, so an RInfo built from
                // a url always carries both keys.
                ParseQuery(uri);
            }

            /// <summary>
            /// Used by GetBucketInfo, which fills the fields itself; path starts empty rather than
            /// null.
            /// </summary>
            public RInfo()
            {
                path = "";
            }

            #endregion

            #region Properties

            public String Bucket
            {
                get { return bucket; }
            }

            public String SecretKey
            {
                get { return secretKey; }
            }

            public String AccessKey
            {
                get { return accessKey; }
            }

            public String Path
            {
                get { return path; }
            }

            public String Comp
            {
                get { return comp; }
                set { comp = value; }
            }

            public String ContentType
            {
                get { return contentType; }
            }

            public bool VirtualHosted
            {
                get { return virtualHosted; }
            }

            #endregion

            #region Methods

            // Query string for sub-resource requests
            public string GetQuery()
            {
                // Comp "acl" gives "?comp=acl"; a null or empty comp gives "", so no query is
                // added.
                if (!String.IsNullOrEmpty(comp))
                    return "?comp=" + Comp;

                return "";
            }

            // Create a copy of this RInfo object pointing to the root of the bucket
            public RInfo GetBucketInfo()
            {
                // ContentType and Comp are not copied, so a bucket request has no content type and
                // no sub-resource query.
                RInfo copy = new RInfo();
                copy.bucket = bucket;
                copy.port = port;
                copy.secretKey = secretKey;
                copy.accessKey = AccessKey;
                copy.host = host;
                copy.scheme = scheme;
                copy.virtualHosted = virtualHosted;
                // Either path makes the signed resource "/bucket/".
                copy.path = virtualHosted ? "/" : "/" + bucket + "/";

                return copy;
            }

            public Uri GetUri()
            {
                UriBuilder builder = new UriBuilder();
                builder.Scheme = scheme;
                builder.Host = host;
                builder.Port = port;
                builder.Path = path;
                // Only the comp query is carried over, so the credentials and ContentType from the
                // original query string never appear in the request url.
                builder.Query = GetQuery();

                return builder.Uri;
            }

            /// <summary>
            /// The path is stored with its leading '/' before the local copy is trimmed; the
            /// trimming only feeds the bucket lookup. Path-style "/photos/a.jpg" gives bucket
            /// "photos" and keeps the path "/photos/a.jpg". "/photos" has no second '/', so the
            /// bucket stays null.
            /// </summary>
            private void ParsePath(string path)
            {
                virtualHosted = ParseBucketFromHost();
                this.path = path;

                if (!virtualHosted)
                {
                    if (path.StartsWith("/"))
                        path = path.Substring(1);

                    int index = path.IndexOf('/');
                    if (index > 0)
                        bucket = path.Substring(0, index);
                }
            }

            // The bucket may be given as part of the host name
            private bool ParseBucketFromHost()
            {
                // The suffix check ignores case: host "photos.s3.amazonaws.com" gives bucket
                // "photos" and marks the RInfo virtual-hosted.
                if (host.EndsWith(BucketHostSuffix, StringComparison.CurrentCultureIgnoreCase))
                {
                    bucket = host.Substring(0, host.Length - BucketHostSuffix.Length);
                    return true;
                }

                return false;
            }

            private void ParseQuery(Uri uri)
            {
                // SharedKey and SecretKey both set the secret key, and a later match overwrites an
                // earlier one.
                foreach (QueryParameter param in QueryParameter.Parse(uri.Query, '&'))
                {
                    if (param.Is("ContentType"))
                        contentType = param.GetValue();
                    else if (param.Is("SharedKey") || param.Is("SecretKey"))
                        secretKey = param.GetValue();
                    else if (param.Is("AccessKey"))
                        accessKey = param.GetValue();
                }

                if (String.IsNullOrEmpty(secretKey))
                    throw new ServiceException("s3:FileService", "The AWS SecretKey is required on the query string");
                if (String.IsNullOrEmpty(accessKey))
                    throw new ServiceException("s3:FileService", "The AWS AccessKey is required on the query string");

                // A '+' in the key has been decoded to a space
                if (!String.IsNullOrEmpty(secretKey))
                    secretKey = secretKey.Replace(' ', '+');
            }

            #endregion
        }

        // A signed request to the S3 REST service
        private sealed class S3Request
        {
            public const string AuthorizationHeader = "Authorization";
            public const string AwsAuthScheme = "AWS";
            public const string AmzHeaderPrefix = "x-amz-";
            public const string AmzAclHeader = "x-amz-acl";
            public const string AmzDateHeader = "x-amz-date";

            /// <summary>
            /// Holds the response from the last Send. Head hands it to the caller, who closes it,
            /// as GetCreated does.
            /// </summary>
            private HttpWebResponse response;
            private RInfo info;
            private HttpWebRequest request;

            public S3Request(RInfo info)
            {
                this.info = info;
                CreateRequest();
            }

            private void CreateRequest()
            {
                // The request url comes from RInfo.GetUri; the timeout is in milliseconds, so
                // 500000 allows 500 seconds.
                request = (HttpWebRequest)WebRequest.Create(info.GetUri());
                request.Timeout = 500000;
            }

            public Stream GetResponseStream()
            {
                request.Method = "GET";
                Send();

                // The stream is returned unread and the caller disposes it, as Copy does with
                // using.
                return response.GetResponseStream();
            }

            public HttpWebResponse Head()
            {
                request.Method = "HEAD";
                Send();

                return response;
            }

            public Stream GetRequestStream()
            {
                // Method and content type are set before the body stream is opened, since
                // HttpWebRequest rejects header changes after that point.
                request.Method = "PUT";

                if (!String.IsNullOrEmpty(info.ContentType))
                    request.ContentType = info.ContentType;

                return request.GetRequestStream();
            }

            public void Delete()
            {
                request.Method = "DELETE";
                Send();
                response.Close();
            }

            // Puts an empty, publicly readable resource
            public void PutPublic()
            {
                request.Method = "PUT";
                // The x-amz-acl header is added before Send, so GetAmzHeaders includes it in the
                // signed string; ContentLength 0 sends an empty body.
                request.Headers.Add(AmzAclHeader, "public-read");
                request.ContentLength = 0L;
                Send();
                response.Close();
            }

            public void Send()
            {
                // The date goes in x-amz-date in RFC 1123 form ("R"). This way it is signed among
                // the x-amz- headers and the plain date line of the signed string stays empty. It
                // must be added before Sign.
                request.Headers.Add(AmzDateHeader, DateTime.UtcNow.ToString("R"));
                Sign();

                try
                {
                    response = (HttpWebResponse)request.GetResponse();
                }
                catch (WebException e)
                {
                    // Failures without a response, such as timeouts, propagate as the original
                    // WebException; an HTTP error status becomes a ServiceException built from its
                    // body.
                    if (e.Response == null)
                        throw;
                    throw GetResponseException(e.Response);
                }
            }

            private void Sign()
            {
                if (String.IsNullOrEmpty(info.SecretKey))
                    return;

                StringBuilder sb = new StringBuilder();
                // The string to sign holds these parts in order: the method, an empty Content-MD5
                // line, the content type (empty when unset), an empty date line, the x-amz- header
                // lines and the canonical resource. For PutPublic on path-style bucket "photos" it
                // is "PUT\n\n\n\nx-amz-acl:public-read\nx-amz-date:<date>\n/photos/".
                sb.Append(request.Method).Append('\n').Append('\n')
                  .Append(request.ContentType).Append('\n').Append('\n')
                  .Append(GetAmzHeaders()).Append(GetCanonicalResource());

                // The header reads "AWS accessKey:signature"; assigning by index replaces any
                // earlier Authorization value.
                request.Headers[AuthorizationHeader] = String.Concat("AWS ", info.AccessKey, ":", ComputeSignature(sb.ToString()));
            }

            // The x-amz- headers, sorted, one per line
            private string GetAmzHeaders()
            {
                List<string> keys = new List<string>();

                foreach (string key in request.Headers.Keys)
                {
                    if (key.StartsWith(AmzHeaderPrefix))
                        keys.Add(key);
                }

                // Sorting makes the order independent of insertion, so x-amz-acl comes before
                // x-amz-date whichever was added first.
                keys.Sort();

                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < keys.Count; i++)
                {
                    string value = request.Headers.Get(keys[i]);
                    sb.Append(keys[i].ToLower()).Append(':');
                    value = value.Trim();
                    // "\r\n" is replaced before single "\r" and "\n", so a CRLF pair becomes one
                    // space rather than two and each header stays on one line of the signed
                    // string.
                    value = value.Replace("\r\n", " ");
                    value = value.Replace("\r", " ");
                    value = value.Replace("\n", " ");
                    sb.Append(value).Append('\n');
                }

                return sb.ToString();
            }

            private string GetCanonicalResource()
            {
                // Bucket "photos", path "/a.jpg" and comp "acl" give "/photos/a.jpg?comp=acl"; a
                // path without a leading '/' gets one added. A path-style path already holds the bucket.
                string resource = info.VirtualHosted ? "/" + info.Bucket : "";
                string path = info.Path;

                if (!String.IsNullOrEmpty(path))
                {
                    if (!path.StartsWith("/"))
                        resource = resource + '/';

                    resource = resource + path;
                }

                return resource + info.GetQuery();
            }

            private string ComputeSignature(string data)
            {
                // The secret key's UTF-8 bytes key an HMAC-SHA1 over the UTF-8 string. The 20-byte
                // hash is Base64 encoded into a 28-character signature.
                byte[] key = Encoding.UTF8.GetBytes(info.SecretKey);

                using (HMACSHA1 hmac = new HMACSHA1(key))
                {
                    byte[] bytes = Encoding.UTF8.GetBytes(data);

                    return Convert.ToBase64String(hmac.ComputeHash(bytes));
                }
            }

            // Builds an exception from the error document returned by the service
            private Exception GetResponseException(WebResponse response)
            {
                string code = null;
                string message = null;

                using (Stream stream = response.GetResponseStream())
                using (XmlTextReader reader = new XmlTextReader(stream))
                {
                    // DTDs are ignored and no resolver is set, so reading the error body fetches
                    // nothing outside the response.
                    reader.DtdProcessing = DtdProcessing.Ignore;
                    reader.XmlResolver = null;

                    while (ReadNext(reader))
                    {
                        if (reader.NodeType != XmlNodeType.Element)
                            continue;

                        string name = reader.Name;
                        if (name != "code" && name != "Code")
                            continue;

                        // ReadElementContentAsString leaves the reader on the node after the Code
                        // element. If that node is not an element, ReadToFollowing searches
                        // forward for Message, and the loop ends when none is found. A later Code
                        // element overwrites an earlier one.
                        code = reader.ReadElementContentAsString();

                        if (reader.NodeType != XmlNodeType.Element && !reader.ReadToFollowing("Message"))
                            break;

                        message = reader.ReadElementContentAsString();
                    }
                }

                // Code "X" with message "Y" gives "(X) Y"; when neither is found, both are null
                // and the text is "() ".
                return new ServiceException("s3:FileService", String.Format("({0}) {1}", code, message));
            }

            // An empty or malformed body ends the read
            private static bool ReadNext(XmlReader reader)
            {
                try
                {
                    return reader.Read();
                }
                catch (XmlException)
                {
                    return false;
                }
            }
        }

        #endregion
    }
}
