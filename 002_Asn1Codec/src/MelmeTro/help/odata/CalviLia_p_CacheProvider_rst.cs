/*
 * Renders the static help page for the cache provider option, the longest of these help pages,
 * using the same keyword pattern as the other two. Exec first decides whether to add the framing
 * header, then writes a single concatenated literal holding the whole page, then the begin and end
 * markers in that order. GetRootKeyWord returns this instance as the root, and ExecMIROREL
 * forwards it with the request context to KeywordBase.B. The class declares no fields of its own,
 * so everything Exec reads comes from ctx and the web context.
 */
using System.Runtime.CompilerServices;

namespace MelmeTro.help.odata
{
  internal sealed partial class CalviLia_p_CacheProvider_rst : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage
  {

    
    /// <summary>
    /// The base call receives three nulls and a "*" string. This is the only constructor, so every
    /// instance starts out identical.
    /// </summary>
    public CalviLia_p_CacheProvider_rst()
       : base (null, null, null, "*") {
    }
    
    /// <summary>
    /// Exec reads no page-specific input. Apart from the header decision, the output is the same
    /// for every request.
    /// </summary>
    protected internal override void Exec(Asn1Codec.RequestContext ctx)
    {
          // The web context is fetched from ContextHolder rather than from ctx. When it is null,
          // only the header step is skipped, and the page is still written.
          Asn1Codec.WebContext httpFx = Asn1Codec.ContextHolder.GetWebContext();
// Example: with a web context present and ctx.output.V.E() returning 0 or 1, the header is added.
// If it returns 2, the page is written without the header.
if (httpFx != null && ctx.output.V.E() <= 1)
{
var wt = httpFx.GetResponse();
// X-Frame-Options SAMEORIGIN lets browsers show the page in a frame only when the framing page
// shares its origin, and they refuse to render it otherwise.
wt.AddHeader("X-Frame-Options", "SAMEORIGIN");
}
// Adjacent pieces joined with + form one constant string, so a break in the middle of a word, as
// in several places here, does not change the output. Besides the shared head and layout table,
// the body has one section per cache database. Each section has a small table pairing an edition
// with its CacheProvider value. Edits to links or table rows happen inside this single string, and
// its quotes must stay escaped.
Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n\r\n\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0.83/styles/shCo" +
"re.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighter-3.0." +
"83/styles/shThemeDefault.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../../ui" +
"/common/css/help.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/tree.css\"" +
" />\r\n\r\n<table border=\"0\" cellpadding=\"0\" cellspacing=\"0\" id=\"whlayout\">\r\n  <tr id=\"whcont" +
"ent\"> \r\n        <td height=\"100%\" id=whleftcol width=\"1%\" style=\"min-width:290px;\">      " +
"  \r\n      <div id=\'whsizer\' style=\'width:280px;\'>\r\n            \r\n      </div>\r\n    </" +
"td>\r\n        \r\n    <td > \r\n      <div id=whiframe>        \r\n                <div id=\"wrap" +
"per\">\r\n          <div id=\"content\">\r\n            <h1 id=\"default\">Cache Provider Option</" +
"h1>\r\n\r\n\r\n\r\n\r\n<p>データのキャッシュに使用されるプロバイダーの名前。</p>\r\n\r\n\r\n\r\n<h2>Default Value</h2" +
">\r\n<p>\"\"</p>\r\n\r\n<h2>Remarks</h2>\r\n\r\n\r\r\n<p>キャッシュは、あなたがADO.NET Provider .NET 版、" +
"またはJava 版のJDBC driverを持っているどのデータベースにも行うことができます。\r\nキャッシュデータベースは、<u>" +
"CacheProvider</u> および<a href=\"CalviLia_p_CacheConnection.rst\">CacheCo" +
"nnection</a> プロパティで設定されます。</p>\r\r\n\r\r\n<p>次のセクションでは、主要なデータベースドライ" +
"バーでのキャッシュの例および他の必須項目を説明します。一般的な接続プロパティの詳細については、<a href=\"CalviLia_p_Cache" +
"Connection.rst\">CacheConnection</a> を参照してください。\r\n\r\n\r\r\n<h3>キャッシュデータベースのド" +
"ライバーのロード</h3>\r\r\n</p>\r\r\n\r\r\n<p><u>CacheProvider</u> プロパティは、 .NET 版でデータのキャッ" +
"シュに使用されるDbProviderFactory の名前を指定します。使用可能なプロバイダーファクトリーは、machine.con" +
"fig で参照できます。 また、Web.config でプロバイダーを追加できます。</p>\r\r\n\r\r\n<p>Java 版では、<u>" +
"CacheProvider</u> プロパティでドライバーのクラス名を指定します。JDBC ドライバーJAR をクラスパスに追加する必要があ" +
"ります。 \r\n\r\n\r\r\n<h3>Derby およびJava DB</h3>\r\r\n</p>\r\r\n\r\r\n<p></p>\r\r\n\r\r\n<p>API" +
" Server のJava 版は、Derby 設定を簡略化します。Java DB は、Derby のOracle ディストリビューションで" +
"す。JAR はJDK に同梱されています。それは、JDK インストールフォルダのdb サブフォルダに格納されています。</p>\r\r" +
"\n\r\r\n<p>ほどんどのキャッシュシナリオでは、derby.jar をクラスパスに追加した後、<a href=\"CalviLia_p_Cache" +
"Location.rst\">CacheLocation</a> を設定するだけです。 \r\nその他のDerby およびJava D" +
"B 設定では、<u>CacheProvider</u> と<a href=\"CalviLia_p_CacheConnecti" +
"on.rst\">CacheConnection</a> を設定する必要があります。次に例を示します。\r\n<p /><center><" +
"table class=\'table\'><tr style=\'display: none;\'><td /><td /></tr><tr><td style=\"white-space:n" +
"owrap\">CacheProvider</td><td>org.apache.derby.jdbc.EmbeddedDriver</td></tr><tr><td styl" +
"e=\"white-space:nowrap\">CacheConnection</td><td>jdbc:derby:cachedir</td></tr></tab" +
"le></center><p />\r\nDerby JDBC URL についての詳細は、<a href=\"CalviLia_p_CacheConnecti" +
"on.rst\">CacheConnection</a> を参照してください。</p>\r\r\n\r\r\n<p>\r\n\r\r\n<h3>SQLite</h3>\r\r\n</p>\r\r" +
"\n\r\r\n<p>API Server の.NET 版ではSQLite 設定を簡素化します。大抵のキャッシングシナリオでは、<a href=\"RSBA" +
"PIServer_p_CacheLocation.rst\">CacheLocation</a> を指定する必要があります。</p>\r\r\n" +
"\r\r\n<p>Java 版でSQLite にキャッシュするには、SQLite JDBC ドライバー、sqlite-jdbc.jar を使います。ク" +
"ラスパスにドライバーのJAR を追加し、JDBC URL においてSQLite データベースへのパスを入力します。次に例を示します。\r" +
"\n<p /><center><table class=\'table\'><tr style=\'display: none;\'><td /><td /></tr><tr><t" +
"d style=\"white-space:nowrap\">CacheProvider</td><td>org.sqlite.JDBC</td></tr><tr><td" +
" style=\"white-space:nowrap\">CacheConntion</td><td>jdbc:sqlite:cache.db</td></tr><" +
"/table></center><p />\r\n\r\n\r\r\n<h3>MySQL</h3>\r\r\n</p>\r\r\n\r\r\n<p>あなたのエディションに含まれるCData M" +
"ySQL ドライバーに<u>CacheProvider</u> を設定します。\r\n<p /><center><table class=\'table\'><t" +
"r style=\'display: none;\'><td /><td /></tr><tr><td style=\"white-space:nowrap\"><b>Edition</b></td><td><b>Dr" +
"iver Name</b></td><td><b>CacheProvider Value</b></td></tr><tr><td style=\"whit" +
"e-space:nowrap\">.NET</td><td>EvdeFen ADO.NET Provider for MySQL</td><td>System.Da" +
"ta.EvdeFen.MySQL</td></tr><tr><td style=\"white-space:nowrap\">Java</td><td>EvdeFen JDBC" +
" Driver for MySQL</td><td>evdefen.jdbc.MySQL.MySQLDriver</td></tr></table></center><p />\r\n" +
" \r\n\r\n\r\r\n<h3>SQL Server</h3>\r\r\n</p>\r\r\n\r\r\n<p>.NET 版のSQL Server にキャッシュするには、M" +
"icrosoft.NET Framework に同梱されている、.NET Framework Provider for SQL Server" +
" を使用できます。 \r\nJava 版でSQL Server にキャッシュする場合は、Microsoft JDBC Driver for" +
" SQL Server を使用できます。\r\n<p /><center><table class=\'table\'><tr style=\'display: none;\'" +
"><td /><td /></tr><tr><td style=\"white-space:nowrap\"><b>Edition</b></" +
"td><td><b>CacheProvider Value</b></td></tr><tr><td style=\"white-space:nowrap\">" +
".NET</td><td>System.Data.SqlClient</td></tr><tr><td style=\"white-space:nowrap\">Java" +
"</td><td>com.microsoft.sqlserver.jdbc.SQLServerDriver</td></tr></table></center><p />\r\n\r" +
"\n\r\r\n<h3>Oracle</h3>\r\r\n</p>\r\r\n\r\r\n<p></p>\r\r\n\r\r\n<p>.NET 版でOracle にキャッシュするには、" +
"Oracle Data Provider for .NET を使います。\r\nJava 版でOracle にキャッシュ" +
"するには、Oracle JDBC Thin driver を使います。\r\n<p /><center><table class=\'table\'" +
"><tr style=\'display: none;\'><td /><td /></tr><tr><td style=\"white-space:nowrap\"><b>Edition" +
"</b></td><td><b>CacheProvider Value</b></td></tr><tr><td style=\"white-spac" +
"e:nowrap\">.NET</td><td>Oracle.DataAccess.Client</td></tr><tr><td style=\"white-spac" +
"e:nowrap\">Java</td><td>oracle.jdbc.driver.OracleDriver</td></tr></table></cen" +
"ter><p /></p>\r\r\n\r\r\n<p></p>\r\r\n\r\r\n<p>Oracle Data Provider for .NET は、Oracle Da" +
"tabase Client を必要とします。Oracle Database Client をダウンロードする際には、使っているマシン" +
" とビット数が合っていることを確認してください。 \r\nインストールでは、Runtime もしくはAdministrator インスト" +
"ールタイプのどちらかを選択します。Instant Client では使うことができません。 </p>\r\r\n\r\r\n<p>Oracl" +
"e JDBC Thin driver は、他のクライアントツールを必要としません。\r\n \r\n\r\n\r\r\n<h3>PostgreSQL</h3" +
">\r\r\n</p>\r\r\n\r\r\n<p>.NET 版では、PostgreSQL のキャッシュにNpgsql ADO.NET provider を使" +
"用できます。Java エディションでは、公式のPostgreSQL JDBC ドライバーを使用できます。\r\n<p /><c" +
"enter><table class=\'table\'><tr style=\'display: none;\'><td /><td /></tr><tr><td style=\"white-" +
"space:nowrap\"><b>Edition</b></td><td><b>CacheProvider Value</b></td></tr><tr><td " +
"style=\"white-space:nowrap\">.NET</td><td>Npgsql</td></tr><tr><td style=\"white-s" +
"pace:nowrap\">Java</td><td>org.postgresql.Driver</td></tr></table></center><p /> \r\n</p>\r\r\n" +
"\r\n\r\n\r\n\r\n\r\n              </p>\r\n              <table style=\"width:450px;\"><tbody><tr><td>&nbsp;</td>" +
"</tr></tbody></table>\r\n            </div>\r\n          </div>\r\n                  <table style=\"wid" +
"th:450px;\"><tr><td>&nbsp;</td></tr></table>\r\n      </div>\r\n    </td>\r\n  </tr></table>\r\n\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/XRe" +
"gExp.js\"></script> \r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/sc" +
"ripts/shCore.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3." +
"0.83/scripts/shAutoloader.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/help.js\"" +
"></script>\r\n  \r\n\r\n\r\n\r\n\r\n\r\n", false, false), ctx);
// Nothing is written between the begin marker and the end marker, and both follow the closing
// scripts of the block above.
Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- BEGIN CONTENT -->", false, false), ctx);
Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- END CONTENT -->", false, false), ctx);
    }
    public Asn1Codec.KeywordBase GetRootKeyWord()
    {
      // The page is its own root, so the instance returned here is the same one ExecMIROREL
      // forwards.
      return this;
    }
    public void ExecMIROREL(Asn1Codec.RequestContext ctx)
    {
        // ExecMIROREL does not call Exec directly. It passes this instance and ctx to
        // KeywordBase.B.
        Asn1Codec.KeywordBase.B(this, ctx);
    }
 }
}
