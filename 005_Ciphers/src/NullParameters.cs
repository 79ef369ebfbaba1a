namespace Ciphers
{
    internal sealed class NullParameters : Asn1ObjectIdElement
    {
    }
}
