/*
 * Renders feed entries as an HTML table streamed to the response, and builds several tag elements
 * from their attribute lists. HtmlResponseWriter runs in a fixed order: SetResponseHeaders, then
 * WriteEntry for each entry (or WriteError), then CompleteWriting. The first of these writing
 * calls emits the document head. The column set is fixed by the first entry and reused for every
 * later one, and each writing call ends with Flush, which sends the buffered markup and starts a
 * new buffer. Each tag constructor walks its node's attributes, matching names case-insensitively
 * through EqualsOrdinalIgnoreCase. It throws SourceSyntaxException on unknown names or missing
 * required ones. ImportTag searches several directories for a library, and IncludeCTag copies a
 * file's bytes into the context's buffer.
 */
using System;
using System.Collections;
using MelmeTro;

namespace Asn1Codec {


    internal sealed partial class HtmlResponseWriter : ODataFeedWriter, FeedStage, DateBound {

        public const string ContentType = "text/html";
        /// <summary>
        /// Data row markup for the entry being written. WriteEntry resets it to "&lt;tr&gt;",
        /// AppendColumns adds one "&lt;td&gt;" cell per column, and WriteEntry then closes it.
        /// </summary>
        private string m_inner_body;
        internal static char[] charBuffer;
        /// <summary>
        /// Shared writer state. Owner is the column list captured from the first entry and stays
        /// null until then. Name holds the header row markup, and Index counts the columns shown
        /// for the current entry. Found is set by SetResponseHeaders. Entry is the pending output
        /// buffer that Flush sends and replaces.
        /// </summary>
        private SourceStreamReader.ScanState m_state;

        /// <summary>
        /// Fills the header and data rows for one entry. On the first call it chooses and records
        /// the columns from the entry's own names. On every later call it only looks up the
        /// recorded names, so a name first seen in a later entry never gets a column.
        /// </summary>
        private void AppendColumns(FeedElement element) {
            string key_name;
            string body;
            // Owner is null only until the first entry has been processed, and that makes this
            // branch run exactly once per writer.
            bool is_valid_m_keys = m_state.Owner != null;
            if (! is_valid_m_keys) {
                m_state.Owner = new ObjectStack2();
                ObjectStack2 row = element.GetNames(null, false);
                bool has_names = row.GetCount() > 0;
                if (has_names) {
                    // Sorting is skipped for an empty name list, so an entry with no names
                    // produces an empty column list and empty rows from then on.
                    MelmeTro.Formatters.sysdatetime.Sort<ArrayList>(row, 'ů', 362);
                }
                for (int i = 0; i < row.GetCount(); i++) {
                    key_name = (string)row.GetAt(i);
                    ParseState value = Utilities2.ParseEndpoint(key_name);
                    // A name is shown when ParseEndpoint returns a value and its Target is null,
                    // or is not "rss", or Found is still false. For example, a name whose Target
                    // is "rss" is hidden only once SetResponseHeaders has set Found.
                    bool is_shown = value != null && (value.Target == null || !MelmeTro.unauth_rst.StringsEqual<string, string>(value.Target, "rss", 650, 759) || !m_state.Found);
                    if (is_shown) {
                        // The column is recorded under the original name before key_name is
                        // changed below, so later entries look it up by that name.
                        EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(m_state.Owner, key_name, 192, 'Ö');
                        // The header text is the raw name when isKeyLookup is set or there are no
                        // parameters. Otherwise the header is replaced by the parameter value for
                        // value.Source.
                        bool is_key_lookup = isKeyLookup || parameters.GetCount() == 0;
                        if (! is_key_lookup) {
                            key_name = GetParameterValue(value.Source);
                        }
                        // In this first pass the cell is looked up by value.Label. The later-entry
                        // branch looks up by the recorded name instead.
                        body = GetColumnValue(element, value.Label);
                        m_state.Name = ParameterHandlerBase.ConcatStrings<string, string, string, string>(m_state.Name, "<th>", key_name, "</th>", '˔', 765);
                        m_inner_body = ParameterHandlerBase.ConcatStrings<string, string, string, string>(m_inner_body, "<td>", body, "</td>", 'ķ', 286);
                        m_state.Index = m_state.Index + 1;
                    }
                }
            }
            else {
                for (int i = 0; i < m_state.Owner.GetCount(); i++) {
                    key_name = (string)m_state.Owner.GetAt(i);
                    body = GetColumnValue(element, key_name);
                    m_inner_body = ParameterHandlerBase.ConcatStrings<string, string, string, string>(m_inner_body, "<td>", body, "</td>", 'ú', 211);
                }
            }
        }

