/*
 * Turns path strings into a "/json/..." slash form and re-keys string tables by those paths.
 * ConvertPath rewrites a '$'-rooted path of dots and brackets into a slash path, either keeping
 * quoted bracket names in brackets or turning them into separate segments; ToSimplePath is the
 * form that does not keep them. ToJsonPath first runs ConvertPath with brackets kept, then splits
 * brackets, dots and backslashes into '/' segments and adds the "/json" root. CopyNodes and
 * CopyTree build a new ObjectHashtable keyed by those paths and sized from a prime table. The
 * instance also holds a parse error, which ThrowIfError raises, and an encoding name.
 */
namespace Asn1Codec
{
    public class JsonDocument
    {
        /// <summary>
        /// Holds the error from parsing, or null; ThrowIfError only acts when it is set.
        /// </summary>
        public System.Exception parseError;

        public void SetEncoding(string name)
        {
            encoding = name;
        }

        /// <summary>
        /// An MIRORELException is rethrown as is. Any other error is wrapped, with its text taken from
        /// StringUtil.cP.
        /// </summary>
        public void ThrowIfError()
        {
            if (parseError != null)
            {
                if (parseError is MelmeTro.MIRORELException)
                {
                    throw (MelmeTro.MIRORELException)parseError;
                }
                throw new MelmeTro.MIRORELException("JSON parsing error.", StringUtil.cP(parseError));
            }
        }

        public static string ToJsonPath(string path)
        {
            TextBuilder result = new TextBuilder(1024);
            TextBuilder segment = new TextBuilder(1024);
            // When the measured length is not positive, the method returns "" at once, so an empty
            // key never becomes "/json".
            if (ValueHelper.MeasureStringLength<string>(path, 907, 926) <= 0)
            {
                return "";
            }
            // ConvertPath only rewrites paths that start with '$'; if it throws, the exception is
            // dropped and the path is walked as given.
            try
            {
                path = ConvertPath(path, true);
            }
            catch (System.Exception)
            {
            }
            // While inBracket is true, characters are collected in segment, and the closing ']'
            // decides how the bracket is written.
            bool inBracket = false;
            for (int i = 0; i < path.Length; i++)
            {
                if (ColumnVisitor.ReadCharAt<string>(path, i, '\u0168', '\u0107') == '[')
                {
                    inBracket = true;
                    segment.SetLength(0);
                }
                else if (ColumnVisitor.ReadCharAt<string>(path, i, '\u0019', 'v') == ']')
                {
                    inBracket = false;
                    // A quote just before ']' marks a quoted name, which becomes its own
                    // '/'-separated segment with any dots kept: a['b.c'] gives a/b.c. Quotes only
                    // get this far for paths that do not start with '$', because ConvertPath drops
                    // quote characters.
                    if (ColumnVisitor.ReadCharAt<string>(path, i - 1, '\u031D', '\u0372') == '\'')
                    {
                        if (result.Length > 0 && result[result.Length - 1] != '/')
                        {
                            result.Append("/");
                        }
                        result.Append(ValueHelper2.ConvertToString<object>(segment, '\u03C1', 994));
                    }
                    else if (StringUtil.Rw(ValueHelper2.ConvertToString<object>(segment, '0', 19)) || MelmeTro.unauth_rst.StringsEqual<string, string>(MelmeTro.includes.infoModal_rst.GetPathPart<string>(ValueHelper2.ConvertToString<object>(segment, '\u01A5', 390), 105, 94), "i", 240, 141))
                    {
                        // When StringUtil.Rw or the GetPathPart comparison with "i" holds for the
                        // segment, the bracket and its content are copied back unchanged.
                        result.Append("[").Append(ValueHelper2.ConvertToString<object>(segment, '\u03E6', 965)).Append("]");
                    }
                    else
                    {
                        // Otherwise the bracket content becomes a plain segment, and no second
                        // slash is added if one already ends the result.
                        if (result.Length > 0 && result[result.Length - 1] != '/')
                        {
                            result.Append("/");
                        }
                        result.Append(ValueHelper2.ConvertToString<object>(segment, '\u0346', 869));
                    }
                    // The segment is cleared after each bracket so the next bracket starts empty.
                    segment.SetLength(0);
                }
                else if (inBracket)
                {
                    // A quote right after '[' or right before ']' is only a delimiter and is not
                    // stored; quotes inside the name are kept.
                    if (ColumnVisitor.ReadCharAt<string>(path, i, '\u03CC', '\u03A3') == '\'' && (ColumnVisitor.ReadCharAt<string>(path, i - 1, '\u03C7', '\u03A8') == '[' || ColumnVisitor.ReadCharAt<string>(path, i + 1, '\u0253', '\u023C') == ']'))
                    {
                        continue;
                    }
                    segment.Append(ColumnVisitor.ReadCharAt<string>(path, i, '\u031C', '\u0373'));
                }
                else if (ColumnVisitor.ReadCharAt<string>(path, i, '\u01EE', '\u0181') == '\\' || ColumnVisitor.ReadCharAt<string>(path, i, '\u03F9', '\u0396') == '.')
                {
                    // Outside brackets, '\\' and '.' both act as separators, so a.b\\c becomes
                    // a/b/c.
                    result.Append("/");
                }
                else if (i > 0 && ColumnVisitor.ReadCharAt<string>(path, i, '\u02FE', '\u0291') == '/' && ColumnVisitor.ReadCharAt<string>(path, i - 1, '\u03CD', '\u03A2') == '/')
                {
                    // A '/' that directly follows another '/' is skipped, so a//b becomes a/b.
                    continue;
                }
                else
                {
                    result.Append(ColumnVisitor.ReadCharAt<string>(path, i, '\u027D', '\u0212'));
                }
            }
            // The result is normalised: a leading '/' is ensured, "/json" is added unless the path
            // already starts with it in any letter case, and one trailing '/' is trimmed. For
            // example, "x." becomes "x/", then "/json/x/", then "/json/x".
            path = result.ToString();
            if (!path.StartsWith("/"))
            {
                path = "/" + path;
            }
            if (!path.ToLower().StartsWith("/json"))
            {
                path = "/json" + path;
            }
            if (path.EndsWith("/"))
            {
                path = ByteConverter.Substring(path, 0, path.Length - 1);
            }
            result.SetLength(0);
            segment.SetLength(0);
            return path;
        }

