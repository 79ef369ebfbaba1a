/*
 * Serves a fixed help page for the Logfile option. Exec may first add a framing header to the
 * current response, then writes one constant HTML block and two marker strings into the request
 * output. The page returns itself as root keyword, and its other entry point passes itself and the
 * context to KeywordBase.B.
 */
namespace MelmeTro.help.odata {
    using System;
    using MelmeTro;
    using Asn1Codec;

    internal sealed partial class CalviLia_p_Logfile_rst : KeywordBase, IMirorelPage {
        public CalviLia_p_Logfile_rst() : base(null, null, null, "*") {}
        protected internal override void Exec(RequestContext ctx) {
            WebContext webContext = ContextHolder.GetCurrent();
            // Both tests must pass: a web context must be current, and ctx.output.V.E() must be at
            // most 1. If E() returns 2, the header is skipped but the page is still written.
            // SAMEORIGIN lets browsers frame the page only from the same origin.
            if ((webContext != null) && ctx.output.V.E() <= 1)
                webContext.GetResponse().AddHeader("X-Frame-Options", "SAMEORIGIN");

            // Besides the description, the content column shows an empty-string default and a link
            // to the Verbosity page. Every stylesheet, script and link path is relative, so it
            // resolves against the URL this page is served from.
            PrintTagHandler.WriteOutput(new PrintTagHandler("\r\n\r\n\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shCore.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shThemeDefault.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../../ui/common/css/help.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/tree.css\" />\r\n\r\n<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" id=\"whlayout\">\r\n  <tr id=\"whcontent\"> \r\n        <td height=\"100%\" id=whleftcol width=\"1%\" style=\"min-width:290px;\">        \r\n      <div id='whsizer' style='width:280px;'>\r\n            \r\n      </div>\r\n    </td>\r\n        \r\n    <td > \r\n      <div id=whiframe>        \r\n                <div id=\"wrapper\">\r\n          <div id=\"content\">\r\n            <h1 id=\"default\">Logfile Option</h1>\r\n\r\n\r\n\r\n\r\n<p>ログファイルへのパス。</p>\r\n\r\n\r\n\r\n<h2>Default Value</h2>\r\n<p>\"\"</p>\r\n\r\n<h2>Remarks</h2>\r\n\r\n\r\r\n<p>ログファイルに記録される内容を細かく制御するには、<a href=\"CalviLia_p_Verbosity.rst\">Verbosity</a> を参照してください。\r\n\r\n</p>\r\r\n\r\n\r\n\r\n\r\n\r\n              </p>\r\n              <table style=\"width:450px;\"><tbody><tr><td>&nbsp;</td></tr></tbody></table>\r\n            </div>\r\n          </div>\r\n                  <table style=\"width:450px;\"><tr><td>&nbsp;</td></tr></table>\r\n      </div>\r\n    </td>\r\n  </tr></table>\r\n\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/XRegExp.js\"></script> \r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shCore.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shAutoloader.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/help.js\"></script>\r\n  \r\n\r\n\r\n\r\n\r\n\r\n", false, false), ctx);
            PrintTagHandler.WriteOutput(new PrintTagHandler("<! -- BEGIN CONTENT -->", false, false), ctx);
            PrintTagHandler.WriteOutput(new PrintTagHandler("<! -- END CONTENT -->", false, false), ctx);
        }

        public KeywordBase GetRootKeyWord() {
            return this;
        }

        public void ExecMIROREL(RequestContext ctx) {
            KeywordBase.B(this,ctx);
        }

    }
}
