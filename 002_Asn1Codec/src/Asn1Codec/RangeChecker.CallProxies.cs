using CertificateNative;
using nsoftware.Sys.Internal.Public;

namespace Asn1Codec
{
    internal partial class RangeChecker
    {
        /// <summary>Call proxy: the request of an HTTP context.</summary>
        internal static System.Web.HttpRequest S<T0>(T0 context, int key1, int key2) where T0 : class {
            return ((System.Web.HttpContext)(object)context).Request;
        }

		/// <summary>The bytes of a security buffer.</summary>
		internal static byte[] GetBufferBytes(SecBuffer buffer, int key1, int key2)
		{
			return SchannelHelper.ToByteArray(buffer);
		}
    }
}
