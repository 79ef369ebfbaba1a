/*
 * Parses JSON text that may arrive in several chunks. yt appends each chunk to buffer and calls
 * ParseNext until state.W passes the end of the new text. ParseNext dispatches on the State
 * constant stored in tQ to accept objects, arrays, strings, numbers and the literals true, false
 * and null, and throws CodedException with code M for anything else. Recognised pieces pass
 * through FlushToken, EmitToken, CloseContainer and CloseValue, which forward text to the
 * constructor's handler through yL, yG, yh and yI. With buildDom set, OpenContainer and CloseValue
 * build a tree of RpR nodes holding offsets into buffer, which E, L and accessors such as iJ, ii
 * and iE walk and read by path; otherwise an RpS object in root receives the token calls. The
 * options are read while parsing, so they must be set before text is fed, and i or P clears the
 * parse state before a new document.
 */
using System.Globalization;
using System.Text;

namespace kwo170n
{
    internal sealed class Rpg: RdS
    {
        public const int j = 10000;
        public const int t = 10231;
        /// <summary>
        /// M is thrown for malformed input, x for a path that cannot be resolved, and hcx when a
        /// path is used while no DOM tree exists.
        /// </summary>
        public const int M = 10232;
        public const int x = 10233;
        public const int hcx = 10234;
        public const int hcy = 16;
        /// <summary>
        /// Value-type codes passed to CloseValue: c when an object closes, hcz when an array
        /// closes, hda after a string, s after a number, o after true or false, and V after null.
        /// </summary>
        public const int c = 0;
        public const int hcz = 1;
        public const int hda = 2;
        public const int s = 3;
        public const int o = 4;
        public const int V = 5;
        private const int ScopeNone = 0;
        private const int ScopeSingle = 1;
        private const int ScopeMulti = 2;
        /// <summary>
        /// ParseNext has a case for each of these except StateObject and StateArray. OpenContainer
        /// instead passes those two to state.m.g, and the closers compare them with state.m.i()
        /// when a closing bracket arrives.
        /// </summary>
        private const int StateStart = 0;
        private const int StateValue = 1;
        private const int StateObject = 2;
        private const int StateArray = 3;
        private const int StateObjectOpen = 4;
        private const int StateElement = 5;
        private const int StateKey = 6;
        private const int StateString = 7;
        private const int StateNumber = 8;
        private const int StateLiteral = 9;
        private const int StateColon = 10;
        private const int StateAfterValue = 11;
        private const int StateEnd = 13;
        /// <summary>
        /// Single-bit character classes from CharClasses, so StateNumber and StateLiteral can test
        /// for whitespace or a delimiter with one mask (CharWhitespace | CharDelimiter).
        /// </summary>
        private const int CharWhitespace = 1;
        private const int CharNumber = 2;
        private const int CharDelimiter = 4;
        private const int CharOther = 8;
        /// <summary>
        /// Token modes used both as FlushToken's argument and as bits of tb. ts equals tL | ti, so
        /// tb == ts means both bits are set; tL, being 1, is also used as a one-character offset.
        /// </summary>
        protected internal const int tc = 0;
        protected internal const int tL = 1;
        protected internal const int ti = 2;
        protected internal const int ts = 3;
        /// <summary>
        /// Values of escapeCount: a backslash sets EscapeChar, and a 'u' right after it raises the
        /// count to 4.
        /// </summary>
        private const int EscapeNone = 0;
        private const int EscapeChar = 1;
        private const int EscapeUnicode = 2;
        /// <summary>
        /// Opener and closer tokens passed to EmitToken and CloseContainer. In the non-DOM path
        /// ArrayOpen is also compared with root.L() to choose between CloseContainer("") and
        /// CloseValue.
        /// </summary>
        private const string ObjectOpen = "{";
        private const string ObjectClose = "}";
        private const string ArrayOpen = "[";
        private const string ArrayClose = "]";
        /// <summary>
        /// Emitted once, before the first container, and used as the name of the top RpR node in
        /// DOM mode.
        /// </summary>
        private const string RootName = "json";
        /// <summary>
        /// Indexed by character code for codes below 128; each entry is one of the Char* bits.
        /// </summary>
        private static readonly int[] CharClasses = new int[]{8, 8, 8, 8, 8, 8, 8, 8, 8, 1, 1,
			8, 1, 1, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 1, 8,
			8, 8, 8, 8, 8, 8, 8, 8, 8, 2, 4, 2, 2, 8, 2, 2, 2, 2, 2,
			2, 2, 2, 2, 2, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 2, 8, 8, 8, 8, 8, 8,
			8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 4, 8, 8, 8, 8,
			8, 8, 8, 2, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8, 8,
			8, 8, 8, 8, 8, 8, 8, 8, 8, 4, 8, 8};

        /// <summary>
        /// Created by OpenContainer for the first container, and only when buildDom is false. The
        /// non-DOM branches record tokens, closers and value types on it, and Z returns root.a() in
        /// that mode.
        /// </summary>
        private RpS root;

        /// <summary>
        /// In DOM mode, the node being filled while parsing. The first container creates a top node
        /// named RootName from a null currentJsonNode. CloseValue moves to X() after each value, so
        /// once the document closes the pointer is back on that top node. E starts absolute paths
        /// here.
        /// </summary>
        protected internal RpR currentJsonNode;

        /// <summary>
        /// Node chosen by the last successful L call. Relative paths in E start from it, and the
        /// accessors return empty defaults while it is null.
        /// </summary>
        protected internal RpR selectedJsonNode;

        // The text received so far
        private string buffer;

        /// <summary>
        /// Path returned by iH. While normalizePath is true, L stores the node's own
        /// P(withAttributes) form; otherwise it stores the path exactly as given.
        /// </summary>
        private string currentPath;

