/*
 * Renders a fixed Japanese help page on deploying the server's .war to an application server,
 * granting users the admin role and giving the servlet process read/write access to the data
 * directory. Exec first adds an X-Frame-Options header when a web context is present. It then
 * writes the whole page as one literal string, followed by two marker strings, all through
 * PrintTagHandler.WriteOutput against the same ctx. No state is kept between calls.
 */
namespace MelmeTro.help.odata {
    /// <summary>
    /// Holds no instance fields, so each Exec call builds its output only from ctx and the static
    /// context lookup.
    /// </summary>
    internal sealed class pg_serverweblogicmft_rst : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage {
        public pg_serverweblogicmft_rst() : base((string)null, (string)null, (string)null, "*") {
        }
        protected internal override void Exec(Asn1Codec.RequestContext ctx) {
            Asn1Codec.WebContext webContext = Asn1Codec.ContextHolder.J();
            Asn1Codec.ResponseWriter response;
            // The header is written only when a web context exists and ctx.output.V.E() returns 1
            // or less. For example, a value of 1 adds it, while 2 or a null context skips it; the
            // body below is written either way.
            bool skipHeader = webContext == null || ctx.output.V.E() > 1;
            if (!skipHeader) {
                response = webContext.GetResponse();
                // SAMEORIGIN lets browsers show this page inside a frame only when the framing
                // page has the same origin; it is added before any body text is written.
                response.AddHeader("X-Frame-Options", "SAMEORIGIN");
            }
            // The stylesheet and script URLs are relative (../lib and ../../ui), so they resolve
            // against this page's own URL and break if the page is served from a different depth.
            // The scripts sit at the end so the layout markup exists before they run.
            Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n\r\n\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shCore" +
                ".css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.8" +
                "3/styles/shThemeDefault.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../../ui/co" +
                "mmon/css/help.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/tree.css\" />\r\n\r\n<" +
                "table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" id=\"whlayout\">\r\n  <tr id=\"whcontent\"> \r\n    " +
                "    <td height=\"100%\" id=whleftcol width=\"1%\" style=\"min-width:290px;\">        \r\n      <" +
                "div id=\'whsizer\' style=\'width:280px;\'>\r\n            \r\n      </div>\r\n    </td>\r\n        \r\n  " +
                "  <td > \r\n      <div id=whiframe>        \r\n                <div id=\"wrapper\">\r\n         " +
                " <div id=\"content\">\r\n            <h1 id=\"default\"> WebLogic での設定</h1>\r\n\r\n\r\n\r\n\r\n\r\r\n" +
                "<p>次の手順で、WebLogic にCData API Server Web アプリケーションをインストールできます。 \r\r\n<h2>WAR " +
                "の配布</h2>\r\r\n</p>\r\r\n\r\r\n<p>下記の手順に従って、WebLogic の配布ウィザードを使って.war を配布します。 <ol><li>［デプロイメント］" +
                "をクリックし、［デプロイメント］テーブルから［インストール］をクリックします。</li><li>.war のパスを入力し、リストから.war を選択します。 </li><li>［デプ" +
                "ロイメントをアプリケーションとしてインストールする］を選択します。 </li><li>［カスタムロール］を選択：管理コンソールで定義されたロールを使います。デプロイメン" +
                "トディスクリプターで定義されたポリシーを使います。このオプションを選択することで、WebLogic の管理コンソールでロールとユーザーの管理ができるようになります。一" +
                "方、WebLogic は、API Server で定義されたロールとポリシーをロードします。</li></ol>\r\n\r\r\n<h2>We" +
                "bLogic ユーザーにアクセスを許可する</h2>\r\r\n</p>\r\r\n\r\r\n<p>デプロイ後、WebLogic ユーザーにAPI Server への" +
                "アクセスを許容します。 <ol><li>WebLogic の管理コンソールで、［デプロイメント］をクリックします。［デプロイメント］テーブルで、API Se" +
                "rver の名前をクリックします。 </li><li>［セキュリティ］→［Application Scope］→［ロール］→［New］を" +
                "クリックします。 </li><li>\"evdefen_admin\" Web Application Scoped ロールに追加して、API Se" +
                "rver を管理するユーザーおよびグループをアサインします。</li></ol>\r\n\r\r\n<h2>データディレクトリ権限の設定</h2>" +
                "\r\r\n</p>\r\r\n\r\r\n<p>Java servlet container を実行するプロセスのユーザーに、データディレクトリへの読み/書き" +
                "のアクセス権限を許可： <ul><li>Windows:C:\\ProgramData\\EvdeFen\\apiserver\\ </li><li>Unix or M" +
                "ac OS X: ~/evdefen/apiserver/</li></ul> サーバーを再起動して、API Server にログインします。 \r\n" +
                "</p>\r\r\n\r\n\r\n\r\n\r\n              </p>\r\n              <table style=\"width:450px;\"><tbody><" +
                "tr><td>&nbsp;</td></tr></tbody></table>\r\n            </div>\r\n          </div>\r\n          " +
                "        <table style=\"width:450px;\"><tr><td>&nbsp;</td></tr></table>\r\n      </div>\r\n    </td>" +
                "\r\n  </tr></table>\r\n\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/" +
                "scripts/XRegExp.js\"></script> \r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-" +
                "3.0.83/scripts/shCore.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhigh" +
                "lighter-3.0.83/scripts/shAutoloader.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/" +
                "help.js\"></script>\r\n  \r\n\r\n\r\n\r\n\r\n\r\n", false, false), ctx);
            // The two markers follow the body as separate calls, with nothing written between
            // them.
            Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- BEGIN CONTENT -->", false, false), ctx);
            Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- END CONTENT -->", false, false), ctx);
        }
        public Asn1Codec.KeywordBase GetRootKeyWord() {
            return this;
        }
        /// <summary>
        /// Hands this same page and the caller's context to KeywordBase.B rather than calling Exec
        /// directly.
        /// </summary>
        public void ExecMIROREL(Asn1Codec.RequestContext ctx) {
            Asn1Codec.KeywordBase.B(this, ctx);
        }
    }
}
