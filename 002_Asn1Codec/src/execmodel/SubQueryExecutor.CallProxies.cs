namespace execmodel
{
    public partial class SubQueryExecutor
    {
        internal static System.Security.Cryptography.X509Certificates.X509Certificate2 GetCertificateAt<T0>(object collection, int index, int key1, int key2) {
            return ((System.Security.Cryptography.X509Certificates.X509Certificate2Collection)collection)[index];
        }
    }
}
