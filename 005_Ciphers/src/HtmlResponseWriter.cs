/*
 * Renders feed entries as an HTML page holding a table, and sends the markup to the response after
 * every call. WriteEntry writes the page head once, fixes the column set from the first entry,
 * writes the header row on that first entry and writes a data row every time. HandleError adds
 * error rows, and EndResponse closes the table and the page. All text goes into one shared
 * TextBuilder, which ResolveVersion encodes, writes to context.Content and replaces. Between calls
 * the writer keeps only its flags, the row count and the column keys.
 */
using System;
using System.Collections;
using MelmeTro;

namespace Ciphers 
{
	internal sealed partial class HtmlResponseWriter : FeedWriter, IFeedHandler, IMetadataHandler {

        public const string HtmlContentType = "text/html";

        /// <summary>
        /// Holds pending markup that has not yet been sent; every ResolveVersion call empties it.
        /// </summary>
        private TextBuilder sb;
        /// <summary>
        /// The header row under construction. It restarts as &lt;tr&gt; for each entry but is
        /// written out only for the first one.
        /// </summary>
        private string headerbinding;
        /// <summary>
        /// The data row for the current entry, rebuilt from &lt;tr&gt; on every WriteEntry.
        /// </summary>
        private string headeritem;
        private int headercnt;
        private int rowcnt;
        /// <summary>
        /// Column keys taken from the first entry, null until then. Later entries are read through
        /// this list in the same order, so all rows line up.
        /// </summary>
        private ObjectList headerfields;
        /// <summary>
        /// headerwritten guards the html, head and body preamble. tableHeaderIsWritten records that
        /// a &lt;table&gt; is open and must be closed.
        /// </summary>
        private bool headerwritten;
        private bool tableHeaderIsWritten;

        private void WriteRow(AnnotationSource item) {
            // For the first entry, its keys are sorted and filtered to fix the columns, and header
            // and data cells are built in the same pass.
            if (this.headerfields == null) {
                this.headerfields = new ObjectList();
                object keys = item.fB(null, false);

                if (((ObjectList)keys).GetCount() > 0)
                {
                    UnsetElement.SortList<ArrayList>((ObjectList)keys, '\u0232', 554);
                }

                for (int i = 0; i < ((ObjectList)keys).GetCount(); i++) {
                    string key = (string)((ObjectList)keys).ItemAt(i);
                    object route = StringUtil.ParseRoute(key);
                    // A key whose route is not a ParseState gets no column. A ParseState key is
                    // dropped only when its Source is rss and HasMore is set, so with the
                    // ex_non_rss option on, an rss-sourced key gets no column.
                    if (route is ParseState && (((ParseState)route).Source == null || !ObjectStack.AreStringsEqual<string, string>(((ParseState)route).Source, "rss", 66, 60) || !this.HasMore)) {
                        FinallyElement.AppendItem<object, ArrayList>(this.headerfields, key, 651, '\u02CE');
                        // Unless ProjectAll is set, the header shows the namespace prefix from the
                        // route's Owner instead of the key. headerfields still stores the full
                        // key.
                        if (!this.ProjectAll) {
                            key = this.GetNamespacePrefix(((ParseState)route).Owner);
                        }
                        string value = GetCellValue(item, ((ParseState)route).Text);
                        this.headerbinding = IdleFilter.ConcatStrings<string, string, string, string>(this.headerbinding, "<th>", key, "</th>", 51, 16);
                        this.headeritem = IdleFilter.ConcatStrings<string, string, string, string>(this.headeritem, "<td>", value, "</td>", 322, 353);
                        this.headercnt++;
                    }
                }
            } else {
                // Later entries add only data cells, so keys that were absent from the first entry
                // never get a column.
                for (int i = 0; i < this.headerfields.GetCount(); i++) {
                    string key = (string)this.headerfields.ItemAt(i);
                    string value = GetCellValue(item, key);
                    this.headeritem = IdleFilter.ConcatStrings<string, string, string, string>(this.headeritem, "<td>", value, "</td>", 429, 398);
                }
            }
        }

