/*
 * Writes the fixed help page for the fileDelete operation, plus a helper that forwards a
 * certificate-chain request. Exec adds an X-Frame-Options header only when ContextHolder.J returns
 * a context and ctx.output.V.E() is under 2. It then writes the page text and two markers in
 * order. GetRootKeyWord and ExecMIROREL expose the same page through IMirorelPage.
 */
namespace MelmeTro.help.odata {
	using System;
	using String = System.String;
	using Exception = System.Exception;
	using System.Net.Sockets;
	using System.Web;
	internal sealed partial class pg_op_filedelete_rst : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage {
		/// <summary>
		/// The KeywordBase constructor receives three nulls and "*". This class adds no instance
		/// fields.
		/// </summary>
		public pg_op_filedelete_rst() : base(null, null, null, "*") {
		}
		protected internal override void Exec(Asn1Codec.RequestContext ctx) {
			// The context comes from the static ContextHolder, not from ctx, and may be null.
			Asn1Codec.WebContext pg_wctx = Asn1Codec.ContextHolder.J();
			// If either check fails, only the header is skipped. The page text below is written in
			// every case.
			if (pg_wctx != null && ctx.output.V.E() < 2) {
				Asn1Codec.ResponseWriter response;
				response = pg_wctx.GetResponse();
				// SAMEORIGIN restricts framing of this page to pages from the same origin.
				response.AddHeader("X-Frame-Options", "SAMEORIGIN");
			}
			// The full page in one literal, with URL-relative stylesheet and script paths. It
			// documents fileDelete with a single required file parameter naming a file or
			// directory, and a single output, file:file. There is no optional-parameter section,
			// unlike the other operation pages here.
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
			"ileDelete</h1>\r\n\r\n\r\n\r\n\r\n\r\r\n<p>ファイル、もしくはディレクトリの削除。</p>\r\r\n\r\r" +
			"\n<p>          \r\r\n<h2>必要なパラメータ</h2>\r\r\n\r\n          <ul><li><b>file" +
			"</b>:削除されるファイル名もしくはディレクトリ名。\r\n      </li></ul>\r\n    \r\r\n<h2>アウ" +
			"トプットアトリビュート</h2>\r\r\n\r\n    <ul><li><b>file:file</b>:削除されたファイル、もしく" +
			"はディレクトリ名。\r\n    </li></ul> </p>\r\r\n\r\n\r\n\r\n\r\n              </p>\r" +
			"\n              <table style=\"width:450px;\"><tbody><tr><td>&nbsp;</td></tr></tb" +
			"ody></table>\r\n            </div>\r\n          </div>\r\n                  <table" +
			" style=\"width:450px;\"><tr><td>&nbsp;</td></tr></table>\r\n      </div>\r\n    </td>\r\n " +
			" </tr></table>\r\n\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83" +
			"/scripts/XRegExp.js\"></script> \r\n<script type=\"text/javascript\" src=\"../lib/syntaxh" +
			"ighlighter-3.0.83/scripts/shCore.js\"></script>\r\n<script type=\"text/javascript\" src=\"..\u002f" +
			"lib/syntaxhighlighter-3.0.83/scripts/shAutoloader.js\"></script>\r\n<script type=\"text/j" +
			"avascript\" src=\"../lib/help.js\"></script>\r\n  \r\n\r\n\r\n\r\n\r\n\r\n", false, false), ctx);
			// Both markers are written after the scripts and next to each other, so the region
			// they enclose is empty.
			Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- BEGIN CONTENT -->", false, false), ctx);
			Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- END CONTENT -->", false, false), ctx);
		}
		/// <summary>
		/// Returns the instance, making the page its own root keyword.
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
		/// Passes chain and flags straight to CertMgrLib.GetChainContext and returns its pointer
		/// unchanged. key1 and key2 play no part in the result.
		/// </summary>
		internal static IntPtr GetCertChain(IntPtr chain, int flags, int key1, int key2) {
			return nsoftware.Sys.Internal.Public.CertMgrLib.GetChainContext(chain, flags);
		}
	}
}
