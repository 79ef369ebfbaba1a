/*
 * Outputs the help page for the mirorel:first keyword, which explains running part of a
 * mirorel:call or mirorel:enum body only at the start of the iteration. On each Exec call the page
 * may first add an X-Frame-Options header to the response, then writes one fixed HTML block and
 * then two marker strings to the request context, in that order. The header needs a non-null
 * WebContext from ContextHolder.J and a value of at most 1 from ctx.output.V.E(). ExecMIROREL
 * hands the page to KeywordBase.B, and GetRootKeyWord returns the same instance.
 */
using System.Web;
using MelmeTro;
using Asn1Codec;

namespace MelmeTro.help.odata
{
/// <summary>
/// Help page for the mirorel:first keyword. It also declares a nested RenderState struct.
/// </summary>
internal sealed partial class pg_RSBfirst_rst : KeywordBase, IMirorelPage
{
  /// <summary>
  /// Calls the KeywordBase constructor with three nulls and "*", the same arguments as the sibling
  /// pages, and adds nothing of its own.
  /// </summary>
  public pg_RSBfirst_rst() 
  : base(null, null, null, "*")
{
}
  /// <summary>
  /// Overrides KeywordBase.Exec. The text it writes is fixed, so two calls produce identical body
  /// output.
  /// </summary>
  protected internal override void Exec(RequestContext ctx)
  {
  WebContext ssSf =ContextHolder.J ();
      
  // The null test guards both the E() call and the response lookup. For example, E() of 1 adds the
  // header, and 2 skips it.
  if (ssSf != null && ctx.output.V.E() <= 1) 
        {
       ResponseWriter ssS4;
ssS4 = ssSf.GetResponse();
// SAMEORIGIN allows the page to be framed only by a page of the same origin, and it is added
// before any body text is written.
ssS4.AddHeader("X-Frame-Options", "SAMEORIGIN");
}
;
// The HTML carries the keyword's description and a note that neither mirorel:first nor
// mirorel:last runs when the scope has no items. It also has a table sample using both keywords
// and the highlighter scripts, and every path is relative to the page.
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
" id=\x0022default\x0022>mirorel:first</h1>\r\n\r\n\r\n\r\n\r\n\r\r\n<p><a href=\x0022pg_RSBfirst.rst\x0022>mirorel:first</" +
"a> キーワードは、<a href=\x0022pg_RSBcall.rst\x0022>mirorel:call</a>、もしくは<a href=\x0022pg_RSBenum.rst\x0022>mirorel" +
":enum</a> キーワードの反復のはじめだけ、スクリプトの一部を使うために使われます。これは、" +
"ヘッディングを生成したり、残りのフィードに行く前にフィードのはじめのアイテムを調べたり" +
"するのに便利な方法です。</p>\r\r\n\r\r\n<p>反復のはじめに、<a href=\x0022pg_RSBfirst.rst\x0022>mirorel:first</a> ボ" +
"ディは、<a href=\x0022pg_RSBfirst.rst\x0022>mirorel:first</a>が<a href=\x0022pg_RSBcall.rst\x0022>mirorel:call</a>、もしく" +
"は<a href=\x0022pg_RSBenum.rst\x0022>mirorel:enum</a> ボディ内のどこに位置しているかにかかわらず、<a hr" +
"ef=\x0022pg_RSBcall.rst\x0022>mirorel:call</a>、もしくは<a href=\x0022pg_RSBenum.rst\x0022>mirorel:enum</a> 内の他のコー" +
"ドより前に、実行されます。強いて言えば、<a href=\x0022pg_RSBfirst.rst\x0022>mirorel:first</a> は、<a href=\x0022pg_" +
"RSBcall.rst\x0022>mirorel:call</a>、もしくは<a href=\x0022pg_RSBenum.rst\x0022>mirorel:enum</a> ボディの最初に置くことを推" +
"奨します。</p>\r\r\n\r\r\n<p>スコープにアイテムがない場合、<a href=\x0022pg_RSBfirst.rst\x0022>mirorel:first</a>、および<" +
"a href=\x0022pg_RSBlast.rst\x0022>mirorel:last</a> はどちらも実行されません。\r\n\r\r\n<h2>パラメータ</h2>\r\r\n\r\nNone" +
"\r\n\r\n\r\r\n<h2>アトリビュートの制御</h2>\r\r\n\r\n\r\nNone" +
"\r\n\r\n\r\r\n<h2>サンプル</h2>\r\r\n</p>\r\r\n\r\r\n<p>それぞれのアイテムが行として表示されているHTML " +
"テーブルを作成する：\r\n<br/><pre lang=\x0022xml\x0022>&lt;mirorel:call op=\x0022listCustomers\x0022&gt;\r\n  &lt;mirorel:first&gt;" +
"\r\n    &lt;table&gt;\r\n    &lt;thead&gt;\r\n      &lt;mirorel:enum item=\x0022customer\x0022&gt;\r\n        &lt;td&gt;\\" +
"[_attr\\]&lt;/td&gt;\r\n      &lt;/mirorel:enum&gt;\r\n    &lt;/thead&gt;\r\n  &lt;/mirorel:first&gt;\r\n    &lt;tr&gt;\r\n      &l" +
"t;mirorel:enum item=\x0022customer\x0022&gt;\r\n        &lt;td&gt;\\[_value\\]&lt;/td&gt;\r\n      &lt;/mirorel:enum&gt;\r\n    &l" +
"t;/tr&gt;\r\n  &lt;mirorel:last&gt;\r\n    &lt;/table&gt;\r\n  &lt;/mirorel:last&gt;\r\n&lt;/mirorel:call&gt;</pre>\r\n\r\r\n<h2>" +
"参照</h2>\r\r\n\r\n<ul><li><a href=\x0022pg_RSBlast.rst\x0022>mirorel:last</a>:反復の最後のみコードブロックを実行す" +
"る。</li></ul>\r\n</p>\r\r\n\r\n\r\n\r\n\r\n              </p>\r\n              <tabl" +
"e style=\x0022width:450px;\x0022><tbody><tr><td>&nbsp;</td></tr></tbody></table>\r\n            </div" +
">\r\n          </div>\r\n                  <table style=\x0022width:450px;\x0022><tr><td>&nbsp;</td" +
"></tr></table>\r\n      </div>\r\n    </td>\r\n  </tr></table>\r\n\r\n<script type=\x0022text/javascript\x0022 sr" +
"c=\x0022../lib/syntaxhighlighter-3.0.83/scripts/XRegExp.js\x0022></script> \r\n<script type=\x0022text/java" +
"script\x0022 src=\x0022../lib/syntaxhighlighter-3.0.83/scripts/shCore.js\x0022></script>\r\n<script type=" +
"\x0022text/javascript\x0022 src=\x0022../lib/syntaxhighlighter-3.0.83/scripts/shAutoloader.js\x0022></script" +
">\r\n<script type=\x0022text/javascript\x0022 src=\x0022../lib/help.js\x0022></script>\r\n  \r\n\r\n\r\n\r\n\r\n\r\n", false, false), ctx) ;
// The two marker strings come after the body, so they appear last in the output.
PrintTagHandler.WriteOutput (new PrintTagHandler ("<! -- BEGIN CONTENT -->", false, false), ctx);
PrintTagHandler.WriteOutput (new PrintTagHandler ("<! -- END CONTENT -->", false, false), ctx);
}
/// <summary>
/// No lookup happens: the page returns itself as its root keyword.
/// </summary>
public KeywordBase GetRootKeyWord()
{
  return this;
  }
/// <summary>
/// The IMirorelPage entry point, which forwards to KeywordBase.B.
/// </summary>
public void ExecMIROREL(RequestContext ctx)
{
KeywordBase.B (this, ctx);
}

        

}
}
