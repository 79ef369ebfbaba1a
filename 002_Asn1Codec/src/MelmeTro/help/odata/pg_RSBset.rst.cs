/*
 * Serves a fixed help page for mirorel:set. Exec may first add a framing header to the live
 * response. It then hands one large HTML string, followed by two marker strings, to
 * PrintTagHandler.WriteOutput along with the request context. Nothing from the request reaches the
 * output, so every run writes the same text. GetRootKeyWord hands back this same instance, and
 * ExecMIROREL passes it with the context to KeywordBase.B.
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
/// Help page for the mirorel:set keyword; its output is fixed HTML.
/// </summary>
internal sealed class pg_RSBset_rst : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage
{
	/// <summary>
	/// Passes null for the first three base-constructor arguments and "*" for the fourth; the class
	/// declares no fields of its own.
	/// </summary>
	public pg_RSBset_rst() : base(null, null, null, "*") {   }

	protected override internal void Exec(Asn1Codec.RequestContext ctx)
	{

// The header is added only when both checks pass. With a WebContext present and ctx.output.V.E()
// returning 0 or 1, the response gets X-Frame-Options: SAMEORIGIN, so browsers allow framing only
// by same-origin pages. With no context, or with E() returning 2, the header is skipped and the
// HTML is still written.
Asn1Codec.WebContext igipp = Asn1Codec.ContextHolder.J();
Asn1Codec.ResponseWriter infl;
if (igipp != null && ctx.output.V.E() <= 1)
{
infl = igipp.GetResponse();
infl.AddHeader("X-Frame-Options", "SAMEORIGIN");
}
// The stylesheet and script paths are relative to this page's URL. In the sample, &lt; and &gt;
// make the tags show as text inside pre. The C# "\\[name\\]" becomes \[name\] in the page.
Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n\r\n\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shCore.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shThemeDefault.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../../ui/common/css/help.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/tree.css\" />\r\n\r\n<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" id=\"whlayout\">\r\n  <tr id=\"whcontent\"> \r\n        <td height=\"100%\" id=whleftcol width=\"1%\" style=\"min-width:290px;\">        \r\n      <div id='whsizer' style='width:280px;'>\r\n            \r\n      </div>\r\n    </td>\r\n        \r\n    <td > \r\n      <div id=whiframe>        \r\n                <div id=\"wrapper\">\r\n          <div id=\"content\">\r\n            <h1 id=\"default\">mirorel:set</h1>\r\n\r\n\r\n\r\n\r\n\r\r\n<p><a href=\"pg_RSBset.rst\">mirorel:set</a> キーワードはアトリビュートで値を設定します。アトリビュートが、存在しないアイテム内に設定されている場合、アイテムは自動的に生成されます。</p>\r\r\n\r\r\n<p><a href=\"pg_RSBset.rst\">mirorel:set</a> を使って値を設定する方法は2種類あります。値のパラメータを設定するか、マルチラインで複雑な大きな値の場合には、キーワード自身のスコープを使って値を設定することもできます。</p>\r\r\n\r\r\n<p>\r\n\r\r\n<h2>パラメータ</h2>\r\r\n\r\n<ul><li>item:アイテムパラメータは、アトリビュートが設定されているアイテムを指定するために使われます。アイテムの指定は必須ではありません。アイテムが指定されない場合には、ディフォルトアイテムが使われます。</li><li>attr:アトリビュートの名前。ドット表現（例えば item.prefix:attr）アイテムを指定することもできます。完全なアトリビュート名にはname、および接頭辞が両方ありますが、接頭辞は必須ではありません。 </li><li>value:アトリビュートにアサインされる値。このパラメータが与えられていない場合、<a href=\"pg_RSBset.rst\">mirorel:set</a> キーワードのの全ボディが値として使われます。これは、長い、もしくは複数の値を設定する際に便利です。</li><li>copyfrom:このパラメータにて指定されたアイテムからのアトリビュートはアイテムパラメータにより指定されたアイテムにコピーされます。</li></ul>\r\n\r\n\r\r\n<h2>アトリビュートの制御</h2>\r\r\n\r\nNone\r\n\r\n\r\r\n<h2>サンプル</h2>\r\r\n</p>\r\r\n\r\r\n<p>キーワードのスコープを使って、\"input\" という名前のアイテムのメッセージアトリビュートの値を設定します：\r\n<br/><pre lang=\"xml\">&lt;mirorel:set item=\"input\" attr=\"message\"&gt;\r\n  Dear \\[name\\],\r\n  You have won a cruise trip to Hawaii.\r\n  Please confirm your acceptance by \\[date\\].\r\n  Thanks, \\[sales\\]\r\n&lt;/mirorel:set&gt;</pre>\r\n\r\r\n<h2>参照</h2>\r\r\n\r\n<ul><li><a href=\"pg_RSBunset.rst\">mirorel:unset</a>:アイテムからアトリビュートを削除する：</li><li><a href=\"pg_RSBsetm.rst\">mirorel:setm</a>:一つのキーワードしか持たないマルチプルアトリビュートを設定する。</li></ul>\r\n</p>\r\r\n\r\n\r\n\r\n\r\n              </p>\r\n              <table style=\"width:450px;\"><tbody><tr><td>&nbsp;</td></tr></tbody></table>\r\n            </div>\r\n          </div>\r\n                  <table style=\"width:450px;\"><tr><td>&nbsp;</td></tr></table>\r\n      </div>\r\n    </td>\r\n  </tr></table>\r\n\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/XRegExp.js\"></script> \r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shCore.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shAutoloader.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/help.js\"></script>\r\n  \r\n\r\n\r\n\r\n\r\n\r\n", false, false), ctx);
// The two markers follow the closing table and scripts, in this order and with nothing written
// between them.
Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- BEGIN CONTENT -->", false, false), ctx);
Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- END CONTENT -->", false, false), ctx);
	}

/// <summary>
/// Returns this instance; the local only types it as KeywordBase.
/// </summary>
public Asn1Codec.KeywordBase GetRootKeyWord()
{
	Asn1Codec.KeywordBase ctx = this;
	return ctx;
}

/// <summary>
/// Passes this page and the caller's context straight to KeywordBase.B.
/// </summary>
public void ExecMIROREL(Asn1Codec.RequestContext ctx)
{
	Asn1Codec.KeywordBase.B(this, ctx);
}



}


}
