/*
 * Writes the help page for the proxy password option as fixed HTML into the request's output. Exec
 * may add a framing header, then writes the page literal and two marker comments in a fixed order,
 * all through PrintTagHandler.WriteOutput. The class holds no fields, so the output does not
 * change between calls. GetRootKeyWord returns the page, and ExecMIROREL forwards it to
 * KeywordBase.B.
 */
namespace MelmeTro.help.odata {
using System;
using System.Web;
internal sealed partial class CalviLia_p_ProxyPassword_rst : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage {
public CalviLia_p_ProxyPassword_rst() : base(null, null, null, "*") {
}
protected override internal void Exec(Asn1Codec.RequestContext ctx) {
Asn1Codec.WebContext webContext = Asn1Codec.ContextHolder.J();
Asn1Codec.ResponseWriter response;
// The header is skipped when no context is returned or when ctx.output.V.E() exceeds 1. For
// instance, a result of 5 gives 1 < 5 and skips it, while a result of 0 keeps it.
bool skipHeader = webContext == null || 1 < ctx.output.V.E();
if (!skipHeader) {
response = webContext.GetResponse();
// This asks browsers to frame the page only within the same origin. It is added before any page
// text.
response.AddHeader("X-Frame-Options", "SAMEORIGIN");
}
// The literal describes the password used with the ProxyServer proxy. It covers the NTLM, Kerberos
// and HTTP authentication cases, and links to the ProxyServer, ProxyPort, ProxyAuthScheme,
// ProxyUser and FirewallType pages, inside the shared layout.
Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n\r\n\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shCore.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shThemeDefault.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../../ui/common/css/help.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/tree.css\" />\r\n\r\n<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" id=\"whlayout\">\r\n  <tr id=\"whcontent\"> \r\n        <td height=\"100%\" id=whleftcol width=\"1%\" style=\"min-width:290px;\">        \r\n      <div id='whsizer' style='width:280px;'>\r\n            \r\n      </div>\r\n    </td>\r\n        \r\n    <td > \r\n      <div id=whiframe>        \r\n                <div id=\"wrapper\">\r\n          <div id=\"content\">\r\n            <h1 id=\"default\">Proxy Password Option</h1>\r\n\r\n\r\n\r\n\r\n<p>ProxyServer プロキシへの認証に使われるパスワード。</p>\r\n\r\n\r\n\r\n<h2>Default Value</h2>\r\n<p>\"\"</p>\r\n\r\n<h2>Remarks</h2>\r\n\r\n\r\r\n<p>このプロパティは、NTLM(Windows)、Kerberos、もしくはHTTP 認証をサポートするHTTP プロキシサーバーに認証するために使われます。HTTP プロキシを指定するためには、<a href=\"CalviLia_p_ProxyServer.rst\">ProxyServer</a> および<a href=\"CalviLia_p_ProxyPort.rst\">ProxyPort</a> を設定します。認証タイプを指定するためには<a href=\"CalviLia_p_ProxyAuthScheme.rst\">ProxyAuthScheme</a> を設定します。 </p>\r\r\n\r\r\n<p>HTTP 認証を使う場合、さらにHTTP プロキシに<a href=\"CalviLia_p_ProxyUser.rst\">ProxyUser</a> および<u>ProxyPassword</u> を設定します。 </p>\r\r\n\r\r\n<p>NTLM 認証を使う場合、Windows パスワードに<a href=\"CalviLia_p_ProxyUser.rst\">ProxyUser</a> および<u>ProxyPassword</u> を設定します。Kerberos 認証には、これらを入力する必要があります。</p>\r\r\n\r\r\n<p>SOCKS 5 認証もしくは、トンネリングは、<a href=\"CalviLia_p_FirewallType.rst\">FirewallType</a> を参照してください。</p>\r\r\n\r\r\n<p>デフォルトで、API Server はsystem プロキシを使います。他のプロキシに接続する場合には、これをfalse に設定します。 \r\n</p>\r\r\n\r\n\r\n\r\n\r\n\r\n              </p>\r\n              <table style=\"width:450px;\"><tbody><tr><td>&nbsp;</td></tr></tbody></table>\r\n            </div>\r\n          </div>\r\n                  <table style=\"width:450px;\"><tr><td>&nbsp;</td></tr></table>\r\n      </div>\r\n    </td>\r\n  </tr></table>\r\n\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/XRegExp.js\"></script> \r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shCore.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shAutoloader.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/help.js\"></script>\r\n  \r\n\r\n\r\n\r\n\r\n\r\n", false, false), ctx);
// The markers come after the full page and its scripts, so they enclose nothing.
Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- BEGIN CONTENT -->", false, false), ctx);
Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- END CONTENT -->", false, false), ctx);
}
/// <summary>
/// Gives back this page as the root keyword, with no lookup.
/// </summary>
public Asn1Codec.KeywordBase GetRootKeyWord() {
Asn1Codec.KeywordBase keyword = this;
return keyword;
}
/// <summary>
/// Passes this page and the context unchanged to KeywordBase.B.
/// </summary>
public void ExecMIROREL(Asn1Codec.RequestContext ctx) {
Asn1Codec.KeywordBase.B(this, ctx);
}
}
}