        /// <summary>
        /// Joins all values found for the name into escaped text. When ToEdmType yields a non-empty
        /// type and the text is non-empty, the text is reformatted for that type and the writer's
        /// ODataVersion. Otherwise the joined text is returned as it is.
        /// </summary>
        private string GetColumnValue(FeedElement element, string key_name) {
            string prefix_str = ToEdmType(key_name);
            string val = this.JoinValues(element.FindValues(key_name, true));
            bool is_prefix_null_or_value_null = Utilities2.IsEmpty(prefix_str) || Utilities2.IsEmpty(val);
            if (! is_prefix_null_or_value_null) {
                val = ODataFeedWriter.FormatValue(val, prefix_str, this.ODataVersion);
            }
            return val;
        }

        /// <summary>
        /// Writes the head section and opens the body. A "_profile" item on the context that is a
        /// FeedElement supplies a stylesheet link. Without a non-null file name from it, an inline
        /// table style is written instead.
        /// </summary>
        private void printGenericHtmlHeader(RequestContext http_res) {
            string file_name = null;
            m_state.Entry.Append("");
            m_state.Entry.Append("<head>\n<meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf8\" />");
            bool use_style_sheet = true;
            bool is_valid_http_res = http_res != null;
            if (is_valid_http_res) {
                // With a null context the profile lookup is skipped and the inline style is always
                // used.
                object output_info = http_res.LookupItem("_profile");
                bool is_profile = output_info is FeedElement;
                if (is_profile) {
                    // Any exception while reading the profile is swallowed. If it happens before
                    // use_style_sheet is cleared, the inline style is still written.
                    try {
                        file_name = Utilities2.XmlEscape(((FeedElement)output_info).GetText(""));
                        bool has_file_name = file_name != null;
                        if (has_file_name) {
                            use_style_sheet = false;
                            m_state.Entry.Append(MessageFormatter.Concat<string, string, string>("<link href=\"", file_name, "\" rel=\"stylesheet\" type=\"text/css\"></link>", 'Ƈ', 427));
                        }
                    }
                    catch (System.Exception) {
                    }
                }
            }
            if (use_style_sheet) {
                m_state.Entry.Append("<style>table, td, th { font-family:verdana, arial; font-size:.85em; padding: 3; border:1px solid gainsboro; border-collapse: collapse} </style>\n");
            }
            m_state.Entry.Append("</head>\n");
            m_state.Entry.Append("<body>\n");
        }

        /// <summary>
        /// Writes one entry as a table row and sends it at once. The head is written only if no
        /// earlier call wrote it. The table tag and header row are written only for the first
        /// entry. For example, three entries give one "&lt;table&gt;", one header row and three
        /// data rows, each data row sent by its own Flush.
        /// </summary>
        public void WriteEntry(RequestContext http_res, FeedElement ex_src) {
            m_state.Index = 0;
            // The counter is incremented before the first-entry check, so the first entry sees
            // totalCount equal to 1.
            totalCount++;
            m_state.Name = "<tr>";
            m_inner_body = "<tr>";
            bool is_send_start = isFlagged;
            if (! is_send_start) {
                this.printGenericHtmlHeader(http_res);
                isFlagged = true;
            }
            this.AppendColumns(ex_src);
            m_state.Name = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(m_state.Name, "</tr>\n", 787, '̪');
            m_inner_body = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(m_inner_body, "</tr>\n", 13, '4');
            bool is_first_entry = totalCount == 1;
            if (is_first_entry) {
                // isSkipped marks an open table. It can already be true here if WriteError opened
                // a table before the first entry, and that table is closed before the entry table
                // starts.
                bool has_table = isSkipped;
                if (has_table) {
                    m_state.Entry.Append("</table>");
                }
                m_state.Entry.Append("<table>");
                m_state.Entry.Append(m_state.Name);
                isSkipped = true;
            }
            m_state.Entry.Append(m_inner_body);
            Flush(http_res);
        }

