/*
 * Keeps the settings and working parameter list of an OAuth 1.0a or 2.0 client, and turns them
 * into signed headers, authorization URLs and token requests. Consumer key, secret, token and most
 * other state live on the single ad_o object. Its list Y holds both caller parameters and the
 * oauth_* entries the class adds, and its field t holds the configuration item given to the
 * constructor. BuildOAuthParameters adds the oauth_* entries, signs them over the text from
 * BuildBaseString and formats them; Signature uses it for OAuth 1, and so does dataToStream.
 * UpdateOrRefreshAccessToken, GetRequestToken and Exchange post through dataToStream, and
 * handleErrorResult then replaces the list with the parsed response and copies token values out of
 * it.
 */
using MelmeTro.AppOps;
using MelmeTro.OdataOps;
using System;
using System.Collections;
using System.Security.Cryptography;
using System.Text;

namespace kwo170n
{
    ///<summary>
    ///An implementation of OAuth 1.0 and 2.0.
    ///</summary>
    ///<remarks>
    ///Call GetRequestToken and UpdateOrRefreshAccessToken for OAuth 1.0a, or
    ///Exchange and UpdateOrRefreshAccessToken for OAuth 2.0.
    ///Use Get to build authorization URLs and Signature to sign requests.
    ///</remarks>
    internal class OAuthConnection
    {
        /// <summary>
        /// Error numbers 801 through 812; ERR_HMAC_SIGNATURE_NOT_AVAILABLE is the one passed into
        /// the HMAC setup in BuildOAuthParameters.
        /// </summary>
        public const int ERR_OAUTH_EXCEPTION = 801;
        public const int ERR_PARSE = 802;
        public const int ERR_INVALID_URL = 803;
        public const int ERR_INVALID_SIGNATURE_METHOD = 804;
        public const int ERR_MISSING_TOKEN = 805;
        public const int ERR_HMAC_SIGNATURE_NOT_AVAILABLE = 806;
        public const int ERR_RSA_SIGNATURE_NOT_AVAILABLE = 807;
        public const int ERR_INVALID_GRANT_TYPE = 808;
        public const int ERR_MISSING_AUTHORIZATION_CODE = 809;
        public const int ERR_MISSING_ASSERTION = 810;
        public const int ERR_OAUTH_VERSION_MISMATCH = 811;
        public const int ERR_NO_CLIENT_CREDENTIALS = 812;

        /// <summary>
        /// Values stored in _signaturemethod; SignatureMethodText maps exactly these three to their
        /// names and throws for any other number.
        /// </summary>
        const int SIGNATURE_METHOD_HMAC_SHA1 = 0;
        const int SIGNATURE_METHOD_RSA_SHA1 = 1;
        const int SIGNATURE_METHOD_PLAINTEXT = 2;

        //OAuth versions
        const int OAUTH_VERSION_1 = 1;
        const int OAUTH_VERSION_2 = 2;

        //OAuth 2 Grant types
        const int OAUTH_GRANT_TYPE_AUTHORIZATION_CODE = 0;
        /// <summary>
        /// Values of _grantType. The GrantType setter maps six texts onto them; Get accepts only
        /// authorization code, implicit and web server, while UpdateOrRefreshAccessToken rejects
        /// implicit and picks the grant_type field from the rest.
        /// </summary>
        const int OAUTH_GRANT_TYPE_PASSWORD = 1;
        const int OAUTH_GRANT_TYPE_IMPLICIT = 2;
        const int OAUTH_GRANT_TYPE_CLIENT = 3;
        const int OAUTH_GRANT_TYPE_REFRESH = 4;
        const int OAUTH_GRANT_TYPE_WEBSERVER = 5;

        //OAuth 2 Token types
        const int OAUTH_TOKENTYPE_BEARER = 0;
        const int OAUTH_TOKENTYPE_MAC = 1;

        //OAuth 2 Token Place 0 = Header; 1 = URL
        const int OAUTH_TOKENPLACEMENT_HEADER = 0;
        const int OAUTH_TOKENPLACEMENT_URL = 1;

        const string ISO_8859_1 = "ISO-8859-1";

        //Oauth
        private string _callback_url;
        private int _signaturemethod;
        private int _oauthversion;
        private int _grantType;
        /// <summary>
        /// _jsonNode and _xmlNode are created once in the constructor and reused by
        /// handleErrorResult for every response, which runs a setup sequence on them before loading
        /// each body.
        /// </summary>
        private EYd _jsonNode;
        private FBB _xmlNode;
        private int _tokenType;
        private string _certStore;
        private string _certStoreType;
        private string _certSubject;
        /// <summary>
        /// _reqbody and _contentType are set only through REQUESTBODY and CONTENTTYPE;
        /// BuildBaseString folds the body into the signed text when the content type is the form
        /// type, and UpdateOrRefreshAccessToken sends it.
        /// </summary>
        private string _reqbody;
        private string _contentType;
        /// <summary>
        /// ad_o carries most connection state: K and H back ConsumerKey and ConsumerSecret, O and b
        /// back Token and TokenSecret, Y is the parameter list, g the token placement, e the
        /// assertion flag, V the assertion, J the refresh token, n the last response, x the store
        /// password, a the certificate blob, c the client-credentials flag and t the configuration
        /// item.
        /// </summary>
        private execmodel.NotExecutor.ado ad_o;

        /// <summary>
        /// OAuthConnection ctor
        /// </summary>
        public OAuthConnection(IOperationContext argConfig)
        {
            // The list is created as a p but cast to ArrayList wherever entries are added or
            // cleared, so Y must stay an ArrayList-derived object.
            ad_o = new execmodel.NotExecutor.ado();
            ArrayList arrayList = new p();
            ad_o.Y = (p)arrayList;
            _signaturemethod = SIGNATURE_METHOD_HMAC_SHA1;
            _oauthversion = OAUTH_VERSION_1;
            bool initAssertionFlow = false;
            ad_o.e = initAssertionFlow;
            int initTokenPlacement = OAUTH_TOKENPLACEMENT_HEADER;
            ad_o.g = initTokenPlacement;
            _grantType = OAUTH_GRANT_TYPE_AUTHORIZATION_CODE;
            _tokenType = OAUTH_TOKENTYPE_BEARER;
            _jsonNode = new EYd();
            _xmlNode = new FBB();

            // Without a configuration object ad_o.t stays unset; SetConfigValue then does nothing
            // and the logging properties return null or false.
            if (argConfig != null)
            {
                ad_o.t = (IScriptItem)argConfig.IM();
                StringTools.KJ(argConfig.Ib(), ad_o.t, false);
            }
            // Reset reassigns the defaults set above and clears the list, and also blanks the
            // callback, key, secret, token and token secret, which the lines above leave
            // untouched.
            Reset();
        }
        
        /// <summary>
        /// Writes through to the configuration item with xz; the call is ignored when the
        /// constructor got no configuration.
        /// </summary>
        public void SetConfigValue(string argName, string argValue)
        {
            if (ad_o.t != null)
                ad_o.t.xz(argName, argValue);
        }

        /// <summary>
        /// The consumer key
        /// </summary>
        public string ConsumerKey
        {
            // The consumer key and secret also serve as client_id and client_secret for OAuth 2
            // and as the two halves of the Basic credentials.
            get { return ad_o.K; }
            set { ad_o.K = value; }
        }

        /// <summary>
        /// The consumer secret
        /// </summary>
        public string ConsumerSecret
        {
            get { return ad_o.H; }
            set { ad_o.H = value; }
        }


        /// <summary>
        /// Additional parameters (excluding oauth_* parameters)
        /// </summary>
        public p Parameters
        {
            // Returns the live list itself: entries added by the caller, the oauth_* entries from
            // BuildOAuthParameters and the parsed response from handleErrorResult all show up
            // here.
            get { return ad_o.Y; }
        }