        /// <summary>
        /// Characters still to be skipped inside the current escape sequence in StateKey and
        /// StateString.
        /// </summary>
        private int escapeCount;
        /// <summary>
        /// When true, parsing builds the RpR tree that E and L navigate; when false, root receives
        /// the token calls instead.
        /// </summary>
        private bool buildDom;
        private bool normalizePath;
        /// <summary>
        /// The character that ended the previous ParseNext call. The whitespace loops replace c
        /// before it is stored, so after "[ " it is still '['. A re-dispatched closer runs before
        /// the outer call stores its own c, so in "[ ]" the ']' case still sees '[' and treats the
        /// array as empty.
        /// </summary>
        private char lastChar;
        /// <summary>
        /// Set when the very first character is '('; StateEnd then accepts one ')' after the value.
        /// </summary>
        private bool inParenthesis;
        /// <summary>
        /// True when the top-level value is a string, number or literal rather than a container.
        /// The string case uses it to go straight to StateEnd.
        /// </summary>
        private bool scalarRoot;
        /// <summary>
        /// When true, StateEnd accepts any trailing character instead of only whitespace or the
        /// closing ')'.
        /// </summary>
        private bool lenient;
        /// <summary>
        /// When true, yt keeps appending to buffer. When false, yt rebuilds buffer from
        /// TextByteUtil.BI(buffer, state.r - 1) plus the new chunk and resets state.r and state.W,
        /// and it returns "". dx can also set this from a "CacheContent" setting.
        /// </summary>
        private bool cacheContent;
        /// <summary>
        /// When true, EmitToken passes -1 for ArrayOpen and 0 otherwise to root.L. In the non-DOM
        /// path, values and nested containers call root.m() when root.L() is ArrayOpen.
        /// </summary>
        private bool markDeleted;
        /// <summary>
        /// When true and cacheContent is also on, iE returns the node's source text from its M
        /// offset instead of the text collected in hcs.
        /// </summary>
        private bool rawContent;
        /// <summary>
        /// Shared parse state. state.W is incremented past each character read, and FlushToken
        /// moves state.r to state.W, so the current token runs from state.r to state.W - 1. state.m
        /// receives StateObject or StateArray from OpenContainer and is queried by the closers, and
        /// state.y holds the handler.
        /// </summary>
        private jM.e state;

        /// <summary>
        /// The handler is kept only when it is an RHZ. Any other object leaves state.y null, and
        /// the yL, yI, yG, yh and YI forwards then do nothing.
        /// </summary>
        public Rpg(object handler, object settings) : base(settings)
        {
            state.m = new Rpd();
            root = null;
            currentJsonNode = null;
            selectedJsonNode = null;
            state.W = 0;
            tQ = 0;
            buffer = null;
            currentPath = "";
            escapeCount = 0;
            tb = 0;
            state.a = false;
            state.o = false;
            td = 0;
            buildDom = false;
            normalizePath = true;
            lastChar = '\0';
            inParenthesis = false;
            scalarRoot = false;
            lenient = false;
            state.i = false;
            state.t = false;
            cacheContent = true;
            markDeleted = false;
            state.X = false;
            rawContent = false;
            state.y = handler as RHZ;
            ResetState();
        }

        /// <summary>
        /// Clears everything tied to one parse: position, token start, parenthesis flags, nodes,
        /// root and buffer. It returns to StateStart but leaves options such as buildDom,
        /// cacheContent and lenient, and the value in currentPath, untouched.
        /// </summary>
        private void ResetState()
        {
            lastChar = '\0';
            escapeCount = 0;
            state.W = 0;
            tQ = StateStart;
            inParenthesis = false;
            scalarRoot = false;
            state.m.O();
            root = null;
            state.r = 1;
            buffer = null;
            currentJsonNode = null;
            selectedJsonNode = null;
            L("utf-8");
        }

        /// <summary>
        /// Full reset before a new document: ResetState, then currentPath, then dl(null).
        /// </summary>
        public void i()
        {
            ResetState();
            currentPath = "";
            dl(null);
        }

        public void P()
        {
            i();
        }

        /// <summary>
        /// Handles the "CacheContent" setting when jnVar.y accepts that name. If jnVar.a() is false
        /// it returns a string built from S(); otherwise it sets cacheContent from jnVar.B() and
        /// returns "". Every other setting goes to the base implementation.
        /// </summary>
        protected internal override string dx(RTZ jnVar)
        {
            if (jnVar.y("CacheContent"))
            {
                if (!jnVar.a())
                    return ConcatProxy.K<object, object>("", S(), 'ʟ', 'ˠ') as string;
                P(jnVar.B());
            }
            else
                return base.dx(jnVar);
            return "";
        }

        public bool C()
        {
            return buildDom;
        }

        public void y(bool value_Renamed)
        {
            buildDom = value_Renamed;
        }

        public void P(bool value_Renamed)
        {
            cacheContent = value_Renamed;
        }

        public bool H()
        {
            return tb == Rpg.ts;
        }

        public void a(bool value_Renamed)
        {
            L(value_Renamed ? Rpg.ts : Rpg.tc);
        }

        public int E()
        {
            return tb;
        }

        /// <summary>
        /// Stores the token mode and derives the two flags Unquote reads: the tL bit sets state.a
        /// (strip surrounding quotes) and the ti bit sets state.o (decode backslash escapes). For
        /// example, L(2) decodes escapes but keeps quotes. L(0), which equals tc, makes FlushToken
        /// and the key case pass raw text without calling Unquote.
        /// </summary>
        public void L(int value_Renamed)
        {
            tb = value_Renamed;
            state.a = ((tb & Rpg.tL) == Rpg.tL);
            state.o = ((tb & Rpg.ti) == Rpg.ti);
        }

        public int g()
        {
            return td;
        }

        /// <summary>
        /// IsAttributePath treats every path as attribute style while this value is 2.
        /// </summary>
        public void C(int value_Renamed)
        {
            td = value_Renamed;
        }

        public bool X()
        {
            return lenient;
        }

        public void m(bool value_Renamed)
        {
            lenient = value_Renamed;
        }

        public bool D()
        {
            return state.i;
        }

        /// <summary>
        /// state.i decides how containers are reported. When set, OpenContainer emits "{" and "["
        /// and closers go through CloseContainer with "}" or "]". When clear, objects emit no
        /// opener, every array element emits "", and closers go straight to CloseValue.
        /// </summary>
        public void B(bool value_Renamed)
        {
            state.i = value_Renamed;
        }

