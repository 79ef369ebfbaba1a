namespace MelmeTro.AppOps
{
    public partial class BuildConnectionString
    {
        internal static System.Web.HttpApplicationState b<T0>(object context, int key1, int key2) {
            return ((System.Web.HttpContext)context).Application;
        }
    }
}
