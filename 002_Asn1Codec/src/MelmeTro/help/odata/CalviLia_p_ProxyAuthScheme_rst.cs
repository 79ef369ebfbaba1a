/*
 * Emits the help page for the ProxyAuthScheme option. Exec conditionally sets a header that
 * restricts framing to the same origin, writes the page as one constant HTML string, and appends
 * two marker strings. The class also exposes itself as root keyword and forwards its alternative
 * entry point to KeywordBase.B. Unlike the Logfile and Other pages, this class is not declared
 * partial.
 */
namespace MelmeTro.help.odata {
    using System;
    using MelmeTro;
    using Asn1Codec;

    internal sealed class CalviLia_p_ProxyAuthScheme_rst : KeywordBase, IMirorelPage {
        public CalviLia_p_ProxyAuthScheme_rst() : base(null, null, null, "*") {}
        protected internal override void Exec(RequestContext ctx) {
            WebContext webContext = ContextHolder.GetCurrent();
            // The && short-circuits, so ctx.output.V.E() is evaluated only when a web context
            // exists. A null context skips the header without that call being made.
            if ((webContext != null) && ctx.output.V.E() <= 1)
                webContext.GetResponse().AddHeader("X-Frame-Options", "SAMEORIGIN");

            // The markup states BASIC as the default and lists four scheme values: BASIC, DIGEST,
            // NEGOTIATE and PROPRIETARY. It links to the ProxyServer, ProxyPort, ProxyAutoDetect,
            // ProxyUser, ProxyPassword and FirewallType pages by relative href, so a changed
            // target name must be edited by hand inside this string.
            PrintTagHandler.WriteOutput(new PrintTagHandler("\r\n\r\n\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shCore.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shThemeDefault.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../../ui/common/css/help.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/tree.css\" />\r\n\r\n<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" id=\"whlayout\">\r\n  <tr id=\"whcontent\"> \r\n        <td height=\"100%\" id=whleftcol width=\"1%\" style=\"min-width:290px;\">        \r\n      <div id='whsizer' style='width:280px;'>\r\n            \r\n      </div>\r\n    </td>\r\n        \r\n    <td > \r\n      <div id=whiframe>        \r\n                <div id=\"wrapper\">\r\n          <div id=\"content\">\r\n            <h1 id=\"default\">Proxy Auth Scheme Option</h1>\r\n\r\n\r\n\r\n\r\n<p>ProxyServer プロキシへの認証で使われる認証タイプ。</p>\r\n\r\n\r\n\r\n<h2>Default Value</h2>\r\n<p>\"BASIC\"</p>\r\n\r\n<h2>Remarks</h2>\r\n\r\n\r\r\n<p>この値は、<a href=\"CalviLia_p_ProxyServer.rst\">ProxyServer</a> および<a href=\"CalviLia_p_ProxyPort.rst\">ProxyPort</a> で指定されるHTTP プロキシに認証するために使われる認証タイプを指定します。 </p>\r\r\n\r\r\n<p>API Server は、デフォルトでsystem proxy settings を使い、追加での設定が不要です。他のプロキシへの接続をする場合には、<a href=\"CalviLia_p_ProxyServer.rst\">ProxyServer</a> および<a href=\"CalviLia_p_ProxyPort.rst\">ProxyPort</a> に加え、<a href=\"CalviLia_p_ProxyAutoDetect.rst\">ProxyAutoDetect</a> をfalse に設定します。認証するには、<u>ProxyAuthScheme</u> を設定し、必要な場合には<a href=\"CalviLia_p_ProxyUser.rst\">ProxyUser</a> および<a href=\"CalviLia_p_ProxyPassword.rst\">ProxyPassword</a> を設定します。</p>\r\r\n\r\r\n<p>認証タイプは、次のどれかになります。\r\n<ul><li>BASIC：API Server はHTTP BASIC 認証を行います。</li><li>DIGEST：API Server はHTTP DIGEST 認証を行います。</li><li>NEGOTIATE：API Server は認証において有効なプロトコルに応じて、NTLM もしくはKereros トークンを取得します。 </li><li>PROPRIETARY：API Server はNTLM もしくはKerberos トークンを発行しません。このトークンを、HTTP リクエストのAuthorization ヘッダーに含める必要があります。</li></ul>\r\nSOCKS 5 認証のような他の認証タイプを使用するには、<a href=\"CalviLia_p_FirewallType.rst\">FirewallType</a> を参照してください。\r\n</p>\r\r\n\r\n\r\n\r\n\r\n\r\n              </p>\r\n              <table style=\"width:450px;\"><tbody><tr><td>&nbsp;</td></tr></tbody></table>\r\n            </div>\r\n          </div>\r\n                  <table style=\"width:450px;\"><tr><td>&nbsp;</td></tr></table>\r\n      </div>\r\n    </td>\r\n  </tr></table>\r\n\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/XRegExp.js\"></script> \r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shCore.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shAutoloader.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/help.js\"></script>\r\n  \r\n\r\n\r\n\r\n\r\n\r\n", false, false), ctx);
            // The markers are written after the closing script tags, one directly after the other.
            PrintTagHandler.WriteOutput(new PrintTagHandler("<! -- BEGIN CONTENT -->", false, false), ctx);
            PrintTagHandler.WriteOutput(new PrintTagHandler("<! -- END CONTENT -->", false, false), ctx);
        }

        public KeywordBase GetRootKeyWord() {
            return this;
        }

        public void ExecMIROREL(RequestContext ctx) {
            // Nothing else runs here. The page and context go to KeywordBase.B unchanged, so this
            // entry point's behaviour depends entirely on that call.
            KeywordBase.B(this,ctx);
        }

    }
}
