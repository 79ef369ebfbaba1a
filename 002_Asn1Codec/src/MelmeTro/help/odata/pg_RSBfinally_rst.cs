/*
 * Produces the help page for the mirorel:finally keyword. The single Exec method does all the
 * work: it may set an X-Frame-Options header on the response, then emits one fixed HTML string and
 * two marker strings through PrintTagHandler.WriteOutput, all against the same RequestContext. The
 * header is set only when the WebContext from ContextHolder.J is not null and ctx.output.V.E() is
 * 1 or less. ExecMIROREL routes the page to KeywordBase.B, and GetRootKeyWord answers with the
 * page itself.
 */
using System.Web;
using MelmeTro;
using Asn1Codec;

namespace MelmeTro.help.odata
{
/// <summary>
/// Help page for the mirorel:finally keyword. Its constructor and its Exec steps match those of the
/// other help pages.
/// </summary>
internal sealed class pg_RSBfinally_rst : KeywordBase, IMirorelPage
{
  /// <summary>
  /// No body: everything the base receives comes from the three nulls and "*" passed here.
  /// </summary>
  public pg_RSBfinally_rst() 
  : base(null, null, null, "*")
{
}
  protected internal override void Exec(RequestContext ctx)
  {
  // A null WebContext is allowed; it only turns off the header step below.
  WebContext ssSf =ContextHolder.J ();
      
  // Both parts must hold. For a non-null ssSf, E() values 0 and 1 take the branch, while 2 and up
  // fall through to the output with no header.
  if (ssSf != null && ctx.output.V.E() <= 1) 
        {
       ResponseWriter ssS4;
ssS4 = ssSf.GetResponse();
// Adding the header before the first WriteOutput call keeps it ahead of the page text. SAMEORIGIN
// restricts framing of the page to pages from the same origin.
ssS4.AddHeader("X-Frame-Options", "SAMEORIGIN");
}
;
// The text is fixed HTML with quotes escaped as \x0022. The XML sample inside uses &lt; and &gt;,
// so it shows as text and is not parsed.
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
" id=\x0022default\x0022>mirorel:finally</h1>\r\n\r\n\r\n\r\n\r\n\r\r\n<p><a href=\x0022pg_RSBfinally.rst\x0022>mirorel:fin" +
"ally</a> キーワードは、コントロールが<a href=\x0022pg_RSBcall.rst\x0022>mirorel:call</a>、<a href=\x0022pg_RSBtry.rst" +
"\x0022>mirorel:try</a>、<a href=\x0022#pg_RSBrender\x0022>mirorel:render</a>, 、または<a href=\x0022pg_RSBscript.rst\x0022>rs" +
"b:script</a> 構文を離れた後にスクリプトのセクションを実行するのに使われます。これは、生成" +
"されたドキュメントのフォーマットをきれいにするのに便利です。\r\n\r\n\r\r\n<h2>パラメータ</h2>\r\r\n\r\nNone\r\n" +
"\r\n\r\r\n<h2>アトリビュートの制御</h2>\r\r\n\r\n\r\nNone" +
"\r\n\r\n\r\r\n<h2>サンプル</h2>\r\r\n</p>\r\r\n\r\r\n<p><a href=\x0022pg_RSBfinally.rst\x0022>mirorel:finally</a> " +
"ブロックは、ハンドルされていない例外が発生された場合に実行されます。これによりタグが閉じ" +
"ていることが確認できます：\r\n<br/><pre lang=\x0022xml\x0022>&lt;table&gt;\r\n&lt;mirorel:call op=\x0022listCustomers\x0022 ou" +
"t=\x0022customer\x0022&gt;\r\n  &lt;mirorel:first&gt;\r\n    &lt;thead&gt;\r\n        &lt;mirorel:enum item=\x0022customer\x0022&gt;" +
"\r\n          &lt;td&gt;\\[_attr\\]&lt;/td&gt;\r\n        &lt;/mirorel:enum&gt;\r\n    &lt;/thead&gt;\r\n  &lt;/mirorel:first&gt;\r\n  &lt;" +
"tr&gt;\r\n      &lt;mirorel:enum item=\x0022customer\x0022&gt;\r\n        &lt;td&gt;\\[_value\\]&lt;/td&gt;\r\n      &lt;/mirorel:enum&gt;" +
"\r\n  &lt;/tr&gt;\r\n  &lt;mirorel:finally&gt;\r\n  &lt;/table&gt; &lt;!-- en" + "sure tags are still closed --&gt;\r\n  &lt;/mirorel:finally&gt;\r\n&lt;/mirorel:call&gt;</pre>\r\n\r\n\r\n\r\r\n<h2>" +
"参照</h2>\r\r\n\r\n<ul><li><a href=\x0022pg_RSBtry.rst\x0022>mirorel:try</a>:例外をキャッチするスコープの定義。</l" +
"i><li><a href=\x0022pg_RSBcall.rst\x0022>mirorel:call</a>:処理により返されたアイテムのループ。</li><li><a h" +
"ref=\x0022#pg_RSBrender\x0022>mirorel:render</a>:MIRORELScripte テンプレートをベースにしたドキュメントの作成。\r\n  </li>" +
"<li><a href=\x0022pg_RSBscript.rst\x0022>mirorel:script</a>:スクリプトブロックの作成。</li></ul>\r\n</p>\r\r\n\r\n\r\n\r\n\r\n  " +
"            </p>\r\n              <table style=\x0022width:450px;\x0022><tbody><tr><td>&nbsp;</td></tr></tb" +
"ody></table>\r\n            </div>\r\n          </div>\r\n                  <table style=\x0022width" +
":450px;\x0022><tr><td>&nbsp;</td></tr></table>\r\n      </div>\r\n    </td>\r\n  </tr></table>\r\n\r\n<script " +
"type=\x0022text/javascript\x0022 src=\x0022../lib/syntaxhighlighter-3.0.83/scripts/XRegExp.js\x0022></scrip" +
"t> \r\n<script type=\x0022text/javascript\x0022 src=\x0022../lib/syntaxhighlighter-3.0.83/scripts/shCore.js" +
"\x0022></script>\r\n<script type=\x0022text/javascript\x0022 src=\x0022../lib/syntaxhighlighter-3.0.83/scripts" +
"/shAutoloader.js\x0022></script>\r\n<script type=\x0022text/javascript\x0022 src=\x0022../lib/help.js\x0022></sc" +
"ript>\r\n  \r\n\r\n\r\n\r\n\r\n\r\n", false, false), ctx) ;
// Written after the help text, so the markers follow the closing script tags in the output.
PrintTagHandler.WriteOutput (new PrintTagHandler ("<! -- BEGIN CONTENT -->", false, false), ctx);
// The end marker comes straight after the begin marker, leaving an empty span between them.
PrintTagHandler.WriteOutput (new PrintTagHandler ("<! -- END CONTENT -->", false, false), ctx);
}
public KeywordBase GetRootKeyWord()
{
  // Returns this page instance as the root keyword.
  return this;
  }
public void ExecMIROREL(RequestContext ctx)
{
// Passes this page and the context on to KeywordBase.B without calling Exec here itself.
KeywordBase.B (this, ctx);
}
}
}