        /// <summary>
        /// Ends the document. The head is still written when no entry or error came first, so an
        /// empty feed still yields a head and body. Any open table is closed and the table flag
        /// cleared before the body is closed and flushed.
        /// </summary>
        public void CompleteWriting(RequestContext http_res) {
            bool is_send_start = isFlagged;
            if (! is_send_start) {
                this.printGenericHtmlHeader(http_res);
                isFlagged = true;
            }
            bool has_table = isSkipped;
            if (has_table) {
                m_state.Entry.Append("</table>");
            }
            isSkipped = false;
            m_state.Entry.Append("</body>\n");
            m_state.Entry.Append("");
            Flush(http_res);
        }

        /// <summary>
        /// Converts the pending buffer to text, encodes it and writes it to http_res.source when
        /// that is non-null, then flushes the stream. A new buffer is always started, so nothing is
        /// sent twice, and with a null source the buffered markup is dropped. Any exception,
        /// including one from a null context, is rethrown as MIRORELException with the original
        /// error text appended.
        /// </summary>
        protected internal void Flush(RequestContext http_res) {
            try {
                byte[] output_info = PemEncodingHelper.EncodeWithSpecialCharset(ValueHelper2.ConvertToString<object>(m_state.Entry, '#', 0));
                bool is_valid_http_res = http_res.source != null;
                if (is_valid_http_res) {
                    http_res.source.Write(output_info);
                    http_res.source.Flush();
                }
                m_state.Entry = new TextBuilder();
            }
            catch (System.Exception ex) {
                throw new MIRORELException("mirorel:html_repsonse", MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("Unable to write HTML to the response.The write failed because of the following error.", MimeCodecException.GetExceptionText(ex), 351, 'Ŧ'));
            }
        }

        /// <summary>
        /// Joins values into one escaped string. Null or an empty list gives "". A single value is
        /// escaped only, so its commas are kept. With several values, each one is escaped, its
        /// commas are replaced by '/', and the values are joined with ','. For example, ["a,b",
        /// "c"] gives "a/b,c".
        /// </summary>
        private string JoinValues(ObjectStack2 values) {
            string prefix = "";
            bool is_valid_values = values != null;
            if (is_valid_values) {
                bool is_single_value = values.GetCount() == 1;
                if (is_single_value) {
                    prefix = Utilities2.XmlEscape((string)values.GetAt(0));
                }
                else {
                    for (int i = 0; i < values.GetCount(); i++) {
                        if (i != 0) {
                            prefix = ColumnVisitor.ConcatToString<object, object>(prefix, ',', 92, 16);
                        }
                        string suffix = (string)values.GetAt(i);
                        char[] seperators = new char[1];
                        seperators[0] = ',';
                        prefix = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(prefix, Utilities2.ReplaceChars(Utilities2.XmlEscape(suffix), seperators, '/'), 313, 'Ā');
                    }
                }
            }
            return prefix;
        }

        /// <summary>
        /// Writes an error as a two-row table: a fixed header row, then a row with the escaped
        /// error code and the escaped message. The head is written only if no earlier call wrote
        /// it, and a table is opened only if none is open, so an error after entries lands in the
        /// entry table. CompleteWriting later closes it.
        /// </summary>
        public void WriteError(RequestContext http_res, MIRORELException ex) {
            string final_err = "";
            final_err = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(final_err, IdentifierFormatter.GetExceptionMessage<MIRORELException>(ex, '4', 50), 484, 'ǝ');
            bool is_send_start = isFlagged;
            if (! is_send_start) {
                this.printGenericHtmlHeader(http_res);
                isFlagged = true;
            }
            bool has_table = isSkipped;
            if (! has_table) {
                m_state.Entry.Append("<table>\n");
                isSkipped = true;
            }
            m_state.Entry.Append("<tr><td>Error Code</td><td>Error Description</td></tr>\n");
            m_state.Entry.Append(MessageFormatter.Concat<string, string, string>("<tr><td>", Utilities2.XmlEscape(QuotedPrintableDecoder.GetErrorCode<MIRORELException>(ex, '·', 224)), "</td>", 'ʴ', 664));
            m_state.Entry.Append("<td>" + Utilities2.XmlEscape(final_err) + "</td></tr>");
            Flush(http_res);
        }

