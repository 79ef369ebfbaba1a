/*
 * Writes a fixed Japanese help page on hosting TLS/SSL connections with the standalone server of
 * the Windows edition. It covers enabling TLS and a port in the server options, choosing a
 * certificate with a private key, and managing the local computer's personal certificate store
 * through the management console. Exec sets a framing header first when a web context is
 * available, then writes the markup and two marker strings through PrintTagHandler.WriteOutput.
 */
using System.Collections.Generic;
using Asn1Codec;
using MelmeTro;

namespace MelmeTro.help.odata{
internal sealed class pg_servertls_rst : KeywordBase, IMirorelPage {

	/// <summary>
	/// Three null arguments and "*" go to KeywordBase. Nothing else is stored, since the class has
	/// no fields.
	/// </summary>
	public pg_servertls_rst():base(null, null, null, "*"){
		}
		protected internal override void Exec(RequestContext ctx){
		WebContext web = ContextHolder.GetCurrent();
		// The header depends on both a current web context and ctx.output.V.E() being at most 1.
		// When E() returns 3, say, only the markup is written and no header is added.
		if (web != null && ctx.output.V.E() <= 1){
			ResponseWriter response = web.GetResponse();
			// Headers belong before the body, so this step stays ahead of the WriteOutput calls.
			// SAMEORIGIN limits framing to pages of the same origin.
			response.AddHeader("X-Frame-Options", "SAMEORIGIN");
			}
	// The screenshots use img/ relative paths and the styles and scripts use ../ paths, all
	// resolved against this page's URL. The security page links here by the file name
	// pg_servertls.rst, so renaming this page breaks that link.
	PrintTagHandler.WriteOutput(new PrintTagHandler("\r\n\r\n\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shCore.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shThemeDefault.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../../ui/common/css/help.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/tree.css\" />\r\n\r\n<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" id=\"whlayout\">\r\n  <tr id=\"whcontent\"> \r\n        <td height=\"100%\" id=whleftcol width=\"1%\" style=\"min-width:290px;\">        \r\n      <div id='whsizer' style='width:280px;'>\r\n            \r\n      </div>\r\n    </td>\r\n        \r\n    <td > \r\n      <div id=whiframe>        \r\n                <div id=\"wrapper\">\r\n          <div id=\"content\">\r\n            <h1 id=\"default\"> TLS/SSL 接続のホスト</h1>\r\n\r\n\r\n\r\n\r\n\r\r\n<p>TLS/SSL は、取引先とあなたのビジネスクリティカル・ミッションクリティカルな通信の機密を保持するために使われます。この記事では、API Server のWindows エディションに同梱されている、スタンドアロンサーバーでTLS/SSL 接続をホストする方法を説明します。 </p>\r\r\n\r\r\n<p>Java エディション にTLS/SSL を配布する方法は、アプリケーションをホストするJava servlet のドキュメントを参照してください。 \r\r\n<h2>スタンドアロンサーバーでTLS/SSL を有効化</h2>\r\r\n</p>\r\r\n\r\r\n<p>TLS もしくは平文テキストでのパラレルサービスを要求する方法は、次のとおりです： <ol><li>Windows システムトレーのAPI Server のアイコンを右クリックして、［サーバーオプション］をクリックします。 </li><li>［ウェブサーバー］タブで、［TLS を有効化］を選択し、TLS を扱うポートを選択します。 </li><li>［TLS サーバー証明書］ボックスの隣のボタンをクリックし、秘密鍵証明書を選択します。これは、マシンの秘密鍵ストアに位置する秘密キー証明書です。もし、条件を満たす証明書がない場合には、［新しい証明書の作成］をクリックして、シンプルな証明書を作成してください。</li></ol>\r\n<br /><center><img src=\"img/ServerDialog.png\" align='center' border='0' hspace='10' vspace='10'/></center>\r\n\r\n保存すると、API Server はTLS のサポートを開始します。 </p>\r\r\n\r\r\n<p>\r\n\r\n\r\r\n<h2>秘密証明書の管理</h2>\r\r\n</p>\r\r\n\r\r\n<p>証明書選択ダイアログで使用可能な証明書を管理したい場合には、ローカルコンピュータの秘密証明書ストアに位置しています。Windows でこれを管理する方法は、次のとおりです： <ol><li>［実行］メニューから、［mmc］を入力してMicrosoft 管理コンソールを立ち上げます。 <br /><center><img src=\"img/RunMenu.png\" align='center' border='0' hspace='10' vspace='10'/></center>\r\n  </li><li>［ファイル］→［スナップインの追加と削除］をクリックし、コンソールに証明書のスナップインを追加します。ダイアログ上で左側の［利用できるスナップイン］テーブルから［証明書］を選択して、［追加］をクリックします。 <br /><center><img src=\"img/AddSnapIn.png\" align='center' border='0' hspace='10' vspace='10'/></center>\r\n  </li><li>ダイアログが表示されたら、［コンピューターアカウント］→［ローカルコンピューター］を選択します。 </li><li>スナップインを追加したら、［証明書（ローカルコンピューター）］→［個人］→［証明書］をクリックして、利用可能な証明書を表示します。秘密キーが利用可能な証明書には、証明書アイコンの上に鍵のアイコンが表示されます。 </li><li>ローカルディスクからストアに証明書をインポートするには、［操作］→［すべてのタスク］→［インポート］をクリックします。インポートウィザードを完了すると、証明書はAPI Serverの証明書セクションダイアログにて利用可能となります。</li></ol> \r\n</p>\r\r\n\r\n\r\n\r\n\r\n              </p>\r\n              <table style=\"width:450px;\"><tbody><tr><td>&nbsp;</td></tr></tbody></table>\r\n            </div>\r\n          </div>\r\n                  <table style=\"width:450px;\"><tr><td>&nbsp;</td></tr></table>\r\n      </div>\r\n    </td>\r\n  </tr></table>\r\n\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/XRegExp.js\"></script> \r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shCore.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shAutoloader.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/help.js\"></script>\r\n  \r\n\r\n\r\n\r\n\r\n\r\n", false, false), ctx);
		PrintTagHandler.WriteOutput(new PrintTagHandler("<! -- BEGIN CONTENT -->", false, false), ctx);
		PrintTagHandler.WriteOutput(new PrintTagHandler("<! -- END CONTENT -->", false, false), ctx);
			}
			
		/// <summary>
		/// Returns this instance, so the page serves as its own root keyword.
		/// </summary>
		public KeywordBase GetRootKeyWord(){
			return this;
			}
			
		public void ExecMIROREL(RequestContext ctx){
			// Delegates with this page and the unchanged context, since Exec itself is not public.
			KeywordBase.B(this, ctx);
			}
		}
}
