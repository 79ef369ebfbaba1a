/*
 * Writes the static mirorel:setc help page. Exec may set the X-Frame-Options header, then writes
 * the page HTML and then the begin and end markers, always in that order. GetRootKeyWord and
 * ExecMIROREL reuse this same instance, the second by handing it to KeywordBase.B.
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
/// Help page for the mirorel:setc keyword; it only writes fixed HTML and reads nothing from the
/// request.
/// </summary>
internal sealed partial class pg_RSBsetc_rst : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage
{
	/// <summary>
	/// The base receives three nulls and "*"; the class adds no state of its own.
	/// </summary>
	public pg_RSBsetc_rst() : base(null, null, null, "*") {   }

	protected override internal void Exec(Asn1Codec.RequestContext ctx)
	{

Asn1Codec.WebContext igipp = Asn1Codec.ContextHolder.J();
Asn1Codec.ResponseWriter infl;
// The header needs a non-null WebContext and ctx.output.V.E() at most 1. For example, E()
// returning 1 adds SAMEORIGIN framing protection, while 3 skips the header. The page body is
// written in either case.
if (igipp != null && ctx.output.V.E() <= 1)
{
infl = igipp.GetResponse();
infl.AddHeader("X-Frame-Options", "SAMEORIGIN");
}
// The sample XPath is stored as "/root/book\\[1\\]/@name" and reaches the page as
// /root/book\[1\]/@name. The entity-escaped tags inside pre render as visible text. All asset and
// link paths are relative, so they resolve against wherever this page is served.
Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n\r\n\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shCore.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shThemeDefault.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../../ui/common/css/help.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/tree.css\" />\r\n\r\n<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" id=\"whlayout\">\r\n  <tr id=\"whcontent\"> \r\n        <td height=\"100%\" id=whleftcol width=\"1%\" style=\"min-width:290px;\">        \r\n      <div id='whsizer' style='width:280px;'>\r\n            \r\n      </div>\r\n    </td>\r\n        \r\n    <td > \r\n      <div id=whiframe>        \r\n                <div id=\"wrapper\">\r\n          <div id=\"content\">\r\n            <h1 id=\"default\">mirorel:setc</h1>\r\n\r\n\r\n\r\n\r\n\r\r\n<p><a href=\"pg_RSBsetc.rst\">mirorel:setc</a> キーワードは、MIRORELScript 内のかぎ括弧などの特殊文字をエスケープすることなく、静的なテキストを追加することを可能にします。特殊文字はバックスラッシュでエスケープできますが、このキーワードはショートカットを提供します。例えば、このキーワードはXPath を簡単に設定することができます。\r\n\r\n\r\r\n<h2>パラメータ</h2>\r\r\n</p>\r\r\n\r\r\n<p><ul><li>item:アトリビュートをセットするアイテム。</li><li>attr:アトリビュートの名前。</li><li>value:アトリビュートにアサインされる値。このパラメータが与えられていない場合、<a href=\"pg_RSBsetc.rst\">mirorel:setc</a> キーワードのの全ボディが値として使われます。これは、長い、もしくは複数の値を設定する際に便利です。</li><li>copyfrom:このパラメータにて指定されたアイテムからのアトリビュートはアイテムパラメータにより指定されたアイテムにコピーされます。</li></ul>\r\n\r\r\n<h2>アトリビュートの制御</h2>\r\r\n</p>\r\r\n\r\r\n<p>None\r\n\r\n\r\r\n<h2>サンプル</h2>\r\r\n</p>\r\r\n\r\r\n<p>エスケープされていないXPath を設定：\r\n<br/><pre lang=\"xml\">&lt;mirorel:setc attr=\"xpath\" value=\"/root/book\\[1\\]/@name\" /&gt;</pre>\r\n\r\n</p>\r\r\n\r\n\r\n\r\n\r\n              </p>\r\n              <table style=\"width:450px;\"><tbody><tr><td>&nbsp;</td></tr></tbody></table>\r\n            </div>\r\n          </div>\r\n                  <table style=\"width:450px;\"><tr><td>&nbsp;</td></tr></table>\r\n      </div>\r\n    </td>\r\n  </tr></table>\r\n\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/XRegExp.js\"></script> \r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shCore.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shAutoloader.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/help.js\"></script>\r\n  \r\n\r\n\r\n\r\n\r\n\r\n", false, false), ctx);
// The markers are written only after the full page string, with nothing between them.
Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- BEGIN CONTENT -->", false, false), ctx);
Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- END CONTENT -->", false, false), ctx);
	}

/// <summary>
/// Gives back the page itself as its root keyword.
/// </summary>
public Asn1Codec.KeywordBase GetRootKeyWord()
{
	Asn1Codec.KeywordBase ctx = this;
	return ctx;
}

/// <summary>
/// Runs the page by handing itself and the context to KeywordBase.B.
/// </summary>
public void ExecMIROREL(Asn1Codec.RequestContext ctx)
{
	Asn1Codec.KeywordBase.B(this, ctx);
}

}


}
