namespace Asn1Codec
{
    internal sealed partial class RsaKeyFactory
    {
        internal static long ConvertToLong(long value, char key1, int key2)
        {
            return System.Convert.ToInt64(value);
        }
    }
}