        public bool a()
        {
            return markDeleted;
        }

        public void yx(bool value_Renamed)
        {
            markDeleted = value_Renamed;
        }

        public bool u()
        {
            return state.t;
        }

        public void yy(bool value_Renamed)
        {
            // Passed on to RpR.D when E resolves a slash-separated path.
            state.t = value_Renamed;
        }

        public bool v()
        {
            return state.X;
        }

        /// <summary>
        /// Controls when CloseContainer calls yI. When set, the call happens only inside the
        /// non-DOM branch with root.B() above 0, before root.P(). When clear, it always happens, at
        /// the end.
        /// </summary>
        public void yk(bool value)
        {
            state.X = value;
        }

        public bool m()
        {
            return rawContent;
        }

        public void yF(bool value_Renamed)
        {
            rawContent = value_Renamed;
        }

        public bool S()
        {
            return cacheContent;
        }

        /// <summary>
        /// In DOM mode, returns y() of the selected node, or of the current node when none is
        /// selected, and throws code x when neither exists. In non-DOM mode, returns root.a().
        /// </summary>
        public int Z()
        {
            if (buildDom)
            {
                if (selectedJsonNode != null)
                    return selectedJsonNode.y();
                else if (currentJsonNode != null)
                    return currentJsonNode.y();
            }
            else
                return root.a();
            throw new CodedException(Rpg.x, "Invalid XPath.");
        }

        /// <summary>
        /// Returns a new empty ObjectVector when no node is selected, otherwise
        /// selectedJsonNode.r().
        /// </summary>
        public ObjectVector iJ()
        {
            if (selectedJsonNode == null)
                return new ObjectVector();
            else
                return selectedJsonNode.r();
        }

        public string ii()
        {
            if (selectedJsonNode == null)
                return "";
            else
                return selectedJsonNode.u();
        }

        /// <summary>
        /// Reads u() from the node returned by the selected node's X(), the same link CloseValue
        /// follows after closing a value. Returns empty when either node is missing.
        /// </summary>
        public string iP()
        {
            if (selectedJsonNode == null || selectedJsonNode.X() == null)
                return "";
            else
                return selectedJsonNode.X().u();
        }

        public int iC()
        {
            if (selectedJsonNode == null)
                return 0;
            else
                return selectedJsonNode.O();
        }

        /// <summary>
        /// Reports whether a path resolves, without moving the selection. Null, empty, a lone "@"
        /// or "." matching the path style, and a missing DOM all give false before E is tried.
        /// </summary>
        public bool ys(string xpath)
        {
            bool attrNode = IsAttributePath(xpath);
            return (xpath != null && !StringEqualsProxy.Q(xpath, (""), 531, 553) && !StringEqualsProxy.Q(xpath, (attrNode ? "@" : "."), 243, 201) && currentJsonNode != null &&
                this.E(xpath, attrNode) != null);
        }

        public string iH()
        {
            return currentPath;
        }

        /// <summary>
        /// Selects by path and silently ignores null, empty and a lone "@" or ".". L throws hcx
        /// when no DOM tree exists; a path that does not resolve throws code x.
        /// </summary>
        public void yP(string xpath)
        {
            bool attrNodes = IsAttributePath(xpath);
            if (xpath == null || StringEqualsProxy.Q(xpath, (""), 819, 777) || StringEqualsProxy.Q(xpath, (attrNodes ? "@" : "."), 938, 912))
                return ;

            if (!this.L(xpath, attrNodes))
                throw new CodedException(Rpg.x, "Invalid XPath.");
        }

        /// <summary>
        /// Like yP, but returns false instead of throwing. It checks currentJsonNode first, so a
        /// missing DOM also gives false rather than the hcx exception.
        /// </summary>
        public bool yn(string xpath)
        {
            bool attrNode = IsAttributePath(xpath);
            return (xpath != null && !StringEqualsProxy.Q(xpath, (""), 740, 734) && !StringEqualsProxy.Q(xpath, (attrNode ? "@" : "."), 1000, 978) && currentJsonNode != null &&
                this.L(xpath, attrNode));
        }

        /// <summary>
        /// Selects using a slash-separated path only.
        /// </summary>
        public bool yU(string xpath)
        {
            return L(xpath, false);
        }

        // Moves the current node to the one addressed by the path
        public bool L(string xpath, bool withAttributes)
        {
            // Returns false for null, empty or a lone "@" or ".". A failed lookup also returns
            // false and leaves the selection and currentPath unchanged.
            if (xpath == null || StringEqualsProxy.Q(xpath, (""), 644, ComponentCore.r) || StringEqualsProxy.Q(xpath, (withAttributes ? "@" : "."), 899, 953))
                return false;

            // currentJsonNode is null when buildDom was false during parsing or when no container
            // has been opened yet.
            if (currentJsonNode == null)
                throw new CodedException(Rpg.hcx, "DOM tree unavailable (set BuildDOM to true and reparse).");

            RpR nodeEl = this.E(xpath, withAttributes);
            if (nodeEl != null)
            {
                selectedJsonNode = nodeEl;
                if (normalizePath)
                    currentPath = nodeEl.P(withAttributes);
                else
                    currentPath = xpath;
            }
            return nodeEl != null;
        }

        public RpR yq(string xpath)
        {
            return this.E(xpath, false);
        }

