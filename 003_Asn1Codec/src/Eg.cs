/*
 * Keeps a tree of named nodes that carry text, and resolves slash-separated paths and bracketed
 * JSON-style queries against it. It also wraps a JsonDomNavigator in a parser component that takes
 * text, files or responses as input and passes events on to an owner. PathNode keeps its parent in
 * InputBuffer and its next sibling in OutputBuffer, alongside first, last and previous links and a
 * child count, so every insert and removal must update all of them together. Path lookups handle
 * one segment per call, recurse into the matched child, and record the predicate number in the
 * node's position so path strings can be rebuilt. EventParser keeps its parsing state in the
 * navigator held by navigatorState, which the constructor creates before ResetState runs, and it
 * forwards callbacks only when the owner implements IFileEventSink.
 */
using System;
using System.Collections;
using System.IO;
using System.Net.Sockets;
using System.Windows.Forms;

namespace Asn1Codec
{
    /// <summary>
    /// A tree node whose parent is held in base.InputBuffer and whose next sibling is held in
    /// base.OutputBuffer. Its children form a doubly linked list from firstChild to lastChild, and
    /// InsertAfter and RemoveChild keep childCount equal to the length of that list.
    /// </summary>
    internal sealed class PathNode : ConnectionBase
    {
        /// <summary>
        /// Back link to the preceding sibling, null for the first child; the forward link lives in
        /// OutputBuffer.
        /// </summary>
        private PathNode previousSibling;

        private PathNode firstChild;

        private PathNode lastChild;

        /// <summary>
        /// Index and BaseIndex are both set from the constructor's index, and CloneChildren passes
        /// Index on to its copies.
        /// </summary>
        internal int Index;

        internal int Marker3;

        internal int BaseIndex;

        /// <summary>
        /// Node text; SetText clears it before appending, so it holds only the last value set.
        /// </summary>
        internal TextBuilder2 Text = new TextBuilder2();

        /// <summary>
        /// Number of direct children. Numeric predicates are range-checked against this total, not
        /// against the number of children whose name matches.
        /// </summary>
        private int childCount = 0;

        /// <summary>
        /// An empty name makes built paths address the node by its position instead.
        /// </summary>
        private string name = "";

        /// <summary>
        /// Set by ResolvePath and ResolveQuery to the number in the predicate that found this node;
        /// GetXPathSegment and GetJsonSegment use it for unnamed nodes.
        /// </summary>
        private int position = 0;

        private int level = 0;

        public PathNode()
        {
        }

        public PathNode(PathNode parent, int index) : this(parent, "", index)
        {
        }

        /// <summary>
        /// Records the parent only; the new node is not in the parent's child list until
        /// AppendChild or InsertChildAt links it.
        /// </summary>
        public PathNode(PathNode parent, string name, int index)
        {
            this.name = name;
            base.InputBuffer = parent;
            Index = index;
            BaseIndex = index;
        }

        public int GetLevel()
        {
            return level;
        }

        public void SetLevel(int value)
        {
            level = value;
        }

        public string GetName()
        {
            return name;
        }

        public void SetName(string value)
        {
            name = value;
        }

        /// <summary>
        /// Named nodes give their name. Unnamed ones give their position in brackets, so an unnamed
        /// node last found by "[3]" gives a segment carrying 3.
        /// </summary>
        private string GetXPathSegment()
        {
            if (StringLengthHelper.LengthOf<string>(name, 253, 222) > 0)
            {
                return name;
            }

            return TemplateFormatter.X<object, object, object>("[", (object) position, "]", 807, 856);
        }

        public string GetPath(bool json)
        {
            return json ? GetDnTag() : GetXPath();
        }

        /// <summary>
        /// Built recursively from the root down, with each level adding "/" and its segment, so
        /// root "r" with child "a" gives "/r/a"; a root alone still gets the leading "/".
        /// </summary>
        public string GetXPath()
        {
            string prefix = "";
            if (base.InputBuffer != null)
            {
                prefix = base.InputBuffer.GetXPath();
            }

            return MessageBuilder.Format<string, string, string>(prefix, "/", GetXPathSegment(), 252, '\u009D');
        }

        /// <summary>
        /// A node named "json" becomes the "$" root marker, other names are quoted inside brackets
        /// such as "['items']", and unnamed nodes use the bare position such as "[2]".
        /// </summary>
        private string GetJsonSegment()
        {
            if (StringLengthHelper.LengthOf<string>(name, 70, 101) > 0)
            {
                if (XmlName.AreEqual<string, string>(name, "json", 883, 772))
                {
                    return "$";
                }

                return MessageBuilder.Format<string, string, string>("['", name, "']", 987, 'κ');
            }

            return string.Concat((object) "[", (object) position, (object) "]");
        }

