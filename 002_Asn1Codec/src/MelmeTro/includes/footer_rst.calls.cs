namespace MelmeTro.includes
{
    partial class footer_rst
    {
        internal static void s<T0, T1>(object response, object cookie, int key1, int key2) {
            ((System.Web.HttpResponse)response).SetCookie((System.Web.HttpCookie)cookie);
        }
    }
}
