namespace Asn1Codec {
    public interface IBaseSink {
        void WriteBase(string p0);
        void WriteBaseBinary(byte[] p0, string p1, string p2, string p3, bool[] p4);
    }
}
