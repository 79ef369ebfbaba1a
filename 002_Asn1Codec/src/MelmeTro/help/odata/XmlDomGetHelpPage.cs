/*
 * Writes a fixed Japanese help page for the xmlDOMGet operation into the request output. Exec may
 * first add an X-Frame-Options header. It then writes the page markup and two marker strings, in
 * that order, through PrintTagHandler.WriteOutput. The IMirorelPage members return the page itself
 * and pass it to KeywordBase.B.
 */
using Asn1Codec;
namespace MelmeTro.help.odata
{
internal sealed class pg_op_xmldomget_rst:KeywordBase,IMirorelPage
{
public pg_op_xmldomget_rst():base(null,null,null,"*")
{
}
protected internal override void Exec(RequestContext ctx)
{
WebContext responseStream=ContextHolder.J();
// The header is added only when a web context exists and ctx.output.V.E() returns at most 1. With
// 2, for instance, only the header is skipped and the page is still written.
if(responseStream != null&&ctx.output.V.E() <= 1)
{
ResponseWriter httpResp=responseStream.GetResponse();
// SAMEORIGIN tells browsers to show this page in a frame only when the framing page has the same
// origin. It is set before the body because HTTP headers come ahead of it.
httpResp.AddHeader("X-Frame-Options", "SAMEORIGIN");
}
// Stylesheet and script links are relative to the page URL. The content cell documents the
// required map:* input and the optional uri, handle, repeatelement# and repeatmode inputs.
PrintTagHandler.WriteOutput(new PrintTagHandler("\r\n\r\n\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shCore.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shThemeDefault.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../../ui/common/css/help.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/tree.css\" />\r\n\r\n<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" id=\"whlayout\">\r\n  <tr id=\"whcontent\"> \r\n        <td height=\"100%\" id=whleftcol width=\"1%\" style=\"min-width:290px;\">        \r\n      <div id='whsizer' style='width:280px;'>\r\n            \r\n      </div>\r\n    </td>\r\n        \r\n    <td > \r\n      <div id=whiframe>        \r\n                <div id=\"wrapper\">\r\n          <div id=\"content\">\r\n            <h1 id=\"default\">xmlDOMGet</h1>\r\n\r\n\r\n\r\n\r\n\r\r\n<p>XML ドキュメントから値をGet。</p>\r\r\n\r\r\n<p>          \r\r\n<h2>必要なパラメータ</h2>\r\r\n\r\n          <ul><li><b>map:*</b>:このインプットセットは、XML ドキュメントから取得する、一つもしくは複数の値を指定するアトリビュート名およびXPath のマッピングを含みます。例えば、/rss/channel/item の値を持つ name map item アトリビュートは、named item アトリビュートをXPath から返されるアイテムの値に追加します。\r\n      </li></ul>\r\n          \r\r\n<h2>オプションパラメータ</h2>\r\r\n\r\n          <ul><li><b>uri</b>:XML ファイルのURI。 \r\n      </li><li><b>handle</b>:指定されたXML リーダーのハンドル。\r\n      </li><li><b>repeatelement#</b>:エレメントへのXPath でドキュメントで繰り返されるもの（例えば、/rss/channel/item）。\r\n      </li><li><b>repeatmode</b>:Push モード。\r\n   \r\n              ITEM またはARRAY が使用可能です。\r\n        デフォルト値はITEM です。\r\n      </li></ul>\r\n    \r\r\n<h2>アウトプットアトリビュート</h2>\r\r\n\r\n    <ul><li><b>*</b>:それぞれのアイテムエレメント内で見つかったエレメントおよびアトリビュート。\r\n    </li></ul> </p>\r\r\n\r\n\r\n\r\n\r\n              </p>\r\n              <table style=\"width:450px;\"><tbody><tr><td>&nbsp;</td></tr></tbody></table>\r\n            </div>\r\n          </div>\r\n                  <table style=\"width:450px;\"><tr><td>&nbsp;</td></tr></table>\r\n      </div>\r\n    </td>\r\n  </tr></table>\r\n\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/XRegExp.js\"></script> \r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shCore.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shAutoloader.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/help.js\"></script>\r\n  \r\n\r\n\r\n\r\n\r\n\r\n", false, false), ctx);
// The markers follow the closing script tags with nothing between them.
PrintTagHandler.WriteOutput(new PrintTagHandler("<! -- BEGIN CONTENT -->", false, false), ctx);
PrintTagHandler.WriteOutput(new PrintTagHandler("<! -- END CONTENT -->", false, false), ctx);
}
public KeywordBase GetRootKeyWord()
{
return this;
}
public void ExecMIROREL(RequestContext ctx)
{
KeywordBase.B(this, ctx);
}
}
}
