/*
 * Wraps a single HttpListenerContext so a listener object can read the request, write the response
 * and query the client certificate and identity through plain method calls. The constructor may
 * capture the client certificate and may log on the Basic-authenticated user to get a Windows
 * identity; later calls read from these captured values. Header, status, body and server-variable
 * methods all work on the same wrapped context until ReleaseResources closes the response and
 * drops it. Status changes are reported back to the listener passed in at construction. The object
 * is remotable with no lease expiry, so it stays alive until it is disposed and disconnected.
 */
namespace nsoftware.core {
    using System;
    using System.Net;
    using System.Security.Principal;
    using System.Text;
    using System.Runtime.InteropServices;
    using System.Collections.Generic;

    internal sealed partial class CHTTPContextWrapper : MarshalByRefObject, IDisposable {
        /// <summary>
        /// Set once the first release runs, so the finalizer and Dispose together close the
        /// response and disconnect only once.
        /// </summary>
        private bool m_disposed;
        private HttpListenerContext m_innerContext;
        /// <summary>
        /// Bit flags that choose which WWW-Authenticate headers SendStatus adds to a 401 response.
        /// </summary>
        private int m_authscheme;
        private string m_abasicrealm;
        /// <summary>
        /// Windows identity from the LogonUser call in the constructor; null when impersonation was
        /// off, the user was not Basic-authenticated, or the logon failed.
        /// </summary>
        private WindowsIdentity m_impersonatedIdentity;

        private Asn1Codec.ByteLookupTablesB m_cIPServerListener;
        private Asn1Codec.SnppPagerClient.CertificateHolder m_certinfo;

        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool LogonUser(string lpszUsername, string lpszDomain, string lpszPassword, int dwLogonType, int dwLogonProvider, out IntPtr phToken);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool CloseHandle(IntPtr hObject);

        /// <summary>
        /// Running total of body bytes returned by ReadBody, read back by GetPosition.
        /// </summary>
        private long m_bodyPosition;

