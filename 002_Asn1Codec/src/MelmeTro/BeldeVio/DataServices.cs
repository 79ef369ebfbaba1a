/*
 * Serves a data-service endpoint: it reads the request path, query and post data, resolves the
 * named resource to a configured script, and then either lists the service document, writes
 * metadata, or runs the script as an entity query, a write or an action. Exec is the entry point
 * and does all routing. The settings element it builds is the request's current item, so values it
 * writes there are what the helper methods and the called scripts read back later. GetOperations,
 * ResolveOperation and GetSchemaInfo turn the paired ds:operation/ds:name inputs into script names
 * and schemas. Every call is logged in a finally block.
 */
using System;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using System.Web;
using MelmeTro;
using Asn1Codec;
using HttpRequestWrapper = Asn1Codec.HttpRequestWrapper;

namespace MelmeTro.BeldeVio
{
    public partial class DataServices : MIRORELOperation
    {

        /// <summary>
        /// Returns the descriptor markup that declares this operation's inputs and their defaults;
        /// it has no side effects.
        /// </summary>
        public String Info()
        {
            return "<mirorel:info desc='Sets the data model for the entities as EDM enabling ADO.NET data services operations (ODATA).'>"
                + MirorelSupport.MirorelNamespaceDecl
                + "<input name=odata:path desc='The request path info which is available from the MelmeTro engine automatically when used within a web-server. e.g. db.rsd/Customers(&apos;John&apos;). It is used to interpret the operation requested.' default=''/>"
                + "<input name=odata:query desc='The request query info which is available from the MelmeTro engine when used within a web-server.' default=''/>"
                + "<input name=odata:postdata desc='The request postdata info which is available from the MelmeTro engine when used within a web-server.' default=''/>"
                + "<input name=odata:select desc='The OData select parameter.' />"
                + "<input name=odata:filter desc='The OData filter parameter.'/>"
                + "<input name=odata:top desc='The OData top parameter.' />"
                + "<input name=odata:skip desc='The OData skip parameter.' />"
                + "<input name=ds:operation# desc='The name of a script or operation that should be modelled as a table.  If no operations are specified, all the scripts in the current folder will be exposed as tables.' default='' />"
                + "<input name=ds:name# desc='The name given to the table modelled by the operation specfified in operation. The names are required if operation is specified.' default='' />"
                + "<input name=ds:serverpagingsize desc='The number of results to return per page of data retrieved from OData server.' default='0'/>"
                + "<input name=ds:defaultformat desc='The default OData format.' default='JSON' values='JSON,Atom'/>"
                + "<input name=ds:defaultversion desc='The default OData version.' default='4.0' values='2.0,3.0,4.0'/>"
                + "<input name=ds:primarykeyfrombody desc='Get the primary key from post body' default='false'/>"
                + "<input name=ds:username desc=''/>"
                + "</mirorel:info>";
        }