        /// <summary>
        /// Number of additional parameters
        /// </summary>
        public int ParameterCount
        {
            get { return ad_o.Y.R(); }
        }

        /// <summary>
        /// Returns the name of the parameter at the specified index.
        /// </summary>
        public string GetParameterName(int index)
        {
            // The index must lie between 0 and ParameterCount - 1; the entry is cast to EQu, which
            // holds for every entry this class itself adds.
            EQu param = (EQu)ad_o.Y.c(index);
            string name = param.a();

            return name;
        }

        /// <summary>
        /// Returns the value of the parameter at the specified index.
        /// </summary>
        public string GetParameterValue(int index)
        {
            EQu param = (EQu)ad_o.Y.c(index);
            string val = param.m();

            return val;
        }

        /// <summary>
        /// The signature method used
        /// </summary>
        public int SignatureMethod
        {
            // Any int is accepted here, but only 0, 1 and 2 are understood; any other value makes
            // SignatureMethodText throw, which in turn stops BuildOAuthParameters.
            get { return _signaturemethod; }
            set
            {
                _signaturemethod = value;
            }
        }

        /// <summary>
        /// The body of the last token response
        /// </summary>
        public string Response
        {
            // Filled in the finally blocks of UpdateOrRefreshAccessToken, GetRequestToken and
            // Exchange, so it is set even when the request throws.
            get { return ad_o.n; }
        }

        /// <summary>
        /// The signature method as text (HMAC-SHA1, RSA-SHA1 or PLAINTEXT)
        /// </summary>
        public string SignatureMethodText
        {
            get
            {
                switch (_signaturemethod)
                {
                    case SIGNATURE_METHOD_HMAC_SHA1:
                        return "HMAC-SHA1";
                    case SIGNATURE_METHOD_RSA_SHA1:
                        return "RSA-SHA1";
                    case SIGNATURE_METHOD_PLAINTEXT:
                        return "PLAINTEXT";
                    default:
                        throw new Asn1Codec.LocalizedException(EQC.a("Unknown signature method.", new object[0]));
                }
            }
            set
            {
                // The value first passes through ResultColumn.F. A null value, or text that
                // matches none of the three names, throws and leaves _signaturemethod as it was.
                if (value != null)
                {
                    value = ResultColumn.F<string>(value, 272, 'ĭ');
                    if (StringEqualsProxy.Q<string, string>(value, "HMAC-SHA1", 26, 32))
                    {
                        _signaturemethod = SIGNATURE_METHOD_HMAC_SHA1;
                        return;
                    }
                    if (StringEqualsProxy.Q<string, string>(value, "RSA-SHA1", 915, 937))
                    {
                        _signaturemethod = SIGNATURE_METHOD_RSA_SHA1;
                        return;
                    }
                    if (StringEqualsProxy.Q<string, string>(value, "PLAINTEXT", 641, 699))
                    {
                        _signaturemethod = SIGNATURE_METHOD_PLAINTEXT;
                        return;
                    }
                }
                throw new Asn1Codec.LocalizedException(EQC.a("Unknown signature method.", new object[0]));
            }
        }

        /// <summary>
        /// RSA-SHA1 signature of the request
        /// </summary>
        /// <remarks>
        /// When not set, it is computed with the certificate settings below.
        /// </remarks>
        public byte[] CertificateBlob
        {
            // When this is non-null and RSA-SHA1 is chosen, BuildOAuthParameters uses these bytes
            // as the signature as they stand and never creates the certificate signer.
            get { return ad_o.a; }
            set { ad_o.a = value; }
        }

        /// <summary>
        /// Certificate store used for RSA-SHA1 signing
        /// </summary>
        public string CertStore
        {
            get { return _certStore; }
            set { _certStore = value; }
        }

        /// <summary>
        /// Certificate store type used for RSA-SHA1 signing
        /// </summary>
        public string CertStoreType
        {
            get { return _certStoreType; }
            set { _certStoreType = value; }
        }

        /// <summary>
        /// Certificate store password used for RSA-SHA1 signing
        /// </summary>
        public string CertStorePassword
        {
            get { return ad_o.x; }
            set { ad_o.x = value; }
        }

        /// <summary>
        /// Certificate subject used for RSA-SHA1 signing
        /// </summary>
        public string CertSubject
        {
            get { return _certSubject; }
            set { _certSubject = value; }
        }

        /// <summary>
        /// The token
        /// </summary>
        public string Token
        {
            // handleErrorResult overwrites this when a response holds oauth_token or access_token.
            // OAuth 1 sends it as oauth_token; OAuth 2 sends it as the Bearer header or the
            // access_token query value.
            get { return ad_o.O; }
            set { ad_o.O = value; }
        }

        /// <summary>
        /// The token secret
        /// </summary>
        public string TokenSecret
        {
            get { return ad_o.b; }
            set { ad_o.b = value; }
        }

        /// <summary>
        /// The OAuth version in use
        /// </summary>
        public string OAuthVersion
        {
            // Reports "1.0" for version 1 and "2.0" for anything else; BuildOAuthParameters sends
            // this text as oauth_version.
            get { return _oauthversion == OAUTH_VERSION_1 ? "1.0" : "2.0"; }
            set
            {
                // Any value for which the Fwa.K check against "1" fails selects version 2; there
                // is no error path.
                if (Fwa.K<string, string>(value, "1", 'ͧ', 804))
                {
                    _oauthversion = OAUTH_VERSION_1;
                }
                else
                {
                    _oauthversion = OAUTH_VERSION_2;
                }
            }
        }

        public bool AssertionFlow
        {
            // When true, UpdateOrRefreshAccessToken sends the JWT bearer grant with Assertion
            // instead of the flow chosen by GrantType.
            get { return ad_o.e; }
            set { ad_o.e = value; }
        }

        /// <summary>
        /// OAuth 2 JWT token
        /// </summary>
        public string Assertion
        {
            // Sent as the assertion field in the assertion flow, through AddOauthParameter, which
            // adds it only when StringTools.jd rejects the value.
            get { return ad_o.V; }
            set { ad_o.V = value; }
        }

        /// <summary>
        /// The oauth_callback url
        /// </summary>
        public string CallbackUrl
        {
            get { return _callback_url; }
            set
            {
                _callback_url = value;
            }
        }

        /// <summary>
        /// OAuth 2 authorization grant type (code, implicit, password, client, refresh or web_server)
        /// </summary>
        public string GrantType
        {
            // Maps _grantType back to a name; values without a branch here report "Unknown".
            get { return _grantType == OAUTH_GRANT_TYPE_AUTHORIZATION_CODE ? "Code" :
                         (_grantType == OAUTH_GRANT_TYPE_IMPLICIT ? "Implicit" :
                         (_grantType == OAUTH_GRANT_TYPE_PASSWORD ? "Password" :
                         (_grantType == OAUTH_GRANT_TYPE_CLIENT ? "Client" :
                         (_grantType == OAUTH_GRANT_TYPE_REFRESH ? "Refresh" 
                         : "Unknown")))); }
            set
            {
                // After Http2ConnectionState.T, the value is compared with each name in turn, and
                // "web_server" uses a plain Equals. A value matching nothing leaves _grantType as
                // it was.
                value = Http2ConnectionState.T<string>(value, 398, 'Ʃ');
                if (StringEqualsProxy.Q<string, string>(value, "code", 150, 172))
                {
                    _grantType = OAUTH_GRANT_TYPE_AUTHORIZATION_CODE;
                }
                else if (StringEqualsProxy.Q<string, string>(value, "implicit", 811, 785))
                {
                    _grantType = OAUTH_GRANT_TYPE_IMPLICIT;
                }
                else if (StringEqualsProxy.Q<string, string>(value, "password", 429, 407))
                {
                    _grantType = OAUTH_GRANT_TYPE_PASSWORD;
                }
                else if (StringEqualsProxy.Q<string, string>(value, "client", 838, 892))
                {
                    _grantType = OAUTH_GRANT_TYPE_CLIENT;
                }
                else if (StringEqualsProxy.Q<string, string>(value, "refresh", 545, 539))
                {
                    _grantType = OAUTH_GRANT_TYPE_REFRESH;
                }
                else if (value.Equals("web_server"))
                {
                    _grantType = OAUTH_GRANT_TYPE_WEBSERVER;
                }
            }
        }

