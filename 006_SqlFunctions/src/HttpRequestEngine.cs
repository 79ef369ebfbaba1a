/*
 * Sends an HTTP request through a DefaultHttpSession, or replays a scripted exchange read from a
 * file, and keeps the outcome for the base-class readers. Prepare picks the path. When
 * RequestInfo.pN("") is empty it configures the session from the inherited properties, sends the
 * request, files response headers into FileFields and decodes the body into Mime. Otherwise
 * RunTestScript checks the submitted request against expected lines in the script and loads
 * response headers and body from it. The public callbacks record status, cookies, lines and
 * certificate data, and each forwards to the handler field first when it is set. Readers such as
 * ReadBody, ReadBytes and ReadStatusCode reflect only what the last Prepare run or callback
 * stored.
 */
using System;
using System.Data;
using System.IO;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Net.Security;
using System.Net.Cache;
using System.Resources;
using System.Security.Principal;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
namespace SqlFunctions
{
    /// <summary>
    /// Holds the per-request state on top of RequestBase. Mime, RawBody, FileFields and FormFields
    /// are overwritten on every Prepare call, so one instance serves one request at a time.
    /// </summary>
    internal class HttpRequestEngine : RequestBase, ClientHandler, HandlerBase
    {
        #region Static Fields

        /// <summary>
        /// Static, so it is shared by every instance in the process. Each RunTestScript call that
        /// stops on a line carrying nextdata raises it by one, so the next call follows the
        /// nextdata chain one hop further. A call that reaches a line without nextdata leaves it
        /// unchanged, and later calls repeat the last step.
        /// </summary>
        static int testRunIndex = 0;

        #endregion

        #region Protected Fields

        /// <summary>
        /// GetUserAgent2 returns this text, and Prepare sends it as the session's UserAgent
        /// setting.
        /// </summary>
        protected internal string DefaultUserAgent = "EvdeFen Data Provider Engine - www.dataprovider.example - Accepts: gzip";

        #endregion

        #region Private Fields

        /// <summary>
        /// Set by SetBody to the certificate bytes from the most recent certificate callback.
        /// </summary>
        private byte[] serverCertificate = null;
        /// <summary>
        /// AddLine appends every line it receives here, in arrival order.
        /// </summary>
        private ObjectList receivedLines = new ObjectList ();
        /// <summary>
        /// statusText, statusCode and httpVersion form the status line that ReadResponseText and
        /// ReadUrl build. SetStatus, SetStatusLine and SetProtocolStatus update them. Until then
        /// the line reads "HTTP/1.1 0 ".
        /// </summary>
        private string statusText = "";
        private int statusCode = 0;
        /// <summary>
        /// Only SetProtocolStatus replaces this default.
        /// </summary>
        private string httpVersion = "1.1";
        /// <summary>
        /// Every forwarding method checks this for null before casting or calling it. With it null,
        /// the callbacks only update local state.
        /// </summary>
        private ClientHandler handler = null;

        #endregion

        #region Constructors

