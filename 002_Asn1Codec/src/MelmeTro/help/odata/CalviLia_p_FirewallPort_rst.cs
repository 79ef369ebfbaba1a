/*
 * Serves a fixed help page for the firewall port option by writing HTML into the request context.
 * Exec first sets a framing header if a web context exists, then writes the page body, then two
 * marker strings. GetRootKeyWord and ExecMIROREL expose the page through IMirorelPage, and
 * ExecMIROREL hands this page and the context to KeywordBase.B.
 */
namespace MelmeTro.help.odata
{
    internal sealed partial class CalviLia_p_FirewallPort_rst : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage
    {
        public CalviLia_p_FirewallPort_rst() : base(null, null, null, "*")
        {
        }
        
        protected internal override void Exec(Asn1Codec.RequestContext ctx)
        {
            Asn1Codec.WebContext sn = Asn1Codec.ContextHolder.GetWebContext();
            // The header is added only when both conditions hold. With no web context, or with
            // ctx.output.V.E() above 1, the headers are left alone, but the body below is still
            // written.
            if (sn != null && ctx.output.V.E() <= 1)
            {
                Asn1Codec.ResponseWriter kod = sn.GetResponse();
                // SAMEORIGIN lets browsers show this page in a frame only when the framing page
                // comes from the same origin.
                kod.AddHeader("X-Frame-Options", "SAMEORIGIN");
            }
            // The two + pieces are constants joined at compile time, so the whole page goes out in
            // one write. It carries the default value "" and links to the FirewallServer and
            // FirewallType pages. Edits to either piece change the emitted HTML directly.
            Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n\r\n\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shCore.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shThemeDefault.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../../ui/common/css/help.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/tree.css\" />\r\n\r\n<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" id=\"whlayout\">\r\n  <tr id=\"whcontent\"> \r\n        <td height=\"100%\" id=whleftcol width=\"1%\" style=\"min-width:290px;\">        \r\n      <div id='whsizer' style='width:280px;'>\r\n            \r\n      </div>\r\n    </td>\r\n        \r\n    <td > \r\n      <div id=whiframe>        \r\n                <div id=\"wrapper\">\r\n          <div id=\"content\">\r\n            <h1 id=\"default\">Firewall Port Option</h1>\r\n\r\n\r\n\r\n\r\n<p>プロキシベースのファイアウォールのTCP ポート。</p>\r\n\r\n\r\n\r\n<h2>Default Value</h2>\r\n<p>\"\"</p>\r\n\r\n<h2>Remarks</h2>\r\n\r\n\r\r\n<p>ファイアウォールトラバーサルを許容するために設定するプロキシベースのファイアウォールのTCP ポート。名前もしくはIP アドレスを指定するには、<a href=\"CalviLia_p_FirewallServer.rst\">FirewallServer</a> を使います。<a href=\"CalviLia_p_FirewallType.rst\">FirewallType</a> でプロトコルを指定します。\r\n</p>\r\r\n\r\n\r\n\r\n\r\n\r\n              </p>\r\n              <table style=\"width:450px;\">" +
                "<tbody><tr><td>&nbsp;</td></tr></tbody></table>\r\n            </div>\r\n          </div>\r\n                  <table style=\"width:450px;\"><tr><td>&nbsp;</td></tr></table>\r\n      </div>\r\n    </td>\r\n  </tr></table>\r\n\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/XRegExp.js\"></script> \r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shCore.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shAutoloader.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/help.js\"></script>\r\n  \r\n\r\n\r\n\r\n\r\n\r\n", false, false), ctx);
            // Both markers follow the body, begin first. This method puts nothing between them.
            Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- BEGIN CONTENT -->", false, false), ctx);
            Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- END CONTENT -->", false, false), ctx);
        }
        
        public Asn1Codec.KeywordBase GetRootKeyWord()
        {
            // The page is its own root keyword, so callers get this same instance back.
            Asn1Codec.KeywordBase pag = this;
            return pag;
        }
        
        public void ExecMIROREL(Asn1Codec.RequestContext ctx)
        {
            Asn1Codec.KeywordBase.B(this, ctx);
        }
    }
}
