/*
 * Renders the help page for the /api.rsc service directory endpoint. Exec runs the shared config
 * script, builds page.puburl and then page.url as context attributes, prints an HTML body that
 * interpolates them, and finally runs a formatting script. Every step reads or writes the same
 * RequestContext, so the order of the steps decides which values the printed text sees.
 */
using Asn1Codec;

namespace MelmeTro.pub
{
  internal sealed class api_service_rst : KeywordBase, IMirorelPage
  {
    public api_service_rst()
      : base((string)null, (string)null, (string)null, "*")
    {
      
    }

    protected internal override void Exec(RequestContext ctx)
    {
      var suc = ContextHolder.J();
      // The frame header is added only when ContextHolder.J() returns an object and
      // ctx.output.V.E() is at most 1; otherwise the page renders without it.
      if (suc != null && ctx.output.V.E() <= 1)
      {
        var cWeb = suc.GetResponse();
        // SAMEORIGIN lets the page be framed only by pages from its own origin.
        cWeb.AddHeader("X-Frame-Options", "SAMEORIGIN");
      }



      // The config script runs before the checks below, which read attributes from the same
      // context.
      IncludeTag.ExecuteScript(new IncludeTag("~/includes/config.rst", (string)null, GetScriptPath()), ctx);
      // When this check passes, page.puburl becomes an empty span placeholder and pageurl.rst is
      // skipped; otherwise that script supplies the URL.
      if (CheckStatement.EvaluateCheck(new CheckStatement((string)null, (string)null, "hasvalue", (string)null, (string)null, (string)null, "[isolateHelpPage | def('false')]"), ctx))
      {
        SetElement.ApplyTo(new SetElement((string)null, "page.puburl", "<span class='page-pub-url'></span>", (string)null, (string)null), ctx);
      }
      else
      {
        IncludeTag.ExecuteScript(new IncludeTag("~/includes/pageurl.rst", (string)null, GetScriptPath()), ctx);
      }
      if (CheckStatement.EvaluateCheck(new CheckStatement((string)null, "_input.portid", "hasvalue", (string)null, (string)null, (string)null, (string)null), ctx))
      {
        SetElement.ApplyTo(new SetElement((string)null, "_meta.connect:portid", "[_input.portid]", (string)null, (string)null), ctx);
        SetElement.ApplyTo(new SetElement((string)null, "page.puburl", "[page.puburl]port/[_input.portid | urlencode]/", (string)null, (string)null), ctx);
      }

      SetElement.ApplyTo(new SetElement((string)null, "page.url", "[page.puburl]api.rsc", (string)null, (string)null), ctx);

      // Square brackets mark template expressions here, so the JSON array brackets in the sample
      // responses are backslash-escaped to print as literal text.
      PrintTagHandler.WriteOutput(new PrintTagHandler("\r\n\r\n <h3 class=\"title\">/api.rsc</h3>\r\n  \r\n  <p id=\"api-desc\">サービスディレクトリエンドポイント。このURL はAPI のすべての利用可能なリソースとアクションをリストします。リソースはEntitySet アイテムとして定義され、アクションはFunctionImport アイテムとして定義されます。</p>\r\n  \r\n  <h4>HTTP GET (<small>[page.url]</small>)</h4>\r\n\r\n  <div class=\"btn-group pull-right\">\r\n    <button type=\"button\" class=\"btn btn-default dropdown-toggle format-btn\" data-toggle=\"dropdown\">\r\n      JavaScript <span class=\"caret\"></span>\r\n    </button>\r\n    <ul class=\"dropdown-menu\" role=\"menu\">\r\n      <li><a href=\"#\" onclick=\"mirorel.getJavascript();\">JavaScript</a></li>\r\n      <li><a href=\"#\" onclick=\"mirorel.getCURL();\">CURL</a></li>\r\n    </ul>\r\n  </div>\r\n  \r\n  <h4>例</h4>\r\n  <div class=\"ex-curl\">\r\n    <h5>リクエスト:</h5>\r\n    <kbd>curl --header \"x-[app.companyshort | tolower]-authtoken: MY_AUTH_TOKEN\" \"[page.url]\"</kbd>\r\n    \r\n    <h5>レスポンス:</h5>\r\n    <kbd>\r\n      {\"@odata.context\":\"[page.url]/$metadata#\",\"value\":\\[{\"name\":\"Table1\",\"kind\":\"EntitySet\",\"url\":\"Table1\"},{\"name\":\"Table2\",\"kind\":\"EntitySet\",\"url\":\"Table2\"},{\"name\":\"Action1\",\"kind\":\"FunctionImport\",\"url\":\"Action1\"}\\]}\r\n    </kbd>\r\n  </div>\r\n  \r\n  <div class=\"ex-javascript\">\r\n    <h5>リクエスト:</h5>\r\n<pre><code class=\"javascript\">$.get(\"[page.url]\", { \"@authtoken\": \"MY_AUTH_TOKEN\" }, function(data) {\r\n$(\"#result\").html(JSON.stringify(data));\r\n});</code></pre>\r\n    \r\n    <h5>レスポンス:</h5>\r\n<pre><code class=\"javascript\">{ \r\n  \"@odata.context\":\"[page.url]/$metadata#\",\r\n  \"value\":\\[\r\n    {\"name\":\"Table1\",\"kind\":\"EntitySet\",\"url\":\"Table1\"},\r\n    {\"name\":\"Table2\",\"kind\":\"EntitySet\",\"url\":\"Table2\"},\r\n    {\"name\":\"Action1\",\"kind\":\"FunctionImport\",\"url\":\"Action1\"}\r\n  \\]\r\n}</code></pre>\r\n  </div>\r\n  ", false, false), ctx);


      IncludeTag.ExecuteScript(new IncludeTag("~/includes/api-format.rst", (string)null, GetScriptPath()), ctx);
    }

    public KeywordBase GetRootKeyWord()
    {
      // The page is its own root keyword.
      return this;
    }

    public void ExecMIROREL(RequestContext ctx)
    {
      KeywordBase.B(this, ctx);
    }
  }

}
