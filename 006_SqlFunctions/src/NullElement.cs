/*
 * An octet string type with no additions; SignerInfo reads its trailing field with it.
 */
namespace SqlFunctions {
    internal sealed class NullElement : Asn1OctetString {
        public NullElement() {
        }
    }
}
