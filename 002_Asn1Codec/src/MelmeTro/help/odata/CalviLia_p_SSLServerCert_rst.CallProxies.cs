namespace MelmeTro.help.odata
{
    internal static partial class CalviLia_p_SSLServerCert_rst
    {
        /// <summary>Call proxy: the query part of a URI, with its leading '?'.</summary>
        internal static string GetUriPart<T0>(T0 uri, int key1, int key2) where T0 : System.Uri {
            return uri.Query;
        }
    }
}
