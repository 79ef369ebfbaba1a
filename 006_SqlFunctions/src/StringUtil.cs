/*
 * String helpers built on HttpConstants: splitting on a set of separator characters, range slicing
 * with an exclusive end, ordinal case-insensitive comparison, and string-to-byte conversion with a
 * named charset, the code-page-0 default encoding or a per-platform charset. Short alias methods
 * forward to these helpers. Static fields at the end hold charset names and encoded certificate
 * markers, computed when the type is initialized.
 */
using System;
using System.Text;

namespace SqlFunctions
{
    /// <summary>
    /// String Utilities.
    /// </summary>
    internal class StringUtil : HttpConstants
    {
        public static string OrEmpty(string s)
        {
            return s == null ? EmptyString : s;
        }

        /// <summary>
        /// Each character of token is its own separator. For example, Split("a, b,,c", ",") cuts at
        /// 1, 4 and 5, giving the piece [0,1) "a", the piece [2,4) " b", the empty [5,5), which is
        /// dropped, and the tail [6,7) "c"; with trim the second piece becomes "b". A null or empty
        /// s gives an empty array.
        /// </summary>
        public static string[] SplitInternal(string s, string token, bool trim, bool keepEmpty)
        {
            string[] v;

            if (s == null || s.Length == 0)
            {
                v = new string[0];
            }
            else
            {
                char[] chars = s.ToCharArray();
                char[] tokChars = token.ToCharArray();

                ObjectList al = new ObjectList();

                int prevPos = 0;
                for (int i = 0; i < chars.Length; i++)
                {
                    for (int j = 0; j < tokChars.Length; j++)
                    {
                        if (chars[i] == tokChars[j])
                        {
                            AddPiece(al, s, chars, prevPos, i, trim, keepEmpty);

                            // The next piece starts after this separator, and the break stops
                            // testing other separator characters at the same position.
                            prevPos = i + 1;
                            break;
                        }
                    }
                }

                // The text after the last separator is trimmed and checked like the other pieces.
                if (prevPos < s.Length)
                {
                    // When s ends in a separator, prevPos equals its length, so no trailing empty
                    // piece is added even with keepEmpty.
                    AddPiece(al, s, chars, prevPos, chars.Length, trim, keepEmpty);
                }

                v = (string[])al.ToArray(typeof(string));
            }

            return v;
        }

        /// <summary>
        /// Takes chars[startPos..endPos) with an exclusive end; trimming moves both ends inward
        /// over whitespace, so a blank piece becomes empty and is kept only when keepEmpty is set.
        /// </summary>
        private static void AddPiece(ObjectList al, string s, char[] chars, int startPos, int endPos, bool trim, bool keepEmpty)
        {
            if (trim)
            {
                while (startPos < endPos && Char.IsWhiteSpace(chars[startPos]))
                {
                    startPos++;
                }
                while (startPos < endPos && Char.IsWhiteSpace(chars[endPos - 1]))
                {
                    endPos--;
                }
            }

            if (startPos != endPos || keepEmpty)
            {
                al.Add(SliceOf(s, startPos, endPos));
            }
        }

        public static string[] SplitTrimmed(string s, string token, bool trim)
        {
            return SplitInternal(s, token, trim, false);
        }

        public static string[] Split(string s, string token)
        {
            return SplitTrimmed(s, token, false);
        }

        /// <summary>
        /// The end is exclusive: start 2 and end 5 give the three characters at 2, 3 and 4.
        /// </summary>
        public static string SubstringRange(TextBuilder sb, int start, int end)
        {
            return sb.Substring(start, end - start);
        }

        public static string SubstringFrom(TextBuilder sb, int start)
        {
            return SubstringRange(sb, start, sb.GetLength());
        }

        public static string TailOf(string s, int start)
        {
            return s.Substring(start);
        }

        public static string SliceOf(string s, int start, int end)
        {
            return s.Substring(start, end - start);
        }

        // Names the callers use for the members above.
        public static bool n(string str1, string str2) { return EqualsIgnoreCase(str1, str2); }
        public static bool AreEqual(string str1, string str2) { return EqualsIgnoreCase(str1, str2); }
        public static bool IsEqual(string str1, string str2) { return EqualsIgnoreCase(str1, str2); }
        public static bool Matches(string str1, string str2) { return EqualsIgnoreCase(str1, str2); }
        public static string h(string s, int start, int end) { return SliceOf(s, start, end); }
        public static string Slice(string s, int start, int end) { return SliceOf(s, start, end); }
        public static string Substring(string s, int start, int end) { return SliceOf(s, start, end); }
        public static string u(string s, int start) { return TailOf(s, start); }
        public static string Substring(string s, int start) { return TailOf(s, start); }
        public static string[] t(string s, string token) { return Split(s, token); }
        internal static byte[] GetBytes(string str) { return GetDefaultBytes(str); }
        public static string g(string s) { return OrEmpty(s); }
        public static string SubstringFrom(string s, int start) { return TailOf(s, start); }
        public static string g(TextBuilder sb, int start) { return SubstringFrom(sb, start); }

        public static bool EqualsIgnoreCase(string str1, string str2)
        {
            return CompareIgnoreCase(str1, str2) == 0;
        }

        /// <summary>
        /// Uses ordinal comparison with case folding, independent of culture; String.Compare ranks
        /// null below any string and treats two nulls as equal, so EqualsIgnoreCase(null, null) is
        /// true.
        /// </summary>
        public static int CompareIgnoreCase(string str1, string str2)
        {
            return String.Compare(str1, str2, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Code page 0 selects the platform's default encoding, which every default-byte helper
        /// here and TextBuilder rely on.
        /// </summary>
        internal static Encoding DefaultEncoding()
        {
            return Encoding.GetEncoding(0);
        }
        internal static byte[] GetBytesWithCharset(string str, string cs)
        {
            byte[] v;

            // A null or empty charset name falls back to the default encoding; any other name goes
            // to Encoding.GetEncoding, which throws ArgumentException for a name it does not know.
            if (cs == null || cs.Length == 0)
            {
                v = GetDefaultBytes(str);
            }
            else
            {
                v = Encoding.GetEncoding(cs).GetBytes(str);
            }

            return v;
        }

        internal static byte[] GetDefaultBytes(string str)
        {
            return DefaultEncoding().GetBytes(str);
        }

        internal static byte[] GetPlatformBytes(string str)
        {
            byte[] v;

            // Uses US-ASCII on Windows CE and ISO-8859-1 elsewhere; for the ASCII-only certificate
            // markers below, both give the same bytes.
            if (Environment.OSVersion.Platform == PlatformID.WinCE)
            {
                v = GetBytesWithCharset(str, AsciiCharset);
            }
            else
            {
                v = GetBytesWithCharset(str, Latin1Charset);
            }

            return v;
        }

        internal static string Utf8Name = "UTF-8";
        internal static string EmptyCharset = EmptyString;
        internal static string AsciiCharset = "US-ASCII";
        internal static string Latin1Charset = "ISO-8859-1";
        internal static string Iso2022JpCharset = "ISO-2022-JP";
        internal static string ShiftJisCharset = "SJIS";
        internal static string DefaultCharset = EmptyCharset;
        internal static string PlatformCharset = AsciiCharset;
        /// <summary>
        /// These call GetPlatformBytes during type initialization, so the charset fields it reads
        /// must stay above them.
        /// </summary>
        internal static byte[] BeginCertificateBytes = GetPlatformBytes("-----BEGIN CERTIFICATE-----");
        internal static byte[] EndCertificateBytes = GetPlatformBytes("-----END CERTIFICATE-----");
    }
}
