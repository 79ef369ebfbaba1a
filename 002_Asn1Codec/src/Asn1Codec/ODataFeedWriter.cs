/*
 * Writes query results as an OData Atom XML response: a whole feed of entries, or a single entry
 * when the output is marked FormatAsEntry. SetResponseHeaders runs first and prepares the shared
 * state: the base URI, the entity name, the select map, the parameter aliases and types, the key
 * names and the top count. WriteEntry then builds each entry's XML from that state and buffers it,
 * flushing in batches. CompleteWriting closes the feed or emits the single stored entry. The HTTP
 * status and any Location header are set once, just before the first flush, from the request
 * method and the key of the entries built so far.
 */
namespace Asn1Codec {
    internal class ODataFeedWriter : ODataResponseWriter {
        /// <summary>
        /// Query value that SetResponseHeaders turns into baseUri, the prefix for feed ids, entry
        /// ids and next-page links.
        /// </summary>
        private const string LinkKey = "odata:link";
        protected internal FeedElement Query;
        /// <summary>
        /// Holds the one entry allowed in single-entry mode, with its XML declaration;
        /// WriteFeedFooter writes it only after every entry has been seen.
        /// </summary>
        private string entryXml;
        protected internal string baseUri;
        protected internal string entityName;
        /// <summary>
        /// True in single-entry mode, and set again after an error body is written. It stops the
        /// feed header and footer and makes a second entry throw.
        /// </summary>
        protected internal bool isComplete;
        private string httpMethod;
        /// <summary>
        /// Maps the path part of each requested select column to the column as given. A "*" key
        /// selects every property, and an empty map means no filtering.
        /// </summary>
        protected internal ObjectHashtable selectMap;
        /// <summary>
        /// Holds the parenthesised key of the entry built last, such as "(5)". It is reused for the
        /// entry id, the edit link and the POST Location header.
        /// </summary>
        protected internal TextBuilder filterWriter;
        internal string keyExpression;
        protected internal ObjectHashtable parameters;
        /// <summary>
        /// Key property names with any prefix up to ':' removed. Null entries are skipped when the
        /// key is built.
        /// </summary>
        private TypedStack<string> keyNames;
        /// <summary>
        /// Entries buffered since the last flush; it goes back to zero after each batch is flushed.
        /// </summary>
        protected internal int entryCount;
        /// <summary>
        /// Counts every entry passed to WriteEntryOrKey, starting at 1. It stands in for the key
        /// when an entry has no key names or a key value is null.
        /// </summary>
        protected internal int entryIndex;
        /// <summary>
        /// Starts at -1. Only the value 0 suppresses entries, so any other value, -1 included, lets
        /// them through.
        /// </summary>
        protected internal int topCount;
        /// <summary>
        /// Makes sure the response status is decided only once, before the first flush or the error
        /// body.
        /// </summary>
        protected internal bool headerWritten;
        /// <summary>
        /// True when there is no select map and HasWildcardProjection accepts the operation.
        /// Properties then come from the item itself and keep their own names, not from the
        /// parameter map.
        /// </summary>
        protected internal bool isKeyLookup;
        /// <summary>
        /// Used only as a flag: it is set once the single entry has been stored in entryXml.
        /// </summary>
        private execmodel.Debug.AssertState entryState;
        internal string typeTerm;
        internal bool isMultiple;
        internal bool isSingleton;
        internal ObjectStack2 entitySet;
        internal bool isSkipped;
        internal bool isFlagged;
        internal int totalCount;

        /// <summary>
        /// Starts the feed here if no entry started it, so an empty result still gets a feed header
        /// before the footer.
        /// </summary>
        public override void CompleteWriting(RequestContext context) {
            if (!base.IsStarted && !isComplete) {
                StartFeed(context, null);
            }
            this.WriteFeedFooter(context);
        }

