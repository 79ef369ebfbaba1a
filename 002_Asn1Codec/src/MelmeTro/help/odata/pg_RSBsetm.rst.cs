/*
 * Outputs the mirorel:setm help page as fixed HTML. Exec checks for a web context and may add a
 * SAMEORIGIN framing header. It then writes the page and two trailing markers through
 * PrintTagHandler.WriteOutput. GetRootKeyWord returns the page itself, and ExecMIROREL forwards it
 * to KeywordBase.B. A nested DbExecutionState class groups a database command, its reader, an
 * optional transaction and related values in one object.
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
/// Help page for the mirorel:setm keyword; it writes fixed HTML and reads nothing from the request.
/// </summary>
internal sealed class pg_RSBsetm_rst : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage
{
	/// <summary>
	/// Three null base arguments and "*" are passed up; this constructor sets nothing else.
	/// </summary>
	public pg_RSBsetm_rst() : base(null, null, null, "*") {   }

	protected override internal void Exec(Asn1Codec.RequestContext ctx)
	{

Asn1Codec.WebContext igipp = Asn1Codec.ContextHolder.J();
Asn1Codec.ResponseWriter infl;
// Both conditions must hold for the header: a WebContext from ContextHolder.J() and
// ctx.output.V.E() returning 0 or 1. Otherwise the response is left untouched and the HTML is
// still emitted.
if (igipp != null && ctx.output.V.E() <= 1)
{
infl = igipp.GetResponse();
infl.AddHeader("X-Frame-Options", "SAMEORIGIN");
}
// In the sample, the quoted value " This string has a leading space" keeps its leading space. The
// &lt;/&gt; entities keep the setm tags visible as text inside the pre block. The link to
// pg_RSBset.rst is relative to this page.
Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n\r\n\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shCore.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shThemeDefault.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../../ui/common/css/help.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/tree.css\" />\r\n\r\n<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" id=\"whlayout\">\r\n  <tr id=\"whcontent\"> \r\n        <td height=\"100%\" id=whleftcol width=\"1%\" style=\"min-width:290px;\">        \r\n      <div id='whsizer' style='width:280px;'>\r\n            \r\n      </div>\r\n    </td>\r\n        \r\n    <td > \r\n      <div id=whiframe>        \r\n                <div id=\"wrapper\">\r\n          <div id=\"content\">\r\n            <h1 id=\"default\">mirorel:setm</h1>\r\n\r\n\r\n\r\n\r\n\r\r\n<p><a href=\"pg_RSBsetm.rst\">mirorel:setm</a> キーワードは、<a href=\"pg_RSBset.rst\">mirorel:set</a> の省略であり、複数のセットを一つのキーワードから実行するために使われます。</p>\r\r\n\r\r\n<p>\\r\\n により区切られた、それぞれのラインが異なるオペレーションセットです。Python のように、複数値はシングルクオート(''')で指定されます。 </p>\r\r\n\r\r\n<p>はじめのイコールサイン(\"=\") はアトリビュート名と値を区別します。これは、アトリビュート名がスペースを含むことができることを意味します。ただし、最初と最後のスペースは無視されます。例で示されているように、最初と最後のスペースを含むためには引用符を使うことができます。\r\n\r\n\r\r\n<h2>パラメータ</h2>\r\r\n\r\n<ul><li>item:アトリビュートがセットされているアイテム。アイテムの指定は必須ではありません。アイテムが指定されない場合には、ディフォルトアイテムが使われます。</li></ul>\r\n\r\n\r\r\n<h2>アトリビュートの制御</h2>\r\r\n</p>\r\r\n\r\r\n<p>None\r\n\r\n\r\r\n<h2>サンプル</h2>\r\r\n</p>\r\r\n\r\r\n<p>キーワードのスコープを使ってコンタクトアトリビュートを設定：\r\n<br/><pre lang=\"xml\">&lt;mirorel:setm&gt;\r\nname = ContactName \r\ncompany = ContactCompany\r\naddress = 600 Market Street\r\nincludespace = \" This string has a leading space\"\r\n&lt;/mirorel:setm&gt;</pre>\r\n\r\n\r\r\n<h2>参照</h2>\r\r\n\r\n<ul><li><a href=\"pg_RSBset.rst\">mirorel:set</a>:アイテムでアトリビュートを設定。</li></ul>\r\n</p>\r\r\n\r\n\r\n\r\n\r\n              </p>\r\n              <table style=\"width:450px;\"><tbody><tr><td>&nbsp;</td></tr></tbody></table>\r\n            </div>\r\n          </div>\r\n                  <table style=\"width:450px;\"><tr><td>&nbsp;</td></tr></table>\r\n      </div>\r\n    </td>\r\n  </tr></table>\r\n\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/XRegExp.js\"></script> \r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shCore.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shAutoloader.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/help.js\"></script>\r\n  \r\n\r\n\r\n\r\n\r\n\r\n", false, false), ctx);
// The markers are appended after the page string, begin before end.
Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- BEGIN CONTENT -->", false, false), ctx);
Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- END CONTENT -->", false, false), ctx);
	}

/// <summary>
/// Returns this same object typed as KeywordBase.
/// </summary>
public Asn1Codec.KeywordBase GetRootKeyWord()
{
	Asn1Codec.KeywordBase ctx = this;
	return ctx;
}

/// <summary>
/// Execution is delegated to KeywordBase.B with this page and the context.
/// </summary>
public void ExecMIROREL(Asn1Codec.RequestContext ctx)
{
	Asn1Codec.KeywordBase.B(this, ctx);
}

/// <summary>
/// Groups a DbCommand, its DbDataReader, an optional DbTransaction, a CacheConfig held as Session,
/// and two strings. The empty constructor leaves every field null until the holder assigns it, so
/// callers must check a field before use.
/// </summary>
internal sealed class DbExecutionState
{
    /// <summary>
    /// The command to run; null until assigned.
    /// </summary>
    internal System.Data.Common.DbCommand Command;

    /// <summary>
    /// Reader for the command's results; null until assigned.
    /// </summary>
    internal System.Data.Common.DbDataReader Reader;

    /// <summary>
    /// A CacheConfig kept under the name Session.
    /// </summary>
    internal Asn1Codec.CacheConfig Session;

    internal string Text;

    internal string Label;

    /// <summary>
    /// Transaction for the command, or null when none is set.
    /// </summary>
    internal System.Data.Common.DbTransaction Transaction;

    internal DbExecutionState()
    {
    }
}
}


}
