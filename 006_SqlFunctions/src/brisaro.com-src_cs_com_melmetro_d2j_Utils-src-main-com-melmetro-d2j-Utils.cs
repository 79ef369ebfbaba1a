/*
 * Provides static string, path, URL and XML helpers for a feed and query engine. They shape
 * operation names, escape text for XML, turn query strings and call arguments into attributes of
 * an AttributeItem, parse compact item references into ParseState, and resolve relative or
 * "~"-rooted paths. CreateResourceFromUrl is the central dispatcher: it picks a feed-call object
 * by scheme or extension, relying on ResolveRelativePath and CombinePath for paths and on
 * CreateContextResource or CreateResourceByName to choose between two loader types. The State* and
 * format constants drive ParseUriCore and FormatOperationName, and connectionFailed keeps state
 * between database connection calls.
 */
using System;

namespace SqlFunctions
{
    sealed class StringHelpers2
    {

        /// <summary>
        /// StateFragment, StateScheme, StateUser and StateStart are the modes of the ParseUriCore
        /// state machine: StateStart before any separator, StateScheme after ':', StateFragment
        /// after '#', and StateUser when the text begins with '@'.
        /// </summary>
        internal static int StateFragment = 2;

        internal static int StateScheme = 1;

        internal static int StateUser = 3;

        internal static int StateStart = 0;

        /// <summary>
        /// OpsFormat and ColonFormat select the output of FormatOperationName: OpsFormat gives a
        /// prefix joined by "Ops.", ColonFormat a lowered prefix joined by ':'. Any other value
        /// makes that method return null.
        /// </summary>
        internal static int OpsFormat = 0;

        internal static int ColonFormat = 1;

        public static bool Enabled = false;

        internal static ExtraInfoMap XmlNamespaces = new ExtraInfoMap();

        internal static ObjectList PendingList = new ObjectList();

        private static System.Text.RegularExpressions.Regex regexCache = null;

        private static System.Text.RegularExpressions.Regex secondaryRegexCache = null;

        /// <summary>
        /// Set when GetDatabaseConnection sees a NamedException. Nothing shown resets it, so from
        /// then on that method returns null without retrying.
        /// </summary>
        private static bool connectionFailed = false;

        public static bool IsNullOrEmpty(string text)
        {
            // Null and zero length both count as empty; whitespace-only text does not.
            return text == null || !(text.Length > 0);
        }

        public static bool AreEqual(string first, string second)
        {
            // Two nulls compare equal and a null never equals a non-null, so StringUtil.n is only
            // reached with a non-null first argument.
            if (first == null)
            {
                return second == null;
            }
            return StringUtil.n(first, second);
        }

        public static bool MatchesPattern(string first, string second)
        {
            return Utilities.EqualsIgnoreCase2(first, second);
        }

        public static string Resolve(string text)
        {
            return Utilities.ToLowerInvariant2(text);
        }

        public static string ToOpsName(string name)
        {
            return FormatOperationName(name, OpsFormat);
        }

        public static string ToColonName(string name)
        {
            return FormatOperationName(name, ColonFormat);
        }

        /// <summary>
        /// Splits a camel-case name at its first uppercase letter and upper-cases the leading
        /// letter of the prefix before joining in the chosen format. For example, "getItems" splits
        /// at index 3, giving the prefix "Get". Null, empty and rejected names return null.
        /// </summary>
        internal static string FormatOperationName(string name, int format)
        {
            if (name == null || name.Length == 0)
            {
                return null;
            }
            int dot = name.LastIndexOf('.');
            char[] chars = name.ToCharArray();
            // Only names without a dot whose first character is not A to Z get past this test, so
            // dotted or already capitalized names return null.
            if (!(dot == -1 && (chars[0] < 'A' || chars[0] > 'Z')))
            {
                return null;
            }
            int split = -1;
            for (int index = 0; index < chars.Length; index++)
            {
                char ch = chars[index];
                if (ch >= 'A' && ch <= 'Z')
                {
                    split = index;
                    break;
                }
            }
            // With no uppercase letter there is no split point. Index 0 cannot occur, because an
            // uppercase first character was already rejected above.
            if (split == -1 || split == 0)
            {
                return null;
            }
            // Subtracting 32 turns an ASCII lowercase letter into its uppercase form, e.g. 'g'
            // (103) becomes 'G' (71).
            chars[0] = (char)(chars[0] - 32);
            if (format == OpsFormat)
            {
                return new string(chars, 0, split) + "Ops." + StringUtil.u(name, split);
            }
            if (format == ColonFormat)
            {
                // The prefix capitalized above is lowered again here, so "getItems" gives "get"
                // followed by ':' and the lowered rest.
                return new string(chars, 0, split).ToLower() + ":" + StringUtil.u(name, split).ToLower();
            }
            return null;
        }

        /// <summary>
        /// Undoes the Ops form. When the second-to-last entry of parts contains "Ops", the text
        /// before "Ops" gets its first letter lowered and is joined directly to the last entry. For
        /// example, entries ending in "GetOps" and "Items" give "getItems".
        /// </summary>
        public static string NormalizeFormatterName(string name, int kind)
        {
            string result = name;
            string[] parts = StringUtil.t(name, ".");
            if (parts.Length > 1)
            {
                int opsIndex = parts[parts.Length - 2].IndexOf("Ops");
                if (opsIndex != -1)
                {
                    char[] chars = parts[parts.Length - 2].Substring(0, opsIndex).ToCharArray();
                    // A prefix of one character, or one not starting with A to Z, is left alone,
                    // so result keeps the original name.
                    if (!(chars.Length <= 1 || chars[0] < 'A' || chars[0] > 'Z'))
                    {
                        // Adding 32 maps 'G' (71) to 'g' (103).
                        chars[0] = (char)(chars[0] + 32);
                        result = new string(chars) + parts[parts.Length - 1];
                    }
                }
            }
            int start = 0;
            // Only kinds 2, 3 and 4 trim the fixed formatter prefix. The assignment inside the
            // condition stores where that prefix starts, and the result is then taken from just
            // past its length and lowered.
            if ((kind == 2 || kind == 3 || kind == 4) && (start = result.IndexOf("MelmeTro.Formatters.")) != -1)
            {
                result = StringUtil.u(result, start + "MelmeTro.Formatters.".Length).ToLower();
            }
            return result;
        }

