namespace Asn1Codec
{
    internal partial class DistinguishedNameWrapper
    {
        /// <summary>Call proxy: the content length of an HTTP request.</summary>
        internal static int F<T0>(T0 request, int key1, int key2) where T0 : class {
            return ((System.Web.HttpRequest)(object)request).ContentLength;
        }
    }
}
