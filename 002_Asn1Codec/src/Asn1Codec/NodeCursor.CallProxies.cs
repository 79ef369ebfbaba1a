namespace Asn1Codec
{
    internal partial class NodeCursor
    {
        /// <summary>Call proxy: the cookie of the given name, or null.</summary>
        internal static object R<T0, T1>(T1 cookies, T0 name, int key1, int key2) where T0 : class where T1 : class {
            return ((System.Web.HttpCookieCollection)(object)cookies).Get((string)(object)name);
        }
    }
}
