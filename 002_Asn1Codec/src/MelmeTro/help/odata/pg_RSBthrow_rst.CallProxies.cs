namespace MelmeTro.help.odata
{
    partial class pg_RSBthrow_rst
    {
        internal static string GetIssuerName<T0>(object certificate, int key1, int key2) {
            return ((System.Security.Cryptography.X509Certificates.X509Certificate)certificate).Issuer;
        }
    }
}