        /// <summary>
        /// Resolves a path without changing any state. Attribute-style paths are parsed by RpL and
        /// resolved through RpR.m; others are split on "/" and resolved through RpR.D. Both start
        /// from selectedJsonNode, or from currentJsonNode when Fwa.K reports the path as absolute
        /// or nothing is selected. When RpL.L() or the tokenizer's K() is false, the starting node
        /// is returned unchanged.
        /// </summary>
        public RpR E(string xpath, bool withAttributes)
        {
            RdE nodeEl = selectedJsonNode;
            if (withAttributes)
            {
                RpL XPathParsed = new RpL();

                XPathParsed.K(xpath);
                bool absolute = Fwa.K(xpath, "$", '\'', 100) || selectedJsonNode == null;
                if (absolute)
                    nodeEl = currentJsonNode;
                if (XPathParsed.L() && (nodeEl is RpR))
                    nodeEl = ((RpR) nodeEl).m(XPathParsed);
            }
            else
            {
                bool sx = Fwa.K(xpath, "/", '˔', 663) || selectedJsonNode == null;
                Asn1Codec.StringTokenizer xp = new Asn1Codec.StringTokenizer(xpath, "/");

                if (sx)
                    nodeEl = currentJsonNode;
                if ((xp).K() && nodeEl is RpR)
                    nodeEl = ((RpR) nodeEl).D(xp, sx, state.t);
            }
            return (RpR) nodeEl;
        }

        /// <summary>
        /// Returns the buffer text of the selected node between its j and t offsets; CloseValue
        /// sets t to state.W. Returns empty when nothing is selected or cacheContent is off.
        /// </summary>
        public string it()
        {
            if (selectedJsonNode == null || !cacheContent)
                return "";
            else
                return O(selectedJsonNode.j, selectedJsonNode.t);
        }

        public string O(int start, int end)
        {
            return (string) TextByteUtil.Sk(buffer, start, end);
        }

        public string iE()
        {
            if (selectedJsonNode == null)
                return "";
            else
            {
                // Normally returns the value text that FlushToken appended to the node's hcs. The
                // raw buffer span from M to t is returned only when rawContent and cacheContent
                // are both on, hcs.k_ is not above 0, and M lies after j.
                if (!rawContent || !cacheContent || selectedJsonNode.hcs.k_ > 0 || selectedJsonNode.M <= selectedJsonNode.j)
                    return selectedJsonNode.hcs.B();
                else
                    return (string) TextByteUtil.Sk(buffer, selectedJsonNode.M, selectedJsonNode.t);
            }
        }

        public RpS ig()
        {
            return root;
        }

        // Appends the next chunk of text and parses it
        public void yt(string v)
        {
            // The first chunk becomes the buffer as it is.
            if (buffer == null)
                buffer = v;
            else
            {
                if (cacheContent)
                    buffer = TwoPartConcatProxy.B(buffer, v, '·', 167);
                else
                {
                    // Without caching, the buffer is rebuilt from TextByteUtil.BI(buffer, state.r
                    // - 1) followed by the new chunk. state.r is reset to 1, and state.W is taken
                    // from the builder before the chunk is appended.
                    StringBuilder s = new StringBuilder();

                    EpY.j(s, TextByteUtil.BI(buffer, state.r - 1), 222, 'À');
                    state.r = 1;
                    state.W = Rgj.e(s, 'ϼ', 904);
                    EpY.j(s, v, ComponentCore.s, 'Ĭ');
                    buffer = nXk.Y<object>(s, 407, 'ǚ');
                }
            }
            // ParseNext runs until state.W passes this mark. One call may consume many characters.
            // A call that stops at the bound from aR.h returns with tQ and escapeCount kept, so
            // the next chunk continues the same token.
            int end = state.W + aR.h(v, 'ƒ', 'Ƿ');
            while (end > state.W)
                ParseNext();
        }

