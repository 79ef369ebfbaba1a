/*
 * Returns an OAuth authorization URL by setting AccessType and CallbackURL and then calling
 * GetOAuthAuthorizationURL under the prefix that AppOps() returns. The referer check and the
 * X-Frame-Options header come first, and a failed check returns 403 before either value is set.
 */
namespace MelmeTro.src {
  internal sealed class getOAuthAuthorizationURL_mirorel : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage {
    /// <summary>
    /// Any input is taken as a connection property; the only declared output is URL.
    /// </summary>
    public getOAuthAuthorizationURL_mirorel() : base((string)null, (string)null, (string)null, "*") {
      Asn1Codec.OperationInfo rsbinfo = new Asn1Codec.OperationInfo("getOAuthAuthorizationURL.mirorel");
      rsbinfo.SetDefaultRequired(true);
      rsbinfo.LoadFromString("<mirorel:info title=\"GetOAuthAuthorizationURL\" description=\"Retrieves the OAuth Authorization URL.\" treatas=\"list\" >\n<input name=\"*\" description=\"The connection property.\" required=\"False\" />\n<output name=\"URL\" description=\"The URL.\"/>\n</mirorel:info>");
      rsbinfo.SetMethods("");
      this.SetInfo(rsbinfo);
    }

    protected internal override void Exec(Asn1Codec.RequestContext ctx) {
      Asn1Codec.WebContext request = Asn1Codec.ContextHolder.J();
      // Gated on a web context existing and ctx.output.V.E() returning at most 1; a null Host
      // header is compared as an empty string.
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
      if (response != null && ctx.output.V.E() <= 1) {
        response.GetResponse().AddHeader("X-Frame-Options", "SAMEORIGIN");
      }
      // Both values are set before the call so the operation can read them from the same context;
      // AccessType is set to OFFLINE.
      Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement((string)null, "AccessType", "OFFLINE", (string)null, (string)null), ctx);
      Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement((string)null, "CallbackURL", "http[_request.server:HTTPS | toupper | equals('OFF', '', 's')]://[_request.server:HTTP_HOST][_request.other:applicationpath | endswith('/','[_request.other:applicationpath]','[_request.other:applicationpath]/')]src/oauthCallback.rst", (string)null, (string)null), ctx);
      Asn1Codec.MirorelCallKeyword.Run(new Asn1Codec.MirorelCallKeyword("[AppOps()]GetOAuthAuthorizationURL", (string)null, (string)null, "_meta", (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, GetScriptPath(), GetScriptName(), (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, true, (Asn1Codec.ContextAction)null, (Asn1Codec.ContextAction)null, (Asn1Codec.ContextAction)null, (Asn1Codec.ContextAction)null, (Asn1Codec.ErrorHandler)null), ctx);
    }

    public Asn1Codec.KeywordBase GetRootKeyWord() => this;

    public void ExecMIROREL(Asn1Codec.RequestContext ctx) => Asn1Codec.KeywordBase.B(this, ctx);

    internal sealed class OptionsHolder {
      internal bool IsEnabled;

      internal Asn1Codec.ItemAttributes State;

      internal bool IsDirty;

      internal Asn1Codec.ObjectStack2 Filter;
    }
  }
}
