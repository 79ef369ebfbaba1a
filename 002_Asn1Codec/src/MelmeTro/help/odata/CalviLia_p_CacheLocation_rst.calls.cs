namespace MelmeTro.help.odata
{
    partial class CalviLia_p_CacheLocation_rst
    {
        internal static System.IO.Stream l<T0>(object response, int key1, int key2) {
            return ((System.Web.HttpResponse)response).OutputStream;
        }
    }
}
