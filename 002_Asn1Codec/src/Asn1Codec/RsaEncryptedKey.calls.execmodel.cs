namespace Asn1Codec
{
    internal sealed partial class RsaEncryptedKey
    {
        internal static System.IFormatProvider GetDefaultFormatProvider()
        {
            return System.Globalization.CultureInfo.InvariantCulture;
        }
    }
}
