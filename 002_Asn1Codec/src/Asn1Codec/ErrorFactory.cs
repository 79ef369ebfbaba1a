using MelmeTro;

namespace Asn1Codec
{
    /// <summary>
    /// Builds the error messages and exceptions of the operation and OAuth code: a code and a
    /// message with {0}-style arguments.
    /// </summary>
    internal static class ErrorFactory
    {
        internal static string M(string message, params object[] arguments)
        {
            return string.Format(message, arguments);
        }

        internal static MIRORELException Y(string code, string message, params object[] arguments)
        {
            return new MIRORELException(code, string.Format(message, arguments));
        }

        internal static MIRORELException K(string code, string message, params object[] arguments)
        {
            return Y(code, message, arguments);
        }
    }
}
