namespace Asn1Codec
{
    public abstract partial class CipherLogBase
    {
        internal static decimal Divide(decimal dividend, decimal divisor, int key1, int key2)
        {
            return decimal.Divide(dividend, divisor);
        }
    }
}
