using System;

namespace kwo170n {
    /// <summary>
    /// Sealed; adds no state or behaviour beyond RjR, only code and message.
    /// </summary>
    internal sealed class Fdw : RjR {
        internal Fdw(int code, string message) : base(code, message) {
        }

        internal Fdw(Exception innerException, int code, string message) : base(innerException, code, message) {
        }
    }
}
