/*
 * Builds a Swagger 2.0 JSON description of the service in three phases. Iq starts the root
 * document with the swagger version, info, host, schemes, basePath and media types, and readies
 * the paths and definitions builders. lq is called once per feed element and adds an action or an
 * entity to those builders. Io finishes them, adds the shared error schemas and security schemes,
 * and writes the serialized document to the response. The builders are shared instance state, so
 * Iq must run before any lq and Io must run last; the OData version in t decides how entity
 * response bodies are wrapped.
 */
using System;
using System.Collections;

namespace kwo170n
{
    /// <summary>
    /// Implements iZ and iu through the Iq, lq, Io and lG methods; one instance holds the state of
    /// one document build.
    /// </summary>
    internal sealed class nRE : iZ, iu
    {
        /// <summary>
        /// OData version used to shape response schemas; it starts at uk.cov and Iq may replace it
        /// from the odata:defaultversion setting. Values at or below uk.cou select the d-wrapped
        /// layout, and larger values select the value-array layout.
        /// </summary>
        protected internal double t;
        /// <summary>
        /// Collects every path entry (actions, entity collections, counts, keyed items) until Io
        /// places it under "paths".
        /// </summary>
        private JsonTextBuilder paths;
        /// <summary>
        /// Collects one schema per entity table, plus _Error and _InError, until Io places it under
        /// "definitions".
        /// </summary>
        private JsonTextBuilder definitions;
        /// <summary>
        /// Holder whose V builder receives every top-level Swagger key of the document.
        /// </summary>
        private RET.q document;

        /// <summary>
        /// Creates the root builder and the two section builders; nothing is written until Iq runs.
        /// </summary>
        public nRE()
        {
            document = new RET.q();
            t = uk.cov;

            JsonTextBuilder root = new JsonTextBuilder();
            document.V = root;
            paths = new JsonTextBuilder();
            definitions = new JsonTextBuilder();
        }

        /// <summary>
        /// Raw JSON used as each operation's default response. It refers to #/definitions/_Error,
        /// which Io adds, so Io must run for the reference to resolve.
        /// </summary>
        private static string DefaultResponse = "{" + "\"description\":\"Unexpected error\"," + "\"schema\":{" + "\"$ref\":\"#/definitions/_Error\"}}";

        /// <summary>
        /// Sets the response content type, then writes the opening keys of the document. The order
        /// used here fixes where these keys sit ahead of the paths and definitions added in Io.
        /// </summary>
        public void Iq(nnH context)
        {
            // The header is set only when context.yx("") returns a target.
            if (context.yx("") != null)
            {
                context.yx("").xo("Content-Type", "application/json;charset=utf-8");
            }

            // An empty or missing odata:defaultversion keeps the current t; otherwise the text is
            // parsed with uk.cov passed as the fallback.
            if (!StringTools.jd(context.X().xW("odata:defaultversion", true)))
            {
                t = StringTools.J(context.X().xW("odata:defaultversion", true), uk.cov, StringTools.dyt);
            }

            // Default title, kept when the info lookup throws, returns no results, or has no
            // info:title.
            string title = "Swagger API";
            try
            {
                Zv infoReader = new Zv(context);
                // Queries the api.rsc script info. Any exception here is swallowed, so a failing
                // lookup never stops the document.
                IScriptItem[] results = (IScriptItem[])infoReader.xx("mirorelGetInfo?name=api.rsc", (IScriptItem)null);

                if (!(results == null || results.Length <= 0 || StringTools.jd(results[0].YY("info:title"))))
                {
                    // The found title is joined to the default with a space, so a title of Orders
                    // gives "Orders Swagger API".
                    title = RvB.J<string, string, string>(results[0].YY("info:title"), " ", title, 'Ƶ', 387);
                }
            }
            catch (Exception)
            {
            }

            // The swagger version is the first key written to the root document.
            document.V.a().D("swagger", "2.0");

            JsonTextBuilder info = new JsonTextBuilder();
            info.a();
            info.D("title", title);
            info.D("version", "1.0.0");
            info.C();
            // info is built in its own builder and inserted as raw text under the info key.
            document.V.r("info", nXk.Y<object>(info, 487, 'ƪ'), false);

            // host, schemes and basePath are written only when the current context is an nkC whose
            // request is an nki; otherwise the document has none of these keys.
            nkC httpContext = (nkC)nFg.y();
            if (httpContext != null)
            {
                nki request = httpContext.Re() as nki;
                if (request != null)
                {
                    document.V.D("host", request.Rb("host"));

                    // The single scheme is https when the request value Rs("") matches ON, and
                    // http otherwise.
                    document.V.Q("schemes").r().w(StringTools.Fg(request.Rs(""), "ON") ? "https" : "http").H();

                    string basePath = (string)(object)request.Ro();
                    // basePath keeps the request path up to the $swagger marker. The index is
                    // found in the KI form of the path but applied to the original string; for
                    // example, /api.rsc/$swagger keeps /api.rsc/.
                    int index = Ekp.x<string, string>(StringTools.KI(basePath), "$swagger", 153, 162);
                    // Any index not above 0 leaves the path whole.
                    if (index > 0)
                    {
                        basePath = Ek.M(basePath, 0, index);
                    }

                    // Shortens basePath one character at a time while the FRC.F check against "/"
                    // holds, so /api.rsc/ ends as /api.rsc.
                    while (FRC.F<string, string>(basePath, "/", 16, 42))
                    {
                        basePath = Ek.M(basePath, 0, aR.h<string>(basePath, '˞', 'ʻ') - 1);
                    }

                    // A path that ends up empty, such as a bare /, writes no basePath key.
                    if (!StringTools.jd(basePath))
                    {
                        document.V.D("basePath", basePath);
                    }
                }
            }

            // Every operation consumes and produces JSON by default; only the count and
            // property-value paths declare their own produces list.
            document.V.Q("consumes").r().w("application/json").H();

            document.V.Q("produces").r().w("application/json").H();

            // paths and definitions start here and remain in progress across all lq calls until Io
            // completes them.
            paths.a();
            definitions.a();
        }

