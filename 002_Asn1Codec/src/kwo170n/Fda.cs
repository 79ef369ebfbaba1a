using System;

namespace kwo170n {
    internal sealed partial class Fda : CodedException {
        internal Fda(int code, string message) : base(code, message) {
        }

        /// <summary>
        /// Keeps the underlying exception while reporting this error's own code and message.
        /// </summary>
        internal Fda(Exception innerException, int code, string message) : base(innerException, code, message) {
        }

    }
}
