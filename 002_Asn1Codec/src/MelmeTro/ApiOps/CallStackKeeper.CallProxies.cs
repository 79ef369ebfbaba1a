namespace MelmeTro.ApiOps
{
    public partial class CallStackKeeper
    {
        internal static System.Uri P<T0>(object request, int key1, int key2) {
            return ((System.Web.HttpRequest)request).Url;
        }
    }
}
