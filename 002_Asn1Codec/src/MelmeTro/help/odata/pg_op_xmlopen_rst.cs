/*
 * Writes a fixed Japanese help page for the xmlOpen operation and defines a nested mutable state
 * class. Exec adds an X-Frame-Options header when a web context exists and ctx.output.V.E() is at
 * most 1. It then writes the page markup and two markers through PrintTagHandler.WriteOutput.
 * XmlOpenState groups buffers, stream adapters, an EntryList, a position and counters; Exec does
 * not touch it.
 */
using Asn1Codec;
namespace MelmeTro.help.odata
{
internal sealed class pg_op_xmlopen_rst:KeywordBase,IMirorelPage
{
public pg_op_xmlopen_rst():base(null,null,null,"*")
{
}
protected internal override void Exec(RequestContext ctx)
{
WebContext responseStream=ContextHolder.J();
// With a null context, or a value above 1, only the header is skipped.
if(responseStream != null&&ctx.output.V.E() <= 1)
{
ResponseWriter httpResp=responseStream.GetResponse();
// Restricts framing to same-origin pages and is set before the body text, since headers come
// first.
httpResp.AddHeader("X-Frame-Options", "SAMEORIGIN");
}
// The content cell documents the required mode input (READ or WRITE, default READ), the optional
// uri and text inputs, and the handle and warning# outputs. Asset links resolve against the page
// URL.
PrintTagHandler.WriteOutput(new PrintTagHandler("\r\n\r\n\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shCore.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shThemeDefault.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../../ui/common/css/help.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/tree.css\" />\r\n\r\n<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" id=\"whlayout\">\r\n  <tr id=\"whcontent\"> \r\n        <td height=\"100%\" id=whleftcol width=\"1%\" style=\"min-width:290px;\">        \r\n      <div id='whsizer' style='width:280px;'>\r\n            \r\n      </div>\r\n    </td>\r\n        \r\n    <td > \r\n      <div id=whiframe>        \r\n                <div id=\"wrapper\">\r\n          <div id=\"content\">\r\n            <h1 id=\"default\">xmlOpen</h1>\r\n\r\n\r\n\r\n\r\n\r\r\n<p>XML ドキュメントの読み書きを開始。 </p>\r\r\n\r\r\n<p>          \r\r\n<h2>必要なパラメータ</h2>\r\r\n\r\n          <ul><li><b>mode</b>:ファイルが読み、書きが可能かどうかを示します。\r\n             \r\n\t\t          READ またはWRITE が使用可能です。\r\n        デフォルト値はREAD です。\r\n      </li></ul>\r\n          \r\r\n<h2>オプションパラメータ</h2>\r\r\n\r\n          <ul><li><b>uri</b>:XML ファイルのURI。 \r\n      </li><li><b>text</b>:XML テキスト。 \r\n      </li></ul>\r\n    \r\r\n<h2>アウトプットアトリビュート</h2>\r\r\n\r\n    <ul><li><b>handle</b>:指定されったXML リーダー、もしくはライターのハンドル。\r\n  </li><li><b>warning#</b>:指定されたXML リーダー、もしくはライターの警告。\r\n    </li></ul> </p>\r\r\n\r\n\r\n\r\n\r\n              </p>\r\n              <table style=\"width:450px;\"><tbody><tr><td>&nbsp;</td></tr></tbody></table>\r\n            </div>\r\n          </div>\r\n                  <table style=\"width:450px;\"><tr><td>&nbsp;</td></tr></table>\r\n      </div>\r\n    </td>\r\n  </tr></table>\r\n\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/XRegExp.js\"></script> \r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shCore.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shAutoloader.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/help.js\"></script>\r\n  \r\n\r\n\r\n\r\n\r\n\r\n", false, false), ctx);
PrintTagHandler.WriteOutput(new PrintTagHandler("<! -- BEGIN CONTENT -->", false, false), ctx);
// The end marker directly follows the begin marker.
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
/// Its members are plain internal fields with no checks, so any code in the assembly can set them
/// in any combination, for example with both IsReading and IsWriting true.
/// </summary>
internal sealed class XmlOpenState
{
internal ByteBuffer3 Source;
internal ByteBuffer3 Target;
internal ByteBuffer3 Buffer;
internal EntryList Decoder;
internal long Position;
internal bool IsReading;
internal bool IsWriting;
internal StreamAdapter ReadHandler;
internal StreamAdapter WriteHandler;
internal int Depth;
internal int ItemCount;
internal int Flags;
/// <summary>
/// The empty constructor leaves every reference null, Position, Depth, ItemCount and Flags at 0,
/// and both booleans false.
/// </summary>
internal XmlOpenState()
{
}
}
}
}
