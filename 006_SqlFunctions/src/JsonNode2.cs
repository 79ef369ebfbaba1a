/*
 * Holds one JSON value as a tree node with a name, a parent, a doubly linked list of children,
 * text and offsets into the parsed source, and resolves path expressions against that tree. The
 * streaming reader creates nodes, names them, appends to their Text and attaches each one to its
 * parent with AppendChild when its value closes. SelectSteps handles slash-separated steps and
 * SelectPath handles JSONPath-style segments. Each consumes one step, picks a child by name and an
 * optional [n] or [last()-n] predicate, stores the chosen index in the node's position field, and
 * then recurses on the remaining steps. Children are only ever added at the end, so sibling order
 * is the order of appending.
 */
namespace SqlFunctions {
    using System;

    /// <summary>
    /// previousSibling and nextSibling link a node to its neighbours under the same parent, and
    /// childCount, firstChild and lastChild describe its own child list. StartOffset, ValueEnd and
    /// EndOffset are positions the reader records in its source text. flags holds the mode the
    /// reader passes to CloseObject: 0 for an object, 1 for an array, 2 for a quoted value, 3 for a
    /// class-2 run, 4 for true or false and 5 for null. position is written by the path selectors.
    /// </summary>
    internal sealed class JsonNode2 : JsonNodeBase {

        /// <summary>内部使用</summary>
        private int childCount = 0;

        /// <summary>内部使用</summary>
        private string identifier = "";

        /// <summary>内部使用</summary>
        private JsonNode2 parent;

        /// <summary>内部使用</summary>
        private JsonNode2 firstChild;

        /// <summary>内部使用</summary>
        private JsonNode2 lastChild;

        /// <summary>内部使用</summary>
        private JsonNode2 previousSibling;

        /// <summary>内部使用</summary>
        private JsonNode2 nextSibling;

        /// <summary>内部使用</summary>
        internal int StartOffset;

        /// <summary>内部使用</summary>
        internal int ValueEnd;

        /// <summary>内部使用</summary>
        internal int EndOffset;

        /// <summary>内部使用</summary>
        private int flags = 0;

        /// <summary>内部使用</summary>
        private int position = 0;

        /// <summary>内部使用</summary>
        internal TextBuilder Text = new TextBuilder();

        /// <summary>内部使用</summary>
        public JsonNode2() {
        }

        /// <summary>内部使用</summary>
        public JsonNode2(JsonNode2 parentNode, int offset) : this(parentNode, "", offset) {
        }

        /// <summary>内部使用</summary>
        public JsonNode2(JsonNode2 parentNode, string name, int offset) {
            // Only the upward link is set here; the node joins the parent's child list only when
            // the parent's AppendChild is called. Start and end offsets both begin at the given
            // offset.
            this.identifier = name;
            this.parent = parentNode;
            this.StartOffset = offset;
            this.EndOffset = offset;
        }

        /// <summary>内部使用</summary>
        public void SetFlags(int value) {
            this.flags = value;
        }

        /// <summary>内部使用</summary>
        public string GetName() {
            return identifier;
        }

        /// <summary>内部使用</summary>
        public void SetName(string identifier) {
            this.identifier = identifier;
        }

        /// <summary>内部使用</summary>
        public JsonNode2 GetParent() {
            return parent;
        }

        /// <summary>内部使用</summary>
        public int GetChildCount() {
            return childCount;
        }

        /// <summary>内部使用</summary>
        public ObjectList CopyChildren() {
            // Makes detached copies, one per child in sibling order, carrying only the name,
            // StartOffset and text; the copies have no parent, children, flags or end offsets.
            ObjectList list = new ObjectList(childCount);
            JsonNode2 child = firstChild;
            for (; child != null; child = child.nextSibling) {
                JsonNode2 copy = new JsonNode2(null, child.identifier, child.StartOffset);
                copy.SetText(child.GetText());
                list.Add(copy);
            }
            return list;
        }

