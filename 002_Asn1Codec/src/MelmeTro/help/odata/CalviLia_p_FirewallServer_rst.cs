/*
 * Writes a fixed help page for the firewall server option into the request context. Exec checks
 * for a web context and, when allowed, adds a framing header. It then writes one body string and,
 * last, a begin marker followed by an end marker. GetRootKeyWord returns the page itself, and
 * ExecMIROREL passes the page and context to KeywordBase.B. Together these let the page be driven
 * through the IMirorelPage interface.
 */
namespace MelmeTro.help.odata
{
    internal sealed class CalviLia_p_FirewallServer_rst : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage
    {
        public CalviLia_p_FirewallServer_rst() : base(null, null, null, "*")
        {
        }
        
        protected internal override void Exec(Asn1Codec.RequestContext ctx)
        {
            Asn1Codec.WebContext sn = Asn1Codec.ContextHolder.GetWebContext();
            // A null web context skips only the header step, not the page output. A
            // ctx.output.V.E() value of 2 or more skips it the same way.
            if (sn != null && ctx.output.V.E() <= 1)
            {
                Asn1Codec.ResponseWriter kod = sn.GetResponse();
                // With SAMEORIGIN, browsers refuse to render this page inside frames from other
                // origins.
                kod.AddHeader("X-Frame-Options", "SAMEORIGIN");
            }
            // The body is one constant split in source at a line break ("\r\n\r" + "\r\n<p>"). The
            // emitted text is unchanged by the split. It states a default of "" and links to the
            // FirewallType, ProxyServer and ProxyAutoDetect pages. Those relative hrefs must keep
            // matching the sibling page names.
            Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n\r\n\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shCore.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shThemeDefault.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../../ui/common/css/help.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/tree.css\" />\r\n\r\n<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" id=\"whlayout\">\r\n  <tr id=\"whcontent\"> \r\n        <td height=\"100%\" id=whleftcol width=\"1%\" style=\"min-width:290px;\">        \r\n      <div id='whsizer' style='width:280px;'>\r\n            \r\n      </div>\r\n    </td>\r\n        \r\n    <td > \r\n      <div id=whiframe>        \r\n                <div id=\"wrapper\">\r\n          <div id=\"content\">\r\n            <h1 id=\"default\">Firewall Server Option</h1>\r\n\r\n\r\n\r\n\r\n<p>プロキシベースのファイアウォールの名前もしくはIP アドレス。</p>\r\n\r\n\r\n\r\n<h2>Default Value</h2>\r\n<p>\"\"</p>\r\n\r\n<h2>Remarks</h2>\r\n\r\n\r\r\n<p>ファイアウォールトラバーサルを許容するために設定するIP アドレス、DNS 名、もしくはプロキシホスト名を指定するプロパティです。プロトコルは<a href=\"CalviLia_p_FirewallType.rst\">FirewallType</a> で指定されます。このプロパティと<u>FirewallServer</u> を使って、SOCKS 経由での接続、もしくはトンネリングが可能です。HTTP プロキシへの接続には、<a href=\"CalviLia_p_ProxyServer.rst\">ProxyServer</a> を使用します。</p>\r\r\n\r" +
                "\r\n<p>API Server はデフォルトでシステムプロキシを使うので注意してください。他のプロキシを使う場合には、<a href=\"CalviLia_p_ProxyAutoDetect.rst\">ProxyAutoDetect</a> をfalse に設定してください。\r\n</p>\r\r\n\r\n\r\n\r\n\r\n\r\n              </p>\r\n              <table style=\"width:450px;\"><tbody><tr><td>&nbsp;</td></tr></tbody></table>\r\n            </div>\r\n          </div>\r\n                  <table style=\"width:450px;\"><tr><td>&nbsp;</td></tr></table>\r\n      </div>\r\n    </td>\r\n  </tr></table>\r\n\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/XRegExp.js\"></script> \r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shCore.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shAutoloader.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/help.js\"></script>\r\n  \r\n\r\n\r\n\r\n\r\n\r\n", false, false), ctx);
            // Written after the body and in this order. Swapping the two calls would put the end
            // marker before the begin marker.
            Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- BEGIN CONTENT -->", false, false), ctx);
            Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- END CONTENT -->", false, false), ctx);
        }
        
        public Asn1Codec.KeywordBase GetRootKeyWord()
        {
            // Returning this makes the page the root of its own keyword tree for IMirorelPage
            // callers.
            Asn1Codec.KeywordBase pag = this;
            return pag;
        }
        
        public void ExecMIROREL(Asn1Codec.RequestContext ctx)
        {
            // Delegates the whole run to KeywordBase.B with this page as its first argument.
            Asn1Codec.KeywordBase.B(this, ctx);
        }
    }
}
