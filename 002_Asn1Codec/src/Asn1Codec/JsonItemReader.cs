/*
 * Turns the start, end and text events of a JSON parse into flat rows of column values and hands
 * them out as items of the supplied context. ParseItems, or ParseDocument followed by WriteOutput
 * and FlushRows, creates a JsonWriter3 that is given this reader, converts the configured path
 * tables, and then lets the Fire* handlers work. Those handlers keep three path buffers in step
 * with the writer's stack of names and indexes, detect where a configured row path or wildcard
 * starts and ends a row, and store each value in the row slot that pathIndexes assigns to its
 * column. PushRows and GetOutputItems then map slot indexes to output keys through BuildKeyIndex
 * and create items. Most options and running flags live in the shared state object, and an
 * exception raised inside a handler is parked in pendingException and rethrown by the public entry
 * points.
 */
using System;
using System.Collections;

namespace Asn1Codec {

    public class JsonItemReader : IParserEventSink {
        /// <summary>
        /// Column map from SetMainTable with keys converted by BuildKeyTable; FireEndElement looks
        /// it up with the index-free secondary path, and BuildKeyIndex uses its values as output
        /// keys.
        /// </summary>
        private ObjectHashtable mainTable;
        /// <summary>
        /// Normalized paths from AddSkipName(s); reaching one of them in FireStartElement switches
        /// to prefix-array mode, where AddValue writes into pendingArray instead of pendingValues.
        /// </summary>
        private SortableList skipNames;
        private SortableList wildcardPaths;
        /// <summary>
        /// Joins consecutive text chunks in valueBuffer and the joined values of delimited columns;
        /// a comma unless SetSeparator changes it.
        /// </summary>
        private string separator;
        /// <summary>
        /// Paths whose whole subtree is captured as one XML or JSON text column; FireStartElement
        /// also adds entries at run time for elements at the configured nesting depth.
        /// </summary>
        private ObjectHashtable secondaryTable;
        private bool emitEmpty;
        /// <summary>
        /// When set, PushRows and GetOutputItems build vector items over the whole row plus the key
        /// index, and BuildKeyIndex skips the aF call on keys.
        /// </summary>
        private bool treatAsArray;
        /// <summary>
        /// Chooses whether primaryPathBuffer, which carries real array indexes, is kept up to date
        /// and preferred over the secondary path in lookups.
        /// </summary>
        protected internal bool usePrimaryPath;
        /// <summary>
        /// Stands in for '/' and '[' when GetColumnName flattens a path, and separates a column
        /// name from an appended array index.
        /// </summary>
        private char escapeChar;
        /// <summary>
        /// When set, each opening '[' outside an array item records its flattened column name in
        /// state.Flags, with whether it lies inside a row.
        /// </summary>
        private bool useFlatPaths;
        /// <summary>
        /// When set, each stored value is followed by a json:repeatElementOrder entry whose value
        /// names the column it belongs to.
        /// </summary>
        private bool emitRepeatOrder;
        /// <summary>
        /// Maps each column name to its slot index in every row; SetRowValue hands out indexes in
        /// first-seen order, so slot 0 is the first column ever stored.
        /// </summary>
        protected internal ObjectHashtable pathIndexes;
        /// <summary>
        /// Finished rows, each an ObjectStack2 whose slots follow pathIndexes; a row may be shorter
        /// than pathIndexes when later columns appeared after it was stored.
        /// </summary>
        protected internal ObjectStack2 rows;
        /// <summary>
        /// Rows built from skip-name arrays; CloseRow merges each one with pendingValues when the
        /// enclosing row element ends.
        /// </summary>
        protected internal ObjectStack2 pendingRows;
        protected internal ObjectStack2 pendingValues;
        /// <summary>
        /// Values collected inside the current skip-name array; CloseRow moves this list into
        /// pendingRows when that array element ends.
        /// </summary>
        protected internal ObjectStack2 pendingArray;
        /// <summary>
        /// Text from FireCharacters for the element now open; cleared after SetRowValue stores it
        /// or when an element ends, except for unnamed array items in delimited or indexed mode.
        /// </summary>
        protected internal TextBuilder valueBuffer;
        /// <summary>
        /// True when the last text was the literal null or nothing has arrived since the last
        /// reset; stores then use null instead of valueBuffer.
        /// </summary>
        protected internal bool lastValueNull;
        /// <summary>
        /// Current path with real array indexes such as [2] after the array element; only updated
        /// while usePrimaryPath is set.
        /// </summary>
        protected internal TextBuilder primaryPathBuffer;
        /// <summary>
        /// Current path with nested array levels written as [i] and plain items adding nothing, so
        /// one path matches every item; this form is compared with row paths, skip names and
        /// secondaryTable.
        /// </summary>
        protected internal TextBuilder secondaryPathBuffer;
        /// <summary>
        /// Path used for wildcard rows; once a wildcard row starts it holds the wildcard pattern in
        /// place of the child's name, and it is only updated when wildcard paths exist.
        /// </summary>
        protected internal TextBuilder attributePathBuffer;
        /// <summary>
        /// Buffer lengths saved per depth; PopPath truncates each buffer back to its entry at
        /// pathDepth, and GrowPathStacks enlarges the three arrays together.
        /// </summary>
        protected internal int[] primaryPathStarts;
        protected internal int[] secondaryPathStarts;
        protected internal int[] attributePathStarts;
        /// <summary>
        /// Index of the innermost saved start, -1 while no level is pushed.
        /// </summary>
        private int pathDepth;
        /// <summary>
        /// Path of the innermost element, refreshed on push and pop only when a secondary map is
        /// set; FireEndElement uses it as the column of secondary-map values.
        /// </summary>
        private string currentMapPath;
        /// <summary>
        /// Secondary path of the element that started the current row; CloseRow ends the row when
        /// the path returns to this value.
        /// </summary>
        protected internal string currentPath;
        /// <summary>
        /// Secondary path of the active skip-name element, cleared when that element ends.
        /// </summary>
        protected internal string arrayPath;
        /// <summary>
        /// Wildcard pattern that started the current row, if any; CloseRow and FireEndElement
        /// compare against it.
        /// </summary>
        protected internal string keyPath;
        /// <summary>
        /// True from the start of a row element until CloseRow sees the end of that element.
        /// </summary>
        protected internal bool inTopLevelArray;
        /// <summary>
        /// True while inside a skip-name element; AddValue then writes into pendingArray.
        /// </summary>
        protected internal bool inPrefixArray;
        /// <summary>
        /// Joined values per column for secondary-map entries met outside any row;
        /// ApplyDelimitedValues copies them into every row.
        /// </summary>
        internal TypedHashtable<string, TextBuilder> delimitedValues;
        /// <summary>
        /// Joined secondary-map values met inside the current row; CloseRow adds them to the row
        /// and then empties the table.
        /// </summary>
        internal TypedHashtable<string, TextBuilder> arrayDelimitedValues;
        /// <summary>
        /// Joined secondary-map values met inside the current skip-name array; CloseRow adds them
        /// when that array ends.
        /// </summary>
        internal TypedHashtable<string, TextBuilder> prefixDelimitedValues;
        /// <summary>
        /// Set while a secondaryTable subtree is rebuilt as one XML or JSON text instead of being
        /// mapped column by column.
        /// </summary>
        private bool capturingRaw;
        /// <summary>
        /// Writer stack position where the raw capture begins; EndCapture builds paths relative to
        /// it.
        /// </summary>
        private int captureStartIndex;
        /// <summary>
        /// Name, stack depth and array index of the last ended element; FireEndElement uses them to
        /// tell a value end from the end that follows a nested array or object of the same element.
        /// </summary>
        private string lastEndName;
        private int lastEndDepth;
        private int lastEndIndex;
        /// <summary>
        /// 1 by default, so an array item with index 0 adds no level to the path and
        /// ConvertJsonPath may drop [0]; SetArrayMinDepth(true) sets 0 and every index is kept.
        /// </summary>
        private int arrayMinDepth;
        /// <summary>
        /// Name of the element that started the current row; stored under state.Title when
        /// state.IsVisible is set.
        /// </summary>
        private string rowElementName;
        /// <summary>
        /// These four flags are computed once in ParseDocument so the event handlers can skip
        /// lookups in empty lists and tables.
        /// </summary>
        private bool hasSkipNames;
        private bool hasWildcardPaths;
        private bool hasOwnerTable;
        private bool hasParentTable;
        /// <summary>
        /// Output key to slot index, filled by BuildKeyIndex; it is not cleared between calls, so
        /// keys of earlier rows stay in it.
        /// </summary>
        private ObjectHashtable keyIndex;
        /// <summary>
        /// Source of every created item; the constructor refuses null.
        /// </summary>
        protected internal MelmeTro.MIRORELContext context;
        /// <summary>
        /// Writer created per document in ParseDocument and given this reader; ReadStringAt and
        /// ReadIntAt read its stack of element names and indexes by position.
        /// </summary>
        internal JsonWriter3 cacheWriter;
        /// <summary>
        /// Optional receiver of items; without it PushRows hands each item to context.PushItem.
        /// </summary>
        protected internal IItemContextSink itemSink;
        /// <summary>
        /// First exception caught in an event handler; later handlers return at once, and
        /// WriteOutput, FlushRows and GetOutputItems rethrow it.
        /// </summary>
        protected internal Exception pendingException;
        /// <summary>
        /// Items of the last batch or of GetOutputItems; ParseDocument resets it to null.
        /// </summary>
        internal TypedList<MelmeTro.MIRORELItem> outputItems;
        /// <summary>
        /// Scratch text for the escape character plus a parent index, whose length decides how much
        /// is cut off a generated column name.
        /// </summary>
        internal TextBuilder indexBuffer;
        /// <summary>
        /// Slot indexes that received a null in the current row; the next value for such a slot is
        /// stored as a [null, value] list.
        /// </summary>
        internal TypedStack<int> rowIndexStack;
        internal bool hasPendingRowIndex;
        /// <summary>
        /// Scratch text for the relative path that EndCapture builds for captured values.
        /// </summary>
        internal TextBuilder rowBuffer;
        /// <summary>
        /// Holds most options and running state; by the setters, Revision is the push mode, Depth
        /// the format mode, Weight the row limit, Limit the batch size, Order the nesting depth,
        /// Owner the row-path table, Source the row paths, Parent the secondary map, Anchor the
        /// generated names, Cursor the container depth inside a row and Span the stack position
        /// checked against the row limit.
        /// </summary>
        private MelmeTro.includes.uiSaveChanges_rst.RenderState state;

        /// <summary>
        /// Every field gets its default before context is checked, so a null context throws a
        /// MIRORELException only after the buffers have been allocated.
        /// </summary>
        public JsonItemReader(MelmeTro.MIRORELContext context)
        {
            this.state = new MelmeTro.includes.uiSaveChanges_rst.RenderState();
            // Charset passed to the writer in ParseDocument as Charset=...; SetCharset replaces
            // it.
            this.state.Header = "utf-8";
            this.state.Revision = PushModeEachEntry;
            this.state.Values = new TypedHashtable<string, TypedStack<string>>();
            this.state.Source = new SortableList();
            this.skipNames = new SortableList();
            this.wildcardPaths = new SortableList();
            this.separator = ",";
            // JSON is the default format for raw captures; SetFormatMode can switch to XML.
            this.state.Depth = FormatJson;
            this.emitEmpty = true;
            this.treatAsArray = false;
            this.state.IsEnabled = true;
            this.usePrimaryPath = true;
            this.escapeChar = '_';
            this.state.Label = null;
            this.state.IsHidden = false;
            this.state.IsRequired = false;
            this.state.IsReadOnly = false;
            this.useFlatPaths = false;
            this.emitRepeatOrder = true;
            this.state.IsVisible = false;
            // Key under which the row element name is stored when state.IsVisible is set;
            // SetAttributeKey replaces it.
            this.state.Title = "json:repeatElementName";
            // Nesting depth and row limit start at -1, which turns both features off.
            this.state.Order = -1;
            this.state.Weight = -1;
            this.state.IsCached = true;
            // Batch size -1 means all rows are pushed at the end instead of in batches.
            this.state.Limit = -1;
            this.state.IsDirty = false;
            this.state.IsLocked = true;
            this.state.IsSelected = false;
            this.state.IsExpanded = false;
            this.pathIndexes = new ObjectHashtable();
            this.rows = new ObjectStack2();
            this.pendingRows = new ObjectStack2();
            this.pendingValues = new ObjectStack2();
            this.pendingArray = new ObjectStack2();
            this.valueBuffer = new TextBuilder();
            this.lastValueNull = true;
            this.primaryPathBuffer = new TextBuilder(1024);
            this.secondaryPathBuffer = new TextBuilder(1024);
            this.attributePathBuffer = new TextBuilder(1024);
            this.primaryPathStarts = new int[64];
            this.secondaryPathStarts = new int[64];
            this.attributePathStarts = new int[64];
            // No path level has been pushed yet, so the first push lands at index 0.
            this.pathDepth = -1;
            this.state.Context = new ObjectHashtable();
            this.currentMapPath = "";
            this.inTopLevelArray = false;
            this.inPrefixArray = false;
            this.delimitedValues = new TypedHashtable<string, TextBuilder>();
            this.arrayDelimitedValues = new TypedHashtable<string, TextBuilder>();
            this.prefixDelimitedValues = new TypedHashtable<string, TextBuilder>();
            this.capturingRaw = false;
            this.captureStartIndex = 0;
            this.state.Prefix = "~";
            // A starting marker for the comparisons with the previous end before any element has
            // ended.
            this.lastEndName = "~";
            this.lastEndDepth = -1;
            this.lastEndIndex = -1;
            this.arrayMinDepth = 1;
            this.state.Flags = new TypedHashtable<string, bool>();
            this.state.Anchor = null;
            this.state.Cursor = -1;
            this.rowElementName = "";
            this.state.Span = -1;
            this.hasSkipNames = false;
            this.hasWildcardPaths = false;
            this.hasOwnerTable = false;
            this.state.IsPrimary = false;
            this.state.IsAsync = false;
            this.hasParentTable = false;
            this.state.IsStrict = false;
            this.keyIndex = new ObjectHashtable();
            this.state.StyleSheet = new TextBuilder(1024);
            this.state.ScriptBundle = new TextBuilder(1024);
            this.outputItems = null;
            this.indexBuffer = new TextBuilder();
            this.rowIndexStack = new TypedStack<int>();
            this.hasPendingRowIndex = false;
            this.rowBuffer = new TextBuilder();
            // Refused because every created item comes from the context.
            if (context == null)
            {
                throw new MelmeTro.MIRORELException("JsonBase", "The context must be specified for JsonBase to create items.");
            }
            this.context = context;
        }

