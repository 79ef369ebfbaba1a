namespace Asn1Codec
{
    internal static class DecimalPredicates
    {
        internal static bool GreaterThan(decimal left, decimal right, int key1, char key2)
        {
            return left > right;
        }
    }
}