        /// <summary>
        /// Handles one request from start to finish. The steps are, in order: prepare settings,
        /// choose the response format, name the container, normalize the path and query, then
        /// dispatch. An empty path lists the service document, a $metadata or $swagger path writes
        /// schema output, and any other path resolves an entity and picks a handler from the HTTP
        /// method. The log item starts as FAILED and is set to SUCCESS only on a path that
        /// completes, so any thrown exception leaves FAILED in the log.
        /// </summary>
        public void Exec(MIRORELContext context)
        {
            // This is the request context that backs this operation. Its current item, output
            // settings and stored items are shared by every helper below.
            RequestContext request = ((OperationContext)(object)context).GetSource();
            FeedElement log = request.CreateItem();
            // The status is set pessimistically first, so the finally block logs FAILED for every
            // exit except the three explicit SUCCESS points.
            log.SetAttr("status", "FAILED");

            // The elapsed time logged in the finally block is the tick difference from this point.
            // It therefore includes the time spent on failures.
            long start = Clock.GetTicks();
            try
            {
                // settings is the same element as request.GetCurrentItem(). Every SetAttr on it
                // below is visible to QueryEntities and to the script run by CallOperation.
                FeedElement settings = PrepareSettings(request, context);
                string method = settings.GetAttr("data:httpmethod", true);
                method = StringUtil.Normalize(method);
                log.SetAttr("method", StringUtil.ToUpper(method));

                // There may be no current HTTP request, for example outside a web server. In that
                // case the request-based log fields and header checks are skipped.
                HttpRequestWrapper httpRequest = ContextHolder.Current() == null ? null : ContextHolder.Current().GetRequest();
                if (httpRequest != null)
                {
                    log.SetAttr("table", httpRequest.GetRequestUri());
                    log.SetAttr("url", httpRequest.GetUrlPath());
                    log.SetAttr("remoteip", httpRequest.GetApplicationPath());
                    log.SetAttr("bytes", "" + httpRequest.GetContentLength());
                }

                // The format is decided in three layers, each overriding the one before. The
                // ds:defaultformat input comes first, then the Accept header, and last an explicit
                // $format value. For example, a default of JSON with Accept "application/atom+xml"
                // and no $format gives Atom.
                bool useJson = StringUtil.EqualsIgnoreCase(context.GetInput("ds:defaultformat"), "json");
                if (httpRequest != null)
                {
                    // Atom is checked before JSON. An Accept header that lists both types
                    // therefore selects Atom.
                    string accept = StringUtil.Normalize(httpRequest.GetHeader("accept"));
                    if (!StringUtil.IsNullOrEmpty(accept))
                    {
                        if (accept.Contains("application/atom+xml"))
                        {
                            useJson = false;
                        }
                        else if (accept.Contains("application/json"))
                        {
                            useJson = true;
                        }
                    }
                }

                // Only "atom" and "json" are accepted, in any case. Any other non-empty $format
                // value aborts the request with an error before any output is written.
                string format = settings.GetAttr("odata:format", true);
                if (!Utilities2.IsEmpty(format))
                {
                    format = format.ToLower();
                    if (StringUtil.EqualsIgnoreCase(format, "atom"))
                        useJson = false;
                    else if (StringUtil.EqualsIgnoreCase(format, "json"))
                        useJson = true;
                    else
                        throw new MIRORELException("dataservices", "Invalid $format query option - the only acceptable values are \"json\" and \"atom\".");
                }

                // The container name comes from the last output scope when that scope has a name.
                // Otherwise the fixed default is used, and the schema name is always the container
                // name plus "Schema".
                string container = "MelmeTroDB";
                if (request.GetOutputSettings().Scopes.Size() > 0)
                {
                    KeywordBase scope = (KeywordBase)request.GetOutputSettings().Scopes.Last();
                    if (!StringUtil.IsNullOrEmpty(scope.GetInfo().Name))
                    {
                        container = scope.GetInfo().Name;
                    }
                }

                // An explicit odata:path input overrides any path already in settings. The raw
                // HTTP request text is used only when both are empty.
                if (!Utilities2.IsEmpty(context.GetInput("odata:path")))
                {
                    settings.SetAttr("odata:path", context.GetInput("odata:path"));
                }
                string path = settings.GetAttr("odata:path", true);
                if (Utilities2.IsEmpty(path) && httpRequest != null)
                {
                    path = httpRequest.GetRequestText();
                }
                settings.SetAttr("odata:container", container);
                settings.SetAttr("odata:schema", container + "Schema");
                // An alias segment is the first segment that starts with "@" and has at least one
                // more character. It is removed from the path together with its leading slash. For
                // example, "/Customers/@x" becomes "/Customers".
                if (!Utilities2.IsEmpty(path))
                {
                    string alias = null;
                    String[] segments = SplitPath(path);
                    foreach (String segment in segments)
                        if (segment.StartsWith("@") && segment.Length > 1)
                        {
                            alias = "/" + segment;
                            break;
                        }
                    // Replace removes every occurrence of "/@alias", not only the one found. If no
                    // segment qualifies, the path is left unchanged.
                    if (alias != null)
                        path = path.Replace(alias, "");
                }

                // Each "$name=value" pair in the query becomes the setting "odata:name". For
                // example, "$top=5&$skip=10" sets odata:top to 5 and odata:skip to 10. Pairs whose
                // key does not start with "$", or that have no "=", are ignored.
                if (!Utilities2.IsEmpty(context.GetInput("odata:query")))
                {
                    string query = context.GetInput("odata:query");
                    settings.SetAttr("odata:query", query);
                    string[] pairs = StringUtil.Split(query, true, "&", true);
                    for (int m = 0; m < pairs.Length; m++)
                    {
                        string[] pair = StringUtil.Split(pairs[m], false, "=", true);
                        // The check on pair length guards against a key with no value. The check
                        // on the "$" prefix keeps plain query parameters out of the odata
                        // settings.
                        if (pair == null || pair.Length < 2 || StringUtil.IsNullOrEmpty(pair[0]) || !pair[0].StartsWith("$"))
                            continue;

                        settings.SetAttr("odata:" + pair[0].Substring(1), Utilities2.ToStringOrEmpty(pair[1]));
                    }
                }

                // The post text is mapped into the "_postdata" item. CallOperation later merges
                // that item into the script input.
                if (!Utilities2.IsEmpty(context.GetInput("odata:postdata")))
                {
                    FeedElement postData = request.GetOrAddItem("_postdata");
                    string postText = context.GetInput("odata:postdata");
                    Utilities2.MapPostData(request, postData, postText, false);
                }

                // An empty path or "/" means a service-document request. The service name is
                // assigned only if nothing earlier set one, so a name chosen upstream is kept.
                if (StringUtil.IsNullOrEmpty(path) || path == "/")
                {
                    if (request.GetOutputSettings().ServiceName == null)
                        request.GetOutputSettings().ServiceName = useJson ? "dsdefault_json" : "dsdefault";
                    ListServiceDocument(context, GetTableOperations(context), GetActionOperations(context), GetEventOperations(context));
                    log.SetAttr("status", "SUCCESS");
                    return;
                }

                // entity is the first path segment without any key parentheses. For example,
                // "/Customers('a')/Name" gives "Customers".
                string entity = getCorrectPath(path);
                string comparablePath = Utilities2.ToComparableText(path);
                // Which service is chosen depends only on whether "$metadata" or "$swagger"
                // appears anywhere in the comparable path text. "$metadata" is tested first.
                string service = comparablePath.IndexOf("$metadata", StringComparison.Ordinal) > -1 ? "dsmetadata" : comparablePath.IndexOf("$swagger", StringComparison.Ordinal) > -1 ? "swagger" : null;
                if (service != null)
                {
                    if (request.GetOutputSettings().ServiceName == null)
                        request.GetOutputSettings().ServiceName = service;
                    DefaultSortedMap<string, string> tables = new DefaultSortedMap<string, string>();

                    // A bare "$metadata" path or any swagger request describes every configured
                    // table. "Customers/$metadata" describes only the resolved Customers script.
                    if (entity == "$metadata" || service == "swagger")
                        tables = GetTableOperations(context);
                    else
                        tables.Replace(entity, ResolveOperation(context, entity));

                    DefaultSortedMap<string, string> actions = GetActionOperations(context);
                    WriteMetadata(context, container, tables, actions);
                    log.SetAttr("status", "SUCCESS");
                    return;
                }

                // ResolveOperation throws when operations are configured and none of them has this
                // name. An unknown entity therefore ends here with a not-found error.
                string operation = ResolveOperation(context, entity);
                log.SetAttr("table", entity);
                // GetSchemaInfo also sets the odata:type and odata:kind outputs as a side effect,
                // besides returning the schema.
                SchemaInfoCallback schema = GetSchemaInfo(context, operation);
                // A script whose extension is ".mirorel" is treated as an action. Its table name
                // is the entity name instead of the schema title.
                bool isAction = StringUtil.EqualsIgnoreCase(".mirorel", StringUtil.GetExtension(operation));
                string table = isAction ? entity : schema.Title;
                settings.SetAttr("odata:title", entity);
                settings.SetAttr("odata:connection", schema.Connection);
                settings.SetAttr("odata:table", table);
                settings.SetAttr("odata:tablepath", operation);
                settings.SetAttr("odata:navigation", path);
                FeedElement pathInfo = new FeedElement("pathinfo_item");
                // ParseFunctionArgs fills pathInfo with the key arguments found in the path and
                // returns whether the path addresses a single item.
                bool isItemQuery = Utilities2.ParseFunctionArgs(path, pathInfo);
                if (isItemQuery)
                {
                    settings.SetAttr("odata:itemquery", "true");
                    if (schema.ColumnMap.Size() > 0)
                    {
                        // Each key named in the path is mapped to a real column name through the
                        // schema's column map. The mapped names are added as repeated odata:key#
                        // values.
                        ObjectStack2 keys = (ObjectStack2)(object)pathInfo.FindAttrs("*");
                        for (int t = 0; t < keys.GetCount(); ++t)
                        {
                            string key = (string)keys.ReadAt(t);
                            // An unnamed key, as in "Customers('a')", appears as _defaultVALUE.
                            // The first column flagged IsKey="true" is used for it, and no further
                            // path keys are examined after this.
                            if (key == "_defaultVALUE")
                            {
                                ArrayListEnumerator columns = StringUtil.GetKeyEnumerator(schema.ColumnMap);
                                while (columns.HasNext())
                                {
                                    ColumnInfo2 column = (ColumnInfo2)schema.ColumnMap.Get(columns.Next());
                                    if (column != null && StringUtil.SameText(column.IsKey, "true"))
                                    {
                                        settings.AddAttr("odata:key#", column.ColumnName);
                                        break;
                                    }
                                }
                                break;
                            }
                            // A named key that matches no column after normalization is silently
                            // skipped.
                            if (schema.ColumnMap.ContainsKey(StringUtil.Normalize(key)))
                            {
                                settings.AddAttr("odata:key#", ((ColumnInfo2)schema.ColumnMap.Get(StringUtil.Normalize(key))).ColumnName);
                            }
                        }
                    }
                }
                else
                {
                    settings.SetAttr("odata:itemquery", "false");
                }
                // The response service is chosen from two things: the format and whether the
                // target is an action. As before, a name set earlier is not overwritten.
                if (request.GetOutputSettings().ServiceName == null)
                {
                    if (useJson)
                        request.GetOutputSettings().ServiceName = isAction ? "odata_action_json" : "odata_json";
                    else
                        request.GetOutputSettings().ServiceName = isAction ? "odata_action" : "odata";
                }
                // Negative $top or $skip values are neutralized by adding "0". A value that does
                // not parse also yields 0 here and is left as it is.
                if (StringUtil.ParseInt(settings.GetAttrValue("odata:top"), 0) < 0)
                    settings.AddAttr("odata:top", "0");

                if (StringUtil.ParseInt(settings.GetAttrValue("odata:skip"), 0) < 0)
                    settings.AddAttr("odata:skip", "0");
                settings.SetAttr("odata:username", context.GetInput("ds:username"));

                // Actions go first, then the ExecSharepoint branch when odata:sharepoint is
                // non-empty, then GET queries. The write verbs follow, and every other method is
                // rejected.
                if (isAction)
                {
                    // An action requires POST. It is exempt when no method is known or when an
                    // odata:wsdl setting is present.
                    if (method != null && !ByteConverter.EqualsOrdinalIgnoreCase(method, "post") && StringUtil.IsNullOrEmpty(settings.GetAttr("odata:wsdl", true)))
                    {
                        throw new MIRORELException("Wrong HTTP method", "To invoke an action, you must make a POST request.");
                    }
                    CallOperation(request, settings, operation, null);
                }
                else if (!StringUtil.IsNullOrEmpty(settings.GetAttr("odata:sharepoint", true)))
                {
                    ExecSharepoint(request, settings, operation);
                }
                else if (StringUtil.EqualsIgnoreCase(method, "get"))
                {
                    // Server paging applies only to GET queries, so it is copied into settings
                    // just before QueryEntities.
                    settings.SetAttr("odata:serverpagingsize", context.GetInput("ds:serverpagingsize"));
                    QueryEntities(request, settings, operation, path, schema, useJson);
                }
                else if (StringUtil.EqualsIgnoreCase(method, "post")
                            || StringUtil.EqualsIgnoreCase(method, "delete")
                            || StringUtil.EqualsIgnoreCase(method, "put")
                            || StringUtil.EqualsIgnoreCase(method, "merge")
                            || StringUtil.EqualsIgnoreCase(method, "patch"))
                {
                    CallOperation(request, settings, operation, null);
                }
                else
                {
                    throw new MIRORELException("dataservices", "This http method is not supported or allowed.");
                }

                // Reaching this line means the chosen handler returned without throwing.
                log.SetAttr("status", "SUCCESS");
            }
            catch (Exception ex)
            {
                // The error text is logged before rethrowing. A MIRORELException keeps its own
                // category, and any other exception is wrapped under "DataService".
                log.SetAttr("error", MimeCodecException.GetExceptionText(ex));
                if (ex is MIRORELException)
                    throw;
                throw new MIRORELException("DataService", MimeCodecException.GetExceptionText(ex));
            }
            finally
            {
                // The log write runs after both success and failure. A MIRORELException raised
                // while logging replaces whatever exception was in flight.
                try
                {
                    log.SetAttr("time", "" + (Clock.GetTicks() - start));
                    log.SetAttr("timestamp", DiagnosticLogger.GetTimestamp());

                    string user = context.GetInput("ds:username");
                    string portId = context.GetInput("ds:portid");
                    if (!StringUtil.IsNullOrEmpty(portId))
                    {
                        user = portId + "\\" + user;
                    }
                    log.SetAttr("user", user);
                    // The completed log item is handed to the appSetAPIRequestLogs feed, which
                    // records the request.
                    context.GetFeed("appSetAPIRequestLogs", new AttributeItem(log));
                }
                catch (MIRORELException ex)
                {
                    throw new MIRORELException("LogAccessRequest", MimeCodecException.GetExceptionText(ex));
                }
            }
        }