        /// <summary>
        /// Treats the top-level /json element as the single row path and runs a whole parse.
        /// </summary>
        public void ReadRoot(string output)
        {
            this.ReadWithRoot(output, null, "/json", true);
        }

        public void ReadWithPath(string output, string rowPath)
        {
            this.ReadWithRoot(output, null, rowPath, true);
        }

        /// <summary>
        /// Wraps one row path in a list and runs the full sequence through ParseItems.
        /// </summary>
        public void ReadWithRoot(string output, ObjectHashtable paths, string rowPath, bool autoName)
        {
            TypedList<string> rowPaths = new TypedList<string>();
            rowPaths.Add(rowPath);
            this.ParseItems(output, paths, rowPaths, autoName);
        }

        /// <summary>
        /// The order matters: ParseDocument builds the writer and tables, WriteOutput runs the
        /// parse and raises any handler error, and FlushRows keeps the unfinished row and pushes
        /// all rows.
        /// </summary>
        public void ParseItems(string output, ObjectHashtable paths, TypedList<string> rowPaths, bool autoName)
        {
            this.ParseDocument(paths, rowPaths, autoName);
            this.WriteOutput(output);
            this.FlushRows();
        }

        /// <summary>
        /// Only prepares the writer; WriteOutput and FlushRows must still be called. A rowPath
        /// whose measured length is not positive leaves the list empty, so ParseDocument falls back
        /// to /json.
        /// </summary>
        public void ReadNamedPath(ObjectHashtable paths, string rowPath, bool autoName)
        {
            TypedList<string> rowPaths = new TypedList<string>();
            if (ValueHelper.MeasureStringLength<string>(rowPath, 669, 648) > 0)
            {
                rowPaths.Add(rowPath);
            }
            this.ParseDocument(paths, rowPaths, autoName);
        }

