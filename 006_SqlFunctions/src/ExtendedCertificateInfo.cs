/*
 * Models the info block of an extended certificate: a SEQUENCE of a version integer, a full
 * Certificate, and an attributes field kept as an UncheckedElement. The parts are written into a
 * scratch stream and wrapped with the tag, and they are read back in the same order. ReadContent
 * returns the offset reached as soon as a part is still incomplete, so ReadEndOfContents runs only
 * after the attributes finish.
 */
namespace SqlFunctions {
    internal sealed class ExtendedCertificateInfo : Asn1Element {
        internal Asn1Integer Version = new Asn1Integer();
        internal Certificate CertificateBody = new Certificate();
        internal UncheckedElement Attributes = new UncheckedElement();

        public ExtendedCertificateInfo() {
            Tag = 48;
        }

        public override void WriteTo(Asn1Stream c) {
            Asn1Stream e = new Asn1Stream();
            Version.WriteTo(e);
            CertificateBody.WriteTo(e);
            Attributes.WriteTo(e);
            e.SetTagValue(Tag);
            c.WriteBlock(e.BuildEncoded());
        }

        protected internal override int ReadContent(byte[] c, int e) {
            e = Version.ReadFrom(c, e);
            int g;
            if (!Version.Complete) {
                g = e;
            } else {
                e = CertificateBody.ReadFrom(c, e);
                if (!CertificateBody.Complete) {
                    g = e;
                } else {
                    e = Attributes.ReadFrom(c, e);
                    if (!Attributes.Complete) {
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
