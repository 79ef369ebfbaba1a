/*
 * Models a SEQUENCE of two integers, the modulus then the public exponent, both kept as raw
 * integer bytes. SubjectPublicKeyInfo decodes it from the bit-string payload for one algorithm
 * OID. ReadContent stops and returns the offset reached if either integer is incomplete, so
 * ReadEndOfContents runs only after both are read.
 */
namespace SqlFunctions {
    internal sealed class RsaPublicKey2 : Asn1Element {
        internal Asn1IntegerBytes Modulus = new Asn1IntegerBytes(); // Modulus.
        internal Asn1IntegerBytes PublicExponent = new Asn1IntegerBytes(); // Public exponent.

        public RsaPublicKey2() {
            Tag = 48; // Universal Classification SEQUENCE
        }

        public override void WriteTo(Asn1Stream c) {
            Asn1Stream e = new Asn1Stream();
            Modulus.WriteTo(e);
            PublicExponent.WriteTo(e);
            e.SetTagValue(Tag);
            c.WriteBlock(e.BuildEncoded());
        }

        protected internal override int ReadContent(byte[] c, int e) {
            e = Modulus.ReadFrom(c, e);
            int g;
            if (!Modulus.Complete) {
                g = e;
            } else {
                e = PublicExponent.ReadFrom(c, e);
                if (!PublicExponent.Complete) {
                    g = e;
                } else {
                    e = ReadEndOfContents(c, e);
                    g = e;
                }
            }

            return g;
        }
    }
}
