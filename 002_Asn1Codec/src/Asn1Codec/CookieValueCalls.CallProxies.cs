namespace Asn1Codec
{
    internal static partial class CookieValueCalls
    {
        /// <summary>Call proxy: the value of a cookie.</summary>
        internal static string c<T0>(T0 cookie, int key1, int key2) where T0 : class {
            return ((System.Web.HttpCookie)(object)cookie).Value;
        }
    }
}
