namespace Asn1Codec
{
    internal sealed class PasswordMaskField : Asn1BytesReader
    {
        public PasswordMaskField()
        {
            ExpectedTag = 160;
        }
    }
}
