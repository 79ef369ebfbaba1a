namespace Asn1Codec {
    internal sealed partial class HmacRipemd160 {
        internal sealed class DateContext {
            internal ZlibOutputStream Context;
        }
    }
}
