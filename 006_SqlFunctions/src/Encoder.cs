namespace SqlFunctions
{
    /// <summary>
    /// URL escaping for messages and query values.
    /// </summary>
    internal static class Encoder
    {
        public static string Escape(string text)
        {
            return System.Uri.EscapeDataString(text);
        }

        public static string UrlEncode(string text)
        {
            return System.Web.HttpUtility.UrlEncode(text);
        }
    }
}
