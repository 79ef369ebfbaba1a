/*
 * Returns the profile settings as the _settings item. Before that, it refuses with 403 any request
 * that fails the referer check and adds X-Frame-Options.
 */
namespace MelmeTro.src {
  internal sealed class getProfile_mirorel : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage {
    public getProfile_mirorel() : base((string)null, (string)null, (string)null, "*") {
      Asn1Codec.OperationInfo rsbinfo = new Asn1Codec.OperationInfo("getProfile.mirorel");
      rsbinfo.SetDefaultRequired(true);
      // The info element declares no inputs or outputs.
      rsbinfo.LoadFromString("<mirorel:info title=\"Profile\" description=\"The configuration settings for your personal AS2 profile.\" treatas=\"list\" >\n</mirorel:info>");
      rsbinfo.SetMethods("");
      this.SetInfo(rsbinfo);
    }

    /// <summary>
    /// Refused with 403 when the referer is empty or its authority is not the Host header; nested calls
    /// bypass the check.
    /// </summary>
    protected internal override void Exec(Asn1Codec.RequestContext ctx) {
      Asn1Codec.WebContext request = Asn1Codec.ContextHolder.J();
      if (request != null && ctx.output.V.E() <= 1) {
        Asn1Codec.HttpRequestWrapper httpRequest = request.GetRequest();
        if (httpRequest != null) {
          string referer = httpRequest.GetHeader("referer");
          string host = httpRequest.GetHeader("host");
          // A null Host header is compared as an empty string.
          if (Asn1Codec.Utilities2.IsEmpty(referer) || !Asn1Codec.Utilities2.RefererMatchesHost(referer, host == null ? "" : host)) {
            Asn1Codec.ResponseWriter forbidden = request.GetResponse();
            if (forbidden != null) {
              forbidden.SetStatusCode(403);
            }
            return;
          }
        }
      }
      // Added only when a web context exists and ctx.output.V.E() returns at most 1, the same gate
      // the referer check uses.
      Asn1Codec.WebContext response = Asn1Codec.ContextHolder.J();
      if (response != null && ctx.output.V.E() <= 1) {
        response.GetResponse().AddHeader("X-Frame-Options", "SAMEORIGIN");
      }
      // Writes the _settings item as the list output; a request refused above never reaches this
      // line.
      Asn1Codec.PushElement.WriteItem(new Asn1Codec.PushElement("_settings", (string)null, (string)null, (string)null, (string)null, (Asn1Codec.ContextAction)null), ctx);
    }

    public Asn1Codec.KeywordBase GetRootKeyWord() => this;

    public void ExecMIROREL(Asn1Codec.RequestContext ctx) => Asn1Codec.KeywordBase.B(this, ctx);
  }
}
