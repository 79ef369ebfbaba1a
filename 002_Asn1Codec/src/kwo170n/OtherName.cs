/*
 * Encodes and decodes an identifier followed by an explicitly tagged value, choosing the inner
 * value type from the identifier read first. GF writes TypeId and then Value. Yc must decode
 * TypeId before Value, because TypeId.R selects the element passed to Value.a.
 */
#pragma warning disable

namespace kwo170n {
    internal sealed class OtherName : BerElement {
        internal ObjectIdentifierElement TypeId = new ObjectIdentifierElement();
        internal ExplicitTaggedElement Value = new ExplicitTaggedElement(160);
        public OtherName() {
            x = 48;
        }
        public override void GF(BerEncodingBuffer output) {
            BerEncodingBuffer content = new BerEncodingBuffer();
            this.TypeId.GF(content);
            Value.GF(content);
            content.Hc(x);
            output.HY(content.Jt());
        }
        protected internal override int Yc(byte[] data, int offset) {
            offset = this.TypeId.Ye(data, offset);
            if (!this.TypeId.P) {
                return offset;
            }
            // The first identifier gets a Utf8StringElement and the second an OctetString;
            // GeneralName later reads the first one's bytes back as text.
            if (StringEqualsProxy.Q<string, string>(this.TypeId.R, "1.3.6.1.4.1.311.20.2.3", 1016, 962)) {
                offset = Value.a(data, offset, new Utf8StringElement());
                if (!Value.P) {
                    return offset;
                }
            } else if (StringEqualsProxy.Q<string, string>(this.TypeId.R, "1.3.6.1.4.1.311.25.1", 470, 492)) {
                offset = Value.a(data, offset, new OctetString());
                if (!Value.P) {
                    return offset;
                }
            } else {
                // Any other identifier has its value read as it stands, so decoding goes on after it.
                BerElement other = new OctetString();
                // B(false) is applied only to this fallback element; the two known identifiers use
                // their elements as constructed.
                other.B(false);
                offset = Value.a(data, offset, other);
                if (!Value.P) {
                    return offset;
                }
            }
            return this.E(data, offset);
        }
    }
}
