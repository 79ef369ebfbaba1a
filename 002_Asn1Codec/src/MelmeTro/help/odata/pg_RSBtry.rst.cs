/*
 * Renders the static help page for mirorel:try, which also shows mirorel:throw and mirorel:catch
 * in one sample. Exec first checks for a web context to add a same-origin framing header. It then
 * writes the page HTML and finally an adjacent begin/end marker pair. GetRootKeyWord supplies this
 * instance, and ExecMIROREL sends it to KeywordBase.B with the request context.
 */
namespace MelmeTro.help.odata
{
using System.Data.Common;
using System.Windows.Forms;
using System.Drawing.Printing;
using System.Drawing.Design;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Management;
using MelmeTro;
using MelmeTro.src;
/// <summary>
/// Help page for the mirorel:try keyword, which also covers the mirorel:catch example; static HTML only.
/// </summary>
internal sealed class pg_RSBtry_rst : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage
{
	/// <summary>
	/// Hands null three times and "*" to the base; the page keeps no fields.
	/// </summary>
	public pg_RSBtry_rst() : base(null, null, null, "*") {   }

	protected override internal void Exec(Asn1Codec.RequestContext ctx)
	{

Asn1Codec.WebContext igipp = Asn1Codec.ContextHolder.J();
Asn1Codec.ResponseWriter infl;
// X-Frame-Options: SAMEORIGIN is added only if ContextHolder.J() is non-null and ctx.output.V.E()
// is 0 or 1. A value of 2 or more skips the header but not the HTML.
if (igipp != null && ctx.output.V.E() <= 1)
{
infl = igipp.GetResponse();
infl.AddHeader("X-Frame-Options", "SAMEORIGIN");
}
// In the sample, value="\\[_code\\]" reaches the page as \[_code\]. The nested call, try, throw,
// catch, set and push tags are entity-escaped, so they display as text inside pre. The stylesheet,
// script and link paths are all relative to this page.
Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n\r\n\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shCore.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shThemeDefault.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../../ui/common/css/help.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/tree.css\" />\r\n\r\n<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" id=\"whlayout\">\r\n  <tr id=\"whcontent\"> \r\n        <td height=\"100%\" id=whleftcol width=\"1%\" style=\"min-width:290px;\">        \r\n      <div id='whsizer' style='width:280px;'>\r\n            \r\n      </div>\r\n    </td>\r\n        \r\n    <td > \r\n      <div id=whiframe>        \r\n                <div id=\"wrapper\">\r\n          <div id=\"content\">\r\n            <h1 id=\"default\">mirorel:try</h1>\r\n\r\n\r\n\r\n\r\n\r\r\n<p><a href=\"pg_RSBtry.rst\">mirorel:try</a> および<a href=\"pg_RSBcatch.rst\">mirorel:catch</a> キーワードは、スクリプト内で例外処理ブロックを作成するために使われます。<a href=\"pg_RSBtry.rst\">mirorel:try</a> のボディ中のキーワードがRSBException をスローすると、API Server は、スコープ内で合致する<a href=\"pg_RSBcatch.rst\">mirorel:catch</a> キーワードを探し、キャッチボディを実行します。</p>\r\r\n\r\r\n<p>\r\r\n<h2>パラメータ</h2>\r\r\n</p>\r\r\n\r\r\n<p>None\r\n\r\n\r\r\n<h2>アトリビュートの制御</h2>\r\r\n</p>\r\r\n\r\r\n<p>None\r\n\r\r\n<h2>サンプル</h2>\r\r\n</p>\r\r\n\r\r\n<p>例外をスローし、キャッチする。キーワードのスコープ内で、mirorel エンコードおよびrsb メッセージアトリビュートが、現在のアイテムに足され、追加されます。\r\n<br/><pre lang=\"xml\">&lt;mirorel:call op=\"...\"&gt;\r\n  &lt;mirorel:try&gt;\r\n    &lt;mirorel:throw code=\"myerror\" description=\"thedescription\" details=\"Other Details.\"/&gt;\r\n    &lt;mirorel:catch code=\"myerror\"&gt;\r\n      &lt;mirorel:set attr=\"mirorel:ecode\" value=\"\\[_code\\]\"/&gt;\r\n      &lt;mirorel:set attr=\"mirorel:emessage\" value=\"\\[_description\\]: \\[_details\\]\"/&gt;\r\n      &lt;mirorel:push/&gt;\r\n    &lt;/mirorel:catch&gt;\r\n  &lt;/mirorel:try&gt;\r\n&lt;/mirorel:call&gt;</pre></p>\r\r\n\r\r\n<p>\r\r\n<h2>参照</h2>\r\r\n\r\n<ul><li><a href=\"pg_RSBcatch.rst\">mirorel:catch</a>:例外がスローされるプロセス。</li><li><a href=\"pg_RSBthrow.rst\">mirorel:throw</a>:例外の強制。</li></ul>\r\n</p>\r\r\n\r\n\r\n\r\n\r\n              </p>\r\n              <table style=\"width:450px;\"><tbody><tr><td>&nbsp;</td></tr></tbody></table>\r\n            </div>\r\n          </div>\r\n                  <table style=\"width:450px;\"><tr><td>&nbsp;</td></tr></table>\r\n      </div>\r\n    </td>\r\n  </tr></table>\r\n\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/XRegExp.js\"></script> \r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shCore.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shAutoloader.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/help.js\"></script>\r\n  \r\n\r\n\r\n\r\n\r\n\r\n", false, false), ctx);
// The markers come last, after the scripts that close the page string.
Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- BEGIN CONTENT -->", false, false), ctx);
Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- END CONTENT -->", false, false), ctx);
	}

/// <summary>
/// Returns this page itself, typed as KeywordBase.
/// </summary>
public Asn1Codec.KeywordBase GetRootKeyWord()
{
	Asn1Codec.KeywordBase ctx = this;
	return ctx;
}

/// <summary>
/// Runs the page by passing itself and the context to KeywordBase.B.
/// </summary>
public void ExecMIROREL(Asn1Codec.RequestContext ctx)
{
	Asn1Codec.KeywordBase.B(this, ctx);
}

}
}
