/*
 * Builds a list of documentation items, each pushed through the same reusable data item. Exec
 * refuses requests whose Referer does not point at this host. It then renders a combined header,
 * body and footer page and three fixed service pages, calls appGetAPI so that writeApiEntry and
 * writeInfoEntry render a page per returned script, and lists the files under ~/ui through
 * writeFileEntry. Each push emits whatever values data holds at that moment, so every set must
 * come before its own push.
 */
using System;
using System.Management;
using System.Runtime.CompilerServices;
using System.Security.Authentication;
using nsoftware.Sys.Internal.Public;

namespace MelmeTro.src{
  internal sealed class exportApiDocuments_mirorel : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage{
    /// <summary>
    /// Cached delegate for the static writeFileEntry. It is created by the first Exec that reaches
    /// the file listing and reused by later calls and instances. Because the target is static, the
    /// shared delegate holds no instance.
    /// </summary>
    private static Asn1Codec.ContextAction fileEntryAction;
    public exportApiDocuments_mirorel() : base(((string)(null)), ((string)(null)), ((string)(null)), "*") {
      Asn1Codec.OperationInfo info =
      new Asn1Codec.OperationInfo("exportApiDocuments.mirorel");
      info.SetDefaultRequired(true);
      // Declares one optional input, publicapiurl, and the outputs name, subfolder and data that
      // pushed items fill. "treatas list" fits the many items Exec pushes.
      info.LoadFromString("<mirorel:info title=\"GetApiDocument\" description=\"Get Api" +
      " Document.\" treatas=\"list\" >\n<input name=\"publicapiurl\" " +
      "description=\"The API endpoint URL.\" required=\"False\" />\n" +
      "<output name=\"name\" description=\"The API document name.\"/" +
      ">\n<output name=\"subfolder\" description=\"The API documen" +
      "t sub-folder.\"/>\n<output name=\"data\" description=\"The A" +
      "PI document data.\"/>\n</mirorel:info>");
      info.SetMethods("");
      SetInfo(info);
    }
    protected internal override void Exec(Asn1Codec.RequestContext ctx){
      Asn1Codec.WebContext oHTTP =
      Asn1Codec.ContextHolder.J();
      // With no web context, or when the ctx.output check fails, both the Referer check and the
      // header are skipped and the export still runs.
      if ((oHTTP != null) && (ctx.output.V.E() <= (1))){
        Asn1Codec.HttpRequestWrapper oHTTPRequest =
        oHTTP.GetRequest();
        if (oHTTPRequest != null){
          string referer =
          oHTTPRequest.GetHeader("referer");
          string host =
          oHTTPRequest.GetHeader("host");
          // A request is refused with 403 unless a non-empty Referer has its first "://" followed
          // by this request's Host and then the end, '/', '?' or '#'. A missing Referer, or one
          // from another host, fails the check. A missing Host becomes "" and only "://" is searched for.
          if (!(!Asn1Codec.Utilities2.IsEmpty(referer) && RefererMatchesHost(referer, (host == null ? "" : (host))))){
            Asn1Codec.ResponseWriter oHTTPResponse =
            oHTTP.GetResponse();
            if (oHTTPResponse != null){
              oHTTPResponse.SetStatusCode(403);
            }
            // Returning here leaves the response with only the 403 status: no header is added and
            // no item is pushed.
            return ;
          }
        }
      }
      Asn1Codec.WebContext oHTTP2 =
      Asn1Codec.ContextHolder.J();
      if ((oHTTP2 != null) && (ctx.output.V.E() <= (1))){
        Asn1Codec.ResponseWriter oHTTPResponse =
        oHTTP2.GetResponse();
        oHTTPResponse.AddHeader("X-Frame-Options", "SAMEORIGIN");
      }
      Asn1Codec.ContextState state ;
      Asn1Codec.OutputStream savedBuffer ;
      string data;
      savedBuffer = (( null)) ;
      // The empty ContextState is swapped in as the buffer and read at once, so data starts from
      // that text. The finally restores the caller's buffer even if this throws.
      try{
        state = new Asn1Codec.ContextState();
        savedBuffer = ctx.GetBuffer();
        ctx.SetBuffer(state);
        data = Asn1Codec.StringUtil.cH(state.O());
        Asn1Codec.SetElement.ApplyTo((new Asn1Codec.SetCopyElement("data", ((string)(null)), (data), ((string)(null)), ((string)(null)))), ctx);
      }

      finally{
        ctx.SetBuffer(savedBuffer);
      }

      // These template values are set before config.rst and the renders below, which are given the
      // template item. publicapiurl goes through def because the input is optional.
      Asn1Codec.SetElement.ApplyTo((new Asn1Codec.SetElement(((string)(null)), "template.isolateHelpPage", "true", ((string)(null)), ((string)(null))))
      , ctx);
      Asn1Codec.SetElement.ApplyTo((new Asn1Codec.SetElement(((string)(null)), "template.publicapiurl", "[publicapiurl | def]", ((string)(null)), ((string)(null))))
      , ctx);
      Asn1Codec.IncludeTag.ExecuteScript(
      (new Asn1Codec.IncludeTag("~/includes/config.rst", ((string)(null)), GetScriptPath()))
      , ctx);
      Asn1Codec.PrintTagHandler.WriteOutput((new Asn1Codec.PrintTagHandler(";\r\n  ", false, false)), ctx);
      // Each of these three renders stores its result in its own tmp item. The data.data
      // expression then joins tmp.header, tmp.body and tmp.footer, with the \r\n escape between
      // them, into the api.html item.
      Asn1Codec.RenderKeyWord.RenderTemplate((new Asn1Codec.RenderKeyWord("~/includes/header.rst", ((string)(null)), "template, app", ((string)(null)), "tmp.header", ((string)(null)), ((string)(null)), false, GetScriptPath(), ((Asn1Codec.ErrorHandler)(null)), ((Asn1Codec.ContextAction)(null))))
      , ctx);
      Asn1Codec.RenderKeyWord.RenderTemplate((new Asn1Codec.RenderKeyWord("~/api.rst", ((string)(null)), "template, app", ((string)(null)), "tmp.body", ((string)(null)), ((string)(null)), false, GetScriptPath(), ((Asn1Codec.ErrorHandler)(null)), ((Asn1Codec.ContextAction)(null))))
      , ctx);
      Asn1Codec.RenderKeyWord.RenderTemplate((new Asn1Codec.RenderKeyWord("~/includes/footer.rst", ((string)(null)), "template, app", ((string)(null)), "tmp.footer", ((string)(null)), ((string)(null)), false, GetScriptPath(), ((Asn1Codec.ErrorHandler)(null)), ((Asn1Codec.ContextAction)(null))))
      , ctx);
      Asn1Codec.SetElement.ApplyTo((new Asn1Codec.SetElement(((string)(null)), "data.name", "api.html", ((string)(null)), ((string)(null))))
      , ctx);
      Asn1Codec.SetElement.ApplyTo((new Asn1Codec.SetElement(((string)(null)), "data.data", "[tmp.header]\\r\\n[tmp.body]\\r\\n[tmp.footer]", ((string)(null))
      , ((string)(null))))
      , ctx);
      // PushElement emits the data item as it stands, so name and data are both set above before
      // this first push.
      Asn1Codec.PushElement.WriteItem((new Asn1Codec.PushElement("data", ((string)(null)), ((string)(null)), ((string)(null)), ((string)(null)), ((Asn1Codec.ContextAction)(null))))
      , ctx);
      // Each of the three pages below renders straight into data.data, overwriting the previous
      // page. Each is then named and pushed before the next render replaces it.
      Asn1Codec.RenderKeyWord.RenderTemplate((new Asn1Codec.RenderKeyWord("~/pub/api-service.rst", ((string)(null)), "template", ((string)(null)), "data.data", ((string)(null)), ((string)(null)), false, GetScriptPath(), ((Asn1Codec.ErrorHandler)(null)), ((Asn1Codec.ContextAction)(null))))
      , ctx);
      Asn1Codec.SetElement.ApplyTo((new Asn1Codec.SetElement(((string)(null)), "data.name", "api-service.html", ((string)(null)), ((string)(null)))), ctx);
      Asn1Codec.PushElement.WriteItem((new Asn1Codec.PushElement("data", ((string)(null)), ((string)(null)), ((string)(null)), ((string)(null)), ((Asn1Codec.ContextAction)(null))))
      , ctx);
      Asn1Codec.RenderKeyWord.RenderTemplate((new Asn1Codec.RenderKeyWord("~/pub/api-metadata.rst", ((string)(null)), "template", ((string)(null)), "data.data", ((string)(null)), ((string)(null)), false, GetScriptPath(), ((Asn1Codec.ErrorHandler)(null)), ((Asn1Codec.ContextAction)(null))))
      , ctx);
      Asn1Codec.SetElement.ApplyTo((new Asn1Codec.SetElement(((string)(null)), "data.name", "api-metadata.html", ((string)(null)), ((string)(null))))
      , ctx);
      Asn1Codec.PushElement.WriteItem((new Asn1Codec.PushElement("data", ((string)(null)), ((string)(null)), ((string)(null)), ((string)(null)), ((Asn1Codec.ContextAction)(null))))
      , ctx);
      Asn1Codec.RenderKeyWord.RenderTemplate((new Asn1Codec.RenderKeyWord("~/pub/api-swagger.rst", ((string)(null)), "template", ((string)(null)), "data.data", ((string)(null)), ((string)(null)), false, GetScriptPath(), ((Asn1Codec.ErrorHandler)(null)), ((Asn1Codec.ContextAction)(null))))
      , ctx);
      Asn1Codec.SetElement.ApplyTo((new Asn1Codec.SetElement(((string)(null)), "data.name", "api-swagger.html", ((string)(null)), ((string)(null)))), ctx);
      Asn1Codec.PushElement.WriteItem((new Asn1Codec.PushElement("data", ((string)(null)), ((string)(null)), ((string)(null)), ((string)(null)), ((Asn1Codec.ContextAction)(null))))
      , ctx);
      // writeApiEntry is passed to appGetAPI as an action, and its results go to the api item. The
      // action reads api.script and api.name, so the pages it pushes depend on those fields.
      Asn1Codec.MirorelCallKeyword.Run((new Asn1Codec.MirorelCallKeyword("appGetAPI", ((string)(null)), "api", "_meta", ((string)(null)), ((string)(null)), ((string)(null)), ((string)(null)), ((string)(null)), ((string)(null))
      , ((string)(null)), ((string)(null)), ((string)(null)), ((string)(null)), ((string)(null)), ((string)(null)), ((string)(null)), GetScriptPath(), GetScriptName(), ((string)(null))
      , ((string)(null)), ((string)(null)), ((string)(null)), ((string)(null)), ((string)(null)), false, ((Asn1Codec.ContextAction)(null)), new Asn1Codec.ContextAction(writeApiEntry), ((Asn1Codec.ContextAction)(null)), ((Asn1Codec.ContextAction)(null))
      , ((Asn1Codec.ErrorHandler)(null))))
      , ctx);
      // ui.basePath is the absolute form of "~/" and is later stripped from each file's directory.
      // For example, a file whose directory is that base followed by ui\js gets the subfolder
      // ui\js.
      Asn1Codec.SetElement.ApplyTo((new Asn1Codec.SetElement(((string)(null)), "ui.basePath", "[null | def('~/') | toabsolutepath]", ((string)(null)), ((string)(null))))
      , ctx);
      Asn1Codec.SetElement.ApplyTo((new Asn1Codec.SetElement(((string)(null)), "ui.path", "~/ui", ((string)(null)), ((string)(null)))), ctx);
      Asn1Codec.SetElement.ApplyTo((new Asn1Codec.SetElement(((string)(null)), "ui.mask", "*", ((string)(null)), ((string)(null)))), ctx);
      Asn1Codec.SetElement.ApplyTo((new Asn1Codec.SetElement(((string)(null)), "ui.recurse", "true", ((string)(null)), ((string)(null))))
      , ctx);
      Asn1Codec.SetElement.ApplyTo((new Asn1Codec.SetElement(((string)(null)), "ui.fileordir", "files", ((string)(null)), ((string)(null))))
      , ctx);
      // Lists the files under ~/ui (mask *, recurse true, files only) into the out item, with
      // writeFileEntry as the action. The ternary creates fileEntryAction on first use and reuses
      // it afterwards.
      Asn1Codec.MirorelCallKeyword.Run((new Asn1Codec.MirorelCallKeyword("fileListDir", "ui", "out", "_meta", ((string)(null)), ((string)(null)), ((string)(null)), ((string)(null)), ((string)(null)), ((string)(null))
      , ((string)(null)), ((string)(null)), ((string)(null)), ((string)(null)), ((string)(null)), ((string)(null)), ((string)(null)), GetScriptPath(), GetScriptName(), ((string)(null))
      , ((string)(null)), ((string)(null)), ((string)(null)), ((string)(null)), ((string)(null)), false, ((Asn1Codec.ContextAction)(null)), ( (( fileEntryAction )) != (( null ))) ? (( fileEntryAction )) : (( fileEntryAction = new Asn1Codec.ContextAction(writeFileEntry) )), ((Asn1Codec.ContextAction)(null)), ((Asn1Codec.ContextAction)(null))
      , ((Asn1Codec.ErrorHandler)(null))))
      , ctx);
    }
    private static bool RefererMatchesHost(string referer, string host){
      int start = referer.IndexOf("://", StringComparison.Ordinal);
      if (start < 0) return false;
      if (host.Length == 0) return true;
      string prefix = "://" + host;
      // string.Compare stops at the shorter of the two ranges. A Referer that ends inside
      // "://"+host therefore compares unequal and returns false, which also keeps referer[end]
      // within bounds below.
      if (string.Compare(referer, start, prefix, 0, prefix.Length, StringComparison.OrdinalIgnoreCase) != 0) return false;
      int end = start + prefix.Length;
      if (end == referer.Length) return true;
      char next = referer[end];
      return next == '/' || next == '?' || next == '#';
    }
    public Asn1Codec.KeywordBase GetRootKeyWord(){
      return this;
    }
    public void ExecMIROREL(Asn1Codec.RequestContext ctx){
      Asn1Codec.KeywordBase.B(this, ctx);
    }
    /// <summary>
    /// Picks the documentation template from the script's lower-cased extension. .rsd gets a
    /// resource or singleton page, .mirorel an action page, and .rse an event page. Any other
    /// extension, or a null one, produces no item.
    /// </summary>
    private void writeApiEntry(Asn1Codec.RequestContext ctx1){
      string extension;
      // Example: an api.script of "Orders.RSD" gives tmp.extension ".rsd", which is then read back
      // as a plain string for the comparisons below.
      Asn1Codec.SetElement.ApplyTo((new Asn1Codec.SetElement(((string)(null)), "tmp.extension", "[api.script | fileext | tolower]", ((string)(null)), ((string)(null))))
      , ctx1);
      extension = Asn1Codec.SelectElement.ResolveValue((new Asn1Codec.SelectElement(((string)(null)), "tmp.extension")), ctx1);
      if (extension != null){
        if ((new Asn1Codec.CaseKeyword(0, ".rsd")).Matches(extension, ctx1)){
          // For .rsd scripts, mirorelGetInfo runs with info.name set to the script, and
          // writeInfoEntry picks the singleton or resource page from the returned info.
          Asn1Codec.SetElement.ApplyTo((new Asn1Codec.SetElement(((string)(null)), "info.name", "[api.script]", ((string)(null)), ((string)(null))))
          , ctx1);
          Asn1Codec.MirorelCallKeyword.Run((new Asn1Codec.MirorelCallKeyword("mirorelGetInfo", "info", ((string)(null)), "_meta", ((string)(null)), ((string)(null)), ((string)(null)), ((string)(null)), ((string)(null)), ((string)(null))
          , ((string)(null)), ((string)(null)), ((string)(null)), ((string)(null)), ((string)(null)), ((string)(null)), ((string)(null)), GetScriptPath(), GetScriptName(), ((string)(null))
          , ((string)(null)), ((string)(null)), ((string)(null)), ((string)(null)), ((string)(null)), false, ((Asn1Codec.ContextAction)(null)), new Asn1Codec.ContextAction(writeInfoEntry), ((Asn1Codec.ContextAction)(null)), ((Asn1Codec.ContextAction)(null))
          , ((Asn1Codec.ErrorHandler)(null))))
          , ctx1);
        }
        if ((new Asn1Codec.CaseKeyword(0, ".mirorel")).Matches(extension, ctx1)){
          // template.action tells the action template which script to describe. The pushed item is
          // named after api.name with .html added, so an api.name of Orders yields Orders.html.
          Asn1Codec.SetElement.ApplyTo((new Asn1Codec.SetElement(((string)(null)), "template.action", "[api.name]", ((string)(null)), ((string)(null))))
          , ctx1);
          Asn1Codec.RenderKeyWord.RenderTemplate((new Asn1Codec.RenderKeyWord("~/pub/api-action.rst", ((string)(null)), "template", ((string)(null)), "data.data", ((string)(null)), ((string)(null)), false, GetScriptPath(), ((Asn1Codec.ErrorHandler)(null)), ((Asn1Codec.ContextAction)(null))))
          , ctx1);
          Asn1Codec.SetElement.ApplyTo((new Asn1Codec.SetElement(((string)(null)), "data.name", "[api.name].html", ((string)(null)), ((string)(null))))
          , ctx1);
          Asn1Codec.PushElement.WriteItem((new Asn1Codec.PushElement("data", ((string)(null)), ((string)(null)), ((string)(null)), ((string)(null)), ((Asn1Codec.ContextAction)(null))))
          , ctx1);
        }
        if ((new Asn1Codec.CaseKeyword(0, ".rse")).Matches(extension, ctx1)){
          // Events follow the same steps as actions, through template.event and the event
          // template.
          Asn1Codec.SetElement.ApplyTo((new Asn1Codec.SetElement(((string)(null)), "template.event", "[api.name]", ((string)(null)), ((string)(null))))
          , ctx1);
          Asn1Codec.RenderKeyWord.RenderTemplate((new Asn1Codec.RenderKeyWord("~/pub/api-event.rst", ((string)(null)), "template", ((string)(null)), "data.data", ((string)(null)), ((string)(null)), false, GetScriptPath(), ((Asn1Codec.ErrorHandler)(null)), ((Asn1Codec.ContextAction)(null))))
          , ctx1);
          Asn1Codec.SetElement.ApplyTo((new Asn1Codec.SetElement(((string)(null)), "data.name", "[api.name].html", ((string)(null)), ((string)(null))))
          , ctx1);
          Asn1Codec.PushElement.WriteItem((new Asn1Codec.PushElement("data", ((string)(null)), ((string)(null)), ((string)(null)), ((string)(null)), ((Asn1Codec.ContextAction)(null))))
          , ctx1);
        }
      }
    }
    private void writeInfoEntry(Asn1Codec.RequestContext ctx2){
      // Only info rows whose type is summary produce an item; any other row is ignored, so each
      // .rsd script yields at most one page per summary row.
      if (Asn1Codec.IfStatement.EvaluateCondition((new Asn1Codec.IfStatement(((string)(null)), "info:type", "equals", "summary", ((string)(null)), ((string)(null)))), ctx2)){
        // The properties value decides the page: the singleton template is used if it contains
        // singleton, otherwise the resource template. Both name the item [api.name].html.
        if (Asn1Codec.IfStatement.EvaluateCondition((new Asn1Codec.IfStatement(((string)(null)), ((string)(null)), "notnull", ((string)(null)), "[info:properties | contains('singleton')] == true", ((string)(null)))), ctx2)){
          Asn1Codec.SetElement.ApplyTo((new Asn1Codec.SetElement(((string)(null)), "template.singleton", "[api.name]", ((string)(null)), ((string)(null))))
          , ctx2);
          Asn1Codec.RenderKeyWord.RenderTemplate((new Asn1Codec.RenderKeyWord("~/pub/api-singleton.rst", ((string)(null)), "template", ((string)(null)), "data.data", ((string)(null)), ((string)(null)), false, GetScriptPath(), ((Asn1Codec.ErrorHandler)(null)), ((Asn1Codec.ContextAction)(null))))
          , ctx2);
          Asn1Codec.SetElement.ApplyTo((new Asn1Codec.SetElement(((string)(null)), "data.name", "[api.name].html", ((string)(null)), ((string)(null))))
          , ctx2);
          Asn1Codec.PushElement.WriteItem((new Asn1Codec.PushElement("data", ((string)(null)), ((string)(null)), ((string)(null)), ((string)(null)), ((Asn1Codec.ContextAction)(null))))
          , ctx2);
        }
        else{
          Asn1Codec.SetElement.ApplyTo((new Asn1Codec.SetElement(((string)(null)), "template.resource", "[api.name]", ((string)(null)), ((string)(null))))
          , ctx2);
          Asn1Codec.RenderKeyWord.RenderTemplate((new Asn1Codec.RenderKeyWord("~/pub/api-resource.rst", ((string)(null)), "template", ((string)(null)), "data.data", ((string)(null)), ((string)(null)), false, GetScriptPath(), ((Asn1Codec.ErrorHandler)(null)), ((Asn1Codec.ContextAction)(null))))
          , ctx2);
          Asn1Codec.SetElement.ApplyTo((new Asn1Codec.SetElement(((string)(null)), "data.name", "[api.name].html", ((string)(null)), ((string)(null))))
          , ctx2);
          Asn1Codec.PushElement.WriteItem((new Asn1Codec.PushElement("data", ((string)(null)), ((string)(null)), ((string)(null)), ((string)(null)), ((Asn1Codec.ContextAction)(null))))
          , ctx2);
        }
      }
    }
    private static void writeFileEntry(Asn1Codec.RequestContext ctx1){
      // Each listed file becomes one item, with its full path as name, file as type, and its
      // directory without the base path as subfolder.
      Asn1Codec.SetElement.ApplyTo((new Asn1Codec.SetElement(((string)(null)), "data.name", "[out.fullname]", ((string)(null)), ((string)(null))))
      , ctx1);
      Asn1Codec.SetElement.ApplyTo((new Asn1Codec.SetElement(((string)(null)), "data.type", "file", ((string)(null)), ((string)(null))))
      , ctx1);
      Asn1Codec.SetElement.ApplyTo((new Asn1Codec.SetElement(((string)(null)), "data.subfolder", "[out.fullname | getdirname | replace('[ui.basePath]', '')]", ((string)(null))
      , ((string)(null)))), ctx1);
      Asn1Codec.PushElement.WriteItem((new Asn1Codec.PushElement("data", ((string)(null)), ((string)(null)), ((string)(null)), ((string)(null)), ((Asn1Codec.ContextAction)(null))))
      , ctx1);
    }
    internal sealed class ByteBuffer{
      internal byte[] data;
      internal int length;
      internal int position;
    }
    internal sealed class FileEntry{
      internal string name;
      internal int index;
      internal Asn1Codec.JsonItem info;
      internal bool isSubfolder;
    }
  }
}
