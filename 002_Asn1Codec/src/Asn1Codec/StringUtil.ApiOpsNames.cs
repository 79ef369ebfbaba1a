namespace Asn1Codec
{
    internal static partial class StringUtil
    {
        internal static bool IsEqualIgnoreCase(string first, string second) { return rP(first, second); }
        internal static bool ConvertToBool(string text, bool defaultValue) { return rg(text, defaultValue); }
        /// <summary>The value, or the default where it is empty.</summary>
        internal static string ConvertToString(string value, string defaultValue) { return rj(value, defaultValue); }
    }
}
