namespace Asn1Codec
{
    internal sealed partial class BerCodec
    {
        internal static bool CompareValues(decimal left, decimal right, int key1, int key2)
        {
            return left < right;
        }
    }
}
