/*
 * Writes the static mirorel:else help page in the same three steps as the other keyword pages: the
 * header step, one markup literal, then two marker strings. Only the heading and body text differ
 * from those pages. Nothing from ctx shapes the text, so repeated requests produce identical
 * output. The page counts as its own root keyword and runs through KeywordBase.B when called via
 * ExecMIROREL.
 */
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Collections.Generic;
using System.Collections;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.IO;
using System.Runtime.CompilerServices;
using System.Management;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using System.Web;

using MelmeTro;
namespace MelmeTro.help.odata {
 /// <summary>
 /// Serves the help page for mirorel:else in the same layout as the other keyword pages; only the
 /// heading and body text differ.
 /// </summary>
 internal sealed class pg_RSBelse_rst : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage {

 /// <summary>
 /// The base arguments, three nulls and "*", match those of the other pages here, so the pages
 /// differ only in the text Exec writes.
 /// </summary>
 public  pg_RSBelse_rst() : base(null, null, null, "*") { }
 protected internal override void Exec (Asn1Codec.RequestContext ctx) {

// The context is fetched on each call rather than stored, so the header goes to whichever response
// is current for this request.
Asn1Codec.WebContext webContext = Asn1Codec.ContextHolder.GetCurrent();
// A missing context or a value above 1 from ctx.output.V.E() leaves headers untouched; the markup
// below is written either way.
if (webContext != null && ctx.output.V.E() <= 1) {
Asn1Codec.ResponseWriter response = webContext.GetResponse();
response.AddHeader("X-Frame-Options","SAMEORIGIN");
}
// The sample nests mirorel:else inside the mirorel:null it belongs to, as the text requires. It
// backslash-escapes the square brackets so that [filename] and [out.*] show as text. The h1 keeps
// the id default, like the other pages.
Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n\r\n\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shCore.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shThemeDefault.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../../ui/common/css/help.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/tree.css\" />\r\n\r\n<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" id=\"whlayout\">\r\n  <tr id=\"whcontent\"> \r\n        <td height=\"100%\" id=whleftcol width=\"1%\" style=\"min-width:290px;\">        \r\n      <div id='whsizer' style='width:280px;'>\r\n            \r\n      </div>\r\n    </td>\r\n        \r\n    <td > \r\n      <div id=whiframe>        \r\n                <div id=\"wrapper\">\r\n          <div id=\"content\">\r\n            <h1 id=\"default\">mirorel:else</h1>\r\n\r\n\r\n\r\n\r\n\r\r\n<p><a href=\"pg_RSBelse.rst\">mirorel:else</a> キーワードは、<a href=\"pg_RSBexists.rst\">mirorel:exists</a> もしくは<a href=\"pg_RSBmatch.rst\">mirorel:match</a> などのテストが失敗した場合に、代替のコードブロックを実行するために使われます。これは、呼び出しがアウトプットアイテムを生成することに失敗した場合に、<a href=\"pg_RSBcall.rst\">mirorel:call</a> 内の代替コードブロックを実行するためにも使われます。</p>\r\r\n\r\r\n<p>他の言語とは異なり、MIRORELScript はそれが 属するテストスコープの内部に<a href=\"pg_RSBelse.rst\">mirorel:else</a> 構文を必要とします。\r\n</p>\r\r\n\r\r\n<p>\r\r\n<h2>パラメータ</h2>\r\r\n\r\nNone\r\n\r\n\r\r\n<h2>アトリビュートの制御</h2>\r\r\n\r\nNone\r\n\r\n\r\r\n<h2>サンプル</h2>\r\r\n\r\nファイルに名前がない場合には、プレースホルダータイトルを返します： \r\n<br/><pre lang=\"xml\">&lt;mirorel:call op=\"fileListDir\" out=\"out\"&gt;\r\n  &lt;mirorel:null attr=\"filename\"&gt;\r\n    &lt;mirorel:set attr=\"title\" value=\"Unnamed File\"/&gt;\r\n    &lt;mirorel:else&gt;\r\n      &lt;mirorel:set attr=\"title\" value=\"\\[filename\\]\"/&gt;\r\n    &lt;/mirorel:else&gt;\r\n  &lt;/mirorel:null&gt;\r\n  &lt;mirorel:push title=\"\\[title\\]\"&gt;\r\n  \\[out.*\\]\r\n  &lt;/mirorel:push&gt;\r\n&lt;/mirorel:call&gt; </pre>\r\n\r\n\r\n\r\r\n<h2>参照</h2>\r\r\n\r\n<ul><li><a href=\"pg_RSBexists.rst\">mirorel:exists</a>:アトリビュートが存在するかをチェック。</li><li><a href=\"pg_RSBequals.rst\">mirorel:equals</a>:同じ値かどうかのチェック。</li></ul>\r\n\t\t\r\n</p>\r\r\n\r\n\r\n\r\n\r\n              </p>\r\n              <table style=\"width:450px;\"><tbody><tr><td>&nbsp;</td></tr></tbody></table>\r\n            </div>\r\n          </div>\r\n                  <table style=\"width:450px;\"><tr><td>&nbsp;</td></tr></table>\r\n      </div>\r\n    </td>\r\n  </tr></table>\r\n\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/XRegExp.js\"></script> \r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shCore.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shAutoloader.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/help.js\"></script>\r\n  \r\n\r\n\r\n\r\n\r\n\r\n", false,false),ctx);
// The markers follow the body in fixed order, BEGIN then END, each as its own write to ctx.
Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- BEGIN CONTENT -->", false,false),ctx);
Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- END CONTENT -->", false,false),ctx);
 }

 /// <summary>
 /// Returning this makes the page its own root keyword.
 /// </summary>
 public Asn1Codec.KeywordBase GetRootKeyWord() { return this; }
 /// <summary>
 /// This is the interface entry point; it does nothing beyond handing this and ctx to
 /// KeywordBase.B.
 /// </summary>
 public void ExecMIROREL (Asn1Codec.RequestContext ctx) {
  Asn1Codec.KeywordBase.B(this, ctx); } }
}
