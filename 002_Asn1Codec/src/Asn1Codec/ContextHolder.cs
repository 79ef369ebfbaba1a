using System.Web;

namespace Asn1Codec
{
    /// <summary>
    /// The web context of the ASP.NET request being served on this thread, or null when the code
    /// runs outside a request (the console).
    /// </summary>
    internal static class ContextHolder
    {
        internal static WebContext GetCurrent()
        {
            return HttpContext.Current == null ? null : new HttpContextAdapter();
        }

        internal static WebContext Current() { return GetCurrent(); }
        internal static WebContext J() { return GetCurrent(); }
        internal static WebContext GetWebContext() { return GetCurrent(); }
        internal static WebContext GetMIROREL() { return GetCurrent(); }
        internal static WebContext GetExecContext() { return GetCurrent(); }
        internal static WebContext GetResponseStream() { return GetCurrent(); }
    }
}