        public static string GetTypeName(Definition definition)
        {
            // Uses the runtime type, so a subclass reports its own name; a null definition throws
            // NullReferenceException.
            return definition.GetType().Name;
        }

        /// <summary>
        /// Builds a tab-separated trace list in the item's Category. A null Category starts as
        /// empty, so the first trace still gets a leading tab: null plus "a" gives "\ta". A null
        /// trace or null item does nothing.
        /// </summary>
        public static void AppendTrace(string trace, FeedItem item)
        {
            if (trace != null && item != null)
            {
                if (item.Category == null)
                {
                    item.Category = "";
                }
                item.Category = item.Category + "\t" + trace;
            }
        }

        /// <summary>
        /// Case-insensitive substring test over the whole Category, so "ab" is also found inside a
        /// longer trace such as "abc".
        /// </summary>
        internal static bool ContainsTrace(string trace, FeedItem item)
        {
            if (trace == null || item == null || item.Category == null)
            {
                return false;
            }
            string category = item.Category.ToLower();
            return category.IndexOf(trace.ToLower()) != -1;
        }

        /// <summary>
        /// Puts the escape character before each occurrence of itself and of any character in
        /// specials. For example, with specials '%' and escape '\', the text a%b\ becomes a\%b\\. A
        /// null text or a null specials array with non-escape input throws.
        /// </summary>
        internal static string ReplaceAnyWith(string text, char[] specials, char escape)
        {
            string result = "";
            for (int index = 0; index < text.Length; index++)
            {
                char ch = text[index];
                // The escape character is doubled first; that branch skips the specials loop, so
                // it never gets a second prefix.
                if (ch == escape)
                {
                    result = result + escape;
                }
                else
                {
                    for (int special = 0; special < specials.Length; special++)
                    {
                        if (ch == specials[special])
                        {
                            result = result + escape;
                            break;
                        }
                    }
                }
                result = result + ch;
            }
            return result;
        }

        /// <summary>
        /// Escapes text for use in XML. Null gives null.
        /// </summary>
        internal static string EncodeXml(string text)
        {
            if (text == null)
            {
                return null;
            }
            TextBuilder builder = new TextBuilder(text.Length);
            for (int index = 0; index < text.Length; index++)
            {
                char ch = text[index];
                // A character above 127 becomes a decimal character reference, e.g. 'é' (233)
                // becomes "&#233;". The exception is a valid surrogate pair, which is kept as its
                // two raw characters.
                if (ch > 127)
                {
                    // The index check makes sure a next character exists before reading it. A
                    // surrogate in the last position therefore falls to the reference branch.
                    if (ch >= 256 && index < text.Length - 1)
                    {
                        char next = text[index + 1];
                        if (char.IsSurrogatePair(ch, next))
                        {
                            builder.TO(ch).TO(next);
                            // Skips the low surrogate that was already handled with its high
                            // surrogate.
                            index++;
                        }
                        else
                        {
                            builder.TO("&#" + (int)ch + ";");
                        }
                    }
                    else
                    {
                        builder.TO("&#" + (int)ch + ";");
                    }
                }
                else if (ch < ' ' && (ch == '\t' || ch == '\n' || ch == '\r'))
                {
                    builder.TO(ch);
                }
                else
                {
                    // The five XML special characters map to their predefined entities. '&' is
                    // included, so an existing entity is escaped again: "&amp;" becomes
                    // "&amp;amp;".
                    switch (ch)
                    {
                        case '<':
                            builder.TO("&lt;");
                            break;
                        case '>':
                            builder.TO("&gt;");
                            break;
                        case '\'':
                            builder.TO("&apos;");
                            break;
                        case '"':
                            builder.TO("&quot;");
                            break;
                        case '&':
                            builder.TO("&amp;");
                            break;
                        default:
                            builder.TO(ch);
                            break;
                    }
                }
            }
            return builder.ToString();
        }

        public static string LookupResource(string name)
        {
            return DbProvider.J().P(name);
        }

        /// <summary>
        /// Splits a url into a base part, an optional fragment and query attributes. parts[0] gets
        /// the base, parts[1] the fragment, and each query pair goes into item under its converted
        /// key plus a trailing '#'. parts may be null or shorter than two. For "x#frag?a=1&amp;b",
        /// '#' is at 1 and '?' at 6, so parts[1] covers the range from 2 to 6, "a" gets "1" and "b"
        /// gets "".
        /// </summary>
        public static void ParseQueryInto(string url, AttributeItem item, string[] parts)
        {
            if (parts != null && parts.Length > 0)
            {
                // parts[0] defaults to the whole url, which is what a url without '?' leaves
                // behind.
                parts[0] = url;
            }
            int queryStart = url.IndexOf('?');
            int hashStart = url.IndexOf('#');
            // A '#' only counts when it comes before '?' with at least one character between them.
            // Otherwise, including when '?' is missing (queryStart is -1), hashStart is reset so
            // later steps ignore it.
            if (hashStart != -1 && hashStart + 1 < queryStart)
            {
                string fragment = StringUtil.h(url, hashStart + 1, queryStart);
                if (parts != null && parts.Length > 1)
                {
                    parts[1] = fragment;
                }
            }
            else
            {
                hashStart = -1;
            }
            if (queryStart == -1)
            {
                return;
            }
            if (parts != null && parts.Length > 0)
            {
                // With a valid fragment and a second slot, parts[0] takes the same range as the
                // fragment, between '#' and '?'. Otherwise it takes the range before '?'.
                if (hashStart != -1 && parts.Length > 1)
                {
                    parts[0] = StringUtil.h(url, hashStart + 1, queryStart);
                }
                else
                {
                    parts[0] = StringUtil.h(url, 0, queryStart);
                }
            }
            string query = StringUtil.u(url, queryStart + 1);
            string[] pairs = query.Split(new char[] { '&' });
            for (int index = 0; index < pairs.Length; index++)
            {
                // The limit of 2 keeps any later '=' in the value: "a=b=c" gives key "a" and value
                // "b=c" before conversion.
                string[] pair = pairs[index].Split(new char[] { '=' }, 2);
                string key = ByteConverter.n(3, pair[0]);
                string value = "";
                // Pairs whose converted key is empty are skipped. A pair without '=' keeps the
                // value "".
                if (!key.Equals(""))
                {
                    if (pair.Length > 1)
                    {
                        value = ByteConverter.a(3, pair[1]);
                    }
                    item.TrySetAttr(key + "#", value);
                }
            }
        }

