namespace Asn1Codec
{
    public partial class CacheChecker
    {
        internal sealed partial class CacheRecord
        {
            internal static long ParseInteger<T0>(T0 text, System.Globalization.NumberStyles style, int key1, int key2) where T0 : class {
                return long.Parse((string)(object)text, style);
            }
        }

        /// <summary>Call proxy: the HTTP method of a request (its callers compare it with "post" and "options").</summary>
        internal static string F<T0>(T0 request, int key1, int key2) where T0 : class {
            return ((System.Web.HttpRequest)(object)request).HttpMethod;
        }
    }
}
