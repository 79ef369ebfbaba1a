using MelmeTro;

namespace Asn1Codec
{
    /// <summary>
    /// Builds the error messages and exceptions of the data providers: a code such as
    /// "ConnectionException" and a message with {0}-style arguments.
    /// </summary>
    internal static class ErrorFactory2
    {
        internal static string a(string message, params object[] arguments)
        {
            return string.Format(message, arguments);
        }

        internal static string Format(string message, params object[] arguments)
        {
            return string.Format(message, arguments);
        }

        internal static string FormatMessage(string message, params object[] arguments)
        {
            return string.Format(message, arguments);
        }

        internal static string Localize(string message, params object[] arguments)
        {
            return string.Format(message, arguments);
        }

        internal static MIRORELException Y(string code, string message, params object[] arguments)
        {
            return new MIRORELException(code, string.Format(message, arguments));
        }

        internal static MIRORELException Create(string code, string message, params object[] arguments)
        {
            return Y(code, message, arguments);
        }

        internal static MIRORELException CreateException(string code, string message, params object[] arguments)
        {
            return Y(code, message, arguments);
        }

        internal static MIRORELException CreateError(string code, string message, params object[] arguments)
        {
            return Y(code, message, arguments);
        }
    }
}
