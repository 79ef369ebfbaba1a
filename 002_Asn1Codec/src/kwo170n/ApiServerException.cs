namespace kwo170n {
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Sealed error type; code and message, plus any inner exception, pass unchanged to RjR.
    /// </summary>
    internal sealed class ApiServerException : RjR {
        internal ApiServerException(int code, string message) : base(code, message) {
        }
        /// <summary>
        /// Keeps the causing exception as the wrapped cause.
        /// </summary>
        internal ApiServerException(System.Exception innerException, int code, string message) : base(innerException, code, message) {
        }
    }
}
