/*
 * Renders an HTML help page for one REST resource: the resource URL, collapsible panels with curl
 * and JavaScript examples for GET, POST, PUT and DELETE, and a table of its properties. Exec first
 * picks the admin or public base URL and operation names, then runs an API listing (OnApiItem may
 * repoint mirorel.name) and a metadata call whose items go to OnInfoItem. OnInfoItem builds shared
 * page.* and tmp.* values: name, description, methods, key columns and sample JSON fragments.
 * OnKeyItem then folds the key columns into page.key and page.exkey, and only after that are the
 * templates printed, so this order must stay. The property table comes from a further call whose
 * items go to OnPropertyItem, which lists allowed values through OnValueItem.
 */
using System;
using MelmeTro;
using System.Runtime.InteropServices;
using System.Web;
using System.Management;
using System.Windows.Forms;
using System.Data.Common;
using System.Xml.XPath;
using System.Web.UI;
using MelmeTro.pub;
namespace MelmeTro.pub {
    /// <summary>
    /// Implements both the KeywordBase Exec override and the IMirorelPage entry points. Every
    /// per-item callback is static and works only through the request context passed to it, so all
    /// state shared between Exec and the callbacks lives in context values such as page.*, tmp.*
    /// and info:*, never in instance fields.
    /// </summary>
    internal sealed class api_resource_rst : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage {
        /// <summary>
        /// These six delegates are created on first use and then reused by every later request.
        /// Each wraps a static method, so a delegate carries no per-request data and can be shared
        /// across page instances.
        /// </summary>
        private static Asn1Codec.ContextAction apiItemAction;
        private static Asn1Codec.ContextAction infoItemAction;
        private static Asn1Codec.ContextAction keyItemAction;
        private static Asn1Codec.ContextAction propertyItemAction;
        private static Asn1Codec.ContextAction methodItemAction;
        private static Asn1Codec.ContextAction valueItemAction;
        // .ctor
        public api_resource_rst() : base((string)null, (string)null, (string)null, "*") {
        }
        // methods
        protected internal override void Exec(Asn1Codec.RequestContext ctx) {
            Asn1Codec.WebContext webContext = Asn1Codec.ContextHolder.J();
            // The X-Frame-Options header is added only when ContextHolder.J yields a web context
            // and ctx.output.V.E() is not above 1; in every other case the response headers are
            // left untouched.
            bool skipHeader = webContext == (Asn1Codec.WebContext)null || ctx.output.V.E() > 1;
            if (!skipHeader) {
                Asn1Codec.ResponseWriter responseWriter = webContext.GetResponse();
                // SAMEORIGIN is the standard header value that allows the page to be framed only
                // by pages of the same origin.
                responseWriter.AddHeader("X-Frame-Options", "SAMEORIGIN");
            }
            // Both counters start at 1 and both separators start empty. OnInfoItem compares each
            // counter with 4 to allow three columns freely, and switches each separator to a comma
            // after the first fragment it writes. These values must be in place before the
            // metadata call, or the first fragment would get a leading comma or the three-column
            // limit would be off.
            Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement((string)null, "tmp.readcount", "1", (string)null, (string)null), ctx);
            Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement((string)null, "tmp.writecount", "1", (string)null, (string)null), ctx);
            Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement((string)null, "tmp.readcomma", "", (string)null, (string)null), ctx);
            Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement((string)null, "tmp.writecomma", "", (string)null, (string)null), ctx);
            {
                // Installs a fresh ContextState as the buffer and stores the value StringUtil.cH
                // derives from it in page.key. If the metadata yields no key column, tmp.key#1
                // stays empty, OnKeyItem never runs, and the templates print page.key with this
                // value.
                Asn1Codec.ContextState keyState = (Asn1Codec.ContextState)null;
                Asn1Codec.OutputStream savedKeyBuffer = (Asn1Codec.OutputStream)null;
                try {
                    keyState = new Asn1Codec.ContextState();
                    savedKeyBuffer = ctx.GetBuffer();
                    ctx.SetBuffer(keyState);
                    string keyText = Asn1Codec.StringUtil.cH(keyState.O());
                    Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetCopyElement((string)null, "page.key", keyText, (string)null, (string)null), ctx);
                } finally {
                    // The finally block puts the saved buffer back even if a step above throws, so
                    // the page's later output still reaches the original buffer.
                    ctx.SetBuffer(savedKeyBuffer);
                }
            }
            {
                // Same buffer capture as for page.key, giving page.exkey its starting value. When
                // key columns exist, OnKeyItem overwrites it with their sample values before any
                // template uses it.
                Asn1Codec.ContextState exkeyState = (Asn1Codec.ContextState)null;
                Asn1Codec.OutputStream savedExkeyBuffer = (Asn1Codec.OutputStream)null;
                try {
                    exkeyState = new Asn1Codec.ContextState();
                    savedExkeyBuffer = ctx.GetBuffer();
                    ctx.SetBuffer(exkeyState);
                    string exkeyText = Asn1Codec.StringUtil.cH(exkeyState.O());
                    Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetCopyElement((string)null, "page.exkey", exkeyText, (string)null, (string)null), ctx);
                } finally {
                    ctx.SetBuffer(savedExkeyBuffer);
                }
            }
            // Runs before the isolateHelpPage check and before page.puburl is built, so any values
            // config.rst sets are already in place for those steps.
            Asn1Codec.IncludeTag.ExecuteScript(new Asn1Codec.IncludeTag("~/includes/config.rst", (string)null, this.GetScriptPath()), ctx);
            // When the isolateHelpPage expression (default false) passes the hasvalue check,
            // page.puburl becomes an empty placeholder span. Otherwise pageurl.rst is included to
            // set it. Either way page.puburl must exist before the port suffix and page.url below
            // are built from it.
            bool skipSection = !Asn1Codec.CheckStatement.EvaluateCheck(new Asn1Codec.CheckStatement((string)null, (string)null, "hasvalue", (string)null, (string)null, (string)null, "[isolateHelpPage | def('false')]"), ctx);
            if (!skipSection) {
                Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement((string)null, "page.puburl", "<span class=\'page-pub-url\'></span>", (string)null, (string)null), ctx);
            } else {
                Asn1Codec.IncludeTag.ExecuteScript(new Asn1Codec.IncludeTag("~/includes/pageurl.rst", (string)null, this.GetScriptPath()), ctx);
            }
            // When the isadminapi expression (default false) is not null after iftrue, the admin
            // branch is used: appGetAdminAPI, admin.rsc and a script path under ~/admin. Otherwise
            // the public branch uses appGetAPI, api.rsc and ~/api. The two branches differ only in
            // these three values and in the port handling.
            skipSection = !Asn1Codec.IfStatement.EvaluateCondition(new Asn1Codec.IfStatement((string)null, (string)null, "notnull", (string)null, "[isadminapi | def(\'false\') | iftrue]", (string)null), ctx);
            if (!skipSection) {
                Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement((string)null, "tmp.getapioperation", "appGetAdminAPI", (string)null, (string)null), ctx);
                Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement((string)null, "tmp.apiurl", "admin.rsc", (string)null, (string)null), ctx);
                // mirorel.name is a fallback script path. OnApiItem may replace it when the API
                // listing has an entry whose name matches the resource.
                Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement((string)null, "mirorel.name", "~/admin/[resource].rsd", (string)null, (string)null), ctx);
            } else {
                // Only the public branch honours _input.portid. It is copied into
                // _meta.connect:portid, which reaches the API listing call through its _meta
                // argument, and it is also appended, urlencoded, to page.puburl. For portid p1 and
                // a page.puburl ending in a slash, page.puburl gains port/p1/.
                bool skip = !Asn1Codec.CheckStatement.EvaluateCheck(new Asn1Codec.CheckStatement((string)null, "_input.portid", "hasvalue", (string)null, (string)null, (string)null, (string)null), ctx);
                if (!skip) {
                    Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement((string)null, "_meta.connect:portid", "[_input.portid]", (string)null, (string)null), ctx);
                    Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement((string)null, "page.puburl", "[page.puburl]port/[_input.portid | urlencode]/", (string)null, (string)null), ctx);
                }
                Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement((string)null, "tmp.getapioperation", "appGetAPI", (string)null, (string)null), ctx);
                Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement((string)null, "tmp.apiurl", "api.rsc", (string)null, (string)null), ctx);
                Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement((string)null, "mirorel.name", "~/api/[resource].rsd", (string)null, (string)null), ctx);
            }
            // Joins the base URL and the endpoint name. For example, a page.puburl ending in
            // port/p1/ together with api.rsc gives a page.url ending in port/p1/api.rsc. Every
            // template uses page.url as the prefix of its sample requests.
            Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement((string)null, "page.url", "[page.puburl][tmp.apiurl]", (string)null, (string)null), ctx);
            // The operation name is the expression [tmp.getapioperation], so it follows the branch
            // chosen above. Items are written to out, where OnApiItem reads out.name and
            // out.script.
            string apiOperation = "[tmp.getapioperation]";
            string apiOutput = "out";
            string apiMeta = "_meta";
            string apiBase = this.GetScriptPath();
            string apiScript = this.GetScriptName();
            bool apiSilent = false;
            // The delegate is created on the first request only and kept in the static field for
            // all later requests.
            if (apiItemAction == (Asn1Codec.ContextAction)null) {
                apiItemAction = new Asn1Codec.ContextAction(OnApiItem);
            }
            // Runs the API listing and hands each item to OnApiItem, the only action given to this
            // call.
            Asn1Codec.MirorelCallKeyword.Run(new Asn1Codec.MirorelCallKeyword(apiOperation, (string)null, apiOutput, apiMeta, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, apiBase, apiScript, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, apiSilent, (Asn1Codec.ContextAction)null, apiItemAction, (Asn1Codec.ContextAction)null, (Asn1Codec.ContextAction)null, (Asn1Codec.ErrorHandler)null), ctx);
            // The sample values for datetime and date columns use this format. It must be set
            // before mirorelGetInfo runs, because OnInfoItem formats "now" with it while the samples
            // are built.
            Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement((string)null, "page.datetimeformat", "yyyy-MM-dd\'T\'HH:mm:ss.fffzzz", (string)null, (string)null), ctx);
            string infoOperation = "mirorelGetInfo";
            string infoPrefix = "mirorel";
            string infoMeta = "_meta";
            string infoItem = "info";
            string infoBase = this.GetScriptPath();
            string infoScript = this.GetScriptName();
            bool infoSilent = false;
            if (infoItemAction == (Asn1Codec.ContextAction)null) {
                infoItemAction = new Asn1Codec.ContextAction(OnInfoItem);
            }
            // mirorelGetInfo yields one "info" item per metadata entry. OnInfoItem fills page.name,
            // the description, page.methods, the keys and the sample JSON fragments from these
            // items. That is why every template below can only be printed after this call.
            Asn1Codec.MirorelCallKeyword.Run(new Asn1Codec.MirorelCallKeyword(infoOperation, infoPrefix, (string)null, infoMeta, (string)null, (string)null, infoItem, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, infoBase, infoScript, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, infoSilent, (Asn1Codec.ContextAction)null, infoItemAction, (Asn1Codec.ContextAction)null, (Asn1Codec.ContextAction)null, (Asn1Codec.ErrorHandler)null), ctx);
            // The key enumeration runs only when OnInfoItem recorded at least one key column,
            // because tmp.key#1 is the first entry of tmp.key#. With no key column, page.key and
            // page.exkey keep their starting values.
            bool skipBlock = !Asn1Codec.CheckStatement.EvaluateCheck(new Asn1Codec.CheckStatement((string)null, "tmp.key#1", "hasvalue", (string)null, (string)null, (string)null, (string)null), ctx);
            if (!skipBlock) {
                string keyAttribute = "tmp.key";
                bool keySilent = false;
                if (keyItemAction == (Asn1Codec.ContextAction)null) {
                    keyItemAction = new Asn1Codec.ContextAction(OnKeyItem);
                }
                // Passes each entry of tmp.key# to OnKeyItem in order. OnKeyItem combines the key
                // names with the matching tmp.exkey# samples to build page.key and page.exkey.
                Asn1Codec.EnumKeyword.Enumerate(new Asn1Codec.EnumKeyword((string)null, keyAttribute, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, keySilent, (Asn1Codec.ContextAction)null, keyItemAction, (Asn1Codec.ContextAction)null), ctx);
            }
            // The two GET panels are always printed, whatever page.methods holds. The collection
            // response wraps page.resp1, page.resp2 and page.resp3 as three objects in an array.
            // That array's brackets are escaped with a backslash, unlike the bracketed expressions
            // around them, so they print as literal JSON brackets. The single-item panel shows
            // page.key inside the URL pattern and page.exkey in the sample request.
            Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n\r\n <h3 class=\"title\">/[tmp.apiurl]/[resource | urlencode]/</h3>\r\n  \r\n  <p id=\"api-desc\">[page.description]</p>\r\n  \r\n  <h4>HTTP メソッド</h4>\r\n  <div class=\"panel-group\" id=\"accordion\">\r\n    \r\n    \r\n    <div class=\"panel panel-default\">\r\n      <div class=\"panel-heading cursor panel-head-http collapsed\" data-toggle=\"collapse\" data-parent=\"#accordion\" data-target=\"#collapseOne\">\r\n        <div class=\"btn-group \">\r\n          <a class=\"btn btn-default btn-primary btn-http-method\">GET</a>\r\n        </div>\r\n        <i class=\"icon fa fa-plus pull-right panel-icon\"></i>\r\n        <span class=\"panel-head-url\">\r\n          [page.url]/[resource | urlencode]/\r\n        </span>\r\n      </div>\r\n          \r\n      <div id=\"collapseOne\" class=\"panel-collapse collapse\">\r\n        <div class=\"panel-body\">\r\n          <p>\r\n            このリクエストは複数の [page.name] アイテムを取得します。 \r\n          </p>\r\n          \r\n          <div class=\"btn-group pull-right\">\r\n            <button type=\"button\" class=\"btn btn-default dropdown-toggle format-btn\" data-toggle=\"dropdown\">\r\n              JavaScript <span class=\"caret\"></span>\r\n            </button>\r\n            <ul class=\"dropdown-menu\" role=\"menu\">\r\n              <li><a href=\"#\" onclick=\"mirorel.getJavascript();\">JavaScript</a></li>\r\n              <li><a href=\"#\" onclick=\"mirorel.getCURL();\">CURL</a></li>\r\n            </ul>\r\n          </div>\r\n          \r\n          <h4>例</h4>\r\n          <div class=\"ex-curl\">\r\n            <h5>リクエスト:</h5>\r\n            <kbd>curl --header \"x-[app.companyshort | tolower]-authtoken: MY_AUTH_TOKEN\" \"[page.url]/[resource | urlencode]/\"</kbd>\r\n            \r\n            <h5>レスポンス:</h5>\r\n            <kbd>\r\n              {\"@odata.context\":\"[page.url]/$metadata#[resource | urlencode]\",\"value\":\\[{[page.resp1]},{[page.resp2]},{[page.resp3]}\\]}\r\n            </kbd>\r\n          </div>\r\n          \r\n          <div class=\"ex-javascript\">\r\n            <h5>リクエスト:</h5>\r\n<pre><code class=\"javascript\">$.get(\"[page.url]/[resource | urlencode]/\", { \"@authtoken\": \"MY_AUTH_TOKEN\" }, function(data) {\r\n  $(\"#result\").html(JSON.stringify(data));\r\n});</code></pre>\r\n            \r\n            <h5>レスポンス:</h5>\r\n<pre><code class=\"javascript\">{ \r\n  \"@odata.context\":\"[page.url]/$metadata#[resource | urlencode]\",\r\n  \"value\":\\[\r\n    {[page.resp1]},\r\n    {[page.resp2]},\r\n    {[page.resp3]}\r\n  \\]\r\n}</code></pre>\r\n          </div>\r\n          \r\n          <h4>パラメータ</h4>\r\n          \r\n          <p>\r\n            いくつかのエンティティでは次のパラメータをサポートしない場合があることに注意してください。  \r\n          </p>\r\n          \r\n          <table class=\"table\">\r\n            <tbody>\r\n              <tr>\r\n                <td>$select</td><td>アウトプットするプロパティでカンマで区切られたもの。デフォルトですべてのプロパティはアウトプットとなります。</td>\r\n              </tr>\r\n              <tr>\r\n                <td>$filter</td><td>このエンティティの結果に適用されるフィルタ。例えば、特定のModifiedDate より後に変更されたすべてのアイテムを取得する場合、 \"ModifiedDate gt \'yyyy-MM-dd\'\" の値に$filter を設定します。\".</td>\r\n              </tr>\r\n              <tr>\r\n                <td>$orderby</td><td>結果をオーダーするときに使うプロパティ。</td>\r\n              </tr>\r\n              <tr>\r\n                <td>$top</td><td>返すアイテムの最大数。</td>\r\n              </tr>\r\n              <tr>\r\n                <td>$skip</td><td>結果をselect する際のスキップするアイテムの数。</td>\r\n              </tr>\r\n            </tbody>\r\n          </table>\r\n        </div>\r\n      </div>\r\n    </div>\r\n    \r\n    \r\n    <div class=\"panel panel-default\">\r\n      <div class=\"panel-heading cursor panel-head-http collapsed\" data-toggle=\"collapse\" data-parent=\"#accordion\" data-target=\"#collapseTwo\">\r\n        <span>\r\n          <div class=\"btn-group \">\r\n            <a href=\"#\" class=\"btn btn-default btn-primary btn-http-method\">GET</a>\r\n          </div>\r\n        </span>\r\n        <i class=\"icon fa fa-plus pull-right panel-icon\"></i>\r\n        <span class=\"panel-head-url\">\r\n          [page.url]/[resource | urlencode](&lt;[page.key]&gt;)\r\n        </span>\r\n      </div>\r\n      <div id=\"collapseTwo\" class=\"panel-collapse collapse\">\r\n        <div class=\"panel-body\">\r\n          <p>\r\n            このリクエストは一つの [page.name] アイテムを取得します。アイテムを指定するには、URL でキーを設定します。\r\n          </p>          \r\n          \r\n          <div class=\"btn-group pull-right\">\r\n            <button type=\"button\" class=\"btn btn-default dropdown-toggle format-btn\" data-toggle=\"dropdown\">\r\n              コードフォーマット: JavaScript <span class=\"caret\"></span>\r\n            </button>\r\n            <ul class=\"dropdown-menu\" role=\"menu\">\r\n              <li><a href=\"#\" onclick=\"mirorel.getJavascript();\">JavaScript</a></li>\r\n              <li><a href=\"#\" onclick=\"mirorel.getCURL();\">CURL</a></li>\r\n            </ul>\r\n          </div>   \r\n          \r\n          <h4>例</h4>\r\n          <div class=\"ex-curl\">\r\n            <h5>リクエスト:</h5>\r\n            <kbd>curl --header \"x-[app.companyshort | tolower]-authtoken: MY_AUTH_TOKEN\" \"[page.url]/[resource | urlencode]([page.exkey])\"</kbd>\r\n            \r\n            <h5>レスポンス:</h5>\r\n            <kbd>{\"@odata.context\":\"[page.url]/$metadata#[resource | urlencode]/$entity\",[page.resp1]}</kbd>\r\n          </div>\r\n          \r\n          <div class=\"ex-javascript\">\r\n            <h5>リクエスト:</h5>\r\n<pre><code class=\"javascript\">$.get( \"[page.url]/[resource | urlencode]([page.exkey])\", { \"@authtoken\": \"MY_AUTH_TOKEN\" }, function(data) {\r\n$(\"#result\").html(JSON.stringify(data));\r\n});</code></pre>\r\n            \r\n            <h5>レスポンス:</h5>\r\n<pre><code class=\"javascript\">{\"@odata.context\":\"[page.url]/$metadata#[resource | urlencode]/$entity\", [page.resp1]}</code></pre>\r\n          </div>\r\n          <br/>\r\n        </div>\r\n      </div>\r\n    </div>\r\n    \r\n    ", false, false), ctx);
            // POST needs two things. First, page.pdata must have a value, which happens only when
            // OnInfoItem saw at least one data column that is not read-only. Second, post must
            // appear in page.methods; arrayfind gives -1 when it is absent.
            skipBlock = !Asn1Codec.CheckStatement.EvaluateCheck(new Asn1Codec.CheckStatement((string)null, "page.pdata", "hasvalue", (string)null, (string)null, (string)null, (string)null), ctx);
            if (!skipBlock) {
                skipBlock = !Asn1Codec.IfStatement.EvaluateCondition(new Asn1Codec.IfStatement((string)null, (string)null, "notnull", (string)null, "[page.methods | arrayfind(\'post\')] > -1", (string)null), ctx);
                if (!skipBlock) {
                    Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n        <div class=\"panel panel-default\">\r\n          <div class=\"panel-heading cursor panel-head-http collapsed\" data-toggle=\"collapse\" data-parent=\"#accordion\" data-target=\"#collapseThree\">\r\n            <span>\r\n              <div class=\"btn-group\">\r\n                <a href=\"#\" class=\"btn btn-default btn-success btn-http-method\">POST</a>\r\n              </div>\r\n            </span>\r\n            <i class=\"icon fa fa-plus pull-right panel-icon\"></i>\r\n            <span class=\"panel-head-url\">\r\n              [page.url]/[resource | urlencode]/\r\n            </span>\r\n          </div>\r\n          <div id=\"collapseThree\" class=\"panel-collapse collapse\">\r\n            <div class=\"panel-body\">\r\n              <p>\r\n                このリクエストは一つの新規 [page.name] アイテムを取得します。\r\n              </p>          \r\n              \r\n              <div class=\"btn-group pull-right\">\r\n                <button type=\"button\" class=\"btn btn-default dropdown-toggle format-btn\" data-toggle=\"dropdown\">\r\n                  コードフォーマット: JavaScript <span class=\"caret\"></span>\r\n                </button>\r\n                <ul class=\"dropdown-menu\" role=\"menu\">\r\n                  <li><a href=\"#\" onclick=\"mirorel.getJavascript();\">JavaScript</a></li>\r\n                  <li><a href=\"#\" onclick=\"mirorel.getCURL();\">CURL</a></li>\r\n                </ul>\r\n              </div>   \r\n              \r\n              <h4>例</h4>\r\n              <div class=\"ex-curl\">\r\n                <h5>リクエスト:</h5>\r\n                <kbd>curl --header \"x-[app.companyshort | tolower]-authtoken: MY_AUTH_TOKEN\" -X POST -H \"Content-Type: application/json\" -d \'{[page.pdata]}\' \"[page.url]/[resource | urlencode]\"</kbd>\r\n                \r\n                <h5>レスポンス:</h5>\r\n                <kbd>{\"@odata.context\":\"[page.url]/$metadata#[resource | urlencode]/$entity\", [page.resp1]}</kbd>\r\n              </div>\r\n              \r\n              <div class=\"ex-javascript\">\r\n                <h5>リクエスト:</h5>\r\n  <pre><code class=\"javascript\">var postdata = {\"@odata.type\" : \"[app.companyshort]API.[page.name]\", [page.pdata]};\r\n\r\n$.ajax({\r\n  type: \"POST\",\r\n  url: \"[page.url]/[resource | urlencode]?@authtoken=MY_AUTH_TOKEN\",\r\n  processData: false,\r\n  contentType: \'application/json\',\r\n  data: JSON.stringify(postdata),\r\n  success: function(data) {\r\n    $(\"#result\").html(JSON.stringify(data));\r\n  }\r\n});</code></pre>\r\n                \r\n                <h5>レスポンス:</h5>\r\n    <pre><code class=\"javascript\">{\"@odata.context\":\"[page.url]/$metadata#[resource | urlencode]/$entity\", [page.resp1]}</code></pre>\r\n              </div>\r\n              <br/>\r\n            </div>\r\n          </div>\r\n        </div>", false, false), ctx);
                }
            }
            // Same two tests as for POST, but with put. The PUT panel addresses one item with
            // page.exkey and sends page.pdata as the JSON body.
            skipBlock = !Asn1Codec.CheckStatement.EvaluateCheck(new Asn1Codec.CheckStatement((string)null, "page.pdata", "hasvalue", (string)null, (string)null, (string)null, (string)null), ctx);
            if (!skipBlock) {
                skipBlock = !Asn1Codec.IfStatement.EvaluateCondition(new Asn1Codec.IfStatement((string)null, (string)null, "notnull", (string)null, "[page.methods | arrayfind(\'put\')] > -1", (string)null), ctx);
                if (!skipBlock) {
                    Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n        <div class=\"panel panel-default\">\r\n          <div class=\"panel-heading cursor panel-head-http collapsed\" data-toggle=\"collapse\" data-parent=\"#accordion\" data-target=\"#collapseFour\">\r\n            <span>\r\n              <div class=\"btn-group \">\r\n                <a href=\"#\" class=\"btn btn-default btn-info btn-http-method\">PUT</a>\r\n              </div>\r\n            </span>\r\n            <i class=\"icon fa fa-plus pull-right panel-icon\"></i>\r\n            <span class=\"panel-head-url\">\r\n              [page.url]/[resource | urlencode](&lt;[page.key]&gt;)\r\n            </span>\r\n          </div>\r\n          <div id=\"collapseFour\" class=\"panel-collapse collapse\">\r\n            <div class=\"panel-body\">\r\n              <p>\r\n                このリクエストは一つの既存 [page.name] アイテムを更新します。\r\n              </p>          \r\n              \r\n              <div class=\"btn-group pull-right\">\r\n                <button type=\"button\" class=\"btn btn-default dropdown-toggle format-btn\" data-toggle=\"dropdown\">\r\n                  コードフォーマット: JavaScript <span class=\"caret\"></span>\r\n                </button>\r\n                <ul class=\"dropdown-menu\" role=\"menu\">\r\n                  <li><a href=\"#\" onclick=\"mirorel.getJavascript();\">JavaScript</a></li>\r\n                  <li><a href=\"#\" onclick=\"mirorel.getCURL();\">CURL</a></li>\r\n                </ul>\r\n              </div>   \r\n              \r\n              <h4>例</h4>\r\n              <div class=\"ex-curl\">\r\n                <h5>リクエスト:</h5>\r\n                <kbd>curl --header \"x-[app.companyshort | tolower]-authtoken: MY_AUTH_TOKEN\" -X PUT -H \"Content-Type: application/json\" -d \'{[page.pdata]}\' \"[page.url]/[resource | urlencode]([page.exkey])\"</kbd>\r\n                \r\n                <h5>レスポンス:</h5>\r\n                <kbd>{\"@odata.context\":\"[page.url]/$metadata#[resource | urlencode]/$entity\", [page.resp1]}</kbd>\r\n              </div>\r\n              \r\n              <div class=\"ex-javascript\">\r\n                <h5>リクエスト:</h5>\r\n  <pre><code class=\"javascript\">var putdata = {\"@odata.type\" : \"[app.companyshort]API.[page.name]\", [page.pdata]};\r\n\r\n$.ajax({\r\n  type: \"PUT\",\r\n  url: \"[page.url]/[resource | urlencode]([page.exkey])?@authtoken=MY_AUTH_TOKEN\",\r\n  processData: false,\r\n  contentType: \'application/json\',\r\n  data: JSON.stringify(putdata),\r\n  success: function(data) {\r\n    $(\"#result\").html(JSON.stringify(data));\r\n  }\r\n});</code></pre>\r\n                \r\n                <h5>レスポンス:</h5>\r\n    <pre><code class=\"javascript\">{\"@odata.context\":\"[page.url]/$metadata#[resource | urlencode]/$entity\", [page.resp1]}</code></pre>\r\n              </div>\r\n              <br/>\r\n            </div>\r\n          </div>\r\n        </div>", false, false), ctx);
                }
            }
            // DELETE sends no body, so unlike POST and PUT it depends only on delete being in
            // page.methods, not on page.pdata.
            skipBlock = !Asn1Codec.IfStatement.EvaluateCondition(new Asn1Codec.IfStatement((string)null, (string)null, "notnull", (string)null, "[page.methods | arrayfind(\'delete\')] > -1", (string)null), ctx);
            if (!skipBlock) {
                Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n      <div class=\"panel panel-default\">\r\n        <div class=\"panel-heading cursor panel-head-http collapsed\" data-toggle=\"collapse\" data-parent=\"#accordion\" data-target=\"#collapseFive\">\r\n          <span>\r\n            <div class=\"btn-group\">\r\n              <a href=\"#\" class=\"btn btn-default btn-danger btn-http-method\">DELETE</a>\r\n            </div>\r\n          </span>\r\n          <i class=\"icon fa fa-plus pull-right panel-icon\"></i>\r\n          <span class=\"panel-head-url\">\r\n            [page.url]/[resource | urlencode](&lt;[page.key]&gt;)\r\n          </span>\r\n        </div>\r\n        <div id=\"collapseFive\" class=\"panel-collapse collapse\">\r\n          <div class=\"panel-body\">\r\n            <p>\r\n              このリクエストは一つの [page.name] アイテムを削除します。\r\n            </p>          \r\n            \r\n            <div class=\"btn-group pull-right\">\r\n              <button type=\"button\" class=\"btn btn-default dropdown-toggle format-btn\" data-toggle=\"dropdown\">\r\n                コードフォーマット: JavaScript <span class=\"caret\"></span>\r\n              </button>\r\n              <ul class=\"dropdown-menu\" role=\"menu\">\r\n                <li><a href=\"#\" onclick=\"mirorel.getJavascript();\">JavaScript</a></li>\r\n                <li><a href=\"#\" onclick=\"mirorel.getCURL();\">CURL</a></li>\r\n              </ul>\r\n            </div>   \r\n            \r\n            <h4>例</h4>\r\n            <div class=\"ex-curl\">\r\n              <h5>リクエスト:</h5>\r\n              <kbd>curl --header \"x-[app.companyshort | tolower]-authtoken: MY_AUTH_TOKEN\" -X DELETE \"[page.url]/[resource | urlencode]([page.exkey])\"</kbd>\r\n              \r\n              <h5>レスポンス:</h5>\r\n              <p>\"204 No Contents\" HTTP ステータスラインを伴う空のレスポンス。</p>\r\n            </div>\r\n            \r\n            <div class=\"ex-javascript\">\r\n              <h5>リクエスト:</h5>\r\n<pre><code class=\"javascript\">$.ajax({\r\n  type: \"DELETE\",\r\n  url: \"[page.url]/[resource | urlencode]([page.exkey])?@authtoken=MY_AUTH_TOKEN\",\r\n  success: function(data) {\r\n    alert(\'Success!\');\r\n  }\r\n});</code></pre>\r\n              \r\n              <h5>レスポンス:</h5>\r\n              <p>\"204 No Contents\" HTTP ステータスラインを伴う空のレスポンス。</p>\r\n            </div>\r\n            <br/>\r\n          </div>\r\n        </div>\r\n      </div>", false, false), ctx);
            }
            // Closes the accordion opened by the GET template and opens the table body that
            // OnPropertyItem fills row by row.
            Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n  </div>\r\n  \r\n  \r\n  <h4>プロパティ</h4>\r\n  \r\n  <table class=\"table xxs-table api-table\">\r\n    <tbody id=\"api-props-tbody\">\r\n      ", false, false), ctx);
            // The operation name is read from _feeds.info. Each item it yields goes to
            // OnPropertyItem, which writes a table row only for data items.
            string feedName = "[_feeds.info]";
            string feedMeta = "_meta";
            string feedBase = this.GetScriptPath();
            string feedScript = this.GetScriptName();
            bool feedSilent = false;
            if (propertyItemAction == (Asn1Codec.ContextAction)null) {
                propertyItemAction = new Asn1Codec.ContextAction(OnPropertyItem);
            }
            Asn1Codec.MirorelCallKeyword.Run(new Asn1Codec.MirorelCallKeyword(feedName, (string)null, (string)null, feedMeta, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, feedBase, feedScript, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, feedSilent, (Asn1Codec.ContextAction)null, propertyItemAction, (Asn1Codec.ContextAction)null, (Asn1Codec.ContextAction)null, (Asn1Codec.ErrorHandler)null), ctx);
            // Closes the table and the outer div opened by the earlier templates, so this must
            // follow the property call.
            Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n    \r\n    </tbody>\r\n  </table>\r\n</div>\r\n", false, false), ctx);
            // Included after the property table, so its output follows the property list in the
            // page.
            Asn1Codec.IncludeTag.ExecuteScript(new Asn1Codec.IncludeTag("~/includes/api-format.rst", (string)null, this.GetScriptPath()), ctx);
            // Swaps each panel's plus icon for a minus when its collapse opens and swaps it back
            // when it closes, using the shown.bs.collapse and hidden.bs.collapse events of the
            // accordion panels.
            Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n  \r\n<script>\r\n$(\'#accordion .panel-collapse\').on(\'shown.bs.collapse\', function () {\r\n  $(this).prev().find(\"i\").removeClass(\"fa fa-plus\").addClass(\"fa fa-minus\");\r\n});\r\n\r\n$(\'#accordion .panel-collapse\').on(\'hidden.bs.collapse\', function () {\r\n  $(this).prev().find(\"i\").removeClass(\"fa fa-minus\").addClass(\"fa fa-plus\");\r\n});\r\n</script>\r\n", false, false), ctx);
        }
        /// <summary>
        /// This is the root keyword for the IMirorelPage contract: the page is its own root.
        /// </summary>
        public Asn1Codec.KeywordBase GetRootKeyWord() {
            return this;
        }
        /// <summary>
        /// This is the entry point for IMirorelPage. It hands this page and the context to
        /// KeywordBase.B.
        /// </summary>
        public void ExecMIROREL(Asn1Codec.RequestContext ctx) {
            Asn1Codec.KeywordBase.B(this, ctx);
        }

        /// <summary>
        /// Only the API entry whose name equals the resource changes mirorel.name, to that entry's
        /// script. If no entry matches, the fallback path set in Exec stays.
        /// </summary>
        private static void OnApiItem(Asn1Codec.RequestContext ctx1) {
            bool skip = !Asn1Codec.IfStatement.EvaluateCondition(new Asn1Codec.IfStatement((string)null, "out.name", "equals", "[resource]", (string)null, (string)null), ctx1);
            if (!skip) {
                // Every matching entry overwrites mirorel.name, so if several entries share the
                // resource name, the last one seen wins.
                Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement((string)null, "mirorel.name", "[out.script]", (string)null, (string)null), ctx1);
            }
        }

        /// <summary>
        /// Handles one metadata item. A summary item sets page.name and page.description and splits
        /// info:methods into page.methods#. A data item describes a column: it may be normalised to
        /// integer, recorded as a key with a sample key value, and added to the read samples
        /// (page.resp1 to page.resp3) and to the write sample (page.pdata). Each fragment appends
        /// to the previous one, so these values build up across calls in the order the items
        /// arrive.
        /// </summary>
        private static void OnInfoItem(Asn1Codec.RequestContext ctx1) {
            bool skip = !Asn1Codec.IfStatement.EvaluateCondition(new Asn1Codec.IfStatement((string)null, "info:type", "equals", "summary", (string)null, (string)null), ctx1);
            if (!skip) {
                Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement((string)null, "page.name", "[info:name]", (string)null, (string)null), ctx1);
                Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement((string)null, "page.description", "[info:description]", (string)null, (string)null), ctx1);
                // info:methods is split at commas, and each part goes to OnMethodItem, which
                // appends it to page.methods#. For post,get the array holds post and then get.
                string separator = ",";
                string methodList = "[info:methods]";
                bool methodSilent = false;
                if (methodItemAction == (Asn1Codec.ContextAction)null) {
                    methodItemAction = new Asn1Codec.ContextAction(OnMethodItem);
                }
                Asn1Codec.EnumKeyword.Enumerate(new Asn1Codec.EnumKeyword((string)null, (string)null, (string)null, separator, (string)null, (string)null, methodList, (string)null, methodSilent, (Asn1Codec.ContextAction)null, methodItemAction, (Asn1Codec.ContextAction)null), ctx1);
            }
            skip = !Asn1Codec.IfStatement.EvaluateCondition(new Asn1Codec.IfStatement((string)null, "info:type", "equals", "data", (string)null, (string)null), ctx1);
            if (!skip) {
                // A lower-cased datatype that ends in int or long, such as bigint or long, is
                // rewritten to integer. The rewrite is made on info:datatype itself, so every case
                // test later in this method treats these types as integer.
                skip = !Asn1Codec.MatchDirective.IsMatch(new Asn1Codec.MatchDirective("int$|long$", 2, "[info:datatype | tolower]"), ctx1);
                if (!skip) {
                    Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement((string)null, "info:datatype", "integer", (string)null, (string)null), ctx1);
                }
                // A key column appends its name to tmp.key# and exactly one sample value to
                // tmp.exkey#. This keeps the two arrays aligned by position, which OnKeyItem
                // relies on when it looks up tmp.exkey# by the same index.
                skip = !Asn1Codec.IfStatement.EvaluateCondition(new Asn1Codec.IfStatement((string)null, (string)null, "notnull", (string)null, "[info:iskey]", (string)null), ctx1);
                if (!skip) {
                    Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement((string)null, "tmp.key#", "[info:name]", (string)null, (string)null), ctx1);
                    // keyHandled acts as the default branch. The case tests are independent ifs,
                    // so the fallback sample runs only when neither integer nor datetime matched,
                    // including when the datatype resolves to null.
                    bool keyHandled = false;
                    string keyType = Asn1Codec.SelectElement.ResolveValue(new Asn1Codec.SelectElement("[info:datatype | tolower]", (string)null), ctx1);
                    skip = keyType == (string)null;
                    if (!skip) {
                        skip = !new Asn1Codec.CaseKeyword(0, "integer").Matches(keyType, ctx1);
                        if (!skip) {
                            // Integer keys get the unquoted sample 1. For a resource Orders with a
                            // single integer key, the sample request URL ends in Orders(1).
                            Asn1Codec.ContextState intKeyState = (Asn1Codec.ContextState)null;
                            Asn1Codec.OutputStream intKeySaved = (Asn1Codec.OutputStream)null;
                            try {
                                intKeyState = new Asn1Codec.ContextState();
                                intKeySaved = ctx1.GetBuffer();
                                ctx1.SetBuffer(intKeyState);
                                // This text goes into the fresh ContextState installed just above,
                                // not into the page. The value cH derives from that state is
                                // copied into tmp.exkey#, and the finally block then restores the
                                // previous buffer.
                                Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("1", false, false), ctx1);
                                string intKeyText = Asn1Codec.StringUtil.cH(intKeyState.O());
                                Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetCopyElement((string)null, "tmp.exkey#", intKeyText, (string)null, (string)null), ctx1);
                            } finally {
                                ctx1.SetBuffer(intKeySaved);
                            }
                            keyHandled = true;
                        }
                        // Datetime keys are quoted and use now with the s format argument, not
                        // page.datetimeformat.
                        skip = !new Asn1Codec.CaseKeyword(0, "datetime").Matches(keyType, ctx1);
                        if (!skip) {
                            Asn1Codec.ContextState dateTimeKeyState = (Asn1Codec.ContextState)null;
                            Asn1Codec.OutputStream dateTimeKeySaved = (Asn1Codec.OutputStream)null;
                            try {
                                dateTimeKeyState = new Asn1Codec.ContextState();
                                dateTimeKeySaved = ctx1.GetBuffer();
                                ctx1.SetBuffer(dateTimeKeyState);
                                Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\'[_ | now(s)]\'", false, false), ctx1);
                                string dateTimeKeyText = Asn1Codec.StringUtil.cH(dateTimeKeyState.O());
                                Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetCopyElement((string)null, "tmp.exkey#", dateTimeKeyText, (string)null, (string)null), ctx1);
                            } finally {
                                ctx1.SetBuffer(dateTimeKeySaved);
                            }
                            keyHandled = true;
                        }
                    }
                    skip = keyHandled;
                    if (!skip) {
                        // Any other key type gets a quoted sample made from the column name, for
                        // example 'Code_1' for a key column named Code.
                        Asn1Codec.ContextState defaultKeyState = (Asn1Codec.ContextState)null;
                        Asn1Codec.OutputStream defaultKeySaved = (Asn1Codec.OutputStream)null;
                        try {
                            defaultKeyState = new Asn1Codec.ContextState();
                            defaultKeySaved = ctx1.GetBuffer();
                            ctx1.SetBuffer(defaultKeyState);
                            Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\'[info:name]_1\'", false, false), ctx1);
                            string defaultKeyText = Asn1Codec.StringUtil.cH(defaultKeyState.O());
                            Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetCopyElement((string)null, "tmp.exkey#", defaultKeyText, (string)null, (string)null), ctx1);
                        } finally {
                            ctx1.SetBuffer(defaultKeySaved);
                        }
                    }
                }
                // A column enters the read samples while tmp.readcount is below 4, which covers
                // the first three columns that get here. After that it enters only if it is not
                // nullable (isnullable defaults to true) or is required. With optional columns A,
                // B, C and D and a required column E, columns A to C raise the count to 4, D is
                // left out, and E is still added.
                skip = !Asn1Codec.IfStatement.EvaluateCondition(new Asn1Codec.IfStatement((string)null, (string)null, "notnull", (string)null, "[tmp.readcount] < 4 || ![info:isnullable|def(\'true\')] || [info:required|def(\'false\')]", (string)null), ctx1);
                if (!skip) {
                    // readHandled acts as the default branch, like keyHandled: exactly one of the
                    // integer, datetime, date or fallback branches writes all three fragments.
                    bool readHandled = false;
                    string readType = Asn1Codec.SelectElement.ResolveValue(new Asn1Codec.SelectElement("[info:datatype | tolower]", (string)null), ctx1);
                    skip = readType == (string)null;
                    if (!skip) {
                        skip = !new Asn1Codec.CaseKeyword(0, "integer").Matches(readType, ctx1);
                        if (!skip) {
                            Asn1Codec.ContextState intResp1State = (Asn1Codec.ContextState)null;
                            Asn1Codec.OutputStream intResp1Saved = (Asn1Codec.OutputStream)null;
                            try {
                                intResp1State = new Asn1Codec.ContextState();
                                intResp1Saved = ctx1.GetBuffer();
                                ctx1.SetBuffer(intResp1State);
                                // Each fragment is the previous page.resp1, then the current
                                // separator, then the new column. For an integer Id followed by a
                                // string Name, page.resp1 ends as "Id": 1, "Name": "Name_1", and
                                // page.resp2 ends as "Id": 2, "Name": "Name_2".
                                Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("[page.resp1 | def][tmp.readcomma] \"[info:name]\": 1", false, false), ctx1);
                                string intResp1Text = Asn1Codec.StringUtil.cH(intResp1State.O());
                                Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetCopyElement((string)null, "page.resp1", intResp1Text, (string)null, (string)null), ctx1);
                            } finally {
                                ctx1.SetBuffer(intResp1Saved);
                            }
                            Asn1Codec.ContextState intResp2State = (Asn1Codec.ContextState)null;
                            Asn1Codec.OutputStream intResp2Saved = (Asn1Codec.OutputStream)null;
                            try {
                                intResp2State = new Asn1Codec.ContextState();
                                intResp2Saved = ctx1.GetBuffer();
                                ctx1.SetBuffer(intResp2State);
                                Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("[page.resp2 | def][tmp.readcomma] \"[info:name]\": 2", false, false), ctx1);
                                string intResp2Text = Asn1Codec.StringUtil.cH(intResp2State.O());
                                Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetCopyElement((string)null, "page.resp2", intResp2Text, (string)null, (string)null), ctx1);
                            } finally {
                                ctx1.SetBuffer(intResp2Saved);
                            }
                            Asn1Codec.ContextState intResp3State = (Asn1Codec.ContextState)null;
                            Asn1Codec.OutputStream intResp3Saved = (Asn1Codec.OutputStream)null;
                            try {
                                intResp3State = new Asn1Codec.ContextState();
                                intResp3Saved = ctx1.GetBuffer();
                                ctx1.SetBuffer(intResp3State);
                                Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("[page.resp3 | def][tmp.readcomma] \"[info:name]\": 3", false, false), ctx1);
                                string intResp3Text = Asn1Codec.StringUtil.cH(intResp3State.O());
                                Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetCopyElement((string)null, "page.resp3", intResp3Text, (string)null, (string)null), ctx1);
                            } finally {
                                ctx1.SetBuffer(intResp3Saved);
                            }
                            readHandled = true;
                        }
                        // Datetime columns print now in page.datetimeformat, which Exec sets
                        // before the metadata call. All three response fragments use that same
                        // format.
                        skip = !new Asn1Codec.CaseKeyword(0, "datetime").Matches(readType, ctx1);
                        if (!skip) {
                            Asn1Codec.ContextState dateTimeResp1State = (Asn1Codec.ContextState)null;
                            Asn1Codec.OutputStream dateTimeResp1Saved = (Asn1Codec.OutputStream)null;
                            try {
                                dateTimeResp1State = new Asn1Codec.ContextState();
                                dateTimeResp1Saved = ctx1.GetBuffer();
                                ctx1.SetBuffer(dateTimeResp1State);
                                Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("[page.resp1 | def][tmp.readcomma] \"[info:name]\": \"[null | now(\'[page.datetimeformat]\')]\"", false, false), ctx1);
                                string dateTimeResp1Text = Asn1Codec.StringUtil.cH(dateTimeResp1State.O());
                                Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetCopyElement((string)null, "page.resp1", dateTimeResp1Text, (string)null, (string)null), ctx1);
                            } finally {
                                ctx1.SetBuffer(dateTimeResp1Saved);
                            }
                            Asn1Codec.ContextState dateTimeResp2State = (Asn1Codec.ContextState)null;
                            Asn1Codec.OutputStream dateTimeResp2Saved = (Asn1Codec.OutputStream)null;
                            try {
                                dateTimeResp2State = new Asn1Codec.ContextState();
                                dateTimeResp2Saved = ctx1.GetBuffer();
                                ctx1.SetBuffer(dateTimeResp2State);
                                Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("[page.resp2 | def][tmp.readcomma] \"[info:name]\": \"[null | now(\'[page.datetimeformat]\')]\"", false, false), ctx1);
                                string dateTimeResp2Text = Asn1Codec.StringUtil.cH(dateTimeResp2State.O());
                                Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetCopyElement((string)null, "page.resp2", dateTimeResp2Text, (string)null, (string)null), ctx1);
                            } finally {
                                ctx1.SetBuffer(dateTimeResp2Saved);
                            }
                            Asn1Codec.ContextState dateTimeResp3State = (Asn1Codec.ContextState)null;
                            Asn1Codec.OutputStream dateTimeResp3Saved = (Asn1Codec.OutputStream)null;
                            try {
                                dateTimeResp3State = new Asn1Codec.ContextState();
                                dateTimeResp3Saved = ctx1.GetBuffer();
                                ctx1.SetBuffer(dateTimeResp3State);
                                Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("[page.resp3 | def][tmp.readcomma] \"[info:name]\": \"[null | now(\'[page.datetimeformat]\')]\"", false, false), ctx1);
                                string dateTimeResp3Text = Asn1Codec.StringUtil.cH(dateTimeResp3State.O());
                                Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetCopyElement((string)null, "page.resp3", dateTimeResp3Text, (string)null, (string)null), ctx1);
                            } finally {
                                ctx1.SetBuffer(dateTimeResp3Saved);
                            }
                            readHandled = true;
                        }
                        // Date columns use the same full datetime format as datetime columns, not
                        // a date-only one.
                        skip = !new Asn1Codec.CaseKeyword(0, "date").Matches(readType, ctx1);
                        if (!skip) {
                            Asn1Codec.ContextState dateResp1State = (Asn1Codec.ContextState)null;
                            Asn1Codec.OutputStream dateResp1Saved = (Asn1Codec.OutputStream)null;
                            try {
                                dateResp1State = new Asn1Codec.ContextState();
                                dateResp1Saved = ctx1.GetBuffer();
                                ctx1.SetBuffer(dateResp1State);
                                Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("[page.resp1 | def][tmp.readcomma] \"[info:name]\": \"[null | now(\'[page.datetimeformat]\')]\"", false, false), ctx1);
                                string dateResp1Text = Asn1Codec.StringUtil.cH(dateResp1State.O());
                                Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetCopyElement((string)null, "page.resp1", dateResp1Text, (string)null, (string)null), ctx1);
                            } finally {
                                ctx1.SetBuffer(dateResp1Saved);
                            }
                            Asn1Codec.ContextState dateResp2State = (Asn1Codec.ContextState)null;
                            Asn1Codec.OutputStream dateResp2Saved = (Asn1Codec.OutputStream)null;
                            try {
                                dateResp2State = new Asn1Codec.ContextState();
                                dateResp2Saved = ctx1.GetBuffer();
                                ctx1.SetBuffer(dateResp2State);
                                Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("[page.resp2 | def][tmp.readcomma] \"[info:name]\": \"[null | now(\'[page.datetimeformat]\')]\"", false, false), ctx1);
                                string dateResp2Text = Asn1Codec.StringUtil.cH(dateResp2State.O());
                                Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetCopyElement((string)null, "page.resp2", dateResp2Text, (string)null, (string)null), ctx1);
                            } finally {
                                ctx1.SetBuffer(dateResp2Saved);
                            }
                            Asn1Codec.ContextState dateResp3State = (Asn1Codec.ContextState)null;
                            Asn1Codec.OutputStream dateResp3Saved = (Asn1Codec.OutputStream)null;
                            try {
                                dateResp3State = new Asn1Codec.ContextState();
                                dateResp3Saved = ctx1.GetBuffer();
                                ctx1.SetBuffer(dateResp3State);
                                Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("[page.resp3 | def][tmp.readcomma] \"[info:name]\": \"[null | now(\'[page.datetimeformat]\')]\"", false, false), ctx1);
                                string dateResp3Text = Asn1Codec.StringUtil.cH(dateResp3State.O());
                                Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetCopyElement((string)null, "page.resp3", dateResp3Text, (string)null, (string)null), ctx1);
                            } finally {
                                ctx1.SetBuffer(dateResp3Saved);
                            }
                            readHandled = true;
                        }
                    }
                    skip = readHandled;
                    if (!skip) {
                        Asn1Codec.ContextState defaultResp1State = (Asn1Codec.ContextState)null;
                        Asn1Codec.OutputStream defaultResp1Saved = (Asn1Codec.OutputStream)null;
                        try {
                            defaultResp1State = new Asn1Codec.ContextState();
                            defaultResp1Saved = ctx1.GetBuffer();
                            ctx1.SetBuffer(defaultResp1State);
                            // Fallback for other types: the column name with suffix _1, _2 or _3,
                            // quoted as a string. A column Name thus appears as "Name": "Name_2"
                            // in page.resp2.
                            Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("[page.resp1 | def][tmp.readcomma] \"[info:name]\": \"[info:name]_1\"", false, false), ctx1);
                            string defaultResp1Text = Asn1Codec.StringUtil.cH(defaultResp1State.O());
                            Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetCopyElement((string)null, "page.resp1", defaultResp1Text, (string)null, (string)null), ctx1);
                        } finally {
                            ctx1.SetBuffer(defaultResp1Saved);
                        }
                        Asn1Codec.ContextState defaultResp2State = (Asn1Codec.ContextState)null;
                        Asn1Codec.OutputStream defaultResp2Saved = (Asn1Codec.OutputStream)null;
                        try {
                            defaultResp2State = new Asn1Codec.ContextState();
                            defaultResp2Saved = ctx1.GetBuffer();
                            ctx1.SetBuffer(defaultResp2State);
                            Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("[page.resp2 | def][tmp.readcomma] \"[info:name]\": \"[info:name]_2\"", false, false), ctx1);
                            string defaultResp2Text = Asn1Codec.StringUtil.cH(defaultResp2State.O());
                            Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetCopyElement((string)null, "page.resp2", defaultResp2Text, (string)null, (string)null), ctx1);
                        } finally {
                            ctx1.SetBuffer(defaultResp2Saved);
                        }
                        Asn1Codec.ContextState defaultResp3State = (Asn1Codec.ContextState)null;
                        Asn1Codec.OutputStream defaultResp3Saved = (Asn1Codec.OutputStream)null;
                        try {
                            defaultResp3State = new Asn1Codec.ContextState();
                            defaultResp3Saved = ctx1.GetBuffer();
                            ctx1.SetBuffer(defaultResp3State);
                            Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("[page.resp3 | def][tmp.readcomma] \"[info:name]\": \"[info:name]_3\"", false, false), ctx1);
                            string defaultResp3Text = Asn1Codec.StringUtil.cH(defaultResp3State.O());
                            Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetCopyElement((string)null, "page.resp3", defaultResp3Text, (string)null, (string)null), ctx1);
                        } finally {
                            ctx1.SetBuffer(defaultResp3Saved);
                        }
                    }
                    // The separator becomes a comma and the counter goes up only for a column that
                    // was included. A skipped column therefore adds no comma and does not use up
                    // one of the three free slots.
                    Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement((string)null, "tmp.readcomma", ",", (string)null, (string)null), ctx1);
                    Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement((string)null, "tmp.readcount", "[tmp.readcount | add(\'1\')]", (string)null, (string)null), ctx1);
                }
                // Applies the same three-slot rule to the write sample, with its own counter. A
                // column can therefore appear in the read samples but not in page.pdata.
                skip = !Asn1Codec.IfStatement.EvaluateCondition(new Asn1Codec.IfStatement((string)null, (string)null, "notnull", (string)null, "[tmp.writecount] < 4 || ![info:isnullable|def(\'true\')] || [info:required|def(\'false\')]", (string)null), ctx1);
                if (!skip) {
                    // Read-only columns never enter page.pdata. The counter and comma updates sit
                    // inside this test, so a read-only column does not use up a write slot either.
                    skip = !Asn1Codec.IfStatement.EvaluateCondition(new Asn1Codec.IfStatement((string)null, (string)null, "notnull", (string)null, "![info:isreadonly]", (string)null), ctx1);
                    if (!skip) {
                        bool writeHandled = false;
                        string writeType = Asn1Codec.SelectElement.ResolveValue(new Asn1Codec.SelectElement("[info:datatype | tolower]", (string)null), ctx1);
                        skip = writeType == (string)null;
                        if (!skip) {
                            skip = !new Asn1Codec.CaseKeyword(0, "integer").Matches(writeType, ctx1);
                            if (!skip) {
                                Asn1Codec.ContextState intDataState = (Asn1Codec.ContextState)null;
                                Asn1Codec.OutputStream intDataSaved = (Asn1Codec.OutputStream)null;
                                try {
                                    intDataState = new Asn1Codec.ContextState();
                                    intDataSaved = ctx1.GetBuffer();
                                    ctx1.SetBuffer(intDataState);
                                    // Only one write fragment is built, and both the POST and the
                                    // PUT panel send it. Integer columns use 1 here, matching
                                    // page.resp1.
                                    Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("[page.pdata | def][tmp.writecomma] \"[info:name]\": 1", false, false), ctx1);
                                    string intDataText = Asn1Codec.StringUtil.cH(intDataState.O());
                                    Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetCopyElement((string)null, "page.pdata", intDataText, (string)null, (string)null), ctx1);
                                } finally {
                                    ctx1.SetBuffer(intDataSaved);
                                }
                                writeHandled = true;
                            }
                            skip = !new Asn1Codec.CaseKeyword(0, "datetime").Matches(writeType, ctx1);
                            if (!skip) {
                                Asn1Codec.ContextState dateTimeDataState = (Asn1Codec.ContextState)null;
                                Asn1Codec.OutputStream dateTimeDataSaved = (Asn1Codec.OutputStream)null;
                                try {
                                    dateTimeDataState = new Asn1Codec.ContextState();
                                    dateTimeDataSaved = ctx1.GetBuffer();
                                    ctx1.SetBuffer(dateTimeDataState);
                                    // Datetime and date columns write the current time in
                                    // page.datetimeformat, as in the read samples.
                                    Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("[page.pdata | def][tmp.writecomma] \"[info:name]\": \"[null | now(\'[page.datetimeformat]\')]\"", false, false), ctx1);
                                    string dateTimeDataText = Asn1Codec.StringUtil.cH(dateTimeDataState.O());
                                    Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetCopyElement((string)null, "page.pdata", dateTimeDataText, (string)null, (string)null), ctx1);
                                } finally {
                                    ctx1.SetBuffer(dateTimeDataSaved);
                                }
                                writeHandled = true;
                            }
                            skip = !new Asn1Codec.CaseKeyword(0, "date").Matches(writeType, ctx1);
                            if (!skip) {
                                Asn1Codec.ContextState dateDataState = (Asn1Codec.ContextState)null;
                                Asn1Codec.OutputStream dateDataSaved = (Asn1Codec.OutputStream)null;
                                try {
                                    dateDataState = new Asn1Codec.ContextState();
                                    dateDataSaved = ctx1.GetBuffer();
                                    ctx1.SetBuffer(dateDataState);
                                    Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("[page.pdata | def][tmp.writecomma] \"[info:name]\": \"[null | now(\'[page.datetimeformat]\')]\"", false, false), ctx1);
                                    string dateDataText = Asn1Codec.StringUtil.cH(dateDataState.O());
                                    Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetCopyElement((string)null, "page.pdata", dateDataText, (string)null, (string)null), ctx1);
                                } finally {
                                    ctx1.SetBuffer(dateDataSaved);
                                }
                                writeHandled = true;
                            }
                        }
                        skip = writeHandled;
                        if (!skip) {
                            Asn1Codec.ContextState defaultDataState = (Asn1Codec.ContextState)null;
                            Asn1Codec.OutputStream defaultDataSaved = (Asn1Codec.OutputStream)null;
                            try {
                                defaultDataState = new Asn1Codec.ContextState();
                                defaultDataSaved = ctx1.GetBuffer();
                                ctx1.SetBuffer(defaultDataState);
                                // Other types write the column name with suffix _1, e.g. "Name":
                                // "Name_1", the same form as in page.resp1.
                                Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("[page.pdata | def][tmp.writecomma] \"[info:name]\": \"[info:name]_1\"", false, false), ctx1);
                                string defaultDataText = Asn1Codec.StringUtil.cH(defaultDataState.O());
                                Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetCopyElement((string)null, "page.pdata", defaultDataText, (string)null, (string)null), ctx1);
                            } finally {
                                ctx1.SetBuffer(defaultDataSaved);
                            }
                        }
                        Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement((string)null, "tmp.writecomma", ",", (string)null, (string)null), ctx1);
                        Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement((string)null, "tmp.writecount", "[tmp.writecount | add(\'1\')]", (string)null, (string)null), ctx1);
                    }
                }
            }
        }

        /// <summary>
        /// Called once per entry of tmp.key#, with _value holding the key name and _index its
        /// position. page.key holds the URL pattern and page.exkey the sample key. One key gives a
        /// plain name and sample, such as Id and 1. Several keys give comma-joined name=(name) and
        /// name=sample pairs.
        /// </summary>
        private static void OnKeyItem(Asn1Codec.RequestContext ctx1) {
            // At the second key, the single-key forms for the first key are first rewritten into
            // name=value form, and only then is the second key appended below. For integer keys
            // OrderId and LineNo, the first call gives OrderId and 1. This step gives
            // OrderId=(OrderId) and OrderId=1, and the append gives
            // OrderId=(OrderId),LineNo=(LineNo) and OrderId=1,LineNo=1.
            bool skip = !Asn1Codec.IfStatement.EvaluateCondition(new Asn1Codec.IfStatement((string)null, (string)null, "notnull", (string)null, "[_index] == 2", (string)null), ctx1);
            if (!skip) {
                // This line must run before page.key is rewritten on the next line, because it
                // reads page.key while it still holds the bare first key name. In the reverse
                // order page.exkey would become OrderId=(OrderId)=1.
                Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement((string)null, "page.exkey", "[page.key]=[page.exkey]", (string)null, (string)null), ctx1);
                Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement((string)null, "page.key", "[page.key]=([page.key])", (string)null, (string)null), ctx1);
            }
            skip = !Asn1Codec.IfStatement.EvaluateCondition(new Asn1Codec.IfStatement((string)null, (string)null, "notnull", (string)null, "[_index] > 1", (string)null), ctx1);
            if (!skip) {
                // tmp.exkey#[_index] picks the sample that OnInfoItem stored for this same key,
                // which works because both arrays were filled in the same order.
                Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement((string)null, "page.exkey", "[page.exkey],[_value]=[tmp.exkey#[_index]]", (string)null, (string)null), ctx1);
                Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement((string)null, "page.key", "[page.key],[_value]=([_value])", (string)null, (string)null), ctx1);
            } else {
                // First key: the plain forms. A single-key resource Orders therefore shows
                // Orders(<Id>) as its pattern and Orders(1) as its sample.
                Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement((string)null, "page.exkey", "[tmp.exkey#[_index]]", (string)null, (string)null), ctx1);
                Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement((string)null, "page.key", "[_value]", (string)null, (string)null), ctx1);
            }
        }

        /// <summary>
        /// Writes one table row for each data item. The row shows the name (or the alias when it is
        /// non-empty), labels for required and read-only, the description, and, when info:value#
        /// has entries, the allowed values. Items of any other type produce no output.
        /// </summary>
        private static void OnPropertyItem(Asn1Codec.RequestContext ctx1) {
            bool skip = !Asn1Codec.IfStatement.EvaluateCondition(new Asn1Codec.IfStatement((string)null, "info:type", "equals", "data", (string)null, (string)null), ctx1);
            if (!skip) {
                Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n          <tr>\r\n            <td>", false, false), ctx1);
                // columnname starts as the column name. It is replaced by info:alias only when the
                // alias both has a value and is not the empty string.
                Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement((string)null, "columnname", "[info:name]", (string)null, (string)null), ctx1);
                skip = !Asn1Codec.CheckStatement.EvaluateCheck(new Asn1Codec.CheckStatement((string)null, "info:alias", "hasvalue", (string)null, (string)null, (string)null, (string)null), ctx1);
                if (!skip) {
                    skip = !Asn1Codec.IfStatement.EvaluateCondition(new Asn1Codec.IfStatement((string)null, "info:alias", "notequals", "", (string)null, (string)null), ctx1);
                    if (!skip) {
                        Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement((string)null, "columnname", "[info:alias]", (string)null, (string)null), ctx1);
                    }
                }
                Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n              [columnname]", false, false), ctx1);
                // The line break is printed only when at least one label follows it. Key columns
                // count as required for the first label.
                skip = !Asn1Codec.IfStatement.EvaluateCondition(new Asn1Codec.IfStatement((string)null, (string)null, "notnull", (string)null, "[info:iskey] || [info:required] || [info:isreadonly]", (string)null), ctx1);
                if (!skip) {
                    Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n                <br/>", false, false), ctx1);
                    skip = !Asn1Codec.IfStatement.EvaluateCondition(new Asn1Codec.IfStatement((string)null, (string)null, "notnull", (string)null, "[info:iskey] || [info:required]", (string)null), ctx1);
                    if (!skip) {
                        Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n                  <span style=\'color: #b3b3b3;\'>必須</span>", false, false), ctx1);
                    }
                    skip = !Asn1Codec.IfStatement.EvaluateCondition(new Asn1Codec.IfStatement((string)null, (string)null, "notnull", (string)null, "[info:isreadonly]", (string)null), ctx1);
                    if (!skip) {
                        Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n                  <span style=\'color: #b3b3b3;\'>読み取り専用</span>", false, false), ctx1);
                    }
                }
                Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n            </td>\r\n            <td>\r\n              [info:description]", false, false), ctx1);
                // When info:value# has any entry, a label is written, followed by each value
                // through OnValueItem.
                skip = !Asn1Codec.CheckStatement.EvaluateCheck(new Asn1Codec.CheckStatement((string)null, "info:value#", "hasvalue", (string)null, (string)null, (string)null, (string)null), ctx1);
                if (!skip) {
                    Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n                <br/><br/><em>有効な値:</em> ", false, false), ctx1);
                    string valueAttribute = "info:value";
                    bool valueSilent = true;
                    if (valueItemAction == (Asn1Codec.ContextAction)null) {
                        valueItemAction = new Asn1Codec.ContextAction(OnValueItem);
                    }
                    // Enumerates info:value with silent set to true, unlike the other enumerations
                    // in this page. Each value goes to OnValueItem.
                    Asn1Codec.EnumKeyword.Enumerate(new Asn1Codec.EnumKeyword((string)null, valueAttribute, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, valueSilent, (Asn1Codec.ContextAction)null, valueItemAction, (Asn1Codec.ContextAction)null), ctx1);
                }
                Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n            </td>\r\n          </tr>", false, false), ctx1);
            }
        }

        private static void OnMethodItem(Asn1Codec.RequestContext ctx2) {
            // Appends one method name from the split info:methods list. Exec's arrayfind tests for
            // post, put and delete check the entries added here.
            Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement((string)null, "page.methods#", "[_value]", (string)null, (string)null), ctx2);
        }

        private static void OnValueItem(Asn1Codec.RequestContext ctx2) {
            // Writes the enumeration's [_separator] and then the value, so each allowed value is
            // appended to the description cell after the label.
            Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("[_separator] [_value]", false, false), ctx2);
        }
    }
}
