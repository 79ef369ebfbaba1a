/*
 * Emits the help page for the mirorel:push keyword as an executable keyword. Exec resolves the
 * current web context and, only when one exists and ctx.output.V.E() is 1 or less, puts an
 * X-Frame-Options header on the response. Exec then writes a single fixed HTML string into ctx
 * through PrintTagHandler.WriteOutput, followed by the BEGIN and END CONTENT markers. ExecMIROREL
 * forwards the instance to KeywordBase.B, and GetRootKeyWord returns the instance, so the page is
 * its own root keyword. No field is read or written by any method here.
 */
namespace MelmeTro.help.odata {
    /// <summary>
    /// Help page for the mirorel:push keyword. It shares its structure with the other keyword help
    /// pages.
    /// </summary>
    internal sealed class pg_RSBpush_rst : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage {

        /// <summary>
        /// Uses three null base arguments and "*", matching the other help pages in this document.
        /// </summary>
        public pg_RSBpush_rst() :
                base((string)null, ((string)(null)), ((string)(null)), "*") {
        }

        protected internal override void Exec(Asn1Codec.RequestContext ctx) {
            // A missing context comes back as null, and the code below is written to tolerate
            // that.
            Asn1Codec.WebContext context = Asn1Codec.ContextHolder.GetCurrent();
            Asn1Codec.ResponseWriter response;
            // isNested becomes true for a null context without ctx.output being read, because ||
            // stops at the first true operand. With a context, it is true only when E() is greater
            // than 1; for example, E() returning 1 leaves it false.
            bool isNested = ((context == null)
                        || (ctx.output.V.E() > 1));
            // Only the non-nested path touches the response, so a null context never reaches
            // GetResponse.
            if (!isNested) {
                response = context.GetResponse();
                // Allows the page to be framed only by pages of the same origin; it is added
                // before any page text is written.
                response.AddHeader("X-Frame-Options", "SAMEORIGIN");
            }
            // Documents the item, title, desc[ription], op and enc[oding] parameters, including
            // that op on push is shorthand for a call that wraps a push. The sample pushes each
            // .log file with fixed body text as its description. Sample markup is escaped with
            // &lt; and &gt; so it displays as text, and the relative asset paths resolve against
            // the URL this page is served from.
            Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n\r\n\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.8" +
                            "3/styles/shCore.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxh" +
                            "ighlighter-3.0.83/styles/shThemeDefault.css\" />\r\n<link rel=\"stylesheet\" type=\"text" +
                            "/css\" href=\"../../ui/common/css/help.css\" />\r\n<link rel=\"stylesheet\" type=\"text/cs" +
                            "s\" href=\"../lib/tree.css\" />\r\n\r\n<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" id=\"w" +
                            "hlayout\">\r\n  <tr id=\"whcontent\"> \r\n        <td height=\"100%\" id=whleftcol width=\"1%" +
                            "\" style=\"min-width:290px;\">        \r\n      <div id=\'whsizer\' style=\'width:280px;\'" +
                            ">\r\n            \r\n      </div>\r\n    </td>\r\n        \r\n    <td > \r\n      <div id=wh" +
                            "iframe>        \r\n                <div id=\"wrapper\">\r\n          <div id=\"content\"" +
                            ">\r\n            <h1 id=\"default\">mirorel:push</h1>\r\n\r\n\r\n\r\n\r\n\r\r\n<p><a href=\"pg_RSBpush.r" +
                            "st\">mirorel:push</a> キーワードは、アイテムをスクリプトのアウトプットフィードに追加します。スクリプトに<a href=\"pg_RSBpu" +
                            "sh.rst\">mirorel:push</a> エレメントがない場合、ここから結果としてアウトプットアイテムは出されません。</p>\r\r\n\r\r\n<p>\r" +
                            "\r\n<h2>パラメータ</h2>\r\r\n\r\n<ul><li>item:フィードに追加されるアイテム。存在しない場合、スタックの一番上のアイテムが" +
                            "追加されます。</li><li>title:フィードアイテムのタイトル。</li><li>desc\\[ription\\]:フィードアイテムの説明" +
                            "。提供されるものがない場合は、<a href=\"pg_RSBpush.rst\">mirorel:push</a> キーワードの範囲がこのアトリビュ" +
                            "ートの値として使われます。<a href=\"pg_RSBpush.rst\">mirorel:push</a> キーワードの範囲は、他のキーワード、HTM" +
                            "L タグなどを含むことがあります。すべてのものがテンプレートとして評価され、説明の設定に使われます。</li><li>op:呼び出して、結果アイ" +
                            "テムを追加するオペレーションの名前。次に例を示します。\r\n  <br/><pre lang=\"xml\">  &lt;mirorel:pu" +
                            "sh op=\"myOp\"/&gt;    \r\n  </pre>\r\n  \r\r\n<p>  これは、次の簡易版です。\r\n<br/><pre lang=\"xml" +
                            "\">&lt;mirorel:call op=\"myOp\"&gt;\r\n  &lt;mirorel:push/&gt;\r\n&lt;/mirorel:call&gt;</pre>\r\n  </p>\r\r" +
                            "\n</li><li>enc\\[oding\\]:説明のエンコーディング。デフォルトで、API Server は説明をエスケープ XML として追加し" +
                            "ます。このパラメータを\"evdefen\" に設定して、EvdeFen として説明をエンコードしてエスケープされていない XML を含める" +
                            "ことを選択できます。 </li></ul>\r\n\r\n\r\r\n<h2>アトリビュートの制御</h2>\r\r\n\r\nNone\r\n\r\n\r\r\n<h2>" +
                            "サンプル</h2>\r\r\n\r\n追加されたそれぞれのアイテムの説明を作成。説明は<a href=\"pg_RSBpush.rst\">mirorel:pus" +
                            "h</a> キーワードの範囲の中のテキストで、以下に示されます：\r\n<br/><pre lang=\"xml\">&lt;mirorel:call o" +
                            "p=\"fileListDir?mask=*.log\"&gt;\r\n  &lt;mirorel:push&gt;\r\n    The .log file contai" +
                            "ns details about the transmission, including any error messages.\r\n  &lt;/mirorel:push" +
                            "&gt;\r\n&lt;/mirorel:call&gt;</pre>\r\n</p>\r\r\n\r\n\r\n\r\n\r\n              </p>\r\n     " +
                            "         <table style=\"width:450px;\"><tbody><tr><td>&nbsp;</td></tr></tbody></table>\r\n" +
                            "            </div>\r\n          </div>\r\n                  <table style=\"width:45" +
                            "0px;\"><tr><td>&nbsp;</td></tr></table>\r\n      </div>\r\n    </td>\r\n  </tr></table>\r\n\r\n" +
                            "<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/XRegExp.js\"></sc" +
                            "ript> \r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shCore." +
                            "js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/" +
                            "shAutoloader.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/help.js\"></script>\r\n  \r" +
                            "\n\r\n\r\n\r\n\r\n\r\n", false, false), ctx);
            // The markers follow the body in a fixed order, begin then end, with nothing written
            // between them.
            Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- BEGIN CONTENT -->", false, false), ctx);
            Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- END CONTENT -->", false, false), ctx);
        }

        /// <summary>
        /// Returns the instance, so the page is its own root keyword.
        /// </summary>
        public Asn1Codec.KeywordBase GetRootKeyWord() {
            return this;
        }

        /// <summary>
        /// Passes the page and ctx straight to KeywordBase.B; this method adds no logic.
        /// </summary>
        public void ExecMIROREL(Asn1Codec.RequestContext ctx) {
            Asn1Codec.KeywordBase.B(this, ctx);
        }
    }
}
