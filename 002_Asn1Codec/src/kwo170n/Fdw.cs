using System;

namespace kwo170n {
    /// <summary>
    /// Sealed; adds no state or behaviour beyond CodedException, only code and message.
    /// </summary>
    internal sealed class Fdw : CodedException {
        internal Fdw(int code, string message) : base(code, message) {
        }

        internal Fdw(Exception innerException, int code, string message) : base(innerException, code, message) {
        }
    }
}