        /// <summary>
        /// Handles the character at state.W and advances state.W; some cases keep reading while a
        /// run of whitespace, digits or string characters lasts. When a character must be handled
        /// by another state, the case sets tQ, steps state.W back and calls ParseNext again.
        /// </summary>
        private void ParseNext()
        {
            char c = RBg.m(buffer, state.W, 'F', 'J');

            // Characters from code 128 upward are all treated as CharOther.
            int charForMatcher = CharOther;
            if (c < 128)
                charForMatcher = CharClasses[c];
            state.W++;

            switch (tQ)
            {
                // A byte order mark leaves tQ unchanged, so repeated marks are all skipped. A
                // leading '(' is consumed and state.r moved past it; any other character falls
                // through to StateValue in the same call.
                case StateStart:
                    {
                        // byte order mark
                        if (c == 65279)
                            break;
                        tQ = StateValue;
                        if (c != '(')
                            goto case StateValue;
                        inParenthesis = true;
                        state.r = state.W;
                        break;
                    }

                case StateValue:
                    {
                        // This whitespace loop recurs in most states. When the bound from aR.h is
                        // reached the call returns with the state kept, so the next chunk
                        // continues skipping.
                        while (charForMatcher == CharWhitespace)
                        {
                            if (state.W >= aR.h(buffer, '\u0091', 'ô'))
                                return;
                            c = RBg.m(buffer, state.W++, 'ͬ', '͠');
                            charForMatcher = (c < 128) ? CharClasses[c] : CharOther;
                        }

                        // The skipped span before c goes to yG when it is not empty.
                        FlushToken(Rpg.tL);
                        switch (c)
                        {
                            case '{':
                                OpenContainer(true, StateObject);
                                break;

                            case '[':
                                OpenContainer(true, StateArray);
                                break;

                            default:
                                // A top-level string, number or literal; state.r is set back one
                                // so the token includes the current character.
                                scalarRoot = true;
                                state.r = state.W - 1;
                                if (c == '"') {
                                    tQ = StateString;
                                }
                                else if (charForMatcher == CharNumber) {
                                    // When the bound is hit, state.W is pushed one past it so the
                                    // span up to state.W - 1 still ends at the last digit. It is
                                    // pulled back to buffer.Length after the flush.
                                    while (charForMatcher == CharNumber)
                                    {
                                        if (state.W >= aR.h(buffer, '°', 'Õ'))
                                        {
                                            state.W++;
                                            break;
                                        }
                                        c = RBg.m(buffer, state.W++, 'Ƹ', 'ƴ');
                                        charForMatcher = (c < 128) ? CharClasses[c] : CharOther;
                                    }
                                    FlushToken(Rpg.tc);
                                    if (state.W > buffer.Length)
                                    {
                                        state.W = buffer.Length;
                                    }
                                    tQ = StateEnd;
                                    return;
                                }
                                else {
                                    // The literal scan stops at whitespace or the bound with the
                                    // same one-past adjustment. Only true, false and null are
                                    // accepted.
                                    while (charForMatcher != CharWhitespace)
                                    {
                                        if (state.W >= aR.h(buffer, 'Ċ', 'ů'))
                                        {
                                            state.W++;
                                            break;
                                        }
                                        c = RBg.m(buffer, state.W++, 'ï', 'ã');
                                        charForMatcher = (c < 128) ? CharClasses[c] : CharOther;
                                    }
                                    string literal = CurrentToken();
                                    if (StringEqualsProxy.Q(literal, "true", 550, 540) || StringEqualsProxy.Q(literal, "false", 752, 714) || StringEqualsProxy.Q(literal, "null", 978, 1000)) {
                                        FlushToken(Rpg.tc);
                                        if (state.W > buffer.Length) {
                                            state.W = buffer.Length;
                                        }
                                        tQ = StateEnd;
                                    }
                                    else
                                        throw new CodedException(Rpg.M, "Invalid JSON markup.");
                                }
                                break;
                        }
                        break;
                    }

                case StateObjectOpen:
                    {
                        // Reached after '{' or after ',' inside an object. Only a key's opening
                        // quote or '}' may follow.
                        while (charForMatcher == CharWhitespace)
                        {
                            if (state.W >= aR.h(buffer, '˵', 'ʐ'))
                                return;
                            c = RBg.m(buffer, state.W++, 'Ϻ', '϶');
                            charForMatcher = (c < 128) ? CharClasses[c] : CharOther;
                        }

                        escapeCount = EscapeNone;
                        FlushToken(Rpg.tL);
                        switch (c)
                        {
                            case '}':
                                tQ = StateAfterValue;
                                // The '}' is handed to StateAfterValue by stepping back one
                                // character and calling ParseNext again.
                                --state.W;
                                ParseNext();
                                break;

                            case '"':
                                tQ = StateKey;
                                break;

                            default:
                                throw new CodedException(Rpg.M, "Invalid JSON markup.");
                        }

                        break;
                    }

                // Start of an array element or of an object member's value.
                case StateElement:
                    {
                        while (charForMatcher == CharWhitespace)
                        {
                            if (state.W >= aR.h(buffer, '½', 'Ø'))
                                return;
                            c = RBg.m(buffer, state.W++, 'Ȥ', 'Ȩ');
                            charForMatcher = (c < 128) ? CharClasses[c] : CharOther;
                        }

                        escapeCount = EscapeNone;
                        FlushToken(Rpg.tL);
                        // FlushToken left state.r at state.W, one past c; stepping it back makes
                        // the value's token start at its first character. In DOM mode the node's M
                        // records that offset for iE.
                        --state.r;
                        if (buildDom)
                            currentJsonNode.M = state.r;

                        // Digits after the first are read by StateNumber on later calls. Any
                        // unrecognised start is treated as a literal and checked only once it
                        // ends.
                        if (charForMatcher == CharNumber)
                            tQ = StateNumber;
                        else {
                            switch (c)
                            {
                                case '"':
                                    tQ = StateString;
                                    break;

                                case '{':
                                    OpenContainer(true, StateObject);
                                    break;

                                case '[':
                                    OpenContainer(true, StateArray);
                                    break;

                                // Closes an array, including an empty one, by re-dispatching the
                                // ']' to StateAfterValue.
                                case ']':
                                    tQ = StateAfterValue;
                                    --state.W;
                                    ParseNext();
                                    break;

                                default:
                                    tQ = StateLiteral;
                                    break;
                            }

                        }
                        break;
                    }

                case StateColon:
                    {
                        while (charForMatcher == CharWhitespace)
                        {
                            if (state.W >= aR.h(buffer, 'í', '\u0088'))
                                return;
                            c = RBg.m(buffer, state.W++, 'ȣ', 'ȯ');
                            charForMatcher = (c < 128) ? CharClasses[c] : CharOther;
                        }

                        FlushToken(Rpg.tL);
                        // Only ':' may follow a key.
                        if (c == ':')
                        {
                            tQ = StateElement;
                        }
                        else
                            throw new CodedException(Rpg.M, "Invalid JSON markup.");

                        break;
                    }

                case StateAfterValue:
                    {
                        while (charForMatcher == CharWhitespace)
                        {
                            if (state.W >= aR.h(buffer, 'é', '\u008C'))
                                return;
                            c = RBg.m(buffer, state.W++, 'ľ', 'Ĳ');
                            charForMatcher = (c < 128) ? CharClasses[c] : CharOther;
                        }

                        FlushToken(Rpg.tL);
                        switch (c)
                        {
                            // Next member or element. OpenContainer gets the value from
                            // state.m.L() without calling state.m.g, so objects return to
                            // StateObjectOpen and arrays to StateElement, and DOM mode starts a
                            // fresh node for the next value.
                            case ',':
                                OpenContainer(false, state.m.L());
                                break;

                            case '}':
                                // A '}' is accepted only when state.m.i() reports StateObject.
                                if (state.m.i() != StateObject)
                                    throw new CodedException(Rpg.M, "Invalid JSON markup.");

                                // For "{}" or a ',' before '}', the node that OpenContainer
                                // created for a member that never came is abandoned by moving to
                                // X().
                                if (buildDom && (lastChar == '{' || lastChar == ','))
                                    currentJsonNode = currentJsonNode.X();

                                // In the non-DOM path with state.i, the object's closer is
                                // reported first, then root.L() is read again. Unless that is
                                // ArrayOpen, root.P(c) is called and CloseContainer receives that
                                // opener.
                                if (state.i) {
                                    CloseContainer(ObjectClose);
                                    if (buildDom)
                                        CloseValue(Rpg.c);
                                    else
                                    {
                                        string opener = root.L();
                                        if (!StringEqualsProxy.Q(opener, ArrayOpen, 467, 489)) {
                                            root.P(Rpg.c);
                                            CloseContainer(opener);
                                        }
                                    }
                                }
                                else
                                    CloseValue(Rpg.c);
                                // check & set EOF
                                if (state.m.D() == 0)
                                    tQ = StateEnd;
                                break;

                            case ']':
                                if (state.m.i() != StateArray)
                                    throw new CodedException(Rpg.M, "Invalid JSON markup.");
                                // Empty array: without state.i a "" closer is sent first, and in
                                // DOM mode the element node opened by OpenContainer is dropped by
                                // moving to X().
                                if (lastChar == '[') {
                                    // empty array
                                    if (!state.i)
                                        CloseContainer("");
                                    if (buildDom)
                                        currentJsonNode = currentJsonNode.X();
                                }

                                if (state.i) {
                                    CloseContainer(ArrayClose);
                                    if (buildDom)
                                        CloseValue(Rpg.hcz);
                                    else
                                    {
                                        string opener = root.L();
                                        if (!StringEqualsProxy.Q(opener, ArrayOpen, 1018, 960)) {
                                            // With markDeleted, root.m() is called here only when
                                            // the last character before ']' was a closing quote.
                                            if (markDeleted && lastChar == '"')
                                                root.m();
                                            root.P(Rpg.hcz);
                                            CloseContainer(opener);
                                        }
                                    }
                                }
                                else
                                    CloseValue(Rpg.hcz);
                                // check & set EOF
                                if (state.m.D() == 0)
                                    tQ = StateEnd;
                                break;

                            default:
                                throw new CodedException(Rpg.M, "Invalid JSON markup.");
                        }

                        break;
                    }

                // Reads the key up to the unescaped closing quote, possibly over several calls.
                // state.r sits just after the opening quote and state.W - 1 at the closing one, so
                // the key excludes both quotes. In DOM mode it is passed to the current node's E,
                // and FlushToken(ti) emits it.
                case StateKey:
                    {
                        while (true)
                        {
                            if (escapeCount == EscapeNone)
                            {
                                if (c == '\\')
                                    escapeCount = EscapeChar;
                                else if (c == '"')
                                {
                                    if (currentJsonNode != null)
                                        currentJsonNode.E((tb == Rpg.tc) ? CurrentToken() : Unquote(buffer, state.r, state.W - 1));
                                    FlushToken(Rpg.ti);
                                    tQ = StateColon;
                                    break;
                                }
                            }
                            else
                            {
                                --escapeCount;
                                if (c == 'u')
                                    escapeCount = 4;
                            }

                            // Text ran out mid-key; the call returns here and the next chunk
                            // resumes the scan.
                            if (state.W >= aR.h(buffer, '\u0006', 'c'))
                                return;
                            c = RBg.m(buffer, state.W++, 'Y', 'U');
                        }
                        break;
                    }

                // Same escape-aware scan for string values, with state.r on the opening quote. For
                // "ab" at offsets 5 to 8, state.r is 5, reading the closing quote makes state.W 9,
                // and the extra increment makes it 10, so TextByteUtil.Sk receives 5 and 9.
                case StateString:
                    {
                        while (true)
                        {
                            if (escapeCount == EscapeNone)
                            {
                                if (c == '\\')
                                    escapeCount = EscapeChar;
                                else if (c == '"')
                                {
                                    state.W++;
                                    FlushToken(Rpg.tc);
                                    // A top-level string ends the document; state.W is stepped
                                    // back to just after the quote.
                                    if (scalarRoot)
                                    {
                                        --state.W;
                                        tQ = StateEnd;
                                        return;
                                    }
                                    // In the non-DOM path with state.i, a string whose root.L() is
                                    // ArrayOpen is reported through CloseContainer("") rather than
                                    // CloseValue.
                                    if (state.i && !buildDom && StringEqualsProxy.Q(root.L(), ArrayOpen, 429, 407)) {
                                        if (markDeleted)
                                            root.m();
                                        CloseContainer("");
                                    }
                                    else
                                        CloseValue(Rpg.hda);
                                    // The extra increment is undone and the token start moved to
                                    // just after the quote, so StateAfterValue reads the next
                                    // character.
                                    tQ = StateAfterValue;
                                    --state.W;
                                    state.r = state.W;
                                    break;
                                }
                            }
                            else
                            {
                                --escapeCount;
                                if (c == 'u')
                                    escapeCount = 4;
                            }

                            if (state.W >= aR.h(buffer, 'ɞ', 'Ȼ'))
                                return;
                            c = RBg.m(buffer, state.W++, 'ϙ', 'ϕ');
                        }
                        break;
                    }

                case StateNumber:
                    {
                        // A number ends at whitespace or a delimiter, which is stepped back so
                        // StateAfterValue reads it again.
                        if ((charForMatcher & (CharWhitespace | CharDelimiter)) > 0) {
                            FlushToken(Rpg.tc);
                            if (state.i && !buildDom && StringEqualsProxy.Q(root.L(), ArrayOpen, 782, 820)) {
                                if (markDeleted)
                                    root.m();
                                CloseContainer("");
                            }
                            else
                                CloseValue(Rpg.s);
                            tQ = StateAfterValue;
                            --state.W;
                            state.r = state.W;
                        }
                        else if (charForMatcher == CharNumber) {
                            // Consumes the rest of a digit run. The first non-digit is stepped
                            // back so the next call sees it in StateNumber.
                            do {
                                if (state.W >= aR.h(buffer, 'ˇ', 'ʢ'))
                                    return;
                                c = RBg.m(buffer, state.W++, 'ò', 'þ');
                                charForMatcher = (c < 128) ? CharClasses[c] : CharOther;
                            }
                            while (charForMatcher == CharNumber);
                            --state.W;
                        }
                        else
                            throw new CodedException(Rpg.M, "Invalid JSON markup.");
                        break;
                    }

                // The literal is checked at its terminator. Before that, state.W - state.r - 1
                // counts characters read after the first: "false" reaches 4 at its last letter,
                // and a sixth non-terminating character makes it 5 and throws.
                case StateLiteral:
                    {
                        if ((charForMatcher & (CharWhitespace | CharDelimiter)) > 0) {
                            string literal = CurrentToken();
                            int valueType;
                            if (TextByteUtil.Be(literal, "true") || TextByteUtil.Be(literal, "false"))
                                valueType = Rpg.o;
                            else if (TextByteUtil.Be(literal, "null"))
                                valueType = Rpg.V;
                            else
                                throw new CodedException(Rpg.M, "Invalid JSON markup.");
                            FlushToken(Rpg.tc);
                            if (state.i && !buildDom && StringEqualsProxy.Q(root.L(), ArrayOpen, 598, 620)) {
                                if (markDeleted)
                                    root.m();
                                CloseContainer("");
                            }
                            else
                                CloseValue(valueType);
                            tQ = StateAfterValue;
                            --state.W;
                            state.r = state.W;
                        }
                        else if (state.W - state.r - 1 >= 5)
                            throw new CodedException(Rpg.M, "Invalid JSON markup.");
                        break;
                    }

                case StateEnd:
                    {
                        // After the value, only whitespace and a ')' closing a leading '(' are
                        // accepted, unless lenient is set.
                        if (inParenthesis && c == ')')
                            inParenthesis = false;
                        else if (!(lenient || charForMatcher == CharWhitespace))
                            throw new CodedException(Rpg.M, "Invalid JSON markup.");
                        break;
                    }
            }

            lastChar = c;
        }

