/*
 * Builds the help page for the mirorel:null keyword. Exec takes the current web context, adds
 * X-Frame-Options only when that context exists and ctx.output.V.E() does not exceed 1, and then
 * writes the fixed page followed by the BEGIN and END CONTENT markers through
 * PrintTagHandler.WriteOutput. GetRootKeyWord returns the instance itself, and ExecMIROREL runs
 * the instance through KeywordBase.B. Nothing is stored on the instance during Exec.
 */
namespace MelmeTro.help.odata {
    /// <summary>
    /// Help page for the mirorel:null keyword, which is the inverse of mirorel:notnull. Its sample uses the
    /// same branches as that page, but swapped.
    /// </summary>
    internal sealed partial class pg_RSBnull_rst : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage {

        /// <summary>
        /// Passes the same base arguments as the sibling help pages: null three times, then "*".
        /// </summary>
        public pg_RSBnull_rst() :
                base((string)null, ((string)(null)), ((string)(null)), "*") {
        }

        protected internal override void Exec(Asn1Codec.RequestContext ctx) {
            // The returned context can be null; it is only dereferenced after the isNested test.
            Asn1Codec.WebContext context = Asn1Codec.ContextHolder.GetCurrent();
            Asn1Codec.ResponseWriter response;
            // A null context short-circuits the || to true, so ctx.output is not read. Otherwise,
            // the page counts as nested when E() is above 1; for example, 2 gives true and no
            // header is written.
            bool isNested = ((context == null)
                        || (ctx.output.V.E() > 1));
            // Skipping this block is what protects context.GetResponse() from a null context.
            if (!isNested) {
                response = context.GetResponse();
                // The header keeps browsers from showing the page inside frames from other
                // origins.
                response.AddHeader("X-Frame-Options", "SAMEORIGIN");
            }
            // Documents item, attr and action. The sample sets "Unnamed File" as the title when
            // filename is absent and copies filename otherwise. All script and stylesheet paths
            // are relative to the page URL, so serving the page from another folder depth would
            // break them.
            Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n\r\n\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.8" +
                            "3/styles/shCore.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxh" +
                            "ighlighter-3.0.83/styles/shThemeDefault.css\" />\r\n<link rel=\"stylesheet\" type=\"text" +
                            "/css\" href=\"../../ui/common/css/help.css\" />\r\n<link rel=\"stylesheet\" type=\"text/cs" +
                            "s\" href=\"../lib/tree.css\" />\r\n\r\n<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" id=\"w" +
                            "hlayout\">\r\n  <tr id=\"whcontent\"> \r\n        <td height=\"100%\" id=whleftcol width=\"1%" +
                            "\" style=\"min-width:290px;\">        \r\n      <div id=\'whsizer\' style=\'width:280px;\'" +
                            ">\r\n            \r\n      </div>\r\n    </td>\r\n        \r\n    <td > \r\n      <div id=wh" +
                            "iframe>        \r\n                <div id=\"wrapper\">\r\n          <div id=\"content\"" +
                            ">\r\n            <h1 id=\"default\">mirorel:null</h1>\r\n\r\n\r\n\r\n\r\n\r\r\n<p><a href=\"pg_RSBnull.rst\">r" +
                            "sb:null</a> キーワードは、アトリビュートが指定されたアイテム内に存在しないことをチェックします。 </p>\r\r\n\r\r\n<p>\r\r\n<" +
                            "h2>パラメータ</h2>\r\r\n\r\n<ul><li>item:チェックするアイテム。指定されない場合には、デフォルトアウトプットアイテムが使われます。</li><li>at" +
                            "tr:チェックするアトリビュートの名前。</li><li>action:エクスプレッションがtrue と判断された場合に実行されるアクション。使用できる" +
                            "値は、break、continue です。</li></ul>\r\n\r\n\r\r\n<h2>アトリビュートの制御</h2>\r\r\n\r\nNone\r\n\r\n\r\r" +
                            "\n<h2>サンプル</h2>\r\r\n\r\n欠けているタイトルアトリビュートの定義。\r\n<br/><pre lang=\"xml\">&lt;mirorel:cal" +
                            "l op=\"fileListDir\" output=\"out\"&gt;\r\n  &lt;mirorel:null attr=\"filename\"&gt;\r\n    &lt" +
                            ";mirorel:set attr=\"title\" value=\"Unnamed File\"/&gt;\r\n    &lt;mirorel:else&gt;\r\n   " +
                            "   &lt;mirorel:set attr=\"title\" value=\"\\[filename\\]\"/&gt;\r\n    &lt;/mirorel:else&g" +
                            "t;\r\n  &lt;/mirorel:null&gt;\r\n  &lt;mirorel:push title=\"\\[title\\]\"&gt;\r\n  \\[out.file:" +
                            "*\\] \r\n  &lt;/mirorel:push&gt;\r\n&lt;/mirorel:call&gt;\r\n\r\n</pre>\r\n\r\r\n<h2>参照</h2>\r\r\n\r\n<ul><li>  " +
                            "  <a href=\"pg_RSBelse.rst\">mirorel:else</a>:条件が充足されない場合に実行されるブロックの作成。\r\n  </li></ul>\r\n</p>" +
                            "\r\r\n\r\n\r\n\r\n\r\n              </p>\r\n              <table style=\"width:450px;" +
                            "\"><tbody><tr><td>&nbsp;</td></tr></tbody></table>\r\n            </div>\r\n          <" +
                            "/div>\r\n                  <table style=\"width:450px;\"><tr><td>&nbsp;</td></tr></table>" +
                            "\r\n      </div>\r\n    </td>\r\n  </tr></table>\r\n\r\n<script type=\"text/javascript\" src=\"." +
                            "./lib/syntaxhighlighter-3.0.83/scripts/XRegExp.js\"></script> \r\n<script type=\"text/javascript" +
                            "\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shCore.js\"></script>\r\n<script type=\"text/ja" +
                            "vascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shAutoloader.js\"></script>\r\n<script" +
                            " type=\"text/javascript\" src=\"../lib/help.js\"></script>\r\n  \r\n\r\n\r\n\r\n\r\n\r\n", false, false), ctx);
            // Both markers follow the body directly and enclose nothing.
            Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- BEGIN CONTENT -->", false, false), ctx);
            Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- END CONTENT -->", false, false), ctx);
        }

        /// <summary>
        /// The page acts as its own root keyword.
        /// </summary>
        public Asn1Codec.KeywordBase GetRootKeyWord() {
            return this;
        }

        /// <summary>
        /// Sends this page and ctx to KeywordBase.B, with no checks of its own.
        /// </summary>
        public void ExecMIROREL(Asn1Codec.RequestContext ctx) {
            Asn1Codec.KeywordBase.B(this, ctx);
        }
    }
}
