/*
 * Renders a fixed help page on API discovery: a JSON service document at the service root, OData
 * metadata in XML via $metadata on the root or a resource URL, and a Swagger definition via
 * $swagger. Exec may set a frame header first, then writes the layout, text interleaved with
 * example URLs in pre blocks, the closing layout with scripts and two markers. Chunks go out in
 * call order, and several continue a paragraph left open by the one before.
 */
using System.Data.Sql;
using System.Data.SqlClient;
using System.Web;

using Asn1Codec;

namespace MelmeTro.help.odata
{
	sealed class pg_apimetadata_rst : KeywordBase, IMirorelPage
	{
		public pg_apimetadata_rst() : base(null, null, null, "*"){}
		
		protected internal override void Exec(RequestContext ctx)
		{
            WebContext web = ContextHolder.GetCurrent();
            // The header needs a current WebContext and ctx.output.V.E() of 1 or less; otherwise
            // only the HTML is written.
            if(web != null && ctx.output.V.E() <= 1)
            {
                web.GetResponse().AddHeader("X-Frame-Options", "SAMEORIGIN");
            }

			PrintTagHandler.WriteOutput(new PrintTagHandler(@"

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
            <h1 id=""default""> ディスカバリー</h1>




", false, false), ctx);
// This chunk ends inside an open paragraph; the next chunk's service-root URL and text finish it.
PrintTagHandler.WriteOutput(new PrintTagHandler(@"

<p>API Server は、自動的にリソースおよびアクションのメタデータ探索URL を生成します。API Server は、リソースのデータ型、プロパティが主" +
@"キーかどうか、およびリソースを正しく表すために必要な情報を検出します。 </p>

<p>次のセクションでは、API Server がどのようにAPI の機能を表すかを説明します。 </p>

<p>
<h2>サービスドキュメント</h2>

</p>

<p>サービスドキュメントはデフォルトで、JSON 形式のすべてのAPI の単純なリストです。サービスドキュメントは、メタデータ検出リクエストを含むすべてのリクエストが生成されるサービスルートから返されます。以下に、サービスルートの例を示します。 ", false, false), ctx);
// Closes the service-document paragraph, starts the metadata section and again ends mid-paragraph
// before the next URL.
PrintTagHandler.WriteOutput(new PrintTagHandler(@"<br/><pre lang="""">http://localhost:8032/api.rsc</pre> 
より詳細な情報を取得するには、メタデータURL にリクエストを投げます。 </p>

<p>
<h2>メタデータ URL</h2>

</p>

<p>API Server はOData コンシューマーに、OData メタデータドキュメントURL を通じてAPI 機能を公開します。メタデータドキュメントは、XML で返され、カラムのデータ型、" +
@"リソースのキー、および他の情報を含みます。「$metadata」をサービスルートに追加することで、完全なメタデータリソースにアクセスすることができます。 ", false, false), ctx);
// Root-level $metadata example; its trailing sentence stays in the paragraph that the
// resource-level example closes.
PrintTagHandler.WriteOutput(new PrintTagHandler(@"<br/><pre lang="""">http://localhost:8032/api.rsc/$metadata</pre> 
リソースのメタデータにアクセスするには、リソースのリソースURL に「$metadata」を追加します。 ", false, false), ctx);
// Closes the metadata paragraph and opens the Swagger one, whose URL follows in the next chunk.
PrintTagHandler.WriteOutput(new PrintTagHandler(@"<br/><pre lang="""">http://localhost:8032/api.rsc/Cars/$metadata</pre>
</p>

<p>
<h2>Swagger 定義</h2>

</p>

<p>API Server を通じて、公開するデータソースにつき、Swagger 定義が生成されます。Swagger 定義は、ドキュメントジェネレーターからクライアントライブラリジェネレーターに、Swagger コンシューマーに対してAPI リソースの機能を説明します。Swagger 定義は、クライアントに、人間および機械に読むことができるリソースプロパティデータ型、リソースアクション、サポートされるクエリオプションなどの説明を提供します。 </p>

<p>Swagger 定義を取得するには、サービスルートに「$swagger」を追加します： ", false, false), ctx);
// Ends the Swagger paragraph, which finishes the content before the shared closing layout.
PrintTagHandler.WriteOutput(new PrintTagHandler(@"<br/><pre lang="""">http://localhost:8032/api.rsc/$swagger</pre> 
</p>




", false, false), ctx);
// Closes the layout from the first chunk and loads the highlighter scripts and help.js in the
// order listed.
PrintTagHandler.WriteOutput(new PrintTagHandler(@"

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
  






", false, false), ctx);
PrintTagHandler.WriteOutput(new PrintTagHandler(@"<! -- BEGIN CONTENT -->", false, false), ctx);
PrintTagHandler.WriteOutput(new PrintTagHandler(@"<! -- END CONTENT -->", false, false), ctx);
		}
		
		/// <summary>
		/// Returns this page as its own root keyword.
		/// </summary>
		public KeywordBase GetRootKeyWord()
		{
			return this;
		}
		
		/// <summary>
		/// Runs the page through KeywordBase.B, which reaches this page's Exec, so the frame header
		/// and all the markup above are written on this path.
		/// </summary>
		public void ExecMIROREL(RequestContext ctx)
		{
			KeywordBase.B(this, ctx);
		}
	}
} // MelmeTro.help.odata
