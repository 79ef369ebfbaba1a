/*
 * Produces a fixed help page for the firewall type option as HTML in the request context. Exec
 * adds a framing header when a web context is present and ctx.output.V.E() is at most 1. It then
 * writes the page body and, last, a begin marker and an end marker. The body documents a default
 * of "NONE" and a table of three proxy types with their default ports. GetRootKeyWord and
 * ExecMIROREL satisfy IMirorelPage: the page is its own root, and execution goes to KeywordBase.B.
 */
namespace MelmeTro.help.odata
{
    using System;

    internal sealed partial class CalviLia_p_FirewallType_rst : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage
    {
        public CalviLia_p_FirewallType_rst() : base(null, null, null, "*")
        {
        }
        
        protected internal override void Exec(Asn1Codec.RequestContext ctx)
        {
            Asn1Codec.WebContext sn = Asn1Codec.ContextHolder.GetWebContext();
            // Both checks gate only the header. For example, a missing web context still yields
            // the full page, just without X-Frame-Options.
            if (sn != null && ctx.output.V.E() <= 1)
            {
                Asn1Codec.ResponseWriter kod = sn.GetResponse();
                // SAMEORIGIN restricts framing of this page to pages from the same origin.
                kod.AddHeader("X-Frame-Options", "SAMEORIGIN");
            }
            // The body is three constant pieces joined at compile time. The second split falls
            // inside an href ("CalviLia_p_P" + "roxyAutoDetect.rst"), so the emitted link is
            // whole. When editing, keep both halves together or the link breaks. The table rows
            // give TUNNEL port 80, SOCKS4 port 1080 and SOCKS5 port 1080. The text links to the
            // FirewallServer, FirewallPort, FirewallUser, FirewallPassword, ProxyServer,
            // ProxyPort, ProxyAuthScheme, ProxyUser and ProxyPassword pages.
            Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n\r\n\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shCore.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shThemeDefault.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../../ui/common/css/help.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/tree.css\" />\r\n\r\n<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" id=\"whlayout\">\r\n  <tr id=\"whcontent\"> \r\n        <td height=\"100%\" id=whleftcol width=\"1%\" style=\"min-width:290px;\">        \r\n      <div id='whsizer' style='width:280px;'>\r\n            \r\n      </div>\r\n    </td>\r\n        \r\n    <td > \r\n      <div id=whiframe>        \r\n                <div id=\"wrapper\">\r\n          <div id=\"content\">\r\n            <h1 id=\"default\">Firewall Type Option</h1>\r\n\r\n\r\n\r\n\r\n<p>プロキシベースのファイアウォールで使われるプロトコル。</p>\r\n\r\n\r\n\r\n<h2>Default Value</h2>\r\n<p>\"NONE\"</p>\r\n\r\n<h2>Remarks</h2>\r\n\r\n\r\r\n<p>このプロパティは、API Server が<a href=\"CalviLia_p_FirewallServer.rst\">FirewallServer</a> プロキシ経由でトンネルトラフィックを使うためのプロトコルを指定します。デフォルトでAPI Server は、システムプロキシに接続します。この動作を無効化し次のプロキシタイプのどれかで接続するには、<a href=\"CalviLia_p_P" +
                "roxyAutoDetect.rst\">ProxyAutoDetect</a> をfalse に設定します。 \r\n\r\n<p /><center><table class='table'><tr style='display: none;'><td /><td /></tr><tr><td style=\"white-space:nowrap\"><b>Type</b>\r\n    </td><td><b>Default Port</b>\r\n  </td><td><b>Description</b>\r\n\r\n  </td></tr><tr><td style=\"white-space:nowrap\">TUNNEL\r\n    </td><td>80\r\n    </td><td>これが設定されている場合、API Server はAPIs への接続を開き、プロキシを経由して通信が行われます。 \r\n\r\n  </td></tr><tr><td style=\"white-space:nowrap\">SOCKS4\r\n    </td><td>1080\r\n    </td><td>これが設定されている場合、API Server はデータを<a href=\"CalviLia_p_FirewallServer.rst\">FirewallServer</a> および<a href=\"CalviLia_p_FirewallPort.rst\">FirewallPort</a> で指定されたSOCS 4 プロキシ経由で送信し、接続リクエストが許容されるかどうかを決定します。\r\n  </td></tr><tr><td style=\"white-space:nowrap\">SOCKS5\r\n    </td><td>1080\r\n    </td><td>これが設定されている場合、API Server はデータを<a href=\"CalviLia_p_FirewallServer.rst\">FirewallServer</a> および<a href=\"CalviLia_p_FirewallPort.rst\">FirewallPort</a> で指定されたSOCS 5 プロキシ経由で送信します。プロキシに認証が必要な場合には、<a href=\"CalviLia_p_FirewallUser.rst\">FirewallUser</a> および<a href=\"CalviLia_p_FirewallPassword.rst\">FirewallPassword</a> をプロキシが認識する認証情報に設定します。\r\n</td></tr></table></center><p /></p>\r\r\n\r\r\n<p>HTTP プロキシへの接続には、<a href=\"CalviLia_p_ProxyServer.rst\">ProxyServer</a> および<a href=\"CalviLia_p_ProxyPort.rst\">ProxyPort</a> ポートを使ってください。HTTP プロキシへの認証には、<a href=\"CalviLia_p_ProxyAuthScheme.rst\">ProxyAuthScheme</a>、<a href=\"CalviLia_p_ProxyUser.rst\">ProxyUser</a>、および<a href=\"CalviLia_p_ProxyPassword.rst\">ProxyPassword</a> を使ってください。</p>\r\r\n\r" +
                "\r\n<p>\r\n</p>\r\r\n\r\n\r\n\r\n\r\n\r\n              </p>\r\n              <table style=\"width:450px;\"><tbody><tr><td>&nbsp;</td></tr></tbody></table>\r\n            </div>\r\n          </div>\r\n                  <table style=\"width:450px;\"><tr><td>&nbsp;</td></tr></table>\r\n      </div>\r\n    </td>\r\n  </tr></table>\r\n\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/XRegExp.js\"></script> \r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shCore.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shAutoloader.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/help.js\"></script>\r\n  \r\n\r\n\r\n\r\n\r\n\r\n", false, false), ctx);
            // The markers come only after the body, begin then end, with no content between them
            // from this method.
            Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- BEGIN CONTENT -->", false, false), ctx);
            Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- END CONTENT -->", false, false), ctx);
        }
        
        public Asn1Codec.KeywordBase GetRootKeyWord()
        {
            // The page returns itself, so IMirorelPage callers asking for a root keyword get this
            // instance.
            Asn1Codec.KeywordBase pag = this;
            return pag;
        }
        
        public void ExecMIROREL(Asn1Codec.RequestContext ctx)
        {
            // All MIROREL execution is handed to KeywordBase.B, passing this page and the same
            // context.
            Asn1Codec.KeywordBase.B(this, ctx);
        }
    }
}
