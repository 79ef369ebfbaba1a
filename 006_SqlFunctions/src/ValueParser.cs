namespace SqlFunctions
{
    /// <summary>
    /// Reads connection-property and input values: W an integer (an error where the text is no
    /// integer), B a boolean as Utilities.ParseBool reads it (false where the text is empty).
    /// </summary>
    internal static class ValueParser
    {
        public static int W(string value)
        {
            return Utilities.ParseIntStrict(value);
        }

        public static bool B(string value)
        {
            return Utilities.ParseBool(value, false);
        }
    }
}
