using System;

namespace Asn1Codec
{
    internal static partial class StringUtil
    {
        /// <summary>The whole number in the text; an empty text gives the default.</summary>
        internal static long ToLong(string text, long defaultValue)
        {
            if (string.IsNullOrEmpty(text))
                return defaultValue;
            long value;
            if (!long.TryParse(text, out value))
                throw new FormatException("Error parsing long value [" + text + "].");
            return value;
        }

        /// <summary>A count as the formatters return it.</summary>
        internal static string FormatInt(int value)
        {
            return value.ToString();
        }
    }
}
