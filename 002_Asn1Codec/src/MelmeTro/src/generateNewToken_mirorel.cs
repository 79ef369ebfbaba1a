/*
 * Returns the caller one item whose authtoken field holds text from the randomtext formatter. Exec
 * refuses with 403 a request whose Referer does not match this host. It then sets X-Frame-Options,
 * builds the value in the result item and pushes it once.
 */
using System.Management;
using System.Runtime.CompilerServices;
using System.Security.Authentication;
using nsoftware.Sys.Internal.Public;

namespace MelmeTro.src{
  internal sealed class generateNewToken_mirorel : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage{
    public generateNewToken_mirorel() : base(((string)(null)), ((string)(null)), ((string)(null)), "*") {
      Asn1Codec.OperationInfo info =
      new Asn1Codec.OperationInfo("generateNewToken.mirorel");
      info.SetDefaultRequired(true);
      info.LoadFromString("<mirorel:info title=\"generateNewToken\" description=\"Generate a new" +
      " token.\" treatas=\"list\" >\n<output name=\"authtoken\" descr" +
      "iption=\"A new authtoken.\"/>\n</mirorel:info>");
      info.SetMethods("");
      SetInfo(info);
    }
    protected internal override void Exec(Asn1Codec.RequestContext ctx){
      Asn1Codec.WebContext oHTTP =
      Asn1Codec.ContextHolder.J();
      // The Referer check and the header both depend on a web context being present and the
      // ctx.output check passing. Without them the token is generated with no check.
      if ((oHTTP != null) && (ctx.output.V.E() <= (1))){
        Asn1Codec.HttpRequestWrapper oHTTPRequest =
        oHTTP.GetRequest();
        if (oHTTPRequest != null){
          string referer =
          oHTTPRequest.GetHeader("referer");
          string host =
          oHTTPRequest.GetHeader("host");
          // Refuses the request with 403 unless the Referer is a non-empty absolute address whose
          // authority is this request's Host. This stops other sites from making this request to mint tokens.
          if (!(!Asn1Codec.Utilities2.IsEmpty(referer) && Asn1Codec.Utilities2.RefererMatchesHost(referer, (host == null ? "" : (host))))){
            Asn1Codec.ResponseWriter oHTTPResponse =
            oHTTP.GetResponse();
            if (oHTTPResponse != null){
              oHTTPResponse.SetStatusCode(403);
            }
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
      // The value comes from the randomtext formatter with argument 20, applied to foo. The result
      // item's authtoken field is the one output the info declares.
      Asn1Codec.SetElement.ApplyTo((new Asn1Codec.SetElement("result", "authtoken", "[foo | randomtext('20')]", ((string)(null)), ((string)(null))))
      , ctx);
      // A single push produces the single row the caller receives. Nothing is pushed when the 403
      // path returns early.
      Asn1Codec.PushElement.WriteItem((new Asn1Codec.PushElement("result", ((string)(null)), ((string)(null)), ((string)(null)), ((string)(null)), ((Asn1Codec.ContextAction)(null))))
      , ctx);
    }
    public Asn1Codec.KeywordBase GetRootKeyWord(){
      return this;
    }
    public void ExecMIROREL(Asn1Codec.RequestContext ctx){
      Asn1Codec.KeywordBase.B(this, ctx);
    }
  }
}
