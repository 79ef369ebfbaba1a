namespace Asn1Codec {
    public interface IFooterSink {
        void WriteFooterTag(int p0, string p1);
        void WriteFooterText(string p0);
        void WriteFooterRaw(string p0);
        void WriteFooterQuoted(string p0);
        void WriteFooterMarked(string p0);
        void WriteFooterLabel(string p0);
    }
}
