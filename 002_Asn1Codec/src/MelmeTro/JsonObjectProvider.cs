/*
 * Builds a tree of EaO nodes from slash-separated paths and their values, then renders that tree
 * through ToString. Each Assign call splits its path into segments. It looks up or creates one
 * node per segment, starting from the root list in state.Q, and keeps its current position in
 * state.T; that field is null again whenever a call ends. Indexed segments go through ParseIndexes
 * and RecurseChildren, which pad and descend by position. When determineTypes is on, JSON text is
 * parsed with EYg, and WalkObject turns each leaf into its own nested Assign call. The four flags
 * are read on every Assign or ToString call, so they only affect nodes built or rendered after
 * they are set.
 */
using kwo170n;
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace MelmeTro {
    internal class JsonObjectProvider {

    #region Objects
        [StructLayout(LayoutKind.Auto)]
        internal struct PathInfo {
            internal string[] Segments;
            internal int[] Indexes;
            internal int Index;
            internal int Count;
        }
    #endregion

        #region Data
        /// <summary>
        /// Codes from EYg.w() that WalkObject treats as containers: JsonObjectType leads into named
        /// members and JsonArrayType into positions. Any other code is a leaf that is handed to
        /// Assign.
        /// </summary>
        private const int JsonObjectType = 0;
        private const int JsonArrayType = 1;

        /// <summary>
        /// When true, Assign and RemovePath pass the path through two StringTools.Kx calls for
        /// '/Row[' and '/Row' before splitting it.
        /// </summary>
        protected internal bool onlyAddToFirstRow;
        /// <summary>
        /// Passed to each root node's a call in ToString, so a change takes effect on the next
        /// rendering.
        /// </summary>
        protected internal bool renderTextForJsonObjects;
        /// <summary>
        /// Only consulted when Assign gets the default type EaQ&lt;EaO&gt;.c; a JSON-like value
        /// passed with any other type is not expanded.
        /// </summary>
        protected internal bool determineTypes;
        /// <summary>
        /// Apart from reassignment of an existing leaf, this flag also makes a JSON-valued Assign
        /// call RemovePath before parsing.
        /// </summary>
        protected internal bool renderNullAsEmpty;
        private String closer;
        protected internal EF buffer;
        protected internal T<int> levels;
        /// <summary>
        /// Shared by the walk: state.Q holds the roots, state.T the position during one Assign
        /// call, and state.c the text that ToString builds.
        /// </summary>
        private MelmeTro.AppOps.CreateConnection.y state;
        #endregion

        #region Constructor
        /// <summary>
        /// Both constructors set up the same starting state; only the second one then assigns
        /// paths.
        /// </summary>
        public JsonObjectProvider() {
            state = new MelmeTro.AppOps.CreateConnection.y();
            onlyAddToFirstRow = false;
            renderTextForJsonObjects = true;
            determineTypes = false;
            renderNullAsEmpty = false;
            state.c = new EF();
            closer = "";
            buffer = new EF(1024);
            levels = new T<int>();
            state.Q = new p();
        }

        /// <summary>
        /// Assigns each path in the first list the value at the same position in the second list
        /// </summary>
        /// <param name="paths"></param>
        /// <param name="values"></param>
        public JsonObjectProvider(p paths, p values) {
            state = new MelmeTro.AppOps.CreateConnection.y();
            onlyAddToFirstRow = false;
            renderTextForJsonObjects = true;
            determineTypes = false;
            renderNullAsEmpty = false;
            state.c = new EF();
            closer = "";
            buffer = new EF(1024);
            levels = new T<int>();
            state.Q = new p();
            // When the two lists differ in length, nothing is assigned and the instance stays
            // empty but usable.
            if (paths.R() != values.R()) {
                return;
            }

            // Each pair is run through StringTools.FI and then Assign. A pair that throws,
            // including an element that fails its string cast, is skipped, and later pairs still
            // run.
            for (int i = 0; i < paths.R(); i++) {
                try {
                    Assign(StringTools.FI((string)paths.c(i), ""), StringTools.FI((string)values.c(i), ""));
                } catch (Exception) {
                }
            }
        }

        #endregion

        #region Public Parameters

        /// <summary>
        /// Set to True if a node's value, that has a json object as its value, should be written to the object provider <br/>
        /// Default is True.
        /// </summary>
        public void RenderTextForJsonObjects(bool b) {
            renderTextForJsonObjects = b;
        }

        /// <summary>
        /// Set if values that hold JSON text should be expanded into nodes
        /// </summary>
        public void DetermineTypes(bool b) {
            // Affects later Assign calls only; nodes that are already built are not changed.
            determineTypes = b;
        }

        /// <summary>
        /// Set if a path that is assigned again replaces the nodes it already holds
        /// </summary>
        public void RenderNullAsEmpty(bool b) {
            renderNullAsEmpty = b;
        }

        /// <summary>
        /// Set if Row segments in a path are mapped to array indexes
        /// </summary>
        public void OnlyAddToFirstRow(bool b) {
            onlyAddToFirstRow = b;
        }

        #endregion


        #region Public Methods

        /// <summary>
        /// Assign a single xPath
        /// </summary>
        /// <param name="xPath"></param>
        public void Assign(string xPath) {
            // Uses an empty value and the default type, so the path's nodes are created and its
            // last node gets an empty value if it has no children.
            Assign(xPath, "");
        }

        /// <summary>
        /// Assigns a value to the node at the given xPath
        /// </summary>
        /// <param name="xPath"></param>
        /// <param name="value"></param>
        public void Assign(string xPath, string value) {
            // The default type EaQ<EaO>.c is the only type that lets determineTypes expand JSON
            // text.
            Assign(xPath, value, EaQ<EaO>.c);
        }

        /// <summary>
        /// Assigns a value of the given type to the node at the given xPath
        /// </summary>
        /// <param name="xPath"></param>
        /// <param name="value"></param>
        /// <param name="valueType"></param>
        public void Assign(string xPath, string value, int valueType) {
            try {
                // JSON expansion: the value is parsed by EYg with the option string shown, and
                // WalkObject, starting at '$', issues one Assign per leaf under xPath. The segment
                // loop below never runs for this call.
                if (determineTypes && valueType == EaQ<EaO>.c) {
                    if (RBg.m<string>(SE.V<string>(value, 618, 602), 0, '$', '(') == '[' || RBg.m<string>(SE.V<string>(value, 101, 85), 0, 'ρ', 'ύ') == '{') {
                        // Under renderNullAsEmpty, RemovePath runs before parsing, so J is called
                        // on the existing node before any parsed leaf is assigned.
                        if (renderNullAsEmpty) {
                            RemovePath(xPath);
                        }

                        EYg javaScriptObject = new EYg();
                        javaScriptObject.xf("StringProcessingOptions=1");
                        javaScriptObject.f(value);
                        javaScriptObject.xg();
                        WalkObject(javaScriptObject, "$", xPath);
                        return;
                    }
                }

                // Eaw.uD, the Row rewrite and the split are repeated identically in RemovePath, so
                // both methods resolve a path to the same segments; a change to one needs the same
                // change in the other.
                xPath = Eaw.uD(xPath);
                // '/Row[' is passed to Kx before '/Row'; swapping the two calls would let the
                // '/Row' call run first on text that the longer pattern targets.
                if (onlyAddToFirstRow) {
                    xPath = StringTools.Kx(xPath, "/Row[", "[");
                    xPath = StringTools.Kx(xPath, "/Row", "[0]");
                }

                string[] xPaths = (string[])StringTools.y(xPath, false, '/', true);
                for (int pathIndex = 0; pathIndex < xPaths.Length; pathIndex++) {
                    string segment = xPaths[pathIndex];
                    // Pieces equal to the empty string are skipped and never create a node or move
                    // state.T.
                    if (StringEqualsProxy.Q<string, string>(segment, "", 230, 220)) {
                        continue;
                    }

                    if (StringIndexOfProxy.V<string>(segment, '/', '\u0082', 207) >= 0) {
                        segment = jO.G<string, string, string>(segment, "/", "\\/", 481, 'Ǿ');
                    }

                    // isLastXPath comes from the raw piece count. If the final piece is empty and
                    // skipped, no segment counts as last and the value is not stored.
                    bool isLastXPath = pathIndex == xPaths.Length - 1;
                    string nodeName = GetPathNode(segment);
                    // {-1} marks a segment without indexes, and indexes[0] >= 0 is the test used
                    // below. ParseIndexes only runs when '[' appears after position 0, so a piece
                    // that starts with '[' keeps {-1}.
                    int[] indexes = new int[] {-1};
                    if (StringIndexOfProxy.V<string>(segment, '[', 'ȯ', 610) > 0) {
                        indexes = ParseIndexes(segment);
                    }

                    // Example for a/b[1]/c: segment a gets EaQ<EaO>.l, b gets EaQ<EaO>.x because
                    // it has an index, and c gets EaQ<EaO>.A because it is a plain last segment.
                    int nodeType = EaQ<EaO>.l;
                    if (indexes[0] >= 0) {
                        nodeType = EaQ<EaO>.x;
                    }
                    else if (isLastXPath) {
                        nodeType = EaQ<EaO>.A;
                    }

                    // Only the last segment carries a value; inner segments get an empty one.
                    string nodeValue = "";
                    if (isLastXPath) {
                        // Text that looks like JSON but was not expanded above, because
                        // determineTypes was off or a type was given, is stored in its SE.V(value,
                        // 54, 6) form. Other values are stored as given.
                        if (StringTools.jd(value) || aR.h<string>(SE.V<string>(value, 950, 902), '̋', 'ͮ') <= 0 || (RBg.m<string>(SE.V<string>(value, 942, 926), 0, '̥', '̩') != '[' && RBg.m<string>(SE.V<string>(value, 925, 941), 0, 'Ɨ', 'ƛ') != '{')) {
                            nodeValue = value;
                        }
                        else {
                            nodeValue = SE.V<string>(value, 54, 6);
                        }
                    }

                    // First non-empty segment: state.T is null, so the name is matched against the
                    // roots in state.Q by L(). The first match wins, and the enumerator is
                    // disposed in finally when it supports IDisposable.
                    if (this.state.T == null) {
                        // this is a new path
                        IEnumerator rootNodes = FgQ.R<ArrayList>(this.state.Q, 'Ɉ', 629) as IEnumerator;
                        try {
                            while (rootNodes.MoveNext()) {
                                EaO rootNode = (EaO)rootNodes.Current;
                                if (StringEqualsProxy.Q<string, string>(rootNode.L(), nodeName, 672, 666)) {
                                    this.state.T = rootNode;
                                    break;
                                }
                            }
                        } finally {
                            IDisposable disposable = rootNodes as IDisposable;
                            if (disposable != null) {
                                disposable.Dispose();
                            }
                        }

                        // With no matching root, a new root of the chosen type joins state.Q, so
                        // later paths with the same first name reuse it.
                        if (this.state.T == null) {
                            this.state.T = new EaO(nodeType, nodeName, "");
                            ListAddProxy.R<object, ArrayList>(this.state.Q, this.state.T, 277, 374);
                        }

                        // An indexed root is set to EaQ<EaO>.x before RecurseChildren pads it and
                        // descends by position from it.
                        if (indexes[0] >= 0) {
                            this.state.T.m(EaQ<EaO>.x);
                            RecurseChildren(indexes, isLastXPath, nodeType, nodeValue, valueType);
                        }
                        else {
                            if (isLastXPath) {
                                // A plain last root takes the value only while Q().x() is 0;
                                // renderNullAsEmpty is not read on this branch.
                                if (this.state.T.Q().x() == 0) {
                                    this.state.T.m(nodeType);
                                    this.state.T.E(nodeValue);
                                }
                            }
                            else {
                                // An inner plain root is set to EaQ<EaO>.l even if an earlier call
                                // left it with another type.
                                this.state.T.m(EaQ<EaO>.l);
                            }
                        }
                    }
                    else {
                        // this node already exists
                        bool bFound = false;
                        int matchingNodeIndex = -1;
                        // The children of state.T are scanned by L() and the scan stops at the
                        // first match, so duplicate names resolve to the lowest position.
                        for (int childIndex = 0; !bFound && childIndex < this.state.T.Q().x(); childIndex++) {
                            if (StringEqualsProxy.Q<string, string>(this.state.T.f(childIndex).L(), nodeName, 471, 493)) {
                                bFound = true;
                                matchingNodeIndex = childIndex;
                            }
                        }

                        if (!bFound) {
                            // A missing indexed child becomes a new EaQ<EaO>.x node that
                            // RecurseChildren fills. A missing plain child gets the value and
                            // valueType only as the last segment; otherwise it gets an empty value
                            // and EaQ<EaO>.c.
                            if (nodeType == EaQ<EaO>.x) {
                                EaO arrayNode = new EaO(EaQ<EaO>.x, nodeName, "");
                                this.state.T.r(arrayNode);
                                this.state.T = arrayNode;
                                RecurseChildren(indexes, isLastXPath, nodeType, nodeValue, valueType);
                            }
                            else {
                                EaO childNode = new EaO(nodeType, nodeName, isLastXPath ? nodeValue : "", isLastXPath ? valueType : EaQ<EaO>.c);
                                this.state.T.r(childNode);
                                this.state.T = childNode;
                            }
                        }
                        else {
                            // An existing indexed child is reused, and RecurseChildren turns it
                            // into an EaQ<EaO>.x node if it is not one already.
                            if (indexes[0] >= 0) {
                                this.state.T = this.state.T.f(matchingNodeIndex);
                                RecurseChildren(indexes, isLastXPath, nodeType, nodeValue, valueType);
                            }
                            else {
                                this.state.T = this.state.T.f(matchingNodeIndex);
                                // An existing last node is overwritten when it has no children.
                                // With children it keeps them, unless renderNullAsEmpty runs J
                                // first and then rewrites its type and value.
                                if (isLastXPath) {
                                    if (this.state.T.Q().x() == 0) {
                                        this.state.T.m(nodeType);
                                        this.state.T.E(nodeValue);
                                    }
                                    else if (renderNullAsEmpty) {
                                        this.state.T.J();
                                        this.state.T.m(nodeType);
                                        this.state.T.E(nodeValue);
                                    }
                                }
                            }
                        }
                    }
                }

                // The next Assign relies on state.T being null to start at the root list. A
                // JSON-expanded call returns before this point and relies on its nested calls
                // having reset it.
                this.state.T = null;
            } catch (ua error) {
                // Only this exception type is wrapped. Other exceptions pass through unchanged,
                // and in either case state.T is reset.
                throw new EHB("Error adding XPath: " + error.H());
            } finally {
                this.state.T = null;
            }
        }

        /// <summary>
        /// Clear all assignments & cached data
        /// </summary>
        public void Clear() {
            // Each root has J called before the list itself goes through RXH.a; state.c is reset
            // with j(0) so the next ToString starts over.
            for (int i = 0; i < this.state.Q.R(); i++) {
                EaO node = (EaO)this.state.Q.c(i);
                node.J();
            }

            RXH.a<ArrayList>(this.state.Q, 271, 371);
            this.state.T = null;
            closer = null;
            this.state.c.j(0);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Removes the children of the node at the given xPath, if that node exists
        /// </summary>
        /// <param name="xPath"></param>
        private void RemovePath(string xPath) {
            // Finds the node the same way Assign does but never creates one; as soon as a name or
            // index is missing it returns with nothing changed.
            xPath = Eaw.uD(xPath);
            if (onlyAddToFirstRow) {
                xPath = StringTools.Kx(xPath, "/Row[", "[");
                xPath = StringTools.Kx(xPath, "/Row", "[0]");
            }

            string[] xPaths = (string[])StringTools.y(xPath, false, '/', true);
            EaO node = null;
            for (int pathIndex = 0; pathIndex < xPaths.Length; pathIndex++) {
                string segment = xPaths[pathIndex];
                if (StringEqualsProxy.Q<string, string>(segment, "", 741, 735)) {
                    continue;
                }

                if (StringIndexOfProxy.V<string>(segment, '/', 'Ï', 130) >= 0) {
                    segment = jO.G<string, string, string>(segment, "/", "\\/", 154, '\u0085');
                }

                bool isLastXPath = pathIndex == xPaths.Length - 1;
                string nodeName = GetPathNode(segment);
                int[] indexes = new int[] {-1};
                if (StringIndexOfProxy.V<string>(segment, '[', 'ñ', 188) > 0) {
                    indexes = ParseIndexes(segment);
                }

                if (node == null) {
                    IEnumerator rootNodes = FgQ.R<ArrayList>(this.state.Q, 'S', 110) as IEnumerator;
                    try {
                        while (rootNodes.MoveNext()) {
                            EaO rootNode = (EaO)rootNodes.Current;
                            if (StringEqualsProxy.Q<string, string>(rootNode.L(), nodeName, 345, 355)) {
                                node = rootNode;
                                break;
                            }
                        }
                    } finally {
                        IDisposable disposable = rootNodes as IDisposable;
                        if (disposable != null) {
                            disposable.Dispose();
                        }
                    }

                    if (node == null) {
                        return;
                    }

                    // Each index is checked against node.Q().x() before f is taken. For example,
                    // index 3 on a node whose Q().x() is 2 returns without a change.
                    if (indexes[0] >= 0) {
                        for (int i = 0; i < indexes.Length; i++) {
                            if (indexes[i] >= node.Q().x()) {
                                return;
                            }

                            node = node.f(indexes[i]);
                        }
                    }
                }
                else {
                    bool bFound = false;
                    int matchingNodeIndex = -1;
                    for (int childIndex = 0; !bFound && childIndex < node.Q().x(); childIndex++) {
                        // First match by L() wins, as in Assign, so both methods pick the same
                        // child among duplicates.
                        if (StringEqualsProxy.Q<string, string>(node.f(childIndex).L(), nodeName, 491, 465)) {
                            bFound = true;
                            matchingNodeIndex = childIndex;
                        }
                    }

                    if (!bFound) {
                        return;
                    }

                    node = node.f(matchingNodeIndex);
                    if (indexes[0] >= 0) {
                        for (int i = 0; i < indexes.Length; i++) {
                            if (indexes[i] >= node.Q().x()) {
                                return;
                            }

                            node = node.f(indexes[i]);
                        }
                    }
                }

                // Only the node of the final segment has J called; the nodes above it are
                // untouched. If the final piece is empty, J never runs.
                if (isLastXPath) {
                    node.J();
                }
            }
        }

        /// <summary>
        /// Walk the parsed JSON object and assign each of its values to the matching xPath
        /// </summary>
        /// <param name="javaScriptObject"></param>
        /// <param name="currNode"></param>
        /// <param name="currPath"></param>
        private void WalkObject(EYg javaScriptObject, string currNode, string currPath) {
            // xK is called with currNode on entry and again at the end of each turn, so the g and
            // w reads at the top of every turn follow an xK(currNode) call.
            string node = currNode;
            javaScriptObject.xK(node);
            int count = javaScriptObject.g();
            for (int n = 0; n < count; n++) {
                // Array element n is addressed as node, '.[', n, ']' for EYg. Its xPath is built
                // from currPath, '[', n and ']', so it arrives in Assign as an indexed segment.
                if (javaScriptObject.w() == JsonArrayType) {
                    node = SystemCertificateStore.B(new object[] {node, ".[", n, "]"}, 'h', 76);
                    javaScriptObject.xK(node);
                    // Nested containers recurse with the extended paths, and leaves go to Assign.
                    // Codes 2 to 5 map to types other than EaQ<EaO>.c, so those leaves skip
                    // expansion; a leaf with another code gets EaQ<EaO>.c and may expand again if
                    // its text starts with '[' or '{'.
                    if (javaScriptObject.w() == JsonArrayType || javaScriptObject.w() == JsonObjectType) {
                        WalkObject(javaScriptObject, node, SystemCertificateStore.B(new object[] {currPath, "[", n, "]"}, 'ȩ', 525));
                    }
                    else {
                        Assign(SystemCertificateStore.B(new object[] {currPath, "[", n, "]"}, '-', 9), javaScriptObject.xS(), GetNodeType(javaScriptObject.w()));
                    }
                }
                else if (javaScriptObject.w() == JsonObjectType) {
                    // The positional form is passed to xK first so that J() can be read as the
                    // member name. Then node is rebuilt from currNode, '.' and that name, and the
                    // xPath gets '/' and the name, so each member becomes a child segment.
                    javaScriptObject.xK(SystemCertificateStore.B(new object[] {node, ".[", n, "]"}, 'Ơ', 388));
                    node = RvB.J<string, string, string>(node, ".", javaScriptObject.J(), 'ː', 742);
                    if (javaScriptObject.w() == JsonArrayType || javaScriptObject.w() == JsonObjectType) {
                        WalkObject(javaScriptObject, node, RvB.J<string, string, string>(currPath, "/", javaScriptObject.J(), 'ɥ', 595));
                    }
                    else {
                        Assign(RvB.J<string, string, string>(currPath, "/", javaScriptObject.J(), 'Ɠ', 421), javaScriptObject.xS(), GetNodeType(javaScriptObject.w()));
                    }
                }

                // Without this reset, the next turn would build its EYg path from the previous
                // child's node instead of currNode.
                node = currNode;
                javaScriptObject.xK(node);
            }
        }

        /// <summary>
        /// Codes 2, 3, 4 and 5 map to EaQ&lt;EaO&gt;.I, R, Y and k. Every other code, including the
        /// container codes 0 and 1, gives EaQ&lt;EaO&gt;.c.
        /// </summary>
        private int GetNodeType(int jsonType) {
            switch (jsonType) {
                case 3 : {
                    return EaQ<EaO>.R;
                }
                case 4 : {
                    return EaQ<EaO>.Y;
                }
                case 5 : {
                    return EaQ<EaO>.k;
                }
                case 2 : {
                    return EaQ<EaO>.I;
                }
                default : {
                    return EaQ<EaO>.c;
                }
            }

        }

        /// <summary>
        /// Appends nodesNeeded minus the starting node.Q().x() nodes, each with an empty name, a
        /// null value and EaQ&lt;EaO&gt;.k. For example, going from 1 to 3 appends two; if the node
        /// is already at or past nodesNeeded, nothing is added.
        /// </summary>
        private void PadChildren(EaO node, int nodesNeeded, int nodeType) {
            for (int i = node.Q().x(); i < nodesNeeded; i++) {
                EaO new_node = new EaO(nodeType, "", (string)null, EaQ<EaO>.k);
                node.r(new_node);
            }
        }

        /// <summary>
        /// Starts with state.T on the indexed segment's node and leaves state.T on the node the
        /// indexes lead to, so the segment loop in Assign continues from there.
        /// </summary>
        private void RecurseChildren(int[] indexes, bool isLastXPath, int nodeType, string nodeValue, int valueType) {
            EaO new_node = null;
            // A node that is not EaQ<EaO>.x is converted. One new child is built, either an A node
            // from its O() and a() or an l node given its Q(). The node is then set to EaQ<EaO>.x,
            // has J called and receives that child through r.
            if (this.state.T.v() != EaQ<EaO>.x) {
                if (this.state.T.v() == EaQ<EaO>.A) {
                    new_node = new EaO(EaQ<EaO>.A, "", this.state.T.O(), this.state.T.a());
                }
                else {
                    new_node = new EaO(EaQ<EaO>.l, "", "", EaQ<EaO>.c, this.state.T.Q());
                }

                this.state.T.m(EaQ<EaO>.x);
                this.state.T.J();
                this.state.T.r(new_node);
                new_node = null;
            }

            // For each index, state.T is padded up to the index and then either extended or
            // entered. Padding uses nodeType for inner indexes; for the last index it uses A on
            // the final segment and l otherwise.
            for (int i = 0; i < indexes.Length; i++) {
                if (isLastXPath) {
                    PadChildren(this.state.T, indexes[i], i == indexes.Length - 1 ? EaQ<EaO>.A : nodeType);
                }
                else {
                    PadChildren(this.state.T, indexes[i], i == indexes.Length - 1 ? EaQ<EaO>.l : nodeType);
                }

                // When the index equals Q().x() after padding, a new node is built and appended
                // through r, and it becomes state.T. Otherwise state.T moves to f(indexes[i]).
                if (indexes[i] == this.state.T.Q().x()) {
                    if (i == indexes.Length - 1) {
                        if (isLastXPath) {
                            // A new final leaf is made only when nodeValue is not null or
                            // valueType is EaQ<EaO>.k. Otherwise nothing is appended and state.T
                            // stays on the parent.
                            if (nodeValue != null || valueType == EaQ<EaO>.k) {
                                new_node = new EaO(EaQ<EaO>.A, "", nodeValue, valueType);
                            }
                        }
                        else {
                            new_node = new EaO(EaQ<EaO>.l, "", "");
                        }
                    }
                    else {
                        new_node = new EaO(nodeType, "", "");
                    }

                    if (new_node != null) {
                        this.state.T.r(new_node);
                        this.state.T = new_node;
                    }
                }
                else {
                    // The existing node at that position is reused. A final leaf keeps its
                    // children if it has any, and otherwise takes A, the value and valueType
                    // through m, E and g. A non-final position is set to EaQ<EaO>.x.
                    this.state.T = this.state.T.f(indexes[i]);
                    if (i == indexes.Length - 1) {
                        if (isLastXPath) {
                            if (this.state.T.Q().x() == 0) {
                                this.state.T.m(EaQ<EaO>.A);
                                this.state.T.E(nodeValue);
                                this.state.T.g(valueType);
                            }
                        }
                        else {
                            this.state.T.m(EaQ<EaO>.l);
                        }
                    }
                    else {
                        this.state.T.m(EaQ<EaO>.x);
                    }
                }
            }
        }
        #endregion


        #region Public JSON Fields
        public void Closer(string b) {
            closer = b;
        }

        public void Colon(string b) {
        }

        public void Comma(string b) {
        }

        public void IsSet(string b) {
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Each bracketed piece yields one number, in order. A piece that fails to convert raises
        /// ua with the illegal-XPath message, which Assign wraps in EHB. A segment without ']'
        /// after position 0 returns {-1} and is treated as unindexed.
        /// </summary>
        private int[] ParseIndexes(string xPath) {
            int[] indexes;
            if (StringIndexOfProxy.V<string>(xPath, ']', 'Ŧ', 299) > 0) {
                string[] xPathIndexes = (string[])StringTools.Kf(xPath, true, ']');
                indexes = new int[xPathIndexes.Length];
                for (int i = 0; i < xPathIndexes.Length; i++) {
                    try {
                        int bracketIndex = StringIndexOfProxy.V<string>(xPathIndexes[i], '[', 'Q', 28);
                        indexes[i] = StringTools.Kn(RjB.m<string>(xPathIndexes[i], bracketIndex + 1, 12, 63));
                    } catch (Exception) {
                        throw new ua("JsonWriter Error", TwoPartConcatProxy.B<string, string>("Illegal XPath, predicate only supports indicies. XPath=", xPath, 'z', 106));
                    }
                }
            }
            else {
                indexes = new int[] {-1};
            }

            return indexes;
        }

        /// <summary>
        /// Returns Ek.M(xPath, 0, position of the first '['), or the whole segment when there is no
        /// '['. This result is what L() is compared with during both walks.
        /// </summary>
        private string GetPathNode(string xPath) {
            int indexBracket = StringIndexOfProxy.V<string>(xPath, '[', 'Ȭ', 609);
            if (indexBracket >= 0) {
                return Ek.M(xPath, 0, indexBracket);
            }

            return xPath;
        }

        /// <summary>
        /// Rebuilds state.c on every call: j(0) runs first, then each root's a call in root order.
        /// Output whose nXk.Y form equals '[]' or '{}' is returned as an empty string.
        /// </summary>
        public override string ToString() {
            this.state.c.j(0);
            for (int i = 0; i < this.state.Q.R(); i++) {
                ((EaO)this.state.Q.c(i)).a("", this.state.c, renderTextForJsonObjects);
            }

            string result;
            if (StringEqualsProxy.Q<string, string>(nXk.Y<object>(this.state.c, 86, '\u001B'), "[]", 781, 823) || StringEqualsProxy.Q<string, string>(nXk.Y<object>(this.state.c, 478, 'Ɠ'), "{}", 389, 447)) {
                result = "";
            }
            else {
                result = this.state.c.ToString();
            }

            return result;
        }
        #endregion
    }
}