        public ObjectHashtable CopyTree(ObjectHashtable source)
        {
            // useOriginalNames, true by default, is passed as convertValues, so values go through
            // GetPathPart unless that field is cleared.
            return CopyNodes(source, useOriginalNames);
        }

        public ObjectHashtable CopyNodes(ObjectHashtable source, bool convertValues)
        {
            if (source == null)
            {
                // A null source gives an empty table rather than an exception.
                return new ObjectHashtable(1);
            }
            // The capacity is twice the entry count, raised to the first prime in CapacityPrimes
            // above it. For example, 5 entries give 10, then 11, and 20 entries give 40, then 43.
            // From 201 entries on no prime is larger, so the doubled count is used as is.
            int capacity = source.GetCount() * 2;
            for (int i = 0; i < CapacityPrimes.Length; i++)
            {
                if (CapacityPrimes[i] > capacity)
                {
                    capacity = CapacityPrimes[i];
                    break;
                }
            }
            ObjectHashtable result = new ObjectHashtable(capacity);
            ArrayListEnumerator keys = source.GetKeyList();
            while (keys.HasNext())
            {
                // Keys and values are cast to string, so a table holding other types throws
                // InvalidCastException here.
                string key = (string)keys.Next();
                string value = (string)source.Get(key);
                // Each key is rewritten by ToJsonPath, so different source keys that map to the
                // same path are both put under that one path.
                string path = ToJsonPath(key);
                result.Put(path, convertValues ? MelmeTro.includes.infoModal_rst.GetPathPart<string>(value, 760, 719) : value);
            }
            return result;
        }

        public static string ToSimplePath(string path)
        {
            return ConvertPath(path, false);
        }

