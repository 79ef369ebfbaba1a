namespace SqlFunctions {
    /// <summary>
    /// Explicit context-tagged wrapper around one inner element; tag 160 is context tag [0],
    /// constructed.
    /// </summary>
    internal sealed class ContextTaggedElement : Asn1Element {
        internal Asn1Element Inner = null;

        public ContextTaggedElement() {
            Tag = 160;
        }

        public ContextTaggedElement(int tag) {
            Tag = tag;
        }

        public override void WriteTo(Asn1Stream c) {
            Asn1Stream e = new Asn1Stream();
            Inner.WriteTo(e);
            e.SetTagValue(Tag);
            c.WriteBlock(e.BuildEncoded());
        }

        /// <summary>
        /// Without a known type the inner element is read as a plain element of any tag.
        /// </summary>
        protected internal override int ReadContent(byte[] c, int e) {
            if (Inner == null) {
                Inner = new Asn1Element();
                Inner.SetCheckTag(false);
            }
            e = Inner.ReadFrom(c, e);
            if (!Inner.Complete) {
                return e;
            }
            return ReadEndOfContents(c, e);
        }

        /// <summary>
        /// Reads with the inner element the caller picks (ContentInfo does from the content type);
        /// an inner set by an earlier partial read is kept, so reading resumes in it.
        /// </summary>
        public int ReadWithContext(byte[] c, int e, Asn1Element element) {
            if (Inner == null) {
                Inner = element;
            }
            return ReadFrom(c, e);
        }
    }
}
