using System;

namespace SqlFunctions
{
    /// <summary>
    /// String tests of the query engine; comparisons are ordinal and ignore case.
    /// </summary>
    internal static class StringHelpers
    {
        public static bool AreEqualIgnoreCase(string first, string second)
        {
            return string.Equals(first, second, StringComparison.OrdinalIgnoreCase);
        }

        public static int CompareIgnoreCase(string first, string second)
        {
            return string.Compare(first, second, StringComparison.OrdinalIgnoreCase);
        }

        public static bool IsNullOrEmpty(string text)
        {
            return string.IsNullOrEmpty(text);
        }
    }
}
