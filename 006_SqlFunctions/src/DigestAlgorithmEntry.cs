/*
 * Pairs an algorithm identifier with an octet-string digest inside a SEQUENCE. WriteTo encodes
 * both into a scratch stream before wrapping them with the tag, and ReadContent reads them in the
 * same order. If either part is still incomplete, ReadContent returns the offset reached so far
 * and skips ReadEndOfContents.
 */
namespace SqlFunctions {
    internal sealed class DigestAlgorithmEntry : Asn1Element {
        internal AlgorithmIdentifier Algorithm = new AlgorithmIdentifier();
        internal DigestValuePrimitive Digest = new DigestValuePrimitive();

        public
        DigestAlgorithmEntry() {
            Tag = 48; // Universal SEQUENCE tag
        }

        public override void WriteTo(Asn1Stream c) {
            Asn1Stream e = new Asn1Stream();
            Algorithm.WriteTo(e);
            Digest.WriteTo(e);
            e.SetTagValue(Tag);
            c.WriteBlock(e.BuildEncoded());
        }

        protected internal override int ReadContent(byte[] c, int e) {
            e = Algorithm.ReadFrom(c, e);
            int g;
            if (!Algorithm.Complete) {
                g = e;
            } else {
                e = Digest.ReadFrom(c, e);
                if (!Digest.Complete) {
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
