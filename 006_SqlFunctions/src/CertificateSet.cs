/*
 * Encodes a SET of CertificateChoice children: each child is written into a scratch stream, and
 * the result is then wrapped with tag 49. CreateChild hands the base class a new CertificateChoice
 * as the element type for decoded children.
 */
namespace SqlFunctions {
    internal sealed class CertificateSet : Asn1Constructed {
        public CertificateSet() {
            Tag = 49; // Universal SET tag
        }

        public override void WriteTo(Asn1Stream c) {
            Asn1Stream e = new Asn1Stream();

            for (int g = 0; g < Children.C(); g++) {
                if (!(Children.f(g) is Asn1Element)) {
                    throw new AuthException(222, "Type validation error in ExtendedCertificatesAndCertificates.");
                }

                ((CertificateChoice) Children.f(g)).WriteTo(e);
            }

            e.SetTagValue(Tag);
            c.WriteBlock(e.BuildEncoded());
        }

        protected internal override Asn1Element CreateChild() {
            Asn1Element c = new CertificateChoice();
            return c;
        }
    }
}
