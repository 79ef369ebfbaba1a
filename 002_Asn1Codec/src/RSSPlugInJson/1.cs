/*
 * Extra functions for an expression engine, each a subclass of nvi that registers a name with the
 * base constructor and computes its result in kF from an object array. ISDATE and ISNULL test a
 * single value; JSON_AVG, JSON_COUNT, JSON_MAX and JSON_MIN turn their arguments into strings,
 * expand them into a list with nME.r and fold over it. JSON_EXTRACT turns a path into a
 * slash-separated form cached in a static map, parses the JSON text through an EYd object that
 * calls back into the same instance to build an EaO tree, then walks that tree by path segment.
 */
using kwo170n;
using System;
using System.Collections;

namespace RSSPlugInJson
{

    public class jsonFuncISDATE : nvi
    {
        public jsonFuncISDATE() : base("ISDATE", 11, 1, 2) { }

        /// <summary>
        /// Returns 1 when the date parses and 0 when the parse call throws; the format is optional
        /// and only used when present.
        /// </summary>
        public override object kF(object[] values)
        {
            this.T(values);
            // parameter 1: date
            if (values[0] == null)
                throw nXj.f("Function", nXj.S("The parameter is not a valid value.", new object[0]), new object[0]);
            // Both arguments are turned into strings first, so the parse calls below only ever see
            // text.
            string date = nvi.b.w(values[0], null);
            string format = "";
            if (values.Length > 1)
            { // parameter 2: format
                format = nvi.b.w(values[1], null);
            }
            // Null or zero-size date text is answered without attempting any parse.
            if (date == null || aR.h<string>(date, 'ŷ', 'Ē') <= 0)
                return "0";

            int result = 0;
            // Only whether the parse call throws matters; its return value is discarded, so any
            // exception type counts as "not a date".
            try
            {
                if (format != null && aR.h<string>(format, 'Ǽ', 'ƙ') > 0)
                {
                    EHa.u(date, format);
                }
                else
                {
                    EHa.f(date);
                }
                result = 1;
            }
            catch (System.Exception)
            {
                result = 0;
            }
            return result;
        }
    }

    public class jsonFuncISNULL : nvi
    {
        public jsonFuncISNULL() : base("ISNULL", -1, 2, 2) { }

        /// <summary>
        /// Returns the first argument itself (not its string form) when it is non-null and its
        /// string form is non-empty by the aR.h test, otherwise returns the second argument
        /// unchanged.
        /// </summary>
        public override object kF(object[] values)
        {
            this.T(values);
            // parameter 1: variable value
            // paramter 2: value when the value is null;

            if (values[0] != null && aR.h<string>(nvi.b.w(values[0], null), '͋', '̮') > 0)
            {
                return values[0];
            }

            return values[1];
        }
    }

    public class jsonFuncJSONAVG : nvi
    {
        public jsonFuncJSONAVG() : base("JSON_AVG", 8, 1, 2) { }

        /// <summary>
        /// Averages the numeric entries, skipping nulls; with items "1", "2" and a null the null is
        /// not counted, giving 3 / 2 = 1.5.
        /// </summary>
        public override object kF(object[] values)
        {
            this.T(values);

            string[] numbers = new string[values.Length];
            int i = 0;
            while (i < values.Length)
            {
                object value = values[i];
                numbers[i] = nvi.b.w(value, null);
                i++;
            }

            // The arguments are expanded by nME.r, and the loop works over that list rather than
            // the raw arguments.
            ArrayList list = nME.r(numbers);
            double sum = 0;
            int count = 0;
            foreach (object item in list)
            {
                if (item != null)
                {
                    count++;
                    string number = (string)item;
                    try
                    {
                        // A value that fails to convert becomes a function error naming that
                        // value, instead of being treated as zero.
                        sum += StringTools.FY(number, 0d);
                    }
                    catch (System.Exception)
                    {
                        throw nXj.f("Function", nXj.S("The value {0} is not a numeric.", new object[] { number }), new object[0]);
                    }
                }
            }

            // With no non-null entries there is nothing to divide by, so null is returned instead
            // of dividing by zero.
            if (count == 0)
                return null;

            return sum / count;
        }
    }

    public class jsonFuncJSONCOUNT : nvi
    {
        public jsonFuncJSONCOUNT() : base("JSON_COUNT", 11, 1, 2) { }