        /// <summary>
        /// Routes a feed element by its odata:type to action, singleton or table; any other type
        /// adds nothing. Singletons and tables share WriteEntity, which changes its output based on
        /// isSingleton.
        /// </summary>
        public void lq(nnH context, IFeedElement element)
        {
            string type = element.S("odata:type");
            if (StringTools.Fg("action", type))
            {
                WriteAction(element);
            }
            else if (StringTools.Fg("singleton", type))
            {
                WriteEntity(element, true);
            }
            else if (StringTools.Fg("table", type))
            {
                WriteEntity(element, false);
            }
        }

        /// <summary>
        /// Finishes the document. paths is inserted, the _Error and _InError schemas that
        /// DefaultResponse points to are appended to definitions, securityDefinitions are written,
        /// and the whole root is converted by Su.hT and written out. Afterwards the three builders
        /// are passed to O().
        /// </summary>
        public void Io(nnH context)
        {
            paths.C();
            document.V.r("paths", nXk.Y<object>(paths, 470, 'ƛ'), false);

            // _Error holds an error property referring to _InError, so error bodies take the form
            // {"error":{"code":...,"message":...}}.
            definitions.Q("_Error").a().D("type", "object").Q("properties").a().Q("error").a().D("$ref", "#/definitions/_InError").C().C().C();

            definitions.Q("_InError").a().D("type", "object").Q("properties").a().Q("code").a().D("type", "string").C().Q("message").a().D("type", "string").C().C().C();

            definitions.C();
            document.V.r("definitions", nXk.Y<object>(definitions, 290, 'ů'), false);

            // These three scheme names must match the names AddSecurity lists in each operation.
            document.V.Q("securityDefinitions").a();

            document.V.Q("basic").a().D("type", "basic").C();

            // The header token scheme uses the name in CQ.P; the query scheme uses "@" joined with
            // CQ.s.
            document.V.Q("authtoken_header").a().D("type", "apiKey").D("in", "header").D("name", CQ.P).C();

            document.V.Q("authtoken_query").a().D("type", "apiKey").D("in", "query").D("name", TwoPartConcatProxy.B<string, string>("@", CQ.s, '\u001A', 10)).C();

            document.V.C().C();
            // The finished root text becomes bytes through Su.hT and goes to WriteResponse.
            WriteResponse(context, Su.hT(nXk.Y<object>(document.V, 974, '\u0383')));

            paths.O();
            definitions.O();
            document.V.O();
        }

        /// <summary>
        /// Acts only when the current context is an nkC, calling Yx on the object returned by Rc();
        /// the error argument is not used.
        /// </summary>
        public void lG(nnH context, ua error)
        {
            nkC httpContext = nFg.y() as nkC;
            if (httpContext != null)
            {
                httpContext.Rc().Yx();
            }
        }