        /// <summary>
        /// OAuth 2 token type (Bearer or MAC)
        /// </summary>
        public string TokenType
        {
            get
            {
                return _tokenType == OAUTH_TOKENTYPE_BEARER ? "Bearer" :
                             (_tokenType == OAUTH_TOKENTYPE_MAC ? "MAC" :
                             "Unknown");
            }
            set
            {
                // As with GrantType, text that matches neither name leaves _tokenType unchanged
                // rather than throwing.
                value = Http2ConnectionState.T<string>(value, 24, '?');
                if (StringEqualsProxy.Q<string, string>(value, "bearer", 810, 784))
                {
                    _tokenType = OAUTH_TOKENTYPE_BEARER;
                }
                else if (StringEqualsProxy.Q<string, string>(value, "mac", 96, 90))
                {
                    _tokenType = OAUTH_TOKENTYPE_MAC;
                }
            }
        }

        public string TokenPlacement
        {
            // Any placement value other than 0 reports "URL".
            get { return ad_o.g == OAUTH_TOKENPLACEMENT_HEADER ? "Header" : "URL"; }
        }

        public void SetTokenPlacement(string argTokenPlacement)
        {
            if (argTokenPlacement != null)
            {
                // Only text matching "url" selects URL placement; every other word selects the
                // header, while null leaves the setting untouched.
                int iOAuthTokenPlacementValue =
                  StringEqualsProxy.Q<string, string>(Http2ConnectionState.T<string>(argTokenPlacement, 987, 'ϼ'), "url", 229, 223) ? OAUTH_TOKENPLACEMENT_URL : OAUTH_TOKENPLACEMENT_HEADER;
                ad_o.g = iOAuthTokenPlacementValue;
            }
        }

        /// <summary>
        /// OAuth 2 refresh token
        /// </summary>
        public string RefreshToken
        {
            get { return ad_o.J; }
            set { ad_o.J = value; }
        }