        /// <summary>
        /// Sets the HTML content type on the item found under the empty key, if present. Found is
        /// set when "ex_non_rss" appears in the context output. This must happen before the first
        /// WriteEntry, because the column list is fixed by that entry.
        /// </summary>
        public void SetResponseHeaders(RequestContext http_res) {
            base.SetResponseHeaders(http_res);
            bool has_response = http_res.FindItem("") != null;
            if (has_response) {
                http_res.FindItem("").SetHeader("Content-Type", HtmlResponseWriter.ContentType);
            }
            bool is_non_rss = Utilities2.ContainsLine("ex_non_rss", http_res.output);
            if (is_non_rss) {
                m_state.Found = true;
            }
        }

        /// <summary>
        /// Starts with no head written, no table open, no entries counted, an empty buffer and a
        /// null column list. The null list makes the first entry capture the columns.
        /// </summary>
        public HtmlResponseWriter() {
            m_state = new SourceStreamReader.ScanState();
            isSkipped = false;
            m_state.Index = 0;
            m_state.Found = false;
            isFlagged = false;
            m_state.Owner = null;
            m_state.Entry = new TextBuilder();
            totalCount = 0;
            m_state.Name = "";
            m_inner_body = "";
        }
    }

    /// <summary>
    /// Builds an "equals" condition from the attributes attr, action, item, value and case. When an
    /// attribute repeats, the later occurrence overwrites the earlier one.
    /// </summary>
    internal sealed class EqualsTag : IfStatement {

