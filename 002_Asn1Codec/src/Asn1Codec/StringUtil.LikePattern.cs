using System.Globalization;

namespace Asn1Codec
{
    internal static partial class StringUtil
    {
        internal static string RP(double value) { return FormatDouble(value); }

        internal static string ToLowerSafe(string text) { return text == null ? null : text.ToLowerInvariant(); }

        /// <summary>The number in text, or the default when text is empty; text that is no number throws.</summary>
        internal static double rA(string text, double defaultValue)
        {
            if (string.IsNullOrEmpty(text))
            {
                return defaultValue;
            }
            double value;
            if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                throw new LocalizedException("Error parsing double value [" + text + "].");
            }
            return value;
        }

        /// <summary>
        /// Whether text matches the LIKE pattern: % any run, _ one character, \ takes the next
        /// character as it is. A null pattern or "%" matches everything; text equal to the pattern
        /// (ignoring case) matches.
        /// </summary>
        internal static bool IsSuffixOf(string pattern, string text)
        {
            if (pattern == null || pattern == "%")
            {
                return true;
            }
            if (pattern.Length == 0 && text != null && text.Length == 0)
            {
                return true;
            }
            if (pattern.Length == 0 || string.IsNullOrEmpty(text))
            {
                return false;
            }
            if (EqualsIgnoreCase(pattern, text))
            {
                return true;
            }
            string restOfPattern = pattern.Substring(1);
            if (pattern[0] == '%')
            {
                for (int i = 0; i < text.Length; i++)
                {
                    if (IsSuffixOf(restOfPattern, text.Substring(i)))
                    {
                        return true;
                    }
                }
            }
            if (pattern[0] == '_')
            {
                return IsSuffixOf(restOfPattern, text.Substring(1));
            }
            if (pattern[0] == '\\')
            {
                return pattern.Length > 1 && pattern[1] == text[0] && IsSuffixOf(restOfPattern.Substring(1), text.Substring(1));
            }
            return pattern[0] == text[0] && IsSuffixOf(restOfPattern, text.Substring(1));
        }
    }
}