        /// <summary>
        /// Each action becomes a POST operation at /{action}, tagged with the action name.
        /// Parameters come from the multi-valued attributes odata:pname, odata:prequired,
        /// odata:pdescription, odata:pmode and odata:pdefault, matched by position. Inputs form the
        /// properties of a single body parameter; outputs form the item properties of an array
        /// schema in the 200 response. Every parameter is typed as string.
        /// </summary>
        private void WriteAction(IFeedElement element)
        {
            p parameterNames = element.xU("odata:pname", false) as p;
            string action = element.S("odata:action");

            JsonTextBuilder operation = new JsonTextBuilder();
            operation.a().Q("post").a();

            operation.D("summary", element.S("odata:description"));
            operation.D("description", element.S("odata:description"));

            operation.Q("tags").r().w(action).H();

            // These stay null until a matching parameter appears, so an action without inputs gets
            // no parameters key, and one without outputs gets a 200 response with no schema.
            JsonTextBuilder inputs = null;
            JsonTextBuilder required = null;
            JsonTextBuilder outputs = null;

            if (parameterNames != null && parameterNames.R() > 0)
            {
                for (int i = 0; i < parameterNames.R(); i++)
                {
                    string name = (string)parameterNames.c(i);

                    // GetAttribute returns null for a position missing from the list; false is
                    // passed here as the fallback.
                    bool isRequired = StringTools.FV(GetAttribute(element, "odata:prequired", i), false);

                    string description = GetAttribute(element, "odata:pdescription", i);

                    string mode = GetAttribute(element, "odata:pmode", i);

                    string defaultValue = GetAttribute(element, "odata:pdefault", i);

                    // A mode other than input or output leaves the parameter out of the document.
                    if (StringTools.Fg(mode, "input"))
                    {
                        if (inputs == null)
                        {
                            inputs = new JsonTextBuilder();
                        }

                        // The optional default below belongs to this same property entry.
                        inputs.Q(name).a().D("type", "string").D("description", description);

                        if (isRequired)
                        {
                            if (required == null)
                            {
                                required = new JsonTextBuilder();
                            }

                            // Required names are collected separately because Swagger lists
                            // required properties as an array on the schema, not on each property.
                            required.w(name);
                        }

                        if (!StringTools.jd(defaultValue))
                        {
                            inputs.D("default", defaultValue);
                        }

                        inputs.C();
                    }
                    else if (StringTools.Fg(mode, "output"))
                    {
                        if (outputs == null)
                        {
                            outputs = new JsonTextBuilder();
                        }

                        outputs.Q(name).a().D("type", "string").D("description", description).C();
                    }
                }
            }

            if (inputs != null)
            {
                // All inputs share one body parameter named body, which is marked required when at
                // least one input is required.
                operation.Q("parameters").r().a().D("name", "body").D("in", "body");

                if (required != null)
                {
                    operation.r("required", "true", false);
                }

                operation.Q("schema").a().D("type", "object");

                if (required != null)
                {
                    // The collected required names and input properties are spliced in as raw JSON
                    // text.
                    operation.Q("required").r().C(nXk.Y<object>(required, 543, 'ɒ')).H();
                }

                operation.Q("properties").a().C(nXk.Y<object>(inputs, 580, 'ȉ')).C().C().C().H();
            }

            operation.Q("responses").a().Q("200").a();

            operation.D("description", "The action result");

            if (outputs != null)
            {
                // Outputs are described as an array of objects, each object carrying the output
                // properties.
                operation.Q("schema").a().D("type", "array").Q("items").a().D("type", "object").Q("properties").a();
                operation.C(nXk.Y<object>(outputs, 256, 'ō')).C().C().C();
            }

            // Every action also gets the shared default error response.
            operation.C().r("default", DefaultResponse, false).C();

            AddSecurity(operation);
            operation.C().C();

            // The operation is stored under "/" joined with the action name.
            paths.r("/" + action, operation.ToString(), false);
        }