        public EqualsTag(PathNode2 rst_elem) {
            element = rst_elem;
            this.elseBranch = null;
            string case_sensitive = null;
            ArrayListEnumerator cursor = element.conditions.CreateCursor();
            while (cursor.HasNext()) {
                SettingEntry attr = (SettingEntry)cursor.Next();
                string attr_name = attr.GetKey();
                string attr_value = attr.GetValue();
                bool is_clover_attr = !ByteConverter.EqualsOrdinalIgnoreCase(attr_name, "attr");
                if (! is_clover_attr) {
                    attrExpression = new FormatParser(attr_value, element);
                }
                else {
                    is_clover_attr = ! ByteConverter.EqualsOrdinalIgnoreCase(attr_name, "action");
                    if (! is_clover_attr) {
                        actionName = attr_value;
                    }
                    else {
                        is_clover_attr = ! ByteConverter.EqualsOrdinalIgnoreCase(attr_name, "item");
                        if (! is_clover_attr) {
                            this.itemExpression = new FormatParser(attr_value, element);
                        }
                        else {
                            is_clover_attr = ! ByteConverter.EqualsOrdinalIgnoreCase(attr_name, "value");
                            if (! is_clover_attr) {
                                valueExpression = new FormatParser(attr_value, element);
                            }
                            else {
                                is_clover_attr = ! ByteConverter.EqualsOrdinalIgnoreCase(attr_name, "case");
                                if (! is_clover_attr) {
                                    case_sensitive = attr_value;
                                }
                                else {
                                    throw new SourceSyntaxException("mirorel:equals", MessageFormatter.Concat<string, string, string>("Unknown attribute ", attr_name, ".", '͒', 894), element);
                                }
                            }
                        }
                    }
                }
            }
            operatorName = "equals";
            // The comparison is case-sensitive unless a case attribute is present and its value,
            // after GetPathPart, equals "ignore" or "insensitive". In that case the operator
            // becomes "equalsignorecase".
            bool is_case_sensitive = case_sensitive == null || !MelmeTro.unauth_rst.StringsEqual<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(case_sensitive, 120, 79), "ignore", 513, 636) && !MelmeTro.unauth_rst.StringsEqual<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(case_sensitive, 749, 730), "insensitive", 851, 814);
            if (! is_case_sensitive) {
                operatorName = "equalsignorecase";
            }
            // Both attr and value are required. An item expression does not replace either of
            // them.
            bool has_attr_and_value = attrExpression != null && valueExpression != null;
            if (! has_attr_and_value) {
                throw new SourceSyntaxException("mirorel:equals", "Attribute 'attr' and 'value' must be specified for mirorel:equals.", element);
            }
        }
    }

    /// <summary>
    /// Builds a "notnull" condition from attr, action and item. The target is satisfied by either
    /// attr or item, although the error text names only attr.
    /// </summary>
    internal sealed class NotNullTag : IfStatement {

        public NotNullTag(PathNode2 rst_elem) {
            element = rst_elem;
            this.elseBranch = null;
            ArrayListEnumerator cursor = element.conditions.CreateCursor();
            while (cursor.HasNext()) {
                SettingEntry attr = (SettingEntry)cursor.Next();
                string attr_name = attr.GetKey();
                string attr_value = attr.GetValue();
                bool is_clover_attr = !ByteConverter.EqualsOrdinalIgnoreCase(attr_name, "attr");
                if (! is_clover_attr) {
                    attrExpression = new FormatParser(attr_value, element);
                }
                else {
                    is_clover_attr = ! ByteConverter.EqualsOrdinalIgnoreCase(attr_name, "action");
                    if (! is_clover_attr) {
                        actionName = attr_value;
                    }
                    else {
                        is_clover_attr = ! ByteConverter.EqualsOrdinalIgnoreCase(attr_name, "item");
                        if (! is_clover_attr) {
                            this.itemExpression = new FormatParser(attr_value, element);
                        }
                        else {
                            throw new SourceSyntaxException("mirorel:notnull", MessageFormatter.Concat<string, string, string>("Unknown attribute ", attr_name, ".", 'ʢ', 654), element);
                        }
                    }
                }
            }
            operatorName = "notnull";
            bool has_target = attrExpression != null || this.itemExpression != null;
            if (! has_target) {
                throw new SourceSyntaxException("mirorel:notnull", "Attribute 'attr' must be specified for mirorel:notnull.", element);
            }
        }
    }

    internal sealed partial class NotEqualsTag : IfStatement {

        /// <summary>
        /// Builds a "notequals" condition from attr, value, item and action. Unlike EqualsTag it
        /// accepts no case attribute, so the comparison mode is fixed.
        /// </summary>
        public NotEqualsTag(PathNode2 rst_elem) {
            element = rst_elem;
            this.elseBranch = null;
            ArrayListEnumerator cursor = element.conditions.CreateCursor();
            while (cursor.HasNext()) {
                SettingEntry attr = (SettingEntry)cursor.Next();
                string attr_name = attr.GetKey();
                string attr_value = attr.GetValue();
                bool is_clover_attr = !ByteConverter.EqualsOrdinalIgnoreCase(attr_name, "attr");
                if (! is_clover_attr) {
                    attrExpression = new FormatParser(attr_value, element);
                }
                else {
                    is_clover_attr = ! ByteConverter.EqualsOrdinalIgnoreCase(attr_name, "value");
                    if (! is_clover_attr) {
                        valueExpression = new FormatParser(attr_value, element);
                    }
                    else {
                        is_clover_attr = ! ByteConverter.EqualsOrdinalIgnoreCase(attr_name, "item");
                        if (! is_clover_attr) {
                            this.itemExpression = new FormatParser(attr_value, element);
                        }
                        else {
                            is_clover_attr = ! ByteConverter.EqualsOrdinalIgnoreCase(attr_name, "action");
                            if (! is_clover_attr) {
                                actionName = attr_value;
                            }
                            else {
                                throw new SourceSyntaxException("mirorel:notequals", MessageFormatter.Concat<string, string, string>("Unknown attribute ", attr_name, ".", 'ɯ', 579), element);
                            }
                        }
                    }
                }
            }
            operatorName = "notequals";
            // As with equals, both attr and value must be present, and an item alone is rejected.
            bool has_attr_and_value = attrExpression != null && valueExpression != null;
            if (! has_attr_and_value) {
                throw new SourceSyntaxException("mirorel:notequals", "Attribute 'attr' and 'value' must be specified for mirorel:notequal.", element);
            }
        }
    }

    internal sealed partial class NullTag : IfStatement {

        /// <summary>
        /// Builds a "null" condition from attr, action and item. Either attr or item satisfies the
        /// target check.
        /// </summary>
        public NullTag(PathNode2 rst_elem) {
            element = rst_elem;
            this.elseBranch = null;
            ArrayListEnumerator cursor = element.conditions.CreateCursor();
            while (cursor.HasNext()) {
                SettingEntry curr = (SettingEntry)cursor.Next();
                string attr_name = curr.GetKey();
                string attr_value = curr.GetValue();
                bool is_clover_attr = !ByteConverter.EqualsOrdinalIgnoreCase(attr_name, "attr");
                if (! is_clover_attr) {
                    attrExpression = new FormatParser(attr_value, element);
                }
                else {
                    is_clover_attr = ! ByteConverter.EqualsOrdinalIgnoreCase(attr_name, "action");
                    if (! is_clover_attr) {
                        actionName = attr_value;
                    }
                    else {
                        is_clover_attr = ! ByteConverter.EqualsOrdinalIgnoreCase(attr_name, "item");
                        if (! is_clover_attr) {
                            this.itemExpression = new FormatParser(attr_value, element);
                        }
                        else {
                            throw new SourceSyntaxException("mirorel:notexist", MessageFormatter.Concat<string, string, string>("Unknown attribute ", attr_name, ".", 'ʝ', 689), element);
                        }
                    }
                }
            }
            operatorName = "null";
            bool has_target = attrExpression != null || this.itemExpression != null;
            if (! has_target) {
                throw new SourceSyntaxException("mirorel:null", "Attribute 'attr' must be specified for mirorel:null.", element);
            }
        }
    }

    /// <summary>
    /// Execute forwards to EmitImport. Compile forwards to CompileImport, which hands the tag to
    /// ThrowUnsupported on the writer.
    /// </summary>
    internal sealed class ImportTag : ElementBase {
		void ElementBase.Execute(RequestContext http_res) { this.EmitImport(http_res); }
		void ElementBase.Compile(CodeBuilder writer) { this.CompileImport(writer); }

        private FormatParser m_lib_expr;
        protected internal PathNode2 context;
        private FormatParser m_ns_expr;
        private string m_lib = null;
        /// <summary>
        /// Holder for the optional prefix expression. Its Payload stays null when no prefix
        /// attribute is given.
        /// </summary>
        private RequestState.TicketHolder m_prefix = new RequestState.TicketHolder();

        public ImportTag(PathNode2 rst_elem) {
            this.context = rst_elem;
            // The owner's library path is kept as a fallback search directory for FindLibrary.
            this.m_lib = this.context.owner.LibraryPath;
            SessionHelper.CreateKeyword(rst_elem.GetParent());
            ArrayListEnumerator cursor = this.context.conditions.CreateCursor();
            bool is_clover_attr;
            while (cursor.HasNext()) {
                SettingEntry curr = (SettingEntry)cursor.Next();
                string attr_name = curr.GetKey();
                string attr_value = curr.GetValue();
                is_clover_attr = !ByteConverter.EqualsOrdinalIgnoreCase(attr_name, "lib");
                if (! is_clover_attr) {
                    this.m_lib_expr = new FormatParser(attr_value, this.context);
                }
                else {
                    is_clover_attr = ! ByteConverter.EqualsOrdinalIgnoreCase(attr_name, "prefix");
                    if (! is_clover_attr) {
                        this.m_prefix.Payload = new FormatParser(attr_value, this.context);
                    }
                    else {
                        is_clover_attr = ! ByteConverter.EqualsOrdinalIgnoreCase(attr_name, "ns");
                        if (! is_clover_attr) {
                            m_ns_expr = new FormatParser(attr_value, this.context);
                        }
                        else {
                            throw new SourceSyntaxException("mirorel:import", MessageFormatter.Concat<string, string, string>("Unknown attribute ", attr_name, ".", 'ρ', 1005), this.context);
                        }
                    }
                }
            }
            // The lib attribute is mandatory, and without it the tag cannot be built.
            is_clover_attr = !(this.m_lib_expr == null);
            if (! is_clover_attr) {
                throw new SourceSyntaxException("mirorel:import", "Attribute 'lib' must be specified for mirorel:import.", this.context);
            }
            // A prefix needs ns, but ns without a prefix is accepted.
            is_clover_attr = this.m_prefix.Payload == null || m_ns_expr != null;
            if (! is_clover_attr) {
                throw new SourceSyntaxException("mirorel:import", "Attribute 'ns' must be specified with the 'prefix' attribute in mirorel:import.", this.context);
            }
        }

        /// <summary>
        /// Renders the library name and resolves it through FindLibrary unless it is already a full
        /// path. It then registers the import with the rendered ns and prefix, passing null for
        /// whichever is absent.
        /// </summary>
        public void EmitImport(RequestContext http_res) {
            string print_str = this.m_lib_expr.Render(http_res);
            bool is_full_path = StringUtil.IsFullPath(print_str);
            if (! is_full_path) {
                print_str = this.FindLibrary(http_res, print_str);
            }
            http_res.GetWriter().AddImport(print_str, m_ns_expr != null ? m_ns_expr.Render(http_res) : null, this.m_prefix.Payload != null ? this.m_prefix.Payload.Render(http_res) : null);
        }

        /// <summary>
        /// Tries candidate paths in order and returns the first one that exists. The order is: the
        /// app bin directory, a '~'-resolved app path when the name contains '~', the tag's library
        /// directory, and then ResolveFile. Each location is checked first as given and then with
        /// ".dll" appended. For example, "Foo" checks AppBin/Foo, then AppBin/Foo.dll, and so on.
        /// When no candidate exists, the name is returned unchanged.
        /// </summary>
        private string FindLibrary(RequestContext http_res, string print_str) {
            string str_find_result = StringUtil.Combine(http_res.output.AppBin, print_str);
            if (StringUtil.FileExists(str_find_result)) {
                return str_find_result;
            }
            if (StringUtil.FileExists(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(str_find_result, ".dll", 10, '3'))) {
                return MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(str_find_result, ".dll", 26, '#');
            }
            bool has_app_root = ResponseState.FindCharIndex<string>(print_str, '~', 'Ə', 'Ƴ') != -1;
            if (has_app_root) {
                str_find_result = Utilities2.ResolveAppPath(http_res, print_str);
                if (StringUtil.FileExists(str_find_result)) {
                    return str_find_result;
                }
                if (StringUtil.FileExists(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(str_find_result, ".dll", 774, '̿'))) {
                    return MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(str_find_result, ".dll", 539, 'Ȣ');
                }
            }
            str_find_result = StringUtil.Combine(this.m_lib, print_str);
            if (StringUtil.FileExists(str_find_result)) {
                return str_find_result;
            }
            if (StringUtil.FileExists(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(str_find_result, ".dll", 229, 'Ü'))) {
                return MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(str_find_result, ".dll", 1021, 'τ');
            }
            str_find_result = Utilities2.ResolveFile(http_res, print_str).Name;
            if (StringUtil.FileExists(str_find_result)) {
                return str_find_result;
            }
            str_find_result = Utilities2.ResolveFile(http_res, MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(print_str, ".dll", 679, 'ʞ')).Name;
            if (StringUtil.FileExists(str_find_result)) {
                return str_find_result;
            }
            return print_str;
        }

        public void CompileImport(CodeBuilder writer) {
            writer.ThrowUnsupported("mirorel:import");
        }
    }

    internal sealed partial class IncludeCTag : ElementBase {
		void ElementBase.Execute(RequestContext http_res) { this.EmitInclude(http_res); }
		void ElementBase.Compile(CodeBuilder writer) { this.CompileInclude(writer); }

        private PathNode2 m_rst_info;
        private FormatParser m_file_expr;
        private string m_lib = null;

        /// <summary>
        /// Accepts only attributes whose name, after GetPathPart, passes HasPrefix for "file" or
        /// "document", and any other name throws. No attribute is required here. The last accepted
        /// attribute supplies the file expression.
        /// </summary>
        public IncludeCTag(PathNode2 rst_elem) {
            m_rst_info = rst_elem;
            this.m_lib = m_rst_info.owner.LibraryPath;
            ArrayListEnumerator cursor = m_rst_info.conditions.CreateCursor();
            while (cursor.HasNext()) {
                SettingEntry attr = (SettingEntry)cursor.Next();
                string attr_name = attr.GetKey();
                string attr_value = attr.GetValue();
                bool is_clover_attr = !MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(attr_name, 481, 470), "file", 184, 144) && !MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(attr_name, 1010, 965), "document", 604, 628);
                if (! is_clover_attr) {
                    m_file_expr = new FormatParser(attr_value, m_rst_info);
                }
                else {
                    throw new SourceSyntaxException("mirorel:includec", MessageFormatter.Concat<string, string, string>("Unknown attribute ", attr_name, ".", '˫', 711), m_rst_info);
                }
            }
        }

        /// <summary>
        /// Notifies the executor and sets the depth from the node's flags before including the
        /// file.
        /// </summary>
        public void EmitInclude(RequestContext http_res) {
            http_res.NotifyExecutor();
            http_res.SetDepth(m_rst_info.flags);
            IncludeFile(this, http_res);
        }

        /// <summary>
        /// Copies a file's bytes into the context's buffer. Nothing happens when the context has no
        /// buffer or the rendered name is null or empty. A name containing '~' is resolved against
        /// the app root. Otherwise it is combined with the library directory when one is set, and
        /// it then goes through ResolveFile.
        /// </summary>
        public static void IncludeFile(IncludeCTag tag, RequestContext http_res) {
            OutputStream output_info = http_res.GetInputBuffer();
            bool output_info_null = output_info == null;
            if (! output_info_null) {
                string found_file = tag.m_file_expr.Render(http_res);
                try {
                    bool file_name_null = found_file == null || MelmeTro.unauth_rst.StringsEqual<string, string>(found_file, "", 409, 484);
                    if (! file_name_null) {
                        string lib_dir = tag.m_lib;
                        bool has_app_root = ResponseState.FindCharIndex<string>(found_file, '~', 'ʔ', 'ʨ') != -1;
                        if (has_app_root) {
                            found_file = Utilities2.ResolveAppPath(http_res, found_file);
                        }
                        else {
                            bool has_lib_dir = lib_dir != null;
                            if (has_lib_dir) {
                                found_file = Utilities2.CombinePathWith(http_res, lib_dir, found_file);
                            }
                        }
                        found_file = Utilities2.ResolveFile(http_res, found_file).Name;
                        OutputStream file = null;
                        try {
                            MIRORELFileService file_service = new FileServiceRouter(http_res);
                            // The file is opened through FileServiceRouter in "r" mode and copied
                            // in 10240-byte chunks. Only the bytes actually read are written, so a
                            // 25000-byte file is written as 10240, 10240 and then 4520 bytes.
                            file = (OutputStream)file_service.Open(found_file, "r", false);
                            byte[] buffer = new byte[10240];
                            int nread;
                            while ((nread = file.Read(buffer, 0, 10240)) > 0) {
                                output_info.Write(PemEncodingHelper.CopyRange(buffer, 0, nread));
                            }
                        } finally {
                            // Errors from closing the file are swallowed, so they never hide an
                            // earlier error and never fail a successful copy.
                            try {
                                if (file != null) {
                                    file.Close();
                                }
                            }
                            catch (System.Exception) {
                            }
                        }
                    }
                }
                catch (System.Exception ex) {
                    throw new SourceSyntaxException("mirorel:includec", ParameterHandlerBase.ConcatStrings<string, string, string, string>("Could not include file ", found_file, ". ", MimeCodecException.GetExceptionText(ex), 'ϳ', 986), tag.m_rst_info);
                }
            }
        }

        /// <summary>
        /// Builds a tag without a node, for use in code. A null file leaves the file expression
        /// unset, and the null node makes WriteCode skip the node comment.
        /// </summary>
        public IncludeCTag(string file, string lib_dir) {
            bool file_null = file == null;
            if (! file_null) {
                m_file_expr = new FormatParser(file, (PathNode2)null);
            }
            this.m_lib = lib_dir;
        }

        /// <summary>
        /// Only a DefaultCodeBuilder receives generated code. Every other builder is handed to
        /// ThrowUnsupported.
        /// </summary>
        public void CompileInclude(CodeBuilder writer) {
            bool is_default_builder = writer is DefaultCodeBuilder;
            if (is_default_builder) {
                this.WriteCode((DefaultCodeBuilder)writer);
            }
            else {
                writer.ThrowUnsupported("mirorel:includec");
            }
        }

        /// <summary>
        /// Emits a comment for the node when one exists, then one statement. The statement calls
        /// MIRORELIncludecKeyWord.Exec with two arguments. The first is a MIRORELIncludecKeyWord
        /// constructor call taking the file expression and the literal text
        /// "getWorkingDirectory()". The second is the context variable.
        /// </summary>
        private void WriteCode(DefaultCodeBuilder writer) {
            bool has_node = m_rst_info != null;
            if (has_node) {
                writer.WriteCommentFor(m_rst_info).NewLine();
            }
            writer.Write("MIRORELIncludecKeyWord").Write(".Exec(");
            object[] args = new object[2];
            args[0] = m_file_expr;
            args[1] = "getWorkingDirectory()";
            writer.WriteConstructorCall("MIRORELIncludecKeyWord", args).Write(", ");
            writer.WriteContextVariable().Write(")").EndStatement();
        }

        internal sealed class IncludeArgs {
            internal BigNumber primaryRule;
            internal BigNumber secondaryRule;
            internal BigNumber fallbackRule;

            internal IncludeArgs() {
            }
        }

        internal sealed class IncludedFile {
            internal string fileName;
            internal string directory;
            internal string title;
            internal string path;
            internal int order;
            internal string encoding;
            internal string version;
            internal byte[] data;

            internal IncludedFile() {
            }
        }
    }
}
