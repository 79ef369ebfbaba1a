/*
 * Renders the static help page for the cache metadata option, following the same pattern as the
 * cache location page. Exec may add a framing header, then writes one block of markup and two
 * marker strings through PrintTagHandler.WriteOutput. GetRootKeyWord returns the instance itself,
 * so the page is its own root. The class declares no fields of its own, so each call depends only
 * on the context passed in and the web context.
 */
using System.Runtime.CompilerServices;

namespace MelmeTro.help.odata
{
  internal sealed partial class CalviLia_p_CacheMetadata_rst : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage
  {

    
    /// <summary>
    /// All four base arguments are fixed here, so every instance is set up the same way.
    /// </summary>
    public CalviLia_p_CacheMetadata_rst()
       : base (null, null, null, "*") {
    }
    
    protected internal override void Exec(Asn1Codec.RequestContext ctx)
    {
          Asn1Codec.WebContext httpFx = Asn1Codec.ContextHolder.GetWebContext();
// Both conditions must hold. With no web context, or when ctx.output.V.E() returns more than 1,
// the response headers are left alone and only the markup below is written.
if (httpFx != null && ctx.output.V.E() <= 1)
{
var wt = httpFx.GetResponse();
// This header keeps browsers from showing the page in a frame served from another origin.
wt.AddHeader("X-Frame-Options", "SAMEORIGIN");
}
// The body states a default of false and links to the cache location, provider, connection and
// auto-cache pages by relative file name. Renaming any of those pages means editing this literal
// by hand.
Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n\r\n\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shCo" +
"re.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0." +
"83/styles/shThemeDefault.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../../ui" +
"/common/css/help.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/tree.css\"" +
" />\r\n\r\n<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" id=\"whlayout\">\r\n  <tr id=\"whcont" +
"ent\"> \r\n        <td height=\"100%\" id=whleftcol width=\"1%\" style=\"min-width:290px;\">      " +
"  \r\n      <div id=\'whsizer\' style=\'width:280px;\'>\r\n            \r\n      </div>\r\n    </" +
"td>\r\n        \r\n    <td > \r\n      <div id=whiframe>        \r\n                <div id=\"wrap" +
"per\">\r\n          <div id=\"content\">\r\n            <h1 id=\"default\">Cache Metadata Option<" +
"/h1>\r\n\r\n\r\n\r\n\r\n<p>テーブルメタデータをファイルストアにキャッシュするかどうか。</p>\r\n\r\n\r\n\r\n<h2>Def" +
"ault Value</h2>\r\n<p>false</p>\r\n\r\n<h2>Remarks</h2>\r\n\r\n\r\r\n<p>このプロパティを設定してクエリを実行する" +
"と、APIs カタログのテーブルメタデータが設定されている場合には<a href=\"CalviLia_p_CacheLocation.rst\"" +
">CacheLocation</a> で指定されたファイルストアに、設定されていない場合にはホームディレクトリにキャッ" +
"シュされます。テーブルのメタデータの取得は、テーブルがはじめてクエリされた際に一度だけ行われます。\r\n\r\n\r" +
"\r\n<h3>CacheMetadata を使用するタイミング</h3>\r\r\n</p>\r\r\n\r\r\n<p>API Server は、はじめてテーブルやビ" +
"ューを発見したときから2時間の間、メタデータをインメモリに自動的に保管します。そのため、<u>CacheMetadata</u" +
"> は一般的には必要ありません。<u>CacheMetadata</u> は、大量のメタデータを扱う場合でメタデータオペレーション" +
"のコストが高い場合や、短い接続を大量に行う場合などに役立ちます。\r\n\r\n\r\r\n<h3>CacheMetadata を使用しな" +
"いタイミング</h3>\r\r\n</p>\r\r\n\r\r\n<p> \r\n<ul><li><b>変化しやすいメタデータを扱う場合</b>：テーブルのメ" +
"タデータは、はじめにテーブルへの接続がなされた時に一度しか取得されません。それ以降の、新規、変更、削除されたカラム" +
"を取得するには、メタデータキャッシュを削除してリビルドする必要があります。よって、メタデータが頻繁に変更される場合" +
"には、インメモリキャッシュを使う方が便利です。</li><li><b>データベースにキャッシュする場合</b>：<u>Cache" +
"Metadata</u> は<a href=\"CalviLia_p_CacheLocation.rst\">CacheLocation</a> で" +
"のみ使用可能です。<a href=\"CalviLia_p_CacheProvider.rst\">CacheProvider</a" +
"> および<a href=\"CalviLia_p_CacheConnection.rst\">CacheConnection</a> プロ" +
"パティで他のデータベースへのキャッシュが可能です。黙示的なキャッシュには<a href=\"CalviLia_p_AutoCache.r" +
"st\">AutoCache</a> を使ってください。もしくは、 <a href=\"#pg_cache\">CACHE ステートメント</a> で明" +
"示的なキャッシュが可能です。 </li></ul>\r\n\r\n</p>\r\r\n\r\n\r\n\r\n\r\n\r\n              </p>\r\n        " +
"      <table style=\"width:450px;\"><tbody><tr><td>&nbsp;</td></tr></tbody></table>\r\n        " +
"    </div>\r\n          </div>\r\n                  <table style=\"width:450px;\"><tr><td>&nb" +
"sp;</td></tr></table>\r\n      </div>\r\n    </td>\r\n  </tr></table>\r\n\r\n<script type=\"text/ja" +
"vascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/XRegExp.js\"></script> \r\n<script type" +
"=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shCore.js\"></script>\r\n<scri" +
"pt type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shAutoloader.js\"></sc" +
"ript>\r\n<script type=\"text/javascript\" src=\"../lib/help.js\"></script>\r\n  \r\n\r\n\r\n\r\n\r\n\r\n", false, false), ctx);
// These two calls run after the main block, so the markers always follow the closing scripts in
// the output.
Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- BEGIN CONTENT -->", false, false), ctx);
Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- END CONTENT -->", false, false), ctx);
    }
    public Asn1Codec.KeywordBase GetRootKeyWord()
    {
      // Returning this, not a new instance, keeps the root the same object that ExecMIROREL passes
      // on.
      return this;
    }
    /// <summary>
    /// ExecMIROREL goes through KeywordBase.B rather than calling Exec directly.
    /// </summary>
    public void ExecMIROREL(Asn1Codec.RequestContext ctx)
    {
        Asn1Codec.KeywordBase.B(this, ctx);
    }
 }
}
