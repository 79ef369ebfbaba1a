/*
 * Writes the help page for the mirorel:break keyword as HTML into the request output. Exec first
 * adds an X-Frame-Options header when a current web context exists and ctx.output.V.E() is at most
 * 1. It then writes one prebuilt HTML block through PrintTagHandler, followed by BEGIN and END
 * content markers with nothing between them. ExecMIROREL hands the page to KeywordBase.B, and
 * GetRootKeyWord gives back the page itself. The class also holds a generic helper that returns a
 * DSA key's exported parameters.
 */
#pragma warning disable

using Asn1Codec;

namespace MelmeTro.help.odata{
    /// <summary>
    /// Help page for mirorel:break, which ends an mirorel:call or mirorel:enum loop, or the whole script when
    /// used outside those keywords.
    /// </summary>
    internal sealed partial class pg_RSBbreak_rst : KeywordBase, IMirorelPage {

        /// <summary>
        /// Passes three nulls and "*" to KeywordBase; the class declares no fields, so every
        /// instance writes the same text.
        /// </summary>
        public  pg_RSBbreak_rst() : base(null,null,null,"*")  {

        }

        /// <summary>
        /// Writes the page into ctx; the header step runs before any body text is written.
        /// </summary>
        protected internal override void Exec(RequestContext ctx) {

            WebContext webctx = ContextHolder.GetCurrent();
            // Both tests must pass: with no web context, or with ctx.output.V.E() returning 2 or
            // more, the header is skipped and the page is still written in full.
            if(webctx != null && ctx.output.V.E() <= 1) {
               ResponseWriter r = webctx.GetResponse();
               r.AddHeader("X-Frame-Options", "SAMEORIGIN"); //Prevent clickjacking
            }

            // In the sample the brackets are escaped as \\[ so the help shows them as written, and
            // the markup uses &lt; and &gt;, so the code is displayed instead of run. The loop
            // stops when _index equals 2, which lists two of the three attributes.
            PrintTagHandler.WriteOutput(new PrintTagHandler("\r\n\r\n\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shCore.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shThemeDefault.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../../ui/common/css/help.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/tree.css\" />\r\n\r\n<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" id=\"whlayout\">\r\n  <tr id=\"whcontent\"> \r\n        <td height=\"100%\" id=whleftcol width=\"1%\" style=\"min-width:290px;\">        \r\n      <div id='whsizer' style='width:280px;'>\r\n            \r\n      </div>\r\n    </td>\r\n        \r\n    <td > \r\n      <div id=whiframe>        \r\n                <div id=\"wrapper\">\r\n          <div id=\"content\">\r\n            <h1 id=\"default\">mirorel:break</h1>\r\n\r\n\r\n\r\n\r\n\r\r\n<p><a href=\"pg_RSBbreak.rst\">mirorel:break</a> キーワードは、<a href=\"pg_RSBcall.rst\">mirorel:call</a>、もしくは<a href=\"pg_RSBenum.rst\">mirorel:enum</a> の反復を終了するために使われます。他のRSBScript キーワードのスコープ外で使われた場合には、スクリプト全体を終了するために使うこともできます。</p>\r\r\n\r\r\n<p>\r\r\n<h2>パラメータ</h2>\r\r\n</p>\r\r\n\r\r\n<p>None\r\n</p>\r\r\n\r\r\n<p>\r\r\n<h2>アトリビュートの制御</h2>\r\r\n</p>\r\r\n\r\r\n<p>None</p>\r\r\n\r\r\n<p>\r\r\n<h2>サンプル</h2>\r\r\n</p>\r\r\n\r\r\n<p><a href=\"pg_RSBenum.rst\">mirorel:enum</a> から出る。次の例では、foo アイテムの最初の2つのアトリビュートをリストします：\r\n<br/><pre lang=\"xml\">&lt;mirorel:set attr=\"foo.attr1\" value=\"value1\"/&gt;\r\n&lt;mirorel:set attr=\"foo.attr2\" value=\"value2\"/&gt;\r\n&lt;mirorel:set attr=\"foo.attr3\" value=\"value3\"/&gt;\r\n\r\n&lt;mirorel:enum item=\"foo\"&gt;\r\n\\[_index\\]: \\[_attr\\] has the value \\[_value\\]. \r\n&lt;mirorel:equals attr=\"_index\" value=\"2\"&gt; \r\n&lt;mirorel:break/&gt;\r\n&lt;/mirorel:equals&gt;\r\n&lt;/mirorel:enum&gt;</pre>\r\n</p>\r\r\n\r\r\n<p>\r\r\n<h2>参照</h2>\r\r\n</p>\r\r\n\r\r\n<p><ul><li><a href=\"pg_RSBcontinue.rst\">mirorel:continue</a>:次のアイテムに続く。</li><li><a href=\"pg_RSBenum.rst\">mirorel:enum</a>:アイテムの値、リスト、レンジ、もしくは複数の値を持つアトリビュートをループする。</li><li><a href=\"pg_RSBcall.rst\">mirorel:call</a>:オペレーションにより返されたアイテムのループ。</li></ul>\r\n</p>\r\r\n\r\n\r\n\r\n\r\n              </p>\r\n              <table style=\"width:450px;\"><tbody><tr><td>&nbsp;</td></tr></tbody></table>\r\n            </div>\r\n          </div>\r\n                  <table style=\"width:450px;\"><tr><td>&nbsp;</td></tr></table>\r\n      </div>\r\n    </td>\r\n  </tr></table>\r\n\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/XRegExp.js\"></script> \r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shCore.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shAutoloader.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/help.js\"></script>\r\n  \r\n\r\n\r\n\r\n\r\n\r\n", false, false), ctx);
            // The markers go out in two separate calls after the main block, so the output ends
            // with them back to back and no text between them.
            PrintTagHandler.WriteOutput(new PrintTagHandler("<! -- BEGIN CONTENT -->", false, false), ctx);

            PrintTagHandler.WriteOutput(new PrintTagHandler("<! -- END CONTENT -->", false, false), ctx);

        }

        /// <summary>
        /// Returns this instance, so the page acts as its own root keyword.
        /// </summary>
        public KeywordBase GetRootKeyWord() {
          return this;
        }

        public void ExecMIROREL(RequestContext ctx) {
          KeywordBase.B(this, ctx);
        }

        /// <summary>
        /// The T0 constraint accepts any DSA subclass without a cast; the result is whatever
        /// dsa.ExportParameters gives for includePrivateParameters, where true also asks for the
        /// private value X and throws a CryptographicException if the key holds only a public part.
        /// </summary>
        internal static System.Security.Cryptography.DSAParameters ExportDsaParameters<T0>(T0 dsa, bool includePrivateParameters, short key1, int key2) where T0 : System.Security.Cryptography.DSA {
          return dsa.ExportParameters(includePrivateParameters);
        }

#pragma warning restore
    }
}
