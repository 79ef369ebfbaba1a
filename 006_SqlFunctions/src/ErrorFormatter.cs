using System;

namespace SqlFunctions
{
    /// <summary>
    /// The text of an exception for the messages and logs of the engine: its message, as
    /// Utilities.GetMessage gives it; GetFullString gives the whole exception with its type, inner
    /// exceptions and stack trace.
    /// </summary>
    internal static class ErrorFormatter
    {
        public static string k(Exception exception)
        {
            return exception.Message;
        }

        public static string GetMessage(Exception exception)
        {
            return exception.Message;
        }

        public static string Format(Exception exception)
        {
            return exception.Message;
        }

        public static string Describe(Exception exception)
        {
            return exception.Message;
        }

        public static string FormatException(Exception exception)
        {
            return exception.Message;
        }

        public static string GetFullString(Exception exception)
        {
            return exception.ToString();
        }
    }
}
