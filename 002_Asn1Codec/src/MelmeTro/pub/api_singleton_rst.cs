/*
 * Renders the help page for one singleton API resource. Exec sets up the URLs and a default script
 * path, then walks the API listing through OnApiItem to find the script for [singleton]. It next
 * calls mirorelGetInfo with OnInfoItem to gather the name, description, allowed methods and a
 * sample JSON body in page.resp. After that it prints a GET panel, a PUT panel only when the
 * methods include put, and a properties table whose rows come from a second info call through
 * OnPropertyRow. The handlers share state only through context variables such as tmp.count,
 * tmp.comma, page.resp, page.methods and page.hasattrs, so the order of calls in Exec matters.
 */
using System;
namespace MelmeTro.pub {
	internal sealed class api_singleton_rst : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage {
		
		/// <summary>
		/// The delegates for the item callbacks are static and built on first use, in Exec,
		/// OnInfoItem or OnPropertyRow. After that every instance and every request reuses the same
		/// five delegates.
		/// </summary>
		private 			static Asn1Codec.ContextAction apiItemCallback;
		private 			static Asn1Codec.ContextAction infoItemCallback;
		private 			static Asn1Codec.ContextAction propertyRowCallback;
		private 			static Asn1Codec.ContextAction methodCallback;
		private 			static Asn1Codec.ContextAction valueCallback;
		
		public 			api_singleton_rst() : base((string)null, (string)null, (string)null, "*") {
		}
		
