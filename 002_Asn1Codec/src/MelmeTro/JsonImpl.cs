/*
 * Flattens a JSON document into rows of named values. Begin normalizes the configured row, column,
 * generic, raw and joined paths and hands this handler to a JsonParser. Input then feeds text, and
 * the StartElement, Characters and EndElement callbacks keep three path buffers (indexed, generic
 * and wildcard) over one shared depth stack, decide when a row or child row opens or closes, and
 * store each finished value in the current row through SetValue. End or GetRows closes the last
 * row, copies values captured outside any row into every row, and resolves final column names. It
 * then turns rows into Items pushed through the context or a row handler, optionally in batches,
 * and rethrows any exception a callback stored in _error.
 */
using System;
using System.Collections;
using System.Runtime;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Xml.Schema;
using System.Xml.Serialization;

using System.Collections.Generic;

namespace MelmeTro
{
    /// <summary>
    /// Reusable Json utility.
    /// </summary>
    internal partial class JsonImpl : IJsonHandler
    {
        /// <summary>
        /// One of the PUSH_* codes chosen by SetPushMode: each array entry is stored as it ends,
        /// the whole array is stored once at "]" as one delimited string, or the entry index is
        /// appended to the column name.
        /// </summary>
        private int _pushMode;
        /// <summary>
        /// Normalized path to column name, built in Begin. EndElement looks values up here by
        /// indexed path, by generic path, by either path plus "[n]" for array values, or by
        /// wildcard path.
        /// </summary>
        private Hashtable _columnPaths;
        /// <summary>
        /// Normalized path to column name, matched only against the generic path, where every array
        /// position reads "[i]".
        /// </summary>
        private Hashtable _genericPaths;
        /// <summary>
        /// Generic or indexed paths whose start opens a row. Begin appends to this list and adds
        /// "/json" when it is given no paths.
        /// </summary>
        private ArrayList _rowPaths;
        private ArrayList _childRowPaths;
        private ArrayList _wildcardRowPaths;
        /// <summary>
        /// Paths whose values are joined with _separator into one string per scope instead of being
        /// stored one by one.
        /// </summary>
        private Hashtable _joinedPaths;
        /// <summary>
        /// Paths whose whole subtree is written out again as JSON or XML text into one column.
        /// Entries are also added during parsing when _maxDepth is set.
        /// </summary>
        private Hashtable _rawPaths;
        /// <summary>
        /// When true, rows are handed over as positional value lists plus a name-to-position map,
        /// names are not encoded, and they are lowercased when _lowerCaseNames is set.
        /// </summary>
        private bool _indexedRows;
        protected internal bool _trackIndexes;
        private string _namePrefix;
        private bool _stripLeadingIndexes;
        private bool _arrayObjectMarkers;
        private bool _groupRepeatedValues;
        private bool _trackArrays;
        private bool _trackRepeatOrder;
        private bool _addRepeatElementName;
        private string _repeatElementName;
        private bool _lowerCaseNames;
        /// <summary>
        /// Internal column key (a path or a name) mapped to its position in every row list,
        /// assigned in first-seen order, so positions agree across all rows.
        /// </summary>
        protected internal Hashtable _columnIndexes;
        /// <summary>
        /// Finished rows. Each slot holds a string, a null, or an ArrayList of repeated values.
        /// </summary>
        protected internal ArrayList _rows;
        /// <summary>
        /// Rows finished inside the current parent row. EndRow merges them with the parent when the
        /// parent closes.
        /// </summary>
        protected internal ArrayList _childRows;
        protected internal ArrayList _currentRow;
        protected internal ArrayList _childRow;
        /// <summary>
        /// Text gathered by Characters for the value now ending. SetValue and EndElement empty it.
        /// </summary>
        protected internal StringBuilder _value;
        protected internal bool _valueIsNull;
        /// <summary>
        /// Current path with concrete array positions such as "[2]". _genericPath writes them as
        /// "[i]", and _wildcardPath carries a wildcard row pattern as its prefix.
        /// </summary>
        protected internal StringBuilder _indexedPath;
        protected internal StringBuilder _genericPath;
        protected internal StringBuilder _wildcardPath;
        /// <summary>
        /// For each stack level up to _depth, these hold the length each path buffer had before
        /// that level's segment was appended. Backtrack truncates the buffers back to these
        /// lengths.
        /// </summary>
        protected internal int[] _indexedDepths;
        protected internal int[] _genericDepths;
        protected internal int[] _wildcardDepths;
        /// <summary>
        /// Generic path of the open row, and of the open child row and the matched wildcard pattern
        /// in the next two fields.
        /// </summary>
        protected internal string _rowPath;
        protected internal string _childRowPath;
        protected internal string _wildcardRowPath;
        protected internal bool _inRow;
        protected internal bool _inChildRow;
        /// <summary>
        /// Joined values for the three scopes: outside rows (copied into every row), the open row,
        /// and the open child row.
        /// </summary>
        internal Dictionary<string, StringBuilder> _globalJoinedValues;
        internal Dictionary<string, StringBuilder> _rowJoinedValues;
        internal Dictionary<string, StringBuilder> _childJoinedValues;
        /// <summary>
        /// Parser level where raw capture started. WriteRaw builds its relative paths from this
        /// level.
        /// </summary>
        private int _rawStartDepth;
        /// <summary>
        /// Together with _lastToken and _lastEnd, this describes the previous end event. It lets a
        /// second close of the same name at the same level be told apart from a new value.
        /// </summary>
        private int _lastEndDepth;
        /// <summary>
        /// Auto column key mapped to display name. It exists only when autoColumns is true, and
        /// BuildColumnIndexes reads it.
        /// </summary>
        private Hashtable _autoColumnMap;
        private string _rowElementName;
        /// <summary>
        /// Parser level of the array being cut short by _arrayLimit, or -1 when no array is being
        /// cut.
        /// </summary>
        private int _truncatedDepth;
        private bool _hasColumnPaths;
        private bool _globalsApplied;
        /// <summary>
        /// Final output name mapped to row position. It builds up across calls to
        /// BuildColumnIndexes.
        /// </summary>
        private Hashtable _columnNameIndexes;
        protected internal ItemContext _context;
        internal JsonParser _parser;
        protected internal IItemHandler _rowHandler;
        /// <summary>
        /// First exception raised inside a callback. Once it is set, later callbacks return at
        /// once.
        /// </summary>
        protected internal System.Exception _error;
        private StringBuilder _pathBuffer;
        internal StringBuilder _suffix;
        /// <summary>
        /// Row positions currently holding an explicit null. The next value stored at such a
        /// position becomes a list [null, value], so the null is not taken for an empty slot.
        /// </summary>
        internal List<int> _nullColumns;
        internal bool _hasNullColumns;
        internal StringBuilder _rawPath;

        private string _charset;
        /// <summary>
        /// Values matched by column or generic paths while outside any row, keyed by column name.
        /// ApplyGlobalValues adds them to every row.
        /// </summary>
        private Dictionary<string, List<string>> _globalValues;
        private string _separator;
        private int _rawFormat;
        private bool _rawJsonFlag;
        private bool _autoColumns;
        private char _nameSeparator;
        /// <summary>
        /// -1 turns this off. Otherwise a container more than this many levels below the row
        /// element is captured as raw text.
        /// </summary>
        private int _maxDepth;
        /// <summary>
        /// -1 turns this off. Otherwise array entries at or past this index inside a row are
        /// dropped.
        /// </summary>
        private int _arrayLimit;
        private int _batchSize;
        private bool _keepArrayBrackets;
        private bool _includeParentRows;
        private bool _keepFirstValue;
        private bool _preserveStrings;
        /// <summary>
        /// Top of the depth stack shared by the three path buffers. -1 means empty.
        /// </summary>
        private int _depth;
        private Hashtable _joinedIndexes;
        private string _joinedPath;
        private bool _capturingRaw;
        private string _lastToken;
        private string _lastEnd;
        private int _lastArrayIndex;
        /// <summary>
        /// Array items whose index is below this get no "[n]" in the indexed path. NormalizePath
        /// also drops "[0]" from configured paths unless this is 0.
        /// </summary>
        private int _indexBase;
        /// <summary>
        /// Array column names seen while _trackArrays is on, mapped to whether they were inside a
        /// row.
        /// </summary>
        private Dictionary<string, bool> _arrayPaths;
        /// <summary>
        /// Container nesting below the row element, -1 outside a row. StartElement compares it with
        /// _maxDepth.
        /// </summary>
        private int _rowDepth;
        private bool _hasChildRowPaths;
        private bool _hasWildcardRowPaths;
        private bool _hasGenericPaths;
        private bool _hasRawPaths;
        private bool _hasJoinedPaths;
        /// <summary>
        /// Scratch buffers for NormalizePath. They are emptied before it returns, so calls must not
        /// overlap.
        /// </summary>
        private StringBuilder _bracketBuffer;
        private XmlBuilder _xmlWriter;
        private JsonBuilder _jsonWriter;

        public static string FormatXml = "xml";
        public static string FormatJson = "json";
        private static int RAW_XML = 0;
        private static int RAW_JSON = 1;
        public static string PushEachEntry = "pusheachentry";
        public static string PushAsDelimited = "pushasdelimited";
        public static string PushWithIndex = "pushwithindex";
        private static int PUSH_EACH_ENTRY = 0;
        private static int PUSH_AS_DELIMITED = 1;
        private static int PUSH_WITH_INDEX = 2;
        /// <summary>
        /// Hashtable capacities for NormalizePaths: it takes the first entry larger than twice the
        /// path count.
        /// </summary>
        internal static int[] Primes = new int[] { 11, 23, 31, 43, 61, 83, 101, 127, 149, 163, 181, 211, 233, 251, 271, 293, 313, 347, 373, 401 };

