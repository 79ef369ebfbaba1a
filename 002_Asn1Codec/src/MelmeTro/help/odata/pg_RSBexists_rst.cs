/*
 * Writes the help page for the mirorel:exists keyword in three steps on each Exec call: a
 * conditional X-Frame-Options header, one fixed HTML block, and a pair of marker strings. The
 * header step needs both a non-null WebContext from ContextHolder.J and a value no greater than 1
 * from ctx.output.V.E(). All text goes to the RequestContext through PrintTagHandler.WriteOutput,
 * and GetRootKeyWord gives back the page object itself.
 */
using System.Web;
using MelmeTro;
using Asn1Codec;

namespace MelmeTro.help.odata
{
/// <summary>
/// Help page for the mirorel:exists keyword. The base is built with three nulls and "*", the same
/// arguments every help page here passes.
/// </summary>
internal sealed class pg_RSBexists_rst : KeywordBase, IMirorelPage
{
  public pg_RSBexists_rst() 
  : base(null, null, null, "*")
{
}
  protected internal override void Exec(RequestContext ctx)
  {
  // Held in a local because it is used twice: once for the null check and once to fetch the
  // response.
  WebContext ssSf =ContextHolder.J ();
      
  // Short-circuit order keeps the E() call from running when ssSf is null. For example, E()
  // returning 1 adds the header, and returning 3 does not.
  if (ssSf != null && ctx.output.V.E() <= 1) 
        {
       ResponseWriter ssS4;
// The ResponseWriter is fetched only inside this branch, so no response object is touched when the
// header is skipped.
ssS4 = ssSf.GetResponse();
ssS4.AddHeader("X-Frame-Options", "SAMEORIGIN");
}
;
// The HTML describes mirorel:exists and names mirorel:notnull as a synonym. It lists the item,
// attr and action parameters and shows a sample nested in mirorel:call, with the same stylesheet
// links, layout table and script tags as the other help pages.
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
" id=\x0022default\x0022>mirorel:exists</h1>\r\n\r\n\r\n\r\n\r\n\r\r\n<p><a href=\x0022pg_RSBexists.rst\x0022>mirorel:exists<" +
"/a> キーワードは、指定されたアイテムにおいてアトリビュートが値を持っているかをチェックしま" +
"す。<a href=\x0022pg_RSBnotnull.rst\x0022>mirorel:notnull</a> キーワードは、<a href=\x0022pg_RSBexists.rst\x0022>" +
"mirorel:exists</a> の類義語です。</p>\r\r\n\r\r\n<p>\r\r\n<h2>パラメータ</h2>\r\r\n\r\n<ul><li>item:チェックするア" +
"イテム。指定されない場合には、デフォルトアウトプットアイテムが使われます。</li><li>attr:チェ" +
"ックするアトリビュートの名前。</li><li>action:エクスプレッションがtrue と判断された場合に実行" +
"されるアクション。使用できる値は、break、continue です。</li></ul>\r\n\r\n\r\r\n<h2>アトリビュートの制" +
"御</h2>\r\r\n\r\nNone\r\n\r\n\r\r\n<h2>サンプル</h2>\r\r\n\r\nファイルのフィードの欠けているタイトルアトリビュートの定義：\r\n<br/><pre" +
" lang=\x0022xml\x0022>&lt;mirorel:call op=\x0022fileListDir\x0022 output=\x0022out\x0022&gt;\r\n  &lt;mirorel:exists attr" +
"=\x0022filename\x0022&gt;\r\n    &lt;mirorel:set attr=\x0022title\x0022 value=\x0022\\[filename\\]\x0022/&gt;\r\n    &l" +
"t;mirorel:else&gt;\r\n      &lt;mirorel:set attr=\x0022title\x0022 value=\x0022Unnamed File\x0022/&gt;\r\n    &lt;/mirorel:else&gt" +
";\r\n  &lt;/mirorel:exists&gt;\r\n  &lt;mirorel:push title=\x0022\\[title\\]\x0022&gt;\r\n  \\[out.file:*\\] \r\n  &lt;/mirorel:push&gt;\r\n" +
"&lt;/mirorel:call&gt; </pre>\r\n\r\n\r\r\n<h2>参照</h2>\r\r\n\r\n<u" + "l><li>    <a href=\x0022pg_RSBelse.rst\x0022>mirorel:else</a>:条件が充足されない場合に実行されるブロックの作成。\r\n  " +
"</li></ul>\r\n</p>\r\r\n\r\n\r\n\r\n\r\n              </p>\r\n              <table style=\x0022width:450p" +
"x;\x0022><tbody><tr><td>&nbsp;</td></tr></tbody></table>\r\n            </div>\r\n          </div>\r" +
"\n                  <table style=\x0022width:450px;\x0022><tr><td>&nbsp;</td></tr></table>\r\n      </div" +
">\r\n    </td>\r\n  </tr></table>\r\n\r\n<script type=\x0022text/javascript\x0022 src=\x0022../lib/syntaxhighlight" +
"er-3.0.83/scripts/XRegExp.js\x0022></script> \r\n<script type=\x0022text/javascript\x0022 src=\x0022../lib/syn" +
"taxhighlighter-3.0.83/scripts/shCore.js\x0022></script>\r\n<script type=\x0022text/javascript\x0022 src=" +
"\x0022../lib/syntaxhighlighter-3.0.83/scripts/shAutoloader.js\x0022></script>\r\n<script type=\x0022tex" +
"t/javascript\x0022 src=\x0022../lib/help.js\x0022></script>\r\n  \r\n\r\n\r\n\r\n\r\n\r\n", false, false), ctx) ;
// Two fixed marker strings close the output after the body, one right after the other.
PrintTagHandler.WriteOutput (new PrintTagHandler ("<! -- BEGIN CONTENT -->", false, false), ctx);
PrintTagHandler.WriteOutput (new PrintTagHandler ("<! -- END CONTENT -->", false, false), ctx);
}
/// <summary>
/// The page reports itself as its root keyword, with no lookup.
/// </summary>
public KeywordBase GetRootKeyWord()
{
  return this;
  }
/// <summary>
/// Entry point for IMirorelPage. It hands this page and the context to KeywordBase.B.
/// </summary>
public void ExecMIROREL(RequestContext ctx)
{
KeywordBase.B (this, ctx);
}
}
}
