/*
 * Parses delimited text into rows of fields and serves filtered, sorted, projected and paged views
 * of them. The constructor picks a per-character parser when both separators pass the
 * single-character test, and otherwise a per-substring parser. It then derives column names from
 * the first row. The filters, selectedColumns and sortOrders containers are filled through their
 * getters and SetSelectedColumns before GetResult runs. GetResult applies its steps in a fixed
 * order: filter, sort, project, skip, limit. One optional header row stays at index 0 throughout,
 * and HeaderRowCount (1 or 0) is the offset every step uses to leave it alone.
 */
namespace kwo170n {
    using System.Collections;

    using MelmeTro;


    internal class CsvTable {
        public const string SeparatorComma = "comma";
        public const string SeparatorTab = "tab";
        public const string FormatName = "CSV";

        private const char QuoteChar = '"';

        private const string QuoteText = "\"";

        public const string CommaSeparator = ",";
        public const string TabSeparator = "\t";

        public const string ColumnPrefix = "c";

        /// <summary>
        /// Set once in the constructor; rows holds the parsed table including any header row, and
        /// columnNames holds one name per field of the first row.
        /// </summary>
        private string rawData;
        private p columnNames;
        private p rows;

        public p GetColumnNames() {
            return columnNames;
        }

        public string GetRawData() {
            return rawData;
        }

        public p GetRows() {
            return rows as p;
        }

        public p GetFilters() {
            return filters as p;
        }

        public p GetSelectedColumns() {
            return selectedColumns as p;
        }

        public void SetSelectedColumns(p columns) {
            selectedColumns = columns;
        }

        public p GetSortOrders() {
            return sortOrders as p;
        }

        public bool HasRows() {
            return (rows.R() > 0);
        }

        public string GetSeparator() {
            return separator;
        }

        public void SetSeparator(string value) {
            separator = value;
        }

        public bool HasHeader() {
            return hasHeader;
        }

        /// <summary>
        /// Every loop in GetResult and BuildColumnNames uses this 1-or-0 value as the offset of the
        /// first data row.
        /// </summary>
        public int HeaderRowCount() {
            return hasHeader ? 1 : 0;
        }

        /// <summary>
        /// Chains to the four-argument constructor with the static DefaultLineSeparator as the line
        /// separator.
        /// </summary>
        public CsvTable(string data, string separator, bool hasHeader) : this(data, separator, DefaultLineSeparator, hasHeader) {

        }

        /// <summary>
        /// These initializers run before the constructor body, which then overwrites separator,
        /// lineSeparator and hasHeader. The three containers start as fresh p instances.
        /// </summary>
        private string separator = ",";
        private string lineSeparator = DefaultLineSeparator;
        private p filters = new p();
        private p selectedColumns = new p();
        private p sortOrders = new p();
        private bool hasHeader = true;

        public CsvTable(string data, string separator, string lineSeparator, bool hasHeader) {
            this.separator = separator;
            this.lineSeparator = lineSeparator;
            rawData = data;
            this.hasHeader = hasHeader;

            // The per-character parser receives the character RBg.m returns at index 0 of each
            // separator. It is used only when aR.h yields 1 for both strings; any other result
            // routes to ParseMultiChar.
            if (aR.h<string>(this.separator, 'Ϗ', 'Ϊ') == 1
                && aR.h<string>(this.lineSeparator, 'Ʃ', 'ǌ') == 1) {
                rows = ParseSingleChar(data, RBg.m<string>(this.separator, 0, 'ϻ', 'Ϸ'), RBg.m<string>(this.lineSeparator, 0, '̴', '̸'));
            } else {
                rows = ParseMultiChar(data, this.separator, this.lineSeparator);
            }

            // Must run after rows is assigned, because the names come from the first parsed row.
            columnNames = BuildColumnNames(rows);
        }

        /// <summary>
        /// With no selection this returns the columnNames field itself, not a copy, so callers
        /// share that instance. Otherwise each selected entry is cast to int by CsvUtil.ToInt and
        /// used to index columnNames.
        /// </summary>
        public p GetSelectedColumnNames() {
            p names = new p();
            int index;

            if (selectedColumns.R() > 0) {
                for (index = 0; index < selectedColumns.R(); index++) {
                    ListAddProxy.R<object, ArrayList>(names, columnNames.c(CsvUtil.ToInt(selectedColumns.c(index))), 275, 368);
                }
            } else {
                return columnNames;
            }

            return names;
        }

