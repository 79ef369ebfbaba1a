/*
 * Parses a JSON feed item into flat attributes and writes OData-style responses from buffered
 * text. FeedParser.ParseFeed reads the root node's leaf children into an AttributeItem, stripping
 * surrounding quotes and turning /Date(n)/ values into dates. ResponseWriterBase works out a
 * protocol version from the input and the request headers, sets the response headers and picks the
 * entity set in PrepareResponse, and builds JSON or XML error bodies; all text gathers in Output
 * until FlushResponse writes it out. AtomResponseWriter writes an XML root on its first
 * ApplySchema call and one element per item after that, so it depends on PrepareResponse having
 * set TitleName, ContainerName and EntitySet first.
 */
namespace SqlFunctions {
using System;
using System.Globalization;

/// <summary>
/// Turns one JSON document into attributes on an AttributeItem and records which properties were
/// JSON null in a separate flags item.
/// </summary>
internal sealed class FeedParser
{
    public FeedParser() {}
    /// <summary>
    /// Property name skipped during reading, compared case-insensitively.
    /// </summary>
    private static string MetadataKey = "__metadata";
    /// <summary>
    /// Tick base that NormalizeValue adds millisecond counts to.
    /// </summary>
    private static long EpochTicks = 621355968000000000L;
    private static string DatePrefix = "/Date(";

    private void ReadProperties(AttributeItem item, JsonNode2 node, AttributeItem flags, bool keepCase) {
        ObjectList children = node.CopyChildren();
        for (int index = 0; index < children.GetCount(); index++) {
            JsonNode2 child = (JsonNode2) children.GetAt(index);
            string name = child.GetName();
            string value;
            // Empty names skip lowercasing, and keepCase keeps the names exactly as the JSON had
            // them.
            bool flag = (keepCase || Utilities.IsNullOrEmpty(name));
            if (!flag) {
                name = name.ToLower();
            }
            flag = StringUtil.EqualsIgnoreCase(name, MetadataKey);
            if (flag) {
                continue;
            }
            // Nested objects and arrays have children and are dropped, so only scalar values reach
            // item.
            flag = (child.GetChildCount() > 0);
            if (flag) {
                continue;
            }
            value = NormalizeValue(child.GetText());
            if (name.Equals("@odata.type")) {
                name = "odata:type";
            } else if (name.Equals("@odata.context")) {
                name = "odata:context";
            } else if (name.EndsWith("@odata.type")) {
                continue;
            }
            item.AppendAttr(name, value);
            // A null flag is set only for names without a colon whose raw text is "null", so
            // "amount": null adds "null:amount" = "true" to flags, while the renamed odata: names
            // are never flagged.
            flag = ((name.IndexOf(":") >= 0) || !Utilities.EqualsIgnoreCase2("null", child.GetText()));
            if (!flag) {
                flags.SetAttr("null:" + name, "true");
            }
        }
    }


    /// <summary>
    /// Fills item only when the root node is named "json"; any other root leaves item unchanged
    /// without an error.
    /// </summary>
    public void ParseFeed(AttributeItem item, string text, AttributeItem flags, bool keepCase) {
        try {
            JsonReader reader = new JsonReader(null, new object());
            // The whole text is appended at once and the root is selected with the path "/".
            reader.SetStreaming(true);
            reader.AppendInput(text);
            JsonNode2 root = reader.SelectNode("/");
            string rootName = root.GetName();
            bool flag = (!StringUtil.EqualsIgnoreCase(rootName, "json"));
            if (!flag) {
                ReadProperties(item, root, flags, keepCase);
            }
        } catch (System.Exception) {
            throw new NamedException("mirorel:feed_parser", "MelmeTro feed parser could not parse an item in the feed.");
        }
    }

