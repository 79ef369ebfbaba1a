/*
 * Writes a fixed Japanese help page for the xmlDOMSearch operation into the request output. Exec
 * adds a framing header when allowed. It then writes the page and two markers through
 * PrintTagHandler.WriteOutput, in that order.
 */
using Asn1Codec;
namespace MelmeTro.help.odata
{
internal sealed partial class pg_op_xmldomsearch_rst:KeywordBase,IMirorelPage
{
/// <summary>
/// Passes three nulls and "*" to KeywordBase, like the other help pages here.
/// </summary>
public pg_op_xmldomsearch_rst():base(null,null,null,"*")
{
}
protected internal override void Exec(RequestContext ctx)
{
// A null result skips the header but not the page.
WebContext responseStream=ContextHolder.J();
// The header needs a web context and a value of at most 1 from ctx.output.V.E(). A value of 3,
// say, leaves it out.
if(responseStream != null&&ctx.output.V.E() <= 1)
{
ResponseWriter httpResp=responseStream.GetResponse();
// Browsers may then frame the page only from the same origin.
httpResp.AddHeader("X-Frame-Options", "SAMEORIGIN");
}
// The content cell documents the required xpath input, the optional uri and handle inputs and the
// xpath output. Asset links are relative to the page URL.
PrintTagHandler.WriteOutput(new PrintTagHandler("\r\n\r\n\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shCore.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shThemeDefault.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../../ui/common/css/help.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/tree.css\" />\r\n\r\n<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" id=\"whlayout\">\r\n  <tr id=\"whcontent\"> \r\n        <td height=\"100%\" id=whleftcol width=\"1%\" style=\"min-width:290px;\">        \r\n      <div id='whsizer' style='width:280px;'>\r\n            \r\n      </div>\r\n    </td>\r\n        \r\n    <td > \r\n      <div id=whiframe>        \r\n                <div id=\"wrapper\">\r\n          <div id=\"content\">\r\n            <h1 id=\"default\">xmlDOMSearch</h1>\r\n\r\n\r\n\r\n\r\n\r\r\n<p>XML ドキュメントからループ。</p>\r\r\n\r\r\n<p>          \r\r\n<h2>必要なパラメータ</h2>\r\r\n\r\n          <ul><li><b>xpath</b>:指定されたセグメントのXPath。\r\n      </li></ul>\r\n          \r\r\n<h2>オプションパラメータ</h2>\r\r\n\r\n          <ul><li><b>uri</b>:XML ファイルのURI。 \r\n      </li><li><b>handle</b>:指定されたXML リーダーのハンドル。\r\n      </li></ul>\r\n    \r\r\n<h2>アウトプットアトリビュート</h2>\r\r\n\r\n    <ul><li><b>xpath</b>:指定されたインプットに合致するXPath。\r\n    </li></ul> </p>\r\r\n\r\n\r\n\r\n\r\n              </p>\r\n              <table style=\"width:450px;\"><tbody><tr><td>&nbsp;</td></tr></tbody></table>\r\n            </div>\r\n          </div>\r\n                  <table style=\"width:450px;\"><tr><td>&nbsp;</td></tr></table>\r\n      </div>\r\n    </td>\r\n  </tr></table>\r\n\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/XRegExp.js\"></script> \r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shCore.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shAutoloader.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/help.js\"></script>\r\n  \r\n\r\n\r\n\r\n\r\n\r\n", false, false), ctx);
// The markers come last, after the scripts, with nothing inside them.
PrintTagHandler.WriteOutput(new PrintTagHandler("<! -- BEGIN CONTENT -->", false, false), ctx);
PrintTagHandler.WriteOutput(new PrintTagHandler("<! -- END CONTENT -->", false, false), ctx);
}
public KeywordBase GetRootKeyWord()
{
return this;
}
public void ExecMIROREL(RequestContext ctx)
{
// Delegates entirely to KeywordBase.B with this page.
KeywordBase.B(this, ctx);
}
}
}
