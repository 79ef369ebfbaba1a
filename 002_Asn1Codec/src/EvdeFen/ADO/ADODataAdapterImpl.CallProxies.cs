namespace EvdeFen.ADO
{
    public partial class ADODataAdapterImpl
    {
        internal static string Q<T0, T1>(object request, object name, int key1, int key2) {
            return ((System.Web.HttpRequest)request)[(string)name];
        }
    }
}
