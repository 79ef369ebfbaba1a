/*
 * Serves a fixed HTML help page for the dbEndTransaction operation, which commits or rolls back a
 * transaction. The text lists the connection parameters plus the optional driver, transaction ID
 * and transaction action. Exec adds an X-Frame-Options header under a context check, then writes
 * one literal page block and two marker comments via PrintTagHandler.WriteOutput. The output is
 * identical on every call. ExecMIROREL runs the page through KeywordBase.B, and GetRootKeyWord
 * returns the instance.
 */
using System.Collections;
using System.Collections.Generic;
using MelmeTro;

namespace MelmeTro.help.odata
{
    internal sealed class pg_op_dbendtransaction_rst : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage
    {
        public pg_op_dbendtransaction_rst() : base(null, null, null, "*")
        {
        }

        protected internal override void Exec(Asn1Codec.RequestContext ctx)
        {
            Asn1Codec.WebContext webContext;
            // The header condition needs a non-null result from ContextHolder.GetCurrent() and a
            // value of at most 1 from ctx.output.V.E(). For example, a value of 2 skips the header
            // but not the page.
            bool isTopLevel = ((webContext = Asn1Codec.ContextHolder.GetCurrent()) != null) && (ctx.output.V.E() <= 1);
            // The header tells browsers to allow framing of this response only by pages of the
            // same origin.
            if (isTopLevel)
                webContext.GetResponse().AddHeader("X-Frame-Options", "SAMEORIGIN");
            // One write carries the full page, so the layout table, the help text and the closing
            // script tags always go out together. The optional list gives Commit and rollback as
            // the accepted transactionaction values.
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
                "            <h1 id=\"default\">dbEndTransaction</h1>\r\n" +
                "\r\n\r\n\r\n\r\n\r\r\n" +
                "<p>トランザクションをコミット、またはロールバック。</p>\r\r\n" +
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
                "      </li><li><b>transactionid</b>:トランザクションのID。\r\n" +
                "      </li><li><b>transactionaction</b>:トランザクションのアクション。\r\n" +
                "   \r\n" +
                "              Commit またはrollback が使用可能です。\r\n" +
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
            // The marker comments come after the page block, one write each, with no content
            // placed between them.
            Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- BEGIN CONTENT -->", false, false), ctx);
            Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- END CONTENT -->", false, false), ctx);
        }

        public Asn1Codec.KeywordBase GetRootKeyWord()
        {
            // Returning this means the page serves as its own root keyword.
            return this;
        }

        /// <summary>
        /// Delegates to KeywordBase.B instead of calling Exec directly, so the shared
        /// execution handling applies.
        /// </summary>
        public void ExecMIROREL(Asn1Codec.RequestContext ctx)
        {
            // Nothing is done here beyond forwarding this page and the unchanged ctx.
            Asn1Codec.KeywordBase.B(this, ctx);
        }
    }
}
