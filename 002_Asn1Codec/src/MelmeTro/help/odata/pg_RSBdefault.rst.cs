/*
 * Writes a fixed help page into the request output. When a web context exists and the check on
 * ctx.output allows it, an X-Frame-Options header is added first. Then the page markup and two
 * marker strings go out through PrintTagHandler.WriteOutput, in that order. Exec does all the
 * writing and reads nothing from the request, so every call yields the same text. ExecMIROREL
 * passes the instance to KeywordBase.B, and GetRootKeyWord returns that same instance.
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
 /// Serves the help page for mirorel:default as one fixed HTML string; the page takes no parameters and
 /// sets no attributes, so the output never varies with the request.
 /// </summary>
 internal sealed class pg_RSBdefault_rst : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage {

 /// <summary>
 /// The page holds no fields, so one instance carries no state between requests; all that Exec
 /// needs arrives through ctx and the current web context.
 /// </summary>
 public  pg_RSBdefault_rst() : base(null, null, null, "*") { }
 protected internal override void Exec (Asn1Codec.RequestContext ctx) {

// GetCurrent may yield null when no web context is current; the check below then skips only the
// header, and the body is still written to ctx.
Asn1Codec.WebContext webContext = Asn1Codec.ContextHolder.GetCurrent();
// Both parts must hold for the header: with a context present, a value of 0 or 1 from
// ctx.output.V.E() adds it, and 2 or more skips it.
if (webContext != null && ctx.output.V.E() <= 1) {
Asn1Codec.ResponseWriter response = webContext.GetResponse();
// SAMEORIGIN lets browsers show this page in a frame only from pages of the same origin.
response.AddHeader("X-Frame-Options","SAMEORIGIN");
}
// The relative paths ../lib and ../../ui resolve against the page's own URL, so serving the page
// from another folder depth loses its stylesheets and scripts.
Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n\r\n\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shCore.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shThemeDefault.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../../ui/common/css/help.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/tree.css\" />\r\n\r\n<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" id=\"whlayout\">\r\n  <tr id=\"whcontent\"> \r\n        <td height=\"100%\" id=whleftcol width=\"1%\" style=\"min-width:290px;\">        \r\n      <div id='whsizer' style='width:280px;'>\r\n            \r\n      </div>\r\n    </td>\r\n        \r\n    <td > \r\n      <div id=whiframe>        \r\n                <div id=\"wrapper\">\r\n          <div id=\"content\">\r\n            <h1 id=\"default\">mirorel:default</h1>\r\n\r\n\r\n\r\n\r\n\r\r\n<p><a href=\"pg_RSBdefault.rst\">mirorel:default</a> キーワードは、<a href=\"pg_RSBselect.rst\">mirorel:select</a> キーワードとともに使われます。<a href=\"pg_RSBdefault.rst\">mirorel:default</a> キーワードは、<a href=\"pg_RSBselect.rst\">mirorel:select</a> の値が<a href=\"pg_RSBcase.rst\">mirorel:case</a>のどの値にも合致しない場合に実行されるRSBScript のブロックからなります。\r\n\r\r\n<h2>パラメータ</h2>\r\r\n\r\nNone\r\n\r\r\n<h2>アトリビュートの制御</h2>\r\r\n\r\nNone</p>\r\r\n\r\r\n<p>\r\r\n<h2>サンプル</h2>\r\r\n\r\n条件によりアイコンを表示する。<a href=\"pg_RSBcase.rst\">mirorel:case</a> エレメントは、company_name アトリビュートの\"CompanyA\"および\"CompanyB\"に合致します。そしてケースに関連するアクションがとられます。\r\n<br/><pre lang=\"xml\">&lt;mirorel:select value=\"\\[company_name\\]\"&gt;\r\n  &lt;mirorel:case value=\"CompanyA\"&gt;\r\n    &lt;img src=\"http://www.first-shop.example/favicon.ico\" /&gt;\r\n  &lt;/mirorel:case&gt;\r\n  &lt;mirorel:case value=\"CompanyB\"&gt;\r\n    &lt;img src=\"http://www.second-shop.example/favicon.ico\" /&gt;\r\n  &lt;/mirorel:case&gt;\r\n  &lt;mirorel:default&gt;\r\n    &lt;img src=\"http://www.web-host.example/generic.ico\"/&gt;\r\n  &lt;/mirorel:default&gt;\r\n&lt;/mirorel:select&gt;\r\n\r\n&lt;p&gt;</pre>\r\n\r\r\n<h2>参照</h2>\r\r\n\r\n<ul><li><a href=\"pg_RSBselect.rst\">mirorel:select</a>:マルチセレクトRSBScript ブロックを書く。</li></ul>\r\n</p>\r\r\n\r\n\r\n\r\n\r\n              </p>\r\n              <table style=\"width:450px;\"><tbody><tr><td>&nbsp;</td></tr></tbody></table>\r\n            </div>\r\n          </div>\r\n                  <table style=\"width:450px;\"><tr><td>&nbsp;</td></tr></table>\r\n      </div>\r\n    </td>\r\n  </tr></table>\r\n\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/XRegExp.js\"></script> \r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shCore.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shAutoloader.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/help.js\"></script>\r\n  \r\n\r\n\r\n\r\n\r\n\r\n", false,false),ctx);
// Each WriteOutput call writes its string to ctx in call order, so BEGIN always lands after the
// page body and before END, with nothing written between the two markers.
Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- BEGIN CONTENT -->", false,false),ctx);
Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- END CONTENT -->", false,false),ctx);
 }

 public Asn1Codec.KeywordBase GetRootKeyWord() { return this; }
 /// <summary>
 /// Adds no work of its own: it forwards this instance and the unchanged context to KeywordBase.B.
 /// </summary>
 public void ExecMIROREL (Asn1Codec.RequestContext ctx) {
  Asn1Codec.KeywordBase.B(this, ctx); } }
}