        private static void ExecSharepoint(RequestContext request, FeedElement settings, string operation)
        {
            request.GetOutputSettings().ServiceName = "sharepoint";
            FeedElement source = request.FindItem("_input");
            // A fresh element is filled from a copy, so removing the ds:* inputs never touches the
            // shared "_input" item.
            FeedElement input = new FeedElement(false);
            if (source != null)
            {
                input.CopyFrom(source, true);
                input.RemoveAttrs("ds:*");
            }
            input.SetAttr("@info", "true");

            request.RunOperation(operation, input, null, null, settings);
        }

        /// <summary>
        /// The table, action and event lists differ only in the script extension they keep: rsd,
        /// mirorel or rse.
        /// </summary>
        private static DefaultSortedMap<string, string> GetTableOperations(MIRORELContext context)
        {
            return GetOperations(context, "rsd");
        }

        private static DefaultSortedMap<string, string> GetActionOperations(MIRORELContext context)
        {
            return GetOperations(context, "mirorel");
        }

        private static DefaultSortedMap<string, string> GetEventOperations(MIRORELContext context)
        {
            return GetOperations(context, "rse");
        }

        /// <summary>
        /// Builds a sorted map from table name to script, keeping only the scripts whose extension
        /// matches. For example, operations "a.rsd" and "b.mirorel" with names "A" and "B" give {A:
        /// a.rsd} for "rsd". With no ds:operation inputs the map is empty.
        /// </summary>
        private static DefaultSortedMap<string, string> GetOperations(MIRORELContext context, string extension)
        {
            DefaultSortedMap<string, string> operations = new DefaultSortedMap<string, string>();
            int operationCount = context.GetInputCount("ds:operation");
            int nameCount = context.GetInputCount("ds:name");
            // The operation and name inputs are matched by position, so their counts must agree
            // whenever any operation is given.
            if (operationCount > 0 && operationCount != nameCount)
            {
                throw new MIRORELException("mirorel:dataservice", "If you choose to select operations to be modelled as tables or functions, you must also provide names for them.");
            }

            for (int i = 0; i < operationCount; ++i)
            {
                string operation = context.GetInput("ds:operation", i);
                string operationExtension = StringUtil.GetExtension(operation);
                if (ByteConverter.EqualsOrdinalIgnoreCase(operationExtension, "." + extension))
                {
                    operations.Replace(context.GetInput("ds:name", i), operation);
                }
            }
            return operations;
        }