        /// <summary>
        /// Sets every default before checking context, so a null context throws JsonException only
        /// after the fields are filled.
        /// </summary>
        public JsonImpl(ItemContext context)
        {
            _charset = "utf-8";
            _pushMode = PUSH_EACH_ENTRY;
            _globalValues = new Dictionary<string, List<string>>();
            _rowPaths = new ArrayList();
            _childRowPaths = new ArrayList();
            _wildcardRowPaths = new ArrayList();
            _separator = ",";
            _rawFormat = RAW_JSON;
            _rawJsonFlag = true;
            _indexedRows = false;
            _autoColumns = true;
            _trackIndexes = true;
            _nameSeparator = '_';
            _namePrefix = null;
            _stripLeadingIndexes = false;
            _arrayObjectMarkers = false;
            _groupRepeatedValues = false;
            _trackArrays = false;
            _trackRepeatOrder = true;
            _addRepeatElementName = false;
            _repeatElementName = "json:repeatElementName";
            _maxDepth = -1;
            _arrayLimit = -1;
            _lowerCaseNames = true;
            _batchSize = -1;
            _keepArrayBrackets = false;
            _includeParentRows = true;
            _keepFirstValue = false;
            _preserveStrings = false;
            _columnIndexes = new Hashtable();
            _rows = new ArrayList();
            _childRows = new ArrayList();
            _currentRow = new ArrayList();
            _childRow = new ArrayList();
            _value = new StringBuilder();
            _valueIsNull = true;
            _indexedPath = new StringBuilder(1024);
            _genericPath = new StringBuilder(1024);
            _wildcardPath = new StringBuilder(1024);
            _indexedDepths = new int[64];
            _genericDepths = new int[64];
            _wildcardDepths = new int[64];
            _depth = -1;
            _joinedIndexes = new Hashtable();
            _joinedPath = "";
            _inRow = false;
            _inChildRow = false;
            _globalJoinedValues = new Dictionary<string, StringBuilder>();
            _rowJoinedValues = new Dictionary<string, StringBuilder>();
            _childJoinedValues = new Dictionary<string, StringBuilder>();
            _capturingRaw = false;
            _rawStartDepth = 0;
            _lastToken = "~";
            _lastEnd = "~";
            _lastEndDepth = -1;
            _lastArrayIndex = -1;
            _indexBase = 1;
            _arrayPaths = new Dictionary<string, bool>();
            _autoColumnMap = null;
            _rowDepth = -1;
            _rowElementName = "";
            _truncatedDepth = -1;
            _hasChildRowPaths = false;
            _hasWildcardRowPaths = false;
            _hasColumnPaths = false;
            _hasGenericPaths = false;
            _hasRawPaths = false;
            _hasJoinedPaths = false;
            _globalsApplied = false;
            _columnNameIndexes = new Hashtable();
            _pathBuffer = new StringBuilder(1024);
            _bracketBuffer = new StringBuilder(1024);
            _itemBatch = null;
            _suffix = new StringBuilder();
            _nullColumns = new List<int>();
            _hasNullColumns = false;
            _rawPath = new StringBuilder();
            if (context == null)
            {
                throw new JsonException("JsonBase", "The context must be specified for JsonBase to create items.");
            }
            _context = context;
        }

        /// <summary>
        /// Parses a whole document with "/json" as the row path, no explicit columns, and automatic
        /// column naming.
        /// </summary>
        public void Parse(string json)
        {
            Parse(json, (Hashtable)null, "/json", true);
        }

        public void Parse(string json, string rowPath)
        {
            Parse(json, (Hashtable)null, rowPath, true);
        }

        /// <summary>
        /// Wraps the single row path in a list and runs the Begin, Input, End sequence.
        /// </summary>
        public void Parse(string json, Hashtable columns, string rowPath, bool autoColumns)
        {
            List<string> rowPaths = new List<string>();
            rowPaths.Add(rowPath);
            Parse(json, columns, rowPaths, autoColumns);
        }

        public void Parse(string json, Hashtable columns, List<string> rowPaths, bool autoColumns)
        {
            Begin(columns, rowPaths, autoColumns);
            Input(json);
            End();
        }

        /// <summary>
        /// An empty rowPath yields an empty list, which the list overload replaces with "/json".
        /// </summary>
        public void Begin(Hashtable columns, string rowPath, bool autoColumns)
        {
            List<string> rowPaths = new List<string>();
            if (rowPath.Length > 0)
            {
                rowPaths.Add(rowPath);
            }
            Begin(columns, rowPaths, autoColumns);
        }

        /// <summary>
        /// Creates a new parser on each call, with this object as handler. Child row, generic, raw
        /// and joined paths, and the indexed-rows, lowercase and zero-based settings, must be set
        /// before this call, because the _has* flags and the normalized column paths are fixed
        /// here. Row paths are appended to the list already held rather than replacing it.
        /// </summary>
        public void Begin(Hashtable columns, List<string> rowPaths, bool autoColumns)
        {
            _parser = new JsonParser(this);
            _parser.SetMode(false);
            _parser.Config("CacheContent=False");
            _parser.Config("TrackNameStackIndexes=True");
            _parser.Config("FireEndElementBeforeStackUpdate=True");
            _parser.Config("Charset=" + _charset);
            _autoColumns = autoColumns;
            if (autoColumns)
            {
                _autoColumnMap = new Hashtable();
            }
            // Explicit column paths keep "[0]" only where NormalizePath's rules say to, and their
            // names are lowercased only for indexed rows with lowercase names on.
            _columnPaths = NormalizePaths(columns, true, null, _indexedRows && _lowerCaseNames);
            if (rowPaths.Count == 0)
            {
                _rowPaths.Add("/json");
            }
            else
            {
                foreach (string rowPath in rowPaths)
                {
                    string path = NormalizePath(rowPath);
                    if (path.EndsWith("/*"))
                    {
                        _wildcardRowPaths.Add(path);
                    }
                    else
                    {
                        _rowPaths.Add(path);
                    }
                }
            }
            // Clears buffered rows and batch state so a parser reused through Begin starts empty.
            // Column maps are kept.
            _rows.Clear();
            _childRows.Clear();
            _itemBatch = null;
            _globalsApplied = false;
            _parser.Config("FireEventsOnBrackets=True");
            _hasChildRowPaths = _childRowPaths.Count > 0;
            _hasWildcardRowPaths = _wildcardRowPaths.Count > 0;
            _hasColumnPaths = _columnPaths != null && _columnPaths.Count > 0;
            _hasGenericPaths = _genericPaths != null && _genericPaths.Count > 0;
            _hasRawPaths = _rawPaths != null && _rawPaths.Count > 0;
            _hasJoinedPaths = _joinedPaths != null && _joinedPaths.Count > 0;
            // StringProcessingOptions=3 is skipped when raw non-XML paths exist or strings are
            // preserved. In that same case Characters unescapes and unquotes values itself.
            if (!(_hasRawPaths && _rawFormat != RAW_XML || _preserveStrings))
            {
                _parser.Config("StringProcessingOptions=3");
            }
        }

        /// <summary>
        /// Surfaces an error stored by an earlier callback before feeding more text. Flush pushes
        /// buffered input through the parser's events at once.
        /// </summary>
        public void Input(string data)
        {
            ThrowIfError();
            _parser.Input(data);
            _parser.Flush();
        }

        /// <summary>
        /// Copies a row still open at end of input into _rows, so output does not depend on whether
        /// a closing event ended it.
        /// </summary>
        public void End()
        {
            ThrowIfError();
            if (_currentRow.Count > 0)
            {
                ArrayList row = new ArrayList();
                row.AddRange(_currentRow);
                _rows.Add(row);
                _currentRow.Clear();
            }
            FlushRows();
        }

        public void SetIndexedRows(bool value)
        {
            _indexedRows = value;
        }

        public bool IsIndexedRows()
        {
            return _indexedRows;
        }

        public void SetLowerCaseNames(bool value)
        {
            _lowerCaseNames = value;
        }

        public void SetTrackIndexes(bool value)
        {
            _trackIndexes = value;
        }

        public void SetNamePrefix(string value)
        {
            _namePrefix = value;
        }

        public void SetKeepArrayBrackets(bool value)
        {
            _keepArrayBrackets = value;
        }

        public void SetPreserveStrings(bool value)
        {
            _preserveStrings = value;
        }

        /// <summary>
        /// The match ignores case, and any unknown text falls back to storing each entry.
        /// </summary>
        public void SetPushMode(string value)
        {
            if (value.ToLower().Equals(PushAsDelimited))
            {
                _pushMode = PUSH_AS_DELIMITED;
            }
            else if (value.ToLower().Equals(PushWithIndex))
            {
                _pushMode = PUSH_WITH_INDEX;
            }
            else
            {
                _pushMode = PUSH_EACH_ENTRY;
            }
        }

        public void SetArrayLimit(int value)
        {
            _arrayLimit = value;
        }

        public void AddChildRowPath(string path)
        {
            _childRowPaths.Add(NormalizePath(path));
        }

        public void AddChildRowPaths(List<string> paths)
        {
            foreach (string path in paths)
            {
                _childRowPaths.Add(NormalizePath(path));
            }
        }

        public void SetGenericPaths(Hashtable paths)
        {
            _genericPaths = NormalizePaths(paths);
        }

        /// <summary>
        /// Turns a JSON path or slash path into the form compared with _genericPath. For example
        /// "$.store.book[0].title" becomes "/store/book[0]/title", then
        /// "/json/store/book[0]/title", and with the default index base the lone "[0]" is dropped,
        /// giving "/json/store/book/title".
        /// </summary>
        public string NormalizePath(string path)
        {
            return NormalizePath(path, false);
        }