        /// <summary>
        /// Adds a schema named after the table and up to four path entries: /table for listing and
        /// creating, /table/$count, and, for tables with key columns, the keyed item path and its
        /// /{propertyName}/$value path. Column attributes are multi-valued lists matched by
        /// position, as in WriteAction. The comma-separated odata:methods list decides which
        /// operations appear.
        /// </summary>
        private void WriteEntity(IFeedElement element, bool isSingleton)
        {
            p columns = (p)element.xU("odata:cname", false);
            string table = element.S("odata:table");
            string[] methods = StringTools.v(element.S("odata:methods"), true, ",", true) as string[];

            // Elements lacking columns, methods or a table name add nothing at all, neither a
            // definition nor paths.
            if (!(columns != null && columns.R() > 0 && methods != null && methods.Length > 0 && table != null))
            {
                return;
            }

            // Key column names and their raw data types are kept in matching order for the keyed
            // path built later.
            T<string> keyNames = new T<string>();
            T<string> keyTypes = new T<string>();

            JsonTextBuilder schema = new JsonTextBuilder();
            JsonTextBuilder required = null;
            schema.a().D("type", "object");

            schema.Q("properties").a();
            // Two-slot buffer reused by every MapDataType call: slot 0 holds the Swagger type and
            // slot 1 the format or null.
            string[] typeInfo = new string[2];

            for (int i = 0; i < columns.R(); i++)
            {
                string name = CO.Fu((string)columns.c(i));

                // false and true are passed as fallbacks for the key and nullability flags.
                bool isKey = StringTools.FV(GetAttribute(element, "odata:iskey", i), false);

                bool isNullable = StringTools.FV(GetAttribute(element, "odata:isnullable", i), true);

                string dataType = GetAttribute(element, "odata:cdatatype", i);

                // -1 is the fallback for csize, and only sizes above -1 produce maxLength.
                int size = StringTools.FK(GetAttribute(element, "odata:csize", i), -1);

                string description = GetAttribute(element, "odata:cdescription", i);

                schema.Q(name).a();
                schema.D("description", description);

                MapDataType(dataType, typeInfo);

                schema.D("type", typeInfo[0]);

                if (typeInfo[1] != null)
                {
                    schema.D("format", typeInfo[1]);
                }

                if (size > -1)
                {
                    schema.r("maxLength", StringTools.KZ(size), false);
                }

                // A column is required when it is a key or is not nullable; a nullable key column
                // is therefore still listed.
                if (!(isNullable && !isKey))
                {
                    if (required == null)
                    {
                        required = new JsonTextBuilder();
                        required.r();
                    }

                    required.w(name);
                }

                schema.C();

                if (isKey)
                {
                    ListAddProxy.R<object, ArrayList>(keyNames, name, 572, 607);
                    ListAddProxy.R<object, ArrayList>(keyTypes, dataType, 100, 7);
                }
            }

            schema.C();
            if (required != null)
            {
                required.H();
                schema.Q("required").C(nXk.Y<object>(required, 245, '¸'));
            }

            schema.C();
            // The schema is stored in definitions under the table name, which every $ref below
            // points to as #/definitions/{table}.
            definitions.r(table, nXk.Y<object>(schema, 1022, 'γ'), false);

            JsonTextBuilder path = new JsonTextBuilder();
            path.a();

            // First pass builds the /table entry. get and post are offered for both kinds; delete
            // and put appear here only for singletons, which have no keyed path.
            for (int i = 0; i < methods.Length; i++)
            {
                if (StringTools.Fg(methods[i], "get"))
                {
                    // The list operation documents the OData query options $select, $orderby,
                    // $top, $skip, $count and $filter as query parameters.
                    path.Q("get").a();
                    path.D("summary", TwoPartConcatProxy.B<string, string>("Return ", table, 'ˍ', 733));
                    path.D("description", RvB.J<string, string, string>("Returns records from the ", table, " entity that match the specified query parameters.  All records will be returned when no parameters are specified.", 'ơ', 407));

                    path.Q("tags").r().w(table).H();

                    path.D("operationId", TwoPartConcatProxy.B<string, string>("getAll", table, 'ʪ', 698));

                    path.Q("parameters").r();
                    path.a().D("name", "$select").D("in", "query").D("type", "string").D("description", "A comma-separated list of properties to include in the results. When this field is left empty, all properties will be returned.").C();

                    path.a().D("name", "$orderby").D("in", "query").D("type", "string").D("description", "Order the results by this property in ascending or descending order.  Example for ascending: 'Name ASC' Example for descending: 'Name DESC'").C();
                    path.a().D("name", "$top").D("in", "query").D("type", "integer").D("description", "The number of results to return.").C();
                    path.a().D("name", "$skip").D("in", "query").D("type", "integer").D("description", "This is the offset of results to skip when returning results.").C();
                    path.a().D("name", "$count").D("in", "query").D("type", "boolean").D("description", "When set, the results will return a count of results and not the actual results.").C();
                    path.a().D("name", "$filter").D("in", "query").D("type", "string").D("description", "Use this to filter the results by specific property values. For example, you can use the following filter to retrieve records with the name 'John': $filter=Name eq 'John'").C();

                    path.H();

                    path.Q("responses").a();
                    path.Q("200").a();
                    path.D("description", TwoPartConcatProxy.B<string, string>(table, " response", 'Ǽ', 492));

                    path.Q("schema").a();
                    path.D("type", "object").Q("properties").a();
                    // With t at or below uk.cou, the items array sits at d.results; otherwise it
                    // sits at value.
                    if (t <= uk.cou)
                    {
                        path.Q("d").a().D("type", "object").Q("properties").a().Q("results");
                    }
                    else
                    {
                        path.Q("value");
                    }

                    path.a().D("type", "array").Q("items").a().D("$ref", TwoPartConcatProxy.B<string, string>("#/definitions/", table, 'φ', 982)).C().C();

                    // Matches the two extra levels of the d.results wrapper, so the closing
                    // sequence that follows is the same for both layouts.
                    if (t <= uk.cou)
                    {
                        path.C().C();
                    }

                    path.C().C().C();
                    path.r("default", DefaultResponse, false);
                    path.C();

                    AddSecurity(path);
                    path.C();
                }
                else if (StringTools.Fg(methods[i], "post"))
                {
                    // POST takes the entity in a required body parameter and answers 201 with the
                    // entity schema, wrapped in d for older versions.
                    path.Q("post").a();
                    path.D("summary", TwoPartConcatProxy.B<string, string>("Create ", table, '͗', 839));
                    path.D("description", RvB.J<string, string, string>("Creates a new ", table, " object with the specified parameters.", '!', 23));
                    path.Q("tags").r().w(table).H();
                    path.D("operationId", TwoPartConcatProxy.B<string, string>("create", table, 'ɍ', 605));
                    path.Q("parameters").r().a();
                    path.D("name", table).D("in", "body").r("required", "true", false).D("description", RvB.J<string, string, string>("The ", table, " entity to post", 'ǫ', 477));

                    path.Q("schema").a().D("$ref", TwoPartConcatProxy.B<string, string>("#/definitions/", table, 'º', 170)).C();
                    path.C().H();

                    path.Q("responses").a();
                    path.Q("201").a();
                    path.D("description", TwoPartConcatProxy.B<string, string>(table, " created", 'ϡ', 1009));

                    path.Q("schema").a();
                    if (t <= uk.cou)
                    {
                        path.D("type", "object").Q("properties").a().Q("d").a();
                    }

                    path.D("$ref", TwoPartConcatProxy.B<string, string>("#/definitions/", table, 'ˆ', 726));

                    if (t <= uk.cou)
                    {
                        path.C().C();
                    }

                    path.C().C();
                    path.r("default", DefaultResponse, false);
                    path.C();

                    AddSecurity(path);
                    path.C();
                }
                else if (isSingleton && StringTools.Fg(methods[i], "delete"))
                {
                    path.Q("delete").a();
                    path.D("summary", TwoPartConcatProxy.B<string, string>("Delete ", table, 'ɀ', 592));
                    path.D("description", RvB.J<string, string, string>("Deletes the specified ", table, " object.", 'Q', 103));
                    path.Q("tags").r().w(table).H();
                    path.D("operationId", TwoPartConcatProxy.B<string, string>("delete", table, '̃', 787));
                    path.Q("parameters").r().H();
                    path.Q("responses").a();
                    path.Q("204").a().D("description", TwoPartConcatProxy.B<string, string>(table, " deleted", 'Ǡ', 496)).C();
                    path.r("default", DefaultResponse, false);
                    path.C();

                    AddSecurity(path);
                    path.C();
                }
                else if (isSingleton && StringTools.Fg(methods[i], "put"))
                {
                    path.Q("put").a();
                    path.D("summary", TwoPartConcatProxy.B<string, string>("Update ", table, 'ƙ', 393));
                    path.D("description", RvB.J<string, string, string>("Updates the specified ", table, " object.", 'Ʋ', 388));
                    path.Q("tags").r().w(table).H();
                    path.D("operationId", TwoPartConcatProxy.B<string, string>("update", table, 'á', 241));
                    path.Q("parameters").r();
                    path.a().D("name", table).D("in", "body").r("required", "true", false).D("description", RvB.J<string, string, string>("The ", table, " entity to update.", 'ə', 623));

                    path.Q("schema").a().D("$ref", TwoPartConcatProxy.B<string, string>("#/definitions/", table, 'Þ', 206)).C().C();

                    path.H();

                    path.Q("responses").a();
                    path.Q("204").a().D("description", TwoPartConcatProxy.B<string, string>(table, " updated", 'ƕ', 389)).C();
                    path.r("default", DefaultResponse, false);
                    path.C();

                    AddSecurity(path);
                    path.C();
                }
            }

            path.C();

            // The /table entry is stored even when none of the methods matched, and it then holds
            // no operations.
            paths.r(TwoPartConcatProxy.B<string, string>("/", table, 'ϫ', 1019), nXk.Y<object>(path, 61, 'p'), false);

            // Each get in methods adds a /table/$count path that answers with the count as plain
            // text; the path builder is reused after O().
            for (int i = 0; i < methods.Length; i++)
            {
                if (!StringTools.Fg(methods[i], "get"))
                {
                    continue;
                }

                path.O().a().Q("get").a();
                path.D("summary", TwoPartConcatProxy.B<string, string>("Return count of ", table, 'ɕ', 581));
                path.D("description", RvB.J<string, string, string>("Returns count of records from the ", table, " entity that match the specified query parameters.  All count will be returned when no parameters are specified.", 'Ɉ', 638));
                path.Q("tags").r().w(table).H();
                path.D("operationId", RvB.J<string, string, string>("get", table, "Count", 'ʦ', 656));
                path.Q("parameters").r();
                path.a().D("name", "$filter").D("in", "query").D("type", "string").D("description", "Use this to filter the results by specific property values. For example, you can use the following filter to retrieve records with the name 'John': $filter=Name eq 'John'").C();

                path.H();

                path.Q("produces").r().w("text/plain; charset=utf-8").H();

                path.Q("responses").a();
                path.Q("200").a();
                path.D("description", "The count");
                path.Q("schema").a().D("type", "string").D("format", "int32").C().C();
                path.r("default", DefaultResponse, false);
                path.C();

                AddSecurity(path);
                path.C();
                path.C();

                paths.r(RvB.J<string, string, string>("/", table, "/$count", 'Ɋ', 636), nXk.Y<object>(path, 76, '\u0001'), false);
            }

            // Singletons and tables without key columns stop here and get no keyed path.
            if (isSingleton || !(keyNames.x() > 0))
            {
                return;
            }

            // Builds the OData key segment: one key gives /Orders('{Id}'), and several keys are
            // named, as in /Orders(A='{A}',B='{B}'). Each segment ends in a comma, which the trim
            // after the loop removes before ")" is added.
            string keyPath = RvB.J<string, string, string>("/", table, "(", 'ǻ', 461);

            // Holds one path parameter per key, typed from that key's column data type, and is
            // spliced into each keyed operation.
            JsonTextBuilder keyParameters = new JsonTextBuilder();

            for (int i = 0; i < keyNames.x(); i++)
            {
                string keyName = keyNames.x(i);

                keyParameters.a();
                keyParameters.D("name", keyName).D("in", "path").D("description", TwoPartConcatProxy.B<string, string>("The key ", keyName, 'ɲ', 610)).r("required", "true", false);

                MapDataType(keyTypes.x(i), typeInfo);

                keyParameters.D("type", typeInfo[0]);
                if (typeInfo[1] != null)
                {
                    keyParameters.D("format", typeInfo[1]);
                }

                keyParameters.C();
                if (keyNames.x() > 1)
                {
                    keyPath = RvB.J<string, string, string>(keyPath, keyName, "=", 'γ', 901);
                }

                keyPath = FL.t<string, string, string, string>(keyPath, "'{", keyName, "}',", 639, 'ȫ');
            }

            keyPath = TwoPartConcatProxy.B<string, string>(Ek.M(keyPath, 0, aR.h<string>(keyPath, 'ʶ', '˓') - 1), ")", '˼', 748);

            path.O().a();

            // Second pass builds the keyed path with get, delete and put; post has no keyed form.
            for (int i = 0; i < methods.Length; i++)
            {
                if (StringTools.Fg(methods[i], "get"))
                {
                    path.Q("get").a();
                    path.D("summary", TwoPartConcatProxy.B<string, string>("Return a single ", table, 'ā', 273));
                    path.D("description", RvB.J<string, string, string>("Returns a single ", table, " object using the specified key.", '\u0094', 162));
                    path.Q("tags").r().w(table).H();
                    path.D("operationId", TwoPartConcatProxy.B<string, string>("get", table, '«', 187));
                    path.Q("parameters").r();
                    path.C(nXk.Y<object>(keyParameters, 490, 'Ƨ'));

                    // Apart from the keys, the single-record get accepts only $select.
                    path.a().D("name", "$select").D("in", "query").D("type", "string").D("description", "Select structural property").C();

                    path.H();
                    path.Q("responses").a();
                    path.Q("200").a();
                    path.D("description", TwoPartConcatProxy.B<string, string>(table, " response", 'Ȭ', 572));
                    path.Q("schema").a();
                    if (t <= uk.cou)
                    {
                        path.D("type", "object").Q("properties").a().Q("d").a();
                    }

                    path.D("$ref", TwoPartConcatProxy.B<string, string>("#/definitions/", table, 'ƃ', 403));

                    if (t <= uk.cou)
                    {
                        path.C().C();
                    }

                    path.C().C();
                    path.r("default", DefaultResponse, false);
                    path.C();

                    AddSecurity(path);
                    path.C();
                }
                else if (StringTools.Fg(methods[i], "delete"))
                {
                    path.Q("delete").a();
                    path.D("summary", TwoPartConcatProxy.B<string, string>("Delete ", table, 'ɕ', 581));
                    path.D("description", RvB.J<string, string, string>("Deletes the specified ", table, " object.", 'ë', 221));
                    path.Q("tags").r().w(table).H();
                    path.D("operationId", TwoPartConcatProxy.B<string, string>("delete", table, 'ͯ', 895));
                    path.Q("parameters").r();
                    path.C(nXk.Y<object>(keyParameters, 487, 'ƪ'));

                    path.H();

                    path.Q("responses").a();
                    path.Q("204").a().D("description", TwoPartConcatProxy.B<string, string>(table, " deleted", 'ʉ', 665)).C();
                    path.r("default", DefaultResponse, false);
                    path.C();

                    AddSecurity(path);
                    path.C();
                }
                else if (StringTools.Fg(methods[i], "put"))
                {
                    path.Q("put").a();
                    path.D("summary", TwoPartConcatProxy.B<string, string>("Update ", table, 'ƪ', 442));
                    path.D("description", RvB.J<string, string, string>("Updates the specified ", table, " object.", '̪', 796));
                    path.Q("tags").r().w(table).H();
                    path.D("operationId", TwoPartConcatProxy.B<string, string>("update", table, '̯', 831));
                    path.Q("parameters").r();
                    path.C(nXk.Y<object>(keyParameters, 85, '\u0018'));

                    path.a().D("name", table).D("in", "body").r("required", "true", false).D("description", RvB.J<string, string, string>("The ", table, " entity to update.", 'ϲ', 964));

                    path.Q("schema").a().D("$ref", TwoPartConcatProxy.B<string, string>("#/definitions/", table, 'Ê', 218)).C().C();

                    path.H();

                    // The keyed put lists both a 200 response with the entity and a 204 response.
                    path.Q("responses").a();
                    path.Q("200").a();
                    path.D("description", TwoPartConcatProxy.B<string, string>("EntitySet ", table, '̅', 789));
                    path.Q("schema").a();
                    if (t <= uk.cou)
                    {
                        path.D("type", "object").Q("properties").a().Q("d").a();
                    }

                    path.D("$ref", TwoPartConcatProxy.B<string, string>("#/definitions/", table, 'ə', 585));

                    if (t <= uk.cou)
                    {
                        path.C().C();
                    }

                    path.C().C();

                    path.Q("204").a().D("description", TwoPartConcatProxy.B<string, string>(table, " updated", '˴', 740)).C();

                    path.r("default", DefaultResponse, false);
                    path.C();

                    AddSecurity(path);
                    path.C();
                }
            }

            path.C();

            paths.r(keyPath, path.ToString(), false);

            // Each get also adds a keyPath/{propertyName}/$value path that returns one property
            // value as plain text.
            for (int i = 0; i < methods.Length; i++)
            {
                if (!StringTools.Fg(methods[i], "get"))
                {
                    continue;
                }

                path.O().a().Q("get").a();
                path.D("summary", "Return specified property value of specified " + table);
                path.D("description", "Returns property value of " + table + " object using the specified key and property name.");
                path.Q("tags").r().w(table).H();
                path.D("operationId", "get" + table + "Property");
                path.Q("parameters").r();
                path.C(keyParameters.ToString());

                path.a().D("name", "propertyName").D("in", "path").D("type", "string").D("description", "The property name").r("required", "true", false).C();

                path.H();
                path.Q("produces").r().w("text/plain; charset=utf-8").H();
                path.Q("responses").a();
                path.Q("200").a();
                path.D("description", "The property value");
                path.Q("schema").a().D("type", "string").C().C();
                path.r("default", DefaultResponse, false);
                path.C();

                AddSecurity(path);
                path.C();
                path.C();

                paths.r(keyPath + "/{propertyName}/$value", path.ToString(), false);
            }
        }