        public p GetResult() {
            return GetResult(0, -1);
        }

        /// <summary>
        /// Returns null when there are no rows, when fromRow is out of range, or when maxRows is
        /// below -1. Here -1 means no limit.
        /// </summary>
        public p GetResult(int fromRow, int maxRows) {
            p result;

            if (HasRows()) {
                result = new p();
                // One cache is shared by every filter test and sort comparison in this call, so
                // each distinct cell string is parsed only once.
                var cache = new nk();

                // Header rows are copied unfiltered. A data row is kept only if every filter's P
                // accepts the cell at that filter's K() column; the loop stops at the first
                // rejection.
                if (filters.R() > 0) {

                    if (HasHeader()) {
                        for (int rowIndex = 0; rowIndex < HeaderRowCount(); rowIndex++) {
                            ListAddProxy.R<object, ArrayList>(result, rows.c(rowIndex), 790, 885);
                        }
                    }

                    for (int rowIndex = HeaderRowCount(); rowIndex < rows.R(); rowIndex++) {
                        p row = (p)rows.c(rowIndex);

                        bool matches = true;

                        for (int filterIndex = 0; filterIndex < filters.R(); filterIndex++) {
                            var filter = (EQT)filters.c(filterIndex);
                            matches = filter.P((string)row.c(filter.K()), cache);

                            if (!matches) {
                                break;
                            }
                        }

                        if (matches) {
                            ListAddProxy.R<object, ArrayList>(result, row, 318, 349);
                        }
                    }
                } else {
                    result.x(rows);
                }

                // Sorting needs at least two data rows. The passes start after the header row, so the
                // header always stays at position 0.
                if (result.R() > HeaderRowCount() + 1 && sortOrders.R() > 0) {
                    int count = result.R();

                    // A bubble sort runs from the end of the list toward pass. For each adjacent
                    // pair, the sort orders are tried in turn, and the first non-zero comparison
                    // decides the pair. When order.P() is true, the pair is swapped if the later
                    // value is lower, giving ascending order; otherwise it is swapped if the later
                    // value is higher.
                    for (int pass = HeaderRowCount(); pass <= count - 1 - HeaderRowCount(); pass++) {
                        for (int current = count - 1; current > pass; current--) {
                            for (int orderIndex = 0; orderIndex < sortOrders.R(); orderIndex++) {
                                var order = (EQj)sortOrders.c(orderIndex);
                                var currentValue = (string)((p)result.c(current)).c(order.v());
                                var previousValue = (string)((p)result.c(current - 1)).c(order.v());
                                int comparison = CsvUtil.Compare(currentValue, previousValue, cache);

                                if (comparison != 0) {
                                    if ((order.P() && comparison < 0) || (!order.P() && comparison > 0)) {
                                        var swap = (p)result
                                            .c(current);

                                        result.E(result.c(current - 1), current);
                                        result.E(swap, current - 1);
                                    }

                                    break;
                                }
                            }
                        }
                    }
                }

                // Starts at index 0, so the header row is projected too and its names line up with
                // the data. Entries of selectedColumns must be boxed ints, or ToInt throws
                // InvalidCastException.
                if (result.R() > HeaderRowCount() && selectedColumns.R() > 0) {
                    for (int rowIndex = 0; rowIndex < result.R(); rowIndex++) {
                        var projected = new p();

                        for (int columnIndex = 0; columnIndex < selectedColumns.R(); columnIndex++) {
                            ListAddProxy.R<object, ArrayList>(projected, ((p)result.c(rowIndex)).c(CsvUtil.ToInt(selectedColumns.c(columnIndex))), 663, 756);
                        }

                        result.E(projected, rowIndex);
                    }
                }

                // Example: with a header and 5 data rows, fromRow 5 fails the test because 5 >= 6
                // - 1, so null is returned. fromRow 4 runs the loop from 1 to 4, calling R once
                // per skipped row at the first data index.
                if (fromRow != 0) {
                    if (fromRow < 0 || fromRow >= result.R() - HeaderRowCount()) {
                        return null;
                    }

                    for (int skipped = HeaderRowCount(); skipped < HeaderRowCount() + fromRow; skipped++) {
                        result.R(HeaderRowCount());
                    }
                }

                // The loop ends only when R() minus the header count falls to maxRows, so each
                // call at the last index must shrink result. Example: 1 header row, 5 data rows
                // and maxRows 2 take 3 calls.
                if (maxRows > -1 && maxRows < result.R() - HeaderRowCount()) {
                    while (maxRows < result.R() - HeaderRowCount()) {
                        result.R(result.R() - 1);
                    }
                } else if (maxRows < -1) {
                    return null;
                }

                return result;
            }

            return null;
        }

