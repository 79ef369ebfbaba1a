/*
 * Wraps the ASP.NET request context of the current thread behind facade interfaces. HttpFacade
 * hands out an HttpContextFacade only when a current context exists. That facade builds new
 * request, response and session wrappers each time one is asked for, all over the context captured
 * at construction.
 */
using System;
using System.Text;
using System.Security.Principal;
using System.Web;
using System.Security.Cryptography;
using MelmeTro;
using MelmeTro.AppOps;
using Enc = System.Text.Encoding;
using MelmeTro.BeldeVio;


namespace MelmeTro {
internal static class HttpFacade {

    /// <summary>
    /// Touching Request throws when the request is not available in the current context, so the
    /// catch leaves the result null rather than returning a facade that would fail later.
    /// </summary>
    public static IHttpContextFacade GetContextAdapter() {
        IHttpContextFacade facade = null;
        if (HttpContext.Current != null) {
            try {
                var request = HttpContext.Current.Request;
                facade = new HttpContextFacade();
            } catch (Exception) {
            }
        }
        return facade;
    }

    /// <summary>
    /// Unlike GetContextAdapter, this checks only that a context exists and does not test whether
    /// the request is usable.
    /// </summary>
    public static IHttpContextFacade GetContext() {
        return HttpContext.Current != null ? new HttpContextFacade() : null;
    }
}

internal class HttpContextFacade : IHttpContextFacade
{

    private HttpContext _context;

    internal HttpContext _getContext()
    {
        return this._context;
    }

    public HttpContextFacade()
    {
        // Captures the context once, so the facade keeps referring to this request even if used
        // where HttpContext.Current has changed.
        this._context = HttpContext.Current;
    }

    public String AuthType
    {
        get { return this._getContext().User.Identity.AuthenticationType; }
    }

    public IHttpRequestFacade Request
    {
        get { return new HttpRequestFacade(this._getContext().Request);}
    }

    public IHttpResponseFacade Response
    {
        get { return new HttpResponseFacade(this._getContext().Response);}
    }

    public IHttpSessionFacade Session
    {
        get { return new HttpSessionFacade(this._context);}
    }

    public String User
    {
        get
        {
            // Returns null when there is no principal or no identity, instead of throwing.
            return this._getContext().User != null && this._getContext().User.Identity != null
            ? this._getContext().User.Identity.Name
            : null;
        }
    }

    public Boolean IsSecureConnection
    {
        get { return this._getContext().Request.IsSecureConnection; }
    }

    public Boolean IsInRole(String r)
    {
        return this._getContext().User != null ? this._getContext().User.IsInRole(r) : false;
    }

    public String Map(String T)
    {
        // Resolves a virtual path such as "~/data" to a physical path on the server.
        return this._getContext().Server.MapPath(T);
    }
} // HttpContextFacade
}
