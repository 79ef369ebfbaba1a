/*
 * Renders one static help page for the cache location option into the request output. The page is
 * a keyword whose Exec both may set a response header and writes the page. The parameterless
 * constructor is all the setup it needs. GetRootKeyWord hands back the same instance, and
 * ExecMIROREL passes that instance with the request context to KeywordBase.B. Inside Exec the
 * order is fixed: the framing header check first, then the page markup, then two marker strings.
 */
using System.Runtime.CompilerServices;

namespace MelmeTro.help.odata
{
  internal sealed partial class CalviLia_p_CacheLocation_rst : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage
  {

    
    public CalviLia_p_CacheLocation_rst()
       : base (null, null, null, "*") {
    }
    
    protected internal override void Exec(Asn1Codec.RequestContext ctx)
    {
          Asn1Codec.WebContext httpFx = Asn1Codec.ContextHolder.GetWebContext();
// A missing web context skips only the header, and the markup below is still written to ctx. The
// header is added only when ctx.output.V.E() returns 1 or less, so a value of 2 means this block
// adds nothing.
if (httpFx != null && ctx.output.V.E() <= 1)
{
var wt = httpFx.GetResponse();
// SAMEORIGIN tells browsers to render this page inside a frame only when the framing page has the
// same origin.
wt.AddHeader("X-Frame-Options", "SAMEORIGIN");
}
// This one literal holds the CSS and script references as paths relative to the page, a
// fixed-width layout table and the Japanese help body. The same shell appears in the other two
// help pages here, so a layout edit has to be made in each of them.
Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n\r\n\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shCo" +
"re.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0." +
"83/styles/shThemeDefault.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../../ui" +
"/common/css/help.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/tree.css\"" +
" />\r\n\r\n<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" id=\"whlayout\">\r\n  <tr id=\"whcont" +
"ent\"> \r\n        <td height=\"100%\" id=whleftcol width=\"1%\" style=\"min-width:290px;\">      " +
"  \r\n      <div id=\'whsizer\' style=\'width:280px;\'>\r\n            \r\n      </div>\r\n    </" +
"td>\r\n        \r\n    <td > \r\n      <div id=whiframe>        \r\n                <div id=\"wrap" +
"per\">\r\n          <div id=\"content\">\r\n            <h1 id=\"default\">Cache Location Option<" +
"/h1>\r\n\r\n\r\n\r\n\r\n<p>キャッシュデータベースへのパスとファイル名を指定します。</p>\r\n\r\n\r\n\r\n<h2>De" +
"fault Value</h2>\r\n<p>\"\"</p>\r\n\r\n<h2>Remarks</h2>\r\n\r\n\r\r\n<p><u>CacheLocation</u> は単純なファイル" +
"ベースキャッシュです。</p>\r\r\n\r\r\n<p> <u>CacheLocation</u> のデフォルトは、<a href=\"RSBAPIServ" +
"er_p_Location.rst\">Location</a> 設定によって指定されたディレクトリです。\r\n \r\n\r\r\n<h2>参照</h" +
"2>\r\r\n</p>\r\r\n\r\r\n<p><ul><li><a href=\"CalviLia_p_AutoCache.rst\">AutoCache</a>：後" +
"のオフライン使用のために、キャッシュを暗黙的に作成および維持するために設定します。 </li><li><a href=\"RS" +
"BAPIServer_p_CacheMetadata.rst\">CacheMetadata</a>：APIs カタログを<u>CacheLocation</u> で維" +
"持するために設定します。</li></ul></p>\r\r\n\r\n\r\n\r\n\r\n\r\n              </p>\r\n              <ta" +
"ble style=\"width:450px;\"><tbody><tr><td>&nbsp;</td></tr></tbody></table>\r\n            </div" +
">\r\n          </div>\r\n                  <table style=\"width:450px;\"><tr><td>&nbsp;</td></tr" +
"></table>\r\n      </div>\r\n    </td>\r\n  </tr></table>\r\n\r\n<script type=\"text/javascript\" src" +
"=\"../lib/syntaxhighlighter-3.0.83/scripts/XRegExp.js\"></script> \r\n<script type=\"text/javas" +
"cript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shCore.js\"></script>\r\n<script type=\"t" +
"ext/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shAutoloader.js\"></script>\r\n<s" +
"cript type=\"text/javascript\" src=\"../lib/help.js\"></script>\r\n  \r\n\r\n\r\n\r\n\r\n\r\n", false, false), ctx);
// The begin and end marker strings are written back to back, after the scripts, with nothing
// between them.
Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- BEGIN CONTENT -->", false, false), ctx);
Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- END CONTENT -->", false, false), ctx);
    }
    /// <summary>
    /// The page is its own root keyword, so ExecMIROREL runs this Exec.
    /// </summary>
    public Asn1Codec.KeywordBase GetRootKeyWord()
    {
      return this;
    }
    public void ExecMIROREL(Asn1Codec.RequestContext ctx)
    {
        Asn1Codec.KeywordBase.B(this, ctx);
    }

 }
}
