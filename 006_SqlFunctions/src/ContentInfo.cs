/*
 * Models a SEQUENCE of a content-type OID and an optional [0]-wrapped content whose type is picked
 * from that OID. Decoding reads the OID and decides whether content follows. If it does, the
 * content is read through the wrapper into a new EnvelopedData, SignedData, DataContentInfo,
 * AuthenticatedContent or EncryptedData, and an unknown OID throws 224. The constructor's sink is
 * passed to each of these except EncryptedData. Writing emits the wrapper only when it is marked
 * definite.
 */
namespace SqlFunctions {
    internal sealed class ContentInfo : Asn1Element {
        private IByteSink sink;

        internal ContentTypeIdentifier ContentType = new ContentTypeIdentifier();

        internal ContextTaggedElement Content3 = new ContextTaggedElement(160);

        public ContentInfo() {
            Tag = 48; // Universal Classification SEQUENCE
        }

        public ContentInfo(IByteSink c) {
            this.sink = c;
            Tag = 48; // Universal Classification SEQUENCE
        }

        public override void WriteTo(Asn1Stream c) {
            Asn1Stream e = new Asn1Stream();
            ContentType.WriteTo(e);
            if (Content3.IsDefinite()) {
                Content3.WriteTo(e);
            }
            e.SetTagValue(Tag);
            c.WriteBlock(e.BuildEncoded());
        }

        protected internal override int ReadContent(byte[] c, int e) {
            e = ContentType.ReadFrom(c, e);
            int g;
            if (!ContentType.Complete) {
                g = e;
            } else {
                // Counts the bytes the OID took. In a definite-length sequence, if they fill the
                // whole content length, no [0] content can follow. For example, an OID with header
                // 2 and content 9 in a sequence of content length 11 gives 11 >= 11, so the
                // content is marked absent.
                int n = ContentType.HeaderLength + ContentType.ContentLength;
                // In an indefinite-length sequence, two zero bytes right after the OID mean there
                // is no content. With fewer than two bytes left, the offset is returned unchanged.
                if (Indefinite) {
                    if (e + 1 >= c.Length) {
                        return e;
                    }

                    if (ReadByteAt(c, e) == 0 && ReadByteAt(c, e + 1) == 0) {
                        Content3.SetDefinite(false);
                    }
                } else if (n >= ContentLength) {
                    Content3.SetDefinite(false);
                }

                if (Content3.IsDefinite()) {
                    if (ContentType.Oid.Equals("1.2.840.113549.1.7.3")) {
                        e = Content3.ReadWithContext(c, e, new EnvelopedData(this.sink));
                    } else if (ContentType.Oid.Equals("1.2.840.113549.1.7.2")) {
                        e = Content3.ReadWithContext(c, e, new SignedData(this.sink));
                    } else if (ContentType.Oid.Equals("1.2.840.113549.1.7.1")) {
                        e = Content3.ReadWithContext(c, e, new DataContentInfo(this.sink));
                    } else if (ContentType.Oid.Equals("1.2.840.113549.1.9.16.1.9")) {
                        e = Content3.ReadWithContext(c, e, new AuthenticatedContent(this.sink));
                    } else if (ContentType.Oid.Equals("1.2.840.113549.1.7.6")) {
                        e = Content3.ReadWithContext(c, e, new EncryptedData());
                    } else {
                        throw new AuthException(224,
                            "Unrecognized Content-Type object identifier " + ContentType.Oid);
                    }
                }

                if (Content3.IsDefinite() && !Content3.Complete) {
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
