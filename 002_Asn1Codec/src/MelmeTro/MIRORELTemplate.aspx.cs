/*
 * Renders a request through a MIRORELEngine whose template stream is the response, and can wrap
 * the requested content in a master template. OnInit looks for a ".rst" file beside the content
 * file and for a compiled folder master. If it finds one, it records the content in a "_master"
 * item, adds that item to the output payload and calls the master. Without a master it runs the
 * content itself, a compiled page class or a procedure alias, and failing all of these it writes a
 * 404 message. The order of these checks depends on whether the content file exists on disk.
 * Page_Error turns failures into an encoded HTML fragment.
 */
namespace MelmeTro {
  using System;
  using System.IO;
  using System.Web;
  using System.Web.UI;
  using System.Security.Principal;

  public partial class MIRORELTemplate : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState {
    MIRORELEngine eng;
    internal Asn1Codec.ObjectHashtable param;

    public MIRORELTemplate() {
      eng = null;
      param = new Asn1Codec.ObjectHashtable();

      try {
        // Reading the form count makes the form be parsed when the page is built; a
        // request-validation failure there is swallowed and does not stop construction.
        int count = this.Context.Request.Form.Count;
      }
      catch (System.Web.HttpRequestValidationException) {
      }
    }

    protected override void OnInit(EventArgs e) {
      string path = this.Context.Request.ApplicationPath;
      string current = this.Context.Server.MapPath("~/bin");

      eng = new MIRORELEngine(path, current);
      eng.SetTemplateStream(Context.Response.OutputStream);
      eng.SetInput(Context.Request);

      Asn1Codec.RequestContext l = ((Asn1Codec.OperationContext)eng.context).GetSource();

      // The response stream is attached only for the "info" format; otherwise output goes through
      // the template stream alone.
      if (string.Equals(l.output.Format, "info")) {
        eng.SetResponseStream(Context.Response.OutputStream);
      }

      string contentFile = Asn1Codec.Utilities2.ResolveAppPath(l, Context.Request.AppRelativeCurrentExecutionFilePath);
      string contentCmd;

      if (contentFile == null) {
        contentCmd = null;
      }
      else {
        // For example "page.aspx" gives "page.aspx.rst", the per-page master that is looked for
        // below.
        contentCmd = string.Concat(contentFile.Trim(), ".rst");
      }

      // For "docs/page.aspx" the folder master becomes "docs/.rst"; with no slash, LastIndexOf
      // gives -1, the prefix is empty and the name is just ".rst".
      string relativePath = Context.Request.AppRelativeCurrentExecutionFilePath.Replace("~/", "");
      // The compiled master is the folder's ".rst" (class _rst in the folder's namespace).
      string templateName = string.Concat(relativePath.Substring(0, relativePath.LastIndexOf('/') + 1), ".rst");

      if (File.Exists(contentFile)) {
        if (contentCmd != null && File.Exists(contentCmd)) {
          Asn1Codec.FeedElement currentTemplate = l.GetOrAddItem("_master");
          l.output.Payload.Add("_master");

          currentTemplate.SetAttribute("content", MelmeTro.includes.infoModal_rst.GetPathPart(contentFile, 954, 898));

          eng.Call(contentCmd);
        }
        else if (l.GetWriter().ResolveType(string.Concat(Asn1Codec.CodeBuilder.GetPackageName(templateName), "._rst"), Asn1Codec.FormatterLoader.ScriptKind) != null) {
          Asn1Codec.FeedElement currentTemplate = l.GetOrAddItem("_master");
          l.output.Payload.Add("_master");

          currentTemplate.SetAttribute("content", MelmeTro.includes.infoModal_rst.GetPathPart(contentFile, 556, 532));
          eng.Call(string.Concat("compiled://", templateName));
        }
        else {
          eng.Call(contentFile);
        }
      }
      else {
        // Without a content file, the folder's compiled master is tried before the per-page ".rst"
        // file, the reverse of the order above.
        if (l.GetWriter().ResolveType(string.Concat(Asn1Codec.CodeBuilder.GetPackageName(templateName), "._rst"), Asn1Codec.FormatterLoader.ScriptKind) != null) {
          Asn1Codec.FeedElement currentTemplate = l.GetOrAddItem("_master");
          l.output.Payload.Add("_master");

          // With no content file on disk, the master receives the app-relative request path rather
          // than a part of the file path.
          currentTemplate.SetAttribute("content", relativePath);
          eng.Call(string.Concat("compiled://", templateName));
        }
        else if (contentCmd != null && File.Exists(contentCmd)) {
          Asn1Codec.FeedElement currentTemplate = l.GetOrAddItem("_master");
          l.output.Payload.Add("_master");

          currentTemplate.SetAttribute("content", relativePath);
          eng.Call(contentCmd);
        }
        else if (l.GetWriter().ResolveType(string.Concat(Asn1Codec.CodeBuilder.GetPackageName(relativePath), ".", Asn1Codec.CodeBuilder.GetClassName(relativePath)), Asn1Codec.FormatterLoader.ScriptKind) != null) {
          eng.Call(string.Concat("compiled://", relativePath));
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
            this.Response.Write("Could not find page: " + HttpUtility.HtmlEncode(Context.Request.Path));
            this.Response.StatusCode = 404;
          }
        }
      }

      eng.LogRequest();
      this.Visible = false;
      if (l.inputBuffer != null) {
        l.inputBuffer.Close();
      }
    }

    private void Page_Error(object sender, EventArgs e) {
      // Used in place of a code for any exception that is not an MIRORELException.
      string code = "Code is not available, only MelmeTro exceptions have a code.";
      Exception ex = Server.GetLastError();
      if (ex is MIRORELException) {
        MIRORELException rsbex = (MIRORELException)ex;
        code = rsbex.GetCode();
      }

      if (eng != null) {
        eng.LogException("An error was encountered while processing the template: " + Request.Path, ex);
      }

      string msg = "";
      // Each value is HTML-encoded because the fragment is written straight into the page body.
      msg = string.Concat(msg, "<br><b>Code</b>: ", HttpUtility.HtmlEncode(code));
      msg = string.Concat(msg, "<br><b>Error</b>: ", HttpUtility.HtmlEncode(ex.Message));
      msg = string.Concat(msg, "<br><b>URL</b>: ", HttpUtility.HtmlEncode(this.Request.RawUrl));

      Response.Write(Asn1Codec.PemEncodingHelper.TransformUtf8Text(9, msg.ToString()));
      // Clearing the error keeps ASP.NET's own error page from replacing the fragment just
      // written.
      Server.ClearError();
    }

    public bool IsReusable {
      get {
        return false;
      }
    }
  }
}