        /// <summary>
        /// Searches for toFind from start up to but not including end, and returns -1 when it is
        /// not found.
        /// </summary>
        private int FindChar(char toFind, string json, int start, int end)
        {
            for (int index = start; index < end; index++)
            {
                if (toFind == RBg.m(json, index, 'Ψ', 'Τ'))
                    return index;
            }

            return - 1;
        }

        /// <summary>
        /// Turns a raw token span into text according to state.a and state.o, which L(int) sets
        /// from the mode bits.
        /// </summary>
        private string Unquote(string json, int start, int endExclusive)
        {
            if (state.a) {
                // Each surrounding quote is removed only if present, and only while state.a is
                // set.
                if (start < endExclusive && RBg.m(json, start, 'Ç', 'Ë') == '"')
                    ++start;
                if (start < endExclusive && RBg.m(json, endExclusive - 1, 'Ⱦ', 'Ȳ') == '"')
                    --endExclusive;
            }

            // An empty string literal "" ends here once its quotes are stripped.
            if (endExclusive - start < 1)
                return "";

            if (state.o) {
                // Text without a backslash is returned as one slice.
                int down = FindChar('\\', json, start, endExclusive);
                if (down < 0)
                    return (string) TextByteUtil.Sk(json, start, endExclusive);
                Riw target = new Riw();
                while (down >= 0)
                {
                    // Copy everything before the backslash
                    if (start < down)
                        target.Fz(TextByteUtil.Sk(json, start, down));
                    // down now indexes the character after the backslash, and copying resumes
                    // after that character.
                    ++down;
                    start = down + 1;
                    // A trailing backslash is kept as it is
                    if (down >= endExclusive)
                    {
                        target.Fz('\\');
                        break;
                    }

                    char escapedChar = RBg.m(json, down, 'ğ', 'ē');
                    switch (escapedChar)
                    {
                        case '\\':
                        case '/':
                        case '"':
                            target.Fz(escapedChar);
                            break;

                        case 'b':
                            target.Fz('\b');
                            break;

                        case 'f':
                            target.Fz('\f');
                            break;

                        case 'n':
                            target.Fz('\n');
                            break;

                        case 'r':
                            target.Fz('\r');
                            break;

                        case 't':
                            target.Fz('\t');
                            break;

                        case 'u':
                            // All four hex digits, at down + 1 to down + 4, must lie inside the
                            // span.
                            if (down + 4 < endExclusive)
                            {
                                byte[] codePoint = new byte[2];
                                codePoint[0] = (byte)(Hd.K(TextByteUtil.Sk(json, down + 1, down + 3), NumberStyles.HexNumber, 679, 'ʫ') & 255);
                                codePoint[1] = (byte)(Hd.K(TextByteUtil.Sk(json, down + 3, down + 5), NumberStyles.HexNumber, 669, 'ʑ') & 255);
                                target.Fz((char)(((codePoint[0] & 255) << 8) | (codePoint[1] & 255)));
                                // Skips the four digits so copying resumes after them.
                                start += 4;
                                break;
                            }
                            goto default;

                        default:
                            // Unknown or incomplete escape sequences are kept literally
                            target.Fz('\\');
                            target.Fz(escapedChar);
                            break;
                    }

                    // Looks for the next backslash from the new start; the text before it is
                    // copied at the top of the loop.
                    down = FindChar('\\', json, start, endExclusive);
                }

                // Copies whatever follows the last escape.
                if (start < endExclusive)
                    target.Fz(TextByteUtil.Sk(json, start, endExclusive));
                return (string) target.B();
            }

            return (string) TextByteUtil.Sk(json, start, endExclusive);
        }

