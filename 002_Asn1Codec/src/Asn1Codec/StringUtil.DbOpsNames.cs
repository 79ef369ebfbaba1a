using System;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace Asn1Codec
{
    internal static partial class StringUtil
    {
        /// <summary>The text as a float (invariant culture), or the default where it is none.</summary>
        internal static float ToFloat(string text, float defaultValue)
        {
            float number;
            return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number) ? number : defaultValue;
        }

        internal static string ToLowerCase(string text) { return text == null ? null : text.ToLowerInvariant(); }
        internal static string NormalizeLower(string text) { return text == null ? null : text.ToLowerInvariant(); }
        internal static string NormalizeUpper(string text) { return text == null ? null : text.ToUpperInvariant(); }

        internal static string ExceptionToString(Exception error) { return error.Message; }
        internal static bool GetBool(string text, bool defaultValue) { return ToBoolean(text, defaultValue); }

        /// <summary>The text as an int, or the default where it is none.</summary>
        internal static int ParseInt(string text, int defaultValue) { return ToInt(text, defaultValue); }

        /// <summary>The text as a date in exactly the format given (invariant culture); throws where it is not.</summary>
        internal static DateTime eA(string text, string format) { return DateTime.ParseExact(text, format, CultureInfo.InvariantCulture); }

        /// <summary>The text as a date in any format the invariant culture reads; throws where it is none.</summary>
        internal static DateTime Fa(string text) { return DateTime.Parse(text, CultureInfo.InvariantCulture); }

        /// <summary>The date written in the format given (invariant culture).</summary>
        internal static string ex(DateTime value, string format) { return value.ToString(format, CultureInfo.InvariantCulture); }

        /// <summary>Whether the first date is later than the second.</summary>
        internal static bool ee(DateTime first, DateTime second) { return first > second; }

        /// <summary>Whether the first date is earlier than the second.</summary>
        internal static bool eI(DateTime first, DateTime second) { return first < second; }

        /// <summary>The parts of the text between the separators, trimmed where asked.</summary>
        internal static string[] ToStringArray(string text, bool trim, char separator) { return SplitOn(text, separator.ToString(), trim, false); }

        /// <summary>A sorted copy of the strings (ordinal order), so that the same set gives the same sequence.</summary>
        internal static string[] GetStrings(string[] values)
        {
            string[] sorted = (string[])values.Clone();
            Array.Sort(sorted, StringComparer.Ordinal);
            return sorted;
        }

        /// <summary>The SHA-1 of the text's UTF-8 bytes, as lower-case hex.</summary>
        internal static string Hash(string text)
        {
            using (SHA1 sha = SHA1.Create())
            {
                byte[] digest = sha.ComputeHash(Encoding.UTF8.GetBytes(text ?? ""));
                StringBuilder hex = new StringBuilder(digest.Length * 2);
                foreach (byte b in digest)
                {
                    hex.Append(b.ToString("x2"));
                }
                return hex.ToString();
            }
        }
    }
}
