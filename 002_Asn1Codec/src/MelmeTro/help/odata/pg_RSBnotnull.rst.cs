/*
 * Produces the help page for the mirorel:notnull keyword as a keyword object. On Exec, it fetches
 * the current web context and decides from it and from ctx.output.V.E() whether to add an
 * X-Frame-Options header. After that it writes a fixed HTML body and two empty content markers to
 * ctx, always in that order. The other two public methods expose the instance as its own root
 * keyword and forward execution to KeywordBase.B.
 */
namespace MelmeTro.help.odata {
    /// <summary>
    /// Help page for the mirorel:notnull keyword.
    /// </summary>
    internal sealed class pg_RSBnotnull_rst : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage {

        /// <summary>
        /// The base arguments are the same as on every other help page shown: three nulls and "*".
        /// </summary>
        public pg_RSBnotnull_rst() :
                base((string)null, ((string)(null)), ((string)(null)), "*") {
        }

        protected internal override void Exec(Asn1Codec.RequestContext ctx) {
            // ContextHolder may return null, which the isNested test below allows for.
            Asn1Codec.WebContext context = Asn1Codec.ContextHolder.GetCurrent();
            Asn1Codec.ResponseWriter response;
            // isNested is true when either operand is true; the right side runs only when a
            // context exists. As an example, a context with E() returning 1 gives false, and the
            // header is added.
            bool isNested = ((context == null)
                        || (ctx.output.V.E() > 1));
            // This guard is the only thing that keeps GetResponse from being called on a null
            // context.
            if (!isNested) {
                response = context.GetResponse();
                // SAMEORIGIN permits framing only by pages of the same origin; nested runs do not
                // set it.
                response.AddHeader("X-Frame-Options", "SAMEORIGIN");
            }
            // Documents item, attr and action, and names mirorel:exists as a synonym. The sample
            // sets the title from filename, or sets a fixed fallback title in the else branch.
            // Each \\[ in the C# literal becomes \[ in the HTML, so "\\[title\\]" is shown as
            // \[title\] in the sample.
            Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n\r\n\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.8" +
                            "3/styles/shCore.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxh" +
                            "ighlighter-3.0.83/styles/shThemeDefault.css\" />\r\n<link rel=\"stylesheet\" type=\"text" +
                            "/css\" href=\"../../ui/common/css/help.css\" />\r\n<link rel=\"stylesheet\" type=\"text/cs" +
                            "s\" href=\"../lib/tree.css\" />\r\n\r\n<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" id=\"w" +
                            "hlayout\">\r\n  <tr id=\"whcontent\"> \r\n        <td height=\"100%\" id=whleftcol width=\"1%" +
                            "\" style=\"min-width:290px;\">        \r\n      <div id=\'whsizer\' style=\'width:280px;\'" +
                            ">\r\n            \r\n      </div>\r\n    </td>\r\n        \r\n    <td > \r\n      <div id=wh" +
                            "iframe>        \r\n                <div id=\"wrapper\">\r\n          <div id=\"content\"" +
                            ">\r\n            <h1 id=\"default\">mirorel:notnull</h1>\r\n\r\n\r\n\r\n\r\n\r\r\n<p><a href=\"pg_RSBnotnu" +
                            "ll.rst\">mirorel:notnull</a> キーワードは、アトリビュートが指定されたアイテムに値を持っているかどうかをチェックします。<a" +
                            " href=\"pg_RSBexists.rst\">mirorel:exists</a> キーワードは、<a href=\"pg_RSBnotnull.rst\">mirorel:notnul" +
                            "l</a> の類義語です。</p>\r\r\n\r\r\n<p>\r\r\n<h2>パラメータ</h2>\r\r\n\r\n<ul><li>item:チェックする" +
                            "アイテム。指定されない場合には、デフォルトアウトプットアイテムが使われます。</li><li>attr:チェックするアトリビュートの名前。</li>" +
                            "<li>action:エクスプレッションがtrue と判断された場合に実行されるアクション。使用できる値は、break、conti" +
                            "nue です。</li></ul>\r\n\r\n\r\r\n<h2>アトリビュートの制御</h2>\r\r\n\r\nNone\r\n\r\n\r\r\n<h2>" +
                            "サンプル</h2>\r\r\n\r\n欠けているタイトルアトリビュートの定義。\r\n<br/><pre lang=\"xml\">&lt;mirorel:call" +
                            " op=\"fileListDir\" output=\"out\"&gt;\r\n  &lt;mirorel:notnull attr=\"filename\"&gt;\r\n  " +
                            "    &lt;mirorel:set attr=\"\\[title\\]\" value=\"\\[filename\\]\"/&gt;\r\n    &lt" +
                            ";mirorel:else&gt;\r\n      &lt;mirorel:set attr=\"\\[title\\]\" value=\"Unnamed file\"/" +
                            "&gt;\r\n    &lt;/mirorel:else&gt;\r\n  &lt;/mirorel:notnull&gt; \r\n  &lt;mirorel:push title=\"\\[ti" +
                            "tle\\]\"&gt;\r\n  \\[out.file:*\\]\r\n  &lt;/mirorel:push&gt;\r\n&lt;/mirorel:call&gt;\r\n\r\n</pr" +
                            "e>\r\n\r\r\n<h2>参照</h2>\r\r\n\r\n<ul><li>    <a href=\"pg_RSBelse.rst\">mirorel:else</a>:条件が充足されな" +
                            "い場合に実行されるブロックの作成。\r\n  </li></ul>\r\n</p>\r\r\n\r\n\r\n\r\n\r\n              </p>" +
                            "\r\n              <table style=\"width:450px;\"><tbody><tr><td>&nbsp;</td></tr></tbody></ta" +
                            "ble>\r\n            </div>\r\n          </div>\r\n                  <table style=\"wi" +
                            "dth:450px;\"><tr><td>&nbsp;</td></tr></table>\r\n      </div>\r\n    </td>\r\n  </tr></tab" +
                            "le>\r\n\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/XRegExp.js" +
                            "\"></script> \r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts" +
                            "/shCore.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.8" +
                            "3/scripts/shAutoloader.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/help.js\">" +
                            "</script>\r\n  \r\n\r\n\r\n\r\n\r\n\r\n", false, false), ctx);
            // Written after the body, so the content markers close the output, with nothing placed
            // between them.
            Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- BEGIN CONTENT -->", false, false), ctx);
            Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- END CONTENT -->", false, false), ctx);
        }

        /// <summary>
        /// Returns this, so the root keyword is the page instance itself.
        /// </summary>
        public Asn1Codec.KeywordBase GetRootKeyWord() {
            return this;
        }

        /// <summary>
        /// Hands the page and the request context to KeywordBase.B without changing either.
        /// </summary>
        public void ExecMIROREL(Asn1Codec.RequestContext ctx) {
            Asn1Codec.KeywordBase.B(this, ctx);
        }
    }
}