    /// <summary>
    /// Strips one pair of surrounding double quotes and then replaces a /Date(n)/ form with a date
    /// string; null input is returned as null and a one-character string keeps its quotes.
    /// </summary>
    private static string NormalizeValue(string text) {
        string result = text;
        bool flag;
        if (result != null) {
            flag = (result.Length <= 1);
            if (!flag) {
                char first = result[0];
                char last = result[result.Length - 1];
                // Both the first and the last character must be quotes for them to be stripped; a
                // value quoted on one side only stays as it is.
                flag = ((first != '\"') || !(last == '\"'));
                if (!flag) {
                    result = StringUtil.Substring(result, 1, result.Length - 1);
                }
            }
            int start = result.IndexOf(DatePrefix);
            flag = (start > -1);
            if (flag) {
                // The first ')' is searched from the start of the string, so if it comes before
                // "/Date(" the value is left unchanged.
                int end = result.IndexOf(')');
                flag = (end <= start);
                if (!flag) {
                    result = StringUtil.Substring(result, start + DatePrefix.Length, end);
                    long ticks = EpochTicks;
                    try {
                        // Example: "\"/Date(1000)/\"" loses its quotes, the digits "1000" are
                        // taken, and 1000 ms times 10000 gives 10,000,000 ticks added to
                        // EpochTicks; if the digits do not parse, ticks stays at EpochTicks and
                        // that base date is returned.
                        ticks = ticks + (ByteConverter.ParseLong(result) * 10000L);
                    } catch (System.Exception) {
                    }
                    result = (new DateValue(ticks)).ToString();
                }
            }
        }
        return result;
    }
}
/// <summary>
/// Shared state and helpers for response writers: version resolution, header setup, the Output
/// buffer and its flushing, error bodies, and JSON property formatting.
/// </summary>
internal abstract class ResponseWriterBase : FeedWriterBase, ISchemaApplier
{


    /// <summary>
    /// When left null, FlushResponse falls back to the context's own output stream.
    /// </summary>
    public StreamWrapper OutputStream = null;
    /// <summary>
    /// Starts at Version4 and is overwritten by ResolveVersion; many methods below branch on
    /// whether it is at most 3 or at least 4.
    /// </summary>
    protected internal double ProtocolVersion = Version4;
    /// <summary>
    /// Set by ResolveVersion to "1.0" through "4.0"; PrepareResponse uses it to choose between the
    /// OData-Version and DataServiceVersion headers.
    /// </summary>
    protected internal string VersionHeader = "";
    protected internal TextBuilder Output = new TextBuilder();
    protected internal bool HasWritten = false;
    /// <summary>
    /// Chooses status 500 instead of 400 in ReportError.
    /// </summary>
    protected internal bool ReturnServerError = false;
    /// <summary>
    /// Default that PrepareResponse replaces with the input's odata:container value.
    /// </summary>
    protected internal string ContainerName = "MelmeTroDB";
    protected internal string TitleName = "";
    protected internal ServiceOperation EntitySet = null;

    public static double Version1 = 1;
    public static double Version2 = 2;
    public static double Version3 = 3;
    public static double Version4 = 4;

    protected internal static string EdmStringType = "Edm.String";
    protected internal static string EdmDateTimeType = "Edm.DateTime";
    protected internal static string EdmInt32Type = "Edm.Int32";
    protected internal static string EdmBooleanType = "Edm.Boolean";
    protected internal static string EdmDoubleType = "Edm.Double";
    protected internal static string EdmDecimalType = "Edm.Decimal";
    protected internal static string EdmBinaryType = "Edm.Binary";
    protected internal static string EdmGuidType = "Edm.Guid";

    protected internal static string StringTypeName = "String";
    protected internal static string DateTimeOffsetTypeName = "DateTimeOffset";
    protected internal static string DateTypeName = "Date";
    protected internal static string Int32TypeName = "Int32";
    protected internal static string BooleanTypeName = "Boolean";
    protected internal static string DoubleTypeName = "Double";
    protected internal static string DecimalTypeName = "Decimal";
    protected internal static string BinaryTypeName = "Binary";
    protected internal static string GuidTypeName = "Guid";

    /// <summary>
    /// Two-space indent steps used to lay out the XML output.
    /// </summary>
    protected internal static string Indent = "  ";
    protected internal static string DoubleIndent = Indent + Indent;
    protected internal static string TripleIndent = DoubleIndent + Indent;
    protected internal static string QuadIndent = TripleIndent + Indent;
    protected internal static string QuintIndent = QuadIndent + Indent;
    private static long EpochTicks = 621355968000000000L;

