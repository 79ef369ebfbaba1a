namespace Asn1Codec
{
    internal partial class BufferHelper
    {
        /// <summary>The text, or "" for null.</summary>
        internal static string U(string text)
        {
            return text == null ? "" : text;
        }
    }
}
