/*
 * Encodes a SET of AlgorithmIdentifier children under tag 49 and gives the base class
 * AlgorithmIdentifier as the type for decoded children.
 */
namespace SqlFunctions {
    internal sealed class DigestAlgorithmSet : Asn1Constructed {
        public DigestAlgorithmSet() {
            Tag = 49; // Universal SET tag
        }

        public override void WriteTo(Asn1Stream c) {
            Asn1Stream e = new Asn1Stream();
            for (int g = 0; g < Children.C(); g++) {
                // A child of any other type stops the write with error 222 before anything reaches
                // the outer stream c.
                if (!(Children.f(g) is AlgorithmIdentifier)) {
                    throw new AuthException(222, "Type validation error in DigestAlgorithmIdentifiers.");
                }

                ((AlgorithmIdentifier) Children.f(g)).WriteTo(e);
            }

            e.SetTagValue(Tag);
            c.WriteBlock(e.BuildEncoded());
        }

        protected internal override Asn1Element CreateChild() {
            return new AlgorithmIdentifier();
        }
    }
}
