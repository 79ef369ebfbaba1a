namespace Asn1Codec {
    internal sealed partial class HmacRipemd160 {
        internal static bool IsBefore(System.DateTime date, System.DateTime bound, char key1, int key2) {
            return date < bound;
        }
    }
}
