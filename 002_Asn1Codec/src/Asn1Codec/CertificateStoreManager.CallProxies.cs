using System;

namespace Asn1Codec
{
    internal sealed partial class CertificateStoreManager
    {
        /// <summary>Call proxy: sets the status code of an HTTP response.</summary>
        internal static void u<T0>(T0 response, int code, int key1, int key2) where T0 : class {
            ((System.Web.HttpResponse)(object)response).StatusCode = code;
        }

		internal static string FormatTimestamp<T0>(ref DateTime value, T0 format, short key, char check) where T0 : class {
		    return value.ToString((string)(object)format);
		}
    }
}
