/*
 * Renders a static Japanese help page for IIS 8 and 8.5 covering the new web application, folder
 * permissions, enabling the Application Initialization feature, setting the pool to AlwaysRunning
 * with a zero idle timeout, and turning on Preload Enabled. Exec conditionally adds an
 * X-Frame-Options header and then streams the page literal and two marker strings through
 * PrintTagHandler.WriteOutput. GetRootKeyWord and ExecMIROREL expose the page through
 * IMirorelPage, the latter by passing itself to KeywordBase.B. The nested FunctionCache only
 * groups two string-keyed function tables with a loaded flag.
 */
namespace MelmeTro.help.odata {
    using System.Web;
    using System.Collections.Generic;
    using EvdeFen.Sql;
    using MelmeTro;
    using Asn1Codec;

    /// <summary>
    /// Keyword type that corresponds to the static text of the RST file
    /// </summary>
    internal sealed partial class pg_serveriis8dot5_rst : KeywordBase, IMirorelPage {
        /// <summary>
        /// The base constructor receives three nulls and "*"; nothing else is set up here.
        /// </summary>
        public pg_serveriis8dot5_rst() : 
                base((string)null, (string)null, (string)null, @"*") {
        }
        /// <summary>
        /// The header step runs before any output, and the body is written in the same way whether
        /// or not a header was added.
        /// </summary>
        protected internal override void Exec(RequestContext ctx) {
            // When ContextHolder.J() returns null, the header is skipped, since there is no
            // response to add it to.
            WebContext auxWebServer = ContextHolder.J();
            ResponseWriter auxWebResponse;
            // The header is added only when a web context exists and ctx.output.V.E() is at most
            // 1, so a result of 0 or 1 adds it and 2 or more does not.
            if (((auxWebServer != null) 
                        && (ctx.output.V.E() <= 1))) {
                auxWebResponse = auxWebServer.GetResponse();
                // SAMEORIGIN lets browsers frame this page only from a page of the same origin.
                auxWebResponse.AddHeader("X-Frame-Options", "SAMEORIGIN");
            }
            // Besides the instructions, the literal carries the shared help shell: four relative
            // stylesheet links, the two-column whlayout table, the troubleshooting link and four
            // relative script includes. Because these paths are relative, they only resolve while
            // the page keeps its place in the help folder tree.
            PrintTagHandler.WriteOutput(new PrintTagHandler("\r\n\r\n\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shCore.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shThemeDefault.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../../ui/common/css/help.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/tree.css\" />\r\n\r\n<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" id=\"whlayout\">\r\n  <tr id=\"whcontent\"> \r\n        <td height=\"100%\" id=whleftcol width=\"1%\" style=\"min-width:290px;\">        \r\n      <div id='whsizer' style='width:280px;'>\r\n            \r\n      </div>\r\n    </td>\r\n        \r\n    <td > \r\n      <div id=whiframe>        \r\n                <div id=\"wrapper\">\r\n          <div id=\"content\">\r\n            <h1 id=\"default\"> IIS 8 および8.5</h1>\r\n\r\n\r\n\r\n\r\n\r\r\n<p>このセクションでは、EvdeFen API Server Web アプリケーションをIIS 8.5 （Windows 7 もしくはWindows Server 2012 R2）、もしくはIIS 8 （Windoes server 2012、およびWindows 9）で設定する方法を説明します。 \r\r\n<h2>新しいWeb アプリケーションの作成</h2>\r\r\n</p>\r\r\n\r\r\n<p>ウェブサイトでAPI Server をホスト <ol><li>IIS マネージャーで、［接続］パネルの中でサーバーのノードを開きます。 </li><li>サイトノードを開き、ウェブサイトを右クリックして、［アプリケーションの追加］をクリックします。このチュートリアルでは、デフォルトウェブサイトを使用します。 </li><li>［アプリケーションの追加］ダイアログが表示されたら、以下の情報を入力します。 <p /><center><table class='table'><tr style='display: none;'><td /><td /></tr><tr><td style=\"white-space:nowrap\">エイリアス</td><td>アプリケーション名、例えば\"evdefen\"。 </td></tr><tr><td style=\"white-space:nowrap\">アプリケーションプール</td><td>API Server に関連するアプリケーションプール。このチュートリアルでは、\"DefaultAppPool\"を使用します。 </td></tr><tr><td style=\"white-space:nowrap\">物理パス</td><td>API Server がインストールされているディレクトリのwww ディレクトリパス。このディレクトリのデフォルトの位置は、C:\\Program Files\\EvdeFen\\EvdeFen API Server\\www です。</td></tr></table></center><p /></li></ol>\r\n\r\n\r\r\n<h2>権限の設定</h2>\r\r\n</p>\r\r\n\r\r\n<p>API Server は、インストールディレクトリに位置する、www フォルダにアクセスできる必要があります。API Server に関連するアプリケーションプールへのアクセスの許容： <ol><li>フォルダを右クリックして、［プロパティ］をクリックします。［セキュリティ］タブで［編集］→［追加］をクリックします。 </li><li>［選択するオブジェクト名を入力してください］ボックスに、以下を入力します：IIS AppPool\\<i>your-application-pool</i>.例：IIS AppPool\\DefaultAppPool </li><li>アプリケーションプールアイデンティティが、次の権限を持っていることを確認します： \r\r\n<p><ul><li>Read </li><li>Write </li><li>Modify </li><li>Read &amp; Execute </li><li>List Folder Contents</li></ul></p>\r\r\n</li></ol></p>\r\r\n\r\r\n<p><i>Note</i>:アプリケーションプールへのアクセスの許容にはコマンドラインを使うこともできます。例： \r\n<br/><pre lang=\"\">icacls \"www\" /grant \"IIS APPPOOL\\DefaultAppPool\":(OI)(M)</pre></p>\r\r\n\r\r\n<p>\r\r\n<h2>アプリケーションプロセスのアンローディングの防止</h2>\r\r\n</p>\r\r\n\r\r\n<p>IIS は、アイドルタイムアウト超過、アプリケーションプールのリソース使用が高すぎる場合など、Web アプリケーションをいくつかの理由でシャットダウンすることがあります。これにより、アプリケーションでバックグラウンドタスクを止めてしまうことがあります。次の設定を変更することで、API Serverアプリケーションを常時実行しておくことができます： <ol><li>\r\r\n<p>オプションのApplication Initialization 機能の有効化。</p>\r\r\n\r\n\r\r\n<p>Windows Server 2012 および、Windows Server 2012 R2 では、［サーバーマネージャー］を開き、［ダッシュボード］→［クイックスタート］→［役割と機能の追加］をクリックします。［役割と機能の追加］ウィザードが表示されます。［サーバーの役割］のステップで、［Web サーバー(IIS)］→［アプリケーション開発］→［Application Initialization］をクリックします。</p>\r\r\n\r\n\r\r\n<p>Windows 8 では、コントロールパネルを開いて、［プログラムと機能］→［Windows の機能の有効化または無効化］をクリックします。［インターネットインフォメーションサービス］→［World Wide Web サービス］→［アプリケーション開発機能］→［Application Initialization］をクリックします。</p>\r\r\n</li><li>IIS マネージャーで、［接続］ペインの中でアプリケーションプールをクリックします。 </li><li>ワークスペースで、アプリケーションプールを右クリックし、［詳細設定］をクリックします。 </li><li>\r\r\n<p>全般設定の、［開始モード］を\"AlwaysRunning\" に設定します。プロセスモデル設定では、アイドルタイムアウトを0 に設定します。</p>\r\r\n\r\n\r\r\n<p>IIS 8 を使用している場合、全般設定の［自動的に開始］がtrue に設定されていることを確認してください。 </p>\r\r\n</li><li>［接続］ペインで、API Server に関連しているWeb アプリケーションを右クリックし、［アプリケーションの管理］→［詳細設定］をクリックします。［Prelad Enabled］メニューで、True を選択します。</li></ol>\r\n\r\n\r\r\n<h2>設定の確認</h2>\r\r\n</p>\r\r\n\r\r\n<p>アプリケーションを開くには、http://localhost/evdefen から入れます。エラーが出ている場合には、<a href=\"pg_iistrouble.rst\">トラブルシューティング</a> を参照してください。\r\n</p>\r\r\n\r\n\r\n\r\n\r\n              </p>\r\n              <table style=\"width:450px;\"><tbody><tr><td>&nbsp;</td></tr></tbody></table>\r\n            </div>\r\n          </div>\r\n                  <table style=\"width:450px;\"><tr><td>&nbsp;</td></tr></table>\r\n      </div>\r\n    </td>\r\n  </tr></table>\r\n\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/XRegExp.js\"></script> \r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shCore.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shAutoloader.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/help.js\"></script>\r\n  \r\n\r\n\r\n\r\n\r\n\r\n", false, false), ctx);
            // Both markers follow the body directly, with the END marker immediately after the
            // BEGIN marker.
            PrintTagHandler.WriteOutput(new PrintTagHandler(@"<! -- BEGIN CONTENT -->", false, false), ctx);
            PrintTagHandler.WriteOutput(new PrintTagHandler(@"<! -- END CONTENT -->", false, false), ctx);
        }
        /// <summary>
        /// Returns this object, so the page is its own root keyword.
        /// </summary>
        public KeywordBase GetRootKeyWord() {
            return this;
        }
        /// <summary>
        /// Rendering through this entry point goes via KeywordBase.B, with this instance and the
        /// incoming ctx.
        /// </summary>
        public void ExecMIROREL(RequestContext ctx) {
            KeywordBase.B(this, ctx);
        }
        /// <summary>
        /// Holds two string-keyed IFunction tables and a flag. The constructor sets nothing, so a
        /// fresh instance has both tables null and isLoaded false until the fields are assigned.
        /// </summary>
        internal sealed class FunctionCache {
            internal TypedHashtable<string, IFunction> primaryFunctions;
            internal TypedHashtable<string, IFunction> secondaryFunctions;
            /// <summary>
            /// Starts false and is not changed anywhere in this class.
            /// </summary>
            internal bool isLoaded;
            internal FunctionCache() {
            }
        }
    }
}
