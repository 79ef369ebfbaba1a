namespace Asn1Codec {

    internal sealed partial class NotEqualsTag {
        internal sealed class ContextHolder {
            internal DynamicTree nodeInfo;

            internal ContextHolder() {
            }
        }
    }
}
