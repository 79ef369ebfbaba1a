namespace Asn1Codec
{
    public partial class OutputStream
    {
        public void y() { this.Close(); }
    }
}
