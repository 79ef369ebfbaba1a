/*
 * Builds and sends a fixed help page for the dbListSPs operation. Exec may first add a framing
 * header to the response, then writes the page body as one block, then writes two marker strings.
 * Each write goes through a new PrintTagHandler bound to the same request context. All output
 * comes from string literals, so nothing from the request appears in the page. ExecMIROREL is the
 * IMirorelPage entry and passes this instance to KeywordBase.B, and GetRootKeyWord returns the
 * same instance, so both paths use one object.
 */
using System;

using System.Runtime.CompilerServices;

using MelmeTro;

namespace MelmeTro.help.odata
{
	/// <summary>
	/// Deriving from KeywordBase and implementing IMirorelPage lets one instance be run through
	/// Exec or through ExecMIROREL.
	/// </summary>
	internal sealed class pg_op_dblistsps_rst : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage
	{
		
		/// <summary>
		/// Passes three nulls and "*" to KeywordBase and sets nothing else, so every instance of
		/// this page behaves the same.
		/// </summary>
		public pg_op_dblistsps_rst() : base(null, null, null, "*")
		{
		}

		/// <summary>
		/// The order is fixed: the header comes first, then the page body, then the BEGIN and END
		/// markers. Reordering these steps changes the bytes the client receives.
		/// </summary>
		protected internal override void Exec(Asn1Codec.RequestContext ctx)
		{
			// When the holder returns null there is no response object to add a header to, so the
			// header step is skipped and the body is still written to ctx.
			Asn1Codec.WebContext thisResponse = Asn1Codec.ContextHolder.J();
			// The header is added only when a web context exists and ctx.output.V.E() is 1 or
			// less; a value of 2 or more skips it. The && is evaluated left to right, so
			// ctx.output is not read when the context is null.
			if (thisResponse != null && ctx.output.V.E() <= 1)
			{
				Asn1Codec.ResponseWriter OAuth = thisResponse.GetResponse();
				// SAMEORIGIN lets browsers show this page in a frame only when the framing page
				// has the same origin. It is set here before any body text is written.
				OAuth.AddHeader("X-Frame-Options", "SAMEORIGIN");
			}
			// The whole page as one string: four stylesheet links, a two-column layout table whose
			// empty left column is at least 290 pixels wide, and the dbListSPs title. It also
			// holds Japanese text listing the required parameters conn, user and password, an
			// optional driver parameter, and the output attributes db:name, db:schema, db:catalog
			// and db:type, followed by four script includes. Lines are joined with
			// Environment.NewLine, and some also carry a literal \r, so where NewLine is \r\n
			// those lines end in \r\r\n.
			Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(Environment.NewLine + Environment.NewLine + "" + Environment.NewLine + "<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shCore.css\" />" + Environment.NewLine + "<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shThemeDefault.css\" />" + Environment.NewLine + "<link rel=\"stylesheet\" type=\"text/css\" href=\"../../ui/common/css/help.css\" />" + Environment.NewLine + "<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/tree.css\" />" + Environment.NewLine + "" + Environment.NewLine + "<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" id=\"whlayout\">" + Environment.NewLine + "  <tr id=\"whcontent\"> " + Environment.NewLine + "        <td height=\"100%\" id=whleftcol width=\"1%\" style=\"min-width:290px;\">        " + Environment.NewLine + "      <div id='whsizer' style='width:280px;'>" + Environment.NewLine + "            " + Environment.NewLine + "      </div>" + Environment.NewLine + "    </td>" + Environment.NewLine + "        " + Environment.NewLine + "    <td > " + Environment.NewLine + "      <div id=whiframe>        " + Environment.NewLine + "                <div id=\"wrapper\">" + Environment.NewLine + "          <div id=\"content\">" + Environment.NewLine + "            <h1 id=\"default\">dbListSPs</h1>" + Environment.NewLine + "" + Environment.NewLine + "" + Environment.NewLine + "" + Environment.NewLine + "" + Environment.NewLine + "\r" + Environment.NewLine + "<p>データベースのストアドプロシージャをリスト。</p>\r" + Environment.NewLine + "\r" + Environment.NewLine + "<p>          \r" + Environment.NewLine + "<h2>必要なパラメータ</h2>\r" + Environment.NewLine + "" + Environment.NewLine + "          <ul><li><b>conn</b>:接続文字列、もしくはデータベースURL。" + Environment.NewLine + "      </li><li><b>user</b>:データベースユーザーネーム。" + Environment.NewLine + "      </li><li><b>password</b>:データベースのパスワード。" + Environment.NewLine + "      </li></ul>" + Environment.NewLine + "          \r" + Environment.NewLine + "<h2>オプションパラメータ</h2>\r" + Environment.NewLine + "" + Environment.NewLine + "          <ul><li><b>ドライバー</b>:JDBC Driver のClass Name。デフォルトでMicrosoft ドライバークラス名が使われています。" + Environment.NewLine + "      </li></ul>" + Environment.NewLine + "    \r" + Environment.NewLine + "<h2>アウトプットアトリビュート</h2>\r" + Environment.NewLine + "" + Environment.NewLine + "    <ul><li><b>db:name</b>:ストアドプロシージャの名前。" + Environment.NewLine + "  </li><li><b>db:schema</b>:ストアドプロシージャが属するスキーマ。" + Environment.NewLine + "  </li><li><b>db:catalog</b>:ストアドプロシージャが属するカタログ。" + Environment.NewLine + "  </li><li><b>db:type</b>:ストアドプロシージャの型。" + Environment.NewLine + "    </li></ul> </p>\r" + Environment.NewLine + "" + Environment.NewLine + "" + Environment.NewLine + "" + Environment.NewLine + "" + Environment.NewLine + "              </p>" + Environment.NewLine + "              <table style=\"width:450px;\"><tbody><tr><td>&nbsp;</td></tr></tbody></table>" + Environment.NewLine + "            </div>" + Environment.NewLine + "          </div>" + Environment.NewLine + "                  <table style=\"width:450px;\"><tr><td>&nbsp;</td></tr></table>" + Environment.NewLine + "      </div>" + Environment.NewLine + "    </td>" + Environment.NewLine + "  </tr></table>" + Environment.NewLine + "" + Environment.NewLine + "<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/XRegExp.js\"></script> " + Environment.NewLine + "<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shCore.js\"></script>" + Environment.NewLine + "<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shAutoloader.js\"></script>" + Environment.NewLine + "<script type=\"text/javascript\" src=\"../lib/help.js\"></script>" + Environment.NewLine + "  " + Environment.NewLine + "" + Environment.NewLine + "" + Environment.NewLine + "" + Environment.NewLine + "" + Environment.NewLine + "" + Environment.NewLine, false, false), ctx);
			// BEGIN and END go out as two separate writes after the body, BEGIN first, with
			// nothing between them.
			Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- BEGIN CONTENT -->", false, false), ctx);
			Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- END CONTENT -->", false, false), ctx);
		}
		
		/// <summary>
		/// Returns this instance, so the page is its own root keyword.
		/// </summary>
		public Asn1Codec.KeywordBase GetRootKeyWord() {
			return this;
		}
		
		/// <summary>
		/// Entry point for IMirorelPage callers. It passes this page and the request context to
		/// KeywordBase.B and does not call Exec itself.
		/// </summary>
		public void ExecMIROREL(Asn1Codec.RequestContext ctx)
		{
			Asn1Codec.KeywordBase.B(this, ctx);
		}
		//================================================================
		//Helper
		//================================================================
		
		internal sealed class HelpPageState
		{
			
			/// <summary>
			/// Starts as null and is assigned nowhere in this class, so any reader must handle
			/// null.
			/// </summary>
			internal Asn1Codec.ByteBuffer3 Session = null;
		} // HelpPageState

	} // pg_op_dblistsps_rst

} // MelmeTro.help.odata
