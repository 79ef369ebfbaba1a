namespace Asn1Codec
{
    internal sealed class NativeStructHeader : SubjectPublicKeyCoder
    {
        public NativeStructHeader()
        {
        }
    }
}
