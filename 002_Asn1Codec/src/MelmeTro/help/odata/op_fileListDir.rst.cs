/*
 * Outputs the fixed help page for the fileListDir operation. Exec adds an X-Frame-Options header
 * when ContextHolder.J gives a web context and ctx.output.V.E() is below 2. Then, on every call,
 * it writes one large page literal followed by a begin and an end content marker. No request
 * values reach the text, so the page is the same for every caller.
 */
namespace MelmeTro.help.odata {
	using System;
	using String = System.String;
	using Exception = System.Exception;
	using System.Net.Sockets;
	using System.Web;
	/// <summary>
	/// Usable both as a KeywordBase through Exec and as an IMirorelPage through ExecMIROREL.
	/// </summary>
	internal sealed class pg_op_filelistdir_rst : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage {
		/// <summary>
		/// Three nulls and "*" go to the KeywordBase constructor. There is no state of its own.
		/// </summary>
		public pg_op_filelistdir_rst() : base(null, null, null, "*") {
		}
		protected internal override void Exec(Asn1Codec.RequestContext ctx) {
			// Read from the static ContextHolder. A null value skips only the header step.
			Asn1Codec.WebContext pg_wctx = Asn1Codec.ContextHolder.J();
			// Both tests must pass for the header to be added. A context paired with a value of 2
			// or more still gets no header, though the page is written.
			if (pg_wctx != null && ctx.output.V.E() < 2) {
				Asn1Codec.ResponseWriter response;
				response = pg_wctx.GetResponse();
				// SAMEORIGIN makes browsers refuse to frame this page from other origins.
				response.AddHeader("X-Frame-Options", "SAMEORIGIN");
			}
			// Page literal with URL-relative stylesheet and script paths. It documents
			// fileListDir: path with default ".", and optional mask (default "*"), recurse
			// (default false) and fileordir (all, files or dirs, default all). It also lists
			// per-entry outputs: fullname, name, mtime, ctime, atime, attributes, extension, size
			// and isdir. These per-entry attributes describe the current entry of a listing,
			// unlike the single-result outputs of the other file pages.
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
			"ileListDir</h1>\r\n\r\n\r\n\r\n\r\n\r\r\n<p>指定されたパスにあるファイルおよびディレクトリのリスト。</p" +
			">\r\r\n\r\r\n<p>          \r\r\n<h2>必要なパラメータ</h2>\r\r\n\r\n          <ul><li>" +
			"<b>path</b>:リストされているディレクトリおよびファイルのパス。\r\n        デフォルト値" +
			"は\".\" です。\r\n      </li></ul>\r\n          \r\r\n<h2>オプションパラメータ</h2>\r\r\n\r" +
			"\n          <ul><li><b>mask</b>:結果エントリーのフィルタリングに使われパターン。\r\n        デフォルト" +
			"値は\"*\" です。\r\n      </li><li><b>recurse</b>:再帰的にエントリーをリストする。" +
			"\r\n   \r\n              false またはtrue が使用可能です。\r\n        デフォルト値" +
			"はfalse です。\r\n      </li><li><b>fileordir</b>:ファイルおよびディレクトリのみをリスト。\r\n   \r\n    " +
			"          all、files、またはdirs が使用可能です。\r\n        デフォルト値はall です" +
			"。\r\n      </li></ul>\r\n    \r\r\n<h2>アウトプットアトリビュート</h2>\r\r\n\r\n    <ul><li><b>f" +
			"ile:fullname</b>:現在のエントリーのファイル、もしくはディレクトリのフルパス。\r\n  </li><li><b>file:name<" +
			"/b>:現在のエントリーのファイル、もしくはディレクトリの名前。\r\n  </li><li><b>file:mtime</b>:現在のエントリーのファイル" +
			"、またはディレクトリが書き込まれた時間。\r\n  </li><li><b>file:ctime</b>:現在のエントリーのファイル、またはディレクトリが作成され" +
			"た時間。\r\n  </li><li><b>file:atime</b>:現在のエントリーのファイル、またはディレクトリが読みだされた、また" +
			"は書き込まれた時間。\r\n  </li><li><b>file:attributes</b>:現在のエントリーのファイル、もしくはデ" +
			"ィレクトリのアトリビュートのリスト。\r\n  </li><li><b>file:extension</b>:エントリーの拡張子。\r\n  " +
			"</li><li><b>file:size</b>:ファイルのバイトサイズ。\r\n  </li><li><b>file:isdir</b>:エ" +
			"ントリーがファイルかディレクトリか。\r\n    </li></ul> </p>\r\r\n\r\n\r\n\r\n\r\n  " +
			"            </p>\r\n              <table style=\"width:450px;\"><tbody><tr><td>" +
			"&nbsp;</td></tr></tbody></table>\r\n            </div>\r\n          </div>\r\n   " +
			"               <table style=\"width:450px;\"><tr><td>&nbsp;</td></tr></table>\r\n      </div>\r\n  " +
			"  </td>\r\n  </tr></table>\r\n\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter" +
			"-3.0.83/scripts/XRegExp.js\"></script> \r\n<script type=\"text/javascript\" src=\"../lib/" +
			"syntaxhighlighter-3.0.83/scripts/shCore.js\"></script>\r\n<script type=\"text/javascript" +
			"\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shAutoloader.js\"></script>\r\n<scrip" +
			"t type=\"text/javascript\" src=\"../lib/help.js\"></script>\r\n  \r\n\r\n\r\n\r\n\r\n" +
			"\r\n", false, false), ctx);
			// The two markers are written consecutively after the closing scripts, leaving an
			// empty marked region. Anything inserted between these calls follows the closed layout
			// table.
			Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- BEGIN CONTENT -->", false, false), ctx);
			Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- END CONTENT -->", false, false), ctx);
		}
		/// <summary>
		/// The instance is its own root keyword.
		/// </summary>
		public Asn1Codec.KeywordBase GetRootKeyWord() {
			return this;
		}
		/// <summary>
		/// Forwards this page and ctx to the static KeywordBase.B.
		/// </summary>
		public void ExecMIROREL(Asn1Codec.RequestContext ctx) {
			Asn1Codec.KeywordBase.B(this, ctx);
		}
	}
}
