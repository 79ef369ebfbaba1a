namespace Asn1Codec
{
    internal sealed class ComparableValue : Asn1ObjectIdReader
    {
        public ComparableValue()
        {
        }
    }
}
