/*
 * Serves the help page for the mirorel:match keyword as a keyword that can be executed. Exec looks
 * up the current web context and adds an X-Frame-Options header only when a context exists and
 * ctx.output.V.E() is at most 1. It then writes one fixed HTML document, followed by two content
 * markers, into ctx through PrintTagHandler.WriteOutput. ExecMIROREL hands the page to
 * KeywordBase.B, and GetRootKeyWord reports the page as its own root keyword. Exec keeps nothing
 * in fields between calls, and every value it uses is local.
 */
namespace MelmeTro.help.odata {
    /// <summary>
    /// Help page for the mirorel:match keyword, produced as a keyword whose execution writes a fixed
    /// HTML document to the request output.
    /// </summary>
    internal sealed class pg_RSBmatch_rst : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage {

        /// <summary>
        /// Passes null for the first three base arguments and "*" for the fourth; each help page
        /// class in this document passes the same values.
        /// </summary>
        public pg_RSBmatch_rst() :
                base((string)null, ((string)(null)), ((string)(null)), "*") {
        }

        protected internal override void Exec(Asn1Codec.RequestContext ctx) {
            // The context may be null, so the check below has to run before any member of it is
            // touched.
            Asn1Codec.WebContext context = Asn1Codec.ContextHolder.GetCurrent();
            Asn1Codec.ResponseWriter response;
            // Because || short-circuits, a null context makes isNested true without evaluating
            // ctx.output, and the branch that calls context.GetResponse() is skipped. With a
            // context present, E() returning 1 leads to the header being added, while 2 or more
            // skips it.
            bool isNested = ((context == null)
                        || (ctx.output.V.E() > 1));
            if (!isNested) {
                response = context.GetResponse();
                // SAMEORIGIN tells browsers to show the page inside a frame only when the framing
                // page has the same origin. Adding it here, before any WriteOutput call, keeps it
                // ahead of the page body.
                response.AddHeader("X-Frame-Options", "SAMEORIGIN");
            }
            // Writes the whole page in one call: the stylesheet links, the layout table, the
            // description with its pattern, type and value parameters and a regex sample, then the
            // script tags. Every asset path is relative, so it resolves against the URL this page
            // is served from, and serving the page from another folder depth would break it.
            Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n\r\n\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.8" +
                            "3/styles/shCore.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxh" +
                            "ighlighter-3.0.83/styles/shThemeDefault.css\" />\r\n<link rel=\"stylesheet\" type=\"text" +
                            "/css\" href=\"../../ui/common/css/help.css\" />\r\n<link rel=\"stylesheet\" type=\"text/cs" +
                            "s\" href=\"../lib/tree.css\" />\r\n\r\n<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" id=\"w" +
                            "hlayout\">\r\n  <tr id=\"whcontent\"> \r\n        <td height=\"100%\" id=whleftcol width=\"1%" +
                            "\" style=\"min-width:290px;\">        \r\n      <div id=\'whsizer\' style=\'width:280px;\'" +
                            ">\r\n            \r\n      </div>\r\n    </td>\r\n        \r\n    <td > \r\n      <div id=wh" +
                            "iframe>        \r\n                <div id=\"wrapper\">\r\n          <div id=\"content\"" +
                            ">\r\n            <h1 id=\"default\">mirorel:match</h1>\r\n\r\n\r\n\r\n\r\n\r\r\n<p><a href=\"pg_RSBmatch.rst" +
                            "\">mirorel:match</a> キーワードは、<a href=\"pg_RSBequals.rst\">mirorel:equals</a> キーワードと類似します" +
                            "。ただし、これは複雑なマッチング規則を許容します。</p>\r\r\n\r\r\n<p>\r\r\n<h2>パラメータ</h2>\r\r\n\r\n<ul>" +
                            "<li>pattern:マッチするパターン。</li><li>\r\r\n<p>type:発見するマッチのタイプ。デフォルト値は\"exact\"" +
                            " で、値のexact match を必要とします。<a href=\"pg_RSBmatch.rst\">mirorel:match</a> が<a href=\"pg_RSBequals.r" +
                            "st\">mirorel:equals</a> と全く同一の場合。他のサポートされるタイプは、正規表現マッチングの\"regex\"、ファイル名パ" +
                            "ターン（e.g., *.txt）に使われるのと類似したシンプルなexpression モデルをサポートする\"glob\"。  \r\n  </p" +
                            ">\r\r\n\r\n  \r\r\n<p>  API Server の.NET 版は、.NET Framework 版の正規表現マッチングを使います。Java 版は、J" +
                            "ava 正規表現構造を使います。</p>\r\r\n</li><li>value:マッチする値。</li></ul>\r\n\r\n\r\r\n<h2>アトリビュートの制御" +
                            "</h2>\r\r\n</p>\r\r\n\r\r\n<p>None\r\n\r\n\r\r\n<h2>サンプル</h2>\r\r\n</p>\r\r\n\r\r\n<p>正規表現パターンを使っ" +
                            "て浮動小数点数をチェック。パターンがマッチすれば、アイテムが追加されます。\r\n<br/><pre lang=\"xml\">&lt;mirorel:match" +
                            " pattern=\"\\\\[-+\\\\]?\\\\[0-9\\\\]*\\.?\\\\[0-9\\\\]*\" type=\"regex\" value=\"-3.14\"" +
                            "&gt;\r\n  &lt;mirorel:push/&gt;\r\n&lt;/mirorel:match&gt;</pre>\r\n</p>\r\r\n\r\r\n<p>\r\r\n<h2>参照</h2>\r" +
                            "\r\n<ul><li><a href=\"pg_RSBselect.rst\">mirorel:select</a>:複数の値の比較。</li></ul>\r\n</p>\r\r\n\r\n\r\n\r\n" +
                            "\r\n              </p>\r\n              <table style=\"width:450px;\"><tbody><tr><td>&nbsp;</td><" +
                            "/tr></tbody></table>\r\n            </div>\r\n          </div>\r\n                  <ta" +
                            "ble style=\"width:450px;\"><tr><td>&nbsp;</td></tr></table>\r\n      </div>\r\n    </td>\r\n  " +
                            "</tr></table>\r\n\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scrip" +
                            "ts/XRegExp.js\"></script> \r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3" +
                            ".0.83/scripts/shCore.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighl" +
                            "ighter-3.0.83/scripts/shAutoloader.js\"></script>\r\n<script type=\"text/javascript\" src=\".." +
                            "/lib/help.js\"></script>\r\n  \r\n\r\n\r\n\r\n\r\n\r\n", false, false), ctx);
            // Both markers come after the body and are written back to back, so nothing lies
            // between them.
            Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- BEGIN CONTENT -->", false, false), ctx);
            Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- END CONTENT -->", false, false), ctx);
        }

        /// <summary>
        /// Returns the instance itself, so a caller asking for the root keyword gets this page.
        /// </summary>
        public Asn1Codec.KeywordBase GetRootKeyWord() {
            return this;
        }

        /// <summary>
        /// Passes this page and the request context on unchanged; nothing is checked or added here.
        /// </summary>
        public void ExecMIROREL(Asn1Codec.RequestContext ctx) {
            Asn1Codec.KeywordBase.B(this, ctx);
        }

        /// <summary>
        /// The constructor assigns nothing, so Session, Payload and Tag stay null until code inside
        /// the assembly sets them.
        /// </summary>
        internal sealed class MatchPageState {

            internal Asn1Codec.TextBuilder2 Session;

            internal byte[] Payload;

            internal string Tag;

            internal MatchPageState() {
            }
        }
    }
}
