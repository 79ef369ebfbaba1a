/*
 * Renders the fixed Japanese help page for the mirorel:validate keyword, which raises an error
 * when a required attribute is missing. The page documents the item, attr, code and desc
 * parameters, with mirorel.validate as the default error code. Exec adds a same-origin framing
 * header when a web context exists and ctx.output.V.E() is at most 1. It then writes the page body
 * and the two content markers, in that order.
 */
using Asn1Codec;

namespace MelmeTro.help.odata {
  
  /// <summary>
  /// Help page for the mirorel:validate keyword, built the same way as the other help pages.
  /// </summary>
  sealed class pg_RSBvalidate_rst : KeywordBase, IMirorelPage {
    
    /// <summary>
    /// Passes the same three nulls and "*" as the other help page constructors.
    /// </summary>
    public pg_RSBvalidate_rst() : base(null, null, null, "*") {}
    
    protected override internal void Exec(RequestContext ctx) {
      WebContext webContext = ContextHolder.GetWebContext();
      ResponseWriter response;
      // Both conditions must hold before GetResponse is called. Without a web context, the page is
      // still written, just without the header.
      if (webContext != null && ctx.output.V.E() <= 1) {
        response = webContext.GetResponse();
        // SAMEORIGIN restricts framing of this response to pages from the same origin.
        response.AddHeader("X-Frame-Options", "SAMEORIGIN");      
      }
      // The example shown to readers checks _query.Id and supplies its own desc text in place of
      // the default required-attribute message. The see-also entry links to the mirorel:throw
      // page.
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
            <h1 id=""default"">mirorel:validate</h1>






<p><a href=""pg_RSBvalidate.rst"">mirorel:validate</a> を使って、必須の値が提供されない場合にエラーをスローできます。

<h2>パラメータ</h2>

<ul><li>item:確認するアトリビュートを含むアイテム。 </li><li>attr:確認するアトリビュート。アトリビュートが存在しない場合、エラーが投げられます。</li><li>code:確認が失敗した場合に投げられるエラーコード。デフォルトは""mirorel.validate"" です。</li><li>desc:確認が失敗した場合に投げられるエラー説明。デフォルトで、指定されたアトリビュートが必須である旨のメッセージが投げられます。</li></ul>

<h2>サンプル</h2>
</p>

<p>_query アイテムがId アトリビュートを含まない場合には、特定のメッセージが投げられます：
<br/><pre lang=""xml"">&lt;mirorel:validate attr=""_query.Id""   desc=""The Id is required to delete.""/&gt;</pre>

<h2>参照</h2>

<ul><li><a href=""pg_RSBthrow.rst"">mirorel:throw</a>:クリプト内から（例外）エラーをあげます。</li></ul>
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
  







", false, false), ctx);
      // The markers follow the body as two separate writes, with nothing between them.
      PrintTagHandler.WriteOutput(new PrintTagHandler(@"<! -- BEGIN CONTENT -->", false, false), ctx);
      PrintTagHandler.WriteOutput(new PrintTagHandler(@"<! -- END CONTENT -->", false, false), ctx);
    }
    
    /// <summary>
    /// The page answers as its own root keyword.
    /// </summary>
    public KeywordBase GetRootKeyWord() {
      return this;
    }
    public void ExecMIROREL(RequestContext ctx) {
      // Execution is handed to KeywordBase.B with this instance.
      KeywordBase.B(this, ctx);
    }
  }
}