        /// <summary>
        /// Counts the non-null entries of the list built from the arguments; conversion here uses
        /// an empty-string fallback, unlike the other JSON functions.
        /// </summary>
        public override object kF(object[] values)
        {
            this.T(values);

            string[] items = new string[values.Length];
            int index = 0;
            while (index < values.Length)
            {
                object value = values[index];
                items[index] = nvi.b.w(value, "");
                index++;
            }
            // With fewer than two arguments, or a null first item, there is no count and null is
            // returned.
            if (items.Length < 2)
                return null;
            if (items[0] == null)
                return null;

            ArrayList list = nME.r(items);
            int i = 0;

            foreach (object item in list)
            {
                if (item != null)
                {
                    i++;
                }
            }

            return i;
        }
    }

    /// <summary>
    /// Evaluates a path against JSON text by acting as the callback target of its own parser; parse
    /// state lives in instance fields shared between kF and the callbacks.
    /// </summary>
    public class jsonFuncJSONEXTRACT : nvi, nXu, nXi
    {
        /// <summary>
        /// Root of the tree built during one parse; it is assigned only in Wt, on the first token.
        /// </summary>
        private EaO root;
        /// <summary>
        /// Type tag for the next leaf value, set by WI and read by WR.
        /// </summary>
        private int valueType;
        /// <summary>
        /// Holds the raw path text of the current call; it doubles as the key into pathCache.
        /// </summary>
        private EdY.SharedText pathArgs;

        /// <summary>
        /// Maps raw path text to its converted slash form; it is static, so all instances share it.
        /// </summary>
        private static nn<string, string> pathCache = new nn<string, string>();

        /// <summary>
        /// Clears the current node W and the pending value base.x so the first Wt call starts a
        /// fresh root.
        /// </summary>
        public jsonFuncJSONEXTRACT() : base("JSON_EXTRACT", 16, 2, 2)
        {
            pathArgs = new EdY.SharedText();
            base.x = null;
            valueType = EaQ<EaO>.c;
            W = null;
        }

