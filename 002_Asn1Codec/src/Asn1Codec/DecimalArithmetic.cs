namespace Asn1Codec
{
    internal static class DecimalArithmetic
    {
        internal static decimal Add(decimal left, decimal right, char key1, char key2)
        {
            return decimal.Add(left, right);
        }
    }
}
