/*
 * Renders a fixed Japanese help page listing system requirements for two operating-system families
 * and for network access. Exec may first add a framing header to the current response. It then
 * streams one literal HTML block, followed by a pair of content marker comments, through
 * PrintTagHandler.WriteOutput. The class also returns itself as its root keyword and passes itself
 * to KeywordBase.B through a second entry point.
 */
using System;

using MelmeTro;


namespace MelmeTro.help.odata {
    internal sealed partial class pg_startrequirementsmft_rst : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage {
        /// <summary>
        /// The base constructor receives three nulls and "*", and the class sets up no state of its
        /// own.
        /// </summary>
        public pg_startrequirementsmft_rst() : base(null, null, null, "*") {
        }

        protected internal override void Exec(Asn1Codec.RequestContext ctx) {
            // The header is added only when a current web context exists and the output value is
            // at most 1. If either check fails, the header is skipped but the HTML is still
            // written; for example, when GetCurrent returns null, only the three WriteOutput calls
            // run.
            Asn1Codec.WebContext session = Asn1Codec.ContextHolder.GetCurrent();
            Asn1Codec.ResponseWriter hResponse; if ((session != null && ctx.output.V.E() <= 1))
                {
                    hResponse = session.GetResponse();
                    // SAMEORIGIN tells browsers to let the page be framed only by pages from the
                    // same origin.
                    hResponse.AddHeader("X-Frame-Options", "SAMEORIGIN");
                }
            // The stylesheet and script links use paths relative to the page's own URL (../lib and
            // ../../ui), so serving the page from another depth breaks them.
            Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n\r\n\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shCore.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shThemeDefault.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../../ui/common/css/help.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/tree.css\" />\r\n\r\n<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" id=\"whlayout\">\r\n  <tr id=\"whcontent\"> \r\n        <td height=\"100%\" id=whleftcol width=\"1%\" style=\"min-width:290px;\">        \r\n      <div id='whsizer' style='width:280px;'>\r\n            \r\n      </div>\r\n    </td>\r\n        \r\n    <td > \r\n      <div id=whiframe>        \r\n                <div id=\"wrapper\">\r\n          <div id=\"content\">\r\n            <h1 id=\"default\"> システム要件</h1>\r\n\r\n\r\n\r\n\r\n\r\r\n<p>\r\r\n<h2>Windows</h2>\r\r\n</p>\r\r\n\r\r\n<p>\r\n<ul><li>Windows Vista/Windows Server 2008 以上。 </li><li>.NET Framework 2.0 以上。 </li><li>RAM 500MB以上。1+ GB が推奨されます。 </li><li>トランスミッションログ、および受信したファイルの書き込みのための適切なディスクの空き容量。</li></ul>\r\n</p>\r\r\n\r\r\n<p><i>Note</i>:Windows の古いバージョンを使う場合には、アプリケーションをIIS にホストしなければなりません。 </p>\r\r\n\r\r\n<p>\r\r\n<h2>Unix / Mac</h2>\r\r\n</p>\r\r\n\r\r\n<p>\r\n<ul><li>Java Runtime Environment (JRE) 1.5 以上。 </li><li>Tomcat、JBoss、WebLogic、WebSphere、Jetty、etc. のようなJava servlet container。 </li><li>RAM 500MB以上。1+ GB が推奨されます。 </li><li>トランスミッションログ、および受信したファイルの書き込みのための適切なディスクの空き容量。</li></ul>\r\n</p>\r\r\n\r\r\n<p>\r\r\n<h2>インターネット接続</h2>\r\r\n</p>\r\r\n\r\r\n<p>\r\nもし、アプリケーションが外部システムと接続する必要がある場合には、次が必要となります： <ul><li>安定したインターネット接続。 </li><li>システム実行アプリケーションの外部IP アドレス。 </li><li>外部システムと通信するためのファイアーウォール/プロキシアクセス。</li></ul> \r\n</p>\r\r\n\r\n\r\n\r\n\r\n              </p>\r\n              <table style=\"width:450px;\"><tbody><tr><td>&nbsp;</td></tr></tbody></table>\r\n            </div>\r\n          </div>\r\n                  <table style=\"width:450px;\"><tr><td>&nbsp;</td></tr></table>\r\n      </div>\r\n    </td>\r\n  </tr></table>\r\n\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/XRegExp.js\"></script> \r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shCore.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shAutoloader.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/help.js\"></script>\r\n  \r\n\r\n\r\n\r\n\r\n\r\n", false, false), ctx);
            // The begin and end markers are written back to back, so no output appears between
            // them.
            Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- BEGIN CONTENT -->", false, false), ctx);
            Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- END CONTENT -->", false, false), ctx);
        }

        /// <summary>
        /// Returns this instance itself, so the page acts as its own root keyword.
        /// </summary>
        public Asn1Codec.KeywordBase GetRootKeyWord() {
            Asn1Codec.KeywordBase baseKeyWord = this;
            return baseKeyWord;
        }

        /// <summary>
        /// Hands this page and the unchanged request context to KeywordBase.B.
        /// </summary>
        public void ExecMIROREL(Asn1Codec.RequestContext ctx) {
            Asn1Codec.KeywordBase.B(this, ctx);
        }

    }
}
