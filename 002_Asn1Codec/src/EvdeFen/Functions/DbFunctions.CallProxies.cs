namespace EvdeFen.Functions
{
    public partial class DbFunctions
    {
        internal static byte[] GetCertificateData<T0>(object certificate, int key1, int key2) {
            return ((System.Security.Cryptography.X509Certificates.X509Certificate)certificate).GetRawCertData();
        }
    }
}
