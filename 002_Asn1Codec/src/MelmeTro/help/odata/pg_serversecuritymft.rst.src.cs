/*
 * Writes a fixed Japanese help page of security guidance for the API Server, covering TLS,
 * password storage, process privileges and firewall rules. Exec adds an X-Frame-Options header
 * when a web context is current and a check on ctx.output passes. It then writes one block of page
 * markup and two marker strings, in that order, through PrintTagHandler.WriteOutput. The page
 * links by relative file name to the page rendered by pg_servertls_rst and to a sibling page for
 * IIS.
 */
using System.Collections.Generic;
using Asn1Codec;
using MelmeTro;

namespace MelmeTro.help.odata{
internal sealed class pg_serversecuritymft_rst : KeywordBase, IMirorelPage {

	/// <summary>
	/// The base receives three nulls and "*". This class declares no fields of its own, so every
	/// value Exec uses comes from ctx, ContextHolder or literals.
	/// </summary>
	public pg_serversecuritymft_rst():base(null, null, null, "*"){
		}
		protected internal override void Exec(RequestContext ctx){
		// A null result means there is no current web context. The header is then skipped, but the
		// markup is still written through ctx, so the page renders either way.
		WebContext web = ContextHolder.GetCurrent();
		// For example, E() returning 1 adds the header, while returning 2 leaves headers
		// untouched.
		if (web != null && ctx.output.V.E() <= 1){
			ResponseWriter response = web.GetResponse();
			response.AddHeader("X-Frame-Options", "SAMEORIGIN");
			}
	// The links pg_servertls.rst and pg_serveriistls.rst are relative to this page's directory, so
	// renaming or moving either target page breaks them. The script tags sit at the end of the
	// markup, after the content they follow.
	PrintTagHandler.WriteOutput(new PrintTagHandler("\r\n\r\n\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shCore.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shThemeDefault.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../../ui/common/css/help.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/tree.css\" />\r\n\r\n<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" id=\"whlayout\">\r\n  <tr id=\"whcontent\"> \r\n        <td height=\"100%\" id=whleftcol width=\"1%\" style=\"min-width:290px;\">        \r\n      <div id='whsizer' style='width:280px;'>\r\n            \r\n      </div>\r\n    </td>\r\n        \r\n    <td > \r\n      <div id=whiframe>        \r\n                <div id=\"wrapper\">\r\n          <div id=\"content\">\r\n            <h1 id=\"default\"> セキュリティ対策</h1>\r\n\r\n\r\n\r\n\r\n\r\r\n<p>このセクションでは、API Server をインストールおよび設定する際のセキュリティ対策について説明します。セキュリティは、システムをまたいでデータにアクセスする場合に、管理者の大きな懸念です。API Server は、安全に保管されていなければならないセンシティブな情報を保管、変更、およびアクセスします。センシティブな情報に対して、最高レベルのセキュリティを維持するために、API Server を配布する前に対応するセキュリティガイドラインに従ってください。 </p>\r\r\n\r\r\n<p>\r\r\n<h2>SSL/TLS</h2>\r\r\n</p>\r\r\n\r\r\n<p>\r\nSSL/TLS はクライアントとサーバー間の通信チャネルを暗号化します。このプロトコルは、公開キー、秘密キーでの暗号化により、データの機密性、真正性、および完全性を保護します。追加で、電子証明書の使用により、TLS はクライアント/サーバーの本人確認のファシリティを提供します。 </p>\r\r\n\r\r\n<p>サーバーでTLS を有効化するには、次の案内からお客様の環境に合致するものをお選びください。 </p>\r\r\n\r\r\n<p>\r\r\n<h3>Windows</h3>\r\r\n</p>\r\r\n\r\r\n<p>スタンドアロンサーバーを使う場合には、<a href=\"pg_servertls.rst\">TLS/SSL 接続のホスト</a> を参照してください。IIS を使う場合には、<a href=\"pg_serveriistls.rst\">TLS/SSL 接続のホスト</a> を参照してください。 </p>\r\r\n\r\r\n<p>\r\r\n<h3>Java</h3>\r\r\n</p>\r\r\n\r\r\n<p>\r\nTLS を有効化する方法は、API Server をホストするJava servlet のドキュメントを参照してください。 </p>\r\r\n\r\r\n<p>\r\r\n<h2>セキュアなパスワード</h2>\r\r\n</p>\r\r\n\r\r\n<p>\r\n強いパスワードのベストプラクティスは、お客様のウェブサーバーのドキュメントを参照してください。多くのウェブサーバーはパスワードハッシュをパスワードとは別にストアするオプションがあります。これはパスワードが強ければ、よりセキュリティが高いオプションです。 </p>\r\r\n\r\r\n<p>組み込まれたウェブサーバーは、www フォルダ内のWeb.Config ファイルに、パスワードを平文テキストで保管します。ユーザーパスワードハッシュを別の場所に保管する方法については、ASP.NET のドキュメントを参照してください。 </p>\r\r\n\r\r\n<p>\r\r\n<h2>プロセスの権限</h2>\r\r\n</p>\r\r\n\r\r\n<p>\r\nウェブサーバープロセスが実行されるユーザーおよびロールのベストプラクティスについては、ウェブサーバーのドキュメントを参照してください。 </p>\r\r\n\r\r\n<p>組み込まれたウェブサーバーは安全に暗号化された接続のためのTLS 証明書の設定には、管理者権限が必要です。実行しているユーザーアカウントは、サービスとして実行してサービスが実行されるユーザーアカウントを変更することで変更することができます。別の方法として、アプリケーションをIIS でホストして任意のアカウントでサーバーを実行することができます。 </p>\r\r\n\r\r\n<p>\r\r\n<h2>ファイアウォール</h2>\r\r\n</p>\r\r\n\r\r\n<p>\r\nアプリケーションに自社ネットワーク外からのアクセスを許容しなければならない場合、マシンへの通信がセキュアな方法でアクセスされるためにネットワーク担当者にファイアーウォールが設定されているかを相談する必要があります。特定のIP アドレスにアクセスを制限することや、ファイアーウォールにサーバーへのアクセスを制限する他のフィルタをかけることができます。 \r\n</p>\r\r\n\r\n\r\n\r\n\r\n              </p>\r\n              <table style=\"width:450px;\"><tbody><tr><td>&nbsp;</td></tr></tbody></table>\r\n            </div>\r\n          </div>\r\n                  <table style=\"width:450px;\"><tr><td>&nbsp;</td></tr></table>\r\n      </div>\r\n    </td>\r\n  </tr></table>\r\n\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/XRegExp.js\"></script> \r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shCore.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shAutoloader.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/help.js\"></script>\r\n  \r\n\r\n\r\n\r\n\r\n\r\n", false, false), ctx);
		PrintTagHandler.WriteOutput(new PrintTagHandler("<! -- BEGIN CONTENT -->", false, false), ctx);
		// This is written last, after the whole page, so the marker pair encloses nothing.
		PrintTagHandler.WriteOutput(new PrintTagHandler("<! -- END CONTENT -->", false, false), ctx);
			}
			
		/// <summary>
		/// The page is its own root: callers asking for the root keyword get this instance.
		/// </summary>
		public KeywordBase GetRootKeyWord(){
			return this;
			}
			
		/// <summary>
		/// Goes through KeywordBase.B, so any handling that method applies around Exec
		/// applies here as well.
		/// </summary>
		public void ExecMIROREL(RequestContext ctx){
			KeywordBase.B(this, ctx);
			}
		}
}
