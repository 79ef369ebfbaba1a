/*
 * Writes a fixed Japanese help page for the xmlPut operation and declares a small nested holder
 * struct. Exec adds an X-Frame-Options header under the same conditions as the sibling pages. It
 * then writes the page markup and two markers in order through PrintTagHandler.WriteOutput.
 * DataAccessHolder pairs an IDataAccess with a readiness flag.
 */
using EvdeFen.Sql;

using Asn1Codec;

using System.Runtime.InteropServices;
namespace MelmeTro.help.odata
{
internal sealed class pg_op_xmlput_rst:KeywordBase,IMirorelPage
{
public pg_op_xmlput_rst():base(null,null,null,"*")
{
}
protected internal override void Exec(RequestContext ctx)
{
WebContext responseStream=ContextHolder.J();
// With no web context, or when ctx.output.V.E() returns more than 1, the header is skipped but the
// page is still written.
if(responseStream != null&&ctx.output.V.E() <= 1)
{
ResponseWriter httpResp=responseStream.GetResponse();
// Limits framing to same-origin pages and is added ahead of the body, since headers precede it.
httpResp.AddHeader("X-Frame-Options", "SAMEORIGIN");
}
// Asset links are relative and resolve against the page URL. The content cell documents the uri,
// handle, type (ELEMENT by default), name#, value# and namespace# inputs and the edi:warning#
// output.
PrintTagHandler.WriteOutput(new PrintTagHandler("\r\n\r\n\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shCore.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shThemeDefault.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../../ui/common/css/help.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/tree.css\" />\r\n\r\n<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" id=\"whlayout\">\r\n  <tr id=\"whcontent\"> \r\n        <td height=\"100%\" id=whleftcol width=\"1%\" style=\"min-width:290px;\">        \r\n      <div id='whsizer' style='width:280px;'>\r\n            \r\n      </div>\r\n    </td>\r\n        \r\n    <td > \r\n      <div id=whiframe>        \r\n                <div id=\"wrapper\">\r\n          <div id=\"content\">\r\n            <h1 id=\"default\">xmlPut</h1>\r\n\r\n\r\n\r\n\r\n\r\r\n<p>XML ドキュメントに値をPut。 </p>\r\r\n\r\r\n<p>          \r\r\n<h2>オプションパラメータ</h2>\r\r\n\r\n          <ul><li><b>uri</b>:XML ファイルのURI。 \r\n      </li><li><b>handle</b>:指定されたXML リーダーのハンドル。\r\n      </li><li><b>type</b>:インプットタイプ。\r\n   \r\n              ELEMENT、ENDELEMENT、ATTRIBUTE、STRING、EVDEFEN、COMMENT、またはRAW が使用可能です。\r\n        デフォルト値はELEMENT です。\r\n      </li><li><b>name#</b>:ELEMENT もしくはATTRIBUTE の名前。\r\n      </li><li><b>value#</b>:ELEMENT もしくはATTRIBUTE の値。もしくは、EVDEFEN、COMMENT、やRAW タイプの値。ELEMENT の値とは、シンプルなXML エレメントでアトリビュートがないもの、および開始と終了タグの間に指定された値を意味します。\r\n      </li><li><b>namespace#</b>:ELEMENT もしくはATTRIBUTE のネームスペース。\r\n      </li></ul>\r\n    \r\r\n<h2>アウトプットアトリビュート</h2>\r\r\n\r\n    <ul><li><b>edi:warning#</b>:指定されたXML ライターの警告。\r\n    </li></ul> </p>\r\r\n\r\n\r\n\r\n\r\n              </p>\r\n              <table style=\"width:450px;\"><tbody><tr><td>&nbsp;</td></tr></tbody></table>\r\n            </div>\r\n          </div>\r\n                  <table style=\"width:450px;\"><tr><td>&nbsp;</td></tr></table>\r\n      </div>\r\n    </td>\r\n  </tr></table>\r\n\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/XRegExp.js\"></script> \r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shCore.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shAutoloader.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/help.js\"></script>\r\n  \r\n\r\n\r\n\r\n\r\n\r\n\r\n\r\n", false, false), ctx);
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
/// <summary>
/// LayoutKind.Auto lets the runtime order the fields as it chooses, so this struct cannot be
/// marshaled to unmanaged code.
/// </summary>
[StructLayout(LayoutKind.Auto)]
internal struct DataAccessHolder
{
internal IDataAccess Access;
/// <summary>
/// In a default-constructed value this is false and Access is null, as for any struct.
/// </summary>
internal bool IsReady;
}
}
}
