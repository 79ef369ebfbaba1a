#pragma warning disable

namespace kwo170n {
    /// <summary>
    /// SEQUENCE of algorithm, content and data, decoded and encoded in that fixed order: the CMS
    /// CompressedData (1.2.840.113549.1.9.16.1.9) of APIServer.Cms.ContentInfo (version, compression
    /// algorithm, encapsulated content, whose bytes go to the sink).
    /// </summary>
    internal sealed class AlgorithmContentSequence : BerElement {
        internal VersionNumberElement Algorithm = new VersionNumberElement();
        internal ContentObject Content = new ContentObject();
        internal APIServer.Cms.ContentInfo Data = new APIServer.Cms.ContentInfo();
        public AlgorithmContentSequence() {
            x = 48;
        }
        /// <summary>
        /// Same as the default constructor but the data member is built from the given source.
        /// </summary>
        public AlgorithmContentSequence(IContentSink source) {
            x = 48;
            this.Data = new APIServer.Cms.ContentInfo(source);
        }
        public override void GF(BerEncodingBuffer output) {
            BerEncodingBuffer content = new BerEncodingBuffer();
            Algorithm.GF(content);
            Content.GF(content);
            this.Data.GF(content);
            content.Hc(x);
            output.HY(content.Jt());
        }
        /// <summary>
        /// Member order here must match GF, or data written by GF will not read back.
        /// </summary>
        protected internal override int Yc(byte[] data, int offset) {
            offset = Algorithm.Ye(data, offset);
            if (!Algorithm.P) {
                return offset;
            }
            offset = Content.Ye(data, offset);
            if (!Content.P) {
                return offset;
            }
            offset = this.Data.Ye(data, offset);
            if (!this.Data.P) {
                return offset;
            }
            return this.E(data, offset);
        }
    }
}
