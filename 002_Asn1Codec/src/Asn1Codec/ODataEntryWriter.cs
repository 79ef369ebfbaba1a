/*
 * Serializes OData responses in several shapes: JSON feeds and single entries, an operation-output
 * collection that reports its own HTTP status, an XML service document, and a JSON list of entity
 * sets. Each writer appends text to the shared OutputBuffer, branching on ODataVersion between the
 * pre-Version3 verbose layout ("results", "__metadata", "__next") and the Version3/Version4
 * layouts ("odata.*" versus "@odata.*" keys). The feed writers expect header, then entries, then
 * footer. The service writers instead open the document lazily on the first WriteEntry or at
 * CompleteWriting, guarded by IsStarted. Output is flushed periodically or per entry so large
 * results are streamed rather than held whole.
 */
using System.Collections;
using System.Text.RegularExpressions;

using MelmeTro;

namespace Asn1Codec {
    internal class ODataEntryWriter : ODataFeedWriter {
        /// <summary>
        /// Key names written by WriteMetadata for the verbose pre-Version3 "__metadata" object;
        /// being public static fields, any change affects every instance.
        /// </summary>
        public static string MetadataPropertyName = "__metadata";

        public static string UriPropertyName = "uri";

        public static string TypePropertyName = "type";

        /// <summary>
        /// Holds the entry URI (baseUri plus entityName) in its Payload; it is set in
        /// SetResponseHeaders and emitted as the "uri" of each entry's metadata.
        /// </summary>
        private FtpSession.ScratchHolder entryUri;

        /// <summary>
        /// Counts entries written by this instance and is never reset, so it decides whether a ", "
        /// must precede the next entry even after periodic flushes reset entryCount.
        /// </summary>
        private int writtenCount;

        /// <summary>
        /// Runs the base header logic first, then derives the metadata type and entry URI; for
        /// example DatabaseName "Sales" and EntitySetName "Orders" give typeTerm "Sales.Orders".
        /// </summary>
        public override void SetResponseHeaders(RequestContext context) {
            base.SetResponseHeaders(context);
            typeTerm = DatabaseName + "." + EntitySetName;
            entryUri.Payload = baseUri + this.entityName;
        }

        protected internal override bool IsJsonFormat() {
            return true;
        }

        /// <summary>
        /// Marking the writer as multiple makes WriteFeedFooter return at once, so no array
        /// closing, callback suffix or flush is appended after an error body.
        /// </summary>
        protected internal override void WriteErrorBody(RequestContext context, MIRORELException error) {
            base.WriteErrorBody(context, error);
            isMultiple = true;
        }

        /// <summary>
        /// Opens the feed container; when GetCallbackName returns a usable name, the JSON is
        /// wrapped as name( ... ), which WriteFeedFooter closes with ");".
        /// </summary>
        protected internal override void WriteFeedHeader(RequestContext context, FeedElement entry) {
            string callback = this.GetCallbackName();
            if (!Utilities2.IsEmpty(callback)) {
                OutputBuffer.Append(callback).Append("(");
            }
            // Version3 and above use the JSON layout with a metadata URL and a "value" array;
            // lower versions use the verbose layout, where Version1 opens "{" then "[" and
            // Version2 opens "{" then "\"results\": [".
            bool olderVersion = !(this.ODataVersion >= ODataResponseWriter.Version3);
            if (!olderVersion) {
                bool beforeVersion4 = !(this.ODataVersion >= ODataResponseWriter.Version4);
                if (!beforeVersion4) {
                    OutputBuffer.Append("{\"@odata.context\":\"");
                } else {
                    OutputBuffer.Append("{\"odata.metadata\":\"");
                }
                OutputBuffer.Append(baseUri).Append("$metadata#").Append(this.entityName).Append("\",");
                string countText = "";
                string count = base.Query.nt("odata:return_count", true);
                // The variable is reused with the opposite test: it is now true at Version4 and
                // above, so the first branch handles Version3 ("odata.count", gated on inlinecount
                // "allpages") and the else branch handles Version4 ("@odata.count", gated on the
                // odata:count option).
                beforeVersion4 = !(this.ODataVersion < ODataResponseWriter.Version4);
                if (!beforeVersion4) {
                    string inlineCount = base.Query.nt("odata:inlinecount", true);
                    bool allPages = StringUtil.rP(inlineCount, "allpages");
                    if (allPages) {
                        // A missing return count is written as 0, so the count member is still
                        // valid JSON when the total is unknown.
                        countText = "\"odata.count\":" + (count == null ? "0" : count) + ",";
                    }
                } else {
                    bool withCount = StringUtil.rg(base.Query.nt("odata:count", true), false);
                    if (withCount) {
                        countText = "\"@odata.count\":" + (count == null ? "0" : count) + ",";
                    }
                }
                if (!StringUtil.aR(countText)) {
                    OutputBuffer.Append(countText);
                }
                OutputBuffer.Append("\"value\":[");
            } else {
                bool notVersion1 = !(this.ODataVersion == ODataResponseWriter.Version1);
                if (!notVersion1) {
                    OutputBuffer.Append("{\r\n");
                    OutputBuffer.Append("");
                } else {
                    OutputBuffer.Append("{\r\n");
                    OutputBuffer.Append("");
                    OutputBuffer.Append("\"results\": ");
                }
                OutputBuffer.Append("[");
            }
        }

