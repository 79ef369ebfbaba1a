/*
 * Converts trimmed text to a long. One overload wraps any conversion failure in a ServiceException
 * and the other falls back to a caller's default; null yields 0 or that default.
 */
using System;

namespace APIServer
{
    public class NumberFormat
    {
        public const string FeedNamespace = "<ns prefix='feed' name='http://www.melmetro.com/ns?BeldeVio/v2/'/>";

        public NumberFormat()
        {
        }

        // Parses a long value; null gives 0
        public static long ParseLong(string value)
        {
            if (value == null)
                return 0L;

            try
            {
                // Format and overflow errors alike are rethrown as a ServiceException that quotes
                // the original text.
                return Convert.ToInt64(value.Trim());
            }
            catch (Exception)
            {
                throw new ServiceException("mirorel:StrFormat", "Error parsing long value [" + value + "]");
            }
        }

        // Parses a long value; null or invalid text gives the default value
        public static long ParseLong(string value, long defaultValue)
        {
            if (value == null)
                return defaultValue;

            try
            {
                // " 42 " gives 42; "abc" or a value beyond the long range gives the default.
                return Convert.ToInt64(value.Trim());
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }
    }
}