        /// <summary>
        /// Flow: stringify arguments, convert and cache the path, parse the JSON into a tree, then
        /// walk the tree with the split path.
        /// </summary>
        public override object kF(object[] values)
        {
            this.T(values);

            string[] args = new string[values.Length];
            int i = 0;
            while (i < values.Length)
            {
                object value = values[i];
                args[i] = nvi.b.w(value, null);
                i++;
            }

            // The function needs both the JSON text and the path.
            if (args.Length < 2)
                throw nXj.f("Function", nXj.S("You must set at least two parameters.", new object[0]), new object[0]);

            string json = args[0];
            // The path is stored before the JSON null check, so it is kept even when null is
            // returned.
            pathArgs.F = args[1];

            // Null JSON yields null rather than an error.
            if (json == null)
                return null;

            // Double-checked: the cache is tested again inside the try whose finally passes the
            // same object to MonitorExitProxy.e that was given to Yd.w, so a path is converted
            // only once.
            if (!OrdinalKeyList.b<object, System.Collections.Hashtable>(pathCache, pathArgs.F, 522, 'Ȏ'))
            {
                string syncRoot = "";
                Yd.w<object>(syncRoot, 500, 451);
                try
                {
                    if (!OrdinalKeyList.b<object, System.Collections.Hashtable>(pathCache, pathArgs.F, 476, 'Ǚ'))
                    {
                        string path = pathArgs.F;
                        // One recognised prefix is removed from the path before conversion, then a
                        // leading "/" is removed as well.
                        if (Fwa.K<string, string>(path, "$", 'Ħ', 357))
                        {
                            path = Ek.n(pathArgs.F, 1);
                        }
                        else if (Fwa.K<string, string>(path, "x.", 'Ő', 275))
                        {
                            path = Ek.n(pathArgs.F, 1);
                        }
                        else if (Fwa.K<string, string>(path, "/json", '˞', 669))
                        {
                            path = Ek.n(pathArgs.F, 5);
                        }
                        if (Fwa.K<string, string>(path, "/", 'Đ', 339))
                        {
                            path = Ek.n(path, 1);
                        }

                        // The builder starts with a separator, so the last-character checks below
                        // always have something to look at and a leading dot adds no second "/".
                        EF builder = new EF("/");
                        bool inBracket = false;
                        EF bracket = new EF();
                        char previous = '/';
                        // Walks the path character by character: dots outside brackets become "/"
                        // separators, text inside brackets is collected in a separate builder, and
                        // "]" decides how that text is emitted.
                        for (i = 0; i < aR.h<string>(path, '˭', 'ʈ'); i++)
                        {
                            if (RBg.m<string>(path, i, '˲', '˾') == '.')
                            {
                                if (inBracket)
                                {
                                    // A dot inside brackets is kept as part of the bracket text,
                                    // so "['a.b']" yields a single segment "a.b" rather than two.
                                    bracket.l(".");
                                }
                                else if (builder[builder.x - 1] != '/')
                                {
                                    builder.l("/");
                                }
                            }
                            else if (RBg.m<string>(path, i, 'ɪ', 'ɦ') == '[')
                            {
                                // The "[" itself is not copied; its content is handled when the
                                // matching "]" arrives.
                                inBracket = true;
                            }
                            else if (inBracket && RBg.m<string>(path, i, 'ũ', 'ť') == '\'')
                            {
                                // quotes inside brackets are dropped
                            }
                            else if (RBg.m<string>(path, i, 'ɺ', 'ɶ') == ']')
                            {
                                inBracket = false;
                                string content = nXk.Y<object>(bracket, 313, 'Ŵ');
                                bracket = new EF();
                                // When the character before "]" was a quote, the bracket held a
                                // quoted name, which becomes its own path segment even if it looks
                                // numeric.
                                if (previous == '\'')
                                {
                                    if (builder[builder.x - 1] != '/')
                                    {
                                        builder.l("/");
                                    }
                                    builder.l(content);
                                }
                                else if (StringTools.FY(content) || Fwa.K<string, string>(content, "last()", '¢', 225) || Fwa.K<string, string>(content, "@", 'ε', 1014) || StringEqualsProxy.Q<string, string>(content, "*", 398, 436))
                                {
                                    // Index-like content (tested by StringTools.FY, or "last()",
                                    // "@", "*") stays attached to the current segment as
                                    // "[content]", which ExtractPath later splits off.
                                    builder.l("[").l(new EF(content)).l("]");
                                }
                                else
                                {
                                    // Any other unquoted bracket content is treated as a name
                                    // segment.
                                    if (builder[builder.x - 1] != '/')
                                    {
                                        builder.l("/");
                                    }
                                    builder.l(content);
                                }
                            }
                            else if (inBracket)
                            {
                                bracket.l(RBg.m<string>(path, i, 'Ȃ', 'Ȏ'));
                            }
                            else
                            {
                                builder.l(RBg.m<string>(path, i, '˯', 'ˣ'));
                            }
                            // The previous character is tracked so "]" can tell whether a quote
                            // closed the bracket.
                            previous = RBg.m<string>(path, i, '\u0010', '\u001C');
                        }

                        if (StringEqualsProxy.Q<string, string>(nXk.Y<object>(builder, 772, '͉'), "/", 267, 305))
                        {
                            builder.j(0);
                            builder.l("/*");
                        }
                        pathCache.t(pathArgs.F, nXk.Y<object>(builder, 424, 'ǥ'));
                    }
                }
                finally
                {
                    MonitorExitProxy.e<object>(syncRoot, 608, 'Ȕ');
                }
            }

            // Resetting root and W makes the parse build a new tree on every call.
            root = null;
            W = null;
            // The parser is given this instance as its nXu callback target, so the tree is built
            // by WI, WR and Wt while K.w runs.
            K = new EYd((nXu)this);
            K.m(false);
            K.xf("CacheContent=False");
            K.xf("FireEventsOnBrackets=True");
            K.w(json);

            // No root means no callback arrived to create one, so there is nothing to walk.
            if (root == null)
                return null;

            // Segments are lowered before splitting, so matching in ExtractPath compares the
            // lowered segments with node names as stored.
            string[] parts = StringTools.lZ(pathCache.e(pathArgs.F).ToLower(), true, "/");
            string result;
            try
            {
                // Path errors raised as ua during the walk make the whole function return null.
                result = ExtractPath(root, parts, 0);
            }
            catch (ua)
            {
                return null;
            }

            return result;
        }