		/// <summary>
		/// Runs the page in four stages: configuration and URL setup, resource lookup, info
		/// gathering, then HTML output. Every context value that the printed markup reads in
		/// brackets is set before the first PrintTagHandler call that writes to the page.
		/// </summary>
		protected internal 			override void Exec(Asn1Codec.RequestContext ctx) {
			Asn1Codec.WebContext context = Asn1Codec.ContextHolder.GetCurrent();
			// The X-Frame-Options header limits framing to pages of the same origin. It is added
			// only when a web context is present and the check on ctx.output passes; without a web
			// context the page still renders but no header is set.
			if(context != null && ctx.output.V.E() <= 1) {
				Asn1Codec.ResponseWriter headers = context.GetResponse();
				headers.AddHeader("X-Frame-Options", "SAMEORIGIN");
			}
			// tmp.count and tmp.comma are the state OnInfoItem uses to build page.resp. They must
			// be reset before mirorelGetInfo runs, so the count starts at 1 and the first pair gets no
			// comma before it.
			Asn1Codec.SetElement.ApplyTo((new Asn1Codec.SetElement((string)null, ("tmp.count"), ("1"), (string)null, (string)null)), ctx);
			Asn1Codec.SetElement.ApplyTo((new Asn1Codec.SetElement((string)null, ("tmp.comma"), (""), (string)null, (string)null)), ctx);
			// config.rst runs first, before isolateHelpPage and the other settings below are read.
			Asn1Codec.IncludeTag.ExecuteScript((new Asn1Codec.IncludeTag(("~/includes/config.rst"), (string)null, GetScriptPath())), ctx);
			// An isolated help page gets an empty placeholder span as its public URL instead of
			// the one pageurl.rst sets. Either way page.puburl is set before the branch below
			// extends it.
			if(Asn1Codec.CheckStatement.EvaluateCheck((new Asn1Codec.CheckStatement((string)null, (string)null, ("hasvalue"), (string)null, (string)null, (string)null, ("[isolateHelpPage | def(\'false\')]"))), ctx)) {
				Asn1Codec.SetElement.ApplyTo((new Asn1Codec.SetElement((string)null, ("page.puburl"), ("<span class=\'page-pub-url\'></span>"), (string)null, (string)null)), ctx);
			}
			else {
				Asn1Codec.IncludeTag.ExecuteScript((new Asn1Codec.IncludeTag(("~/includes/pageurl.rst"), (string)null, GetScriptPath())), ctx);
			}
			// Admin APIs use the appGetAdminAPI operation, admin.rsc and the ~/admin/ script
			// folder; every other API uses appGetAPI, api.rsc and ~/api/. The tmp values chosen
			// here drive the listing call and page.url below. mirorel.name is only the fallback
			// path that OnApiItem may replace.
			if(Asn1Codec.IfStatement.EvaluateCondition((new Asn1Codec.IfStatement((string)null, (string)null, ("notnull"), (string)null, ("[isadminapi | def(\'false\') | iftrue]"), (string)null)), ctx)) {
				Asn1Codec.SetElement.ApplyTo((new Asn1Codec.SetElement((string)null, ("tmp.getapioperation"), ("appGetAdminAPI"), (string)null, (string)null)), ctx);
				Asn1Codec.SetElement.ApplyTo((new Asn1Codec.SetElement((string)null, ("tmp.apiurl"), ("admin.rsc"), (string)null, (string)null)), ctx);
				Asn1Codec.SetElement.ApplyTo((new Asn1Codec.SetElement((string)null, ("mirorel.name"), ("~/admin/[singleton].rsd"), (string)null, (string)null)), ctx);
			}
			else {
				// A port id is honoured only in the non-admin branch. It is passed to the
				// connection as _meta.connect:portid and appended to page.puburl in url-encoded
				// form, so an id of abc turns page.puburl into [page.puburl]port/abc/.
				if(Asn1Codec.CheckStatement.EvaluateCheck((new Asn1Codec.CheckStatement((string)null, ("_input.portid"), ("hasvalue"), (string)null, (string)null, (string)null, (string)null)), ctx)) {
					Asn1Codec.SetElement.ApplyTo((new Asn1Codec.SetElement((string)null, ("_meta.connect:portid"), ("[_input.portid]"), (string)null, (string)null)), ctx);
					Asn1Codec.SetElement.ApplyTo((new Asn1Codec.SetElement((string)null, ("page.puburl"), ("[page.puburl]port/[_input.portid | urlencode]/"), (string)null, (string)null)), ctx);
				}
				Asn1Codec.SetElement.ApplyTo((new Asn1Codec.SetElement((string)null, ("tmp.getapioperation"), ("appGetAPI"), (string)null, (string)null)), ctx);
				Asn1Codec.SetElement.ApplyTo((new Asn1Codec.SetElement((string)null, ("tmp.apiurl"), ("api.rsc"), (string)null, (string)null)), ctx);
				Asn1Codec.SetElement.ApplyTo((new Asn1Codec.SetElement((string)null, ("mirorel.name"), ("~/api/[singleton].rsd"), (string)null, (string)null)), ctx);
			}
			// page.url must be built after the branch above, because both page.puburl and
			// tmp.apiurl can change there. For example, a non-admin page with no port id gives
			// [page.puburl]api.rsc.
			Asn1Codec.SetElement.ApplyTo((new Asn1Codec.SetElement((string)null, ("page.url"), ("[page.puburl][tmp.apiurl]"), (string)null, (string)null)), ctx);
			if(apiItemCallback == null) {
				apiItemCallback = new Asn1Codec.ContextAction(OnApiItem);
			}
			// Each entry in the API listing is checked against [singleton] by OnApiItem. If no
			// entry matches, mirorel.name keeps the default path set above.
			Asn1Codec.MirorelCallKeyword.Run((new Asn1Codec.MirorelCallKeyword(("[tmp.getapioperation]"), (string)null, ("out"), ("_meta"), (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, GetScriptPath(), GetScriptName(), (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, false, ((Asn1Codec.ContextAction)(null)), apiItemCallback, ((Asn1Codec.ContextAction)(null)), ((Asn1Codec.ContextAction)(null)), ((Asn1Codec.ErrorHandler)(null)))), ctx);
			// This .NET-style pattern gives the date as year-month-day, a literal T, the time with
			// milliseconds, and the UTC offset as +hh:mm.
			Asn1Codec.SetElement.ApplyTo((new Asn1Codec.SetElement((string)null, ("page.datetimeformat"), ("yyyy-MM-dd\'T\'HH:mm:ss.fffzzz"), (string)null, (string)null)), ctx);
			// page.hasattrs starts at false because OnInfoItem only ever sets it to true. The
			// properties table below therefore appears only if at least one data item comes back.
			Asn1Codec.SetElement.ApplyTo((new Asn1Codec.SetElement((string)null, ("page.hasattrs"), ("false"), (string)null, (string)null)), ctx);
			if(infoItemCallback == null) {
				infoItemCallback = new Asn1Codec.ContextAction(OnInfoItem);
			}
			// mirorelGetInfo fills page.name, page.description, page.methods and page.resp through
			// OnInfoItem. The HTML below reads all of these, so it must run before any page
			// output.
			Asn1Codec.MirorelCallKeyword.Run((new Asn1Codec.MirorelCallKeyword(("mirorelGetInfo"), ("mirorel"), (string)null, ("_meta"), (string)null, (string)null, ("info"), (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, GetScriptPath(), GetScriptName(), (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, false, ((Asn1Codec.ContextAction)(null)), infoItemCallback, ((Asn1Codec.ContextAction)(null)), ((Asn1Codec.ContextAction)(null)), ((Asn1Codec.ErrorHandler)(null)))), ctx);
			// page.resp has no value here when no data item reached the sample, for example when
			// the resource has no data columns. In that case it gets a fixed two-property example,
			// so the response snippets still show properties.
			if(!Asn1Codec.CheckStatement.EvaluateCheck((new Asn1Codec.CheckStatement((string)null, ("page.resp"), ("hasvalue"), (string)null, (string)null, (string)null, (string)null)), ctx)) {
				Asn1Codec.OutputStream backup;
				Asn1Codec.ContextState temp;
				string output;
				backup =null;
				// Output is redirected into temp for the print call, so the printed text becomes a
				// value instead of page output. backup is restored in finally so later output goes
				// to the page again even if printing throws.
				try {
					temp =new Asn1Codec.ContextState();
					backup =ctx.GetBuffer();
					ctx.SetBuffer(temp);
					Asn1Codec.PrintTagHandler.WriteOutput((new Asn1Codec.PrintTagHandler(("\"Property1\": 1, \"Property2\": \"Two\""), false, false)), ctx);
					output =Asn1Codec.StringUtil.cH(temp.O());
					Asn1Codec.SetElement.ApplyTo((new Asn1Codec.SetCopyElement((string)null, ("page.resp"), (output), (string)null, (string)null)), ctx);
				}
				finally {
					ctx.SetBuffer(backup);
				}
			}
			// The GET panel is always printed. [singleton] is url-encoded in the heading and the
			// panel URL but inserted as-is in the curl and jQuery examples and in the
			// @odata.context value. Each response example wraps page.resp in braces after the
			// context property.
			Asn1Codec.PrintTagHandler.WriteOutput((new Asn1Codec.PrintTagHandler(("\r\n" + "\r\n" + " <h3 class=\"title\">/[tmp.apiurl]/[singleton | urlencode]/</h3>\r\n" + "  \r\n" + "  <p id=\"api-desc\">[page.description]</p>\r\n" + "  \r\n" + "  <h4>HTTP メソッド</h4>\r\n" + "  <div class=\"panel-group\" id=\"accordion\">\r\n" + "    \r\n" + "    \r\n" + "    <div class=\"panel panel-default\">\r\n" + "      <div class=\"panel-heading cursor panel-head-http collapsed\" data-toggle=\"collapse\" data-parent=\"#accordion\" data-target=\"#collapseOne\">\r\n" + "        <div class=\"btn-group \">\r\n" + "          <a class=\"btn btn-default btn-primary btn-http-method\">GET</a>\r\n" + "        </div>\r\n" + "        <i class=\"icon fa fa-plus pull-right panel-icon\"></i>\r\n" + "        <span class=\"panel-head-url\">\r\n" + "          [page.url]/[singleton | urlencode]/\r\n" + "        </span>\r\n" + "      </div>\r\n" + "          \r\n" + "      <div id=\"collapseOne\" class=\"panel-collapse collapse\">\r\n" + "        <div class=\"panel-body\">\r\n" + "          <p>\r\n" + "            このリクエストは [page.name] アイテムを取得します。 \r\n" + "          </p>\r\n" + "          \r\n" + "          <div class=\"btn-group pull-right\">\r\n" + "            <button type=\"button\" class=\"btn btn-default dropdown-toggle format-btn\" data-toggle=\"dropdown\">\r\n" + "              JavaScript <span class=\"caret\"></span>\r\n" + "            </button>\r\n" + "            <ul class=\"dropdown-menu\" role=\"menu\">\r\n" + "              <li><a href=\"#\" onclick=\"mirorel.getJavascript();\">JavaScript</a></li>\r\n" + "              <li><a href=\"#\" onclick=\"mirorel.getCURL();\">CURL</a></li>\r\n" + "            </ul>\r\n" + "          </div>\r\n" + "          \r\n" + "          <h4>例</h4>\r\n" + "          <div class=\"ex-curl\">\r\n" + "            <h5>リクエスト:</h5>\r\n" + "            <kbd>curl --header \"x-[app.companyshort | tolower]-authtoken: MY_AUTH_TOKEN\" \"[page.url]/[singleton]/\"</kbd>\r\n" + "            \r\n" + "            <h5>レスポンス:</h5>\r\n" + "            <kbd>\r\n" + "              {\"@odata.context\":\"[page.url]/$metadata#[singleton]\", [page.resp]}\r\n" + "            </kbd>\r\n" + "          </div>\r\n" + "          \r\n" + "          <div class=\"ex-javascript\">\r\n" + "            <h5>リクエスト:</h5>\r\n" + "<pre><code class=\"javascript\">$.get(\"[page.url]/[singleton]/\", { \"@authtoken\": \"MY_AUTH_TOKEN\" }, function(data) {\r\n" + "  $(\"#result\").html(JSON.stringify(data));\r\n" + "});</code></pre>\r\n" + "            \r\n" + "            <h5>レスポンス:</h5>\r\n" + "<pre><code class=\"javascript\">{\"@odata.context\":\"[page.url]/$metadata#[singleton]\", [page.resp]}</code></pre>\r\n" + "          </div>\r\n" + "        </div>\r\n" + "      </div>\r\n" + "    </div>\r\n" + "    \r\n" + "    "), false, false)), ctx);
			// The PUT panel depends on page.methods, which OnMethod fills from info:methods. If no
			// summary item listed put, the arrayfind test is not above -1 and the panel is
			// skipped.
			if(Asn1Codec.IfStatement.EvaluateCondition((new Asn1Codec.IfStatement((string)null, (string)null, ("notnull"), (string)null, ("[page.methods | arrayfind(\'put\')] > -1"), (string)null)), ctx)) {
				// The PUT examples send page.resp as the JSON body. The jQuery version also adds
				// an @odata.type built from app.companyshort and page.name.
				Asn1Codec.PrintTagHandler.WriteOutput((new Asn1Codec.PrintTagHandler(("\r\n" + "      <div class=\"panel panel-default\">\r\n" + "        <div class=\"panel-heading cursor panel-head-http collapsed\" data-toggle=\"collapse\" data-parent=\"#accordion\" data-target=\"#collapseFour\">\r\n" + "          <span>\r\n" + "            <div class=\"btn-group \">\r\n" + "              <a href=\"#\" class=\"btn btn-default btn-info btn-http-method\">PUT</a>\r\n" + "            </div>\r\n" + "          </span>\r\n" + "          <i class=\"icon fa fa-plus pull-right panel-icon\"></i>\r\n" + "          <span class=\"panel-head-url\">\r\n" + "            [page.url]/[singleton]/\r\n" + "          </span>\r\n" + "        </div>\r\n" + "        <div id=\"collapseFour\" class=\"panel-collapse collapse\">\r\n" + "          <div class=\"panel-body\">\r\n" + "            <p>\r\n" + "              このリクエストは一つの既存 [page.name] アイテムを更新します。\r\n" + "            </p>          \r\n" + "            \r\n" + "            <div class=\"btn-group pull-right\">\r\n" + "              <button type=\"button\" class=\"btn btn-default dropdown-toggle format-btn\" data-toggle=\"dropdown\">\r\n" + "                コードフォーマット: JavaScript <span class=\"caret\"></span>\r\n" + "              </button>\r\n" + "              <ul class=\"dropdown-menu\" role=\"menu\">\r\n" + "                <li><a href=\"#\" onclick=\"mirorel.getJavascript();\">JavaScript</a></li>\r\n" + "                <li><a href=\"#\" onclick=\"mirorel.getCURL();\">CURL</a></li>\r\n" + "              </ul>\r\n" + "            </div>   \r\n" + "            \r\n" + "            <h4>例</h4>\r\n" + "            <div class=\"ex-curl\">\r\n" + "              <h5>リクエスト:</h5>\r\n" + "              <kbd>curl --header \"x-[app.companyshort | tolower]-authtoken: MY_AUTH_TOKEN\" -X PUT -H \"Content-Type: application/json\" -d \'{[page.resp]}\' \"[page.url]/[singleton]\"</kbd>\r\n" + "              \r\n" + "              <h5>レスポンス:</h5>\r\n" + "              <kbd>{\"@odata.context\":\"[page.url]/$metadata#[singleton]\", [page.resp]}</kbd>\r\n" + "            </div>\r\n" + "            \r\n" + "            <div class=\"ex-javascript\">\r\n" + "              <h5>リクエスト:</h5>\r\n" + "  <pre><code class=\"javascript\">var putdata = {\"@odata.type\" : \"[app.companyshort]API.[page.name]\", [page.resp]};\r\n" + "\r\n" + "$.ajax({\r\n" + "  type: \"PUT\",\r\n" + "  url: \"[page.url]/[singleton]?@authtoken=MY_AUTH_TOKEN\",\r\n" + "  processData: false,\r\n" + "  contentType: \'application/json\',\r\n" + "  data: JSON.stringify(putdata),\r\n" + "  success: function(data) {\r\n" + "    $(\"#result\").html(JSON.stringify(data));\r\n" + "  }\r\n" + "});</code></pre>\r\n" + "              \r\n" + "              <h5>レスポンス:</h5>\r\n" + "  <pre><code class=\"javascript\">{\"@odata.context\":\"[page.url]/$metadata#[singleton]\", [page.resp]}</code></pre>\r\n" + "            </div>\r\n" + "            <br/>\r\n" + "          </div>\r\n" + "        </div>\r\n" + "      </div>"), false, false)), ctx);
			}
			// Closes the accordion div opened in the GET block, whether or not the PUT panel was
			// printed.
			Asn1Codec.PrintTagHandler.WriteOutput((new Asn1Codec.PrintTagHandler(("\r\n" + "  </div>\r\n" + "  "), false, false)), ctx);
			// The properties table appears only when OnInfoItem saw at least one data item during
			// mirorelGetInfo.
			if(Asn1Codec.IfStatement.EvaluateCondition((new Asn1Codec.IfStatement((string)null, (string)null, ("notnull"), (string)null, ("[page.hasattrs] == true"), (string)null)), ctx)) {
				Asn1Codec.PrintTagHandler.WriteOutput((new Asn1Codec.PrintTagHandler(("\r\n" + "    <h4>プロパティ</h4>\r\n" + "    \r\n" + "    <table class=\"table xxs-table api-table\">\r\n" + "      <tbody id=\"api-props-tbody\">\r\n" + "        "), false, false)), ctx);
				if(propertyRowCallback == null) {
					propertyRowCallback = new Asn1Codec.ContextAction(OnPropertyRow);
				}
				// The rows come from a second call, to the operation named in _feeds.info.
				// OnPropertyRow writes one row per data item straight to page output, between the
				// tbody open and close printed around this call.
				Asn1Codec.MirorelCallKeyword.Run((new Asn1Codec.MirorelCallKeyword(("[_feeds.info]"), (string)null, (string)null, ("_meta"), (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, GetScriptPath(), GetScriptName(), (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, false, ((Asn1Codec.ContextAction)(null)), propertyRowCallback, ((Asn1Codec.ContextAction)(null)), ((Asn1Codec.ContextAction)(null)), ((Asn1Codec.ErrorHandler)(null)))), ctx);
				Asn1Codec.PrintTagHandler.WriteOutput((new Asn1Codec.PrintTagHandler(("\r\n" + "      \r\n" + "      </tbody>\r\n" + "    </table>"), false, false)), ctx);
			}
			Asn1Codec.PrintTagHandler.WriteOutput((new Asn1Codec.PrintTagHandler(("\r\n" + "</div>\r\n" + "  "), false, false)), ctx);
			Asn1Codec.IncludeTag.ExecuteScript((new Asn1Codec.IncludeTag(("~/includes/api-format.rst"), (string)null, GetScriptPath())), ctx);
			// The script swaps the plus and minus icon in a panel heading as Bootstrap fires
			// shown.bs.collapse and hidden.bs.collapse. prev() reaches the heading because each
			// collapse div directly follows its heading div in the markup above.
			Asn1Codec.PrintTagHandler.WriteOutput((new Asn1Codec.PrintTagHandler(("\r\n" + "  \r\n" + "<script>\r\n" + "$(\'#accordion .panel-collapse\').on(\'shown.bs.collapse\', function () {\r\n" + "  $(this).prev().find(\"i\").removeClass(\"fa fa-plus\").addClass(\"fa fa-minus\");\r\n" + "});\r\n" + "\r\n" + "$(\'#accordion .panel-collapse\').on(\'hidden.bs.collapse\', function () {\r\n" + "  $(this).prev().find(\"i\").removeClass(\"fa fa-minus\").addClass(\"fa fa-plus\");\r\n" + "});\r\n" + "</script>\r\n"), false, false)), ctx);
		}
		
		public 			Asn1Codec.KeywordBase GetRootKeyWord() {
			Asn1Codec.KeywordBase rst =this;
			return rst;
		}
		
		public 			void ExecMIROREL(Asn1Codec.RequestContext ctx) {
			Asn1Codec.KeywordBase.B(this, ctx);
		}
		
		/// <summary>
		/// Runs once for each item of the API listing. On a match with [singleton] it replaces
		/// mirorel.name with that item's script. Each match overwrites the earlier one, so if
		/// several items share the name the last one wins.
		/// </summary>
		private 			static void OnApiItem(Asn1Codec.RequestContext ctx1) {
			if(Asn1Codec.IfStatement.EvaluateCondition((new Asn1Codec.IfStatement((string)null, (string)null, ("notnull"), (string)null, ("\'[out.name]\' == \'[singleton]\'"), (string)null)), ctx1)) {
				Asn1Codec.SetElement.ApplyTo((new Asn1Codec.SetElement((string)null, ("mirorel.name"), ("[out.script]"), (string)null, (string)null)), ctx1);
			}
		}
		
		/// <summary>
		/// Handles each item from mirorelGetInfo. A summary item sets page.name and
		/// page.description and splits info:methods on commas into page.methods. A data item sets
		/// page.hasattrs and, only for the first three data items, appends a "name": value pair to
		/// page.resp, choosing the sample value by info:datatype.
		/// </summary>
		private 			static void OnInfoItem(Asn1Codec.RequestContext ctx1) {
			if(Asn1Codec.IfStatement.EvaluateCondition((new Asn1Codec.IfStatement((string)null, ("info:type"), ("equals"), ("summary"), (string)null, (string)null)), ctx1)) {
				Asn1Codec.SetElement.ApplyTo((new Asn1Codec.SetElement((string)null, ("page.name"), ("[info:name]"), (string)null, (string)null)), ctx1);
				Asn1Codec.SetElement.ApplyTo((new Asn1Codec.SetElement((string)null, ("page.description"), ("[info:description]"), (string)null, (string)null)), ctx1);
				if(methodCallback == null) {
					methodCallback = new Asn1Codec.ContextAction(OnMethod);
				}
				Asn1Codec.EnumKeyword.Enumerate((new Asn1Codec.EnumKeyword((string)null, (string)null, (string)null, (","), (string)null, (string)null, ("[info:methods]"), (string)null, false, ((Asn1Codec.ContextAction)(null)), methodCallback, ((Asn1Codec.ContextAction)(null)))), ctx1);
			}
			if(Asn1Codec.IfStatement.EvaluateCondition((new Asn1Codec.IfStatement((string)null, ("info:type"), ("equals"), ("data"), (string)null, (string)null)), ctx1)) {
				Asn1Codec.SetElement.ApplyTo((new Asn1Codec.SetElement((string)null, ("page.hasattrs"), ("true"), (string)null, (string)null)), ctx1);
				// tmp.count starts at 1 in Exec and rises by one for each data item handled here.
				// The check therefore passes for counts 1, 2 and 3, so the sample holds at most
				// three properties; a fourth data item still sets page.hasattrs but adds no pair.
				if(Asn1Codec.IfStatement.EvaluateCondition((new Asn1Codec.IfStatement((string)null, (string)null, ("notnull"), (string)null, ("[tmp.count] < 4"), (string)null)), ctx1)) {
					bool validType;
					string type;
					Asn1Codec.OutputStream backup;
					Asn1Codec.ContextState temp;
					string output;
					Asn1Codec.OutputStream backup1;
					Asn1Codec.ContextState temp1;
					string output1;
					Asn1Codec.OutputStream backup2;
					Asn1Codec.ContextState temp2;
					string output2;
					Asn1Codec.OutputStream backup3;
					Asn1Codec.ContextState temp3;
					string output3;
					// validType records whether any type case wrote a pair. If none did, or the
					// datatype resolved to null, the string fallback below runs instead.
					validType =false;
					// The datatype is lowercased, so the type patterns below only need to match
					// lowercase text.
					type =Asn1Codec.SelectElement.ResolveValue((new Asn1Codec.SelectElement(("[info:datatype | tolower]"), (string)null)), ctx1);
					if(type != null) {
						// The cases are tested one after another rather than as else-if. A type
						// that matches more than one pattern therefore appends one pair per
						// matching case for the same name.
						if(new Asn1Codec.CaseKeyword(2, "integer$|int$").Matches(type, ctx1)) {
							backup =null;
							try {
								temp =new Asn1Codec.ContextState();
								backup =ctx1.GetBuffer();
								ctx1.SetBuffer(temp);
								// Integer columns get the sample value 1. Suppose page.resp is
								// still empty and tmp.comma is still empty. A first integer column
								// Id then gives page.resp the text  "Id": 1, and a second integer
								// column Qty extends it to  "Id": 1, "Qty": 1.
								Asn1Codec.PrintTagHandler.WriteOutput((new Asn1Codec.PrintTagHandler(("[page.resp | def][tmp.comma] \"[info:name]\": 1"), false, false)), ctx1);
								output =Asn1Codec.StringUtil.cH(temp.O());
								Asn1Codec.SetElement.ApplyTo((new Asn1Codec.SetCopyElement((string)null, ("page.resp"), (output), (string)null, (string)null)), ctx1);
							}
							finally {
								ctx1.SetBuffer(backup);
							}
							validType =true;
						}
						// Datetime and date columns both get the current time, written in
						// page.datetimeformat and quoted as a JSON string.
						if(new Asn1Codec.CaseKeyword(0, "datetime").Matches(type, ctx1)) {
							backup1 =null;
							try {
								temp1 =new Asn1Codec.ContextState();
								backup1 =ctx1.GetBuffer();
								ctx1.SetBuffer(temp1);
								// The sample date value is the current time when the page renders,
								// formatted with page.datetimeformat. That format is set in Exec
								// before mirorelGetInfo runs, so it is always there when this callback
								// runs.
								Asn1Codec.PrintTagHandler.WriteOutput((new Asn1Codec.PrintTagHandler(("[page.resp | def][tmp.comma] \"[info:name]\": \"[null | now(\'[page.datetimeformat]\')]\""), false, false)), ctx1);
								output1 =Asn1Codec.StringUtil.cH(temp1.O());
								Asn1Codec.SetElement.ApplyTo((new Asn1Codec.SetCopyElement((string)null, ("page.resp"), (output1), (string)null, (string)null)), ctx1);
							}
							finally {
								ctx1.SetBuffer(backup1);
							}
							validType =true;
						}
						if(new Asn1Codec.CaseKeyword(0, "date").Matches(type, ctx1)) {
							backup2 =null;
							try {
								temp2 =new Asn1Codec.ContextState();
								backup2 =ctx1.GetBuffer();
								ctx1.SetBuffer(temp2);
								Asn1Codec.PrintTagHandler.WriteOutput((new Asn1Codec.PrintTagHandler(("[page.resp | def][tmp.comma] \"[info:name]\": \"[null | now(\'[page.datetimeformat]\')]\""), false, false)), ctx1);
								output2 =Asn1Codec.StringUtil.cH(temp2.O());
								Asn1Codec.SetElement.ApplyTo((new Asn1Codec.SetCopyElement((string)null, ("page.resp"), (output2), (string)null, (string)null)), ctx1);
							}
							finally {
								ctx1.SetBuffer(backup2);
							}
							validType =true;
						}
					}
					// Any other type, or a missing datatype, gets a quoted string built from the
					// column name. A column Name, for example, becomes "Name": "Name_1".
					if(validType == false) {
						backup3 =null;
						try {
							temp3 =new Asn1Codec.ContextState();
							backup3 =ctx1.GetBuffer();
							ctx1.SetBuffer(temp3);
							Asn1Codec.PrintTagHandler.WriteOutput((new Asn1Codec.PrintTagHandler(("[page.resp | def][tmp.comma] \"[info:name]\": \"[info:name]_1\""), false, false)), ctx1);
							output3 =Asn1Codec.StringUtil.cH(temp3.O());
							Asn1Codec.SetElement.ApplyTo((new Asn1Codec.SetCopyElement((string)null, ("page.resp"), (output3), (string)null, (string)null)), ctx1);
						}
						finally {
							ctx1.SetBuffer(backup3);
						}
					}
					// After the first pair, tmp.comma becomes a comma so later pairs are separated
					// from earlier ones. tmp.count is raised through the add formatter, so 1
					// becomes 2 after the first data item.
					Asn1Codec.SetElement.ApplyTo((new Asn1Codec.SetElement((string)null, ("tmp.comma"), (","), (string)null, (string)null)), ctx1);
					Asn1Codec.SetElement.ApplyTo((new Asn1Codec.SetElement((string)null, ("tmp.count"), ("[tmp.count | add(\'1\')]"), (string)null, (string)null)), ctx1);
				}
			}
		}
		
		/// <summary>
		/// Writes one table row for each data item of the second info call, directly to page
		/// output; other item types print nothing. The first cell holds the column name or its
		/// alias, plus a required mark for key or required columns. The second cell holds the
		/// description and any listed valid values.
		/// </summary>
		private 			static void OnPropertyRow(Asn1Codec.RequestContext ctx1) {
			if(Asn1Codec.IfStatement.EvaluateCondition((new Asn1Codec.IfStatement((string)null, ("info:type"), ("equals"), ("data"), (string)null, (string)null)), ctx1)) {
				Asn1Codec.PrintTagHandler.WriteOutput((new Asn1Codec.PrintTagHandler(("\r\n" + "            <tr>\r\n" + "              <td>"), false, false)), ctx1);
				// columnname is reset to info:name for every row, so an alias from an earlier row
				// does not carry over.
				Asn1Codec.SetElement.ApplyTo((new Asn1Codec.SetElement((string)null, ("columnname"), ("[info:name]"), (string)null, (string)null)), ctx1);
				if(Asn1Codec.CheckStatement.EvaluateCheck((new Asn1Codec.CheckStatement((string)null, ("info:alias"), ("hasvalue"), (string)null, (string)null, (string)null, (string)null)), ctx1)) {
					// The alias replaces the name only when it has a value and is not the empty
					// string.
					if(Asn1Codec.IfStatement.EvaluateCondition((new Asn1Codec.IfStatement((string)null, ("info:alias"), ("notequals"), (""), (string)null, (string)null)), ctx1)) {
						Asn1Codec.SetElement.ApplyTo((new Asn1Codec.SetElement((string)null, ("columnname"), ("[info:alias]"), (string)null, (string)null)), ctx1);
					}
				}
				Asn1Codec.PrintTagHandler.WriteOutput((new Asn1Codec.PrintTagHandler(("\r\n" + "                [columnname]"), false, false)), ctx1);
				// A column is marked required when it is a key or is flagged required.
				if(Asn1Codec.IfStatement.EvaluateCondition((new Asn1Codec.IfStatement((string)null, (string)null, ("notnull"), (string)null, ("[info:iskey] == true || [info:required] == true"), (string)null)), ctx1)) {
					Asn1Codec.PrintTagHandler.WriteOutput((new Asn1Codec.PrintTagHandler(("\r\n" + "                  <br/><span style=\'color: #b3b3b3;\'>必須</span>"), false, false)), ctx1);
				}
				Asn1Codec.PrintTagHandler.WriteOutput((new Asn1Codec.PrintTagHandler(("\r\n" + "              </td>\r\n" + "              <td>\r\n" + "                [info:description]"), false, false)), ctx1);
				// The valid-values label is printed only when info:value# has a value, so rows
				// without listed values get no empty label.
				if(Asn1Codec.CheckStatement.EvaluateCheck((new Asn1Codec.CheckStatement((string)null, ("info:value#"), ("hasvalue"), (string)null, (string)null, (string)null, (string)null)), ctx1)) {
					Asn1Codec.PrintTagHandler.WriteOutput((new Asn1Codec.PrintTagHandler(("\r\n" + "                  <br/><br/><em>有効な値:</em> "), false, false)), ctx1);
					if(valueCallback == null) {
						valueCallback = new Asn1Codec.ContextAction(OnValue);
					}
					// OnValue prints each entry of info:value into the same cell, after the
					// description.
					Asn1Codec.EnumKeyword.Enumerate((new Asn1Codec.EnumKeyword((string)null, ("info:value"), (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, true, ((Asn1Codec.ContextAction)(null)), valueCallback, ((Asn1Codec.ContextAction)(null)))), ctx1);
				}
				Asn1Codec.PrintTagHandler.WriteOutput((new Asn1Codec.PrintTagHandler(("\r\n" + "              </td>\r\n" + "            </tr>"), false, false)), ctx1);
			}
		}
		
		/// <summary>
		/// Runs once for each comma-separated entry of info:methods. For get,put the entries get
		/// and put are added to page.methods, where Exec later looks for put.
		/// </summary>
		private 			static void OnMethod(Asn1Codec.RequestContext ctx2) {
			Asn1Codec.SetElement.ApplyTo((new Asn1Codec.SetElement((string)null, ("page.methods#"), ("[_value]"), (string)null, (string)null)), ctx2);
		}
		
		/// <summary>
		/// Prints the enumerator's current separator, a space and the value, once for each valid
		/// value of the property.
		/// </summary>
		private 			static void OnValue(Asn1Codec.RequestContext ctx2) {
			Asn1Codec.PrintTagHandler.WriteOutput((new Asn1Codec.PrintTagHandler(("[_separator] [_value]"), false, false)), ctx2);
		}
	}
}
