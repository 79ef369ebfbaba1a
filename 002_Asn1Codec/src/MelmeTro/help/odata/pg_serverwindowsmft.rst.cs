/*
 * Renders a short fixed Japanese help page that introduces the ways to host the server on Windows:
 * the standalone server shipped with it, or an external web server. For readers new to that web
 * server, it recommends the standalone server. Exec sets an X-Frame-Options header when a web
 * context exists, then writes the page and two marker strings through PrintTagHandler.WriteOutput
 * on the same ctx.
 */
namespace MelmeTro.help.odata {
    /// <summary>
    /// No instance fields are kept, so each call to Exec works only from ctx and the static context
    /// lookup.
    /// </summary>
    internal sealed class pg_serverwindowsmft_rst : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage {
        public pg_serverwindowsmft_rst() : base((string)null, (string)null, (string)null, "*") {
        }
        protected internal override void Exec(Asn1Codec.RequestContext ctx) {
            Asn1Codec.WebContext webContext = Asn1Codec.ContextHolder.J();
            Asn1Codec.ResponseWriter response;
            // The header is added only when a web context exists and ctx.output.V.E() returns at
            // most 1. For example, 1 adds it, while 2 or a null context skips it, and the body is
            // written either way.
            bool skipHeader = webContext == null || ctx.output.V.E() > 1;
            if (!skipHeader) {
                response = webContext.GetResponse();
                // SAMEORIGIN restricts framing of this page to pages of the same origin; it is set
                // before the body is written.
                response.AddHeader("X-Frame-Options", "SAMEORIGIN");
            }
            // Links and scripts use relative ../lib and ../../ui paths, so they resolve against
            // this page's URL; the scripts come last so the layout markup already exists when they
            // run.
            Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n\r\n\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shCore" +
                ".css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.8" +
                "3/styles/shThemeDefault.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../../ui/co" +
                "mmon/css/help.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/tree.css\" />\r\n\r\n<" +
                "table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" id=\"whlayout\">\r\n  <tr id=\"whcontent\"> \r\n    " +
                "    <td height=\"100%\" id=whleftcol width=\"1%\" style=\"min-width:290px;\">        \r\n      <" +
                "div id=\'whsizer\' style=\'width:280px;\'>\r\n            \r\n      </div>\r\n    </td>\r\n        \r\n  " +
                "  <td > \r\n      <div id=whiframe>        \r\n                <div id=\"wrapper\">\r\n         " +
                " <div id=\"content\">\r\n            <h1 id=\"default\"> Windows 版</h1>\r\n\r\n\r\n\r\n\r\n\r\r\n<p>API S" +
                "erver のWindows エディションはスタンドアロンサーバーが同梱されていますが、サーバーをIIS にホストすることもできます。このセクションでは、" +
                "Windows でアプリケーションをホストするさまざまなオプションについて説明します。 </p>\r\r\n\r\r\n<p>IIS を触った経験がない場" +
                "合は、スタンドアロンサーバーを使うことを推奨します。スタンドアロンサーバーはインストール時に自動的に配布され、ログの設定、API Server をサーバーとして実" +
                "行、SSL の有効化などのサーバーレベルの管理タスクのシンプルなインターフェースを提供します。\r\n</p>\r\r\n\r\n\r\n\r\n\r\n     " +
                "         </p>\r\n              <table style=\"width:450px;\"><tbody><tr><td>&nbsp;</td></tr></tb" +
                "ody></table>\r\n            </div>\r\n          </div>\r\n                  <table style=\"widt" +
                "h:450px;\"><tr><td>&nbsp;</td></tr></table>\r\n      </div>\r\n    </td>\r\n  </tr></table>\r\n\r\n<sc" +
                "ript type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/XRegExp.js\"></scrip" +
                "t> \r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shCore.js\">" +
                "</script>\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shAut" +
                "oloader.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/help.js\"></script>\r\n  \r\n\r" +
                "\n\r\n\r\n\r\n\r\n", false, false), ctx);
            // The two markers follow the body as separate writes with nothing between them.
            Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- BEGIN CONTENT -->", false, false), ctx);
            Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- END CONTENT -->", false, false), ctx);
        }
        public Asn1Codec.KeywordBase GetRootKeyWord() {
            return this;
        }
        /// <summary>
        /// Hands this page and the caller's context to KeywordBase.B instead of calling Exec
        /// itself.
        /// </summary>
        public void ExecMIROREL(Asn1Codec.RequestContext ctx) {
            Asn1Codec.KeywordBase.B(this, ctx);
        }
    }
}
