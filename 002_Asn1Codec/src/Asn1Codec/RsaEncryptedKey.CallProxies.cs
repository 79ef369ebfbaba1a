namespace Asn1Codec
{
    internal sealed partial class RsaEncryptedKey
    {
        internal static System.Globalization.CultureInfo s(int key1, char key2) {
            return System.Globalization.CultureInfo.InvariantCulture;
        }

        internal static System.IFormatProvider GetDefaultFormatProvider()
        {
            return System.Globalization.CultureInfo.InvariantCulture;
        }
    }
}