    public abstract void FinishResponse(RequestContext context);

    public abstract void ApplySchema(RequestContext context, AttributeItem item);

    /// <summary>
    /// False here, so the base class uses the Atom content type and the XML error body; a writer
    /// returning true gets the JSON forms instead.
    /// </summary>
    protected internal virtual bool UsesJson() {
        bool result = false;
        return result;
    }


    /// <summary>
    /// Must run before any output is written, because it sets the protocol version, the response
    /// headers, TitleName, ContainerName and EntitySet that the writing methods read.
    /// </summary>
    public virtual void PrepareResponse(RequestContext context) {
        this.ResolveVersion(context);
        AttributeItem input;
        ScriptElement script;
        string opName;
        bool flag = (context.GetItem("") == null);
        if (!flag) {
            context.GetItem("").SetAttr("Content-Type", GetContentType(context));
            // The "4.0" header, and an empty one, go out as OData-Version; lower versions use
            // DataServiceVersion, so version 3 gives "DataServiceVersion: 3.0;".
            flag = (Utilities.IsNullOrEmpty(this.VersionHeader) || this.VersionHeader.Equals("4.0"));
            if (!flag) {
                context.GetItem("").SetAttr("DataServiceVersion", this.VersionHeader + ";");
            } else {
                context.GetItem("").SetAttr("OData-Version", this.VersionHeader + ";");
            }
        }
        input = context.GetInputAt();
        TitleName = input.GetAttrValue("odata:title");
        ContainerName = input.GetAttrValue("odata:container");
        // An operation at the top of the script stack takes priority; only when the stack is empty
        // is the operation looked up by the input's _opname value, and if neither is found
        // EntitySet keeps its previous value.
        flag = (context.response.ScriptStack.GetSize() <= 0);
        if (!flag) {
            script = (ScriptElement) context.response.ScriptStack.Peek();
            flag = (script == null);
            if (!flag) {
                EntitySet = script.GetInfo();
            }
        } else {
            opName = input.FindFirstValue("_opname", false);
            flag = (opName == null);
            if (!flag) {
                EntitySet = ((ServiceOperation) context.response.Operations.Get(opName));
            }
        }
    }


    /// <summary>
    /// Sets an error status only when no status of 400 or above is set yet, so an earlier error
    /// code is kept; failures while reading or setting the status are ignored and the body is
    /// written anyway.
    /// </summary>
    public virtual void ReportError(RequestContext context, NamedException error) {
        CacheManager current = NullContextFactory.CreateEmptyContext();
        bool flag = (current == null);
        if (!flag) {
            try {
                flag = (current.GetResponse().GetStatusCode() >= 400);
                if (!flag) {
                    if (ReturnServerError) {
                        current.GetResponse().SetStatusCode(500);
                    } else {
                        current.GetResponse().SetStatusCode(400);
                    }
                }
            } catch (System.Exception) {
            }
        }
        WriteErrorBody(context, error);
    }


    protected internal virtual string GetContentType(RequestContext context) {
        // Only the content type depends on UsesJson; both forms declare UTF-8.
        string result = UsesJson() ? "application/json;charset=utf-8" : "application/atom+xml;charset=utf-8";
        return result;
    }


    protected internal string GetMetadataNamespace() {
        // Versions up to 3 get the first namespace set and versions above 3 get the second; the
        // three namespace getters and the import element name all switch at the same point.
        string result = this.ProtocolVersion <= Version3 ? "http://schemas.microsoft.com/ado/2007/08/dataservices/metadata" : "http://docs.oasis-open.org/odata/ns/metadata";
        return result;
    }


    protected internal string GetDataNamespace() {
        string result = this.ProtocolVersion <= Version3 ? "http://schemas.microsoft.com/ado/2007/08/dataservices" : "http://docs.oasis-open.org/odata/ns/data";
        return result;
    }


    protected internal string GetSchemeNamespace() {
        string result = this.ProtocolVersion <= Version3 ? "http://schemas.microsoft.com/ado/2007/08/dataservices/scheme" : "http://docs.oasis-open.org/odata/ns/scheme";
        return result;
    }


