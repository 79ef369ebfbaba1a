/*
 * Wraps one configured feed. The constructor reads a named profile to fill shared operation names,
 * then builds an event queue, a logger and a library scanner that the getters hand out.
 * CreateContext makes a FeedContext for a processor and its streams, copies the request method,
 * the user agent and profile settings onto it, and wraps it as a MirorelCallContext. ApplyInputs,
 * AttachItem, RunOperation and ExecuteSoapRequest later unwrap that context to fill its "_input"
 * item and refresh the "_meta" link and query string. The static members are shared by every
 * session: the operation-name strings are overwritten by each constructor, and three parallel
 * lists register operations with their items by a shared index.
 */
using System;
using System.Collections;
using MelmeTro;
using MelmeTro.FileOps;
using MelmeTro.BeldeVio;

namespace Ciphers
{
    internal sealed class FeedSession
    {
    #region Members
    
        internal const string EmptyText = "";
    
        internal const string CacheExtension = ".cache";

        internal const string ExecutionTag = "x";

        internal const string LocalCacheUri = "rsbcache://local/";

        public const string ApiVersion = "v2";
    
        /// <summary>
        /// The constructor resets _SerialNumber to this placeholder, and CreateContext copies
        /// _SerialNumber into each context's OutputOptions.
        /// </summary>
        internal const string InvalidSerialNumber = "INVALID_UNDEFINED_SNO";
    
        public const string BeldeVioNamespace = "http://www.melmetro.com/ns?BeldeVio/v2/";
    
        public const string AnonymousNamespace = "http://www.melmetro.com/ns?BeldeVio/v2/anonymous/";
        private Logger _Logger = null;
        private string _SerialNumber = InvalidSerialNumber;
        private Library _Library = null;
        private MIRORELKnownOperations _KnownOperations = null;
        /// <summary>
        /// _Info carries the feed name (Name), the unparsed configuration string (Value, also
        /// returned as the base URI) and the event queue (Owner) that ReleaseResources stops.
        /// </summary>
        private MirorelAliasKeyword.AliasInfo _Info = null;
        #endregion
    
        /// <summary>
        /// Builds a query string from the context's current row, sets "rss:link" on the "_meta"
        /// item (created if missing) from the request URL root, and stores the query string in
        /// OutputOptions. Callers run it last, after inputs and format directives are applied, so
        /// the query is built from the final row.
        /// </summary>
        private static void UpdateSupportingProperties(FeedContext context)
        {
            AnnotationSource row = (AnnotationSource) context.GetCurrentRow();
            string query = StringUtil.BuildQueryString(row);
            AnnotationSource meta = context.GetOrCreateItem("_meta");
            meta.SetAttribute("rss:link", ListFeeds.ConcatStrings<string, string>(StringUtil.GetRequestUrlRoot(), "", 193, 186));
            context.OutputOptions.QueryString = query;
        }

        /// <summary>
        /// A null sConfigProperties becomes an empty feed name, and that name selects the
        /// GlobalProfileStore read here and again in CreateContext.
        /// </summary>
        public FeedSession(String sConfigProperties, String sConfigUnParsedCString)
        {
            _Info = new MirorelAliasKeyword.AliasInfo();
            _SerialNumber = InvalidSerialNumber;
            if (sConfigProperties == null)
            {
                _Info.Name = "";
            }
            else
            {
                _Info.Name = sConfigProperties;
            }
            _Info.Value = sConfigUnParsedCString;
            GlobalProfileStore profile = new GlobalProfileStore(_Info.Name);
            // operationTable is static, so every new session puts the same "send" mapping again.
            operationTable.Put("send", "portSendToPort");

            // Each of the six operation names falls back to a built-in default when the profile
            // value is empty. Because these fields are static, the most recently constructed
            // session's profile decides them for all sessions.
            logOperation = profile.GetValue("logoperation");
            if (ExpressionEvaluator.IsEmpty(logOperation))
            {
                logOperation = "appSetAppLogs";
            }
            accessOperation = profile.GetValue("accessoperation");
            if (ExpressionEvaluator.IsEmpty(accessOperation))
            {
                accessOperation = "appSetRequestLogs";
            }
            authenticateOperation = profile.GetValue("authenticateoperation");
            if (ExpressionEvaluator.IsEmpty(authenticateOperation))
            {
                authenticateOperation = "appAuthenticate";
            }
            authorizeOperation = profile.GetValue("authorizeoperation");
            if (ExpressionEvaluator.IsEmpty(authorizeOperation))
            {
                authorizeOperation = "appAuthorize";
            }
            webStartOperation = profile.GetValue("webstartoperation");
            if (ExpressionEvaluator.IsEmpty(webStartOperation))
            {
                webStartOperation = "appWebStart";
            }
            webEndOperation = profile.GetValue("webendoperation");
            if (ExpressionEvaluator.IsEmpty(webEndOperation))
            {
                webEndOperation = "appWebEnd";
            }

            // The order matters: the logger is built on the event queue, and the scanner receives
            // the logger along with the unparsed configuration string.
            _Info.Owner = new EventQueue(this);
            _Logger = new Logger(_Info.Owner);
            _Library = new AssemblyScanner(_Info.Value, _Logger);
        }