        /// <summary>
        /// Writes one entry object, or one key-lookup object when isKeyLookup is set, separating
        /// entries with ", " and periodically flushing the buffer.
        /// </summary>
        protected internal override void WriteEntryOrKey(RequestContext context, FeedElement entry) {
            base.entryIndex++;
            this.BuildKeyExpression(entry);
            // isComplete marks a single-entry response; in that case the callback prefix and the
            // "/$entity" or "/@Element" context are written inside this entry because no feed
            // header surrounds it.
            if (isComplete) {
                string callback = this.GetCallbackName();
                if (!Utilities2.IsEmpty(callback)) {
                    OutputBuffer.Append(callback).Append("(");
                }
            }
            if (writtenCount > 0) {
                OutputBuffer.Append(", ");
            }
            OutputBuffer.Append("{");
            if (isComplete) {
                if (this.ODataVersion >= ODataResponseWriter.Version3) {
                    if (this.ODataVersion >= ODataResponseWriter.Version4) {
                        OutputBuffer.Append("\"@odata.context\":\"").Append(baseUri).Append("$metadata#").Append(this.entityName).Append("/$entity\"");
                    } else {
                        OutputBuffer.Append("\"odata.metadata\":\"").Append(baseUri).Append("$metadata#").Append(this.entityName).Append("/@Element\"");
                    }
                    this.WriteSeparator();
                } else {
                    OutputBuffer.Append("");
                }
            }
            // Verbose layouts start each entry with a "__metadata" object; later properties
            // therefore always need a separator, which is why the property loop writes one before
            // every property below Version3.
            if (this.ODataVersion < ODataResponseWriter.Version3) {
                this.WriteMetadata(entryUri.Payload, typeTerm);
            }
            bool hasProperties = false;
            object names;
            // Key lookups enumerate the names the entry itself yields, while other requests
            // enumerate the configured parameters; both sources must produce an
            // ArrayListEnumerator or the cast below throws InvalidCastException.
            if (isKeyLookup) {
                names = entry.nH(null, false).N();
            } else {
                names = parameters.h();
            }
            ArrayListEnumerator enumerator = (ArrayListEnumerator)names;
            while (enumerator.HasNext()) {
                string name = (string)enumerator.Next();
                // The derived key is the name used both for the $select test and as the fallback
                // lookup when the entry has no value under the enumerated name.
                string key = MelmeTro.includes.infoModal_rst.GetPathPart<string>(GetParameterValue(name), 394, 445);
                // A property is kept when the select map's w() is not positive, when the map holds
                // the wildcard "*", or when it holds this property's key; anything else is skipped
                // without affecting separators.
                bool selected = selectMap.w() <= 0
                    || MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(selectMap, "*", 34, 29)
                    || MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(selectMap, key, 326, 377);
                if (!selected) {
                    continue;
                }
                string value = entry.Y(name);
                if (value == null) {
                    value = entry.Y(key);
                }
                // From Version3 on, no metadata precedes the first property, so the separator is
                // written only once a property has been emitted, avoiding a leading comma.
                if (this.ODataVersion < ODataResponseWriter.Version3 || hasProperties) {
                    this.WriteSeparator();
                }
                string type = GetParameterType(name);
                if (!isKeyLookup) {
                    // Outside key lookups the written name is the parameter's mapped value rather
                    // than the enumerated name, while the type still comes from the enumerated
                    // name.
                    name = GetParameterValue(name);
                }
                this.WriteProperty(name, type, value);
                hasProperties = true;
            }
            if (isComplete && this.ODataVersion <= ODataResponseWriter.Version2) {
                OutputBuffer.Append("}");
            }
            OutputBuffer.Append("}");
            entryCount++;
            // The buffer is flushed once more than 150 entries have accumulated: the 151st entry
            // triggers FlushResponse and the counter restarts at 0.
            if (entryCount > 150) {
                this.FlushResponse(context);
                entryCount = 0;
            }
            writtenCount++;
        }

