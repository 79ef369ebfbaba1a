namespace Asn1Codec
{
    internal partial class RsaPrivateKeySpec
    {
        /// <summary>Call proxy: the integer the text writes in the radix (16: hex digits).</summary>
        internal static int ParseInteger<T0>(T0 text, int radix, char key1, int key2)
        {
            return System.Convert.ToInt32((string)(object)text, radix);
        }
    }
}
