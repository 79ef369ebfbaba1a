/*
 * Turns a stream of nested element-start, text and element-end calls into table rows. AddIndex
 * handles each element start: it pushes the local name onto the path buffers, decides whether a
 * row, a sub-row group or a fragment begins, and maps the element's attributes to columns.
 * BeginTable and Rename feed text into TextBuffer, and AddColumn handles the element end: it
 * stores that text under a column, closes groups and rows, and pops the path segment. Values reach
 * row lists through AddValue and SetColumnValue, indexed by NameIndex, and FlushRows passes
 * finished rows in RootNodes to NodeFactory and ElementSink. Start and end calls must nest
 * properly, and once LastError is set the handlers skip their work.
 */
using System;
using System.Collections;

namespace SqlFunctions
{
    internal class XmlRecordWriter :
        ITableWriter
    {
        public static string XmlPrefix = "xml";
        public static string JsonFormat = "json";

        private ExtraInfoMap xpathColumns;
        /// <summary>
        /// Column name to the values found for it outside any row; ApplyDefaults copies every one
        /// of these into each stored row.
        /// </summary>
        protected internal TypedHashtable<string, TypedList<string>> PendingTexts;
        /// <summary>
        /// Plain element paths whose start opens a row when no row is open.
        /// </summary>
        private NameSet rowPaths;
        /// <summary>
        /// Paths whose start opens a group: while GroupOpen, values go to CurrentValueNode, and
        /// each finished group becomes its own row merged with the enclosing row.
        /// </summary>
        private NameSet subRowPaths;
        private NameSet wildcardRowPaths;
        /// <summary>
        /// Paths whose values are joined with aggregateSeparator into one string instead of forming
        /// a list; an empty mapped value makes the plain path the key.
        /// </summary>
        private ExtraInfoMap aggregateColumns;
        private string aggregateSeparator;
        /// <summary>
        /// Path to column name for elements whose whole subtree is serialized into one value.
        /// </summary>
        private ExtraInfoMap fragmentColumns;
        /// <summary>
        /// Compared against FormatXml (0) and FormatJson (1) to choose the fragment builder.
        /// </summary>
        private int fragmentFormat;
        private static int FormatXml = 0;
        private static int FormatJson = 1;
        private bool namespaceAware;
        private bool inferColumns;
        private bool trackAltPath;
        private char pathSeparator;
        private string columnPrefix;
        /// <summary>
        /// When set, each stored text value also adds an entry under "xml:repeatElementOrder"
        /// naming the column it went to.
        /// </summary>
        private bool trackElementOrder;
        private bool includeRowName;
        private string rowNameColumn;
        private bool lowerCaseNames;
        /// <summary>
        /// When positive, rows are flushed as soon as RootNodes holds this many, and the flushed
        /// rows are cleared.
        /// </summary>
        private int batchSize;
        /// <summary>
        /// Decides in GetColumnName whether "[" and "]" stay in names or turn into a separator and
        /// nothing.
        /// </summary>
        private bool bracketsAsSeparators;
        private bool emitParentRows;
        private bool trackWildcards;
        /// <summary>
        /// When set, a second value for a filled column is dropped instead of turning the slot into
        /// a list.
        /// </summary>
        private bool keepFirstValue;
        private ExtraInfoMap elementColumns;
        /// <summary>
        /// Column key to slot index in each row list; SetColumnValue adds unknown keys, so the
        /// index grows as new columns appear.
        /// </summary>
        protected internal ExtraInfoMap NameIndex;
        /// <summary>
        /// Finished rows, each an ObjectList whose slots follow NameIndex.
        /// </summary>
        protected internal ObjectList RootNodes;
        /// <summary>
        /// Finished groups waiting for the enclosing row to end, when they are merged and emitted.
        /// </summary>
        protected internal ObjectList PendingNodes;
        /// <summary>
        /// The row being filled while InRow and not GroupOpen.
        /// </summary>
        protected internal ObjectList CurrentNode;
        /// <summary>
        /// The group row being filled while GroupOpen.
        /// </summary>
        protected internal ObjectList CurrentValueNode;
        /// <summary>
        /// Text of the current element; cleared at every element start and end, so text before a
        /// child element is not kept.
        /// </summary>
        protected internal TextBuilder TextBuffer;
        /// <summary>
        /// Path with "[n]" repeat indices added by UpdateRepeatIndex; kept only while trackAltPath
        /// is set.
        /// </summary>
        protected internal TextBuilder AltBuffer;
        /// <summary>
        /// Plain "/a/b" path of the current element.
        /// </summary>
        protected internal TextBuilder PathBuffer;
        protected internal TextBuilder KeyBuffer;
        /// <summary>
        /// AltDepths, PathDepths and KeyDepths hold, for each depth, the buffer position taken
        /// before that depth's segment was pushed, so AddColumn can restore it.
        /// </summary>
        protected internal int[] AltDepths;
        protected internal int[] PathDepths;
        protected internal int[] KeyDepths;
        /// <summary>
        /// Current nesting level and index into the three depth arrays; 0 before the first element.
        /// </summary>
        private int depth;
        private ExtraInfoMap aggregateExclusions;
        protected internal string CurrentPrefix;
        private string aggregatePath;
        /// <summary>
        /// Plain path of the element that opened the current row; the row closes when an element
        /// with this path ends.
        /// </summary>
        protected internal string CurrentPath;
        /// <summary>
        /// Path of the element that opened the current group.
        /// </summary>
        protected internal string PendingPath;
        protected internal string PendingOrder;
        protected internal bool InRow;
        protected internal bool GroupOpen;
        /// <summary>
        /// Aggregated values found outside any row; ApplyDefaults writes them into every row.
        /// </summary>
        internal TypedHashtable<string, TextBuilder> GroupBuffers;
        /// <summary>
        /// Aggregated values found inside a row but outside a group; they are written into
        /// CurrentNode when the row ends.
        /// </summary>
        internal TypedHashtable<string, TextBuilder> RepeatBuffers;
        /// <summary>
        /// Aggregated values found inside a group; they are written into CurrentValueNode when the
        /// group ends.
        /// </summary>
        internal TypedHashtable<string, TextBuilder> AttrBuffers;
        private string attributePredicate;
        private bool inFragment;
        private XPathXmlWriter xmlFragment;
        private XPathJsonBuilder jsonFragment;
        private TextBuilder fragmentPath;
        /// <summary>
        /// fragmentPath positions, one pushed per element inside a fragment and popped at its end.
        /// </summary>
        protected internal TypedList<int> DepthStack;
        /// <summary>
        /// One map per nesting level counting how often each child name has appeared, which gives
        /// the repeat index.
        /// </summary>
        protected internal ExpressionList<ExtraInfoMap> ScopeStack;
        protected internal int ScopeDepth;
        /// <summary>
        /// Attribute count of the current element, read from NameGenerator at each start.
        /// </summary>
        protected internal int PathCount;
        /// <summary>
        /// Zero-based occurrence number of the current element among same-named siblings; 0 for the
        /// first and for row or group elements.
        /// </summary>
        protected internal int RepeatIndex;
        protected internal bool UsePrefixes;
        private string rowElementName;
        /// <summary>
        /// Paths that had at least one child element start, recorded only when trackWildcards and
        /// inferColumns are both set.
        /// </summary>
        private ExtraInfoMap wildcardPaths;
        private bool useSubRows;
        private bool useWildcardPaths;
        private bool useXPathColumns;
        private bool useElementColumns;
        private bool useFragmentColumns;
        private bool useAggregateColumns;
        private bool matchAttributePredicates;
        private bool defaultsApplied;
        /// <summary>
        /// Output name to slot index; when two keys map to the same name, the first one enumerated
        /// keeps it.
        /// </summary>
        private ExtraInfoMap columnIndexes;
        protected internal ElementFactory NodeFactory;
        internal EventForwarder NameGenerator;
        protected internal IElementSink ElementSink;
        /// <summary>
        /// First error caught; while it is set, the handlers skip their work.
        /// </summary>
        protected internal Exception LastError;
        internal ExpressionList<Binding> NodeBatch;
        /// <summary>
        /// Slots in the current row or group that were set to an explicit null, so a later value is
        /// kept beside the null rather than taking its place.
        /// </summary>
        internal TypedList<int> FreeSlots;
        internal bool HasFreeSlot;

        /// <summary>
        /// namespaceAware decides both how BuildColumnIndexes shapes names and whether FlushRows
        /// hands over the whole row or a per-name map.
        /// </summary>
        public bool IsNamespaceAware()
        {
            bool aware = namespaceAware;
            return aware;
        }

        /// <summary>
        /// For each column key in NameIndex, the output name comes from the first enabled map that
        /// holds the key (xpath, element, fragment, aggregate), otherwise the key itself, and is
        /// then shaped and stored with its slot index.
        /// </summary>
        private ExtraInfoMap BuildColumnIndexes()
        {
            ListEnumerator enumerator = NameIndex.q();
            int num;
            int num2;
            while (enumerator.HasMore())
            {
                string xqName = (string)enumerator.NextItem();
                num = (int)NameIndex.l(xqName);
                string str2;
                if (useXPathColumns && xpathColumns.ContainsKey(xqName))
                {
                    str2 = (string)xpathColumns.l(xqName);
                }
                else if (useElementColumns && elementColumns.ContainsKey(xqName))
                {
                    str2 = (string)elementColumns.l(xqName);
                }
                else if (useFragmentColumns && this.fragmentColumns.ContainsKey(xqName))
                {
                    str2 = (string)this.fragmentColumns.l(xqName);
                }
                else if (useAggregateColumns && aggregateColumns.ContainsKey(xqName))
                {
                    str2 = (string)aggregateColumns.l(xqName);
                }
                else
                {
                    str2 = xqName;
                }
                // Names are passed through ToSnakeCase only when not namespace-aware; lowercasing
                // below happens only when namespace-aware.
                if (!IsNamespaceAware())
                {
                    // IndexOf returns -1 for no '@' and 0 for a leading one, and both cases
                    // convert the whole name; otherwise each part between '@' signs is converted
                    // and the parts are joined again with '@'.
                    if (str2.IndexOf('@') <= 0)
                    {
                        str2 = Utilities.ToSnakeCase(str2);
                    }
                    else
                    {
                        string[] strArray = Utilities.SplitString(str2, "@");
                        TextBuilder dnd2 = new TextBuilder();
                        for (num2 = 0; num2 < strArray.Length; num2++)
                        {
                            dnd2.TO(Utilities.ToSnakeCase(strArray[num2]));
                            if (num2 < (strArray.Length - 1))
                            {
                                dnd2.TO("@");
                            }
                        }
                        str2 = dnd2.ToString();
                    }
                }
                // The prefix is added only when columnPrefix is set and the name has no ':' yet,
                // so prefix "x" turns "a@b" into "x:a@b" but leaves "y:a" alone.
                if (!(Utilities.IsNullOrEmpty(columnPrefix) || (0 <= str2.IndexOf(':'))))
                {
                    str2 = (columnPrefix + ":") + str2;
                }
                if (lowerCaseNames && this.IsNamespaceAware())
                {
                    str2 = str2.ToLower();
                }
                // columnIndexes is a field, so names from earlier flushes stay, and a name seen
                // again keeps its first index.
                if (!this.columnIndexes.ContainsKey(str2))
                {
                    this.columnIndexes.a(str2, num);
                }
            }
            return this.columnIndexes;
        }

        /// <summary>
        /// Copies values collected outside rows into every row in RootNodes; defaultsApplied keeps
        /// this to once per batch and is cleared by FlushRows only when batchSize is positive.
        /// </summary>
        private void ApplyDefaults()
        {
            if (!this.defaultsApplied)
            {
                int num2;
                for (num2 = 0; num2 < RootNodes.GetCount(); num2++)
                {
                    // Each stored value goes through SetColumnValue, so several outside values for
                    // one column form a list in every row unless keepFirstValue is set.
                    ListEnumerator enumerator2 = PendingTexts.GetKeyList();
                    while (enumerator2.HasMore())
                    {
                        string conf = (string)enumerator2.NextItem();
                        // The enumerator is disposed in finally when it implements IDisposable,
                        // which is what a foreach loop would do.
                        System.Collections.IEnumerator enumerator3 = PendingTexts.Get(conf).GetEnumerator();
                        try
                        {
                            while (enumerator3.MoveNext())
                            {
                                string str3 = (string)enumerator3.Current;
                                SetColumnValue((ObjectList)RootNodes.PeekAt(num2), conf, str3);
                            }
                        }
                        finally
                        {
                            IDisposable disposable = enumerator3 as IDisposable;
                            if (disposable != null)
                            {
                                disposable.Dispose();
                            }
                        }
                    }
                    // GroupBuffers values are already joined with aggregateSeparator, so each adds
                    // one string per row.
                    if (useAggregateColumns)
                    {
                        enumerator2 = GroupBuffers.GetKeyList();
                        while (enumerator2.HasMore())
                        {
                            string str4 = (string)enumerator2.NextItem();
                            SetColumnValue((ObjectList)RootNodes.PeekAt(num2), str4, GroupBuffers.Get(str4).ToString());
                        }
                    }
                }
                this.defaultsApplied = true;
            }
        }

        /// <summary>
        /// Batch mode needs both a sink and a positive batchSize; rows are then collected into
        /// NodeBatch and handed over in one ElementSink.J call.
        /// </summary>
        private void FlushRows()
        {
            bool flag = (ElementSink != null) && (batchSize > 0);
            // Defaults run first because SetColumnValue may add new keys to NameIndex, and
            // BuildColumnIndexes must see those keys to give them output names.
            ApplyDefaults();
            ExtraInfoMap n = BuildColumnIndexes();
            if (flag)
            {
                NodeBatch = new ExpressionList<Binding>();
            }
            for (int i = 0; i < RootNodes.GetCount(); i++)
            {
                Binding item;
                if (flag)
                {
                    item = NodeFactory.pw();
                }
                else
                {
                    item = NodeFactory.pe();
                }
                // When namespace-aware, the whole row list and the name-to-index map go to the
                // item; otherwise a map of output name to value is built per row.
                if (this.IsNamespaceAware())
                {
                    item.pZ(true);
                    item.Ts((ObjectList)RootNodes.PeekAt(i));
                    item.TG(n);
                }
                else
                {
                    Binding xqXdmMap = NodeFactory.pw();
                    ListEnumerator enumerator = n.q();
                    ObjectList row = (ObjectList)RootNodes.PeekAt(i);
                    int num3 = row.GetCount();
                    while (enumerator.HasMore())
                    {
                        string str = (string)enumerator.NextItem();
                        int num4 = (int)n.l(str);
                        // Rows stored before later columns appeared are shorter than NameIndex, so
                        // slots at or past the row's count are skipped.
                        if (num4 < num3)
                        {
                            // A slot holding a list (several values) goes through rc, a single
                            // value through rs.
                            if (row.PeekAt(num4) is ObjectList)
                            {
                                xqXdmMap.rc(str, (ObjectList)row.PeekAt(num4));
                            }
                            else
                            {
                                xqXdmMap.rs(str, (string)row.PeekAt(num4));
                            }
                        }
                    }
                    item.pY(xqXdmMap);
                }
                // With no sink, NodeFactory.pQ is called per row; with a sink but no batching,
                // ElementSink.k gets NodeFactory once per row.
                if (ElementSink == null)
                {
                    NodeFactory.pQ();
                }
                else if (flag)
                {
                    NodeBatch.Add(item);
                }
                else
                {
                    ElementSink.k(NodeFactory);
                }
            }
            if (flag)
            {
                ElementSink.J(NodeBatch);
            }
            // With batchSize 0 the rows stay in RootNodes and defaultsApplied stays true, so a
            // later flush sees them again without applying defaults twice.
            if (batchSize > 0)
            {
                RootNodes.Clear();
                this.defaultsApplied = false;
            }
        }

        /// <summary>
        /// Works out the repeat index of an element at its start and, from the second occurrence
        /// on, appends "[n]" to AltBuffer and fragmentPath. For
        /// &lt;a&gt;&lt;b/&gt;&lt;b/&gt;&lt;/a&gt; with trackAltPath, the first b gets 0 and the
        /// second gets 1, giving "/a/b[1]".
        /// </summary>
        private void UpdateRepeatIndex(string name)
        {
            // ScopeDepth counts levels entered; the map at index ScopeDepth - 1 counts children at
            // this level, and AddColumn decrements it under the same conditions.
            this.ScopeDepth++;
            int count = this.ScopeStack.GetCount();
            if (count < this.ScopeDepth)
            {
                this.ScopeStack.Add(new ExtraInfoMap());
            }
            else if (this.ScopeDepth < count)
            {
                int num2;
                for (num2 = this.ScopeDepth; num2 < count; num2++)
                {
                    this.ScopeStack.GetAt(num2).Clear();
                }
            }
            string str = trackAltPath ? this.AltBuffer.ToString() : this.PathBuffer.ToString();
            // The row element itself and group elements always get index 0, so repeated rows do
            // not carry "[n]" in their paths.
            if (str.Equals(this.CurrentPath) || this.subRowPaths.Contains(str))
            {
                this.RepeatIndex = 0;
            }
            else
            {
                // With prefixes, "p:item" and "q:item" are counted apart.
                if (this.UsePrefixes)
                {
                    name = (this.CurrentPrefix + ":") + name;
                }
                int num3 = 0;
                ExtraInfoMap xqMap = this.ScopeStack.GetAt(this.ScopeDepth - 1);
                // The first sighting stores 0 and each later one adds 1, so the third same-named
                // sibling gets 2.
                if (xqMap.ContainsKey(name))
                {
                    num3 = (int)xqMap.l(name);
                    num3 += 1;
                    xqMap.a(name, num3);
                }
                else
                {
                    xqMap.a(name, num3);
                }
                this.RepeatIndex = num3;
                if (this.RepeatIndex >= 1)
                {
                    if (trackAltPath)
                    {
                        this.AltBuffer.TO("[").TO(this.RepeatIndex).TO("]");
                    }
                    if (this.inFragment)
                    {
                        this.fragmentPath.TO("[").TO(this.RepeatIndex).TO("]");
                    }
                }
            }
        }

        /// <summary>
        /// Builds an inferred column name from the part of the path below the row (or group)
        /// element, turning separators into pathSeparator; callers pass "/" as the fallback used
        /// when no deeper part exists.
        /// </summary>
        private string GetColumnName(string result)
        {
            if (this.GroupOpen)
            {
                // The offset passed to StringUtil.g is CurrentPath's length plus one for the '/'
                // after it, with no extra when CurrentPath is the root "/".
                if (this.PendingPath.Length <= this.PathBuffer.W())
                {
                    result = StringUtil.g(this.PathBuffer, this.CurrentPath.Length + (this.CurrentPath.Equals("/") ? 0 : 1));
                }
            }
            else if (this.InRow)
            {
                int length = this.CurrentPath.Length;
                if ((length == 1) && this.CurrentPath.Equals("/"))
                {
                    // With the row at "/" there is no following '/' to skip, so the offset is just
                    // the length.
                    result = trackAltPath ? StringUtil.g(this.AltBuffer, length) : StringUtil.g(this.PathBuffer, length);
                }
                else if (length < (trackAltPath ? this.AltBuffer.W() : this.PathBuffer.W()))
                {
                    result = trackAltPath ? StringUtil.g(this.AltBuffer, length + 1) : StringUtil.g(this.PathBuffer, length + 1);
                }
            }
            char[] chArray = new char[result.Length];
            int num2 = 0;
            int index = 0;
            while (index < result.Length)
            {
                char ch = result[index];
                // Example with pathSeparator '_': "/item[2]/name" becomes "_item_2_name"; with
                // bracketsAsSeparators it becomes "_item[2]_name". '.' is always dropped.
                if ((ch == '/') || ((ch == '[') && !bracketsAsSeparators))
                {
                    chArray[num2++] = this.pathSeparator;
                }
                else if ((ch == '.') || ((ch == ']') && !bracketsAsSeparators))
                {
                }
                else
                {
                    chArray[num2++] = ch;
                }
                index++;
            }
            // Only num2 characters were written, so the dropped characters do not leave gaps in
            // the string.
            return new string(chArray, 0, num2);
        }

        /// <summary>
        /// Text for the current element; an exception here is stored in LastError instead of being
        /// thrown.
        /// </summary>
        public void BeginTable(string text)
        {
            if (this.LastError == null)
            {
                try
                {
                    this.TextBuffer.TO(text);
                }
                catch (Exception exception)
                {
                    this.LastError = exception;
                }
            }
        }

        /// <summary>
        /// Handles an element start: pushes the name onto every active path, opens a row, group or
        /// fragment when the path matches, then stores each attribute under the first rule that
        /// fits.
        /// </summary>
        public void AddIndex(string namespaceUri, string localName, string qualifiedName, bool isEmpty)
        {
            if (this.LastError == null)
            {
                // Growing before depth++ keeps index depth + 1 inside the arrays: when depth
                // equals Length - 1, the next level would fall off the end.
                if (this.depth == (this.AltDepths.Length - 1))
                {
                    this.GrowDepthArrays();
                }
                // The prefix is the part of qualifiedName before the first ':', and a colon at
                // position 0 is ignored; CurrentPrefix is only cleared at element end.
                if (this.UsePrefixes)
                {
                    int index = qualifiedName.IndexOf(':');
                    if (index > 0)
                    {
                        this.CurrentPrefix = StringUtil.h(qualifiedName, 0, index);
                    }
                }
                int length = localName.IndexOf(':');
                if (length > 0)
                {
                    localName = StringUtil.u(localName, length + 1);
                }
                try
                {
                    // The key is the parent's path, taken before this element's segment is pushed,
                    // so wildcardPaths ends up holding paths of elements that have child elements.
                    if (this.trackWildcards && this.inferColumns)
                    {
                        string key = trackAltPath ? this.AltBuffer.ToString() : this.PathBuffer.ToString();
                        if (!this.wildcardPaths.Contains(key))
                        {
                            this.wildcardPaths.a(key, "");
                        }
                    }
                    string str2 = "";
                    if (this.useWildcardPaths)
                    {
                        str2 = (trackAltPath ? this.AltBuffer.ToString() : this.PathBuffer.ToString()) + "/*";
                    }
                    this.depth++;
                    this.PathCount = this.NameGenerator.GetItemCount();
                    // The position is saved before "/" + localName is added, so AddColumn can pass
                    // it back to PathBuffer.h and drop exactly this segment.
                    this.PathDepths[this.depth] = this.PathBuffer.W();
                    this.PathBuffer.TO("/").TO(localName);
                    if (this.trackAltPath)
                    {
                        this.AltDepths[this.depth] = this.AltBuffer.W();
                        this.AltBuffer.TO("/").TO(localName);
                    }
                    if (this.useWildcardPaths)
                    {
                        this.KeyDepths[this.depth] = this.KeyBuffer.W();
                        this.KeyBuffer.TO("/").TO(localName);
                    }
                    if (this.inFragment)
                    {
                        this.DepthStack.Add(this.fragmentPath.W());
                        this.fragmentPath.TO("/").TO(this.UsePrefixes ? this.CurrentPrefix + ":" : "").TO(localName);
                    }
                    if (this.useAggregateColumns)
                    {
                        this.aggregatePath = trackAltPath ? this.AltBuffer.ToString() : this.PathBuffer.ToString();
                    }
                    // When a fragment opens at this element and trackAltPath is off, inFragment is
                    // still false here, so the call below at fragment start does the counting
                    // instead; the two calls never both run for one element.
                    if (this.trackAltPath || this.inFragment)
                    {
                        this.UpdateRepeatIndex(localName);
                    }
                    string str3 = this.PathBuffer.ToString();
                    // Row starts are only checked while no row is open, so a row path nested
                    // inside a row does not start a second row.
                    if (!this.InRow)
                    {
                        if (this.useWildcardPaths && this.wildcardRowPaths.Contains(str2))
                        {
                            this.PendingOrder = str2;
                            this.KeyBuffer.h(0);
                            this.KeyDepths = new int[this.AltDepths.Length];
                            for (int i = 0; i <= this.depth; i++)
                            {
                                this.KeyDepths[i] = this.AltDepths[i];
                            }
                            this.KeyBuffer.TO(str2);
                            this.CurrentPath = str3;
                            this.RepeatIndex = 0;
                            this.InRow = true;
                            this.rowElementName = localName;
                        }
                        else if (this.rowPaths.Contains(str3) || (trackAltPath && this.rowPaths.Contains(this.AltBuffer.ToString())))
                        {
                            this.InRow = true;
                            this.rowElementName = localName;
                            this.CurrentPath = str3;
                            this.AltBuffer.h(0);
                            this.AltBuffer.TO(str3);
                            this.RepeatIndex = 0;
                        }
                    }
                    // A group can open whether or not a row is open; its values go to
                    // CurrentValueNode until the element with PendingPath ends.
                    if (this.useSubRows && this.subRowPaths.Contains(str3))
                    {
                        this.GroupOpen = true;
                        this.PendingPath = str3;
                        this.RepeatIndex = 0;
                    }
                    // A fragment opens only inside a row and never nests; the match is on the
                    // plain path or on the wildcard KeyBuffer.
                    if (this.useFragmentColumns && (!this.inFragment && this.InRow))
                    {
                        if (this.fragmentColumns.ContainsKey(str3) || this.fragmentColumns.ContainsKey(this.KeyBuffer.ToString()))
                        {
                            this.inFragment = true;
                            this.fragmentPath.h(0);
                            this.DepthStack.Clear();
                            this.DepthStack.Add(this.fragmentPath.W());
                            this.fragmentPath.TO("/").TO(this.UsePrefixes ? this.CurrentPrefix + ":" : "").TO(localName);
                            if (!this.trackAltPath)
                            {
                                this.UpdateRepeatIndex(localName);
                            }
                            // The builder for the chosen format is made once and then reset for
                            // each new fragment.
                            if (this.fragmentFormat == FormatXml)
                            {
                                if (this.xmlFragment == null)
                                {
                                    this.xmlFragment = new XPathXmlWriter();
                                }
                                else
                                {
                                    this.xmlFragment.Reset();
                                }
                                this.xmlFragment.SetIncludeDeclaration(false);
                            }
                            else if (this.fragmentFormat == FormatJson)
                            {
                                if (this.jsonFragment == null)
                                {
                                    this.jsonFragment = new XPathJsonBuilder();
                                }
                                else
                                {
                                    this.jsonFragment.Reset();
                                }
                                this.jsonFragment.SetRowMode(true);
                            }
                        }
                    }
                    // For each attribute, str5 is the alt path with "@name", s the plain path with
                    // "@name", and str7 the aggregate path with "@name"; GetItemType(j) is what
                    // gets stored as the attribute's value.
                    this.attributePredicate = "";
                    for (int j = 0; j < this.PathCount; j++)
                    {
                        string str6;
                        string key = null;
                        string str5 = ((trackAltPath ? this.AltBuffer.ToString() : str3) + "@") + this.NameGenerator.GetItemName(j);
                        string s = str3 + "@" + this.NameGenerator.GetItemName(j);
                        string str7 = this.useAggregateColumns ? (this.aggregatePath + "@") + this.NameGenerator.GetItemName(j) : "";
                        if (this.useXPathColumns && xpathColumns.ContainsKey(str5))
                        {
                            // Outside a row the value goes into PendingTexts under the mapped
                            // column name and key is reset so nothing is stored now; inside a row
                            // the path itself becomes the column key.
                            if (!this.InRow)
                            {
                                key = (string)xpathColumns.l(str5);
                                if (!this.PendingTexts.ContainsKey(key))
                                {
                                    this.PendingTexts.Replace(key, new TypedList<string>());
                                }
                                this.PendingTexts.Get(key).Add(this.NameGenerator.GetItemType(j));
                                key = null;
                            }
                            else
                            {
                                key = str5;
                            }
                        }
                        else if ((this.useXPathColumns && this.GroupOpen) && xpathColumns.ContainsKey(str3))
                        {
                            key = s;
                        }
                        else
                        {
                            // Aggregated attribute values are joined with aggregateSeparator in
                            // the buffer for the current scope, e.g. "a" then "b" with ";" gives
                            // "a;b"; key falls back to s when the value stored for str7 is null or
                            // empty.
                            if (this.useAggregateColumns && (aggregateColumns.ContainsKey(str7) || (aggregateColumns.ContainsKey(s) && !aggregateExclusions.ContainsKey(s))))
                            {
                                key = str7;
                                if (Utilities.IsNullOrEmpty((string)aggregateColumns.l(str7)))
                                {
                                    key = s;
                                }
                                if (this.GroupOpen)
                                {
                                    if (this.AttrBuffers.ContainsKey(key))
                                    {
                                        this.AttrBuffers.Get(key).TO(this.aggregateSeparator).TO(this.NameGenerator.GetItemType(j));
                                    }
                                    else
                                    {
                                        this.AttrBuffers.Replace(key, new TextBuilder(this.NameGenerator.GetItemType(j)));
                                    }
                                }
                                else if (this.InRow)
                                {
                                    if (this.RepeatBuffers.ContainsKey(key))
                                    {
                                        this.RepeatBuffers.Get(key).TO(this.aggregateSeparator).TO(this.NameGenerator.GetItemType(j));
                                    }
                                    else
                                    {
                                        this.RepeatBuffers.Replace(key, new TextBuilder(this.NameGenerator.GetItemType(j)));
                                    }
                                }
                                else if (this.GroupBuffers.ContainsKey(key))
                                {
                                    this.GroupBuffers.Get(key).TO(this.aggregateSeparator).TO(this.NameGenerator.GetItemType(j));
                                }
                                else
                                {
                                    this.GroupBuffers.Replace(key, new TextBuilder(this.NameGenerator.GetItemType(j)));
                                }
                                key = null;
                            }
                            else if (this.inferColumns && this.InRow)
                            {
                                key = this.GetColumnName("/") + "@" + this.NameGenerator.GetItemName(j);
                                if (this.UsePrefixes && !Utilities.IsNullOrEmpty(this.CurrentPrefix))
                                {
                                    key = (this.CurrentPrefix + ":") + key;
                                }
                            }
                        }
                        if (key != null)
                        {
                            // Inside a fragment, attributes go only to XML fragments at
                            // fragmentPath + "@name"; JSON fragments get no attribute values.
                            if (this.inFragment)
                            {
                                if (fragmentFormat == FormatXml)
                                {
                                    AddFragmentValue((this.fragmentPath.ToString() + "@") + this.NameGenerator.GetItemName(j), this.NameGenerator.GetItemType(j));
                                }
                            }
                            else
                            {
                                this.AddValue(key, this.NameGenerator.GetItemType(j));
                            }
                        }
                        // The last attribute whose "[@name=value]" path is in xpathColumns wins;
                        // attributePredicate was reset to "" before the loop.
                        if (this.matchAttributePredicates)
                        {
                            string[] textArray1 = new string[] { "[@", this.NameGenerator.GetItemName(j), "=", this.NameGenerator.GetItemType(j), "]" };
                            str6 = string.Concat(textArray1);
                            str5 = (trackAltPath ? this.AltBuffer.ToString() : str3) + str6;
                            s = str3 + str6;
                            if (xpathColumns.ContainsKey(str5) || xpathColumns.ContainsKey(s))
                            {
                                this.attributePredicate = str6;
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    this.LastError = exception;
                }
                // Runs even after an error, so text gathered before this start is dropped.
                this.TextBuffer.h(0);
            }
        }

        /// <summary>
        /// Handles an element end: finds a column for the gathered text, closes the row or group
        /// this element opened, then pops its path segment and checks that the name matches the
        /// start.
        /// </summary>
        public void AddColumn(string namespaceUri, string localName, string qualifiedName, bool isEmpty)
        {
            if (this.LastError == null)
            {
                string str2;
                // Mirrors the ScopeDepth increment in UpdateRepeatIndex.
                if (trackAltPath || inFragment)
                {
                    this.ScopeDepth--;
                }
                if (localName.IndexOf(':') > 0)
                {
                    localName = StringUtil.u(localName, localName.IndexOf(':') + 1);
                }
                // Both paths still include the ending element at this point.
                string str = this.PathBuffer.ToString();
                if (trackAltPath)
                {
                    str2 = this.AltBuffer.ToString();
                }
                else
                {
                    str2 = str;
                }
                string str3 = "";
                try
                {
                    string key = null;
                    // Column keys are tried in order: xpath by alt path, element columns,
                    // aggregation, group xpath, wildcard key, attribute predicate, then an
                    // inferred name.
                    if (this.useXPathColumns && xpathColumns.ContainsKey(str2))
                    {
                        // Inside a row the path is the key; outside, ResolveMapping parks the text
                        // in PendingTexts and returns null so nothing is stored in a row now.
                        key = ResolveMapping(xpathColumns, str2);
                        if (this.trackElementOrder)
                        {
                            str3 = (string)xpathColumns.l(str2);
                        }
                    }
                    else if (this.useElementColumns && elementColumns.ContainsKey(str))
                    {
                        key = ResolveMapping(elementColumns, str);
                        if (this.trackElementOrder)
                        {
                            str3 = (string)elementColumns.l(str);
                        }
                    }
                    else if (this.useAggregateColumns && (aggregateColumns.ContainsKey(this.aggregatePath) || (aggregateColumns.ContainsKey(str) && !aggregateExclusions.ContainsKey(str))))
                    {
                        key = this.aggregatePath;
                        if (Utilities.IsNullOrEmpty((string)aggregateColumns.l(this.aggregatePath)))
                        {
                            key = str;
                        }
                        if (this.GroupOpen)
                        {
                            if (this.AttrBuffers.ContainsKey(key))
                            {
                                this.AttrBuffers.Get(key).TO(this.aggregateSeparator).TO(this.TextBuffer.ToString());
                            }
                            else
                            {
                                this.AttrBuffers.Replace(key, new TextBuilder(this.TextBuffer.ToString()));
                            }
                        }
                        else if (this.InRow)
                        {
                            if (this.RepeatBuffers.ContainsKey(key))
                            {
                                this.RepeatBuffers.Get(key).TO(this.aggregateSeparator).TO(this.TextBuffer.ToString());
                            }
                            else
                            {
                                this.RepeatBuffers.Replace(key, new TextBuilder(this.TextBuffer.ToString()));
                            }
                        }
                        else if (this.GroupBuffers.ContainsKey(key))
                        {
                            this.GroupBuffers.Get(key).TO(this.aggregateSeparator).TO(this.TextBuffer.ToString());
                        }
                        else
                        {
                            this.GroupBuffers.Replace(key, new TextBuilder(this.TextBuffer.ToString()));
                        }
                        key = null;
                    }
                    else if (this.useXPathColumns && (this.GroupOpen && xpathColumns.ContainsKey(str)))
                    {
                        key = str;
                        if (this.trackElementOrder)
                        {
                            str3 = (string)xpathColumns.l(str);
                        }
                    }
                    else if ((this.useXPathColumns && (this.InRow && !Utilities.IsNullOrEmpty(this.PendingOrder))) && xpathColumns.ContainsKey(this.KeyBuffer.ToString()))
                    {
                        key = this.KeyBuffer.ToString();
                        if (this.trackElementOrder)
                        {
                            str3 = (string)xpathColumns.l(this.KeyBuffer.ToString());
                        }
                    }
                    else if (this.matchAttributePredicates && (xpathColumns.ContainsKey(str2 + this.attributePredicate) || xpathColumns.ContainsKey(str + this.attributePredicate)))
                    {
                        if (xpathColumns.ContainsKey(str2 + this.attributePredicate))
                        {
                            key = ResolveMapping(xpathColumns, str2 + this.attributePredicate);
                            if (this.trackElementOrder)
                            {
                                str3 = (string)xpathColumns.l(str2 + this.attributePredicate);
                            }
                        }
                        else
                        {
                            key = ResolveMapping(xpathColumns, str + this.attributePredicate);
                            if (this.trackElementOrder)
                            {
                                str3 = (string)xpathColumns.l(str + this.attributePredicate);
                            }
                        }
                    }
                    else if (this.inferColumns && this.InRow)
                    {
                        string str4;
                        // With trackWildcards, elements that had child elements get no inferred
                        // text column of their own.
                        if (!this.trackWildcards || !this.wildcardPaths.ContainsKey(str2))
                        {
                            key = this.GetColumnName("/");
                            if (this.TextBuffer.W() > 0)
                            {
                                // str4 is "[n]" or "_n" for the current repeat index, and that
                                // many trailing characters are cut from the key, so "a_b_2" with
                                // "_2" becomes "a_b"; index 0 leaves the key alone.
                                str4 = this.bracketsAsSeparators ? "[" + Utilities.IntToString(this.RepeatIndex) + "]" : "_" + Utilities.IntToString(this.RepeatIndex);
                                if (this.RepeatIndex > 0)
                                {
                                    key = StringUtil.h(key, 0, key.Length - str4.Length);
                                }
                            }
                            if (this.UsePrefixes && !Utilities.IsNullOrEmpty(this.CurrentPrefix))
                            {
                                key = (this.CurrentPrefix + ":") + key;
                            }
                            if (this.trackElementOrder)
                            {
                                str3 = key;
                            }
                        }
                    }
                    // Inside a fragment the text goes into the fragment builder instead of the
                    // row, and AddFragmentValue may close the fragment here.
                    if (this.inFragment)
                    {
                        AddFragmentValue(this.fragmentPath.ToString(), this.TextBuffer.ToString());
                    }
                    else if (key != null)
                    {
                        this.AddValue(key, this.TextBuffer.ToString());
                        if (this.trackElementOrder)
                        {
                            this.AddValue("xml:repeatElementOrder", str3);
                        }
                    }
                    // The row ends when the element whose plain path opened it ends; aggregated
                    // row values are written first so they belong to this row.
                    if (this.InRow && str.Equals(this.CurrentPath))
                    {
                        ListEnumerator enumerator = this.RepeatBuffers.GetKeyList();
                        while (enumerator.HasMore())
                        {
                            string str6 = (string)enumerator.NextItem();
                            this.AddValue(str6, this.RepeatBuffers.Get(str6).ToString());
                        }
                        this.RepeatBuffers.Clear();
                        this.InRow = false;
                        // With pending groups, each group becomes a row built from the outer row's
                        // values plus the group's, so the outer row is not emitted on its own.
                        if (this.PendingNodes.GetCount() > 0)
                        {
                            // The row name goes into CurrentNode before merging so that every
                            // merged row gets it.
                            if (this.includeRowName)
                            {
                                this.AddValue(this.rowNameColumn, this.rowElementName);
                            }
                            for (int i = 0; i < this.PendingNodes.GetCount(); i++)
                            {
                                int num4;
                                object item;
                                ObjectList merged = new ObjectList();
                                ObjectList pending = (ObjectList)this.PendingNodes.PeekAt(i);
                                merged.AddItems(this.CurrentNode);
                                int num = pending.GetCount();
                                // A group wider than the outer row widens the merged row to fit
                                // its slots.
                                if (num > this.CurrentNode.GetCount())
                                {
                                    merged.SetSize(num);
                                }
                                for (num4 = 0; num4 < num; num4++)
                                {
                                    // A slot set only in one side is taken as is; when both sides
                                    // have a value they become one list, e.g. row "x" and group
                                    // "y" give ["x", "y"].
                                    if (merged.PeekAt(num4) == null)
                                    {
                                        merged.Overwrite(pending.PeekAt(num4), num4);
                                        continue;
                                    }
                                    if (pending.PeekAt(num4) != null)
                                    {
                                        item = merged.PeekAt(num4);
                                        // The group values are added to a new list holding the
                                        // row's values rather than to the list object read from
                                        // merged.
                                        if (item is ObjectList)
                                        {
                                            ObjectList copy = new ObjectList();
                                            copy.AddItems((ObjectList)item);
                                            merged.Overwrite(copy, num4);
                                            item = copy;
                                            if (pending.PeekAt(num4) is ObjectList)
                                            {
                                                ((ObjectList)item).AddItems((ObjectList)pending.PeekAt(num4));
                                            }
                                            else
                                            {
                                                ((ObjectList)item).Add((string)pending.PeekAt(num4));
                                            }
                                        }
                                        else
                                        {
                                            ObjectList values = new ObjectList();
                                            values.Add((string)item);
                                            if (pending.PeekAt(num4) is ObjectList)
                                            {
                                                values.AddItems((ObjectList)pending.PeekAt(num4));
                                            }
                                            else
                                            {
                                                values.Add((string)pending.PeekAt(num4));
                                            }
                                            merged.Overwrite(values, num4);
                                        }
                                    }
                                }
                                this.RootNodes.Add(merged);
                            }
                            // Consumed groups are dropped so they are not merged into the next
                            // row.
                            this.PendingNodes = new ObjectList();
                        }
                        else if ((this.emitParentRows || !this.useSubRows) && (Utilities.IsNullOrEmpty(this.PendingOrder) || !(this.CurrentPath + "/*").Equals(this.PendingOrder)))
                        {
                            if (this.includeRowName)
                            {
                                this.AddValue(this.rowNameColumn, this.rowElementName);
                            }
                            this.RootNodes.Add(this.CurrentNode);
                        }
                        if ((this.batchSize > 0) && (this.RootNodes.GetCount() >= this.batchSize))
                        {
                            this.FlushRows();
                        }
                        // FreeSlots refers to slots of the finished row, so it is reset along with
                        // the new row.
                        this.CurrentNode = new ObjectList();
                        this.FreeSlots.Clear();
                        this.HasFreeSlot = false;
                        if (!Utilities.IsNullOrEmpty(this.PendingOrder))
                        {
                            this.CurrentPath = StringUtil.h(this.PendingOrder, 0, this.PendingOrder.Length - 2);
                        }
                    }
                    else if (this.GroupOpen && str.Equals(this.PendingPath))
                    {
                        ListEnumerator enumerator2 = this.AttrBuffers.GetKeyList();
                        while (enumerator2.HasMore())
                        {
                            string str7 = (string)enumerator2.NextItem();
                            this.AddValue(str7, this.AttrBuffers.Get(str7).ToString());
                        }
                        this.AttrBuffers.Clear();
                        this.GroupOpen = false;
                        this.PendingPath = "";
                        this.PendingNodes.Add(this.CurrentValueNode);
                        this.CurrentValueNode = new ObjectList();
                        this.FreeSlots.Clear();
                        this.HasFreeSlot = false;
                    }
                }
                catch (Exception exception)
                {
                    this.LastError = exception;
                }
                // The offset skips the '/' saved at this depth, so the top segment is compared
                // with localName; a mismatch sets LastError even when an earlier error is already
                // stored.
                if (!StringUtil.g(this.PathBuffer, this.PathDepths[this.depth] + 1).Equals(localName))
                {
                    this.LastError = new NamedException("MIRORELXmlBaseFireEndElement", "Unbalanced element tag: " + StringUtil.g(this.PathBuffer, this.PathDepths[this.depth] + 1));
                }
                // Segments are popped whatever happened above, which keeps the buffers in step
                // with depth.
                this.PathBuffer.h(this.PathDepths[this.depth]);
                if (this.trackAltPath)
                {
                    this.AltBuffer.h(this.AltDepths[this.depth]);
                }
                if (this.useWildcardPaths)
                {
                    this.KeyBuffer.h(this.KeyDepths[this.depth]);
                }
                this.depth--;
                if (this.inFragment)
                {
                    // Drops the fragmentPath segment pushed at this element's start.
                    int lastIndex = this.DepthStack.GetCount() - 1;
                    if (lastIndex >= 0)
                    {
                        this.fragmentPath.h(this.DepthStack.PeekAt(lastIndex));
                        this.DepthStack.TakeAt(lastIndex);
                    }
                }
                // Goes back to the parent's path so the parent's own end sees its path again.
                if (this.useAggregateColumns)
                {
                    this.aggregatePath = trackAltPath ? this.AltBuffer.ToString() : this.PathBuffer.ToString();
                }
                this.CurrentPrefix = "";
                this.TextBuffer.h(0);
            }
        }

        /// <summary>
        /// Adds text to TextBuffer like BeginTable, without catching exceptions; name is not used.
        /// </summary>
        public void Rename(string name, string text)
        {
            if (this.LastError == null)
            {
                this.TextBuffer.TO(text);
            }
        }

        /// <summary>
        /// These ITableWriter members have empty bodies, so calls to them leave the writer's state
        /// unchanged.
        /// </summary>
        public void DropTable(string name)
        {
        }

        public void SetRow(int index, string value)
        {
        }

        public void InsertValues(string name, string[] values)
        {
        }

        public void DeleteRow(string name)
        {
        }

        public void UpdateRow(string name)
        {
        }

        public void LockTable(string name)
        {
        }

        public void Link(string name, string value)
        {
        }

        public void EndTable(string name)
        {
        }

        public void Unlink(string name)
        {
        }

        /// <summary>
        /// Inside a row returns path as the column key; outside a row it stores the current text in
        /// PendingTexts under the mapped column name and returns null, and ApplyDefaults later
        /// copies it into every row.
        /// </summary>
        private string ResolveMapping(ExtraInfoMap map, string path)
        {
            if (this.InRow)
            {
                return path;
            }
            string str = (string)map.l(path);
            if (!this.PendingTexts.ContainsKey(str))
            {
                this.PendingTexts.Replace(str, new TypedList<string>());
            }
            this.PendingTexts.Get(str).Add(this.TextBuffer.ToString());
            return null;
        }

        /// <summary>
        /// Values go to the open group's row while GroupOpen, otherwise to the current row.
        /// </summary>
        private void AddValue(string column, string value)
        {
            if (this.GroupOpen)
            {
                this.SetColumnValue(this.CurrentValueNode, column, value);
            }
            else
            {
                this.SetColumnValue(this.CurrentNode, column, value);
            }
        }

        /// <summary>
        /// Puts value in the column's slot, adding the column to NameIndex and widening the row as
        /// needed. Repeated values build a list: "a" then "b" give ["a", "b"], and a third "c"
        /// gives ["a", "b", "c"]; with keepFirstValue the slot stays "a".
        /// </summary>
        private void SetColumnValue(ObjectList row, string column, string value)
        {
            object obj2 = this.NameIndex.l(column);
            int num;
            // An unknown column gets the value NameIndex.W() has at that moment as its index.
            if (obj2 == null)
            {
                num = this.NameIndex.W();
                this.NameIndex.a(column, num);
            }
            else
            {
                num = (int)obj2;
            }
            if (num >= row.GetCount())
            {
                row.SetSize(num + 1);
            }
            object item = row.PeekAt(num);
            if (item == null)
            {
                // A null slot listed in FreeSlots held an explicit null, so the new value goes
                // beside it as [null, value] and the slot leaves FreeSlots; HasFreeSlot skips the
                // search when the list is empty.
                int index = this.HasFreeSlot ? this.FreeSlots.IndexOf(num) : -1;
                if (index >= 0)
                {
                    ObjectList values = new ObjectList();
                    values.Add(null);
                    values.Add(value);
                    row.Overwrite(values, num);
                    this.FreeSlots.TakeAt(index);
                    if (this.FreeSlots.GetCount() == 0)
                    {
                        this.HasFreeSlot = false;
                    }
                }
                else
                {
                    row.Overwrite(value, num);
                    // Storing null makes the slot look empty, so it is recorded in FreeSlots to
                    // keep a later value from replacing it.
                    if (value == null)
                    {
                        this.FreeSlots.Add(num);
                        this.HasFreeSlot = true;
                    }
                }
            }
            else if (item is ObjectList)
            {
                ((ObjectList)item).Add(value);
            }
            else if (!this.keepFirstValue)
            {
                ObjectList values = new ObjectList();
                values.Add((string)item);
                values.Add(value);
                row.Overwrite(values, num);
            }
        }

        /// <summary>
        /// Writes one value into the open fragment builder and, when the element that opened the
        /// fragment ends, stores the serialized fragment in the row and closes the fragment.
        /// </summary>
        private void AddFragmentValue(string path, string value)
        {
            int index = path.IndexOf('[', 1);
            int num2 = path.IndexOf('/', 1);
            int num3 = path.IndexOf('@', 1);
            // Only a repeat index in the first segment is removed: "/item[2]/name" becomes
            // "/item/name", "/item[2]@id" becomes "/item@id", and "/item[2]" becomes "/item";
            // indices further down stay.
            if ((index > 0) && ((num2 < 0) || (index < num2)))
            {
                if ((num3 > 0) && (num2 < 0))
                {
                    path = StringUtil.h(path, 0, index) + StringUtil.u(path, num3);
                }
                else
                {
                    path = StringUtil.h(path, 0, index) + ((num2 > 0) ? StringUtil.u(path, num2) : "");
                }
            }
            if (fragmentFormat == FormatXml)
            {
                this.xmlFragment.SetValueAtPath(path, value);
            }
            else if (fragmentFormat == FormatJson)
            {
                this.jsonFragment.AddParsedValue(path, value, JsonNode<JsonNodeTree>.ValueString);
            }
            string str = this.PathBuffer.ToString();
            string str2 = this.KeyBuffer.ToString();
            // The fragment closes only on a text value (no '@' after position 0) while PathBuffer
            // or KeyBuffer still equals the fragment's column path, that is, at the end of the
            // fragment's own root element.
            if ((this.InRow && (this.fragmentColumns.ContainsKey(str) || this.fragmentColumns.ContainsKey(str2))) && (num3 < 0))
            {
                if (this.fragmentFormat == FormatXml)
                {
                    if (this.fragmentColumns.ContainsKey(str))
                    {
                        this.AddValue((string)this.fragmentColumns.l(str), this.xmlFragment.ToString());
                    }
                    else
                    {
                        this.AddValue((string)this.fragmentColumns.l(str2), this.xmlFragment.ToString());
                    }
                    // The builder is reset after its output is stored so that the next fragment
                    // starts empty.
                    this.xmlFragment.Reset();
                }
                else if (this.fragmentFormat == FormatJson)
                {
                    if (this.fragmentColumns.ContainsKey(str))
                    {
                        this.AddValue((string)this.fragmentColumns.l(str), this.jsonFragment.ToString());
                    }
                    else
                    {
                        this.AddValue((string)this.fragmentColumns.l(str2), this.jsonFragment.ToString());
                    }
                    this.jsonFragment.Reset();
                }
                this.inFragment = false;
            }
        }

        /// <summary>
        /// Doubles all three depth arrays together, copying levels 0 to depth, so AltDepths,
        /// PathDepths and KeyDepths keep the same length.
        /// </summary>
        private void GrowDepthArrays()
        {
            int num = this.AltDepths.Length * 2;
            int[] numArray = new int[num];
            int[] numArray2 = new int[num];
            int[] numArray3 = new int[num];
            for (int i = 0; i <= this.depth; i++)
            {
                numArray[i] = this.AltDepths[i];
                numArray2[i] = this.PathDepths[i];
                numArray3[i] = this.KeyDepths[i];
            }
            AltDepths = numArray;
            PathDepths = numArray2;
            KeyDepths = numArray3;
        }
    }
}
