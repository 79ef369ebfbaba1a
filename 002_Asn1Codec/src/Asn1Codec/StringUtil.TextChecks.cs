using System;

namespace Asn1Codec
{
    internal static partial class StringUtil
    {
        /// <summary>The text with its %XX escapes decoded.</summary>
        internal static string Unescape(string text) { return Uri.UnescapeDataString(text); }
        /// <summary>Whether the file at the path holds XML (its text begins with a tag).</summary>
        internal static bool IsXML(string path) { return System.IO.File.Exists(path) && System.IO.File.ReadAllText(path).TrimStart().StartsWith("<"); }
        /// <summary>Whether the text is one or more digits and nothing else.</summary>
        internal static bool Fc(string text)
        {
            if (string.IsNullOrEmpty(text))
                return false;
            for (int i = 0; i < text.Length; i++)
                if (!Char.IsDigit(text[i]))
                    return false;
            return true;
        }
    }
}
