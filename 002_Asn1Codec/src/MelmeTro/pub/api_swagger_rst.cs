/*
 * Renders the help page for the API's Swagger endpoint. Exec runs the shared config and public-URL
 * includes and applies an optional port id. It then builds page.url as the $swagger address and
 * prints the page heading and the format dropdown. Next it captures a fixed Swagger 2.0 JSON
 * literal into page.response and prints curl and jQuery examples that show it. No API calls or
 * item callbacks are involved.
 */
namespace MelmeTro.pub {
	internal sealed partial class api_swagger_rst : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage {
		
		public 			api_swagger_rst() : base((string)null, (string)null, (string)null, "*") {
		}
		
		/// <summary>
		/// Order matters here. page.puburl must be final, including any port suffix, before
		/// page.url is built from it. page.response must be captured before the example block that
		/// prints it.
		/// </summary>
		protected internal 			override void Exec(Asn1Codec.RequestContext ctx) {
			Asn1Codec.WebContext context = Asn1Codec.ContextHolder.GetCurrent();
			// This follows the same header rule as the singleton page: the header is added only
			// with a web context and only when the ctx.output check passes.
			if(context != null && ctx.output.V.E() <= 1) {
				Asn1Codec.ResponseWriter headers = context.GetResponse();
				headers.AddHeader("X-Frame-Options", "SAMEORIGIN");
			}
			Asn1Codec.IncludeTag.ExecuteScript((new Asn1Codec.IncludeTag(("~/includes/config.rst"), (string)null, GetScriptPath())), ctx);
			if(Asn1Codec.CheckStatement.EvaluateCheck((new Asn1Codec.CheckStatement((string)null, (string)null, ("hasvalue"), (string)null, (string)null, (string)null, ("[isolateHelpPage | def(\'false\')]"))), ctx)) {
				Asn1Codec.SetElement.ApplyTo((new Asn1Codec.SetElement((string)null, ("page.puburl"), ("<span class=\'page-pub-url\'></span>"), (string)null, (string)null)), ctx);
			}
			else {
				Asn1Codec.IncludeTag.ExecuteScript((new Asn1Codec.IncludeTag(("~/includes/pageurl.rst"), (string)null, GetScriptPath())), ctx);
			}
			// With a port id of abc, the connection gets _meta.connect:portid, and page.url ends
			// with port/abc/api.rsc/$swagger.
			if(Asn1Codec.CheckStatement.EvaluateCheck((new Asn1Codec.CheckStatement((string)null, ("_input.portid"), ("hasvalue"), (string)null, (string)null, (string)null, (string)null)), ctx)) {
				Asn1Codec.SetElement.ApplyTo((new Asn1Codec.SetElement((string)null, ("_meta.connect:portid"), ("[_input.portid]"), (string)null, (string)null)), ctx);
				Asn1Codec.SetElement.ApplyTo((new Asn1Codec.SetElement((string)null, ("page.puburl"), ("[page.puburl]port/[_input.portid | urlencode]/"), (string)null, (string)null)), ctx);
			}
			Asn1Codec.SetElement.ApplyTo((new Asn1Codec.SetElement((string)null, ("page.url"), ("[page.puburl]api.rsc/$swagger"), (string)null, (string)null)), ctx);
			// The heading text is fixed as /api.rsc/$swagger and leaves out any port path, while
			// the HTTP GET line shows the full page.url.
			Asn1Codec.PrintTagHandler.WriteOutput((new Asn1Codec.PrintTagHandler(("\r\n" + "\r\n" + " <h3 class=\"title\">/api.rsc/$swagger</h3>\r\n" + "  \r\n" + "  <p id=\"api-desc\">The Swagger endpoint for the API. This URL will list all the metadata for the available resources and actions for the API in Swagger format.  The Swagger response provides documentation for inputs and outputs, response types, and authentication mechanisms for each resource of the API.</p>\r\n" + "  \r\n" + "  <h4>HTTP GET (<small>[page.url]</small>)</h4>\r\n" + "    \r\n" + "  <div class=\"btn-group pull-right\">\r\n" + "    <button type=\"button\" class=\"btn btn-default dropdown-toggle format-btn\" data-toggle=\"dropdown\">\r\n" + "      JavaScript <span class=\"caret\"></span>\r\n" + "    </button>\r\n" + "    <ul class=\"dropdown-menu\" role=\"menu\">\r\n" + "      <li><a href=\"#\" onclick=\"mirorel.getJavascript();\">JavaScript</a></li>\r\n" + "      <li><a href=\"#\" onclick=\"mirorel.getCURL();\">CURL</a></li>\r\n" + "    </ul>\r\n" + "  </div>\r\n" + ""), false, false)), ctx);
			Asn1Codec.OutputStream backup;
			Asn1Codec.ContextState temp;
			string output;
			// The JSON is printed into temp instead of the page and stored in page.response.
			// backup is restored in finally, so the example markup below reaches the page even if
			// printing throws.
			backup =null;
			try {
				temp =new Asn1Codec.ContextState();
				backup =ctx.GetBuffer();
				ctx.SetBuffer(temp);
				// Square brackets in this JSON are written with a backslash, while unescaped
				// brackets elsewhere in these templates hold expressions such as [page.url]. The
				// document describes one logs path, keyed by Id, together with its logs schema and
				// a shared _Error schema.
				Asn1Codec.PrintTagHandler.WriteOutput((new Asn1Codec.PrintTagHandler(("{\r\n" + "  \"swagger\": \"2.0\",\r\n" + "  \"info\": {\r\n" + "    \"title\": \"API definitions\",\r\n" + "    \"version\": \"1.0.0\"\r\n" + "  },\r\n" + "  \"host\": \"localhost:8001\",\r\n" + "  \"schemes\": \\[\"http\"\\],\r\n" + "  \"basePath\": \"/api.rsc\",\r\n" + "  \"consumes\": \\[\"application/json\"\\],\r\n" + "  \"produces\": \\[\"application/json\"\\],\r\n" + "  \"paths\": {\r\n" + "    \"/logs(\'{Id}\')\": {\r\n" + "      \"get\": {\r\n" + "        \"summary\": \"Get entity from logs by key\",\r\n" + "        \"description\": \"Returns the entity with the key from logs\",\r\n" + "        \"tags\": \\[\"logs\"\\],\r\n" + "        \"parameters\": \\[{\r\n" + "            \"name\": \"Id\",\r\n" + "            \"in\": \"path\",\r\n" + "            \"description\": \"The key Id\",\r\n" + "            \"type\": \"string\"\r\n" + "          }\\],\r\n" + "        \"responses\": {\r\n" + "          \"200\": {\r\n" + "            \"description\": \"EntitySet logs\",\r\n" + "            \"schema\": {\"$ref\": \"#/definitions/logs\"}\r\n" + "          },\r\n" + "          \"default\": {\r\n" + "            \"description\": \"Unexpected error\",\r\n" + "            \"schema\": {\"$ref\": \"#/definitions/_Error\"}\r\n" + "          }\r\n" + "        }\r\n" + "      }\r\n" + "    }\r\n" + "  },\r\n" + "  \"definitions\": {\r\n" + "    \"logs\": {\r\n" + "      \"properties\": {\r\n" + "        \"Id\": {\"type\": \"string\"},\r\n" + "        \"Message\": {\"type\": \"string\"}\r\n" + "      }\r\n" + "    },\r\n" + "    \"_Error\": {\r\n" + "      \"properties\": {\"error\": {\"$ref\": \"#/definitions/_InError\"}}\r\n" + "    },\r\n" + "    \"_InError\": {\r\n" + "      \"properties\": {\r\n" + "        \"code\": {\"type\": \"string\"},\r\n" + "        \"message\": {\"type\": \"string\"}\r\n" + "      }\r\n" + "    }\r\n" + "  }\r\n" + "}"), false, false)), ctx);
				output =Asn1Codec.StringUtil.cH(temp.O());
				Asn1Codec.SetElement.ApplyTo((new Asn1Codec.SetCopyElement((string)null, ("page.response"), (output), (string)null, (string)null)), ctx);
			}
			finally {
				ctx.SetBuffer(backup);
			}
			// page.response is printed twice, once in the curl block and once in the JavaScript
			// block. page.url is used for both request examples.
			Asn1Codec.PrintTagHandler.WriteOutput((new Asn1Codec.PrintTagHandler(("\r\n" + "  \r\n" + "  <h4>Example</h4>\r\n" + "  <div class=\"ex-curl\">\r\n" + "    <h5>Request:</h5>\r\n" + "    <kbd>curl --header \"x-[app.companyshort | tolower]-authtoken: MY_AUTH_TOKEN\" \"[page.url]\"</kbd>\r\n" + "\r\n" + "    <h5>Response:</h5>\r\n" + "    <kbd>\r\n" + "      [page.response]\r\n" + "    </kbd>\r\n" + "  </div>\r\n" + "  \r\n" + "  <div class=\"ex-javascript\">\r\n" + "    <h5>Request:</h5>\r\n" + "<pre><code class=\"javascript\">$.get(\"[page.url]\", { \"@authtoken\": \"MY_AUTH_TOKEN\" }, function(data) {\r\n" + "$(\"#result\").html(data);\r\n" + "});</code></pre>\r\n" + "    \r\n" + "    <h5>Response:</h5>\r\n" + "<pre><code class=\"javascript\">[page.response]</code></pre>\r\n" + "  </div>"), false, false)), ctx);
		}
		
		public 			Asn1Codec.KeywordBase GetRootKeyWord() {
			Asn1Codec.KeywordBase rst =this;
			return rst;
		}
		
		public 			void ExecMIROREL(Asn1Codec.RequestContext ctx) {
			Asn1Codec.KeywordBase.B(this, ctx);
		}
	}
}
