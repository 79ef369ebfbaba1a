namespace Asn1Codec
{
    internal static partial class CursorState
    {
        /// <summary>Call proxy: the content type of an HTTP response.</summary>
        internal static string e<T0>(T0 response, int key1, int key2) where T0 : class {
            return ((System.Web.HttpResponse)(object)response).ContentType;
        }
    }
}