        /// <summary>
        /// Must run before WriteOutput, since it creates the writer that WriteOutput uses and
        /// resets rows, pending rows, output items and the stored exception from an earlier parse.
        /// </summary>
        public void ParseDocument(ObjectHashtable paths, TypedList<string> rowPaths, bool autoName)
        {
            // A fresh writer for each document; the option strings configure it before any input
            // is written.
            this.cacheWriter = new JsonWriter3(this);
            this.cacheWriter.SetAutoClose(false);
            this.cacheWriter.LookupNamespace("CacheContent=False");
            this.cacheWriter.LookupNamespace("TrackNameStackIndexes=True");
            this.cacheWriter.LookupNamespace("FireEndElementBeforeStackUpdate=True");
            this.cacheWriter.LookupNamespace(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("Charset=", this.state.Header, 502, 'Ǐ'));
            // The Anchor map gathers names generated for unmapped values; it is only created when
            // autoName is set, and BuildKeyIndex reads it only then.
            this.state.IsEnabled = autoName;
            if (autoName)
            {
                this.state.Anchor = new ObjectHashtable();
            }
            // Row-path table: keys are converted with keepLastIndex so a trailing [0] is kept, and
            // values pass through GetPathPart when treat-as-array and allow-empty-rows are both
            // set.
            this.state.Owner = this.BuildValueTable(paths, true, null, this.treatAsArray && this.state.IsCached);
            this.state.Source.Clear();
            this.wildcardPaths.Clear();
            // Without row paths the whole document under /json forms a single row.
            if (rowPaths.GetCount() == 0)
            {
                EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.state.Source, "/json", 0, '\u0016');
            }
            else
            {
                using (TypedEnumerator<string> paths2 = rowPaths.GetTypedEnumerator())
                {
                    while (paths2.MoveNext())
                    {
                        string path = this.NormalizePath(paths2.Current);
                        if (AuthenticatedAesStream.CheckSuffix<string, string>(path, "/*", 208, 239))
                        {
                            EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.wildcardPaths, path, 145, '\u0087');
                        }
                        else
                        {
                            EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.state.Source, path, 437, 'ƣ');
                        }
                    }
                }
            }
            // Clearing state.IsStrict below re-arms ApplyDelimitedValues for the new rows.
            TableInfoCollection.ClearList<ArrayList>(this.rows, 466, 501);
            TableInfoCollection.ClearList<ArrayList>(this.pendingRows, 224, 199);
            this.outputItems = null;
            this.pendingException = null;
            this.state.IsStrict = false;
            this.cacheWriter.LookupNamespace("FireEventsOnBrackets=True");
            // These flags use the lists and tables as they stand now, so later changes to skip
            // names or tables are not seen by the handlers of this parse.
            this.hasSkipNames = this.skipNames.CountItems() > 0;
            this.hasWildcardPaths = this.wildcardPaths.CountItems() > 0;
            this.hasOwnerTable = this.state.Owner != null && this.state.Owner.GetCount() > 0;
            this.state.IsPrimary = this.mainTable != null && this.mainTable.GetCount() > 0;
            this.state.IsAsync = this.secondaryTable != null && this.secondaryTable.GetCount() > 0;
            this.hasParentTable = this.state.Parent != null && this.state.Parent.GetCount() > 0;
            // The writer option is set unless a secondary table is used with a non-XML format, or
            // raw strings are requested; in the first case FireCharacters unquotes values itself
            // unless raw strings are set.
            if (!(this.state.IsAsync && this.state.Depth != FormatXml || this.state.IsExpanded))
            {
                this.cacheWriter.LookupNamespace("StringProcessingOptions=3");
            }
        }

        /// <summary>
        /// The stored handler error, if any, is raised before the document text is handed to the
        /// writer and ended; the handlers receive the resulting events.
        /// </summary>
        public void WriteOutput(string output)
        {
            this.ThrowPendingException();
            this.cacheWriter.SetName(output);
            this.cacheWriter.EndDocument();
        }

        /// <summary>
        /// Keeps the still-open pendingValues as a final row through a copy, so clearing the list
        /// does not empty the stored row, then pushes every row.
        /// </summary>
        public void FlushRows()
        {
            this.ThrowPendingException();
            if (this.pendingValues.GetCount() > 0)
            {
                ObjectStack2 row = new ObjectStack2();
                row.AppendCollection(this.pendingValues);
                EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.rows, row, 321, 'ŗ');
                TableInfoCollection.ClearList<ArrayList>(this.pendingValues, 163, 132);
            }
            this.PushRows();
        }

        /// <summary>
        /// Changes how items are built and how keys are converted; BuildKeyTable and
        /// SetSecondaryMap read it when they run, so set it before those.
        /// </summary>
        public void SetTreatAsArray(bool value)
        {
            this.treatAsArray = value;
        }

        public bool IsTreatAsArray()
        {
            return this.treatAsArray;
        }

        /// <summary>
        /// Stored in state.IsCached, which decides whether table values pass through GetPathPart
        /// and whether BuildKeyIndex applies GetPathPart to keys.
        /// </summary>
        public void SetAllowEmptyRows(bool value)
        {
            this.state.IsCached = value;
        }

        public void SetUsePrimaryPath(bool value)
        {
            this.usePrimaryPath = value;
        }

        /// <summary>
        /// Stored in state.Label; BuildKeyIndex places it with ':' before any key that has no ':'
        /// of its own.
        /// </summary>
        public void SetNamespacePrefix(string prefix)
        {
            this.state.Label = prefix;
        }

        /// <summary>
        /// Stored in state.IsDirty; when set, GetColumnName keeps '[' and ']' instead of turning
        /// '[' into the escape character and dropping ']'.
        /// </summary>
        public void SetStripBrackets(bool value)
        {
            this.state.IsDirty = value;
        }

        /// <summary>
        /// Stored in state.IsExpanded; when set, FireCharacters keeps text as received even with a
        /// secondary table.
        /// </summary>
        public void SetRawStrings(bool value)
        {
            this.state.IsExpanded = value;
        }

        /// <summary>
        /// The mode passes through GetPathPart before it is compared with pushasdelimited and
        /// pushwithindex; any other text selects push-each-entry.
        /// </summary>
        public void SetPushMode(string mode)
        {
            if (MelmeTro.unauth_rst.StringsEqual<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(mode, 115, 68), PushDelimitedKeyword, 874, 791))
            {
                this.state.Revision = PushModeDelimited;
            }
            else if (MelmeTro.unauth_rst.StringsEqual<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(mode, 929, 918), PushIndexedKeyword, 204, 177))
            {
                this.state.Revision = PushModeIndexed;
            }
            else
            {
                this.state.Revision = PushModeEachEntry;
            }
        }

        /// <summary>
        /// Stored in state.Weight and compared with the array index at state.Span; with limit 2 the
        /// items at indexes 0 and 1 are kept and from index 2 on their values are discarded.
        /// </summary>
        public void SetRowLimit(int limit)
        {
            this.state.Weight = limit;
        }

        /// <summary>
        /// Stored normalized, since FireStartElement compares skip names with secondary paths in
        /// the same /json/... form.
        /// </summary>
        public void AddSkipName(string name)
        {
            EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.skipNames, this.NormalizePath(name), 189, '«');
        }

        public void AddSkipNames(TypedList<string> names)
        {
            using (TypedEnumerator<string> items = names.GetTypedEnumerator())
            {
                while (items.MoveNext())
                {
                    EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.skipNames, this.NormalizePath(items.Current), 132, '\u0092');
                }
            }
        }

        /// <summary>
        /// Keys are converted with the treat-as-array and allow-empty-rows settings current at this
        /// call.
        /// </summary>
        public void SetMainTable(ObjectHashtable table)
        {
            this.mainTable = this.BuildKeyTable(table);
        }

        /// <summary>
        /// Same conversion as ConvertJsonPath with keepLastIndex false, so a final [0] may be
        /// dropped too.
        /// </summary>
        public string NormalizePath(string path)
        {
            return this.ConvertJsonPath(path, false);
        }

        /// <summary>
        /// Turns a JSONPath-like or slash path into the internal /json/... form; '$' paths are
        /// first rewritten by ConvertPathSegments, and the result is built in state.StyleSheet with
        /// state.ScriptBundle holding bracket contents.
        /// </summary>
        public string ConvertJsonPath(string path, bool keepLastIndex)
        {
            if (ValueHelper.MeasureStringLength<string>(path, 369, 356) <= 0)
            {
                return "";
            }
            try
            {
                // A failure in the '$' rewrite is swallowed and the path is used as given.
                path = ConvertPathSegments(path, true);
            }
            catch (Exception)
            {
            }
            // '.' and '\' become '/', a '/' right after another '/' is dropped, and everything
            // between '[' and ']' is gathered in ScriptBundle until the bracket closes.
            bool inBrackets = false;
            for (int i = 0; i < ValueHelper.MeasureStringLength<string>(path, 660, 641); i++)
            {
                if (ColumnVisitor.ReadCharAt<string>(path, i, 'ϳ', 'Μ') == '[')
                {
                    inBrackets = true;
                    this.state.ScriptBundle.SetLength(0);
                }
                else if (ColumnVisitor.ReadCharAt<string>(path, i, 'Ǥ', 'Ƌ') == ']')
                {
                    inBrackets = false;
                    // Content closed by a quote is appended without brackets; content for which Rw
                    // returns true, or whose GetPathPart result is 'i', keeps its brackets; any
                    // other content is appended without brackets.
                    if (ColumnVisitor.ReadCharAt<string>(path, i - 1, 'Ư', 'ǀ') == '\'')
                    {
                        this.state.StyleSheet.Append(ValueHelper2.ConvertToString<object>(this.state.ScriptBundle, 'ȓ', 560));
                    }
                    else if (StringUtil.Rw(ValueHelper2.ConvertToString<object>(this.state.ScriptBundle, '͜', 895)) || MelmeTro.unauth_rst.StringsEqual<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(ValueHelper2.ConvertToString<object>(this.state.ScriptBundle, 'ǋ', 488), 648, 703), "i", 791, 874))
                    {
                        this.state.StyleSheet.Append("[").Append(ValueHelper2.ConvertToString<object>(this.state.ScriptBundle, 'ί', 908)).Append("]");
                    }
                    else
                    {
                        this.state.StyleSheet.Append(ValueHelper2.ConvertToString<object>(this.state.ScriptBundle, 'ͱ', 850));
                    }
                    this.state.ScriptBundle.SetLength(0);
                }
                else if (inBrackets)
                {
                    // A quote right after '[' or right before ']' is not part of the bracket
                    // content.
                    if (!(ColumnVisitor.ReadCharAt<string>(path, i, 'ȸ', 'ɗ') == '\'' && (ColumnVisitor.ReadCharAt<string>(path, i - 1, 'Ű', 'ğ') == '[' || ColumnVisitor.ReadCharAt<string>(path, i + 1, 'Φ', 'ω') == ']')))
                    {
                        this.state.ScriptBundle.Append(ColumnVisitor.ReadCharAt<string>(path, i, 'ō', 'Ģ'));
                    }
                }
                else if (ColumnVisitor.ReadCharAt<string>(path, i, 'ϊ', 'Υ') == '\\' || ColumnVisitor.ReadCharAt<string>(path, i, 'ɏ', 'Ƞ') == '.')
                {
                    this.state.StyleSheet.Append("/");
                }
                else if (!(i > 0 && ColumnVisitor.ReadCharAt<string>(path, i, 'ˀ', 'ʯ') == '/' && ColumnVisitor.ReadCharAt<string>(path, i - 1, 'ŵ', 'Ě') == '/'))
                {
                    this.state.StyleSheet.Append(ColumnVisitor.ReadCharAt<string>(path, i, 'Ż', 'Ĕ'));
                }
            }
            // The collected text becomes the path, and a leading '/' and the '/json' prefix are
            // added when missing, so 'a.b' turns into 'a/b', then '/a/b', then '/json/a/b'.
            path = ValueHelper2.ConvertToString<object>(this.state.StyleSheet, '˫', 712);
            if (!MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(path, "/", 83, 123))
            {
                path = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("/", path, 640, 'ʹ');
            }
            if (!MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(path, 542, 553), "/json", 669, 693))
            {
                path = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("/json", path, 127, 'F');
            }
            // A trailing slash is removed so paths compare equal with or without it.
            if (AuthenticatedAesStream.CheckSuffix<string, string>(path, "/", 803, 796))
            {
                path = ByteConverter.Substring(path, 0, ValueHelper.MeasureStringLength<string>(path, 528, 517) - 1);
            }
            // Each '[0]' in the path is copied or dropped; the text before it is copied first, and
            // the text after the last one is appended once no further '[0]' is found.
            int start = 0;
            int index = StringIndexer.N<string, string>(path, "[0]", 807, 855);
            this.state.StyleSheet.SetLength(0);
            while (index > 0)
            {
                this.state.StyleSheet.Append(ByteConverter.Substring(path, start, index));
                // [0] is dropped unless it is the final index and keepLastIndex is set, another
                // bracket follows it, a bracket closes just before it, or arrayMinDepth is 0.
                // Example: '/json/a[0]/b' becomes '/json/a/b' because '/' follows and 'a'
                // precedes.
                bool dropIndex = (!keepLastIndex || ValueHelper.MeasureStringLength<string>(path, 597, 576) != index + 3)
                    && (index + 4 >= ValueHelper.MeasureStringLength<string>(path, 960, 981) || ColumnVisitor.ReadCharAt<string>(path, index + 3, 'ɺ', 'ȕ') != '[' && ColumnVisitor.ReadCharAt<string>(path, index + 4, 'Ž', 'Ē') != '[')
                    && (index < 2 || ColumnVisitor.ReadCharAt<string>(path, index - 1, 'ƙ', 'Ƕ') != ']' && ColumnVisitor.ReadCharAt<string>(path, index - 2, 'ĉ', 'Ŧ') != ']')
                    && this.arrayMinDepth != 0;
                if (!dropIndex)
                {
                    this.state.StyleSheet.Append("[0]");
                }
                start = index + 3;
                index = path.IndexOf("[0]", start);
                if (index < 0)
                {
                    this.state.StyleSheet.Append(ByteConverter.SubstringFrom(path, start));
                }
            }
            // The builder only holds text when at least one '[0]' was seen; otherwise path is
            // unchanged.
            if (this.state.StyleSheet.Length > 0)
            {
                path = this.state.StyleSheet.ToString();
            }
            this.state.StyleSheet.SetLength(0);
            // Before the last slash, adjacent bracket groups are split into separate levels, so
            // 'a[1][2]' there becomes 'a[1]/[2]'; the last segment is left as is.
            int lastSlash = path.LastIndexOf('/');
            this.state.StyleSheet.Append(ByteConverter.Substring(path, 0, lastSlash).Replace("][", "]/["));
            this.state.StyleSheet.Append(ByteConverter.SubstringFrom(path, lastSlash));
            path = this.state.StyleSheet.ToString();
            this.state.StyleSheet.SetLength(0);
            // Both scratch builders are emptied so the next call starts clean.
            this.state.ScriptBundle.SetLength(0);
            return path;
        }

        /// <summary>
        /// Converts keys only; dropping a final [0] and applying GetPathPart to values follow the
        /// current options.
        /// </summary>
        public ObjectHashtable BuildKeyTable(ObjectHashtable table)
        {
            return this.BuildValueTable(table, false, null, this.treatAsArray && this.state.IsCached);
        }

        /// <summary>
        /// Copies a name-to-value table with every key run through ConvertJsonPath, so lookups by
        /// path use the same form as the handlers.
        /// </summary>
        public ObjectHashtable BuildValueTable(ObjectHashtable table, bool keepLastIndex, ObjectHashtable originalPaths, bool normalizeValues)
        {
            // A null table yields an empty table rather than null, so later GetCount calls need no
            // null check.
            if (table == null)
            {
                return new ObjectHashtable(1);
            }
            // Capacity is the first listed prime above twice the entry count: 10 entries give 20
            // and then 23; above 200 entries no prime is larger and twice the count is used.
            int capacity = table.GetCount() * 2;
            for (int i = 0; i < PrimeCapacities.Length; i++)
            {
                if (PrimeCapacities[i] > capacity)
                {
                    capacity = PrimeCapacities[i];
                    break;
                }
            }
            ObjectHashtable mapping = new ObjectHashtable(capacity);
            ArrayListEnumerator names = table.GetKeyList();
            while (names.HasNext())
            {
                string name = (string)names.Next();
                string value = (string)table.Get(name);
                string path = this.ConvertJsonPath(name, keepLastIndex);
                mapping.Put(path, normalizeValues ? MelmeTro.includes.infoModal_rst.GetPathPart<string>(value, 734, 745) : value);
                // For names that pass the '[0]' check, the original name is kept under the
                // converted path, so its index form can be recovered.
                if (originalPaths != null && StringIndexer.N<string, string>(name, "[0]", 511, 399) > 0)
                {
                    originalPaths.Put(path, name);
                }
            }
            return mapping;
        }

        public void SetCharset(string charset)
        {
            this.state.Header = charset;
        }

        public void SetItemSink(IItemContextSink sink)
        {
            this.itemSink = sink;
        }

        public void SetBatchSize(int size)
        {
            this.state.Limit = size;
        }

        public void SetNestingDepth(int depth)
        {
            this.state.Order = depth;
        }

        public void SetSecondaryTable(ObjectHashtable table)
        {
            this.secondaryTable = this.BuildKeyTable(table);
        }

        public void SetSecondaryMap(ObjectHashtable table)
        {
            this.state.Parent = this.BuildValueTable(table, false, this.state.Context, this.treatAsArray && this.state.IsCached);
        }

        public void SetFormatMode(string mode)
        {
            mode = MelmeTro.includes.infoModal_rst.GetPathPart<string>(mode, 109, 90);
            if (MelmeTro.unauth_rst.StringsEqual<string, string>(mode, "json", 798, 867))
            {
                this.state.Depth = FormatJson;
            }
            else if (MelmeTro.unauth_rst.StringsEqual<string, string>(mode, "xml", 13, 112))
            {
                this.state.Depth = FormatXml;
            }
        }

        public void SetEmitEmpty(bool value)
        {
            this.emitEmpty = value;
        }

        public void SetSeparator(string value)
        {
            this.separator = value;
        }

        public void SetKeepEmptyElements(bool value)
        {
            this.state.IsVisible = value;
        }

        public void SetAttributeKey(bool enabled, string key)
        {
            this.state.IsVisible = enabled;
            this.state.Title = key;
        }

        public void SetEmitRepeatOrder(bool value)
        {
            this.emitRepeatOrder = value;
        }

        public void SetSkipRootArrays(bool value)
        {
            this.state.IsLocked = value;
        }

        public void SetStrictArrays(bool value)
        {
            this.state.IsRequired = value;
        }

        public void SetTrackArrayIndex(bool value)
        {
            this.state.IsReadOnly = value;
        }

        public void SetAppendValues(bool value)
        {
            this.state.IsSelected = value;
        }

        public void SetEscapeChar(char value)
        {
            this.escapeChar = value;
        }

        public void SetNormalizeSlashes(bool value)
        {
            this.state.IsHidden = value;
        }

        public void SetArrayMinDepth(bool value)
        {
            if (value)
            {
                this.arrayMinDepth = 0;
            }
            else
            {
                this.arrayMinDepth = 1;
            }
        }

        public void SetUseFlatPaths(bool value)
        {
            this.useFlatPaths = value;
        }

        /// <summary>
        /// A recorded MIRORELException is rethrown as it is. Any other exception is wrapped with a
        /// generic JSON parsing message.
        /// </summary>
        private void ThrowPendingException()
        {
            // Nothing is cleared here, so every later call raises the same exception again until
            // ParseDocument resets the field.
            if (this.pendingException != null)
            {
                if (this.pendingException is MelmeTro.MIRORELException)
                {
                    throw (MelmeTro.MIRORELException)this.pendingException;
                }
                throw new MelmeTro.MIRORELException("JSON parsing error.", StringUtil.cP(this.pendingException));
            }
        }

        /// <summary>
        /// Decides the output key of every used slot: the first table that maps the path wins, in
        /// the order row-path table, main table, secondary table, secondary map and generated
        /// names, and the path itself is the fallback.
        /// </summary>
        private ObjectHashtable BuildKeyIndex()
        {
            ArrayListEnumerator paths = this.pathIndexes.GetKeyList();
            while (paths.HasNext())
            {
                string path = (string)paths.Next();
                int index = (int)this.pathIndexes.Get(path);
                string key;
                if (this.hasOwnerTable && MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(this.state.Owner, path, 328, 375))
                {
                    key = (string)this.state.Owner.Get(path);
                }
                else if (this.state.IsPrimary && MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(this.mainTable, path, 391, 440))
                {
                    key = (string)this.mainTable.Get(path);
                }
                else if (this.state.IsAsync && MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(this.secondaryTable, path, 315, 260))
                {
                    key = (string)this.secondaryTable.Get(path);
                }
                else if (this.hasParentTable && MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(this.state.Parent, path, 605, 610))
                {
                    key = (string)this.state.Parent.Get(path);
                }
                else if (this.state.IsEnabled && MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(this.state.Anchor, path, 930, 925))
                {
                    key = (string)this.state.Anchor.Get(path);
                }
                else
                {
                    key = path;
                }
                // Keys pass through aF unless items are built as vectors.
                if (!this.IsTreatAsArray())
                {
                    key = StringUtil.aF(key);
                }
                // When the aR check on Label fails and the key has no ':', the key is rebuilt
                // through y from Label, ':' and the key.
                if (!StringUtil.aR(this.state.Label) && ResponseState.FindCharIndex<string>(key, ':', 'Χ', 'Λ') < 0)
                {
                    key = MessageFormatter.y<string, string, string>(this.state.Label, ":", key, 'Ÿ', 340);
                }
                // With allow-empty-rows and vector items, keys also pass through GetPathPart.
                if (this.state.IsCached && this.IsTreatAsArray())
                {
                    key = MelmeTro.includes.infoModal_rst.GetPathPart<string>(key, 866, 853);
                }
                // Two paths with the same key get distinct entries: if 'Name' is already taken by
                // slot 0, slot 1 gets 'dupe:Name'. The prefix is added at most once, and a key
                // already present is never overwritten.
                while (!MelmeTro.help.odata.CalviLia_p_CacheConnection_rst.HasPrefix<string, string>(key, "dupe:", 329, 353) && MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(this.keyIndex, key, 206, 241) && (int)this.keyIndex.Get(key) != index)
                {
                    key = MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>("dupe:", key, 205, 'ô');
                }
                if (!MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(this.keyIndex, key, 910, 945))
                {
                    lock (this.keyIndex)
                    {
                        this.keyIndex.Put(key, index);
                    }
                }
            }
            return this.keyIndex;
        }

        /// <summary>
        /// Runs at most once per batch: state.IsStrict marks that the values collected by
        /// ResolveColumn, and the joined secondary-map values outside any row, were already copied
        /// into every stored row.
        /// </summary>
        private void ApplyDelimitedValues()
        {
            if (this.state.IsStrict)
            {
                return;
            }
            for (int rowIndex = 0; rowIndex < this.rows.GetCount(); rowIndex++)
            {
                ArrayListEnumerator names = this.state.Values.GetKeyList();
                while (names.HasNext())
                {
                    string name = (string)names.Next();
                    // Each collected value for a name goes through SetRowValue, so several values
                    // for one name become a list in every row.
                    IEnumerator values = MelmeTro.help.odata.pg_op_xmlclose_rst.GetArrayEnumerator<ArrayList>(this.state.Values.Get2(name), 'Ψ', 943);
                    try
                    {
                        while (values.MoveNext())
                        {
                            this.SetRowValue((ObjectStack2)this.rows.ReadAt(rowIndex), name, (string)values.Current);
                        }
                    }
                    finally
                    {
                        IDisposable disposable = values as IDisposable;
                        if (disposable != null)
                        {
                            disposable.Dispose();
                        }
                    }
                }
                if (this.hasParentTable)
                {
                    names = this.delimitedValues.GetKeyList();
                    while (names.HasNext())
                    {
                        string name = (string)names.Next();
                        this.SetRowValue((ObjectStack2)this.rows.ReadAt(rowIndex), name, ValueHelper2.ConvertToString<object>(this.delimitedValues.Get2(name), 'ǌ', 495));
                    }
                }
            }
            this.state.IsStrict = true;
        }

        /// <summary>
        /// Turns every stored row into an item: with a sink and a batch size the items are
        /// collected and handed over in one call, with a sink alone each is handed over as it is
        /// made, and without a sink each goes to context.PushItem.
        /// </summary>
        private void PushRows()
        {
            bool batched = this.itemSink != null && this.state.Limit > 0;
            this.ApplyDelimitedValues();
            ObjectHashtable keys = this.BuildKeyIndex();
            if (batched)
            {
                this.outputItems = new TypedList<MelmeTro.MIRORELItem>();
            }
            for (int rowIndex = 0; rowIndex < this.rows.GetCount(); rowIndex++)
            {
                // Batched items are new objects; otherwise the context's output item is filled and
                // pushed before the next row reuses it.
                MelmeTro.MIRORELItem item = batched ? this.context.CreateItem() : this.context.GetOutputItem();
                if (this.IsTreatAsArray())
                {
                    item.UseVectorItem(true);
                    item.SetValues((ObjectStack2)this.rows.ReadAt(rowIndex));
                    item.SetKeyIndex(keys);
                }
                else
                {
                    // Values are set on a separate item first and then copied into item with
                    // CopyFrom.
                    MelmeTro.MIRORELItem source = this.context.CreateItem();
                    ArrayListEnumerator names = keys.GetKeyList();
                    ObjectStack2 row = (ObjectStack2)this.rows.ReadAt(rowIndex);
                    int count = row.GetCount();
                    while (names.HasNext())
                    {
                        string name = (string)names.Next();
                        int index = (int)keys.Get(name);
                        // Slots past the row's length belong to columns first seen after this row
                        // was stored, so they stay unset; a list slot becomes a multi-value
                        // attribute.
                        if (index < count)
                        {
                            if (row.ReadAt(index) is ObjectStack2)
                            {
                                source.SetAttrValues(name, (ObjectStack2)row.ReadAt(index));
                            }
                            else
                            {
                                source.SetAttr(name, (string)row.ReadAt(index));
                            }
                        }
                    }
                    item.CopyFrom(source);
                }
                if (this.itemSink == null)
                {
                    this.context.PushItem();
                }
                else if (!batched)
                {
                    this.itemSink.AddNewItem(this.context);
                }
                else
                {
                    this.outputItems.Add(item);
                }
            }
            if (batched)
            {
                this.itemSink.ReceiveResults(this.outputItems);
            }
            // In batch mode the pushed rows are dropped and ApplyDelimitedValues is re-armed for
            // the next batch; otherwise rows remain for GetRowCount and GetOutputItems.
            if (this.state.Limit > 0)
            {
                TableInfoCollection.ClearList<ArrayList>(this.rows, 655, 680);
                this.state.IsStrict = false;
            }
        }

        /// <summary>
        /// Returns the cached items of the last batch if there are any; otherwise keeps the open
        /// row, maps all rows with BuildKeyIndex and returns new items without pushing them to the
        /// context or sink.
        /// </summary>
        public TypedList<MelmeTro.MIRORELItem> GetOutputItems()
        {
            if (this.outputItems != null && this.outputItems.GetCount() > 0)
            {
                return this.outputItems;
            }
            this.ThrowPendingException();
            if (this.pendingValues.GetCount() > 0)
            {
                ObjectStack2 row = new ObjectStack2();
                row.AppendCollection(this.pendingValues);
                EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.rows, row, 841, '͟');
                TableInfoCollection.ClearList<ArrayList>(this.pendingValues, 812, 779);
            }
            this.ApplyDelimitedValues();
            ObjectHashtable keys = this.BuildKeyIndex();
            this.outputItems = new TypedList<MelmeTro.MIRORELItem>();
            for (int rowIndex = 0; rowIndex < this.rows.GetCount(); rowIndex++)
            {
                MelmeTro.MIRORELItem item = this.context.CreateItem();
                if (this.IsTreatAsArray())
                {
                    item.UseVectorItem(true);
                    item.SetValues((ObjectStack2)this.rows.ReadAt(rowIndex));
                    item.SetKeyIndex(keys);
                }
                else
                {
                    ArrayListEnumerator names = keys.GetKeyList();
                    ObjectStack2 row = (ObjectStack2)this.rows.ReadAt(rowIndex);
                    int count = row.GetCount();
                    while (names.HasNext())
                    {
                        string name = (string)names.Next();
                        int index = (int)keys.Get(name);
                        if (index < count)
                        {
                            if (row.ReadAt(index) is ObjectStack2)
                            {
                                item.SetAttrValues(name, (ObjectStack2)row.ReadAt(index));
                            }
                            else
                            {
                                item.SetAttr(name, (string)row.ReadAt(index));
                            }
                        }
                    }
                }
                this.outputItems.Add(item);
            }
            return this.outputItems;
        }

        public int GetRowCount()
        {
            return this.rows.GetCount();
        }

        /// <summary>
        /// Column names recorded for '[' elements while flat paths are enabled, each marked with
        /// whether it lay inside a row.
        /// </summary>
        public TypedHashtable<string, bool> GetFlagMap()
        {
            return this.state.Flags;
        }

        /// <summary>
        /// Derives a flat column name from the current path relative to the row or skip-name
        /// element and replaces separators with the escape character; with nothing to derive, the
        /// path is '/' and the result is the escape character alone.
        /// </summary>
        private string GetColumnName()
        {
            string path = "/";
            if (this.inPrefixArray)
            {
                // Inside a skip-name array the name is the part of the secondary path after the
                // row path and its slash.
                if (!(ValueHelper.MeasureStringLength<string>(this.arrayPath, 929, 948) > this.secondaryPathBuffer.Length))
                {
                    path = ByteConverter.SuffixOfBuilder(this.secondaryPathBuffer, ValueHelper.MeasureStringLength<string>(this.currentPath, 915, 902) + 1);
                }
            }
            else if (this.inTopLevelArray)
            {
                // Inside a row the name is what follows the row path and the next segment.
                // Example: row '/json/a' and path '/json/a[1]/name' give rootSlash 5, then
                // 'a[1]/name', then 'name'.
                string fullPath = this.usePrimaryPath ? ValueHelper2.ConvertToString<object>(this.primaryPathBuffer, '˦', 709) : ValueHelper2.ConvertToString<object>(this.secondaryPathBuffer, '˜', 767);
                int rootSlash = MelmeTro.Formatters.SqrtFormatter.LastIndexOfChar<string>(this.currentPath, '/', 68, 120);
                int lastSlash = MelmeTro.Formatters.SqrtFormatter.LastIndexOfChar<string>(fullPath, '/', 979, 1007);
                // A path that ends at the row level or ends with '/' keeps the default '/'.
                if (lastSlash > rootSlash && lastSlash != ValueHelper.MeasureStringLength<string>(fullPath, 310, 291) - 1)
                {
                    path = ByteConverter.SubstringFrom(fullPath, rootSlash + 1);
                    path = ByteConverter.SubstringFrom(path, ResponseState.FindCharIndex<string>(path, '/', 'Β', 'ή') + 1);
                    // With normalized slashes, leading bracket groups and the slash after them are
                    // removed, so '[3]/name' becomes 'name'.
                    if (this.state.IsHidden)
                    {
                        while (ResponseState.FindCharIndex<string>(path, '[', 'ǒ', 'Ǯ') == 0)
                        {
                            path = ByteConverter.SubstringFrom(path, ResponseState.FindCharIndex<string>(path, ']', 'A', '}') + 1);
                            if (ResponseState.FindCharIndex<string>(path, '/', '\r', '1') == 0)
                            {
                                path = ByteConverter.SubstringFrom(path, 1);
                            }
                        }
                    }
                }
            }
            // The output can only shrink, so a char array of the input length suffices.
            char[] chars = new char[ValueHelper.MeasureStringLength<string>(path, 955, 942)];
            int length = 0;
            for (int i = 0; i < path.Length; i++)
            {
                char c = ColumnVisitor.ReadCharAt<string>(path, i, '¨', 'Ç');
                // '/' becomes the escape character and '\' is kept, but a '/' or '\' right after a
                // kept '\' replaces it; with '_' as escape character 'x\/y' gives 'x/y' and
                // 'a/b[2]/c' gives 'a_b_2_c'.
                if (c == '/' || c == '\\')
                {
                    if (length != 0 && chars[length - 1] == '\\')
                    {
                        length--;
                        chars[length] = c;
                        length++;
                    }
                    else
                    {
                        chars[length] = c == '\\' ? '\\' : this.escapeChar;
                        length++;
                    }
                }
                else if (c == '[' && !this.state.IsDirty)
                {
                    chars[length] = this.escapeChar;
                    length++;
                }
                else if (!(c == ']' && !this.state.IsDirty))
                {
                    chars[length] = c;
                    length++;
                }
            }
            return new string(chars, 0, length);
        }

        /// <summary>
        /// Strips the surrounding double quotes when the text starts and ends with one; other text
        /// is returned as given.
        /// </summary>
        public string UnquoteString(string value)
        {
            if (ValueHelper.MeasureStringLength<string>(value, 33, 52) > 0 && ColumnVisitor.ReadCharAt<string>(value, 0, 'Ȯ', 'Ɂ') == '"' && ColumnVisitor.ReadCharAt<string>(value, ValueHelper.MeasureStringLength<string>(value, 508, 489) - 1, 'ũ', 'Ć') == '"')
            {
                return ByteConverter.Substring(value, 1, value.Length - 1);
            }
            return value;
        }

        /// <summary>
        /// Appends a text chunk to valueBuffer, joining chunks with the separator; 'a' then 'b'
        /// give 'a,b' with the default comma.
        /// </summary>
        public void FireCharacters(string text)
        {
            if (this.pendingException != null)
            {
                return;
            }
            try
            {
                string value = "";
                // Outside a capture, or during an XML capture, the literal null becomes a null
                // value and other text may be unquoted; during a JSON capture the raw text is kept
                // so the rebuilt JSON keeps its quotes.
                if (!(this.capturingRaw && this.state.Depth != FormatXml))
                {
                    if (!MelmeTro.unauth_rst.StringsEqual<string, string>(text, "null", 284, 353))
                    {
                        // Unquoting happens here only in the case where ParseDocument did not pass
                        // StringProcessingOptions=3 to the writer.
                        if (this.state.IsAsync && this.state.Depth != FormatXml && !this.state.IsExpanded)
                        {
                            value = this.UnquoteString(StringUtil.aQ(text));
                        }
                        else
                        {
                            value = text;
                        }
                        this.lastValueNull = false;
                    }
                    else
                    {
                        value = null;
                        this.lastValueNull = true;
                    }
                }
                else if (this.state.Depth == FormatJson)
                {
                    value = text;
                }
                if (this.valueBuffer.Length > 0)
                {
                    this.valueBuffer.Append(this.separator);
                }
                if (value != null)
                {
                    this.valueBuffer.Append(value);
                }
            }
            catch (Exception e)
            {
                this.pendingException = e;
            }
        }

        /// <summary>
        /// Tracks the path of each opened element and decides whether it starts a row, a skip-name
        /// array or a raw capture; the order of steps matters because later steps read the buffers
        /// the earlier ones extend.
        /// </summary>
        public void FireStartElement(string name)
        {
            if (this.pendingException != null)
            {
                return;
            }
            try
            {
                // In batch mode a full batch is pushed before the next element of the row array
                // begins.
                if (this.inTopLevelArray && this.state.Limit > 0 && this.rows.GetCount() == this.state.Limit)
                {
                    this.PushRows();
                }
                string wildcardPath = "";
                // The path stacks grow before the push that would run past their end.
                if (this.pathDepth == this.primaryPathStarts.Length - 1)
                {
                    this.GrowPathStacks();
                }
                // position is the writer slot of the element being opened; the slot before it
                // holds its parent.
                int position = this.cacheWriter.GetPosition() - 1;
                // Inside an array the parent slot is '[' and the integer stored there is the
                // item's index.
                if (this.IsInsideArray(position))
                {
                    int arrayIndex = this.cacheWriter.ReadIntAt(position - 1);
                    if (this.usePrimaryPath)
                    {
                        // An array directly inside an array always gets a level: the primary path
                        // adds the real index and the secondary and wildcard paths add '[i]', each
                        // after '/' when the outer array itself sits in an array.
                        if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "[", 271, 370))
                        {
                            this.pathDepth++;
                            this.primaryPathStarts[this.pathDepth] = this.primaryPathBuffer.Length;
                            this.secondaryPathStarts[this.pathDepth] = this.secondaryPathBuffer.Length;
                            if (this.hasWildcardPaths)
                            {
                                this.attributePathStarts[this.pathDepth] = this.attributePathBuffer.Length;
                            }
                            if (this.IsInsideNestedArray(position))
                            {
                                this.primaryPathBuffer.Append("/");
                                this.secondaryPathBuffer.Append("/");
                                if (this.hasWildcardPaths)
                                {
                                    this.attributePathBuffer.Append("/");
                                }
                            }
                            this.primaryPathBuffer.Append("[").Append(arrayIndex).Append("]");
                            this.secondaryPathBuffer.Append("[i]");
                            if (this.hasWildcardPaths)
                            {
                                this.attributePathBuffer.Append("[i]");
                            }
                        }
                        else if (this.IsInsideNestedArray(position))
                        {
                            // An item of a nested array adds '/[n]' to the primary path and '/[i]'
                            // to the others.
                            this.pathDepth++;
                            this.primaryPathStarts[this.pathDepth] = this.primaryPathBuffer.Length;
                            this.primaryPathBuffer.Append("/").Append("[").Append(arrayIndex).Append("]");
                            this.secondaryPathStarts[this.pathDepth] = this.secondaryPathBuffer.Length;
                            this.secondaryPathBuffer.Append("/[i]");
                            if (this.hasWildcardPaths)
                            {
                                this.attributePathStarts[this.pathDepth] = this.attributePathBuffer.Length;
                                this.attributePathBuffer.Append("/[i]");
                            }
                        }
                        else if (!(arrayIndex < this.arrayMinDepth || MelmeTro.unauth_rst.StringsEqual<string, string>(ValueHelper2.ConvertToString<object>(this.primaryPathBuffer, 'ͭ', 846), this.currentPath, 29, 96)))
                        {
                            // A plain array item adds its index to the primary path only when the
                            // index reaches arrayMinDepth and the path is not the row path; it is
                            // also skipped at the skip-name path. The other buffers record a start
                            // but add nothing, so every item shares one secondary path.
                            this.pathDepth++;
                            this.primaryPathStarts[this.pathDepth] = this.primaryPathBuffer.Length;
                            if (!MelmeTro.unauth_rst.StringsEqual<string, string>(ValueHelper2.ConvertToString<object>(this.primaryPathBuffer, 'ʢ', 641), this.arrayPath, 757, 648))
                            {
                                this.primaryPathBuffer.Append("[").Append(arrayIndex).Append("]");
                            }
                            this.secondaryPathStarts[this.pathDepth] = this.secondaryPathBuffer.Length;
                            if (this.hasWildcardPaths)
                            {
                                this.attributePathStarts[this.pathDepth] = this.attributePathBuffer.Length;
                            }
                        }
                    }
                    // Cursor counts container levels opened since the row element, so an array
                    // inside an array item adds one.
                    if (this.inTopLevelArray && MelmeTro.unauth_rst.StringsEqual<string, string>(name, "[", 775, 890))
                    {
                        this.state.Cursor++;
                    }
                    // With a row limit inside a row, limit tracking moves to the enclosing array,
                    // and further to this nested array while the outer index is still below the
                    // limit.
                    if (!(this.state.Weight < 0 || !this.inTopLevelArray || MelmeTro.unauth_rst.StringsEqual<string, string>(this.currentPath, ValueHelper2.ConvertToString<object>(this.secondaryPathBuffer, 'ϣ', 960), 322, 319)))
                    {
                        this.state.Span = position - 1;
                        if (!(this.cacheWriter.ReadIntAt(this.state.Span) >= this.state.Weight || !MelmeTro.unauth_rst.StringsEqual<string, string>(name, "[", 477, 416)))
                        {
                            this.state.Span = position;
                        }
                    }
                }
                else if (!(MelmeTro.unauth_rst.StringsEqual<string, string>(name, "{", 355, 286) || MelmeTro.unauth_rst.StringsEqual<string, string>(name, "[", 15, 114)))
                {
                    if (this.hasWildcardPaths)
                    {
                        wildcardPath = ColumnVisitor.ConcatToString<object, object>(this.usePrimaryPath ? this.primaryPathBuffer : this.secondaryPathBuffer, "/*", 620, 544);
                    }
                    // A named element pushes one level and adds '/name' to each maintained buffer.
                    this.pathDepth++;
                    this.secondaryPathStarts[this.pathDepth] = this.secondaryPathBuffer.Length;
                    this.secondaryPathBuffer.Append("/").Append(name);
                    if (this.usePrimaryPath)
                    {
                        this.primaryPathStarts[this.pathDepth] = this.primaryPathBuffer.Length;
                        this.primaryPathBuffer.Append("/").Append(name);
                    }
                    if (this.hasWildcardPaths)
                    {
                        this.attributePathStarts[this.pathDepth] = this.attributePathBuffer.Length;
                        this.attributePathBuffer.Append("/").Append(name);
                    }
                    if (this.hasParentTable)
                    {
                        this.currentMapPath = this.usePrimaryPath ? ValueHelper2.ConvertToString<object>(this.primaryPathBuffer, 'ͮ', 845) : ValueHelper2.ConvertToString<object>(this.secondaryPathBuffer, '́', 802);
                    }
                }
                else
                {
                    if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "[", 541, 608))
                    {
                        // An array opened inside a row below the row path becomes the tracked
                        // array for the row limit, unless an array already tracked is past the
                        // limit.
                        if (!(this.state.Weight < 0 || !this.inTopLevelArray))
                        {
                            if (!(this.state.Span >= 0 && this.cacheWriter.ReadIntAt(this.state.Span) >= this.state.Weight || MelmeTro.unauth_rst.StringsEqual<string, string>(this.currentPath, ValueHelper2.ConvertToString<object>(this.secondaryPathBuffer, 'ϰ', 979), 606, 547)))
                            {
                                this.state.Span = position;
                            }
                        }
                        if (this.useFlatPaths)
                        {
                            string columnName = this.GetColumnName();
                            // Each flattened name is recorded once; the bare escape character,
                            // meaning no derivable name, is not recorded.
                            if (!(MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(this.state.Flags, columnName, 229, 218) || ValueHelper.MeasureStringLength<string>(columnName, 30, 11) == 1 && ColumnVisitor.ReadCharAt<string>(columnName, 0, 'ħ', 'ň') == this.escapeChar))
                            {
                                this.state.Flags.Put(columnName, this.inTopLevelArray);
                            }
                        }
                    }
                    // Containers below the row path raise Cursor; the row element itself does not.
                    if (this.inTopLevelArray)
                    {
                        if (!(this.secondaryPathBuffer.Length < ValueHelper.MeasureStringLength<string>(this.currentPath, 255, 234)))
                        {
                            this.state.Cursor++;
                        }
                    }
                }
                if (!this.inTopLevelArray)
                {
                    // A wildcard match starts the row at this child; the wildcard buffer is reset
                    // to the pattern, so every child name under the parent yields the same paths.
                    if (this.hasWildcardPaths && ResultSetAdapter.ProbeState<ArrayList, object>(this.wildcardPaths, wildcardPath, 492, 457))
                    {
                        this.keyPath = wildcardPath;
                        this.attributePathBuffer.SetLength(0);
                        this.attributePathStarts = new int[this.primaryPathStarts.Length];
                        for (int i = 0; i <= this.pathDepth; i++)
                        {
                            this.attributePathStarts[i] = this.primaryPathStarts[i];
                        }
                        this.attributePathBuffer.Append(wildcardPath);
                        this.currentPath = ValueHelper2.ConvertToString<object>(this.secondaryPathBuffer, 'ϭ', 974);
                        this.inTopLevelArray = true;
                        this.rowElementName = name;
                        this.state.Cursor = 0;
                    }
                    else if (ResultSetAdapter.ProbeState<ArrayList, object>(this.state.Source, ValueHelper2.ConvertToString<object>(this.secondaryPathBuffer, '˳', 720), 889, 860) || this.usePrimaryPath && ResultSetAdapter.ProbeState<ArrayList, object>(this.state.Source, ValueHelper2.ConvertToString<object>(this.primaryPathBuffer, 'ι', 922), 896, 933))
                    {
                        // An exact row-path match starts the row; the primary path is replaced by
                        // the secondary form, so paths inside the row carry [i] in place of the
                        // indexes of enclosing arrays.
                        this.inTopLevelArray = true;
                        this.rowElementName = name;
                        this.state.Cursor = 0;
                        this.currentPath = ValueHelper2.ConvertToString<object>(this.secondaryPathBuffer, '΅', 934);
                        if (this.usePrimaryPath)
                        {
                            this.primaryPathBuffer.SetLength(0);
                            this.primaryPathBuffer.Append(this.secondaryPathBuffer);
                            this.primaryPathStarts = new int[this.secondaryPathStarts.Length];
                            for (int i = 0; i <= this.pathDepth; i++)
                            {
                                this.primaryPathStarts[i] = this.secondaryPathStarts[i];
                            }
                        }
                    }
                }
                // Entering a skip-name element switches AddValue to pendingArray until CloseRow
                // sees this path end.
                if (this.hasSkipNames && ResultSetAdapter.ProbeState<ArrayList, object>(this.skipNames, ValueHelper2.ConvertToString<object>(this.secondaryPathBuffer, '%', 6), 269, 296))
                {
                    this.inPrefixArray = true;
                    this.arrayPath = ValueHelper2.ConvertToString<object>(this.secondaryPathBuffer, 'ʓ', 688);
                }
                // When Cursor is one past the nesting depth, this element's path is registered as
                // a captured column named by GetColumnName, and the writer is told to stop its
                // string processing so the capture sees raw text.
                if (!(this.state.Order < 0 || this.state.Cursor != this.state.Order + 1 || this.capturingRaw))
                {
                    if (this.secondaryTable == null)
                    {
                        this.secondaryTable = new ObjectHashtable();
                    }
                    if (!MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(this.secondaryTable, ValueHelper2.ConvertToString<object>(this.secondaryPathBuffer, 'Ɨ', 436), 669, 674))
                    {
                        this.state.IsAsync = true;
                        this.cacheWriter.LookupNamespace("StringProcessingOptions=0");
                        this.secondaryTable.Put(ValueHelper2.ConvertToString<object>(this.secondaryPathBuffer, 'ñ', 210), this.GetColumnName());
                    }
                }
                if (this.state.IsAsync && !this.capturingRaw && this.inTopLevelArray)
                {
                    // A row element listed in the secondary table, by secondary or wildcard path,
                    // starts a raw capture here.
                    if (MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(this.secondaryTable, ValueHelper2.ConvertToString<object>(this.secondaryPathBuffer, 'ƺ', 409), 965, 1018) || MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(this.secondaryTable, ValueHelper2.ConvertToString<object>(this.attributePathBuffer, 'ˎ', 749), 288, 287))
                    {
                        this.capturingRaw = true;
                        this.captureStartIndex = position;
                        // At the nesting boundary the capture starts one slot earlier, so the
                        // rebuilt text also covers the parent slot.
                        if (this.state.Cursor == this.state.Order + 1)
                        {
                            this.captureStartIndex--;
                        }
                        // The XML builder or JSON path builder is created once and reset on later
                        // captures.
                        if (this.state.Depth == FormatXml)
                        {
                            if (this.state.Binder == null)
                            {
                                this.state.Binder = new XmlDocumentBuilder();
                            }
                            else
                            {
                                this.state.Binder.ResetDocument();
                            }
                            this.state.Binder.SetOmitHeader(false);
                            this.state.Binder.SetCollapseRows(true);
                        }
                        else if (this.state.Depth == FormatJson)
                        {
                            if (this.state.Formatter == null)
                            {
                                this.state.Formatter = new PathBuilder();
                            }
                            else
                            {
                                this.state.Formatter.Flush();
                            }
                            this.state.Formatter.SetRowMode(true);
                            this.state.Formatter.SetKeepEmpty(this.emitEmpty);
                        }
                    }
                }
                // Text already buffered when an object or array opens belongs to the enclosing
                // element and is stored now, before the nested content adds its own text.
                if (this.valueBuffer.Length > 0 && (name.Equals("{") || name.Equals("[")))
                {
                    string columnName = this.GetColumnName();
                    // When the primary path ends in an index, the last escape character and what
                    // follows are cut off, so 'a_b_3' is stored as 'a_b'.
                    if (this.usePrimaryPath && this.primaryPathBuffer[this.primaryPathBuffer.Length - 1] == ']')
                    {
                        columnName = ByteConverter.Substring(columnName, 0, columnName.LastIndexOf(this.escapeChar));
                    }
                    this.AddValue(columnName, this.valueBuffer.ToString());
                }
                // Text received after this point belongs to the new element.
                this.lastValueNull = true;
            }
            catch (Exception e)
            {
                this.pendingException = e;
            }
        }

        /// <summary>
        /// Stores the value of a finished element or closes a container; structural ends (']', '}',
        /// 'json') return early after updating the path, row and cursor state, and value ends go
        /// through the column lookup below.
        /// </summary>
        public void FireEndElement(string name)
        {
            if (this.pendingException != null)
            {
                return;
            }
            // position is the writer slot of the element that ends.
            int position = this.cacheWriter.GetPosition() - 1;
            bool overLimit = false;
            if (this.state.Span >= 0)
            {
                // When the tracked array's index has reached the row limit, the buffered value is
                // discarded and nothing is stored for this end.
                if (!(this.cacheWriter.ReadIntAt(this.state.Span) < this.state.Weight))
                {
                    overLimit = true;
                    this.valueBuffer.SetLength(0);
                    this.lastValueNull = true;
                }
                // Tracking ends when the tracked array's own ']' closes.
                if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "]", 158, 227) && position == this.state.Span)
                {
                    this.state.Span = -1;
                }
            }
            if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "]", 1016, 901) || MelmeTro.unauth_rst.StringsEqual<string, string>(name, "}", 772, 889) || MelmeTro.unauth_rst.StringsEqual<string, string>(name, "json", 822, 843))
            {
                if (this.IsInsideArray(position))
                {
                    try
                    {
                        // With strict arrays, an object ending inside an array right after an end
                        // that left '[' as Prefix stores an explicit null for its column, plus its
                        // order entry; a MIRORELException raised here is ignored.
                        if (this.state.IsRequired && !overLimit && MelmeTro.unauth_rst.StringsEqual<string, string>(name, "}", 530, 623) && MelmeTro.unauth_rst.StringsEqual<string, string>(this.state.Prefix, "[", 978, 943))
                        {
                            string columnName = this.GetColumnName();
                            this.AddValue(columnName, null);
                            if (this.emitRepeatOrder)
                            {
                                this.AddValue("json:repeatElementOrder", columnName);
                            }
                        }
                    }
                    catch (MelmeTro.MIRORELException)
                    {
                    }
                    // The end of a nested-array container pops the level FireStartElement pushed
                    // for it, finishing any capture first.
                    if (this.usePrimaryPath && this.IsInsideNestedArray(position))
                    {
                        if (this.capturingRaw)
                        {
                            try
                            {
                                this.EndCapture(null, false);
                            }
                            catch (Exception e)
                            {
                                this.pendingException = e;
                            }
                        }
                        this.PopPath();
                    }
                    else
                    {
                        if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "]", 898, 1023))
                        {
                            // In delimited mode the values of an array, joined in valueBuffer, are
                            // stored once when the array closes, as aR allows on lastEndName.
                            if (this.state.Revision == PushModeDelimited && StringUtil.aR(this.lastEndName))
                            {
                                try
                                {
                                    this.AddValue(this.GetColumnName(), ValueHelper2.ConvertToString<object>(this.valueBuffer, 'Ƿ', 468));
                                }
                                catch (Exception e)
                                {
                                    this.pendingException = e;
                                }
                            }
                            if (this.capturingRaw && this.usePrimaryPath)
                            {
                                try
                                {
                                    this.EndCapture(null, false);
                                }
                                catch (Exception e)
                                {
                                    this.pendingException = e;
                                }
                            }
                        }
                        // Outside a capture, the container end may close the current row or
                        // skip-name array.
                        if (!this.capturingRaw)
                        {
                            try
                            {
                                if (this.CloseRow(name))
                                {
                                    this.lastValueNull = true;
                                }
                            }
                            catch (Exception e)
                            {
                                this.pendingException = e;
                            }
                        }
                        // Pops the level that FireStartElement pushed for a ']' or for an item
                        // whose index reaches arrayMinDepth.
                        if (this.usePrimaryPath && (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "]", 234, 151) || !(this.cacheWriter.ReadIntAt(position - 1) < this.arrayMinDepth || MelmeTro.unauth_rst.StringsEqual<string, string>(ValueHelper2.ConvertToString<object>(this.primaryPathBuffer, 'ʦ', 645), this.currentPath, 414, 483))))
                        {
                            this.PopPath();
                        }
                    }
                }
                else if (position == 0)
                {
                    // The root end at slot 0 finishes any capture, closes the row, pushes a batch
                    // when batching is on and pops the last level.
                    try
                    {
                        if (this.capturingRaw)
                        {
                            try
                            {
                                this.EndCapture(null, false);
                            }
                            catch (Exception e)
                            {
                                this.pendingException = e;
                            }
                        }
                        if (this.CloseRow(name))
                        {
                            this.lastValueNull = true;
                        }
                        if (this.state.Limit > 0)
                        {
                            this.PushRows();
                        }
                        this.PopPath();
                    }
                    catch (Exception e)
                    {
                        this.pendingException = e;
                    }
                }
                // Cursor falls as containers below the row path close, except an object ending
                // inside an array; outside a row it returns to -1.
                if (this.inTopLevelArray)
                {
                    if (!(this.secondaryPathBuffer.Length < ValueHelper.MeasureStringLength<string>(this.currentPath, 244, 225) || MelmeTro.unauth_rst.StringsEqual<string, string>(name, "}", 451, 446) && this.IsInsideArray(position)))
                    {
                        this.state.Cursor--;
                    }
                }
                else
                {
                    this.state.Cursor = -1;
                }
                // After a container end, Prefix and lastEndDepth describe the parent slot, so the
                // end of the named element that owns the container matches them and is recognised
                // as a repeat.
                this.state.Prefix = position > 0 ? this.cacheWriter.ReadStringAt(position - 1) : "";
                this.lastEndDepth = position - 1;
                this.lastEndName = name;
                if (MelmeTro.unauth_rst.StringsEqual<string, string>(name, "]", 359, 282))
                {
                    // A ']' keeps the last index of its array for EndCapture.
                    this.lastEndIndex = this.cacheWriter.ReadIntAt(position);
                }
                else
                {
                    this.lastEndIndex = -1;
                }
                return;
            }

            // An end without a name is an array value; its name comes from the writer, and it
            // counts as an array item when that slot is '['.
            string elementName = StringUtil.aR(name) ? this.cacheWriter.ReadStringAt(position) : name;
            bool isArrayItem = StringUtil.aR(name) && MelmeTro.unauth_rst.StringsEqual<string, string>(elementName, "[", 478, 419);
            string secondaryPath = ValueHelper2.ConvertToString<object>(this.secondaryPathBuffer, 'Ξ', 957);
            string path = this.usePrimaryPath ? ValueHelper2.ConvertToString<object>(this.primaryPathBuffer, '>', 29) : secondaryPath;
            string repeatOrder = "";
            // Past the row limit, only the path and previous-end state are updated.
            if (overLimit)
            {
                if (!isArrayItem)
                {
                    this.PopPath();
                    this.state.Prefix = elementName;
                    this.lastEndDepth = position;
                }
                else
                {
                    this.state.Prefix = position > 0 ? this.cacheWriter.ReadStringAt(position - 1) : "";
                    this.lastEndDepth = position - 1;
                }
                this.lastEndName = name;
                return;
            }
            try
            {
                string column = null;
                // Row-path table first: the primary path is looked up, and ResolveColumn either
                // returns it as the column inside a row or records the value for all rows and
                // returns null.
                if (this.hasOwnerTable && MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(this.state.Owner, path, 889, 838))
                {
                    if (!(this.state.Revision == PushModeDelimited && StringUtil.aR(name)))
                    {
                        column = this.ResolveColumn(this.state.Owner, path, isArrayItem);
                        if (this.emitRepeatOrder)
                        {
                            repeatOrder = (string)this.state.Owner.Get(path);
                        }
                    }
                }
                else if (this.state.IsPrimary && MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(this.mainTable, secondaryPath, 832, 895))
                {
                    // A named end that directly follows the close of its own array or object, at
                    // the same slot, is not stored a second time.
                    if (!(this.lastEndDepth == position && MelmeTro.unauth_rst.StringsEqual<string, string>(this.state.Prefix, name, 333, 304)))
                    {
                        column = this.ResolveColumn(this.mainTable, secondaryPath, isArrayItem);
                        if (this.emitRepeatOrder)
                        {
                            repeatOrder = (string)this.mainTable.Get(secondaryPath);
                        }
                    }
                }
                else if (this.hasParentTable && (MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(this.state.Parent, this.currentMapPath, 795, 804) || MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(this.state.Parent, secondaryPath, 869, 858) && !MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(this.state.Context, secondaryPath, 862, 865)))
                {
                    // Secondary-map values are joined with the separator per column instead of
                    // stored directly; in delimited mode an end right after ']' is still joined.
                    if (!(this.lastEndDepth == position && MelmeTro.unauth_rst.StringsEqual<string, string>(this.state.Prefix, name, 25, 100) && (this.state.Revision != PushModeDelimited || !MelmeTro.unauth_rst.StringsEqual<string, string>(this.lastEndName, "]", 316, 321))))
                    {
                        column = this.currentMapPath;
                        // When the current path maps to a value that fails the aR check, the
                        // current path is the column; otherwise the secondary path is.
                        if (StringUtil.aR((string)this.state.Parent.Get(this.currentMapPath)))
                        {
                            column = secondaryPath;
                        }
                        if (!(isArrayItem && this.state.Revision == PushModeDelimited))
                        {
                            // The join goes to the table of the scope it belongs to: skip-name
                            // array, current row, or outside any row.
                            if (this.inPrefixArray)
                            {
                                if (MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(this.prefixDelimitedValues, column, 138, 181))
                                {
                                    this.prefixDelimitedValues.Get2(column).Append(this.separator).Append(ValueHelper2.ConvertToString<object>(this.valueBuffer, 'ʐ', 691));
                                }
                                else
                                {
                                    this.prefixDelimitedValues.Put(column, new TextBuilder(ValueHelper2.ConvertToString<object>(this.valueBuffer, 'ɹ', 602)));
                                }
                            }
                            else if (this.inTopLevelArray)
                            {
                                if (MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(this.arrayDelimitedValues, column, 1013, 970))
                                {
                                    this.arrayDelimitedValues.Get2(column).Append(this.separator).Append(ValueHelper2.ConvertToString<object>(this.valueBuffer, 'ɳ', 592));
                                }
                                else
                                {
                                    this.arrayDelimitedValues.Put(column, new TextBuilder(ValueHelper2.ConvertToString<object>(this.valueBuffer, 'Ɨ', 436)));
                                }
                            }
                            else
                            {
                                if (MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(this.delimitedValues, column, 541, 546))
                                {
                                    this.delimitedValues.Get2(column).Append(this.separator).Append(ValueHelper2.ConvertToString<object>(this.valueBuffer, 'Æ', 229));
                                }
                                else
                                {
                                    this.delimitedValues.Put(column, new TextBuilder(ValueHelper2.ConvertToString<object>(this.valueBuffer, 'ĝ', 318)));
                                }
                            }
                        }
                        // Nothing is stored directly for secondary-map values; the joined text is
                        // added later.
                        column = null;
                    }
                }
                else if (isArrayItem && this.hasOwnerTable && MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(this.state.Owner, ColumnLookup.a(new object[] { path, "[", this.cacheWriter.ReadIntAt(position), "]" }, '2', 59), 25, 38))
                {
                    // An array value may be mapped with its index appended, first on the primary
                    // path and then on the secondary path.
                    column = this.ResolveColumn(this.state.Owner, ColumnLookup.a(new object[] { path, "[", this.cacheWriter.ReadIntAt(position), "]" }, 'ɍ', 580), isArrayItem);
                    if (this.emitRepeatOrder)
                    {
                        repeatOrder = (string)this.state.Owner.Get(ColumnLookup.a(new object[] { path, "[", this.cacheWriter.ReadIntAt(position), "]" }, 'ǀ', 457));
                    }
                }
                else if (isArrayItem && this.hasOwnerTable && MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(this.state.Owner, ColumnLookup.a(new object[] { secondaryPath, "[", this.cacheWriter.ReadIntAt(position), "]" }, 'ο', 950), 963, 1020))
                {
                    column = this.ResolveColumn(this.state.Owner, ColumnLookup.a(new object[] { secondaryPath, "[", this.cacheWriter.ReadIntAt(position), "]" }, '\u0344', 845), isArrayItem);
                    if (this.emitRepeatOrder)
                    {
                        repeatOrder = (string)this.state.Owner.Get(ColumnLookup.a(new object[] { secondaryPath, "[", this.cacheWriter.ReadIntAt(position), "]" }, 'Ǝ', 391));
                    }
                }
                else if (this.inPrefixArray && this.hasOwnerTable && MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(this.state.Owner, secondaryPath, 655, 688))
                {
                    // Inside a skip-name array, a row-path table entry for the secondary path
                    // makes that path the column.
                    column = secondaryPath;
                    if (this.emitRepeatOrder)
                    {
                        repeatOrder = (string)this.state.Owner.Get(secondaryPath);
                    }
                }
                else if (this.inTopLevelArray && this.hasOwnerTable && !StringUtil.aR(this.keyPath) && MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(this.state.Owner, ValueHelper2.ConvertToString<object>(this.attributePathBuffer, 'ă', 288), 567, 520))
                {
                    // Inside a wildcard row, the wildcard path selects the column.
                    column = ValueHelper2.ConvertToString<object>(this.attributePathBuffer, '̱', 786);
                    if (this.emitRepeatOrder)
                    {
                        repeatOrder = (string)this.state.Owner.Get(ValueHelper2.ConvertToString<object>(this.attributePathBuffer, '͇', 868));
                    }
                }
                else if (this.state.IsEnabled && this.inTopLevelArray && !this.capturingRaw && !(MelmeTro.unauth_rst.StringsEqual<string, string>(this.lastEndName, "}", 329, 308) && !MelmeTro.unauth_rst.StringsEqual<string, string>(this.state.Prefix, "[", 982, 939)))
                {
                    // Unmapped values inside a row get generated names; with exactly one row path
                    // the path is the column and the generated name is kept in state.Anchor for
                    // BuildKeyIndex.
                    if (this.state.Source.CountItems() == 1)
                    {
                        if (this.usePrimaryPath && !this.state.IsHidden)
                        {
                            column = path;
                        }
                        else
                        {
                            column = secondaryPath;
                        }
                        // A name is recorded for a new path, or again for an array value in
                        // indexed mode, where the key carries the item index.
                        if (!(MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(this.state.Anchor, column, 731, 740) && (!isArrayItem || this.state.Revision != PushModeIndexed)))
                        {
                            string columnName = this.GetColumnName();
                            if (!MelmeTro.unauth_rst.StringsEqual<string, string>(elementName, "[", 180, 201))
                            {
                                // A named value inside an array item drops the item index from its
                                // generated name: with '_' and parent index 2, 'tags_2' becomes
                                // 'tags'.
                                int parentIndex = this.cacheWriter.ReadIntAt(position - 1);
                                if (parentIndex > 0)
                                {
                                    this.indexBuffer.SetLength(0);
                                    this.indexBuffer.Append(this.escapeChar).Append(parentIndex);
                                    columnName = ByteConverter.Substring(columnName, 0, ValueHelper.MeasureStringLength<string>(columnName, 594, 583) - this.indexBuffer.Length);
                                }
                            }
                            if (!this.IsTreatAsArray())
                            {
                                columnName = StringUtil.aF(columnName);
                            }
                            if (isArrayItem && this.state.Revision == PushModeIndexed)
                            {
                                this.state.Anchor.Put(MessageFormatter2.r<object, object, object>(column, this.escapeChar, this.cacheWriter.ReadIntAt(position), 'r', '{'), MessageFormatter2.r<object, object, object>(columnName, this.escapeChar, this.cacheWriter.ReadIntAt(position), 'Ʃ', 'Ơ'));
                            }
                            else
                            {
                                this.state.Anchor.Put(column, columnName);
                            }
                        }
                        if (this.emitRepeatOrder)
                        {
                            repeatOrder = this.GetColumnName();
                            if (!this.IsTreatAsArray())
                            {
                                repeatOrder = StringUtil.aF(repeatOrder);
                            }
                        }
                    }
                    else
                    {
                        // With several row paths the generated name itself is the column, with the
                        // same index trimming.
                        column = this.GetColumnName();
                        if (!MelmeTro.unauth_rst.StringsEqual<string, string>(elementName, "[", 506, 391))
                        {
                            int parentIndex = this.cacheWriter.ReadIntAt(position - 1);
                            if (parentIndex > 0)
                            {
                                this.indexBuffer.SetLength(0);
                                this.indexBuffer.Append(this.escapeChar).Append(parentIndex);
                                column = ByteConverter.Substring(column, 0, ValueHelper.MeasureStringLength<string>(column, 323, 342) - this.indexBuffer.Length);
                            }
                        }
                        if (!this.IsTreatAsArray())
                        {
                            column = StringUtil.aF(column);
                        }
                        if (this.emitRepeatOrder)
                        {
                            repeatOrder = column;
                        }
                    }
                }
                // During a raw capture the value goes into the capture instead of the row.
                if (this.capturingRaw)
                {
                    this.EndCapture(name, isArrayItem);
                }
                else if (!StringUtil.aR(column))
                {
                    if (this.state.Revision == PushModeDelimited)
                    {
                        if (!StringUtil.aR(name))
                        {
                            // In delimited mode only named ends are stored; a null end right after
                            // ']' of the same element is skipped because the joined array value
                            // was stored at that ']'.
                            if (!(this.lastValueNull && this.lastEndDepth == position && MelmeTro.unauth_rst.StringsEqual<string, string>(this.state.Prefix, name, 150, 235) && MelmeTro.unauth_rst.StringsEqual<string, string>(this.lastEndName, "]", 746, 663)))
                            {
                                this.AddValue(column, this.lastValueNull ? null : ValueHelper2.ConvertToString<object>(this.valueBuffer, 'Ǚ', 506));
                                if (this.emitRepeatOrder)
                                {
                                    this.AddValue("json:repeatElementOrder", repeatOrder);
                                }
                            }
                        }
                    }
                    else
                    {
                        // In indexed mode each array value gets its own column built through r
                        // from the column, escape character and item index.
                        if (isArrayItem && this.state.Revision == PushModeIndexed)
                        {
                            column = MessageFormatter2.r<object, object, object>(column, this.escapeChar, this.cacheWriter.ReadIntAt(position), 'ŕ', 'Ŝ');
                            if (this.emitRepeatOrder)
                            {
                                repeatOrder = MessageFormatter2.r<object, object, object>(repeatOrder, this.escapeChar, this.cacheWriter.ReadIntAt(position), 'ė', 'Ğ');
                            }
                        }
                        // A named end that directly follows the close of its own nested container
                        // at the same slot is not stored.
                        if (!(!isArrayItem && this.lastEndDepth == position && this.state.Prefix.Equals(name) && !elementName.Equals(this.lastEndName)))
                        {
                            string value = this.lastValueNull ? null : this.valueBuffer.ToString();
                            // A null for the skip-name element itself is not stored.
                            if (!(this.inPrefixArray && value == null && secondaryPath.Equals(this.arrayPath) && secondaryPath.EndsWith(name)))
                            {
                                this.AddValue(column, this.lastValueNull ? null : this.valueBuffer.ToString());
                                if (this.emitRepeatOrder)
                                {
                                    this.AddValue("json:repeatElementOrder", repeatOrder);
                                }
                            }
                        }
                    }
                }
                // A named end can close the current row or skip-name array.
                if (elementName.Equals(name))
                {
                    this.CloseRow(name);
                }
            }
            catch (Exception e)
            {
                this.pendingException = e;
            }
            // Unnamed array values in delimited or indexed mode keep valueBuffer, so ["a","b"]
            // gathers 'a,b' until ']' stores it; every other end clears the buffer.
            if (!(name.Equals("") && !this.capturingRaw && this.state.Revision != PushModeEachEntry))
            {
                this.valueBuffer.SetLength(0);
                this.lastValueNull = true;
            }
            // A named end pops its level and becomes the previous end at this slot; an array value
            // leaves the path alone and records its parent slot instead.
            if (!isArrayItem)
            {
                this.PopPath();
                this.state.Prefix = elementName;
                this.lastEndDepth = position;
            }
            else
            {
                this.state.Prefix = position > 0 ? this.cacheWriter.ReadStringAt(position - 1) : "";
                this.lastEndDepth = position - 1;
            }
            this.lastEndName = name;
        }

        /// <summary>
        /// Inside a row the path itself is returned as the column. Outside, the value is added to
        /// the sub-map list of the table's mapped name and null is returned, so nothing is stored
        /// now and ApplyDelimitedValues later copies the list into every row.
        /// </summary>
        private string ResolveColumn(ObjectHashtable table, string path, bool isArrayItem)
        {
            if (this.inTopLevelArray)
            {
                return path;
            }
            string name = (string)table.Get(path);
            if (!MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(this.state.Values, name, 279, 296))
            {
                this.state.Values.Put(name, new TypedStack<string>());
            }
            else if (isArrayItem && this.state.Revision == PushModeDelimited)
            {
                TableInfoCollection.ClearList<ArrayList>(this.state.Values.Get2(name), 557, 522);
            }
            EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.state.Values.Get2(name), ValueHelper2.ConvertToString<object>(this.valueBuffer, 'ʹ', 666), 208, 'Æ');
            return null;
        }

        /// <summary>
        /// True when the slot before position holds '['; slot 0 has no parent.
        /// </summary>
        private bool IsInsideArray(int position)
        {
            if (position < 1)
            {
                return false;
            }
            return MelmeTro.unauth_rst.StringsEqual<string, string>(this.cacheWriter.ReadStringAt(position - 1), "[", 891, 774);
        }

        /// <summary>
        /// True when the slot two before position holds '['.
        /// </summary>
        private bool IsInsideNestedArray(int position)
        {
            if (position < 2)
            {
                return false;
            }
            return MelmeTro.unauth_rst.StringsEqual<string, string>(this.cacheWriter.ReadStringAt(position - 2), "[", 14, 115);
        }

        /// <summary>
        /// Inside a skip-name array values go to pendingArray; otherwise they go to the row being
        /// filled.
        /// </summary>
        private void AddValue(string name, string value)
        {
            if (this.inPrefixArray)
            {
                this.SetRowValue(this.pendingArray, name, value);
            }
            else
            {
                this.SetRowValue(this.pendingValues, name, value);
            }
        }

        /// <summary>
        /// Stores one value in a row slot chosen by the column name, creating the slot index on
        /// first use and resizing the row to reach it. A second value for a filled slot makes a
        /// list, unless append values is set, in which case the first value is kept.
        /// </summary>
        private void SetRowValue(ObjectStack2 row, string name, string value)
        {
            object existingIndex = this.pathIndexes.Get(name);
            int index;
            if (existingIndex == null)
            {
                index = this.pathIndexes.GetCount();
                this.pathIndexes.Put(name, index);
            }
            else
            {
                index = (int)existingIndex;
            }
            if (index >= row.GetCount())
            {
                row.Resize(index + 1);
            }
            object current = row.ReadAt(index);
            // With array-index tracking, a value that is not directly under the row or skip-name
            // path and whose grandparent is an object inside an array is stored in a list padded
            // to that object's index, so the first value from item 2 lands at list index 2.
            if (this.state.IsReadOnly)
            {
                bool checkArray = true;
                string column = name;
                if (this.state.IsEnabled && ColumnVisitor.ReadCharAt<string>(name, 0, 'ë', '\u0084') == '/')
                {
                    column = this.GetColumnName();
                }
                if (this.inPrefixArray)
                {
                    if (MelmeTro.unauth_rst.StringsEqual<string, string>(ValueHelper2.ConvertToString<object>(this.secondaryPathBuffer, 'Ĉ', 299), MessageFormatter.y<string, string, string>(this.arrayPath, "/", ByteConverter.SubstringFrom(column, ResponseState.FindCharIndex<string>(column, this.escapeChar, 'Ƹ', 'Ƅ') + 1), 'Ź', 341), 596, 553))
                    {
                        checkArray = false;
                    }
                }
                else
                {
                    if (MelmeTro.unauth_rst.StringsEqual<string, string>(ValueHelper2.ConvertToString<object>(this.secondaryPathBuffer, 'ά', 911), MessageFormatter.y<string, string, string>(this.currentPath, "/", column, '\u0383', 943), 511, 386))
                    {
                        checkArray = false;
                    }
                }
                if (checkArray)
                {
                    int parent = this.cacheWriter.GetPosition() - 2;
                    if (!(parent < 0 || !MelmeTro.unauth_rst.StringsEqual<string, string>(this.cacheWriter.ReadStringAt(parent), "{", 413, 480) || !this.IsInsideArray(parent)))
                    {
                        int size = this.cacheWriter.ReadIntAt(parent - 1);
                        if (current == null)
                        {
                            if (size > 0)
                            {
                                ObjectStack2 values = new ObjectStack2();
                                values.Resize(size);
                                row.PlaceItem(values, index);
                                current = values;
                            }
                        }
                        else if (current is ObjectStack2)
                        {
                            ObjectStack2 values = (ObjectStack2)current;
                            if (size > values.GetCount())
                            {
                                values.Resize(size);
                            }
                        }
                        else
                        {
                            ObjectStack2 values = new ObjectStack2();
                            EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(values, (string)current, 170, '¼');
                            if (size > values.GetCount())
                            {
                                values.Resize(size);
                            }
                            row.PlaceItem(values, index);
                            current = values;
                        }
                    }
                }
            }
            // A null placed in an empty slot is remembered in rowIndexStack; the next value for
            // that slot becomes the list [null, value] and the slot is forgotten.
            if (current == null)
            {
                int pending = this.hasPendingRowIndex ? Frame.IndexOfItem<object, ArrayList>(this.rowIndexStack, index, 'Ɂ', 547) : -1;
                if (pending >= 0)
                {
                    ObjectStack2 values = new ObjectStack2();
                    EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(values, null, 529, 'ȇ');
                    EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(values, value, 553, 'ȿ');
                    row.PlaceItem(values, index);
                    this.rowIndexStack.PopAt(pending);
                    if (this.rowIndexStack.GetCount() == 0)
                    {
                        this.hasPendingRowIndex = false;
                    }
                }
                else
                {
                    row.PlaceItem(value, index);
                    if (value == null)
                    {
                        EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.rowIndexStack, index, 336, 'ņ');
                        this.hasPendingRowIndex = true;
                    }
                }
            }
            else if (current is ObjectStack2)
            {
                ((ObjectStack2)current).Add(value);
            }
            else
            {
                if (this.state.IsSelected)
                {
                    return;
                }
                ObjectStack2 values = new ObjectStack2();
                values.Add(current);
                values.Add(value);
                row.PlaceItem(values, index);
            }
            // The stored text is consumed.
            this.valueBuffer.SetLength(0);
            this.lastValueNull = true;
        }

        /// <summary>
        /// Ends a row or skip-name array when the secondary path is back at its start and returns
        /// true; any other end inside a row returns false and changes nothing.
        /// </summary>
        private bool CloseRow(string name)
        {
            if (!this.inTopLevelArray)
            {
                return false;
            }
            string path = ValueHelper2.ConvertToString<object>(this.secondaryPathBuffer, 'ŉ', 362);
            if (MelmeTro.unauth_rst.StringsEqual<string, string>(path, this.currentPath, 644, 761))
            {
                // Joined secondary-map values of this row are added before the row is stored.
                if (this.hasParentTable)
                {
                    ArrayListEnumerator names = this.arrayDelimitedValues.GetKeyList();
                    while (names.HasNext())
                    {
                        string key = (string)names.Next();
                        this.AddValue(key, ValueHelper2.ConvertToString<object>(this.arrayDelimitedValues.Get2(key), 'Æ', 229));
                    }
                    ConnectionObserver.ResetTable<Hashtable>(this.arrayDelimitedValues, 455, 411);
                }
                // The row stays open while the path equals the row path but the ending name is not
                // its last segment.
                if (AuthenticatedAesStream.CheckSuffix<string, string>(path, name, 865, 862) && !StringUtil.aR(name))
                {
                    this.inTopLevelArray = false;
                }
                // Skip-name rows each become a full row: a copy of pendingValues with empty slots
                // filled from the skip-name row, and filled slots on both sides merged into a
                // list; [A, null] and [null, B, C] give [A, B, C].
                if (this.pendingRows.GetCount() > 0)
                {
                    if (this.state.IsVisible)
                    {
                        this.AddValue(this.state.Title, this.rowElementName);
                    }
                    for (int rowIndex = 0; rowIndex < this.pendingRows.GetCount(); rowIndex++)
                    {
                        ObjectStack2 row = new ObjectStack2();
                        ObjectStack2 arrayRow = (ObjectStack2)this.pendingRows.ReadAt(rowIndex);
                        row.AppendCollection(this.pendingValues);
                        int count = arrayRow.GetCount();
                        if (count > this.pendingValues.GetCount())
                        {
                            row.Resize(count);
                        }
                        for (int i = 0; i < count; i++)
                        {
                            if (row.ReadAt(i) == null)
                            {
                                row.PlaceItem(arrayRow.ReadAt(i), i);
                            }
                            else if (arrayRow.ReadAt(i) != null)
                            {
                                object existing = row.ReadAt(i);
                                if (existing is ObjectStack2)
                                {
                                    if (arrayRow.ReadAt(i) is ObjectStack2)
                                    {
                                        ((ObjectStack2)existing).AppendCollection((ObjectStack2)arrayRow.ReadAt(i));
                                    }
                                    else
                                    {
                                        EvdeFen.Functions.SIGN.AddToList<ArrayList, object>((ObjectStack2)existing, (string)arrayRow.ReadAt(i), 423, 'Ʊ');
                                    }
                                }
                                else
                                {
                                    ObjectStack2 values = new ObjectStack2();
                                    EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(values, (string)existing, 836, '͒');
                                    if (arrayRow.ReadAt(i) is ObjectStack2)
                                    {
                                        values.AppendCollection((ObjectStack2)arrayRow.ReadAt(i));
                                    }
                                    else
                                    {
                                        EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(values, (string)arrayRow.ReadAt(i), 835, '͕');
                                    }
                                    row.PlaceItem(values, i);
                                }
                            }
                        }
                        EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.rows, row, 760, 'ˮ');
                    }
                    this.pendingRows = new ObjectStack2();
                }
                else if (this.state.IsLocked || !this.hasSkipNames)
                {
                    if (!(!this.inTopLevelArray && this.pendingValues.GetCount() <= 0 && !MelmeTro.unauth_rst.StringsEqual<string, string>(name, "]", 911, 1010) || !StringUtil.aR(this.keyPath) && MelmeTro.unauth_rst.StringsEqual<string, string>(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(this.currentPath, "/*", 857, '͠'), this.keyPath, 975, 946)))
                    {
                        if (this.state.IsVisible)
                        {
                            this.AddValue(this.state.Title, this.rowElementName);
                        }
                        EvdeFen.Functions.SIGN.AddToList<ArrayList, object>(this.rows, this.pendingValues, 602, 'Ɍ');
                    }
                }
                // A fresh list replaces pendingValues rather than clearing it, because the stored
                // row may be that same list.
                this.pendingValues = new ObjectStack2();
                TableInfoCollection.ClearList<ArrayList>(this.rowIndexStack, 762, 733);
                this.hasPendingRowIndex = false;
                return true;
            }
            // The end of the skip-name element leaves prefix-array mode and keeps its collected
            // values as one pending row.
            if (MelmeTro.unauth_rst.StringsEqual<string, string>(path, this.arrayPath, 549, 600))
            {
                if (this.hasParentTable)
                {
                    ArrayListEnumerator names = this.prefixDelimitedValues.GetKeyList();
                    while (names.HasNext())
                    {
                        string key = (string)names.Next();
                        this.AddValue(key, ValueHelper2.ConvertToString<object>(this.prefixDelimitedValues.Get2(key), '͟', 892));
                    }
                    ConnectionObserver.ResetTable<Hashtable>(this.prefixDelimitedValues, 73, 21);
                }
                if (AuthenticatedAesStream.CheckSuffix<string, string>(path, name, 79, 112))
                {
                    this.inPrefixArray = false;
                    this.arrayPath = "";
                }
                if (this.inPrefixArray || this.pendingArray.GetCount() > 0)
                {
                    this.pendingRows.Add(this.pendingArray);
                    this.pendingArray = new ObjectStack2();
                    this.rowIndexStack.Clear();
                    this.hasPendingRowIndex = false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Adds the current value to the raw capture under a path relative to captureStartIndex,
        /// then, when the captured element itself ends inside a row, stores the rebuilt text as one
        /// column and stops capturing.
        /// </summary>
        private void EndCapture(string name, bool isArrayItem)
        {
            int position = this.cacheWriter.GetPosition() - 1;
            // No value is added for container ends, where name is null, or for the end that
            // repeats an element just closed after an array.
            if (!(name == null || this.lastEndDepth == position && MelmeTro.unauth_rst.StringsEqual<string, string>(this.state.Prefix, name, 652, 753) && this.lastEndIndex >= 0))
            {
                this.rowBuffer.SetLength(0);
                // '{' slots add nothing, '[' adds '/Row' except as the last slot when its parent
                // is not an array, names add '/name' or '/~empty~', and an index above 0 adds
                // '[n]'; slots 'lines', '[' with index 2, 'sku' give '/lines/Row[2]/sku'.
                for (int i = this.captureStartIndex; i <= position; i++)
                {
                    if (MelmeTro.unauth_rst.StringsEqual<string, string>(this.cacheWriter.ReadStringAt(i), "{", 771, 894))
                    {
                        continue;
                    }
                    if (MelmeTro.unauth_rst.StringsEqual<string, string>(this.cacheWriter.ReadStringAt(i), "[", 735, 674))
                    {
                        if (!(i == position && !MelmeTro.unauth_rst.StringsEqual<string, string>(this.cacheWriter.ReadStringAt(i - 1), "[", 29, 96)))
                        {
                            this.rowBuffer.Append("/Row");
                        }
                    }
                    else
                    {
                        this.rowBuffer.Append("/");
                        if (StringUtil.aR(this.cacheWriter.ReadStringAt(i)))
                        {
                            this.rowBuffer.Append("~empty~");
                        }
                        else
                        {
                            this.rowBuffer.Append(this.cacheWriter.ReadStringAt(i));
                        }
                    }
                    if (this.cacheWriter.ReadIntAt(i) > 0)
                    {
                        this.rowBuffer.Append("[").Append(this.cacheWriter.ReadIntAt(i)).Append("]");
                    }
                }
                if (this.state.Depth == FormatXml)
                {
                    this.state.Binder.AddPathValue(ValueHelper2.ConvertToString<object>(this.rowBuffer, 'Ƚ', 542), ValueHelper2.ConvertToString<object>(this.valueBuffer, 'ŉ', 362));
                }
                else if (this.state.Depth == FormatJson)
                {
                    // JSON output marks array values with [0] when no index ends the path, and a
                    // value following its own array gets [0] appended; a null is only written when
                    // the FindCharIndex check on '/' succeeds.
                    if (isArrayItem)
                    {
                        if (!AuthenticatedAesStream.CheckSuffix<string, string>(ValueHelper2.ConvertToString<object>(this.rowBuffer, 'Ƀ', 608), "]", 707, 764))
                        {
                            this.rowBuffer.Append("[0]");
                        }
                        this.state.Formatter.AddXPathValue(ValueHelper2.ConvertToString<object>(this.rowBuffer, 'Ô', 247), ValueHelper2.ConvertToString<object>(this.valueBuffer, '\u0382', 929));
                    }
                    else if (MelmeTro.unauth_rst.StringsEqual<string, string>(this.lastEndName, "]", 93, 32) && MelmeTro.unauth_rst.StringsEqual<string, string>(this.state.Prefix, name, 152, 229))
                    {
                        if (!(this.lastValueNull && !(OperationDispatcher.FindCharIndex<string>(ValueHelper2.ConvertToString<object>(this.rowBuffer, 'ɶ', 597), '/', 1, 'Ù', 246) > 0)))
                        {
                            this.state.Formatter.AddXPathValue(MelmeTro.Formatters.smalldatetimefromparts.ConcatPair<string, string>(ValueHelper2.ConvertToString<object>(this.rowBuffer, 'ϳ', 976), "[0]", 12, '5'), this.lastValueNull ? null : ValueHelper2.ConvertToString<object>(this.valueBuffer, 'Η', 948));
                        }
                    }
                    else if (MelmeTro.unauth_rst.StringsEqual<string, string>(this.lastEndName, "}", 676, 729) && MelmeTro.unauth_rst.StringsEqual<string, string>(this.state.Prefix, name, 292, 345))
                    {
                        if (!(this.lastValueNull && !(OperationDispatcher.FindCharIndex<string>(ValueHelper2.ConvertToString<object>(this.rowBuffer, 'Ü', 255), '/', 1, 'ů', 320) > 0)))
                        {
                            this.state.Formatter.AddXPathValue(ValueHelper2.ConvertToString<object>(this.rowBuffer, 'Ƿ', 468), this.lastValueNull ? null : ValueHelper2.ConvertToString<object>(this.valueBuffer, 'é', 202));
                        }
                    }
                    else
                    {
                        this.state.Formatter.AddXPathValue(ValueHelper2.ConvertToString<object>(this.rowBuffer, 'Ţ', 321), ValueHelper2.ConvertToString<object>(this.valueBuffer, 'ȑ', 562));
                    }
                }
            }
            string secondaryPath = ValueHelper2.ConvertToString<object>(this.secondaryPathBuffer, 'ȋ', 552);
            string attributePath = ValueHelper2.ConvertToString<object>(this.attributePathBuffer, 'ȃ', 544);
            // Only the end of the captured element itself, found in the secondary table by
            // secondary or wildcard path, turns the builder's text into a column; a text equal to
            // null is stored as null.
            if (this.inTopLevelArray && !isArrayItem)
            {
                if (this.state.Depth == FormatXml)
                {
                    if (MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(this.secondaryTable, secondaryPath, 698, 645))
                    {
                        string text = ValueHelper2.ConvertToString<object>(this.state.Binder, 'Ė', 309);
                        this.state.Binder.ResetDocument();
                        this.AddValue(secondaryPath, MelmeTro.unauth_rst.StringsEqual<string, string>(text, "null", 166, 219) ? null : text);
                        this.capturingRaw = false;
                    }
                    else if (MelmeTro.includes.uiInputBox_rst.HasKey<Hashtable, object>(this.secondaryTable, attributePath, 997, 986))
                    {
                        string text = ValueHelper2.ConvertToString<object>(this.state.Binder, 'Ȃ', 545);
                        this.state.Binder.ResetDocument();
                        this.AddValue(attributePath, MelmeTro.unauth_rst.StringsEqual<string, string>(text, "null", 149, 232) ? null : text);
                        this.capturingRaw = false;
                    }
                }
                else if (this.state.Depth == FormatJson)
                {
                    if (this.secondaryTable.ContainsKey(secondaryPath))
                    {
                        string text = this.state.Formatter.ToString();
                        this.state.Formatter.Flush();
                        this.AddValue(secondaryPath, text.Equals("null") ? null : text);
                        this.capturingRaw = false;
                    }
                    else if (this.secondaryTable.ContainsKey(attributePath))
                    {
                        string text = this.state.Formatter.ToString();
                        this.state.Formatter.Flush();
                        this.AddValue(attributePath, text.Equals("null") ? null : text);
                        this.capturingRaw = false;
                    }
                }
            }
        }

        /// <summary>
        /// Undoes the latest push on each maintained buffer, then refreshes currentMapPath when a
        /// secondary map is set.
        /// </summary>
        private void PopPath()
        {
            this.secondaryPathBuffer.SetLength(this.secondaryPathStarts[this.pathDepth]);
            if (this.usePrimaryPath)
            {
                this.primaryPathBuffer.SetLength(this.primaryPathStarts[this.pathDepth]);
            }
            if (this.hasWildcardPaths)
            {
                this.attributePathBuffer.SetLength(this.attributePathStarts[this.pathDepth]);
            }
            this.pathDepth--;
            if (this.hasParentTable)
            {
                this.currentMapPath = this.usePrimaryPath ? this.primaryPathBuffer.ToString() : ValueHelper2.ConvertToString<object>(this.secondaryPathBuffer, 'ǒ', 497);
            }
        }

        /// <summary>
        /// Doubles all three start arrays and copies entries up to pathDepth; 64 slots become 128
        /// when pathDepth reaches 63.
        /// </summary>
        private void GrowPathStacks()
        {
            int size = this.primaryPathStarts.Length * 2;
            int[] primaryStarts = new int[size];
            int[] secondaryStarts = new int[size];
            int[] attributeStarts = new int[size];
            for (int i = 0; i <= this.pathDepth; i++)
            {
                primaryStarts[i] = this.primaryPathStarts[i];
                secondaryStarts[i] = this.secondaryPathStarts[i];
                attributeStarts[i] = this.attributePathStarts[i];
            }
            this.primaryPathStarts = primaryStarts;
            this.secondaryPathStarts = secondaryStarts;
            this.attributePathStarts = attributeStarts;
        }

        /// <summary>
        /// Rewrites a '$' path with quoted brackets turned into plain levels.
        /// </summary>
        public static string ConvertPathKey(string path)
        {
            return ConvertPathSegments(path, false);
        }

        /// <summary>
        /// Rewrites a '$' path from dots and brackets into slashes; other paths come back
        /// unchanged. '$.store['book name'].title' gives '/store/book name/title', or '/store[book
        /// name]/title' with keepBrackets.
        /// </summary>
        public static string ConvertPathSegments(string path, bool keepBrackets)
        {
            if (ResponseState.FindCharIndex<string>(path, '$', '΅', 'ι') != 0)
            {
                return path;
            }
            path = ByteConverter.SubstringFrom(path, 1);
            TextBuilder result = new TextBuilder("/");
            bool inQuotes = false;
            char previous = '/';
            // Quotes are not copied; they toggle inQuotes, inside which '.' stays a dot instead of
            // starting a level.
            for (int i = 0; i < path.Length; i++)
            {
                if (ColumnVisitor.ReadCharAt<string>(path, i, '͉', '̦') == '.')
                {
                    if (inQuotes)
                    {
                        result.Append(".");
                    }
                    else if (result[result.Length - 1] != '/')
                    {
                        result.Append("/");
                    }
                }
                else if (ColumnVisitor.ReadCharAt<string>(path, i, 'ȟ', 'ɰ') == '[')
                {
                    // A quoted bracket becomes a level separator, or with keepBrackets an opening
                    // bracket that follows a closing one gets a '/' before it.
                    if (ColumnVisitor.ReadCharAt<string>(path, i + 1, 'ģ', 'Ō') != '\'')
                    {
                        result.Append("[");
                    }
                    else if (keepBrackets)
                    {
                        if (i > 1 && ColumnVisitor.ReadCharAt<string>(path, i - 1, '\t', 'f') == ']')
                        {
                            result.Append("/");
                        }
                        result.Append("[");
                    }
                    else if (result[result.Length - 1] != '/')
                    {
                        result.Append("/");
                    }
                }
                else if (ColumnVisitor.ReadCharAt<string>(path, i, '̔', 'ͻ') == '\'')
                {
                    inQuotes = !inQuotes;
                }
                else if (ColumnVisitor.ReadCharAt<string>(path, i, '͕', '̺') == ']')
                {
                    // The ']' after a quote is dropped unless brackets are kept.
                    if (!(previous == '\'' && !keepBrackets))
                    {
                        result.Append(']');
                    }
                }
                else
                {
                    result.Append(ColumnVisitor.ReadCharAt<string>(path, i, 'ñ', '\u009E'));
                }
                previous = path[i];
            }
            return result.ToString();
        }

        /// <summary>
        /// These sink events are ignored and do not affect rows or pendingException.
        /// </summary>
        public void FireError(int code, string message)
        {
        }

        public void FireIgnorableWhitespace(string text)
        {
        }

        public void FireJSON(string text)
        {
        }

        /// <summary>
        /// Values recorded by ResolveColumn for mapped paths outside rows, keyed by mapped name.
        /// </summary>
        public TypedHashtable<string, TypedStack<string>> GetSubMaps()
        {
            return this.state.Values;
        }

        /// <summary>
        /// SetFormatMode compares with literal 'json' and 'xml', and SetPushMode with the push
        /// keywords; the integers are the values stored in state.Depth and state.Revision.
        /// </summary>
        public static string XmlKeyword = "xml";
        public static string JsonKeyword = "json";
        private static int FormatXml = 0;
        private static int FormatJson = 1;
        public static string PushEachEntryKeyword = "pusheachentry";
        public static string PushDelimitedKeyword = "pushasdelimited";
        public static string PushIndexedKeyword = "pushwithindex";
        private static int PushModeEachEntry = 0;
        private static int PushModeDelimited = 1;
        private static int PushModeIndexed = 2;
        /// <summary>
        /// Capacities tried by BuildValueTable, in rising order; the first one above twice the
        /// entry count is used.
        /// </summary>
        internal static int[] PrimeCapacities = new int[] { 11, 23, 31, 43, 61, 83, 101, 127, 149, 163, 181, 211, 233, 251, 271, 293, 313, 347, 373, 401 };
    }
}
