/*
 * Serves one request through a new MIRORELEngine whose output goes straight to the response
 * stream. OnInit connects the engine to the request and response, then picks what to run: a script
 * file at the mapped path, else a compiled type named from the URL, else a procedure alias, else a
 * 404 status. Page_Error handles anything thrown during that work. It logs the error through the
 * same engine if one was built and replaces the page output with a small XML error document.
 */
namespace MelmeTro {
  using System;
  using System.IO;
  using System.Data.Common;
  using System.Security.Principal;
  using System.Windows.Forms;
  using System.Web;
  using System.Web.UI;
  using System.Web.UI.WebControls;
  using Microsoft.Win32;
  public partial class MIRORELData : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState, System.Web.SessionState.IReadOnlySessionState {
    MIRORELEngine eng = null;
    Asn1Codec.ObjectHashtable param = new Asn1Codec.ObjectHashtable();

    protected override void OnInit(EventArgs e) {
      string ucase = Context.Request.ApplicationPath;
      string bindir = Context.Server.MapPath("~/bin");

      eng = new MIRORELEngine(ucase, bindir);
      eng.SetResponseStream(Context.Response.OutputStream);
      // No template stream is given, so everything the script writes goes to the response stream
      // set just above.
      eng.SetTemplateStream(null);
      eng.SetInput(Context.Request);
      eng.SetOdataInput(Context.Request);

      Asn1Codec.RequestContext l = ((Asn1Codec.OperationContext)eng.context).GetSource();

      string contentFile = Asn1Codec.Utilities2.ResolveAppPath(l, Context.Request.AppRelativeCurrentExecutionFilePath);
      if (File.Exists(contentFile)) {
        eng.Call(contentFile);
      }
      else {
        string classns = Context.Request.AppRelativeCurrentExecutionFilePath.Replace("~/", "");

        string classname = Asn1Codec.CodeBuilder.GetClassName(classns);

        if (l.GetWriter().ResolveType(string.Concat(Asn1Codec.CodeBuilder.GetPackageName(classns), ".", classname), Asn1Codec.FormatterLoader.ScriptKind) != null) {
          eng.Call(string.Concat("compiled://", classns));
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
      // Hiding the page stops ASP.NET from rendering the page's own markup after the engine has
      // written the response.
      this.Visible = false;
    }

    void Page_Error(object sender, EventArgs e) {
      Exception ex = this.Server.GetLastError();
      // Only the innermost exception is reported, so a wrapper exception does not hide the
      // script's own message.
      if (ex != null) ex = ex.GetBaseException();

      if (eng != null) {
        eng.LogException(string.Concat("An error was encountered while processing the script: ", this.Request.Path), ex);
      }

      string msg = "";
      msg = string.Concat(msg, "<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
      msg = string.Concat(msg, "<rss version=\"2.0\" ");
      msg = string.Concat(msg, "xmlns:mirorel=\"http://www.melmetro.com/ns?BeldeVio/v2/\">");
      msg = string.Concat(msg, "<channel>");
      msg = string.Concat(msg, "<generator>", Asn1Codec.Utilities2.XmlEscape("MelmeTro - http://www.melmetro.com"), "</generator>");
      msg += "<mirorel:ecode>page_error</mirorel:ecode>";
      msg += "<mirorel:emessage>" + Asn1Codec.Utilities2.XmlEscape(ex.Message) + "</mirorel:emessage>";
      msg += "</channel></rss>";

      this.Response.ContentType = "application/xml";
      this.Response.Write(msg.ToString());
      // Clearing the error keeps ASP.NET from replacing this XML with its own error page.
      this.Server.ClearError();
    }

    public bool IsReusable {
      get {
        return false;
      }
    }
  }
}