        public string NormalizePath(string c, bool keepIndex)
        {
            if (c.Length <= 0)
            {
                return "";
            }
            // If conversion throws, the text is normalized as given.
            try
            {
                c = JsonPathToXPath(c, true);
            }
            catch (Exception)
            {
            }
            // Dots and backslashes outside brackets become "/", and a doubled slash collapses.
            // Bracket contents that are numeric or "i" stay in brackets; quoted or other contents
            // are copied without brackets.
            bool inBracket = false;
            for (int i = 0; i < c.Length; i++)
            {
                if (c[i] == '[')
                {
                    inBracket = true;
                    _bracketBuffer.Length = 0;
                }
                else if (c[i] == ']')
                {
                    inBracket = false;
                    if (c[i - 1] == '\'')
                    {
                        _pathBuffer.Append(_bracketBuffer.ToString());
                    }
                    else if (JsonUtil.IsNumeric(_bracketBuffer.ToString()) || _bracketBuffer.ToString().ToLower().Equals("i"))
                    {
                        _pathBuffer.Append("[").Append(_bracketBuffer.ToString()).Append("]");
                    }
                    else
                    {
                        _pathBuffer.Append(_bracketBuffer.ToString());
                    }
                    _bracketBuffer.Length = 0;
                }
                else if (inBracket)
                {
                    // Skips a quote directly after "[" or directly before "]", so quoted bracket
                    // names lose their quotes.
                    if (c[i] != '\'' || c[i - 1] != '[' && c[i + 1] != ']')
                    {
                        _bracketBuffer.Append(c[i]);
                    }
                }
                else if (c[i] == '\\' || c[i] == '.')
                {
                    _pathBuffer.Append("/");
                }
                else if (i > 0 && c[i] == '/' && c[i - 1] == '/')
                {
                    continue;
                }
                else
                {
                    _pathBuffer.Append(c[i]);
                }
            }
            c = _pathBuffer.ToString();
            if (!c.StartsWith("/"))
            {
                c = "/" + c;
            }
            // Every normalized path is rooted at "/json", matching the root segment of the
            // parser's paths.
            if (!c.ToLower().StartsWith("/json"))
            {
                c = "/json" + c;
            }
            if (c.EndsWith("/"))
            {
                c = c.Substring(0, c.Length - 1);
            }
            // Removes each "[0]" unless it ends the path with keepIndex set, sits next to another
            // bracket (for example "m[0][1]"), or indexes are zero-based. Nested array positions
            // are kept that way. When no "[0]" occurs, _pathBuffer stays empty and the path is
            // left unchanged.
            int start = 0;
            int index = c.IndexOf("[0]");
            _pathBuffer.Length = 0;
            while (index > 0)
            {
                _pathBuffer.Append(c.Substring(start, index - start));
                if (keepIndex && c.Length == index + 3
                    || index + 4 < c.Length && (c[index + 3] == '[' || c[index + 4] == '[')
                    || index >= 2 && (c[index - 1] == ']' || c[index - 2] == ']')
                    || _indexBase == 0)
                {
                    _pathBuffer.Append("[0]");
                }
                start = index + 3;
                index = c.IndexOf("[0]", start);
                if (index < 0)
                {
                    _pathBuffer.Append(c.Substring(start));
                }
            }
            if (_pathBuffer.Length > 0)
            {
                c = _pathBuffer.ToString();
            }
            _pathBuffer.Length = 0;
            // Before the last segment, "][" is split into "]/[", so "/json/m[1][2]/x" becomes
            // "/json/m[1]/[2]/x". This is the same form StartElement builds for arrays inside
            // arrays.
            int slash = c.LastIndexOf('/');
            _pathBuffer.Append(c.Substring(0, slash).Replace("][", "]/["));
            _pathBuffer.Append(c.Substring(slash));
            c = _pathBuffer.ToString();
            _pathBuffer.Length = 0;
            _bracketBuffer.Length = 0;
            return c;
        }

        public Hashtable NormalizePaths(Hashtable paths)
        {
            return NormalizePaths(paths, false, null, _indexedRows && _lowerCaseNames);
        }

        /// <summary>
        /// Null input yields an empty table. If two keys normalize to the same path, one value
        /// overwrites the other. indexMap, when given, records normalized path to original key for
        /// keys containing "[0]" after their first character.
        /// </summary>
        public Hashtable NormalizePaths(Hashtable paths, bool keepIndex, Hashtable indexMap, bool lowerValues)
        {
            if (paths == null)
            {
                return new Hashtable(1);
            }
            // For 10 paths, capacity starts at 20 and becomes 23. At 401 or more it stays at twice
            // the count.
            int capacity = paths.Count * 2;
            for (int i = 0; i < Primes.Length; i++)
            {
                if (Primes[i] > capacity)
                {
                    capacity = Primes[i];
                    break;
                }
            }
            Hashtable result = new Hashtable(capacity);
            foreach (string key in paths.Keys)
            {
                string value = (string)paths[key];
                string path = NormalizePath(key, keepIndex);
                result[path] = lowerValues ? value.ToLower() : value;
                if (indexMap != null && key.IndexOf("[0]") > 0)
                {
                    indexMap[path] = key;
                }
            }
            return result;
        }

        public void SetCharset(string charset)
        {
            _charset = charset;
        }

        public void SetRowHandler(IItemHandler handler)
        {
            _rowHandler = handler;
        }

        public void SetBatchSize(int value)
        {
            _batchSize = value;
        }

        public void SetMaxDepth(int value)
        {
            _maxDepth = value;
        }

        public void SetRawPaths(Hashtable paths)
        {
            _rawPaths = NormalizePaths(paths);
        }

        public void SetJoinedPaths(Hashtable paths)
        {
            // _joinedIndexes remembers joined paths written with "[0]". EndElement lets those
            // match only through the indexed joined path, not the generic one.
            _joinedPaths = NormalizePaths(paths, false, _joinedIndexes, _indexedRows && _lowerCaseNames);
        }

        public void SetRawFormat(string value)
        {
            // Values other than "json" or "xml", compared without case, leave the format
            // unchanged.
            value = value.ToLower();
            if (value.Equals("json"))
            {
                _rawFormat = RAW_JSON;
            }
            else if (value.Equals("xml"))
            {
                _rawFormat = RAW_XML;
            }
        }

        public void SetRawJsonFlag(bool value)
        {
            _rawJsonFlag = value;
        }

        public void SetSeparator(string value)
        {
            _separator = value;
        }

        public void SetAddRepeatElementName(bool value)
        {
            _addRepeatElementName = value;
        }

        public void SetAddRepeatElementName(bool value, string name)
        {
            _addRepeatElementName = value;
            _repeatElementName = name;
        }

        public void SetTrackRepeatOrder(bool value)
        {
            _trackRepeatOrder = value;
        }

        public void SetIncludeParentRows(bool value)
        {
            _includeParentRows = value;
        }

        public void SetArrayObjectMarkers(bool value)
        {
            _arrayObjectMarkers = value;
        }

        public void SetGroupRepeatedValues(bool value)
        {
            _groupRepeatedValues = value;
        }

        public void SetKeepFirstValue(bool value)
        {
            _keepFirstValue = value;
        }

        public void SetNameSeparator(char value)
        {
            _nameSeparator = value;
        }

        public void SetStripLeadingIndexes(bool value)
        {
            _stripLeadingIndexes = value;
        }

        public void SetZeroBasedIndexes(bool value)
        {
            if (value)
            {
                _indexBase = 0;
            }
            else
            {
                _indexBase = 1;
            }
        }

        public void SetTrackArrays(bool value)
        {
            _trackArrays = value;
        }

        /// <summary>
        /// The stored error is not cleared, so every later Input, End or GetRows throws again. A
        /// JsonException is rethrown as it is; any other error is wrapped.
        /// </summary>
        private void ThrowIfError()
        {
            if (_error != null)
            {
                if (_error is JsonException)
                {
                    throw (JsonException)_error;
                }
                throw new JsonException("JSON parsing error.", JsonUtil.GetMessage(_error));
            }
        }

        /// <summary>
        /// Resolves each internal key to an output name. The first match wins among column,
        /// generic, raw and joined paths and the auto map; otherwise the key itself is used. The
        /// name is then encoded for named rows, given _namePrefix unless it already has ':', and
        /// lowercased for indexed rows.
        /// </summary>
        private Hashtable BuildColumnIndexes()
        {
            foreach (string name in _columnIndexes.Keys)
            {
                int index = (int)_columnIndexes[name];
                string column;
                if (_hasColumnPaths && _columnPaths.ContainsKey(name))
                {
                    column = (string)_columnPaths[name];
                }
                else if (_hasGenericPaths && _genericPaths.ContainsKey(name))
                {
                    column = (string)_genericPaths[name];
                }
                else if (_hasRawPaths && _rawPaths.ContainsKey(name))
                {
                    column = (string)_rawPaths[name];
                }
                else if (_hasJoinedPaths && _joinedPaths.ContainsKey(name))
                {
                    column = (string)_joinedPaths[name];
                }
                else if (_autoColumns && _autoColumnMap.ContainsKey(name))
                {
                    column = (string)_autoColumnMap[name];
                }
                else
                {
                    column = name;
                }
                if (!IsIndexedRows())
                {
                    column = JsonUtil.EncodeName(column);
                }
                if (!string.IsNullOrEmpty(_namePrefix) && column.IndexOf(':') < 0)
                {
                    column = _namePrefix + ":" + column;
                }
                if (_lowerCaseNames && IsIndexedRows())
                {
                    column = column.ToLower();
                }
                // When another position already owns the name, "dupe:" is prefixed once. For
                // example, two keys both mapped to "id" give "id" and "dupe:id", in whatever order
                // the Hashtable enumerates them. If the prefixed name is also taken, this key gets
                // no entry.
                while (!column.StartsWith("dupe:") && _columnNameIndexes.ContainsKey(column) && (int)_columnNameIndexes[column] != index)
                {
                    column = "dupe:" + column;
                }
                if (!_columnNameIndexes.ContainsKey(column))
                {
                    lock (_columnNameIndexes)
                    {
                        _columnNameIndexes[column] = index;
                    }
                }
            }
            return _columnNameIndexes;
        }