        public CHTTPContextWrapper(Asn1Codec.ByteLookupTablesB cIPServerListener, HttpListenerContext context, int authscheme, string abasicrealm, bool security, bool windowsImpersonate) {
            m_certinfo = new Asn1Codec.SnppPagerClient.CertificateHolder();
            m_disposed = false;
            // These defaults are overwritten from the parameters just below.
            m_authscheme = 0;
            m_abasicrealm = "";
            m_impersonatedIdentity = null;

            m_cIPServerListener = cIPServerListener;
            m_innerContext = context;
            m_authscheme = authscheme;
            m_abasicrealm = abasicrealm;
            // The client certificate is captured only when security is requested; otherwise it
            // stays null and every certificate accessor returns its empty value.
            if (security) {
                m_certinfo.Certificate = m_innerContext.Request.GetClientCertificate();
            }

            if (windowsImpersonate && (m_innerContext.User != null)) {
                var ident = m_innerContext.User.Identity as HttpListenerBasicIdentity;
                if (ident != null) {
                    var name = ident.Name.ToString();
                    var domainIndex = name.IndexOf(@"\");

                    String username = name;
                    String domain = "";
                    if (domainIndex > -1) {
                        domain = name.Substring(0, domainIndex);
                        username = name.Substring(domainIndex + 1);
                    }

                    // A failed logon is ignored and leaves m_impersonatedIdentity null, so later
                    // lookups fall back to the context user or an empty value.
                    bool loggedIn = CHTTPContextWrapper.LogonUser(username, domain, ident.Password, 8, 0, out IntPtr accessToken);
                    if (loggedIn) {
                        try {
                            m_impersonatedIdentity = new WindowsIdentity(accessToken);
                        } finally {
                            // The raw token is closed whether or not building the WindowsIdentity
                            // throws, so the handle does not leak.
                            CloseHandle(accessToken);
                        }
                    }
                }
            }
        }

        ~CHTTPContextWrapper() {
            ReleaseResources(false);
        }

        public void Dispose() {
            GC.SuppressFinalize(this);
            ReleaseResources(true);
        }

        /// <summary>
        /// Both the finalizer and Dispose come here; the guard makes repeated calls do nothing.
        /// </summary>
        protected void ReleaseResources(bool disposing) {
            if (m_disposed) {
                return;
            }; // to prevent multiple disposal

            CloseContext();
            m_innerContext = null;
            DoDispose();
            m_disposed = true;
        }

        private void DoDispose() {
            // Ends the remoting connection for this object; with InitializeLifetimeService
            // returning null, this is what stops it being reachable remotely.
            System.Runtime.Remoting.RemotingServices.Disconnect(this);
        }

        public void Close3() {
            if ((m_innerContext != null) && (m_innerContext.Response != null)) {
                m_innerContext.Response.Close();
            }
        }

        public void CloseContext() {
            if ((m_innerContext != null) && (m_innerContext.Response != null)) {
                m_innerContext.Response.Close();
            }
        }

        public void FlushResponse() {
            m_innerContext.Response.OutputStream.Flush();
        }

        public String GetHttpMethod() {
            var methodName = m_innerContext.Request.HttpMethod;
            return methodName;
        }

        public String GetHttpVersion() {
            var versionName = m_innerContext.Request.ProtocolVersion.ToString();
            return versionName;
        }

        public string GetLocalAddress() {
            var address = m_innerContext.Request.LocalEndPoint.Address.ToString();
            return address;
        }

        public int GetServerPort() {
            var port = m_innerContext.Request.LocalEndPoint.Port;
            return port;
        }

        public String GetQueryString() {
            var query = m_innerContext.Request.Url.Query;
            if (query.StartsWith("?")) {
                return query.Substring(1);
            } else {
                return query;
            }
        }

        public String GetRawUrl() {
            var rawUrl = m_innerContext.Request.RawUrl;
            return rawUrl;
        }

        public String GetRemoteAddress() {
            var address = m_innerContext.Request.RemoteEndPoint.Address.ToString();
            return address;
        }
        public int GetRemotePort() {
            var port = m_innerContext.Request.RemoteEndPoint.Port;
            return port;
        }

        public String GetRequestUrlPath() {
            var pathname = m_innerContext.Request.Url.AbsolutePath;
            return pathname;
        }

        public void AddHeader(String name, String value) {
            // The comparison is case-insensitive, so "Content-Length" is also set through
            // ContentLength64 rather than the header collection; Convert.ToInt64 throws if the
            // value is not a whole number.
            if (name.ToLower() == "content-length") {
                m_innerContext.Response.ContentLength64 = Convert.ToInt64(value);
            } else if (name.ToLower() == "expires") {
                // Expires headers are dropped without being added.
                return;
            } else {
                m_innerContext.Response.AddHeader(name, value);
            }
        }

        public String GetHeader(String name) {
            string header = m_innerContext.Request.Headers.Get(name);
            return header;
        }

        /// <summary>
        /// Goes straight to the response stream, so headers and status must be set before the first
        /// write.
        /// </summary>
        public void WriteBytes(byte[] buffer, int offset, int count) {
            m_innerContext.Response.OutputStream.Write(buffer, offset, count);
        }

        public void SendStatus(int code, String message) {
            // Without a live response, the listener is told and no status is set or reported as
            // sent.
            if ((m_innerContext == null) || (m_innerContext.Response == null)) {
                this.m_cIPServerListener.ReportMessage(603, "Unable to send the status.  The response is unavailable.");
                return;
            }

            // Challenge headers are added only when the runtime's major version is below 4; for
            // example, an authscheme of 12 adds an NTLM header and a Basic header naming the
            // realm.
            if (code == 401) { 
                if (Environment.Version.Major < 4) {
                    if ((m_authscheme & 4) != 0) {
                        m_innerContext.Response.Headers.Add("WWW-Authenticate", "NTLM");
                    }
                    if ((m_authscheme & 8) != 0) {
                        m_innerContext.Response.Headers.Add("WWW-Authenticate", "Basic realm='" + m_abasicrealm + "'");
                    }
                    if ((m_authscheme & 1) != 0) {
                        m_innerContext.Response.Headers.Add("WWW-Authenticate", "Digest");
                    }
                    if ((m_authscheme & 2) != 0) {
                        m_innerContext.Response.Headers.Add("WWW-Authenticate", "Negotiate");
                    }
                }
            } else {
                var listNoResponse = new List<int>() { 101, 204, 304 };
                // Responses with status 101, 204 or 304 carry no body, so chunked transfer is
                // switched off for them.
                if (listNoResponse.Contains(code)) {
                    m_innerContext.Response.SendChunked = false;
                }
            }
            m_innerContext.Response.StatusCode = code;
            m_innerContext.Response.StatusDescription = message;

	        // The listener is notified only after the status code and description are stored on
	        // the response.
	        this.m_cIPServerListener.OnStatusSent(this, code, message);
        }

        public String[][] GetHeaders() {
            List<String> names = new List<String>();
            List<String> values = new List<String>();
            // Only the first occurrence of each name is kept, and the indexer returns all values
            // stored for that name, joined by commas by the header collection; two "Accept"
            // entries "a" and "b" give one row {"Accept", "a,b"}.
            for (int i = 0; i < m_innerContext.Request.Headers.Count; i++) {
                var name = m_innerContext.Request.Headers.GetKey(i);
                if (!names.Contains(name)) {
                    names.Add(name);
                    values.Add(m_innerContext.Request.Headers[name]);
                }
            }
            // Each row is a two-element array of name and value, in the order the names first
            // appear.
            String[][] headers = new String[names.Count][];
            for (int i = 0; i < names.Count; i++) {
                headers[i] = new String[2] { names[i], values[i] }; 
            }
            return headers;
        }

        public nint GetUserToken() {
            IntPtr token;
            // Token priority is the context user's own Windows identity, then the identity from
            // the constructor's logon, then zero; with no context user at all the result is zero
            // even if a logon identity exists.
            if (m_innerContext?.User != null) {
                var ident = m_innerContext.User.Identity as WindowsIdentity;
                if (ident != null) {
                    token = ident.Token;
                } else {
                    if (m_impersonatedIdentity != null) {
                        token = m_impersonatedIdentity.Token;
                    } else {
                        token = IntPtr.Zero;
                    }
                }
            } else {
                token = IntPtr.Zero;
            }
            return token;
        }

        public bool IsSecure() {
            var ssl = m_innerContext.Request.IsSecureConnection;
            return ssl;
        }

        public int ReadBody(ref byte[] buffer, int offset, int count) {
            // A read returning 0 at the end of the body leaves the position unchanged.
            var bytesRead = m_innerContext.Request.InputStream.Read(buffer, offset, count);
            m_bodyPosition += bytesRead;
            return bytesRead;
        }

        public long GetPosition() {
            var position = m_bodyPosition;
            return position;
        }

        /// <summary>
        /// Returns the client certificate as a DER-encoded certificate, or an empty array when none
        /// was captured.
        /// </summary>
        public byte[] ExportCertificate() {
            byte[] cert = null;
            if (m_certinfo.Certificate != null) {
                cert = m_certinfo.Certificate.Export(System.Security.Cryptography.X509Certificates.X509ContentType.Cert);
            } else {
                cert = new byte[0];
            }
            return cert;
        }

        public byte[] GetCertificateEncodedData() {
            byte[] issuerData = null;
            if (m_certinfo.Certificate != null) {
                // Returns the raw encoded issuer name, not the whole certificate.
                issuerData = m_certinfo.Certificate.IssuerName.RawData;
            } else {
                issuerData = new byte[0];
            }
            return issuerData;
        }

        public byte[] GetPublicKeyData() {
            byte[] publickeydata = null;
            if (m_certinfo.Certificate != null) {
                publickeydata = m_certinfo.Certificate.PublicKey.EncodedKeyValue.RawData;
            } else {
                publickeydata = new byte[0];
            }
            return publickeydata;
        }

        public DateTime GetCertificateEffectiveDate() {
            DateTime validFrom;
            if (m_certinfo.Certificate != null) {
                validFrom = m_certinfo.Certificate.NotBefore;
            } else {
                // DateTime.MinValue stands for "no certificate", here and in
                // GetCertificateExpiration.
                validFrom = DateTime.MinValue;
            }
            return validFrom;

        }

        public DateTime GetCertificateExpiration() {
            DateTime validUntil;
            if (m_certinfo.Certificate != null) {
                validUntil = m_certinfo.Certificate.NotAfter;
            } else {
                validUntil = DateTime.MinValue;
            }
            return validUntil;
        }

        public String GetPathInfo() {
            // GetPathInfo, GetScriptName and GetRequestUrlPath all return the same absolute path
            // of the request URL.
            var requestpath = m_innerContext.Request.Url.AbsolutePath;
            return requestpath;
        }

        public String GetScriptName() {
            var scriptname = m_innerContext.Request.Url.AbsolutePath;
            return scriptname;
        }

        public void SetContentType(String s) {
            m_innerContext.Response.ContentType = s;
        }

        public String GetServerVariable(String VariableName) {
            // Maps CGI-style server variable names to request values; names not listed, and
            // certificate names when no certificate was captured, give an empty string.
            switch (VariableName) {
            case "ALL_HTTP": return "";
            case "ALL_RAW": return "";
            case "AUTH_TYPE":
                // The logon identity takes priority here, while LOGON_USER below prefers the
                // context user first.
                if (m_impersonatedIdentity != null) {
                    return m_impersonatedIdentity.AuthenticationType;
                } else if (((m_innerContext != null) && (m_innerContext.User != null) && m_innerContext.User.Identity != null)) {
                    return m_innerContext.User.Identity.AuthenticationType;
                } else {
                    return "";
                }
            case "AUTH_PASSWORD":
                if ((m_innerContext != null) && (m_innerContext.User != null)) {
                    if (m_innerContext.User.Identity is HttpListenerBasicIdentity idb) {
                        return idb.Password;
                    }
                }
                return "";
            // ContentLength64 is -1 when the request gives no length, so that value is returned as
            // the text "-1".
            case "CONTENT_LENGTH": return string.Concat("", m_innerContext.Request.ContentLength64);
            case "CONTENT_TYPE": return GetHeader("content-type");
            case "GATEWAY_INTERFACE": return "";
            case "REQUEST_METHOD":
            case "HTTP_METHOD":
                return GetHttpMethod();
            case "HTTP_URL": return GetRawUrl();
            case "HTTP_USER_AGENT": return GetHeader("user-agent");
            case "SERVER_PROTOCOL":
            case "HTTP_VERSION":
                // A protocol version of 1.1 gives "HTTP/1.1".
                return "HTTP/" + GetHttpVersion();
            case "HTTPS": return (IsSecure() ? "ON" : "OFF");
            case "HTTPS_KEYSIZE": return "";
            case "HTTPS_SECRETKEYSIZE": return "";
            case "HTTPS_SERVER_ISSUER": return "";
            case "HTTPS_SERVER_SUBJECT": return "";
            case "LOCAL_ADDR": return GetLocalAddress();
            case "REMOTE_USER":
            case "LOGON_USER":
                if ((m_innerContext != null) && (m_innerContext.User != null)) {
                    return m_innerContext.User.Identity.Name;
                } else if (m_impersonatedIdentity != null) {
                    return m_impersonatedIdentity.Name;
                }
                return "";
            case "PATH_INFO": return GetPathInfo();
            case "QUERY_STRING": return GetQueryString();
            case "REMOTE_ADDR": return GetRemoteAddress();
            case "REMOTE_PORT": return string.Concat("", GetRemotePort());
            case "SCRIPT_NAME": return GetScriptName();
            case "SERVER_PORT": return string.Concat("", GetServerPort());
            case "URL": return GetRequestUrlPath();
            default:
                if (m_certinfo.Certificate != null) {
                    switch (VariableName) {
                    case "CERT_COOKIE": return m_certinfo.Certificate.Thumbprint;
                    case "CERT_FLAGS":
                    // Bit 1 marks a certificate as present and bit 2 a certificate error, so a
                    // certificate with a nonzero ClientCertificateError gives "3" and one without
                    // gives "1".
                    int i = 0;
                    if (m_certinfo.Certificate != null) {
                        i = i | 0x1;
                        if (m_innerContext.Request.ClientCertificateError != 0) {
                            i = i | 0x2;
                        }
                    }
                    return string.Concat("", i);
                    case "CERT_ISSUER": return m_certinfo.Certificate.Issuer;
                    case "CERT_SERIALNUMBER": return m_certinfo.Certificate.SerialNumber;
                    case "CERT_SUBJECT": return m_certinfo.Certificate.Subject;
                    case "CERT_KEYSIZE":
                        return string.Concat("", m_certinfo.Certificate.PublicKey.Key.KeySize);
                    }
                }
                return "";
            }
        }

        /// <summary>
        /// Joins the elements with the separator between them, so {"a","b"} with "," gives "a,b"; a
        /// null array gives an empty string.
        /// </summary>
        private String PrintArray(String[] arr, String separator) {
            if (arr == null) {
                return "";
            }
            StringBuilder finalStr = new StringBuilder();
            for (var i = 0; i < arr.Length; i++) {
                if (i > 0) finalStr.Append(separator);
                finalStr.Append(arr[i]);
            }
            return finalStr.ToString();
        }

        /// <summary>
        /// A null lease means the remoting lifetime never expires, leaving DoDispose's Disconnect
        /// as the way to end it.
        /// </summary>
        public override object InitializeLifetimeService() {
            return null;
        }

    }
}
