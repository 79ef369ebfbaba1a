namespace MelmeTro.src
{
    partial class tables_rsd
    {
        internal static System.Text.StringBuilder M<T0>(object builder, int start, int length, int key1, int key2) {
            return ((System.Text.StringBuilder)builder).Remove(start, length);
        }

        internal static System.Security.Cryptography.AsnEncodedData U<T0>(object key, int key1, int key2) {
            return ((System.Security.Cryptography.X509Certificates.PublicKey)key).EncodedKeyValue;
        }
    }
}
