/*
 * Runs as a plain IHttpHandler rather than a page, so there is no page markup to hide and no
 * Page_Error hook; exceptions from the engine pass up to ASP.NET. Before dispatching, a
 * "_settings" item from the language service can switch on a CORS check. That check can end the
 * request early or fail it with 403 or 405. Dispatch then follows the same order as the page
 * handler above: script file, compiled type, procedure alias, then 404.
 */
namespace MelmeTro {
  using System;
  using System.IO;
  using System.Data.Common;
  using System.Web;
  using System.Security.Principal;
  using Microsoft.Win32;

  /// <summary>
  /// Handler entry point: runs one request through a fresh MIRORELEngine, with a CORS check first, then
  /// a script file, a compiled page or a procedure alias, else 404.
  /// </summary>
  public partial class MIRORELDataCollection : IHttpHandler, System.Web.SessionState.IRequiresSessionState, System.Web.SessionState.IReadOnlySessionState {
    MIRORELEngine eng = null;
    Asn1Codec.ObjectHashtable param = new Asn1Codec.ObjectHashtable();

    public void ProcessRequest(HttpContext Context) {
      string ucase = Context.Request.ApplicationPath;
      string bindir = Context.Server.MapPath("~/bin");

      eng = new MIRORELEngine(ucase, bindir);
      eng.SetResponseStream(Context.Response.OutputStream);
      eng.SetTemplateStream(null);
      eng.SetInput(Context.Request);
      eng.SetOdataInput(Context.Request, true);

      Asn1Codec.RequestContext l = ((Asn1Codec.OperationContext)eng.context).GetSource();

      string path = Context.Request.AppRelativeCurrentExecutionFilePath;
      if (path != null && path.StartsWith("~/port/")) {
        // Paths under "~/port/" are resolved against the request context before the settings
        // lookup; the returned entry is not kept.
        Asn1Codec.Utilities2.ResolveFile(l, path);
      }

      MIRORELLanguageService svc = (MIRORELLanguageService)l.GetService("language.service");

      MIRORELItem settings = svc.GetItem("_settings");
      if (settings != null && Asn1Codec.StringUtil.ToBoolean(settings.GetAttr("EnableCORS"), false)) {
        // A one-element array lets ApplyCorsHeaders hand back the status it chose while also
        // returning a bool or throwing.
        int[] status = new int[1];
        try {
          if (Asn1Codec.Utilities2.ApplyCorsHeaders(svc, settings, (Asn1Codec.OperationContext)eng.GetContext(), status)) {
            // A true result finishes the request here; the finally block still logs it.
            return;
          }
        } catch (MIRORELException) {
          String msg = null;
          if (status[0] == 403) { //Forbidden
            msg = " Forbidden error.";
          }
          else if (status[0] == 405) { //Method not allowed
            msg = " Method not allowed.";
          }

          // Any other status leaves the response untouched, and the exception is rethrown as is.
          if (msg != null) {
            Context.Response.StatusCode = status[0];
            Context.Response.StatusDescription = msg;
            Context.Response.Flush();
            Context.Response.Close();
          }
          throw;
        }
        finally {
          eng.LogRequest();
        }
      }
      // Clearing ScriptPath means only the procedure-alias branch below sets it, to the
      // app-relative request path.
      l.output.ScriptPath = null;

      string contentFile = Asn1Codec.Utilities2.ResolveAppPath(l, Context.Request.AppRelativeCurrentExecutionFilePath);

      if (File.Exists(contentFile)) {
        eng.Call(contentFile);
      }
      else {
        string classns = Context.Request.AppRelativeCurrentExecutionFilePath.Replace("~/", "");

        string classname = Asn1Codec.CodeBuilder.GetClassName(classns);

        if (l.GetWriter().ResolveType(Asn1Codec.CodeBuilder.GetPackageName(classns) + "." + classname, Asn1Codec.FormatterLoader.ScriptKind) != null) {
          eng.Call("compiled://" + classns);
        }
        else {
          //check if input is alias of procedure
          Asn1Codec.ProfileEntry cmd = Asn1Codec.Utilities2.ResolveFile(l, contentFile);

          Asn1Codec.FileServiceRouter sf = new Asn1Codec.FileServiceRouter(l);
          if (sf.FileExists(cmd.Name, "")){
            //procedure
            l.output.ScriptPath = Context.Request.AppRelativeCurrentExecutionFilePath;
            eng.Call(contentFile);
          }
          else {
            Context.Response.StatusCode = 404;
          }
        }
      }

      eng.LogRequest();
    }

    public bool IsReusable {
      get {
        return false;
      }
    }
  }
}
