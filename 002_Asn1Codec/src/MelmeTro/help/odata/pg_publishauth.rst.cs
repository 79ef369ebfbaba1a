/*
 * Writes a static help page on authentication for a published API as HTML into the request output.
 * The text says a web server's own authentication scheme can replace the built-in user and
 * authtoken scheme, and it lists the five databases the user database supports. Exec adds an
 * X-Frame-Options header only when a web context exists and ctx.output.V.E() is at most 1. It then
 * writes the HTML block and two empty content markers, and ExecMIROREL runs the page through
 * KeywordBase.B.
 */
#pragma warning disable

using Asn1Codec;

namespace MelmeTro.help.odata{
    internal sealed partial class pg_publishauth_rst : KeywordBase, IMirorelPage {

        /// <summary>
        /// Uses the same base arguments as the other help pages: three nulls and "*".
        /// </summary>
        public  pg_publishauth_rst() : base(null,null,null,"*")  {

        }

        protected internal override void Exec(RequestContext ctx) {

            // A null result skips only the header; the HTML below is written either way.
            WebContext webctx = ContextHolder.GetCurrent();
            if(webctx != null && ctx.output.V.E() <= 1) {
               ResponseWriter r = webctx.GetResponse();
               r.AddHeader("X-Frame-Options", "SAMEORIGIN"); //Prevent clickjacking
            }

            // The heading is Japanese while the paragraphs are English; the stylesheet and script
            // paths are relative, so they resolve against the page's own URL.
            PrintTagHandler.WriteOutput(new PrintTagHandler("\r\n\r\n\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shCore.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shThemeDefault.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../../ui/common/css/help.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/tree.css\" />\r\n\r\n<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" id=\"whlayout\">\r\n  <tr id=\"whcontent\"> \r\n        <td height=\"100%\" id=whleftcol width=\"1%\" style=\"min-width:290px;\">        \r\n      <div id='whsizer' style='width:280px;'>\r\n            \r\n      </div>\r\n    </td>\r\n        \r\n    <td > \r\n      <div id=whiframe>        \r\n                <div id=\"wrapper\">\r\n          <div id=\"content\">\r\n            <h1 id=\"default\">認証</h1>\r\n\r\n\r\n\r\n\r\n\r\r\n<p>When publishing your API, you may want to use an existing authentication and authorization scheme that already exists in your Web server.  This can be configured in your Web server settings if you choose not to use the user and authtoken scheme that the EvdeFen API Server provides. If you do intend to use the EvdeFen API Server's authentication scheme, you will need to configure a connection string for your User Database when publishing your API.</p>\r\r\n\r\r\n<p>The user database supports the following standard databases for storing user and authtoken information for accessing your API:\r\n\r\n<ul><li>MySQL</li><li>Oracle</li><li>PostgreSQL</li><li>SQL Server</li><li>SQLite</li></ul>\r\n</p>\r\r\n\r\r\n<p>You will likely want to configure your EvdeFen API Server dashboard to use the same user database so that you are able to easily manage your users.  \r\n\r\n</p>\r\r\n\r\n\r\n\r\n\r\n              </p>\r\n              <table style=\"width:450px;\"><tbody><tr><td>&nbsp;</td></tr></tbody></table>\r\n            </div>\r\n          </div>\r\n                  <table style=\"width:450px;\"><tr><td>&nbsp;</td></tr></table>\r\n      </div>\r\n    </td>\r\n  </tr></table>\r\n\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/XRegExp.js\"></script> \r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shCore.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shAutoloader.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/help.js\"></script>\r\n  \r\n\r\n\r\n\r\n\r\n\r\n", false, false), ctx);
            PrintTagHandler.WriteOutput(new PrintTagHandler("<! -- BEGIN CONTENT -->", false, false), ctx);

            // This is the last write; nothing follows the END marker.
            PrintTagHandler.WriteOutput(new PrintTagHandler("<! -- END CONTENT -->", false, false), ctx);

        }

        /// <summary>
        /// Returns this instance, so the page is its own root keyword.
        /// </summary>
        public KeywordBase GetRootKeyWord() {
          return this;
        }

        /// <summary>
        /// The page is run through KeywordBase.B instead of calling Exec directly.
        /// </summary>
        public void ExecMIROREL(RequestContext ctx) {
          // Passes this page and the unchanged ctx along.
          KeywordBase.B(this, ctx);
        }

    }
}
