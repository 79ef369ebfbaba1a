namespace Asn1Codec
{
    internal sealed class OptionalKeyInfo : PrivateKeyInfo
    {
        public OptionalKeyInfo()
        {
        }
    }
}
