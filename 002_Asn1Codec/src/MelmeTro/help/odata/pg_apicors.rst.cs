/*
 * Renders the fixed CORS help page, which describes the CORS options offered in the settings
 * screen and the response headers each one controls. Exec adds an X-Frame-Options header when a
 * current web context exists and ctx.output.V.E() is at most 1. It then writes the page literal,
 * followed by the BEGIN and END markers, through PrintTagHandler.WriteOutput with the same ctx.
 * GetRootKeyWord returns the page itself, and ExecMIROREL passes it with ctx to KeywordBase.B.
 */
namespace MelmeTro.help.odata {
    using System.Collections;
    using System.Web;
    using System.Security.Principal;
    using System.Web.SessionState;
    
    
    /// <summary>
    /// Has no fields, so the written text does not vary between calls.
    /// </summary>
    internal sealed class pg_apicors_rst : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage {
        
        /// <summary>
        /// Same base arguments as the other help pages here: three nulls and "*".
        /// </summary>
        public pg_apicors_rst() :                 base(null, null, null, "*") {
        }
        
        protected internal override void Exec(Asn1Codec.RequestContext ctx) {
            Asn1Codec.WebContext page = Asn1Codec.ContextHolder.GetCurrent();
            Asn1Codec.ResponseWriter response;
            // The empty branch is taken when no WebContext is current or ctx.output.V.E() exceeds
            // 1. A context with a value of 1 gets the header, while a value of 2 does not.
            if (((page == null) 
                        || (ctx.output.V.E() > 1))) {
            }
            else {
                response = page.GetResponse();
                // This is the frame-control header, written before the body as HTTP requires; the
                // page text itself sets no CORS headers.
                response.AddHeader("X-Frame-Options", "SAMEORIGIN");
            }
            // The bullet list runs: allow-all-without-star, Access-Control-Allow-Origin,
            // -Allow-Methods, -Allow-Headers, -Allow-Credentials, -Max-Age. These names are the
            // standard CORS response headers, so they stay untranslated. The Allow-Origin item
            // nests two paragraphs inside its li: one for listed origins and one for the '*' case.
            // The ../lib and ../../ui hrefs resolve against this page's URL.
            Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(
                "\r\n\r\n\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shCore.css\" />\r\n" +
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
                "            <h1 id=\"default\"> CORS</h1>\r\n\r\n\r\n\r\n\r\n" +
                "\r\r\n<p>クロスオリジンリソースシェアリング（CORS）を ［設定］→［サーバー］タブから設定できます。CORS によって、ブラウザベースのクライアントからCData API Server に接続することができます。CORS ができない場合、ブラウザによりsame-origin ポリシーが強制されるため、ブラウザベースのスクリプトはCData API Server に接続できません。このポリシーは、クライアントサイドスクリプトおよびドキュメントが、自身のオリジン以外のリソースをロードすることを制限します。スクリプトのオリジンは、プロトコル、ホスト、およびポートから成ります。 </p>\r\r\n\r\r\n" +
                "<p>CORS を有効化するオプションが選択されている場合、CORS の設定のために次のオプションを使うことができます： <ul><li>すべてのドメインを '*' なしで許可：このオプションが設定されている場合、API Server はクライアントから渡されたあらゆるオリジンをAccess-Control-Allow-Origin でオリジンを返すことで許容します。 </li><li>\r\r\n" +
                "<p>Access-Control-Allow-Origin:API Server がCORS で参加するオリジンを入力します。API Server はAccess-Control-Allow-Origin ヘッダーにおいて、これらのオリジンを返します。 </p>\r\r\n\r\r\n" +
                "<p>これが '*' に設定されている場合、API Server はあらゆるオリジンを許容し、Access-Control-Allow-Origin ヘッダーにおいて'*' を渡します。これは公開API に適しています。 </p>\r\r\n" +
                "</li><li>Access-Control-Allow-Methods:カンマ区切りで許容されるメソッドのリストを入力します。 </li><li>Access-Control-Allow-Headers:スクリプトにより作成されたリクエストにおいて使用できるヘッダーのリストをカンマ区切りで入力します。 </li><li>Access-Control-Allow-Credentials:クライアントにクレデンシャルを要求する場合には、これをtrue に設定します。 </li><li>Access-Control-Max-Age:ユーザーエージェントがpreflight リクエストをキャッシュできる秒数を入力します。</li></ul> \r\n" +
                "</p>\r\r\n" +
                "\r\n\r\n\r\n\r\n" +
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
            // Markers follow the full page body, written back to back with the same ctx.
            Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- BEGIN CONTENT -->", false, false), ctx);
            Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- END CONTENT -->", false, false), ctx);
        }
        
        /// <summary>
        /// Returns the page object itself.
        /// </summary>
        public Asn1Codec.KeywordBase GetRootKeyWord() {
            Asn1Codec.KeywordBase root;
            root = this;
            return root;
        }
        
        /// <summary>
        /// Forwards this page and ctx unchanged to KeywordBase.B.
        /// </summary>
        public void ExecMIROREL(Asn1Codec.RequestContext ctx) {
            Asn1Codec.KeywordBase.B(this, ctx);
        }
    }
}
