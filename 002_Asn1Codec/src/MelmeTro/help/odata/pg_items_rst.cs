/*
 * Renders a fixed, Japanese-language help page about items in MIRORELScript as one HTML string
 * written through the keyword output pipeline. Exec first checks the web context and the output
 * object on ctx, and adds an X-Frame-Options header only when that check allows. It then writes
 * the page body followed by two marker comments, in that order. The IMirorelPage members expose
 * the instance as its own root keyword and route execution through KeywordBase.B. The class holds
 * no fields, and the text it writes is made only of string literals.
 */
namespace MelmeTro.help.odata {
    ///<summary>
    ///The content of mirorel:help/odata/pg_items.rst
    ///</summary>
    internal sealed class pg_items_rst : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage {
        /// <summary>
        /// Supplies three nulls and the string "*" to the KeywordBase constructor; the page takes
        /// no arguments of its own, so every instance is built alike.
        /// </summary>
        public pg_items_rst() : 
                base(null, null, null, "*") {
        }
        /// <summary>
        /// Writes the whole page into ctx; ctx is used only for the header check and as the output
        /// target, so nothing read from the request changes the body text.
        /// </summary>
        protected internal override void Exec(Asn1Codec.RequestContext ctx) {
            // The result may be null, and the flag below tests for that before webCtx is used.
            Asn1Codec.WebContext webCtx = Asn1Codec.ContextHolder.J();
            // Declared unassigned; it is set and used only inside the guarded block below.
            Asn1Codec.ResponseWriter response;
            // The short-circuit || makes the flag true when webCtx is null without evaluating
            // ctx.output.V.E(); otherwise the flag is true only when E() returns more than 1.
            // Example: webCtx present and E() returning 1 gives false, so the header is added; E()
            // returning 2 gives true and no header is added.
            bool mirorelUIFlag = (((webCtx == null) 
                        || (ctx.output.V.E() > 1)));
            // A null webCtx always sets the flag, so entering this block means webCtx is non-null,
            // which the GetResponse call needs.
            if (!mirorelUIFlag) {
                // The response is reached only on this branch; when the flag is true nothing is
                // fetched from webCtx at all.
                response = webCtx.GetResponse();
                // SAMEORIGIN tells browsers to show this page inside a frame only when the framing
                // page has the same origin; the header is added before any WriteOutput call in
                // this method, so it comes ahead of all body text written here.
                response.AddHeader("X-Frame-Options", "SAMEORIGIN");
            }
// Emits the complete page in one call: stylesheet links, a two-column layout table whose left cell
// holds an empty sizer div, and a content column with sections on declaring items with
// mirorel:set, bracket evaluation, the default item and the special items _input, _out, _request,
// _response, _httpheaders, _cookies and _session, then the script tags. The C# escape \\[ writes a
// literal backslash before each bracket, and samples inside pre use &lt; and &gt; so browsers show
// them as text instead of parsing them as tags. All hrefs are relative and resolve against this
// page's URL.
Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n\r\n\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shCore.css\" />\r\n" +
                        "<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shThemeDefault.css\" />\r\n" +
                        "<link rel=\"stylesheet\" type=\"text/css\" href=\"../../ui/common/css/help.css\" />\r\n" +
                        "<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/tree.css\" />\r\n\r\n" +
                        "<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" id=\"whlayout\">\r\n" +
                        "  <tr id=\"whcontent\"> \r\n" +
                        "        <td height=\"100%\" id=whleftcol width=\"1%\" style=\"min-width:290px;\">        \r\n" +
                        "      <div id='whsizer' style='width:280px;'>\r\n" +
                        "            \r\n" +
                        "      </div>\r\n" +
                        "    </td>\r\n" +
                        "        \r\n" +
                        "    <td > \r\n" +
                        "      <div id=whiframe>        \r\n" +
                        "                <div id=\"wrapper\">\r\n" +
                        "          <div id=\"content\">\r\n" +
                        "            <h1 id=\"default\">MIRORELScript のアイテム</h1>\r\n\r\n\r\n\r\n\r\n\r\r\n" +
                        "<p>フィードは、アイテムにより成り立ちますが、MIRORELScript ではアイテムはフィードの部品という以上の働きをします。アイテムは、オペレーションにインプットを提供するために使われることもあります。 \r\n\r\n\r\r\n" +
                        "<h2>アイテムの宣言</h2>\r\r\n</p>\r\r\n\r\r\n" +
                        "<p>MIRORELScript では、アイテムは、<a href=\"pg_RSBset.rst\">mirorel:set</a> キーワードを通じて作成され、名付けられ、アトリビュート値を与えられます。\r\n\r\n" +
                        "<br/><pre lang=\"xml\">&lt;mirorel:set item=\"input\" attr=\"mask\" value=\"*.txt\" /&gt;</pre>\r\n" +
                        "このラインは、\"input\" という名前のアイテムの、\"mask\" アトリビュートに\"*text\" という値をセットします。この場合、インプットアイテムはRSBScript の変数の働きをします。 </p>\r\r\n\r\r\n" +
                        "<p>ただし、\"input\" という名前のアイテムは宣言されていません。その代わりに、初回にアトリビュートをセットしようとすると、そのアイテムが生成されます。上の例では、インプットアイテムが存在していない場合、そのアイテムが生成され、mask アトリビュートがセットされます。\r\n\r\n\r\r\n" +
                        "<h2>アトリビュート値の選択</h2>\r\r\n</p>\r\r\n\r\r\n" +
                        "<p>アトリビュートを参照するには、 <i>item.attribute</i> (e.g., \"input.mask\") シンタックスを使います。あるアトリビュート値をクエリするには、括弧 (\\[\\]) でアトリビュート名を囲います。これは、文字列リテラルとしてではなく、文字列を評価したいということを示します。 </p>\r\r\n\r\r\n" +
                        "<p>例えば、次のコードスニペットを見てください：\r\n" +
                        "<br/><pre lang=\"xml\">&lt;mirorel:set item=\"item1\" attr=\"attr1\" value=\"value1\"/&gt;\r\n" +
                        "&lt;mirorel:set item=\"item1\" attr=\"attr2\" value=\"item1.attr1\"/&gt;\r\n" +
                        "&lt;mirorel:set item=\"item1\" attr=\"attr3\" value=\"\\[item1.attr1\\]\"/&gt;</pre></p>\r\r\n\r\r\n" +
                        "<p>結果は次のとおりです：\r\n" +
                        "<ul><li>item1.attr1 は、\"value1\" のリテラル文字列の値を割り振られます。</li><li>item1.attr2 は、\"item1.attr1\" のリテラル文字列の値を割り振られます。</li>" +
                        "<li>item1.attr3 は、\"value1\" の値を割り振られます。これは、文字列\"\\[item1.attr1\\]\" がitem1 のattr1 アトリビュートとして評価されるからです。</li></ul>\r\n\r\n" +
                        "文字列リテラルにおいて、\\ を使って、括弧からエスケープすることができます。 </p>\r\r\n\r\r\n" +
                        "<p>\r\r\n<h2>デフォルトアイテム</h2>\r\r\n</p>\r\r\n\r\r\n" +
                        "<p>MIRORELScript では、デフォルトアイテムという、アイテムの層の中に黙示的で名付けられていないアイテムがあります。\r\n" +
                        "次の2つのケースでは、デフォルトアイテムは共通してスクリプトをより短く、簡単に書くために使われています。\r\n" +
                        "<ul><li>オペレーションの呼び出し：デフォルトアイテムは、他に指定されたアイテムがない場合に、デフォルトで呼び出されたオペレーションに渡されるアイテムです。" +
                        "これはつまり、<a href=\"pg_RSBset.rst\">mirorel:set</a> を使って、デフォルトの名付けられていないアイテムのアトリビュートを書いて、" +
                        "そのアトリビュートがスクリプト内の次のオペレーションのインプットとして渡されることを意味します。これは、オペレーションに必要なパラメータを提供する一つの方法です。 </li>" +
                        "<li>オペレーションまたはスクリプトのアウトプット内の現在のアイテムを処理：オペレーションの結果の変数名を指定しなかった場合、オペレーションを起動する" +
                        "<a href=\"pg_RSBcall.rst\">mirorel:call</a> ブロックの内部でデフォルトアイテムはオペレーションで生成された現在のアイテムを参照します。 </li></ul>\r\n" +
                        "MIRORELScript のキーワードのアイテムアトリビュートを単に省略することでデフォルトアイテムを操作する： \r\n" +
                        "<br/><pre lang=\"xml\">&lt;mirorel:set attr=\"path\" value=\".\" /&gt;</pre>\r\n\r\n \r\n\r\r\n" +
                        "<h2>特殊なアイテム</h2>\r\r\n</p>\r\r\n\r\r\n" +
                        "<p>スクリプト内で宣言されたアイテムに加えて、スクリプトのスコープでは、いくつかのビルトインアイテムが利用可能です。\r\n" +
                        "MIRORELScript では、ビルトイン、もしくは特殊なアイテムが利用可能で、HTTP リクエスト、レスポンスの部分にアクセスするインターフェースを提供します。" +
                        "特殊なアイテムはHTTP リクエストのインプットを処理のインプットにマッピングするために役立ちます。</p>\r\r\n\r\r\n" +
                        "<p>以下のセクションで、特殊なアイテムについて説明します。\r\n\r\n\r\r\n" +
                        "<h2>Script Inputs (_input)</h2>\r\r\n</p>\r\r\n\r\r\n" +
                        "<p> スクリプトへのインプットは_input アイテムから参照されます。\r\n" +
                        "_input アイテムは、スクリプトが実行される際のURL クエリ文字列およびPOST データの中に見出せる変数を含みます。" +
                        "もし、POST データに同じ名前の変数が存在する場合には、クエリ文字列の値を上書きします。</p>\r\r\n\r\r\n" +
                        "<p>スクリプト内のデフォルトアイテムから値を読む場合、_input から値を読んでいます。同様に、デフォルトアイテムに書き込みたいアトリビュートは、" +
                        "インプットスクリプトと共にオペレーションのパラメータとして渡されます。情報ブロック、もしくはスクリプト内に定義された変数だけが_input アイテム内では有効です。</p>\r\r\n\r\r\n" +
                        "<p></p>\r\r\n\r\r\n" +
                        "<p><a href=\"pg_RSBcall.rst\">mirorel:call</a> ブロックの内部では、_input はデフォルトアイテムではなく、アクセスするためには名前を参照しなければなりません。 \r\n\r\r\n" +
                        "<h2>Script Outputs (_out\\[n\\])</h2>\r\r\n</p>\r\r\n\r\r\n" +
                        "<p><a href=\"pg_RSBcall.rst\">mirorel:call</a> キーワードにより生成されたフィード内の現在のアイテムは、デフォルトアイテムもしくは名前を指定された特殊アイテム\"_outX\" を通じてアクセスすることができます。" +
                        "X は<a href=\"pg_RSBcall.rst\">mirorel:call</a> のネスティングのレベルです。例えば、単一の<a href=\"pg_RSBcall.rst\">mirorel:call</a> キーワードの内部の場合、アイテム名は\"_out2\" です。" +
                        "<a href=\"pg_RSBcall.rst\">mirorel:call</a> キーワードの3つのネストレベルの内部の場合、_out3 となります。\r\n\r\n\r\n\r\r\n" +
                        "<h2>HTTP Request (_request)</h2>\r\r\n</p>\r\r\n\r\r\n" +
                        "<p>URL クエリ文字列に渡された変数、POST されたスクリプト、および_request アイテム内のアトリビュートのコレクションの変数にアクセスできます。\r\n" +
                        "アトリビュートの指定されたコレクションにアクセスするには、読みたいアトリビュートの接頭辞としてコレクションを使います。 \r\n" +
                        "例えば、\\[_request.qstring:name\\] はクエリ文字列内の\"name\" 変数の値を読み、\\[_request.form:name\\] はフォームデータの\"name\" 変数の値を読みます。 \r\n" +
                        "<p /><center><table class='table'><tr style='display: none;'><td /><td /></tr>" +
                        "<tr><td style=\"white-space:nowrap\">q\\[uery\\]string:* </td><td>クエリ文字列パラメータにアクセス。  </td></tr>" +
                        "<tr><td style=\"white-space:nowrap\">form:*</td><td>フォームデータ内の変数の値にアクセス。 </td></tr>" +
                        "<tr><td style=\"white-space:nowrap\">server:*</td><td>サーバー変数の値にアクセス。</td></tr>" +
                        "<tr><td style=\"white-space:nowrap\">body:*</td><td>リクエストのraw コンテンツ（ボディ）にアクセス。</td></tr>" +
                        "<tr><td style=\"white-space:nowrap\">auth:*</td><td>ユーザーのauthtoken 情報にアクセス。ユーザーが \\[_request.auth:isauthenticated\\] にアクセス認証されているかを確かめます。</td></tr>" +
                        "<tr><td style=\"white-space:nowrap\">other:*</td><td>リクエストの他の情報を依頼する。 \\[_request.other:applicationpath\\] でアプリケーションパスを取得します。</td></tr>" +
                        "</table></center><p /></p>\r\r\n\r\r\n" +
                        "<p>\r\r\n<h2>HTTP Response (_response)</h2>\r\r\n</p>\r\r\n\r\r\n" +
                        "<p>レスポンスアイテムは、スクリプトの書き手がHTTP レスポンスに対して直接書き込むことを許容します。レスポンスアイテム内に、以下のリストのアトリビュートをセットすることができます。 \r\n" +
                        "<p /><center><table class='table'><tr style='display: none;'><td /><td /></tr>" +
                        "<tr><td style=\"white-space:nowrap\">cookie:*</td><td> レスポンスにcookie をセットする。アトリビュート名は、\"cookie\" を接頭するcookie 名で、cookie の値がアトリビュートの名前となります。</td></tr>" +
                        "<tr><td style=\"white-space:nowrap\">writefile</td><td> レスポンスに指定されたパスの内容を書く。 </td></tr>" +
                        "<tr><td style=\"white-space:nowrap\">redirect</td><td> クライアントのブラウザにリダイレクトヘッダーを送る。これはブラウザを別のURL にリダイレクトするために使われます。</td></tr>" +
                        "<tr><td style=\"white-space:nowrap\">statuscode</td><td> レスポンスのHTTP ステータスコードをセットする。</td></tr>" +
                        "<tr><td style=\"white-space:nowrap\">statusdescription</td><td> レスポンスのHTTP ステータス説明をセットする。</td></tr>" +
                        "</table></center><p />\r\n\r\r\n" +
                        "<h2>HTTP Headers (_httpheaders)</h2>\r\r\n</p>\r\r\n\r\r\n" +
                        "<p>_httpheaders アイテムは、スクリプトおよびテンプレート内でHTTP ヘッダーに簡単にアクセスすることを可能にします。アイテムを読むことで、HTTP リクエストヘッダーを読むことができます。" +
                        "アイテムに書き込むことで、outgoing レスポンスヘッダーに対して書き込むことができます。必要な情報は、以下のようにしてライン付きのコンテンツタイプをセットすることができます。\r\n" +
                        "<br/><pre lang=\"xml\">&lt;mirorel:set item=\"_httpheaders\" attr=\"content-type\" value=\"application/xml\"/&gt;</pre>\r\n\r\n\r\r\n" +
                        "<h2>HTTP Cookies (_cookies)</h2>\r\r\n</p>\r\r\n\r\r\n" +
                        "<p>_cookies アイテムを使って、リクエスト内でcookie を取得したり、レスポンス内でcookie をセットすることができます。" +
                        "複数のkey/value ペアのcookie はcookie のkey/value ペアに対応するアトリビュートのコレクションとして表されます。cookie 名は、それぞれのコレクションのアトリビュートで接頭されます。\r\n\r\n\r\r\n" +
                        "<h2>ASP.NET Session (_session)</h2>\r\r\n</p>\r\r\n\r\r\n" +
                        "<p>ASP.NET セッション変数は、MIRORELScript では、_session アイテム経由で利用可能です。セッション内に保存されたオブジェクトは、このアイテムのアトリビュートとしてアクセスできます。" +
                        "アトリビュート名は、セッション内でオブジェクトを保存する際のキーとなります。\r\n" +
                        "</p>\r\r\n\r\n\r\n\r\n\r\n" +
                        "              </p>\r\n" +
                        "              <table style=\"width:450px;\"><tbody><tr><td>&nbsp;</td></tr></tbody></table>\r\n" +
                        "            </div>\r\n" +
                        "          </div>\r\n" +
                        "                  <table style=\"width:450px;\"><tr><td>&nbsp;</td></tr></table>\r\n" +
                        "      </div>\r\n" +
                        "    </td>\r\n" +
                        "  </tr></table>\r\n\r\n" +
                        "<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/XRegExp.js\"></script> \r\n" +
                        "<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shCore.js\"></script>\r\n" +
                        "<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shAutoloader.js\"></script>\r\n" +
                        "<script type=\"text/javascript\" src=\"../lib/help.js\"></script>\r\n" +
                        "  \r\n\r\n\r\n\r\n\r\n\r\n", false, false), ctx);
// Written after the page body, so this marker and the next land at the very end of the output,
// next to each other with nothing between them.
Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- BEGIN CONTENT -->", false, false), ctx);
// Keep this call after the BEGIN call; swapping the two would reverse the order of the markers.
Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- END CONTENT -->", false, false), ctx);
        }
        /// <summary>
        /// Satisfies IMirorelPage by naming this page object itself as the root keyword, so no
        /// separate keyword stands above it.
        /// </summary>
        public Asn1Codec.KeywordBase GetRootKeyWord() {
            return this;
        }
        /// <summary>
        /// Passes this instance and the caller's context to the static KeywordBase.B; the method
        /// adds no logic of its own, so its effect rests wholly on B.
        /// </summary>
        public void ExecMIROREL(Asn1Codec.RequestContext ctx) {
            Asn1Codec.KeywordBase.B(this, ctx);
        }
    }
}
