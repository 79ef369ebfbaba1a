namespace Asn1Codec
{
    internal sealed class NativeStructHeader : PrivateKeyInfo
    {
        public NativeStructHeader()
        {
        }
    }
}