        private string GetCellValue(AnnotationSource item, string key) {
            string type = this.GetEdmType(key);
            string myData = JoinValues(item.fW(key, true));

            // The value is formatted by its EDM type only when both the type and the joined value
            // are non-empty. Otherwise the escaped text is returned as it is.
            if (!(StringUtil.IsNullOrEmpty(type) || StringUtil.IsNullOrEmpty(myData)))
            {
                myData = FeedWriter.FormatValue2(myData, type, ServiceVersion);
            }
            return myData;
        }

        public void WriteEntry(FeedContext context, AnnotationSource item) {
            this.headercnt = 0;
            // rowcnt counts entries across the whole response, and below it limits the table
            // opening and the header row to the first entry.
            this.rowcnt++;
            this.headerbinding = "<tr>";
            this.headeritem = "<tr>";
            if (!this.headerwritten)
            {
                this.WriteHtmlHeader(context);
                this.headerwritten = true;
            }
            this.WriteRow(item);

            this.headerbinding = MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>(this.headerbinding, "</tr>\n", 697, 706);
            this.headeritem = MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>(this.headeritem, "</tr>\n", 867, 792);

            if (this.rowcnt == 1) {
                // A table that HandleError opened before the first entry is closed here, so the
                // entries start a fresh table with their own header row.
                if (this.tableHeaderIsWritten) {
                    this.sb.AppendString("</table>");
                }
                this.sb.AppendString("<table>");
                this.sb.AppendString(this.headerbinding);
                this.tableHeaderIsWritten = true;
            }
            this.sb.AppendString(this.headeritem);

            // Flushing after every entry sends each row to the response as soon as it is built.
            ResolveVersion(context);
        }

        public void EndResponse(FeedContext context) {
            // Writing the preamble here as well means an empty feed still yields a complete page.
            if (!this.headerwritten)
            {
                this.WriteHtmlHeader(context);
                this.headerwritten = true;
            }
            if (this.tableHeaderIsWritten) {
                this.sb.AppendString("</table>");
            }
            this.tableHeaderIsWritten = false;
            this.sb.AppendString("</body>\n");
            this.sb.AppendString("</html>\n");

            ResolveVersion(context);
        }

        protected internal void ResolveVersion(FeedContext context)
        {
            try
            {
                // The whole buffer is turned into a string and encoded to bytes in one step, and
                // the bytes are handed on only if context.Content exists.
                object bytes = Asn1Codec.PemEncodingHelper.EncodeWithSpecialCharset(MelmeTro.FeedOps.MIRORELItemSorter.ConvertToString<object>(this.sb, 832, 863));
                if (context.Content != null)
                {
                    context.Content.fT((byte[])bytes);
                    context.Content.X();
                }
                // The buffer is replaced even when context.Content is null, so text built in that
                // case is dropped rather than carried into the next call.
                this.sb = new TextBuilder();
            }
            catch (Exception e)
            {
                // Any failure while encoding or writing is rethrown as a MIRORELException that
                // carries the original exception's message.
                throw new MIRORELException("mirorel:html_repsonse", MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>("Unable to write HTML to the response." +
                    "The write failed because of the following error.", CodecException.GetMessage(e), 262, 381));
            }
        }

        private string JoinValues(ObjectList values)
        {
            object result = "";
            if (values != null)
            {
                // A single value is only XML-escaped. With several values, each is escaped, passed
                // through StripChars with the comma set, and the results are separated by one
                // comma each. A null list or an empty one yields an empty string.
                if (values.GetCount() == 1)
                {
                    result = StringUtil.EscapeXml((string)values.ItemAt(0));
                }
                else
                {
                    for (int i = 0; i < values.GetCount(); i++)
                    {
                        if (i != 0)
                        {
                            result = Sha256Hash.ConcatPair<object, object>(result as string, (object)',', '\u03DD', '\u03AA');
                        }
                        result = MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>(result as string, StringUtil.StripChars(StringUtil.EscapeXml((string)values.ItemAt(i)), new char[] { ',' }, '/'), 503, 396);
                    }
                }
            }
            return result as string;
        }

