namespace Asn1Codec
{
    internal sealed class NullParameter : Asn1BytesReader
    {
        public NullParameter()
        {
        }
    }
}