        /// <summary>
        /// Adds every global and global joined value to each buffered row. The flag keeps one batch
        /// from receiving them twice; FlushRows clears it after each batch and Begin clears it on
        /// start.
        /// </summary>
        private void ApplyGlobalValues()
        {
            if (_globalsApplied)
            {
                return;
            }
            for (int i = 0; i < _rows.Count; i++)
            {
                foreach (string column in _globalValues.Keys)
                {
                    foreach (string value in _globalValues[column])
                    {
                        SetValue((ArrayList)_rows[i], column, value);
                    }
                }
                if (_hasJoinedPaths)
                {
                    foreach (string column in _globalJoinedValues.Keys)
                    {
                        SetValue((ArrayList)_rows[i], column, _globalJoinedValues[column].ToString());
                    }
                }
            }
            _globalsApplied = true;
        }

        /// <summary>
        /// Batching applies only with a row handler and a positive batch size. Without batching,
        /// each row fills the context's current item and is pushed, or passed to OnItem.
        /// </summary>
        private void FlushRows()
        {
            bool batch = _rowHandler != null && _batchSize > 0;
            ApplyGlobalValues();
            Hashtable columns = BuildColumnIndexes();
            if (batch)
            {
                _itemBatch = new List<Item>();
            }
            for (int i = 0; i < _rows.Count; i++)
            {
                Item item = batch ? _context.CreateItem() : _context.CurrentItem();
                if (IsIndexedRows())
                {
                    item.SetIndexed(true);
                    item.SetValues((ArrayList)_rows[i]);
                    item.SetColumnIndexes(columns);
                }
                else
                {
                    Item values = _context.CreateItem();
                    ArrayList row = (ArrayList)_rows[i];
                    int count = row.Count;
                    // A row may be shorter than the column map, because columns first seen in
                    // later rows were never padded into earlier rows; index < count skips them.
                    foreach (string column in columns.Keys)
                    {
                        int index = (int)columns[column];
                        if (index < count)
                        {
                            if (row[index] is ArrayList)
                            {
                                values.SetList(column, (ArrayList)row[index]);
                            }
                            else
                            {
                                values.Set(column, (string)row[index]);
                            }
                        }
                    }
                    item.Merge(values);
                }
                if (_rowHandler == null)
                {
                    _context.PushItem();
                }
                else if (!batch)
                {
                    _rowHandler.OnItem(_context);
                }
                else
                {
                    _itemBatch.Add(item);
                }
            }
            if (batch)
            {
                _rowHandler.OnItems(_itemBatch);
            }
            // Rows are discarded only when batching by size. Otherwise they stay in _rows for
            // GetRowCount and GetRows.
            if (_batchSize > 0)
            {
                _rows.Clear();
                _globalsApplied = false;
            }
        }

        /// <summary>
        /// Returns the list built by an earlier call or a batch flush when it is not empty.
        /// Otherwise it builds a fresh Item per buffered row without pushing anything.
        /// </summary>
        public List<Item> GetRows()
        {
            if (_itemBatch != null && _itemBatch.Count > 0)
            {
                return _itemBatch;
            }
            ThrowIfError();
            if (_currentRow.Count > 0)
            {
                ArrayList row = new ArrayList();
                row.AddRange(_currentRow);
                _rows.Add(row);
                _currentRow.Clear();
            }
            ApplyGlobalValues();
            Hashtable columns = BuildColumnIndexes();
            _itemBatch = new List<Item>();
            for (int i = 0; i < _rows.Count; i++)
            {
                Item item = _context.CreateItem();
                if (IsIndexedRows())
                {
                    item.SetIndexed(true);
                    item.SetValues((ArrayList)_rows[i]);
                    item.SetColumnIndexes(columns);
                }
                else
                {
                    ArrayList row = (ArrayList)_rows[i];
                    int count = row.Count;
                    foreach (string column in columns.Keys)
                    {
                        int index = (int)columns[column];
                        if (index < count)
                        {
                            if (row[index] is ArrayList)
                            {
                                item.SetList(column, (ArrayList)row[index]);
                            }
                            else
                            {
                                item.Set(column, (string)row[index]);
                            }
                        }
                    }
                }
                _itemBatch.Add(item);
            }
            return _itemBatch;
        }

        public int GetRowCount()
        {
            return _rows.Count;
        }

        public Dictionary<string, bool> GetArrayPaths()
        {
            return _arrayPaths;
        }

        /// <summary>
        /// Derives a flat name for the current position relative to the row. For row path
        /// "/json/person" and path "/json/person/address/city", the text after the row element is
        /// "address/city", which becomes "address_city". Outside a row the result is the lone
        /// separator "_".
        /// </summary>
        private string GetColumnName()
        {
            string path = "/";
            if (_inChildRow)
            {
                // Inside a child row, the name is everything in the generic path after the row
                // path and its slash.
                if (_childRowPath.Length <= _genericPath.Length)
                {
                    path = _genericPath.ToString().Substring(_rowPath.Length + 1);
                }
            }
            else if (_inRow)
            {
                string full = _trackIndexes ? _indexedPath.ToString() : _genericPath.ToString();
                int rowSlash = _rowPath.LastIndexOf('/');
                int lastSlash = full.LastIndexOf('/');
                // Nothing past the row's last slash, or a path ending in '/', leaves the default
                // "/".
                if (lastSlash > rowSlash && lastSlash != full.Length - 1)
                {
                    path = full.Substring(rowSlash + 1);
                    path = path.Substring(path.IndexOf('/') + 1);
                    // Drops leading "[n]" segments, so "[3]/price" becomes "price".
                    if (_stripLeadingIndexes)
                    {
                        while (path.IndexOf('[') == 0)
                        {
                            path = path.Substring(path.IndexOf(']') + 1);
                            if (path.IndexOf('/') == 0)
                            {
                                path = path.Substring(1);
                            }
                        }
                    }
                }
            }
            char[] chars = new char[path.Length];
            int count = 0;
            for (int i = 0; i < path.Length; i++)
            {
                char ch = path[i];
                // A slash after a backslash replaces that backslash, so an escaped "a\/b" yields
                // "a/b". Other slashes become _nameSeparator.
                if (ch == '/' || ch == '\\')
                {
                    if (count != 0 && chars[count - 1] == '\\')
                    {
                        count--;
                        chars[count] = ch;
                        count++;
                    }
                    else
                    {
                        chars[count] = ch == '\\' ? '\\' : _nameSeparator;
                        count++;
                    }
                }
                else if (ch == '[' && !_keepArrayBrackets)
                {
                    chars[count] = _nameSeparator;
                    count++;
                }
                else if (!(ch == ']' && !_keepArrayBrackets))
                {
                    chars[count] = ch;
                    count++;
                }
            }
            return new string(chars, 0, count);
        }

        /// <summary>
        /// Removes one pair of surrounding double quotes, and only when both ends have one.
        /// </summary>
        public string Unquote(string value)
        {
            if (value.Length > 0 && value[0] == '"' && value[value.Length - 1] == '"')
            {
                return value.Substring(1, value.Length - 2);
            }
            return value;
        }

        /// <summary>
        /// Appends value text to _value. Several pieces before one end event are joined with
        /// _separator, so "a" then "b" with "," give "a,b".
        /// </summary>
        public void Characters(string c)
        {
            if (_error != null)
            {
                return;
            }
            try
            {
                string value = "";
                // During raw non-XML capture the text is kept verbatim for the JSON writer.
                // Otherwise a literal null marks the value null and appends nothing.
                if (!(_capturingRaw && _rawFormat != RAW_XML))
                {
                    if (!c.Equals("null"))
                    {
                        if (_hasRawPaths && _rawFormat != RAW_XML && !_preserveStrings)
                        {
                            value = Unquote(JsonUtil.Unescape(c));
                        }
                        else
                        {
                            value = c;
                        }
                        _valueIsNull = false;
                    }
                    else
                    {
                        value = null;
                        _valueIsNull = true;
                    }
                }
                else if (_rawFormat == RAW_JSON)
                {
                    value = c;
                }
                if (_value.Length > 0)
                {
                    _value.Append(_separator);
                }
                if (value != null)
                {
                    _value.Append(value);
                }
            }
            catch (Exception ex)
            {
                _error = ex;
            }
        }

