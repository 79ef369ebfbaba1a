/*
 * Renders the fixed introduction help page as a single HTML string. Exec first adds an
 * X-Frame-Options header when a current web context exists. It then hands the page markup and two
 * marker strings to PrintTagHandler.WriteOutput, in that order, with the request's ctx. The class
 * keeps no state, so every call writes the same text. GetRootKeyWord and ExecMIROREL fulfil
 * IMirorelPage: the first returns the page object itself and the second passes it with ctx to
 * KeywordBase.B.
 */
namespace MelmeTro.help.odata {
    using System.Collections;
    using System.Web;
    using System.Security.Principal;
    using System.Web.SessionState;
    
    
    internal sealed partial class default_rst : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage {
        
        /// <summary>
        /// Passes three nulls and "*" to KeywordBase, the same arguments every help page class here
        /// uses; nothing is set up per instance.
        /// </summary>
        public default_rst() :                 base(null, null, null, "*") {
        }
        
        /// <summary>
        /// The header step runs ahead of every write, since HTTP headers precede the body, and the
        /// page body is written before the BEGIN and END markers.
        /// </summary>
        protected internal override void Exec(Asn1Codec.RequestContext ctx) {
            Asn1Codec.WebContext page = Asn1Codec.ContextHolder.GetCurrent();
            Asn1Codec.ResponseWriter response;
            // The empty branch is taken when no WebContext is current or ctx.output.V.E() exceeds
            // 1. For example, a context with a value of 1 gets the header, while a value of 2
            // skips it.
            if (((page == null) 
                        || (ctx.output.V.E() > 1))) {
            }
            else {
                response = page.GetResponse();
                // SAMEORIGIN tells browsers to allow this page to be framed only by pages of the
                // same origin.
                response.AddHeader("X-Frame-Options", "SAMEORIGIN");
            }
            // One concatenated literal, so the \r\r\n runs and blank lines are emitted verbatim.
            // The stylesheet and script hrefs are relative (../lib, ../../ui) and resolve against
            // this page's URL, so they only load while the page stays at this depth. Topic links
            // such as pg_apiintro.rst name sibling pages, so renaming a page means editing these
            // hrefs.
            Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(
                "\r\n\r\n\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shCore.css\" />\r\n" +
                "<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shThemeDefault.css\" />\r\n" +
                "<link rel=\"stylesheet\" type=\"text/css\" href=\"../../ui/common/css/help.css\" />\r\n" +
                "<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/tree.css\" />\r\n\r\n" +
                "<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" id=\"whlayout\">\r\n" +
                "  <tr id=\"whcontent\"> \r\n" +
                "        <td height=\"100%\" id=whleftcol width=\"1%\" style=\"min-width:290px;\">        \r\n" +
                "      <div id='whsizer' style='width:280px;'>\r\n" +
                "            \r\n" +
                "      </div>\r\n" +
                "    </td>\r\n" +
                "        \r\n" +
                "    <td > \r\n" +
                "      <div id=whiframe>        \r\n" +
                "                <div id=\"wrapper\">\r\n" +
                "          <div id=\"content\">\r\n" +
                "            <h1 id=\"default\">Introduction</h1>\r\n\r\n\r\n\r\n\r\n" +
                "\r\r\n<p>\r\r\n<h2>概要</h2>\r\r\n</p>\r\r\n\r\r\n" +
                "<p>EvdeFen API Server アプリケーションでは、REST API をビルドしてデータベース、ファイルストア、およびバックエンドAPI にアクセスできます。</p>\r\r\n\r\r\n" +
                "<p><a href=\"pg_startintromft.rst\">はじめに</a> セクションでは、サーバーの開始方法およびデータベースのAPI を生成する方法について説明します。\r\n</p>\r\r\n\r\r\n" +
                "<p>API Server は、スタンドアロンアプリケーションとして、またはサーバーと統合してインストールできます。<a href=\"pg_serverintromft.rst\">サーバー設定</a> セクションでは、既存のサーバー構成上にAPI Server をインストールする方法について説明します。また、システム要件もリストします。さらに、ユーザーの管理方法およびSSL の導入方法についても説明します。 </p>\r\r\n\r\r\n" +
                "<p></p>\r\r\n\r\r\n" +
                "<p><a href=\"pg_apiintro.rst\">API デザイン</a> セクションでは、REST API を通じてcreate、read、update、およびdelete (CRUD) オペレーションを実行する方法を説明します。\r\n" +
                "このセクションでは、サーバーでサポートされているHTTP メソッド、サーバー応答、およびAPI への認証方法についても説明します。API Server は、すべての主要な認証スキームをサポートしています。 </p>\r\r\n\r\r\n" +
                "<p>\r\n<a href=\"pg_logs.rst\">ログ</a> は利用可能なログリソースについて説明します。<a href=\"pg_rsbadv.rst\">Advanced</a> では、拡張または独自のエンティティスキーマを書いてデータのRESTful ビューを制御する方法を説明します。 \r\n</p>\r\r\n" +
                "\r\n\r\n\r\n" +
                "              </p>\r\n" +
                "              <table style=\"width:450px;\"><tbody><tr><td>&nbsp;</td></tr></tbody></table>\r\n" +
                "            </div>\r\n" +
                "          </div>\r\n" +
                "                  <table style=\"width:450px;\"><tr><td>&nbsp;</td></tr></table>\r\n" +
                "      </div>\r\n" +
                "    </td>\r\n" +
                "  </tr></table>\r\n\r\n" +
                "<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/XRegExp.js\"></script> \r\n" +
                "<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shCore.js\"></script>\r\n" +
                "<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shAutoloader.js\"></script>\r\n" +
                "<script type=\"text/javascript\" src=\"../lib/help.js\"></script>\r\n" +
                "  \r\n\r\n\r\n\r\n\r\n\r\n", false, false), ctx);
            // Both markers follow the page body, written back to back with the same ctx, so
            // anything inserted between these two calls lands between them in the output.
            Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- BEGIN CONTENT -->", false, false), ctx);
            Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- END CONTENT -->", false, false), ctx);
        }
        
        /// <summary>
        /// Returns the page object itself; the local variable adds nothing beyond that.
        /// </summary>
        public Asn1Codec.KeywordBase GetRootKeyWord() {
            Asn1Codec.KeywordBase root;
            root = this;
            return root;
        }
        
        /// <summary>
        /// Forwards this page and ctx unchanged to KeywordBase.B.
        /// </summary>
        public void ExecMIROREL(Asn1Codec.RequestContext ctx) {
            Asn1Codec.KeywordBase.B(this, ctx);
        }
    }
}
