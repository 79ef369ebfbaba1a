/*
 * Builds a tree of named nodes. Each node keeps its first and last child, a child count, its
 * parent and previous sibling in links, and its next sibling in the base X field. Children are
 * added through uu or O, which set the parent and link the node after a given sibling, and removed
 * through uE, which relinks neighbours and keeps both ends current. Lookups walk the tree by
 * slash-separated paths in D, by RpL segments in m, or by name and index. E and g rebuild a node's
 * path text by recursing up the parent chain.
 */
namespace kwo170n
{
    using System;
    using System.Collections;

    /// <summary>
    /// Node of the parsed document tree.
    /// </summary>
    internal sealed class RpR : RdE
    {

        #region Variables

        /// <summary>
        /// firstChild and lastChild bound the child list, which is linked forward through base X
        /// and backward through links.d. InsertAfter, InsertFirst and uE keep both ends current.
        /// </summary>
        private RpR firstChild;
        private RpR lastChild;
        /// <summary>
        /// Holds the node's text, read back by D() and rewritten by ur.
        /// </summary>
        internal Riw hcs;
        /// <summary>
        /// j and M both receive the sIdx constructor argument, and r carries j into each copy it
        /// makes.
        /// </summary>
        internal int j;
        internal int t;
        internal int M;
        /// <summary>
        /// Raised by InsertAfter and lowered by uE. Numeric indexes in D and m are bounded by it,
        /// and last() lookups subtract from it.
        /// </summary>
        private int childCount;
        private string name;
        /// <summary>
        /// Written by D and m when an indexed lookup succeeds, and printed by NameSegment and
        /// JsonPathSegment for unnamed nodes.
        /// </summary>
        private int position;
        /// <summary>
        /// Carries U, which y returns and u sets, a, the parent, and d, the previous sibling.
        /// </summary>
        private AlterTableClause.x links;
        #endregion

        #region Methods

        public RpR() {
            links = new AlterTableClause.x();
            hcs = new Riw();
            childCount = 0;
            name = "";
            // With no parent set, E and g treat this node as the top of the chain and stop
            // recursing here.
            position = 0;

            int stackIndex = 0;
            links.U = stackIndex;
        }

        public RpR(RpR parent, int sIdx) : this(parent, "", sIdx) {
        }

        public RpR(RpR parent, string n, int sIdx) {
            links = new AlterTableClause.x();
            hcs = new Riw();
            childCount = 0;
            name = "";
            position = 0;

            int stackIndex = 0;
            links.U = stackIndex;
            name = n;

            // The parent is only recorded here. The node is not added to the parent's child list;
            // uu or O must do that.
            links.a = parent;
            j = sIdx;
            this.M = sIdx;
        }

        /// <summary>
        /// Stack index getter.
        /// </summary>
        public int y() {
            return links.U;
        }

        public void u(int index)
        {
            links.U = index;
        }

        /// <summary>
        /// Name getter.
        /// </summary>
        public string u() {
            return name;
        }

        /// <summary>
        /// Name setter.
        /// </summary>
        public void E(string n)
        {
            name = n;
        }

        private string NameSegment() {
            // A node whose name fails the aR.h check is rendered as its position in brackets;
            // position 2 gives "[2]".
            if (aR.h<string>(name, 'Ù', '¼') > 0) {
                return name;
            }

            return (object) StringConcatProxy.K<object, object, object>("[", (object) position, "]", '\u0005', 85) as string;
        }

        public string P(bool skipFirst)
        {
            // skipFirst picks the bracketed JSON-style form from g over the slash form from E.
            return skipFirst ? this.g() : this.E();
        }

        /// <summary>
        /// Path getter.
        /// </summary>
        public string E()
        {
            // Recurses to the top first, so "b" under "a" under a parentless node named "r" gives
            // "/r/a/b".
            object parentPath = "";

            if (links.a != null)
            {
                parentPath = links.a.E();
            }

            return (string) (object) RvB.J<string, string, string>(parentPath as string, "/", NameSegment(), 'ǧ', 465);
        }

        private string JsonPathSegment() {
            // A node named "json" becomes "$", other named nodes become ['name'], and unnamed
            // nodes become [position]. So an unnamed child at position 2 under "x" under a
            // parentless "json" gives "$['x'][2]".
            if (aR.h<string>(name, 'ϫ', 'Ύ') > 0)
            {
                if (StringEqualsProxy.Q<string, string>(name, "json", 213, 239)) {
                    return "$";
                }

                return (string) (object) RvB.J<string, string, string>("['", name, "']", '͍', 891);
            }

            return string.Concat((object) "[", (object) position, (object) "]");
        }

