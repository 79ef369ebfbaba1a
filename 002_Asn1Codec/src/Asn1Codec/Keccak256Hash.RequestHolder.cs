namespace Asn1Codec
{
    internal sealed partial class Keccak256Hash
    {
        internal sealed class RequestHolder
        {
            internal StreamAdapter Request;
            internal RequestHolder() { }
        }
    }
}
