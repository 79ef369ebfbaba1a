/*
 * Serves the help page for the mirorel:cache keyword as a fixed HTML body. Exec first looks for a
 * current web context and, when one exists and ctx.output.V.E() is at most 1, adds
 * X-Frame-Options: SAMEORIGIN to that response. It then writes one large literal and two short
 * marker strings, in that order, through PrintTagHandler.WriteOutput into the request context.
 * GetRootKeyWord and ExecMIROREL make the class usable through IMirorelPage: the instance is its
 * own root keyword, and execution is passed to KeywordBase.B.
 */
using MelmeTro;
using Asn1Codec;
namespace MelmeTro.help.odata
{
  /// <summary>
  /// Help page for the mirorel:cache keyword, emitted as one fixed block of HTML with no values taken
  /// from the request.
  /// </summary>
  internal sealed class pg_RSBcache_rst : KeywordBase, IMirorelPage
  {
    /// <summary>
    /// The three nulls and the "*" go straight to KeywordBase. This class adds no fields, so the
    /// page text depends only on the literal written in Exec.
    /// </summary>
    public pg_RSBcache_rst() : base(null, null, null, "*")
    {
    }
    
    protected internal override void Exec(RequestContext ctx)
    {
      // The null check below covers the case where GetCurrent returns no context.
      WebContext webContext = ContextHolder.GetCurrent();
      // The && short-circuits, so without a context V.E() is never evaluated. The header step is
      // skipped whenever either test fails, but the HTML below is still written in every case.
      if (webContext != null && ctx.output.V.E() <= 1)
      {
        ResponseWriter response = webContext.GetResponse();
        // SAMEORIGIN asks browsers to show this page in a frame only when the framing page has the
        // same origin. The header is a browser instruction only and leaves the written HTML
        // unchanged.
        response.AddHeader("X-Frame-Options", "SAMEORIGIN");
      }
      // The literal is the whole visible page: stylesheet links, a layout table whose left cell
      // holds an empty 280px sizer, the content div with the keyword text and parameter list, and
      // the script tags at the end. Hrefs such as ../lib/ and ../../ui/common/css/help.css are
      // relative, so they resolve against the URL the page is served from. Inside the pre samples,
      // C# "\\[" emits "\[", and &lt; and &gt; keep the sample tags visible as text. The see-also
      // link uses a fragment href, so it points within the current page rather than at another
      // .rst file.
      PrintTagHandler.WriteOutput(new PrintTagHandler("\r\n\r\n\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter" +
            "-3.0.83/styles/shCore.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../l" +
            "ib/syntaxhighlighter-3.0.83/styles/shThemeDefault.css\" />\r\n<link rel=\"stylesheet" +
            "\" type=\"text/css\" href=\"../../ui/common/css/help.css\" />\r\n<link rel=\"styleshee" +
            "t\" type=\"text/css\" href=\"../lib/tree.css\" />\r\n\r\n<table border=\"0\" cellpadding=\"0" +
            "\" cellspacing=\"0\" id=\"whlayout\">\r\n  <tr id=\"whcontent\"> \r\n        <td height=\"100" +
            "%\" id=whleftcol width=\"1%\" style=\"min-width:290px;\">        \r\n      <div id=\'whsizer" +
            "\' style=\'width:280px;\'>\r\n            \r\n      </div>\r\n    </td>\r\n        \r\n    <td" +
            " > \r\n      <div id=whiframe>        \r\n                <div id=\"wrapper\">\r\n          <d" +
            "iv id=\"content\">\r\n            <h1 id=\"default\">mirorel:cache</h1>\r\n\r\n\r\n\r\n\r\n\r\r\n<p><a hre" +
            "f=\"pg_RSBcache.rst\">mirorel:cache</a> キーワードは、スクリプト、もしくはテンプレートのア" +
            "ウトプットをキャッシュすることを可能にします。キャッシングは、アウトプットが変化しないと" +
            "予測されるリソースインテンシブスクリプトの実行を抑える働きがあります。指定された期間中にアウ" +
            "トプットをファイルにキャッシュしたり、アウトプットをメモリにキャッシュすることができます。プライ" +
            "オリティベース、もしくはタイムベースのキャッシングが可能です。\r\n</p>\r\r\n\r\r\n<p>\r\r\n<h2>" +
            "パラメータ</h2>\r\r\n</p>\r\r\n\r\r\n<p><ul><li>\r\r\n<p>file:アウトプットがキャッシュされるファ" +
            "イル名。ファイルにキャッシュするには、ファイルパラメータに加えて、期間パラメータ、もしくは依" +
            "存パラメータのどちらかを指定しなければなりません。 </p>\r\r\n\r\n  \r\r\n<p>   インプットパ" +
            "ラメータ値が異なるアウトプットにつき別にキャッシュを行う場合には、ファイル名にパラメータ値を含" +
            "むようにしてください。 \r\n   </p>\r\r\n</li><li>\r\r\n<p>key:スクリプトのアウトプットをイ" +
            "ンメモリキャッシュに保存するために使うキー。インメモリキャッシュの場合には、キーパラメータを指" +
            "定する必要があります。 </p>\r\r\n\r\n  \r\r\n<p>  ファイルアトリビュートと同様に、キャ" +
            "ッシュオブジェクトを区別するためにスクリプト変数を使うことができます。</p>\r\r\n</li><li" +
            ">duration:分単位で指定された期間。これは、一定の期間だけインメモリ、もしくはファイルにキャ" +
            "ッシュを行い、その後にリフレッシュする場合に使われます。</li><li>priority:プライオリティ" +
            "はインメモリキャッシュの場合に使われます。プライオリティパラメータはキーが指定されている場合のみ" +
            "有効です。プライオリティの有効な値は、Low、BelowNormal、Normal、AboveNormal、High、" +
            "およびNotRemovable です。</li><li>update:<a href=\"pg_RSBcache.rst\">mirorel:cac" +
            "he</a> 構文が呼び出しごとにキャッシュをリフレッシュするか。デフォルトはfalse で" +
            "す。</li><li>format:キャッシュのファイルフォーマット。SQLite、もしくは RSS。デフォル" +
            "トはRSSです。</li><li>table:アウトプットがキャッシュされるSQLite データベース。\r" +
            "\n  </li><li>dependency:ASP.NET キャッシュ依存へのマッピング。指定されたファ" +
            "イルに変更があると、キャッシュのオブジェクトが削除されます。このファイル、もしくはディレクトリは S" +
            "ystem.Web.Caching.CacheDependency(fileOrDir) にマップされます。</li></ul>" +
            "</p>\r\r\n\r\r\n<p>\r\r\n<h2>アトリビュートの制御</h2>\r\r\n</p>\r\r\n\r\r\n<p>None</p>\r\r\n\r\r\n" +
            "<p>\r\r\n<h2>サンプル</h2>\r\r\n</p>\r\r\n\r\r\n<p>顧客タイプごとに.xml ファイルを作成する。tofile" +
            "name フォーマッターは、結果の名前が、ファイル名として使ってもよいことを確認します。\r\n\r\n" +
            "<br/><pre lang=\"xml\">&lt;mirorel:cache duration=\"10\" file=\"cache_\\[customer_type |tofilen" +
            "ame\\].xml\"/&gt;</pre>\r\n\r\ncustomer_type レコードをファイルではなく、インメモリにキ" +
            "ャッシュする。\r\n\r\n<br/><pre lang=\"xml\">&lt;mirorel:cache priority=\"Normal\" key=\"cache_\\" +
            "[customer_type\\]\"/&gt;</pre>\r\n\r\nリクエストによって指定されたステートごとに新しいキャッシュ" +
            "オブジェクトを作成する。\r\n\r\n<br/><pre lang=\"xml\">&lt;mirorel:cache key=\"cache_\\[_request.st" +
            "ate\\]\"/&gt;</pre>\r\n\r\n\r\r\n<h2>参照</h2>\r\r\n\r\n<ul><li><a href=\"#pg_performance\">" +
            "Improving Performance</a>:キャッシュフィードを有効に使う方法。</li></ul>\r\n</p>" +
            "\r\r\n\r\n\r\n\r\n\r\n              </p>\r\n              <table style=\"width:450px" +
            ";\"><tbody><tr><td>&nbsp;</td></tr></tbody></table>\r\n            </div>\r\n          </div>" +
            "\r\n                  <table style=\"width:450px;\"><tr><td>&nbsp;</td></tr></table>\r\n      <" +
            "/div>\r\n    </td>\r\n  </tr></table>\r\n\r\n<script type=\"text/javascript\" src=\"../lib/sy" +
            "ntaxhighlighter-3.0.83/scripts/XRegExp.js\"></script> \r\n<script type=\"text/javascript\" src=\"" +
            "../lib/syntaxhighlighter-3.0.83/scripts/shCore.js\"></script>\r\n<script type=\"text/javas" +
            "cript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shAutoloader.js\"></script>\r\n<scri" +
            "pt type=\"text/javascript\" src=\"../lib/help.js\"></script>\r\n  \r\n\r\n\r\n\r\n\r\n\r\n", false, false), ctx);
      // Both markers are written after the main block, so they land after the closing script tags
      // with nothing between them. All help text lies in the block above.
      PrintTagHandler.WriteOutput(new PrintTagHandler("<! -- BEGIN CONTENT -->", false, false), ctx);
      PrintTagHandler.WriteOutput(new PrintTagHandler("<! -- END CONTENT -->", false, false), ctx);
    }
    
    public KeywordBase GetRootKeyWord()
    {
      // Returns the instance itself, so code reaching this page through IMirorelPage gets the same
      // object whose Exec writes the page.
      return this;
    }
    
    /// <summary>
    /// ExecMIROREL hands off to Run from the base class, which is expected to reach Exec above.
    /// </summary>
    public void ExecMIROREL(RequestContext ctx)
    {
      // ExecMIROREL writes nothing itself. All output from this entry point comes from what
      // KeywordBase.B does with this instance and ctx, so edits to the page text belong in Exec.
      KeywordBase.B(this, ctx);
    }
  }
}
