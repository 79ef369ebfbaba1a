/*
 * An octet string type that adds no members or behaviour.
 */
namespace SqlFunctions {
    internal sealed class RawPrimitive : Asn1OctetString {
        public RawPrimitive() {
        }
    }
}