        internal static string GetTimestamp()
        {
            // Local time with its UTC offset from "zzz", such as "+02:00". 'T' is quoted so it
            // stays a literal separator.
            return System.DateTime.Now.ToString("yyyy-MM-dd'T'HH:mm:sszzz");
        }

        /// <summary>
        /// Serializes the item's attribute names, sorted so the output order does not depend on
        /// insertion order, as name=value entries. Each value is the one FindFirstValue returns.
        /// Both sides go through ByteConverter.u with mode 3, and '&amp;' comes before every entry
        /// except the first.
        /// </summary>
        internal static string BuildQueryString(AttributeItem item)
        {
            TextBuilder builder = new TextBuilder();
            ObjectList names = item.ResolveAttrValues(null, false);
            names.Sort();
            for (int index = 0; index < names.GetCount(); index++)
            {
                string name = (string)names.GetAt(index);
                string value = item.FindFirstValue(name, false);
                if (index != 0)
                {
                    builder.TO('&');
                }
                builder.TO(ByteConverter.u(3, name));
                builder.TO('=');
                builder.TO(ByteConverter.u(3, value));
            }
            return builder.ToString();
        }

        public static FeedCallBase OpenResource(string basePath, string url)
        {
            return CreateResourceFromUrl(null, basePath, url);
        }

        public static FeedCallBase CreateContextResource(RequestContext context, string url)
        {
            // With no context, or with a response that is not public, a SourceLoader is built;
            // otherwise a NestedSourceLoader. CreateResourceByName below applies the same rule and
            // also passes basePath.
            if (context == null || !context.GetResponse().IsPublic)
            {
                return new SourceLoader(context, url);
            }
            return new NestedSourceLoader(context, url);
        }

        public static FeedCallBase CreateResourceByName(RequestContext context, string url, string basePath)
        {
            if (context == null || !context.GetResponse().IsPublic)
            {
                return new SourceLoader(context, url, basePath);
            }
            return new NestedSourceLoader(context, url, basePath);
        }

        /// <summary>
        /// Chooses the feed-call object for a url by testing a lowered copy against schemes and
        /// extensions in a fixed order, and the first match wins. Most branches pass on the url in
        /// its original case; the file branch builds its path from the lowered copy.
        /// </summary>
        public static FeedCallBase CreateResourceFromUrl(RequestContext context, string basePath, string url)
        {
            FeedCallBase result = null;
            if (!(url != null && url.Length > 0))
            {
                throw new NamedException("mirorel:url_check", "The URL was null or empty.");
            }
            int queryStart = url.IndexOf('?');
            int hashStart = url.IndexOf('#');
            // cut is -1 exactly when there is no '?', because the '#' branch also needs hashStart
            // < queryStart. So the lowered copy is reworked only when a '?' exists, always with
            // queryStart as the bound, and a '#' without '?' stays in the tested text.
            int cut = hashStart != -1 && hashStart < queryStart ? hashStart : queryStart;
            string lower = url.ToLower();
            if (cut != -1)
            {
                lower = StringUtil.h(lower, 0, queryStart);
            }
            if (context != null && context.GetResponse().IsHidden)
            {
                bool exists = false;
                if (context.GetResponse().Summary != null && context.GetResponse().Summary.Length > 0)
                {
                    string filePath = CombinePath(context.GetResponse().Summary, lower);
                    FileHandle file = new FileHandle(filePath);
                    if (file.IsPresent())
                    {
                        exists = true;
                    }
                }
                if (!exists && DbProvider.J().P(lower.ToUpper()) != null)
                {
                    url = "resource://" + url.ToUpper();
                    lower = url.ToLower();
                }
            }
            // Remote http and https urls are rejected before any loader is built. This runs after
            // the rewrite above, so a rewritten url is never caught here.
            if (lower.StartsWith("http://") || lower.StartsWith("https://"))
            {
                throw new NamedException("mirorel:engine", "This version of the MelmeTro Engine does not support remote (http) calls.");
            }
            if (lower.StartsWith("rsbcache://local/"))
            {
                result = new SavedFeedCall(url);
            }
            else if (lower.StartsWith("file://"))
            {
                // The path is built from lower, not url, so it reaches ResolveRelativePath already
                // lowered.
                string filePath = ResolveRelativePath(context, basePath, StringUtil.u(lower, "file://".Length));
                result = new FileFeedSource("file://" + filePath);
            }
            else if (lower.StartsWith("resource://"))
            {
                if (lower.EndsWith(".mirorel") || lower.EndsWith(".rsd"))
                {
                    result = CreateContextResource(context, url);
                }
                else
                {
                    throw new NamedException("mirorel:call", "Only .mirorel resources can be executed using a resource:// call.");
                }
            }
            else if (lower.StartsWith("compiled://") || lower.StartsWith("template://") || lower.EndsWith(".xlsx"))
            {
                result = CreateResourceByName(context, url, basePath);
            }
            else if (lower.StartsWith("database://"))
            {
                result = CreateContextResource(context, url);
            }
            else if (lower.EndsWith(".mirorel") || lower.EndsWith(".rst") || lower.EndsWith(".rsd") || lower.EndsWith(".rsc") || lower.EndsWith(".rse"))
            {
                // Bare script-file urls are resolved against basePath, or the '~' root, before
                // choosing a loader. The resolved path keeps its original case.
                string resolved = ResolveRelativePath(context, basePath, url);
                if (result == null)
                {
                    result = CreateContextResource(context, resolved);
                }
            }
            else
            {
                // Anything that matched nothing above becomes an OperationTag holding the url as
                // given.
                result = new OperationTag(url);
            }
            return result;
        }

        public static string GetParentDirectory(string path)
        {
            // Path.GetDirectoryName gives null for a null or root path and "" for a bare file
            // name; both are returned as they are. Anything else is made absolute against the
            // process's current directory.
            string directory = System.IO.Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(directory))
            {
                directory = System.IO.Path.GetFullPath(directory);
            }
            return directory;
        }

