using System;

namespace kwo170n {
    internal sealed class Fda : RjR {
        internal Fda(int code, string message) : base(code, message) {
        }

        /// <summary>
        /// Keeps the underlying exception while reporting this error's own code and message.
        /// </summary>
        internal Fda(Exception innerException, int code, string message) : base(innerException, code, message) {
        }

        /// <summary>
        /// Nested holder pairing u and t; both fields start null.
        /// </summary>
        internal sealed class M {
            // Fields
            internal ZC u;
            internal vj t;
        }
    }
}
