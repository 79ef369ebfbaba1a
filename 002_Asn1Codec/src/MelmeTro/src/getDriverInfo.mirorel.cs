/*
 * Returns driver information by calling a GetDriverInfo operation whose prefix depends on
 * app.target. It first refuses with 403 any gated request whose referer is empty or does not match
 * the Host header, then adds X-Frame-Options. It includes config.rst before making the call in the
 * same context.
 */
namespace MelmeTro.src {
  internal sealed class getDriverInfo_mirorel : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage {
    /// <summary>
    /// All four inputs are optional; DriverType is limited to ADONET, JDBC or ODBC.
    /// </summary>
    public getDriverInfo_mirorel() : base((string)null, (string)null, (string)null, "*") {
      Asn1Codec.OperationInfo rsbinfo = new Asn1Codec.OperationInfo("getDriverInfo.mirorel");
      rsbinfo.SetDefaultRequired(true);
      rsbinfo.LoadFromString("<mirorel:info title=\"GetDriverInfo\" description=\"Get driver info.\" treatas=\"list\" >\n<input name=\"DriverName\" description=\"The driver name.\" required=\"False\" />\n<input name=\"DriverType\" description=\"The driver type.\" values=\"ADONET,JDBC,ODBC\" required=\"False\" />\n<input name=\"DriverClass\" description=\"The driver class.\" required=\"False\" />\n<input name=\"ConnectionStringType\" description=\"The connection string type.\" required=\"False\" />\n</mirorel:info>");
      rsbinfo.SetMethods("");
      this.SetInfo(rsbinfo);
    }

    protected internal override void Exec(Asn1Codec.RequestContext ctx) {
      Asn1Codec.WebContext request = Asn1Codec.ContextHolder.J();
      // Checked only when a web context exists and ctx.output.V.E() returns at most 1; a null Host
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
      // X-Frame-Options is added under the same condition as the referer check.
      if (response != null && ctx.output.V.E() <= 1) {
        response.GetResponse().AddHeader("X-Frame-Options", "SAMEORIGIN");
      }
      // The path is relative to this script and reaches the includes folder one level up.
      Asn1Codec.IncludeTag.ExecuteScript(new Asn1Codec.IncludeTag("../includes/config.rst", (string)null, GetScriptPath()), ctx);
      // When app.target is sync, the operation is syncGetDriverInfo; any other value, including a
      // missing one, gives appGetDriverInfo.
      Asn1Codec.MirorelCallKeyword.Run(new Asn1Codec.MirorelCallKeyword("[app.target | equals('sync','sync','app')]GetDriverInfo", (string)null, (string)null, "_meta", (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, GetScriptPath(), GetScriptName(), (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, true, (Asn1Codec.ContextAction)null, (Asn1Codec.ContextAction)null, (Asn1Codec.ContextAction)null, (Asn1Codec.ContextAction)null, (Asn1Codec.ErrorHandler)null), ctx);
    }

    public Asn1Codec.KeywordBase GetRootKeyWord() => this;

    public void ExecMIROREL(Asn1Codec.RequestContext ctx) => Asn1Codec.KeywordBase.B(this, ctx);
  }
}
