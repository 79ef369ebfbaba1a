namespace Asn1Codec
{
    internal sealed class OptionalKeyInfo : SubjectPublicKeyCoder
    {
        public OptionalKeyInfo()
        {
        }
    }
}
