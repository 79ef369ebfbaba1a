/*
 * Holds an extended certificate as a SEQUENCE of its info block, a NullParameters field and a
 * signature bit string. CertificateChoice creates it when the leading byte is 160. WriteTo encodes
 * the three parts into a scratch stream and wraps them with the tag. ReadContent reads them in the
 * same order and stops at the first incomplete part, returning its offset, so ReadEndOfContents
 * runs only after the signature completes.
 */
namespace SqlFunctions {
    internal sealed class ExtendedCertificate : Asn1Element {
        internal ExtendedCertificateInfo Info = new ExtendedCertificateInfo();
        internal NullParameters Parameters = new NullParameters();
        internal Asn1BitString Signature = new Asn1BitString(); // The signature

        public ExtendedCertificate() {
            Tag = 48;
        }

        public override void WriteTo(Asn1Stream c) {
            Asn1Stream e = new Asn1Stream();
            Info.WriteTo(e);
            Parameters.WriteTo(e);
            Signature.WriteTo(e);
            e.SetTagValue(Tag);
            c.WriteBlock(e.BuildEncoded());
        }

        protected internal override int ReadContent(byte[] c, int e) {
            e = Info.ReadFrom(c, e);
            int g;
            if (!Info.Complete) {
                g = e;
            } else {
                e = Parameters.ReadFrom(c, e);
                if (!Parameters.Complete) {
                    g = e;
                } else {
                    e = Signature.ReadFrom(c, e);
                    if (!Signature.Complete) {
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
