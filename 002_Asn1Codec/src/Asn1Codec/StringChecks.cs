namespace Asn1Codec
{
    internal static partial class StringChecks
    {
        /// <summary>Whether a text is null or empty (a TokenReader then has no more tokens).</summary>
        internal static bool c(string text)
        {
            return string.IsNullOrEmpty(text);
        }
    }
}
