using System;

namespace Asn1Codec
{
    internal static partial class StringUtil
    {
        // Splits on a separator and trims each part; null stays null, dropEmpty drops the empty parts.
        internal static string[] SplitText(string text, bool dropEmpty, string separator)
        {
            return text == null ? null : SplitOn(text.Trim(), separator, true, dropEmpty);
        }
    }
}
