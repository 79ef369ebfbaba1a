namespace Asn1Codec
{
    public interface IRawSink {
        void WriteRawBytes(byte[] p0, int p1, int p2);
    }
}
