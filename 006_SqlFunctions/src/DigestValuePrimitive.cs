/*
 * An octet string type with no additions that holds the digest in DigestAlgorithmEntry.
 */
namespace SqlFunctions {
    internal sealed class DigestValuePrimitive : Asn1OctetString {
        public DigestValuePrimitive() {
        }
    }
}