        /// <summary>
        /// Closes whatever WriteFeedHeader opened, adding a next-page link and, for Version2, a
        /// count, then the callback suffix, and finally flushes the response.
        /// </summary>
        protected internal override void WriteFeedFooter(RequestContext context) {
            if (isMultiple) {
                return;
            }
            // Single-entry responses already closed their object in WriteEntryOrKey, so only feeds
            // get the array and container closing here.
            if (!isComplete) {
                if (this.ODataVersion >= ODataResponseWriter.Version3) {
                    string nextLink = this.GetNextPageLink(context);
                    if (Utilities2.IsEmpty(nextLink)) {
                        OutputBuffer.Append("]}");
                    } else {
                        // With a next link the array is closed with "]," and the link member
                        // completes the object, for example "odata.nextLink":"...?$skiptoken=10"
                        // followed by "}".
                        OutputBuffer.Append("],\r\n");
                        if (this.ODataVersion >= ODataResponseWriter.Version4) {
                            OutputBuffer.Append("\"@odata.nextLink\":\"");
                        } else {
                            OutputBuffer.Append("\"odata.nextLink\":\"");
                        }
                        OutputBuffer.Append(nextLink).Append("\"\r\n}");
                    }
                } else {
                    OutputBuffer.Append("\r\n]");
                    if (this.ODataVersion == ODataResponseWriter.Version1) {
                        OutputBuffer.Append("}");
                    } else {
                        // Version2 prefers a next URL supplied on the current item and falls back
                        // to the computed next-page link only when that value is empty.
                        string nextLink = context.GetCurrentItem().Y("odata:nexturl");
                        if (Utilities2.IsEmpty(nextLink)) {
                            nextLink = this.GetNextPageLink(context);
                        }
                        if (!Utilities2.IsEmpty(nextLink)) {
                            OutputBuffer.Append(",\r\n\"__next\": \"").Append(nextLink).Append("\"");
                        }
                        // The Version2 "__count" is written as a quoted string, taken from
                        // odata:count or, when that is empty, from odata:return_count; it is
                        // omitted when both are empty.
                        string count = base.Query.nt("odata:count", true);
                        if (Utilities2.IsEmpty(count)) {
                            count = base.Query.nt("odata:return_count", true);
                        }
                        if (!Utilities2.IsEmpty(count)) {
                            OutputBuffer.Append(",\r\n\"__count\": \"").Append(count).Append("\"");
                        }
                        OutputBuffer.Append("\r\n}\r\n");
                        OutputBuffer.Append("}");
                    }
                }
            }
            string callback = this.GetCallbackName();
            if (!Utilities2.IsEmpty(callback)) {
                OutputBuffer.Append(");");
            }
            this.FlushResponse(context);
        }

