/*
 * Resolves a slash-separated path expression against an IXPathQueryHandler, either to read a value
 * (w) or to test that a node exists (Q). Split breaks the text into XPathStep items, keeping
 * bracketed filter text as probes and marking '@' steps. Locate then walks the steps in order,
 * growing a path string ending in "/" and passing it to handler.v and handler.R at every step. A
 * step with probes is first turned into a concrete indexed segment by ResolveProbe, which can call
 * w recursively to evaluate nested paths. So the handler carries state between calls, and each
 * step's calls depend on the ones made before it.
 */
using System;
using System.Collections;
using kwo170n;
namespace kwo170n
{
    /// <summary>
    /// XPath Helper class.
    /// </summary>
	internal sealed class EpC
	{
        /// <summary>
        /// Return the node value for a given xpath, returns
        /// null if the node does not exist.
        /// </summary>
        /// <param name="handler">The handler to use for the xpath query.</param>
        /// <param name="xpath">The path to the node to get its value.</param>
        /// <returns>The node value.</returns>
        public static String w(IXPathQueryHandler handler, string xpath)
        {
            if (handler == null)
            {
                throw new ua("XPathHelper",
                    "XPath handler must be set");
            }

            if (StringTools.jd(xpath))
            {
                return null;
            }

            // Split returns null only for text that the StringTools.jd check rejects. Any other
            // text yields a collection, which may be empty.
            var xpaths = Split(xpath);

            if (xpaths == null)
            {
                return null;
            }

            if (Locate(handler, xpaths))
            {
                // The last step decides the read. An attribute-type step reads through handler.n
                // with the attribute name, and an element step reads through handler.a on wherever
                // Locate left the handler.
                var lastPath = (xpaths as T<XPathStep>).x(
                    (xpaths as T<XPathStep>).x() - 1);
                if ((lastPath as XPathStep).L == XPathStep.h)
                {
                    return handler.n(
                        ((XPathStep)lastPath).KeyText);
                }
                return handler.a();
            }
            return null;
        }

        /// <summary>
        /// Whether the node with given xpath exist or not.
        /// </summary>
        /// <param name="handler">The handler to use for the xpath query.</param>
        /// <param name="xpath">the path to the node to test.</param>
        /// <returns>Returns true if the node exist, returns false otherwise.</returns>
        public static bool Q(IXPathQueryHandler handler, string xpath)
        {
            if (handler == null)
            {
                throw new ua("XPathHelper",
                    "XPath handler must be set");
            }

            if (StringTools.jd(xpath))
            {
                return false;
            }

            // Unlike w, a null result from Split is passed straight to Locate, which returns false
            // for null or empty step collections.
            return Locate(handler, Split(xpath));
        }

        // Private method used by w(IXPathQueryHandler, String)
        // and Q(IXPathQueryHandler, String)
        private static bool Locate(IXPathQueryHandler handler, T<XPathStep> pathCollection)
        {
            if (handler == null)
            {
                throw new ua("XPathHelper",
                    "XPath handler must be set");
            }

            if (pathCollection == null
                || pathCollection.x() == 0)
            {
                return false;
            }

            var xpath = new T<String>();
            var builder = new EF();
            // Example: "a/b/../c" keeps xpath as [a,b] with builder "a/b/" after two steps. The
            // ".." then rebuilds both from all but the last entry, giving [a] and "a/". Then c
            // gives "a/c/". Each of these paths goes to handler.v and handler.R in turn.
            for (var i = 0; i < pathCollection.x(); ++i)
            {
                var p = pathCollection.x(i);
                // An '@' step is accepted only as the final step and returns true without a
                // handler call. Its parent element's path is the last one sent to the handler, and
                // w reads the attribute from there.
                if ((p as XPathStep).L == 1)
                {
                    if (i == (pathCollection.x() - 1))
                    {
                        return true;
                    }
                    throw new ua("XPathHelper",
                        "@Attribute should at end of xpath");
                }

                IEnumerable n = (p as XPathStep).KeyText;
                if ((string)n == "..")
                {
                    // The builder is rebuilt from the remaining entries instead of being trimmed.
                    // A ".." at the first step therefore leaves both the list and the builder
                    // empty.
                    builder = new EF();
                    var parentPath = new T<String>();
                    for (var j = 0; j < xpath.x() - 1; ++j)
                    {
                        builder.l(
                            xpath.x(j)).l("/");
                        parentPath.Add(xpath.x(j));
                    }
                    xpath = parentPath;
                }
                else if ((string)n != ".")
                {
                    // A step with probes is replaced by the indexed segment that ResolveProbe
                    // finds, such as "item[2]". If no candidate matches, the whole lookup fails.
                    if ((p as XPathStep).T != null
                        && (p as XPathStep).T.x() > 0)
                    {
                        n = ResolveProbe(handler,
                            nXk.Y<object>(builder, 373, 'ĸ'),
                            (XPathStep)p);
                        if (StringTools.jd((string)n))
                        {
                            return false;
                        }
                    }
                    xpath.Add(n);
                    builder.l(n as string).l("/");
                }

                // A rejected path ends the walk with false. Otherwise handler.R receives the same
                // path before the next step is built on it.
                if (!handler.v(
                    nXk.Y<object>(builder as EF, 778, '͇')))
                {
                    return false;
                }
                handler.R(
                    nXk.Y<object>(builder as EF, 1001, 'Τ'));
            }
            return true;
        }

