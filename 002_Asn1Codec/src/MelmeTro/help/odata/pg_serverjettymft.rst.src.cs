/*
 * Writes a fixed Japanese help page on deploying the API Server to Jetty: placing the WAR in
 * webapps, adding an admin role to a user in realm.properties, defining a HashLoginService realm
 * and opening the data directory to the servlet process. Exec first sets a framing header when it
 * can, then writes all markup through PrintTagHandler.WriteOutput on the caller's RequestContext.
 * ExecMIROREL is the public route into Exec.
 */
using System.Collections.Generic;
using Asn1Codec;
using MelmeTro;

namespace MelmeTro.help.odata{
internal sealed partial class pg_serverjettymft_rst : KeywordBase, IMirorelPage {

	public pg_serverjettymft_rst():base(null, null, null, "*"){
		}
		protected internal override void Exec(RequestContext ctx){
		WebContext web = ContextHolder.GetCurrent();
		// Both tests must pass for the header. With a current web context, a ctx.output.V.E()
		// result of 0 or 1 adds it and 2 or more skips it, yet the page body below is written in
		// every case.
		if (web != null && ctx.output.V.E() <= 1){
			ResponseWriter response = web.GetResponse();
			// This runs before any WriteOutput call, since a header set after the response body
			// has begun may no longer be sent. SAMEORIGIN lets browsers frame the page only from
			// pages of the same origin.
			response.AddHeader("X-Frame-Options", "SAMEORIGIN");
			}
	// Paths such as ../lib and ../../ui/common/css resolve against the page URL, so they break if
	// the page is served from a different directory depth. The XML sample's brackets are written
	// as entities.
	PrintTagHandler.WriteOutput(new PrintTagHandler("\r\n\r\n\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shCore.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shThemeDefault.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../../ui/common/css/help.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/tree.css\" />\r\n\r\n<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" id=\"whlayout\">\r\n  <tr id=\"whcontent\"> \r\n        <td height=\"100%\" id=whleftcol width=\"1%\" style=\"min-width:290px;\">        \r\n      <div id='whsizer' style='width:280px;'>\r\n            \r\n      </div>\r\n    </td>\r\n        \r\n    <td > \r\n      <div id=whiframe>        \r\n                <div id=\"wrapper\">\r\n          <div id=\"content\">\r\n            <h1 id=\"default\"> Jetty での設定</h1>\r\n\r\n\r\n\r\n\r\n\r\r\n<p>次の手順で、Jetty にWeb アプリケーションをインストールできます。 \r\r\n<h2>WAR の配布</h2>\r\r\n</p>\r\r\n\r\r\n<p>Jetty のwebapps フォルダに.war をコピーすることができます。 \r\r\n<h2>Jetty ユーザーにアクセスを許可する</h2>\r\r\n</p>\r\r\n\r\r\n<p>Jetty を開始する前に、Jetty ユーザーに\"evdefen_admin\" ロールをアサインすることで、API Server へのアクセスを許容します。例えば、JETTY_HOME/etc/realm.properties ファイルを開くことで、管理ユーザーにこのロールを追加することができます。ユーザーのプロパティはパスワードとユーザーロールによって作られています。例： <br/><pre lang=\"java\">admin: test,server-administrator,content-administrator,admin,user,evdefen_admin</pre>\r\n\r\n\r\r\n<h2>Java リルムのログインサービスの設定</h2>\r\r\n</p>\r\r\n\r\r\n<p>また、API Server へのログインサービスの設定を\"EvdeFenRealm\" という名前で行わなれければなりません。以下は、HashLoginService の例です： \r\n<br/><pre lang=\"xml\">&lt;Call name=\"addBean\"&gt;\r\n  &lt;Arg&gt;\r\n    &lt;New class=\"org.eclipse.jetty.security.HashLoginService\"&gt;\r\n      &lt;Set name=\"name\"&gt;EvdeFenRealm&lt;/Set&gt;\r\n      &lt;Set name=\"config\"&gt;&lt;Property name=\"jetty.home\" default=\".\"/&gt;/etc/realm.properties&lt;/Set&gt;\r\n      &lt;Set name=\"refreshInterval\"&gt;0&lt;/Set&gt;\r\n    &lt;/New&gt;\r\n  &lt;/Arg&gt;\r\n&lt;/Call&gt;</pre>\r\n\r\n\r\r\n<h2>データディレクトリ権限の設定</h2>\r\r\n</p>\r\r\n\r\r\n<p>Java servlet container を実行するプロセスのユーザーに、データディレクトリへの読み/書きのアクセス権限を許可： <ul><li>Windows:C:\\ProgramData\\EvdeFen\\apiserver\\ </li><li>Unix or Mac OS X: ~/evdefen/apiserver/</li></ul></p>\r\r\n\r\r\n<p>サーバーを再起動して、API Server にログインします。 \r\n</p>\r\r\n\r\n\r\n\r\n\r\n              </p>\r\n              <table style=\"width:450px;\"><tbody><tr><td>&nbsp;</td></tr></tbody></table>\r\n            </div>\r\n          </div>\r\n                  <table style=\"width:450px;\"><tr><td>&nbsp;</td></tr></table>\r\n      </div>\r\n    </td>\r\n  </tr></table>\r\n\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/XRegExp.js\"></script> \r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shCore.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shAutoloader.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/help.js\"></script>\r\n  \r\n\r\n\r\n\r\n\r\n\r\n", false, false), ctx);
		// These markers follow the closing table and scripts with nothing between them, so they
		// frame no content.
		PrintTagHandler.WriteOutput(new PrintTagHandler("<! -- BEGIN CONTENT -->", false, false), ctx);
		PrintTagHandler.WriteOutput(new PrintTagHandler("<! -- END CONTENT -->", false, false), ctx);
			}
			
		public KeywordBase GetRootKeyWord(){
			return this;
			}
			
		/// <summary>
		/// Exec is protected internal, so outside callers reach it through this method and
		/// KeywordBase.B.
		/// </summary>
		public void ExecMIROREL(RequestContext ctx){
			KeywordBase.B(this, ctx);
			}
	}
}
