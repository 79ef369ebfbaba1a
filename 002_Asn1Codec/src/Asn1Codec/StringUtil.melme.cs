using System;

namespace Asn1Codec
{
    internal static partial class StringUtil
    {
        /// <summary>The text with its %XX escapes decoded.</summary>
        internal static string Unescape(string text) { return Uri.UnescapeDataString(text); }
        /// <summary>Whether the file at the path holds XML (its text begins with a tag).</summary>
        internal static bool IsXML(string path) { return System.IO.File.Exists(path) && System.IO.File.ReadAllText(path).TrimStart().StartsWith("<"); }
    }
}