        /// <summary>
        /// Joins the parent's tag and this segment with no separator, so root "json", child "items"
        /// and its unnamed child at position 2 give "$['items'][2]".
        /// </summary>
        public string GetDnTag()
        {
            string prefix = "";
            if (base.InputBuffer != null)
            {
                prefix = base.InputBuffer.GetDnTag();
            }

            return AtomFeed.ConcatValues<string, string>(prefix, GetJsonSegment(), 732, 741) as string;
        }

        /// <summary>
        /// Returns the same child count as ReadChildCount.
        /// </summary>
        public int GetNetVersion()
        {
            return childCount;
        }

        public PathNode GetFirstChild()
        {
            return firstChild;
        }

        public PathNode GetLastChild()
        {
            return lastChild;
        }

        public PathNode GetNextSibling()
        {
            return OutputBuffer as PathNode;
        }

        public PathNode GetPreviousSibling()
        {
            return previousSibling;
        }

        public PathNode GetParent()
        {
            return base.InputBuffer;
        }

        public int ReadChildCount()
        {
            return childCount;
        }

        /// <summary>
        /// Copies each direct child, in list order, into a new node with no parent and the same
        /// name, Index and text. Grandchildren, level and position are not carried over, and the
        /// copies are not linked to one another.
        /// </summary>
        public EntryList CloneChildren()
        {
            EntryList children = new EntryList(childCount);
            for (PathNode child = firstChild; child != null; child = child.OutputBuffer as PathNode)
            {
                PathNode copy = new PathNode(null, child.name, child.Index);
                copy.SetText(child.GetText());
                DavLockEntry.AddAndGetIndex<ArrayList, object>(children, copy, '\u0379', 873);
            }

            return children;
        }

        /// <summary>
        /// Counts every child of the parent, this node included, whatever their names; a node
        /// without a parent gives 0.
        /// </summary>
        public int GetSiblingCount(string siblingName)
        {
            if (base.InputBuffer != null)
            {
                return base.InputBuffer.childCount;
            }

            return 0;
        }

        /// <summary>
        /// Resolves from this node with one-based numeric predicates and create off, reading
        /// segments through a LineReader2 over path with "/" as separator.
        /// </summary>
        public PathNode SelectPath(string path)
        {
            return SelectNode(new LineReader2(path, "/"));
        }

        public PathNode SelectNode(LineReader2 reader)
        {
            return ResolvePath(reader, false, false);
        }

        /// <summary>
        /// With create true, the first segment may name this node itself; see ResolvePath.
        /// </summary>
        public PathNode SelectNodeOptionally(LineReader2 reader, bool create)
        {
            return ResolvePath(reader, create, false);
        }

