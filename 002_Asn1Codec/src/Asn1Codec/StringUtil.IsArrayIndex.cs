using System.Globalization;

namespace Asn1Codec
{
    internal static partial class StringUtil
    {
        /// <summary>Whether the text is a whole non-negative number (a JSON path's array index).</summary>
        internal static bool Rw(string text)
        {
            int index;
            return int.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out index);
        }
    }
}
