using System;

namespace Asn1Codec
{
    internal static partial class StringUtil
    {
        /// <summary>The text with its %XX escapes decoded.</summary>
        internal static string Unescape(string text) { return Uri.UnescapeDataString(text); }
    }
}
