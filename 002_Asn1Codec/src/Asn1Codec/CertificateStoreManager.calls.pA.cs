namespace Asn1Codec
{
    internal partial class CertificateStoreManager
    {
        /// <summary>Call proxy: sets the status code of an HTTP response.</summary>
        internal static void u<T0>(T0 response, int code, int key1, int key2) where T0 : class {
            ((System.Web.HttpResponse)(object)response).StatusCode = code;
        }
    }
}
