/*
 * Writes feed entries as comma- or tab-separated text into a response. SetResponseHeaders chooses
 * the separator from the output format, sets an attachment file name, and may load a column list
 * into entitySet. Each WriteEntry call writes a row through WriteRow and flushes the buffer to
 * context.source. The first row also writes the header line and fixes the column list for every
 * later row. WriteError adds a two-field error row and flushes the same way.
 */
using System;
using System.Collections;
using MelmeTro;
using MelmeTro.Formatters;

namespace Asn1Codec
{
    /// <summary>
    /// CSV/TSV Formatter class. It generates the results as csv/tsv.
    /// </summary>
    internal sealed class CsvResponseWriter : ODataFeedWriter, FeedStage, DateBound
    {
        /// <summary>
        /// The MIME type for CSV format.
        /// </summary>
        public const string ExcelContentType = "application/vnd.ms-excel";
        /// <summary>
        /// The MIME type for TSV format.
        /// </summary>
        public const string TsvContentType = "text/tsv";

        /// <summary>
        /// The buffer that collects the output before it is written to the response.
        /// </summary>
        private TextBuilder buffer;

        /// <summary>
        /// Column names, for tracking header write.
        /// </summary>
        private ObjectStack2 columns;

        /// <summary>
        /// The delimiter sequence at the end of each row.
        /// </summary>
        private string rowDelimiter;

        /// <summary>
        /// The number of rows written.
        /// </summary>
        private int rowCount;

        /// <summary>
        /// Symbol holds the separator character and Label holds the header line while it is built;
        /// the constructor sets them to a comma and an empty string.
        /// </summary>
        private MelmeTro.help.odata.copyright_rst.CharLabel format;

        /// <summary>
        /// Writes no row delimiter at the end; WriteEntry and WriteError put one before the next
        /// row instead.
        /// </summary>
        private void WriteRow(FeedElement entry)
        {
            if (this.columns == null)
            {
                this.columns = new ObjectStack2();
                // When SetResponseHeaders loaded no column list, the names come from this first
                // entry, so the header follows the first entry's fields.
                if (entitySet == null)
                {
                    entitySet = entry.nH(null, false);
                    if (entitySet.GetCount() > 0)
                    {
                        MelmeTro.Formatters.sysdatetime.M<ArrayList>(entitySet, 'ǆ', 451);
                    }
                }

                bool first = true;
                for (int i = 0; i < entitySet.GetCount(); i++)
                {
                    string name = (string)entitySet.GetAt(i);

                    // A name is kept when ParseEndpoint returns a state and that state has no
                    // target, a target other than "rss", or isSingleton is false. Names targeted
                    // at "rss" are dropped only when isSingleton is true. Dropped names never
                    // enter columns, so data rows stay aligned with the header.
                    ParseState state = Utilities2.ParseEndpoint(name);
                    if (state != null
                        && (state.Target == null
                        || !MelmeTro.unauth_rst.StringsEqual<string, string>(state.Target, "rss", 1012, 905)
                        || !isSingleton))
                    {
                        // Uses the first flag rather than i, so a skipped name at index 0 does not
                        // leave a leading separator in the header.
                        if (first == false)
                        {
                            this.format.Label = ColumnVisitor.ConcatToString<object, object>(this.format.Label, this.format.Symbol, 477, 401);
                        }
                        else
                        {
                            first = false;
                        }

                        EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.columns, name, 533, 'ȃ');

                        // The header shows the parameter value for the name's source when any
                        // parameters exist; otherwise it shows the raw name.
                        string caption = parameters.GetCount() > 0 ? this.GetParameterValue(state.Source) : name;

                        // Only the name at index 0 of entitySet is checked. A caption equal to
                        // "ID" or starting with "ID_" is rewritten through GetPathPart.
                        if (i == 0)
                        {
                            if (MelmeTro.unauth_rst.StringsEqual<string, string>(caption, "ID", 267, 374)
                                || MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(caption, "ID_", 523, 547))
                            {
                                caption = MelmeTro.includes.infoModal_rst.GetPathPart<string>(caption, 1012, 963);
                            }
                        }

                        this.format.Label = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(this.format.Label, this.EscapeValue(caption), 979, 'Ϫ');
                    }
                }

                // columns is non-null from here on, so the header is written once per writer.
                this.buffer.Append(this.format.Label);
                this.buffer.Append(this.rowDelimiter);
            }

            // Cells follow the order of columns, with Symbol between cells but not before the
            // first.
            for (int i = 0; i < this.columns.GetCount(); i++)
            {
                if (i != 0)
                {
                    this.buffer.Append(this.format.Symbol);
                }

                string column = (string)this.columns.GetAt(i);
                string value = this.GetColumnValue(entry, column);
                this.buffer.Append(value);
            }
        }