        /// <summary>
        /// Returns the first path segment with everything from "(" removed. The cut happens only
        /// when both "(" and ")" are present.
        /// </summary>
        private static string getCorrectPath(string path)
        {
            String[] segments = SplitPath(path);
            if (segments != null && segments.Length > 0)
                path = segments[0];

            // SplitPath has already dropped the quote characters. For example, "Customers('x')"
            // arrives here as "Customers(x)" and is cut to "Customers".
            int open = path.IndexOf('(');
            int close = path.IndexOf(')');
            if (open >= 0 && close >= 0)
                path = ByteConverter.Substring(path, 0, open);

            return path;
        }

        /// <summary>
        /// Pushes one output item per table, action and event. Events get ".rse" added to their
        /// displayed name, and their url stays the plain name.
        /// </summary>
        private static void ListServiceDocument(MIRORELContext context, DefaultSortedMap<string, string> tables, DefaultSortedMap<string, string> actions, DefaultSortedMap<string, string> events)
        {
            foreach (String name in tables.Keys)
            {
                string operation = tables.Get3(name);
                try
                {
                    context.GetOutputItem().SetAttr("odata:name", name);
                    context.GetOutputItem().SetAttr("odata:url", name);
                    // This call is made for its side effect of setting odata:type and odata:kind
                    // on the current output item before the push. Its return value is ignored.
                    GetSchemaInfo(context, operation);
                    context.PushItem();
                }
                catch (MIRORELException ex)
                {
                    throw new MIRORELException("mirorel:dataservices", ex.Message);
                }
            }
            foreach (String name in actions.Keys)
            {
                try
                {
                    context.GetOutputItem().SetAttr("odata:name", name);
                    context.GetOutputItem().SetAttr("odata:kind", "FunctionImport");
                    context.GetOutputItem().SetAttr("odata:url", name);
                    context.PushItem();
                }
                catch (MIRORELException ex)
                {
                    throw new MIRORELException("mirorel:dataservices", ex.Message);
                }
            }
            // Errors from any group are rethrown under the dataservices category with the original
            // message.
            foreach (String name in events.Keys)
            {
                try
                {
                    context.GetOutputItem().SetAttr("odata:name", name + ".rse");
                    context.GetOutputItem().SetAttr("odata:kind", "Event");
                    context.GetOutputItem().SetAttr("odata:url", name);
                    context.PushItem();
                }
                catch (MIRORELException ex)
                {
                    throw new MIRORELException("mirorel:dataservices", ex.Message);
                }
            }
        }

