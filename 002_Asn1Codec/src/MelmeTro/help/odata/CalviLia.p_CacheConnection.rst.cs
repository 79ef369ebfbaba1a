/*
 * Writes an HTML page about the CacheConnection option into the request output, including example
 * JDBC URLs and connection properties for several cache databases. Exec reads the current web
 * context and adds an X-Frame-Options header only when that context is non-null and
 * ctx.output.V.E() returns 1 or less. It then makes three PrintTagHandler.WriteOutput calls: the
 * page body, then a begin marker, then an end marker. ExecMIROREL is the IMirorelPage entry and
 * passes the object to KeywordBase.B, and GetRootKeyWord returns the object itself. There is no
 * state, so the literal text handed to the writer is the same on every request.
 */
using MelmeTro;

namespace MelmeTro.help.odata
{
	sealed internal partial class CalviLia_p_CacheConnection_rst : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage
	{
		
		/// <summary>
		/// Parameterless; every instance hands KeywordBase the same arguments, three nulls and "*".
		/// </summary>
		public CalviLia_p_CacheConnection_rst() : base(null, null, null, @"*")
		{
		}
		
		/// <summary>
		/// Overrides the KeywordBase hook; the header step comes first so that it precedes every
		/// write of page text into ctx.
		/// </summary>
		protected internal override void Exec(Asn1Codec.RequestContext ctx)
		{
			Asn1Codec.WebContext _activeProtocolDirectiveElement;
			// ContextHolder.J() can return null, and the test below handles that case by leaving
			// out the header rather than failing; the body is written either way.
			_activeProtocolDirectiveElement = Asn1Codec.ContextHolder.J();
			// The null test sits to the left of &&, so ctx.output.V.E() is never reached without a
			// context; for example, E() returning 1 adds the header and returning 2 skips it.
			if (_activeProtocolDirectiveElement != null && ctx.output.V.E() <= 1)
			{
				// With SAMEORIGIN, browsers render this response inside a frame only for a framing
				// page of the same origin.
				_activeProtocolDirectiveElement.GetResponse().AddHeader(@"X-Frame-Options", @"SAMEORIGIN");
			}
			// This is a verbatim literal, so doubled quotes become single ones: the Default Value
			// paragraph holds four quote characters in source and two in the written text, showing
			// an empty default. Backslash sequences such as \[ and \instance are kept literally.
			// The JDBC URLs are sample text only; this code never parses them or connects with
			// them. Relative href and src paths depend on where this page is served.
			Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"


<link rel=""stylesheet"" type=""text/css"" href=""../lib/syntaxhighlighter-3.0.83/styles/shCore.css"" />
<link rel=""stylesheet"" type=""text/css"" href=""../lib/syntaxhighlighter-3.0.83/styles/shThemeDefault.css"" />
<link rel=""stylesheet"" type=""text/css"" href=""../../ui/common/css/help.css"" />
<link rel=""stylesheet"" type=""text/css"" href=""../lib/tree.css"" />

<table border=""0"" cellpadding=""0"" cellspacing=""0"" id=""whlayout"">
  <tr id=""whcontent""> 
        <td height=""100%"" id=whleftcol width=""1%"" style=""min-width:290px;"">        
      <div id='whsizer' style='width:280px;'>
            
      </div>
    </td>
        
    <td > 
      <div id=whiframe>        
                <div id=""wrapper"">
          <div id=""content"">
            <h1 id=""default"">Cache Connection Option</h1>




<p>キャッシュデータベースの接続文字列。常に CacheProvider と一緒に使用します。両プロパティを設定すると、データをキャッシュするための CacheLocation のバリューセットがオーバーライドされます。</p>



<h2>Default Value</h2>
<p>""""</p>

<h2>Remarks</h2>


<p>キャッシュデータベースは、<a href=""CalviLia_p_CacheProvider.rst"">CacheProvider</a> および<u>CacheConnection</u> プロパティに基づいて決定されます。キャッシュデータベースを使用するには、両方のプロパティが必須です。以下に、一般的なキャッシュデータベースの設定例を示します。キャッシュデータベースのドライバーの設定方法についての詳細は、<a href=""CalviLia_p_CacheProvider.rst"">CacheProvider</a> を参照してください。</p>

<p><u>CacheConnection</u> プロパティで指定された接続文字列は、基底の<a href=""CalviLia_p_CacheProvider.rst"">CacheProvider</a> に直接渡されます。 
使用可能なプロパティについての詳細は、 ADO.NET provider またはJDBC driver  固有のドキュメントを参照してください。</p>

<p>




<h3>Derby およびJava DB</h3>
</p>

<p>API Server はDerby へのキャッシュを簡略化します。<a href=""CalviLia_p_CacheLocation.rst"">CacheLocation</a> プロパティを設定するだけで基本的な接続を確立できます。</p>

<p>あるいは、<a href=""CalviLia_p_CacheProvider.rst"">CacheProvider</a> と<u>CacheConnection</u> を使用してDerby への接続を手動で設定することもできます。
以下はDerby JDBC URL 構文です。
<br/><pre lang=""plain"">jdbc:derby:\[subsubprotocol:\]\[databaseName\]\[;attribute=value\[;attribute=value\] ... \]</pre>
例えば、インメモリデータベースにキャッシュするには、次を使用します。
<br/><pre lang="""">jdbc:derby:memory</pre>
</p>

<p>
<h3>SQLite</h3>
</p>

<p>API Server の.NET 版では、SQLite へのキャッシュが簡略化され、<a href=""CalviLia_p_CacheLocation.rst"">CacheLocation</a> プロパティを設定するだけで基本的な接続を確立できます。</p>

<p>Java エディションでは、SQLite JDBC ドライバー、sqlite-jdbc.jar を使用できます。<a href=""CalviLia_p_CacheProvider.rst"">CacheProvider</a> と<u>CacheConnection</u> を設定する必要があります。次にJDBC URL の例を示します。
<br/><pre lang=""plain"">jdbc:sqlite:databaseFile</pre>
</p>

<p>
<h3>MySQL</h3>
</p>

<p> 
API Server の.NET 版には、EvdeFen ADO.NET Provider for MySQL が同梱されています。Java 版には、EvdeFen JDBC Driver for MySQL が同梱されています。 </p>

<p>次にJDBC URL の例を示します。
<br/><pre lang=""plain"">jdbc:mysql:User=root;Password=root;Server=localhost;Port=3306;Database=cache</pre>
以下は一般的な接続プロパティです。</p>

<p><ul><li><b>Server</b>：接続しようとするサーバーのIP アドレス、もしくはドメイン名。</li><li><b>Port</b>：サーバーが起動しているポート名。</li><li><b>User</b>：データベースへの認証のためのユーザー名。</li><li><b>Password</b>：データベースへの認証のためのパスワード。</li><li><b>Database</b>：データベース名。</li></ul>

<h3>SQL Server</h3>
</p>

<p>.NET 版のSQL Server にキャッシュするには、.NET Framework Provider for SQL Server を使用できます。プロバイダーは、.NET Framework に含まれています。Java 版では、Microsoft JDBC Driver for SQL Server を使用できます。</p>

<p>JDBC URL の構文は次のとおりです。
<br/><pre lang=""plain"">jdbc:sqlserver://\[serverName\[\instance\]\[:port\]\]\[;database=databaseName\]\[;property=value\]\[;property=value\] ... \]</pre>
次に例を示します。
<br/><pre lang=""plain"">jdbc:sqlserver://localhost\sqlexpress:1433;integratedSecurity=true</pre>
以下は一般的なSQL Server 接続プロパティです。
<ul><li><b>Server</b>：SQL Server を起動しているコンピューターのネットワークアドレス名。デフォルトインスタンスの代わりに名前付きインスタンスに接続する場合は、このプロパティを使ってホスト名およびインスタンスをバックスラッシュで区切って指定できます。 </li><li><b>Port</b>：SQL Server が起動しているポート。</li><li><b>Database</b>：SQL Server データベース名。 </li><li><b>Integrated Security</b>：現在のWindows アカウントを認証に使用する場合は、このオプションをtrue に設定します。接続でUser とPassword を設定する場合は、このオプションをfalse に設定します。

<p>Java 版で統合セキュリティを使用するには、Windows システムパス上のフォルダにsqljdbc_auth.dll も追加する必要があります。このファイルは、Microsoft JDBC Driver for SQL Server インストールのauth サブフォルダにあります。アセンブリのビット数はJVM のビット数と一致する必要があります。</p>
</li><li><b>User</b>：SQL Server との認証に使われるユーザー名。統合セキュリティを使用していない場合にのみ必要です。</li><li><b>Password</b>：SQL Server との認証に使われるパスワード。統合セキュリティを使用していない場合にのみ必要です。</li></ul>



<h3>Oracle</h3>
</p>

<p>.NET 版でOracle にキャッシュする場合は、Oracle Data Provider を使用できます。Java 版では、Oracle JDBC Thin ドライバーを使用できます。 </p>

<p>以下はOracle JDBC Thin ドライバーの従来のJDBC URL シンタックスです。 

<br/><pre lang=""plain"">jdbc:oracle:thin:\[userId/password\]@\[//\]host\[\[:port\]\[:sid\]\]</pre>

次に例を示します。

<br/><pre lang=""plain"">jdbc:oracle:thin:scott/tiger@myhost:1521:orcl</pre>

以下は一般的な接続プロパティです。
<ul><li>
<p><b>Data Source</b>：Oracle データベースを識別する接続記述子。これは、TSN 接続記述子、接続記述子を決定するOracle Net Services 名、またはバージョン11g以降ではEasy Connect ネーミング（任意のポート名およびサービス名を持つOracle サーバーのホスト名）になります。</p>
</li><li><b>Password</b>：Oracle データベースへの認証のためのパスワード。</li><li><b>User Id</b>：Oracle データベースへの認証のためのユーザーID。</li></ul>


<h3>PostgreSQL</h3>
</p>

<p>.NET 版では、Npgsql ADO.NET provider を使用できます。Java 版では、公式のPostgreSQL JDBC ドライバーを使用できます。 </p>

<p>以下はJDBC URL シンタックスです。
<br/><pre lang=""plain"">jdbc:postgresql:\[//\[host\[:port\]\]/\]database\[\[?option=value\]\[\[&amp;option=value\]\[&amp;option=value\] ... \]\]</pre>
例えば、次の接続文字列はデフォルトホスト（localhost）およびポート（5432）上のデータベースに接続します。
<br/><pre lang=""plain"">jdbc:postgresql:postgres</pre>
一般的な接続プロパティは以下のとおりです：
<ul><li><b>Host</b>：PostgreSQL データベースをホストしているサーバーのアドレス。</li><li><b>Port</b>：PostgreSQL データベースをホスティングしているサーバーに接続する際のポート。</li><li><b>Database</b>：データベース名。</li><li><b>Username</b>：PostgreSQL データベースの認証用に提供されたユーザーId。Java 版では、""user"" パラメータを使ってJDBC URL に指定できます。</li><li><b>Password</b>：PostgreSQL データベースへの認証のためのパスワード。</li></ul>


</p>





              </p>
              <table style=""width:450px;""><tbody><tr><td>&nbsp;</td></tr></tbody></table>
            </div>
          </div>
                  <table style=""width:450px;""><tr><td>&nbsp;</td></tr></table>
      </div>
    </td>
  </tr></table>

<script type=""text/javascript"" src=""../lib/syntaxhighlighter-3.0.83/scripts/XRegExp.js""></script> 
<script type=""text/javascript"" src=""../lib/syntaxhighlighter-3.0.83/scripts/shCore.js""></script>
<script type=""text/javascript"" src=""../lib/syntaxhighlighter-3.0.83/scripts/shAutoloader.js""></script>
<script type=""text/javascript"" src=""../lib/help.js""></script>
  





", false, false), ctx
);

			// Written after the body, this begin marker is followed at once by the end marker, so
			// the two enclose no content.
			Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"<! -- BEGIN CONTENT -->", false, false), ctx
);

			// Final write; Exec returns after it.
			Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"<! -- END CONTENT -->", false, false), ctx
);

		}
		
		/// <summary>
		/// Stores this in a local and returns it, so the root keyword is always this page instance.
		/// </summary>
		public Asn1Codec.KeywordBase GetRootKeyWord()
		{
			Asn1Codec.KeywordBase _rootKeyWord;
			_rootKeyWord = this;
			return _rootKeyWord;
		}

		/// <summary>
		/// This is the only interface entry; it adds no logic and delegates entirely to the static
		/// KeywordBase.B with this object and the same ctx.
		/// </summary>
		public void ExecMIROREL(Asn1Codec.RequestContext ctx)
		{
			Asn1Codec.KeywordBase.B(this, ctx);
		}

	}
}