        private string GetColumnValue(FeedElement entry, string column)
        {
            // Multiple values for one column are joined with spaces. Typed formatting runs only
            // when both the type and the joined value are non-empty. The result is always escaped.
            string type = ToEdmType(column);

            string value = this.JoinValues(entry.nE(column, true));

            if (Utilities2.IsEmpty(type) == false && Utilities2.IsEmpty(value) == false)
            {
                value = ODataFeedWriter.FormatValue(value, type, this.ODataVersion);
            }

            return this.EscapeValue(value);
        }

        /// <summary>
        /// Wraps the value in double quotes when it contains the separator or a quote, doubles
        /// every quote, and drops CR and LF. With a comma separator, a"b,c becomes "a""b,c". The
        /// value x plus newline plus y becomes xy, without quotes, because line breaks alone do not
        /// cause quoting.
        /// </summary>
        private string EscapeValue(string value)
        {
            string result = "";
            bool hasSeparator = false, hasQuote = false;

            if (ResponseState.FindCharIndex<string>(value, this.format.Symbol, '\u0382', 'ξ') != -1)
            {
                hasSeparator = true;
            }

            if (ResponseState.FindCharIndex<string>(value, '"', 'ƍ', 'Ʊ') != -1)
            {
                hasQuote = true;
            }

            if (hasSeparator == true || hasQuote == true)
            {
                result = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(result, "\"", 334, 'ŷ');
            }
            for (int i = 0; i < ValueHelper.MeasureStringLength<string>(value, 351, 330); i++)
            {
                char current = ColumnVisitor.ReadCharAt<string>(value, i, 'Α', 'Ͼ');

                if (current == '"')
                {
                    result = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(result, "\"\"", 805, '̜');
                }
                else if (current == '\r' || current == '\n')
                {
                    continue;
                }
                else
                {
                    result = ColumnVisitor.ConcatToString<object, object>(result, current, 654, 706);
                }
            }

            if (hasSeparator == true || hasQuote == true)
            {
                result = result + "\"";
            }
            return result;
        }

        /// <inheritdoc />
        public void WriteEntry(RequestContext context, FeedElement entry)
        {
            // The header already ends with a row delimiter, so none is added before the first data
            // row.
            if (this.rowCount != 0)
            {
                this.buffer.Append(this.rowDelimiter);
            }

            this.WriteRow(entry);
            this.rowCount++;
            // Flushing after every entry sends each row as soon as it is written.
            this.Flush(context);
        }

        /// <inheritdoc />
        public void CompleteWriting(RequestContext context)
        {
            // No End Document for TSV/CSV
        }

        protected internal void Flush(RequestContext context)
        {
            try
            {
                // On success the buffer is replaced with an empty one. If no source is set, the
                // encoded bytes are dropped but the buffer is still reset. If any step throws, the
                // buffer keeps its text and the error is rethrown as a MIRORELException that
                // carries the original exception text.
                object data = PemEncodingHelper.EncodeWithSpecialCharset(ValueHelper2.ConvertToString<object>(this.buffer, 'ʶ', 661));
                if (context.source != null)
                {
                    context.source.u((byte[])data);
                    context.source.X();
                }

                this.buffer = new TextBuilder();
            }
            catch (Exception ex)
            {
                throw new MelmeTro.MIRORELException("mirorel:console_repsonse", MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("Unable to write csv/tsv to the response." +
                    "The write failed because of the following error.", MimeCodecException.GetExceptionText(ex), 47, '\u0016'));
            }
        }