        /// <summary>
        /// Emits one metadata item per table and one per action. Per-column and per-parameter
        /// values are written as repeated "#" outputs, so each item carries parallel lists.
        /// </summary>
        private static void WriteMetadata(MIRORELContext context, string container, DefaultSortedMap<string, string> tables, DefaultSortedMap<string, string> actions)
        {
            foreach (String name in tables.Keys)
            {
                string operation = tables.Get3(name);
                SchemaInfoCallback schema = GetSchemaInfo(context, operation);

                context.GetMetaItem().SetAttr("odata:container", container);
                context.SetOutput("odata:table", name);
                context.SetOutput("odata:methods", schema.Methods);
                ArrayListEnumerator columns = StringUtil.GetKeyEnumerator(schema.ColumnMap);
                while (columns.HasNext())
                {
                    ColumnInfo2 column = (ColumnInfo2)schema.ColumnMap.Get(columns.Next());
                    // A column's alias is preferred over its real name when the alias is
                    // non-empty.
                    context.SetOutput("odata:cname#", StringUtil.IsNullOrEmpty(column.Alias) ? column.ColumnName : column.Alias);
                    context.SetOutput("odata:cdescription#", column.Description);
                    context.SetOutput("odata:cdatatype#", column.DataType);
                    context.SetOutput("odata:csize#", column.ColumnSize);
                    context.SetOutput("odata:iskey#", column.IsKey);
                    context.SetOutput("odata:isnullable#", column.IsNullable);
                }
                context.PushItem();
            }
            foreach (String name in actions.Keys)
            {
                string operation = actions.Get3(name);
                // Action info is fetched directly instead of through GetSchemaInfo. This keeps the
                // table/EntitySet outputs off action items, which get odata:type "action" instead.
                MIRORELItem input = context.CreateItem();
                input.SetAttr("name", operation);
                SchemaInfoCallback info = new SchemaInfoCallback();
                context.Call("mirorelGetInfo", input, info);

                context.GetMetaItem().SetAttr("odata:container", container);
                context.SetOutput("odata:action", name);
                context.SetOutput("odata:description", info.Description);
                for (int z = 0; z < info.ParameterList.GetCount(); ++z)
                {
                    OperationParameter parameter = (OperationParameter)info.ParameterList.GetAt(z);
                    context.SetOutput("odata:pname#", parameter.Name);
                    context.SetOutput("odata:pdescription#", parameter.Description);
                    context.SetOutput("odata:prequired#", parameter.Required);
                    context.SetOutput("odata:pmode#", parameter.ParameterType);
                    context.SetOutput("odata:pdefault#", parameter.DefaultValue);
                }
                context.SetOutput("odata:type", "action");
                context.PushItem();
            }
        }

