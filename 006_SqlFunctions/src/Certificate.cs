/*
 * Holds a certificate as a SEQUENCE of the to-be-signed part, the signature algorithm and the
 * signature bit string. WriteTo encodes the three into a scratch stream first and then wraps them
 * with the tag, so the outer header covers all of them. ReadContent reads them in order and
 * returns the offset reached at the first part still incomplete. Only when all three finish does
 * it call ReadEndOfContents.
 */
namespace SqlFunctions {
    internal sealed class Certificate : Asn1Element {
        internal TbsCertificate TbsPart = new TbsCertificate();
        internal AlgorithmBase SignatureAlgorithm = new AlgorithmBase();
        internal Asn1BitString SignatureValue = new Asn1BitString(); // The signature

        public
        Certificate() {
            Tag = 48; // Universal SEQUENCE tag
        }

        public override void WriteTo(Asn1Stream c) {
            Asn1Stream e = new Asn1Stream();
            TbsPart.WriteTo(e);
            SignatureAlgorithm.WriteTo(e);
            SignatureValue.WriteTo(e);
            e.SetTagValue(Tag);
            c.WriteBlock(e.BuildEncoded());
        }

        protected internal override int ReadContent(byte[] c, int e) {
            e = TbsPart.ReadFrom(c, e);
            int g;
            if (!TbsPart.Complete) {
                g = e;
            } else {
                e = SignatureAlgorithm.ReadFrom(c, e);
                if (!SignatureAlgorithm.Complete) {
                    g = e;
                } else {
                    e = SignatureValue.ReadFrom(c, e);
                    if (!SignatureValue.Complete) {
                        g = e;
                    } else {
                        e = ReadEndOfContents(c, e);
                        g = e;
                    }
                }
            }

            return g;
        }
    }
}
