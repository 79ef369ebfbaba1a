/*
 * Models a SEQUENCE of two UTC times, the start and then the end of the period. WriteTo encodes
 * them into a scratch stream before wrapping them with the tag. ReadContent reads them in that
 * order and returns the current offset if either is incomplete, calling ReadEndOfContents only
 * once both are done.
 */
namespace SqlFunctions {
    internal sealed class ValidityPeriod : Asn1Element {
        internal Asn1UtcTime NotBefore = new Asn1UtcTime();
        internal Asn1UtcTime NotAfter = new Asn1UtcTime();

        public ValidityPeriod() {
            Tag = 48; // Universal Classification SEQUENCE
        }

        public override void WriteTo(Asn1Stream c) {
            Asn1Stream e = new Asn1Stream();
            NotBefore.WriteTo(e);
            NotAfter.WriteTo(e);
            e.SetTagValue(Tag);
            c.WriteBlock(e.BuildEncoded());
        }

        protected internal override int ReadContent(byte[] c, int e) {
            e = NotBefore.ReadFrom(c, e);
            int g;
            if (!NotBefore.Complete) {
                g = e;
            } else {
                e = NotAfter.ReadFrom(c, e);
                if (!NotAfter.Complete) {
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
