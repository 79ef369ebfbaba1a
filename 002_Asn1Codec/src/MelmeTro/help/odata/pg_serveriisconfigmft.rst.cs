/*
 * Writes the short introductory page for hosting the API Server in IIS, which sends readers to the
 * troubleshooting page and to a support contact when their version is not covered. Exec follows
 * the same sequence as its sibling pages: an optional X-Frame-Options header, the page literal,
 * then two marker strings, each through PrintTagHandler.WriteOutput.
 */
namespace MelmeTro.help.odata {
    using System.Collections;
    using System.Web;
    using EvdeFen.Sql;
    using MelmeTro;
    using Asn1Codec;

    /// <summary>
    /// Keyword type that corresponds to the static text of the RST file
    /// </summary>
    internal sealed partial class pg_serveriisconfigmft_rst : KeywordBase, IMirorelPage {
        /// <summary>
        /// Hands three null strings and "*" to KeywordBase and adds nothing further.
        /// </summary>
        public pg_serveriisconfigmft_rst() : 
                base((string)null, (string)null, (string)null, @"*") {
        }
        protected internal override void Exec(RequestContext ctx) {
            WebContext auxWebServer = ContextHolder.J();
            ResponseWriter auxWebResponse;
            // The header is added only if ContextHolder.J() is non-null and ctx.output.V.E()
            // returns 1 or less; otherwise the page is still written without it.
            if (((auxWebServer != null) 
                        && (ctx.output.V.E() <= 1))) {
                auxWebResponse = auxWebServer.GetResponse();
                // SAMEORIGIN keeps browsers from showing the page in a frame that comes from
                // another origin.
                auxWebResponse.AddHeader("X-Frame-Options", "SAMEORIGIN");
            }
            // The body is a single paragraph inside the standard help layout, with a relative link
            // to pg_iistrouble.rst and an absolute link for support, followed by the relative
            // script includes.
            PrintTagHandler.WriteOutput(new PrintTagHandler("\r\n\r\n\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shCore.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shThemeDefault.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../../ui/common/css/help.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/tree.css\" />\r\n\r\n<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" id=\"whlayout\">\r\n  <tr id=\"whcontent\"> \r\n        <td height=\"100%\" id=whleftcol width=\"1%\" style=\"min-width:290px;\">        \r\n      <div id='whsizer' style='width:280px;'>\r\n            \r\n      </div>\r\n    </td>\r\n        \r\n    <td > \r\n      <div id=whiframe>        \r\n                <div id=\"wrapper\">\r\n          <div id=\"content\">\r\n            <h1 id=\"default\"> IIS に設定</h1>\r\n\r\n\r\n\r\n\r\n\r\r\n<p>この手引きでは、API Server をIIS でホストする方法を説明します。これらの説明では、IIS およびWindows の複数のバージョンをカバーします。もし、この手引きを参照中に問題があった場合には、最後のセクションの<a href=\"pg_iistrouble.rst\">トラブルシューティング</a> を参照してください。もし、お客様のバージョンが本チュートリアルでカバーされていない場合には、弊社の <a href=\"http://support.example/support/submit.aspx\">support team</a> までご連絡ください。 \r\n</p>\r\r\n\r\n\r\n\r\n\r\n              </p>\r\n              <table style=\"width:450px;\"><tbody><tr><td>&nbsp;</td></tr></tbody></table>\r\n            </div>\r\n          </div>\r\n                  <table style=\"width:450px;\"><tr><td>&nbsp;</td></tr></table>\r\n      </div>\r\n    </td>\r\n  </tr></table>\r\n\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/XRegExp.js\"></script> \r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shCore.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shAutoloader.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/help.js\"></script>\r\n  \r\n\r\n\r\n\r\n\r\n\r\n", false, false), ctx);
            // The marker pair is emitted after the body, with nothing written between BEGIN and
            // END.
            PrintTagHandler.WriteOutput(new PrintTagHandler(@"<! -- BEGIN CONTENT -->", false, false), ctx);
            PrintTagHandler.WriteOutput(new PrintTagHandler(@"<! -- END CONTENT -->", false, false), ctx);
        }
        /// <summary>
        /// The page object is its own root keyword.
        /// </summary>
        public KeywordBase GetRootKeyWord() {
            return this;
        }
        /// <summary>
        /// Delegates to KeywordBase.B, passing this page and the same request context.
        /// </summary>
        public void ExecMIROREL(RequestContext ctx) {
            KeywordBase.B(this, ctx);
        }
    }
}
