/*
 * Serves a fixed Japanese help page headed XML, explaining that adding $format=atom to the query,
 * or sending an application/xml HTTP header, returns results as an OData Atom feed, followed by a
 * sample request and an escaped sample feed. Exec may first add an X-Frame-Options header, then
 * writes the page literal and two marker strings to the request context through
 * PrintTagHandler.WriteOutput. GetRootKeyWord and ExecMIROREL connect the page to IMirorelPage,
 * with the page serving as its own root keyword.
 */
namespace MelmeTro.help.odata {
  using System;
  using MelmeTro;
  using MelmeTro.src;
  using Asn1Codec;
  
  /// <summary>
  /// The page has no fields, and everything it outputs is a literal inside Exec. Editing the help
  /// text means editing those strings and keeping their escapes intact.
  /// </summary>
  internal sealed class pg_apiformatodata_rst : KeywordBase, IMirorelPage {
    /// <summary>
    /// Passes three nulls and "*" to KeywordBase; the page has nothing else to set up.
    /// </summary>
    public pg_apiformatodata_rst() : 
        base(null, null, null, "*") {
    }
    
    /// <summary>
    /// The output order is fixed: the page body first, then the begin marker, then the end marker.
    /// </summary>
    protected internal override void Exec(RequestContext ctx) {
      // A null web context from ContextHolder.J() skips only the header step, and the page is
      // still written.
      WebContext resp = ContextHolder.J();
      // The header is added only when a web context exists and ctx.output.V.E() is below 2. For
      // example, 1 adds it and 2 leaves the headers unchanged.
      if (((resp != null) 
                  && (ctx.output.V.E() < 2))) {
        ResponseWriter header = resp.GetResponse();
        // SAMEORIGIN lets browsers frame this page only from the same origin, and it is set before
        // this method writes any body text.
        header.AddHeader("X-Frame-Options", "SAMEORIGIN");
      }
      // The sample Atom feed is escaped with &lt; and &gt;, so the browser shows the XML as text
      // inside the pre block instead of parsing it as tags. Its namespace URIs are only part of
      // the sample text. The stylesheet and script links are relative paths, so they break if the
      // page is served from a different folder depth.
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
                      "        <h1 id=\"default\">XML</h1>\r\n\r\n\r\n" +
                      "\r\n\r\n\r\r\n<p>クエリパラ" +
                      "メータに\"$format=atom\"を追加すること、もしくはリクエストに\"application" +
                      "/xml\" にHTTP ヘッダーを追加することにより、XML （OData・Atom）形式の" +
                      "リクエストをすることができます。次のリクエストとレスポンスの例を参照してください" +
                      "。 \r\r\n<h3>リクエスト</h3>\r\r\n\r\n\r\n<br/><pre lang=\"\">" +
                      "http://localhost:8001/api.rsc/Cars?$format=atom</pre>\r" +
                      "\n\r\n\r\r\n<h3>レスポンス</h3>\r\r\n\r\n\r\n<br/><pre" +
                      " lang=\"\">&lt;?xml version=\"1.0\" encoding=\"UTF-8\"?&gt;\r\n&lt;fe" +
                      "ed xmlns=\"http://www.w3.org/2005/Atom\" xml:base=\"http://localhost:8032/api.rsc/" +
                      "\" xmlns:m=\"http://docs.oasis-open.org/odata/ns/metadata\" xmlns:info=\"http://www.fe" +
                      "edhub.example/ns?BeldeVio/v2/\" xmlns:d=\"http://docs.oasis-open.org/odata/ns/data\"&gt;\r\n  " +
                      "&lt;title type=\"text\"&gt;Cars&lt;/title&gt;\r\n  &lt;id&gt;http://localhost" +
                      ":8032/api.rsc/Cars/&lt;/id&gt;\r\n  &lt;updated&gt;2015-04-23T18:36:20-04:00&lt;/up" +
                      "dated&gt;\r\n  &lt;entry&gt;\r\n  &lt;title&gt;1000&lt;/title&gt;&lt;id&gt;http://l" +
                      "ocalhost:8032/api.rsc/Cars(\'1000\')&lt;/id&gt;\r\n  &lt;category term=\"EvdeFen.Cars\" s" +
                      "cheme=\"http://docs.oasis-open.org/odata/ns/scheme\" /&gt;\r\n  &lt;link rel=\"edit\" tit" +
                      "le=\"Cars\" href=\"Cars(\'1000\')\"/&gt;\r\n  &lt;content type=\"application/xml\"&gt;\r" +
                      "\n    &lt;m:properties&gt;\r\n      &lt;d:Id m:type=\"String\"&gt;1000&lt;/d" +
                      ":Id&gt;\r\n      &lt;d:Model m:type=\"String\"&gt;Accord&lt;/d:Model" +
                      "&gt;\r\n    &lt;/m:properties&gt;\r\n  &lt;/content&gt;\r\n  &lt;/entry&gt;" +
                      "\r\n&lt;/feed&gt;</pre> \r\n</p>\r\r\n\r\n\r\n\r\n\r" +
                      "\n              </p>\r\n              <table " +
                      "style=\"width:450px;\"><tbody><tr><td>&nbsp;</td></tr></tbody></table>\r\n           " +
                      " </div>\r\n          </div>\r\n                  <table style=\"width:450px;\"" +
                      "><tr><td>&nbsp;</td></tr></table>\r\n      </div>\r\n    </td>\r\n  </tr></table>\r\n\r" +
                      "\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0.83/scripts/XRegEx" +
                      "p.js\"></script> \r\n<script type=\"text/javascript\" src=\"../lib/syntaxhighlighter-3.0." +
                      "83/scripts/shCore.js\"></script>\r\n<script type=\"text/javascript\" src=\"../lib/syntax" +
                      "highlighter-3.0.83/scripts/shAutoloader.js\"></script>\r\n<script type=\"text/javascript" +
                      "\" src=\"../lib/help.js\"></script>\r\n  \r\n\r\n\r\n\r\n\r\n\r\n", false, false), ctx);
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
