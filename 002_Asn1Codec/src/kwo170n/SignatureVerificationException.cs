/*
 * Exception that passes an integer code and message, and optionally a wrapped cause, to
 * CodedException.
 */
using System;

namespace kwo170n {
    internal sealed partial class SignatureVerificationException : CodedException {
        internal SignatureVerificationException(int code, string message) : base(code, message) {
        }

        /// <summary>
        /// Use this overload to keep the original exception as the cause.
        /// </summary>
        internal SignatureVerificationException(Exception innerException, int code, string message) : base(innerException, code, message) {
        }

    }
}