        /// <summary>
        /// Handles the start of a name, "{" or "[". It pushes a depth entry and extends the path
        /// buffers, opens rows, child rows and raw capture when a path matches, and stores any
        /// pending value as a container opens.
        /// </summary>
        public void StartElement(string c)
        {
            if (_error != null)
            {
                return;
            }
            try
            {
                // Hands a full batch to FlushRows before the next element adds more rows.
                if (_inRow && _batchSize > 0 && _rows.Count >= _batchSize)
                {
                    FlushRows();
                }
                string wildcard = "";
                // Doubles the stacks before a push would run past their end.
                if (_depth == _indexedDepths.Length - 1)
                {
                    GrowDepthArrays();
                }
                int level = _parser.GetDepth() - 1;
                // The parent frame is an array, so c is an array item and index is its position in
                // that array.
                if (IsArrayItem(level))
                {
                    int index = _parser.GetIndex(level - 1);
                    if (_trackIndexes)
                    {
                        // An array item that is itself an array gets "[n]" and "[i]" segments.
                        // When the enclosing array is also an array item, a "/" is added first,
                        // giving "[1]/[2]".
                        if (c.Equals("["))
                        {
                            _depth++;
                            _indexedDepths[_depth] = _indexedPath.Length;
                            _genericDepths[_depth] = _genericPath.Length;
                            if (_hasWildcardRowPaths)
                            {
                                _wildcardDepths[_depth] = _wildcardPath.Length;
                            }
                            if (IsNestedArrayItem(level))
                            {
                                _indexedPath.Append("/");
                                _genericPath.Append("/");
                                if (_hasWildcardRowPaths)
                                {
                                    _wildcardPath.Append("/");
                                }
                            }
                            _indexedPath.Append("[").Append(index).Append("]");
                            _genericPath.Append("[i]");
                            if (_hasWildcardRowPaths)
                            {
                                _wildcardPath.Append("[i]");
                            }
                        }
                        else if (IsNestedArrayItem(level))
                        {
                            _depth++;
                            _indexedDepths[_depth] = _indexedPath.Length;
                            _indexedPath.Append("/").Append("[").Append(index).Append("]");
                            _genericDepths[_depth] = _genericPath.Length;
                            _genericPath.Append("/[i]");
                            if (_hasWildcardRowPaths)
                            {
                                _wildcardDepths[_depth] = _wildcardPath.Length;
                                _wildcardPath.Append("/[i]");
                            }
                        }
                        else if (index >= _indexBase && !_indexedPath.ToString().Equals(_rowPath))
                        {
                            _depth++;
                            _indexedDepths[_depth] = _indexedPath.Length;
                            if (!_indexedPath.ToString().Equals(_childRowPath))
                            {
                                _indexedPath.Append("[").Append(index).Append("]");
                            }
                            _genericDepths[_depth] = _genericPath.Length;
                            if (_hasWildcardRowPaths)
                            {
                                _wildcardDepths[_depth] = _wildcardPath.Length;
                            }
                        }
                    }
                    if (_inRow && c.Equals("["))
                    {
                        _rowDepth++;
                    }
                    // Inside a row, truncation follows the enclosing array. A nested array takes
                    // over while the enclosing entry is still below the limit.
                    if (_arrayLimit >= 0 && _inRow && !_rowPath.Equals(_genericPath.ToString()))
                    {
                        _truncatedDepth = level - 1;
                        if (_parser.GetIndex(_truncatedDepth) < _arrayLimit && c.Equals("["))
                        {
                            _truncatedDepth = level;
                        }
                    }
                }
                else if (!c.Equals("{") && !c.Equals("["))
                {
                    if (_hasWildcardRowPaths)
                    {
                        wildcard = (_trackIndexes ? _indexedPath : _genericPath).ToString() + "/*";
                    }
                    _depth++;
                    _genericDepths[_depth] = _genericPath.Length;
                    _genericPath.Append("/").Append(c);
                    if (_trackIndexes)
                    {
                        _indexedDepths[_depth] = _indexedPath.Length;
                        _indexedPath.Append("/").Append(c);
                    }
                    if (_hasWildcardRowPaths)
                    {
                        _wildcardDepths[_depth] = _wildcardPath.Length;
                        _wildcardPath.Append("/").Append(c);
                    }
                    if (_hasJoinedPaths)
                    {
                        _joinedPath = _trackIndexes ? _indexedPath.ToString() : _genericPath.ToString();
                    }
                }
                else
                {
                    if (c.Equals("["))
                    {
                        if (_arrayLimit >= 0 && _inRow)
                        {
                            if (!(_truncatedDepth >= 0 && _parser.GetIndex(_truncatedDepth) >= _arrayLimit || _rowPath.Equals(_genericPath.ToString())))
                            {
                                _truncatedDepth = level;
                            }
                        }
                        // The name is recorded on first sight only, and not when it is the lone
                        // separator produced outside a row.
                        if (_trackArrays)
                        {
                            string name = GetColumnName();
                            if (!(_arrayPaths.ContainsKey(name) || name.Length == 1 && name[0] == _nameSeparator))
                            {
                                _arrayPaths.Add(name, _inRow);
                            }
                        }
                    }
                    if (_inRow)
                    {
                        if (_genericPath.Length >= _rowPath.Length)
                        {
                            _rowDepth++;
                        }
                    }
                }
                if (!_inRow)
                {
                    // A wildcard match opens a row at the full generic path. The wildcard buffer
                    // restarts as the pattern text, taking its depth lengths from the indexed
                    // stack.
                    if (_hasWildcardRowPaths && _wildcardRowPaths.Contains(wildcard))
                    {
                        _wildcardRowPath = wildcard;
                        _wildcardPath.Length = 0;
                        _wildcardDepths = new int[_indexedDepths.Length];
                        for (int i = 0; i <= _depth; i++)
                        {
                            _wildcardDepths[i] = _indexedDepths[i];
                        }
                        _wildcardPath.Append(wildcard);
                        _rowPath = _genericPath.ToString();
                        _inRow = true;
                        _rowElementName = c;
                        _rowDepth = 0;
                    }
                    else if (_rowPaths.Contains(_genericPath.ToString()) || _trackIndexes && _rowPaths.Contains(_indexedPath.ToString()))
                    {
                        _inRow = true;
                        _rowElementName = c;
                        _rowDepth = 0;
                        _rowPath = _genericPath.ToString();
                        // When a row opens, the indexed path is reset to its generic form, and the
                        // generic lengths are copied, so positions inside the row are indexed
                        // relative to a plain prefix.
                        if (_trackIndexes)
                        {
                            _indexedPath.Length = 0;
                            _indexedPath.Append(_genericPath.ToString());
                            _indexedDepths = new int[_genericDepths.Length];
                            for (int i = 0; i <= _depth; i++)
                            {
                                _indexedDepths[i] = _genericDepths[i];
                            }
                        }
                    }
                }
                if (_hasChildRowPaths && _childRowPaths.Contains(_genericPath.ToString()))
                {
                    _inChildRow = true;
                    _childRowPath = _genericPath.ToString();
                }
                // With _maxDepth 1, the first container two levels below the row element is
                // registered as a raw path named after its column. String processing is then
                // switched off for the rest of the parse.
                if (_maxDepth >= 0 && _rowDepth == _maxDepth + 1 && !_capturingRaw)
                {
                    if (_rawPaths == null)
                    {
                        _rawPaths = new Hashtable();
                    }
                    if (!_rawPaths.ContainsKey(_genericPath.ToString()))
                    {
                        _hasRawPaths = true;
                        _parser.Config("StringProcessingOptions=0");
                        _rawPaths[_genericPath.ToString()] = GetColumnName();
                    }
                }
                if (_hasRawPaths && !_capturingRaw && _inRow)
                {
                    if (_rawPaths.ContainsKey(_genericPath.ToString()) || _rawPaths.ContainsKey(_wildcardPath.ToString()))
                    {
                        _capturingRaw = true;
                        _rawStartDepth = level;
                        // When capture began because of _maxDepth, the start moves up one level so
                        // the captured text includes the container's name.
                        if (_rowDepth == _maxDepth + 1)
                        {
                            _rawStartDepth--;
                        }
                        if (_rawFormat == RAW_XML)
                        {
                            if (_xmlWriter == null)
                            {
                                _xmlWriter = new XmlBuilder();
                            }
                            else
                            {
                                _xmlWriter.Reset();
                            }
                            _xmlWriter.SetIndent(false);
                            _xmlWriter.SetFragment(true);
                        }
                        else if (_rawFormat == RAW_JSON)
                        {
                            if (_jsonWriter == null)
                            {
                                _jsonWriter = new JsonBuilder();
                            }
                            else
                            {
                                _jsonWriter.Reset();
                            }
                            _jsonWriter.SetFragment(true);
                            _jsonWriter.SetFlag(_rawJsonFlag);
                        }
                    }
                }
                // A value left pending as a container opens is stored under the current column. A
                // trailing "_n" from an indexed path is cut, so "tags_2" is stored as "tags".
                if (_value.Length > 0 && (c.Equals("{") || c.Equals("[")))
                {
                    string name = GetColumnName();
                    if (_trackIndexes && _indexedPath[_indexedPath.Length - 1] == ']')
                    {
                        name = name.Substring(0, name.LastIndexOf(_nameSeparator));
                    }
                    SetValue(name, _value.ToString());
                }
                _valueIsNull = true;
            }
            catch (Exception ex)
            {
                _error = ex;
            }
        }