    protected internal string GetImportElementName() {
        string result = this.ProtocolVersion <= Version3 ? "FunctionImport" : "ActionImport";
        return result;
    }


    /// <summary>
    /// Writes the whole Output buffer and then clears it, so each flush sends only the text
    /// gathered since the previous one.
    /// </summary>
    protected internal virtual void FlushResponse(RequestContext context) {
        try {
            StreamWrapper stream = OutputStream;
            byte[] bytes = ByteConverter.GetBytes(Output.ToString());
            // OutputStream takes priority; the context stream is used only when no stream was
            // assigned.
            if ((stream == null) && (context.outputStream != null)) {
                stream = context.outputStream;
            }
            if (stream != null) {
                // Empty buffers skip the write but the stream is still flushed.
                if (!((bytes == null) || !(bytes.Length > 0))) {
                    stream.Write(bytes);
                }
                stream.Flush();
            }
            // The buffer is cleared even when no stream was found, so text written with no stream
            // available is dropped.
            Output.SetLength(0);
        } catch (System.Exception ex) {
            // Any write or flush failure is wrapped with the formatted original error as part of
            // the message.
            throw new NamedException("mirorel:ds_response", "Unable to write an ATOM feed to the response stream." + "The write failed because of the following error." + ErrorFormatter.FormatException(ex));
        }
    }


    /// <summary>
    /// Builds an error body in the format UsesJson selects, then flushes it; every exception,
    /// including one from the flush, is swallowed so that reporting an error never throws.
    /// </summary>
    protected internal virtual void WriteErrorBody(RequestContext context, NamedException error) {
        try {
            string code;
            string message;
            bool flag = (!UsesJson());
            if (!flag) {
                code = StringEscaper.Escape(error.GetCategory());
                message = StringEscaper.Escape(error.GetMessage());
                Output.Append("{\r\n");
                // Only version 3 uses the "odata.error" wrapper; every other version uses "error".
                flag = (this.ProtocolVersion != Version3);
                if (!flag) {
                    Output.Append("\"odata.error\": {\r\n");
                } else {
                    Output.Append("\"error\": {\r\n");
                }
                WriteStringProperty("code", code);
                WriteSeparator();
                // Versions below 4 write message as an object with lang and value, which needs its
                // own closing brace; version 4 and above write a plain string, after which the two
                // closing braces end the error object and the root object.
                flag = (this.ProtocolVersion < Version4);
                if (!flag) {
                    WriteStringProperty("message", message);
                } else {
                    Output.Append("\"message\": {\r\n");
                    WriteStringProperty("lang", "en-US");
                    WriteSeparator();
                    WriteStringProperty("value", message);
                    Output.Append("\r\n}");
                }
                Output.Append("\r\n}");
                Output.Append("\r\n}");
            } else {
                context.GetItem("").SetAttr("Content-Type", "application/xml");
                Output.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n");
                Output.Append("<error xmlns=\"" + GetMetadataNamespace() + "\">\r\n");
                Output.Append("<code>").Append(StringHelpers2.EncodeXml(error.GetCategory())).Append("</code>\r\n");
                Output.Append("<message");
                // The xml:lang attribute is written only for version 3 and below.
                flag = (this.ProtocolVersion > Version3);
                if (!flag) {
                    Output.Append(" xml:lang=\"en-US\"");
                }
                Output.Append(">").Append(StringHelpers2.EncodeXml(error.GetMessage())).Append("</message>\r\n");
                Output.Append("</error>");
            }
            FlushResponse(context);
        } catch (System.Exception) {
        }
    }


    /// <summary>
    /// Writes the comma between JSON properties; the Atom writer hides this method with one of the
    /// same name.
    /// </summary>
    protected internal void WriteSeparator() {
        Output.Append(", ");
    }

    protected internal void WriteStringProperty(string name, string value) {
        WriteProperty(name, "string", value);
    }