        /// <summary>
        /// Resolves one segment per call and recurses into the found node while reader.O() is true,
        /// returning null as soon as a step finds nothing. Accepted forms are ".", "..", a plain
        /// name (where "" or "*" match any node), "name[n]" (one-based, or zero-based when
        /// zeroBased is set), and "name[last()]" or "name[last()-k]".
        /// </summary>
        public PathNode ResolvePath(LineReader2 reader, bool create, bool zeroBased)
        {
            PathNode node = null;
            string part = reader.P();
            if (XmlName.AreEqual<string, string>(part, ".", 7, 112))
            {
                node = this;
            }
            else if (XmlName.AreEqual<string, string>(part, "..", 141, 250))
            {
                node = base.InputBuffer;
            }
            else
            {
                int open;
                string predicate = "";
                // Splits a part like "item[ 2 ]" into part "item" and predicate "2", both trimmed.
                if ((open = EntryAttributes.T<string>(part, '[', 334, 'ŗ')) > -1)
                {
                    int close = BlockCipherTransform.IndexOfChar<string>(part, ']', open, 671, 'ʸ');
                    predicate = nsoftware.core.CHTTPContextWrapper.TrimString<string>(
                        PemEncodingHelper.SubstringRange(part, open + 1, close), 'Ɣ', 445);
                    part = nsoftware.core.CHTTPContextWrapper.TrimString<string>(
                        PemEncodingHelper.SubstringRange(part, 0, open), 'Ō', 357);
                }

                // When a predicate is given but there are no children, control falls to the
                // else-if below, which then finds nothing.
                if (StringLengthHelper.LengthOf<string>(predicate, 983, 1012) > 0 && firstChild != null)
                {
                    if (IsNumeric(predicate))
                    {
                        // zeroBased adds one so the countdown below works the same either way:
                        // "[0]" becomes 1.
                        int count = ParseNumber(predicate);
                        if (zeroBased)
                        {
                            count++;
                        }

                        // The check uses all children, so "a[3]" with three children passes even
                        // if only one is named a, and the search then ends with null.
                        if (count < 1 || count > childCount)
                        {
                            return null;
                        }

                        // Counts down on each name match and stops at the count-th match; for
                        // children a, b, a and "a[2]", the count reaches zero at the third child.
                        if (!create)
                        {
                            node = firstChild;
                            while (node != null)
                            {
                                if (node.MatchesName(part))
                                {
                                    count--;
                                }

                                if (count == 0)
                                {
                                    break;
                                }

                                node = node.OutputBuffer as PathNode;
                            }

                            if (node != null)
                            {
                                // Stores the predicate as written rather than the shifted count,
                                // so a zero-based lookup records the zero-based number.
                                node.position = ParseNumber(predicate);
                            }
                        }
                        else if (count != 1)
                        {
                            // In create mode only a shifted index of 1 passes; node then stays
                            // null until the own-name check below.
                            return null;
                        }
                    }
                    else if (TripleDesHelper.MatchStrings<string, string>(predicate, "last()", 579, 624))
                    {
                        // An optional "-k" suffix picks the k-th match counting back from the
                        // last. "last()-" with nothing after gives offset 0, because IsNumeric
                        // accepts an empty string.
                        int offset = 0;
                        int dash;
                        if ((dash = EntryAttributes.T<string>(predicate, '-', 359, 'ž')) > -1)
                        {
                            string rest = nsoftware.core.CHTTPContextWrapper.TrimString<string>(
                                PemEncodingHelper.SubstringFrom(predicate, dash + 1), '̫', 770);
                            if (!IsNumeric(rest))
                            {
                                return null;
                            }

                            offset = ParseNumber(rest);
                        }

                        node = lastChild;
                        // One-based position taken from the parent's total child count minus the
                        // offset: five children and "last()-1" record 4, whatever the children are
                        // named.
                        int last = node.InputBuffer.childCount - offset;
                        // Walks backward from the last child, using up the offset one name match
                        // at a time.
                        while (node != null)
                        {
                            if (node.MatchesName(part))
                            {
                                if (offset == 0)
                                {
                                    break;
                                }

                                offset--;
                            }

                            node = node.previousSibling;
                        }

                        if (node != null)
                        {
                            node.position = last;
                        }
                    }
                    else
                    {
                        // Predicates that are neither numeric nor matched as "last()" resolve to
                        // null.
                        return null;
                    }
                }
                else if (!create)
                {
                    // Without a predicate, the first child whose name matches is chosen.
                    node = firstChild;
                    while (node != null && !node.MatchesName(part))
                    {
                        node = node.OutputBuffer as PathNode;
                    }
                }
            }

            // In create mode, a part that matches this node's own name resolves to this node, so a
            // path like "root/a" can begin at the node it names; this replaces any child found
            // above.
            if (create && MatchesName(part))
            {
                node = this;
            }

            // Later steps always pass create as false, so only the first segment can use the
            // own-name rule.
            if (reader.O() && node != null)
            {
                return node.ResolvePath(reader, false, zeroBased);
            }

            return node;
        }

