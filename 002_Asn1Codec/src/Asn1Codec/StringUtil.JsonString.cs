namespace Asn1Codec
{
    internal static partial class StringUtil
    {
        /// <summary>The text as a quoted JSON string.</summary>
        internal static string ae(string text) { return System.Web.HttpUtility.JavaScriptStringEncode(text, true); }
    }
}
