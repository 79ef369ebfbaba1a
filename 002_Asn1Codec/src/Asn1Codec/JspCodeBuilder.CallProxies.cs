namespace Asn1Codec
{
    internal sealed partial class JspCodeBuilder
    {
        internal static int ConvertToInt(decimal value, int key1, int key2)
        {
            return decimal.ToInt32(value);
        }
    }
}
