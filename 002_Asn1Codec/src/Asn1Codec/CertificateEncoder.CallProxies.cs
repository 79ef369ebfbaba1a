namespace Asn1Codec
{
    internal partial class CertificateEncoder
    {
        internal static object GetInvariantFormat(int key1, char key2) {
            return System.Globalization.CultureInfo.InvariantCulture;
        }
    }
}