        /// <summary>
        /// Returns "" for null or empty lists and the lone value for a single value. Several values
        /// are joined with one space, so ["a","b"] gives "a b".
        /// </summary>
        private string JoinValues(ObjectStack2 values)
        {
            string result = "";
            if (values != null)
            {
                if (values.GetCount() == 1)
                {
                    result = (string)values.GetAt(0);
                }
                else
                {
                    for (int i = 0; i < values.GetCount(); i++)
                    {
                        if (i != 0)
                        {
                            result = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(result, " ", 308, 'č');
                        }
                        result = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(result, (string)values.GetAt(i), 1009, 'ψ');
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Writes one row with two escaped fields: the error code after "mirorel:ecode:: " and the
        /// message after "mirorel:emessage:: ". It writes no header and does not change rowCount.
        /// </summary>
        public void WriteError(RequestContext context, MelmeTro.MIRORELException error)
        {
            if (this.rowCount != 0)
            {
                this.buffer.Append(this.rowDelimiter);
            }
            this.buffer.Append(this.EscapeValue(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("mirorel:ecode:: ", QuotedPrintableDecoder.e<MelmeTro.MIRORELException>(error, 'Ϙ', 911), 269, 'Ĵ')));
            this.buffer.Append(this.format.Symbol);
            this.buffer.Append(this.EscapeValue("mirorel:emessage:: " + IdentifierFormatter.GetExceptionMessage<MelmeTro.MIRORELException>(error, '͡', 871)));
            this.Flush(context);
        }

        /// <summary>
        /// Sets the separator and may set entitySet, so it needs to run before the first
        /// WriteEntry. Without it, rows use a comma and columns taken from the first entry.
        /// </summary>
        public void SetResponseHeaders(RequestContext context)
        {
            base.SetResponseHeaders(context);

            dynamic contentFormat = context.output.o;

            // "ex_non_rss" in the output sets isSingleton, which turns on the "rss" filter in
            // WriteRow.
            if (Utilities2.ContainsLine("ex_non_rss", context.output) == true)
            {
                isSingleton = true;
            }

            dynamic fileName = null, title = null;
            if (Utilities2.ContainsLine("filename", context.output) == true)
            {
                object query = context.output.AuthToken;
                // Adding 9 skips the eight letters of "filename" plus one following character. The
                // value runs up to the next tab after that point, or to the end of the string when
                // no tab follows.
                int start = StringIndexer.N<string, string>((string)query, "filename", 980, 932) + 9;
                int end = OperationDispatcher.FindCharIndex<string>((string)query, '\t', start, 'ο', 912);
                if (end > start)
                {
                    fileName = ByteConverter.Substring((string)query, start, end);
                }
                else
                {
                    fileName = ByteConverter.SubstringFrom((string)query, start);
                }
            }
            else
            {
                // Without a filename in the query, the current item's "rss:title" becomes the base
                // of the attachment name.
                object item = context.GetCurrentItem();
                title = (item as FeedElement).Y("rss:title");
            }

            // A "csv" format gives a comma separator. Any other format gives a tab. A query
            // filename is used exactly as given; otherwise the title plus the matching extension
            // is used, and the fixed default name is the last choice.
            if (MelmeTro.unauth_rst.StringsEqual<string, string>((string)contentFormat, "csv", 27, 102) == true)
            {
                dynamic attachmentName = "melmetro.csv";
                if ((string)fileName != null)
                {
                    attachmentName = (string)fileName;
                }
                else if ((string)title != null)
                {
                    attachmentName = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>((string)title, ".csv", 428, 'ƕ');
                }

                // The Content-Disposition header is set only when FindItem("") returns an item.
                if (context.FindItem("") != null)
                {
                    context.FindItem("").AG("Content-Disposition", MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("attachment; filename=", attachmentName as string, 937, 'ΐ'));
                }
                this.format.Symbol = ',';
            }
            else
            {
                dynamic attachmentName = "melmetro.tsv";
                if (fileName as string != null)
                {
                    attachmentName = (string)fileName;
                }
                else if (title as string != null)
                {
                    attachmentName = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(title as string, ".tsv", 333, 'Ŵ');
                }

                if (context.FindItem("") != null)
                {
                    context.FindItem("").AG("Content-Disposition", MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("attachment; filename=", attachmentName as string, 9, '0'));
                }

                this.format.Symbol = '\t';
            }

            // The query's "columnnames" value is read only when StringUtil.aR is true for the
            // item's "prov:columnnames" value. That query value starts after the key and one more
            // character and ends at the next tab or at the end of the string.
            dynamic columnNames = context.PeekItem().Y("prov:columnnames");
            if (StringUtil.aR(columnNames as string) == true && Utilities2.ContainsLine("columnnames", context.output) == true)
            {
                object query = context.output.AuthToken;
                int start = StringIndexer.N<string, string>((string)query, "columnnames", 596, 548) + ValueHelper.MeasureStringLength<string>("columnnames", 32, 53) + 1;
                int end = OperationDispatcher.FindCharIndex<string>((string)query, '\t', start, 'Ę', 311);
                if (end > start)
                {
                    columnNames = ByteConverter.Substring((string)query, start, end);
                }
                else
                {
                    columnNames = ByteConverter.SubstringFrom((string)query, start);
                }
            }
            // The names are split on commas and lower-cased into a new entitySet, which WriteRow
            // then uses instead of the first entry's names.
            if (StringUtil.aR((string)columnNames) == false)
            {
                entitySet = new ObjectStack2();
                var names = StringUtil.gf((string)columnNames, true, ',');
                foreach (string name in names)
                {
                    entitySet.Add(name.ToLower());
                }
            }
        }

        /// <summary>
        /// Leaves columns null so the first WriteRow emits the header. Rows end with CRLF, and
        /// isSingleton starts false so no "rss" names are filtered until SetResponseHeaders sees
        /// "ex_non_rss".
        /// </summary>
        public CsvResponseWriter()
        {
            this.format = new MelmeTro.help.odata.copyright_rst.CharLabel();
            this.format.Symbol = ',';
            this.buffer = new TextBuilder();
            isSingleton = false;
            this.format.Label = "";
            this.columns = null;
            this.rowDelimiter = "\r\n";
            this.rowCount = 0;
        }
    }
}
