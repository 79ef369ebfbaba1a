/*
 * Serves the fixed help page for the fileCopy operation. Exec first tries to add an
 * X-Frame-Options header, and then writes the whole page and two content markers through
 * PrintTagHandler.WriteOutput, always in that order. The header step depends on two values: the
 * web context from ContextHolder.J and ctx.output.V.E(). The body is written on every call,
 * whether or not the header step ran. GetRootKeyWord and ExecMIROREL let the page also be driven
 * through IMirorelPage, with the page acting as its own root keyword.
 */
namespace MelmeTro.help.odata {
	using System;
	using String = System.String;
	using Exception = System.Exception;
	using System.Net;
	using System.Net.Sockets;
	using System.Web;
	/// <summary>
	/// Deriving from KeywordBase and implementing IMirorelPage gives two entry points: Exec as a
	/// keyword, and ExecMIROREL as a page.
	/// </summary>
	internal sealed class pg_op_filecopy_rst : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage {
		/// <summary>
		/// Passes three nulls and "*" to the KeywordBase constructor. The page keeps no state of
		/// its own, so every call renders the same text.
		/// </summary>
		public pg_op_filecopy_rst() : base(null, null, null, "*") {
		}
		protected internal override void Exec(Asn1Codec.RequestContext ctx) {
			// Taken from the static ContextHolder, not from ctx. It may be null, and then only the
			// header step is skipped.
			Asn1Codec.WebContext pg_wctx = Asn1Codec.ContextHolder.J();
			// Both conditions must hold. Without a web context there is no response object to add
			// the header to, and when ctx.output.V.E() is 2 or more the header is left off even if
			// a context exists.
			if (pg_wctx != null && ctx.output.V.E() < 2) {
				Asn1Codec.ResponseWriter response;
				response = pg_wctx.GetResponse();
				// SAMEORIGIN tells browsers to show this page inside a frame only when the framing
				// page has the same origin.
				response.AddHeader("X-Frame-Options", "SAMEORIGIN");
			}
			// One literal holds the whole page. It has stylesheet links, a two-column layout whose
			// left cell is at least 290px wide, and the fileCopy description: required source and
			// destination, optional force (default TRUE), mask (default "*") and recurse (default
			// false), and outputs file:source and file:destination. Script tags close the page.
			// Every href and src is relative to the page's own URL.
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
			"ileCopy</h1>\r\n\r\n\r\n\r\n\r\n\r\r\n<p>指定されたパスにファイル、もしくはディレクトリをコピー。</p>\r" +
			"\r\n\r\r\n<p>          \r\r\n<h2>必要なパラメータ</h2>\r\r\n\r\n          <ul><li><b>" +
			"source</b>:コピーするファイル名。\r\n      </li><li><b>destination</b>:コピー後" +
			"のファイル名。\r\n      </li></ul>\r\n          \r\r\n<h2>オプションパラメータ</h" +
			"2>\r\r\n\r\n          <ul><li><b>force</b>:Force がtrue に設定されている場合" +
			"、オペレーションは欠けているディレクトリを作成します。\r\n   \r\n              " +
			"TRUE またはFALSE が使用可能です。\r\n        デフォルト値はTRUE です。\r\n      </" +
			"li><li><b>mask</b>:コピーするエントリーを選択うする際に使われるパターン。\r\n    " +
			"    デフォルト値は\"*\" です。\r\n      </li><li><b>recurse</b>:再帰的にファイル" +
			"、およびディレクトリをコピー。このケースでは、コピー先はディレクトリととらえられます。\r\n   \r\n       " +
			"       false またはtrue が使用可能です。\r\n        デフォルト値はfalse です。" +
			"\r\n      </li></ul>\r\n    \r\r\n<h2>アウトプットアトリビュート</h2>\r\r\n\r\n    <ul>" +
			"<li><b>file:source</b>:ソースファイルへのフルパス。\r\n  </li><li><b>file:destination" +
			"</b>:コピー先ファイルへのフルパス。\r\n    </li></ul> </p>\r\r\n\r\n\r\n\r\n\r\n      " +
			"        </p>\r\n              <table style=\"width:450px;\"><tbody><tr><td>&nbsp" +
			";</td></tr></tbody></table>\r\n            </div>\r\n          </div>\r\n       " +
			"           <table style=\"width:450px;\"><tr><td>&nbsp;</td></tr></table>\r\n      </div>\r\n" +
			"    </td>\r\n  </tr></table>\r\n\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhigh" +
			"lighter-3.0.83/scripts/XRegExp.js\"></script> \r\n<script type=\"text/javascript\" src=" +
			"\"../lib/syntaxhighlighter-3.0.83/scripts/shCore.js\"></script>\r\n<script type=\"text/j" +
			"avascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shAutoloader.js\"></script>\r\n<s" +
			"cript type=\"text/javascript\" src=\"../lib/help.js\"></script>\r\n  \r\n\r\n\r\n\r" +
			"\n\r\n\r\n", false, false), ctx);
			// The begin and end markers are written back to back after the scripts, so the region
			// between them is empty. Any text written between these two calls would land after the
			// layout table has closed.
			Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- BEGIN CONTENT -->", false, false), ctx);
			Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- END CONTENT -->", false, false), ctx);
		}
		/// <summary>
		/// Returns the instance itself, so the page is its own root keyword.
		/// </summary>
		public Asn1Codec.KeywordBase GetRootKeyWord() {
			return this;
		}
		/// <summary>
		/// Passes this page and ctx to the static KeywordBase.B rather than calling Exec directly.
		/// </summary>
		public void ExecMIROREL(Asn1Codec.RequestContext ctx) {
			Asn1Codec.KeywordBase.B(this, ctx);
		}
		/// <summary>
		/// Nested holder whose only state is RemoteEndPoint, which is null after the empty
		/// constructor runs.
		/// </summary>
		internal sealed class EndPointHolder {
			internal System.Net.EndPoint RemoteEndPoint;
			internal EndPointHolder() {
			}
		}
	}
}
