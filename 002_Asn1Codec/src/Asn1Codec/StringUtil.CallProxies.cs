using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace Asn1Codec
{
    internal static partial class StringUtil
    {
        /// <summary>Call proxy: the bytes as Base64 text (CryptoHelper2's HMAC results).</summary>
        internal static string aD(byte[] data)
        {
            return System.Convert.ToBase64String(data);
        }

        /// <summary>Culture the OData version text is read in.</summary>
        internal static CultureInfo ebw = CultureInfo.InvariantCulture;

        /// <summary>
        /// Splits on any of the separators; with escapes a backslash keeps the next separator in the
        /// token. Empty tokens are dropped when dropEmpty is set, tokens are trimmed when trim is.
        /// </summary>
        internal static string[] o(string text, bool dropEmpty, char[] separators, bool escapes, bool trim)
        {
            if (text == null) return null;
            if (trim) text = text.Trim();
            if (separators == null || separators.Length == 0)
                return dropEmpty && text.Length == 0 ? new string[0] : new string[] { text };
            List<string> tokens = new List<string>();
            StringBuilder token = new StringBuilder();
            bool escaped = false;
            foreach (char c in text)
            {
                if (escapes && c == '\\') escaped = !escaped;
                if (Array.IndexOf(separators, c) != -1 && !escaped)
                {
                    AddToken(tokens, token.ToString(), dropEmpty, trim);
                    token.Length = 0;
                    continue;
                }
                if (c != '\\' || !escaped)
                {
                    token.Append(c);
                    escaped = false;
                }
            }
            AddToken(tokens, token.ToString(), dropEmpty, trim);
            return tokens.ToArray();
        }

        private static void AddToken(List<string> tokens, string token, bool dropEmpty, bool trim)
        {
            if (!(dropEmpty && token.Length == 0)) tokens.Add(trim ? token.Trim() : token);
        }

        /// <summary>A comma separated list, trimmed.</summary>
        internal static string[] Fd(string text, bool dropEmpty) { return o(text, dropEmpty, new char[] { ',' }, false, true); }

        internal static string[] g(string text, bool dropEmpty, string separator, bool trim) { return o(text, dropEmpty, separator.ToCharArray(), false, trim); }

        /// <summary>
        /// Whether the name is in the list. Entries are tried by plain name (case ignored) first, then
        /// as wildcard masks; a "-" entry that matches refuses, a "+" prefix is dropped. A list of
        /// refusals only lets every other name in.
        /// </summary>
        internal static bool rM(string name, string[] list)
        {
            if (string.IsNullOrEmpty(name) || list == null || list.Length == 0) return false;
            bool onlyRefusals = false;
            for (int i = list.Length * 2 - 1; i >= 0; i--)
            {
                bool plain = i >= list.Length;
                string entry = list[plain ? i - list.Length : i];
                if (string.IsNullOrEmpty(entry)) continue;
                if (entry.StartsWith("-"))
                {
                    entry = entry.Substring(1);
                    onlyRefusals = true;
                    if (plain ? EqualsIgnoreCase(name, entry) : WildcardMatcher.MatchPattern(name, entry)) return false;
                }
                else
                {
                    if (entry.StartsWith("+")) entry = entry.Substring(1);
                    if (plain ? EqualsIgnoreCase(name, entry) : WildcardMatcher.MatchPattern(name, entry)) return true;
                }
            }
            return onlyRefusals;
        }

        /// <summary>The number in the text, or the default when the text is empty; other text throws.</summary>
        internal static double J(string text, double defaultValue, CultureInfo culture)
        {
            double value;
            if (string.IsNullOrEmpty(text)) return defaultValue;
            if (!(culture == null ? double.TryParse(text, out value) : double.TryParse(text, NumberStyles.Any, culture, out value)))
                throw new OpmlException("Error parsing double value [" + text + "].");
            return value;
        }

        internal static ArrayListEnumerator Fl<Z, So>(TypedHashtable<Z, So> table) { return table.GetKeyList(); }

        internal static bool IsFullPath(string path) { return Path.IsPathRooted(path); }

        /// <summary>Type names are looked up upper-cased.</summary>
        internal static string Normalize(string name) { return RJ(name); }
    }
}