        /// <summary>
        /// Applies the same Http2ConnectionState.T normalization used when the names were built, so
        /// lookups match stored names. CheckColumn throws before an unknown name can reach the
        /// index lookup.
        /// </summary>
        public int GetColumnIndex(string name) {
            if (name != null) {
                name = Http2ConnectionState.T<string>(name, 731, '˼');
            }

            CsvUtil.CheckColumn(name, columnNames);
            return ListIndexOfProxy.w<object, ArrayList>(columnNames, name, 595, 'ȝ');
        }

        /// <summary>
        /// The column count comes from the first row only. A blank header cell, or any column when
        /// there is no header, becomes "c" plus its 1-based position, so the third column gets
        /// "c3". Repeated names get a running suffix taken from counts: "Name", "Name", "Name"
        /// becomes "Name", "Name1", "Name2". The suffixed names are not themselves added to counts.
        /// </summary>
        private p BuildColumnNames(p data) {
            p names;
            nk counts;

            if (data.R() <= 0) {
                return new p();
            } else {
                names = new p();
                counts = new nk();


                for (int column = 0; column < ((p)data.c(0)).R(); column++) {
                    object name;

                    if (HasHeader()) {
                        string header = (string)((p)data.c(HeaderRowCount() - 1)).c(column);
                        name = CsvUtil.IsEmpty(header) ? ConcatProxy.K<object, object>("c", (object)(column + 1), 'ʨ', '˗') : header;
                        name = Http2ConnectionState.T<string>((string)name, 516, 'ȣ');
                    } else {
                        name = ConcatProxy.K<object, object>("c", (object)(column + 1), 'φ', 'ι');
                    }


                    if (OrdinalKeyList.b<object, Hashtable>(counts, (string)name, 598, 'ɒ')) {
                        ListAddProxy.R<object, ArrayList>(names, ConcatProxy.K<object, object>((string)name, counts.K((string)name), 'Ć', 'Ź'), 224, 131);
                        counts.R((string)name, CsvUtil.ToInt(counts.K((string)name)) + 1);
                    } else {
                        ListAddProxy.R<object, ArrayList>(names, (string)name, 190, 221);
                        counts.R((string)name, 1);
                    }
                }

                return names;
            }
        }

