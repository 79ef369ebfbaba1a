namespace Asn1Codec
{
    internal static partial class CertificateFileLoader
    {
        internal static byte[] H<T0>(T0 text, int key1, int key2) where T0 : class {
            return System.Convert.FromBase64String((string)(object)text);
        }
    }
}
