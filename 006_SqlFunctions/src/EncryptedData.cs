/*
 * Models a SEQUENCE of a version integer and an encrypted-content element, written and read in
 * that order. ContentInfo builds it without a byte sink for one content-type OID. ReadContent
 * returns early with the current offset while either part is incomplete, and calls
 * ReadEndOfContents only once both are done.
 */
namespace SqlFunctions {
    internal sealed class EncryptedData : Asn1Element {
        internal Asn1Integer Version = new Asn1Integer();
        internal EncryptedContentInfoElement EncryptedContent = new EncryptedContentInfoElement();

        public EncryptedData() {
            Tag = 48;
        }

        public override void WriteTo(Asn1Stream c) {
            Asn1Stream e = new Asn1Stream();
            Version.WriteTo(e);
            this.EncryptedContent.WriteTo(e);
            e.SetTagValue(Tag);
            c.WriteBlock(e.BuildEncoded());
        }

        protected internal override int ReadContent(byte[] c, int e) {
            e = Version.ReadFrom(c, e);
            int g;
            if (!Version.Complete) {
                g = e;
            } else {
                e = this.EncryptedContent.ReadFrom(c, e);
                if (!this.EncryptedContent.Complete) {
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