        /// <summary>内部使用</summary>
        public JsonNode2 SelectSteps(StringTokenizer tokens, bool fromRoot, bool oneBased) {
            // "." keeps this node and ".." moves to the parent, which is null at the top; any
            // other token is a name with an optional bracketed predicate.
            JsonNode2 node = null;
            string str = tokens.ReadToken();
            if (str.Equals(".")) {
                node = this;
            }
            else if (str.Equals("..")) {
                node = parent;
            }
            else {
                int indexBegin = 0;
                int indexEnd = 0;
                string str2 = "";
                // A step such as item[2] is split at '[' and the first ']' after it; str2 is then
                // used as the predicate and str as the name to match.
                if ((indexBegin = str.IndexOf('[')) > -1) {
                    indexEnd = str.IndexOf(']', indexBegin);
                    str2 = StringUtil.h(str, indexBegin + 1, indexEnd).Trim();
                    str = StringUtil.h(str, 0, indexBegin).Trim();
                }
                // Without children the plain-name branch below runs instead and finds nothing, so
                // only the root name check can still select a node.
                if (str2.Length > 0 && firstChild != null) {
                    if (AllDigit(str2)) {
                        // With oneBased false, item[2] gives a count of 2; with oneBased true the
                        // count is one higher, so item[0] gives 1. Counts below 1 or above
                        // childCount (all children, not only matching ones) fail.
                        indexBegin = Atoi(str2);
                        if (oneBased) {
                            indexBegin++;
                        }
                        if (indexBegin < 1 || indexBegin > childCount) {
                            return null;
                        }
                        if (!fromRoot) {
                            node = firstChild;
                            // Decrements only on children whose name matches and stops when the
                            // count reaches zero, so item[2] lands on the second match; with fewer
                            // matches node runs off the end as null.
                            while (node != null) {
                                if (node.MatchesName(str)) {
                                    indexBegin--;
                                }
                                if (indexBegin == 0) {
                                    break;
                                }
                                node = node.nextSibling;
                            }
                            if (node != null) {
                                // position gets the number as written, not the adjusted count.
                                node.position = Atoi(str2);
                            }
                        }
                        else if (indexBegin != 1) {
                            // From the root only the first position is accepted, and the root
                            // itself is then chosen by the name check after the branches.
                            return null;
                        }
                    }
                    else if (str2.StartsWith("last()")) {
                        indexEnd = 0;
                        // last() alone means an offset of 0 and last()-N reads N after the '-'. A
                        // '-' with nothing after it also gives 0, because AllDigit accepts an
                        // empty string.
                        if ((indexBegin = str2.IndexOf('-')) > -1) {
                            string str3 = StringUtil.u(str2, indexBegin + 1).Trim();
                            if (AllDigit(str3)) {
                                indexEnd = Atoi(str3);
                            }
                            else {
                                return null;
                            }
                        }
                        // lastChild is non-null because firstChild was checked above. Counting
                        // back, item[last()-1] passes the last match and stops at the one before
                        // it; position becomes childCount minus N.
                        node = lastChild;
                        int i = node.parent.childCount - indexEnd;
                        while (node != null) {
                            if (node.MatchesName(str)) {
                                if (indexEnd == 0) {
                                    break;
                                }
                                indexEnd--;
                            }
                            node = node.previousSibling;
                        }
                        if (node != null) {
                            node.position = i;
                        }
                    }
                    else {
                        return null;
                    }
                }
                else if (!fromRoot) {
                    // Without a predicate the first matching child is taken, and an empty name or
                    // "*" takes the first child.
                    node = firstChild;
                    while (node != null) {
                        if (node.MatchesName(str)) {
                            break;
                        }
                        node = node.nextSibling;
                    }
                }
            }
            // On the first step from the root the name is tested against this node itself, and a
            // match replaces any child found above.
            if (fromRoot && MatchesName(str)) {
                node = this;
            }
            // Later steps always search children (fromRoot false), and a null at any step ends the
            // walk.
            if (tokens.HasMoreTokens() && node != null) {
                return node.SelectSteps(tokens, false, oneBased);
            }
            return node;
        }