        /// <summary>
        /// Each character is appended to field, and the tail of field is then tested against the
        /// quote, the separator and the line separator, in that order. A matched tail is cut off
        /// before the field is stored. Inside quotes, a doubled quote keeps one quote in field and
        /// skips the second by advancing position.
        /// </summary>
        private static p ParseMultiChar(string data, string separator, string lineSeparator) {
            p table = new p();

            if (CsvUtil.IsEmpty(data)) {
                return table;
            }

            p row = new p();
            EF field = new EF();
            bool quoted = false;
            int width = -1;
            int quoteLength = aR.h<string>("\"", '6', 'S');
            int lineLength = aR.h<string>(lineSeparator, '%', '@');
            int separatorLength = aR.h<string>(separator, 'Á', '¤');

            // Appending a final line separator lets the last line be handled by the same
            // end-of-row branch as every other line.
            if (!data.EndsWith(lineSeparator)) {
                data = TwoPartConcatProxy.B<string, string>(data, lineSeparator, 'Ƀ', 595);
            }

            for (int position = 0; position < data.Length; position++) {
                field.l(RBg.m<string>(data, position, 'ϋ', 'χ'));

                if (field.x >= quoteLength && StringEqualsProxy.Q<string, string>("\"", Ek.Y(field, field.x - quoteLength, field.x), 303, 277)) {
                    if (quoted && aR.h<string>(data, 'ʬ', 'ˉ') >= position + 1 + quoteLength && StringEqualsProxy.Q<string, string>("\"", Ek.M(data, position + 1, position + 1 + quoteLength), 595, 617)) {
                        position += quoteLength;
                    } else {
                        field.B(field.x - quoteLength, field.x);
                        quoted = !quoted;
                    }
                } else if (!quoted && field.x >= separatorLength && StringEqualsProxy.Q<string, string>(separator, Ek.Y(field, field.x - separatorLength, field.x), 337, 363)) {
                    field.B(field.x - separatorLength, field.x);
                    ListAddProxy.R<object, ArrayList>(row, nXk.Y<object>(field, 296, 'ť'), 912, 1011);
                    field.j(0);
                } else if (!quoted && field.x >= lineLength && StringEqualsProxy.Q<string, string>(lineSeparator, Ek.Y(field, field.x - lineLength, field.x), 173, 151)) {
                    field.B(field.x - lineLength, field.x);
                    ListAddProxy.R<object, ArrayList>(row, nXk.Y<object>(field, 72, '\u0005'), 815, 844);
                    ListAddProxy.R<object, ArrayList>(table, row, 406, 501);
                    width = MathMinProxy.j(width, row.R(), 462, 445);
                    row = new p(width);
                    field.j(0);
                }
            }

            // Any row with fewer entries than width is padded with null entries.
            for (int rowIndex = 0; rowIndex < table.R(); rowIndex++) {
                p current = (p)table.c(rowIndex);

                while (current.R() < width) {
                    current.Add(null);
                }
            }

            return table;
        }


        /// <summary>
        /// Quote characters only toggle the quoted state and are never stored, except for a doubled
        /// quote inside quotes, which stores one. Example: "a""b" yields the field a"b. Separator
        /// and line-separator characters split fields and rows only outside quotes.
        /// </summary>
        private static p ParseSingleChar(string data, char separator, char lineSeparator) {
            p table = new p();

            if (CsvUtil.IsEmpty(data)) {
                return table;
            }

            p row = new p();
            EF field = new EF();
            bool quoted = false;
            int width = -1;

            // Ensures the text ends with the line-separator character, so the last row is flushed
            // by the loop.
            if (!data.EndsWith(ConcatProxy.K<object, object>("", (object)lineSeparator, 'X', '\''))) {
                data = ConcatProxy.K<object, object>(data, (object)lineSeparator, '\u0094', 'ë');
            }

            for (int position = 0; position < aR.h<string>(data, 'ϛ', 'ξ'); position++) {
                char current = RBg.m<string>(data, position, '̭', '̡');

                if (current == '"') {
                    if (quoted && aR.h<string>(data, 'Ƙ', 'ǽ') >= position + 2 && '"' == RBg.m<string>(data, position + 1, 'ʮ', 'ʢ')) {
                        position++;
                        field.l(current);
                    } else {
                        quoted = !quoted;
                    }
                } else if (!quoted && current == separator) {
                    ListAddProxy.R<object, ArrayList>(row, nXk.Y<object>(field, 950, 'ϻ'), 99, 0);
                    field.j(0);
                } else if (!quoted && current == lineSeparator) {
                    ListAddProxy.R<object, ArrayList>(row, nXk.Y<object>(field, 644, 'ˉ'), 608, 515);
                    ListAddProxy.R<object, ArrayList>(table, row, 899, 992);
                    width = MathMinProxy.j(width, row.R(), 419, 464);
                    row = new p(width);
                    field.j(0);
                } else {
                    field.l(current);
                }
            }

            for (int rowIndex = 0; rowIndex < table.R(); rowIndex++) {
                p padded = (p)table.c(rowIndex);

                while (padded.R() < width) {
                    padded.Add(null);
                }
            }

            return table;
        }
        /// <summary>
        /// Used by the three-argument constructor and as the initial lineSeparator field value.
        /// </summary>
        public static string DefaultLineSeparator = nCT.A('έ', 1003);
    }
}
