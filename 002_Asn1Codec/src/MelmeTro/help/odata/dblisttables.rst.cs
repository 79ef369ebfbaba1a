/*
 * Emits the help page describing dbListTables. On each run, Exec checks for a web context and, if
 * it finds one and ctx.output.V.E() is no more than 1, adds a SAMEORIGIN framing header. Exec then
 * writes the page in one block followed by two marker strings, each through its own
 * PrintTagHandler on the same context. The text is entirely literal and includes no request data.
 * ExecMIROREL passes the page to KeywordBase.B, and GetRootKeyWord returns the page, so both
 * routes share one instance that holds no fields of its own.
 */
using System;

using System.Runtime.CompilerServices;

using MelmeTro;

namespace MelmeTro.help.odata
{
	internal sealed partial class pg_op_dblisttables_rst : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage
	{
		
		/// <summary>
		/// Supplies three nulls and "*" to KeywordBase and sets nothing further, so each instance
		/// is the same.
		/// </summary>
		public pg_op_dblisttables_rst() : base(null, null, null, "*")
		{
		}

		/// <summary>
		/// The steps run in a fixed sequence of optional header, page body, BEGIN marker, END
		/// marker. The header stays ahead of the body so it is set before page text is written.
		/// </summary>
		protected internal override void Exec(Asn1Codec.RequestContext ctx)
		{
			// If the holder returns null, the if below is skipped and the page is still written to
			// ctx without the header.
			Asn1Codec.WebContext thisResponse = Asn1Codec.ContextHolder.J();
			// The header is added only for a non-null context whose ctx.output.V.E() is 0, 1 or
			// lower; 2 and above skip it. The null test comes first, so ctx.output is never read
			// without a context.
			if (thisResponse != null && ctx.output.V.E() <= 1)
			{
				Asn1Codec.ResponseWriter OAuth = thisResponse.GetResponse();
				// SAMEORIGIN restricts framing of this page to pages from the same origin.
				OAuth.AddHeader("X-Frame-Options", "SAMEORIGIN");
			}
			// The page string contains four stylesheet links, a two-column layout with an empty
			// left column at least 290 pixels wide, and the dbListTables heading. In Japanese it
			// lists the required conn, user and password parameters, and the optional driver and
			// Schema parameters. It then lists the outputs db:name, db:type, db:schema and
			// db:catalog, and ends with four script tags. Where a literal \r precedes
			// Environment.NewLine, the line ends in \r\r\n on a platform whose NewLine is \r\n.
			Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(Environment.NewLine + Environment.NewLine + "" + Environment.NewLine + "<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shCore.css\" />" + Environment.NewLine + "<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shThemeDefault.css\" />" + Environment.NewLine + "<link rel=\"stylesheet\" type=\"text/css\" href=\"../../ui/common/css/help.css\" />" + Environment.NewLine + "<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/tree.css\" />" + Environment.NewLine + "" + Environment.NewLine + "<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" id=\"whlayout\">" + Environment.NewLine + "  <tr id=\"whcontent\"> " + Environment.NewLine + "        <td height=\"100%\" id=whleftcol width=\"1%\" style=\"min-width:290px;\">        " + Environment.NewLine + "      <div id='whsizer' style='width:280px;'>" + Environment.NewLine + "            " + Environment.NewLine + "      </div>" + Environment.NewLine + "    </td>" + Environment.NewLine + "        " + Environment.NewLine + "    <td > " + Environment.NewLine + "      <div id=whiframe>        " + Environment.NewLine + "                <div id=\"wrapper\">" + Environment.NewLine + "          <div id=\"content\">" + Environment.NewLine + "            <h1 id=\"default\">dbListTables</h1>" + Environment.NewLine + "" + Environment.NewLine + "" + Environment.NewLine + "" + Environment.NewLine + "" + Environment.NewLine + "\r" + Environment.NewLine + "<p>データベースのテーブルをリスト。</p>\r" + Environment.NewLine + "\r" + Environment.NewLine + "<p>          \r" + Environment.NewLine + "<h2>必要なパラメータ</h2>\r" + Environment.NewLine + "" + Environment.NewLine + "          <ul><li><b>conn</b>:接続文字列、もしくはデータベースURL。" + Environment.NewLine + "      </li><li><b>user</b>:データベースユーザーネーム。" + Environment.NewLine + "      </li><li><b>password</b>:データベースのパスワード。" + Environment.NewLine + "      </li></ul>" + Environment.NewLine + "          \r" + Environment.NewLine + "<h2>オプションパラメータ</h2>\r" + Environment.NewLine + "" + Environment.NewLine + "          <ul><li><b>ドライバー</b>:JDBC Driver のClass Name。デフォルトでMicrosoft ドライバークラス名が使われています。" + Environment.NewLine + "      </li><li><b>Schema</b>:スキーマ名。Oracle のみ。" + Environment.NewLine + "      </li></ul>" + Environment.NewLine + "    \r" + Environment.NewLine + "<h2>アウトプットアトリビュート</h2>\r" + Environment.NewLine + "" + Environment.NewLine + "    <ul><li><b>db:name</b>:テーブル名。" + Environment.NewLine + "  </li><li><b>db:type</b>:テーブルの型。" + Environment.NewLine + "  </li><li><b>db:schema</b>:テーブルが属するスキーマ。" + Environment.NewLine + "  </li><li><b>db:catalog</b>:テーブルが属するカタログ。" + Environment.NewLine + "    </li></ul> </p>\r" + Environment.NewLine + "" + Environment.NewLine + "" + Environment.NewLine + "" + Environment.NewLine + "" + Environment.NewLine + "              </p>" + Environment.NewLine + "              <table style=\"width:450px;\"><tbody><tr><td>&nbsp;</td></tr></tbody></table>" + Environment.NewLine + "            </div>" + Environment.NewLine + "          </div>" + Environment.NewLine + "                  <table style=\"width:450px;\"><tr><td>&nbsp;</td></tr></table>" + Environment.NewLine + "      </div>" + Environment.NewLine + "    </td>" + Environment.NewLine + "  </tr></table>" + Environment.NewLine + "" + Environment.NewLine + "<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/XRegExp.js\"></script> " + Environment.NewLine + "<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shCore.js\"></script>" + Environment.NewLine + "<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shAutoloader.js\"></script>" + Environment.NewLine + "<script type=\"text/javascript\" src=\"../lib/help.js\"></script>" + Environment.NewLine + "  " + Environment.NewLine + "" + Environment.NewLine + "" + Environment.NewLine + "" + Environment.NewLine + "" + Environment.NewLine + "" + Environment.NewLine, false, false), ctx);
			// Two separate writes follow the body: BEGIN, then END immediately after it.
			Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- BEGIN CONTENT -->", false, false), ctx);
			Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- END CONTENT -->", false, false), ctx);
		}
		
		/// <summary>
		/// Returns this, making the page its own root keyword for IMirorelPage callers.
		/// </summary>
		public Asn1Codec.KeywordBase GetRootKeyWord() {
			return this;
		}
		
		/// <summary>
		/// The IMirorelPage entry. It passes the page and its request context to KeywordBase.B
		/// instead of running Exec itself.
		/// </summary>
		public void ExecMIROREL(Asn1Codec.RequestContext ctx)
		{
			Asn1Codec.KeywordBase.B(this, ctx);
		}
	} // pg_op_dblisttables_rst

} // MelmeTro.help.odata
