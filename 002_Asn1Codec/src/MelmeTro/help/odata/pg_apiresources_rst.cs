/*
 * Renders a fixed Japanese help page that explains how API resources are queried, created, updated
 * and deleted with HTTP GET, POST, PUT and DELETE. It also covers overriding the HTTP method
 * through a query parameter or a header. Exec may first add an X-Frame-Options header, then writes
 * a series of literal HTML chunks to the request context through PrintTagHandler.WriteOutput, in
 * page order. The first chunk opens the layout table and content divs; the closing chunk shuts
 * them and loads the help scripts, so those two must stay paired around the body chunks. The class
 * serves as its own root keyword and hands execution to KeywordBase.B.
 */
using System.ComponentModel;
using System.Data.SqlClient;
using System.Web;
using MelmeTro;

namespace MelmeTro.help.odata {
internal sealed class pg_apiresources_rst : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage
{
  /// <summary>
  /// The constructor only passes three nulls and "*" to the base and keeps no state of its own, so
  /// every instance renders identical output.
  /// </summary>
  public pg_apiresources_rst() : base(null, null, null, "*")
  {
  }

  /// <summary>
  /// Apart from the header check, the output is constant text, so rendering the page twice yields
  /// the same HTML.
  /// </summary>
  protected internal override void Exec(Asn1Codec.RequestContext ctx)
  {
    Asn1Codec.WebContext webContext;
    // The header is added only when ContextHolder.J() returns a web context and ctx.output.V.E()
    // is at most 1; with no web context the page still renders but carries no header. SAMEORIGIN
    // lets browsers frame the page only from the same origin. The header is set before any chunk
    // is written, because headers go out ahead of the body.
    if ((webContext = Asn1Codec.ContextHolder.J()) != null && ctx.output.V.E() <= 1) webContext.GetResponse().AddHeader("X-Frame-Options", "SAMEORIGIN");

    // The stylesheet and script paths are relative to the page URL, so moving the page to a
    // different folder depth breaks every one of them.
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
            <h1 id=""default""> リソース</h1>






", false, false), ctx);
    Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"
<p>リソースはAPI に公開されたオブジェクトで、クエリ、作成、更新、および削除が可能です。リソースはフルレンジのCRUD 処理をサポートします。またCRUD の一部のみをサポートするように制限することもできます。次のHTTP メソッドは、EvdeFen API Serverによって公開されたリソースにCRUD 処理を行うために使われます。 

", false, false), ctx);
    Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"<h3>GET</h3>
</p>

", false, false), ctx);
    // In these verbatim strings, doubled quotes come out as single quote characters. The
    // backslashes before the square brackets are written out as literal characters in the sample
    // JSON.
    Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"<p>HTTP GET リクエストは、サーバーからリソースまたはリソースセットを取得するために使われます。次にコレクションの実施の例を示します。 
<br/><pre lang="""">GET https://localhost:8032/api.rsc/Cars</pre> 
以下は対応するレスポンスです。 
<br/><pre lang="""">{
  ""@odata.context"": ""http://localhost:8032/api.rsc/$metadata#Cars"",
  ""value"": \[
    { ""Id"": ""Id_1"", ""Color"": ""Color_1"", ""Model"": ""Model_1""},
    { ""Id"": ""Id_2"", ""Color"": ""Color_2"", ""Model"": ""Model_2""},
    { ""Id"": ""Id_3"", ""Color"": ""Color_3"", ""Model"": ""Model_3""}
  \]
} </pre>

", false, false), ctx);
    Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"<h3>POST</h3>
</p>

", false, false), ctx);
    Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"<p>HTTP POST リクエストはリソース内に新規リソースを作成することに使われます。リクエストは、新しいリソースを作成するために必要なインプットを含んでいなければなりません。次にリクエストの実施の例を示します。 
<br/><pre lang="""">POST https://localhost:8032/api.rsc/Cars
{
  ""Color"": ""Color_1"", ""Model"": ""Model_1"" 
}</pre> 
以下は対応するレスポンスです。 
<br/><pre lang="""">{""@odata.context"":""http://localhost:8032/api.rsc/$metadata#Cars"",""value"":\[{""Id"": ""1000"", ""Color"": ""Color_1"", ""Model"": ""Model_2"" }\]}</pre>

", false, false), ctx);
    Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"<h3>PUT</h3>
</p>

", false, false), ctx);
    Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"<p>HTTP PUT リクエストはリソースを更新することに使われます。主キーが必要です。次にリクエストの実施の例を示します。 
<br/><pre lang="""">PUT http://localhost:8032/api.rsc/Cars('Id_1') 
{
  ""Color"": ""Color_1"", ""Model"": ""Model_1""
}</pre> 
以下は対応するレスポンスです。 
<br/><pre lang="""">{""@odata.context"":""http://localhost:8032/api.rsc/$metadata#Cars/$entity"",  ""Id"": ""Id_1"", ""Color"": ""Color_1"", ""Model"": ""Model_1""}</pre>

", false, false), ctx);
    Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"<h3>削除</h3>
</p>

", false, false), ctx);
    Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"<p>HTTP DELETE リクエストはリソースを削除することに使われます。主キーが必要です。次にリクエストの実施の例を示します。 
<br/><pre lang="""">DELETE https://localhost:8032/api.rsc/Cars/('Id_1')</pre> 
レスポンスは、内容なし で、""204 No Contents"" HTTP ステータスラインです。 </p>

", false, false), ctx);
    Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"<p>
<h3>HTTP メソッドのオーバーライド</h3>
</p>

", false, false), ctx);
    Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"<p>クライアントのいくつかは、特定の処理のための正しいHTTP メソッドを発行することができないかもしれません。クエリ文字列インプットパラメータで""@x-http-method"" を使う、もしくは""X-HTTP-Method""HTTP ヘッダーを使うことで、リクエストのHTTP メソッドをオーバーライドすることができます。例えば、HTTP-PUT をサポートしていないクライアントはヘッダー <i>X-HTTP-Method:PUT</i> をGET リクエストに含み、リソースに更新リクエストを発行させることができます。 
</p>



", false, false), ctx);
    Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"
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
    // The two marker strings are written last, after the scripts, with nothing emitted between
    // them.
    Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- BEGIN CONTENT -->", false, false), ctx);
    Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- END CONTENT -->", false, false), ctx);
  }
  /// <summary>
  /// Returns the page itself, so a caller asking for the root keyword gets this same instance.
  /// </summary>
  public Asn1Codec.KeywordBase GetRootKeyWord()
  {
    return this;
  }

  /// <summary>
  /// Delegates to KeywordBase.B with this page and the same context; this method does nothing else.
  /// </summary>
  public void ExecMIROREL(Asn1Codec.RequestContext ctx)
  {
    Asn1Codec.KeywordBase.B(this, ctx);
  }

  #region Nested type: ResourceEntry

  /// <summary>
  /// Holds six plain fields with no checks; any relation between Length, Offset and Payload has to
  /// be kept by the code that fills them.
  /// </summary>
  internal sealed class ResourceEntry
  {
    internal string Name;
    internal int Length;
    internal int Offset;
    internal string Description;
    internal string Label;
    internal byte[] Payload;
  }

  #endregion
}

}
