namespace Asn1Codec
{
    internal partial class IcmpSocket
    {
        /// <summary>Call proxy: the content encoding of an HTTP request.</summary>
        internal static System.Text.Encoding k<T0>(T0 request, int key1, int key2) where T0 : class {
            return ((System.Web.HttpRequest)(object)request).ContentEncoding;
        }
    }
}