        /// <summary>内部使用</summary>
        public JsonNode2 SelectPath(PathEnumerator path) {
            // "@" or "$" selects this node and ".." always fails. Other segments follow the
            // SelectSteps rules, except that indexes are zero-based and there is no root name
            // check.
            JsonNode2 node = null;
            string step = path.NextSegment();
            if (step.Equals("@") || step.Equals("$")) {
                node = this;
            }
            else if (step.Equals("..")) {
                return null;
            }
            else {
                int i = 0;
                int num = 0;
                string str = "";
                if ((i = step.IndexOf("[")) > -1) {
                    num = step.IndexOf("]", i);
                    str = StringUtil.h(step, i + 1, num).Trim();
                    step = StringUtil.h(step, 0, i).Trim();
                }
                if (str.Length > 0 && firstChild != null) {
                    if (AllDigit(str)) {
                        i = Atoi(str);
                        // Valid indexes run from 0 to childCount - 1. The walk stops once the
                        // count drops below zero, so [0] is the first match and [1] the second.
                        if (i < 0 || i >= childCount) {
                            return null;
                        }
                        node = firstChild;
                        while (node != null) {
                            if (node.MatchesName(step)) {
                                i--;
                            }
                            if (i < 0) {
                                break;
                            }
                            node = node.nextSibling;
                        }
                        if (node != null) {
                            node.position = Atoi(str);
                        }
                    }
                    else if (str.StartsWith("last()")) {
                        num = 0;
                        if ((i = str.IndexOf("-")) > -1) {
                            string str2 = StringUtil.u(str, i + 1).Trim();
                            if (AllDigit(str2)) {
                                num = Atoi(str2);
                            }
                            else {
                                return null;
                            }
                        }
                        node = lastChild;
                        // This is the same backward count as in SelectSteps: [last()] is the last
                        // matching child and [last()-2] the third match from the end.
                        int i2 = node.parent.childCount - num;
                        while (node != null) {
                            if (node.MatchesName(step)) {
                                if (num == 0) {
                                    break;
                                }
                                num--;
                            }
                            node = node.previousSibling;
                        }
                        if (node != null) {
                            node.position = i2;
                        }
                    }
                    else {
                        return null;
                    }
                }
                else {
                    node = firstChild;
                    while (node != null) {
                        if (node.MatchesName(step)) {
                            break;
                        }
                        node = node.nextSibling;
                    }
                }
            }
            if (path.HasNext() && node != null) {
                return node.SelectPath(path);
            }
            return node;
        }

        /// <summary>内部使用</summary>
        public bool MatchesName(string x) {
            // An empty name or "*" is a wildcard; any other name is compared through StringUtil.n.
            if (x.Length == 0 || x.Equals("*")) {
                return true;
            }
            return StringUtil.n(identifier, x);
        }

        /// <summary>内部使用</summary>
        private static bool AllDigit(string str) {
            // An empty string yields true; callers check Length first, except when reading N in
            // last()-N.
            int num = 0;
            while (num < str.Length) {
                if (!char.IsDigit(str[num])) {
                    return false;
                }
                num++;
            }
            return true;
        }

        /// <summary>内部使用</summary>
        private static int Atoi(string str) {
            // This expects input that has passed AllDigit. Each digit shifts the total one decimal
            // place, so "305" builds 3, then 30, then 305.
            int i = 0;
            for (int j = 0; j < str.Length; j++) {
                i = (i * 10) + (str[j] - '0');
            }
            return i;
        }

        /// <summary>内部使用</summary>
        public void AppendChild(JsonNode2 child) {
            // The child is reparented before it is linked. Passing lastChild as the anchor means
            // children are appended in call order.
            child.parent = this;
            InsertChild(lastChild, child);
        }

        /// <summary>内部使用</summary>
        private void InsertChild(JsonNode2 after, JsonNode2 child) {
            // childCount is incremented before either path runs, so it equals the number of
            // insertions.
            childCount++;
            // An empty list or a null anchor goes through InsertAsFirstChild; from AppendChild
            // that happens only for the first child.
            if (firstChild == null || lastChild == null || after == null) {
                InsertAsFirstChild(child);
                return;
            }
            JsonNode2 next = after.nextSibling;
            after.nextSibling = child;
            child.previousSibling = after;
            child.nextSibling = next;
            // When the anchor was the last child, the new node becomes lastChild.
            if (next == null) {
                lastChild = child;
            }
        }

        /// <summary>内部使用</summary>
        private void InsertAsFirstChild(JsonNode2 child) {
            JsonNode2 first = firstChild;
            if (first == null) {
                // The first child of an empty list is both first and last, with both of its
                // sibling links cleared.
                firstChild = (lastChild = child);
                child.nextSibling = (child.previousSibling = null);
            }
            else {
                child.nextSibling = firstChild;
                firstChild.previousSibling = child;
                firstChild = child;
            }
        }

        /// <summary>内部使用</summary>
        public string GetText() {
            // Returns everything appended to Text, including the reader's direct appends in
            // CopyContent.
            return Text.ToString();
        }

        /// <summary>内部使用</summary>
        public void SetText(string str) {
            Text.h(0);
            Text.TO(str);
        }

        /// <summary>内部使用</summary>
        public override object Clone() {
            // MemberwiseClone copies fields shallowly, so the clone shares the Text builder,
            // parent and sibling references with the original.
            return MemberwiseClone();
        }
    }
}