        public Library GetChannel()
        {
            Library library = _Library;
            return library;
        }

        public String GetFeedName()
        {
            String feedName = _Info.Name;
            return feedName;
        }

        public String GetBaseUri()
        {
            String baseUri = _Info.Value;
            return baseUri;
        }

        public Logger GetTransport()
        {
            Logger logger = _Logger;
            return logger;
        }

        public EventQueue GetEventSink()
        {
            EventQueue eventSink = _Info.Owner;
            return eventSink;
        }

        /// <summary>
        /// This method accepts only a context from CreateContext, because it casts to
        /// MirorelCallContext to reach the FeedContext.
        /// </summary>
        public void ApplyInputs(MIRORELContext operationContext, IDictionary props)
        {
            ApplyInputParameters(((MirorelCallContext) operationContext).GetUnderlyingContext(), props);
        }

        /// <summary>
        /// Replaces the "_input" item's attributes with the entries of props. All existing
        /// attributes are removed first, so a null props leaves "_input" empty before the
        /// directives and supporting properties are refreshed.
        /// </summary>
        public static void ApplyInputParameters(FeedContext operationContext, IDictionary props)
        {
            AnnotationSource input = operationContext.GetOrCreateItem("_input");
            input.RemoveAttribute("*");
            if (props != null)
            {
                IEnumerator keys = NetworkHelpers.GetKeyEnumerator(props);
                while (keys.MoveNext())
                {
                    string key = (string)keys.Current;
                    Object value = NetworkHelpers.GetDictionaryValue(props, key);
                    // Keys that StringUtil.ParseRoute cannot parse are passed through
                    // ExpressionEvaluator.QualifyName before use.
                    if (StringUtil.ParseRoute(key) == null)
                    {
                        key = ExpressionEvaluator.QualifyName(key);
                    }
                    // A string value becomes one attribute. For an IList, each element is added
                    // under a name built from the key and "#". Values of any other type are
                    // skipped.
                    if (value is string)
                    {
                        input.AddAttribute(key, (string) value);
                    }
                    else if (value is IList)
                    {
                        IList values = (IList) value;
                        IEnumerator iter = values.GetEnumerator();
                        // The enumerator is disposed in finally, as a foreach loop would do.
                        try
                        {
                            while (iter.MoveNext())
                            {
                                object v = iter.Current;
                                input.AddAttribute(ListFeeds.ConcatStrings<string, string>(key, "#", 327, 316), (string)v);
                            }
                        }
                        finally
                        {
                            IDisposable disposable = iter as IDisposable;
                            if (disposable != null)
                            {
                                disposable.Dispose();
                            }
                        }
                    }
                }
            }
            // Directives run only after the inputs are in place, and the link and query string are
            // rebuilt after that.
            operationContext.ApplyFormatDirectives();
            UpdateSupportingProperties(operationContext);
        }

        /// <summary>
        /// Follows the same flow as ApplyInputParameters, except that the new "_input" attributes
        /// are merged from the item's underlying AnnotationSource rather than from a dictionary.
        /// </summary>
        public void AttachItem(MIRORELContext doc, MIRORELItem props)
        {
            FeedContext oc = ((MirorelCallContext) doc).GetUnderlyingContext();
            AnnotationSource defProps = oc.GetOrCreateItem("_input");
            defProps.RemoveAttribute("*");
            AnnotationSource source = ((ItemAccessor)(object) props).GetItem() as AnnotationSource;
            defProps.MergeFrom(source, false);
            oc.ApplyFormatDirectives();
            UpdateSupportingProperties(oc);
        }

