/*
 * Serves a fixed HTML help page for the dbListColumns operation, which lists the columns of a
 * table or view. The text covers the connection parameters, the table parameter, the optional
 * driver and the db:columnname and db:datatype output attributes. Exec optionally adds an
 * X-Frame-Options header, then writes the literal page and two marker comments through
 * PrintTagHandler.WriteOutput. Nothing depends on the request's parameters, so the page is the
 * same every time. ExecMIROREL sends the page through KeywordBase.B, and GetRootKeyWord returns
 * the page.
 */
using System.Collections;
using System.Collections.Generic;
using MelmeTro;

namespace MelmeTro.help.odata
{
    internal sealed class pg_op_dblistcolumns_rst : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage
    {
        /// <summary>
        /// Takes no arguments and passes fixed values to KeywordBase, so every instance is set up
        /// the same way.
        /// </summary>
        public pg_op_dblistcolumns_rst() : base(null, null, null, "*")
        {
        }

        protected internal override void Exec(Asn1Codec.RequestContext ctx)
        {
            Asn1Codec.WebContext webContext;
            // The context is fetched once and reused for the header. The header is added only when
            // a context exists and ctx.output.V.E() returns 1 or less, negative values included.
            bool isTopLevel = ((webContext = Asn1Codec.ContextHolder.GetCurrent()) != null) && (ctx.output.V.E() <= 1);
            // SAMEORIGIN blocks framing of this response by pages from other origins.
            if (isTopLevel)
                webContext.GetResponse().AddHeader("X-Frame-Options", "SAMEORIGIN");
            // The literal holds the whole page in order: four stylesheet links, the layout table
            // with an empty left column, the help content, and four script tags. The script tags
            // come at the end, so they run after the content markup is parsed.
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
                "            <h1 id=\"default\">dbListColumns</h1>\r\n" +
                "\r\n\r\n\r\n\r\n\r\r\n" +
                "<p>テーブル、またはビューのカラムをリスト。</p>\r\r\n" +
                "\r\r\n" +
                "<p>          \r\r\n" +
                "<h2>必要なパラメータ</h2>\r\r\n" +
                "\r\n" +
                "          <ul><li><b>conn</b>:接続文字列、もしくはデータベースURL。\r\n" +
                "      </li><li><b>user</b>:データベースユーザーネーム。\r\n" +
                "      </li><li><b>password</b>:データベースのパスワード。\r\n" +
                "      </li><li><b>table</b>:レコードを削除するテーブル（もしくはビュー）。\r\n" +
                "      </li></ul>\r\n" +
                "          \r\r\n" +
                "<h2>オプションパラメータ</h2>\r\r\n" +
                "\r\n" +
                "          <ul><li><b>ドライバー</b>:JDBC Driver のClass Name。デフォルトでMicrosoft ドライバークラス名が使われています。\r\n" +
                "      </li></ul>\r\n" +
                "    \r\r\n" +
                "<h2>Output Attributes</h2>\r\r\n" +
                "\r\n" +
                "    <ul><li><b>db:columnname</b>:カラム名。\r\n" +
                "  </li><li><b>db:datatype</b>:カラムのデータ型。\r\n" +
                "    </li></ul> </p>\r\r\n" +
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
            // The BEGIN and END marker comments are emitted as two separate writes after the page
            // and enclose nothing.
            Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- BEGIN CONTENT -->", false, false), ctx);
            Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- END CONTENT -->", false, false), ctx);
        }

        public Asn1Codec.KeywordBase GetRootKeyWord()
        {
            return this;
        }

        /// <summary>
        /// Runs the page through the shared KeywordBase.B path rather than calling Exec
        /// directly.
        /// </summary>
        public void ExecMIROREL(Asn1Codec.RequestContext ctx)
        {
            // Forwards this page and ctx to KeywordBase.B without any work of its own.
            Asn1Codec.KeywordBase.B(this, ctx);
        }
    }
}
