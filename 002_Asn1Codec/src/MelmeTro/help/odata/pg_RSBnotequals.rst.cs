/*
 * Renders the help page for the mirorel:notequals keyword. Exec reads the current web context and
 * the value of ctx.output.V.E(), and it sets X-Frame-Options on the response only when a context
 * is present and that value is at most 1. It then emits the fixed page text and then the BEGIN and
 * END CONTENT markers, in that order, through PrintTagHandler.WriteOutput. GetRootKeyWord and
 * ExecMIROREL let callers treat the same instance as the root keyword and run it through
 * KeywordBase.B.
 */
namespace MelmeTro.help.odata {
    /// <summary>
    /// Help page for the mirorel:notequals keyword. Its layout, header handling and marker output match
    /// the other keyword help pages, so a change to one usually belongs in all of them.
    /// </summary>
    internal sealed class pg_RSBnotequals_rst : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage {

        /// <summary>
        /// Uses the same base arguments as the other help pages here: three nulls and "*".
        /// </summary>
        public pg_RSBnotequals_rst() :
                base((string)null, ((string)(null)), ((string)(null)), "*") {
        }

        protected internal override void Exec(Asn1Codec.RequestContext ctx) {
            Asn1Codec.WebContext context = Asn1Codec.ContextHolder.GetCurrent();
            Asn1Codec.ResponseWriter response;
            // isNested is true when there is no context or when E() returns more than 1. Because
            // || stops at the first true operand, a null context never reaches GetResponse. For
            // example, with a context present and E() returning 3, no header is added.
            bool isNested = ((context == null)
                        || (ctx.output.V.E() > 1));
            if (!isNested) {
                response = context.GetResponse();
                // Limits framing to pages of the same origin. The header is set only on the path
                // where a context exists and E() is at most 1.
                response.AddHeader("X-Frame-Options", "SAMEORIGIN");
            }
            // The page lists the item, attr, value and action parameters, plus a sample that lists
            // a directory while skipping files with the .err extension. The sample markup inside
            // the pre block is escaped with &lt; and &gt;, so it is displayed as text instead of
            // being parsed as HTML.
            Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n\r\n\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.8" +
                            "3/styles/shCore.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxh" +
                            "ighlighter-3.0.83/styles/shThemeDefault.css\" />\r\n<link rel=\"stylesheet\" type=\"text" +
                            "/css\" href=\"../../ui/common/css/help.css\" />\r\n<link rel=\"stylesheet\" type=\"text/cs" +
                            "s\" href=\"../lib/tree.css\" />\r\n\r\n<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" id=\"w" +
                            "hlayout\">\r\n  <tr id=\"whcontent\"> \r\n        <td height=\"100%\" id=whleftcol width=\"1%" +
                            "\" style=\"min-width:290px;\">        \r\n      <div id=\'whsizer\' style=\'width:280px;\'" +
                            ">\r\n            \r\n      </div>\r\n    </td>\r\n        \r\n    <td > \r\n      <div id=wh" +
                            "iframe>        \r\n                <div id=\"wrapper\">\r\n          <div id=\"content\"" +
                            ">\r\n            <h1 id=\"default\">mirorel:notequals</h1>\r\n\r\n\r\n\r\n\r\n\r\r\n<p><a href=\"pg_RSBnotequ" +
                            "als.rst\">mirorel:notequals</a> キーワードは、アトリビュートが特定の値にマッチしないことを確認します。これは、<a hr" +
                            "ef=\"pg_RSBequals.rst\">mirorel:equals</a> キーワードと類似した動きをします。</p>\r\r\n\r\r\n<p>\r\r\n<h2>パラメータ" +
                            "</h2>\r\r\n\r\n<ul><li>    item:アトリビュートを比較するアイテム。アイテムの指定は必須ではありません。アイテムが指定されない場合には、ディフォルトアウトプットが代わりに使われます。\r" +
                            "\n  </li><li>    attr:比較するアトリビュートの名前。\r\n  </li><li>    value:アトリビュートを比較する参照値。\r\n  </li><" +
                            "li>action:エクスプレッションがtrue と判断された場合に実行されるアクション。使用できる値は、break、continue" +
                            " です。</li></ul>\r\n\r\n\r\r\n<h2>アトリビュートの制御</h2>\r\r\n\r\nNone\r\n\r\n\r\r\n<h2>サンプル</h" +
                            "2>\r\r\n\r\nErr ファイルを除くすべてのファイルをリスト：\r\n<br/><pre lang=\"xml\">&lt;mirorel:call op=\"f" +
                            "ileListDir\"&gt;\r\n  &lt;mirorel:notequals attr=\"file:extension\" value=\".err\"&gt;\r\n    &lt;mirorel" +
                            ":push/&gt;\r\n  &lt;/mirorel:notequals&gt;\r\n&lt;/mirorel:call&gt;</pre>\r\n\r\r\n<h2>参照</h2>\r\r\n\r\n<ul><li><a" +
                            " href=\"pg_RSBequals.rst\">mirorel:equals</a>:同じ値であるかのチェック。</li><li><a href=\"pg_RSBelse.rst\">rs" +
                            "b:else</a>:条件が充足されない場合に実行されるブロックの作成。</li></ul>\r\n</p>\r\r\n\r\n\r\n\r\n\r\n        " +
                            "      </p>\r\n              <table style=\"width:450px;\"><tbody><tr><td>&nbsp;</td></tr>" +
                            "</tbody></table>\r\n            </div>\r\n          </div>\r\n                  <table styl" +
                            "e=\"width:450px;\"><tr><td>&nbsp;</td></tr></table>\r\n      </div>\r\n    </td>\r\n  </tr></ta" +
                            "ble>\r\n\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/XRegExp.js\"><" +
                            "/script> \r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shCo" +
                            "re.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/script" +
                            "s/shAutoloader.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/help.js\"></script>\r\n  " +
                            "\r\n\r\n\r\n\r\n\r\n\r\n", false, false), ctx);
            // The markers are emitted after the body with nothing between them, so the body lies
            // outside the marked span.
            Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- BEGIN CONTENT -->", false, false), ctx);
            Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- END CONTENT -->", false, false), ctx);
        }

        /// <summary>
        /// The page is its own root, so this returns the same instance.
        /// </summary>
        public Asn1Codec.KeywordBase GetRootKeyWord() {
            return this;
        }

        /// <summary>
        /// Forwards this instance and ctx as they are; any outcome comes from KeywordBase.B.
        /// </summary>
        public void ExecMIROREL(Asn1Codec.RequestContext ctx) {
            Asn1Codec.KeywordBase.B(this, ctx);
        }
    }
}
