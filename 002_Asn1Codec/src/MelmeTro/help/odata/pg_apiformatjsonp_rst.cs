/*
 * Serves a fixed Japanese help page showing how the $callback query parameter asks for JSONP,
 * where the JSON result comes back wrapped in a call to the named function, for example
 * myCallback( ... );. Exec may first add an X-Frame-Options header, then writes the page literal
 * and two marker strings to the request context. GetRootKeyWord and ExecMIROREL expose the page
 * through IMirorelPage, with the page as its own root keyword.
 */
namespace MelmeTro.help.odata {
  using System;
  using MelmeTro;
  using MelmeTro.src;
  using Asn1Codec;
  
  internal sealed partial class pg_apiformatjsonp_rst : KeywordBase, IMirorelPage {
    /// <summary>
    /// Passes three nulls and "*" to KeywordBase; the page has no other state to set up.
    /// </summary>
    public pg_apiformatjsonp_rst() : 
        base(null, null, null, "*") {
    }
    
    /// <summary>
    /// The output order is fixed: the page body first, then the begin marker, then the end marker.
    /// </summary>
    protected internal override void Exec(RequestContext ctx) {
      // A null web context from ContextHolder.J() skips only the header; the page is written
      // either way.
      WebContext resp = ContextHolder.J();
      // The header is added only when a web context exists and ctx.output.V.E() is below 2. A
      // value of 0 adds it and 3 skips it.
      if (((resp != null) 
                  && (ctx.output.V.E() < 2))) {
        ResponseWriter header = resp.GetResponse();
        // SAMEORIGIN lets browsers frame the page only from the same origin, and it is set before
        // any body text is written here.
        header.AddHeader("X-Frame-Options", "SAMEORIGIN");
      }
      // The sample response keeps a literal "..." in place of further entries, and \\[ and \\] put
      // a backslash before each bracket in the output. The stylesheet and script paths are
      // relative, so they depend on the folder depth of the URL the page is served from.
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
                      "        <h1 id=\"default\">JSONP</h1>\r\n\r\n\r\n\r\n\r" +
                      "\n\r\r\n<p>クエリパラメ" +
                      "ータに\"$callback=myCallback\"を追加することによって、JSONP 形式をリクエ" +
                      "ストすることができます。\"myCallback\" は、あなたがJSON の結果をラップしたい" +
                      "関数名です。次のリクエストとレスポンスの例を見てください。 \r\r\n<h3>リクエスト</h3" +
                      ">\r\r\n\r\n\r\n<br/><pre lang=\"\">http://localhost:800" +
                      "1/api.rsc/Cars?$callback=myCallback</pre>\r\n\r\n\r" +
                      "\r\n<h3>レスポンス</h3>\r\r\n\r\n\r\n<br/><pre lang" +
                      "=\"\">myCallback(\r\n  {\r\n    \"@odata.context\": \"http://localhost:8032/api.rsc/" +
                      "$metadata#Cars\",\r\n    \"value\": \\[\r\n      {\r\n        \"Id\": \"1000\", \r\n     " +
                      "   \"Model\": \"Accord\"\r\n      },\r\n      ...\r\n    \\]\r" +
                      "\n  }\r\n);</pre>\r\n</p>\r\r\n\r\n\r\n\r\n\r\n              </p" +
                      ">\r\n              <table style=\"width:450px;\"><tbody" +
                      "><tr><td>&nbsp;</td></tr></tbody></table>\r\n            </div>\r\n          </div" +
                      ">\r\n                  <table style=\"width:450px;\"><tr><td>&nbsp;</td></tr></tab" +
                      "le>\r\n      </div>\r\n    </td>\r\n  </tr></table>\r\n\r\n<script type=\"text/javascri" +
                      "pt\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/XRegExp.js\"></script> \r\n<script ty" +
                      "pe=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/shCore.js\"></script>" +
                      "\r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/sh" +
                      "Autoloader.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/help.js\"></sc" +
                      "ript>\r\n  \r\n\r\n\r\n\r\n\r\n\r\n", false, false), ctx);
      // The markers come right after the body and right after each other, so nothing is written
      // between them.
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
    /// Passes this page and the context to KeywordBase.B instead of calling Exec directly.
    /// </summary>
    public void ExecMIROREL(RequestContext ctx) {
      KeywordBase.B(this, ctx);
    }

  }
}
