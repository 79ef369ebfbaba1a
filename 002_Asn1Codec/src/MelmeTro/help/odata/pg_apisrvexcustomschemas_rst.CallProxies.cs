namespace MelmeTro.help.odata
{
    partial class pg_apisrvexcustomschemas_rst
    {
        internal static System.Web.HttpCookieCollection GetCookies<T0>(object request, int key1, int key2) {
            return ((System.Web.HttpRequest)request).Cookies;
        }

        internal static System.Web.HttpCookieCollection a<T0>(object request, int key1, int key2) {
            return ((System.Web.HttpRequest)request).Cookies;
        }
    }
}
