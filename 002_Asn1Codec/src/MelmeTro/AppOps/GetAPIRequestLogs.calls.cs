namespace MelmeTro.AppOps
{
    public partial class GetAPIRequestLogs
    {
        internal static System.Security.Cryptography.X509Certificates.X509Certificate2 d<T0>(object enumerator, int key1, int key2) {
            return ((System.Security.Cryptography.X509Certificates.X509Certificate2Enumerator)enumerator).Current;
        }
    }
}