        /// <summary>
        /// JSON-style counterpart of ResolvePath, driven by a PathWalker. "@" and "$" stay on this
        /// node, ".." gives null, numeric predicates are zero-based, and there is no create mode.
        /// </summary>
        public PathNode ResolveQuery(PathWalker walker)
        {
            PathNode node = null;
            string part = walker.Next();
            if (XmlName.AreEqual<string, string>(part, "@", 776, 895) ||
                XmlName.AreEqual<string, string>(part, "$", 4, 115))
            {
                node = this;
            }
            else
            {
                if (XmlName.AreEqual<string, string>(part, "..", 108, 27))
                {
                    return null;
                }

                int open;
                string predicate = "";
                if ((open = nsoftware.core.CHTTPContextWrapper.IndexOfString<string, string>(
                        part, "[", 421, 'Ǝ')) > -1)
                {
                    int close = ArticleInfo.FindIndex<string, string>(part, "]", open, 'ƾ', 'ǎ');
                    predicate = nsoftware.core.CHTTPContextWrapper.TrimString<string>(
                        PemEncodingHelper.SubstringRange(part, open + 1, close), 'ϰ', 985);
                    part = nsoftware.core.CHTTPContextWrapper.TrimString<string>(
                        PemEncodingHelper.SubstringRange(part, 0, open), 'ƻ', 402);
                }

                if (StringLengthHelper.LengthOf<string>(predicate, 383, 348) > 0 && firstChild != null)
                {
                    if (IsNumeric(predicate))
                    {
                        int count = ParseNumber(predicate);
                        // Zero-based check against all children: with three children, "[3]" gives
                        // null.
                        if (count < 0 || count >= childCount)
                        {
                            return null;
                        }

                        // Counts down on each match and stops once below zero, so "a[1]" over
                        // children a, b, a lands on the third child.
                        node = firstChild;
                        while (node != null)
                        {
                            if (node.MatchesName(part))
                            {
                                count--;
                            }

                            if (count < 0)
                            {
                                break;
                            }

                            node = node.OutputBuffer as PathNode;
                        }

                        if (node != null)
                        {
                            node.position = ParseNumber(predicate);
                        }
                    }
                    else if (TripleDesHelper.MatchStrings<string, string>(predicate, "last()", 232, 219))
                    {
                        int offset = 0;
                        int dash;
                        if ((dash = nsoftware.core.CHTTPContextWrapper.IndexOfString<string, string>(
                                predicate, "-", 849, 'ͺ')) > -1)
                        {
                            string rest = nsoftware.core.CHTTPContextWrapper.TrimString<string>(
                                PemEncodingHelper.SubstringFrom(predicate, dash + 1), 'ȿ', 534);
                            if (!IsNumeric(rest))
                            {
                                return null;
                            }

                            offset = ParseNumber(rest);
                        }

                        node = lastChild;
                        // Zero-based position of the last child less the offset: five children and
                        // "last()-1" record 3.
                        int last = node.InputBuffer.childCount - offset - 1;
                        while (node != null)
                        {
                            if (node.MatchesName(part))
                            {
                                if (offset == 0)
                                {
                                    break;
                                }

                                offset--;
                            }

                            node = node.previousSibling;
                        }

                        if (node != null)
                        {
                            node.position = last;
                        }
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    node = firstChild;
                    while (node != null && !node.MatchesName(part))
                    {
                        node = node.OutputBuffer as PathNode;
                    }
                }
            }

            // Recursion continues from the found node while the walker has more parts; a step that
            // finds nothing ends the walk with null.
            if (walker.HasNext() && node != null)
            {
                return node.ResolveQuery(walker);
            }

            return node;
        }

        /// <summary>
        /// An empty pattern or "*" matches any node; otherwise the name is compared through
        /// PemEncodingHelper.EqualsIgnoreCase.
        /// </summary>
        public bool MatchesName(string pattern)
        {
            if (StringLengthHelper.LengthOf<string>(pattern, 493, 462) == 0 ||
                XmlName.AreEqual<string, string>(pattern, "*", 111, 24))
            {
                return true;
            }

            return PemEncodingHelper.EqualsIgnoreCase(name, pattern);
        }

        /// <summary>
        /// True only if CharClassifier.j accepts every character; an empty string gives true.
        /// </summary>
        private static bool IsNumeric(string text)
        {
            for (int i = 0; i < StringLengthHelper.LengthOf<string>(text, 405, 438); i++)
            {
                if (!CharClassifier.j(CryptoHelpers.GetCharAt<string>(text, i, 115, 88), '̡', 854))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Builds the value from each character's code minus 48, so "12" gives 1 and then 1*10+2 =
        /// 12. Callers check IsNumeric first.
        /// </summary>
        private static int ParseNumber(string text)
        {
            int value = 0;
            for (int i = 0; i < StringLengthHelper.LengthOf<string>(text, 351, 380); i++)
            {
                value = value * 10 + (CryptoHelpers.GetCharAt<string>(text, i, 516, 559) - 48);
            }

            return value;
        }

        /// <summary>
        /// Sets the parent and adds the child at the end; the child's own sibling links are
        /// overwritten, so it should not still be linked into another list.
        /// </summary>
        public void AppendChild(PathNode child)
        {
            child.InputBuffer = this;
            InsertAfter(lastChild, child);
        }

        /// <summary>
        /// Counts the node first, then splices it in after 'after', and the node becomes lastChild
        /// when 'after' was the tail. A null 'after' or an empty list puts the node at the front
        /// instead.
        /// </summary>
        private void InsertAfter(PathNode after, PathNode node)
        {
            childCount++;
            if (firstChild != null && lastChild != null && after != null)
            {
                PathNode next = after.OutputBuffer as PathNode;
                after.OutputBuffer = node;
                node.previousSibling = after;
                node.OutputBuffer = next;
                if (next == null)
                {
                    lastChild = node;
                }
                else
                {
                    next.previousSibling = node;
                }
            }
            else
            {
                PrependChild(node);
            }
        }

        /// <summary>
        /// In an empty list the node becomes both first and last child; otherwise it is linked in
        /// ahead of the old first child.
        /// </summary>
        private void PrependChild(PathNode node)
        {
            if (firstChild == null)
            {
                lastChild = node;
                firstChild = node;
                node.OutputBuffer = null;
                node.previousSibling = null;
            }
            else
            {
                node.OutputBuffer = firstChild;
                node.previousSibling = null;
                firstChild.previousSibling = node;
                firstChild = node;
            }
        }

        /// <summary>
        /// Removes only a direct child of this node; a deeper or missing path leaves the tree
        /// unchanged, because RemoveChild checks the parent.
        /// </summary>
        public void RemovePath(string path)
        {
            RemoveChild(SelectPath(path));
        }

        /// <summary>
        /// Ignores null and nodes belonging to another parent. Relinks the neighbours and moves
        /// firstChild or lastChild when the node was at an end; the removed node keeps its own
        /// parent and sibling references.
        /// </summary>
        public void RemoveChild(PathNode child)
        {
            if (child == null || child.InputBuffer != this)
            {
                return;
            }

            childCount--;
            PathNode previous = child.previousSibling;
            PathNode next = child.OutputBuffer as PathNode;
            if (previous == null)
            {
                firstChild = next;
            }
            else
            {
                previous.OutputBuffer = next;
            }

            if (next == null)
            {
                lastChild = previous;
            }
            else
            {
                next.previousSibling = previous;
            }
        }

        /// <summary>
        /// Zero-based; an index past the end does nothing.
        /// </summary>
        public void RemoveAt(int index)
        {
            PathNode child = GetChildAt(index);
            if (child != null)
            {
                RemoveChild(child);
            }
        }

        /// <summary>
        /// Returns the first child that MatchesName accepts, so "" or "*" give the first child.
        /// </summary>
        public PathNode FindChildByName(string childName)
        {
            for (PathNode child = firstChild; child != null; child = child.OutputBuffer as PathNode)
            {
                if (child.MatchesName(childName))
                {
                    return child;
                }
            }

            return null;
        }

        /// <summary>
        /// A negative index returns the first child, since the loop never runs.
        /// </summary>
        public PathNode GetChildAt(int index)
        {
            PathNode node = firstChild;
            // Steps forward index times; past the end it gives null. InsertChildAt looks up
            // index - 1 and adds the node at the front when that lookup gives null.
            while (index-- > 0 && node != null)
            {
                node = node.OutputBuffer as PathNode;
            }

            return node;
        }

        /// <summary>
        /// Places node so it ends up at the given zero-based index: children a, b, c with index 2
        /// insert after b, giving a, b, node, c; index 0 or less puts it first.
        /// </summary>
        public void InsertChildAt(PathNode node, int index)
        {
            node.InputBuffer = this;
            InsertAfter(index > 0 ? GetChildAt(index - 1) : null, node);
        }

        public void AddChildAt(PathNode node, int index)
        {
            InsertChildAt(node, index);
        }

        public string GetText()
        {
            return Text.ToText();
        }

        /// <summary>
        /// Clears the buffer before appending, replacing any previous text.
        /// </summary>
        public void SetText(string text)
        {
            Text.SetLength(0);
            Text.Append(text);
        }

        /// <summary>
        /// MemberwiseClone is shallow: the copy points at the same parent, siblings and children,
        /// but is not itself in any child list.
        /// </summary>
        public override object Clone()
        {
            return MemberwiseClone();
        }

        /// <summary>
        /// Sets how the list view displays its items.
        /// </summary>
        internal static void ApplyListView<T0>(
            T0 listView, View view, char key, short salt) where T0 : ListView
        {
            listView.View = view;
        }

        /// <summary>
        /// Completes an asynchronous accept on socket and returns the socket for the accepted
        /// connection.
        /// </summary>
        internal static Socket EndAcceptSocket<T0, T1>(
            T1 socket, T0 result, int key, short salt) where T0 : IAsyncResult where T1 : Socket
        {
            return socket.EndAccept(result);
        }
    }

    /// <summary>
    /// Feeds text into the JsonDomNavigator held in navigatorState, exposes its state through
    /// getters and setters, and passes parser callbacks on to the owner when the owner implements
    /// IFileEventSink.
    /// </summary>
    internal sealed class EventParser : AtomFeedBase, IMessageSink
    {
        /// <summary>
        /// Null unless the owner implements IFileEventSink; every forwarding method checks it
        /// first.
        /// </summary>
        private IFileEventSink sink;

        /// <summary>
        /// When non-empty, Load throws after appending input if the navigator holds a node by this
        /// name; ResetState clears it.
        /// </summary>
        private string pendingName;

        private HashInitializer.HashState navigatorState;

        /// <summary>
        /// When true, LoadResponse throws unless xA() contains "json".
        /// </summary>
        private bool requireJsonContentType = false;

        /// <summary>
        /// Prefix compared by ByteBuffer3.Q in ParseFile; when it matches, its length is skipped
        /// before decoding.
        /// </summary>
        private static byte[] Utf8Bom =
            {
                239, 187, 191
            };

        public EventParser(object owner, object context)
            : base(owner, context)
        {
            if (owner is IFileEventSink)
            {
                sink = (IFileEventSink) owner;
            }

            // The navigator must exist before ResetState runs, because ResetState calls into
            // navigatorState.Data.
            ScriptSession navigator = new JsonDomNavigator(this, aqf);
            navigatorState.Data = (JsonDomNavigator) navigator;
            try
            {
                // A OpmlException during the first reset is ignored, so construction still
                // succeeds.
                ResetState();
            }
            catch (OpmlException)
            {
            }
        }

        /// <summary>
        /// Disposes the navigator before the base handling runs; it is not recreated here.
        /// </summary>
        public override void OnOpenChanged(bool value)
        {
            if (navigatorState.Data != null)
            {
                navigatorState.Data.Dispose();
            }

            base.OnOpenChanged(value);
        }

        public bool GetRequireJsonContentType()
        {
            return requireJsonContentType;
        }

        public void SetRequireJsonContentType(bool value)
        {
            requireJsonContentType = value;
        }

        /// <summary>
        /// Branches on the setting name through setting.X. In each branch, when setting.t() is true
        /// the current value is returned as text; otherwise the new value is stored and "" is
        /// returned. Names not listed here go to the base class.
        /// </summary>
        protected internal override string ApplySetting(IConfigReader setting)
        {
            if (setting.X("CacheContent"))
            {
                if (setting.t())
                {
                    return NumberBlock.JoinPair<object, object>(
                        "", navigatorState.Data.GetIncludeValues(), 562, 631);
                }

                navigatorState.Data.SetIncludeValues(setting.u());
            }
            else if (setting.X("RequireJSONContentType"))
            {
                if (setting.t())
                {
                    return NumberBlock.JoinPair<object, object>("", GetRequireJsonContentType(), 598, 531);
                }

                SetRequireJsonContentType(setting.u());
            }
            else if (setting.X("ReturnRawString"))
            {
                if (setting.t())
                {
                    return NumberBlock.JoinPair<object, object>(
                        "", !navigatorState.Data.IsArrayMode(), 618, 559);
                }

                // ReturnRawString is stored inverted: a true value turns array mode off, and
                // reading it back negates IsArrayMode.
                navigatorState.Data.SetArrayMode(!setting.u());
            }
            else if (setting.X("AttachedFile"))
            {
                if (setting.t())
                {
                    return base.GetOutputPath();
                }

                // AttachedFile reads from base.GetOutputPath but writes through SetSourcePath,
                // using the value from setting.W().
                SetSourcePath(setting.W());
            }
            else if (setting.X("IgnoreExtraChars"))
            {
                if (setting.t())
                {
                    return NumberBlock.JoinPair<object, object>(
                        "", navigatorState.Data.GetOutputPath(), 428, 489);
                }

                navigatorState.Data.SetPathMatched(setting.u());
            }
            else if (setting.X("FireEventsOnBrackets"))
            {
                if (setting.t())
                {
                    return NumberBlock.JoinPair<object, object>(
                        "", navigatorState.Data.GetLevel(), 846, 779);
                }

                navigatorState.Data.SetTrimValues(setting.u());
            }
            else if (setting.X("XPathZeroBased"))
            {
                if (setting.t())
                {
                    return NumberBlock.JoinPair<object, object>(
                        "", navigatorState.Data.GetQuoteChar(), 562, 631);
                }

                navigatorState.Data.SetAllowNulls(setting.u());
            }
            else if (setting.X("TrackNameStackIndexes"))
            {
                if (setting.t())
                {
                    return NumberBlock.JoinPair<object, object>(
                        "", navigatorState.Data.GetBuffer(), 1001, 940);
                }

                navigatorState.Data.SetOverwrite(setting.u());
            }
            else if (setting.X("FireEndElementBeforeStackUpdate"))
            {
                if (setting.t())
                {
                    return NumberBlock.JoinPair<object, object>(
                        "", navigatorState.Data.GetAlgorithm(), 784, 853);
                }

                navigatorState.Data.SetActive(setting.u());
            }
            else if (setting.X("StringProcessingOptions"))
            {
                if (setting.t())
                {
                    return NumberBlock.JoinPair<object, object>(
                        "", navigatorState.Data.GetCompressionId(), 156, 217);
                }

                // StringProcessingOptions and XpathNotation take their value from setting.C()
                // rather than setting.u().
                navigatorState.Data.SetMode4(setting.C());
            }
            else if (setting.X("XpathNotation"))
            {
                if (setting.t())
                {
                    return string.Concat((object) "", (object) navigatorState.Data.IsIndenting());
                }

                navigatorState.Data.SetDepth(setting.C());
            }
            else
            {
                return base.ApplySetting(setting);
            }

            return "";
        }

        /// <summary>
        /// Clears pendingName and ends with the same navigator call that Load makes when its reset
        /// flag is set.
        /// </summary>
        public override void ResetState()
        {
            this.ie(-1L);
            pendingName = "";
            WK(SessionBase.v);
            WL(4);
            this.Wy("text/xml");
            navigatorState.Data.GetCompressionLevel();
        }

        public void ParseText(string text)
        {
            Load(text, false);
        }

        /// <summary>
        /// Reads the whole file in chunks of SessionBase.B bytes into a ByteBuffer3, then decodes
        /// it with GetEncoding() and loads it with reset.
        /// </summary>
        public void ParseFile(string path)
        {
            ByteBuffer3 buffer = new ByteBuffer3();
            FileStreamReader stream = null;
            try
            {
                try
                {
                    stream = new FileStreamReader(path);
                    byte[] chunk = new byte[SessionBase.B];
                    int read;
                    while ((read = stream.ReadRange(chunk, 0, chunk.Length)) > 0)
                    {
                        buffer.j(chunk, 0, read);
                    }
                }
                catch (IOException)
                {
                    // Any IOException while opening or reading becomes OpmlException 305, whose
                    // message names the path.
                    throw new OpmlException(305, MessageBuilder.Format<string, string, string>(
                        "Can't read file \"", path, "\".", 659, '˲'));
                }
            }
            finally
            {
                // The stream is closed even after a failure, and IOException from Close is
                // swallowed so it cannot replace an exception already in flight.
                if (stream != null)
                {
                    try
                    {
                        stream.Close();
                    }
                    catch (IOException)
                    {
                    }
                }
            }

            byte[] data = buffer.r();
            // Decoding starts after the prefix and covers data.Length - Utf8Bom.Length bytes;
            // without the prefix, the whole array is decoded.
            if (ByteBuffer3.Q(data, Utf8Bom))
            {
                Load(PemEncodingHelper.DecodeWithNamedCharset(
                    data, Utf8Bom.Length, data.Length - Utf8Bom.Length,
                    GetEncoding()), true);
            }
            else
            {
                Load(PemEncodingHelper.fh(data, GetEncoding()), true);
            }
        }

        /// <summary>
        /// Dk, pv and pD each load a response for target and differ only in the mode passed to
        /// LoadResponse.
        /// </summary>
        public override void Dk(string target)
        {
            LoadResponse(1, target);
        }

        public override void pv(string target)
        {
            LoadResponse(2, target);
        }

        public override void pD(string target)
        {
            LoadResponse(5, target);
        }

        public bool ContainsName(string nodeName)
        {
            return navigatorState.Data.HasNode(nodeName);
        }

        public bool IsEnabled(string nodeName)
        {
            return navigatorState.Data.TryMoveTo(nodeName);
        }

        public int GetIntAt(int index)
        {
            return navigatorState.Data.GetJsonPath().V(index);
        }

        public string GetStringAt(int index)
        {
            return navigatorState.Data.GetJsonPath().Y(index);
        }

        public int GetCurrentIndex()
        {
            return navigatorState.Data.GetJsonPath().Y();
        }

        /// <summary>
        /// Passes target and mode on through Wh and WL. When RequireJSONContentType is set, it
        /// checks xA() and throws error 10232 if "json" is missing, then loads the text from
        /// M.V(yH()) with reset.
        /// </summary>
        private void LoadResponse(int mode, string target)
        {
            this.Wh(target);
            WL(mode);
            if (GetRequireJsonContentType())
            {
                if (nsoftware.core.CHTTPContextWrapper.IndexOfString<string, string>(
                        xA(), "json", 261, 'Į') < 0)
                {
                    string message =
                        MessageBuilder.Format<string, string, string>(
                            "Server returned unexpected content type \"", xA(), "\".", 15, 'n');
                    throw new OpmlException(10232, message);
                }
            }

            Load(((SessionBase) this).M.V(yH()), true);
        }

        /// <summary>
        /// With reset set, the navigator call also used by ResetState runs before the text is
        /// appended. Afterwards, a non-empty pendingName that the navigator holds is required and
        /// then raised as OpmlException code 0, carrying GetTrailingText().
        /// </summary>
        private void Load(string text, bool reset)
        {
            if (reset)
            {
                navigatorState.Data.GetCompressionLevel();
            }

            navigatorState.Data.AppendText(text);
            if (StringLengthHelper.LengthOf<string>(pendingName, 478, 509) > 0)
            {
                if (navigatorState.Data.HasNode(pendingName))
                {
                    navigatorState.Data.RequireNode(pendingName);
                    throw new OpmlException(0, navigatorState.Data.GetTrailingText());
                }
            }
        }

        public bool IsFinished()
        {
            return navigatorState.Data.IsFlagSet();
        }

        public void SetStrictMode(bool value)
        {
            navigatorState.Data.SetTreeMode(value);
        }

        public EntryList GetNodeStack()
        {
            return navigatorState.Data.GetChildren() as EntryList;
        }

        public string GetCurrentName()
        {
            return navigatorState.Data.GetNodeText();
        }

        public int GetStackDepth()
        {
            return navigatorState.Data.GetPosition();
        }

        public string GetCurrentValue()
        {
            return navigatorState.Data.GetNodeValue();
        }

        public string GetCurrentKey()
        {
            return navigatorState.Data.GetRawValue();
        }

        public void SetCurrentName(string nodeName)
        {
            navigatorState.Data.RequireNode(nodeName);
        }

        public string GetCurrentText()
        {
            return navigatorState.Data.GetCurrentText();
        }

        public string GetErrorMessage()
        {
            return navigatorState.Data.GetTrailingText();
        }

        public string GetPendingName()
        {
            return pendingName;
        }

        public void SetPendingName(string value)
        {
            pendingName = value;
        }

        /// <summary>
        /// Each forwarding method below does nothing when the constructor found no sink.
        /// </summary>
        public override void OnConnected(int code, string message)
        {
            if (sink != null)
            {
                sink.r(code, message);
            }
        }

        public override void OnMessageEvent(string name, int code, string value, string extra)
        {
            if (sink != null)
            {
                sink.F(name, code, value);
            }
        }

        public override void OnDisconnected(int code, string message)
        {
            if (sink != null)
            {
                sink.O(code, message);
            }
        }

        public override void OpenMime(int direction)
        {
            if (sink != null)
            {
                sink.X(direction);
            }
        }

        public override void g(int direction, long bytesTransferred, int percentDone, byte[] text)
        {
            if (sink != null)
            {
                sink.O(direction, bytesTransferred, percentDone, text);
            }
        }

        public override void CloseMime(int direction)
        {
            if (sink != null)
            {
                sink.J(direction);
            }
        }

        public override void ReportMessage(int code, string message)
        {
            if (sink != null)
            {
                sink.t(code, message);
            }
        }

        /// <summary>
        /// F, and D below, also stay silent while aqc is non-null.
        /// </summary>
        public override void F(string field, string value)
        {
            if (sink != null && aqc == null)
            {
                sink.j(field, value);
            }
        }

        public override void c(string value, bool[] flags)
        {
            if (sink != null)
            {
                sink.W(value, flags);
            }
        }

        public override void D(
            string first, string second, string third, string fourth, string fifth, bool flag)
        {
            if (sink != null && aqc == null)
            {
                sink.m(first, second, third, fourth, fifth, flag);
            }
        }

        public override void R(string name, int code, string value)
        {
            if (sink != null)
            {
                sink.b(name, code, value);
            }
        }

        public void ForwardEntity(string text)
        {
            if (sink != null)
            {
                sink.A(text);
            }
        }

        public void ForwardDoctype(string text)
        {
            if (sink != null)
            {
                sink.I(text);
            }
        }

        public void ForwardComment(string text)
        {
            if (sink != null)
            {
                sink.P(text);
            }
        }

        public void ForwardEvdeFen(string text)
        {
            if (sink != null)
            {
                sink.G(text);
            }
        }
    }
}