    /// <summary>
    /// Writes one JSON property whose form depends on the lowercased type name, with a null or
    /// empty type treated as "string".
    /// </summary>
    protected internal void WriteProperty(string name, string type, string value) {
        bool flag = (!StringHelpers2.IsNullOrEmpty(type));
        if (!flag) {
            type = "string";
        }
        type = type.ToLower();
        flag = (name == null);
        if (!flag) {
            Output.Append("\"").Append(name).Append("\": ");
            // An empty value becomes JSON null for every type except string, so
            // WriteProperty("age", "Int32", "") writes "age": null while an empty string property
            // writes an empty quoted string.
            flag = (!"".Equals(value) || type.Equals("string"));
            if (!flag) {
                value = null;
            }
            flag = (value != null);
            if (!flag) {
                Output.Append("null");
            } else {
                // Dates are passed to FormatValue and quoted with the version-specific form.
                flag = (!type.Equals("datetime") && !type.Equals("date"));
                if (!flag) {
                    Output.Append("\"").Append(FormatValue(value, type, this.ProtocolVersion)).Append("\"");
                } else {
                    // Integer types are written raw and unquoted, so the value text must already
                    // be a valid number.
                    flag = (!type.Equals("int") && !type.Equals("int16") && !type.Equals("int32") && !type.Equals("int64") && !type.Equals("integer") && !type.Equals("long"));
                    if (!flag) {
                        Output.Append(value);
                    } else {
                        flag = (!type.Equals("bool") && !type.Equals("boolean"));
                        if (!flag) {
                            // Booleans are parsed with a false default, so any text that does not
                            // parse is written as false.
                            value = (Utilities.ParseBool(value, false)) ? "true" : "false";
                            Output.Append(value);
                        } else {
                            flag = (!type.Equals("decimal"));
                            if (!flag) {
                                // Decimals are escaped but not quoted, so they appear as bare JSON
                                // numbers.
                                Output.Append(StringEscaper.Escape(value));
                            } else {
                                flag = (!type.Equals("binary") && !type.Equals("base64binary") && !type.Equals("hexbinary"));
                                if (!flag) {
                                    // Binary values are quoted without escaping; every other type
                                    // is escaped and quoted.
                                    Output.Append("\"").Append(value).Append("\"");
                                } else {
                                    Output.Append("\"").Append(StringEscaper.Escape(value)).Append("\"");
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Takes the input's odata:defaultversion first, then lets the first non-empty header among
    /// OData-MaxVersion, MaxDataServiceVersion, OData-Version and DataServiceVersion, checked in
    /// that order, replace it; a header that does not parse keeps the version found so far.
    /// </summary>
    public void ResolveVersion(RequestContext context) {
        AttributeItem headers = context.GetItem("");
        bool flag = (Utilities.IsNullOrEmpty(context.GetInputAt().FindFirstValue("odata:defaultversion", true)));
        if (!flag) {
            this.ProtocolVersion = ParseVersion(context.GetInputAt().FindFirstValue("odata:defaultversion", true), Version4);
        }
        flag = (headers == null);
        if (!flag) {
            flag = (Utilities.IsNullOrEmpty(headers.GetAttrValue("OData-MaxVersion")));
            if (!flag) {
                this.ProtocolVersion = ParseVersion(headers.GetAttrValue("OData-MaxVersion"), this.ProtocolVersion);
            } else {
                flag = (Utilities.IsNullOrEmpty(headers.GetAttrValue("MaxDataServiceVersion")));
                if (!flag) {
                    this.ProtocolVersion = ParseVersion(headers.GetAttrValue("MaxDataServiceVersion"), this.ProtocolVersion);
                } else {
                    flag = (Utilities.IsNullOrEmpty(headers.GetAttrValue("OData-Version")));
                    if (!flag) {
                        this.ProtocolVersion = ParseVersion(headers.GetAttrValue("OData-Version"), this.ProtocolVersion);
                    } else {
                        flag = (Utilities.IsNullOrEmpty(headers.GetAttrValue("DataServiceVersion")));
                        if (!flag) {
                            this.ProtocolVersion = ParseVersion(headers.GetAttrValue("DataServiceVersion"), this.ProtocolVersion);
                        }
                    }
                }
            }
        }
        // The number is reduced to a header string by threshold, so 3.5 gives "3.0" and anything
        // below 2, including 0, gives "1.0".
        flag = (this.ProtocolVersion < Version4);
        if (!flag) {
            this.VersionHeader = "4.0";
        } else {
            flag = (this.ProtocolVersion < Version3);
            if (!flag) {
                this.VersionHeader = "3.0";
            } else {
                flag = (this.ProtocolVersion < Version2);
                if (!flag) {
                    this.VersionHeader = "2.0";
                } else {
                    this.VersionHeader = "1.0";
                }
            }
        }
    }

    /// <summary>
    /// True when any output of the operation has the alias "*"; a null operation counts as having
    /// no wildcard.
    /// </summary>
    public static bool HasWildcardAccess(ServiceOperation operation) {
        QueryOptions output;
        bool flag = (operation == null);
        if (flag) {
            return false;
        }
        for (int index = 0; index < operation.Outputs.GetCount(); index++) {
            output = (QueryOptions) operation.Outputs.PeekAt(index);
            flag = (output.Alias.Equals("*"));
            if (flag) {
                return true;
            }
        }
        return false;
    }


    /// <summary>
    /// Formats a date value for the given protocol version; parse failures never throw.
    /// </summary>
    public static string FormatValue(string value, string type, double version) {
        long milliseconds;
        DateValue date;
        string result;
        // Versions up to 2 use the escaped /Date(ms)/ form with milliseconds counted from
        // EpochTicks; a value that does not parse gives 0.
        bool flag = (version > Version2);
        if (!flag) {
            milliseconds = 0L;
            try {
                date = DateValue.Parse(value);
                milliseconds = ((date.Ticks() - EpochTicks) / 10000L);
            } catch (System.Exception) {
            }
            result = "\\/Date(" + milliseconds + ")\\/";
        } else {
            // A version above 2 but below 3, such as 2.5, returns the value unchanged.
            flag = (version < Version3);
            if (!flag) {
                try {
                    date = DateValue.ParseWithCulture(value, false, CultureInfo.InvariantCulture);
                    // At version 4 and above the "date" type drops the time part, so a date
                    // becomes yyyy-MM-dd; every other case keeps the time and offset, and an
                    // unparsable value is returned as given.
                    result = date.Format((version >= Version4 && type.Equals("date")) ? "yyyy-MM-dd" : "yyyy-MM-dd'T'HH:mm:ss.ffffzzz");
                } catch (System.Exception) {
                    result = value;
                }
            } else {
                result = value;
            }
        }
        return result;
    }

    /// <summary>
    /// The literal "3.0;", "2.0;" and NetFx-suffixed forms map directly to 2 or 3; any other text
    /// is parsed as an invariant-culture number, with defaultVersion used when that fails.
    /// </summary>
    private double ParseVersion(string text, double defaultVersion) {
        double result;
        bool flag = (!"1.0;NetFx".Equals(text) && !"2.0;NetFx".Equals(text) && !"3.0;NetFx".Equals(text));
        if (!flag) {
            result = 3;
        } else {
            flag = (!"3.0;".Equals(text));
            if (!flag) {
                result = 3;
            } else {
                flag = (!"2.0;".Equals(text));
                if (!flag) {
                    result = 2;
                } else {
                    result = Utilities.ParseDouble(text, defaultVersion, Utilities.InvariantCulture);
                }
            }
        }
        return result;
    }
    protected ResponseWriterBase() {
    }
}
/// <summary>
/// Writes items as XML elements under a root element named after TitleName, flushing the buffer in
/// batches while items arrive.
/// </summary>
internal sealed class AtomResponseWriter : ResponseWriterBase
{
    /// <summary>
    /// Makes sure the XML prolog and root start tag are written only once and lets FinishResponse
    /// know whether a closing tag is needed.
    /// </summary>
    protected internal bool IsHeaderWritten = false;
    /// <summary>
    /// Items written since the last batch flush; reset to 0 after each one.
    /// </summary>
    protected internal int EntryCount = 0;

    public AtomResponseWriter() {
    }

    /// <summary>
    /// Writes the XML prolog and the root start tag with the Atom default namespace and the m:
    /// metadata prefix; because it hides the base method instead of overriding it, WriteErrorBody
    /// in the base still writes the base comma separator.
    /// </summary>
    protected internal new void WriteSeparator() {
        Output.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n");
        Output.Append("<" + this.TitleName + " xmlns=\"http://www.w3.org/2005/Atom\" ");
        Output.Append("xmlns:m=\"" + GetMetadataNamespace() + "\" >\r\n");
    }


    /// <summary>
    /// Writes one element typed as ContainerName.TitleName plus "Output", with one child per
    /// property; a property whose value is null becomes an empty child marked m:null="true".
    /// </summary>
    protected internal void WriteEntryProperties(AttributeItem item) {
        string typeName;
        ObjectList names;
        int index;
        string name, value;
        QueryOptions output;
        typeName = "\"" + ContainerName + "." + this.TitleName + "Output\"";
        Output.Append(Indent + "<element m:type=" + typeName + ">\r\n");
        // With a wildcard output every attribute of the item is written except names ending in
        // "@type"; otherwise only the aliases listed in the entity set's outputs are written, in
        // their listed order.
        bool flag = HasWildcardAccess(EntitySet);
        if (flag) {
            names = item.ResolveAttrValues("*", false);
            index = 0;
            while (index < names.GetCount()) {
                name = (string) names.PeekAt(index);
                flag = (!name.EndsWith("@type"));
                if (flag) {
                    value = item.GetAttrValue(name);
                    flag = (value != null);
                    if (!flag) {
                        Output.Append(DoubleIndent + "<" + name + " m:null=\"true\"/>\r\n");
                    } else {
                        Output.Append(DoubleIndent + "<" + name + ">");
                        Output.Append(StringHelpers2.EncodeXml(value));
                        Output.Append("</" + name + ">\r\n");
                    }
                }
                index++;
            }
        } else {
            index = 0;
            while (index < EntitySet.Outputs.GetCount()) {
                output = (QueryOptions) EntitySet.Outputs.PeekAt(index);
                name = output.Alias;
                value = item.GetAttrValue(name);
                flag = (value != null);
                if (!flag) {
                    Output.Append(DoubleIndent + "<" + name + " m:null=\"true\"/>\r\n");
                } else {
                    Output.Append(DoubleIndent + "<" + name + ">");
                    Output.Append(StringHelpers2.EncodeXml(value));
                    Output.Append("</" + name + ">\r\n");
                }
                index++;
            }
        }
        Output.Append(Indent + "</element>\r\n");
    }


    protected internal void WriteFeedFooter() {
        Output.Append("</" + this.TitleName + ">");
    }


    /// <summary>
    /// Like ReportError, leaves any status of 400 or above in place.
    /// </summary>
    protected internal void SetStatusCode(int statusCode) {
        CacheManager current = NullContextFactory.CreateEmptyContext();
        bool flag = (current == null);
        if (!flag) {
            flag = (current.GetResponse().GetStatusCode() >= 400);
            if (!flag) {
                current.GetResponse().SetStatusCode(statusCode);
            }
        }
    }


    /// <summary>
    /// Closes the root only if it was opened, sets status 204 when there is no entity set or it has
    /// no outputs, and then sends whatever is still buffered.
    /// </summary>
    public override void FinishResponse(RequestContext context) {
        bool flag = (!IsHeaderWritten);
        if (!flag) {
            WriteFeedFooter();
        }
        flag = (EntitySet != null && EntitySet.Outputs.GetCount() > 0);
        if (!flag) {
            SetStatusCode(204);
        }
        FlushResponse(context);
    }


    /// <summary>
    /// The first call writes the XML header before the element; items after that only append
    /// elements.
    /// </summary>
    public override void ApplySchema(RequestContext context, AttributeItem item) {
        bool flag = IsHeaderWritten;
        if (!flag) {
            WriteSeparator();
            IsHeaderWritten = true;
        }
        WriteEntryProperties(item);
        EntryCount++;
        // The check runs after the increment, so the buffer is flushed after every 151st item and
        // the count then starts again from 0.
        flag = (EntryCount <= 150);
        if (!flag) {
            FlushResponse(context);
            EntryCount = 0;
        }
    }
}
}