        /// <summary>
        /// Request-derived attributes are set only when a current host with a request exists.
        /// Otherwise the context gets only the base URI and the profile-driven output options.
        /// </summary>
        public MIRORELContext CreateContext(FeedProcessor processor, StreamWrapper input, StreamWrapper output)
        {
            FeedContext oc = new FeedContext(this, processor, input, output);
            IServiceHost ctx = ConfigurationStore.GetCurrentHost();
            if (ctx != null && ctx.GetRequest() != null)
            {
                UpdateSupportingProperties(oc);
                string httpMethod = CsvWriter.TransformValue<string>(ctx.GetRequest().GetHttpMethod(), 600, 578);
                string httpVerb = ctx.GetRequest().GetHeader("X-HTTP-Method") as string;
                // For a POST that carries an X-HTTP-Method header, the header's verb is recorded
                // as the method. For example, POST with "X-HTTP-Method: DELETE" stores the
                // transformed DELETE, while a plain GET stores the transformed GET.
                if (ByteConverter.EqualsIgnoreCase(httpMethod, "post") && httpVerb != null)
                {
                    oc.GetCurrentItem().SetAttribute("data:httpmethod", CsvWriter.TransformValue<string>(httpVerb, 558, 564));
                }
                else
                {
                    oc.GetCurrentItem().SetAttribute("data:httpmethod", CsvWriter.TransformValue<string>(httpMethod, 433, 427));
                }
                // The user-agent attribute is written only when the header is present.
                string UserAgent = ctx.GetRequest().GetHeader("User-Agent") as string;
                if (UserAgent != null)
                {
                    oc.GetCurrentItem().SetAttribute("data:useragent", CsvWriter.TransformValue<string>(UserAgent, 174, 180));
                }
            }
            oc.OutputOptions.BaseUri = _Info.Value;
            // Each profile key below overrides its output option only when the profile returns a
            // non-null value, so a missing key leaves that option as it was.
            GlobalProfileStore parConfig = new GlobalProfileStore(_Info.Name);
            string propVal;
            propVal = parConfig.GetValue("proxy_server");
            if (propVal != null)
            {
                oc.OutputOptions.Charset = propVal;
            }
            propVal = parConfig.GetValue("proxy_port");
            if (propVal != null)
            {
                oc.OutputOptions.ContentType = propVal;
            }
            propVal = parConfig.GetValue("proxy_user");
            if (propVal != null)
            {
                oc.OutputOptions.Origin = propVal;
            }
            propVal = parConfig.GetValue("proxy_password");
            if (propVal != null)
            {
                oc.OutputOptions.Realm = propVal;
            }
            propVal = parConfig.GetValue("proxy_ssl");
            if (propVal != null)
            {
                oc.OutputOptions.Boundary = propVal;
            }
            propVal = parConfig.GetValue("");
            if (propVal != null)
            {
                oc.OutputOptions.SslConfigPath = propVal;
            }
            propVal = parConfig.GetValue("proxy_auto");
            if (propVal != null)
            {
                oc.OutputOptions.AutoDetect = propVal;
            }
            oc.OutputOptions.FeedName = _Info.Name;
            oc.OutputOptions.SerialNumber = _SerialNumber;
            // Callers receive the wrapper, and the other methods cast it back to reach the
            // FeedContext.
            MIRORELContext ret = new MirorelCallContext(oc);
            return ret;
        }

        /// <summary>
        /// Builds the OData links for the request, passing isEntry through, and then adds the
        /// server header to the "_input" item.
        /// </summary>
        public void RunOperation(MIRORELContext doc, RequestReader request, bool isEntry)
        {
            FeedContext oc = ((MirorelCallContext) doc).GetUnderlyingContext();
            ODataRequestBuilder builder = new ODataRequestBuilder();
            builder.BuildODataLinks(oc, request, isEntry);
            StringUtil.AddServerHeader(oc.GetOrCreateItem("_input"));
        }

        public void ExecuteSoapRequest(MIRORELContext doc, RequestReader request)
        {
            FeedContext oc = ((MirorelCallContext) doc).GetUnderlyingContext();
            bool isSoap = false;
            string[] parameterNames = request.GetParameterNames() as string[];
            int index = 0;
            // The scan stops at the first matching name.
            while (!isSoap && parameterNames != null && index < parameterNames.Length)
            {
                isSoap = ExpressionEvaluator.Matches("@soap", parameterNames[index]);
                index++;
            }
            XmlParserBase parser;
            if (!isSoap)
            {
                parser = new InputBinder();
            }
            else
            {
                parser = new SoapRequestParser();
            }
            parser.ParseRequest(oc, request);
            oc.ApplyFormatDirectives();
            StringUtil.AddServerHeader(oc.GetOrCreateItem("_input"));
            // With prefixed updates enabled, each current-row attribute named like "up_*" is also
            // added under its name without the first three characters. For example, "up_title" =
            // "x" adds "title" = "x" and leaves "up_title" in place.
            if (oc.OutputOptions.UsePrefixedUpdates)
            {
                AnnotationSource row = (AnnotationSource) oc.GetCurrentRow();
                ObjectList updateNames = row.GetAttributeNames("up_*") as ObjectList;
                for (int i = 0; i < updateNames.GetCount(); i++)
                {
                    string name = (string) updateNames.Get(i);
                    string value = row.GetAttribute(name) as string;
                    row.AddAttribute(ByteConverter.SubstringFromIndex(name, 3), value);
                }
            }
            // Supporting properties are refreshed after the prefixed copies, so the query string
            // is built from the row that includes them.
            UpdateSupportingProperties(oc);
        }