        /// <summary>
        /// Returns the odata:callback option only when it is a dotted JavaScript identifier path
        /// such as "cb" or "app.handlers.done"; any other text, such as one containing parentheses
        /// or spaces, yields null and no wrapping is done.
        /// </summary>
        private string GetCallbackName() {
            string callback = base.Query.nt("odata:callback", true);
            if (Utilities2.IsEmpty(callback) || !Regex.IsMatch(callback, @"^[A-Za-z_$][\w$]*(?:\.[A-Za-z_$][\w$]*)*\z")) {
                return null;
            }
            return callback;
        }

        /// <summary>
        /// Writes the verbose "__metadata" object; either member is omitted when its value is null,
        /// and the separator is written only when both are present.
        /// </summary>
        private void WriteMetadata(string uri, string type) {
            OutputBuffer.Append("\r\n\"").Append(MetadataPropertyName).Append("\": {\r\n");
            bool noUri = uri == null;
            if (!noUri) {
                OutputBuffer.Append("\"").Append(UriPropertyName).Append("\": \"").Append(uri).Append(ValueHelper2.ConvertToString<object>(filterWriter, '\u0096', 181)).Append("\"");
            }
            bool noType = type == null;
            if (!noType) {
                if (!noUri) {
                    this.WriteSeparator();
                }
                OutputBuffer.Append("\"").Append(TypePropertyName).Append("\": \"").Append(type).Append("\"\r\n");
            }
            OutputBuffer.Append("}");
        }

        /// <summary>
        /// Starts with no entries written, no type term or entry URI, and not in the multiple
        /// state; SetResponseHeaders fills in the type and URI later.
        /// </summary>
        public ODataEntryWriter() {
            this.entryUri = new FtpSession.ScratchHolder();
            this.writtenCount = 0;
            typeTerm = null;
            this.entryUri.Payload = null;
            isMultiple = false;
        }
    }

    /// <summary>
    /// Writes the output rows of an operation as a collection named after the operation, and sets
    /// the response status code itself: 204 when nothing was produced, otherwise 200 or 400.
    /// </summary>
    internal sealed class ODataStatusCodeWriter : ODataEntryWriter {

        public override void SetResponseHeaders(RequestContext context) {
            base.SetResponseHeaders(context);
            isComplete = false;
            // Forces feed-style output and names the collection from the operation; for example
            // DatabaseName "Sales" and EntitySetName "Run" give "Collection(Sales.RunOutput)".
            this.entityName = "Collection(" + DatabaseName + "." + EntitySetName + "Output)";
            bool noOperation = CurrentOperation == null;
            if (!noOperation) {
                // The parameter table is rebuilt from the operation's option list, so parameters
                // written by the base header logic do not survive.
                ConnectionObserver.ResetTable<Hashtable>(parameters, 306, 366);
                for (int i = 0; i < CurrentOperation.cxu.asc(); i++) {
                    CompileOptions option = (CompileOptions)CurrentOperation.cxu.v(i);
                    string name = option.Separator;
                    string label = option.Footer;
                    // Falls back to the option's Separator as the display label when its Footer is
                    // empty, so every parameter has a label.
                    if (StringUtil.aR(label)) {
                        label = option.Separator;
                    }
                    string type = option.Filter;
                    parameters.y(MelmeTro.includes.infoModal_rst.GetPathPart<string>(name, 872, 863), new ODataFeedWriter.NameValue(label, type));
                }
            }
        }

        public override void CompleteWriting(RequestContext context) {
            // Output is considered present when the header was written, when there is no current
            // operation, when the operation's option list is non-empty, or when at least one entry
            // was counted.
            bool hasOutput = headerWritten || CurrentOperation == null
                || CurrentOperation.cxu != null && CurrentOperation.cxu.asc() != 0
                || ((ODataFeedWriter)this).entryIndex > 0;
            if (!hasOutput) {
                // With nothing to write, the base completion is skipped entirely and only the
                // status code 204 is recorded on the "_response" item; nothing happens when that
                // item is absent.
                FeedElement response = context.FindItem("_response");
                if (response != null) {
                    response.AG("statuscode", "204");
                }
            } else {
                base.CompleteWriting(context);
            }
        }