        /// <summary>
        /// Must run before any entry is written, because every later method reads the state it sets
        /// up. The work goes in this order: mode, operation, base URI, namespace attributes, select
        /// map, parameters, key names and top count.
        /// </summary>
        public override void SetResponseHeaders(RequestContext context) {
            base.SetResponseHeaders(context);
            // The FormatAsEntry marker in the output switches the writer to single-entry mode.
            if (Utilities2.ContainsLine("FormatAsEntry", context.output)) {
                isComplete = true;
            }
            if (Query == null) {
                Query = context.GetCurrentItem();
            }
            httpMethod = Query.Y("");
            // An operation comes from the keyword that the output object holds, if there is one.
            // Otherwise it is looked up by the query's _opname.
            if (context.output.V.E() > 0) {
                KeywordBase keyword = (KeywordBase)context.output.V.o();
                if (keyword != null) {
                    CurrentOperation = keyword.GetInfo();
                }
            } else {
                string operationName = Query.nt("_opname", false);
                if (operationName != null) {
                    CurrentOperation = (OperationInfo)context.output.Operations.Get(operationName);
                }
            }
            // The base URI is set up only when the query carries the title annotation.
            if (Query != null && Query.Y(TitleAnnotation) != null) {
                this.entityName = Query.Y(TitleAnnotation);
                baseUri = Query.Y(LinkKey);
                if (baseUri == null) {
                    baseUri = "";
                }
                int resourceEnd = StringIndexer.N<string, string>(baseUri, ".rsc", 467, 419);
                if (resourceEnd > -1) {
                    baseUri = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(ByteConverter.Substring(baseUri, 0, resourceEnd + 4), "/", 300, 'ĕ');
                }
                // When a user is found in the request path, a user segment is added, so
                // "…svc.rsc/" becomes "…svc.rsc/@u1/".
                string userName = RestrictKeyword.ExtractUserFromPath(ContextHolder.J());
                if (!StringUtil.aR(userName)) {
                    baseUri = ParameterHandlerBase.ConcatStrings<string, string, string, string>(baseUri, "@", userName, "/", 'ĉ', 288);
                }
            }
            // In single-entry mode there is no feed element to hold the namespace declarations.
            // They are collected in ResponseWriter, and BuildEntryXml inserts them into the
            // opening entry tag.
            if (isComplete && ResponseWriter != null) {
                ResponseWriter.Append("").Append(GetDataNamespace()).Append("\"");
                ResponseWriter.Append("").Append(AtomNamespace).Append("\"");
                ResponseWriter.Append("").Append(this.GetMetadataNamespace()).Append("\"");
                ResponseWriter.Append("").Append("http://ops.example/ns?Ops/v2/").Append("\"");
                ResponseWriter.Append("").Append(Utilities2.XmlEscape(baseUri)).Append("\"");
            }
            // Each select column is keyed by the path part of its alias when one is known, and by
            // its own path part otherwise. parameters is filled only further down, so on a first
            // call no alias is found and the raw column is used.
            string select = Query.nt("odata:select", true);
            if (!Utilities2.IsEmpty(select)) {
                string[] columns = StringUtil.Fd(select, true);
                for (int i = 0; i < columns.Length; i++) {
                    string column = GetParameterValue(MelmeTro.includes.infoModal_rst.GetPathPart<string>(columns[i], 256, 311));
                    if (Utilities2.IsEmpty(column)) {
                        column = columns[i];
                    }
                    selectMap.Put(MelmeTro.includes.infoModal_rst.GetPathPart<string>(column, 300, 283), columns[i]);
                }
            }
            // The check uses selectMap after it has been filled above, so any $select turns key
            // lookup off.
            isKeyLookup = selectMap.GetCount() <= 0 && HasWildcardProjection(CurrentOperation);
            // For a known operation, each attribute adds an alias and a type to parameters under
            // the path part of its name. An empty alias falls back to the name itself, and
            // attributes marked IncludeHidden become key names.
            if (CurrentOperation != null && !isKeyLookup) {
                for (int i = 0; i < CurrentOperation.attributes.GetCount(); i++) {
                    CompileOptions attribute = (CompileOptions)CurrentOperation.attributes.ReadAt(i);
                    string name = attribute.Separator;
                    string value = attribute.Footer;
                    if (StringUtil.aR(value)) {
                        value = name;
                    }
                    string edmType = attribute.Filter;
                    parameters.Put(MelmeTro.includes.infoModal_rst.GetPathPart<string>(name, 524, 571), new ODataFeedWriter.NameValue(value, edmType));
                    if (attribute.IncludeHidden) {
                        EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(keyNames, name, 772, '̒');
                    }
                }
            } else {
                // Without operation attributes, the key names are taken from the query's odata:key
                // values, numbered from 1 through the count.
                if (Query.B("odata:key") > 0) {
                    int keyCount = Query.B("odata:key");
                    for (int i = 1; i <= keyCount; i++) {
                        EvdeFen.Functions.SIGN.AddToList<System.Collections.ArrayList, object>(keyNames, Query.w("odata:key", i), 1011, 'ϥ');
                    }
                }
            }
            // Removes a namespace prefix, so "ns:Id" becomes "Id", to match the property names on
            // the items.
            for (int i = 0; i < keyNames.GetCount(); i++) {
                string keyName = keyNames.ReadAt(i);
                if (keyName != null && ResponseState.FindCharIndex<string>(keyName, ':', '̠', '̜') > -1) {
                    keyNames[i] = ByteConverter.SubstringFrom(keyName, ResponseState.FindCharIndex<string>(keyName, ':', 'ʔ', 'ʨ') + 1);
                }
            }
            topCount = StringUtil.rW(Query.Y("odata:top"), -1);
        }

