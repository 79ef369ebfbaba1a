using System;
using System.Web;
using Asn1Codec;

namespace MelmeTro
{
  /// <summary>What the ASP.NET hosts (MIRORELDataCollection, MIRORELData, MIRORELTemplate) call on the engine.</summary>
  public partial class MIRORELEngine
  {
    /// <summary>Takes the inputs from the request's query, form and body, as the runtime parses them.</summary>
    public void SetInput(HttpRequest request)
    {
      SetUp();
      // The request's web items: its headers (what is set on it, Content-Type, ..., goes to the
      // response's headers), the request (server variables, form fields, user), the response
      // (status, redirect, ...), the request's cookies, session and profile, the script's log, the
      // runtime's own (the user) and the application's settings; listed in the output's Payload,
      // so the requests a script runs in take them too.
      RequestContext source = ((OperationContext)context).GetSource();
      AddItem(source, HttpHeaderItem.HttpHeadersName, new HttpHeaderItem(source));
      AddItem(source, RequestObject.RequestName, new RequestObject());
      AddItem(source, ResponseObject.ResponseName, new ResponseObject(source));
      AddItem(source, Ciphers.CookieHandler.CookiesName, new Ciphers.CookieHandler(source));
      AddItem(source, Ciphers.SessionProvider.SessionKey, new Ciphers.SessionProvider());
      AddItem(source, ProfileObject.ProfileName, new ProfileObject(source));
      AddItem(source, Ciphers.LogProvider.LogKey, new Ciphers.LogProvider(source));
      AddItem(source, MirorelContext.MirorelName, new MirorelContext(source));
      AddItem(source, SettingsConnection.SettingsKey, new SettingsConnection(source));
      source.output.AppRoot = request.PhysicalApplicationPath;
      source.output.AppBin = HttpRuntime.BinDirectory;
      host.ProcessResponse(context, new RequestAdapter(request));
    }

    private static void AddItem(RequestContext request, string name, FeedElement item)
    {
      request.GetItemTable()[name] = item;
      request.output.Payload.Add(name);
    }

    /// <summary>Adds the request's OData path and query; the handler also asks for the service description.</summary>
    public void SetOdataInput(HttpRequest request, bool handler = false)
    {
      host.ProcessRequest(context, new RequestAdapter(request), handler);
    }

    /// <summary>Posts the request to the access log operation (appSetRequestLogs).</summary>
    public void LogRequest()
    {
      HttpContext http = HttpContext.Current;
      if (host == null || http == null || host.GetHostBridge() == null) return;
      FeedElement node = new FeedElement();
      node.SetAttributeValue("url", http.Request.RawUrl);
      node.SetAttributeValue("script", http.Request.AppRelativeCurrentExecutionFilePath);
      node.SetAttributeValue("timestamp", DiagnosticLogger.GetTimestamp());
      node.SetAttributeValue("method", http.Request.HttpMethod);
      node.SetAttributeValue("user", http.User == null || http.User.Identity == null ? "" : http.User.Identity.Name);
      node.SetAttributeValue("remoteip", http.Request.UserHostAddress);
      node.SetAttributeValue("bytes", http.Request.ContentLength.ToString());
      host.GetHostBridge().Post(MirorelRequestHandler.AccessLogOperation, node, null);
    }

    public void LogException(string message, Exception e)
    {
      if (host != null && host.GetRequestSink() != null)
        host.GetRequestSink().LogException(message, e);
    }
  }
}
