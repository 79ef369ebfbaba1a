/*
 * Serves a fixed Japanese help page on reading resources through URL query options: lookup of a
 * single resource by key, $filter with comparison operators and string functions, $select,
 * $orderby, and paging on the server and client side with $top, $skip, $inlinecount and $count.
 * Exec may add a framing header, then writes one HTML literal and two marker strings to the
 * request context through PrintTagHandler.WriteOutput. The body text is all string literals, so it
 * does not vary with the request. GetRootKeyWord and ExecMIROREL expose the page through
 * IMirorelPage, with the page as its own root keyword.
 */
namespace MelmeTro.help.odata {
  using MelmeTro;
  using MelmeTro.src;
  using Asn1Codec;
  
  /// <summary>
  /// The page has no fields, and its output lives entirely in the literals inside Exec. Changing
  /// the help text means editing those strings and keeping their HTML escapes, such as &amp;amp; in
  /// the sample URLs, intact.
  /// </summary>
  internal sealed class pg_apifiltering_rst : KeywordBase, IMirorelPage {
    /// <summary>
    /// Passes three nulls and "*" to KeywordBase; the page itself has nothing else to set up.
    /// </summary>
    public pg_apifiltering_rst() : 
        base(null, null, null, "*") {
    }
    
    /// <summary>
    /// Writes the page in three WriteOutput calls, always in the same order: the full body first,
    /// then the begin marker, then the end marker.
    /// </summary>
    protected internal override void Exec(RequestContext ctx) {
      // A missing web context is allowed: when ContextHolder.J() gives null, only the header step
      // is skipped and the page body is still written.
      WebContext resp = ContextHolder.J();
      // The header is added only when a web context exists and ctx.output.V.E() is below 2. For
      // example, a value of 0 or 1 adds it, while 2 or more leaves the response headers untouched.
      if (((resp != null) 
                  && (ctx.output.V.E() < 2))) {
        // The header is added here, before this method writes any of the page body below.
        ResponseWriter header = resp.GetResponse();
        // SAMEORIGIN lets browsers show this page in a frame only when the framing page comes from
        // the same origin.
        header.AddHeader("X-Frame-Options", "SAMEORIGIN");
      }
      // The literal holds the whole page: stylesheet links by relative ../lib and ../../ui paths,
      // a layout table whose left cell holds an empty sizer div, the help text inside the content
      // div, and the syntax-highlighting scripts and help.js at the end. The relative paths
      // resolve against the URL the page is served from, so serving it at a different folder depth
      // breaks the styles and scripts. In the JSON samples, \\[ and \\] put a backslash before
      // each bracket in the output, and &amp; in the sample URLs shows as a plain ampersand inside
      // the pre blocks.
      PrintTagHandler.WriteOutput(new PrintTagHandler("\r\n\r\n\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighte" +
                      "r-3.0.83/styles/shCore.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" hre" +
                      "f=\"../lib/syntaxhighlighter-3.0.83/styles/shThemeDefault.css\" />\r\n<link rel=" +
                      "\"stylesheet\" type=\"text/css\" href=\"../../ui/common/css/help.css\" />\r\n<link " +
                      "rel=\"stylesheet\" type=\"text/css\" href=\"../lib/tree.css\" />\r\n\r\n<table bor" +
                      "der=\"0\" cellpadding=\"0\" cellspacing=\"0\" id=\"whlayout\">\r\n  <tr id=\"whconte" +
                      "nt\"> \r\n        <td height=\"100%\" id=whleftcol width=\"1%\" style=\"min-width:" +
                      "290px;\">        \r\n      <div id=\'whsizer\' style=\'width:280px;\'>\r\n            " +
                      "\r\n      </div>\r\n    </td>\r\n        \r\n    <td > \r\n      <div id=whiframe>     " +
                      "   \r\n                <div id=\"wrapper\">\r\n          <div id=\"content\">\r\n    " +
                      "        <h1 id=\"default\"> リソースフィルタリング</h1>\r" +
                      "\n\r\n\r\n\r\n\r\n\r\r\n<p>HTTP GET リクエストを使用して、すべてのリソースの取得、リソース" +
                      "のフィルタリング、リソースのソート、およびリソースから返されるデータの制限が可能" +
                      "です。URL のパスは、取得するリソースのセットを指定します。例えば、すべてのCars" +
                      " リソースを取得するには、次のURL を使用します。 \r\n<br/><pre lang=\"\">api.rsc/Ca" +
                      "rs</pre>\r\n</p>\r\r\n\r\r\n<p>\r\r\n<h2>シングルリソース</" +
                      "h2>\r\r\n</p>\r\r\n\r\r\n<p>\r\n1つのリソースを取得す" +
                      "るには、そのリソースのURL に対してリクエストを投げます。URL を作成するには、目的" +
                      "のリソースの主キーを使用します。例： \r\n<br/><pre lang=\"\">api.rsc/Cars(\'1000\')</pr" +
                      "e> \r\nリソース によっては、複数の主キーを持つものがあります。これらは、次のよう" +
                      "にインデックスされます： \r\n<br/><pre lang=\"\">api.rsc/Cars(Id=\'1000\', Date=\'2016-07-01\')</" +
                      "pre>\r\n\r\n</p>\r\r\n\r\r\n<p>\r\r\n<h2>フィルタリング</h2>\r\r\n</p>\r\r\n\r\r\n<p>\r\nクライアントアプリケ" +
                      "ーションは、リクエスト内で提供されるフィルタを元に、複数のリソースを取得するこ" +
                      "とができます。例としては、Make が\'Honda\'にマッチするすべてのリソースを取得する" +
                      "フィルタは、次のようになります： \r\n<br/><pre lang=\"\">api.rsc/Cars?$filter=Make " +
                      "eq \'Honda\'</pre> \r\n比較のために、EvdeFen API Server は、以下の論理演算子をサポートしています" +
                      "。 <p /><center><table class=\'table\'><tr style=\'display: none;\'><td /><td /></t" +
                      "r><tr><td style=\"white-space:nowrap\">Eq </td><td>イコール </td></tr><tr><td style=\"" +
                      "white-space:nowrap\">Ne </td><td>イコールではない </td></tr><tr><td style=\"white-space" +
                      ":nowrap\">Gt </td><td>大なり </td></tr><tr><td style=\"white-space:nowrap\">Ge </td><" +
                      "td>大なりイコール </td></tr><tr><td style=\"white-space:nowrap\">Lt </td><td>小なり </" +
                      "td></tr><tr><td style=\"white-space:nowrap\">Le </td><td>小なりイコール </td></tr><tr>" +
                      "<td style=\"white-space:nowrap\">Not </td><td>否定</td></tr></table></cen" +
                      "ter><p /> また、’and’ および\'or\' を使って、複数のフィルタを結合させる" +
                      "ことができます。 \r\n<br/><pre lang=\"\">api.rsc/Cars?$filter=Make eq \'Honda\' and" +
                      " Date lt \'2016-07-01\'</pre> \r\n$filter クエリオプションでは、startswith、endswith、および" +
                      "contains 関数を使用できます。例えば、次のリクエストは、指定されたサブ文字列を含むプ" +
                      "ロパティのリソースを返します。 \r\n<br/><pre lang=\"\">api.rsc/Cars?$filter=contains(Mak" +
                      "e,\'Honda\')</pre>\r\n\r\n</p>\r\r\n\r\r\n<p>\r\r\n<h2>プロパティ" +
                      "の選択</h2>\r\r\n</p>\r\r\n\r\r\n<p>\r\nプロパティの" +
                      "サブセットを取得するには、$select を使用します： \r\n<br/><pre lang=\"\">api.rsc" +
                      "/Cars?$select=Id,Model</pre> \r\nこれは、リクエスト内のフィルタにマッチ" +
                      "するすべてのリソースのId およびModel プロパティを返します。 </p>\r\r\n\r\r\n<p>\r\nまた、" +
                      "1つのリソースの個別のプロパティ値を取得することも可能です。 \r\n<br/><pre lang=\"\">" +
                      "api.rsc/Cars(\'1000\')/Model/$value</pre>\r\n</p" +
                      ">\r\r\n\r\r\n<p>\r\r\n<h2>ソート</h2>\r\r\n</p>\r\r\n\r\r\n<" +
                      "p>$orderby を使用して、リソースを並べ替えることができます。 \r\n<br/><pre lang=\"" +
                      "\">api.rsc/Cars?$orderby=Model asc, Color desc</pre> \r\nこれは、Model（" +
                      "昇順）、そしてColor（降順）で並べ替えられたリソースを返します。 " +
                      "</p>\r\r\n\r\r\n<p>\r\r\n<h2>ページネーション</h2>\r" +
                      "\r\n</p>\r\r\n\r\r\n<p></p>\r\r\n\r\r\n<p>\r\r\n<h3>サーバー" +
                      "サイド</h3>\r\r\n</p>\r\r\n\r\r\n<p>EvdeFen API Server" +
                      " はサーバーサイドページングをサポートしており、［設定］→［サーバー］セクションでアプ" +
                      "リケーションの設定ができます。サーバーサイドページングが有効化されていて、リクエ" +
                      "ストがページサイズよりも大きな結果を返す場合、結果の次のページのURL がレスポンスに" +
                      "入ります。例えば、次のレスポンスは2つのリソースを持ち、@odata.nextLink アトリビュ" +
                      "ートはリソースの次のページのURL を含んでいます。 \r\n<br/><pre lang=\"\">{\r\n  \"@odata.c" +
                      "ontext\": \"http://localhost:8032/api.rsc/$metadata#Cars\",\r\n  \"value" +
                      "\": \\[\r\n    { \"Id\": \"Id_1\", \"Color\": \"Color_1\", \"Model\": \"Model_1\"},\r\n    { \"I" +
                      "d\": \"Id_2\", \"Color\": \"Color_2\", \"Model\": \"Model_2\"},\r\n    { \"Id\": \"Id_3\", \"Col" +
                      "or\": \"Color_3\", \"Model\": \"Model_3\"}\r\n  \\],\r\n  \"@odata.ne" +
                      "xtLink\":\"http://localhost:8153/api.rsc/Cars?$skip=2\"\r\n} </pre>" +
                      "\r\n</p>\r\r\n\r\r\n<p" +
                      ">\r\r\n<h3>クライアントサイド</h3>\r\r\n</p>\r\r\n" +
                      "\r\r\n<p>EvdeFen API Server は、$top、$skip、" +
                      "および$inlinecount を使って、クライアントサイドページングをサポートしています" +
                      "。 </p>\r\r\n\r\r\n<p>$top=n を使用して、最初のn個のリソースのみを結" +
                      "果に含めることができます。例えば、次の要求を使用すると、上位10個のCars リソースを" +
                      "表示できます。 \r\n<br/><pre lang=\"\">api.rsc/Cars?$top=10</pre>\r\n</p" +
                      ">\r\r\n\r\r\n<p>$skip=n を使用して、最初のn個のリソースを結果から除" +
                      "外することができます。$topを$skip と組み合わせて使用すると、クライアントサイドの" +
                      "ページングを実装できます。$skip は、クエリ内の順番にかかわらず、常に$top の前に適" +
                      "用されます。例えば、次の2つのクエリは、最初の20個の リソースを2ページに分けて取得し" +
                      "ます： \r\n<br/><pre lang=\"\">api.rsc/Cars?$top=10 \r\napi.rsc/Cars?$top=10" +
                      "&amp;$skip=10</pre>\r\n</p>\r\r\n\r\r\n<p>OData" +
                      " バージョン2.0および3.0では、値\"allpages\" を付けて$inlinecount クエリオプショ" +
                      "ンを使用すると、結果内のリソースの合計数を返すことができます。例として、次のクエリ" +
                      "を考えましょう： \r\n<br/><pre lang=\"\">api.rsc/Cars??$top=3&amp;$skip=4&amp;$inline" +
                      "count=allpages</pre> \r\nこのクエリは、次のようなレスポンスを返します:" +
                      " \r\n<br/><pre lang=\"\">{\r\n  \"@odata.context\": \"http://localhost:8032/api" +
                      ".rsc/$metadata#Cars\",\r\n  \"@odata.count\": 402,\r\n\t\"value\": \\[\r\n   " +
                      " { \"Id\": \"Id_1\", \"Color\": \"Color_1\", \"Model\": \"Model_1\"},\r\n    { \"" +
                      "Id\": \"Id_2\", \"Color\": \"Color_2\", \"Model\": \"Model_2\"},\r\n    { \"Id\": \"Id_3\"" +
                      ", \"Color\": \"Color_3\", \"Model\": \"Model_3\"}\r\n  \\],\r\n " +
                      " \"@odata.nextLink\":\"http://localhost:8153/api.rsc/Account?$skip=2\"\r" +
                      "\n}</pre> \r\nこのように、フィルタにマッチする合計カウントが、結果のシングルペ" +
                      "ージと共にレスポンスで返されます。 </p>\r\r\n\r\r\n<" +
                      "p>\r\r\n<h3>Count-Only</h3>\r\r\n</p>\r\r\n\r\r\n<p>\r\nク" +
                      "エリの特定のフィルタにマッチするリソースのcount only を取得することができます。 " +
                      "\r\n<br/><pre lang=\"\">api.rsc/Cars?$count&amp;$filter=Make eq \'Honda\'<" +
                      "/pre> \r\nレスポンスは、リクエストのフィルタにマッチするリソースの行カウントになります。 \r\n</p" +
                      ">\r\r\n\r\n\r\n\r\n\r\n              </p>\r\n  " +
                      "            <table style=\"width:450px;\"><tbody><tr><td>&nbsp;</td></tr></tbody></ta" +
                      "ble>\r\n            </div>\r\n          </div>\r\n                  <table s" +
                      "tyle=\"width:450px;\"><tr><td>&nbsp;</td></tr></table>\r\n      </div>\r\n    </td>" +
                      "\r\n  </tr></table>\r\n\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighl" +
                      "ighter-3.0.83/scripts/XRegExp.js\"></script> \r\n<script type=\"text/javascript\" sr" +
                      "c=\"../lib/syntaxhighlighter-3.0.83/scripts/shCore.js\"></script>\r\n<script type=\"te" +
                      "xt/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shAutoloader.js\"></scri" +
                      "pt>\r\n<script type=\"text/javascript\" src=\"../lib/help.js\"></script>\r\n  \r\n\r\n\r\n\r\n\r\n\r\n", false, false), ctx);
      // The two markers come after the whole body and directly after each other, so this method
      // writes nothing between them.
      PrintTagHandler.WriteOutput(new PrintTagHandler("<! -- BEGIN CONTENT -->", false, false), ctx);
      PrintTagHandler.WriteOutput(new PrintTagHandler("<! -- END CONTENT -->", false, false), ctx);
    }
    
    /// <summary>
    /// Returns the instance itself, so the root keyword reported through IMirorelPage is this page.
    /// </summary>
    public KeywordBase GetRootKeyWord() {
      return this;
    }
    
    /// <summary>
    /// Entry point through IMirorelPage. It does not call Exec directly but passes this page and
    /// the context to KeywordBase.B.
    /// </summary>
    public void ExecMIROREL(RequestContext ctx) {
      KeywordBase.B(this, ctx);
    }
  }
}
