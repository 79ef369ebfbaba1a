/*
 * Produces the fixed help page for mirorel:throw. Exec may set X-Frame-Options: SAMEORIGIN when a
 * web context exists, then writes the whole page and the two content markers through
 * PrintTagHandler.WriteOutput. No request data is read into the page. GetRootKeyWord and
 * ExecMIROREL expose the instance for KeywordBase.B to run.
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
/// Help page for the mirorel:throw keyword; static HTML only.
/// </summary>
internal sealed partial class pg_RSBthrow_rst : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage
{
	/// <summary>
	/// Base constructor gets null, null, null and "*"; no other setup happens here.
	/// </summary>
	public pg_RSBthrow_rst() : base(null, null, null, "*") {   }

	protected override internal void Exec(Asn1Codec.RequestContext ctx)
	{

Asn1Codec.WebContext igipp = Asn1Codec.ContextHolder.J();
Asn1Codec.ResponseWriter infl;
// For example, with a WebContext present and ctx.output.V.E() returning 0, the framing header is
// added. With E() returning 2, or with J() giving null, it is skipped, and the page is written
// regardless.
if (igipp != null && ctx.output.V.E() <= 1)
{
infl = igipp.GetResponse();
infl.AddHeader("X-Frame-Options", "SAMEORIGIN");
}
Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n\r\n\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shCore.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shThemeDefault.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../../ui/common/css/help.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/tree.css\" />\r\n\r\n<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" id=\"whlayout\">\r\n  <tr id=\"whcontent\"> \r\n        <td height=\"100%\" id=whleftcol width=\"1%\" style=\"min-width:290px;\">        \r\n      <div id='whsizer' style='width:280px;'>\r\n            \r\n      </div>\r\n    </td>\r\n        \r\n    <td > \r\n      <div id=whiframe>        \r\n                <div id=\"wrapper\">\r\n          <div id=\"content\">\r\n            <h1 id=\"default\">mirorel:throw</h1>\r\n\r\n\r\n\r\n\r\n\r\r\n<p><a href=\"pg_RSBthrow.rst\">mirorel:throw</a> キーワードは、スクリプト内から（例外）エラーをあげるために使われます。</p>\r\r\n\r\r\n<p>\r\r\n<h2>パラメータ</h2>\r\r\n\r\n<ul><li>code:ソースを特定するため、もしくは例外の意味を特定するための文字列値。このパラメータは必須です。</li><li>desc\\[ription\\]:エラー状況を説明する短いメッセージを特定する、オプションのパラメータ。</li><li>details:エラー状況を診断するために役立つ追加データを特定する、オプションのパラメータ。</li></ul>\r\n\r\r\n<h2>アトリビュートの制御</h2>\r\r\n</p>\r\r\n\r\r\n<p>None\r\n\r\n\r\r\n<h2>サンプル</h2>\r\r\n</p>\r\r\n\r\r\n<p>次のサンプルは、エラーコードおよび説明を明示的に定義します：\r\n<br/><pre lang=\"xml\">&lt;mirorel:throw code=\"myerror\" desc=\"thedescription\" /&gt;</pre>\r\n\r\r\n<h2>参照</h2>\r\r\n\r\n<ul><li><a href=\"pg_RSBtry.rst\">mirorel:try</a>:例外のキャッチのスコープを定義します。</li><li><a href=\"pg_RSBcatch.rst\">mirorel:catch</a>:スローされた例外をキャッチし、例外処理を定義します。</li></ul>\r\n</p>\r\r\n\r\n\r\n\r\n\r\n              </p>\r\n              <table style=\"width:450px;\"><tbody><tr><td>&nbsp;</td></tr></tbody></table>\r\n            </div>\r\n          </div>\r\n                  <table style=\"width:450px;\"><tr><td>&nbsp;</td></tr></table>\r\n      </div>\r\n    </td>\r\n  </tr></table>\r\n\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/XRegExp.js\"></script> \r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shCore.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shAutoloader.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/help.js\"></script>\r\n  \r\n\r\n\r\n\r\n\r\n\r\n", false, false), ctx);
// Begin and end markers follow the page, in that order, with no content between them.
Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- BEGIN CONTENT -->", false, false), ctx);
Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- END CONTENT -->", false, false), ctx);
	}

/// <summary>
/// Returns this instance as its own root keyword.
/// </summary>
public Asn1Codec.KeywordBase GetRootKeyWord()
{
	Asn1Codec.KeywordBase ctx = this;
	return ctx;
}

/// <summary>
/// Forwards this page and the context to KeywordBase.B.
/// </summary>
public void ExecMIROREL(Asn1Codec.RequestContext ctx)
{
	Asn1Codec.KeywordBase.B(this, ctx);
}

}
}
