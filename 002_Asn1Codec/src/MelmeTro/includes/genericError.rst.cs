/*
 * Renders an HTML error panel that shows the request's _code and _description values, HTML-encoded
 * and with fallback text when either is missing. It first adds X-Frame-Options when a web context
 * is present, then runs config.rst in the same context before printing.
 */
namespace MelmeTro.includes {
  internal sealed class genericError_rst : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage {
    public genericError_rst() : base((string)null, (string)null, (string)null, "*") {}

    protected internal override void Exec(Asn1Codec.RequestContext ctx) {
      Asn1Codec.WebContext request = Asn1Codec.ContextHolder.J();
      if (request != null && ctx.output.V.E() <= 1) {
        request.GetResponse().AddHeader("X-Frame-Options", "SAMEORIGIN");
      }
      // Runs before the template so anything config.rst sets is in place when the template's
      // bracket expressions are evaluated.
      Asn1Codec.IncludeTag.ExecuteScript(new Asn1Codec.IncludeTag("config.rst", (string)null, GetScriptPath()), ctx);
      Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n\r\n<div class=\"panel panel-danger\">\r\n  <div class=\"panel-heading\">\r\n    <h3 class=\"panel-title\">エラー: [_code | def('不明') | htmlencode]</h3>\r\n  </div>\r\n  <div class=\"panel-body\">\r\n    [_description | def('不明なエラー。') | htmlencode]<br/>\r\n    サポートはこちら<a href=\"mailto:support@[app.companyshort | tolower].co.jp\">support@[app.companyshort | tolower].co.jp</a> まで。\r\n  </div>\r\n</div>\r\n", false, false), ctx);
    }

    public Asn1Codec.KeywordBase GetRootKeyWord() => this;

    public void ExecMIROREL(Asn1Codec.RequestContext ctx) => Asn1Codec.KeywordBase.B(this, ctx);
  }
}
