using MelmeTro;

namespace Asn1Codec
{
    /// <summary>
    /// Builds the errors of the SQL rewriter: the method that refused, as the code, and a message
    /// with {0}-style arguments.
    /// </summary>
    internal static partial class ErrorFactory3
    {
        internal static MIRORELException J(string code, string message, params object[] arguments)
        {
            return new MIRORELException(code, string.Format(message, arguments));
        }
    }
}
