/*
 * Writes a static help page on logging for a published API as HTML into the request output. The
 * text asks for a database to hold the access, informational and error logs, which may share the
 * user database connection or use its own, and it lists five supported databases. Exec adds an
 * X-Frame-Options header when a web context exists and ctx.output.V.E() is at most 1, then writes
 * the HTML block and two empty content markers.
 */
#pragma warning disable

using System;
using Asn1Codec;

namespace MelmeTro.help.odata{

    internal sealed partial class pg_publishlogs_rst : KeywordBase, IMirorelPage {

        public  pg_publishlogs_rst() : base(null,null,null,"*")  {

        }

        protected internal override void Exec(RequestContext ctx) {

            WebContext webctx = ContextHolder.GetCurrent();
            // With ctx.output.V.E() at 1 or below the header is added; at 2 or more it is not, and
            // with no web context the check stops at the null test.
            if(webctx != null && ctx.output.V.E() <= 1) {
               ResponseWriter r = webctx.GetResponse();
               r.AddHeader("X-Frame-Options", "SAMEORIGIN"); //Prevent clickjacking
            }

            // The full page, from the stylesheet links through the layout table to the script
            // tags, is one literal written in a single call.
            PrintTagHandler.WriteOutput(new PrintTagHandler("\r\n\r\n\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shCore.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shThemeDefault.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../../ui/common/css/help.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/tree.css\" />\r\n\r\n<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" id=\"whlayout\">\r\n  <tr id=\"whcontent\"> \r\n        <td height=\"100%\" id=whleftcol width=\"1%\" style=\"min-width:290px;\">        \r\n      <div id='whsizer' style='width:280px;'>\r\n            \r\n      </div>\r\n    </td>\r\n        \r\n    <td > \r\n      <div id=whiframe>        \r\n                <div id=\"wrapper\">\r\n          <div id=\"content\">\r\n            <h1 id=\"default\">ロギング</h1>\r\n\r\n\r\n\r\n\r\n\r\r\n<p>You will also need to select a database for logging information such as the access log as well as other informational and error logs.  You can choose to use the same database connection as your user database or you can choose to use a different database connection.  </p>\r\r\n\r\r\n<p>The supported databases for logging are:\r\n\r\n<ul><li>MySQL</li><li>Oracle</li><li>PostgreSQL</li><li>SQL Server</li><li>SQLite</li></ul>\r\n</p>\r\r\n\r\r\n<p>You will likely want to configure your EvdeFen API Server dashboard to use the same logs database so that you are able to easily view and monitor your API's logs.  \r\n\r\n</p>\r\r\n\r\n\r\n\r\n\r\n              </p>\r\n              <table style=\"width:450px;\"><tbody><tr><td>&nbsp;</td></tr></tbody></table>\r\n            </div>\r\n          </div>\r\n                  <table style=\"width:450px;\"><tr><td>&nbsp;</td></tr></table>\r\n      </div>\r\n    </td>\r\n  </tr></table>\r\n\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/XRegExp.js\"></script> \r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shCore.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shAutoloader.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/help.js\"></script>\r\n  \r\n\r\n\r\n\r\n\r\n\r\n", false, false), ctx);
            // The BEGIN and END markers are written after the page's closing script tags, so they
            // land at the very end of the output.
            PrintTagHandler.WriteOutput(new PrintTagHandler("<! -- BEGIN CONTENT -->", false, false), ctx);

            PrintTagHandler.WriteOutput(new PrintTagHandler("<! -- END CONTENT -->", false, false), ctx);

        }

        public KeywordBase GetRootKeyWord() {
          return this;
        }

        /// <summary>
        /// Delegates to KeywordBase.B with this page and ctx.
        /// </summary>
        public void ExecMIROREL(RequestContext ctx) {
          KeywordBase.B(this, ctx);
        }



#pragma warning restore
    }
}
