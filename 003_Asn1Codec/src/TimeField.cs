namespace Asn1Codec
{
    internal sealed class TimeField : Asn1StatusWriter
    {
        public TimeField()
        {
        }
    }
}