        /// <summary>
        /// Resolves parts[level] under node and recurses one level deeper per matched segment;
        /// results from several branches are concatenated.
        /// </summary>
        private string ExtractPath(EaO node, string[] parts, int level)
        {
            if (parts == null || parts.Length == 0 || level > parts.Length)
                return null;

            string result = null;
            string name = parts[level];
            string index = "";
            // A "[...]" suffix is split off into index and the name keeps only the text before
            // "[".
            if (StringIndexOfProxy.V<string>(name, '[', 'ș', 596) >= 0)
            {
                try
                {
                    index = SE.V<string>(Http2ConnectionState.T<string>(Ek.M(name, StringIndexOfProxy.V<string>(name, '[', 'ƍ', 448) + 1, StringIndexOfProxy.V<string>(name, ']', 'ƍ', 448)), 443, 'Ɯ'), 46, 30);
                    if (Fwa.K<string, string>(index, "last()", 'ƍ', 462))
                    {
                        index = StringTools.Kx(index, " ", "");
                        // After removing spaces, "last()" may only be followed by "-", as in
                        // "last()-1"; anything else is an invalid index.
                        if (aR.h<string>(index, 'ƺ', 'ǟ') > 6 && RBg.m<string>(index, 6, '̻', '̷') != '-')
                        {
                            throw new ua("JSON_EXTRACT", "Invalid index value specified.");
                        }
                    }
                    name = Ek.M(name, 0, StringIndexOfProxy.V<string>(name, '[', 'Ì', 129));
                }
                catch (System.Exception)
                {
                    throw new ua("JSON_EXTRACT", "Invalid index value specified.");
                }
            }

            // At the top level, "*" on an array-kind node or an empty name with an index applies
            // the index to the node itself instead of searching its children.
            if (level == 0 && ((StringEqualsProxy.Q<string, string>(name, "*", 986, 992) && node.v() == EaQ<EaO>.x) || (aR.h<string>(name, '̣', '͆') == 0 && aR.h<string>(index, 'ˡ', 'ʄ') > 0)))
            {
                node = SelectIndex(node, index);
                if (parts.Length == 1)
                {
                    return NodeToString(node);
                }
                string child = ExtractPath(node, parts, level + 1);
                if (child != null)
                {
                    if (result != null)
                    {
                        result = TwoPartConcatProxy.B<string, string>(result, child, '8', 40);
                    }
                    else
                    {
                        result = child;
                    }
                }
            }
            else
            {
                bool found = false;
                // The loop stops at the first child whose name matches; array elements are
                // searched instead.
                for (int i = 0; !found && i < node.Q().x(); i++)
                {
                    // Object-kind children of an array-kind node are searched at the same level,
                    // so a path reaches through arrays of objects; matches are joined with ",".
                    if (node.v() == EaQ<EaO>.x && node.Q().x(i).v() == EaQ<EaO>.l)
                    {
                        if (result != null && aR.h<string>(result, 'k', '\u000E') > 0)
                        {
                            result = TwoPartConcatProxy.B<string, string>(result, ",", 'ˈ', 728);
                        }
                        string child = ExtractPath(node.Q().x(i), parts, level);
                        if (child != null)
                        {
                            if (result != null)
                            {
                                result = TwoPartConcatProxy.B<string, string>(result, child, '̴', 804);
                            }
                            else
                            {
                                result = child;
                            }
                        }
                    }
                    else if (StringEqualsProxy.Q<string, string>(name, node.Q().x(i).L(), 822, 780) || StringEqualsProxy.Q<string, string>(name, "*", 321, 379))
                    {
                        // Once a name matches, that child and its optional index become the new
                        // current node.
                        found = true;
                        node = node.Q().x(i);
                        node = SelectIndex(node, index);
                        // At the last segment the selected node is rendered and returned without
                        // looking further.
                        if (level == parts.Length - 1)
                        {
                            return NodeToString(node);
                        }
                        string child = ExtractPath(node, parts, level + 1);
                        if (child != null)
                        {
                            if (result != null)
                            {
                                result = result + child;
                            }
                            else
                            {
                                result = child;
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Applies an index: empty or "*" keeps the node, "last()" counts back from the final
        /// child, anything else is parsed as a position.
        /// </summary>
        private EaO SelectIndex(EaO node, string index)
        {
            if (StringTools.jd(index) || StringEqualsProxy.Q<string, string>(index, "*", 656, 682))
                return node;

            int position = -1;

            if (Fwa.K<string, string>(index, "last()", 'ƌ', 463))
            {
                position = node.Q().x() - 1;
                if (aR.h<string>(index, 'Ċ', 'ů') > 6)
                {
                    try
                    {
                        // The number after "last()-" is subtracted; with 5 children "last()-1"
                        // gives 4 − 1 = 3.
                        position -= StringTools.Kn(Ek.n(index, 7));
                    }
                    catch (System.Exception)
                    {
                        throw new ua("JSON_EXTRACT", "Invalid index value specified.");
                    }
                }
            }
            else
            {
                try
                {
                    position = StringTools.Kn(index);
                }
                catch (System.Exception)
                {
                    throw new ua("JSON_EXTRACT", "Invalid index value specified.");
                }
            }

            // Negative or too large positions raise ua, which kF turns into a null result.
            if (position < 0 || position >= node.Q().x())
            {
                throw new ua("JSON_EXTRACT", "Invalid index value specified.");
            }

            return node.f(position);
        }

        /// <summary>
        /// Renders a node as text according to the kind Wt gave it; kinds other than the three
        /// below give null.
        /// </summary>
        private string NodeToString(EaO node)
        {
            string result = null;
            // A leaf created for a name token is rendered as its O() value.
            if (node.v() == EaQ<EaO>.A)
            {
                if (result == null)
                {
                    result = "";
                }
                result = TwoPartConcatProxy.B<string, string>(result, node.O(), 'ʎ', 670);
                return result;
            }

            // The object kind set on "{" is serialised through node.a into a builder.
            if (node.v() == EaQ<EaO>.l)
            {
                if (result == null)
                {
                    result = "";
                }
                EF page = new EF();
                node.a("", page, false);
                result = TwoPartConcatProxy.B<string, string>(result, nXk.Y<object>(page, 631, 'Ⱥ'), 'ś', 331);
                return result;
            }

            // For the array kind set on "[", an empty array gives "" and a first leaf child means
            // children's values joined by commas; otherwise the whole array is serialised.
            if (node.v() == EaQ<EaO>.x)
            {
                if (result == null)
                {
                    result = "";
                }

                if (node.Q().x() > 0)
                {
                    if (node.f(0).v() == EaQ<EaO>.A)
                    {
                        foreach (EaO single in node.Q())
                        {
                            if (aR.h<string>(result, 'é', '\u008C') > 0)
                            {
                                result = TwoPartConcatProxy.B<string, string>(result, ",", '$', 52);
                            }
                            result = TwoPartConcatProxy.B<string, string>(result, single.O(), 'ˈ', 728);
                        }
                    }
                    else
                    {
                        EF page = new EF();
                        node.a("", page, false);
                        result = result + page.ToString();
                    }
                }
                return result;
            }

            return null;
        }

        /// <summary>
        /// Byte input is turned into text and handled exactly like WI.
        /// </summary>
        public void H(byte[] data)
        {
            WI(StringTools.up(data));
        }

        public void WI(string text)
        {
            if (RBg.m<string>(text, 0, '\u0094', '\u0098') == '"' && RBg.m<string>(text, aR.h<string>(text, 'ʙ', '˼') - 1, 'ι', 'ε') == '"')
            {
                valueType = EaQ<EaO>.I;
                text = Ek.M(text, 1, aR.h<string>(text, 'Ē', 'ŷ') - 1);
            }
            else
            {
                valueType = EaQ<EaO>.c;
            }

            base.x = StringTools.jw(text);
        }

        /// <summary>
        /// Closes a value or container: empty text adds an unnamed leaf with the pending value, "}"
        /// climbs out of an object into an enclosing array, and other text except "]" stores type
        /// and value on the current node and climbs to its parent.
        /// </summary>
        public void WR(string text)
        {
            try
            {
                if (StringTools.jd(text))
                {
                    W.r(new EaO(EaQ<EaO>.A, "", base.x, valueType));
                }
                else if (StringEqualsProxy.Q<string, string>(text, "}", 36, 30))
                {
                    // Climbing happens only when the parent has the array kind.
                    if (W.i() != null && W.i().v() == EaQ<EaO>.x)
                    {
                        W = W.i();
                    }
                }
                else if (!StringEqualsProxy.Q<string, string>(text, "}", 943, 917) && !StringEqualsProxy.Q<string, string>(text, "]", 963, 1017))
                {
                    // This pairs with Wt, which descends into a new child for every name, so each
                    // named value returns W to its container.
                    W.g(valueType);
                    W.E(base.x);
                    W = W.i();
                }
            }
            catch (ua)
            {
            }
        }

        /// <summary>
        /// Builds the tree: the first call only creates the root named "json"; later calls mark
        /// containers or add a named child and descend into it.
        /// </summary>
        public void Wt(string text)
        {
            try
            {
                if (W == null)
                {
                    root = new EaO(EaQ<EaO>.l, "json", "");
                    W = root;
                    return;
                }

                if (StringEqualsProxy.Q<string, string>(text, "[", 983, 1005))
                {
                    // "[" changes the kind of the current node rather than adding a child, so
                    // arrays take the node of the name before them.
                    W.m(EaQ<EaO>.x);
                }
                else if (StringEqualsProxy.Q<string, string>(text, "{", 902, 956))
                {
                    // "{" inside an array adds an unnamed object child for the element; elsewhere
                    // it marks the current node as an object.
                    if (W.v() == EaQ<EaO>.x)
                    {
                        EaO inode = new EaO(EaQ<EaO>.l);
                        inode.L(W);
                        W.r(inode);
                        W = inode;
                    }
                    else
                    {
                        W.m(EaQ<EaO>.l);
                    }
                }
                else
                {
                    // Any other text becomes a new child whose name comes from
                    // Http2ConnectionState.T, and W moves to it until WR climbs back.
                    EaO inode = new EaO(EaQ<EaO>.A, Http2ConnectionState.T<string>(text, 294, 'ā'));
                    inode.L(W);
                    W.r(inode);
                    W = inode;
                }
            }
            catch (ua)
            {
            }
        }

        /// <summary>
        /// The callback members from here on have empty bodies, so those events leave the tree
        /// unchanged.
        /// </summary>
        public void cA(int number, string text)
        {
        }

        public void WY(string text)
        {
        }

        public void Wk(string text)
        {
        }

        public void g(int number, string text)
        {
        }

        public void P(string text, int number, string value)
        {
        }

        public void S(int number, string text)
        {
        }

        public void E(string text, string value)
        {
        }

        public void O(string text, bool[] flags)
        {
        }

        public void x(string first, string second, string third, string fourth, string fifth, bool flag)
        {
        }

        public void a(string text, int number, string value)
        {
        }

        public void u(string text)
        {
        }

        public void y(byte[] data, string first, string second, string third, bool[] flags)
        {
        }
    }

    public class jsonFuncJSONMAX : nvi
    {
        public jsonFuncJSONMAX() : base("JSON_MAX", 8, 1, 2) { }

        /// <summary>
        /// Returns the largest numeric entry as a boxed double, or null if every entry was skipped.
        /// </summary>
        public override object kF(object[] values)
        {
            this.T(values);
            string[] numbers = new string[values.Length];
            int i = 0;
            while (i < values.Length)
            {
                object item = values[i];
                numbers[i] = nvi.b.w(item, null);
                i++;
            }

            ArrayList list = nME.r(numbers);
            object max = null;
            foreach (object item in list)
            {
                string number = (string)item;
                // Entries for which StringTools.jd holds are skipped, not treated as zero.
                if (!StringTools.jd(number))
                {
                    try
                    {
                        double value = nvi.b.g(number, 0d);
                        if (max == null)
                        {
                            max = value;
                        }
                        else
                        {
                            // Values are compared as doubles, so for "3" and "10" the result is
                            // 10, not the text order.
                            if (value > (double)max)
                            {
                                max = value;
                            }
                        }
                    }
                    catch (System.Exception)
                    {
                        throw nXj.f("Function", nXj.S("The value {0} is not a numeric.", new object[] { number }), new object[0]);
                    }
                }
            }

            return max;
        }
    }

    public class jsonFuncJSONMIN : nvi
    {
        public jsonFuncJSONMIN() : base("JSON_MIN", 8, 1, 2) { }

        /// <summary>
        /// Same scheme as JSON_MAX but keeps the smallest value; with no usable entries min stays
        /// null.
        /// </summary>
        public override object kF(object[] values)
        {
            this.T(values);
            string[] numbers = new string[values.Length];
            int i = 0;
            while (i < values.Length)
            {
                object item = values[i];
                numbers[i] = nvi.b.w(item, null);
                i++;
            }

            ArrayList list = nME.r(numbers);
            object min = null;
            foreach (object item in list)
            {
                string number = (string)item;
                if (!StringTools.jd(number))
                {
                    try
                    {
                        double value = nvi.b.g(number, 0d);
                        if (min == null)
                        {
                            min = value;
                        }
                        else
                        {
                            // Only a strictly smaller value replaces min, so the first of equal
                            // values is kept.
                            if (value < (double)min)
                            {
                                min = value;
                            }
                        }
                    }
                    catch (System.Exception)
                    {
                        throw nXj.f("Function", nXj.S("The value {0} is not a numeric.", new object[] { number }), new object[0]);
                    }
                }
            }

            return min;
        }
    }
}