        /// <summary>
        /// Asks the engine for the script's info through "mirorelGetInfo" and tags the current
        /// output item as either a singleton or an entity set. Callers depend on both the returned
        /// schema and this tagging.
        /// </summary>
        private static SchemaInfoCallback GetSchemaInfo(MIRORELContext context, string name)
        {
            MIRORELItem input = context.CreateItem();
            input.SetAttr("name", name);
            SchemaInfoCallback info = new SchemaInfoCallback();
            context.Call("mirorelGetInfo", input, info, context.CreateItem());

            // The singleton test is a case-insensitive substring match on the Properties text.
            if (info.Properties != null && info.Properties.ToLower().Contains("singleton"))
            {
                context.SetOutput("odata:type", "singleton");
                context.SetOutput("odata:kind", "Singleton");
                // For singletons, "FormatAsEntry" is also appended to the request's output text.
                Utilities2.AppendLine("FormatAsEntry", ((OperationContext)(object)context).GetSource().output);
            }
            else
            {
                context.SetOutput("odata:type", "table");
                context.SetOutput("odata:kind", "EntitySet");
            }

            return info;
        }

        private static void CallOperation(RequestContext request, FeedElement settings, string name, MIRORELCallback callback)
        {
            FeedElement postData = request.FindItem("_postdata");
            FeedElement source = request.FindItem("_input");
            FeedElement input = new FeedElement(false);

            if (source != null)
            {
                input.CopyFrom(source, true);
                input.RemoveAttrs("ds:*");
            }

            // The post data is copied before the merge, so the stored "_postdata" item itself is
            // never changed.
            if (postData != null)
            {
                FeedElement postCopy = new FeedElement(false);
                postCopy.CopyFrom(postData, true);
                input.MergeFrom(postCopy);
            }

            if (!StringUtil.IsNullOrEmpty(settings.GetAttr("odata:wsdl", true)))
            {
                input.SetAttr("@wsdl", "true");
            }

            // An operation object registered under "op:"+name runs directly. Otherwise the script
            // is run by name.
            if (request.GetObject("op:" + name) != null)
            {
                request.ExecuteOperation((MIRORELOperation)request.GetObject("op:" + name), input, callback != null ? new CacheItemSink(callback) : null, null, settings);
            }
            else
            {
                request.RunOperation(name, input, callback != null ? new CacheItemSink(callback) : null, null, settings);
            }
        }

