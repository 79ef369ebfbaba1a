namespace Asn1Codec
{
    public partial class OutputStream
    {
        public void A(byte[] buffer, int offset, int count) { this.Write(buffer, offset, count); }
    }
}
