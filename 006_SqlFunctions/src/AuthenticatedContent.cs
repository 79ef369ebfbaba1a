/*
 * Models a SEQUENCE of a version integer, an AnyParameters field and a nested ContentInfo, encoded
 * and decoded in that fixed order. ContentInfo builds it for one content-type OID and hands on its
 * byte sink. Decoding stops at the first field left incomplete and returns that offset, so
 * ReadEndOfContents runs only after all three are read.
 */
namespace SqlFunctions {
    internal sealed class AuthenticatedContent : Asn1Element {
        internal Asn1Integer Version = new Asn1Integer();
        internal AnyParameters Parameters = new AnyParameters();
        internal ContentInfo Content2 = new ContentInfo();

        public AuthenticatedContent() {
            Tag = 48;
        }

        public
        AuthenticatedContent(IByteSink c) {
            Tag = 48;
            // The sink goes to the nested ContentInfo, so that ContentInfo can pass it on to
            // whatever inner content it builds.
            Content2 = new ContentInfo(c);
        }

        public override void WriteTo(Asn1Stream c) {
            Asn1Stream e = new Asn1Stream();
            Version.WriteTo(e);
            Parameters.WriteTo(e);
            Content2.WriteTo(e);
            e.SetTagValue(Tag);
            c.WriteBlock(e.BuildEncoded());
        }

        protected internal override int ReadContent(byte[] c, int e) {
            e = Version.ReadFrom(c, e);
            int g;
            if (!Version.Complete) {
                g = e;
            } else {
                e = Parameters.ReadFrom(c, e);
                if (!Parameters.Complete) {
                    g = e;
                } else {
                    e = Content2.ReadFrom(c, e);
                    if (!Content2.Complete) {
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