        /// <summary>
        /// Writes the bytes to the output object in context.cub when one is present. Null or empty
        /// content skips the write, but R() is still called. Any exception is rethrown as a ua with
        /// code mirorel:swagger_definition, with the text from vk.L appended.
        /// </summary>
        private void WriteResponse(nnH context, byte[] content)
        {
            try
            {
                Eg output = (Eg)context.cub;
                if (output != null)
                {
                    if (content != null && content.Length > 0)
                    {
                        output.c(content);
                    }

                    output.R();
                }
            }
            catch (Exception ex)
            {
                throw new ua("mirorel:swagger_definition", TwoPartConcatProxy.B<string, string>("Unable to write an Swagger definition to the response stream. The write failed because of the following error. ", vk.L(ex), 'ň', 344));
            }
        }

        /// <summary>
        /// Appends a security list with one requirement per scheme defined in Io (basic,
        /// authtoken_header and authtoken_query), each with no scopes. In Swagger, separate entries
        /// are alternatives, so any one of them satisfies the operation. Callers invoke this after
        /// the responses, while the operation is still being built.
        /// </summary>
        private static void AddSecurity(JsonTextBuilder operation)
        {
            operation.Q("security").r();

            operation.a().Q("basic").r().H().C();

            operation.a().Q("authtoken_header").r().H().C();

            operation.a().Q("authtoken_query").r().H().C();

            operation.H();
        }

