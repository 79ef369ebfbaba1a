/*
 * Renders the fixed authentication help page. It explains three ways a client can present its auth
 * token: as the Basic password, in a request header, or as an @authtoken form or query parameter,
 * which is off until a settings option enables it. Exec adds an X-Frame-Options header when a
 * current web context exists and ctx.output.V.E() is at most 1. It then writes the page literal
 * and the BEGIN and END markers, in that order, through PrintTagHandler.WriteOutput.
 * GetRootKeyWord and ExecMIROREL complete IMirorelPage by returning the page itself and handing it
 * to KeywordBase.B.
 */
namespace MelmeTro.help.odata {
    using System.Collections;
    using System.Web;
    using System.Security.Principal;
    using System.Web.SessionState;
    
    
    /// <summary>
    /// Holds no fields; Exec works only from ctx and the current WebContext, so the written text is
    /// the same on every call.
    /// </summary>
    internal sealed class pg_apiauthentication_rst : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage {
        
        /// <summary>
        /// Same base arguments as the other help pages here: three nulls and "*".
        /// </summary>
        public pg_apiauthentication_rst() :                 base(null, null, null, "*") {
        }
        
        protected internal override void Exec(Asn1Codec.RequestContext ctx) {
            Asn1Codec.WebContext page = Asn1Codec.ContextHolder.GetCurrent();
            Asn1Codec.ResponseWriter response;
            // The empty branch is taken when no WebContext is current or ctx.output.V.E() exceeds
            // 1. For example, a value of 1 with a context adds the header, while a value of 2
            // skips it.
            if (((page == null) 
                        || (ctx.output.V.E() > 1))) {
            }
            else {
                response = page.GetResponse();
                // Added before any text is written, since HTTP headers precede the body.
                // SAMEORIGIN limits framing to pages of the same origin.
                response.AddHeader("X-Frame-Options", "SAMEORIGIN");
            }
            // Authentication topic. The header name x-evdefen-authtoken and the setting
            // AllowAuthtokenInURL are quoted as literal text, so they must match what the server
            // actually reads if either is renamed. The brackets in the settings sample are
            // backslash-escaped inside the pre block, so the escapes appear in the output as
            // written. Backslashes in the Windows path are doubled only for C#, and each prints as
            // one.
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
                "            <h1 id=\"default\"> 認証</h1>\r\n\r\n\r\n\r\n\r\n" +
                "\r\r\n<p>API リソースにアクセスするユーザーをauth トークンで認証することができます。auth トークンは、ユーザーがAPI に認証をするためのユニークな認識子です。auth トークンはユーザーの現在の権限を表します。 </p>\r\r\n\r\r\n" +
                "<p>ユーザーおよび、auth トークンを管理は、管理コンソールの［設定］タブで行います。特定のIP アドレスにAPI へのアクセスを制限することもできます。 </p>\r\r\n\r\r\n" +
                "<p>API を呼び出すにはauth トークン を次の方法で指定できます。 \r\r\n" +
                "<h2>ベーシック認証でauth トークンを使用する</h2>\r\r\n</p>\r\r\n\r\r\n" +
                "<p>ベーシック認証では、ユーザーauth トークンはパスワードとして使われます。 \r\r\n" +
                "<h2>HTTP ヘッダーでauth トークンを使用する</h2>\r\r\n</p>\r\r\n\r\r\n" +
                "<p>HTTP ヘッダー \"x-evdefen-authtoken\" を希望するauthtoken とともにHTTP リクエストとして追加します。 \r\r\n" +
                "<h2>クエリ文字列パラメータとしてauth トークンを使用する</h2>\r\r\n</p>\r\r\n\r\r\n" +
                "<p>HTTP フォームポストデータ、もしくはクエリパラメータの一部として提供される\"@authtoken\"パラメータの値としてauth トークンを指定することができます。ただし、デフォルトではAPI Server はクエリ文字列パラメータにおいてauth トークンを渡すことをサポートしていません。 </p>\r\r\n\r\r\n" +
                "<p>settings.cfgのアプリケーションセクションにて、次のオプションを設定することで有効化できます。.NET 版では、アプリケーションルートのapp_data サブフォルダに配置されています。 \r\n" +
                "<br/><pre lang=\"\">\\[Application\\]\r\n" +
                "AllowAuthtokenInURL = true</pre> \r\n" +
                "Java 版では、これはデータディレクトリに配置されています。データディレクトリの一は、OS によって異なります。 <ul><li>Windows:C:\\ProgramData\\EvdeFen </li><li>Unix or Mac OS X: ~/evdefen</li></ul> \r\n" +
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