        public string g() {
            object parentPath = "";

            if (links.a != null)
            {
                parentPath = links.a.g();
            }

            return (string) (object) TwoPartConcatProxy.B<string, string>((string) parentPath, this.JsonPathSegment(), 'p', 96);
        }

        /// <summary>
        /// Counts in Hand
        /// </summary>
        public int i() {
            return childCount;
        }

        /// <summary>
        /// First child getter.
        /// </summary>
        public RpR m() {
            return firstChild;
        }

        /// <summary>
        /// Last child getter.
        /// </summary>
        public RpR T() {
            return lastChild;
        }

        /// <summary>
        /// Next sibling getter.
        /// </summary>
        public RpR Q() {
            // The next sibling lives in the base class's X, while the previous one is links.d.
            RdE n = base.X;
            return (object) n as RpR;
        }

        /// <summary>
        /// Previous sibling getter.
        /// </summary>
        public RpR H() {
            return links.d;
        }

        /// <summary>
        /// Parent getter.
        /// </summary>
        public RpR X() {
            return links.a;
        }

        public int O() {
            return childCount;
        }

        /// <summary>
        /// Returns copies of the child nodes with their names and contents.
        /// </summary>
        public ObjectVector r()
        {
            // Each copy has no parent and no children. It carries only the name, j and the text
            // from D(), so it shares no links with this tree.
            ObjectVector results = new ObjectVector(childCount);
            RdE n = firstChild;

            while (n != null)
            {
                RdE copy = new RpR((RpR) null, ((RpR) n).name, ((RpR) n).j);
                ((RpR) copy).ur(((RpR) n).D());
                ListAddProxy.R<object, System.Collections.ArrayList>(results, (RpR) copy, 533, 630);
                n = n.X;
            }

            return results;
        }

        /// <summary>
        /// Gets the number of children of the parent node.
        /// </summary>
        public int r(string name) {
            // A parentless node reports 0.
            if (links.a != null)
                return links.a.childCount;
            return 0;
        }

        /// <summary>
        /// Returns an RpR object at the matching XPATH like "path" string.
        /// </summary>
        /// <param name="p">
        /// XPATH: Identify Child/grand-child/grand-grand-child/ ... element 
        /// </param>
        public RpR a(string p)
        {
            // Lookup starts at this node, not at the top of the tree, and never creates nodes.
            return this.Q(new Asn1Codec.StringTokenizer(p, "/"));
        }

        public RpR Q(Asn1Codec.StringTokenizer f)
        {
            return this.D(f, false, false);
        }

        public RpR Q(Asn1Codec.StringTokenizer f, bool autoCreate)
        {
            return this.D(f, autoCreate, false);
        }

