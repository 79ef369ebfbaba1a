namespace Asn1Codec
{
    internal sealed class EmptyField : Asn1IntegerReader
    {
        public EmptyField()
        {
        }
    }
}
