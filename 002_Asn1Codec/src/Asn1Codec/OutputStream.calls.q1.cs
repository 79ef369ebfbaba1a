namespace Asn1Codec
{
    internal partial class OutputStream
    {
        public void y() { this.Close(); }
    }
}