        /// <summary>
        /// Returns the value at the given position of a multi-valued attribute as text. It returns
        /// null when the element is null, the name is empty, the index is negative or past the
        /// list, the attribute is not a p, the value is null, or any exception occurs. For example,
        /// three columns with only two csize values yield null for the third.
        /// </summary>
        private static string GetAttribute(IFeedElement element, string name, int index)
        {
            try
            {
                if (!(element == null || StringTools.jd(name) || index < 0))
                {
                    object values = element.xU(name, false);
                    if (values is p && index < ((p)values).R())
                    {
                        object value = ((p)values).e(index);
                        if (value != null)
                        {
                            return nXk.Y<object>(value, 465, 'Ɯ');
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return null;
        }

        /// <summary>
        /// Maps a data type name to a Swagger type and format. int maps to integer/int32, long to
        /// integer/int64, double to number/double, bool or boolean to boolean, decimal to number
        /// without format, date to string/date, and datetime to string/date-time; anything else
        /// becomes string with no format.
        /// </summary>
        private static void MapDataType(string dataType, string[] typeInfo)
        {
            string type = "string";
            string format = null;

            if (StringTools.Fg(dataType, "int"))
            {
                type = "integer";
                format = "int32";
            }
            else if (StringTools.Fg(dataType, "long"))
            {
                type = "integer";
                format = "int64";
            }
            else if (StringTools.Fg(dataType, "double"))
            {
                type = "number";
                format = "double";
            }
            else if (StringTools.Fg(dataType, "boolean") || StringTools.Fg(dataType, "bool"))
            {
                type = "boolean";
            }
            else if (StringTools.Fg(dataType, "decimal"))
            {
                type = "number";
            }
            else if (StringTools.Fg(dataType, "date"))
            {
                format = "date";
            }
            else if (StringTools.Fg(dataType, "datetime"))
            {
                format = "date-time";
            }

            // Both slots are always overwritten, so the reused buffer never carries a format over
            // from an earlier column.
            typeInfo[0] = type;
            typeInfo[1] = format;
        }
    }
}