        /// <summary>
        /// Starts a container or the next slot in one. saveThisHandler is true for '{' and '[' and
        /// false after ',', so only a real opener records StateObject or StateArray with state.m.g.
        /// The first call also creates the top node (DOM) or root (non-DOM) and emits RootName.
        /// </summary>
        private void OpenContainer(bool saveThisHandler, int containerStateChange)
        {
            if (saveThisHandler)
                state.m.g(containerStateChange);
            if (buildDom)
            {
                if (currentJsonNode == null)
                {
                    // The top node's offset is that of the opening bracket, one before state.W.
                    currentJsonNode = new RpR(currentJsonNode, RootName, state.W - Rpg.tL);
                    EmitToken(RootName);
                }
            }
            else
            {
                if (root == null)
                {
                    root = new RpS();
                    EmitToken(RootName);
                }
            }

            // Objects get a new node for their next member and move to StateObjectOpen; arrays get
            // an unnamed node and move to StateElement.
            if (containerStateChange == StateObject)
            {
                if (buildDom)
                    currentJsonNode = new RpR(currentJsonNode, state.W);
                // "{" is emitted only for a real opener with state.i set. With markDeleted in the
                // non-DOM path, root.m() is called first when root.L() is ArrayOpen.
                if (state.i && saveThisHandler) {
                    if (!buildDom && markDeleted && StringEqualsProxy.Q(root.L(), ArrayOpen, 25, 35))
                        root.m();
                    EmitToken(ObjectOpen);
                }
                tQ = StateObjectOpen;
            }
            else
            {
                if (buildDom)
                    currentJsonNode = new RpR(currentJsonNode, "", state.W);
                // With state.i, only the opener emits "["; without it, every element including the
                // first emits "".
                if (state.i)
                {
                    if (saveThisHandler) {
                        if (!buildDom && markDeleted && StringEqualsProxy.Q(root.L(), ArrayOpen, 251, 193))
                            root.m();
                        EmitToken(ArrayOpen);
                    }
                }
                else
                    EmitToken("");
                tQ = StateElement;
            }

            // The next token starts just after the opener or comma.
            state.r = state.W;
        }