        /// <summary>
        /// The first entry starts the feed header, unless the writer is in single-entry mode.
        /// </summary>
        public override void WriteEntry(RequestContext context, FeedElement item) {
            if (!base.IsStarted && !isComplete) {
                StartFeed(context, item);
            }
            bool write = true;
            if (topCount == 0) {
                write = false;
            }
            if (write) {
                WriteEntryOrKey(context, item);
            }
        }

        /// <summary>
        /// Rebuilds filterWriter and keyExpression for one item. For example, integer keys Id=5 and
        /// Rev=2 give "(5,2)" and "5,2", and with no key names the third entry gives "(3)". Entries
        /// must be built one at a time, because both buffers are overwritten on each call.
        /// </summary>
        protected internal void BuildKeyExpression(FeedElement item) {
            filterWriter.SetLength(0);
            filterWriter.Append("(");
            this.keyExpression = "";
            int keyCount = 0;
            // Only non-null key names count. The count decides whether string-typed keys need a
            // "name=" prefix.
            for (int i = 0; i < keyNames.GetCount(); i++) {
                if (keyNames.ReadAt(i) != null) {
                    keyCount++;
                }
            }
            if (keyCount > 0) {
                for (int i = 0; i < keyNames.GetCount(); i++) {
                    string keyName = keyNames.ReadAt(i);
                    if (keyName == null) {
                        continue;
                    }
                    string keyValue = item.Y(keyName);
                    // A missing key value becomes the entry's index, so the entry still gets a
                    // usable key.
                    if (keyValue == null) {
                        keyValue = ColumnVisitor.ConcatToString<object, object>("", this.entryIndex, 668, 720);
                    }
                    if (!Utilities2.IsEmpty(this.keyExpression)) {
                        this.keyExpression = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(this.keyExpression, ",", 740, '˝');
                        filterWriter.Append(",");
                    }
                    this.keyExpression = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(this.keyExpression, keyValue, 40, '\u0011');
                    string keyType = GetParameterType(MelmeTro.includes.infoModal_rst.GetPathPart<string>(keyName, 907, 956));
                    // String-typed keys, and keys with no type, are quoted and XML-escaped, and in
                    // a composite key they are written as name=value. Other types are written as
                    // they are.
                    if (Utilities2.IsEmpty(keyType) || MelmeTro.unauth_rst.StringsEqual<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(keyType, 961, 1014), "string", 10, 119)) {
                        if (keyCount > 1) {
                            filterWriter.Append(keyName).Append("=");
                        }
                        filterWriter.Append(MessageFormatter.y<string, string, string>("'", Utilities2.XmlEscape(keyValue), "'", '\u001A', 54));
                    } else {
                        filterWriter.Append(keyValue);
                    }
                }
            } else {
                this.keyExpression = "" + this.entryIndex;
                filterWriter.Append(this.keyExpression);
            }
            filterWriter.Append(")");
        }

