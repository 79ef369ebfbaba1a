namespace MelmeTro.help.odata
{
    partial class pg_publishlogs_rst
    {
        internal static System.Collections.Specialized.NameValueCollection GetCookieValues<T0>(object cookie, int key1, int key2) {
            return ((System.Web.HttpCookie)cookie).Values;
        }
    }
}