        // Private method used by w(...) and Q(...)
        // to test conditional probe in a single xpath node.
        // the probe strings are taken from p.T.
        private static string ResolveProbe(IXPathQueryHandler handler,
            string newPath, // The xpath before the probe.
            XPathStep p) // The xnode with the probe.
        {
            if (handler == null)
            {
                throw new ua("XPathHelper",
                    "XPath handler must be set");
            }

            // Only element-type steps can carry probes here. Attribute steps never reach this
            // method from Locate, because they return before the probe branch.
            if (p == null || p.L != XPathStep.G)
            {
                throw new ua("XPathHelper",
                    "Node must be element type");
            }

            if (p.T == null
                || p.T.x() <= 0)
            {
                return (p as XPathStep).KeyText;
            }

            // newPath already ends with "/" from Locate's builder, so this checks the plain child
            // element before trying any index.
            if (!handler.v(
                TwoPartConcatProxy.B<string, string>(
                    newPath,
                    (p as XPathStep).KeyText, 'ª', 186)))
            {
                return null;
            }

            // Probes are alternatives. The first probe whose comparison succeeds for some index
            // returns that indexed segment, and later probes are tried only when an earlier one
            // finds no match.
            for (var i = 0; i < p.T.x(); ++i)
            {
                var probe = p.T.x(i);

                // If the probe is judged to open with a quote, its first character becomes the
                // quote, and scanning starts after it. This way an '=' inside a leading quoted
                // literal does not split the probe.
                var inQuote = Fwa.K<string, string>(
                    (string)probe, "\"", '̗', 852)
                    || Fwa.K<string, string>(
                        (string)probe, "'", 'ΐ', 979);
                var quote = RBg.m<string>(
                    (string)probe, 0, '\u0090', '\u009C');
                var j = inQuote ? 1 : 0;
                for (; j < ((string)probe).Length; ++j)
                {
                    var c = RBg.m<string>(
                        (string)probe, j, '̧', '̫');
                    if (inQuote && c == quote)
                    {
                        inQuote = false;
                        continue;
                    }
                    if (!inQuote && c == '=')
                    {
                        break;
                    }
                }

                var first = Ek.M(
                    (string)probe, 0, j);
                String second = null;
                // A probe without an unquoted '=' has no right side, so second stays null and the
                // probe becomes an existence test on the left side alone.
                if (j < ((string)probe).Length)
                {
                    second = Ek.n(
                        (string)probe, j + 1);
                }
                // Identical left and right text counts as always true, so the bare element name is
                // returned without indexing.
                if (StringEqualsProxy.Q<string, string>(
                    (string)first, (string)second, 98, 88))
                {
                    return (p as XPathStep).KeyText;
                }

                try
                {
                    // Indices start at 1 and go up until the handler rejects "KeyText[n]". The
                    // first rejected index marks the end of the candidates for this probe.
                    for (var j2 = 1; ; ++j2)
                    {
                        object newpath = new object[4];
                        ((object[])newpath)[0] = (p as XPathStep).KeyText as string;
                        ((object[])newpath)[1] = "[";
                        ((object[])newpath)[2] = j2;
                        ((object[])newpath)[3] = "]";
                        var currentNode = SystemCertificateStore.B((object[])newpath, 'À', 228);
                        if (!handler.v(
                            TwoPartConcatProxy.B<string, string>(
                                newPath, (string)currentNode, 'ˋ', 731)))
                        {
                            break;
                        }
                        handler.R(
                            TwoPartConcatProxy.B<string, string>(
                                newPath, (string)currentNode, 'ė', 263));

                        string first2 = null;
                        // A left side starting with a quote is a literal sliced by Ek.M from
                        // offset 1. A side starting with '@' reads that attribute on the current
                        // candidate, "." reads the candidate's own value, and anything else is
                        // evaluated as a nested path through w.
                        if (Fwa.K<string, string>((string)first, "'", 'ί', 1004)
                            || Fwa.K<string, string>((string)first, "\"", 'ʵ', 758))
                        {
                            first2 = Ek.M((string)first,
                                1, aR.h<string>(
                                    (string)first, '\u0093', 'ö') - 1);
                        }
                        else if (Fwa.K<string, string>((string)first, "@", '=', 126))
                        {
                            first2 = handler.n(
                                Ek.n(
                                    (string)first, 1));
                        }
                        else if (StringEqualsProxy.Q<string, string>(
                            (string)first, ".", 793, 803))
                        {
                            first2 = handler.a();
                        }
                        else
                        {
                            first2 = w(handler,
                                newPath + (string)currentNode + "/" + (string)first);
                        }

                        // Example: probe "title" has no right side. "item[1]" is returned if w
                        // yields a value for "<newPath>item[1]/title", otherwise the next index is
                        // tried.
                        if (second == null)
                        {
                            if (!StringTools.jd(first2))
                            {
                                return (string)currentNode;
                            }
                            continue;
                        }

                        // The nested w call may have moved the handler, so this puts it back on
                        // the candidate before the right side is evaluated.
                        handler.R(
                            TwoPartConcatProxy.B<string, string>(newPath, (string)currentNode, 'ʹ', 681));

                        string second2 = null;
                        if (Fwa.K<string, string>((string)second, "'", 'Ș', 603)
                            || Fwa.K<string, string>((string)second, "\"", 'Ȉ', 587))
                        {
                            second2 = Ek.M((string)second,
                                1, aR.h<string>(
                                    (string)second, '\u0091', 'ô') - 1);
                        }
                        else if (Fwa.K<string, string>((string)second, "@", 'Ǩ', 427))
                        {
                            second2 = handler.n(
                                Ek.n((string)second, 1));
                        }
                        else if (StringEqualsProxy.Q<string, string>((string)second, ".", 488, 466))
                        {
                            second2 = handler.a();
                        }
                        else
                        {
                            second2 = w(handler, newPath + (string)currentNode + "/" + (string)second);
                        }

                        // Only a left value that passes the StringTools.jd check and equals the
                        // right value picks the candidate. So an empty left side never matches,
                        // even against an empty right side.
                        if (!StringTools.jd((string)first2)
                            && ((string)first2).Equals((string)second2))
                        {
                            return (string)currentNode;
                        }
                    }
                }
                finally
                {
                    // Runs after every probe, whether it matched, ran out of indices, or threw, so
                    // the handler goes back to the path before the probe.
                    handler.R(newPath);
                }
            }

            return null;
        }

