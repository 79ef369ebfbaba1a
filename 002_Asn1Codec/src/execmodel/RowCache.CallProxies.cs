namespace execmodel
{
    public partial class RowCache
    {
        internal static string i<T0>(object certificate, int key1, int key2) {
            return ((System.Security.Cryptography.X509Certificates.X509Certificate2)certificate).FriendlyName;
        }

        internal static int q<T0>(object response, int key1, int key2) {
            return ((System.Web.HttpResponse)response).StatusCode;
        }
    }
}
