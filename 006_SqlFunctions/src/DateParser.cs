using System;

namespace SqlFunctions
{
    /// <summary>
    /// The last resort of Utilities.ParseDate: any form DateTime reads with the given format
    /// provider.
    /// </summary>
    internal static class DateParser
    {
        public static DateTime Parse(string text, IFormatProvider provider)
        {
            return DateTime.Parse(text, provider);
        }
    }
}
