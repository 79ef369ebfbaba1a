/*
 * Sends the static help page for dbListSPsParameters. Exec runs three steps in order. It
 * optionally adds X-Frame-Options SAMEORIGIN to the response, writes the full page body, then
 * writes a BEGIN and an END marker. Each step uses a new PrintTagHandler sharing the request
 * context. Only literals are written, so the output does not depend on the request. GetRootKeyWord
 * returns the page itself, and ExecMIROREL forwards the page and context to KeywordBase.B, so both
 * entry routes act on the same stateless instance.
 */
using System;

using System.Runtime.CompilerServices;

using MelmeTro;

namespace MelmeTro.help.odata
{
	/// <summary>
	/// Being both a KeywordBase and an IMirorelPage lets the same object serve the Exec path and
	/// the ExecMIROREL path.
	/// </summary>
	internal sealed class pg_op_dblistspsparameters_rst : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage
	{
		
		/// <summary>
		/// Hands three nulls and "*" to the KeywordBase constructor and keeps no state of its own,
		/// so instances are interchangeable.
		/// </summary>
		public pg_op_dblistspsparameters_rst() : base(null, null, null, "*")
		{
		}

		/// <summary>
		/// Header first, body second, markers last. Any header has to be in place before this
		/// method writes page text.
		/// </summary>
		protected internal override void Exec(Asn1Codec.RequestContext ctx)
		{
			// A null result means no response is available. The header block is then skipped, but
			// the body writes below still run against ctx.
			Asn1Codec.WebContext thisResponse = Asn1Codec.ContextHolder.J();
			// Both tests must pass: a non-null web context, and ctx.output.V.E() at most 1. Thanks
			// to short-circuit evaluation, the second test is never reached when the first fails.
			if (thisResponse != null && ctx.output.V.E() <= 1)
			{
				Asn1Codec.ResponseWriter OAuth = thisResponse.GetResponse();
				// With SAMEORIGIN, browsers allow the page inside a frame only when the outer page
				// shares its origin.
				OAuth.AddHeader("X-Frame-Options", "SAMEORIGIN");
			}
			// One literal holds the page. It has stylesheet links, a layout table with a left
			// column of at least 290 pixels, and the dbListSPsParameters heading. The Japanese
			// text lists the required conn, user, password and sp parameters, an optional driver
			// parameter, and the outputs db:name, db:schema, db:catalog and db:type. Script
			// includes close the page. Some lines put a literal \r before Environment.NewLine, so
			// on a \n platform they end in \r\n and on a \r\n platform in \r\r\n.
			Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(Environment.NewLine + Environment.NewLine + "" + Environment.NewLine + "<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shCore.css\" />" + Environment.NewLine + "<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shThemeDefault.css\" />" + Environment.NewLine + "<link rel=\"stylesheet\" type=\"text/css\" href=\"../../ui/common/css/help.css\" />" + Environment.NewLine + "<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/tree.css\" />" + Environment.NewLine + "" + Environment.NewLine + "<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" id=\"whlayout\">" + Environment.NewLine + "  <tr id=\"whcontent\"> " + Environment.NewLine + "        <td height=\"100%\" id=whleftcol width=\"1%\" style=\"min-width:290px;\">        " + Environment.NewLine + "      <div id='whsizer' style='width:280px;'>" + Environment.NewLine + "            " + Environment.NewLine + "      </div>" + Environment.NewLine + "    </td>" + Environment.NewLine + "        " + Environment.NewLine + "    <td > " + Environment.NewLine + "      <div id=whiframe>        " + Environment.NewLine + "                <div id=\"wrapper\">" + Environment.NewLine + "          <div id=\"content\">" + Environment.NewLine + "            <h1 id=\"default\">dbListSPsParameters</h1>" + Environment.NewLine + "" + Environment.NewLine + "" + Environment.NewLine + "" + Environment.NewLine + "" + Environment.NewLine + "\r" + Environment.NewLine + "<p>データベースのストアドプロシージャをリスト。</p>\r" + Environment.NewLine + "\r" + Environment.NewLine + "<p>          \r" + Environment.NewLine + "<h2>必要なパラメータ</h2>\r" + Environment.NewLine + "" + Environment.NewLine + "          <ul><li><b>conn</b>:接続文字列、もしくはデータベースURL。" + Environment.NewLine + "      </li><li><b>user</b>:データベースユーザーネーム。" + Environment.NewLine + "      </li><li><b>password</b>:データベースのパスワード。" + Environment.NewLine + "      </li><li><b>sp</b>:ストアドプロシージャの名前。" + Environment.NewLine + "      </li></ul>" + Environment.NewLine + "          \r" + Environment.NewLine + "<h2>オプションパラメータ</h2>\r" + Environment.NewLine + "" + Environment.NewLine + "          <ul><li><b>ドライバー</b>:JDBC Driver のClass Name。デフォルトでMicrosoft ドライバークラス名が使われています。" + Environment.NewLine + "      </li></ul>" + Environment.NewLine + "    \r" + Environment.NewLine + "<h2>アウトプットアトリビュート</h2>\r" + Environment.NewLine + "" + Environment.NewLine + "    <ul><li><b>db:name</b>:ストアドプロシージャの名前。" + Environment.NewLine + "  </li><li><b>db:schema</b>:ストアドプロシージャが属するスキーマ。" + Environment.NewLine + "  </li><li><b>db:catalog</b>:ストアドプロシージャが属するカタログ。" + Environment.NewLine + "  </li><li><b>db:type</b>:ストアドプロシージャの型。" + Environment.NewLine + "    </li></ul> </p>\r" + Environment.NewLine + "" + Environment.NewLine + "" + Environment.NewLine + "" + Environment.NewLine + "" + Environment.NewLine + "              </p>" + Environment.NewLine + "              <table style=\"width:450px;\"><tbody><tr><td>&nbsp;</td></tr></tbody></table>" + Environment.NewLine + "            </div>" + Environment.NewLine + "          </div>" + Environment.NewLine + "                  <table style=\"width:450px;\"><tr><td>&nbsp;</td></tr></table>" + Environment.NewLine + "      </div>" + Environment.NewLine + "    </td>" + Environment.NewLine + "  </tr></table>" + Environment.NewLine + "" + Environment.NewLine + "<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/XRegExp.js\"></script> " + Environment.NewLine + "<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shCore.js\"></script>" + Environment.NewLine + "<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shAutoloader.js\"></script>" + Environment.NewLine + "<script type=\"text/javascript\" src=\"../lib/help.js\"></script>" + Environment.NewLine + "  " + Environment.NewLine + "" + Environment.NewLine + "" + Environment.NewLine + "" + Environment.NewLine + "" + Environment.NewLine + "" + Environment.NewLine, false, false), ctx);
			// The two markers are written after the body as separate calls, BEGIN before END.
			Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- BEGIN CONTENT -->", false, false), ctx);
			Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- END CONTENT -->", false, false), ctx);
		}
		
		/// <summary>
		/// The page is its own root keyword, so callers going through IMirorelPage get back this
		/// same instance.
		/// </summary>
		public Asn1Codec.KeywordBase GetRootKeyWord() {
			return this;
		}
		
		/// <summary>
		/// Passes this page and ctx to KeywordBase.B; Exec is not called from here directly.
		/// </summary>
		public void ExecMIROREL(Asn1Codec.RequestContext ctx)
		{
			Asn1Codec.KeywordBase.B(this, ctx);
		}
		
	} // pg_op_dblistspsparameters_rst

} // MelmeTro.help.odata
