/*
 * Writes the help page for the proxy SSL type option into the request's output. Exec checks
 * whether a web context exists and how ctx.output.V.E() compares with 1 before adding a framing
 * header, then writes the fixed page and two markers through PrintTagHandler.WriteOutput. Each
 * call writes the same text, because the class keeps no state. ExecMIROREL sends the page and
 * context to KeywordBase.B.
 */
namespace MelmeTro.help.odata {
using System;
using System.Web;
internal sealed partial class CalviLia_p_ProxySSLType_rst : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage {
public CalviLia_p_ProxySSLType_rst() : base(null, null, null, "*") {
}
protected override internal void Exec(Asn1Codec.RequestContext ctx) {
Asn1Codec.WebContext webContext = Asn1Codec.ContextHolder.J();
Asn1Codec.ResponseWriter response;
// Short-circuit order matters: the null test runs first, so later code reads webContext only when
// it exists. If E() returns 2, the header is skipped. If it returns 1, the header is added.
bool skipHeader = webContext == null || 1 < ctx.output.V.E();
if (!skipHeader) {
response = webContext.GetResponse();
// With SAMEORIGIN, browsers frame this page only inside pages from its own origin.
response.AddHeader("X-Frame-Options", "SAMEORIGIN");
}
// Besides the shared layout, the literal lists the four allowed values AUTO, ALWAYS, NEVER and
// TUNNEL in a table. It names AUTO as the default and explains that AUTO picks TUNNEL for HTTPS
// URLs and NEVER for HTTP URLs.
Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n\r\n\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shCore.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shThemeDefault.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../../ui/common/css/help.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/tree.css\" />\r\n\r\n<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" id=\"whlayout\">\r\n  <tr id=\"whcontent\"> \r\n        <td height=\"100%\" id=whleftcol width=\"1%\" style=\"min-width:290px;\">        \r\n      <div id='whsizer' style='width:280px;'>\r\n            \r\n      </div>\r\n    </td>\r\n        \r\n    <td > \r\n      <div id=whiframe>        \r\n                <div id=\"wrapper\">\r\n          <div id=\"content\">\r\n            <h1 id=\"default\">Proxy SSL Type Option</h1>\r\n\r\n\r\n\r\n\r\n<p>ProxyServer プロキシへの接続時に使用するSSL タイプ。</p>\r\n\r\n\r\n\r\n<h2>Default Value</h2>\r\n<p>\"AUTO\"</p>\r\n\r\n<h2>Remarks</h2>\r\n\r\n\r\r\n<p>このプロパティは、<a href=\"CalviLia_p_ProxyServer.rst\">ProxyServer</a> で指定されたHTTP プロキシへの接続にSSL を使用するかどうかを決定します。この値は、AUTO、ALWAYS、NEVER、TUNNEL のいずれかです。有効な値は次のとおりです。\r\n<p /><center><table class='table'><tr style='display: none;'><td /><td /></tr><tr><td style=\"white-space:nowrap\">AUTO</td><td>デフォルト設定。URL がHTTPS URL の場合、API Server は、TUNNEL オプションを使います。URL がHTTP URL の場合、コンポーネントはNEVER オプションを使います。</td></tr><tr><td style=\"white-space:nowrap\">ALWAYS</td><td>接続は、常にSSL 有効となります。</td></tr><tr><td style=\"white-space:nowrap\">NEVER</td><td>接続は、SSL 有効になりません。</td></tr><tr><td style=\"white-space:nowrap\">TUNNEL</td><td>接続は、トンネリングプロキシを経由します:プロキシサーバーがリモートホストへの接続を開き、プロキシを経由して通信が行われます。</td></tr></table></center><p />\r\n</p>\r\r\n\r\n\r\n\r\n\r\n\r\n              </p>\r\n              <table style=\"width:450px;\"><tbody><tr><td>&nbsp;</td></tr></tbody></table>\r\n            </div>\r\n          </div>\r\n                  <table style=\"width:450px;\"><tr><td>&nbsp;</td></tr></table>\r\n      </div>\r\n    </td>\r\n  </tr></table>\r\n\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/XRegExp.js\"></script> \r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shCore.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shAutoloader.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/help.js\"></script>\r\n  \r\n\r\n\r\n\r\n\r\n\r\n", false, false), ctx);
// The BEGIN and END markers are written one after the other, after the closing scripts.
Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- BEGIN CONTENT -->", false, false), ctx);
Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- END CONTENT -->", false, false), ctx);
}
/// <summary>
/// Returns this page as its own root keyword.
/// </summary>
public Asn1Codec.KeywordBase GetRootKeyWord() {
Asn1Codec.KeywordBase keyword = this;
return keyword;
}
/// <summary>
/// Hands this page and the same request context to KeywordBase.B.
/// </summary>
public void ExecMIROREL(Asn1Codec.RequestContext ctx) {
Asn1Codec.KeywordBase.B(this, ctx);
}
}
}