        public RpR D(Asn1Codec.StringTokenizer f, bool autoCreate, bool even00) {
            RdE target = null;

            // One token is consumed per call and the rest is handled by recursion. So "a/b[2]"
            // resolves a under this node, then the second child named b under a.
            string nextNodeName = (object) f.NextToken() as string;

            // "." stays on this node and ".." moves to the parent; neither form takes a bracket
            // index.
            if (StringEqualsProxy.Q<string, string>(nextNodeName, ".", 183, 141)) {
                target = this;
            } else if (StringEqualsProxy.Q<string, string>(nextNodeName, "..", 200, 242)) {
                target = links.a;
            } else {
                int indexOpen = 0;
                int indexClose = 0;
                string xpathIdx = "";

                // A bracket suffix is split off. "item[3]" gives nextNodeName "item" and xpathIdx
                // "3", each passed through SE.V after the substring.
                if ((indexOpen = StringIndexOfProxy.V<string>(nextNodeName, '[', 'Ȍ', 577)) > -1) {
                    indexClose = SY.n<string>(nextNodeName, ']', indexOpen, 418, 493);
                    xpathIdx = SE.V<string>(TextByteUtil.Sk(nextNodeName, indexOpen + 1, indexClose), 770, 818);
                    nextNodeName = SE.V<string>(TextByteUtil.Sk(nextNodeName, 0, indexOpen), 467, 483);
                }

                // Index handling runs only when xpathIdx passes the aR.h check and this node has a
                // child. Otherwise the step falls to the unindexed branch.
                bool repeat = aR.h<string>(xpathIdx, '˟', 'ʺ') > 0 && firstChild != null;

                if (repeat) {
                    if (IsNumber(xpathIdx)) {
                        // Index is number
                        int idx = ParseNumber(xpathIdx);
                        // even00 shifts a zero-based index to one-based, so "item[0]" with even00
                        // true selects the first match.
                        if (even00) {
                            idx++;
                        }
                        // The bound is the total child count, not the number of children with this
                        // name, so "item[5]" under three children returns null at once.
                        if (idx < 1 || idx > childCount) {
                            // Could be empty
                            return null;
                        }
                        // Counts down on each name match. With idx 2 and children item, other,
                        // item, the walk stops on the third child. If fewer matches exist, the
                        // walk runs off the end and target is null.
                        if (!autoCreate) {
                            target = firstChild;
                            while (target != null) {
                                if (((RpR) target).w(nextNodeName)) {
                                    idx--;
                                }
                                if (idx == 0) {
                                    break;
                                }
                                target = target.X;
                            }

                            if (target != null) {
                                ((RpR) target).position = ParseNumber(xpathIdx);
                            }
                        } else if (idx != 1) {
                            return null;
                        }
                    }
                    else if (Fwa.K<string, string>(xpathIdx, "last()", 'ŉ', 266)) {
                        // last
                        int idxDash = 0;
                        // last() may carry an offset. With three "item" children, "last()-1" sets
                        // idxDash to 1 and stops on the second-to-last match, giving lastIdx 3 - 1
                        // = 2.
                        if ((indexOpen = StringIndexOfProxy.V<string>(xpathIdx, '-', 'Ȥ', 617)) > -1) {
                            string offset = SE.V<string>(TextByteUtil.BI(xpathIdx, indexOpen + 1), 499, 451);
                            if (IsNumber(offset)) {
                                idxDash = ParseNumber(offset);
                            }
                            else {
                                return null;
                            }
                        }
                        target = lastChild;
                        // lastChild is non-null here because the branch required a first child.
                        // Its parent is this node when it was added by uu or O, and lastIdx counts
                        // all children, not only matches.
                        int lastIdx = ((RpR) target).links.a.childCount - idxDash;
                        while (target != null) {
                            if (((RpR) target).w(nextNodeName)) {
                                if (idxDash == 0) {
                                    break;
                                }
                                idxDash--;
                            }
                            target = ((RpR) target).links.d;
                        }

                        if (target != null) {
                            ((RpR) target).position = lastIdx;
                        }
                    } else {
                        // Any other bracket content yields null.
                        return null;
                    }
                } else {
                    if (!autoCreate) {
                        // Without autoCreate, an unindexed step takes the first child whose name
                        // matches, and "*" takes the first child.
                        target = firstChild;
                        while (target != null) {
                            if (((RpR) target).w(nextNodeName)) {
                                break;
                            }
                            target = target.X;
                        }
                    }
                }
            }

            // With autoCreate, a step matching this node's own name resolves to this node,
            // replacing any child found above.
            if (autoCreate && w(nextNodeName)) {
                target = this;
            }
            if (f.HasMoreTokens() && target != null) {
                // Recursion passes autoCreate as false, so it affects only the first step, while
                // even00 carries through every step.
                return ((RpR) target).D(f, false, even00);
            } else {
                return (RpR) target;
            }
        }

