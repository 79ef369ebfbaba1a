namespace kwo170n {
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Sealed error type; code and message, plus any inner exception, pass unchanged to CodedException.
    /// </summary>
    internal sealed class ApiServerException : CodedException {
        internal ApiServerException(int code, string message) : base(code, message) {
        }
        /// <summary>
        /// Keeps the causing exception as the wrapped cause.
        /// </summary>
        internal ApiServerException(System.Exception innerException, int code, string message) : base(innerException, code, message) {
        }
    }
}
