namespace Asn1Codec
{
    internal partial class MultiStatusHandler
    {
        /// <summary>Call proxy: the server utility of an HTTP context.</summary>
        internal static System.Web.HttpServerUtility M<T0>(T0 context, int key1, int key2) where T0 : class {
            return ((System.Web.HttpContext)(object)context).Server;
        }
    }
}
