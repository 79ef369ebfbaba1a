namespace Asn1Codec
{
    internal static partial class IntParser
    {
        /// <summary>The whole number in the text, as the date formatters read their arguments.</summary>
        internal static int Parse(string text)
        {
            return int.Parse(text);
        }
    }
}
