namespace MelmeTro.BeldeVio
{
    public partial class DataServices
    {
        /// <summary>Call proxy: the user of an HTTP context.</summary>
        internal static System.Security.Principal.IPrincipal X<T0>(T0 context, int key1, int key2) where T0 : class {
            return ((System.Web.HttpContext)(object)context).User;
        }
    }
}
