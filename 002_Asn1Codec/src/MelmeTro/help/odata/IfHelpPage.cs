/*
 * Renders the help page for the mirorel:if keyword as fixed HTML. Exec first adds an
 * X-Frame-Options header when the WebContext from ContextHolder.J is not null and ctx.output.V.E()
 * is at most 1. It then writes the page body and two marker strings to the request context through
 * PrintTagHandler.WriteOutput. ExecMIROREL is the IMirorelPage entry point and hands the page to
 * KeywordBase.B, while GetRootKeyWord reports the page as its own root keyword. The class declares
 * no fields, so each call depends only on its context.
 */
using System.Web;
using MelmeTro;
using Asn1Codec;

namespace MelmeTro.help.odata
{
/// <summary>
/// Help page for the mirorel:if keyword.
/// </summary>
internal sealed class pg_RSBif_rst : KeywordBase, IMirorelPage
{
  public pg_RSBif_rst() 
  : base(null, null, null, "*")
{
}
  /// <summary>
  /// Runs in a fixed order: the optional header, then the page body, then the two markers. Nothing
  /// is cached, so every call writes the full text again.
  /// </summary>
  protected internal override void Exec(RequestContext ctx)
  {
  WebContext ssSf =ContextHolder.J ();
      
  // With && the E() call runs only when ssSf is not null. A value of 0 or 1 adds the header; 2 or
  // more skips it, and the page is still written in full.
  if (ssSf != null && ctx.output.V.E() <= 1) 
        {
       ResponseWriter ssS4;
ssS4 = ssSf.GetResponse();
// SAMEORIGIN lets browsers frame this page only inside a page of the same origin. It is set before
// any write below, so it goes out ahead of the body.
ssS4.AddHeader("X-Frame-Options", "SAMEORIGIN");
}
;
// \x0022 and \x0027 are C# escapes for double and single quotes. The text links the stylesheets
// and lays out a two-column table. It gives the keyword's description, parameters, samples and
// links to related pages, and ends with the highlighter and help.js scripts, all by paths relative
// to the page's URL.
PrintTagHandler.WriteOutput (new PrintTagHandler ("\r\n\r\n\r\n<link rel=\x0022stylesheet\x0022 type=\x0022text/css\x0022 href=\x0022../lib/synt" +
"axhighlighter-3.0.83/styles/shCore.css\x0022 />\r\n<link rel=\x0022stylesheet\x0022 type=\x0022text/" +
"css\x0022 href=\x0022../lib/syntaxhighlighter-3.0.83/styles/shThemeDefault.css\x0022 />\r\n<lin" +
"k rel=\x0022stylesheet\x0022 type=\x0022text/css\x0022 href=\x0022../../ui/common/css/help.css\x0022 />\r" +
"\n<link rel=\x0022stylesheet\x0022 type=\x0022text/css\x0022 href=\x0022../lib/tree.css\x0022 />\r\n\r\n<tabl" +
"e border=\x00220\x0022 cellpadding=\x00220\x0022 cellspacing=\x00220\x0022 id=\x0022whlayout\x0022>\r\n  <t" +
"r id=\x0022whcontent\x0022> \r\n        <td height=\x0022100%\x0022 id=whleftcol width=\x00221%\x0022 style=" +
"\x0022min-width:290px;\x0022>        \r\n      <div id=\x0027whsizer\x0027 style=\x0027width:280px;\x0027>\r" +
"\n            \r\n      </div>\r\n    </td>\r\n        \r\n    <td > \r\n      <div id=whiframe>        \r" +
"\n                <div id=\x0022wrapper\x0022>\r\n          <div id=\x0022content\x0022>\r\n            <h1" +
" id=\x0022default\x0022>mirorel:if</h1>\r\n\r\n\r\n\r\n\r\n\r\r\n<p><a href=\x0022pg_RSBif.rst\x0022>mirorel:if</a> キーワード" +
"を、アイテム、アトリビュート、値を含むエクスプレッションを評価するために使うことができま" +
"す。キーワードのスコープは、特定のエクスプレッションがtrue と評価された場合に実行されます" +
"。\r\n\r\n\r\r\n<h2>パラメータ</h2>\r\r\n</p>\r\r\n\r\r\n<p><ul><li>exp:評価するエクスプレッション。文字列、日付、およ" +
"び数値の比較をすることができます。</li><li>attr:値を比較するアトリビュートの名前。アトリビ" +
"ュートの値は、マッチする値、もしくはnull やnotnull 値に対しチェックすることができます。</li><" +
"li>value:attr で指定されたアトリビュートの値と比較する値。 </li><li>item:比較されるアトリビュート" +
"を含むアイテム。</li><li>operator:attr と値により指定されたoperands と比較するオペレータの名前。" +
"有効な値は、null、notnull、hasvalue、equals、equalsignorecase、lessthan、とgreaterthan です。デ" +
"フォルト: notnull。</li><li>action:エクスプレッションがtrue と判断された場合に実行されるアク" +
"ション。使用できる値は、break、continue です。</li></ul>\r\n\r\n\r\r\n<h2>アトリビュートの制御</h2>\r\r\n</p" +
">\r\r\n\r\r\n<p>None\r\n\r\r\n<h2>サンプル</h2>\r\r\n</p>\r\r\n\r\r\n<p>二つの値のシンプルな比較を評価。\r\n<br/><pre lang=" +
"\x0022xml\x0022>&lt;mirorel:if exp=\x0022\\[attr\\] == 10\x0022&gt;</pre>\r\n\r\n与えられた値と、与えられたアトリビュートの値が" +
"同じ値かどうかを評価：\r\n<br/><pre lang=\x0022xml\x0022>&lt;mirorel:set attr=\x0022attr1\x0022 value=\x0022value1\x0022/" +
"&gt;\r\n&lt;mirorel:set attr=\x0022attr2\x0022 value=\x0022value2\x0022/&gt;\r\n&lt;mirorel:if attr=\x0022attr1\x0022 value=\x0022\\[" +
"attr2\\]\x0022 operator=\x0022notequals\x0022&gt; &lt;!-- Evaluates to true --&gt;\r\n&lt;mirorel:else&gt;\r\nFalse\r\n&lt;/mirorel" +
":else&gt;\r\nTrue\r\n&lt;/mirorel:if&gt;</pre>\r\n\r\nアトリビュートが存在する場合にはチェック：" +
" \r\n<br/><pre lang=\x0022xml\x0022>&lt;mirorel:set attr=\x0022e" + "xists\x0022 value=\x0022true\x0022/&gt;\r\n&lt;mirorel:if attr=\x0022exist" +
"s\x0022&gt; &lt;!-- Evaluates to true --&gt;\r\n\\[exists\\]\r\n&lt;/mirorel:if&gt;</pre>\r\n\r\n\r\r\n<h2>参照</h2>\r\r\n</p>\r\r\n\r\r\n<p" +
"><ul><li><a href=\x0022pg_RSBexists.rst\x0022>mirorel:exists</a>:アトリビュートが指定されたアイテム" +
"に値を持っているかどうかをチェック。</li><li><a href=\x0022pg_RSBequals.rst\x0022>mirorel:equals</a>:" +
"同じ値である場合に実行されるブロックの作成。</li></ul>\r\n\r\n</p>\r\r\n\r\n\r\n\r\n\r\n            " +
"  </p>\r\n              <table style=\x0022width:450px;\x0022><tbody><tr><td>&nbsp;</td></tr></tbody" +
"></table>\r\n            </div>\r\n          </div>\r\n                  <table style=\x0022width:45" +
"0px;\x0022><tr><td>&nbsp;</td></tr></table>\r\n      </div>\r\n    </td>\r\n  </tr></table>\r\n\r\n<script typ" +
"e=\x0022text/javascript\x0022 src=\x0022../lib/syntaxhighlighter-3.0.83/scripts/XRegExp.js\x0022></script> \r\n" +
"<script type=\x0022text/javascript\x0022 src=\x0022../lib/syntaxhighlighter-3.0.83/scripts/shCore.js\x0022></" +
"script>\r\n<script type=\x0022text/javascript\x0022 src=\x0022../lib/syntaxhighlighter-3.0.83/scripts/shAutoloa" +
"der.js\x0022></script>\r\n<script type=\x0022text/javascript\x0022 src=\x0022../lib/help.js\x0022></script>\r\n  " +
"\r\n\r\n\r\n\r\n\r\n\r\n", false, false), ctx) ;
// The two markers are written back to back after the body, with nothing between them.
PrintTagHandler.WriteOutput (new PrintTagHandler ("<! -- BEGIN CONTENT -->", false, false), ctx);
PrintTagHandler.WriteOutput (new PrintTagHandler ("<! -- END CONTENT -->", false, false), ctx);
}
/// <summary>
/// Returns this, so the page is its own root keyword.
/// </summary>
public KeywordBase GetRootKeyWord()
{
  return this;
  }
public void ExecMIROREL(RequestContext ctx)
{
// Hands the page itself and the request context to KeywordBase.B; Exec is not called from this
// method directly.
KeywordBase.B (this, ctx);
}
}
}
