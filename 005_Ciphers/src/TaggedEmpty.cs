namespace Ciphers
{
    internal sealed class TaggedEmpty : Asn1BitStringElement
    {
    }
}
