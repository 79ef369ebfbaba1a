/*
 * Serves a fixed Japanese help page on hosting the API Server under IIS 7 and 7.5: creating the
 * web application, granting the application pool access to the www folder, keeping the process
 * loaded, and checking the result. Exec may first add a framing header, then writes the whole page
 * as one HTML literal followed by two marker strings, all through PrintTagHandler.WriteOutput into
 * the given RequestContext. ExecMIROREL hands this instance and the context to KeywordBase.B, and
 * the class holds no fields of its own.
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
    internal sealed partial class pg_serveriis7dot5_rst : KeywordBase, IMirorelPage {
        /// <summary>
        /// Passes three null strings and the literal "*" to the KeywordBase constructor and adds no
        /// setup of its own.
        /// </summary>
        public pg_serveriis7dot5_rst() : 
                base((string)null, (string)null, (string)null, @"*") {
        }
        /// <summary>
        /// The order is fixed: the header is decided before any page content is written, then the
        /// body, then the two markers.
        /// </summary>
        protected internal override void Exec(RequestContext ctx) {
            // A null result here skips the header, but the body below is still written.
            WebContext auxWebServer = ContextHolder.J();
            ResponseWriter auxWebResponse;
            // Both conditions must hold: a web context exists and ctx.output.V.E() yields 1 or
            // less. For a result of 2 or more, no header is added and rendering goes on unchanged.
            if (((auxWebServer != null) 
                        && (ctx.output.V.E() <= 1))) {
                auxWebResponse = auxWebServer.GetResponse();
                // With SAMEORIGIN, browsers show this page inside a frame only when the framing
                // page comes from the same origin.
                auxWebResponse.AddHeader("X-Frame-Options", "SAMEORIGIN");
            }
            // The literal holds the complete page: stylesheet links, the whlayout table with an
            // empty left sizer column, the instructions, a link to pg_iistrouble.rst, and the
            // script includes. Every stylesheet, script and page link is relative, so each
            // resolves against the URL this page is served from.
            PrintTagHandler.WriteOutput(new PrintTagHandler("\r\n\r\n\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shCore.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shThemeDefault.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../../ui/common/css/help.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/tree.css\" />\r\n\r\n<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" id=\"whlayout\">\r\n  <tr id=\"whcontent\"> \r\n        <td height=\"100%\" id=whleftcol width=\"1%\" style=\"min-width:290px;\">        \r\n      <div id='whsizer' style='width:280px;'>\r\n            \r\n      </div>\r\n    </td>\r\n        \r\n    <td > \r\n      <div id=whiframe>        \r\n                <div id=\"wrapper\">\r\n          <div id=\"content\">\r\n            <h1 id=\"default\"> IIS 7 および7.5</h1>\r\n\r\n\r\n\r\n\r\n\r\r\n<p>このセクションでは、API Server をIIS 7.5 （Windows 7 もしくはWindows Server 2008 R2）、もしくはIIS 7 （Windoes Vista もしくはWindows Server 2008）で設定する方法を説明します。 \r\r\n<h2>新しいWeb アプリケーションの作成</h2>\r\r\n</p>\r\r\n\r\r\n<p>ウェブサイトでAPI Server をホスト <ol><li>IIS マネージャーで、［接続］パネルの中でサーバーのノードを開きます。 </li><li>サイトノードを開き、ウェブサイトを右クリックして、［アプリケーションの追加］をクリックします。このチュートリアルでは、デフォルトウェブサイトを使用します。 </li><li>［アプリケーションの追加］ダイアログが表示されたら、以下の情報を入力します。 <p /><center><table class='table'><tr style='display: none;'><td /><td /></tr><tr><td style=\"white-space:nowrap\">エイリアス</td><td>アプリケーション名、例えば\"evdefen\"。 </td></tr><tr><td style=\"white-space:nowrap\">アプリケーションプール</td><td>API Server に関連するアプリケーションプール。このチュートリアルでは、\"DefaultAppPool\"を使用します。 </td></tr><tr><td style=\"white-space:nowrap\">物理パス</td><td>API Server がインストールされているディレクトリのwww ディレクトリパス。このディレクトリのデフォルトの位置は、C:\\Program Files\\EvdeFen\\EvdeFen API Server\\www です。</td></tr></table></center><p /></li></ol>\r\n\r\n\r\r\n<h2>権限の設定</h2>\r\r\n</p>\r\r\n\r\r\n<p>API Server は、インストールディレクトリに位置する、www フォルダにアクセスできる必要があります。API Server に関連するアプリケーションプールへのアクセスの許容： <ol><li>フォルダを右クリックして、［プロパティ］をクリックします。［セキュリティ］タブで［編集］→［追加］をクリックします。 </li><li>［選択するオブジェクト名を入力してください］ボックスに、以下を入力します：IIS AppPool\\<i>your-application-pool</i>.例：IIS AppPool\\DefaultAppPool</li><li>アプリケーションプールアイデンティティが、次の権限を持っていることを確認します： \r\r\n<p>    <ul><li>Modify </li><li>Read &amp; Execute </li><li>List Folder Contents </li><li>Read </li><li>Write\r\n    </li></ul></p>\r\r\n</li></ol></p>\r\r\n\r\r\n<p><i>Note</i>:アプリケーションプールへのアクセスの許容にはコマンドラインを使うこともできます。例： \r\n<br/><pre lang=\"\">icacls \"www\" /grant \"IIS APPPOOL\\DefaultAppPool\":(OI)(M)</pre></p>\r\r\n\r\r\n<p>\r\r\n<h2>アプリケーションプロセスのアンローディングの防止</h2>\r\r\n\r\n</p>\r\r\n\r\r\n<p>IIS は、アイドルタイムアウト超過、アプリケーションプールのリソース使用が高すぎる場合など、Web アプリケーションをいくつかの理由でシャットダウンすることがあります。これにより、バックグラウンドタスクを止めてしまうことがあります。 </p>\r\r\n\r\r\n<p>IIS 7 はWeb アプリケーションを常時実行しておく設定をサポートしていません。アプリケーションプールが常時実行していて、バックグラウンドタスクが発生できる状態を保つことを保証するためには、繰り返しアプリケーションにHTTP リクエストを発行するスクリプトを設定しなければなりません。 </p>\r\r\n\r\r\n<p>IIS 7.5 では、次の設定を変更することで、アプリケーションを常時実行しておくことができます： <ol><li>IIS 7.5 のアプリケーション Initialization Extension をインストール。http://www.iis.net/download/ApplicationInitialization からダウンロードすることができます。</li><li>IIS マネージャーで、［接続］パネルの中でアプリケーションプールをクリックします。 </li><li>ワークスペースで、アプリケーションプールを右クリックし、［詳細設定］をクリックします。 </li><li>全般設定では、［自動的に開始］がtrue に設定されていることを確認してください。プロセスモデル設定では、アイドルタイムアウトを0 に設定します。 </li><li>C:\\Windows\\System32\\inetsrv\\config\\ に位置するApplicationHost.config ファイルのアプリケーションプールエントリーの設定をAdd <i>開始モード=\"AlwaysRunning\"</i> and <i>autoStart=\"True\"</i> 適切な&lt;applicationPools&gt; に変更します。例： \r\n<br/><pre lang=\"\">  &lt;applicationPools&gt;\r\n    &lt;add name=\"DefaultAppPool\" managedRuntimeVersion=\"v4.0\" startMode=\"AlwaysRunning\" autoStart=\"true\"/&gt;\r\n  &lt;/applicationPools&gt;</pre></li><li>ApplicationHost.config に、API Server と関連する&lt;application&gt; エレメントのpreloadEnabled attribute を追加します。アプリケーションノードは、サイトノードの子エレメントです。 \r\n<br/><pre lang=\"\">&lt;sites&gt;\r\n&lt;site name=\"Default Web Site\" id=\"1\"&gt;\r\n  &lt;application path=\"/evdefen\" applicationPool=\"DefaultAppPool\"  preloadEnabled=\"true\"&gt;\r\n  \r\n  ...\r\n  </pre></li></ol>\r\n\r\n\r\r\n<h2>設定の確認</h2>\r\r\n</p>\r\r\n\r\r\n<p>アプリケーションを開くには、http://localhost/evdefen から入れます。エラーが出ている場合には、<a href=\"pg_iistrouble.rst\">トラブルシューティング</a> を参照してください。\r\n</p>\r\r\n\r\n\r\n\r\n\r\n              </p>\r\n              <table style=\"width:450px;\"><tbody><tr><td>&nbsp;</td></tr></tbody></table>\r\n            </div>\r\n          </div>\r\n                  <table style=\"width:450px;\"><tr><td>&nbsp;</td></tr></table>\r\n      </div>\r\n    </td>\r\n  </tr></table>\r\n\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/XRegExp.js\"></script> \r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shCore.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shAutoloader.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/help.js\"></script>\r\n  \r\n\r\n\r\n\r\n\r\n\r\n", false, false), ctx);
            // The BEGIN and END markers come after the body and are written back to back, so
            // nothing lands between them.
            PrintTagHandler.WriteOutput(new PrintTagHandler(@"<! -- BEGIN CONTENT -->", false, false), ctx);
            PrintTagHandler.WriteOutput(new PrintTagHandler(@"<! -- END CONTENT -->", false, false), ctx);
        }
        /// <summary>
        /// Hands back the page object itself as its root keyword, not a wrapper or child.
        /// </summary>
        public KeywordBase GetRootKeyWord() {
            return this;
        }
        /// <summary>
        /// Goes through KeywordBase.B with this instance and the same ctx, instead of calling Exec
        /// directly.
        /// </summary>
        public void ExecMIROREL(RequestContext ctx) {
            KeywordBase.B(this, ctx);
        }
    }
}
