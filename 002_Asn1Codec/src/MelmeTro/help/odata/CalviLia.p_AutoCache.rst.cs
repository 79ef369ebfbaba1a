/*
 * Writes an HTML page about the AutoCache option into the request output. Exec takes the current
 * web context and adds an X-Frame-Options header when that context exists and ctx.output.V.E() is
 * 1 or less. It then writes the page body and two marker comments through
 * PrintTagHandler.WriteOutput, in that order. ExecMIROREL, the IMirorelPage entry, hands the
 * object to KeywordBase.B, and GetRootKeyWord reports the object as its own root. No fields are
 * kept, so each call works only from ctx and the static context holder.
 */
using MelmeTro;

namespace MelmeTro.help.odata
{
	sealed internal class CalviLia_p_AutoCache_rst : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage
	{
		
		/// <summary>
		/// Takes no parameters, so every instance passes the same base arguments: three nulls and
		/// "*".
		/// </summary>
		public CalviLia_p_AutoCache_rst() : base(null, null, null, @"*")
		{
		}
		
		protected internal override void Exec(Asn1Codec.RequestContext ctx)
		{
			Asn1Codec.WebContext _activeProtocolDirectiveElement;
			// The result can be null; the test below then skips the header, but the page is still
			// written.
			_activeProtocolDirectiveElement = Asn1Codec.ContextHolder.J();
			// && short-circuits, so ctx.output.V.E() runs only when a context exists; a value of 2
			// or more also skips the header.
			if (_activeProtocolDirectiveElement != null && ctx.output.V.E() <= 1)
			{
				// SAMEORIGIN lets browsers show this response in a frame only when the framing
				// page shares its origin.
				_activeProtocolDirectiveElement.GetResponse().AddHeader(@"X-Frame-Options", @"SAMEORIGIN");
			}
			// This is a verbatim string, so each doubled quote reaches PrintTagHandler as one
			// quote, and backslashes such as those in \[Cars#CACHE\] stay as written. Stylesheet
			// and script paths are relative, so they resolve against this page's URL.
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
            <h1 id=""default"">Auto Cache Option</h1>




<p>SELECT クエリの結果を、 CacheLocation 、または&rpCacheConnection と CacheProvider の両方で指定されたキャッシュデータベースに自動的にキャッシュします。 CacheQueryResult で設定します。</p>



<h2>Default Value</h2>
<p>false</p>

<h2>Remarks</h2>


<p><u>AutoCache</u> が設定されていると、API Server はテーブルデータのキャッシュを選択したデータベースに自動的に保存します。 <a href=""CalviLia_p_CacheQueryResult.rst"">CacheQueryResult</a> を追加設定すると、API Server はSELECT クエリを実行したときにキャッシュを更新し、APIs データからライブ結果を返します。</p>

<p>  

<h3>SELECT 結果を明示的にキャッシュする</h3>
</p>

<p><a href=""CalviLia_p_CacheQueryResult.rst"">CacheQueryResult</a> は、キャッシュのオフライン使用を維持しながら、リアルタイムでAPIs をクエリする手段です。SELECT ステートメントを実行するときには、<a href=""CalviLia_p_CacheQueryResult.rst"">CacheQueryResult</a> を設定してキャッシュを更新します。<u>AutoCache</u> と<a href=""CalviLia_p_CacheQueryResult.rst"">CacheQueryResult</a> セットでSELECT ステートメントを実行すると、API Server はリモートデータにクエリを実行し結果をキャッシュします。既存の行は上書きされます。つまり、SELECT ステートメントは、キャッシュのクエリではなくキャッシュの作成および更新に使用されます。 
データ操作コマンドはリモートデータに対しても実行されます。 
 </p>

<p>キャッシュされたデータをクエリするには、<a href=""CalviLia_p_Offline.rst"">Offline</a> プロパティを設定します。キャッシュデータをオンライン接続でクエリする必要がある場合は、 <var>#CACHE を</var> テーブル名に追加します。次に例を示します。 
<br/><pre lang="""">SELECT * FROM \[Cars#CACHE\]</pre></p>

<p>

<h3>キャッシュデータベースの設定</h3>
</p>

<p><u>AutoCache</u> が設定されている場合、API Server はシンプルなファイルベースキャッシュにキャッシュします。次のプロパティを使って、場所またはキャッシュを別のデータベースに構成できます。
<ul><li><a href=""CalviLia_p_CacheLocation.rst"">CacheLocation</a>：ファイルストアへのパスを指定します。</li><li><a href=""CalviLia_p_CacheProvider.rst"">CacheProvider</a> および<a href=""CalviLia_p_CacheConnection.rst"">CacheConnection</a>：ドライバーをデータベースと接続文字列に指定します。</li></ul></p>

<p>

<h2>参照</h2>
</p>

<p><ul><li><a href=""CalviLia_p_CacheQueryResult.rst"">CacheQueryResult</a>：キャッシュ内の対応するテーブルに返された各行を挿入または更新します。</li><li><a href=""#pg_strategies"">キャッシング：ベストプラクティス</a>：このセクションでは、<u>AutoCache</u> と<a href=""CalviLia_p_Offline.rst"">Offline</a> を併用する例と、キャッシュストラテジーの決定に関する情報を提供します。</li><li><a href=""CalviLia_p_CacheMetadata.rst"">CacheMetadata</a>：このプロパティは、APIs メタデータから取得したテーブルスキーマを永続化することによって、ネットワークを横断するメタデータの量を減らします。メタデータは、すべての接続で取得する必要はなく、一度取得するだけです。
</li><li><a href=""#pg_replicate"">REPLICATE ステートメント</a>：<u>AutoCache</u> セットでSELECT ステートメントを実行すると、<u>AutoCache</u> は内部的にREPLICATE ステートメントを呼び出します。REPLICATE ステートメントは、最初にキャッシュされたテーブルを削除するのではなく、インクリメンタル更新を有効にします。
</li><li><a href=""#pg_cache"">CACHE ステートメント</a>：CACHE ステートメントを使って、SELECT クエリを永続化し、キャッシュを管理（例えば、スキーマのリフレッシュ）ができます。</li></ul></p>

<p></p>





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

			// Both markers follow the whole body and are written back to back, with nothing
			// between them.
			Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"<! -- BEGIN CONTENT -->", false, false), ctx
);

			Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"<! -- END CONTENT -->", false, false), ctx
);

		}
		
		/// <summary>
		/// Always returns this instance; the local variable adds nothing beyond that.
		/// </summary>
		public Asn1Codec.KeywordBase GetRootKeyWord()
		{
			Asn1Codec.KeywordBase _rootKeyWord;
			_rootKeyWord = this;
			return _rootKeyWord;
		}

		/// <summary>
		/// Delegates all processing to KeywordBase.B with this object and ctx.
		/// </summary>
		public void ExecMIROREL(Asn1Codec.RequestContext ctx)
		{
			Asn1Codec.KeywordBase.B(this, ctx);
		}

	}
	
}