        /// <summary>
        /// Maps failure to status code 400 and success to 200; it does nothing when the context has
        /// no "_response" item.
        /// </summary>
        protected internal override void SetResponseStatus(RequestContext context, bool failed) {
            FeedElement response = context.FindItem("_response");
            if (response == null) {
                return;
            }
            if (failed) {
                response.AG("statuscode", "400");
            } else {
                response.AG("statuscode", "200");
            }
        }
    }

    /// <summary>
    /// Writes an Atom Publishing service document in XML, listing entity sets as collection
    /// elements and, from Version4 on, singletons as metadata:singleton elements.
    /// </summary>
    internal class ODataServiceDocumentWriter : ODataResponseWriter {
        protected internal string ServiceBaseUri = "";

        /// <summary>
        /// Initializes the service here when no entry arrived, so even an empty result yields a
        /// complete document with header and footer.
        /// </summary>
        public override void CompleteWriting(RequestContext context) {
            bool started = IsStarted;
            if (!started) {
                this.InitializeService(context);
            }
            this.WriteServiceFooter();
            this.FlushResponse(context);
        }

        public override void WriteEntry(RequestContext context, FeedElement entry) {
            bool started = IsStarted;
            if (!started) {
                this.InitializeService(context);
            }
            // Entries lacking a kind or name are ignored; a kind that passes through GetPathPart
            // and equals "entityset" becomes a collection.
            bool skip = entry == null || StringUtil.aR(entry.Y("odata:kind")) || StringUtil.aR(entry.Y("odata:name")) ||
                !MelmeTro.unauth_rst.StringsEqual<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(entry.Y("odata:kind"), 881, 838), "entityset", 244, 137);
            if (!skip) {
                this.WriteDefaultCollection(entry.Y("odata:name"));
            } else {
                // The singleton test is evaluated only when the entity-set test failed, and it
                // also requires Version4 or higher, so singletons are dropped from older
                // documents.
                skip = entry == null || StringUtil.aR(entry.Y("odata:kind")) || StringUtil.aR(entry.Y("odata:name")) ||
                    !MelmeTro.unauth_rst.StringsEqual<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(entry.Y("odata:kind"), 621, 602), "singleton", 997, 920) ||
                    !(this.ODataVersion >= ODataResponseWriter.Version4);
                if (!skip) {
                    WriteCollectionElement("metadata:singleton", entry.Y("odata:name"));
                }
            }
            this.FlushResponse(context);
        }

        /// <summary>
        /// Writes the XML prolog, the service element with its base URI and namespaces, and opens
        /// the workspace; a null title becomes "Default".
        /// </summary>
        protected internal virtual void WriteServiceHeader(string title) {
            OutputBuffer.Append("<?xml version=\"1.0\" encoding=\"utf-8\" standalone=\"yes\"?>\r\n");
            OutputBuffer.Append("<service xml:base=\"");
            bool hasTitle = !(title == null);
            if (!hasTitle) {
                title = "Default";
            }
            OutputBuffer.Append(Utilities2.XmlEscape(this.ServiceBaseUri));
            OutputBuffer.Append("\" ");
            OutputBuffer.Append("xmlns:atom=\"http://www.w3.org/2005/Atom\" ");
            OutputBuffer.Append("xmlns:app=\"http://www.w3.org/2007/app\" ");
            bool beforeVersion4 = !(this.ODataVersion >= ODataResponseWriter.Version4);
            if (!beforeVersion4) {
                OutputBuffer.Append("xmlns:metadata=\"").Append("http://docs.oasis-open.org/odata/ns/metadata").Append("\" ");
                OutputBuffer.Append("metadata:context=\"$metadata\" ");
            }
            OutputBuffer.Append("xmlns=\"http://www.w3.org/2007/app\">\r\n");
            OutputBuffer.Append(ODataResponseWriter.IndentUnit + "<workspace>\r\n");
            OutputBuffer.Append(ODataResponseWriter.DoubleIndent + "<atom:title>" + title + "</atom:title>\r\n");
        }

        protected internal virtual void WriteDefaultCollection(string name) {
            WriteCollectionElement("collection", name);
        }

        /// <summary>
        /// Both the href attribute and the title text are XML-escaped, so names with characters
        /// such as &amp; or &lt; still produce well-formed XML.
        /// </summary>
        protected internal virtual void WriteCollectionElement(string element, string name) {
            OutputBuffer.Append(ODataResponseWriter.DoubleIndent + "<" + element + " href=\"");
            OutputBuffer.Append(Utilities2.XmlEscape(name));
            OutputBuffer.Append("\">\r\n");
            OutputBuffer.Append(ODataResponseWriter.TripleIndent + "<atom:title>");
            OutputBuffer.Append(Utilities2.XmlEscape(name));
            OutputBuffer.Append("</atom:title>\r\n");
            OutputBuffer.Append(ODataResponseWriter.DoubleIndent + "</" + element + ">\r\n");
        }

        protected internal virtual void WriteServiceFooter() {
            OutputBuffer.Append(ODataResponseWriter.IndentUnit + "</workspace>\r\n</service>\r\n");
        }

        /// <summary>
        /// Marks the writer as started before writing anything, so the header is emitted at most
        /// once, and derives the base URI before writing the header because the header embeds it.
        /// </summary>
        protected internal void InitializeService(RequestContext context) {
            IsStarted = true;
            FeedElement item = context.GetCurrentItem();
            this.ServiceBaseUri = item.Y("rss:link");
            bool noLink = item == null || item.Y("odata:link") == null;
            if (!noLink) {
                this.ServiceBaseUri = item.Y("odata:link");
                if (this.ServiceBaseUri == null) {
                    this.ServiceBaseUri = "";
                }
                // The base URI is cut just after ".rsc" and given a trailing slash; for example
                // "a/b.rsc/c/d" becomes "a/b.rsc/".
                int index = StringIndexer.N<string, string>(this.ServiceBaseUri, ".rsc", 415, 495);
                if (index > -1) {
                    this.ServiceBaseUri = ByteConverter.Substring(this.ServiceBaseUri, 0, index + 4) + "/";
                }
                string user = RestrictKeyword.ExtractUserFromPath(ContextHolder.J());
                // When a user name U can be taken from the context path, "@U/" is appended, so
                // "a/b.rsc/" becomes "a/b.rsc/@U/".
                if (!StringUtil.aR(user)) {
                    this.ServiceBaseUri = this.ServiceBaseUri + "@" + user + "/";
                }
            }
            this.WriteServiceHeader(EntitySetName);
            this.FlushResponse(context);
        }

        /// <summary>
        /// An explicit odata:format option takes precedence over the Accept header; "xml" or
        /// "application/atom+xml" (any case) selects application/xml, and every other value selects
        /// application/atomsvc+xml.
        /// </summary>
        protected internal override string ResolveContentType(RequestContext context) {
            FeedElement item = context.GetCurrentItem();
            string format = item.Y("odata:format");
            string contentType;
            if (Utilities2.IsEmpty(format)) {
                string accept = context.FindItem("").Y("Accept");
                if (!Utilities2.IsEmpty(accept)) {
                    // Without a format option, an Accept header mentioning application/xml or
                    // application/atom+xml selects application/xml; any other header, or none,
                    // gives the service-document type.
                    bool notXml = StringIndexer.N<string, string>(accept, "application/xml", 323, 307) <= -1 &&
                        !(StringIndexer.N<string, string>(accept, "application/atom+xml", 886, 774) > -1);
                    if (!notXml) {
                        contentType = "application/xml;charset=utf-8";
                    } else {
                        contentType = "application/atomsvc+xml;charset=utf-8";
                    }
                } else {
                    contentType = "application/atomsvc+xml;charset=utf-8";
                }
            } else {
                bool notXml = !ByteConverter.EqualsOrdinalIgnoreCase(format, "xml") && !ByteConverter.EqualsOrdinalIgnoreCase(format, "application/atom+xml");
                if (!notXml) {
                    contentType = "application/xml;charset=utf-8";
                } else {
                    contentType = "application/atomsvc+xml;charset=utf-8";
                }
            }
            return contentType;
        }
    }

    /// <summary>
    /// Writes the service document as JSON: an array of entity-set descriptions whose shape depends
    /// on the version, skipping function imports.
    /// </summary>
    internal sealed class ODataEntitySetListWriter : ODataServiceDocumentWriter {
        /// <summary>
        /// Counts the items written so far; it is used only to place commas between array elements.
        /// </summary>
        private ProviderLimits.ValueHolder written;

        public override void WriteEntry(RequestContext context, FeedElement entry) {
            bool started = IsStarted;
            if (!started) {
                this.InitializeService(context);
            }
            // Entries without a name, or whose kind starts with "FunctionImport", are skipped and
            // do not advance the counter, so comma placement stays correct.
            bool skip = entry == null || StringUtil.aR(entry.Y("odata:name")) || Utilities2.StartsWithText(entry.Y("odata:kind"), "FunctionImport");
            if (!skip) {
                if (this.written.Value > 0) {
                    OutputBuffer.Append(",");
                }
                // Versions above Version3 write name, kind and url objects, Version3 writes name
                // and url objects, and Version2 or lower write only the escaped name as a JSON
                // string.
                if (this.ODataVersion > ODataResponseWriter.Version3) {
                    OutputBuffer.Append("{\"name\":\"" + StringEscaper.EscapeString(entry.Y("odata:name")) + "\",\"kind\":\"" + StringEscaper.EscapeString(entry.Y("odata:kind")) + "\",\"url\":\"" + StringEscaper.EscapeString(entry.Y("odata:name")) + "\"}");
                } else if (this.ODataVersion > ODataResponseWriter.Version2) {
                    OutputBuffer.Append("{\"name\":\"" + StringEscaper.EscapeString(entry.Y("odata:name")) + "\",\"url\":\"" + StringEscaper.EscapeString(entry.Y("odata:name")) + "\"}");
                } else {
                    OutputBuffer.Append("\"").Append(StringEscaper.EscapeString(entry.Y("odata:name"))).Append("\"");
                }
                this.written.Value = this.written.Value + 1;
            }
            this.FlushResponse(context);
        }

        protected internal override bool IsJsonFormat() {
            return true;
        }

        protected internal override string ResolveContentType(RequestContext context) {
            return "application/json;charset=utf-8";
        }

        protected internal override void WriteServiceHeader(string title) {
            bool beforeVersion4 = !(this.ODataVersion >= ODataResponseWriter.Version4);
            if (!beforeVersion4) {
                OutputBuffer.Append("{\"@odata.context\":\"" + this.ServiceBaseUri + "$metadata\",\"value\":[");
            } else {
                bool upToVersion2 = !(this.ODataVersion > ODataResponseWriter.Version2);
                if (!upToVersion2) {
                    OutputBuffer.Append("{\"odata.metadata\":\"" + this.ServiceBaseUri + "$metadata\",\"value\":[");
                } else {
                    OutputBuffer.Append("{\r\n");
                    OutputBuffer.Append("");
                    OutputBuffer.Append("\"EntitySets\" : [\r\n");
                }
            }
        }

        /// <summary>
        /// Closes the container opened by WriteServiceHeader for the same version, with "]}" above
        /// Version2 and the verbose closing sequence otherwise.
        /// </summary>
        protected internal override void WriteServiceFooter() {
            bool upToVersion2 = !(this.ODataVersion > ODataResponseWriter.Version2);
            if (!upToVersion2) {
                OutputBuffer.Append("]}");
            } else {
                OutputBuffer.Append("\r\n]");
                OutputBuffer.Append("\r\n}");
                OutputBuffer.Append("\r\n}");
            }
        }

        public ODataEntitySetListWriter() {
            this.written = new ProviderLimits.ValueHolder();
            int start = 0;
            this.written.Value = start;
        }
    }
}