        public static string GetCurrentBaseUrl()
        {
            string url = "";
            if (NullContextFactory.CreateEmptyContext() != null)
            {
                try
                {
                    HostEntry host = NullContextFactory.CreateEmptyContext().E();
                    UriWrapper uri = new UriWrapper(host.B());
                    string port = uri.IsDefaultPort() ? "" : ":" + uri.GetPort();
                    url = uri.GetScheme() + "://" + uri.GetHost() + port + uri.GetAbsolutePath();
                }
                catch (System.Exception)
                {
                }
            }
            return url;
        }

        /// <summary>
        /// Returns what GetParentPath on a router built without a context gives for path, or null
        /// when that call throws.
        /// </summary>
        public static string ReadUrlContent(string path)
        {
            FileService2 service = new FileServiceRouter(null);
            try
            {
                return service.GetParentPath(path);
            }
            catch (System.Exception)
            {
                return null;
            }
        }

        public static string ReadFile(ElementFactory factory, string path, bool raw)
        {
            // raw true passes an empty encoding, which sends ReadTextFile to the ByteConverter.W
            // branch instead of the "utf-8" one.
            return ReadTextFile(factory, path, raw ? "" : "utf-8");
        }

        /// <summary>
        /// Reads the whole stream into a ByteBuffer and then turns the bytes into text. A non-null
        /// factory must also be a ScriptOperation, because its context is taken through a cast that
        /// throws InvalidCastException otherwise.
        /// </summary>
        public static string ReadTextFile(ElementFactory factory, string path, string encoding)
        {
            ByteBuffer buffer = new ByteBuffer();
            System.IO.Stream stream = null;
            try
            {
                try
                {
                    RequestContext context = null;
                    if (factory != null)
                    {
                        context = ((ScriptOperation)(object)factory).GetContext();
                    }
                    FileService service = new FileServiceRouter(context);
                    stream = service.OpenRead(path, "r", false);
                    byte[] chunk = new byte[10240];
                    int read;
                    // Read returning 0 marks the end of the stream. Only the first read bytes of
                    // each 10240-byte chunk are written, so a short last chunk adds no stale
                    // bytes.
                    while ((read = stream.Read(chunk, 0, 10240)) > 0)
                    {
                        buffer.Write(chunk, 0, read);
                    }
                }
                catch (System.IO.IOException ex)
                {
                    throw new NamedException("CRSBUtils", "Could not read the file " + path + ". " + ErrorFormatter.k(ex));
                }
            }
            finally
            {
                // Failures while closing are swallowed, so they cannot replace the read result or
                // the wrapped read error.
                try
                {
                    if (stream != null)
                    {
                        stream.Close();
                    }
                }
                catch (System.Exception)
                {
                }
            }
            // A null or empty encoding selects ByteConverter.W; any other value is passed to
            // ByteConverter.S as the encoding name.
            if (IsNullOrEmpty(encoding))
            {
                return ByteConverter.W(buffer.ToArray());
            }
            return ByteConverter.S(buffer.ToArray(), encoding);
        }

        public static string ReadFileContent(ElementFactory factory, string path)
        {
            return ReadFile(factory, path, false);
        }

        public static string GetFileName(string path)
        {
            // With a host, a path starting with '~' is first passed through host.v. Without one
            // the '~' stays, and Path.GetFileName reads it literally: "~/a/b.txt" gives "b.txt". A
            // null path throws only when a host exists.
            CacheManager host = NullContextFactory.CreateEmptyContext();
            if (host != null && path.StartsWith("~"))
            {
                path = host.v(path);
            }
            return System.IO.Path.GetFileName(path);
        }

        public static string ToFullPath(string path)
        {
            return System.IO.Path.GetFullPath(path);
        }

        /// <summary>
        /// Any parse failure gives 0, whether the text is null, not numeric or outside the Int32
        /// range. So "0" and "abc" look the same; IsInteger tells them apart.
        /// </summary>
        internal static int ParseIntOrZero(string text)
        {
            int value = 0;
            try
            {
                value = int.Parse(text);
            }
            catch (System.Exception)
            {
            }
            return value;
        }

        public static string ChangeExtension(string path, string extension)
        {
            string result = null;
            string name = GetFileName(path);
            // Any file name without the tested script ending gives null, so callers must handle a
            // null result.
            if (name != null && name.EndsWith(".mirorel"))
            {
                result = StringUtil.h(name, 0, name.Length - 4) + "." + extension;
            }
            return result;
        }

        public static string StripQuery(string url)
        {
            // A url without '?' comes back unchanged; a null url throws NullReferenceException.
            int queryStart = url.IndexOf('?');
            if (queryStart != -1)
            {
                url = StringUtil.h(url, 0, queryStart);
            }
            return url;
        }

        internal static string EncodeValue(string text)
        {
            return ByteConverter.u(8, text);
        }

        internal static string BytesToString(byte[] data)
        {
            return ByteConverter.W(ByteConverter.g(8, data));
        }

        internal static string EncodeKey(string text)
        {
            return ByteConverter.n(1, text);
        }

        internal static byte[] StringToBytes(string text)
        {
            return ByteConverter.h(text);
        }

        /// <summary>
        /// Accepts only ASCII letters and digits and lowers uppercase by adding 32. Any other
        /// character, including '_' or a space, makes the whole result null: "Ab1" gives "ab1" but
        /// "a-b" gives null. "" gives "".
        /// </summary>
        public static string ToLowerAlphaNumeric(string text)
        {
            if (text == null)
            {
                return null;
            }
            string result = "";
            for (int index = 0; index < text.Length; index++)
            {
                char ch = text[index];
                if (ch >= 'A' && ch <= 'Z')
                {
                    result = result + (char)(ch + 32);
                }
                else if ((ch >= 'a' && ch <= 'z') || (ch >= '0' && ch <= '9'))
                {
                    result = result + ch;
                }
                else
                {
                    return null;
                }
            }
            return result;
        }