        // Private method used by w(...) and Q(...)
        // to split a xpath string into a set of single nodes.
        private static T<XPathStep> Split(string xpath)
        {
            if (StringTools.jd(xpath))
            {
                return null;
            }

            var returnValue = new T<XPathStep>();
            var sigmentBuilder = new EF();
            var currentPath = new XPathStep();
            for (var i = 0; i < ((string)xpath).Length; ++i)
            {
                var c = RBg.m<string>(xpath, i, 'ƺ', 'ƶ');
                // Example: "list/item[@id='3']/@name" gives steps list, item with probe "@id='3'",
                // and an attribute step name. A '/' always closes the current step, so a leading
                // '/' produces a step with empty text.
                switch (c)
                {
                    case '/':
                        currentPath.KeyText = nXk.Y<object>(sigmentBuilder as EF, 961, 'Ό');
                        returnValue.Add(currentPath);
                        currentPath = new XPathStep();
                        ((EF)sigmentBuilder).j(0);
                        break;
                    case '[':
                        var probeBuilder = new EF();
                        var isInQuote = false;
                        var quote = '"';
                        // This inner loop reads up to the closing ']' that is outside quotes, so a
                        // '/' or ']' inside a quoted value stays in the probe. The outer loop's
                        // increment then skips the ']'.
                        for (i = i + 1; i < aR.h<string>(xpath, 'ǁ', 'Ƥ'); ++i)
                        {
                            var probeChar = RBg.m<string>(xpath, i, '̋', '̇');
                            if (isInQuote)
                            {
                                if (probeChar == quote)
                                {
                                    isInQuote = false;
                                }
                            }
                            else
                            {
                                if (probeChar == ']')
                                {
                                    break;
                                }
                                if (probeChar == '\'' || probeChar == '"')
                                {
                                    isInQuote = true;
                                    quote = probeChar;
                                }
                            }
                            probeBuilder.l(probeChar);
                        }
                        // Bracket text accepted by StringTools.Kg stays in the segment name as
                        // "[text]" and is passed to the handler as part of the path. Anything else
                        // becomes a probe for ResolveProbe.
                        if (StringTools.Kg(
                            nXk.Y<object>(probeBuilder, 700, '˱')))
                        {
                            sigmentBuilder.l('[');
                            sigmentBuilder.l(
                                nXk.Y<object>(probeBuilder as EF, 382, 'ĳ'));
                            sigmentBuilder.l(']');
                        }
                        else
                        {
                            if (currentPath.T == null)
                            {
                                currentPath.T = new T<string>();
                            }
                            currentPath.T.Add(
                                nXk.Y<object>(probeBuilder as EF, 633, 'ȴ'));
                        }
                        break;
                    // Only the flag is set; the '@' itself is not added, so the step text is the
                    // bare attribute name.
                    case '@':
                        (currentPath as XPathStep).L = 1;
                        break;
                    default:
                        sigmentBuilder.l(c);
                        break;
                }
            }
            // The final segment is added only when it has characters, so a trailing '/' adds no
            // empty step.
            if (sigmentBuilder.x > 0)
            {
                currentPath.KeyText = sigmentBuilder.ToString();
                returnValue.Add(currentPath);
            }
            return returnValue;
        }

        internal sealed class l
        {
            internal pQ T;
            internal pZ q;
            internal bool x;
            internal int b;
            internal int v;
            internal vL j;
        }
	}
}
