/*
 * Serves a fixed Japanese help page explaining that the @html query parameter turns an API
 * response into a plain, unstyled HTML table, with a sample request and a sample response. Exec
 * may first add an X-Frame-Options header, then writes the page literal followed by two marker
 * strings. GetRootKeyWord and ExecMIROREL tie the page into IMirorelPage, with the page as its own
 * root keyword.
 */
namespace MelmeTro.help.odata {
  using System;
  using MelmeTro;
  using MelmeTro.src;
  using Asn1Codec;
  
  internal sealed partial class pg_apiformathtml_rst : KeywordBase, IMirorelPage {
    /// <summary>
    /// Passes three nulls and "*" to KeywordBase; the page has no other state to set up.
    /// </summary>
    public pg_apiformathtml_rst() : 
        base(null, null, null, "*") {
    }
    
    /// <summary>
    /// The output order is fixed: the page body first, then the begin marker, then the end marker.
    /// </summary>
    protected internal override void Exec(RequestContext ctx) {
      // When ContextHolder.J() gives null, only the header step is skipped and the page is still
      // written.
      WebContext resp = ContextHolder.J();
      // The header is added only when a web context exists and ctx.output.V.E() is below 2, so a
      // value of 1 adds it and 2 does not.
      if (((resp != null) 
                  && (ctx.output.V.E() < 2))) {
        // SAMEORIGIN lets browsers frame this page only from pages of the same origin, and it is
        // set before any body text is written here.
        ResponseWriter header = resp.GetResponse();
        header.AddHeader("X-Frame-Options", "SAMEORIGIN");
      }
      // The sample response is HTML-escaped with &lt; and &gt;, so the browser shows it as text
      // inside the pre block instead of rendering a table.
      PrintTagHandler.WriteOutput(new PrintTagHandler("\r\n\r\n\r\n<link rel=\"stylesheet\" type=\"text/css\" href=\"../lib/syntaxhighlighte" +
                      "r-3.0.83/styles/shCore.css\" />\r\n<link rel=\"stylesheet\" type=\"text/css\" hre" +
                      "f=\"../lib/syntaxhighlighter-3.0.83/styles/shThemeDefault.css\" />\r\n<link rel=" +
                      "\"stylesheet\" type=\"text/css\" href=\"../../ui/common/css/help.css\" />\r\n<link " +
                      "rel=\"stylesheet\" type=\"text/css\" href=\"../lib/tree.css\" />\r\n\r\n<table bor" +
                      "der=\"0\" cellpadding=\"0\" cellspacing=\"0\" id=\"whlayout\">\r\n  <tr id=\"whconte" +
                      "nt\"> \r\n        <td height=\"100%\" id=whleftcol width=\"1%\" style=\"min-width:" +
                      "290px;\">        \r\n      <div id=\'whsizer\' style=\'width:280px;\'>\r\n            " +
                      "\r\n      </div>\r\n    </td>\r\n        \r\n    <td > \r\n      <div id=whiframe>     " +
                      "   \r\n                <div id=\"wrapper\">\r\n          <div id=\"content\">\r\n    " +
                      "        <h1 id=\"default\">HTML</h1>\r\n\r\n\r\n\r\n\r\n\r" +
                      "\r\n<p>リクエストに\"@html\" " +
                      "のクエリパラメータを加えることによって、API レスポンスをシンプルにス" +
                      "タイルされていないHTML テーブル形式にすることができます。次のリクエストとレスポン" +
                      "スの例を見てください。 \r\r\n<h3>リクエスト</h3>\r\r\n\r\n\r\n<br/><pre l" +
                      "ang=\"\">http://localhost:8001/api.rsc/Cars?@html</pre>\r" +
                      "\n\r\n\r\r\n<h3>レスポンス</h3>\r\r\n\r\n\r\n<br/><pre" +
                      " lang=\"\">&lt;table&gt;\r\n  &lt;tr&gt;&lt;th&gt;Id&lt;/th&gt;&lt;th&gt;Model&l" +
                      "t;/th&gt;&lt;/tr&gt;\r\n  &lt;tr&gt;&lt;td&gt;1000&lt;/td&gt;&lt;td&gt" +
                      ";Accord&lt;/td&gt;&lt;/tr&gt;\r\n&lt;/table&gt;</pre>\r" +
                      "\n</p>\r\r\n\r\n\r\n\r\n\r\n              </p>\r\n            " +
                      "  <table style=\"width:450px;\"><tbody><tr><td>&nbsp;</td></tr></tbody></table>\r\n   " +
                      "         </div>\r\n          </div>\r\n                  <table style=\"width" +
                      ":450px;\"><tr><td>&nbsp;</td></tr></table>\r\n      </div>\r\n    </td>\r\n  </tr></" +
                      "table>\r\n\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/sc" +
                      "ripts/XRegExp.js\"></script> \r\n<script type=\"text/javascript\" src=\"../lib/syntax" +
                      "highlighter-3.0.83/scripts/shCore.js\"></script>\r\n<script type=\"text/javascript\" s" +
                      "rc=\"../lib/syntaxhighlighter-3.0.83/scripts/shAutoloader.js\"></script>\r\n<script typ" +
                      "e=\"text/javascript\" src=\"../lib/help.js\"></script>\r\n  \r\n\r\n\r\n\r\n\r\n\r\n", false, false), ctx);
      // The two markers follow the body directly after each other, with nothing written between
      // them.
      PrintTagHandler.WriteOutput(new PrintTagHandler("<! -- BEGIN CONTENT -->", false, false), ctx);
      PrintTagHandler.WriteOutput(new PrintTagHandler("<! -- END CONTENT -->", false, false), ctx);
    }
    
    /// <summary>
    /// Returns the instance itself as the root keyword for IMirorelPage.
    /// </summary>
    public KeywordBase GetRootKeyWord() {
      return this;
    }
    
    /// <summary>
    /// Passes this page and the context to KeywordBase.B rather than calling Exec directly.
    /// </summary>
    public void ExecMIROREL(RequestContext ctx) {
      KeywordBase.B(this, ctx);
    }

  }
}
