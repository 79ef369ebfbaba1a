/*
 * Writes the mirorel:equals help page. After the shared header check, one markup literal goes to
 * ctx, holding the comparison rules, the parameter list, a file-listing sample and references,
 * followed by BEGIN and END marker strings. The text depends on nothing in the request, so the
 * page is the same for every caller. Only the header step varies, with the web context and
 * ctx.output.V.E(). ExecMIROREL runs the page through KeywordBase.B, and GetRootKeyWord returns
 * the page itself.
 */
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Collections.Generic;
using System.Collections;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Runtime.CompilerServices;
using System.Management;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using System.Web;

using MelmeTro;
namespace MelmeTro.help.odata {
 /// <summary>
 /// Serves the help page for mirorel:equals. The text sets it apart from mirorel:check: equals throws when
 /// the item lacks the attribute, compares case-sensitively unless case is "ignore", and points to
 /// mirorel:select for comparing two values.
 /// </summary>
 internal sealed class pg_RSBequals_rst : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage {

 /// <summary>
 /// These are the same base arguments as the other pages use; the class adds no fields, so Exec
 /// keeps no state between calls.
 /// </summary>
 public  pg_RSBequals_rst() : base(null, null, null, "*") { }
 /// <summary>
 /// Three writes happen in fixed order: the page literal, then BEGIN, then END; the optional header
 /// is set before any of them.
 /// </summary>
 protected internal override void Exec (Asn1Codec.RequestContext ctx) {

// The context is read on each call; when it is null, the header step is skipped and the writes
// below still run.
Asn1Codec.WebContext webContext = Asn1Codec.ContextHolder.GetCurrent();
// With a context present, E() returning 1 adds the header and 2 skips it; && keeps E() from
// running at all when the context is null.
if (webContext != null && ctx.output.V.E() <= 1) {
Asn1Codec.ResponseWriter response = webContext.GetResponse();
// SAMEORIGIN restricts framing of this page to pages of the same origin, in browsers that honour
// the header.
response.AddHeader("X-Frame-Options","SAMEORIGIN");
}
// This page repeats the mirorel:select sample from the mirorel:default page; an edit to one copy does not
// reach the other.
Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n\r\n\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shCore.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shThemeDefault.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../../ui/common/css/help.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/tree.css\" />\r\n\r\n<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" id=\"whlayout\">\r\n  <tr id=\"whcontent\"> \r\n        <td height=\"100%\" id=whleftcol width=\"1%\" style=\"min-width:290px;\">        \r\n      <div id='whsizer' style='width:280px;'>\r\n            \r\n      </div>\r\n    </td>\r\n        \r\n    <td > \r\n      <div id=whiframe>        \r\n                <div id=\"wrapper\">\r\n          <div id=\"content\">\r\n            <h1 id=\"default\">mirorel:equals</h1>\r\n\r\n\r\n\r\n\r\n\r\r\n<p><a href=\"pg_RSBequals.rst\">mirorel:equals</a> キーワードは、あるアトリビュートの値と参照値を比較します。<a href=\"pg_RSBcheck.rst\">mirorel:check</a> とは異なり、<a href=\"pg_RSBequals.rst\">mirorel:equals</a> キーワードは指定されたアイテムが指定されたアトリビュートを含まない場合、例外をスローします。指定されたアトリビュートが存在し、その値がマッチする場合、比較が行われます。</p>\r\r\n\r\r\n<p><i>Note</i>：<a href=\"pg_RSBequals.rst\">mirorel:equals</a> および<a href=\"pg_RSBcheck.rst\">mirorel:check</a> はどちらも与えられた値と比較される値を持つアトリビュート名を求めます。もし2つの値を比較する場合には、代わりに<a href=\"pg_RSBselect.rst\">mirorel:select</a>を使うことができます。次に例を示します。\r\n<br/><pre lang=\"xml\">&lt;mirorel:select value=\"\\[company_name\\]\"&gt;\r\n  &lt;mirorel:case value=\"CompanyA\"&gt;\r\n    &lt;img src=\"http://www.first-shop.example/favicon.ico\" /&gt;\r\n  &lt;/mirorel:case&gt;\r\n  &lt;mirorel:case value=\"CompanyB\"&gt;\r\n    &lt;img src=\"http://www.second-shop.example/favicon.ico\" /&gt;\r\n  &lt;/mirorel:case&gt;\r\n  &lt;mirorel:default&gt;\r\n    &lt;img src=\"http://www.web-host.example/generic.ico\"/&gt;\r\n  &lt;/mirorel:default&gt;\r\n&lt;/mirorel:select&gt;\r\n\r\n</pre></p>\r\r\n\r\r\n<p>\r\r\n<h2>パラメータ</h2>\r\r\n\r\n<ul><li>item:アトリビュートを比較するアイテム。アイテムの指定は必須ではありません。アイテムが指定されない場合には、ディフォルトアウトプットが代わりに使われます。</li><li>attr:比較するアトリビュートの名前。</li><li>case:比較で大文字-小文字を区別するかどうか。デフォルトは大文字-小文字を区別します。大文字-小文字を区別しない場合には、case パラメータを\"ignore\" に設定します。</li><li>value:アトリビュートを比較する値。</li><li>action:同じ値の場合に実行されるアクション。使用できる値は、break、continue です。\r\n  </li></ul>\r\n\r\n\r\r\n<h2>アトリビュートの制御</h2>\r\r\n\r\nNone\r\n\r\n\r\r\n<h2>サンプル</h2>\r\r\n</p>\r\r\n\r\r\n<p>他の条件キーワードと同様に、<a href=\"pg_RSBequals.rst\">mirorel:equals</a> のボディは、<a href=\"pg_RSBelse.rst\">mirorel:else</a> キーワードを含むことがあり、値がマッチしない場合に実行されます。以下は、Err ファイルを除くすべてのファイルをリストします：\r\n<br/><pre lang=\"xml\">&lt;mirorel:call op=\"fileListDir\"&gt;\r\n  &lt;mirorel:equals attr=\"file:extension\" value=\".err\"&gt;\r\n  &lt;mirorel:else&gt;\r\n    &lt;mirorel:push/&gt;\r\n  &lt;/mirorel:else&gt;\r\n  &lt;/mirorel:equals&gt;\r\n&lt;/mirorel:call&gt;</pre>\r\n\r\n\r\r\n<h2>参照</h2>\r\r\n\r\n<ul><li><a href=\"pg_RSBselect.rst\">mirorel:select</a>:2つ以上の選択肢から選択。</li><li><a href=\"pg_RSBnotequals.rst\">mirorel:notequals</a>:同じ値ではない場合に実行されるブロックの作成。</li></ul>\r\n</p>\r\r\n\r\n\r\n\r\n\r\n              </p>\r\n              <table style=\"width:450px;\"><tbody><tr><td>&nbsp;</td></tr></tbody></table>\r\n            </div>\r\n          </div>\r\n                  <table style=\"width:450px;\"><tr><td>&nbsp;</td></tr></table>\r\n      </div>\r\n    </td>\r\n  </tr></table>\r\n\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/XRegExp.js\"></script> \r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shCore.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shAutoloader.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/help.js\"></script>\r\n  \r\n\r\n\r\n\r\n\r\n\r\n", false,false),ctx);
// The marker strings go out after the whole body, each through its own PrintTagHandler with the
// same two false arguments as the body write.
Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- BEGIN CONTENT -->", false,false),ctx);
// END is the final write of Exec.
Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- END CONTENT -->", false,false),ctx);
 }

 /// <summary>
 /// Returns this, so the page is both the keyword and its root.
 /// </summary>
 public Asn1Codec.KeywordBase GetRootKeyWord() { return this; }
 /// <summary>
 /// Forwards this and ctx to KeywordBase.B unchanged.
 /// </summary>
 public void ExecMIROREL (Asn1Codec.RequestContext ctx) {
  Asn1Codec.KeywordBase.B(this, ctx); } }
}
