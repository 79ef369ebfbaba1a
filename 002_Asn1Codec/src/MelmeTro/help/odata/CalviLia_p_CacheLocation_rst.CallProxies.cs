namespace MelmeTro.help.odata
{
    partial class CalviLia_p_CacheLocation_rst
    {
        internal static System.IO.Stream l<T0>(object response, int key1, int key2) {
            return ((System.Web.HttpResponse)response).OutputStream;
        }

        /// <summary>Call proxy: the name of a domain controller of the domain given, or of this computer's domain for null.</summary>
        internal static string LookupDefaultDc(string domain, int key1, int key2) {
            if (((key1 ^ key2) - 106) == 0) {
                System.DirectoryServices.ActiveDirectory.DirectoryContext context = domain == null
                    ? new System.DirectoryServices.ActiveDirectory.DirectoryContext(System.DirectoryServices.ActiveDirectory.DirectoryContextType.Domain)
                    : new System.DirectoryServices.ActiveDirectory.DirectoryContext(System.DirectoryServices.ActiveDirectory.DirectoryContextType.Domain, domain);
                return System.DirectoryServices.ActiveDirectory.DomainController.FindOne(context).Name;
            }
            return null;
        }
    }
}
