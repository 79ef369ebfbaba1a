/*
 * Renders the fixed operations help page, whose body is a table linking each operation name to its
 * own topic page. Exec adds an X-Frame-Options header when a current web context exists and
 * ctx.output.V.E() is at most 1. It then writes the page markup, followed by the BEGIN and END
 * marker strings, each through PrintTagHandler.WriteOutput with the same ctx. No state is kept
 * between calls, so every request receives identical text. GetRootKeyWord returns the page itself,
 * and ExecMIROREL passes it with ctx to KeywordBase.B.
 */
namespace MelmeTro.help.odata {
    using System.Collections;
    using System.Web;
    using System.Security.Principal;
    using System.Web.SessionState;
    
    
    /// <summary>
    /// Has no fields; everything the page produces comes from the literal Exec writes and the
    /// conditional header.
    /// </summary>
    internal sealed class pg_allops_rst : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage {
        
        /// <summary>
        /// Same base arguments as the other help pages here: three nulls and "*".
        /// </summary>
        public pg_allops_rst() :                 base(null, null, null, "*") {
        }
        
        /// <summary>
        /// Header first, then body, then markers; HTTP headers precede the body, so the header step
        /// must stay ahead of the first write.
        /// </summary>
        protected internal override void Exec(Asn1Codec.RequestContext ctx) {
            Asn1Codec.WebContext page = Asn1Codec.ContextHolder.GetCurrent();
            Asn1Codec.ResponseWriter response;
            // The empty branch is taken when no WebContext is current or ctx.output.V.E() exceeds
            // 1. With a context present, a value of 1 adds the header and a value of 2 does not.
            if (((page == null) 
                        || (ctx.output.V.E() > 1))) {
            }
            else {
                response = page.GetResponse();
                // SAMEORIGIN restricts framing of this page to pages of the same origin.
                response.AddHeader("X-Frame-Options", "SAMEORIGIN");
            }
            // The 27 operation rows are sorted by name, ignoring case: db before file before xml,
            // and within a group, for example, xmlClose, xmlDOMGet, xmlDOMSearch, xmlGet. New rows
            // belong in their sorted place. Each href is pg_op- plus the lower-cased name plus
            // .rst, so dbListSPsParameters links to pg_op-dblistspsparameters.rst; renaming an
            // operation means changing both. The rows follow a hidden two-cell row and a bold
            // header row, and every visible row ends in a blank third cell. The ../lib and
            // ../../ui hrefs resolve against this page's URL.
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
                "            <h1 id=\"default\"> オペレーション</h1>\r\n\r\n\r\n\r\n\r\n" +
                "\r\r\n<p>EvdeFen API Server の操作で、さまざまなデータソースからREST サービスを作成することができます。\r\n\r\n" +
                "<p /><center><table class='table'><tr style='display: none;'><td /><td /></tr>" +
                "<tr><td style=\"white-space:nowrap\"><b>オペレーション名</b></td><td><b>説明</b></td><td>  </td></tr>" +
                "<tr><td style=\"white-space:nowrap\"><a href=\"pg_op-dbbegintransaction.rst\">dbBeginTransaction</a></td><td>トランザクションの開始</td><td>  </td></tr>" +
                "<tr><td style=\"white-space:nowrap\"><a href=\"pg_op-dbcall.rst\">dbCall</a></td><td>データベースでストアドプロシージャを実行。</td><td>  </td></tr>" +
                "<tr><td style=\"white-space:nowrap\"><a href=\"pg_op-dbendtransaction.rst\">dbEndTransaction</a></td><td>トランザクションをコミット、またはロールバック。</td><td>  </td></tr>" +
                "<tr><td style=\"white-space:nowrap\"><a href=\"pg_op-dblistcolumns.rst\">dbListColumns</a></td><td>テーブル、もしくはビューのカラムをリスト。</td><td>  </td></tr>" +
                "<tr><td style=\"white-space:nowrap\"><a href=\"pg_op-dblistsps.rst\">dbListSPs</a></td><td>データベースのストアドプロシージャをリスト。</td><td>  </td></tr>" +
                "<tr><td style=\"white-space:nowrap\"><a href=\"pg_op-dblistspsparameters.rst\">dbListSPsParameters</a></td><td>データベースのストアドプロシージャのパラメータをリスト。</td><td>  </td></tr>" +
                "<tr><td style=\"white-space:nowrap\"><a href=\"pg_op-dblisttables.rst\">dbListTables</a></td><td>データベースのテーブルをリスト。</td><td>  </td></tr>" +
                "<tr><td style=\"white-space:nowrap\"><a href=\"pg_op-dblistviews.rst\">dbListViews</a></td><td>データベースのビューをリスト。</td><td>  </td></tr>" +
                "<tr><td style=\"white-space:nowrap\"><a href=\"pg_op-dbnonquery.rst\">dbNonQuery</a></td><td>データベースに対してクエリを実行。</td><td>  </td></tr>" +
                "<tr><td style=\"white-space:nowrap\"><a href=\"pg_op-dbquery.rst\">dbQuery</a></td><td>データベースに対してクエリを実行。</td><td>  </td></tr>" +
                "<tr><td style=\"white-space:nowrap\"><a href=\"pg_op-dbtestconnection.rst\">dbTestConnection</a></td><td>接続のテスト。</td><td>  </td></tr>" +
                "<tr><td style=\"white-space:nowrap\"><a href=\"pg_op-filecopy.rst\">fileCopy</a></td><td>指定されたパスへのファイル、もしくはディレクトリの移動。</td><td>  </td></tr>" +
                "<tr><td style=\"white-space:nowrap\"><a href=\"pg_op-filecreate.rst\">fileCreate</a></td><td>テキストファイルの作成、オプションでファイルへの書き込み。</td><td>  </td></tr>" +
                "<tr><td style=\"white-space:nowrap\"><a href=\"pg_op-filedelete.rst\">fileDelete</a></td><td>ファイル、もしくはディレクトリの削除。</td><td>  </td></tr>" +
                "<tr><td style=\"white-space:nowrap\"><a href=\"pg_op-filelistdir.rst\">fileListDir</a></td><td>指定されたパスにあるファイルおよびディレクトリのリスト。</td><td>  </td></tr>" +
                "<tr><td style=\"white-space:nowrap\"><a href=\"pg_op-filemakedir.rst\">fileMakeDir</a></td><td>パスに指定されたディレクトリの作成。</td><td>  </td></tr>" +
                "<tr><td style=\"white-space:nowrap\"><a href=\"pg_op-filemove.rst\">fileMove</a></td><td>指定されたパスへのファイル、もしくはディレクトリの移動。</td><td>  </td></tr>" +
                "<tr><td style=\"white-space:nowrap\"><a href=\"pg_op-fileread.rst\">fileRead</a></td><td>テキストファイルを読み、データを排出。</td><td>  </td></tr>" +
                "<tr><td style=\"white-space:nowrap\"><a href=\"pg_op-filereadline.rst\">fileReadLine</a></td><td>テキストファイルを読み、データを排出。</td><td>  </td></tr>" +
                "<tr><td style=\"white-space:nowrap\"><a href=\"pg_op-filereceive.rst\">fileReceive</a></td><td>リクエストからファイルを受け取り。</td><td>  </td></tr>" +
                "<tr><td style=\"white-space:nowrap\"><a href=\"pg_op-filewrite.rst\">fileWrite</a></td><td>ファイルにエンコードされたデータを書き込み。</td><td>  </td></tr>" +
                "<tr><td style=\"white-space:nowrap\"><a href=\"pg_op-xmlclose.rst\">xmlClose</a></td><td>XML ドキュメントの読み書きの中止。</td><td>  </td></tr>" +
                "<tr><td style=\"white-space:nowrap\"><a href=\"pg_op-xmldomget.rst\">xmlDOMGet</a></td><td>XML ドキュメントから値をGet。</td><td>  </td></tr>" +
                "<tr><td style=\"white-space:nowrap\"><a href=\"pg_op-xmldomsearch.rst\">xmlDOMSearch</a></td><td>XML ドキュメントからループ。</td><td>  </td></tr>" +
                "<tr><td style=\"white-space:nowrap\"><a href=\"pg_op-xmlget.rst\">xmlGet</a></td><td>指定されたURI を使ってXML ファイルをGET、PUT、もしくはPOST。</td><td>  </td></tr>" +
                "<tr><td style=\"white-space:nowrap\"><a href=\"pg_op-xmlopen.rst\">xmlOpen</a></td><td>XML ドキュメントの読み書きを開始。</td><td>  </td></tr>" +
                "<tr><td style=\"white-space:nowrap\"><a href=\"pg_op-xmlput.rst\">xmlPut</a></td><td>XML ドキュメントに値をPut。</td><td></td></tr>" +
                "</table></center><p /></p>\r\r\n" +
                "\r\n\r\n\r\n\r\n" +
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
            // Markers are written after the whole page body, back to back with the same ctx;
            // nothing is emitted between them.
            Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- BEGIN CONTENT -->", false, false), ctx);
            Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- END CONTENT -->", false, false), ctx);
        }
        
        /// <summary>
        /// Returns the page object itself.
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