        /// <summary>
        /// Stops the event queue if one is still held, then drops the queue and logger references.
        /// A second call finds Owner null and stops nothing. The library scanner is kept.
        /// </summary>
        public void ReleaseResources()
        {
            if (_Info.Owner != null)
            {
                _Info.Owner.Stop();
            }
            _Info.Owner = null;
            _Logger = null;
        }

        /// <summary>
        /// Any exception from cleanup is swallowed so it cannot escape the finalizer thread.
        /// </summary>
        ~FeedSession()
        {
            try
            {
                ReleaseResources();
            }
            catch
            {
            }
        }

        public MIRORELKnownOperations GetKnownOperations()
        {
            MIRORELKnownOperations knownOperations = _KnownOperations;
            return knownOperations;
        }

        public void SetKnownOperations(MIRORELKnownOperations value_Renamed)
        {
            _KnownOperations = value_Renamed;
        }

        public static ArgumentTable GetOperationTable()
        {
            ArgumentTable table = operationTable;
            return table;
        }

        /// <summary>
        /// Appends the operation, its records and a null committed item together, so the three
        /// static lists stay index-aligned. A null operation is ignored entirely, which preserves
        /// that alignment.
        /// </summary>
        public static void RegisterOperation(MIRORELOperation operation, MIRORELItem[] records)
        {
            if (operation != null)
            {
                FinallyElement.AppendItem<object, ArrayList>(operations, operation, 437, 'ǰ');
                FinallyElement.AppendItem<object, ArrayList>(operationItems, records, 46, 'k');
                committedItems.Add(null);
            }
        }

        /// <summary>
        /// Replaces all three lists at once, discarding every registration and every committed
        /// item.
        /// </summary>
        public static void ResetRegistry()
        {
            operations = new ObjectList();
            operationItems = new ObjectList();
            committedItems = new ObjectList();
        }

        /// <summary>
        /// Compares the resolved form of currentOp with each registered operation by reference. The
        /// scan continues after a hit, so the last matching index wins. Returns -1 when nothing
        /// matches or the registry is empty.
        /// </summary>
        public static int FindOperationIndex(MIRORELOperation currentOp)
        {
            int opIndex = -1;
            int i = 0;
            while (i < operations.GetCount())
            {
                MIRORELOperation op = (MIRORELOperation) operations.Get(i);
                if ((object) ListDir.ResolveType<object>(currentOp, 829, 813) == (object) ListDir.ResolveType<object>(op, 386, 402))
                {
                    opIndex = i;
                }
                i++;
            }
            return opIndex;
        }

        /// <summary>
        /// Returns null for index -1, and an empty array when the operation was registered with
        /// null records, so callers can tell "not registered" apart from "no records".
        /// </summary>
        public static MIRORELItem[] GetItemsAt(int opIndex)
        {
            MIRORELItem[] records = null;
            if (opIndex != -1)
            {
                records = (MIRORELItem[]) operationItems.Get(opIndex);
                if (records == null)
                {
                    records = new MIRORELItem[0];
                }
            }
            return records;
        }

        /// <summary>
        /// Stores record in committedItems at opIndex through InsertRef. The index must come from
        /// FindOperationIndex to line up with the operation list.
        /// </summary>
        public static void SetItemAt(MIRORELItem record, int opIndex)
        {
            committedItems.InsertRef(opIndex, record);
        }

        /// <summary>
        /// Yields null when the operation is not registered or when nothing has been committed for
        /// it yet, since registration puts null in its slot.
        /// </summary>
        public static MIRORELItem FindItemByOperation(MIRORELOperation currentOp)
        {
            MIRORELItem record = null;
            int opIndex = FindOperationIndex(currentOp);
            if (opIndex != -1)
            {
                record = (MIRORELItem) committedItems.Get(opIndex);
            }
            return record;
        }

        public static bool verboseLogging = false;
        public static String logOperation = "";
        public static String accessOperation = "";
        public static String authenticateOperation = "";
        public static String authorizeOperation = "";
        public static String webStartOperation = "";
        public static String webEndOperation = "";
        public static String defaultOperation = "";
        public static String platformName = ".NET";
        /// <summary>
        /// operationTable and the three lists below are static and shared by every FeedSession.
        /// operations, operationItems and committedItems are parallel lists read at the same index.
        /// </summary>
        private static ArgumentTable operationTable = new ArgumentTable();
        private static ObjectList operations = new ObjectList();
        private static ObjectList operationItems = new ObjectList();
        private static ObjectList committedItems = new ObjectList();
    }
    
}
