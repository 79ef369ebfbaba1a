/*
 * Writes a fixed Japanese help page on installing the API Server in Tomcat. It covers deploying
 * the WAR by copying it or through the management console, assigning the admin role in
 * tomcat-users.xml, and granting data-directory access before a restart. Exec may add one response
 * header, then writes page markup and two marker strings in order through
 * PrintTagHandler.WriteOutput on the same context.
 */
using System.Collections.Generic;
using Asn1Codec;
using MelmeTro;

namespace MelmeTro.help.odata{
internal sealed class pg_servertomcatmft_rst : KeywordBase, IMirorelPage {

	/// <summary>
	/// Passes three nulls and "*" to KeywordBase; the class keeps no fields.
	/// </summary>
	public pg_servertomcatmft_rst():base(null, null, null, "*"){
		}
		protected internal override void Exec(RequestContext ctx){
		// When GetCurrent returns null there is no response to add a header to, so that step is
		// skipped while the markup is still written through ctx.
		WebContext web = ContextHolder.GetCurrent();
		// With a context present, an E() result of 0 or 1 adds the header and any larger value
		// skips it.
		if (web != null && ctx.output.V.E() <= 1){
			ResponseWriter response = web.GetResponse();
			// This is set ahead of the body writes, since headers added after output starts may
			// not be sent. SAMEORIGIN confines framing to the same origin.
			response.AddHeader("X-Frame-Options", "SAMEORIGIN");
			}
	// Angle brackets in the XML sample are escaped as &lt; and &gt; so the browser shows them as
	// text instead of reading them as tags.
	PrintTagHandler.WriteOutput(new PrintTagHandler("\r\n\r\n\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shCore.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shThemeDefault.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../../ui/common/css/help.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/tree.css\" />\r\n\r\n<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" id=\"whlayout\">\r\n  <tr id=\"whcontent\"> \r\n        <td height=\"100%\" id=whleftcol width=\"1%\" style=\"min-width:290px;\">        \r\n      <div id='whsizer' style='width:280px;'>\r\n            \r\n      </div>\r\n    </td>\r\n        \r\n    <td > \r\n      <div id=whiframe>        \r\n                <div id=\"wrapper\">\r\n          <div id=\"content\">\r\n            <h1 id=\"default\"> Tomcat での設定</h1>\r\n\r\n\r\n\r\n\r\n\r\r\n<p>次の手順で、Tomcat にアプリケーションをインストールできます。 \r\r\n<h2>WAR の配布</h2>\r\r\n</p>\r\r\n\r\r\n<p>Tomcat にWAR を配布するにはいくつかのオプションがあります。 <ul><li>Webapps フォルダにWAR ファイルをコピーする。</li><li>Tomcat の管理コンソールの中でWAR の配布を行う。Tomcat のドキュメントには、この方法のさらに詳しい説明があります。</li></ul>\r\n\r\r\n<h2>Tomcat ユーザーにCData API Server へのアクセスを許容</h2>\r\r\n</p>\r\r\n\r\r\n<p>API Server の管理者となる人に、\"evdefen_admin\"ロールをアサインします。Tomcat のデフォルトのユーザーレルムを使用している場合は、tomcat-user.xml ファイルを編集することで、これらのロールを追加することができます。CATALINA_BASE/conf/tomcat-users.xml.次の例では、管理ユーザーは、API Server への管理アクセスのために必要なロールを与えられています。 \r\n<br/><pre lang=\"xml\">&lt;user name=\"admin\" password=\"admin\" roles=\"evdefen_admin,admin-gui,manager-gui,manager-status,manager-script,manager-jmx\" /&gt;</pre>\r\n\r\n\r\r\n<h2>データディレクトリ権限の設定</h2>\r\r\n</p>\r\r\n\r\r\n<p>Java servlet container を実行するプロセスのユーザーに、データディレクトリへの読み/書きのアクセス権限を許可： <ul><li>Windows:C:\\ProgramData\\EvdeFen\\apiserver\\ </li><li>Unix or Mac OS X: ~/evdefen/apiserver/</li></ul>\r\n</p>\r\r\n\r\r\n<p>Tomcat サーバーを再起動して、変更を反映します。これでAPI Server にログインすることができます。 \r\n</p>\r\r\n\r\n\r\n\r\n\r\n              </p>\r\n              <table style=\"width:450px;\"><tbody><tr><td>&nbsp;</td></tr></tbody></table>\r\n            </div>\r\n          </div>\r\n                  <table style=\"width:450px;\"><tr><td>&nbsp;</td></tr></table>\r\n      </div>\r\n    </td>\r\n  </tr></table>\r\n\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/XRegExp.js\"></script> \r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shCore.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shAutoloader.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/help.js\"></script>\r\n  \r\n\r\n\r\n\r\n\r\n\r\n", false, false), ctx);
		// Both markers are written after the full page, including its closing tags and scripts, so
		// they mark no region of content.
		PrintTagHandler.WriteOutput(new PrintTagHandler("<! -- BEGIN CONTENT -->", false, false), ctx);
		PrintTagHandler.WriteOutput(new PrintTagHandler("<! -- END CONTENT -->", false, false), ctx);
			}
			
		/// <summary>
		/// Returns the page itself as its root keyword.
		/// </summary>
		public KeywordBase GetRootKeyWord(){
			return this;
			}
			
		/// <summary>
		/// Runs through KeywordBase.B, like the other help pages.
		/// </summary>
		public void ExecMIROREL(RequestContext ctx){
			KeywordBase.B(this, ctx);
			}
		}
}