        public string BASICLOGFILE
        {
            get 
            {
                // Any failure, including a missing configuration item, yields null instead of an
                // exception; the stored value is cast to string, so a non-string value also lands
                // in the catch.
                string filename = null;
                try
                {
                    filename = (string)ad_o.t.YY("logfile");
                }
                catch (Exception)
                {
                    filename = null;
                }
                return filename;
            }
            set 
            {
                if (ad_o.t != null)
                {
                    try
                    {
                        SetConfigValue("logfile", value);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        public String BASICVERBOSITY
        {
            get
            {
                string v = null;
                try
                {
                    // Uses as rather than a cast, so a non-string value gives null without
                    // reaching the catch.
                    v = ad_o.t.YY("verbosity") as string;
                }
                catch (Exception)
                {
                    v = null;
                }
                return v;
            }
            set 
            {
                if (ad_o.t != null)
                {
                    try
                    {
                        SetConfigValue("verbosity", value);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        public bool HIDEREQUESTFROMLOG
        {
            get
            {
                try
                {
                    // StringTools.FV gets false as its second argument, and any exception also
                    // yields false.
                    return StringTools.FV(ad_o.t.YY("hiderequestfromlogfile"), false);
                }
                catch (Exception)
                {
                    return false;
                }
            }
            set 
            {
                if (ad_o.t != null)
                {
                    try
                    {
                        // The flag is stored in the configuration as the text "true" or "false".
                        SetConfigValue("hiderequestfromlogfile", value ? "true" : "false");
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Returns the UTC timestamp [seconds]
        /// </summary>
        public long Timestamp
        {
            // Evaluated on every read, so two reads can differ; BuildOAuthParameters reads it once
            // per call.
            get { return (long)nQk.R(UpdateUser.W(560, 575), new DateTime(1970, 1, 1), '\u0099', 185).TotalSeconds; }
        }

        /// <summary>
        /// Returns the signature base string for the given HTTP method and url
        /// </summary>
        public string GetBaseString(string method, string url)
        {
            // Returns the text BuildOAuthParameters signs for the same list; it depends on the
            // current parameter list and on REQUESTBODY and CONTENTTYPE.
            return BuildBaseString(method, url);
        }

        /// <summary>
        /// Leaves _reqbody, _contentType, the certificate settings, the assertion fields and the
        /// refresh token as they are.
        /// </summary>
        private void Reset()
        {
            _callback_url = "";
            ad_o.K = "";
            ad_o.H = "";
            ((ArrayList)ad_o.Y).Clear();
            _signaturemethod = SIGNATURE_METHOD_HMAC_SHA1;
            ad_o.O = "";
            ad_o.b = "";
            _oauthversion = OAUTH_VERSION_1;
            ad_o.g = OAUTH_TOKENPLACEMENT_HEADER;
            _grantType = OAUTH_GRANT_TYPE_AUTHORIZATION_CODE;
            _tokenType = OAUTH_TOKENTYPE_BEARER;
        }

        // Finds the index of a query string style name/value pair in the list of parameters.
        private int FindParameter(string argParameterName, bool argURLEncoded)
        {
            // Only the searched name passes through Http2ConnectionState.T; stored names are
            // compared as they are. Returns the first index whose B() flag equals argURLEncoded
            // and whose name matches, or -1.
            argParameterName = Http2ConnectionState.T<string>(argParameterName, 177, '\u0096');
            for (int i = 0; i < ad_o.Y.R(); i++)
            {
                EQu p = (EQu)ad_o.Y.c(i);
                if (p.B() == argURLEncoded)
                {
                    if (StringEqualsProxy.Q<string, string>(p.a(), argParameterName, 166, 156))
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        // Adds an encoded (name, value) pair to the list of parameters
        private void AddOauthParameter(string argName, string argValue)
        {
            // A name already present with the flag set is never replaced, so oauth_* values from
            // an earlier call stay until the list is cleared; SetParameter is the path that
            // overwrites.
            if (this.FindParameter(argName, true) < 0)
            {
                // The entry is added only when StringTools.jd rejects the value; otherwise the
                // call does nothing.
                if (!StringTools.jd(argValue))
                {
                    ((ArrayList)ad_o.Y).Add(new EQu(argName, argValue));
                }
            }
        }

        // Utility function for converting unsafe characters in parameter names and value strings
        private string QuoteParameter(string name, string value)
        {
            // Returns "" when StringTools.jd holds for either argument.
            if (StringTools.jd(name) || (StringTools.jd(value)))
            {
                return "";
            }
            else
            {
                // Quoting is triggered by a backslash, double quote, semicolon or equals sign, but
                // only backslash and double quote get escaped. Name a with value x=y gives
                // a="x=y"; and value plain gives a=plain;.
                bool esc = value.IndexOf('\\') >= 0 || value.IndexOf('"') >= 0 || value.IndexOf(';') >= 0 || value.IndexOf('=') >= 0;

                if (esc)
                {
                    EF esc_val = new EF();

                    for (int i = 0; i < value.Length; i++)
                    {
                        if (value[i] == '\\' || value[i] == '"')
                            esc_val.l('\\');
                        esc_val.l(value[i]);
                    }
                    value = esc_val.ToString();
                }

                return name + "=" + (esc ? "\"" : "") + value + (esc ? "\";" : ";");
            }
        }

        // Sorts the list of parameters alphabetically by name
        private void SortParameters(p argParameterList)
        {
            // Each pass walks from the end back towards i and swaps neighbours whenever
            // SaslXOAuth2Mechanism.x returns a positive value, reordering the list in place. Here
            // name and value hold two neighbouring entries, each a whole "name=value" string, so
            // the comparison also sees the values.
            int n = argParameterList.R();
            for (int i = 0; i < n; i++)
            {
                for (int j = n - 1; j > i; j--)
                {
                    string name = (string)argParameterList.c(j - 1);
                    string value = (string)argParameterList.c(j);

                    if (SaslXOAuth2Mechanism.x<string, string>(name, value, 861, '̊') > 0)
                    {
                        argParameterList.E(value, j - 1);
                        argParameterList.E(name, j);
                    }
                }
            }
        }

        // Splits a delimited string and adds the parts to the results
        private void SplitList(string argDelimitedList, string argSeperator, p argResults)
        {
            // A null result from StringTools.RY adds nothing and leaves argResults as it was.
            string[] k = (string[])StringTools.RY(argDelimitedList, argSeperator);

            if (k != null)
            {
                for (int i = 0; i < k.Length; ++i)
                    argResults.Add(k[i]);
            }
        }

        // Builds the signature base string: method, url and sorted parameters
        private string BuildBaseString(string method, string url)
        {
            // Writes the method, the scheme and host, the path and the parameters as parts
            // separated by '&', each passed through EQB.K; the method passes through
            // ResultColumn.F first.
            EF sb = new EF();
            sb.l(ResultColumn.F<string>(method, 580, 'ɹ'));
            sb.l('&');

            int pos = DeleteTable.t<string, string>(url, "://", 985, 915);
            if (pos < 0)
            {
                url = TwoPartConcatProxy.B<string, string>("http://", url, 'Ƽ', 428);
                pos = 4;
            }
            pos += 3;

            string scheme = Http2ConnectionState.T<string>(Ek.M(url, 0, pos), 4, '#');
            if (!(StringEqualsProxy.Q<string, string>(scheme, "http://", 452, 510) || StringEqualsProxy.Q<string, string>(scheme, "https://", 319, 261)))
            {
                throw EQC.g("OAuthException", "Invalid URL.", new object[0]);
            }
            sb.l(EQB.K(scheme));

            url = Ek.n(url, pos);
            // The host ends at the first '/', or else at the first '?', or else at aR.h(url).
            pos = StringIndexOfProxy.V<string>(url, '/', 'Ą', 329);
            if (pos < 0)
            {
                pos = StringIndexOfProxy.V<string>(url, '?', 'ȟ', 594);
            }
            if (pos < 0)
            {
                pos = aR.h<string>(url, 'Y', '<');
            }

            string host = Http2ConnectionState.T<string>(Ek.M(url, 0, pos), 297, 'Ď');
            // The host must give a positive aR.h value, otherwise "Invalid URL." is thrown.
            if (aR.h<string>(host, 'ǀ', 'ƥ') <= 0)
            {
                throw EQC.g("OAuthException", "Invalid URL.", new object[0]);
            }
            url = pos < aR.h<string>(url, 'Ȕ', 'ɱ') ? Ek.n(url, pos) : "";

            // Drop the default port
            pos = StringIndexOfProxy.V<string>(host, ':', '˸', 693);
            if (pos > 0)
            {
                if ((StringEqualsProxy.Q<string, string>(scheme, "http://", 882, 840) && StringEqualsProxy.Q<string, string>(Ek.n(host, pos + 1), "80", 25, 35)) ||
                    (StringEqualsProxy.Q<string, string>(scheme, "https://", 646, 700) && StringEqualsProxy.Q<string, string>(Ek.n(host, pos + 1), "443", 238, 212)))
                {
                    host = Ek.M(host, 0, pos);
                }
            }
            sb.l(EQB.K(host));

            string query = "";
            // The path runs up to '?', and what follows the '?' becomes the query; with no '?'
            // everything left is the path. The '&' after this block is written either way.
            if (aR.h<string>(url, 'ű', 'Ĕ') > 0)
            {
                pos = StringIndexOfProxy.V<string>(url, '?', 'ɚ', 535);
                if (pos < 0)
                {
                    sb.l(EQB.K(url));
                }
                else
                {
                    sb.l(EQB.K(Ek.M(url, 0, pos)));
                    query = Ek.n(url, pos + 1);
                }
            }
            sb.l('&');

            // Collects the list entries whose B() flag is set, except "realm"; both name and value
            // pass through EQB.K before being joined with "=".
            p pairs = new p();
            for (int i = 0; i < ad_o.Y.R(); i++)
            {
                EQu param = (EQu)ad_o.Y.c(i);

                if (param.B() && !StringEqualsProxy.Q<string, string>(param.a(), "realm", 243, 201))
                {
                    pairs.Add(RvB.J<string, string, string>(EQB.K(param.a()), "=", EQB.K(param.m()), 'Ő', 358));
                }
            }

            // A form encoded body takes part in the signature
            if (!StringTools.jd(_reqbody) && !StringTools.jd(_contentType))
            {
                // The request body joins the query text only when REQUESTBODY and CONTENTTYPE are
                // both set and the type matches the form type; an '&' joins them when the query
                // already has content.
                if (StringEqualsProxy.Q<string, string>(Http2ConnectionState.T<string>(_contentType, 117, 'R'), "application/x-www-form-urlencoded", 15, 53))
                {
                    if (aR.h<string>(query, '̥', '̀') > 0)
                    {
                        query = TwoPartConcatProxy.B<string, string>(query, "&", 'ϱ', 993);
                    }
                    query = TwoPartConcatProxy.B<string, string>(query, _reqbody, 'ʩ', 697);
                }
            }

            if (aR.h<string>(query, 'a', '\u0004') > 0)
            {
                p queryParts = new p();
                SplitList(query, "&", queryParts);
                p pair = new p();

                for (int i = 0; i < queryParts.R(); i++)
                {
                    pair.Clear();
                    SplitList((string)queryParts.c(i), "=", pair);
                    // Query and body items are split on "&" and then "="; when the split yields a
                    // single part it is written followed by "=". These pairs skip the per-item
                    // EQB.K pass that list entries get.
                    if (pair.R() >= 1)
                    {
                        pairs.Add((string)pair.c(0) + "=" + (pair.R() < 2 ? "" : (string)pair.c(1)));
                    }
                }
            }

            // With no pairs at all, the base string ends with the '&' written after the path.
            if (pairs.R() > 0)
            {
                EF paramString = new EF();
                // The pairs are sorted as whole strings and joined with '&', each after
                // StringTools.Kx with "+" and "%20". The joined text then passes through EQB.K
                // once more as a single part.
                SortParameters(pairs);

                for (int i = 0; i < pairs.R(); i++)
                {
                    paramString.l(StringTools.Kx((string)pairs.c(i), "+", "%20"));
                    if (i != pairs.R() - 1)
                    {
                        paramString.l('&');
                    }
                }
                sb.l(EQB.K(paramString.ToString()));
            }

            return sb.ToString();
        }

        ///<summary>
        ///Adds the oauth_* parameters including the signature and returns them
        ///as an Authorization header (placement 0) or as URL parameters (placement 1)
        ///</summary>
        private string BuildOAuthParameters(string method, string url, int argPlacement)
        {
            // These run before BuildBaseString, so every oauth_* entry added here is part of the
            // signed text, while oauth_signature is added after signing and stays out of it.
            AddOauthParameter("oauth_token", ad_o.O);
            AddOauthParameter("oauth_version", OAuthVersion);
            AddOauthParameter("oauth_signature_method", SignatureMethodText);
            AddOauthParameter("oauth_consumer_key", ConsumerKey);
            AddOauthParameter("oauth_timestamp", ConcatProxy.K<object, object>("", (object)Timestamp, '0', 'O'));
            AddOauthParameter("oauth_nonce", StringTools.S());

            // "+" becomes "%2B" before StringTools.jY and StringTools.FZ run. The result, joined
            // to ConsumerSecret by "&", is both the PLAINTEXT signature and the HMAC key. A null
            // TokenSecret throws at Replace; Reset sets it to "".
            string tokenSecret = TokenSecret;
            string urlEncodedTokenSecret =
                StringTools.FZ(StringTools.jY(tokenSecret.Replace("+", "%2B")), true);

            if (_signaturemethod == SIGNATURE_METHOD_PLAINTEXT)
            {
                AddOauthParameter("oauth_signature", RvB.J<string, string, string>(ConsumerSecret, "&", urlEncodedTokenSecret, 'ɺ', 588));
            }
            else
            {
                // StringTools.ur turns the base string into the bytes that HMAC-SHA1 signs.
                byte[] bdFormPayload = StringTools.ur(BuildBaseString(method, url));

                if (_signaturemethod == SIGNATURE_METHOD_HMAC_SHA1)
                {
                    byte[] hmac_key =
                      StringTools.ur(
                        RvB.J<string, string, string>(ConsumerSecret, "&", urlEncodedTokenSecret, '˲', 708));

                    // Any exception from the HMAC calls or from StringTools.uF becomes an
                    // OAuthException about cryptographic packages, and the original exception is
                    // not kept.
                    try
                    {
                        AddOauthParameter("oauth_signature",
                        StringTools.uF(
                            HmacCalculator.K(EnR.Q<string>("SHA1", ERR_HMAC_SIGNATURE_NOT_AVAILABLE, 793),
                                HmacCalculator.w(EnR.Q<string>("SHA1", 143, 176), hmac_key),
                                bdFormPayload)));
                    }
                    catch (Exception)
                    {
                        throw EQC.g("OAuthException", "Cryptographic packages not available, unable to compute HMAC.", new object[0]);
                    }
                }
                else if (_signaturemethod == SIGNATURE_METHOD_RSA_SHA1)
                {
                    //Sign the base string with RSA-SHA1 unless a signature was given
                    byte[] signature = CertificateBlob;
                    // With no blob, FwS signs the text from GetBaseString using CertStore,
                    // CertStoreType, CertStorePassword and CertSubject (passed through
                    // StringTools.FI with "*"); the bytes from OB() become the signature.
                    if (signature == null)
                    {
                        FwS rsasign = new FwS();

                        rsasign.MP(GetBaseString(method, url));
                        rsasign.tr(0);
                        rsasign.i();
                        rsasign.E(CertStore);
                        rsasign.tP(CertStoreType);
                        rsasign.a(CertStorePassword);
                        rsasign.tu(StringTools.FI(CertSubject, "*"));
                        rsasign.De();

                        signature = rsasign.OB();
                    }

                    try
                    {
                        AddOauthParameter("oauth_signature", StringTools.uF(signature));
                    }
                    catch (Exception)
                    {
                        throw EQC.g("OAuthException", "Unable to set the oauth signature.", new object[0]);
                    }
                }
            }

            // Header placement yields OAuth name="value",name="value" and URL placement yields
            // name=value&name=value; names are written raw and values pass through EQB.K.
            EF sb = new EF();

            // String between oauth parameter and value
            string matchdelim = "=\"";
            // String after each oauth parameter value
            string matchdelim2 = "\",";

            // A placement other than 0 or 1 writes no prefix and keeps the header separators.
            if (argPlacement == OAUTH_TOKENPLACEMENT_HEADER)
            {
                sb.l("OAuth ");
            }
            else if (argPlacement == OAUTH_TOKENPLACEMENT_URL)
            {
                matchdelim = "=";
                matchdelim2 = "&";
            }

            // Every flagged list entry is emitted, not just oauth_* ones, so parameters added with
            // SetParameter also appear in the header or query.
            for (int i = 0; i < ad_o.Y.R(); i++)
            {
                EQu param = (EQu)ad_o.Y.c(i);

                if (param.B())
                {
                    sb.l(param.a());
                    sb.l(matchdelim);
                    sb.l(EQB.K(param.m()));
                    sb.l(matchdelim2);
                }
            }

            // Remove trailing seperator.
            string urlWithOauthParameters = Ek.Y(sb, 0, sb.x - 1);

            // Only the last character of sb is dropped. In header form that is the trailing comma,
            // which leaves the closing quote; in URL form it is the trailing '&'.
            return urlWithOauthParameters;
        }

        // Sends the request and parses the response
        private void dataToStream(string argUrl, EaS argHttpConnection)
        {
            // Only ua exceptions are caught and passed on; any other exception leaves before the
            // response is parsed.
            ua optex = null;

            try
            {
                // Only OAuth 1 requests get the signed Authorization header, and its signature is
                // always computed with the method "POST".
                if (_oauthversion == OAUTH_VERSION_1)
                {
                    argHttpConnection.dl(BuildOAuthParameters("POST", argUrl, OAUTH_TOKENPLACEMENT_HEADER));
                }

                argHttpConnection.C(argUrl);
            }
            catch (ua ex)
            {
                optex = ex;
            }
            // Runs after success and after a ua failure alike, so the parameter list is replaced
            // by the parsed body in both cases.
            handleErrorResult(optex, argHttpConnection.bY());
        }

        // Removes surrounding double quotes
        private string ParseBear(string argBearer)
        {
            // Values that fail either check against the double quote, or that StringTools.jd
            // accepts, are returned unchanged.
            if (!StringTools.jd(argBearer) && Fwa.K<string, string>(argBearer, "\"", '\u008F', 204) && FRC.F<string, string>(argBearer, "\"", 629, 591))
            {
                return Ek.M(argBearer, 1, argBearer.Length - 1);
            }

            return argBearer;
        }

        private void handleErrorResult(ua ex, string responseBody)
        {
            // With an exception and a body that StringTools.jd accepts, the exception is rethrown
            // at once, and the list and tokens stay as they were.
            if (ex != null && StringTools.jd(responseBody))
                throw ex;

            ((ArrayList)ad_o.Y).Clear();
            // The list has just been cleared, so caller parameters and oauth_* entries are gone
            // after any parsed response; the body then passes through SE.V before its format is
            // chosen.
            responseBody = SE.V<string>(responseBody, 841, 889);
            // The Fwa.K check against "{" sends the body to the JSON node and "<" sends it to the
            // XML node; otherwise it is split as &-separated pairs. Every entry is added with
            // false as the third EQu argument.
            if (Fwa.K<string, string>(responseBody, "{", 'Ͱ', 819))
            {
                _jsonNode.xu();
                _jsonNode.m(true);
                _jsonNode.w(responseBody);
                _jsonNode.xK("/");

                for (int i = 0; i < _jsonNode.g(); i++)
                {
                    ((ArrayList)ad_o.Y).Add(new EQu(ParseBear(_jsonNode.g(i)), ParseBear(_jsonNode.B(i)), false));
                }
            }
            else if (Fwa.K<string, string>(responseBody, "<", ')', 106))
            {
                _xmlNode.lAo();
                _xmlNode.P(true);
                _xmlNode.yo(responseBody);
                _xmlNode.yt("/");

                for (int i = 0; i < _xmlNode.lAI(); i++)
                {
                    ((ArrayList)ad_o.Y).Add(new EQu(ParseBear(_xmlNode.yP(i)), ParseBear(_xmlNode.yq(i)), false));
                }
            }
            else
            {
                // Decode the responseBody into a param list
                responseBody = StringTools.jY(responseBody);
                p parsedresponseBody = new p();
                SplitList(responseBody, "&", parsedresponseBody);
                p pair = new p();

                for (int i = 0; i < parsedresponseBody.R(); i++)
                {
                    pair.Clear();
                    string item = (string)parsedresponseBody.c(i);
                    // With eq as the position of '=', the split happens only when eq is at least 1
                    // and before the last character: "a=b" has eq 1 and length 3, giving
                    // ("a","b"), while "a=" (eq 1, length 2) and "=b" (eq 0) fall to the next
                    // branch, which keeps the whole item as the name with an empty value.
                    int eq = StringIndexOfProxy.V<string>(item, '=', 'ǡ', 428);

                    if (eq > 0 && eq < item.Length - 1)
                    {
                        pair.Add(Ek.M(item, 0, eq));
                        pair.Add(Ek.n(item, eq + 1));
                    }
                    else if (!StringTools.jd(item))
                    {
                        pair.Add(item);
                        pair.Add("");
                    }
                    else
                    {
                        pair.Add("");
                        pair.Add("");
                    }

                    ((ArrayList)ad_o.Y).Add(new EQu((string)pair.c(0), (string)pair.c(1), false));
                }
            }

            // Extract some values
            for (int i = 0; i < ad_o.Y.R(); i++)
            {
                EQu param = (EQu)ad_o.Y.c(i);

                if (!param.B())
                {
                    string name = Http2ConnectionState.T<string>(param.a(), 443, 'Ɯ');

                    // Only entries with B() false are inspected, with their names passed through
                    // Http2ConnectionState.T. A later match overwrites an earlier one, and either
                    // "oauth_token" or "access_token" sets Token.
                    if (name.Equals("oauth_token") || name.Equals("access_token"))
                    {
                        Token = param.m();
                    }
                    else if (name.Equals("oauth_token_secret"))
                    {
                        TokenSecret = param.m();
                    }
                }
            }

            // A ua exception that came with a body is rethrown only after the body has been parsed
            // and Token or TokenSecret updated from it.
            if (ex != null)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Set an additional parameter
        /// </summary>
        public void SetParameter(string name, string value)
        {
            // Unlike AddOauthParameter, this overwrites an existing flagged entry of the same name
            // through C(value), and it adds a new entry without any check on the value.
            int i = FindParameter(name, true);
            if (i >= 0)
            {
                ((EQu)ad_o.Y.c(i)).C(value);
            }
            else
            {
                ((ArrayList)ad_o.Y).Add(new EQu(name, value));
            }
        }

        /// <summary>
        /// Calculates the SHA-256 hex digest needed for OAuth 2.0
        /// </summary>
        public static string CalculateSHA256(string input)
        {
            try
            {
                SHA256 sha256 = new SHA256Managed();
                byte[] sha256hash = (byte[])nOd.h<HashAlgorithm>(sha256, EFY.L<Encoding, string>(nHC.T(483, 'Ǉ'), input, 646, 740), 0, RCQ.q<Encoding, string>(nHC.T(256, 'Ĥ'), input, 'Ũ', 'ł'), 12, 69);
                EF sb = new EF();
                for (int i = 0; i < sha256hash.Length; i++)
                {
                    // Each byte becomes two lowercase hex digits through "x2", e.g. 10 gives "0a"
                    // and 255 gives "ff"; any exception in the method returns "" instead.
                    string obytes = ((byte)sha256hash[i]).ToString("x2");
                    if (obytes.Length == 1)
                    {
                        sb.l('0');
                    }
                    sb.l(obytes);
                }

                return sb.ToString();
            }
            catch (Exception)
            {
                return "";
            }
        }

        ///<summary>
        ///Exchange the request token or authorization code for an access token, or refresh it.
        ///</summary>
        ///<param name="argUrl">the access token url</param>
        ///<param name="code">OAuth 1 verifier or OAuth 2 authorization grant code</param>
        ///<param name="refreshToken">OAuth 2 refresh token</param>
        ///<param name="codeHash">True to send a hash of the client secret instead of the secret</param>
        ///<param name="useClientCredentials">True to send the client credentials as basic authentication</param>
        ///<param name="additionalHTTPheaders">Name-Value pairs of additional HTTP headers</param>
        ///<param name="responseArgs">the input/output parameters for the HTTP response and the access token</param>
        ///<param name="additionalPOSTHTTPheaders">Name-Value pairs of additional POST parameters</param>
        public void UpdateOrRefreshAccessToken(
          string argUrl,
          string code,
          string refreshToken,
          bool codeHash,
          bool useClientCredentials,
          nk additionalHTTPheaders,
          nk responseArgs,
          nk additionalPOSTHTTPheaders)
        {
            // The connection is built from the shared configuration item and is always closed with
            // bE() in the finally block below.
            EaS http = new EaS(ad_o.t);

            // The Basic header is made from ConsumerKey and ConsumerSecret joined by ":" and
            // passed through StringTools.uu. This also sets _grantType to client and leaves it
            // there, so later calls keep sending client_credentials until GrantType is set again.
            if (useClientCredentials)
            {
                string basicAuth = TwoPartConcatProxy.B<string, string>("Basic ", StringTools.uu(RvB.J<string, string, string>(ad_o.K, ":", ad_o.H, 'Ơ', 406)), '\u0094', 132);
                http.dl(basicAuth);

                _grantType = OAUTH_GRANT_TYPE_CLIENT;
            }

            http.dr(new EQa());

            // A preset REQUESTBODY and CONTENTTYPE are sent as they are for OAuth 1; for OAuth 2
            // the body and content type are set again further down with the form fields.
            if (StringTools.jd(_reqbody) == false)
            {
                http.dd(_reqbody);
                http.dy(_contentType);
            }

            // Are there extra headers required for the request
            if (additionalHTTPheaders != null)
            {
                // Each header value is looked up again by the text nXk.Y produced from the key.
                for (a e = (a)additionalHTTPheaders.k(); e.l(); )
                {
                    string headerName = nXk.Y<object>(e.A(), 486, 'ƫ');
                    http.J(headerName, nXk.Y<object>(additionalHTTPheaders.K(headerName), 275, 'Ş'));
                }
            }

            // The URL check comes after the connection and headers are set up, but before any
            // parameter enters the list.
            if (StringTools.jd(argUrl))
            {
                throw EQC.g("OAuthException", "No access token URL specified.", new object[0]);
            }

            if (_oauthversion == OAUTH_VERSION_1)
            {
                //Hold on to the verifier string.
                if (StringTools.jd(code) == false)
                {
                    // The verifier enters the list before the key and secret checks, so it stays
                    // there even when those checks throw.
                    AddOauthParameter("oauth_verifier", code);
                }

                if (StringTools.jd(ad_o.K))
                {
                    throw EQC.g("OAuthException", "No client Id specified in ClientId property.", new object[0]);
                }

                if (StringTools.jd(ad_o.H))
                {
                    throw EQC.g("OAuthException", "No client secret specified in ClientSecret property.", new object[0]);
                }
            }
            else
            {
                if (_oauthversion == OAUTH_VERSION_2)
                {
                    EF sb = new EF();

                    // The assertion flow ignores the grant type, the code and the refresh token;
                    // client_id and client_secret join only after USECLIENTCREDENTIALS(true).
                    if (ad_o.e)
                    {
                        AddOauthParameter("grant_type", "urn:ietf:params:oauth:grant-type:jwt-bearer");
                        AddOauthParameter("assertion", ad_o.V);

                        if (ad_o.c)
                        {
                            AddOauthParameter("client_id", ad_o.K);
                            AddOauthParameter("client_secret", ad_o.H);
                        }
                    }
                    else
                    {
                        // An implicit grant always throws here. The code grant needs a code, while
                        // the password and client grants go on without one.
                        if (_grantType == OAUTH_GRANT_TYPE_IMPLICIT)
                        {
                            throw EQC.g("OAuthException", "Invalid authorization grant type.", new object[0]);
                        }

                        if (_grantType == OAUTH_GRANT_TYPE_AUTHORIZATION_CODE)
                        {
                            if (StringTools.jd(code))
                            {
                                throw EQC.g("OAuthException", "No AuthorizationCode specified.", new object[0]);
                            }
                        }

                        AddOauthParameter("client_id", ad_o.K);

                        // With codeHash the secret is not sent. Instead hash is the SHA-256 hex of
                        // secret|code, e.g. secret s and code c give CalculateSHA256("s|c"); for
                        // the refresh grant the hash is built from the refresh token further down.
                        if (codeHash)
                        {
                            if ((_grantType != OAUTH_GRANT_TYPE_REFRESH))
                                AddOauthParameter("hash", CalculateSHA256(RvB.J<string, string, string>(ad_o.H, "|", code, '\u000C', 58)));
                        }
                        else
                        {
                            AddOauthParameter("client_secret", ad_o.H);
                        }

                        // Every grant other than refresh, including password and client, sends
                        // code and redirect_uri; when StringTools.jd holds for CallbackUrl, the
                        // out-of-band urn is used as the redirect.
                        if ((_grantType != OAUTH_GRANT_TYPE_REFRESH))
                        {
                            //Adding code must come after hash
                            AddOauthParameter("code", code);
                            if (StringTools.jd(CallbackUrl))
                            {
                                AddOauthParameter("redirect_uri", "urn:ietf:wg:oauth:2.0:oob");
                            }
                            else
                            {
                                AddOauthParameter("redirect_uri", CallbackUrl);
                            }
                        }
                        else
                        {
                            if (_grantType == OAUTH_GRANT_TYPE_REFRESH)
                            {
                                // Only the refreshToken argument is used here; the RefreshToken
                                // property is not read by this method.
                                if (StringTools.jd(refreshToken))
                                {
                                    throw EQC.g("OAuthException", "RefreshToken is required to refresh the access token.", new object[0]);
                                }

                                AddOauthParameter("refresh_token", refreshToken);

                                if (codeHash)
                                {
                                    AddOauthParameter("hash", CalculateSHA256(RvB.J<string, string, string>(ad_o.H, "|", refreshToken, 'Ƿ', 449)));
                                }
                            }
                        }

                        // The web server grant sends type=web_server instead of a grant_type
                        // field; the implicit grant never reaches this switch.
                        switch (_grantType)
                        {
                            case OAUTH_GRANT_TYPE_AUTHORIZATION_CODE:
                                AddOauthParameter("grant_type", "authorization_code");
                                break;
                            case OAUTH_GRANT_TYPE_PASSWORD:
                                AddOauthParameter("grant_type", "password");
                                break;
                            case OAUTH_GRANT_TYPE_CLIENT:
                                AddOauthParameter("grant_type", "client_credentials");
                                break;
                            case OAUTH_GRANT_TYPE_REFRESH:
                                AddOauthParameter("grant_type", "refresh_token");
                                break;
                            case OAUTH_GRANT_TYPE_WEBSERVER:
                                AddOauthParameter("type", "web_server");
                                break;
                        }
                    }

                    // Records which encoded keys took their value from additionalPOSTHTTPheaders,
                    // so the following loop does not write them a second time.
                    ArrayList parameters = new T<string>();

                    // Add the OAuth parameters to the payload for OAuth 2
                    for (int i = 0; i < ad_o.Y.R(); i++)
                    {
                        EQu p = (EQu)ad_o.Y.c(i);

                        if (p.B())
                        {
                            string k = EQB.K(p.a());
                            sb.l(k);
                            sb.l('=');

                            string param;

                            // A matching extra entry supplies its own text as the value, inserted
                            // without EQB.K, while the key stays the encoded name.
                            if (additionalPOSTHTTPheaders != null && OrdinalKeyList.b<object, Hashtable>(additionalPOSTHTTPheaders, k, 632, 'ɼ'))
                            {
                                param = (String)additionalPOSTHTTPheaders.K(k);
                                parameters.Add(k);
                            }
                            else
                            {
                                param = EQB.K(p.m());
                            }

                            sb.l(param);
                            sb.l('&');
                        }
                    }

                    // Are there extra name value pairs required for the request
                    for (a e = additionalPOSTHTTPheaders == null ? null : (a)additionalPOSTHTTPheaders.k(); e != null && e.l(); )
                    {
                        // The remaining extra pairs are appended with name and value exactly as
                        // given, without EQB.K.
                        string sn = (String)e.A();
                        if (!RXu.K<ArrayList, object>(parameters, sn, 'ȣ', 533))
                        {
                            sb.l(sn);
                            sb.l('=');
                            sb.l((String)additionalPOSTHTTPheaders.K(sn));
                            sb.l('&');
                        }
                    }

                    // The trailing '&' is dropped. With no fields at all an empty body is sent,
                    // and the form content type is set either way.
                    if (sb.x > 0)
                    {
                        http.dd(Ek.Y(sb, 0, sb.x - 1));
                    }
                    else
                    {
                        http.dd("");
                    }

                    http.dy("application/x-www-form-urlencoded");
                }
            }

            // Response is copied and the connection closed even when dataToStream throws; the
            // Authorization header is blanked only for the client grant, which
            // useClientCredentials forces.
            try
            {
                dataToStream(argUrl, http);
            }
            finally
            {
                ad_o.n = http.bY();
                if (_grantType == OAUTH_GRANT_TYPE_CLIENT)
                {
                    http.dl("");
                }

                http.bE();
            }
        }

        ///<summary>
        ///Returns the authorization value for a request: the OAuth header, the url
        ///with the OAuth parameters or access token, or the bearer header
        ///</summary>
        public string Signature(string method, string url)
        {
            // For URL placement the result starts with the url and then '?' or '&', depending on
            // whether the url already contains '?'. For header placement the url serves only OAuth
            // 1 signing.
            EF sb = new EF();

            if (ad_o.g == OAUTH_TOKENPLACEMENT_URL && !StringTools.jd(url))
            {
                sb.l(url);
                sb.l(StringIndexOfProxy.V<string>(url, '?', 'Υ', 1000) < 0 ? '?' : '&');
            }

            // OAuth 1 adds the oauth_* entries to the list before signing method and url, so
            // calling Signature changes Parameters.
            if (_oauthversion == OAUTH_VERSION_1)
            {
                sb.l(BuildOAuthParameters(method, url, ad_o.g));
            }
            else if (_oauthversion == OAUTH_VERSION_2)
            {
                // OAuth 2 signs nothing. URL placement appends access_token with the token passed
                // through EQB.K, and header placement with a Bearer token replaces sb with "Bearer
                // " followed by the raw token.
                if (ad_o.g == OAUTH_TOKENPLACEMENT_URL)
                {
                    sb.l("access_token=");
                    sb.l(EQB.K(ad_o.O));
                }
                else if (ad_o.g == OAUTH_TOKENPLACEMENT_HEADER)
                {
                    // If bearer token is part of the header
                    if (_tokenType == OAUTH_TOKENTYPE_BEARER)
                    {
                        sb = new EF();
                        sb.l("Bearer ");
                        sb.l(ad_o.O);
                    }
                }
            }

            return nXk.Y<object>(sb, 992, 'έ');
        }

        /// <summary>
        /// The guards each throw an OAuthException naming the missing setting; the request then
        /// posts through dataToStream, which signs the list including oauth_callback, and Token and
        /// TokenSecret come from the response.
        /// </summary>
        public void GetRequestToken(string url)
        {
            if (StringTools.jd(ad_o.K))
            {
                throw EQC.g("OAuthException", "No client Id specified in ClientId property.", new object[0]);
            }

            if (StringTools.jd(ad_o.H))
            {
                throw EQC.g("OAuthException", "No client secret specified in ClientSecret property.", new object[0]);
            }

            if (StringTools.jd(url))
            {
                throw EQC.g("OAuthException", "No request token URL specified.", new object[0]);
            }

            // "oob" is used when StringTools.jd holds for CallbackUrl; an oauth_callback already
            // in the list is kept, because AddOauthParameter never replaces.
            if (StringTools.jd(CallbackUrl))
            {
                AddOauthParameter("oauth_callback", "oob");
            }
            else
            {
                AddOauthParameter("oauth_callback", CallbackUrl);
            }

            EaS http = new EaS(ad_o.t);
            http.dr(new EQa());

            try
            {
                dataToStream(url, http);
            }
            finally
            {
                ad_o.n = http.bY();
                http.bE();
            }
        }

        ///<summary>
        ///Builds the authorization url
        ///</summary>
        ///<param name="url">the authorization url</param>
        ///<param name="additionalHTTPheaders">Name-Value pairs to add to the url instead of the OAuth parameters</param>
        public string Get(string url, nk additionalHTTPheaders)
        {
            // Builds the authorization URL only; no request is sent.
            if (StringTools.jd(url))
            {
                throw EQC.g("OAuthException", "No authorization URL specified.", new object[0]);
            }

            EF sb = new EF();
            sb.l(url);
            sb.l(StringIndexOfProxy.V<string>(url, '?', 'Y', 20) < 0 ? '?' : '&');

            // additionalHTTPheaders must not be null, since x() is called on it directly. When x()
            // is positive, the caller's pairs replace the OAuth fields entirely, and a pair whose
            // name passes EwT.t against "token" and whose value matches "fromresponse" gets the
            // current Token.
            if (additionalHTTPheaders.x() > 0)
            {
                for (a e = (a)additionalHTTPheaders.k(); e.l(); )
                {
                    string name = (string)e.A();
                    string value = (string)additionalHTTPheaders.K(name);
                    if (EwT.t<object, object>(name, "token", 858, 871) && StringEqualsProxy.Q<string, string>(value, "fromresponse", 56, 2))
                    {
                        value = ad_o.O;
                    }
                    sb.l(ConcatProxy.K<object, object>(name, "=", 'Ɗ', 'ǵ'));
                    sb.l(EQB.K(value));
                    sb.l('&');
                }
            }
            else
            {
                // OAuth 1 appends only oauth_token, which GetRequestToken fills from its response;
                // without a token this throws.
                if (_oauthversion == OAUTH_VERSION_1)
                {
                    // OAuth 1
                    sb.l("oauth_token=");
                    if (StringTools.jd(ad_o.O))
                    {
                        throw EQC.g("OAuthException", "No token specified in Token property.", new object[0]);
                    }
                    sb.l(EQB.K(ad_o.O));
                }
                else if (_oauthversion == OAUTH_VERSION_2)
                {
                    // OAuth 2
                    if (StringTools.jd(ad_o.K))
                    {
                        throw EQC.g("OAuthException", "No client Id specified in ClientId property.", new object[0]);
                    }

                    // Only the code, implicit and web server grants can build this URL;
                    // response_type is "code" for the code grant and "token" for the other two.
                    if (_grantType != OAUTH_GRANT_TYPE_AUTHORIZATION_CODE &&
                      _grantType != OAUTH_GRANT_TYPE_IMPLICIT &&
                      _grantType != OAUTH_GRANT_TYPE_WEBSERVER)
                    {
                        throw EQC.g("OAuthException", "Invalid authorization grant type.", new object[0]);
                    }

                    AddOauthParameter("client_id", ad_o.K);
                    AddOauthParameter("response_type", (_grantType == OAUTH_GRANT_TYPE_AUTHORIZATION_CODE ? "code" : "token"));
            
                    if (StringTools.jd(CallbackUrl))
                    {
                        AddOauthParameter("redirect_uri", "urn:ietf:wg:oauth:2.0:oob");
                    }
                    else
                    {
                        AddOauthParameter("redirect_uri", CallbackUrl);
                    }

                    // Every flagged list entry is appended, not only the three just added, so
                    // parameters set with SetParameter, such as a scope, travel in the URL too.
                    for (int i = 0; i < ad_o.Y.R(); i++)
                    {
                        EQu param = (EQu)ad_o.Y.c(i);

                        if (param.B())
                        {
                            sb.l(EQB.K(param.a()));
                            sb.l('=');
                            sb.l(EQB.K(param.m()));
                            sb.l('&');
                        }
                    }
                }
            }

            // One trailing '&' is removed when FRC.F reports one; if nothing was appended, the URL
            // keeps its added '?' or '&'.
            if (FRC.F<string, string>(nXk.Y<object>(sb, 255, '²'), "&", 996, 990))
            {
                sb.j(sb.x - 1);
            }

            return sb.ToString();
        }

        ///<summary>
        ///Exchanges the userName and password of an account for an access token.
        ///</summary>
        ///<param name="url">the url to access</param>
        ///<param name="username">the account username</param>
        ///<param name="password">the account password</param>
        ///<param name="scope">the scope of the requested access</param>
        ///<param name="additionalHTTPheaders">Extra Name-Value pairs added to the request body</param>
        ///<param name="useClientCredentials">set this to true to use client credentials in the oauth_token_url exchange</param>
        public void Exchange(
          string url,
          string username,
          string password,
          string scope,
          nk additionalHTTPheaders,
          bool useClientCredentials)
        {
            // The body always starts with grant_type=password whatever GrantType says, followed by
            // username, password and, when StringTools.jd rejects it, scope, each passed through
            // StringTools.jo.
            EaS http = new EaS(ad_o.t);
            http.dC(true);

            string credentials = "grant_type=password&username=" +
                StringTools.jo(username) + "&password=" + StringTools.jo(password) + (StringTools.jd(scope) ? "" : TwoPartConcatProxy.B<string, string>("&scope=", StringTools.jo(scope), 'ʆ', 662));

            EF credentialstr = new EF();
            credentialstr.l(credentials);

            // Uses client_id and client_secret provide as part of the request header
            if (useClientCredentials)
            {
                http.dl(TwoPartConcatProxy.B<string, string>("Basic ", StringTools.uu(RvB.J<string, string, string>(ad_o.K, ":", ad_o.H, 'ȅ', 563)), 'Ĥ', 308));
            }

            // additionalHTTPheaders must not be null, since its enumerator is taken without a
            // check; each pair is built by FL.t from "&", the name, "=" and the value passed
            // through StringTools.jo.
            for (a e = (a)additionalHTTPheaders.k(); e.l(); )
            {
                string name = (String)e.A();
                string value = (String)additionalHTTPheaders.K(name);

                credentialstr.l(FL.t<string, string, string, string>("&", name, "=", StringTools.jo(value), 93, '\t'));
            }

            // dataToStream still adds a signed OAuth 1 header to this request when OAuthVersion is
            // 1.
            http.dd(nXk.Y<object>(credentialstr, 659, '˞'));
            http.dy("application/x-www-form-urlencoded");

            try
            {
                dataToStream(url, http);
            }
            finally
            {
                ad_o.n = http.bY();
                http.bE();
            }
        }

        /// <summary>
        /// Any exception raised while clearing is swallowed.
        /// </summary>
        public void clearParameters()
        {
            try
            {
                ((ArrayList)ad_o.Y).Clear();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Request body sent with the token request
        /// </summary>
        public string REQUESTBODY
        {
            // Write-only: BuildBaseString reads it for signing and UpdateOrRefreshAccessToken
            // sends it as the body, and Reset does not clear it.
            set { _reqbody = value; }
        }

        public string CONTENTTYPE
        {
            set { _contentType = value; }
        }

        /// <summary>
        /// Set to TRUE to send client_id and client_secret with the assertion
        /// </summary>
        public void USECLIENTCREDENTIALS(bool value)
        {
            // Read only by the assertion flow in UpdateOrRefreshAccessToken.
            ad_o.c = value;
        }
    }
}
