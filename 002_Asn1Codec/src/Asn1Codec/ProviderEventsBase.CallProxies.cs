namespace Asn1Codec
{
    public partial class ProviderEventsBase
    {
        /// <summary>Call proxy: the name of a cookie.</summary>
        internal static string N<T0>(T0 cookie, int key1, int key2) where T0 : class {
            return ((System.Web.HttpCookie)(object)cookie).Name;
        }
    }
}