        /// <summary>
        /// Returns the node at the matching JSON path.
        /// </summary>
        public RpR m(RpL p)
        {
            RdE node = null;

            // Mirrors D for segments read from p.u(), but indexes are zero-based against
            // childCount and ".." yields null instead of the parent.
            string nextNodeName = (object) p.u() as string;

            // "@" and "$" both stay on this node.
            if (StringEqualsProxy.Q<string, string>(nextNodeName, "@", 433, 395) || StringEqualsProxy.Q<string, string>(nextNodeName, "$", 340, 366))
            {
                node = this;
            }
            else if (StringEqualsProxy.Q<string, string>(nextNodeName, "..", 761, 707))
            {
                return null;
            }
            else
            {
                int indexOpen = 0;
                int indexClose = 0;
                string xpathIdx = "";

                if ((indexOpen = MelmeTro.OdataOps.DeleteTable.t<string, string>(nextNodeName, "[", 723, 665)) > -1) {
                    indexClose = EZn.y<string, string>(nextNodeName, "]", indexOpen, 62, 77);
                    xpathIdx = SE.V<string>(TextByteUtil.Sk(nextNodeName, indexOpen + 1, indexClose), 848, 864);
                    nextNodeName = SE.V<string>(TextByteUtil.Sk(nextNodeName, 0, indexOpen), 890, 842);
                }

                bool repeat = aR.h<string>(xpathIdx, 'ä', '\u0081') > 0 && firstChild != null;

                if (repeat) {
                    if (IsNumber(xpathIdx)) {
                        // Index is number
                        int idx = ParseNumber(xpathIdx);
                        // The count goes below zero on the match that follows idx skipped matches.
                        // So [1] over children item, other, item selects the third child, and [0]
                        // the first.
                        if ((idx < 0) || (idx >= childCount)) {
                            return null;
                        }
                        node = firstChild;
                        while (node != null) {
                            if (((RpR) node).w(nextNodeName)) {
                                idx--;
                            }
                            if (idx < 0) {
                                break;
                            }
                            node = node.X;
                        }

                        if (node != null) {
                            ((RpR) node).position = ParseNumber(xpathIdx);
                        }
                    }
                    else if (Fwa.K<string, string>(xpathIdx, "last()", '\u0087', 196)) {
                        // last
                        int idxDash = 0;
                        if ((indexOpen = MelmeTro.OdataOps.DeleteTable.t<string, string>(xpathIdx, "-", 895, 821)) > -1) {
                            string offset = SE.V<string>(TextByteUtil.BI(xpathIdx, indexOpen + 1), 781, 829);
                            if (IsNumber(offset)) {
                                idxDash = ParseNumber(offset);
                            }
                            else {
                                return null;
                            }
                        }
                        node = lastChild;
                        // Same last() arithmetic as in D: the offset steps back over matching
                        // names, and lastIdx is the child count less the offset.
                        int lastIdx = ((RpR) node).links.a.childCount - idxDash;

                        while (node != null) {
                            if (((RpR) node).w(nextNodeName)) {
                                if (idxDash == 0) {
                                    break;
                                }
                                idxDash--;
                            }
                            node = ((RpR) node).links.d;
                        }

                        if (node != null) {
                            ((RpR) node).position = lastIdx;
                        }
                    } else {
                        return null;
                    }
                } else {
                    node = firstChild;
                    while (node != null) {
                        if (((RpR) node).w(nextNodeName)) {
                            break;
                        }
                        node = node.X;
                    }
                }
            }

            // Recursion continues from the matched node while p.L() is true and a node was found.
            if (p.L() && node != null) {
                return ((RpR) node).m(p);
            } else {
                return (RpR) node;
            }
        }

        /// <summary>
        /// Checks whether this node matches the given name.
        /// </summary>
        public bool w(string lName)
        {
            // "*" matches any node; otherwise the comparison with this node's name is left to
            // TextByteUtil.Be.
            if (aR.h<string>(lName, 'ͺ', '̟') == 0 || StringEqualsProxy.Q<string, string>(lName, "*", 104, 82)) {
                return true;
            }
            return TextByteUtil.Be(name, lName);
        }

        private static bool IsNumber(string value)
        {
            // Every character must pass KeyDerivationComponent.d; one failure returns false.
            for (int i = 0; i < aR.h<string>(value, '̺', '͟'); i++)
            {
                if (!KeyDerivationComponent.d(RBg.m<string>(value, i, 'Q', ']'), 453, 392))
                {
                    return false;
                }
            }
            return true;
        }

        private static int ParseNumber(string value)
        {
            int result = 0;
            for (int i = 0; i < aR.h<string>(value, 'ɺ', 'ȟ'); i++)
            {
                // Each character code less 48 is added to ten times the running total, so the
                // digits "42" give 4 * 10 + 2 = 42.
                result = result * 10 + (RBg.m<string>(value, i, 'Ɂ', 'ɍ') - 48);
            }
            return result;
        }

        /// <summary>
        /// Append the Document.
        /// </summary>
        /// <param name="node">
        /// Node appended as the last child of this node.
        /// </param>
        public void uu(RpR node)
        {
            // The parent is set before linking, so later path and last() lookups see it. The node
            // goes after the current lastChild, or first when the list is empty.
            node.links.a = this;
            InsertAfter(lastChild, node);
        }

