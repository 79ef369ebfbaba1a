/*
 * A sealed OctetString that adds nothing beyond an empty constructor.
 */
#pragma warning disable

namespace kwo170n {
    internal sealed class RawOctetString : OctetString {
        public RawOctetString() {
        }
    }
}