        /// <summary>
        /// Runs a GET query. A second path segment turns it into a single-value request that
        /// captures one attribute from the script's output: the count for "$count", or the named
        /// property. The captured value is then written to the response as raw text or in a JSON or
        /// XML form.
        /// </summary>
        private static void QueryEntities(RequestContext request, FeedElement settings, string operation, string path, SchemaInfoCallback schema, bool useJson)
        {
            AttrCaptureCallback capture = null;
            bool rawValue = false;
            // Trailing slashes are removed so that "Customers('a')/Name/" splits the same way as
            // the path without them.
            while (!StringUtil.IsNullOrEmpty(path) && path.EndsWith("/"))
            {
                path = ByteConverter.Substring(path, 0, path.Length - 1);
            }

            string[] segments = SplitPath(path);
            // In this branch the service name is set to the literal text "null" unconditionally,
            // and the body is written directly below.
            if (segments != null && segments.Length > 1)
            {
                if (StringUtil.EqualsIgnoreCase(segments[1], "$count"))
                {
                    request.GetOutputSettings().ServiceName = "null";
                    settings.SetAttr("odata:countonly", "true");
                    capture = new AttrCaptureCallback();
                    capture.AttrName = "count";
                    rawValue = true;
                }
                else
                {
                    request.GetOutputSettings().ServiceName = "null";
                    settings.SetAttr("odata:select", segments[1]);
                    capture = new AttrCaptureCallback();
                    capture.AttrName = segments[1];
                    // "Name/$value" asks for the raw property value, not a formatted one.
                    if (segments.Length > 2 && StringUtil.EqualsIgnoreCase(segments[2], "$value"))
                    {
                        rawValue = true;
                    }
                }
            }
            // The try/finally lets the 404 status be set even when the script call throws.
            try
            {
                CallOperation(request, settings, operation, capture);
            }
            finally
            {
                // A capture that received no value means the requested item or property was not
                // produced, so the response status becomes 404.
                if (capture != null && capture.AttrValue == null)
                {
                    ContextHolder.Current().GetResponse().SetStatus(404);
                }
            }

            if (capture != null)
            {
                try
                {
                    // Nothing is written when there is no source stream or when the captured value
                    // is empty.
                    if (request.source != null && !Utilities2.IsEmpty(capture.AttrValue))
                    {
                        if (rawValue)
                        {
                            request.source.Write(StringUtil.GetUtf8Bytes(capture.AttrValue));
                            request.source.Close();
                        }
                        else
                        {
                            // A property request must address a single item, so odata:key must
                            // have been set on the shared settings item. Without it the request
                            // fails with 404.
                            string key = request.GetCurrentItem().GetAttr("odata:key", true);
                            if (StringUtil.IsNullOrEmpty(key))
                            {
                                ContextHolder.Current().GetResponse().SetStatus(404);

                                string table = request.GetCurrentItem().GetAttr("odata:table", true);
                                throw new MIRORELException("mirorel:dataservices", StringUtil.Format("The request URI is not valid. Since the segment '{0}' refers to a collection, this must be the last segment in the request URI or it must be followed by an function or action that can be bound to it otherwise all intermediate segments must refer to a single resource.", new string[] { table }));
                            }

                            // The property type defaults to "string" when the schema has no
                            // matching column, and ToEdmType then maps it to an EDM name.
                            string type = "string";
                            string property = capture.AttrName;
                            string value = capture.AttrValue;

                            if (schema.ColumnMap.ContainsKey(StringUtil.Normalize(property)))
                            {
                                type = ((ColumnInfo2)schema.ColumnMap.Get(StringUtil.Normalize(property))).DataType;
                            }

                            type = ToEdmType(type);
                            string version = request.GetCurrentItem().GetAttr("odata:defaultversion", true);
                            string metadata = GetMetadataContext(version);
                            TextBuilder text = new TextBuilder();
                            // The body depends on both format and version. For example, JSON 4.0
                            // with value "Bob" gives
                            // {"@odata.context":"…$metadata#Customers('a')/Name","value":"Bob"}.
                            // JSON 3.0 adds the EDM type to the metadata text, and any other JSON
                            // version gives {"Name":"Bob"}.
                            if (useJson)
                            {
                                if (version == "4.0")
                                {
                                    text.Append("{\"@odata.context\":\"").Append(HttpUtility.JavaScriptStringEncode(metadata)).Append("\",").Append("\"value\":\"").Append(HttpUtility.JavaScriptStringEncode(value)).Append("\"}");
                                }
                                else if (version == "3.0")
                                {
                                    text.Append("{\"odata.metadata\":\"").Append(HttpUtility.JavaScriptStringEncode(metadata)).Append(type).Append("\",").Append("\"value\":\"").Append(HttpUtility.JavaScriptStringEncode(value)).Append("\"}");
                                }
                                else
                                {
                                    text.Append("{\"").Append(HttpUtility.JavaScriptStringEncode(property)).Append("\":\"").Append(HttpUtility.JavaScriptStringEncode(value)).Append("\"}");
                                }
                            }
                            else
                            {
                                // XML is produced only for versions 2.0 and 3.0. Version 4.0
                                // answers 415, and any other version writes an empty body.
                                if (version == "3.0" || version == "2.0")
                                {
                                    text.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>");
                                    string elementName = SecurityElement.Escape(property);
                                    text.Append("<d:").Append(elementName).Append(" xmlns:d=\"http://schemas.microsoft.com/ado/2007/08/dataservices\" xmlns:m=\"http://schemas.microsoft.com/ado/2007/08/dataservices/metadata\"");
                                    text.Append(" m:type=\"").Append(type).Append("\">").Append(SecurityElement.Escape(value)).Append("</d:").Append(elementName).Append(">");
                                }
                                else if (version == "4.0")
                                {
                                    ContextHolder.Current().GetResponse().SetStatus(415);
                                    throw new MIRORELException("UnsupportedMediaType", "A supported MIME type could not be found that matches the acceptable MIME types for the request.");
                                }
                            }

                            request.source.Write(StringUtil.GetUtf8Bytes(text.ToString()));
                            request.source.Close();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Every failure in the writing step, including the 404 and 415 errors above,
                    // is rethrown under the dataservices category using its text.
                    throw new MIRORELException("mirorel:dataservices", MimeCodecException.GetExceptionText(ex));
                }
            }
        }

        /// <summary>
        /// Builds the metadata context URL from the current request. For example, url
        /// "/api.rsc/Customers('a')/Name" gives "/api.rsc/$metadata#". For version 4.0, the request
        /// text without its leading slash is added, giving
        /// "/api.rsc/$metadata#Customers('a')/Name".
        /// </summary>
        private static string GetMetadataContext(string version)
        {
            HttpRequestWrapper httpRequest = ContextHolder.Current() == null ? null : ContextHolder.Current().GetRequest();
            string url = httpRequest.GetUrlPath();
            // Everything after ".rsc" is cut off, and the 4 added to the index keeps the extension
            // itself. When ".rsc" is absent, the full url path is used.
            int index = url.IndexOf(".rsc", StringComparison.Ordinal);
            if (index > -1)
            {
                url = ByteConverter.Substring(url, 0, index + 4) + "/";
            }

            string metadata = url + "$metadata#";
            if (version != null && version == "4.0")
            {
                string pathInfo = httpRequest.GetRequestText();
                if (pathInfo != null)
                {
                    if (pathInfo.StartsWith("/"))
                    {
                        metadata = metadata + ByteConverter.SubstringFrom(pathInfo, 1);
                    }
                    else
                    {
                        metadata = metadata + pathInfo;
                    }
                }
            }

            return metadata;
        }

        /// <summary>
        /// Maps an entity name to a script. Square brackets are removed, and the name is matched
        /// case-insensitively against the ds:name inputs. For example, "[Customers]" matches the
        /// name "customers". With no configured operations, the name is turned into a file name and
        /// ".rsd" is appended.
        /// </summary>
        private static string ResolveOperation(MIRORELContext context, string name)
        {
            if (StringUtil.IsNullOrEmpty(name))
                return "";

            // Only the copy without brackets is compared. The not-found message shows the name
            // exactly as it was requested.
            string plainName = name.Replace("[", "").Replace("]", "");
            int count = context.GetInputCount("ds:operation");
            if (count > 0)
            {
                for (int i = 0; i < count; ++i)
                {
                    string tableName = context.GetInput("ds:name", i);
                    if (!StringUtil.IsNullOrEmpty(tableName) && ByteConverter.EqualsOrdinalIgnoreCase(plainName, tableName))
                    {
                        return context.GetInput("ds:operation", i);
                    }
                }
                throw new MIRORELException("DataServices", "Resource not found for the segment '" + name + "'");
            }
            else
            {
                return StringUtil.ToFileName(name) + ".rsd";
            }
        }

        /// <summary>
        /// Maps a type name to an EDM type after lowercasing it. For example, "Integer" gives
        /// Edm.Int32. A null or unrecognized type gives Edm.String.
        /// </summary>
        private static string ToEdmType(string type)
        {
            string edmType = null;

            if (type == null)
                edmType = "Edm.String";
            else
            {
                type = type.ToLower();
                if (type == "string")
                {
                    edmType = "Edm.String";
                }
                else if (type == "datetime" || type == "date")
                {
                    edmType = "Edm.DateTime";
                }
                else if (type == "int" || type == "integer")
                {
                    edmType = "Edm.Int32";
                }
                else if (type == "bool" || type == "boolean")
                {
                    edmType = "Edm.Boolean";
                }
                else if (type == "double")
                {
                    edmType = "Edm.Double";
                }
                else if (type == "decimal")
                {
                    edmType = "Edm.Decimal";
                }
                else if (type.Equals("binary") || type.Equals("base64binary") || type.Equals("hexbinary"))
                {
                    edmType = "Edm.Binary";
                }
                else
                    edmType = "Edm.String";
            }

            return edmType;
        }

        /// <summary>
        /// Copies the optional ds:defaultversion, ds:appname and ds:serverbaseurl inputs into the
        /// request's current item under odata names. Empty inputs leave any existing value as it
        /// is.
        /// </summary>
        private static FeedElement PrepareSettings(RequestContext request, MIRORELContext context)
        {
            // The current item itself is returned, not a copy. All later writes by Exec therefore
            // land on the shared request item.
            FeedElement settings = request.GetCurrentItem();

            if (!StringUtil.IsNullOrEmpty(context.GetInput("ds:defaultversion")))
                settings.SetAttr("odata:defaultversion", context.GetInput("ds:defaultversion"));

            if (!StringUtil.IsNullOrEmpty(context.GetInput("ds:appname")))
                settings.SetAttr("odata:appname", context.GetInput("ds:appname"));

            if (!StringUtil.IsNullOrEmpty(context.GetInput("ds:serverbaseurl")))
                settings.SetAttr("odata:link", context.GetInput("ds:serverbaseurl"));

            return settings;
        }

        /// <summary>
        /// Splits a path on "/" while treating single- or double-quoted text as literal, and drops
        /// the quote characters. Segments are trimmed and empty ones are skipped. For example,
        /// "/Customers('a/b')/Name" gives ["Customers(a/b)", "Name"]. A null or empty path gives an
        /// empty array.
        /// </summary>
        private static String[] SplitPath(string path)
        {
            String[] result;
            if (!StringUtil.IsNullOrEmpty(path))
            {
                TypedStack<string> segments = new TypedStack<string>();
                TextBuilder current = new TextBuilder();
                bool quoted = false;
                char quote = '\0';
                for (int i = 0; i < path.Length; ++i)
                {
                    char c = path[i];
                    // Inside quotes, only the same quote character closes the run. A "/" or the
                    // other quote character is kept as text.
                    if (quoted)
                    {
                        if (c == quote)
                        {
                            quoted = false;
                            quote = '\0';
                        }
                        else
                        {
                            current.Append(c);
                        }
                    }
                    else if (c == '"' || c == '\'')
                    {
                        quoted = true;
                        quote = c;
                    }
                    else if (c == '/')
                    {
                        // A slash outside quotes ends the current segment. Repeated or leading
                        // slashes produce empty segments, which are dropped.
                        string segment = current.ToString().Trim();
                        current = new TextBuilder();
                        if (!StringUtil.IsNullOrEmpty(segment))
                            segments.Add(segment);
                    }
                    else
                    {
                        current.Append(c);
                    }
                }
                // The last segment has no closing slash, so it is added after the loop.
                if (current.Length > 0)
                {
                    string segment = current.ToString().Trim();
                    if (!StringUtil.IsNullOrEmpty(segment))
                        segments.Add(segment);
                }
                result = (String[])segments.ToArray(typeof(string));
            }
            else
            {
                result = new String[0];
            }
            return result;
        }

        /// <summary>
        /// Opens the given path for writing with File.OpenWrite, which creates the file if needed
        /// and does not truncate an existing one.
        /// </summary>
        internal static FileStream OpenOutputFile<T0>(T0 path, char tag, int seed) where T0 : class
        {
            return File.OpenWrite((string)(object)path);
        }

        /// <summary>
        /// Sets which row version the parameter reads its value from when the data is written back.
        /// </summary>
        internal static void SetSourceVersion<T0>(T0 parameter, DataRowVersion version, short tag, short seed) where T0 : DbParameter
        {
            parameter.SourceVersion = version;
        }
    }
}
