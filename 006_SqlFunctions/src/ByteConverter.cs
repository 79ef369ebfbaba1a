namespace SqlFunctions
{
    /// <summary>
    /// String helpers of the readers (paths, JSON, markup).
    /// </summary>
    internal static class ByteConverter
    {
        /// <summary>
        /// The characters from begin up to, not including, end.
        /// </summary>
        public static string o(string text, int begin, int end)
        {
            return text.Substring(begin, end - begin);
        }

        /// <summary>
        /// The characters from begin to the end of the text.
        /// </summary>
        public static string V(string text, int begin)
        {
            return text.Substring(begin);
        }
    }
}
