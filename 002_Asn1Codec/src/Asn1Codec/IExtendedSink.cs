namespace Asn1Codec {
    public interface IExtendedSink : IBaseSink {
        void WriteExtTag(int p0, string p1);
        void WriteExtNamed(string p0, int p1, string p2);
        void WriteExtBytes(byte[] p0, bool p1);
        void WriteExtKey(int p0, string p1);
        void WriteExtValue(int p0, string p1);
        void FlushExt();
    }
}
