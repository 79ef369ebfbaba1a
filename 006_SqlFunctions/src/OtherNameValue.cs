/*
 * Models an other-name entry: a SEQUENCE of a type OID followed by a [0]-wrapped value. The OID
 * picks the inner type used to read the value: a UTF-8 string for one OID, and an octet string for
 * another. For any other OID, the value is read as an octet string whose tag check is turned off.
 * GeneralName extracts the UTF-8 value as text for the first OID.
 */
namespace SqlFunctions {
    internal sealed class OtherNameValue : Asn1Element {
        internal Asn1ObjectIdentifier TypeId = new Asn1ObjectIdentifier(); // The OID

        /// <summary>
        /// The [0] wrapper around the value; GeneralName reads Value.Inner.Content for the first
        /// OID.
        /// </summary>
        internal ContextTaggedElement Value = new ContextTaggedElement(160);
        public
        OtherNameValue() {
            Tag = 48; // Universal SEQUENCE tag
        }

        public override void WriteTo(Asn1Stream c) {
            Asn1Stream e = new Asn1Stream();
            TypeId.WriteTo(e);
            Value.WriteTo(e);
            e.SetTagValue(Tag);
            c.WriteBlock(e.BuildEncoded());
        }

        protected internal override int ReadContent(byte[] c, int e) {
            e = TypeId.ReadFrom(c, e);
            int n;
            if (!TypeId.Complete) {
                n = e;
            } else {
                // Two identifiers decode the value; any other has its value read as it stands,
                // so decoding goes on after it.
                if (TypeId.Oid.Equals("1.3.6.1.4.1.311.20.2.3")) {
                    e = Value.ReadWithContext(c, e, new Asn1Utf8String());
                    // In every branch, an incomplete value returns at once and skips
                    // ReadEndOfContents.
                    if (!Value.Complete) {
                        return e;
                    }
                } else if (TypeId.Oid.Equals("1.3.6.1.4.1.311.25.1")) {
                    e = Value.ReadWithContext(c, e, new Asn1OctetString());
                    if (!Value.Complete) {
                        return e;
                    }
                } else {
                    Asn1OctetString other = new Asn1OctetString();
                    other.SetCheckTag(false);
                    e = Value.ReadWithContext(c, e, other);
                    if (!Value.Complete) {
                        return e;
                    }
                }

                e = ReadEndOfContents(c, e);
                n = e;
            }

            return n;
        }
    }
}
