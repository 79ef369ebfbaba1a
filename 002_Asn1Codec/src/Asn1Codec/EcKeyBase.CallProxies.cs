using System;

namespace Asn1Codec
{
    internal partial class EcKeyBase
    {
        /// <summary>Call proxy: the path of a system special folder.</summary>
        internal static object GetSpecialFolderPath(Environment.SpecialFolder folder, char key1, int key2) {
            return Environment.GetFolderPath(folder);
        }

        /// <summary>Call proxy: whether the client of an HTTP response is still connected.</summary>
        internal static bool y<T0>(T0 response, int key1, int key2) where T0 : class {
            return ((System.Web.HttpResponse)(object)response).IsClientConnected;
        }
    }
}
