/*
 * Serves a static help page. Exec adds an X-Frame-Options: SAMEORIGIN header under the same guard
 * as the site's other pages. It then writes one fixed HTML block: stylesheet links, a two-column
 * layout table, a Japanese introduction linking to the getting-started, server setup, API design,
 * logs and advanced sections, and the syntax highlighter and help scripts. It closes with two
 * marker strings for the start and end of content, written back to back, so nothing appears
 * between them.
 */
using Asn1Codec;

namespace MelmeTro.help.odata
{
    /// <summary>
    /// A page whose whole body is fixed text; it has no metadata, inputs or method keywords.
    /// </summary>
    internal sealed class EvdeFen_WelviVel_rst : KeywordBase, IMirorelPage {
        public EvdeFen_WelviVel_rst() : base((string)null, (string)null, (string)null, "*") {
        }
        /// <summary>
        /// The header step runs before any PrintTagHandler call writes page text.
        /// </summary>
        protected internal override void Exec(RequestContext ctx) {
            // 0 HTTP Headersresponse_create
            WebContext webCtx = ContextHolder.GetCurrent();
            // With no current web context, or when ctx.output.V.E() returns more than 1, the
            // header is skipped and the page text is still written in full.
            if(webCtx != null && ctx.output.V.E() <= 1) {
                ResponseWriter restHeader = webCtx.GetResponse();
                // SAMEORIGIN lets only pages from the same origin show this page in a frame.
                restHeader.AddHeader("X-Frame-Options", "SAMEORIGIN");
            }
            // 25 embeddedText
            PrintTagHandler.WriteOutput(new PrintTagHandler("\r\n\r\n\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shCore.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shThemeDefault.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../../ui/common/css/help.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/tree.css\" />\r\n\r\n<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" id=\"whlayout\">\r\n  <tr id=\"whcontent\"> \r\n        <td height=\"100%\" id=whleftcol width=\"1%\" style=\"min-width:290px;\">        \r\n      <div id='whsizer' style='width:280px;'>\r\n            \r\n      </div>\r\n    </td>\r\n        \r\n    <td > \r\n      <div id=whiframe>        \r\n                <div id=\"wrapper\">\r\n          <div id=\"content\">\r\n            <h1 id=\"default\">Introduction</h1>\r\n\r\n\r\n\r\n\r\n\r\r\n<p>\r\r\n<h2>概要</h2>\r\r\n</p>\r\r\n\r\r\n<p>EvdeFen API Server アプリケーションでは、REST API をビルドしてデータベース、ファイルストア、およびバックエンドAPI にアクセスできます。</p>\r\r\n\r\r\n<p><a href=\"pg_startintromft.rst\">はじめに</a> セクションでは、サーバーの開始方法およびデータベースのAPI を生成する方法について説明します。\r\n</p>\r\r\n\r\r\n<p>API Server は、スタンドアロンアプリケーションとして、またはサーバーと統合してインストールできます。<a href=\"pg_serverintromft.rst\">サーバー設定</a> セクションでは、既存のサーバー構成上にAPI Server をインストールする方法について説明します。また、システム要件もリストします。さらに、ユーザーの管理方法およびSSL の導入方法についても説明します。 </p>\r\r\n\r\r\n<p></p>\r\r\n\r\r\n<p><a href=\"pg_apiintro.rst\">API デザイン</a> セクションでは、REST API を通じてcreate、read、update、およびdelete (CRUD) オペレーションを実行する方法を説明します。\r\nこのセクションでは、サーバーでサポートされているHTTP メソッド、サーバー応答、およびAPI への認証方法についても説明します。API Server は、すべての主要な認証スキームをサポートしています。 </p>\r\r\n\r\r\n<p>\r\n<a href=\"pg_logs.rst\">ログ</a> は利用可能なログリソースについて説明します。<a href=\"pg_rsbadv.rst\">Advanced</a> では、拡張または独自のエンティティスキーマを書いてデータのRESTful ビューを制御する方法を説明します。 \r\n</p>\r\r\n\r\n\r\n\r\n              </p>\r\n              <table style=\"width:450px;\"><tbody><tr><td>&nbsp;</td></tr></tbody></table>\r\n            </div>\r\n          </div>\r\n                  <table style=\"width:450px;\"><tr><td>&nbsp;</td></tr></table>\r\n      </div>\r\n    </td>\r\n  </tr></table>\r\n\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/XRegExp.js\"></script> \r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shCore.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shAutoloader.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/help.js\"></script>\r\n  \r\n\r\n\r\n\r\n\r\n\r\n", false, false), ctx);
            // 27 tagFromCache
            PrintTagHandler.WriteOutput(new PrintTagHandler("<! -- BEGIN CONTENT -->", false, false), ctx);
            // 29 tagFromCache
            PrintTagHandler.WriteOutput(new PrintTagHandler("<! -- END CONTENT -->", false, false), ctx);
        }
        /// <summary>
        /// The page is its own root keyword, so no separate root object is built.
        /// </summary>
        public KeywordBase GetRootKeyWord() {
            return this;
        }
        /// <summary>
        /// Hands this page and the request context to KeywordBase.B; the page body itself is
        /// written by the Exec override.
        /// </summary>
        public void ExecMIROREL(RequestContext ctx) {
            KeywordBase.B(this, ctx);
        }
    }
}