        /// <summary>
        /// Uses the same int.Parse rules as ParseIntOrZero: the current culture's sign and
        /// surrounding whitespace are allowed, while null, non-numeric text and values outside the
        /// Int32 range give false.
        /// </summary>
        internal static bool IsInteger(string text)
        {
            bool valid = false;
            try
            {
                int.Parse(text);
                valid = true;
            }
            catch (System.Exception)
            {
            }
            return valid;
        }

        internal static bool HasValue(string text)
        {
            // The exact opposite of IsNullOrEmpty.
            return !(text == null || text.Equals(""));
        }

        internal static ParseState ParseUri(string text)
        {
            // Default parsing lowers uppercase letters outside the '@' form; ParseUriWithCase with
            // keepCase true keeps them.
            return ParseUriWithCase(text, false);
        }

        internal static ParseState ParseUriWithCase(string text, bool keepCase)
        {
            return ParseUriCore(text, keepCase);
        }

        /// <summary>
        /// Parses an item reference of the form [key:]name[#index] into a ParseState, or returns
        /// null when the text breaks the grammar. Tracing "ns:Item#2": "ns" becomes Key at ':',
        /// "Item" is lowered and becomes ParentName at '#', and "2" becomes ElementName and Index
        /// 2. ElementValue is then "ns:item#2". A '*' sets IsComplete, and a leading '@' switches
        /// to a looser mode whose buffer is parsed again at the end.
        /// </summary>
        internal static ParseState ParseUriCore(string text, bool keepCase)
        {
            if (text == null || text.Equals(""))
            {
                return null;
            }
            // Each input character adds at most one character to the buffer, so a buffer the
            // length of the text cannot overflow.
            char[] buffer = new char[text.Length];
            int length = 0;
            ParseState state = new ParseState();
            int mode = StateStart;
            for (int index = 0; index < text.Length; index++)
            {
                char ch = text[index];
                if ((ch >= 'a' && ch <= 'z') || ch == '_' || ch == '-' || ch == '@')
                {
                    // Only an '@' at index 0 switches to StateUser. Elsewhere '@' is kept as an
                    // ordinary name character.
                    if (index == 0 && ch == '@')
                    {
                        mode = StateUser;
                        state.HasChildren = true;
                    }
                    else
                    {
                        // After '#' only digits may follow, so a letter, '_', '-' or '@' there
                        // rejects the whole text.
                        if (mode == StateFragment)
                        {
                            return null;
                        }
                        buffer[length++] = ch;
                    }
                }
                else if (ch >= 'A' && ch <= 'Z')
                {
                    if (mode == StateFragment)
                    {
                        return null;
                    }
                    // In StateUser the case is always kept, so keepCase only matters for names
                    // outside the '@' form.
                    if (mode != StateUser)
                    {
                        buffer[length++] = keepCase ? ch : (char)(ch + 32);
                    }
                    else
                    {
                        buffer[length++] = ch;
                    }
                }
                else if (ch >= '0' && ch <= '9')
                {
                    buffer[length++] = ch;
                }
                else if (ch == ':')
                {
                    // Only one ':' is allowed, and only before any '#'. A ':' first in the text
                    // gives a null Key, and an '@' reference leaves StateUser here.
                    if (mode == StateStart || mode == StateUser)
                    {
                        state.Key = length > 0 ? new string(buffer, 0, length) : null;
                        length = 0;
                        mode = StateScheme;
                    }
                    else
                    {
                        return null;
                    }
                }
                else if (ch == '#')
                {
                    // Inside the '@' form '#' is kept in the buffer, so the recursive parse below
                    // sees it. Elsewhere it needs a non-empty name before it, no earlier '#' and
                    // no earlier '*'.
                    if (mode == StateUser)
                    {
                        buffer[length++] = ch;
                    }
                    else
                    {
                        if (length == 0)
                        {
                            return null;
                        }
                        if (mode == StateFragment)
                        {
                            return null;
                        }
                        // Once '*' has appeared outside StateUser, an index is not allowed, so
                        // "a*#1" is rejected.
                        if (state.IsComplete)
                        {
                            return null;
                        }
                        state.ParentName = new string(buffer, 0, length);
                        state.IsNested = true;
                        length = 0;
                        mode = StateFragment;
                    }
                }
                else if (ch == '*')
                {
                    // '*' is kept as part of the name. Only outside StateUser does it mark the
                    // reference as complete.
                    if (mode == StateFragment)
                    {
                        return null;
                    }
                    if (mode != StateUser)
                    {
                        state.IsComplete = true;
                    }
                    buffer[length++] = ch;
                }
                else
                {
                    // Characters outside the accepted set, such as '.' or a space, are kept
                    // verbatim in the '@' form and reject the text everywhere else.
                    if (mode == StateUser)
                    {
                        buffer[length++] = ch;
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            if (length > 0)
            {
                if (mode == StateUser)
                {
                    // The buffered '@' text is parsed again with lowering. Only its ParentName is
                    // kept, so "@Foo#3" gives ParentName "@foo" with no index.
                    ParseState inner = ParseUri(new string(buffer, 0, length));
                    if (inner == null)
                    {
                        return null;
                    }
                    state.ParentName = "@" + inner.ParentName;
                }
                else if (mode == StateFragment)
                {
                    state.ElementName = new string(buffer, 0, length);
                    try
                    {
                        // The fragment must be a positive Int32. Index 0, text like "00" and
                        // values too large for int.Parse all give null.
                        state.Index = int.Parse(state.ElementName);
                        if (state.Index == 0)
                        {
                            return null;
                        }
                    }
                    catch (System.Exception)
                    {
                        return null;
                    }
                }
                else
                {
                    state.ParentName = new string(buffer, 0, length);
                }
            }
            // A reference without a name, such as "ns:" or "@" alone, is rejected. "a#" passes
            // with no ElementName.
            if (state.ParentName == null)
            {
                return null;
            }
            // ElementValue rebuilds the normalized form; Key and ElementName add their ':' or '#'
            // only when they are present.
            state.ElementValue = state.Key == null ? "" : state.Key + ":";
            state.ElementValue += state.ParentName;
            state.ElementValue += state.ElementName == null ? "" : "#" + state.ElementName;
            return state;
        }

        /// <summary>
        /// Like ToLowerAlphaNumeric, but it also keeps '_' and throws instead of returning null.
        /// "My_Item2" gives "my_item2", while "my-item" and "" throw NamedException.
        /// </summary>
        internal static string NormalizeItemName(string name)
        {
            TextBuilder builder = new TextBuilder();
            if (name == null || name.Equals(""))
            {
                throw new NamedException("mirorel:name_check", "The item name was null or empty.");
            }
            for (int index = 0; index < name.Length; index++)
            {
                char ch = name[index];
                if (ch >= 'A' && ch <= 'Z')
                {
                    builder.TO((char)(ch + 32));
                }
                else if ((ch >= 'a' && ch <= 'z') || (ch >= '0' && ch <= '9'))
                {
                    builder.TO(ch);
                }
                else if (ch == '_')
                {
                    builder.TO(ch);
                }
                else
                {
                    throw new NamedException("mirorel:name_check", "The item name '" + name + "' is not a valid MelmeTro item name.");
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Makes a path absolute, and returns "" for null or empty input. A '~' path goes through
        /// host.v when a host exists, or else through ResolveRelativePath against
        /// context.scopeNames.n(). Other non-http paths are resolved against that same base when a
        /// context exists. Anything still not rooted and not http is then made absolute against the
        /// process's current directory, so '~' with neither a host nor a context ends up under that
        /// directory.
        /// </summary>
        public static string ResolvePath(RequestContext context, string relative)
        {
            string path = relative;
            if (!(path != null && path.Length > 0))
            {
                return "";
            }
            if (path[0] == '~')
            {
                CacheManager host = NullContextFactory.CreateEmptyContext();
                if (host != null)
                {
                    path = host.v(path);
                }
                else if (context != null)
                {
                    path = ResolveRelativePath(context, (string)context.scopeNames.n(), path);
                }
            }
            else if (!(context == null || relative.StartsWith("http://") || relative.StartsWith("https://")))
            {
                path = ResolveRelativePath(context, (string)context.scopeNames.n(), path);
            }
            // The http test looks at relative, not at the possibly rewritten path, so http urls
            // are never passed to GetFullPath.
            if (!(relative.StartsWith("http://") || relative.StartsWith("https://") || System.IO.Path.IsPathRooted(path)))
            {
                path = System.IO.Path.GetFullPath(path);
            }
            return path;
        }

        /// <summary>
        /// Removes the application root from the start of a path. The root comes from host.v("~"),
        /// or from ServiceManager.GetConfigurationValue when no host exists.
        /// </summary>
        public static string ToRelativePath(string path)
        {
            CacheManager host = NullContextFactory.CreateEmptyContext();
            if (!IsNullOrEmpty(path))
            {
                // Both path and root are normalized to '/', so mixed separators still match. The
                // StartsWith test is case-sensitive.
                path = NormalizeSlashes(path);
                string root = "";
                if (host != null)
                {
                    root = host.v("~");
                }
                else
                {
                    root = ServiceManager.GetConfigurationValue();
                }
                if (!IsNullOrEmpty(root))
                {
                    root = NormalizeSlashes(root);
                    if (path.StartsWith(root))
                    {
                        path = StringUtil.u(path, root.Length);
                    }
                    // This '/' step runs whenever a root exists, whether or not the root matched.
                    // A path that is exactly "/" becomes "".
                    if (path.StartsWith("/"))
                    {
                        path = path.Length > 1 ? StringUtil.u(path, 1) : "";
                    }
                }
            }
            return path;
        }

        public static string CombinePath(string basePath, string relative)
        {
            // Context-free form of ResolveRelativePath. A '~' path with no host is not expanded
            // and is combined with basePath like any other relative path.
            return ResolveRelativePath(null, basePath, relative);
        }

        /// <summary>
        /// Combines basePath with relative, with special handling for '~'. A null relative gives
        /// null, an empty one gives basePath unchanged, and a rooted relative or an empty basePath
        /// returns the path as it is.
        /// </summary>
        public static string ResolveRelativePath(RequestContext context, string basePath, string relative)
        {
            if (relative == null)
            {
                return null;
            }
            if (relative.Length == 0)
            {
                return basePath;
            }
            string path = relative;
            if (path[0] == '~')
            {
                CacheManager host = NullContextFactory.CreateEmptyContext();
                if (host != null)
                {
                    // host.v receives only the value left in path before '?', and the saved query
                    // text is appended to its result afterwards.
                    string query = "";
                    int queryStart = path.IndexOf('?');
                    if (queryStart != -1)
                    {
                        query = StringUtil.u(path, queryStart);
                        path = StringUtil.h(path, 0, queryStart);
                    }
                    path = host.v(path);
                    path += query;
                    return path;
                }
                if (context != null)
                {
                    // Without a host, '~' alone maps to context.response.Expires. Longer '~' paths
                    // have every "~/" removed and are resolved again against that value.
                    if (!(relative.Length > 1))
                    {
                        return context.response.Expires;
                    }
                    return ResolveRelativePath(context, context.response.Expires, relative.Replace("~/", ""));
                }
            }
            if (!(System.IO.Path.IsPathRooted(relative) || IsNullOrEmpty(basePath)))
            {
                // Path.Combine is only reached for a non-rooted relative with a non-empty base.
                // For example, base "C:\data" with "a.rsd" gives "C:\data\a.rsd".
                path = System.IO.Path.Combine(basePath, relative);
            }
            return path;
        }

        public static string NormalizeSlashes(string path)
        {
            // Converts every backslash to '/'; a null path throws.
            return path.Replace("\\", "/");
        }

        /// <summary>
        /// Builds the xmlns declarations needed for the item's attribute names and returns them as
        /// one string, each entry starting with a space. Prefixed names are checked against
        /// namespaces.l, new declarations are recorded through namespaces.a, and the "rss" prefix
        /// is never declared. A name without a prefix leads to an "x" declaration when namespaces.l
        /// gives null for "x".
        /// </summary>
        public static string AddXmlNamespaces(AttributeItem item, ExtraInfoMap namespaces, bool useDataServices)
        {
            string result = "";
            NamespaceDeclaration declaration = new NamespaceDeclaration();
            ObjectList names = item.ResolveAttrValues(null, false);
            for (int index = 0; index < names.GetCount(); index++)
            {
                string name = (string)names.GetAt(index);
                int colon = name.IndexOf(':');
                if (colon != -1)
                {
                    string prefix = StringUtil.h(name, 0, colon);
                    if (!(prefix.Equals("rss") || namespaces.l(prefix) != null))
                    {
                        string uri = "";
                        // With useDataServices every new prefix gets the data-services namespace
                        // URI. Otherwise the URI comes from the item's own mapping for that
                        // prefix.
                        if (useDataServices)
                        {
                            uri = "http://schemas.microsoft.com/ado/2007/08/dataservices";
                        }
                        else
                        {
                            uri = item.GetMappedAttr(prefix);
                        }
                        // declaration is created once before the loop and reused, so each Create
                        // call replaces the text its Declaration property returns.
                        if (uri != null)
                        {
                            declaration.Create(prefix, uri);
                            namespaces.a(prefix, declaration.Declaration);
                            result = result + " " + declaration.Declaration;
                        }
                        else
                        {
                            namespaces.a(prefix, "xmlns:" + prefix + "=\"http://ns.vendor.example/ns?BeldeVio/v2/anonymous/\"");
                            result = result + " xmlns:" + prefix + "=\"http://ns.vendor.example/ns?BeldeVio/v2/anonymous/\"";
                        }
                    }
                }
                else if (namespaces.l("x") == null)
                {
                    namespaces.a("x", "xmlns:x=\"http://ns.vendor.example/ns?BeldeVio/v2/anonymous/\"");
                    result += " xmlns:x=\"http://ns.vendor.example/ns?BeldeVio/v2/anonymous/\"";
                }
            }
            return result;
        }

        /// <summary>
        /// Splits text into trimmed tokens, by default on space, comma and tab. Runs of delimiters
        /// produce no empty tokens: "a, b,,c " gives "a", "b" and "c". With custom delimiters that
        /// exclude space, a whitespace-only piece is not empty before Trim, so it is added as "".
        /// Null text throws.
        /// </summary>
        public static ObjectList SplitTokens(string text, string delimiters)
        {
            if (delimiters == null)
            {
                delimiters = " ,\t";
            }
            ObjectList tokens = new ObjectList();
            string current = "";
            for (int index = 0; index < text.Length; index++)
            {
                char ch = text[index];
                bool isDelimiter = false;
                for (int delimiter = 0; delimiter < delimiters.Length; delimiter++)
                {
                    if (ch == delimiters[delimiter])
                    {
                        if (!current.Equals(""))
                        {
                            tokens.Add((object)current.Trim());
                            current = "";
                        }
                        isDelimiter = true;
                        break;
                    }
                }
                if (!isDelimiter)
                {
                    current = current + ch;
                }
            }
            if (!current.Equals(""))
            {
                tokens.Add((object)current.Trim());
            }
            return tokens;
        }

        /// <summary>
        /// Sets Content-Type on the item stored under "" from the response Link format. This only
        /// happens when that item exists and response.Contributor is null. Unknown or null formats
        /// leave the header untouched.
        /// </summary>
        internal static void SetContentType(RequestContext context)
        {
            if (context.GetItem("") == null)
            {
                return;
            }
            if (context.response.Contributor != null)
            {
                return;
            }
            string format = context.response.Link;
            if (format == null)
            {
                return;
            }
            if (format.Equals("rss"))
            {
                context.GetItem("").SetAttr("Content-Type", "application/xml");
            }
            else if (format.Equals("json") || format.Equals("odata_json") || format.Equals("dsdefault_json") || format.Equals("odata_action_json"))
            {
                context.GetItem("").SetAttr("Content-Type", "application/json;charset=utf-8");
            }
            else if (format.Equals("jsonp"))
            {
                context.GetItem("").SetAttr("Content-Type", "application/javascript");
            }
            else if (format.Equals("atom") || format.Equals("odata") || format.Equals("odata_action"))
            {
                context.GetItem("").SetAttr("Content-Type", "application/atom+xml");
            }
            else if (format.Equals("html") || format.Equals("phone") || format.Equals("phoneinfo"))
            {
                context.GetItem("").SetAttr("Content-Type", "text/html");
            }
            else if (format.Equals("csv"))
            {
                // csv is sent with a spreadsheet MIME type, and iqy below with a type that asks
                // the client to download the data.
                context.GetItem("").SetAttr("Content-Type", "application/vnd.ms-excel");
            }
            else if (format.Equals("tsv"))
            {
                context.GetItem("").SetAttr("Content-Type", "text/tsv");
            }
            else if (format.Equals("infoxml") || format.Equals("dsmetadata") || format.Equals("dsdefault"))
            {
                context.GetItem("").SetAttr("Content-Type", "application/xml");
            }
            else if (format.Equals("iqy"))
            {
                context.GetItem("").SetAttr("Content-Type", "application/force-download");
            }
            else if (format.Equals("wsdl"))
            {
                context.GetItem("").SetAttr("Content-Type", "text/xml");
            }
            else if (format.Equals("soap"))
            {
                context.GetItem("").SetAttr("Content-Type", "text/xml");
            }
        }

        public static string EncodeComponent(string text)
        {
            // Null and "" are returned without calling ByteConverter. The same mode-3 conversion
            // is used for query values in ParseQueryInto.
            if (!(text != null && text.Length > 0))
            {
                return text;
            }
            return ByteConverter.a(3, text);
        }

        public static string DecodeComponent(string text)
        {
            if (!(text != null && text.Length > 0))
            {
                return text;
            }
            return ByteConverter.m(3, text);
        }

        public static string StripNamespacePrefix(string name)
        {
            string result = name;
            // Only the first ':' decides the split. A name without ':' is returned unchanged, and
            // a null name throws.
            int colon = name.IndexOf(':');
            if (colon > -1)
            {
                result = StringUtil.u(name, colon + 1);
            }
            return result;
        }

        /// <summary>
        /// Parses the argument list of a call such as f(Name='a b', 2) into item attributes and
        /// returns whether a list was found. It needs a '(', a later last ')' and at least one
        /// character between them; otherwise it returns false and leaves item untouched.
        /// </summary>
        public static bool ParseCallArguments(string call, AttributeItem item)
        {
            if (call == null)
            {
                return false;
            }
            bool found = false;
            int open = call.IndexOf('(');
            int close = call.LastIndexOf(')');
            if (!(open == -1 || close == -1 || !(close > open + 1)))
            {
                found = true;
                call = StringUtil.h(call, open + 1, close);
                TextBuilder builder = new TextBuilder();
                bool quoted = false;
                char quote = '\'';
                // Quotes are removed, and spaces and tabs outside quotes are dropped. The example
                // above becomes "Name=a b,2". Quotes only protect spaces: a comma inside quotes is
                // still there when SplitChar runs.
                for (int index = 0; index < call.Length; index++)
                {
                    char ch = call[index];
                    if (quoted)
                    {
                        if (ch == quote)
                        {
                            quoted = false;
                        }
                        else
                        {
                            builder.TO(ch);
                        }
                    }
                    else if (ch == '\'' || ch == '"')
                    {
                        quote = ch;
                        quoted = true;
                    }
                    else if (!(ch == ' ' || ch == '\t'))
                    {
                        builder.TO(ch);
                    }
                }
                string arguments = builder.ToString();
                string[] parts = null;
                if (arguments.IndexOf(',') > -1)
                {
                    parts = Utilities.SplitChar(arguments, true, ',');
                }
                else
                {
                    parts = new string[] { arguments };
                }
                // "name=value" parts are stored under the lowered name, and parts without '='
                // under "_defaultVALUE". So "Name=a b" sets "name", and "2" sets "_defaultVALUE".
                for (int index = 0; index < parts.Length; index++)
                {
                    int equals = parts[index].IndexOf('=');
                    if (equals != -1)
                    {
                        item.ReplaceAttr(parts[index].Substring(0, equals).ToLower(), parts[index].Substring(equals + 1));
                    }
                    else
                    {
                        item.ReplaceAttr("_defaultVALUE", parts[index]);
                    }
                }
            }
            return found;
        }

        /// <summary>
        /// Parses POST data into item, then renames OData properties to their local names. isFeed
        /// selects FeedParser for a whole feed, and RssFeedParser otherwise. Null or empty data
        /// does nothing.
        /// </summary>
        public static void ApplyPostData(RequestContext context, AttributeItem item, string data, bool isFeed)
        {
            if (data == null || data.Equals(""))
            {
                return;
            }
            try
            {
                if (isFeed)
                {
                    new FeedParser().ParseFeed(item, data, context.m(), item.IsFlagSet());
                }
                else
                {
                    new RssFeedParser().ParseItem(item, data);
                }
            }
            catch (NamedException ex)
            {
                context.outputSettings.I("InvalidPOSTData", ex);
            }
            try
            {
                ObjectList names = item.GetAttrValues("*");
                for (int index = 0; index < names.GetCount(); index++)
                {
                    string name = (string)names.GetAt(index);
                    string localName = name;
                    string prefix = "";
                    int colon = name.IndexOf(":");
                    // colon > 0 means a name that starts with ':' keeps an empty prefix and its
                    // full text as the local name.
                    if (colon > 0)
                    {
                        localName = StringUtil.u(name, colon + 1);
                        prefix = StringUtil.h(name, 0, colon);
                    }
                    string namespaceUri = (string)item.GetAttributeMap().l(prefix);
                    // A name is moved when its prefix maps to one of the two OData data namespace
                    // URIs, or when the prefix is literally "d" or "data". For example, "d:Name"
                    // becomes "Name".
                    if ((namespaceUri != null && (namespaceUri.Equals("http://schemas.microsoft.com/ado/2007/08/dataservices") || namespaceUri.Equals("http://docs.oasis-open.org/odata/ns/data"))) || prefix.Equals("d") || prefix.Equals("data"))
                    {
                        // Values are read before ClearAttr so they survive the rename, and all of
                        // them move, not only the first.
                        ObjectList values = item.FindValues(name, false);
                        item.ClearAttr(name);
                        item.ReplaceAttrValues(localName, values);
                    }
                }
            }
            catch (NamedException ex)
            {
                context.outputSettings.I("FailedToMapOdataProperties", ex);
            }
        }

        public static bool EqualsIgnoreCase(string text, string pattern)
        {
            // Despite the name, both sides are lowered and then matched by WildcardMatcher2, so
            // the result follows its pattern rules rather than plain equality. A null text or
            // pattern throws.
            return WildcardMatcher2.IsMatch(text.ToLower(), pattern.ToLower());
        }

        public static bool IsDisabled()
        {
            return false;
        }

        public static ListEnumerator GetSchema(ExtraInfoMap map)
        {
            return map.q();
        }

        public static System.Data.Common.DbConnection GetDatabaseConnection()
        {
            // Once a failure is recorded, later calls return null without trying again.
            // TestConnection turns that null into a driver error.
            if (connectionFailed)
            {
                return null;
            }
            try
            {
                return CreateConnection("AppDb");
            }
            catch (NamedException)
            {
                connectionFailed = true;
                throw;
            }
        }

        public static System.Data.Common.DbConnection CreateConnection(string name)
        {
            try
            {
                System.Data.Common.DbConnection connection = null;
                return connection;
            }
            catch (System.Exception ex)
            {
                throw new NamedException("DatabaseConnection", ErrorFormatter.k(ex));
            }
        }

        /// <summary>
        /// A null connection, including every call after a recorded failure, is reported as a
        /// driver load error. The connection is closed in finally, and a failure to close is
        /// rethrown as a NamedException.
        /// </summary>
        public static string TestConnection(string name)
        {
            System.Data.Common.DbConnection connection = GetDatabaseConnection();
            if (connection == null)
            {
                throw new NamedException("databaseconn", "Unable to load the specified driver.");
            }
            try
            {
                return null;
            }
            catch (System.Exception ex)
            {
                throw new NamedException("databaseconn", ErrorFormatter.k(ex));
            }
            finally
            {
                try
                {
                    connection.Close();
                }
                catch (System.Exception ex)
                {
                    throw new NamedException("databaseconn", ErrorFormatter.k(ex));
                }
            }
        }

        public static void RemoveServerParameters(AttributeItem item)
        {
            // Clears the attributes that match the "server:*" pattern; a null item is ignored.
            if (item != null)
            {
                item.ClearAttr("server:*");
            }
        }
    }
}
