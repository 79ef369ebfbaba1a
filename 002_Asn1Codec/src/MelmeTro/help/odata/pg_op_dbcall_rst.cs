/*
 * Serves a fixed HTML help page for the dbCall operation, which runs a stored procedure. The text
 * lists the connection and API parameters, the procedure name, optional input, output, null and
 * paging parameters, and the output attributes. Exec checks whether to add an X-Frame-Options
 * header, then writes the page as one literal block and appends two marker comments, all through
 * PrintTagHandler.WriteOutput. The class has no fields and reads nothing from the request, so its
 * output never varies. ExecMIROREL runs it through KeywordBase.B, and GetRootKeyWord reports the
 * page itself as the root keyword.
 */
using System.Collections;
using System.Collections.Generic;
using MelmeTro;

namespace MelmeTro.help.odata
{
    /// <summary>
    /// Implements both the KeywordBase keyword contract and the IMirorelPage page contract in a
    /// single object with no fields.
    /// </summary>
    internal sealed class pg_op_dbcall_rst : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage
    {
        public pg_op_dbcall_rst() : base(null, null, null, "*")
        {
        }

        protected internal override void Exec(Asn1Codec.RequestContext ctx)
        {
            Asn1Codec.WebContext webContext;
            // isTopLevel is true only when a web context is current and ctx.output.V.E() returns 1
            // or less. With no context, && short-circuits, so ctx.output is never read.
            bool isTopLevel = ((webContext = Asn1Codec.ContextHolder.GetCurrent()) != null) && (ctx.output.V.E() <= 1);
            // When the check fails, the page is still written in full; only the framing header is
            // left out.
            if (isTopLevel)
                webContext.GetResponse().AddHeader("X-Frame-Options", "SAMEORIGIN");
            // Everything the reader sees is in this one string: the dbCall heading, the
            // description, a required-parameter list, an optional list that includes starred names
            // such as inparam:*, and an Output Attributes list. Relative href and src paths
            // resolve against this page's own URL, so serving the page from another location
            // changes which files they reach.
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
                "            <h1 id=\"default\">dbCall</h1>\r\n" +
                "\r\n\r\n\r\n\r\n\r\r\n" +
                "<p>データベースでストアドプロシージャを実行。</p>\r\r\n" +
                "\r\r\n" +
                "<p>          \r\r\n" +
                "<h2>必要なパラメータ</h2>\r\r\n" +
                "\r\n" +
                "          <ul><li><b>conn</b>:接続文字列、もしくはデータベースURL。\r\n" +
                "      </li><li><b>user</b>:データベースユーザーネーム。\r\n" +
                "      </li><li><b>password</b>:データベースのパスワード。\r\n" +
                "      </li><li><b>api</b>:データベースとの通信に使うAPI。\r\n" +
                "             \r\n" +
                "\t\t          OLEDB またはODBC が使用可能です。\r\n" +
                "        デフォルト値はOLEDB です。\r\n" +
                "      </li><li><b>sp</b>:ストアドプロシージャの名前。\r\n" +
                "      </li></ul>\r\n" +
                "          \r\r\n" +
                "<h2>オプションパラメータ</h2>\r\r\n" +
                "\r\n" +
                "          <ul><li><b>ドライバー</b>:JDBC Driver のClass Name。デフォルトでMicrosoft ドライバークラス名が使われています。\r\n" +
                "      </li><li><b>dynamic</b>:ストアドプロシージャの型。動的ストアドプロシージャの場合はTrue。\r\n" +
                "        デフォルト値はfalse です。\r\n" +
                "      </li><li><b>inparam:*</b>:Null ではない値のストアドプロシージャのインプットパラメータ。\r\n" +
                "      </li><li><b>outparams</b>:カンマ区切りでストアドプロシージャのアウトプットパラメータを入力。\r\n" +
                "      </li><li><b>paramtype:*</b>:指定されたデータカラムのデータ型。\r\n" +
                "      </li><li><b>paramsize:*</b>:指定されたデータカラムのデータ型。\r\n" +
                "      </li><li><b>nullparams</b>:カンマ区切りでストアドプロシージャのアウトプットパラメータをnull 値で入力。\r\n" +
                "      </li><li><b>pushreturn</b>:ストアドプロシージャは、アウトプットパラメータを持ち、最後に値を飛ばすことができます。アウトプットを見えなくすることが可能です。\r\n" +
                "   \r\n" +
                "              TRUE またはFALSE が使用可能です。\r\n" +
                "        デフォルト値はTRUE です。\r\n" +
                "      </li><li><b>fromrow</b>:開始からスキップする行数。\r\n" +
                "        デフォルト値は0です。\r\n" +
                "      </li><li><b>maxrows</b>:データベースから返される行の最大数。-1 を設定すると、すべての結果が得られます。\r\n" +
                "        デフォルト値は-1です。\r\n" +
                "      </li></ul>\r\n" +
                "    \r\r\n" +
                "<h2>Output Attributes</h2>\r\r\n" +
                "\r\n" +
                "    <ul><li><b>db:*</b>:ストアドプロシージャによってアウトプットは変わります。\r\n" +
                "  </li><li><b>sp:isresultitem</b>:アウトプットはプロシージャ、もしくは関数からの戻り値の結果です。\r\n" +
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
            // The BEGIN and END markers follow the page block as two writes with nothing between
            // them. Each is built with the same two false flags as the main block.
            Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- BEGIN CONTENT -->", false, false), ctx);
            Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- END CONTENT -->", false, false), ctx);
        }

        public Asn1Codec.KeywordBase GetRootKeyWord()
        {
            // Returns this, so the page is its own root keyword.
            return this;
        }

        /// <summary>
        /// Entry point for page execution. It delegates to the shared KeywordBase.B so that
        /// the common handling around Exec is kept.
        /// </summary>
        public void ExecMIROREL(Asn1Codec.RequestContext ctx)
        {
            // No argument is changed or checked here before KeywordBase.B receives it.
            Asn1Codec.KeywordBase.B(this, ctx);
        }
    }
}
