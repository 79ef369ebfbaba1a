/*
 * Sends each message to the optional iM instance under the "Debug" tag, and drops it when none is
 * set.
 */
using System.Diagnostics;
using System.Management;

namespace kwo170n {
    internal sealed class DebugLogger : npg {
        internal iM logger = null;
        internal DebugLogger( iM b ) {
            this.logger = b;
        }
        public void to(string b) {
            // A null logger turns each call into a silent no-op.
            if (this.logger != null) {
                this.logger.lo("Debug", b);
            }
        }
    }
}
