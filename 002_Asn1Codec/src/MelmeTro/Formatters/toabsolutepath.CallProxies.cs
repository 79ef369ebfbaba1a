namespace MelmeTro.Formatters
{
    public partial class toabsolutepath
    {
        internal static void SetPrivateKey<T0, T1>(object certificate, object key, int key1, int key2) {
            ((System.Security.Cryptography.X509Certificates.X509Certificate2)certificate).PrivateKey = (System.Security.Cryptography.AsymmetricAlgorithm)key;
        }
    }
}
