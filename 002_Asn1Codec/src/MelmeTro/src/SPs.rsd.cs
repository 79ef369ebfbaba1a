/*
 * Exposes a list resource with get and delete methods. Each method forwards to the odataGetSPs or
 * odataDeleteSPs operation and writes every returned item under the name out. Exec first rejects,
 * with status 403, any request whose Referer header does not match its Host header. It then adds
 * X-Frame-Options, builds the get action and the delete action, and passes each to KeywordBase.B
 * in that order.
 */
using System;
using MelmeTro;

namespace MelmeTro.src {
  sealed class SPs_rsd : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage {
    /// <summary>
    /// The metadata declares sp as the key attribute and Schema as a second attribute, both
    /// optional, and limits the methods to get and delete.
    /// </summary>
    public SPs_rsd() : base(null, null, null, "*")
    {
      Asn1Codec.OperationInfo info = new Asn1Codec.OperationInfo("SPs.rsd");
      info.SetDefaultRequired(true);
      info.LoadFromString("<mirorel:info title=\"SPs\" description=\"Retrieves a list of stored procedure exposed by the application.\" treatas=\"list\" >\n<attr name=\"sp\" description=\"The name of the stored procedure.\" key=\"true\" required=\"False\" />\n<attr name=\"Schema\" description=\"The schema file.\" required=\"False\" />\n</mirorel:info>");
      info.SetMethods("get, delete");
      SetInfo(info);
    }
    
    /// <summary>
    /// The referer check runs only when there is a current web context, ctx.output.V.E() is at most
    /// 1, and a request exists. An empty referer fails the check, and a null host compares as an
    /// empty string. On failure the method returns before any action is built, setting 403 only if
    /// a response object exists.
    /// </summary>
    protected internal override void Exec(Asn1Codec.RequestContext ctx) {
      Asn1Codec.WebContext _reqctx = Asn1Codec.ContextHolder.GetCurrent();
      if (_reqctx != null && ctx.output.V.E() <= 1) {
        Asn1Codec.HttpRequestWrapper _path = _reqctx.GetRequest();
        if (_path != null) {
          string referer = _path.GetHeader("referer");
          string origin = _path.GetHeader("host");
          if (!(!Asn1Codec.Utilities2.IsEmpty(referer) && Asn1Codec.Utilities2.RefererMatchesHost(referer, (origin == null) ? "" : origin))) {
            Asn1Codec.ResponseWriter _resp = _reqctx.GetResponse();
            if (_resp != null) {
              _resp.SetStatusCode(403);
            }

            return;
          }

        }

      }

      Asn1Codec.WebContext _reqctx1 = Asn1Codec.ContextHolder.GetCurrent();
      if (_reqctx1 != null && ctx.output.V.E() <= 1) {
        Asn1Codec.ResponseWriter _resp = _reqctx1.GetResponse();
        _resp.AddHeader("X-Frame-Options", "SAMEORIGIN");
      }

      Asn1Codec.KeywordBase getAction = new Asn1Codec.KeywordBase("get", null, null, "*", delegate(Asn1Codec.RequestContext ctx1) {
        // The inner delegate is the callback given to the call; it pushes the item named out, the
        // same output name passed to the call.
        Asn1Codec.MirorelCallKeyword.Run(new Asn1Codec.MirorelCallKeyword("odataGetSPs", null, "out", "_meta", null, null, null, null, null, null, null, null, null, null, null, null, null, GetScriptPath(), GetScriptName(), null, null, null, null, null, null, false, null, delegate(Asn1Codec.RequestContext ctx2) {
          Asn1Codec.PushElement.WriteItem(new Asn1Codec.PushElement("out", null, null, null, null, null), ctx2);
        }, null, null, null), ctx1);

        return;
      }, null, null);
      getAction.SetPath(GetScriptName());
      getAction.SetDirectory(GetScriptPath());
      Asn1Codec.KeywordBase.B(getAction, ctx);
      Asn1Codec.KeywordBase deleteAction = new Asn1Codec.KeywordBase("delete", null, null, "*", delegate(Asn1Codec.RequestContext ctx1) {
        // This has the same shape as the get action, with odataDeleteSPs in place of odataGetSPs.
        Asn1Codec.MirorelCallKeyword.Run(new Asn1Codec.MirorelCallKeyword("odataDeleteSPs", null, "out", "_meta", null, null, null, null, null, null, null, null, null, null, null, null, null, GetScriptPath(), GetScriptName(), null, null, null, null, null, null, false, null, delegate(Asn1Codec.RequestContext ctx2) {
          Asn1Codec.PushElement.WriteItem(new Asn1Codec.PushElement("out", null, null, null, null, null), ctx2);
        }, null, null, null), ctx1);

        return;
      }, null, null);
      deleteAction.SetPath(GetScriptName());
      deleteAction.SetDirectory(GetScriptPath());
      Asn1Codec.KeywordBase.B(deleteAction, ctx);
    }
    
    public Asn1Codec.KeywordBase GetRootKeyWord() {
      return this;
    }

    public void ExecMIROREL(Asn1Codec.RequestContext ctx)
    {
      Asn1Codec.KeywordBase.B(this, ctx);
    }
  }
}