        private void WriteHtmlHeader(FeedContext context)
        {
            this.sb.AppendString("<html>\n");
            this.sb.AppendString("<head>\n<meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf8\" />");
            bool noCss = true;
            // The stylesheet link comes from the _profile item when the context has one. Any
            // exception while reading it is swallowed, and a null escaped result also falls back
            // to the inline style below.
            if (context != null)
            {
                AnnotationSource profile = (AnnotationSource)context.LookupItem("_profile");
                if (profile != null)
                {
                    try
                    {
                        object style_sheet = StringUtil.EscapeXml(profile.H(""));

                        if (style_sheet is string)
                        {
                            noCss = false;
                            this.sb.AppendString(Pbkdf2.JoinStrings<string, string, string>("<link href=\"", (string)style_sheet, "\" rel=\"stylesheet\" type=\"text/css\"></link>", '\u013B', '\u0133'));
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            if (noCss)
            {
                this.sb.AppendString("<style>table, td, th { font-family:verdana, arial; font-size:.85em; padding: 3; border:1px solid gainsboro; border-collapse: collapse} </style>\n");
            }

            this.sb.AppendString("</head>\n");
            this.sb.AppendString("<body>\n");
        }

        public void HandleError(FeedContext context, MIRORELException exception)
        {
            string result = "";
            result = MelmeTro.BeldeVio.ListFeeds.ConcatStrings<string, string>(result, UshortKeyEncryptor.ReadErrorMessage<MIRORELException>(exception, 122, 107), 682, 721);

            if (!this.headerwritten)
            {
                this.WriteHtmlHeader(context);
                this.headerwritten = true;
            }
            // Errors are written as table rows, so a table is opened if none is open; EndResponse
            // closes it later.
            if (!this.tableHeaderIsWritten)
            {
                this.sb.AppendString("<table>\n");
                this.tableHeaderIsWritten = true;
            }

            this.sb.AppendString("<tr><td>Error Code</td><td>Error Description</td></tr>\n");
            // The first cell holds the escaped GetErrorText result, and the second holds the
            // escaped ReadErrorMessage text.
            this.sb.AppendString(Pbkdf2.JoinStrings<string, string, string>("<tr><td>", StringUtil.EscapeXml(LibraryResolver.ImportEntry.GetErrorText<MIRORELException>(exception, '\u03D1', 930)), "</td>", '\u02DF', '\u02D7'));
            this.sb.AppendString(string.Concat("<td>", StringUtil.EscapeXml(result), "</td></tr>"));

            ResolveVersion(context);
        }

        public void WriteHeaders(FeedContext context)
        {
            base.WriteHeaders(context);

            // Content-Type is set to text/html only when the context returns an item for the empty
            // name.
            if (context.GetItemByName("") != null)
            {
                context.GetItemByName("").kT("Content-Type", HtmlContentType);
            }
            // The ex_non_rss output option turns on HasMore, which makes WriteRow drop columns
            // whose route Source is rss.
            if (StringUtil.HasEntry("ex_non_rss", context.OutputOptions))
            {
                this.HasMore = true;
            }
        }

        public HtmlResponseWriter()
        {
            this.tableHeaderIsWritten = false;
            this.headercnt = 0;
            this.HasMore = false;
            this.headerwritten = false;
            this.headerfields = null;
            this.sb = new TextBuilder();
            this.rowcnt = 0;
            this.headerbinding = "";
            this.headeritem = "";
        }


        internal static char ConvertToChar<T0>(T0 value, int dummy1, char dummy2)
        {
            // Calls Convert.ToChar on the boxed value, which throws for unsupported types and for
            // strings that are not exactly one character long.
            return Convert.ToChar((object)value);
        }

        /// <summary>
        /// The IFeedHandler members forward to the public methods, passing the same context and
        /// exception.
        /// </summary>
        void IFeedHandler.SetResponseHeaders(FeedContext context)
        {
            WriteHeaders(context);
        }

        void IFeedHandler.WriteError(FeedContext context, MelmeTro.MIRORELException exception)
        {
            HandleError(context, exception);
        }

        void IFeedHandler.CompleteWriting(FeedContext context)
        {
            EndResponse(context);
        }
    }
}