        /// <summary>
        /// Does no work. All state comes from the field initializers and the inherited members.
        /// </summary>
        public HttpRequestEngine ()
        {
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Builds a boundary from the current tick count, so boundaries made at different moments
        /// differ, and stores it in MultipartName. Payload gets "--" plus the boundary, encoded
        /// with TextEncoding, which is the separator line written between multipart parts. Callers
        /// run this only while MultipartName is empty, so one boundary stays in use for a request
        /// once set.
        /// </summary>
        private void GenerateBoundary ()
        {

            MultipartName = "####MelmeTro.IHttpService." + System.Convert.ToString (System.DateTime.Now.Ticks) + ".MelmeTro.IHttpService####";
            Payload = Utilities.GetEncodedBytes ("--" + MultipartName, TextEncoding);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Runs when RequestInfo.pN("") is non-empty, and reads that same value as the script file
        /// path. First it walks the directive lines to collect line ranges and options, running the
        /// URL and method checks as it goes. Then it compares the submitted body (LocalPath) with
        /// the expected request lines, loads expected response headers into FileFields, and takes
        /// the response lines as the body.
        /// </summary>
        public void RunTestScript ()
        {
            string script = Utilities.ReadAllText (RequestInfo.pN (""));

            // CRLF is preferred, then LF. A file with neither gets an empty divider, which skips
            // directive parsing below, so no ranges are set and the response body ends up empty.
            string lineDivider = "\r\n";

            if (script.IndexOf ("\r\n") > -1) {
            }
            else
            if (script.IndexOf ("\n") > -1) {
                lineDivider = "\n";
            }
            else {
                lineDivider = "";
            }

            // Chosen by a validaterequest= directive. Compared later ignoring case, with xml, json
            // and text as the accepted values.
            string responseDataType = "xml";

            // Every range is a 1-based inclusive pair of line numbers. -1 means the matching
            // directive was not given.
            int responseHeaderStart = -1;
            int responseHeaderEnd = -1;

            int requestLinesStart = -1;
            int requestLinesEnd = -1;

            int responseLinesStart = -1;
            int responseLinesEnd = -1;

            // Cleared by the caseinsensitive token. It affects element names, prefixes and
            // attribute names in XML and key names in JSON. Values, and the text mode, are always
            // compared exactly.
            bool caseSensitive = true;


            string[] lines = Utilities.SplitString (script, lineDivider);

            if (lineDivider.Length > 0) {

                int currLine = 0;
                int timesHitLine = 0;
                while (true) {

                    // Reached when a nextdata target points past the last line of the file.
                    if (currLine >= lines.Length) {
                        throw new LocalizedFailure ("The working line: " + currLine + " is greater than file lines.");
                    }

                    int nextDataLine = -1;


                    // A directive line holds '|'-separated tokens. Each token is trimmed and
                    // matched by a prefix that ignores case, while the value after the '=' keeps
                    // its case.
                    string[] dataSet = Utilities.SplitChar (lines [currLine], '|');

                    for (int i = 0; i < dataSet.Length; i++) {
                        dataSet[i] = dataSet[i].Trim ();

                        if (dataSet[i].ToLower ().StartsWith ("requestlines=")) {

                            // 13 is the length of "requestlines=". For example, "RequestLines=5,9"
                            // leaves "5,9", which gives start 5 and end 9.
                            dataSet[i] = dataSet[i].Substring (13);

                            // A value without a comma, or one starting with the comma, leaves the
                            // range at -1.
                            if (dataSet[i].IndexOf (",") > 0 && dataSet[i].IndexOf (",") < dataSet[i].Length) {
                                requestLinesStart = Utilities.ParseIntStrict (dataSet[i].Substring (0, dataSet[i].IndexOf (",")));
                                requestLinesEnd = Utilities.ParseIntStrict (dataSet[i].Substring (dataSet[i].IndexOf (",") + 1));
                            }

                        }
                        else if (dataSet[i].ToLower ().StartsWith ("responselines=")) {

                            // 14 is the length of "responselines=", split on the comma the same
                            // way.
                            dataSet[i] = dataSet[i].Substring (14);

                            if (dataSet[i].IndexOf (",") > 0 && dataSet[i].IndexOf (",") < dataSet[i].Length) {
                                responseLinesStart = Utilities.ParseIntStrict (dataSet[i].Substring (0, dataSet[i].IndexOf (",")));
                                responseLinesEnd = Utilities.ParseIntStrict (dataSet[i].Substring (dataSet[i].IndexOf (",") + 1));
                            }

                        }
                        else if (dataSet[i].ToLower ().StartsWith ("responseheaders=")) {

                            // 16 is the length of "responseheaders=".
                            dataSet[i] = dataSet[i].Substring (16);

                            if (dataSet[i].IndexOf (",") > 0 && dataSet[i].IndexOf (",") < dataSet[i].Length) {
                                responseHeaderStart = Utilities.ParseIntStrict (dataSet[i].Substring (0, dataSet[i].IndexOf (",")));
                                responseHeaderEnd = Utilities.ParseIntStrict (dataSet[i].Substring (dataSet[i].IndexOf (",") + 1));
                            }

                        }
                        else if (dataSet[i].ToLower ().StartsWith ("validaterequest=")) {
                            // 16 is the length of "validaterequest=". The rest of the token is
                            // taken as the data type.
                            responseDataType = dataSet[i].Substring (16);
                        }
                        else if (dataSet[i].ToLower ().Equals ("caseinsensitive")) {
                            // Unlike the other directives, this token must match in full rather
                            // than by prefix.
                            caseSensitive = false;
                        }
                        else if (dataSet[i].ToLower ().StartsWith ("nextdata=")) {
                            // Holds a 1-based line number. It is turned into an index at the
                            // currLine assignment below.
                            nextDataLine = Utilities.ParseIntStrict (dataSet[i].Substring (9));
                        }
                        else if (dataSet[i].ToLower ().StartsWith ("validateurl=")) {
                            string tempUrl = dataSet[i].Substring (12);

                            // The exact Url string must equal the expected one. Case and every
                            // character count.
                            if (!tempUrl.Equals (Url)) {
                                throw new LocalizedFailure ("The submitted url does not match the expected url.\r\nSubmitted " + Url + ".\r\nExpected " + tempUrl);
                            }
                        }
                        else if (dataSet[i].ToLower ().StartsWith ("validatehttpmethod=")) {
                            string tempMethod = dataSet[i].Substring (19);
                            // The expected method is checked against Verb through StringUtil.n. On
                            // a mismatch the test fails right away, before any body comparison.
                            if (!StringUtil.n (tempMethod, Verb)) {
                                throw new LocalizedFailure ("The submitted method does not match the expected method. Submitted " + Verb + ". Expected " + tempMethod + ".");
                            }
                        }

                    }


                    // A line without nextdata ends the walk, keeping the options gathered so far.
                    if (nextDataLine == -1)
                        break;

                    if (timesHitLine == testRunIndex) {
                        testRunIndex++;
                        break;
                    }

                    timesHitLine++;
                    // Converts the 1-based target to an index. nextdata=12 resumes at index 11.
                    currLine = nextDataLine - 1;
                }

            }

            // Despite its name, actualResponseString collects the expected request text from
            // RequestLines. rawResponseString collects the scripted response body.
            String actualResponseString = "";
            String rawResponseString = "";

            bool includeRequestBody = false;

            //determine the actualRequestString and rawResponseString
            if (requestLinesEnd > -1 || requestLinesStart > -1) {

                //there are bytes to check in the request level
                includeRequestBody = true;

                // The range must start at 1 or later, end no earlier than its start, and end
                // within the file. RequestLines=3,5 takes indices 2 to 4, which is three lines,
                // each ending in CRLF.
                if (requestLinesEnd > requestLinesStart - 1 && requestLinesStart - 1 > -1 && requestLinesEnd <= lines.Length) {

                    for (int i = requestLinesStart - 1; i < requestLinesEnd; i++) {
                        actualResponseString = actualResponseString + lines[i] + "\r\n";
                    }
                }
                else {
                    throw new LocalizedFailure ("There is a problem with the test. Please make sure the RequestLines are set properly.");
                }
            }

            // ResponseHeaders uses the same bounds rules as RequestLines.
            if (responseHeaderEnd > -1 || responseHeaderStart > -1) {
                if (responseHeaderEnd > responseHeaderStart - 1 && responseHeaderStart - 1 > -1 && responseHeaderEnd <= lines.Length) {

                    // Each line in the range is one "Name: value" header. The name is split off at
                    // the first ": " and lowercased, matching how Prepare stores real response
                    // headers.
                    for (int i = responseHeaderStart - 1; i < responseHeaderEnd; i++) {
                        String header = lines[i];
                        try {
                            String headerName = StringUtil.h (header, 0, header.IndexOf (": "));
                            String headerValue = StringUtil.u (header, header.IndexOf (": ") + 2);
                            
                            FileFields.a (headerName.ToLower (), headerValue);
                        }
                        catch (Exception) {
                            // Any exception while splitting or storing a header line is reported
                            // as a ResponseHeaders setup problem.
                            throw new LocalizedFailure ("There is a problem with the test. Please make sure the ResponseHeaders are specified properly.");
                        }
                    }
                }
                else {
                    throw new LocalizedFailure ("There is a problem with the test. Please make sure the ResponseHeaders are set properly.");
                }
            }


            if (responseLinesEnd > -1 || responseLinesStart > -1) {

                // Same bounds rules. The chosen lines become the response body, each ending in
                // CRLF.
                if (responseLinesEnd > responseLinesStart - 1 && responseLinesStart - 1 > -1 && responseLinesEnd <= lines.Length) {

                    for (int i = responseLinesStart - 1; i < responseLinesEnd; i++) {
                        rawResponseString = rawResponseString + lines[i] + "\r\n";
                    }
                }
                else {
                    throw new LocalizedFailure ("There is a problem with the test. Please make sure the ResponseLines are set properly.");
                }
            }


            //Compare the sections
            if (includeRequestBody) {

                //if the request string is empty then there is a problem
                if (Utilities.IsNullOrEmpty (LocalPath)) {
                    throw new LocalizedFailure ("Component failed to submit postdata when postdata was expected.");
                }

                if (responseDataType.ToLower ().Equals ("xml")) {
                    // Both bodies are loaded into MetadataForwarder instances: the submitted body
                    // as the actual side and the scripted lines as the expected side. Each cursor
                    // is then set to the root path "/[1]", and CompareXml walks both trees
                    // together.
                    MetadataForwarder documentElement = new MetadataForwarder ();
                    MetadataForwarder otherDocumentElement = new MetadataForwarder ();

                    documentElement.GetMetadataFor ("ResolveXPathOnSet=false");
                    otherDocumentElement.GetMetadataFor ("ResolveXPathOnSet=false");
                    documentElement.SetFilter (LocalPath);

                    otherDocumentElement.SetFilter (actualResponseString);

                    documentElement.SetCatalog ("/[1]");
                    otherDocumentElement.SetCatalog ("/[1]");
                    CompareXml (documentElement, otherDocumentElement, caseSensitive);

                }
                else if (responseDataType.ToLower ().Equals ("json")) {
                    // The JSON path mirrors the XML one. Both bodies are loaded, and Remove("/")
                    // is called on each with a path, the same way CompareJson calls it to move
                    // between nodes before recursing.
                    DefaultHeaderCollection documentElement = new DefaultHeaderCollection ();
                    DefaultHeaderCollection otherDocumentElement = new DefaultHeaderCollection ();

                    documentElement.Reload (LocalPath);

                    otherDocumentElement.Reload (actualResponseString);

                    documentElement.Remove ("/");
                    otherDocumentElement.Remove ("/");
                    CompareJson (documentElement, otherDocumentElement, caseSensitive);

                }
                else if (responseDataType.ToLower ().Equals ("text")) {
                    // Text mode compares the trimmed strings exactly. The caseinsensitive token
                    // has no effect here.
                    if (!actualResponseString.Trim ().Equals (LocalPath.Trim ())) {
                        throw new LocalizedFailure ("The submitted request text does not match the expected request text.");
                    }
                }
                else {
                    // Any other validaterequest value stops the test, and only after a request
                    // range was given, since this branch sits under includeRequestBody.
                    throw new LocalizedFailure ("Unable to validate a request of type " + responseDataType + ". Only XML, JSON, and TEXT are currently supported.");
                }
            }

            // The scripted body becomes both Mime and RawBody. RawBody is encoded as UTF-8
            // whatever TextEncoding holds.
            Mime = rawResponseString;
            RawBody = Utilities.GetUtf8Bytes (rawResponseString);

            if (this.handler != null) {
                int start = 0;
                int end = 0;
                // Sends the body to the handler in pieces of at most 1024 bytes. A 2500-byte body
                // goes as 1024, 1024 and 452 bytes. An empty body sends nothing.
                while (end < RawBody.Length) {
                    start = end;
                    end += end + 1024 < RawBody.Length ? 1024 : RawBody.Length - end;
                    byte[] chunk = new byte[end - start];
                    for (int index = 0; index < chunk.Length; index++) {
                        chunk[index] = RawBody[start + index];
                    }
                    ((HandlerBase)this.handler).j (1, (long)(end - start), 10, chunk);
                }
            }

        }

        /// <summary>
        /// Checks recursively that the submitted XML (actual) matches the expected XML (other), and
        /// throws at the first difference. Messages always quote the expected side first. At each
        /// node it checks the name, prefix, child count, attribute count, then each attribute by
        /// position, then the element value, then recurses into the children. Because attributes
        /// are paired by index, the same attributes in a different order fail.
        /// </summary>
        private void CompareXml (MetadataForwarder actual, MetadataForwarder other, bool caseSensitive)
        {

            // && binds tighter than ||, so this reads as: a difference ignoring case when
            // insensitive, or an exact difference when sensitive. The prefix and attribute checks
            // below follow the same pattern.
            if (!caseSensitive && !other.GetCatalog ().ToLower ().Equals (actual.GetCatalog ().ToLower ()) || caseSensitive && !other.GetCatalog ().Equals (actual.GetCatalog ())) {
                throw new LocalizedFailure ("Element names do not match. Expected " + other.GetCatalog () + " but found " + actual.GetCatalog ());
            }

            if (!caseSensitive && !other.GetNamePattern ().ToLower ().Equals (actual.GetNamePattern ().ToLower ()) || caseSensitive && !other.GetNamePattern ().Equals (actual.GetNamePattern ())) {
                throw new LocalizedFailure ("Prefixes do not match. For element " + other.GetCatalog () + " expected prefix " + other.GetNamePattern () + " but found " + actual.GetNamePattern ());
            }

            if (other.GetParameterCount () != actual.GetParameterCount ()) {
                throw new LocalizedFailure ("Children count does not match for element " + other.GetCatalog () + ".");
            }

            if (other.GetIndexCount () != actual.GetIndexCount ()) {
                throw new LocalizedFailure ("Attribute count does not match for element " + other.GetCatalog () + ".");
            }

            for (int i = 0; i < other.GetIndexCount (); i++) {
                if (!caseSensitive && !other.GetIndexName (i).ToLower ().Equals (actual.GetIndexName (i).ToLower ()) || caseSensitive && !other.GetIndexName (i).Equals (actual.GetIndexName (i))) {
                    throw new LocalizedFailure ("Attributes do not match for element " + other.GetCatalog () + ". Expected attribute named " + other.GetIndexName (i) + " but instead found " + actual.GetIndexName (i) + ".");
                }
                if (!caseSensitive && !other.GetIndexFlag (i).ToLower ().Equals (actual.GetIndexFlag (i).ToLower ()) || caseSensitive && !other.GetIndexFlag (i).Equals (actual.GetIndexFlag (i))) {
                    throw new LocalizedFailure ("Attribute prefixes do not match for element " + other.GetCatalog () + " attribute " + other.GetIndexName (i) + ". Expected prefix " + other.GetIndexFlag (i) + " but instead found " + actual.GetIndexFlag (i) + ".");
                }
                // Attribute values are compared exactly, even in case-insensitive mode.
                if (!other.GetIndexKind (i).Equals (actual.GetIndexKind (i))) {
                    throw new LocalizedFailure ("Attribute values do not match for element " + other.GetCatalog () + " attribute " + other.GetIndexName (i) + ". Expected value " + other.GetIndexKind (i) + " but instead found " + actual.GetIndexKind (i) + ".");
                }
            }

            // An expected value of "*" acts as a wildcard and skips the element value check. The
            // children are still compared.
            if (other.GetEscapeChar () != "*" && !other.GetEscapeChar ().Equals (actual.GetEscapeChar ())) {
                throw new LocalizedFailure ("Element values do not match. Expected element " + other.GetCatalog () + " to have value " + other.GetEscapeChar () + ", but instead found " + actual.GetEscapeChar () + ".");
            }

            for (int i = 0; i < other.GetParameterCount (); i++) {

                // The current node's path is read before the cursors move, because the recursive
                // call leaves both cursors somewhere deeper.
                string itemString = other.GetQuoteChar ();

                // Child paths are 1-based: the first child of path P is P + "/[1]". Both sides
                // move to the same path so children are paired by position.
                other.SetCatalog (itemString + "/[" + (i + 1) + "]");
                actual.SetCatalog (itemString + "/[" + (i + 1) + "]");

                CompareXml (actual, other, caseSensitive);

                // Restores both cursors to the parent so the next sibling's path is built from the
                // right place.
                other.SetCatalog (itemString);
                actual.SetCatalog (itemString);
            }
        }

        /// <summary>
        /// Checks the JSON trees the same way CompareXml checks XML: key name, child count, then
        /// the value, with children paired by position. The value check has no wildcard and is
        /// always exact. Remove is called with a path to move the cursor, and the parent path is
        /// reapplied after each child so siblings resolve from it.
        /// </summary>
        private void CompareJson (DefaultHeaderCollection actual, DefaultHeaderCollection other, bool caseSensitive)
        {

            if (!caseSensitive && !other.GetKey ().ToLower ().Equals (actual.GetKey ().ToLower ()) || caseSensitive && !other.GetKey ().Equals (actual.GetKey ())) {
                throw new LocalizedFailure ("Element names do not match. Expected " + other.GetKey () + " but found " + actual.GetKey ());
            }

            if (other.GetCount () != actual.GetCount ()) {
                throw new LocalizedFailure ("Children count does not match for element " + other.GetKey () + ".");
            }

            if (!other.GetLast ().Equals (actual.GetLast ())) {
                throw new LocalizedFailure ("Element values do not match. Expected element " + other.GetKey () + " to have value " + other.GetLast () + ", but instead found " + actual.GetLast () + ".");
            }

            for (int i = 0; i < other.GetCount (); i++) {

                string itemString = other.GetValue ();

                other.Remove (itemString + "/[" + (i + 1) + "]");
                actual.Remove (itemString + "/[" + (i + 1) + "]");

                CompareJson (actual, other, caseSensitive);

                other.Remove (itemString);
                actual.Remove (itemString);
            }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Either runs a live request, when RequestInfo.pN("") is empty, or hands off to
        /// RunTestScript. The live path passes fixed settings, then the caller's extra settings,
        /// URI, authentication, proxy and firewall values, and a verb-specific body to the session.
        /// It then sends, collects headers and decodes the body. The session is logged and disposed
        /// in a finally block whatever the outcome.
        /// </summary>
        protected internal override void Prepare ()
        {

            #region Begin request/response


            if (Utilities.IsNullOrEmpty (RequestInfo.pN (""))) {

                DefaultHttpSession session = new DefaultHttpSession (this);

                // Settings go to the session as "Name=value" strings through Lookup. The same call
                // also returns text, used later to fetch the SentHeaders block for logging.
                session.Lookup ("OutBufferSize=0x10100");
                session.Lookup ("InBufferSize=0x10100");

                session.Lookup ("SynchronizeEvents=false");

                session.Lookup ("SSLIncludeCertChain=True");

                // UsePlatformHTTP is read from RequestInfo and defaults to false when absent or
                // unparsable.
                bool UsePlatformHTTP = Utilities.ParseBool (RequestInfo.pN ("UsePlatformHTTP"), false);

                if (UsePlatformHTTP) {
                    session.Lookup ("UsePlatformHTTPClient=true");
                }

                if (base.IsClosed) {
                    session.Lookup ("UseManagedSecurityAPI=true");
                }

                session.SetKeepAlive (true);

                session.Lookup ("UserAgent=" + GetUserAgent2 ());

                // The Cache path is wrapped in double quotes inside the setting string.
                if (!Utilities.IsNullOrEmpty (Cache)) {
                    session.Lookup ("RecordToFile=\"" + Cache + "\"");
                }

                if (!Utilities.IsNullOrEmpty (ProxyCredentials)) {
                    session.Lookup ("Authorization=\"" + ProxyCredentials + "\"");
                }

                // Each entry of Values is passed verbatim, after every built-in setting above has
                // been applied.
                if (Values != null && Values.Length > 0) {
                    for (int i = 0; i < Values.Length; i++) {
                        session.Lookup (Values[i]);
                    }
                }

                // Clears the previous result before sending, so headers (FileFields) and cookies
                // (FormFields, filled by AddCookie) from an earlier request do not carry over.
                Mime = null;
                FormFields = new ExtraInfoMap ();
                FileFields = new ExtraInfoMap ();

                session.SetUri (Url);

                if (!Utilities.IsNullOrEmpty (UserAgent)) {
                    // The UserAgent property selects a SetRetryCount value: basic 0, digest 1,
                    // none 3, ntlm 4, negotiate 5. Any other non-empty value leaves the session
                    // unchanged.
                    if (StringUtil.n (UserAgent, "basic"))
                        session.SetRetryCount (0);
                    else if (StringUtil.n (UserAgent, "digest"))
                        session.SetRetryCount (1);
                    else if (StringUtil.n (UserAgent, "none"))
                        session.SetRetryCount (3);
                    else if (StringUtil.n (UserAgent, "ntlm"))
                        session.SetRetryCount (4);
                    else if (StringUtil.n (UserAgent, "negotiate"))
                        session.SetRetryCount (5);
                }

                if (!Utilities.IsNullOrEmpty (Referer)) {
                    session.Lookup ("KerberosSPN=\"" + Referer + "\"");
                }

                // A POST whose UrlKind is querystring is rewritten here as a GET, with FormData
                // moved into the query string. Verb becomes "get", so the verb dispatch and the
                // send step below both take their GET branches.
                if (StringUtil.n (Verb, "post")) {
                    if (!Utilities.IsNullOrEmpty (UrlKind) && StringUtil.n (UrlKind, "querystring")) {
                        Verb = "get";
                        session.SetUri (Url + "?" + BuildQueryString (FormData));
                    }
                }

                session.Lookup ("HTTPVersion=" + ProtocolVersion);

                // The certificate source is opened through RequestInfo. Any failure to open it is
                // rethrown as a LocalizedFailure carrying only the original message.
                if (Certificate != null) {
                    System.IO.Stream certStream = null;
                    try {
                        certStream = Utilities.OpenStream (RequestInfo, Certificate);
                    }
                    catch (System.Exception e) {
                        throw new LocalizedFailure (e.Message);
                    }
                    session.SetStream (certStream);
                }

                // AutoRedirect maps to SetBufferSize(1) when on and SetBufferSize(0) when off.
                // ResetCookieJar also reads AutoRedirect on each redirect callback.
                if (AutoRedirect)
                    session.SetBufferSize (1);
                else
                    session.SetBufferSize (0);

                if (QueryParams != null && QueryParams.W () > 0) {
                    // Each name enumerated from QueryParams goes to session.AddHeader with its
                    // value looked up from QueryParams.
                    ListEnumerator enumerator = QueryParams.q ();
                    while (enumerator.HasMore ()) {
                        string paramName = (string)enumerator.NextItem ();
                        session.AddHeader (paramName, (string)QueryParams.l (paramName));
                    }
                }

                if (Headers != null && Headers.W () > 0) {
                    // Builds one "key: value" line per Headers entry, separated by CRLF. An empty
                    // or null value is written as two double-quote characters rather than left
                    // blank. The joined block is passed to session.SetReferer.
                    TextBuilder headerText = new TextBuilder ();
                    ListEnumerator enumerator = Headers.q ();
                    while (enumerator.HasMore ()) {
                        string key = (string)enumerator.NextItem ();
                        string value = (string)Headers.l (key);
                        headerText.TO (key);
                        headerText.TO (": ");
                        if (Utilities.IsNullOrEmpty (value))
                            headerText.TO ("\"\"");
                        else
                            headerText.TO (value);
                        headerText.TO ("\r\n");
                    }

                    session.SetReferer (headerText.ToString ().Substring (0, headerText.W () - 2));
                }

                if (!Utilities.IsNullOrEmpty (Filename))
                    session.SetAccept (Filename);

                session.SetTimeoutSeconds (TimeoutSeconds);

                if (!Utilities.IsNullOrEmpty (ContentDisposition))
                    session.SetPath (ContentDisposition);

                if (!Utilities.IsNullOrEmpty (ContentText))
                    session.SetVersion (ContentText);

                if (!Utilities.IsNullOrEmpty (ResponseText))
                    session.SetCharset (ResponseText);

                // Only the exact lowercase string "true" counts. When it matches, the proxy block
                // below is skipped even if Proxy is set.
                if (Chunked.Equals ("true")) {
                    session.Lookup ("RaiseProxyReadErrors=false");
                    session.SetFlag (true);
                }

                if (!Utilities.IsNullOrEmpty (Proxy) && !Chunked.Equals ("true")) {

                    // Proxy settings apply only with a non-empty Proxy and Chunked not "true".
                    session.SetProxyAddress (Proxy, base.ContentLength);

                    string authScheme = this.GetRange ();

                    // The scheme from GetRange selects a SetMaxLength value: basic 0, digest 1,
                    // proprietary 2, none 3, ntlm 4, negotiate 5.
                    if (!Utilities.IsNullOrEmpty (authScheme)) {
                        if (StringUtil.n (authScheme, "basic"))
                            session.SetMaxLength (0);
                        else if (StringUtil.n (authScheme, "digest"))
                            session.SetMaxLength (1);
                        else if (StringUtil.n (authScheme, "proprietary"))
                            session.SetMaxLength (2);
                        else if (StringUtil.n (authScheme, "none"))
                            session.SetMaxLength (3);
                        else if (StringUtil.n (authScheme, "ntlm"))
                            session.SetMaxLength (4);
                        else if (StringUtil.n (authScheme, "negotiate"))
                            session.SetMaxLength (5);
                    }

                    if (!Utilities.IsNullOrEmpty (Cookie))
                        session.SetValue (Cookie);

                    if (!Utilities.IsNullOrEmpty (Encoding))
                        session.SetName (Encoding);

                    string proxyAuthorization = this.GetRanges ();
                    if (!Utilities.IsNullOrEmpty (proxyAuthorization))
                        session.Lookup ("ProxyAuthorization=" + proxyAuthorization);

                    string proxyAutoLogon = this.GetDecompression ();
                    // The value from GetDecompression selects a SetLimit value: auto 0, always 1,
                    // never 2, tunnel 3. Other values set nothing.
                    if (StringUtil.n (proxyAutoLogon, "auto"))
                        session.SetLimit (0);
                    else if (StringUtil.n (proxyAutoLogon, "always"))
                        session.SetLimit (1);
                    else if (StringUtil.n (proxyAutoLogon, "never"))
                        session.SetLimit (2);
                    else if (StringUtil.n (proxyAutoLogon, "tunnel"))
                        session.SetLimit (3);

                }

                // A non-empty GetLanguage value starts the firewall sequence. Send comes first,
                // then the host and GetMaxRedirects, then the GetLocation user with GetConnection,
                // and finally a type code: none 0, tunnel 1, socks4 2, socks5 3.
                string proxyServer = this.GetLanguage ();

                if (!Utilities.IsNullOrEmpty (proxyServer)) {
                    session.Send ();
                    session.WriteString (this.GetLanguage ());
                    session.WriteNumber (GetMaxRedirects ());

                    string proxyUser = GetLocation ();
                    if (!Utilities.IsNullOrEmpty (proxyUser)) {
                        session.WriteText (proxyUser);
                        session.WriteLine (GetConnection ());
                    }

                    string fwType = this.GetBoundary ();
                    if (StringUtil.n (fwType, "none"))
                        session.WriteInt (0);
                    else if (StringUtil.n (fwType, "tunnel"))
                        session.WriteInt (1);
                    else if (StringUtil.n (fwType, "socks4"))
                        session.WriteInt (2);
                    else if (StringUtil.n (fwType, "socks5"))
                        session.WriteInt (3);
                }

                // LocalPath, encoded with TextEncoding, is the body used by PATCH, PUT and plain
                // POST.
                byte[] body = Utilities.GetEncodedBytes (LocalPath, TextEncoding);

                if (StringUtil.n (Verb, "patch")) {
                    session.SetMethod ("PATCH");
                    // SetHost gets Scheme for PATCH, PUT and POST. The plain-POST branch reads it
                    // back with GetHost to decide whether to fall back to form encoding.
                    session.SetHost (Scheme);
                    session.SetBody (body);

                }
                else if (StringUtil.n (Verb, "put")) {
                    session.SetMethod ("PUT");
                    session.SetHost (Scheme);
                    session.SetBody (body);
                }
                else if (StringUtil.n (Verb, "post")) {
                    session.SetHost (Scheme);
                    if (StringUtil.n (UrlKind, "querystring")) {
                        session.SetUri (Url + "?" + BuildQueryString (FormData));
                        session.SetMethod ("GET");
                    }
                    else if (StringUtil.n (UrlKind, "multipartformdata")) {
                        // Multipart POST layout: an LF byte, the "--boundary" line, another LF,
                        // then the fields from BuildMultipartFields. Each field already ends with
                        // a boundary line. With a 40-byte Payload, the prefix is 42 bytes before
                        // the fields are appended.
                        if (Utilities.IsNullOrEmpty (MultipartName)) {
                            GenerateBoundary ();
                        }

                        session.SetMethod ("POST");
                        session.SetHost ("multipart/form-data; boundary=\"" + MultipartName + "\"");

                        byte[] req = new byte[1];
                        req[0] = 10;

                        int lengthPrev1 = req.Length;
                        // Grows the array by the boundary plus one byte. The boundary is copied in
                        // after the leading LF, and the final new byte is set to LF.
                        req = ResizeBytes (req, req.Length + Payload.Length + 1);
                        CopyBytes (Payload, req, lengthPrev1);
                        req[req.Length - 1] = 10;

                        byte[] b = Utilities.GetEncodedBytes (BuildMultipartFields (FormData), TextEncoding);
                        lengthPrev1 = req.Length;
                        req = ResizeBytes (req, req.Length + b.Length);
                        CopyBytes (b, req, lengthPrev1);

                        session.SetBody (req);
                    }
                    else {
                        session.SetMethod ("POST");

                        // A plain POST with an empty LocalPath sends FormData URL-encoded instead.
                        if (body == null || body.Length == 0) {
                            body = Utilities.GetEncodedBytes (BuildQueryString (FormData), TextEncoding);
                        }

                        string contentTypeToUse = session.GetHost ();
                        // The form content type is set only when Scheme left the SetHost value
                        // empty, so a caller-supplied type is kept.
                        if (Utilities.IsNullOrEmpty (contentTypeToUse))
                            session.SetHost ("application/x-www-form-urlencoded");


                        session.SetBody (body);
                    }

                }
                else if (StringUtil.n (Verb, "get")) {
                    session.SetMethod ("GET");
                }
                else if (StringUtil.n (Verb, "delete")) {
                    session.SetMethod ("DELETE");
                }
                else if (StringUtil.n (Verb, "upload")) {
                    // Upload uses the same boundary scheme as multipart POST. Its body starts
                    // straight with "--boundary" and LF, without the leading LF.
                    if (Utilities.IsNullOrEmpty (MultipartName)) {
                        GenerateBoundary ();
                    }

                    session.SetMethod ("POST");
                    session.SetHost ("multipart/form-data; boundary=\"" + MultipartName + "\"");

                    byte[] req = new byte[0];

                    req = ResizeBytes (req, Payload.Length + 1);
                    CopyBytes (Payload, req, 0);
                    req[Payload.Length] = 10;

                    // Form fields go into an upload body only when PutBody has content. File parts
                    // built by SetCredentials in PostBody follow them.
                    if (PutBody != null && PutBody.Length > 0) {
                        int lengthPrev1 = req.Length;
                        byte[] b = Utilities.GetEncodedBytes (BuildMultipartFields (FormData), TextEncoding);
                        req = ResizeBytes (req, req.Length + b.Length);
                        CopyBytes (b, req, lengthPrev1);
                    }

                    if (PostBody != null && PostBody.Length > 0) {
                        int lengthPrev1 = req.Length;
                        req = ResizeBytes (req, req.Length + PostBody.Length);
                        CopyBytes (PostBody, req, lengthPrev1);
                    }

                    session.SetBody (req);

                }
                #endregion

                #region Make request

                try {

                    // SetContentLength(0) is called right before the send, inside the try so its
                    // failures are wrapped like any other.
                    session.SetContentLength (0);

                    // ClientCert, when non-empty, names the log channel. The request line is
                    // logged at level 2 before sending.
                    if (!Utilities.IsNullOrEmpty (ClientCert)) {
                        LogChannel.Find (ClientCert).LogFormatted (2, "[Request] {0} {1}", new string[] { Verb.ToUpper (), session.GetRequestUri () });
                    }

                    // GET uses Register, HEAD uses Verify, PUT uses Unbind, and every other verb
                    // (POST, PATCH, DELETE, upload) uses Bind, each with the session's final
                    // request URI.
                    if (StringUtil.n (Verb, "get")) {
                        session.Register (session.GetRequestUri ());
                    }
                    else if (StringUtil.n (Verb, "head")) {
                        session.Verify (session.GetRequestUri ());
                    }
                    else if (StringUtil.n (Verb, "put")) {
                        session.Unbind (session.GetRequestUri ());
                    }
                    else {
                        session.Bind (session.GetRequestUri ());
                    }

                    RawBody = session.GetResponseBody ();

                    // The session's header block is split on CRLF. Lines without ": " are skipped.
                    // The rest are stored under their lowercased names, so ReadErrorText can find
                    // "content-type". The variable headerNameReturned holds the header's value,
                    // not its name.
                    string[] headers = Utilities.SplitString (session.GetServerName (), "\r\n");

                    for (int i = 0; i < headers.Length; i++) {
                        string currentHeader = headers[i];
                        if (currentHeader.IndexOf (": ") > -1) {
                            string headerNameReturned = StringUtil.u (currentHeader, currentHeader.IndexOf (": ") + 2);
                            currentHeader = StringUtil.h (currentHeader, 0, currentHeader.IndexOf (": "));

                            // Lines whose name matches Set-Cookie through StringUtil.n are left
                            // out of FileFields.
                            if (!StringUtil.n (currentHeader, "Set-Cookie"))
                                FileFields.a (currentHeader.ToLower (), headerNameReturned);
                        }
                    }


                    // Relies on the header loop above having already stored content-type. For
                    // "text/html; charset=utf-8" the charset comes out as "utf-8".
                    string charset = ExtractCharset (this.ReadErrorText ());

                    if (!Utilities.IsNullOrEmpty (charset)) {
                        // A charset the decoder rejects makes the body fall back to TextEncoding
                        // instead of failing the request.
                        try {
                            Mime = Utilities.BytesToEncodedString (RawBody, charset);
                        }
                        catch (System.Exception) {
                            Mime = Utilities.BytesToEncodedString (RawBody, TextEncoding);
                        }
                    }
                    else {
                        Mime = Utilities.BytesToEncodedString (RawBody, TextEncoding);
                    }
                }
                catch (System.Exception e) {
                    // On failure, Mime still gets whatever body the session holds, so a caller can
                    // inspect an error response before handling the wrapped exception.
                    Mime = Utilities.BytesToEncodedString (session.GetResponseBody (), TextEncoding);
                    throw new LocalizedFailure (e);
                }
                finally {

                    // Logging runs in the finally block, so failed requests are logged too. It
                    // writes one request entry and one response entry at level 3.
                    if (!Utilities.IsNullOrEmpty (ClientCert)) {
                        LogChannel.Find (ClientCert).LogFormatted (2, "[Response] {0}", new string[] { session.GetStatusText () });
                        TextBuilder logText = new TextBuilder ();
                        if (!Utilities.IsNullOrEmpty (ProxyUrl)) {
                            logText.TO ("\t[Connection: ").TO (ProxyUrl).TO ("]\t");
                        }

                        logText.TO ("[Request]\r\n[HTTP Headers]\r\n");
                        logText.TO ("HTTP Auth Scheme: ").TO (session.GetStatusCode ());
                        logText.TO ("\r\nUser: ").TO (session.GetUserAgent ());
                        // Every character of the password is replaced with "*" through the regex
                        // ".", so only its length shows in the log.
                        logText.TO ("\r\nPassword: ").TO (Utilities.RegexReplace (session.GetContentType (), ".", "*")).TO ("\r\n");

                        // The credential-cache note needs status code value 4 with no user and no
                        // password. The second note also needs statusCode to be 401, as recorded
                        // by the status callbacks.
                        if (session.GetStatusCode () == 4 && Utilities.IsNullOrEmpty (session.GetUserAgent ()) && Utilities.IsNullOrEmpty (session.GetContentType ())) {
                            logText.TO ("NTLM: User and password were not specified, using credentials from the credential cache.\r\n");
                            if (statusCode == 401)
                                logText.TO ("NTLM: The server requested authentication but credentials were not specified and none were found in credential cache.\r\n");
                        }
                        logText.TO (session.Lookup ("SentHeaders"));

                        // Request and response bodies are logged, decoded as UTF-8, only when
                        // KeepAlive is set or RetryCount is 4 or more.
                        if (KeepAlive || RetryCount >= 4) {
                            byte[] bytes = session.GetBody ();
                            if (bytes != null) {
                                logText.TO (Utilities.BytesToUtf8 (bytes));
                            }
                        }

                        logText.TO ("\r\n");
                        LogChannel.Find (ClientCert).LogMessage (3, logText.ToString ());

                        // The same builder is reused for the response entry.
                        logText.R (0);
                        if (!Utilities.IsNullOrEmpty (ProxyUrl)) {
                            logText.TO ("\t[Connection: " + ProxyUrl + "]\t");
                        }
                        logText.TO ("[Response]\r\n[HTTP Headers]\r\n").TO (session.GetStatusText ()).TO ("\r\n").TO (session.GetServerName ());

                        if (KeepAlive || RetryCount >= 4) {
                            byte[] bytes = session.GetResponseBody ();
                            if (bytes != null) {
                                logText.TO (Utilities.BytesToUtf8 (bytes));
                            }
                        }

                        LogChannel.Find (ClientCert).LogMessage (3, logText.ToString ());
                    }

                    // Disposed in the finally block, so the session is released on success and
                    // failure alike.
                    session.Dispose ();
                }

            }
            #endregion
            else {
                //Open a request to the response file. This will get the data from the file as appropriate.
                RunTestScript ();
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns "" for a null or empty content type, or when no piece qualifies. Each piece
        /// StringUtil.t returns for ";" is trimmed. The first one starting with "charset", ignoring
        /// case, whose "=" split gives exactly two parts, supplies its trimmed second part.
        /// </summary>
        public string ExtractCharset (string contentType)
        {
            string charset = "";
            if (contentType != null && contentType != "") {
                string[] parameters = StringUtil.t (contentType, ";");
                for (int i = 0; i < parameters.Length; i++) {
                    string ps = parameters[i].Trim ();
                    if (ps.ToLower ().StartsWith ("charset")) {
                        string[] ts = StringUtil.t (ps, "=");
                        if (ts.Length == 2) {
                            charset = ts[1].Trim ();
                            break;
                        }
                    }
                }
            }
            return charset;
        }

        /// <summary>
        /// Builds the status line from the recorded fields. A version of "1.1", code 404 and text
        /// "Not Found" give "HTTP/1.1 404 Not Found". The initial 999 is always overwritten.
        /// </summary>
        public override String ReadResponseText ()
        {
            int num = 999;
            TextBuilder text = new TextBuilder ();
            text.TO ("HTTP/");
            text.TO (this.httpVersion);
            text.TO (" ");
            num = this.statusCode;
            text.TO (num);
            text.TO (" ");
            text.TO (this.statusText);
            string sl = text.ToString ();
            return sl;
        }

        /// <summary>
        /// Builds exactly the same status line as ReadResponseText.
        /// </summary>
        public override String ReadUrl ()
        {
            int num = 999;
            TextBuilder text = new TextBuilder ();
            text.TO ("HTTP/");
            text.TO (this.httpVersion);
            text.TO (" ");
            num = this.statusCode;
            text.TO (num);
            text.TO (" ");
            text.TO (this.statusText);
            string sl = text.ToString ();
            return sl;
        }

        /// <summary>
        /// Returns 0 until a status callback has run.
        /// </summary>
        public override int ReadStatusCode ()
        {
            int num = this.statusCode;
            return num;
        }

        /// <summary>
        /// Returns the object FileFields.l gives for "content-type" when it is a string, and null
        /// otherwise. Prepare and RunTestScript both store header names lowercased, which is why
        /// the lookup key is lowercase.
        /// </summary>
        public override String ReadErrorText ()
        {
            object obj = this.FileFields.l ("content-type");
            String str;
            if (obj is String)
                str = (String)obj;
            else
                str = null;
            return str;
        }

        /// <summary>
        /// Prepare sets Mime to null before sending, so a failed send before the catch block runs
        /// can leave this null.
        /// </summary>
        public override String ReadBody ()
        {
            String str = this.Mime;
            return str;
        }

        /// <summary>
        /// Holds the raw response bytes: the session's body for live requests, or UTF-8 bytes for
        /// scripted ones.
        /// </summary>
        public override byte[] ReadBytes ()
        {
            byte[] bytes = this.RawBody;
            return bytes;
        }

        /// <summary>
        /// Each call re-encodes Mime with TextEncoding into a new MemoryStream. When the response
        /// charset differed from TextEncoding, these bytes can differ from ReadBytes. Returns null
        /// when Mime is null.
        /// </summary>
        public override Stream OpenStream ()
        {
            Stream memoryStream;
            if (this.Mime != null)
                memoryStream = new MemoryStream (Utilities.GetEncodedBytes (this.Mime, this.TextEncoding));
            else
                memoryStream = null;
            return memoryStream;
        }

        /// <summary>
        /// Emits each field as a Content-Disposition header naming the key, a blank line, the value
        /// passed through EscapeSingleQuote, LF, the boundary line, LF. Lines end in LF only, not
        /// CRLF. For field user=bob this gives: the header for "user", blank line, bob, then the
        /// boundary line.
        /// </summary>
        private String BuildMultipartFields (ExtraInfoMap fields)
        {
            TextBuilder text = new TextBuilder ();
            ListEnumerator enumerator = fields.q ();
            while (enumerator.HasMore ()) {
                String key = (String)enumerator.NextItem ();
                String str1 = "Content-Disposition: form-data; name=\"" + key + "\"\n\n";
                // The boundary is created on demand inside the loop, before Payload is read, so
                // the first field already has a separator.
                if (Utilities.IsNullOrEmpty (this.MultipartName))
                    this.GenerateBoundary ();
                text.TO (str1);
                text.TO (Utilities.EscapeSingleQuote ((String)fields.l (key)));
                text.TO ('\n');
                text.TO (Utilities.BytesToEncodedString (this.Payload, this.TextEncoding));
                text.TO ('\n');
            }
            String str2 = text.ToString ();
            return str2;
        }

        /// <summary>
        /// Appends a file part to PostBody: a header naming the field and file with an octet-stream
        /// content type, a blank line, the file's bytes, then LF, the boundary and LF. PostBody
        /// must already be non-null. With PostBody at L bytes, a header of H bytes, file F and
        /// boundary P, it ends at L+H+F+P+2 bytes.
        /// </summary>
        public override void SetCredentials (String name, String fileName)
        {
            String str1 = fileName;
            String str2 = name;
            String str3 = "Content-Disposition: form-data; name=\"" + str2 + "\"; filename=\"" + str1 + "\"\nContent-Type: application/octet-stream\n\n";
            int length = this.PostBody.Length;
            if (Utilities.IsNullOrEmpty (this.MultipartName))
                this.GenerateBoundary ();
            byte[] bytes = Utilities.GetEncodedBytes (str3, this.TextEncoding);
            this.PostBody = this.ResizeBytes (this.PostBody, this.PostBody.Length + bytes.Length);
            this.CopyBytes (bytes, this.PostBody, length);
            byte[] fileBytes = new byte[0];
            try {
                // Any failure to read the file is swallowed. The part is still written, with empty
                // content.
                fileBytes = Utilities.ReadAllBytes (this.RequestInfo, str1);
            }
            catch (System.Exception) {
            }
            int fileOffset = this.PostBody.Length;
            this.PostBody = this.ResizeBytes (this.PostBody, this.PostBody.Length + fileBytes.Length);
            this.CopyBytes (fileBytes, this.PostBody, fileOffset);
            int boundaryOffset = this.PostBody.Length;
            // Makes room for the boundary plus an LF on each side. The LF before it sits at
            // boundaryOffset, and the one after it at boundaryOffset + Payload.Length + 1.
            this.PostBody = this.ResizeBytes (this.PostBody, this.PostBody.Length + this.Payload.Length + 2);
            this.PostBody[boundaryOffset] = 10;
            this.CopyBytes (this.Payload, this.PostBody, boundaryOffset + 1);
            this.PostBody[this.Payload.Length + boundaryOffset + 1] = 10;
        }

        /// <summary>
        /// Forwards to the handler first, then records the code and text. httpVersion is left as it
        /// is.
        /// </summary>
        public void SetStatus (int code, String text)
        {
            if (this.handler != null)
                ((HandlerBase)this.handler).O (code, text);
            this.statusCode = code;
            this.statusText = text;
        }

        public void ForwardRequestLine (String method, int code, String text)
        {
            if (this.handler != null)
                this.handler.H (method, code, text);
        }

        public void ForwardStatus (int code, String text)
        {
            if (this.handler != null)
                this.handler.d (code, text);
        }

        public void ForwardSetting (int value)
        {
            if (this.handler != null)
                this.handler.T (value);
        }

        /// <summary>
        /// Forwards always. Records the code and text only when Utilities.IsDisabled() returns
        /// false.
        /// </summary>
        public void SetStatusLine (int code, String text)
        {
            if (this.handler != null)
                this.handler.e (code, text);
            if (!Utilities.IsDisabled ()) {
                this.statusCode = code;
                this.statusText = text;
            }
        }

        public void ForwardHeaderPair (string name, string value)
        {
            if (this.handler != null)
                this.handler.M (name, value);
        }

        /// <summary>
        /// accept is a one-element flag array shared with the caller. The handler may set it. With
        /// AutoRedirect on, the redirect is always accepted and the stored headers and cookies are
        /// cleared, so only the redirected response's values remain.
        /// </summary>
        public void ResetCookieJar (string location, bool[] accept)
        {
            if (this.handler != null)
                this.handler.w (location, accept);
            if (this.AutoRedirect) {
                accept[0] = true;
                this.FileFields.Clear ();
                this.FormFields.Clear ();
            }
        }

        /// <summary>
        /// Builds the cookie string from the value plus whichever attributes are present. Value
        /// "abc", path "/" and secure give "abc; path=/; secure". A first cookie under a name is
        /// stored as that string. A second becomes a list holding both, and later ones are added to
        /// the list.
        /// </summary>
        public void AddCookie (String name, String value, String expires, String domain, String path, bool secure)
        {
            if (this.handler != null)
                ((HandlerBase)this.handler).j (name, value, expires, domain, path, secure);
            string str1 = value;
            if (!Utilities.IsNullOrEmpty (expires))
                str1 = str1 + "; expires=" + expires;
            if (!Utilities.IsNullOrEmpty (domain))
                str1 = str1 + "; domain=" + domain;
            if (!Utilities.IsNullOrEmpty (path))
                str1 = str1 + "; path=" + path;
            if (secure)
                str1 += "; secure";
            if (this.FormFields.ContainsKey ((Object)name)) {
                if (this.FormFields.l (name) is ObjectList) {
                    ((ObjectList)this.FormFields.l (name)).Add ((Object)str1);
                }
                else {
                    string str2 = (string)this.FormFields.l (name);
                    ObjectList list = new ObjectList ();
                    list.Add ((Object)str2);
                    list.Add ((Object)str1);
                    // The single string entry is dropped and re-added as a list under the same
                    // name, keeping the older value first.
                    this.FormFields.g (name);
                    this.FormFields.a (name, (Object)list);
                }
            }
            else {
                this.FormFields.a (name, (Object)str1);
            }
        }

        /// <summary>
        /// The only callback that sets the version as well as the code and text.
        /// </summary>
        public void SetProtocolStatus (String version, int code, String text)
        {
            if (this.handler != null)
                this.handler.U (version, code, text);
            this.httpVersion = version;
            this.statusCode = code;
            this.statusText = text;
        }

        /// <summary>
        /// Only forwards. Local status fields are not touched.
        /// </summary>
        public void SetStatusCode (int code)
        {
            if (this.handler != null)
                ((HandlerBase)this.handler).O (code);
        }

        public void ForwardWrite (int direction, long length, int percent, byte[] data)
        {
            if (this.handler != null)
                ((HandlerBase)this.handler).j (direction, length, percent, data);
        }

        /// <summary>
        /// Forwards the line, then appends it to receivedLines.
        /// </summary>
        public void AddLine (String line)
        {
            if (this.handler != null)
                this.handler.x (line);
            this.receivedLines.Add ((Object)line);
        }

        /// <summary>
        /// Sets accept[0] to the config-based validation result, which receives the incoming flag
        /// as input. Any exception there rejects the certificate. The handler then sees that
        /// decision and may change it through the shared array. The certificate, authority and
        /// fragment are stored last.
        /// </summary>
        public void SetBody (byte[] certificate, String fragment, String authority, String status, bool[] accept)
        {
            try {
                accept[0] = CertificateValidator.ValidateWithConfig (this.RequestInfo, certificate, accept[0]);
            }
            catch (System.Exception) {
                accept[0] = false;
            }
            if (this.handler != null)
                ((HandlerBase)this.handler).j (certificate, fragment, authority, status, accept);
            this.serverCertificate = certificate;
            this.Authority = authority;
            this.Fragment = fragment;
        }

        /// <summary>
        /// Always returns a new array of the given size. Shrinking truncates, and growing leaves
        /// the new tail as zero bytes. A 3-byte source resized to 5 copies 3 bytes and leaves 2
        /// zeros.
        /// </summary>
        public byte[] ResizeBytes (byte[] source, int size)
        {
            byte[] result = new byte[size];
            int length = size < source.Length ? size : source.Length;
            for (int index = 0; index < length; ++index)
                result[index] = source[index];
            byte[] numArray = result;
            return numArray;
        }

        /// <summary>
        /// Copies source into target starting at offset, clipped to the room left in target. A
        /// 5-byte source at offset 8 of a 10-byte target copies only 2 bytes. An offset past the
        /// end copies nothing.
        /// </summary>
        public void CopyBytes (byte[] source, byte[] target, int offset)
        {
            int length = target.Length - offset;
            int num = length < source.Length ? length : source.Length;
            for (int index = 0; index < num; ++index)
                target[offset + index] = source[index];
        }

        /// <summary>
        /// Returns DefaultUserAgent unchanged.
        /// </summary>
        public string GetUserAgent2 ()
        {
            string str = this.DefaultUserAgent;
            return str;
        }

        /// <summary>
        /// Ignores all its arguments and has no effect.
        /// </summary>
        public void NoOpReport (int code, string description, string detail)
        {
        }
        #endregion
    }
}
