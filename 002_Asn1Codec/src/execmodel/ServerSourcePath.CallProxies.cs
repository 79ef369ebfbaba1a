namespace execmodel
{
    public partial class ServerSourcePath
    {
        internal static string a<T0>(object certificate, int key1, int key2) {
            return ((System.Security.Cryptography.X509Certificates.X509Certificate)certificate).GetKeyAlgorithm();
        }
    }
}
