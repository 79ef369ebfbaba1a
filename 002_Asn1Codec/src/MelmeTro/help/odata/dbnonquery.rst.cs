/*
 * Writes the fixed help page for dbNonQuery. Exec may add X-Frame-Options SAMEORIGIN when a web
 * context exists and ctx.output.V.E() is at most 1. It then sends the body and a BEGIN and an END
 * marker, each through a new PrintTagHandler on the shared request context. Only literals reach
 * the output, so the page is the same on every request. ExecMIROREL routes the page to
 * KeywordBase.B, and GetRootKeyWord returns the page, so both callers see one instance with no
 * state of its own.
 */
using System;

using System.Runtime.CompilerServices;

using MelmeTro;

namespace MelmeTro.help.odata
{
	/// <summary>
	/// A KeywordBase that also implements IMirorelPage, so the same object is reachable through
	/// Exec and through ExecMIROREL.
	/// </summary>
	internal sealed class pg_op_dbnonquery_rst : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage
	{
		
		/// <summary>
		/// Three nulls and "*" go to KeywordBase; nothing else is initialised, so each instance
		/// acts the same.
		/// </summary>
		public pg_op_dbnonquery_rst() : base(null, null, null, "*")
		{
		}

		/// <summary>
		/// Writes in a set order: the optional header, the body, then BEGIN and END. The header is
		/// kept first so it is in place before any text is written.
		/// </summary>
		protected internal override void Exec(Asn1Codec.RequestContext ctx)
		{
			// With no context, the header block is skipped and the page body is still written to
			// ctx.
			Asn1Codec.WebContext thisResponse = Asn1Codec.ContextHolder.J();
			// The header is added only if a context exists and ctx.output.V.E() is at most 1.
			// Because && short-circuits, a null context stops evaluation before ctx.output is
			// touched.
			if (thisResponse != null && ctx.output.V.E() <= 1)
			{
				Asn1Codec.ResponseWriter OAuth = thisResponse.GetResponse();
				// SAMEORIGIN lets browsers frame the page only from a page with the same origin.
				OAuth.AddHeader("X-Frame-Options", "SAMEORIGIN");
			}
			// The page in one literal: stylesheet links, a two-column table whose left column is
			// at least 290 pixels wide, and the dbNonQuery heading. Japanese text lists the
			// required conn, user, password and query parameters, and the optional driver and
			// enforceparameterizedquery parameters. It states that the db:* output depends on the
			// query and ends with four script tags. Lines with a literal \r before
			// Environment.NewLine end in \r\r\n where NewLine is \r\n.
			Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(Environment.NewLine + Environment.NewLine + "" + Environment.NewLine + "<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shCore.css\" />" + Environment.NewLine + "<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shThemeDefault.css\" />" + Environment.NewLine + "<link rel=\"stylesheet\" type=\"text/css\" href=\"../../ui/common/css/help.css\" />" + Environment.NewLine + "<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/tree.css\" />" + Environment.NewLine + "" + Environment.NewLine + "<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" id=\"whlayout\">" + Environment.NewLine + "  <tr id=\"whcontent\"> " + Environment.NewLine + "        <td height=\"100%\" id=whleftcol width=\"1%\" style=\"min-width:290px;\">        " + Environment.NewLine + "      <div id='whsizer' style='width:280px;'>" + Environment.NewLine + "            " + Environment.NewLine + "      </div>" + Environment.NewLine + "    </td>" + Environment.NewLine + "        " + Environment.NewLine + "    <td > " + Environment.NewLine + "      <div id=whiframe>        " + Environment.NewLine + "                <div id=\"wrapper\">" + Environment.NewLine + "          <div id=\"content\">" + Environment.NewLine + "            <h1 id=\"default\">dbNonQuery</h1>" + Environment.NewLine + "" + Environment.NewLine + "" + Environment.NewLine + "" + Environment.NewLine + "" + Environment.NewLine + "\r" + Environment.NewLine + "<p>データベースに対してクエリを実行。</p>\r" + Environment.NewLine + "\r" + Environment.NewLine + "<p>          \r" + Environment.NewLine + "<h2>必要なパラメータ</h2>\r" + Environment.NewLine + "" + Environment.NewLine + "          <ul><li><b>conn</b>:接続文字列、もしくはデータベースURL。" + Environment.NewLine + "      </li><li><b>user</b>:データベースユーザーネーム。" + Environment.NewLine + "      </li><li><b>password</b>:データベースのパスワード。" + Environment.NewLine + "      </li><li><b>query</b>:SQL クエリ文字列。" + Environment.NewLine + "      </li></ul>" + Environment.NewLine + "          \r" + Environment.NewLine + "<h2>オプションパラメータ</h2>\r" + Environment.NewLine + "" + Environment.NewLine + "          <ul><li><b>ドライバー</b>:JDBC Driver のClass Name。デフォルトでMicrosoft ドライバークラス名が使われています。" + Environment.NewLine + "      </li><li><b>enforceparameterizedquery</b>:SQL 構文のパラメータ化された検証を強制。" + Environment.NewLine + "      </li></ul>" + Environment.NewLine + "    \r" + Environment.NewLine + "<h2>アウトプットアトリビュート</h2>\r" + Environment.NewLine + "" + Environment.NewLine + "    <ul><li><b>db:*</b>:クエリによりアウトプットは異なります。" + Environment.NewLine + "    </li></ul> </p>\r" + Environment.NewLine + "" + Environment.NewLine + "" + Environment.NewLine + "" + Environment.NewLine + "" + Environment.NewLine + "              </p>" + Environment.NewLine + "              <table style=\"width:450px;\"><tbody><tr><td>&nbsp;</td></tr></tbody></table>" + Environment.NewLine + "            </div>" + Environment.NewLine + "          </div>" + Environment.NewLine + "                  <table style=\"width:450px;\"><tr><td>&nbsp;</td></tr></table>" + Environment.NewLine + "      </div>" + Environment.NewLine + "    </td>" + Environment.NewLine + "  </tr></table>" + Environment.NewLine + "" + Environment.NewLine + "<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/XRegExp.js\"></script> " + Environment.NewLine + "<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shCore.js\"></script>" + Environment.NewLine + "<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shAutoloader.js\"></script>" + Environment.NewLine + "<script type=\"text/javascript\" src=\"../lib/help.js\"></script>" + Environment.NewLine + "  " + Environment.NewLine + "" + Environment.NewLine + "" + Environment.NewLine + "" + Environment.NewLine + "" + Environment.NewLine + "" + Environment.NewLine, false, false), ctx);
			// BEGIN, then END, each a separate write after the body.
			Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- BEGIN CONTENT -->", false, false), ctx);
			Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- END CONTENT -->", false, false), ctx);
		}
		
		/// <summary>
		/// Returns this, so the page serves as its own root keyword.
		/// </summary>
		public Asn1Codec.KeywordBase GetRootKeyWord() {
			return this;
		}
		
		/// <summary>
		/// Passes the page and ctx to KeywordBase.B for IMirorelPage callers, without calling Exec
		/// here.
		/// </summary>
		public void ExecMIROREL(Asn1Codec.RequestContext ctx)
		{
			Asn1Codec.KeywordBase.B(this, ctx);
		}

	} // pg_op_dbnonquery_rst

} // MelmeTro.help.odata
