/*
 * Writes a static help page with an advanced overview of the API server as HTML into the request
 * output. Its Japanese text says a wizard on the resources tab builds an API from database tables
 * and that resources are defined in editable text-based schemas. It adds that custom schemas can
 * expose files and backend services, such as XML, as REST APIs. Exec follows the same steps as the
 * other help pages: the conditional header, then the HTML block.
 */
#pragma warning disable

using Asn1Codec;

namespace MelmeTro.help.odata{
    /// <summary>
    /// Unlike the other pages, this class is not partial, so its whole body is this declaration.
    /// </summary>
    internal sealed class pg_rsbadv_rst : KeywordBase, IMirorelPage {

        public  pg_rsbadv_rst() : base(null,null,null,"*")  {

        }

        protected internal override void Exec(RequestContext ctx) {

            WebContext webctx = ContextHolder.GetCurrent();
            // The header needs both a non-null web context and ctx.output.V.E() of 1 or below.
            if(webctx != null && ctx.output.V.E() <= 1) {
               ResponseWriter r = webctx.GetResponse();
               r.AddHeader("X-Frame-Options", "SAMEORIGIN"); //Prevent clickjacking
            }

            // The page heading is English while the paragraphs are Japanese.
            PrintTagHandler.WriteOutput(new PrintTagHandler("\r\n\r\n\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shCore.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shThemeDefault.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../../ui/common/css/help.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/tree.css\" />\r\n\r\n<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" id=\"whlayout\">\r\n  <tr id=\"whcontent\"> \r\n        <td height=\"100%\" id=whleftcol width=\"1%\" style=\"min-width:290px;\">        \r\n      <div id='whsizer' style='width:280px;'>\r\n            \r\n      </div>\r\n    </td>\r\n        \r\n    <td > \r\n      <div id=whiframe>        \r\n                <div id=\"wrapper\">\r\n          <div id=\"content\">\r\n            <h1 id=\"default\">Advanced</h1>\r\n\r\n\r\n\r\n\r\n\r\r\n<p>EvdeFen API Server は、データベースのテーブルをベースにAPI を生成するウィザードを含みます。ウィザードは、リソースタブからアクセスできます。多くのデータベースがサポートされています。 </p>\r\r\n\r\r\n<p>API のリソースは、容易に拡張が可能なテキストベースのスキーマで定義されます。スキーマを編集するには、リソースタブのテーブル内の編集ボタンをクリックします。 </p>\r\r\n\r\r\n<p>また、ファイルおよびバックエンドサービスをREST API として公開するために自身でスキーマを書くことができます。例えば、XML をウェブサービスとして公開することができます。  </p>\r\r\n\r\n\r\n\r\n\r\n              </p>\r\n              <table style=\"width:450px;\"><tbody><tr><td>&nbsp;</td></tr></tbody></table>\r\n            </div>\r\n          </div>\r\n                  <table style=\"width:450px;\"><tr><td>&nbsp;</td></tr></table>\r\n      </div>\r\n    </td>\r\n  </tr></table>\r\n\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/XRegExp.js\"></script> \r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shCore.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shAutoloader.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/help.js\"></script>\r\n  \r\n\r\n\r\n\r\n\r\n\r\n", false, false), ctx);
            PrintTagHandler.WriteOutput(new PrintTagHandler("<! -- BEGIN CONTENT -->", false, false), ctx);

            // The END marker is the final write; the two markers enclose nothing.
            PrintTagHandler.WriteOutput(new PrintTagHandler("<! -- END CONTENT -->", false, false), ctx);

        }

        public KeywordBase GetRootKeyWord() {
          return this;
        }

        /// <summary>
        /// Hands this page and ctx to KeywordBase.B.
        /// </summary>
        public void ExecMIROREL(RequestContext ctx) {
          KeywordBase.B(this, ctx);
        }
    }
}
