namespace MelmeTro.TimerOps
{
    public partial class List
    {
        internal static string GetCertificateSubject<T0>(object certificate, int key1, int key2) {
            return ((System.Security.Cryptography.X509Certificates.X509Certificate)certificate).Subject;
        }
    }
}
