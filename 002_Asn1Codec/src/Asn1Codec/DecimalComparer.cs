namespace Asn1Codec
{
    internal static class DecimalComparer
    {
        internal static int Compare(decimal left, decimal right, int key1, int key2)
        {
            return decimal.Compare(left, right);
        }
    }
}