        /// <summary>
        /// Handles "]", "}" and the root "json" as container ends. Any other name, or an empty name
        /// for a value inside an array, is a value end. Each named end pops the depth stack once,
        /// stores the value under the resolved column, and may close a row.
        /// </summary>
        public void EndElement(string c)
        {
            if (_error != null)
            {
                return;
            }
            int level = _parser.GetDepth() - 1;
            bool truncated = false;
            // Once the truncated array's entry index reaches _arrayLimit, any pending value is
            // discarded. Truncation ends when that array's "]" closes at its own level.
            if (_truncatedDepth >= 0)
            {
                if (_parser.GetIndex(_truncatedDepth) >= _arrayLimit)
                {
                    truncated = true;
                    _value.Length = 0;
                    _valueIsNull = true;
                }
                if (c.Equals("]") && level == _truncatedDepth)
                {
                    _truncatedDepth = -1;
                }
            }
            if (c.Equals("]") || c.Equals("}") || c.Equals("json"))
            {
                if (IsArrayItem(level))
                {
                    try
                    {
                        // With object markers on, a null is stored under the current column name,
                        // plus an order entry when tracking order. A JsonException raised here is
                        // ignored.
                        if (_arrayObjectMarkers && !truncated && c.Equals("}") && _lastToken.Equals("["))
                        {
                            string name = GetColumnName();
                            SetValue(name, null);
                            if (_trackRepeatOrder)
                            {
                                SetValue("json:repeatElementOrder", name);
                            }
                        }
                    }
                    catch (JsonException)
                    {
                    }
                    if (_trackIndexes && IsNestedArrayItem(level))
                    {
                        if (_capturingRaw)
                        {
                            try
                            {
                                WriteRaw(null, false);
                            }
                            catch (Exception ex)
                            {
                                _error = ex;
                            }
                        }
                        Backtrack();
                    }
                    else
                    {
                        if (c.Equals("]"))
                        {
                            // In delimited mode the values of a scalar array accumulate in _value,
                            // because the value-end branch does not clear it. At "]" they are
                            // stored once: [1,2,3] with "," becomes "1,2,3".
                            if (_pushMode == PUSH_AS_DELIMITED && string.IsNullOrEmpty(_lastEnd))
                            {
                                try
                                {
                                    SetValue(GetColumnName(), _value.ToString());
                                }
                                catch (Exception ex)
                                {
                                    _error = ex;
                                }
                            }
                            if (_capturingRaw && _trackIndexes)
                            {
                                try
                                {
                                    WriteRaw(null, false);
                                }
                                catch (Exception ex)
                                {
                                    _error = ex;
                                }
                            }
                        }
                        if (!_capturingRaw)
                        {
                            try
                            {
                                if (EndRow(c))
                                {
                                    _valueIsNull = true;
                                }
                            }
                            catch (Exception ex)
                            {
                                _error = ex;
                            }
                        }
                        // This mirrors the push condition in StartElement, so only levels that
                        // were pushed are popped.
                        if (_trackIndexes && (c.Equals("]") || !(_parser.GetIndex(level - 1) < _indexBase || _indexedPath.ToString().Equals(_rowPath))))
                        {
                            Backtrack();
                        }
                    }
                }
                else if (level == 0)
                {
                    try
                    {
                        if (_capturingRaw)
                        {
                            try
                            {
                                WriteRaw(null, false);
                            }
                            catch (Exception ex)
                            {
                                _error = ex;
                            }
                        }
                        if (EndRow(c))
                        {
                            _valueIsNull = true;
                        }
                        if (_batchSize > 0)
                        {
                            FlushRows();
                        }
                        Backtrack();
                    }
                    catch (Exception ex)
                    {
                        _error = ex;
                    }
                }
                if (_inRow)
                {
                    // Undoes the _rowDepth increments from StartElement. Closing an object that is
                    // an array item is excluded, as are paths above the row.
                    if (!(_genericPath.Length < _rowPath.Length || c.Equals("}") && IsArrayItem(level)))
                    {
                        _rowDepth--;
                    }
                }
                else
                {
                    _rowDepth = -1;
                }
                // Remembers the parent name, level and end token, and for "]" the array index.
                // Later ends compare against these to recognise a repeated close.
                _lastToken = level > 0 ? _parser.GetName(level - 1) : "";
                _lastEndDepth = level - 1;
                _lastEnd = c;
                if (c.Equals("]"))
                {
                    _lastArrayIndex = _parser.GetIndex(level);
                }
                else
                {
                    _lastArrayIndex = -1;
                }
            }
            else
            {
                // An empty c stands for a value inside an array: the name is read from the parser,
                // and "[" there marks isArrayValue.
                string name = string.IsNullOrEmpty(c) ? _parser.GetName(level) : c;
                bool isArrayValue = string.IsNullOrEmpty(c) && name.Equals("[");
                string genericPath = _genericPath.ToString();
                string path = _trackIndexes ? _indexedPath.ToString() : genericPath;
                string order = "";
                // Truncated values are dropped. Only the pop and the last-end bookkeeping are
                // kept.
                if (truncated)
                {
                    if (!isArrayValue)
                    {
                        Backtrack();
                        _lastToken = name;
                        _lastEndDepth = level;
                    }
                    else
                    {
                        _lastToken = level > 0 ? _parser.GetName(level - 1) : "";
                        _lastEndDepth = level - 1;
                    }
                    _lastEnd = c;
                    return;
                }
                try
                {
                    string column = null;
                    // Resolution order: column paths by indexed path, generic paths, joined paths,
                    // column paths with "[n]" appended, child-row column paths, wildcard column
                    // paths, then automatic names. Outside a row, MapValue stores the value as a
                    // global and leaves column null.
                    if (_hasColumnPaths && _columnPaths.ContainsKey(path))
                    {
                        if (!(_pushMode == PUSH_AS_DELIMITED && string.IsNullOrEmpty(c)))
                        {
                            column = MapValue(_columnPaths, path, isArrayValue);
                            if (_trackRepeatOrder)
                            {
                                order = (string)_columnPaths[path];
                            }
                        }
                    }
                    else if (_hasGenericPaths && _genericPaths.ContainsKey(genericPath))
                    {
                        // Skips a second close of the same name at the same level, so one value is
                        // not stored twice.
                        if (!(_lastEndDepth == level && _lastToken.Equals(c)))
                        {
                            column = MapValue(_genericPaths, genericPath, isArrayValue);
                            if (_trackRepeatOrder)
                            {
                                order = (string)_genericPaths[genericPath];
                            }
                        }
                    }
                    else if (_hasJoinedPaths && (_joinedPaths.ContainsKey(_joinedPath) || _joinedPaths.ContainsKey(genericPath) && !_joinedIndexes.ContainsKey(genericPath)))
                    {
                        if (!(_lastEndDepth == level && _lastToken.Equals(c) && (_pushMode != PUSH_AS_DELIMITED || !_lastEnd.Equals("]"))))
                        {
                            // Joined values go to the builder for the innermost open scope. column
                            // is then set to null so nothing is stored directly now; EndRow or
                            // ApplyGlobalValues writes the joined text later.
                            column = _joinedPath;
                            if (string.IsNullOrEmpty((string)_joinedPaths[_joinedPath]))
                            {
                                column = genericPath;
                            }
                            if (!(isArrayValue && _pushMode == PUSH_AS_DELIMITED))
                            {
                                if (_inChildRow)
                                {
                                    if (_childJoinedValues.ContainsKey(column))
                                    {
                                        _childJoinedValues[column].Append(_separator).Append(_value.ToString());
                                    }
                                    else
                                    {
                                        _childJoinedValues.Add(column, new StringBuilder(_value.ToString()));
                                    }
                                }
                                else if (_inRow)
                                {
                                    if (_rowJoinedValues.ContainsKey(column))
                                    {
                                        _rowJoinedValues[column].Append(_separator).Append(_value.ToString());
                                    }
                                    else
                                    {
                                        _rowJoinedValues.Add(column, new StringBuilder(_value.ToString()));
                                    }
                                }
                                else
                                {
                                    if (_globalJoinedValues.ContainsKey(column))
                                    {
                                        _globalJoinedValues[column].Append(_separator).Append(_value.ToString());
                                    }
                                    else
                                    {
                                        _globalJoinedValues.Add(column, new StringBuilder(_value.ToString()));
                                    }
                                }
                            }
                            column = null;
                        }
                    }
                    else if (isArrayValue && _hasColumnPaths && _columnPaths.ContainsKey(path + "[" + _parser.GetIndex(level) + "]"))
                    {
                        column = MapValue(_columnPaths, path + "[" + _parser.GetIndex(level) + "]", isArrayValue);
                        if (_trackRepeatOrder)
                        {
                            order = (string)_columnPaths[path + "[" + _parser.GetIndex(level) + "]"];
                        }
                    }
                    else if (isArrayValue && _hasColumnPaths && _columnPaths.ContainsKey(genericPath + "[" + _parser.GetIndex(level) + "]"))
                    {
                        column = MapValue(_columnPaths, genericPath + "[" + _parser.GetIndex(level) + "]", isArrayValue);
                        if (_trackRepeatOrder)
                        {
                            order = (string)_columnPaths[genericPath + "[" + _parser.GetIndex(level) + "]"];
                        }
                    }
                    else if (_inChildRow && _hasColumnPaths && _columnPaths.ContainsKey(genericPath))
                    {
                        column = genericPath;
                        if (_trackRepeatOrder)
                        {
                            order = (string)_columnPaths[genericPath];
                        }
                    }
                    else if (_inRow && _hasColumnPaths && !string.IsNullOrEmpty(_wildcardRowPath) && _columnPaths.ContainsKey(_wildcardPath.ToString()))
                    {
                        column = _wildcardPath.ToString();
                        if (_trackRepeatOrder)
                        {
                            order = (string)_columnPaths[_wildcardPath.ToString()];
                        }
                    }
                    else if (_autoColumns && _inRow && !_capturingRaw && !(_lastEnd.Equals("}") && !_lastToken.Equals("[")))
                    {
                        // With one row path, the column key is the path, and the auto map records
                        // the display name from GetColumnName for BuildColumnIndexes. With several
                        // row paths, the display name is used as the key directly.
                        if (_rowPaths.Count == 1)
                        {
                            column = _trackIndexes && !_stripLeadingIndexes ? path : genericPath;
                            if (!(_autoColumnMap.ContainsKey(column) && (!isArrayValue || _pushMode != PUSH_WITH_INDEX)))
                            {
                                string columnName = GetColumnName();
                                if (!name.Equals("["))
                                {
                                    int parentIndex = _parser.GetIndex(level - 1);
                                    // When the parent frame's index is positive, the last
                                    // separator-plus-index characters are cut from the name.
                                    if (parentIndex > 0)
                                    {
                                        _suffix.Length = 0;
                                        _suffix.Append(_nameSeparator).Append(parentIndex);
                                        columnName = columnName.Substring(0, columnName.Length - _suffix.Length);
                                    }
                                }
                                if (!IsIndexedRows())
                                {
                                    columnName = JsonUtil.EncodeName(columnName);
                                }
                                if (isArrayValue && _pushMode == PUSH_WITH_INDEX)
                                {
                                    // With-index mode maps each array position to its own column,
                                    // "key_n" to "name_n".
                                    _autoColumnMap[column + _nameSeparator + _parser.GetIndex(level)] = columnName + _nameSeparator + _parser.GetIndex(level);
                                }
                                else
                                {
                                    _autoColumnMap[column] = columnName;
                                }
                            }
                            if (_trackRepeatOrder)
                            {
                                order = GetColumnName();
                                if (!IsIndexedRows())
                                {
                                    order = JsonUtil.EncodeName(order);
                                }
                            }
                        }
                        else
                        {
                            column = GetColumnName();
                            if (!name.Equals("["))
                            {
                                int parentIndex = _parser.GetIndex(level - 1);
                                if (parentIndex > 0)
                                {
                                    _suffix.Length = 0;
                                    _suffix.Append(_nameSeparator).Append(parentIndex);
                                    column = column.Substring(0, column.Length - _suffix.Length);
                                }
                            }
                            if (!IsIndexedRows())
                            {
                                column = JsonUtil.EncodeName(column);
                            }
                            if (_trackRepeatOrder)
                            {
                                order = column;
                            }
                        }
                    }

                    if (_capturingRaw)
                    {
                        WriteRaw(c, isArrayValue);
                    }
                    else if (!string.IsNullOrEmpty(column))
                    {
                        // Delimited mode stores only named ends, because array values are stored
                        // at "]". A null name-close that follows the array's own "]" is skipped.
                        if (_pushMode == PUSH_AS_DELIMITED)
                        {
                            if (!string.IsNullOrEmpty(c))
                            {
                                if (!(_valueIsNull && _lastEndDepth == level && _lastToken.Equals(c) && _lastEnd.Equals("]")))
                                {
                                    SetValue(column, _valueIsNull ? null : _value.ToString());
                                    if (_trackRepeatOrder)
                                    {
                                        SetValue("json:repeatElementOrder", order);
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (isArrayValue && _pushMode == PUSH_WITH_INDEX)
                            {
                                column = column + _nameSeparator + _parser.GetIndex(level);
                                if (_trackRepeatOrder)
                                {
                                    order = order + _nameSeparator + _parser.GetIndex(level);
                                }
                            }
                            // A repeated close of the same name at the same level is skipped
                            // unless the previous end was a different token.
                            if (!(!isArrayValue && _lastEndDepth == level && _lastToken.Equals(c) && !name.Equals(_lastEnd)))
                            {
                                string value = _valueIsNull ? null : _value.ToString();
                                // A null produced by the child row element itself is not stored.
                                if (!(_inChildRow && value == null && genericPath.Equals(_childRowPath) && genericPath.EndsWith(c)))
                                {
                                    SetValue(column, _valueIsNull ? null : _value.ToString());
                                    if (_trackRepeatOrder)
                                    {
                                        SetValue("json:repeatElementOrder", order);
                                    }
                                }
                            }
                        }
                    }
                    // A named end whose name equals c may close a row or child row. Array values
                    // never match here, since their name is "[".
                    if (name.Equals(c))
                    {
                        EndRow(c);
                    }
                }
                catch (Exception ex)
                {
                    _error = ex;
                }
                // Scalar array values outside each-entry mode keep _value, so delimited mode can
                // join them until "]".
                if (!(c.Equals("") && !_capturingRaw && _pushMode != PUSH_EACH_ENTRY))
                {
                    _value.Length = 0;
                    _valueIsNull = true;
                }
                if (!isArrayValue)
                {
                    Backtrack();
                    _lastToken = name;
                    _lastEndDepth = level;
                }
                else
                {
                    _lastToken = level > 0 ? _parser.GetName(level - 1) : "";
                    _lastEndDepth = level - 1;
                }
                _lastEnd = c;
            }
        }

        /// <summary>
        /// Inside a row, the path itself is the column key. Outside, the value is appended to the
        /// global list for the mapped column and null is returned. A delimited array value replaces
        /// the earlier global values for its column.
        /// </summary>
        private string MapValue(Hashtable paths, string path, bool isArrayValue)
        {
            if (_inRow)
            {
                return path;
            }
            string column = (string)paths[path];
            if (!_globalValues.ContainsKey(column))
            {
                _globalValues.Add(column, new List<string>());
            }
            else if (isArrayValue && _pushMode == PUSH_AS_DELIMITED)
            {
                _globalValues[column].Clear();
            }
            _globalValues[column].Add(_value.ToString());
            return null;
        }

        private bool IsArrayItem(int level)
        {
            return level >= 1 && _parser.GetName(level - 1).Equals("[");
        }

        private bool IsNestedArrayItem(int level)
        {
            return level >= 2 && _parser.GetName(level - 2).Equals("[");
        }

        /// <summary>
        /// Values go to the open child row when there is one, and otherwise to the current row.
        /// </summary>
        private void SetValue(string name, string value)
        {
            if (_inChildRow)
            {
                SetValue(_childRow, name, value);
            }
            else
            {
                SetValue(_currentRow, name, value);
            }
        }

        /// <summary>
        /// Finds or assigns the column position, pads the row with nulls up to it, and stores the
        /// value. A second value turns the slot into a list unless _keepFirstValue is set. The
        /// shared _value buffer is cleared afterwards.
        /// </summary>
        private void SetValue(ArrayList row, string name, string value)
        {
            object existing = _columnIndexes[name];
            int index;
            if (existing == null)
            {
                index = _columnIndexes.Count;
                _columnIndexes[name] = index;
            }
            else
            {
                index = (int)existing;
            }
            if (index >= row.Count)
            {
                SetSize(row, index + 1);
            }
            object current = row[index];
            // Grouping keeps repeated values from objects in an array aligned by item index. If
            // values for a column come from items 0 and 2, the slot becomes ["1", null, "3"].
            // Values directly under the row or child row element are not grouped.
            if (_groupRepeatedValues)
            {
                bool group = true;
                string columnName = name;
                if (_autoColumns && name[0] == '/')
                {
                    columnName = GetColumnName();
                }
                if (_inChildRow)
                {
                    if (_genericPath.ToString().Equals(_childRowPath + "/" + columnName.Substring(columnName.IndexOf(_nameSeparator) + 1)))
                    {
                        group = false;
                    }
                }
                else
                {
                    if (_genericPath.ToString().Equals(_rowPath + "/" + columnName))
                    {
                        group = false;
                    }
                }
                if (group)
                {
                    int level = _parser.GetDepth() - 2;
                    if (level >= 0 && _parser.GetName(level).Equals("{") && IsArrayItem(level))
                    {
                        int itemIndex = _parser.GetIndex(level - 1);
                        if (current == null)
                        {
                            if (itemIndex > 0)
                            {
                                ArrayList list = new ArrayList();
                                SetSize(list, itemIndex);
                                row[index] = list;
                                current = list;
                            }
                        }
                        else if (current is ArrayList)
                        {
                            ArrayList list = (ArrayList)current;
                            if (itemIndex > list.Count)
                            {
                                SetSize(list, itemIndex);
                            }
                        }
                        else
                        {
                            ArrayList list = new ArrayList();
                            list.Add((string)current);
                            if (itemIndex > list.Count)
                            {
                                SetSize(list, itemIndex);
                            }
                            row[index] = list;
                            current = list;
                        }
                    }
                }
            }
            if (current == null)
            {
                // A null stored earlier at this position is kept: the new value turns the slot
                // into [null, value], and the position leaves the null list.
                int nullIndex = _hasNullColumns ? _nullColumns.IndexOf(index) : -1;
                if (nullIndex >= 0)
                {
                    ArrayList list = new ArrayList();
                    list.Add(null);
                    list.Add(value);
                    row[index] = list;
                    _nullColumns.RemoveAt(nullIndex);
                    if (_nullColumns.Count == 0)
                    {
                        _hasNullColumns = false;
                    }
                }
                else
                {
                    row[index] = value;
                    if (value == null)
                    {
                        _nullColumns.Add(index);
                        _hasNullColumns = true;
                    }
                }
            }
            else if (current is ArrayList)
            {
                ((ArrayList)current).Add(value);
            }
            else
            {
                if (_keepFirstValue)
                {
                    return;
                }
                ArrayList list = new ArrayList();
                list.Add((string)current);
                list.Add(value);
                row[index] = list;
            }
            _value.Length = 0;
            _valueIsNull = true;
        }

        private static void SetSize(ArrayList list, int size)
        {
            while (list.Count < size)
            {
                list.Add(null);
            }
        }

        /// <summary>
        /// Acts only inside a row. At the row path it writes joined row values, closes the row on a
        /// named end (not on "]" or "}" of array items), and emits rows. At the child row path it
        /// writes joined child values and queues the child row. Returns whether either path
        /// matched.
        /// </summary>
        private bool EndRow(string c)
        {
            if (!_inRow)
            {
                return false;
            }
            string path = _genericPath.ToString();
            if (path.Equals(_rowPath))
            {
                if (_hasJoinedPaths)
                {
                    foreach (string column in _rowJoinedValues.Keys)
                    {
                        SetValue(column, _rowJoinedValues[column].ToString());
                    }
                    _rowJoinedValues.Clear();
                }
                if (path.EndsWith(c) && !string.IsNullOrEmpty(c))
                {
                    _inRow = false;
                }
                if (_childRows.Count > 0)
                {
                    if (_addRepeatElementName)
                    {
                        SetValue(_repeatElementName, _rowElementName);
                    }
                    // Each child row is merged onto a copy of the parent's values. Where both hold
                    // a value, they are combined into one list, so parent [7, null] and child
                    // [null, "a"] give [7, "a"].
                    for (int i = 0; i < _childRows.Count; i++)
                    {
                        ArrayList row = new ArrayList();
                        ArrayList childRow = (ArrayList)_childRows[i];
                        row.AddRange(_currentRow);
                        int count = childRow.Count;
                        if (count > _currentRow.Count)
                        {
                            SetSize(row, count);
                        }
                        for (int j = 0; j < count; j++)
                        {
                            if (row[j] == null)
                            {
                                row[j] = childRow[j];
                            }
                            else if (childRow[j] != null)
                            {
                                object existing = row[j];
                                if (existing is ArrayList)
                                {
                                    if (childRow[j] is ArrayList)
                                    {
                                        ((ArrayList)existing).AddRange((ArrayList)childRow[j]);
                                    }
                                    else
                                    {
                                        ((ArrayList)existing).Add((string)childRow[j]);
                                    }
                                }
                                else
                                {
                                    ArrayList list = new ArrayList();
                                    list.Add((string)existing);
                                    if (childRow[j] is ArrayList)
                                    {
                                        list.AddRange((ArrayList)childRow[j]);
                                    }
                                    else
                                    {
                                        list.Add((string)childRow[j]);
                                    }
                                    row[j] = list;
                                }
                            }
                        }
                        _rows.Add(row);
                    }
                    _childRows = new ArrayList();
                }
                else if (_includeParentRows || !_hasChildRowPaths)
                {
                    // The row is dropped when it has closed empty and the end is not "]", or when
                    // the row path is the base of the wildcard pattern.
                    if (!(!_inRow && _currentRow.Count <= 0 && !c.Equals("]") || !string.IsNullOrEmpty(_wildcardRowPath) && (_rowPath + "/*").Equals(_wildcardRowPath)))
                    {
                        if (_addRepeatElementName)
                        {
                            SetValue(_repeatElementName, _rowElementName);
                        }
                        _rows.Add(_currentRow);
                    }
                }
                _currentRow = new ArrayList();
                _nullColumns.Clear();
                _hasNullColumns = false;
                return true;
            }
            if (path.Equals(_childRowPath))
            {
                if (_hasJoinedPaths)
                {
                    foreach (string column in _childJoinedValues.Keys)
                    {
                        SetValue(column, _childJoinedValues[column].ToString());
                    }
                    _childJoinedValues.Clear();
                }
                // The child row closes only on its named end. An array item's "}" queues the child
                // row and keeps collecting.
                if (path.EndsWith(c))
                {
                    _inChildRow = false;
                    _childRowPath = "";
                }
                if (_inChildRow || _childRow.Count > 0)
                {
                    _childRows.Add(_childRow);
                    _childRow = new ArrayList();
                    _nullColumns.Clear();
                    _hasNullColumns = false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// A null c is the flush call from container ends, which skips writing a value. Otherwise
        /// the current position is turned into a path relative to _rawStartDepth and the value is
        /// added to the XML or JSON writer.
        /// </summary>
        private void WriteRaw(string c, bool isArrayValue)
        {
            int level = _parser.GetDepth() - 1;
            if (!(c == null || _lastEndDepth == level && _lastToken.Equals(c) && _lastArrayIndex >= 0))
            {
                _rawPath.Length = 0;
                // "{" frames add nothing. "[" frames become "/Row", except for a plain array value
                // at the current level. Names become "/name", "~empty~" when blank, and positive
                // indexes add "[n]".
                for (int i = _rawStartDepth; i <= level; i++)
                {
                    if (_parser.GetName(i).Equals("{"))
                    {
                        continue;
                    }
                    if (_parser.GetName(i).Equals("["))
                    {
                        if (!(i == level && !_parser.GetName(i - 1).Equals("[")))
                        {
                            _rawPath.Append("/Row");
                        }
                    }
                    else
                    {
                        _rawPath.Append("/");
                        if (string.IsNullOrEmpty(_parser.GetName(i)))
                        {
                            _rawPath.Append("~empty~");
                        }
                        else
                        {
                            _rawPath.Append(_parser.GetName(i));
                        }
                    }
                    if (_parser.GetIndex(i) > 0)
                    {
                        _rawPath.Append("[").Append(_parser.GetIndex(i)).Append("]");
                    }
                }
                if (_rawFormat == RAW_XML)
                {
                    _xmlWriter.Add(_rawPath.ToString(), _value.ToString());
                }
                else if (_rawFormat == RAW_JSON)
                {
                    if (isArrayValue)
                    {
                        if (!_rawPath.ToString().EndsWith("]"))
                        {
                            _rawPath.Append("[0]");
                        }
                        _jsonWriter.Add(_rawPath.ToString(), _value.ToString());
                    }
                    else if (_lastEnd.Equals("]") && _lastToken.Equals(c))
                    {
                        // A null right after an array or object end is skipped when the path has
                        // only one segment.
                        if (!(_valueIsNull && !(_rawPath.ToString().IndexOf('/', 1) > 0)))
                        {
                            _jsonWriter.Add(_rawPath.ToString() + "[0]", _valueIsNull ? null : _value.ToString());
                        }
                    }
                    else if (_lastEnd.Equals("}") && _lastToken.Equals(c))
                    {
                        if (!(_valueIsNull && !(_rawPath.ToString().IndexOf('/', 1) > 0)))
                        {
                            _jsonWriter.Add(_rawPath.ToString(), _valueIsNull ? null : _value.ToString());
                        }
                    }
                    else
                    {
                        _jsonWriter.Add(_rawPath.ToString(), _value.ToString());
                    }
                }
            }
            string genericPath = _genericPath.ToString();
            string wildcardPath = _wildcardPath.ToString();
            // When the capture's own root path ends, the writer's text becomes the column value,
            // with a literal "null" stored as null, the writer is reset, and capture stops.
            if (!_inRow || isArrayValue)
            {
                return;
            }
            if (_rawFormat == RAW_XML)
            {
                if (_rawPaths.ContainsKey(genericPath))
                {
                    string raw = _xmlWriter.ToString();
                    _xmlWriter.Reset();
                    SetValue(genericPath, raw.Equals("null") ? null : raw);
                    _capturingRaw = false;
                }
                else if (_rawPaths.ContainsKey(wildcardPath))
                {
                    string raw = _xmlWriter.ToString();
                    _xmlWriter.Reset();
                    SetValue(wildcardPath, raw.Equals("null") ? null : raw);
                    _capturingRaw = false;
                }
            }
            else if (_rawFormat == RAW_JSON)
            {
                if (_rawPaths.ContainsKey(genericPath))
                {
                    string raw = _jsonWriter.ToString();
                    _jsonWriter.Reset();
                    SetValue(genericPath, raw.Equals("null") ? null : raw);
                    _capturingRaw = false;
                }
                else if (_rawPaths.ContainsKey(wildcardPath))
                {
                    string raw = _jsonWriter.ToString();
                    _jsonWriter.Reset();
                    SetValue(wildcardPath, raw.Equals("null") ? null : raw);
                    _capturingRaw = false;
                }
            }
        }

        /// <summary>
        /// Restores all path buffers to the lengths recorded for the top level and pops it. The
        /// joined path is then rebuilt from the shortened path.
        /// </summary>
        private void Backtrack()
        {
            _genericPath.Length = _genericDepths[_depth];
            if (_trackIndexes)
            {
                _indexedPath.Length = _indexedDepths[_depth];
            }
            if (_hasWildcardRowPaths)
            {
                _wildcardPath.Length = _wildcardDepths[_depth];
            }
            _depth--;
            if (_hasJoinedPaths)
            {
                _joinedPath = _trackIndexes ? _indexedPath.ToString() : _genericPath.ToString();
            }
        }

        /// <summary>
        /// Doubles all three stacks, for example from 64 to 128 entries, copying levels 0 through
        /// _depth.
        /// </summary>
        private void GrowDepthArrays()
        {
            int size = _indexedDepths.Length * 2;
            int[] indexed = new int[size];
            int[] generic = new int[size];
            int[] wildcard = new int[size];
            for (int i = 0; i <= _depth; i++)
            {
                indexed[i] = _indexedDepths[i];
                generic[i] = _genericDepths[i];
                wildcard[i] = _wildcardDepths[i];
            }
            _indexedDepths = indexed;
            _genericDepths = generic;
            _wildcardDepths = wildcard;
        }

        public static string JsonPathToXPath(string path)
        {
            return JsonPathToXPath(path, false);
        }

        /// <summary>
        /// Only text starting with '$' is converted; anything else is returned unchanged.
        /// "$.a.b[2]" gives "/a/b[2]". "$['a']['b']" gives "/a/b", or "/[a]/[b]" when quoted names
        /// are kept.
        /// </summary>
        public static string JsonPathToXPath(string c, bool keepQuotedNames)
        {
            if (c.IndexOf('$') != 0)
            {
                return c;
            }
            c = c.Substring(1);
            StringBuilder result = new StringBuilder("/");
            bool quoted = false;
            char previous = '/';
            for (int i = 0; i < c.Length; i++)
            {
                if (c[i] == '.')
                {
                    if (quoted)
                    {
                        result.Append(".");
                    }
                    else if (result[result.Length - 1] != '/')
                    {
                        result.Append("/");
                    }
                }
                else if (c[i] == '[')
                {
                    if (c[i + 1] != '\'')
                    {
                        result.Append("[");
                    }
                    else if (keepQuotedNames)
                    {
                        if (i > 1 && c[i - 1] == ']')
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
                else if (c[i] == '\'')
                {
                    quoted = !quoted;
                }
                else if (c[i] == ']')
                {
                    if (!(previous == '\'' && !keepQuotedNames))
                    {
                        result.Append(']');
                    }
                }
                else
                {
                    result.Append(c[i]);
                }
                previous = c[i];
            }
            return result.ToString();
        }

        /// <summary>
        /// These events are ignored, so whitespace and comments never reach values.
        /// </summary>
        public void Ignorable(int code, string text)
        {
        }

        public void Comment(string text)
        {
        }

        public void Whitespace(string text)
        {
        }

        /// <summary>
        /// Returns the live dictionary, so callers see values added by later parsing.
        /// </summary>
        public Dictionary<string, List<string>> GetGlobalValues()
        {
            return _globalValues;
        }
    }
}
