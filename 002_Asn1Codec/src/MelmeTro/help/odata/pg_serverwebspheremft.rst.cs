/*
 * Renders a fixed Japanese help page on building a deployment plan that maps users to the admin
 * role, deploying the .war with that plan, and giving the servlet process read/write access to the
 * data directory. Exec is the entry point: it adds an X-Frame-Options header when a web context is
 * present. It then writes the page, including a sample XML plan, as one literal string, followed
 * by two marker strings. Every write goes through PrintTagHandler.WriteOutput on the same ctx, and
 * nothing is stored between calls.
 */
namespace MelmeTro.help.odata {
    /// <summary>
    /// Holds no instance fields, so each Exec call depends only on ctx and the static context
    /// lookup.
    /// </summary>
    internal sealed class pg_serverwebspheremft_rst : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage {
        public pg_serverwebspheremft_rst() : base((string)null, (string)null, (string)null, "*") {
        }
        protected internal override void Exec(Asn1Codec.RequestContext ctx) {
            Asn1Codec.WebContext webContext = Asn1Codec.ContextHolder.J();
            Asn1Codec.ResponseWriter response;
            // The header is added only when a web context exists and ctx.output.V.E() returns 1 or
            // less. For example, 1 adds it, while 2 or a null context skips it, and the page body
            // is still written unchanged.
            bool skipHeader = webContext == null || ctx.output.V.E() > 1;
            if (!skipHeader) {
                // response is assigned and used only inside this branch, so the skipped path never
                // touches a response object.
                response = webContext.GetResponse();
                // SAMEORIGIN lets browsers frame this page only from a page of the same origin; it
                // is set before any body text is written.
                response.AddHeader("X-Frame-Options", "SAMEORIGIN");
            }
            // The sample deployment plan is held as HTML-escaped text inside a pre element, so the
            // browser shows the XML tags as text instead of parsing them. Any edit to the sample
            // has to keep the &lt; and &gt; escapes.
            Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n\r\n\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shCore" +
                ".css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.8" +
                "3/styles/shThemeDefault.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../../ui/co" +
                "mmon/css/help.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/tree.css\" />\r\n\r\n<" +
                "table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" id=\"whlayout\">\r\n  <tr id=\"whcontent\"> \r\n    " +
                "    <td height=\"100%\" id=whleftcol width=\"1%\" style=\"min-width:290px;\">        \r\n      <" +
                "div id=\'whsizer\' style=\'width:280px;\'>\r\n            \r\n      </div>\r\n    </td>\r\n        \r\n  " +
                "  <td > \r\n      <div id=whiframe>        \r\n                <div id=\"wrapper\">\r\n         " +
                " <div id=\"content\">\r\n            <h1 id=\"default\"> WebSphere での設定</h1>\r\n\r\n\r\n\r\n\r\n\r\r\n<p" +
                ">次の手順で、WebSphere にCData API Server Web アプリケーションをインストールできます。 \r\r\n<h2>We" +
                "bSphere ユーザーにアクセスを許容するPlan の作成</h2>\r\r\n</p>\r\r\n\r\r\n<p>API Server .war をWebSp" +
                "here に配布するためには、deloyment plan を作成する必要があります。WebSphere のPlan Creato" +
                "r ウィザードを使って、plan を作成して、.war を配布します。WebSphere の管理コンソールからウィザードを起動することもできます" +
                "。 </p>\r\r\n\r\r\n<p>API Server にログインするユーザーもしくはグループに\"evdefen_admin\" ロールをアサインしま" +
                "す。システム管理者にアクセスを許容するplan は次の例のとおり： \r\n<br/><pre lang=\"\">&lt;web-app xmln" +
                "s=\"http://geronimo.apache.org/xml/ns/j2ee/web-2.0.1\"&gt;\r\n  &lt;dep:environment xmlns:dep=\"http:" +
                "//geronimo.apache.org/xml/ns/deployment-1.2\"&gt;\r\n    &lt;dep:moduleId&gt;\r\n      &lt;dep:g" +
                "roupId&gt;default&lt;/dep:groupId&gt;\r\n      &lt;dep:artifactId&gt;evdefen&lt;/dep:artifactId&gt;\r" +
                "\n      &lt;dep:version&gt;1371673558693&lt;/dep:version&gt;\r\n      &lt;dep:type&gt;war&lt;" +
                "/dep:type&gt;\r\n    &lt;/dep:moduleId&gt;\r\n    &lt;dep:dependencies/&gt;\r\n  &lt;/dep:enviro" +
                "nment&gt;\r\n  &lt;context-root&gt;evdefen&lt;/context-root&gt;\r\n  &lt;security-realm-name&gt;ger" +
                "onimo-admin&lt;/security-realm-name&gt;\r\n  &lt;app:security xsi:type=\"sec:securityType\" xmlns:sec=\"htt" +
                "p://geronimo.apache.org/xml/ns/security-2.0\" xmlns:app=\"http://geronimo.apache.org/xml/ns/j2ee" +
                "/application-2.0\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"&gt;\r\n    &lt;sec:role-ma" +
                "ppings&gt;\r\n      &lt;sec:role role-name=\"evdefen_admin\"&gt;\r\n        &lt;sec:principal name=" +
                "\"system\" class=\"org.apache.geronimo.security.realm.providers.GeronimoUserPrincipal\"/&gt;\r\n   " +
                "   &lt;/sec:role&gt;\r\n      &lt;sec:role role-name=\"admin\"/&gt;\r\n    &lt;/sec:role-mappings&gt" +
                ";\r\n  &lt;/app:security&gt;\r\n&lt;/web-app&gt;</pre>\r\n\r\n\r\r\n<h2>データディレクトリ権限の設定</h2>\r\r\n</p>" +
                "\r\r\n\r\r\n<p>Java servlet container を実行するプロセスのユーザーに、データディレクトリへの読み/書きのアクセス権限を" +
                "許可： <ul><li>Windows:C:\\ProgramData\\EvdeFen\\apiserver\\ </li><li>Unix or Mac OS X:" +
                " ~/evdefen/apiserver/</li></ul> サーバーを再起動して、API Server にログインします。 \r\n</p>" +
                "\r\r\n\r\n\r\n\r\n\r\n              </p>\r\n              <table style=\"width:450px;\"><tbody><tr><" +
                "td>&nbsp;</td></tr></tbody></table>\r\n            </div>\r\n          </div>\r\n                " +
                "  <table style=\"width:450px;\"><tr><td>&nbsp;</td></tr></table>\r\n      </div>\r\n    </td>\r\n  </" +
                "tr></table>\r\n\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts" +
                "/XRegExp.js\"></script> \r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0." +
                "83/scripts/shCore.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlig" +
                "hter-3.0.83/scripts/shAutoloader.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/h" +
                "elp.js\"></script>\r\n  \r\n\r\n\r\n\r\n\r\n\r\n", false, false), ctx);
            // In the body written above, the role name in the sample plan matches the role the
            // text tells readers to assign, so a change to one has to be made in both. Its ../lib
            // and ../../ui links are relative and resolve against this page's URL.
            Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- BEGIN CONTENT -->", false, false), ctx);
            // Written straight after the begin marker, so nothing appears between the two markers.
            Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- END CONTENT -->", false, false), ctx);
        }
        /// <summary>
        /// Returns this instance, so the page serves as its own root keyword.
        /// </summary>
        public Asn1Codec.KeywordBase GetRootKeyWord() {
            return this;
        }
        /// <summary>
        /// Passes this page and the caller's context to KeywordBase.B instead of calling Exec
        /// directly.
        /// </summary>
        public void ExecMIROREL(Asn1Codec.RequestContext ctx) {
            Asn1Codec.KeywordBase.B(this, ctx);
        }
        [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
        internal struct ConnectionCursor {
            internal EvdeFen.Sql.IDataConnection Connection;
            internal int Position;
            internal int Limit;
        }
    }
}
