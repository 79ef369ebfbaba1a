/*
 * Writes the help page for the proxy auto-detect option into the request's output as fixed HTML.
 * Exec first decides whether to add a framing header, then writes the page body and two marker
 * comments, all through PrintTagHandler.WriteOutput with the same context. The class has no
 * fields, so every call produces the same text. ExecMIROREL passes the page to KeywordBase.B.
 */
namespace MelmeTro.help.odata {
using System.Web;
internal sealed class CalviLia_p_ProxyAutoDetect_rst : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage {
public CalviLia_p_ProxyAutoDetect_rst() : base(null, null, null, "*") {
}
protected override internal void Exec(Asn1Codec.RequestContext ctx) {
Asn1Codec.WebContext webContext = Asn1Codec.ContextHolder.J();
Asn1Codec.ResponseWriter response;
// The header step is skipped when the context is null, so GetResponse is never called on null, or
// when ctx.output.V.E() returns more than 1. For example, 2 gives 1 < 2 and the header is skipped,
// while 0 or 1 lets it through.
bool skipHeader = webContext == null || 1 < ctx.output.V.E();
if (!skipHeader) {
response = webContext.GetResponse();
// SAMEORIGIN lets browsers show this page in a frame only when the framing page has the same
// origin. The header is added before any page text is written.
response.AddHeader("X-Frame-Options", "SAMEORIGIN");
}
// One literal holds the whole page: stylesheets, the layout table, the option's title, description
// and default value true, links to the ProxyServer and FirewallType pages, and the closing
// scripts.
Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n\r\n\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shCore.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shThemeDefault.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../../ui/common/css/help.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/tree.css\" />\r\n\r\n<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" id=\"whlayout\">\r\n  <tr id=\"whcontent\"> \r\n        <td height=\"100%\" id=whleftcol width=\"1%\" style=\"min-width:290px;\">        \r\n      <div id='whsizer' style='width:280px;'>\r\n            \r\n      </div>\r\n    </td>\r\n        \r\n    <td > \r\n      <div id=whiframe>        \r\n                <div id=\"wrapper\">\r\n          <div id=\"content\">\r\n            <h1 id=\"default\">Proxy Auto Detect Option</h1>\r\n\r\n\r\n\r\n\r\n<p>これは、システムプロキシ設定を使用するかどうかを示します。カスタムプロキシ設定を使用するには、ProxyAutoDetect をFALSE に設定します。これは他のプロキシ設定より優先されます。</p>\r\n\r\n\r\n\r\n<h2>Default Value</h2>\r\n<p>true</p>\r\n\r\n<h2>Remarks</h2>\r\n\r\n\r\r\n<p>デフォルトで、API Server はsystem HTTP プロキシを使います。他のプロキシに接続する場合には、これをfalse に設定します。</p>\r\r\n\r\r\n<p>HTTP プロキシへの接続には、<a href=\"CalviLia_p_ProxyServer.rst\">ProxyServer</a> を参照してください。</p>\r\r\n\r\r\n<p>SOCKS やトンネリングなどの他のプロキシには、<a href=\"CalviLia_p_FirewallType.rst\">FirewallType</a> を参照してください。\r\n</p>\r\r\n\r\n\r\n\r\n\r\n\r\n              </p>\r\n              <table style=\"width:450px;\"><tbody><tr><td>&nbsp;</td></tr></tbody></table>\r\n            </div>\r\n          </div>\r\n                  <table style=\"width:450px;\"><tr><td>&nbsp;</td></tr></table>\r\n      </div>\r\n    </td>\r\n  </tr></table>\r\n\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/XRegExp.js\"></script> \r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shCore.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shAutoloader.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/help.js\"></script>\r\n  \r\n\r\n\r\n\r\n\r\n\r\n", false, false), ctx);
// Both markers are written after the scripts, one right after the other, so nothing lies between
// them in the output.
Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- BEGIN CONTENT -->", false, false), ctx);
Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- END CONTENT -->", false, false), ctx);
}
/// <summary>
/// The page acts as its own root keyword.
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
