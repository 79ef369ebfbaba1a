using SgmlParser = Asn1Codec.XmlParser;
namespace Ciphers {
    using System;
    using System.Collections.Specialized;
    using MelmeTro.FeedOps;
    /// <summary>
    /// Children form a doubly linked list through the base fields w (next) and y (previous), and s
    /// holds the parent. childCount must change with every link and unlink.
    /// </summary>
    internal sealed partial class FeedNode : CommandBase {
        private ResourcePath qname;
        private FeedNode lastChild;
        internal ObjectList childList = new ObjectList();
        internal TextBuilder nameIndex = new TextBuilder(16);
        internal object tag = null;
        private FeedNode firstChild;
        internal int ordinal;
        internal int depth;
        internal int size;
        internal ObjectList attributes;
        internal ObjectList entries;
        internal int Flags;
        internal int kind;
        private int childCount;
        internal SgmlParser context = null;
        public FeedNode() {
            this.attributes = new ObjectList();
            this.entries = new ObjectList();
            this.qname = new ResourcePath();
            base.IsRunning = true;
        }
        /// <summary>
        /// This constructor builds its own name data and marks it as owned, so EnsureData can edit
        /// it in place.
        /// </summary>
        public FeedNode(FeedNode root, string name, string @namespace, string prefix, string local, ObjectList prefixMap, ObjectList namespaceMap, int mark, int nsid, SgmlParser doc, int idx) {
            base.ParentNode = root;
            this.qname = new ResourcePath(prefix, local, name, @namespace);
            base.IsRunning = true;
            this.entries = prefixMap;
            this.attributes = namespaceMap;
            this.ordinal = mark;
            this.size = nsid;
            this.context = doc;
            this.kind = idx;
        }
        /// <summary>
        /// The name data passed in may be shared with other nodes, so it is marked not owned. The
        /// first edit through EnsureData then copies it.
        /// </summary>
        internal FeedNode(FeedNode root, ResourcePath qname, ObjectList prefixMap, ObjectList namespaceMap, int mark, int nsid, SgmlParser doc, int idx) {
            base.ParentNode = root;
            this.qname = qname;
            base.IsRunning = false;
            this.entries = prefixMap;
            this.attributes = namespaceMap;
            this.ordinal = mark;
            this.size = nsid;
            this.kind = idx;
            this.context = doc;
        }
        public bool ContainsChild(FeedNode node) {
            FeedNode iter = this.firstChild;
            while (iter != null) {
                if (iter == node) {
                    return true;
                }
                iter = iter.NextNode as FeedNode;
            }
            return false;
        }
        public string Name() {
            string name = this.qname.Address;
            return name;
        }
        public string GetContent() {
            string ldname = this.qname.Prefix;
            return ldname;
        }
        public void SetContent(string @namespace) {
            this.EnsureData().Prefix = @namespace;
        }
        public string GetOsMajorVersion() {
            string prefix = this.qname.Source;
            return prefix;
        }
        public void SetDescription(string prefix) {
            this.EnsureData().SetSource(prefix);
        }
        public string GetKey() {
            string baseuri = this.qname.BuildPath();
            return baseuri;
        }
        public string GetId() {
            string localname = this.qname.Host;
            return localname;
        }
        public void SetLabel(string localname) {
            this.EnsureData().SetHost(localname);
        }
        /// <summary>
        /// Joins the names from the root down to this node. A child "b" under a root "a" gives
        /// "/a/b".
        /// </summary>
        public string GetPath() {
            string xpath = "";
            if (base.ParentNode != null) {
                xpath = base.ParentNode.GetPath();
            }
            xpath += "/" + this.Name();
            return xpath;
        }
        public int GetChildCount() {
            return this.childCount;
        }
        public FeedNode GetFirstChild() {
            return this.firstChild;
        }
        public FeedNode GetLastChild() {
            return this.lastChild;
        }
        public FeedNode GetNextSibling() {
            return base.NextNode as FeedNode;
        }
        public FeedNode GetDotNetFrameworkLabel() {
            return base.PreviousNode as FeedNode;
        }
        public FeedNode GetParent() {
            return base.ParentNode;
        }
        public void SetParent(FeedNode value) {
            base.ParentNode = value;
        }
        /// <summary>
        /// Copies the name data before it is first changed, so nodes that share it are not
        /// affected.
        /// </summary>
        internal ResourcePath EnsureData() {
            if (this.qname == null || base.IsRunning == false) {
                this.qname = new ResourcePath(this.qname);
                base.IsRunning = true;
            }
            return this.qname;
        }
        public void SetData(string name, string localname, string nodeNamespace) {
            this.qname = new ResourcePath(name, localname, nodeNamespace);
            base.IsRunning = true;
        }
        public int ChildCount() {
            return this.childCount;
        }
        public ObjectList GetChildren() {
            ObjectList nodeArray = new ObjectList(this.childCount);
            FeedNode iter = this.firstChild;
            while (iter != null) {
                nodeArray.Add(iter);
                iter = iter.NextNode as FeedNode;
            }
            return nodeArray;
        }
        /// <summary>
        /// Returns the parent's child count whatever the argument is. A node without a parent gives
        /// 0.
        /// </summary>
        public int GetParentChildCount(string prefix) {
            int prefixIndex;
            if (base.ParentNode != null) {
                prefixIndex = base.ParentNode.childCount;
            }
            else {
                prefixIndex = 0;
            }
            return prefixIndex;
        }
        /// <summary>
        /// Matches a declaration by its prefix or by its value, then searches the ancestors.
        /// Returns an empty string when nothing matches up to the root.
        /// </summary>
        public string FindAttribute(string prefix) {
            for (int i = 0; i < this.attributes.GetCount(); ++i) {
                NamespaceDeclaration mnode = (NamespaceDeclaration)this.attributes.Get(i);
                if (ObjectStack.AreStringsEqual<string, string>(mnode.GetPrefix(), prefix, 27, 101) || ObjectStack.AreStringsEqual<string, string>(mnode.GetValue(), prefix, 293, 347)) {
                    return mnode.GetValue();
                }
            }
            if (base.ParentNode != null) {
                return base.ParentNode.FindAttribute(prefix);
            }
            return "";
        }
        public FeedNode SelectByPath(string xpath) {
            return this.SelectNode(new PathSegments(xpath, "/"));
        }
        public FeedNode SelectNode(PathSegments nameParts) {
            FeedNode xpathnode = this.ResolvePath(nameParts, false);
            return xpathnode;
        }
        /// <summary>
        /// Consumes one segment per call and recurses while segments remain. Deeper steps always
        /// run with createReal set to false.
        /// </summary>
        public FeedNode ResolvePath(PathSegments nameParts, bool createReal) {
            FeedNode result = null;
            string currentToken = nameParts.M();
            if (ObjectStack.AreStringsEqual<string, string>(currentToken, ".", 121, 7)) {
                result = this;
            }
            else {
                if (ObjectStack.AreStringsEqual<string, string>(currentToken, "..", 569, 583)) {
                    result = base.ParentNode;
                }
                else {
                    int index1 = 0;
                    int index2 = 0;
                    string predicateExpression = "";
                    if ((index1 = DotIndexFinder.f<string>(currentToken, '[', 272, 374)) > -1) {
                        index2 = TextUtilities.IndexOfChar<string>(currentToken, ']', index1, 602, 630);
                        // The text between the brackets becomes the predicate, and the part before
                        // "[" stays as the name to match.
                        predicateExpression = ValidateTag.TrimText<string>(ByteConverter.Substring(currentToken, index1 + 1, index2), 774, 'ͥ');
                        currentToken = ValidateTag.TrimText<string>(ByteConverter.Substring(currentToken, 0, index1), 78, '-');
                    }
                    if ((index1 = DotIndexFinder.f<string>(currentToken, ':', 924, 1018)) != -1) {
                        string namespaceURI = this.FindAttribute(ValidateTag.TrimText<string>(ByteConverter.Substring(currentToken, 0, index1), 355, 'Ā'));
                        // A prefix with no declaration on this node or its ancestors makes the
                        // whole lookup fail.
                        if (namespaceURI.Length == 0) {
                            return null;
                        }

                        if (namespaceURI.EndsWith("/") == false) {
                            namespaceURI = namespaceURI + "/";
                        }

                        currentToken = namespaceURI + ValidateTag.TrimText<string>(ByteConverter.SubstringFromIndex(currentToken, index1 + 1), 831, '͜');
                    }

                    // With createReal set, the step tests this node itself instead of searching
                    // its children.
                    if (currentToken.Length > 0 && createReal == true && this.MatchesPattern(currentToken) == false) {
                        return null;
                    }
                    else {
                        if (predicateExpression.Length > 0 && this.firstChild != null) {
                            // An empty predicate also counts as a number. It parses to 0 and is
                            // then rejected by the range check.
                            if (FeedNode.IsNumber(predicateExpression) == true) {
                                index1 = FeedNode.ParseNumber(predicateExpression);
                                // Positions are 1-based. The bound is the total number of
                                // children, while the loop below counts only matching children, so
                                // an unreached position leaves result null.
                                if (index1 <= 0 || index1 > this.childCount) {
                                    return null;
                                }

                                if (createReal == false) {
                                    for (result = this.firstChild; result != null; result = result.NextNode as FeedNode) {
                                        if (result.MatchesPattern(currentToken) == true) {
                                            --index1;
                                        }

                                        if (index1 == 0) {
                                            break;
                                        }
                                    }
                                }
                                else {
                                    if (index1 != 1) {
                                        return null;
                                    }
                                }
                            }
                            else {
                                if (ZipEntryMetadata.EvaluateStringCondition<string, string>(predicateExpression, "@", 723, 674)) {
                                    string valToken = "";
                                    string nameToken = "";
                                    // Handles the form [@name=value] or [@name]. The "=" must come
                                    // after at least one name character.
                                    if ((index1 = TextUtilities.IndexOfChar<string>(predicateExpression, '=', 1, 76, 96)) > 1) {
                                        valToken = ValidateTag.TrimText<string>(ByteConverter.Substring(predicateExpression, 1, index1), 849, '̲');
                                        ++index1;
                                        index2 = AtomFeedWriter3.GetStringLength<string>(predicateExpression, '\u0019', 101) - 1;
                                        char quoteChar = KeyParser.GetCharAt<string>(predicateExpression, index2, 912, 'Ζ');
                                        if (quoteChar == '"' || quoteChar == '\'') {
                                            // Quotes are skipped from both ends of the value, so
                                            // [@id='5'] compares the attribute id with 5.
                                            while (KeyParser.GetCharAt<string>(predicateExpression, index1, 668, 'ʚ') == quoteChar) {
                                                ++index1;
                                            }
                                        }

                                        quoteChar = KeyParser.GetCharAt<string>(predicateExpression, index2, 864, 'ͦ');
                                        if (quoteChar == '"' || quoteChar == '\'') {
                                            while (KeyParser.GetCharAt<string>(predicateExpression, index2, 199, 'Á') == quoteChar) {
                                                --index2;
                                            }
                                        }

                                        nameToken = ValidateTag.TrimText<string>(ByteConverter.Substring(predicateExpression, index1, index2 + 1), 106, '\t');
                                    }
                                    else {
                                        valToken = ValidateTag.TrimText<string>(ByteConverter.SubstringFromIndex(predicateExpression, 1), 695, '˔');
                                    }

                                    if (createReal == false) {
                                        result = this.firstChild;
                                        while (result != null) {
                                            if (result.MatchesPattern(currentToken) && result.HasEntry(valToken, nameToken)) {
                                                break;
                                            }

                                            result = result.NextNode as FeedNode;
                                        }
                                    }
                                    else {
                                        if (this.HasEntry(valToken, nameToken) == false) {
                                            return null;
                                        }
                                    }
                                }
                                else {
                                    // last() selects the final matching child. last()-n steps back
                                    // n further matches, and a non-numeric n fails.
                                    if (ZipEntryMetadata.EvaluateStringCondition<string, string>(predicateExpression, "last()", 846, 831)) {
                                        index2 = 0;
                                        if ((index1 = DotIndexFinder.f<string>(predicateExpression, '-', 171, 205)) > -1) {
                                            string subPredicateExpression = ValidateTag.TrimText<string>(ByteConverter.SubstringFromIndex(predicateExpression, index1 + 1), 825, '͚');
                                            if (FeedNode.IsNumber(subPredicateExpression) == true) {
                                                index2 = FeedNode.ParseNumber(subPredicateExpression);
                                            }
                                            else {
                                                return null;
                                            }
                                        }

                                        for (result = this.lastChild; result != null; result = result.PreviousNode as FeedNode) {
                                            if (result.MatchesPattern(currentToken) == true) {
                                                if (index2 == 0) {
                                                    break;
                                                }

                                                --index2;
                                            }
                                        }
                                    }
                                    else {
                                        return null;
                                    }
                                }
                            }
                        }
                        else {
                            if (createReal == false) {
                                for (result = this.firstChild; result != null; result = result.NextNode as FeedNode) {
                                    if (result.MatchesPattern(currentToken) == true) {
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // With createReal set, the result is always this node, whatever was found above.
            if (createReal == true) {
                result = this;
            }

            if (nameParts.D() && result != null) {
                result = result.ResolvePath(nameParts, false);
            }

            return result;
        }
        public bool MatchesPattern(string qname) {
            // An empty name or "*" matches any node.
            if (qname.Length == 0 || ObjectStack.AreStringsEqual<string, string>(qname, "*", 607, 545)) {
                return true;
            }
            return this.qname.Matches(qname);
        }
        private static bool IsNumber(string numExp) {
            for (int i = 0; i < numExp.Length; ++i) {
                if (!ExtensionCollection.IsDigitChar(KeyParser.GetCharAt<string>(numExp, i, 656, 'ʖ'), 133, 218)) {
                    return false;
                }
            }
            return true;
        }
        private static int ParseNumber(string numExp) {
            int exp = 0;
            for (int i = 0; i < numExp.Length; ++i) {
                exp = exp * 10 + (int)(numExp[i] - '0');
            }
            return exp;
        }
        /// <summary>
        /// A name written as "p:local" must also match the entry prefix. Without a colon, any
        /// prefix is accepted.
        /// </summary>
        public bool HasEntry(string name, string localname) {
            string mprefix = "";
            int idxCol = name.IndexOf(':');
            if (idxCol >= 0) {
                mprefix = name.Substring(0, idxCol);
                name = name.Substring(idxCol + 1);
            }
            for (int i = 0; i < this.entries.GetCount(); ++i) {
                NamedValue mnode = (NamedValue)this.entries.ItemAt(i);
                if (mprefix.Length > 0 && !ObjectStack.AreStringsEqual<string, string>(mnode.GetPrefix(), mprefix, 274, 364)) {
                    continue;
                }
                if (ObjectStack.AreStringsEqual<string, string>(mnode.GetLocalName(), name, 713, 695) && ObjectStack.AreStringsEqual<string, string>(mnode.GetContent(), localname, 303, 337)) {
                    return true;
                }
            }
            return false;
        }
        public void AppendChild(FeedNode node) {
            node.ParentNode = this;
            this.InsertAfter(this.lastChild, node);
        }
        /// <summary>
        /// Nodes recorded in childList are never linked. The count is raised before linking, and a
        /// null anchor or an empty list puts the node first.
        /// </summary>
        private void InsertAfter(FeedNode where, FeedNode before) {
            if (this.childList.IndexOf(before) != -1) {
                return;
            }
            ++this.childCount;
            // An anchor that is not a child of this node is not checked. The node is linked next
            // to it anyway.
            if (this.firstChild == null || this.lastChild == null || where == null) {
                this.Prepend(before);
                return;
            }
            FeedNode next = where.NextNode as FeedNode;
            where.NextNode = before;
            before.PreviousNode = where;
            before.NextNode = next;
            if (next == null) {
                this.lastChild = before;
            }
            else {
                next.PreviousNode = before;
            }
        }
        private void Prepend(FeedNode node) {
            FeedNode first = this.firstChild;
            if (first == null) {
                this.firstChild = (this.lastChild = node);
                node.NextNode = (node.PreviousNode = null);
            }
            else {
                node.NextNode = this.firstChild;
                node.PreviousNode = null;
                this.firstChild.PreviousNode = node;
                this.firstChild = node;
            }
        }
        public void RemovePath(string name) {
            FeedNode node = this.SelectByPath(name);
            if (node != null) {
                this.RemoveNode(node);
            }
        }
        public void RemoveNode(FeedNode node) {
            // Only the parent recorded on the node may remove it. A node whose parent is this one
            // but that is not in the list is recorded in childList, and InsertAfter then refuses
            // it.
            if (node.ParentNode != this) {
                return;
            }
            if (!this.ContainsChild(node)) {
                this.childList.Add(node);
                return;
            }
            --this.childCount;
            // Unlinks the node by joining its neighbours, and moves first or last when the node
            // was at either end. The node's own links are left as they were.
            FeedNode prev = node.PreviousNode as FeedNode;
            FeedNode curr = node.NextNode as FeedNode;
            if (prev == null) {
                this.firstChild = curr;
            }
            else {
                prev.NextNode = curr;
            }
            if (curr == null) {
                this.lastChild = prev;
            }
            else {
                curr.PreviousNode = prev;
            }
        }
        public void RemoveAt(int index) {
            FeedNode node = this.GetChildAt(index);
            if (node != null) {
                this.RemoveNode(node);
            }
        }
        public FeedNode FindChild(string qname) {
            FeedNode child = this.firstChild;
            while (child != null) {
                if (child.MatchesPattern(qname)) {
                    return child;
                }
                child = child.NextNode as FeedNode;
            }
            return null;
        }
        public FeedNode GetChildAt(int index) {
            FeedNode child = this.firstChild;
            // A negative index gives the first child. An index past the end gives null.
            while (index-- > 0 && child != null) {
                child = child.NextNode as FeedNode;
            }
            return child;
        }
        public void InsertChildAt(FeedNode node, int index) {
            node.ParentNode = this;
            FeedNode before = index > 0 ? this.GetChildAt(index - 1) : null;
            this.InsertAfter(before, node);
        }
        public void AddChildAt(FeedNode node, int index) {
            this.InsertChildAt(node, index);
        }
        public string GetSortedNames() {
            string sqlString = MIRORELItemSorter.ConvertToString<object>(this.nameIndex, 734, 705);
            return sqlString;
        }
        public void ResetName(string sqlCommand) {
            this.nameIndex.SetLength(0);
            this.nameIndex.AppendString(sqlCommand);
        }
        /// <summary>
        /// A shallow copy. The clone shares the child links, the lists and the name data with the
        /// original.
        /// </summary>
        public override object Clone() {
            object clone = this.MemberwiseClone();
            return clone;
        }
        internal static short ToInt16Value<T0>(T0 value, char first, int second) {
            // The value is converted only when the arguments XOR to 103. Otherwise 12 is returned.
            if ((second ^ first) - 103 == 0) {
                return Convert.ToInt16((object)value);
            }
            return 12;
        }
    }
}
