/*
 * Produces the fixed help page for the fileMakeDir operation, plus a small helper that configures
 * an HttpWebRequest. Exec first sets X-Frame-Options when ContextHolder.J supplies a context and
 * ctx.output.V.E() is less than 2. It then writes the page and two markers through
 * PrintTagHandler.WriteOutput. The helper is static and shares no state with the page.
 */
namespace MelmeTro.help.odata {
	using System;
	using String = System.String;
	using Exception = System.Exception;
	using System.Net;
	using System.Net.Sockets;
	using System.Web;
	/// <summary>
	/// One type plays two roles: a KeywordBase run through Exec, and an IMirorelPage run through
	/// ExecMIROREL.
	/// </summary>
	internal sealed class pg_op_filemakedir_rst : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage {
		/// <summary>
		/// Gives KeywordBase three nulls and "*". No fields are declared, so rendering depends on
		/// nothing stored here.
		/// </summary>
		public pg_op_filemakedir_rst() : base(null, null, null, "*") {
		}
		protected internal override void Exec(Asn1Codec.RequestContext ctx) {
			// May be null, in which case the header is skipped and the page is still written.
			Asn1Codec.WebContext pg_wctx = Asn1Codec.ContextHolder.J();
			// Only a present context together with a value below 2 from ctx.output.V.E() adds the
			// header.
			if (pg_wctx != null && ctx.output.V.E() < 2) {
				Asn1Codec.ResponseWriter response;
				response = pg_wctx.GetResponse();
				// With SAMEORIGIN, browsers allow this page inside a frame only when the outer
				// page shares its origin.
				response.AddHeader("X-Frame-Options", "SAMEORIGIN");
			}
			// One literal for the whole page, with URL-relative links and scripts. It documents
			// fileMakeDir: required path, optional force (TRUE or FALSE, default TRUE), and
			// outputs file:path and file:cdate.
			Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n\r\n\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-" +
			"3.0.83/styles/shCore.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"..\u002f" +
			"lib/syntaxhighlighter-3.0.83/styles/shThemeDefault.css\" />\r\n<link rel=\"styleshe" +
			"et\" type=\"text/css\" href=\"../../ui/common/css/help.css\" />\r\n<link rel=\"stylesheet" +
			"\" type=\"text/css\" href=\"../lib/tree.css\" />\r\n\r\n<table border=\"0\" cellpadding=\"0\" " +
			"cellspacing=\"0\" id=\"whlayout\">\r\n  <tr id=\"whcontent\"> \r\n        <td height=\"10" +
			"0%\" id=whleftcol width=\"1%\" style=\"min-width:290px;\">        \r\n      <div id=\'" +
			"whsizer\' style=\'width:280px;\'>\r\n            \r\n      </div>\r\n    </td>\r\n   " +
			"     \r\n    <td > \r\n      <div id=whiframe>        \r\n                <div i" +
			"d=\"wrapper\">\r\n          <div id=\"content\">\r\n            <h1 id=\"default\">f" +
			"ileMakeDir</h1>\r\n\r\n\r\n\r\n\r\n\r\r\n<p>パスに指定されたディレクトリの作成。</p>\r\r\n\r\r\n<p>  " +
			"        \r\r\n<h2>必要なパラメータ</h2>\r\r\n\r\n          <ul><li><b>path</b>:" +
			"ディレクトリが作成されるパス。\r\n      </li></ul>\r\n          \r\r\n<h2>オプションパラメ" +
			"ータ</h2>\r\r\n\r\n          <ul><li><b>force</b>:Force がtrue に設定されて" +
			"いる場合、オペレーションは欠けているディレクトリを作成します。\r\n   \r\n              TRUE またはFALSE" +
			" が使用可能です。\r\n        デフォルト値はTRUE です。\r\n      </li></ul>\r\n    \r\r\n<h2" +
			">アウトプットアトリビュート</h2>\r\r\n\r\n    <ul><li><b>file:path</b>:作成されたディレクトリ。\r\n  </li>" +
			"<li><b>file:cdate</b>:ディレクトリの作成日。\r\n    </li></ul> </p>\r\r\n\r\n\r\n\r\n\r\n" +
			"              </p>\r\n              <table style=\"width:450px;\"><tbody><tr><td>" +
			"&nbsp;</td></tr></tbody></table>\r\n            </div>\r\n          </div>\r\n   " +
			"               <table style=\"width:450px;\"><tr><td>&nbsp;</td></tr></table>\r\n      </div>\r\n  " +
			"  </td>\r\n  </tr></table>\r\n\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter" +
			"-3.0.83/scripts/XRegExp.js\"></script> \r\n<script type=\"text/javascript\" src=\"../lib/" +
			"syntaxhighlighter-3.0.83/scripts/shCore.js\"></script>\r\n<script type=\"text/javascript" +
			"\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shAutoloader.js\"></script>\r\n<scrip" +
			"t type=\"text/javascript\" src=\"../lib/help.js\"></script>\r\n  \r\n\r\n\r\n\r\n\r\n" +
			"\r\n", false, false), ctx);
			// The begin and end markers come after the scripts with nothing between them, so the
			// marked region is empty.
			Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- BEGIN CONTENT -->", false, false), ctx);
			Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- END CONTENT -->", false, false), ctx);
		}
		/// <summary>
		/// The page returns itself as its root keyword.
		/// </summary>
		public Asn1Codec.KeywordBase GetRootKeyWord() {
			return this;
		}
		/// <summary>
		/// Passes this page and ctx to the static KeywordBase.B.
		/// </summary>
		public void ExecMIROREL(Asn1Codec.RequestContext ctx) {
			Asn1Codec.KeywordBase.B(this, ctx);
		}
		/// <summary>
		/// The constraint admits HttpWebRequest and any subclass. Only AllowWriteStreamBuffering is
		/// set, to allowBuffering; when true, the request keeps written body data in memory. key1
		/// and key2 have no effect on the request.
		/// </summary>
		internal static void ConfigureWebRequest<T0>(T0 request, bool allowBuffering, short key1, short key2) where T0 : System.Net.HttpWebRequest {
			request.AllowWriteStreamBuffering = allowBuffering;
		}
	}
}
