using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace Asn1Codec
{
    /// <summary>
    /// String helpers of the runtime: empty checks, comparisons, parsing with defaults, splitting,
    /// charsets and file paths.
    /// </summary>
    internal static partial class StringUtil
    {
        // Empty checks.
        internal static bool aR(string text) { return string.IsNullOrEmpty(text); }
        internal static bool IsNullOrEmpty(string text) { return string.IsNullOrEmpty(text); }
        internal static bool IsEmpty(string text) { return string.IsNullOrEmpty(text); }
        internal static bool HasNoValue(string text) { return string.IsNullOrEmpty(text); }
        internal static bool P(string path) { return System.IO.File.Exists(path) || System.IO.Directory.Exists(path); }
        /// <summary>The value, or the default when the value is null or empty.</summary>
        internal static string rj(string value, string defaultValue) { return string.IsNullOrEmpty(value) ? defaultValue : value; }

        // Comparisons and case.
        internal static bool ru(string first, string second) { return string.Equals(first, second, StringComparison.OrdinalIgnoreCase); }
        internal static bool rP(string first, string second) { return string.Equals(first, second, StringComparison.OrdinalIgnoreCase); }
        internal static bool EqualsIgnoreCase(string first, string second) { return string.Equals(first, second, StringComparison.OrdinalIgnoreCase); }
        internal static bool AreEqual(string first, string second) { return string.Equals(first, second); }
        internal static string Rl(string text) { return text == null ? null : text.ToLowerInvariant(); }
        internal static string RD(string text) { return text == null ? null : text.ToLowerInvariant(); }
        internal static string RJ(string text) { return text == null ? null : text.ToUpperInvariant(); }
        internal static string aF(string text) { return text == null ? null : text.Trim(); }
        internal static string aI(string text) { return text == null ? null : text.Trim(); }
        internal static string aQ(string text) { return text == null ? null : text.Trim(); }
        internal static string gh(string text, string search, string replacement) { return text.Replace(search, replacement); }
        internal static string gR(string text, string pattern, string replacement) { return Regex.Replace(text, pattern, replacement); }
        internal static string aa(string text) { return Uri.EscapeDataString(text ?? ""); }

        // Conversions.
        internal static string cP(Exception error) { return error.Message; }
        internal static string GetErrorMessage(Exception error) { return error.Message; }
        internal static string GetMessage(Exception error) { return error.Message; }
        internal static string GetExceptionMessage(Exception error) { return error.Message; }
        internal static string RG(object value) { return Convert.ToString(value, CultureInfo.InvariantCulture); }
        internal static string ToText(object value) { return Convert.ToString(value, CultureInfo.InvariantCulture); }
        internal static string ToText(object value, string defaultValue) { return value == null ? defaultValue : Convert.ToString(value, CultureInfo.InvariantCulture); }
        internal static string FM(string format, params object[] arguments) { return string.Format(format, arguments); }
        internal static string Format(string format, params object[] arguments) { return string.Format(format, arguments); }
        internal static int Re(string text) { return int.Parse(text.Trim(), CultureInfo.InvariantCulture); }
        /// <summary>The number in text, or the default when text is no number.</summary>
        internal static int rW(string text, int defaultValue)
        {
            int value;
            return int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }
        internal static int ToInt(string text, int defaultValue) { return rW(text, defaultValue); }
        internal static int ToInt32(string text, int defaultValue) { return rW(text, defaultValue); }
        /// <summary>
        /// The boolean in text (1/y/yes/t/true/on, 0/n/no/f/false/off, as 006's Utilities.ParseBool reads it), the
        /// default for empty text; other text is no boolean (LocalizedException, which mirorel:if catches).
        /// </summary>
        internal static bool rg(string text, bool defaultValue)
        {
            if (string.IsNullOrEmpty(text))
                return defaultValue;
            switch (text.Trim().ToLower())
            {
                case "1": case "y": case "yes": case "t": case "true": case "on": return true;
                case "0": case "n": case "no": case "f": case "false": case "off": return false;
            }
            throw new LocalizedException("Error parsing boolean value [" + text + "].");
        }
        internal static bool ToBoolean(string text, bool defaultValue) { return rg(text, defaultValue); }
        internal static bool ParseBool(string text, bool defaultValue) { return rg(text, defaultValue); }

        // Splitting and joining.
        private static string[] SplitOn(string text, string separator, bool trim, bool dropEmpty)
        {
            string[] parts = text.Split(new string[] { separator }, StringSplitOptions.None);
            if (trim)
            {
                for (int i = 0; i < parts.Length; i++) parts[i] = parts[i].Trim();
            }
            return dropEmpty ? Array.FindAll(parts, p => p.Length > 0) : parts;
        }
        internal static string[] gf(string text, bool dropEmpty, char separator) { return SplitOn(text, separator.ToString(), true, dropEmpty); }
        internal static string[] gy(string text, bool trim, string separator) { return SplitOn(text, separator, trim, false); }
        internal static string[] x(string text, bool trim, char separator, bool dropEmpty) { return SplitOn(text, separator.ToString(), trim, dropEmpty); }
        internal static string[] FA(string text, string separator) { return SplitOn(text, separator, false, false); }
        internal static string[] Fx(string text, char separator) { return SplitOn(text, separator.ToString(), false, false); }
        internal static string[] Split(string text, char separator) { return SplitOn(text, separator.ToString(), false, false); }
        internal static string[] Split(string text, bool trim, string separator) { return SplitOn(text, separator, trim, false); }
        internal static string[] SplitTrimmed(string text, bool trim, char separator) { return SplitOn(text, separator.ToString(), trim, false); }
        internal static string[] SplitTrimmed(string text, bool trim, string separator) { return SplitOn(text, separator, trim, false); }
        internal static string Join(string separator, string[] parts) { return string.Join(separator, parts); }

        // Charsets.
        internal static byte[] cJ(string text) { return Encoding.UTF8.GetBytes(text); }
        internal static byte[] FO(string text, string charset) { return Encoding.GetEncoding(charset).GetBytes(text ?? ""); }
        internal static string Fz(byte[] data, string charset) { return Encoding.GetEncoding(charset).GetString(data); }
        internal static string U(byte[] data, int offset, int count, string charset) { return Encoding.GetEncoding(charset).GetString(data, offset, count); }
        internal static string cH(byte[] data) { return Encoding.UTF8.GetString(data); }

        // Files and streams.
        internal static string Ru(string path) { return Path.GetFullPath(path); }
        internal static string Combine(string first, string second) { return Path.Combine(first, second); }
        internal static string CombinePath(string first, string second) { return Path.Combine(first, second); }
        internal static bool FileExists(string path) { return File.Exists(path); }
        internal static string Q(string path) { return File.ReadAllText(path); }
        /// <summary>Every byte left in the stream.</summary>
        internal static byte[] B(OutputStream stream)
        {
            MemoryStream all = new MemoryStream();
            byte[] buffer = new byte[8192];
            int read;
            while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
            {
                all.Write(buffer, 0, read);
            }
            return all.ToArray();
        }

        // Names the operations, formatters and functions call.
        internal static bool IsNull(string text) { return text == null; }
        internal static bool IsNullOrWhiteSpace(string text) { return string.IsNullOrWhiteSpace(text); }
        internal static bool IsEqual(string first, string second) { return string.Equals(first, second); }
        internal static bool EqualsText(string first, string second) { return string.Equals(first, second); }
        /// <summary>The value, or the fallback when the value is null or empty.</summary>
        internal static string Coalesce(string value, string fallback) { return string.IsNullOrEmpty(value) ? fallback : value; }
        internal static string Replace(string text, string search, string replacement) { return text.Replace(search, replacement); }
        internal static string GetClassName(object value) { return value.GetType().Name; }
        internal static string ID(object value) { return value.GetType().Name; }
        internal static string FunctionName(object value) { return value.GetType().Name; }
        internal static string Convert2String(object value) { return Convert.ToString(value, CultureInfo.InvariantCulture); }
        internal static int ParseInt(string text) { return int.Parse(text, CultureInfo.InvariantCulture); }
        internal static bool ToBool(string text, bool defaultValue) { return rg(text, defaultValue); }
        /// <summary>The number in the value's text, or the default when it is none.</summary>
        internal static int ConvertToInt(object value, int defaultValue) { return rW(Convert.ToString(value, CultureInfo.InvariantCulture), defaultValue); }
        /// <summary>The number in the value's text, or the default when it is none.</summary>
        internal static double ToDouble(object value, double defaultValue)
        {
            double number;
            return double.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), NumberStyles.Float, CultureInfo.InvariantCulture, out number) ? number : defaultValue;
        }
        internal static string FormatDouble(double value) { return value.ToString(CultureInfo.InvariantCulture); }
        internal static bool IsNumeric(string text)
        {
            double number;
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number);
        }
        internal static string[] Split(string text, string separator) { return SplitOn(text, separator, false, false); }
        internal static string[] Split(string text, bool trim, string separator, bool dropEmpty) { return SplitOn(text, separator, trim, dropEmpty); }
    }
}