        /// <summary>
        /// Finishes a value. In DOM mode the node gets its end offset and type, its u() text goes
        /// to yI, and it is passed to X() through uu before currentJsonNode moves to X(); the top
        /// node, whose X() is null, stays current. In non-DOM mode the type goes to root.P, and
        /// CloseContainer receives root.L().
        /// </summary>
        private void CloseValue(int asContainerType)
        {
            if (buildDom)
            {
                currentJsonNode.t = state.W;
                currentJsonNode.u(asContainerType);
                yI(currentJsonNode.u());
                if (currentJsonNode.X() != null)
                {
                    currentJsonNode.X().uu(currentJsonNode);
                    currentJsonNode = currentJsonNode.X();
                }
            }
            else
            {
                root.P(asContainerType);
                CloseContainer(root.L());
            }
        }

        /// <summary>
        /// The token ends at state.W - 1 rather than at state.W, which is why the string case bumps
        /// state.W once more before flushing.
        /// </summary>
        private string CurrentToken()
        {
            return (string) TextByteUtil.Sk(buffer, state.r, state.W - Rpg.tL);
        }

        /// <summary>
        /// Sends the current token according to competeWith, then moves state.r to state.W. tc
        /// passes a value, raw or through Unquote depending on tb, to yL and appends it to
        /// currentJsonNode.hcs; tL passes skipped whitespace to yG; ti emits a key. tc and tL fire
        /// only when state.W - state.r exceeds 1.
        /// </summary>
        private void FlushToken(int competeWith)
        {
            switch (competeWith)
            {
                case Rpg.tc:
                    if (state.W - state.r > Rpg.tL)
                    {
                        string theToken = (tb == Rpg.tc) ? CurrentToken() : Unquote(buffer, state.r, state.W - Rpg.tL);
                        yL(theToken);
                        if (currentJsonNode != null)
                        {
                            currentJsonNode.hcs.Fz(theToken);
                        }
                    }

                    break;

                case Rpg.tL:
                    if (state.W - state.r > Rpg.tL)
                        yG(CurrentToken());
                    break;

                case Rpg.ti:
                    EmitToken(CurrentToken());
                    break;
            }

            state.r = state.W;
        }

        private void EmitToken(string s)
        {
            if (!buildDom)
            {
                root.y(s);
                // In the non-DOM path root records every emitted token; with markDeleted, root.L
                // gets -1 for ArrayOpen and 0 otherwise. yh always receives the token.
                if (markDeleted)
                    root.L(StringEqualsProxy.Q(s, ArrayOpen, 28, 38) ? -1 : 0);
            }

            yh(s);
        }

        /// <summary>
        /// Reports a closer. In the non-DOM path, while root.B() is above 0, root.P() is called:
        /// with state.i only when the closer matches as computed below, without state.i always. yI
        /// receives the closer at the point chosen by state.X.
        /// </summary>
        private void CloseContainer(string closer)
        {
            if (!buildDom && root.B() > 0)
            {
                if (state.i)
                {
                    if (state.X)
                    {
                        yI(closer);
                    }

                    // The closer counts as matched when keeper equals closer, when "]" meets "[",
                    // or when "}" meets anything but "[". For example, closer "" with keeper "["
                    // is unmatched, so root.P() is skipped.
                    string keeper = root.L();
                    bool unmatched = !StringEqualsProxy.Q(keeper, closer, 231, 221)
                        && (!StringEqualsProxy.Q(closer, ArrayClose, 163, 153) || !StringEqualsProxy.Q(keeper, ArrayOpen, 3, 57))
                        && (!StringEqualsProxy.Q(closer, ObjectClose, 268, 310) || !StringEqualsProxy.Q(keeper, ObjectOpen, 186, 128) && StringEqualsProxy.Q(keeper, ArrayOpen, 785, 811));
                    if (!unmatched)
                    {
                        root.P();
                    }
                }
                else
                {
                    if (state.X)
                    {
                        yI(closer);
                    }

                    root.P();
                }
            }

            if (!state.X)
            {
                yI(closer);
            }
        }

        /// <summary>
        /// Attribute-style paths are used when td is 2 or RpL.H accepts the path.
        /// </summary>
        private bool IsAttributePath(string path)
        {
            return (td == 2 || RpL.H(path));
        }

        /// <summary>
        /// These forwards call the handler only when the constructor received an RHZ: yL for
        /// values, yI for closers and finished DOM nodes, YI for level and text from the base
        /// class, yG for whitespace, and yh for emitted tokens.
        /// </summary>
        public void yL(string stuff)
        {
            if (state.y != null)
                state.y.jo(stuff);
        }

        public void yI(string stuff)
        {
            if (state.y != null)
                state.y.sU(stuff);
        }

        public override void YI(int level, string text)
        {
            if (state.y != null)
                state.y.YI(level, text);
        }

        public void yG(string stuff)
        {
            if (state.y != null)
                state.y.jd(stuff);
        }

        public void yh(string stuff)
        {
            if (state.y != null)
                state.y.sW(stuff);
        }
    }
}
