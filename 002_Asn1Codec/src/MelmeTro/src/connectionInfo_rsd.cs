/*
 * Serves connectionInfo.rsd, the JSON endpoint the connections page reads and deletes through. The
 * constructor builds operation metadata from an info string, listing Name, ProviderName, read-only
 * ProviderClass and ConnectionString, along with the allowed verbs, and registers it with SetInfo.
 * Exec refuses cross-site calls with 403, adds the SAMEORIGIN header, then builds four handlers
 * keyed by verb lists. Each handler calls one app operation (get, create, update or delete
 * connections) with output item "out", writes those items through PushElement, and is given this
 * script's name and path before KeywordBase.B runs it.
 */
namespace MelmeTro.src {
  using System;
  using System.Data.Common;
  using System.Resources;
  using System.Web;
  using System.Web.Caching;

  using MelmeTro;
  using MelmeTro.Formatters;

  using Asn1Codec;

  internal sealed partial class connectionInfo_rsd : KeywordBase, IMirorelPage {

    public connectionInfo_rsd() : base(null, null, null, "*") {
      OperationInfo operation;
      operation = new OperationInfo("connectionInfo.rsd");
      // Set before LoadFromString, although each attribute in the string states required="False"
      // itself.
      operation.SetDefaultRequired((true));
      operation.LoadFromString("<mirorel:info title=\"ConnectionInfo\" description=\"Retrieves and DELETE and UPDATE data connections.\" treatas=\"list\" >\n<attr name=\"Name\" description=\"The name of the data connection.\" xs:type=\"string\" required=\"False\" />\n<attr name=\"ProviderName\" description=\"The name of the ADO.NET provider for the data connection.\" xs:type=\"string\" required=\"False\" />\n<attr name=\"ProviderClass\" description=\"The class name of the ADO.NET provider for the data connection.\" xs:type=\"string\" readonly=\"true\" required=\"False\" />\n<attr name=\"ConnectionString\" description=\"The connection string for the data connection.\" xs:type=\"string\" required=\"False\" />\n</mirorel:info>");
      // merge and patch are listed here and are also named in the PUT handler's verb string.
      operation.SetMethods(("get, post, put,merge,patch, delete"));
      SetInfo(operation);
    }
    #pragma warning disable 1591
    protected internal override void Exec(RequestContext ctx) {
      WebContext pc;
      ResponseWriter httpresponse;

      // cross-domain AJAX prevention
      Asn1Codec.HttpRequestWrapper request;
      string referer;
      string host;
      // A request is refused with 403 when its Referer is empty or its parsed authority does not
      // equal the Host header, so a browser call from another site gets no data. A missing Host is
      // compared as an empty string. The check is skipped when there is no web context or no
      // request, and when ctx.output.V.E() is above 1.
      if ((pc = Asn1Codec.ContextHolder.J()) != null && ctx.output.V.E() <= 1 && (request = pc.GetRequest()) != null && ((Utilities2.IsEmpty(referer = request.GetHeader("referer")) || (Asn1Codec.Utilities2.RefererMatchesHost(referer, ((host = request.GetHeader("host")) == null ? "":host)) == false)))) {
        // Without a response object, no status is set, but the method still returns with no
        // output.
        if ((httpresponse = pc.GetResponse()) != null) {
          httpresponse.SetStatusCode(403);
        }
        // Returning here means a refused request reaches no header and no connection operation.
        return;
      }

      // setting httpHandler to default to SAMEORIGIN
      WebContext ectx;
      if ((ectx = Asn1Codec.ContextHolder.J()) != null && ctx.output.V.E() <= 1 && (httpresponse = ectx.GetResponse()) != null) {
        httpresponse.AddHeader("X-Frame-Options", "SAMEORIGIN");
      }

      // use the default GET verb handler
      KeywordBase getHandler = new KeywordBase("get", null, null, "*", delegate(RequestContext ctx1) {
        // The inner delegate writes the "out" item with PushElement, which is how the connection
        // list reaches the JSON the page parses as items.
        MirorelCallKeyword.Run(new MirorelCallKeyword("appGetConnections", null, "out", "_meta", null, null, null, null, null, null, null, null, null, null, null, null, null, GetScriptPath(), GetScriptName(), null, null, null, null, null, null, false, null,
       delegate(RequestContext ctx2) {
         PushElement.WriteItem(new PushElement("out", null, null, null, null, null), ctx2);
       }
       , null, null, null), ctx1);
      }, null, null);
      // Path and directory come from this page, matching the script path and name passed into the
      // call.
      getHandler.SetPath(GetScriptName());
      getHandler.SetDirectory(GetScriptPath());
      KeywordBase.B(getHandler, ctx);

      // use the default POST verb handler
      KeywordBase postHandler = new KeywordBase("post", null, null, "*", delegate(RequestContext ctx1) {
        // Create runs through appCreateConnection, using the same "out" item writing as GET.
        MirorelCallKeyword.Run(new MirorelCallKeyword("appCreateConnection", null, "out", "_meta", null, null, null, null, null, null, null, null, null, null, null, null, null, GetScriptPath(), GetScriptName(), null, null, null, null, null, null, false, null,
       delegate(RequestContext ctx2) {
         PushElement.WriteItem(new PushElement("out", null, null, null, null, null), ctx2);
       }
       , null, null, null), ctx1);
      }, null, null);
      postHandler.SetPath(GetScriptName());
      postHandler.SetDirectory(GetScriptPath());
      KeywordBase.B(postHandler, ctx);

      // use the default PUT verb handler
      KeywordBase putHandler = new KeywordBase("put,merge,patch", null, null, "*", delegate(RequestContext ctx1) {
        MirorelCallKeyword.Run(new MirorelCallKeyword("appUpdateConnection", null, "out", "_meta", null, null, null, null, null, null, null, null, null, null, null, null, null, GetScriptPath(), GetScriptName(), null, null, null, null, null, null, false, null,
       delegate(RequestContext ctx2) {
         PushElement.WriteItem(new PushElement("out", null, null, null, null, null), ctx2);
       }
       , null, null, null), ctx1);
      }, null, null);
      putHandler.SetPath(GetScriptName());
      putHandler.SetDirectory(GetScriptPath());
      KeywordBase.B(putHandler, ctx);

      // use the default DELETE verb handler
      KeywordBase deleteHandler = new KeywordBase("delete", null, null, "*", delegate(RequestContext ctx1) {
        MirorelCallKeyword.Run(new MirorelCallKeyword("appDeleteConnection", null, "out", "_meta", null, null, null, null, null, null, null, null, null, null, null, null, null, GetScriptPath(), GetScriptName(), null, null, null, null, null, null, false, null,
       delegate(RequestContext ctx2) {
         PushElement.WriteItem(new PushElement("out", null, null, null, null, null), ctx2);
       }
       , null, null, null), ctx1);
      }, null, null);
      // Set like the other handlers before running, so the delete call resolves against this
      // script too.
      deleteHandler.SetPath(GetScriptName());
      deleteHandler.SetDirectory(GetScriptPath());
      KeywordBase.B(deleteHandler, ctx);

      #pragma warning restore 1591
    }

    /// <summary>
    ///  Return the keyword representing this instance.
    /// </summary>
    public KeywordBase GetRootKeyWord() { return this; }

    /// <summary>
    ///  Execute this keyword.
    /// </summary>
    public void ExecMIROREL(RequestContext ctx) { KeywordBase.B(this, ctx); }

  }


}
