/*
 * Writes the help page for the proxy port option as fixed HTML into the request's output. Exec
 * handles the optional framing header first, then the page literal, then the two marker comments,
 * in that order. No instance state is kept. GetRootKeyWord returns the page itself, and
 * ExecMIROREL forwards it to KeywordBase.B.
 */
namespace MelmeTro.help.odata {
using System.Web;
internal sealed class CalviLia_p_ProxyPort_rst : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage {
public CalviLia_p_ProxyPort_rst() : base(null, null, null, "*") {
}
protected override internal void Exec(Asn1Codec.RequestContext ctx) {
Asn1Codec.WebContext webContext = Asn1Codec.ContextHolder.J();
Asn1Codec.ResponseWriter response;
// This is true if there is no context or if ctx.output.V.E() is above 1. A value of 1 keeps the
// header step, because 1 < 1 is false, and a value of 3 skips it.
bool skipHeader = webContext == null || 1 < ctx.output.V.E();
if (!skipHeader) {
response = webContext.GetResponse();
// This header tells browsers to allow framing only from the same origin. It is set before the body
// is written.
response.AddHeader("X-Frame-Options", "SAMEORIGIN");
}
// The literal gives the option's title, a one-line description, the default value "80", and
// remarks that link to the ProxyServer and FirewallType pages, inside the shared layout,
// stylesheets and scripts.
Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n\r\n\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shCore.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shThemeDefault.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../../ui/common/css/help.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/tree.css\" />\r\n\r\n<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" id=\"whlayout\">\r\n  <tr id=\"whcontent\"> \r\n        <td height=\"100%\" id=whleftcol width=\"1%\" style=\"min-width:290px;\">        \r\n      <div id='whsizer' style='width:280px;'>\r\n            \r\n      </div>\r\n    </td>\r\n        \r\n    <td > \r\n      <div id=whiframe>        \r\n                <div id=\"wrapper\">\r\n          <div id=\"content\">\r\n            <h1 id=\"default\">Proxy Port Option</h1>\r\n\r\n\r\n\r\n\r\n<p>ProxyServer プロキシが起動しているTCP ポート。</p>\r\n\r\n\r\n\r\n<h2>Default Value</h2>\r\n<p>\"80\"</p>\r\n\r\n<h2>Remarks</h2>\r\n\r\n\r\r\n<p>HTTP トラフィックをリダイレクトするHTTP プロキシが実行されているポート。<a href=\"CalviLia_p_ProxyServer.rst\">ProxyServer</a> でHTTP プロキシを指定します。その他のプロキシタイプについては、<a href=\"CalviLia_p_FirewallType.rst\">FirewallType</a> を参照してください。\r\n</p>\r\r\n\r\n\r\n\r\n\r\n\r\n              </p>\r\n              <table style=\"width:450px;\"><tbody><tr><td>&nbsp;</td></tr></tbody></table>\r\n            </div>\r\n          </div>\r\n                  <table style=\"width:450px;\"><tr><td>&nbsp;</td></tr></table>\r\n      </div>\r\n    </td>\r\n  </tr></table>\r\n\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/XRegExp.js\"></script> \r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shCore.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shAutoloader.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/help.js\"></script>\r\n  \r\n\r\n\r\n\r\n\r\n\r\n", false, false), ctx);
// These two markers follow the full page and enclose no text.
Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- BEGIN CONTENT -->", false, false), ctx);
Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- END CONTENT -->", false, false), ctx);
}
/// <summary>
/// The page is returned as its own root keyword, upcast through a local.
/// </summary>
public Asn1Codec.KeywordBase GetRootKeyWord() {
Asn1Codec.KeywordBase keyword = this;
return keyword;
}
public void ExecMIROREL(Asn1Codec.RequestContext ctx) {
Asn1Codec.KeywordBase.B(this, ctx);
}
}
}
