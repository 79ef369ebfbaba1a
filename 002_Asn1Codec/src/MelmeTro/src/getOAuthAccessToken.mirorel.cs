/*
 * Obtains an OAuth access token by calling GetOAuthAccessToken under the prefix that AppOps()
 * returns. The referer check and the X-Frame-Options header come first. Any input is accepted as a
 * connection property, and any output name may be returned. The nested classes each hold a single
 * field.
 */
namespace MelmeTro.src {
  internal sealed partial class getOAuthAccessToken_mirorel : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage {
    /// <summary>
    /// The * input and output names let callers pass any connection property and receive any OAuth
    /// property without declaring them.
    /// </summary>
    public getOAuthAccessToken_mirorel() : base((string)null, (string)null, (string)null, "*") {
      Asn1Codec.OperationInfo rsbinfo = new Asn1Codec.OperationInfo("getOAuthAccessToken.mirorel");
      rsbinfo.SetDefaultRequired(true);
      rsbinfo.LoadFromString("<mirorel:info title=\"getOAuthAccessToken\" description=\"Retrieves the OAuth AccessToken.\" treatas=\"list\" >\n<input name=\"*\" description=\"The connection property.\" required=\"False\" />\n<output name=\"*\" description=\"The oauth property.\"/>\n</mirorel:info>");
      rsbinfo.SetMethods("");
      this.SetInfo(rsbinfo);
    }

    /// <summary>
    /// Refuses with 403 any request whose referer's authority is not this Host, before the token call
    /// can run.
    /// </summary>
    protected internal override void Exec(Asn1Codec.RequestContext ctx) {
      Asn1Codec.WebContext request = Asn1Codec.ContextHolder.J();
      // The check applies only when a web context exists and ctx.output.V.E() returns at most 1; a
      // missing Host header is compared as an empty string.
      if (request != null && ctx.output.V.E() <= 1) {
        Asn1Codec.HttpRequestWrapper httpRequest = request.GetRequest();
        if (httpRequest != null) {
          string referer = httpRequest.GetHeader("referer");
          string host = httpRequest.GetHeader("host");
          if (Asn1Codec.Utilities2.IsEmpty(referer) || !Asn1Codec.Utilities2.RefererMatchesHost(referer, host == null ? "" : host)) {
            Asn1Codec.ResponseWriter forbidden = request.GetResponse();
            if (forbidden != null) {
              forbidden.SetStatusCode(403);
            }
            return;
          }
        }
      }
      Asn1Codec.WebContext response = Asn1Codec.ContextHolder.J();
      // Added only under the same condition that gates the referer check.
      if (response != null && ctx.output.V.E() <= 1) {
        response.GetResponse().AddHeader("X-Frame-Options", "SAMEORIGIN");
      }
      // The operation name is the result of AppOps() followed by GetOAuthAccessToken, resolved
      // when the call runs.
      Asn1Codec.MirorelCallKeyword.Run(new Asn1Codec.MirorelCallKeyword("[AppOps()]GetOAuthAccessToken", (string)null, (string)null, "_meta", (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, GetScriptPath(), GetScriptName(), (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, true, (Asn1Codec.ContextAction)null, (Asn1Codec.ContextAction)null, (Asn1Codec.ContextAction)null, (Asn1Codec.ContextAction)null, (Asn1Codec.ErrorHandler)null), ctx);
    }

    public Asn1Codec.KeywordBase GetRootKeyWord() => this;

    public void ExecMIROREL(Asn1Codec.RequestContext ctx) => Asn1Codec.KeywordBase.B(this, ctx);

    internal sealed class UintArrayHolder {
      internal uint[] Values;
    }


    internal sealed class ResultSetHolder {
      internal EvdeFen.Sql.IResultSet Results;
    }

    internal sealed class ReaderContextHolder {
      internal Asn1Codec.SessionState3 Session;
    }
  }
}
