/*
 * Emits the fixed help page for the fileCreate operation. When ContextHolder.J yields a web
 * context and ctx.output.V.E() is below 2, Exec sets X-Frame-Options on the response. It then
 * always writes the page body and two content markers through PrintTagHandler.WriteOutput. Nothing
 * in the output depends on request data, so repeated calls produce identical text.
 */
namespace MelmeTro.help.odata {
	using System;
	using String = System.String;
	using Exception = System.Exception;
	using System.Net.Sockets;
	using System.Web;
	/// <summary>
	/// The same type serves both as a KeywordBase run through Exec and as an IMirorelPage run
	/// through ExecMIROREL.
	/// </summary>
	internal sealed class pg_op_filecreate_rst : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage {
		/// <summary>
		/// Passes three nulls and "*" to KeywordBase. No fields are added here.
		/// </summary>
		public pg_op_filecreate_rst() : base(null, null, null, "*") {
		}
		protected internal override void Exec(Asn1Codec.RequestContext ctx) {
			// A null result is allowed. It only skips the header, and the body below is still
			// written.
			Asn1Codec.WebContext pg_wctx = Asn1Codec.ContextHolder.J();
			// The header needs both a context and a value below 2 from ctx.output.V.E(). For
			// example, a value of 1 with a context present adds the header, while 2 skips it.
			if (pg_wctx != null && ctx.output.V.E() < 2) {
				Asn1Codec.ResponseWriter response;
				response = pg_wctx.GetResponse();
				// SAMEORIGIN lets browsers frame this page only inside pages from the same origin.
				response.AddHeader("X-Frame-Options", "SAMEORIGIN");
			}
			// The single literal carries the layout, stylesheets and scripts, all with
			// URL-relative paths. It also carries the fileCreate text: required file; optional
			// force (default TRUE), data, mode (truncate or append, default truncate) and encoding
			// (default UTF-8); and outputs file:file and file:cdate. The parameter list is fixed
			// text and is not read from the operation itself.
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
			"ileCreate</h1>\r\n\r\n\r\n\r\n\r\n\r\r\n<p>テキストファイルの作成、オプションでファイルへの書き込み。</p>" +
			"\r\r\n\r\r\n<p>          \r\r\n<h2>必要なパラメータ</h2>\r\r\n\r\n          <ul><li><b>" +
			"file</b>:作成されるファイル名。\r\n      </li></ul>\r\n          \r\r\n<h2>オプシ" +
			"ョンパラメータ</h2>\r\r\n\r\n          <ul><li><b>force</b>:Force がtrue に" +
			"設定されている場合、オペレーションは欠けているディレクトリを作成します。\r\n   \r\n              " +
			"TRUE またはFALSE が使用可能です。\r\n        デフォルト値はTRUE です。\r\n      </" +
			"li><li><b>data</b>:ファイルに書き込まれデータ。\r\n      </li><li><b>mode</b>:" +
			"書き込みのモード。\r\n   \r\n              Truncate またはappend が使用可能です。" +
			"\r\n        デフォルト値はtruncate です。\r\n      </li><li><b>encoding</b>:ファイ" +
			"ルのエンコーディング。\r\n        デフォルト値はUTF-8 です。\r\n      </li></ul>\r\n    " +
			"\r\r\n<h2>アウトプットアトリビュート</h2>\r\r\n\r\n    <ul><li><b>file:file</b>:作成さ" +
			"れたファイルのフルパス。\r\n  </li><li><b>file:cdate</b>:ファイルの作成日付。\r\n    </li></" +
			"ul> </p>\r\r\n\r\n\r\n\r\n\r\n              </p>\r\n              <table style=\"" +
			"width:450px;\"><tbody><tr><td>&nbsp;</td></tr></tbody></table>\r\n            </" +
			"div>\r\n          </div>\r\n                  <table style=\"width:450px;\"><tr><t" +
			"d>&nbsp;</td></tr></table>\r\n      </div>\r\n    </td>\r\n  </tr></table>\r\n\r" +
			"\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/XRegExp.js\"></" +
			"script> \r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/script" +
			"s/shCore.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighli" +
			"ghter-3.0.83/scripts/shAutoloader.js\"></script>\r\n<script type=\"text/javascript\" src=\"" +
			"../lib/help.js\"></script>\r\n  \r\n\r\n\r\n\r\n\r\n\r\n", false, false), ctx);
			// The begin and end markers follow the scripts with nothing between them. Text added
			// between these two writes would appear after the closing table tag.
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
		/// Hands this page and ctx on to the static KeywordBase.B.
		/// </summary>
		public void ExecMIROREL(Asn1Codec.RequestContext ctx) {
			Asn1Codec.KeywordBase.B(this, ctx);
		}
	}
}
