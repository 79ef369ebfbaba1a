namespace Asn1Codec
{
    internal static partial class Skein384
    {
        internal static decimal ToDecimal(long value, char key1, int key2)
        {
            return new decimal(value);
        }
    }
}
