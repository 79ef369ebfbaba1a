/*
 * Renders the fixed Japanese help page for the mirorel:unset keyword. The page explains removing
 * an attribute from an item, or removing the item itself, and documents the item and attr
 * parameters, where attr accepts a glob mask. Its example removes an attribute inside a
 * fileListDir call. Exec may first add a same-origin framing header to the live response, then
 * streams one literal HTML block and two marker strings into the request context. GetRootKeyWord
 * and ExecMIROREL let the page act as its own root keyword, and the latter hands off to
 * KeywordBase.B.
 */
using Asn1Codec;

namespace MelmeTro.help.odata {
  
  /// <summary>
  /// Help page for the mirorel:unset keyword. The "*" passed to the base constructor is kept identical
  /// across these help pages; the three nulls are passed through unchanged.
  /// </summary>
  sealed class pg_RSBunset_rst : KeywordBase, IMirorelPage {
    
    public pg_RSBunset_rst() : base(null, null, null, "*") {}
    
    protected override internal void Exec(RequestContext ctx) {
      // GetWebContext may return null; in that case only the header step is skipped, and the HTML
      // below is still written.
      WebContext webContext = ContextHolder.GetWebContext();
      ResponseWriter response;
      // The header is added only while ctx.output.V.E() is at most 1. With a larger value, the
      // same HTML is emitted and the response headers are left alone.
      if (webContext != null && ctx.output.V.E() <= 1) {
        response = webContext.GetResponse();
        // SAMEORIGIN lets browsers show this response in a frame only when the framing page has
        // the same origin.
        response.AddHeader("X-Frame-Options", "SAMEORIGIN");      
      }
      // This is a verbatim literal, so each doubled quote becomes one quote in the output. The two
      // false arguments go to PrintTagHandler unchanged, and the stylesheet and script paths are
      // relative to the page's own location.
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
            <h1 id=""default"">mirorel:unset</h1>






<p><a href=""pg_RSBunset.rst"">mirorel:unset</a> キーワードは、アイテムからのアトリビュート、もしくはアイテム自身を削除するために使われます。</p>


<p>
<h2>パラメータ</h2>

<ul><li>item:アトリビュートが削除されるアイテム。アイテムを指定しない場合には、ディフォルトアウトプットアイテムが使われます。このパラメータはアイテムを削除するためにも使われます。</li><li>attr:アイテムから削除するアトリビュート。glob mask を使って、複数のパラメータを削除することができます。例えば、""*.foo""。 </li></ul>

<h2>アトリビュートの制御</h2>

None

<h2>サンプル</h2>
</p>

<p>追加される前にアイテムからアトリビュートを削除する：
<br/><pre lang=""xml"">&lt;mirorel:call op=""fileListDir""&gt;
  &lt;mirorel:unset attr=""file:size""/&gt;
  &lt;mirorel:push/&gt;
&lt;/mirorel:call&gt;</pre>


<h2>参照</h2>

<ul><li><a href=""pg_RSBset.rst"">mirorel:set</a>:アイテムでアトリビュートを設定。</li></ul>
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
      // The begin and end markers are written as two separate calls after the body, with nothing
      // between them.
      PrintTagHandler.WriteOutput(new PrintTagHandler(@"<! -- BEGIN CONTENT -->", false, false), ctx);
      PrintTagHandler.WriteOutput(new PrintTagHandler(@"<! -- END CONTENT -->", false, false), ctx);
    }
    
    /// <summary>
    /// Returning this makes the page its own root keyword.
    /// </summary>
    public KeywordBase GetRootKeyWord() {
      return this;
    }

    public void ExecMIROREL(RequestContext ctx) {
      // Hands execution to KeywordBase.B with this page as the keyword.
      KeywordBase.B(this, ctx);
    }
    internal sealed class PageState {
      internal string Title;
      internal byte[] KeyBytes;
      internal byte[] Payload;
      internal HashComputer Owner;
      internal StreamAdapter Source;
    }
  }
}
