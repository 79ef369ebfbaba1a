using System.Net;

namespace Ciphers {
    /// <summary>Call proxy: fetch the response of a web request.</summary>
    internal sealed partial class ExtendedCertificate {
        internal static WebResponse FetchResponse<T0>(T0 request, int key1, int key2) where T0 : WebRequest {
            return request.GetResponse();
        }
    }
}
