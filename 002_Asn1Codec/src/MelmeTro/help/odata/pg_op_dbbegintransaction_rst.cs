/*
 * Serves a fixed HTML help page for the dbBeginTransaction operation, listing its required
 * connection parameters and its optional driver, timeout and transaction ID parameters. Exec does
 * all the work: it may add an X-Frame-Options header, then writes one literal markup block and two
 * marker comments through PrintTagHandler.WriteOutput. No request parameter is read and no state
 * is kept, so every call writes the same text. ExecMIROREL hands the page to KeywordBase.B, and
 * GetRootKeyWord returns the instance itself.
 */
using System.Collections;
using System.Collections.Generic;
using MelmeTro;

namespace MelmeTro.help.odata
{
    internal sealed class pg_op_dbbegintransaction_rst : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage
    {
        public pg_op_dbbegintransaction_rst() : base(null, null, null, "*")
        {
        }

        protected internal override void Exec(Asn1Codec.RequestContext ctx)
        {
            Asn1Codec.WebContext webContext;
            // Both conditions must hold: ContextHolder.GetCurrent() must return a context, and
            // ctx.output.V.E() must return 1 or less. The assignment inside the test keeps the
            // context for the next line, and && skips the V.E() call when no context is current.
            bool isTopLevel = ((webContext = Asn1Codec.ContextHolder.GetCurrent()) != null) && (ctx.output.V.E() <= 1);
            // SAMEORIGIN lets browsers show this response in a frame only when the framing page
            // has the same origin. The header is added before this method writes any markup.
            if (isTopLevel)
                webContext.GetResponse().AddHeader("X-Frame-Options", "SAMEORIGIN");
            // The whole page goes out in one write: stylesheet links, a layout table with an empty
            // left sizer column, the help text in the right column, then script tags. The script
            // tags come last, so the markup above them is already parsed when they run.
            Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(
                "\r\n\r\n\r\n" +
                "<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shCore.css\" />\r\n" +
                "<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shThemeDefault.css\" />\r\n" +
                "<link rel=\"stylesheet\" type=\"text/css\" href=\"../../ui/common/css/help.css\" />\r\n" +
                "<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/tree.css\" />\r\n" +
                "\r\n" +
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
                "            <h1 id=\"default\">dbBeginTransaction</h1>\r\n" +
                "\r\n\r\n\r\n\r\n\r\r\n" +
                "<p>トランザクションの開始。</p>\r\r\n" +
                "\r\r\n" +
                "<p>          \r\r\n" +
                "<h2>必要なパラメータ</h2>\r\r\n" +
                "\r\n" +
                "          <ul><li><b>conn</b>:接続文字列、もしくはデータベースURL。\r\n" +
                "      </li><li><b>user</b>:データベースユーザーネーム。\r\n" +
                "      </li><li><b>password</b>:データベースのパスワード。\r\n" +
                "      </li></ul>\r\n" +
                "          \r\r\n" +
                "<h2>オプションパラメータ</h2>\r\r\n" +
                "\r\n" +
                "          <ul><li><b>ドライバー</b>:JDBC Driver のClass Name。デフォルトでMicrosoft ドライバークラス名が使われています。\r\n" +
                "      </li><li><b>transactiontimeout</b>:トランザクションの秒単位でのタイムアウト。ゼロ（0）はタイムアウト無しを意味します。 \r\n" +
                "        デフォルト値は60です。\r\n" +
                "      </li><li><b>transactionid</b>:トランザクションのID。\r\n" +
                "      </li></ul> </p>\r\r\n" +
                "\r\n\r\n\r\n\r\n" +
                "              </p>\r\n" +
                "              <table style=\"width:450px;\"><tbody><tr><td>&nbsp;</td></tr></tbody></table>\r\n" +
                "            </div>\r\n" +
                "          </div>\r\n" +
                "                  <table style=\"width:450px;\"><tr><td>&nbsp;</td></tr></table>\r\n" +
                "      </div>\r\n" +
                "    </td>\r\n" +
                "  </tr></table>\r\n" +
                "\r\n" +
                "<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/XRegExp.js\"></script> \r\n" +
                "<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shCore.js\"></script>\r\n" +
                "<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shAutoloader.js\"></script>\r\n" +
                "<script type=\"text/javascript\" src=\"../lib/help.js\"></script>\r\n" +
                "  \r\n" +
                "\r\n\r\n\r\n\r\n\r\n", false, false), ctx);
            // The two marker comments are written as separate calls after the page block, with
            // nothing between them.
            Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- BEGIN CONTENT -->", false, false), ctx);
            Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- END CONTENT -->", false, false), ctx);
        }

        public Asn1Codec.KeywordBase GetRootKeyWord()
        {
            return this;
        }

        /// <summary>
        /// Runs through KeywordBase.B rather than calling Exec directly, so whatever that
        /// shared entry point does around Exec also applies here.
        /// </summary>
        public void ExecMIROREL(Asn1Codec.RequestContext ctx)
        {
            // ctx is passed on unchanged, and this method does no work of its own before or after
            // the call.
            Asn1Codec.KeywordBase.B(this, ctx);
        }
    }
}
