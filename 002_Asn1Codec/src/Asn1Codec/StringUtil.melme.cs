using System;

namespace Asn1Codec
{
    internal static partial class StringUtil
    {
        /// <summary>The text with its %XX escapes decoded.</summary>
        internal static string Unescape(string text) { return Uri.UnescapeDataString(text); }
        /// <summary>Whether the text is XML (begins with a tag), not a name or path.</summary>
        internal static bool IsXML(string text) { return text != null && text.TrimStart().StartsWith("<"); }
    }
}