        /// <summary>
        /// Add a child after the given node.
        /// </summary>
        private void InsertAfter(RpR node, RpR n)
        {
            // The count rises before linking on every path.
            childCount++;

            // A null anchor or an empty list sends the node to the front rather than the end. O
            // with an index past the end therefore prepends.
            if (firstChild == null || lastChild == null || node == null)
            {
                InsertFirst(n);
            }
            else 
            {
                RpR tempNextNode = ((RdE) node).X as RpR;
                ((RdE) node).X = n;

                n.links.d = node;

                ((RdE) n).X = tempNextNode;

                // Inserting after the old last child makes the new node lastChild; otherwise the
                // follower's back link is repointed to it.
                if (tempNextNode == null) {
                    lastChild = n;
                } else {
                    tempNextNode.links.d = n;
                }
            }
        }

        /// <summary>
        /// Add a child at the start.
        /// </summary>
        private void InsertFirst(RpR node)
        {
            // An empty list makes the node both ends with no siblings; otherwise the node is
            // pushed before the old first child.
            if (firstChild == null) {
                lastChild = node;
                firstChild = node;
                ((RdE) node).X = null;
                node.links.d = null;
            } else {
                ((RdE) node).X = firstChild;
                node.links.d = null;
                firstChild.links.d = node;
                firstChild = node;
            }
        }

        /// <summary>
        /// Delete a child found by path.
        /// </summary>
        public void ud(string name)
        {
            // The path is resolved by a from this node, and uE removes the result only if it is a
            // direct child.
            this.uE(this.a(name));
        }

        public void uE(RpR node)
        {
            // A null node or a node belonging to another parent is left alone, so childCount stays
            // in step with the list.
            if (node == null || (object) node.links.a != (object) this) {
                return;
            }

            childCount--;
            RpR tempPreviousSibling = node.links.d;
            RpR tempNextSibling = ((RdE) node).X as RpR;

            // Both directions are repaired: the predecessor, or firstChild, skips forward, and the
            // successor, or lastChild, points back.
            if (tempPreviousSibling == null) {
                firstChild = tempNextSibling;
            } else {
                ((RdE) tempPreviousSibling).X = tempNextSibling;
            }

            if (tempNextSibling == null) {
                lastChild = tempPreviousSibling;
            } else {
                tempNextSibling.links.d = tempPreviousSibling;
            }
        }

        /// <summary>
        /// Delete a child from the document at index description
        /// </summary>
        public void uP(int idx)
        {
            // idx is zero-based, so uP(0) removes the first child and an index past the end does
            // nothing.
            RpR node = this.uk(idx);
            if (node != null) {
                this.uE(node);
            }
        }

        public RpR uY(string name)
        {
            RdE n = firstChild;
            while (n != null)
            {
                // Returns the first child that w accepts, so "*" returns the first child.
                if (((RpR) n).w(name))
                {
                    return (RpR) n;
                }
                n = n.X;
            }
            return null;
        }

        public RpR uk(int idx)
        {
            RdE n = firstChild;
            // uk(2) over three children returns the third. A negative idx returns the first child,
            // since the loop test fails at once.
            while (idx-- > 0 && n != null) {
                n = n.X;
            }
            return (RpR) n;
        }

        public void O(RpR node, int idx) {
            // The new node is inserted after the child at idx, or at the front when no child
            // exists there; like uu, this sets the node's parent.
            node.links.a = this;
            // Because insertion is after the indexed child, O(node, 0) makes the node the second
            // child when a first child exists.
            InsertAfter(this.uk(idx), node);
        }

        public void i(RpR node, int idx) {
            this.O(node, idx);
        }

        #region DHT-Processing

        /// <summary>
        /// Represent the target content for the processed node
        /// </summary>
        public string D() {
            return (string) (object) hcs.B();
        }

        public void ur(string text)
        {
            // hcs.O(0) runs before every Fz, and D() returns what hcs.B() yields afterwards.
            hcs.O(0);
            hcs.Fz(text);
        }
        #endregion

        public override object Clone()
        {
            // MemberwiseClone copies fields shallowly. The clone shares hcs, links and the child
            // references with this node, so changes made through them show in both.
            return this.MemberwiseClone();
        }

        #endregion

        internal sealed class aij
        {
            internal bool L;
            internal int j;
            internal bool I;
            internal int p;
            internal System.Collections.ArrayList q;

            internal aij()
            {
            }
        }
    }

}
