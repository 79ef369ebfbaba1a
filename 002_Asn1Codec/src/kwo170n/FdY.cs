using System;

namespace kwo170n {
    /// <summary>
    /// Sealed; adds no state or behaviour beyond CodedException, only code and message.
    /// </summary>
    internal sealed class FdY : CodedException {
        internal FdY(int code, string message) : base(code, message) {
        }

        internal FdY(Exception innerException, int code, string message) : base(innerException, code, message) {
        }
    }
}
