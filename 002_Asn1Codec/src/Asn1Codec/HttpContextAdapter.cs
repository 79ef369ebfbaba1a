/*
 * Wraps the ASP.NET HttpContext, HttpRequest, HttpResponse and session state in adapter classes,
 * and defines configuration types for a section that holds a keyed list of library entries.
 * HttpContextAdapter reads its context once when it is built. Each GetRequest, GetResponse or
 * GetSession call wraps that same context or its parts in a new adapter, so separate calls share
 * the underlying ASP.NET objects but not adapter state. RequestAdapter scans the raw query once in
 * its constructor for keys written without '=' and merges them into its key and value lookups.
 * ImportsSection exposes a NamespaceElementCollection whose NamespaceElement entries are keyed by
 * their "lib" attribute.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Web.SessionState;

namespace Asn1Codec
{

    internal sealed partial class HttpContextAdapter : WebContext {
        /// <summary>
        /// Holds the wrapped context in its F field. It is filled once in the constructor and every
        /// member reads it from there.
        /// </summary>
        private DoubleTryParser.HttpContextHolder state;

        public HttpContextAdapter() {
            this.state = new DoubleTryParser.HttpContextHolder();
            // The context is fetched only here; later calls on this adapter never fetch it again.
            this.state.F = CertificateSequence.GetHttpContext('ǹ', 464);
        }
        internal HttpContext GetContext() {
            return this.state.F;
        }
        public string GetAuthenticationType() {
            return MelmeTro.BeldeVio.DataServices.X<HttpContext>(this.state.F, 493, 456).Identity.AuthenticationType;
        }
        public HttpRequestWrapper GetRequest() {
            // A new RequestAdapter is built on each call, and its constructor rescans the query
            // string, so callers that need the request several times can keep the returned object.
            return new RequestAdapter(RangeChecker.S<HttpContext>(this.state.F, 263, 262));
        }
        public ResponseWriter GetResponse() {
            return new ResponseAdapter(DecimalPrecisionFormula.M<HttpContext>(this.state.F, 'ͻ', 818));
        }
        public ISessionAdapter GetSession() {
            // The session adapter receives the whole context rather than the session, so it looks
            // up the session again on each of its calls.
            return new SessionAdapter(this.state.F);
        }
        /// <summary>
        /// Both null checks come before Name is read, so a missing principal or identity returns
        /// null instead of throwing.
        /// </summary>
        public string GetUserName() {
            if ((MelmeTro.BeldeVio.DataServices.X<HttpContext>(this.state.F, 410, 447) != null) && (MelmeTro.BeldeVio.DataServices.X<HttpContext>(this.state.F, 94, 123).Identity != null)) {
                return MelmeTro.BeldeVio.DataServices.X<HttpContext>(this.state.F, 488, 461).Identity.Name;
            } else {
                return null;
            }
        }
        public bool IsSecureRequest() {
            return Attachment.O<HttpRequest>(RangeChecker.S<HttpContext>(this.state.F, 461, 460), 691, '˃');
        }
        public bool IsUserInRole(string role) {
            // Returns false when no principal is available, rather than throwing.
            if (MelmeTro.BeldeVio.DataServices.X<HttpContext>(this.state.F, 850, 887) != null) {
                return MelmeTro.BeldeVio.DataServices.X<HttpContext>(this.state.F, 501, 464).IsInRole(role);
            }
            return false;
        }
        public string MapPath(string path) {
            return (string)MapPathCalls.y<string, HttpServerUtility>(MultiStatusHandler.M<HttpContext>(this.state.F, 270, 372), path, 346, 'Đ');
        }
    }

    internal sealed partial class RequestAdapter : HttpRequestWrapper {
        /// <summary>
        /// Keeps the wrapped request and an ArrayList of query keys that appeared without any '='.
        /// RequestAdapter's members read both.
        /// </summary>
        private MelmeTro.help.odata.pg_serveriisconfigmft_rst.RequestState state;

        /// <summary>
        /// Splits the raw query on '&amp;' and keeps only pieces with no '=' at all. For example,
        /// "?a&amp;b=1&amp;c=" yields "a" and "c="; splitting "c=" on '=' gives two parts, so it is
        /// skipped. Each kept piece is passed through TransformUtf8ToText before it is stored.
        /// </summary>
        private void CollectValuelessKeys() {
            string query = MelmeTro.help.odata.CalviLia_p_SSLServerCert_rst.GetUriPart<Uri>(MelmeTro.ApiOps.CallStackKeeper.P<HttpRequest>(state.request, 781, '͝'), 963, 958);
            if (NameValidator.N<string>(query, 625, 'ɋ')) {
                return;
            }
            // Skips the first character, which in a Uri query is the leading '?'.
            query = SyncStatusTable.SubstringFrom<string>(query, 1, 728, 725);
            string[] pairs = (string[])SqliteAdoDialect.SplitByChars<string>(query, new char[] { '&' }, 'ώ', 957);
            for (int i = 0; i < pairs.Length; i++) {
                string[] parts = (string[])SqliteAdoDialect.SplitByChars<string>(pairs[i], new char[] { '=' }, 'Ŗ', 293);
                if (parts.Length == 1) {
                    state.items.Add(PemEncodingHelper.TransformUtf8ToText(3, parts[0]));
                }
            }
        }

        public RequestAdapter(HttpRequest request) {
            state = new MelmeTro.help.odata.pg_serveriisconfigmft_rst.RequestState();
            state.request = request;
            // The list must exist before CollectValuelessKeys runs, because that method adds to
            // it.
            state.items = new ArrayList();
            CollectValuelessKeys();
        }

        internal HttpRequest GetHttpRequest() {
            return state.request;
        }
        public string GetPathInfo() {
            return EvdeFen.ADO.ADOParameterCollectionImpl.h<HttpRequest>(state.request, 'Ⱦ', 549);
        }
        /// <summary>
        /// Sizes the result as the number of valueless keys plus the counts of two request
        /// collections. It then fills the array in that order: valueless keys first, then the names
        /// of each collection. Keys are not de-duplicated, so a name found in more than one source
        /// appears more than once. The fill loops assume each name array is exactly as long as its
        /// count.
        /// </summary>
        public string[] GetAllKeys() {
            int count = ColumnVisitor.CountItems<ArrayList>(state.items, '\\', '3')
                + TextHelper.GetCount<NameObjectCollectionBase>(DatabaseSettingsStorage.W<HttpRequest>(state.request, 880, 874), 'ʍ', 756)
                + TextHelper.GetCount<NameObjectCollectionBase>(EvdeFen.Functions.ABS.P<HttpRequest>(state.request, 49, '\u0004'), 'ǳ', 394);
            string[] keys = new string[count];
            int index = 0;
            IEnumerator enumerator = MelmeTro.help.odata.pg_op_xmlclose_rst.GetArrayEnumerator<ArrayList>(state.items, 'ψ', 975);
            try {
                while (enumerator.MoveNext()) {
                    keys[index++] = (string)enumerator.Current;
                }
            } finally {
                // Disposes the enumerator when it supports IDisposable, as a foreach loop would.
                IDisposable disposable = enumerator as IDisposable;
                if (disposable != null) {
                    disposable.Dispose();
                }
            }
            string[] names = (string[])PrimaryUserIdPacket.P<NameValueCollection>(DatabaseSettingsStorage.W<HttpRequest>(state.request, 264, 274), 336, 'ţ');
            for (int i = 0; i < names.Length; i++) {
                keys[index++] = names[i];
            }
            names = (string[])PrimaryUserIdPacket.P<NameValueCollection>(EvdeFen.Functions.ABS.P<HttpRequest>(state.request, 298, 'ğ'), 407, 'Ƥ');
            for (int i = 0; i < names.Length; i++) {
                keys[index++] = names[i];
            }
            return keys;
        }
        /// <summary>
        /// Returns null when GetValues yields an empty array. For a valueless key, it returns ""
        /// rather than null.
        /// </summary>
        public string GetFirstValue(string name) {
            object values = this.GetValues(name);
            if (values is string[] && ((string[])values).Length != 0) {
                return ((string[])values)[0];
            }
            return null;
        }
        /// <summary>
        /// If the first collection has an entry for the name, its values are returned as they are.
        /// Otherwise the result is built from two sources: an empty string when the name is among
        /// the valueless keys, followed by any QueryString values. For example, "?flag" gives [""]
        /// for "flag".
        /// </summary>
        public string[] GetValues(string name) {
            List<string> values = new List<string>();
            string[] result;
            if (RsaReaderKey.LookupValue<string, NameValueCollection>(EvdeFen.Functions.ABS.P<HttpRequest>(state.request, 311, 'Ă'), name, 960, 'Έ') != null) {
                result = MirorelCallKeyword.GetQueryValues<NameValueCollection, string>(EvdeFen.Functions.ABS.P<HttpRequest>(state.request, 537, 'Ȭ'), name, 256, 349);
            } else {
                if (ResultSetAdapter.ProbeState<ArrayList, object>(state.items, name, 655, 682)) {
                    // The empty string marks a key that was present in the query but had no value.
                    values.Add("");
                }
                if (RsaReaderKey.LookupValue<string, NameValueCollection>(DatabaseSettingsStorage.W<HttpRequest>(state.request, 660, 654), name, 491, 'ƣ') != null) {
                    values.AddRange(state.request.QueryString.GetValues(name));
                }
                result = values.ToArray();
            }
            return result;
        }
        public string GetApplicationPath() {
            return EvdeFen.ADO.ADOParameterCollectionImpl.h<HttpRequest>(state.request, 'ʙ', 645);
        }
        public string GetServerName() {
            return EvdeFen.ADO.ADOParameterCollectionImpl.h<HttpRequest>(state.request, 'Φ', 955);
        }
        public string GetUrlPath() {
            return ValueHelper2.ConvertToString<object>(MelmeTro.ApiOps.CallStackKeeper.P<HttpRequest>(state.request, 542, 'Ɏ'), '\u0092', 177);
        }
        public int GetContentLength() {
            return DistinguishedNameWrapper.F<HttpRequest>(state.request, 'š', 265);
        }
        public string[] GetQueryKeys() {
            return (string[])PrimaryUserIdPacket.P<NameValueCollection>(RequestHeadersCalls.M<HttpRequest>(state.request, 111, '|'), 870, '͕');
        }
        public string GetHeader(string name) {
            return RsaReaderKey.LookupValue<string, NameValueCollection>(RequestHeadersCalls.M<HttpRequest>(state.request, 641, 'ʒ'), name, 695, '˿');
        }
        public string[] GetCookieValues() {
            // The array is sized to the cookie count. Each step of the enumeration reads the
            // cookie at the same position through Cookies.Get(index), so the index advances in
            // step with MoveNext.
            string[] names = new string[TextHelper.GetCount<NameObjectCollectionBase>(MelmeTro.help.odata.pg_apisrvexcustomschemas_rst.a<HttpRequest>(state.request, 701, 640), '̠', 857)];
            int index = 0;
            IEnumerator enumerator = (IEnumerator)KeyValueEntry.EnumerateCollection<NameObjectCollectionBase>(MelmeTro.help.odata.pg_apisrvexcustomschemas_rst.a<HttpRequest>(state.request, 80, 109), 'ď', 341);
            try {
                while (enumerator.MoveNext()) {
                    names[index] = ProviderEventsBase.N<HttpCookie>(state.request.Cookies.Get(index), 'ʁ', 649);
                    index++;
                }
            } finally {
                IDisposable disposable = enumerator as IDisposable;
                if (disposable != null) {
                    disposable.Dispose();
                }
            }
            return names;
        }
        public string GetCookieValue(string name) {
            HttpCookie cookie = (HttpCookie)NodeCursor.R<string, HttpCookieCollection>(MelmeTro.help.odata.pg_apisrvexcustomschemas_rst.a<HttpRequest>(state.request, 642, 703), name, 214, '¼');
            // Returns null for a missing cookie instead of throwing.
            return cookie != null ? CookieValueCalls.c<HttpCookie>(cookie, 952, 'ώ') : null;
        }
        public string GetRequestUri() {
            return UriPathElement.GetUriPath<Uri>(MelmeTro.ApiOps.CallStackKeeper.P<HttpRequest>(state.request, 591, 'ȟ'), 26, 98);
        }
        public string GetFilePath() {
            return DefaultKeyStore.F<HttpRequest>(state.request, 828, 816) as string;
        }
        public string GetRequestPath() {
            return DefaultKeyStore.F<HttpRequest>(state.request, 335, 321) as string;
        }
        public string[] GetAcceptedLanguages() {
            return (string[])PrimaryUserIdPacket.P<NameValueCollection>(DatabaseSettingsStorage.W<HttpRequest>(state.request, 642, 665), 108, '_');
        }
        public string GetServerVariable(string name) {
            return RsaReaderKey.LookupValue<string, NameValueCollection>(DatabaseSettingsStorage.W<HttpRequest>(state.request, 963, 984), name, 78, '\u0006');
        }
        public OutputStream GetRequestEncoding() {
            return (OutputStream)AesKeyStrength2.h<HttpRequest>(state.request, 229, '¶');
        }
        /// <summary>
        /// Decodes the body stream with the encoding taken from the request. Disposing the reader
        /// also closes the stream. Because the whole stream is read, a second call starts from
        /// wherever the stream was left.
        /// </summary>
        public string ReadBodyText() {
            object encoding = IcmpSocket.k<HttpRequest>(state.request, '̿', 887);
            using (Stream input = (Stream)AesKeyStrength2.h<HttpRequest>(state.request, 477, 'Ǝ')) {
                using (StreamReader reader = new StreamReader(input, (Encoding)encoding)) {
                    return ReaderHelper.F<TextReader>(reader, 754, 'ʦ');
                }
            }
        }
        public string GetHttpMethod() {
            return CacheChecker.F<HttpRequest>(state.request, '\u0091', 138);
        }
        public string GetFormValue(string name) {
            return EvdeFen.ADO.ADODataAdapterImpl.Q<string, HttpRequest>(state.request, name, 532, 637);
        }
        public string[] GetServerVariableNames() {
            return (string[])PrimaryUserIdPacket.P<NameValueCollection>(EvdeFen.Functions.ABS.P<HttpRequest>(state.request, 496, 'ǅ'), 888, '͋');
        }
        public string GetQueryValue(string name) {
            return RsaReaderKey.LookupValue<string, NameValueCollection>(DatabaseSettingsStorage.W<HttpRequest>(state.request, 513, 539), name, 964, 'Ό');
        }
        public string GetParameterValue(string name) {
            return RsaReaderKey.LookupValue<string, NameValueCollection>(EvdeFen.Functions.ABS.P<HttpRequest>(state.request, 333, 'Ÿ'), name, 636, 'ȴ');
        }
        public string[] GetAllHeaderNames() {
            return (string[])PrimaryUserIdPacket.P<NameValueCollection>(DatabaseSettingsStorage.W<HttpRequest>(state.request, 854, 844), 248, 'Ë');
        }
        public string GetRequestText() {
            return EvdeFen.ADO.ADOParameterCollectionImpl.h<HttpRequest>(state.request, 'ȹ', 551);
        }
        public string GetUserHostAddress() {
            return ValueHelper2.ConvertToString<object>(DatabaseSettingsStorage.W<HttpRequest>(state.request, 709, 735), 'Õ', 246);
        }
        public bool IsAjaxRequest() {
            return Attachment.O<HttpRequest>(state.request, 122, '\n');
        }
        public bool IsUserInRoleCheck(string role) {
            // Checks the role against a freshly fetched context, not the request held by this
            // adapter.
            return MelmeTro.BeldeVio.DataServices.X<HttpContext>(CertificateSequence.GetHttpContext('ł', 363), 145, 180).IsInRole(role);
        }
        public void TransferTo(string url) {
            // Passing true to Transfer keeps the current form and query collections for the target
            // page. Server.Transfer also ends processing of the current page.
            MultiStatusHandler.M<HttpContext>(CertificateSequence.GetHttpContext('ɳ', 602), 190, 196).Transfer(url, true);
        }

    }

    internal sealed class ResponseAdapter : ResponseWriter {
        /// <summary>
        /// The field s holds the wrapped response, set in the constructor and used by every
        /// instance member.
        /// </summary>
        private EvdeFen.Sql.SqlExecStatement.acr state;

        public ResponseAdapter(HttpResponse response) {
            this.state = new EvdeFen.Sql.SqlExecStatement.acr();
            this.state.s = response;
        }
        internal HttpResponse GetHttpResponse() {
            return this.state.s;
        }
        public void AddHeader(string name, string value) {
            BlockAccessor.i<string, string, HttpResponse>(this.state.s, name, value, 859, 769);
        }
        public void SetCookie(string name, string value) {
            MelmeTro.includes.footer_rst.s<HttpCookie, HttpResponse>(this.state.s, new HttpCookie(name, value), '̫', 877);
        }
        public void ClearContent() {
            MelmeTro.Formatters.Core.P<HttpResponse>(this.state.s, 89, 118);
        }
        /// <summary>
        /// Sets the status code first and then the content type, each through its own setter.
        /// </summary>
        public void SetStatus(int statusCode, string contentType) {
            this.SetStatusCode(statusCode);
            this.SetContentType(contentType);
        }
        public bool IsClientConnected() {
            return EcKeyBase.y<HttpResponse>(this.state.s, 'ȟ', 556);
        }
        public void SetStatusCode(int statusCode) {
            CertificateStoreManager.u<HttpResponse>(this.state.s, statusCode, 130, '²');
        }
        public int GetStatusCode() {
            return execmodel.RowCache.q<HttpResponse>(this.state.s, 289, 'Ŗ');
        }
        public void SetContentType(string contentType) {
            SysTablesQuery.t<string, HttpResponse>(this.state.s, contentType, 68, '/');
        }
        public void WriteFileAndFlush(string fileName) {
            EvdeFen.Sql.SchemaInfo.k<string, HttpResponse>(this.state.s, fileName, false, '͝', '̬');
            // Flushing right after writing the file sends the buffered output to the client at
            // once.
            this.state.s.Flush();
        }
        public void SetRedirectLocation(string location) {
            SysTablesQuery.t<string, HttpResponse>(this.state.s, location, 241, '\u009D');
        }
        public void WriteBytes(byte[] buffer, int offset, int count) {
            // Writes the given slice of the buffer directly to the stream obtained from the
            // response.
            MelmeTro.help.odata.CalviLia_p_CacheLocation_rst.l<HttpResponse>(this.state.s, 'Ζ', 928).Write(buffer, offset, count);
        }
        public void SetCacheable(bool cacheable) {
            CodeBuilder.u<HttpResponse>(this.state.s, cacheable, 66, '}');
        }
        public string GetContentType() {
            return CursorState.e<HttpResponse>(this.state.s, 'ľ', 322);
        }

        /// <summary>
        /// The key and salt arguments are ignored, and the result is plain Math.Pow. For example,
        /// value 2 and exponent 10 give 1024.
        /// </summary>
        internal static double ComputePower(double value, double exponent, int key, short salt) {
            return Math.Pow(value, exponent);
        }

        /// <summary>
        /// Pairs an asymmetric algorithm instance with a key size in bits.
        /// </summary>
        internal sealed class KeyHolder {
            internal AsymmetricAlgorithm algorithm;
            internal int keySize;
        }

    }

    internal sealed class SessionAdapter : ISessionAdapter {
        /// <summary>
        /// The context passed in; each session member looks up the session from it on every call.
        /// </summary>
        private HttpContext context = null;

        public SessionAdapter(HttpContext context) {
            this.context = context;
        }
        public string[] GetSessionKeys() {
            // When no session exists the count is 0, so an empty array is returned. Otherwise each
            // entry is converted to a string by its position.
            int count = EvdeFen.Sql.SqlXsertStatement.S<HttpContext>(this.context, 922, 'α') != null ? BlockCipherProvider.l<HttpSessionState>(EvdeFen.Sql.SqlXsertStatement.S<HttpContext>(this.context, 16, ';'), 307, 369) : 0;
            string[] keys = new string[count];
            for (int i = 0; i < count; i++) {
                keys[i] = ValueHelper2.ConvertToString<object>(OAuthCombinedDriverInfo.y<HttpSessionState>(EvdeFen.Sql.SqlXsertStatement.S<HttpContext>(this.context, 765, '˖'), 421, 'Ɩ')[i], 'Ȃ', 545);
            }
            return keys;
        }
        /// <summary>
        /// Returns null both when there is no session and when the key is missing. Stored values
        /// that are not strings are returned via ToString.
        /// </summary>
        public string GetSessionValue(string key) {
            object value = null;
            if (EvdeFen.Sql.SqlXsertStatement.S<HttpContext>(this.context, 551, 'Ȍ') != null) {
                value = MelmeTro.Formatters.right.v<string, HttpSessionState>(EvdeFen.Sql.SqlXsertStatement.S<HttpContext>(this.context, 343, 'ż'), key, 541, 560);
            }
            return value != null ? value.ToString() : null;
        }
        public void SetSessionValue(string key, string value) {
            // Without a session the write is silently dropped.
            if (EvdeFen.Sql.SqlXsertStatement.S<HttpContext>(this.context, 372, 'ş') != null) {
                EvdeFen.Sql.SqlXsertStatement.S<HttpContext>(this.context, 545, 'Ȋ')[key] = value;
            }
        }
        /// <summary>
        /// Only name is used. It is cast to string, so any other reference type throws
        /// InvalidCastException. SymmetricAlgorithm.Create returns null for a name it does not
        /// recognize.
        /// </summary>
        internal static SymmetricAlgorithm CreateSymmetricAlgorithm<T>(T name, char key, short salt) where T : class {
            return SymmetricAlgorithm.Create((string)(object)name);
        }

    }

    /// <summary>
    /// Describes one configuration element with three string attributes: "ns", "lib" and "prefix".
    /// Only "lib" is required, and it is the element's key.
    /// </summary>
    public class NamespaceElement : ConfigurationElement {
        private static ConfigurationProperty nsProperty;
        private static ConfigurationProperty libProperty;
        private static ConfigurationProperty prefixProperty;
        private static ConfigurationPropertyCollection propertyCollection;

        /// <summary>
        /// Builds the shared property descriptors once per type. Every instance returns the same
        /// collection from Properties.
        /// </summary>
        static NamespaceElement() {
            nsProperty = new ConfigurationProperty("ns", typeof(string), null, ConfigurationPropertyOptions.None);
            // Marking "lib" as IsKey lets the parent collection identify elements by it, matching
            // GetElementKey below.
            libProperty = new ConfigurationProperty("lib", typeof(string), null, ConfigurationPropertyOptions.IsRequired | ConfigurationPropertyOptions.IsKey);
            prefixProperty = new ConfigurationProperty("prefix", typeof(string), null, ConfigurationPropertyOptions.None);
            propertyCollection = new ConfigurationPropertyCollection();
            JsonDocumentWriter.B<ConfigurationPropertyCollection, ConfigurationProperty>(propertyCollection, nsProperty, '\u0018', 22);
            JsonDocumentWriter.B<ConfigurationPropertyCollection, ConfigurationProperty>(propertyCollection, libProperty, '˝', 723);
            // "prefix" is added with Add directly, while the other two descriptors go through the
            // JsonDocumentWriter helper.
            propertyCollection.Add(prefixProperty);
        }

        [ConfigurationProperty("ns")]
        public string Namespace { get {
            return (string)base["ns"];
        } }

        [ConfigurationProperty("lib", IsRequired = true)]
        public string Library { get {
            return (string)base["lib"];
        } }

        [ConfigurationProperty("prefix")]
        public string Prefix { get {
            return (string)base["prefix"];
        } }

        protected override ConfigurationPropertyCollection Properties { get {
            return propertyCollection;
        } }
    }

    /// <summary>
    /// A keyed collection that supports add, remove and clear entries in configuration. Elements
    /// are identified by their Library value.
    /// </summary>
    [ConfigurationCollection(typeof(NamespaceElement), CollectionType = ConfigurationElementCollectionType.AddRemoveClearMap)]
    public class NamespaceElementCollection : ConfigurationElementCollection {
        private static ConfigurationPropertyCollection propertyCollection;

        /// <summary>
        /// Starts with an empty property collection, so the collection element has no attributes of
        /// its own.
        /// </summary>
        static NamespaceElementCollection() {
            propertyCollection = new ConfigurationPropertyCollection();
        }

        protected override ConfigurationPropertyCollection Properties { get {
            return propertyCollection;
        } }

        public override ConfigurationElementCollectionType CollectionType { get {
            return ConfigurationElementCollectionType.AddRemoveClearMap;
        } }

        /// <summary>
        /// The setter removes any element at that index first and then inserts the new one there,
        /// so the slot is replaced rather than shifted.
        /// </summary>
        public NamespaceElement this[int index] { get {
            return BaseGet(index) as NamespaceElement;
        } set {
            if (BaseGet(index) != null) {
                BaseRemoveAt(index);
            }
            base.BaseAdd(index, value);
        } }

        /// <summary>
        /// Looks up by key, meaning the "lib" value. A missing key gives null, since the cast of
        /// null succeeds.
        /// </summary>
        public NamespaceElement GetElementByName(string key) {
            return (NamespaceElement)BaseGet(key);
        }
        protected override ConfigurationElement CreateNewElement() {
            return new NamespaceElement();
        }

        /// <summary>
        /// This key must agree with the IsKey flag on "lib"; duplicate and remove handling in the
        /// base collection compare these values.
        /// </summary>
        protected override object GetElementKey(ConfigurationElement element) {
            return ((NamespaceElement)element).Library;
        }
    }

    /// <summary>
    /// The configuration section whose single required child is the library collection.
    /// </summary>
    public class ImportsSection : ConfigurationSection {
        private static ConfigurationProperty importsProperty;
        private static ConfigurationPropertyCollection propertyCollection;

        static ImportsSection() {
            // The element name given here is the one the Imports getter reads, because the getter
            // goes through this descriptor object.
            importsProperty = new ConfigurationProperty("rsbimports", typeof(NamespaceElementCollection), null, ConfigurationPropertyOptions.IsRequired);
            propertyCollection = new ConfigurationPropertyCollection();
            JsonDocumentWriter.B<ConfigurationPropertyCollection, ConfigurationProperty>(propertyCollection, importsProperty, '̅', 779);
        }

        protected override ConfigurationPropertyCollection Properties { get {
            return propertyCollection;
        } }

        [ConfigurationProperty("rsbimport")]
        public NamespaceElementCollection Imports { get {
            // Returns null rather than throwing if the stored value is not a
            // NamespaceElementCollection.
            return base[importsProperty] as NamespaceElementCollection;
        } }
    }
}