        /// <summary>
        /// Maps a parameter's type name to an EDM type name, choosing the old or new constant by
        /// whether ODataVersion is below Version4. Unknown types, and parameters with no type, map
        /// to the string type.
        /// </summary>
        protected internal string ToEdmType(string name) {
            string type = GetParameterType(name);
            string edmType;
            if (type == null || MelmeTro.unauth_rst.StringsEqual<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(type, 399, 440), "string", 774, 891)) {
                edmType = this.ODataVersion < Version4 ? EdmString : TypeNameString;
            } else {
                type = MelmeTro.includes.infoModal_rst.GetPathPart<string>(type, 539, 556);
                // From version 4 on, "date" gets the date-only type. Below version 4, "date" falls
                // through to the date-time type in the next branch.
                if (this.ODataVersion >= Version4 && MelmeTro.unauth_rst.StringsEqual<string, string>(type, "date", 229, 152)) {
                    edmType = TypeNameDate;
                } else if (MelmeTro.unauth_rst.StringsEqual<string, string>(type, "datetime", 1021, 896) || MelmeTro.unauth_rst.StringsEqual<string, string>(type, "date", 679, 730)) {
                    edmType = this.ODataVersion < Version4 ? EdmDateTime : TypeNameDateTimeOffset;
                } else if (MelmeTro.unauth_rst.StringsEqual<string, string>(type, "int", 560, 589) || MelmeTro.unauth_rst.StringsEqual<string, string>(type, "integer", 18, 111)) {
                    edmType = this.ODataVersion < Version4 ? EdmInt32 : TypeNameInt32;
                } else if (MelmeTro.unauth_rst.StringsEqual<string, string>(type, "bool", 811, 854) || MelmeTro.unauth_rst.StringsEqual<string, string>(type, "boolean", 514, 639)) {
                    edmType = this.ODataVersion < Version4 ? EdmBoolean : TypeNameBoolean;
                } else if (MelmeTro.unauth_rst.StringsEqual<string, string>(type, "double", 565, 584)) {
                    edmType = this.ODataVersion < Version4 ? EdmDouble : TypeNameDouble;
                } else if (MelmeTro.unauth_rst.StringsEqual<string, string>(type, "decimal", 507, 390)) {
                    edmType = this.ODataVersion < Version4 ? EdmDecimal : TypeNameDecimal;
                } else if (MelmeTro.unauth_rst.StringsEqual<string, string>(type, "binary", 333, 304) || MelmeTro.unauth_rst.StringsEqual<string, string>(type, "base64binary", 88, 37) || MelmeTro.unauth_rst.StringsEqual<string, string>(type, "hexbinary", 360, 277)) {
                    edmType = this.ODataVersion < Version4 ? EdmBinary : TypeNameBinary;
                } else if (type.Equals("guid")) {
                    edmType = this.ODataVersion < Version4 ? EdmGuid : TypeNameGuid;
                } else {
                    edmType = this.ODataVersion < Version4 ? EdmString : TypeNameString;
                }
            }
            return edmType;
        }

        /// <summary>
        /// The status has to be set before the first bytes go out. That flush may come from the
        /// 150-entry batch in WriteEntryOrKey, not only from the footer.
        /// </summary>
        protected internal override void FlushResponse(RequestContext context) {
            if (!headerWritten) {
                this.WriteResponseHeaders(context);
                headerWritten = true;
            }
            base.FlushResponse(context);
        }

        protected internal void WriteResponseHeaders(RequestContext context) {
            SetResponseStatus(context, false);
        }

        /// <summary>
        /// With failed set, the status becomes 400 unless the web response already has a status of
        /// 400 or more. On success the status follows the request method: POST gives 201 with a
        /// Location header, DELETE gives 204, and PUT, PATCH or MERGE give 200 or 204 only under
        /// version 4.
        /// </summary>
        protected internal virtual void SetResponseStatus(RequestContext context, bool failed) {
            if (failed) {
                WebContext webContext = ContextHolder.J();
                if (webContext == null || webContext.GetResponse().GetStatusCode() < 400) {
                    context.FindItem("_response").AG("statuscode", "400");
                }
            } else if (StringUtil.rP(httpMethod, "post")) {
                if (context.FindItem("") != null) {
                    if (filterWriter != null && filterWriter.Length > 0) {
                        // Location joins baseUri, the entity name and the key of the entry built
                        // last, such as ".../Orders(5)". It is left out when no key was built.
                        context.FindItem("").AG("Location", MessageFormatter2.r<object, object, object>(baseUri, this.entityName, filterWriter, 'ǁ', 'ǈ'));
                    }
                    context.FindItem("_response").AG("statuscode", "201");
                }
            } else if (StringUtil.rP(httpMethod, "put") || StringUtil.rP(httpMethod, "patch") || StringUtil.rP(httpMethod, "merge")) {
                if (context.FindItem("") != null) {
                    if (this.ODataVersion == Version4) {
                        // Under version 4, an update that wrote a body gets 200 and one with an
                        // empty buffer gets 204.
                        if (OutputBuffer != null && OutputBuffer.Length > 0) {
                            context.FindItem("_response").AG("statuscode", "200");
                        } else {
                            context.FindItem("_response").AG("statuscode", "204");
                        }
                    }
                }
            } else if (StringUtil.rP(httpMethod, "delete")) {
                if (context.FindItem("") != null) {
                    context.FindItem("_response").AG("statuscode", "204");
                }
            }
        }

        protected internal override void WriteErrorBody(RequestContext context, MelmeTro.MIRORELException error) {
            // An exception while setting the failure status is ignored, so the error body is still
            // written.
            try {
                if (!headerWritten) {
                    SetResponseStatus(context, true);
                    headerWritten = true;
                }
            } catch (System.Exception) {
            }
            base.WriteErrorBody(context, error);
            // Marking the writer complete means the footer will not close a feed. It writes the
            // stored single entry only if there is one.
            isComplete = true;
        }

        /// <summary>
        /// Writes the Atom feed prologue: xml:base, namespaces, title, an id made of baseUri plus
        /// the entity name, updated, optional operation info and a self link. The closing tag comes
        /// later from WriteFeedFooter.
        /// </summary>
        protected internal virtual void WriteFeedHeader(RequestContext context, FeedElement item) {
            OutputBuffer.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n");
            OutputBuffer.Append("<feed xmlns=\"http://www.w3.org/2005/Atom\" ");
            OutputBuffer.Append(MessageFormatter.y<string, string, string>("xml:base=\"", Utilities2.XmlEscape(baseUri), "\" ", 'Ʉ', 616));
            OutputBuffer.Append(MessageFormatter.y<string, string, string>("xmlns:m=\"", this.GetMetadataNamespace(), "\" ", 'ˀ', 748));
            OutputBuffer.Append("xmlns:info=\"http://ops.example/ns?Ops/v2/\" ");
            OutputBuffer.Append("").Append(GetDataNamespace()).Append("\"");
            OutputBuffer.Append(">\r\n");
            OutputBuffer.Append(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(IndentUnit, "<title type=\"text\">", 304, 'ĉ'));
            OutputBuffer.Append(this.entityName);
            OutputBuffer.Append("</title>\r\n");
            OutputBuffer.Append(MelmeTro.help.odata.pg_datevalueformatters_rst.ConcatStrings(new string[] { IndentUnit, "<id>", Utilities2.XmlEscape(baseUri), this.entityName, "/</id>\r\n" }, 230, 251));
            OutputBuffer.Append(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(IndentUnit, "<updated>", 579, 'ɺ'));
            // Uses the query's atom:updated value when present, and the current ISO timestamp
            // otherwise.
            if (Query.nt("atom:updated", true) == null) {
                OutputBuffer.Append(Utilities2.GetIsoTimestamp());
            } else {
                OutputBuffer.Append(Query.nt("atom:updated", true));
            }
            OutputBuffer.Append("</updated>\r\n");
            if (CurrentOperation != null) {
                OutputBuffer.Append(CurrentOperation.BuildInfoXml());
            }
            OutputBuffer.Append(MelmeTro.help.odata.pg_datevalueformatters_rst.ConcatStrings(new string[] { IndentUnit, "<link rel=\"self\" title=\"", this.entityName, "\" href=\"", this.entityName, "\" />\r\n" }, 933, 952));
            string count = "";
            string returnCount = Query.nt("odata:return_count", true);
            // Below version 4, the count element needs inlinecount=allpages. From version 4 on, it
            // depends on the odata:count value. In both cases a missing return count is written as
            // 0.
            if (this.ODataVersion < Version4) {
                string inlineCount = Query.nt("odata:inlinecount", true);
                if (StringUtil.rP(inlineCount, "allpages")) {
                    count = MessageFormatter.y<string, string, string>("<m:count>", returnCount == null ? "0" : returnCount, "</m:count>", 'Ɠ', 447);
                }
            } else {
                if (StringUtil.rg(Query.nt("odata:count", true), false)) {
                    count = "<m:count>" + (returnCount == null ? "0" : returnCount) + "</m:count>";
                }
            }
            if (!StringUtil.aR(count)) {
                OutputBuffer.Append(IndentUnit + count);
            }
        }

        /// <summary>
        /// The index goes up before the entry is built, so BuildKeyExpression sees 1 for the first
        /// entry.
        /// </summary>
        protected internal virtual void WriteEntryOrKey(RequestContext context, FeedElement item) {
            this.entryIndex++;
            if (isComplete) {
                // Single-entry mode keeps the first entry and defers it to the footer. A second
                // entry marks a server error and throws, because a key lookup must match exactly
                // one row.
                if (!entryState.IsEnabled) {
                    entryXml = "<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>";
                    entryXml = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(entryXml, this.BuildEntryXml(context, item), 681, 'ʐ');
                    entryState.IsEnabled = true;
                } else {
                    IsServerError = true;
                    throw new MelmeTro.MIRORELException("mirorel:dataservices", "Multiple entries found for key-based query.");
                }
            } else {
                OutputBuffer.Append(this.BuildEntryXml(context, item));
                entryCount++;
                // The buffer is flushed after every 151st entry, when entryCount passes 150, and
                // the count goes back to 0. This bounds memory for large feeds.
                if (entryCount > 150) {
                    this.FlushResponse(context);
                    entryCount = 0;
                }
            }
        }

        /// <summary>
        /// In feed mode, adds an optional next link, closes the feed and flushes. In single-entry
        /// mode it writes the stored entry, or nothing if no entry came.
        /// </summary>
        protected internal virtual void WriteFeedFooter(RequestContext context) {
            if (!isComplete) {
                string nextLink = this.GetNextPageLink(context);
                if (nextLink != null) {
                    // Bare ampersands in the link are escaped as &amp; so the href stays
                    // well-formed XML.
                    OutputBuffer.Append("<link rel=\"next\" href=\"").Append(ItemCollector2.ReplaceText<string, string, string>(nextLink, "&", "&amp;", 84, 28)).Append("\" />\r\n");
                }
                OutputBuffer.Append("</feed>\r\n");
                this.FlushResponse(context);
            } else if (entryState.IsEnabled) {
                OutputBuffer.Append(entryXml);
                this.FlushResponse(context);
            }
        }

        /// <summary>
        /// Server paging is active only with a positive page size. A next link is made when the
        /// rows returned fill a page. For example, skip 40, count 20 and page size 20 give
        /// $skip=60, while a count of 15 gives no link.
        /// </summary>
        protected internal string GetNextPageLink(RequestContext context) {
            int pageSize = StringUtil.rW(context.GetCurrentItem().nt("odata:serverpagingsize", true), 0);
            string link = null;
            if (pageSize > 0) {
                int skip = StringUtil.rW(context.GetCurrentItem().nt("odata:skip", true), 0);
                int count = StringUtil.rW(context.GetCurrentItem().nt("prov:count", true), 0);
                if (count >= pageSize) {
                    link = ReplaceQueryParameter("$skip", ColumnVisitor.ConcatToString<object, object>(skip + count, "", 590, 514));
                }
            }
            return link;
        }

        /// <summary>
        /// Returns the alias recorded for a parameter, or "" when the name is empty or unknown.
        /// </summary>
        protected internal string GetParameterValue(string name) {
            string value = "";
            if (!Utilities2.IsEmpty(name) && MelmeTro.includes.uiInputBox_rst.HasKey<System.Collections.Hashtable, object>(parameters, name, 709, 762)) {
                value = ((ODataFeedWriter.NameValue)parameters.Get(name)).Value;
            }
            return value;
        }

        /// <summary>
        /// Returns the type recorded for a parameter, or "" when the name is empty or unknown.
        /// ToEdmType treats that as string.
        /// </summary>
        protected internal string GetParameterType(string name) {
            string edmType = "";
            if (!Utilities2.IsEmpty(name) && MelmeTro.includes.uiInputBox_rst.HasKey<System.Collections.Hashtable, object>(parameters, name, 105, 86)) {
                edmType = ((ODataFeedWriter.NameValue)parameters.Get(name)).EdmType;
            }
            return edmType;
        }

        /// <summary>
        /// IsStarted is set before the header is written, so a failed header still counts as
        /// started. The error goes to WriteError and the header is not tried again.
        /// </summary>
        private void StartFeed(RequestContext context, FeedElement item) {
            base.IsStarted = true;
            try {
                WriteFeedHeader(context, item);
            } catch (MelmeTro.MIRORELException ex) {
                WriteError(context, ex);
            }
        }

        /// <summary>
        /// Builds the entity URL from the escaped baseUri and entity name. If the parameter is
        /// already in it, the parameter is cut out along with the character before it, then a
        /// separator and name=value are appended.
        /// </summary>
        private string ReplaceQueryParameter(string name, string value) {
            TextBuilder link = new TextBuilder();
            string url = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(Utilities2.XmlEscape(baseUri), Utilities2.XmlEscape(this.entityName), 623, 'ɖ');
            int start = StringIndexer.N<string, string>(url, name, 598, 550);
            // A match at position 0 is treated as not found, since the text is cut at start - 1.
            if (start > 0) {
                int end = XmlNamespaceDeclaration.E<string, string>(url, "&;", start + 1, 530, 618);
                link.Append(ByteConverter.Substring(url, 0, start - 1));
                if (end > start) {
                    link.Append(ByteConverter.SubstringFrom(url, end));
                }
            } else {
                link.Append(url);
            }
            if (ResponseState.FindCharIndex<string>(ValueHelper2.ConvertToString<object>(link, 'Ń', 352), '?', '\u0011', '-') > -1) {
                link.Append("&;");
            } else {
                link.Append("?");
            }
            link.Append(name).Append("=").Append(value);
            return link.ToString();
        }

        /// <summary>
        /// ResponseBuffer is reused and cleared for each entry, so the returned string must be
        /// taken before the next call. The key is built first because the title, the id and the
        /// edit link all use it.
        /// </summary>
        private string BuildEntryXml(RequestContext context, FeedElement item) {
            ResponseBuffer.SetLength(0);
            this.BuildKeyExpression(item);
            if (isComplete) {
                ResponseBuffer.Append("<entry");
                ResponseBuffer.Append(ValueHelper2.ConvertToString<object>(ResponseWriter, 'ȋ', 552));
                ResponseBuffer.Append(">\n");
            } else {
                ResponseBuffer.Append("<entry>\n");
            }
            ResponseBuffer.Append("<title>").Append(this.keyExpression).Append("</title>");
            ResponseBuffer.Append("<id>").Append(MessageFormatter.y<string, string, string>(Utilities2.XmlEscape(baseUri), Utilities2.XmlEscape(this.entityName), ValueHelper2.ConvertToString<object>(filterWriter, '̨', 779), 'Ý', 241)).Append("</id>");
            // A category element naming DatabaseName.entityName is added only when a database name
            // is set.
            if (DatabaseName != null && ValueHelper.MeasureStringLength<string>(DatabaseName, 417, 436) > 0) {
                ResponseBuffer.Append(MelmeTro.help.odata.pg_datevalueformatters_rst.ConcatStrings(new string[] { "<category term=\"", DatabaseName, ".", this.entityName, "\" scheme=\"" }, 785, 780)).Append(GetSchemeNamespace()).Append("\" />");
            }
            bool hasKey = false;
            // An edit link is written only if at least one key name has a non-empty value on this
            // item.
            for (int i = 0; i < keyNames.GetCount() && !hasKey; i++) {
                hasKey = !Utilities2.IsEmpty(keyNames.ReadAt(i)) && !Utilities2.IsEmpty(item.Y(keyNames.ReadAt(i)));
            }
            if (hasKey) {
                ResponseBuffer.Append("<link rel=\"edit\" title=\"").Append(this.entityName).Append("\" href=\"").Append(this.entityName).Append(ValueHelper2.ConvertToString<object>(filterWriter, 'Ƕ', 469)).Append("\"/>");
            }
            ResponseBuffer.Append("<content type=\"application/xml\">\n").Append("\t\t<m:properties>\n");
            ArrayListEnumerator names;
            // In a key lookup, every field of the item is written. Otherwise only the declared
            // parameters are written, in their map order.
            if (isKeyLookup) {
                names = item.P((string)null).N();
            } else {
                names = parameters.GetKeyList();
            }
            while (names.HasNext()) {
                string name = (string)names.Next();
                // With a select map, a property passes if "*" was selected or if the path part of
                // its alias was selected. Without one, every property passes.
                if (selectMap.GetCount() > 0) {
                    string selected = MelmeTro.includes.infoModal_rst.GetPathPart<string>(GetParameterValue(name), 645, 690);
                    if (MelmeTro.includes.uiInputBox_rst.HasKey<System.Collections.Hashtable, object>(selectMap, "*", 743, 728)) {
                        this.AppendProperty(item, name);
                    } else if (MelmeTro.includes.uiInputBox_rst.HasKey<System.Collections.Hashtable, object>(selectMap, selected, 209, 238)) {
                        this.AppendProperty(item, name);
                    }
                } else {
                    this.AppendProperty(item, name);
                }
            }
            ResponseBuffer.Append("\t\t</m:properties>\n");
            ResponseBuffer.Append("</content>\n");
            ResponseBuffer.Append("</entry>");
            return ResponseBuffer.ToString();
        }

        /// <summary>
        /// Writes one d: element. The value is looked up by the property's name, then by its alias.
        /// Outside key lookups, the element takes the alias as its name.
        /// </summary>
        private void AppendProperty(FeedElement item, string name) {
            string value = item.Y(name);
            if (value == null) {
                value = item.Y(GetParameterValue(name));
            }
            string edmType = ToEdmType(name);
            if (!isKeyLookup) {
                name = GetParameterValue(name);
            }
            ResponseBuffer.Append("<d:").Append(name);
            if (!Utilities2.IsEmpty(edmType)) {
                // An empty value of a non-string type is written as null. For example, an empty
                // boolean gives <d:Active m:type="…" m:null="true"/> and not an empty element.
                if (MelmeTro.unauth_rst.StringsEqual<string, string>("", value, 513, 636) && !MelmeTro.unauth_rst.StringsEqual<string, string>(edmType, this.ODataVersion < Version4 ? EdmString : TypeNameString, 10, 119)) {
                    value = null;
                }
                ResponseBuffer.Append(" m:type=\"").Append(edmType).Append("\"");
                if (value == null) {
                    ResponseBuffer.Append(" m:null=\"true\"");
                } else {
                    value = FormatValue(value, edmType, this.ODataVersion);
                }
            }
            if (value == null) {
                ResponseBuffer.Append("/>");
            } else {
                ResponseBuffer.Append(">").Append(Utilities2.XmlEscape(value)).Append("</d:").Append(name).Append(">");
            }
        }

        /// <summary>
        /// Reformats date and date-time values through FlexDate: date-only values with DateFormat,
        /// and all others with DateTimeFormat. Boolean values are normalised to "true" or "false",
        /// and other types are returned unchanged.
        /// </summary>
        public static string FormatValue(string value, string edmType, double version) {
            if (MelmeTro.unauth_rst.StringsEqual<string, string>(edmType, version < Version4 ? EdmDateTime : TypeNameDateTimeOffset, 207, 178) || MelmeTro.unauth_rst.StringsEqual<string, string>(edmType, TypeNameDate, 504, 389)) {
                FlexDate date = FlexDate.ParseCulture(value, false, RsaEncryptedKey.s(484, 'ǒ'));
                value = date.FormatWith(MelmeTro.unauth_rst.StringsEqual<string, string>(edmType, TypeNameDate, 572, 577) ? DateFormat : DateTimeFormat);
            } else if (MelmeTro.unauth_rst.StringsEqual<string, string>(edmType, version < Version4 ? EdmBoolean : TypeNameBoolean, 308, 329)) {
                value = StringUtil.rg(value, false) ? "true" : "false";
            }
            return value;
        }

        /// <summary>
        /// Starts in feed mode with no top limit (-1), empty buffers and maps, and no stored entry.
        /// SetResponseHeaders must fill these before any entry is written.
        /// </summary>
        public ODataFeedWriter() {
            entryState = new execmodel.Debug.AssertState();
            entryState.IsEnabled = false;
            Query = null;
            entryXml = "";
            baseUri = "";
            this.entityName = "";
            isComplete = false;
            httpMethod = null;
            selectMap = new ObjectHashtable();
            ResponseBuffer = new TextBuilder();
            ResponseWriter = new TextBuilder();
            filterWriter = new TextBuilder();
            this.keyExpression = "";
            parameters = new ObjectHashtable();
            keyNames = new TypedStack<string>();
            entryCount = 0;
            this.entryIndex = 0;
            topCount = -1;
            headerWritten = false;
            isKeyLookup = false;
        }

        /// <summary>
        /// A parameter's alias, used as the output element name and for select matching, together
        /// with its declared type, which ToEdmType maps to an EDM type.
        /// </summary>
        protected internal sealed class NameValue {
            public string Value;
            public string EdmType;
            public NameValue(string value, string edmType) {
                this.Value = value;
                EdmType = edmType;
            }
        }
    }
}
