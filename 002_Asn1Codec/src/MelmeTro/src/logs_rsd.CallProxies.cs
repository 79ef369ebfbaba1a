namespace MelmeTro.src
{
    partial class logs_rsd
    {
        internal static void SetCookieValue<T0, T1>(object cookie, object value, int key1, int key2) {
            ((System.Web.HttpCookie)cookie).Value = (string)value;
        }
    }
}
