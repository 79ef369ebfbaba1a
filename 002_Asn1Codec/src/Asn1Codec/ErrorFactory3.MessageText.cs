namespace Asn1Codec
{
    internal static partial class ErrorFactory3
    {
        /// <summary>
        /// The message text of an error the date literal handlers throw, from the message catalog.
        /// </summary>
        internal static string N(string message, params object[] arguments)
        {
            return TraceMessages.FormatMessage(message, arguments);
        }
    }
}