        public static string ConvertPath(string path, bool keepBrackets)
        {
            // Only a path whose first character is '$' is rewritten; any other path is returned
            // unchanged.
            if (ResponseState.FindCharIndex<string>(path, '$', '\u01CA', '\u01F6') == 0)
            {
                path = ByteConverter.SubstringFrom(path, 1);
                // Because the result starts as "/", the checks of its last character always have a
                // character to read.
                TextBuilder result = new TextBuilder("/");
                bool quoted = false;
                // previous holds the last raw input character, so ']' can tell whether it closes a
                // quoted name.
                char previous = '/';
                for (int i = 0; i < path.Length; i++)
                {
                    if (ColumnVisitor.ReadCharAt<string>(path, i, '\u035C', '\u0333') == '.')
                    {
                        // Inside quotes a dot is literal; outside it is a separator, and no slash
                        // is added if one already ends the result.
                        if (quoted)
                        {
                            result.Append(".");
                        }
                        else if (result[result.Length - 1] != '/')
                        {
                            result.Append("/");
                        }
                    }
                    else if (ColumnVisitor.ReadCharAt<string>(path, i, '\u028E', '\u02E1') == '[')
                    {
                        // A '[' that is not followed by a quote, such as an index, is copied as
                        // is.
                        if (ColumnVisitor.ReadCharAt<string>(path, i + 1, '\u025D', '\u0232') != '\'')
                        {
                            result.Append("[");
                        }
                        else if (keepBrackets)
                        {
                            // With brackets kept, two quoted brackets in a row (...]['...) are
                            // separated by '/'.
                            if (i > 1 && ColumnVisitor.ReadCharAt<string>(path, i - 1, '\u023D', '\u0252') == ']')
                            {
                                result.Append("/");
                            }
                            result.Append("[");
                        }
                        else if (result[result.Length - 1] != '/')
                        {
                            // Without keepBrackets, a quoted bracket only starts a new segment.
                            result.Append("/");
                        }
                    }
                    else if (ColumnVisitor.ReadCharAt<string>(path, i, '\u0368', '\u0307') == '\'')
                    {
                        // Quote characters just toggle quoted and are never written.
                        if (quoted)
                        {
                            quoted = false;
                        }
                        else
                        {
                            quoted = true;
                        }
                    }
                    else if (ColumnVisitor.ReadCharAt<string>(path, i, '\u03B3', '\u03DC') == ']')
                    {
                        // A ']' that closes a quoted name is dropped unless brackets are kept.
                        if (previous != '\'' || keepBrackets)
                        {
                            result.Append(']');
                        }
                    }
                    else
                    {
                        result.Append(ColumnVisitor.ReadCharAt<string>(path, i, '\u028A', '\u02E5'));
                    }
                    previous = path[i];
                }
                // Example for ToSimplePath("$.a['b.c']"): after the '$' is removed, "a" gives
                // "/a", the quoted '[' adds "/", "b.c" is copied with its dot because it is
                // quoted, and the final ']' is dropped, giving "/a/b.c". With keepBrackets it
                // gives "/a[b.c]".
                return result.ToString();
            }
            return path;
        }

        public static string StripQuotes(string text)
        {
            // The text is only cut when StringUtil.aR is false for it and both its first and last
            // characters are '"'. The cut starts at index 1, and the index of the closing quote is
            // passed as the second argument.
            if (!StringUtil.aR(text) && ColumnVisitor.ReadCharAt<string>(text, 0, '\u017E', '\u0111') == '"')
            {
                int last = ValueHelper.MeasureStringLength<string>(text, 667, 654) - 1;
                if (ColumnVisitor.ReadCharAt<string>(text, last, '\u00DF', '\u00B0') == '"')
                {
                    return ByteConverter.Substring(text, 1, last);
                }
            }
            return text;
        }

        /// <summary>
        /// The encoding name, "utf-8" until SetEncoding changes it.
        /// </summary>
        protected internal string encoding = "utf-8";
        /// <summary>
        /// Used by CopyTree as the flag that sends values through GetPathPart.
        /// </summary>
        protected internal bool useOriginalNames = true;
        internal int[] offsetTable;
        public JsonDocument()
        {
        }

        /// <summary>
        /// Ascending primes that CopyNodes picks from as table sizes; the largest is 401.
        /// </summary>
        internal static int[] CapacityPrimes = new int[] { 11, 23, 31, 43, 61, 83, 101, 127, 149, 163, 181, 211, 233, 251, 271, 293, 313, 347, 373, 401 };
    }
}
