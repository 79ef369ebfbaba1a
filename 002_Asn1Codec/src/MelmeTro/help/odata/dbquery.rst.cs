/*
 * Serves the fixed help page for dbQuery, the longest page of its kind here because it lists the
 * paging, parameter and transaction options. Exec adds a SAMEORIGIN framing header when a web
 * context exists and ctx.output.V.E() is at most 1. It then writes the body and a BEGIN and an END
 * marker through separate PrintTagHandler instances on the same context. The output is built only
 * from literals. ExecMIROREL and GetRootKeyWord both act on this same instance. The nested
 * QueryState type only declares fields with default values and no behaviour.
 */
using System;

using System.Runtime.CompilerServices;

using MelmeTro;

namespace MelmeTro.help.odata
{
	/// <summary>
	/// As a KeywordBase and an IMirorelPage, one instance of this page serves both the Exec and the
	/// ExecMIROREL route.
	/// </summary>
	internal sealed class pg_op_dbquery_rst : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage
	{
		
		/// <summary>
		/// Passes three nulls and "*" to KeywordBase and does nothing else, so all instances are
		/// alike.
		/// </summary>
		public pg_op_dbquery_rst() : base(null, null, null, "*")
		{
		}

		/// <summary>
		/// Runs the optional header step before the body and the body before the two markers.
		/// Swapping steps would change what the client receives.
		/// </summary>
		protected internal override void Exec(Asn1Codec.RequestContext ctx)
		{
			// A null context skips only the header. The page is still written to ctx.
			Asn1Codec.WebContext thisResponse = Asn1Codec.ContextHolder.J();
			// Both a non-null context and a ctx.output.V.E() value of at most 1 are needed. The &&
			// checks the context first, so ctx.output is read only when one exists.
			if (thisResponse != null && ctx.output.V.E() <= 1)
			{
				Asn1Codec.ResponseWriter OAuth = thisResponse.GetResponse();
				// SAMEORIGIN allows browsers to frame this page only inside a page of the same
				// origin.
				OAuth.AddHeader("X-Frame-Options", "SAMEORIGIN");
			}
			// The page string documents the required parameters conn, user, password and query.
			// Optional parameters are driver, enforceparameterizedquery, fromrow (default 0 rows
			// skipped), maxrows (default -1, meaning all rows), returnrows (AUTO, YES or NO,
			// default AUTO), paramname#, paramvalue# and transactionid. The output is db:*. It is
			// wrapped in the shared layout: stylesheets, a left column of at least 290 pixels, and
			// script includes. Lines with a literal \r before Environment.NewLine end in \r\r\n
			// where NewLine is \r\n.
			Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(Environment.NewLine + Environment.NewLine + "" + Environment.NewLine + "<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shCore.css\" />" + Environment.NewLine + "<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shThemeDefault.css\" />" + Environment.NewLine + "<link rel=\"stylesheet\" type=\"text/css\" href=\"../../ui/common/css/help.css\" />" + Environment.NewLine + "<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/tree.css\" />" + Environment.NewLine + "" + Environment.NewLine + "<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" id=\"whlayout\">" + Environment.NewLine + "  <tr id=\"whcontent\"> " + Environment.NewLine + "        <td height=\"100%\" id=whleftcol width=\"1%\" style=\"min-width:290px;\">        " + Environment.NewLine + "      <div id='whsizer' style='width:280px;'>" + Environment.NewLine + "            " + Environment.NewLine + "      </div>" + Environment.NewLine + "    </td>" + Environment.NewLine + "        " + Environment.NewLine + "    <td > " + Environment.NewLine + "      <div id=whiframe>        " + Environment.NewLine + "                <div id=\"wrapper\">" + Environment.NewLine + "          <div id=\"content\">" + Environment.NewLine + "            <h1 id=\"default\">dbQuery</h1>" + Environment.NewLine + "" + Environment.NewLine + "" + Environment.NewLine + "" + Environment.NewLine + "" + Environment.NewLine + "\r" + Environment.NewLine + "<p>データベースに対してクエリを実行。</p>\r" + Environment.NewLine + "\r" + Environment.NewLine + "<p>          \r" + Environment.NewLine + "<h2>必要なパラメータ</h2>\r" + Environment.NewLine + "" + Environment.NewLine + "          <ul><li><b>conn</b>:接続文字列、もしくはデータベースURL。" + Environment.NewLine + "      </li><li><b>user</b>:データベースユーザーネーム。" + Environment.NewLine + "      </li><li><b>password</b>:データベースのパスワード。" + Environment.NewLine + "      </li><li><b>query</b>:SQL クエリ文字列。" + Environment.NewLine + "      </li></ul>" + Environment.NewLine + "          \r" + Environment.NewLine + "<h2>オプションパラメータ</h2>\r" + Environment.NewLine + "" + Environment.NewLine + "          <ul><li><b>ドライバー</b>:JDBC Driver のClass Name。デフォルトでMicrosoft ドライバークラス名が使われています。" + Environment.NewLine + "      </li><li><b>enforceparameterizedquery</b>:SQL 構文のパラメータ化された検証を強制。" + Environment.NewLine + "      </li><li><b>fromrow</b>:開始からスキップする行数。" + Environment.NewLine + "        デフォルト値は0です。" + Environment.NewLine + "      </li><li><b>maxrows</b>:データベースから返される行の最大数。-1 を設定すると、すべての結果が得られます。" + Environment.NewLine + "        デフォルト値は-1です。" + Environment.NewLine + "      </li><li><b>returnrows</b>:このSQL 構文が、行を返すかを示します。例えば、SELECT クエリ、もしくはストアドプロシージャは行を返しますが、更新は返しません。このアトリビュートのデフォルトはAUTO です。" + Environment.NewLine + "   " + Environment.NewLine + "              AUTO またはYES、NO が使用可能です。" + Environment.NewLine + "        デフォルト値はAUTO です。" + Environment.NewLine + "      </li><li><b>paramname#</b>:SQL 構文内のパラメータ名。" + Environment.NewLine + "      </li><li><b>paramvalue#</b>:SQL 構文内のパラメータ値。" + Environment.NewLine + "      </li><li><b>transactionid</b>:トランザクションのID。" + Environment.NewLine + "      </li></ul>" + Environment.NewLine + "    \r" + Environment.NewLine + "<h2>アウトプットアトリビュート</h2>\r" + Environment.NewLine + "" + Environment.NewLine + "    <ul><li><b>db:*</b>:クエリによりアウトプットは異なります。" + Environment.NewLine + "    </li></ul> </p>\r" + Environment.NewLine + "" + Environment.NewLine + "" + Environment.NewLine + "" + Environment.NewLine + "" + Environment.NewLine + "              </p>" + Environment.NewLine + "              <table style=\"width:450px;\"><tbody><tr><td>&nbsp;</td></tr></tbody></table>" + Environment.NewLine + "            </div>" + Environment.NewLine + "          </div>" + Environment.NewLine + "                  <table style=\"width:450px;\"><tr><td>&nbsp;</td></tr></table>" + Environment.NewLine + "      </div>" + Environment.NewLine + "    </td>" + Environment.NewLine + "  </tr></table>" + Environment.NewLine + "" + Environment.NewLine + "<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/XRegExp.js\"></script> " + Environment.NewLine + "<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shCore.js\"></script>" + Environment.NewLine + "<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shAutoloader.js\"></script>" + Environment.NewLine + "<script type=\"text/javascript\" src=\"../lib/help.js\"></script>" + Environment.NewLine + "  " + Environment.NewLine + "" + Environment.NewLine + "" + Environment.NewLine + "" + Environment.NewLine + "" + Environment.NewLine + "" + Environment.NewLine, false, false), ctx);
			// The two markers follow the body as separate writes, BEGIN before END.
			Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- BEGIN CONTENT -->", false, false), ctx);
			Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- END CONTENT -->", false, false), ctx);
		}
		
		/// <summary>
		/// Returns this instance as the page's root keyword.
		/// </summary>
		public Asn1Codec.KeywordBase GetRootKeyWord() {
			return this;
		}
		
		/// <summary>
		/// IMirorelPage entry; forwards this page and ctx to KeywordBase.B instead of calling Exec.
		/// </summary>
		public void ExecMIROREL(Asn1Codec.RequestContext ctx)
		{
			Asn1Codec.KeywordBase.B(this, ctx);
		}
		//================================================================
		//Helper
		//================================================================
		
		internal sealed class QueryState
		{
			
			/// <summary>
			/// A new QueryState starts disabled, with priority 0, no name, timestamp 0 and no
			/// buffer. Code reading Name or Buffer must allow for null until they are assigned.
			/// </summary>
			internal bool IsEnabled = false;
			internal int Priority = 0;
			internal string Name = null;
			internal long Timestamp = 0;
			internal byte[] Buffer = null;
		} // QueryState

	} // pg_op_dbquery_rst

} // MelmeTro.help.odata
