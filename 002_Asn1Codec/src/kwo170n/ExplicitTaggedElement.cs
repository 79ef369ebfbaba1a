namespace kwo170n {
    /// <summary>
    /// Explicit context-tagged wrapper around one inner element (b); tag 160 is context tag [0],
    /// constructed. Written from its callers (GeneralName, OtherName, the PKCS#7 holders), as the
    /// twin 006 SqlFunctions.ContextTaggedElement does it on its own element base.
    /// </summary>
    internal sealed class ExplicitTaggedElement : BerElement {
        internal BerElement b = null;

        public ExplicitTaggedElement() {
            x = 160;
        }

        public ExplicitTaggedElement(int tag) {
            x = tag;
        }

        public override void GF(BerEncodingBuffer output) {
            BerEncodingBuffer content = new BerEncodingBuffer();
            b.GF(content);
            content.Hc(x);
            output.HY(content.Jt());
        }

        /// <summary>
        /// Without a known type the inner element is read as a plain element of any tag.
        /// </summary>
        protected internal override int Yc(byte[] data, int offset) {
            if (b == null) {
                b = new BerElement();
                b.B(false);
            }
            offset = b.Ye(data, offset);
            if (!b.P) {
                return offset;
            }
            return E(data, offset);
        }

        /// <summary>
        /// Reads with the inner element the caller picks from the content type; an inner set by an
        /// earlier partial read is kept, so reading resumes in it.
        /// </summary>
        public int a(byte[] data, int offset, BerElement element) {
            if (b == null) {
                b = element;
            }
            return Ye(data, offset);
        }
    }
}
