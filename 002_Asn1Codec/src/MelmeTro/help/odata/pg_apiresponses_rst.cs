/*
 * Renders a fixed Japanese help page listing typical server responses for API resources, as a
 * table of status codes from 200 OK to 501 Not Implemented, each with its meaning. Exec may add an
 * X-Frame-Options header, then writes four literal HTML chunks in order: the layout opening, the
 * status table, the layout closing with scripts, and two marker strings. The class acts as its own
 * root keyword and passes execution to KeywordBase.B.
 */
using System.Data.SqlClient;
using System.Web;
using MelmeTro;

namespace MelmeTro.help.odata {
internal sealed class pg_apiresponses_rst : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage
{
  public pg_apiresponses_rst() : base(null, null, null, "*")
  {
  }

  protected internal override void Exec(Asn1Codec.RequestContext ctx)
  {
    Asn1Codec.WebContext webContext;
    // Sets SAMEORIGIN framing only when ContextHolder.J() yields a web context and
    // ctx.output.V.E() is 1 or less. It runs before any chunk is written, so the header precedes
    // the body.
    if ((webContext = Asn1Codec.ContextHolder.J()) != null && ctx.output.V.E() <= 1) webContext.GetResponse().AddHeader("X-Frame-Options", "SAMEORIGIN");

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
            <h1 id=""default""> サーバーレスポンス</h1>






", false, false), ctx);
    // The status table is literal markup. Adding a code means adding a row with a nowrap status
    // cell and a description cell, matching the hidden first row that fixes two columns.
    Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"
<p>次は、API リソースに対する代表的なサーバーレスポンスのリスト、およびいつそのようなレスポンスが返されるかの説明です。 <p /><center><table class='table'><tr style='display: none;'><td /><td /></tr><tr><td style=""white-space:nowrap"">200 OK</td><td>リクエストはエラーなしでサーバーにより処理されました。</td></tr><tr><td style=""white-space:nowrap"">201 Created</td><td>リクエストは成功し、サーバーで指定されたリソースが作成されました。</td></tr><tr><td style=""white-space:nowrap"">204 No Content</td><td>リクエストされたリソースがnull 値もしくは、サービスがreturn=minimal preference が適用される場合、リクエストはこのステータスを返します。</td></tr><tr><td style=""white-space:nowrap"">400 Bad Request</td><td>リクエストは受付できないか、必要なパラメータを満たしていません。</td></tr><tr><td style=""white-space:nowrap"">401 Unauthorized</td><td>このユーザーは認証されていないか、このリソースへのアクセスが承認されていません。</td></tr><tr><td style=""white-space:nowrap"">403 Forbidden</td><td>このリソースへのアクセスが拒否されました。</td></tr><tr><td style=""white-space:nowrap"">404 Not Found</td><td>リソースが存在しません。</td></tr><tr><td style=""white-space:nowrap"">405 Method Not Allowed</td><td>指定されたHTTP メソッドはこのリソースでは許可されていません。</td></tr><tr><td style=""white-space:nowrap"">501 Not Implemented</td><td>サーバーは、要求を充足する機能をサポートしていません。このレスポンスは、サーバーがリクエストメソッドを認識しないときで、存在するリソースではサポートすることができない場合に返されます。 </td></tr></table></center><p /> 
</p>



", false, false), ctx);
    // Closes the divs and the table opened by the first chunk and loads the help scripts, so the
    // two chunks must change together.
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
    Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- BEGIN CONTENT -->", false, false), ctx);
    Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<! -- END CONTENT -->", false, false), ctx);
  }
  /// <summary>
  /// Returns this instance as its own root keyword.
  /// </summary>
  public Asn1Codec.KeywordBase GetRootKeyWord()
  {
    return this;
  }

  /// <summary>
  /// Hands the page and the context to KeywordBase.B unchanged.
  /// </summary>
  public void ExecMIROREL(Asn1Codec.RequestContext ctx)
  {
    Asn1Codec.KeywordBase.B(this, ctx);
  }
}

}
