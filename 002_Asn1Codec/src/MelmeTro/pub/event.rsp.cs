/*
 * Three page classes render API help pages into the response as HTML, and each sets an
 * X-Frame-Options header first when it can. The event page loads configuration, picks the admin or
 * regular API path, and uses lookup calls to find the script behind the requested event. It reads
 * the event's info rows to build the page name, the description and a sample argument string of
 * bracketed input names, then prints examples and an inputs table. The format page prints a fixed
 * table of response formats. The metadata page builds the metadata URL from the public URL and an
 * optional port id, prints request and response examples, and then includes the format include.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlTypes;
using System.Text;
using System.Reflection;
using System.Linq;

using MelmeTro;
using EvdeFen.Functions;
using EvdeFen.Sql;

using Asn1Codec;

namespace MelmeTro.pub
{
    /// <summary>
    /// Page class for the event help page; Exec runs one page render against the RequestContext it
    /// is given, and everything it computes lives in that context's items rather than in instance
    /// fields.
    /// </summary>
    sealed class api_event_rst : KeywordBase, IMirorelPage
    {
        /// <summary>
        /// Callback for the operation lookup in Exec; like the other four fields it is built the
        /// first time it is needed and reused on later requests, so it must work only through the
        /// context parameter it receives and never through an outer ctx.
        /// </summary>
        private static ContextAction scriptNameAction;
        /// <summary>
        /// Callback run for each info row returned by mirorelGetInfo; it fills page.name,
        /// page.description, page.methods and page.inItem.
        /// </summary>
        private static ContextAction infoAction;
        /// <summary>
        /// Callback that prints one table row per input-type info row while the inputs table body
        /// is open.
        /// </summary>
        private static ContextAction inputRowAction;
        /// <summary>
        /// Callback run once per comma-separated method name from info:methods.
        /// </summary>
        private static ContextAction methodAction;
        /// <summary>
        /// Callback run once per valid value of an input; it prints the running separator before
        /// each value.
        /// </summary>
        private static ContextAction valueAction;

        public api_event_rst() : base(null, null, null, new String('*', 1)) {}
    
        /// <summary>
        /// The order of steps matters: the config include and the tmp.* and page.inItem defaults
        /// must be in place before the info callback reads and extends them, and mirorel.name must
        /// be final before mirorelGetInfo runs.
        /// </summary>
        override protected internal void Exec(RequestContext ctx)
        {
            WebContext httpResponse;
            ResponseWriter headerCollection;
            ContextState ci;
            OutputStream cc;
            string s;
            // The header is added only when a current web context exists and ctx.output.V.E() is
            // not greater than 1; otherwise the step is skipped and rendering goes on.
            if (!((httpResponse = ContextHolder.GetCurrent()) == null || (ctx.output.V.E() > 1)))
            {
                {
                    headerCollection = httpResponse.GetResponse();
                    (headerCollection).AddHeader("X-Frame-Options", "SAMEORIGIN");
                }
            }
            // The include path is relative to this script's path, so page.puburl and the other
            // settings used below come from the config script.
            IncludeTag.ExecuteScript((new IncludeTag("../includes/config.rst",null, GetScriptPath())), ctx);
            SetElement.ApplyTo((new SetElement(null, "tmp.sep", "", null, null)), ctx);
            SetElement.ApplyTo((new SetElement(null, "tmp.incount", "1", null, null)), ctx);
            // Output is captured by swapping in a fresh ContextState as the buffer, reading it
            // back and restoring the saved buffer in finally. Nothing is written between the swap
            // and the read, so page.inItem starts as an empty capture. Restoring in finally means
            // later output still reaches the page even if something here throws.
            cc = null;
            try {
                {
                    ci = new ContextState();
                    cc = ctx.GetBuffer();
                    ctx.SetBuffer(ci);
                    s = StringUtil.cH(ci.O());
                    SetElement.ApplyTo((new SetCopyElement(null, "page.inItem", s, null, null)), ctx);
                }
            }
            finally {
                (ctx).SetBuffer(cc);
            }
            // isadminapi defaults to 'false' when it is absent. When the condition holds, the
            // admin lookup operation and the "admin" URL segment are used. Otherwise the regular
            // "api" ones are used, and only that branch handles a port id.
            if (IfStatement.EvaluateCondition((new IfStatement(null, null, "notnull", null, "[isadminapi | def('false') | iftrue]", null)), ctx))
            {
                SetElement.ApplyTo((new SetElement(null, "tmp.getapioperation", "appGetAdminAPI", null, null)), ctx);
                SetElement.ApplyTo((new SetElement(null, "tmp.apiurl", "admin", null, null)), ctx);
            }
            else
            {
                // With a port id, both the connection and the public URL are tied to that port.
                // For example, page.puburl "/pub/" with portid 7 becomes "/pub/port/7/"; the id is
                // URL-encoded before it is appended.
                if (CheckStatement.EvaluateCheck((new CheckStatement(null, "_input.portid", "hasvalue", null, null, null, null)), ctx))
                {
                    SetElement.ApplyTo((new SetElement(null, "_meta.connect:portid", new String('[', 1) + "_input.portid" + new String(']', 1), null, null)), ctx);
                    SetElement.ApplyTo((new SetElement(null, "page.puburl", new String('[', 1) + "page.puburl" + new String(']', 1) + "port/" + new String('[', 1) + "_input.portid | urlencode" + new String(']', 1) + new String('/', 1), null, null)), ctx);
                }
                SetElement.ApplyTo((new SetElement(null, "tmp.getapioperation", "appGetAPI", null, null)), ctx);
                SetElement.ApplyTo((new SetElement(null, "tmp.apiurl", "api", null, null)), ctx);
            }
            SetElement.ApplyTo((new SetElement(null, "mirorel.name", "~/" + new String('[', 1) + "tmp.apiurl" + new String(']', 1) + "/" + new String('[', 1) + "event" + new String(']', 1), null, null)), ctx);
            {
                // The operation named in tmp.getapioperation runs with its rows in "out", and the
                // callback checks each row. A row whose name plus ".rse" equals the event value
                // points mirorel.name at that row's script. If several rows match, the last one
                // wins.
                MirorelCallKeyword.Run((new MirorelCallKeyword("[tmp.getapioperation]", null, "out", "_meta", null, null, null, null, null, null, null, null, null, null, null, null, null, GetScriptPath(), GetScriptName(), null, null, null, null, null, null, false, null, (scriptNameAction ?? (scriptNameAction = delegate(RequestContext ctx1) { if (IfStatement.EvaluateCondition((new IfStatement(null, null, "notnull", null, "'[out.name].rse' == '[event]'", null)), ctx1))
                            {
                                SetElement.ApplyTo((new SetElement(null, "mirorel.name", new String('[', 1) + "out.script" + new String(']', 1), null, null)), ctx1);
                            } })), null, null, null)), ctx);
            }
            {
                // The info rows describe the script now in mirorel.name. Rows of type summary and
                // rows of type input are handled by two separate checks, so a row whose type is
                // neither does nothing.
                MirorelCallKeyword.Run((new MirorelCallKeyword("mirorelGetInfo", "mirorel", null, "_meta", null, null, "info", null, null, null, null, null, null, " ", null, null, null, GetScriptPath(), GetScriptName(), null, null, null, null, null, null, false, null, (infoAction ?? (infoAction = delegate(RequestContext ctx1) {
                            OutputStream cc1;
                            ContextState ci1;
                            string s1;
                            if (IfStatement.EvaluateCondition((new IfStatement(null, "info:type", "equals", "summary", null, null)), ctx1))
                            {
                                {
                                    SetElement.ApplyTo((new SetElement(null, "page.name", "[info:name]", null, null)), ctx1);
                                }
                                {
                                    SetElement.ApplyTo((new SetElement(null, "page.description", "[info:description]", null, null)), ctx1);
                                }
                                {
                                    // info:methods is split on commas. Each piece is appended
                                    // under page.methods# as its own value, taken from _value on
                                    // each pass.
                                    EnumKeyword.Enumerate((new EnumKeyword(null, null, null, ",", null, null, "[info:methods]", null, false, null, (methodAction ?? (methodAction = delegate(RequestContext ctx2) { SetElement.ApplyTo((new SetElement(null, "page.methods#", new String('[', 1) + "_value" + new String(']', 1), null, null)), ctx2); })), null)), ctx1);
                                }
                            } if (IfStatement.EvaluateCondition((new IfStatement(null, "info:type", "equals", "input", null, null)), ctx1))
                            {
                                // tmp.incount caps the sample argument string at two inputs.
                                // incount 1 appends the first name and becomes 2, incount 2
                                // appends the second and becomes 3, and 3 < 3 fails, so further
                                // input rows are skipped.
                                if (IfStatement.EvaluateCondition((new IfStatement(null, null, "notnull", null, "[tmp.incount] < 3", null)), ctx1))
                                {
                                    // The same capture pattern as in Exec is used here. The print
                                    // template renders into a scratch buffer, the result replaces
                                    // page.inItem, and the caller's buffer is restored in finally.
                                    cc1 = null;
                                    try {
                                        {
                                            ci1 = new ContextState();
                                            cc1 = ctx1.GetBuffer();
                                            ctx1.SetBuffer(ci1);
                                            // The template appends the separator and the input
                                            // name to the current page.inItem, and the escaped
                                            // brackets make the name appear bracketed. For
                                            // example, inputs a and b give "[a] [b]".
                                            PrintTagHandler.WriteOutput((new PrintTagHandler("[page.inItem | def][tmp.sep]\\[[info:name]\\]", false, false)), ctx1);
                                            s1 = StringUtil.cH(ci1.O());
                                            SetElement.ApplyTo((new SetCopyElement(null, "page.inItem", s1, null, null)), ctx1);
                                        }
                                    }
                                    finally {
                                        (ctx1).SetBuffer(cc1);
                                    }
                                    // After the first name the separator becomes a space, so every
                                    // later name is space-separated.
                                    SetElement.ApplyTo((new SetElement(null, "tmp.sep", " ", null, null)), ctx1);
                                    SetElement.ApplyTo((new SetElement(null, "tmp.incount", "[tmp.incount | add('1')]", null, null)), ctx1);
                                }
                            } })), null, null, null)), ctx);
            }
            PrintTagHandler.WriteOutput((new PrintTagHandler("\r\n\r\n <h3 class=\"title\">/[tmp.apiurl]/[event | urlencode]</h3>\r\n  \r\n  <p id=\"api-desc\">\r\n    [page.description]\r\n    イベントがアプリケーションによりトリガーされる場合には、イベントは特定のアクションを実行するように設定することができます。次にイベント設定の例があります。\r\n  </p>\r\n  \r\n  <h4>例:バッチファイルの実行 (Windows)</h4>\r\n  \r\n  <div class=\"ex-javascript\">\r\n<pre><code class=\"javascript\">&lt;mirorel:set item=\"batchInput\" attr=\"name\" value=\"C:\\\\temp\\\\myfile.bat\" /&gt;\r\n&lt;mirorel:set item=\"batchInput\" attr=\"arguments\" value=\"[page.inItem]\" /&gt;\r\n&lt;mirorel:call op=\"sysExecute\" input=\"batchInput\" /&gt;\r\n</code></pre>\r\n  </div>\r\n  \r\n  <h4>例:シェルスクリプトの実行 (UNIX)</h4>\r\n  \r\n  <div class=\"ex-javascript\">\r\n<pre><code class=\"javascript\">&lt;mirorel:set item=\"shellInput\" attr=\"name\" value=\"/temp/myfile.sh\"/&gt;\r\n&lt;mirorel:set item=\"shellInput\" attr=\"arguments\" value=\"[page.inItem]\"/&gt;\r\n&lt;mirorel:call op=\"sysExecute\" input=\"shellInput\"/&gt;\r\n</code></pre>\r\n  </div>\r\n\r\n  <h4>例:E メール送信</h4>\r\n  \r\n  <div class=\"ex-javascript\">\r\n<pre><code class=\"javascript\">&lt;mirorel:set item=\"sendEmailInput\" attr=\"subject\" value=\"[page.name]\"/&gt;\r\n&lt;mirorel:set item=\"sendEmailInput\" attr=\"text\" value=\"The [page.name] event is executing.\"/&gt;\r\n&lt;mirorel:set item=\"sendEmailInput\" attr=\"from\" value='\"[app.name]\" &lt;noreply@[app.companyshort | tolower].com&gt;'/&gt;\r\n&lt;mirorel:set item=\"sendEmailInput\" attr=\"to\" value=\"test@nowhere.com\"/&gt;\r\n&lt;mirorel:set item=\"sendEmailInput\" attr=\"smtpserver\" value=\"MyServer\"/&gt;\r\n&lt;mirorel:set item=\"sendEmailInput\" attr=\"smtpport\" value=\"25\"/&gt;\r\n&lt;mirorel:set item=\"sendEmailInput\" attr=\"user\" value=\"MyUsername\"/&gt;\r\n&lt;mirorel:set item=\"sendEmailInput\" attr=\"password\" value=\"MyPassword\"/&gt;\r\n&lt;mirorel:call op=\"smtpSendMessage\" input=\"sendEmailInput\"/&gt;\r\n</code></pre>\r\n  </div>\r\n  \r\n  <h4>インプット</h4>\r\n  \r\n  <table class=\"table xxs-table api-table\">\r\n    <colgroup>\r\n      <col width=\"160px\"/>\r\n      <col width=\"*\"/>\r\n    </colgroup>\r\n    <tbody id=\"api-props-tbody\">\r\n      ", false, false)), ctx);
            {
                // The operation to run is taken from the value of _feeds.info at run time. Only
                // rows of type input produce output, and each one becomes a single table row.
                MirorelCallKeyword.Run((new MirorelCallKeyword(new String('[', 1) + "_feeds.info" + new String(']', 1), null, null, "_meta", null, null, null, null, null, null, null, null, null, null, null, null, null, GetScriptPath(), GetScriptName(), null, null, null, null, null, null, false, null, (inputRowAction ?? (inputRowAction = delegate(RequestContext ctx1) { if (IfStatement.EvaluateCondition((new IfStatement(null, "info:type", "equals", "input", null, null)), ctx1))
                        {
                            PrintTagHandler.WriteOutput((new PrintTagHandler("\r\n          <tr>\r\n            <td>\r\n              [info:name]", false, false)), ctx1);
                            // A row is marked as required only when info:required compares equal
                            // to true; any other value, including a missing one, leaves the mark
                            // out.
                            if (IfStatement.EvaluateCondition((new IfStatement(null, null, "notnull", null, "[info:required] == true", null)), ctx1))
                            {
                                PrintTagHandler.WriteOutput((new PrintTagHandler("\r\n                <br/><span style='color: #b3b3b3;'>必須</span>", false, false)), ctx1);
                            }
                            PrintTagHandler.WriteOutput((new PrintTagHandler("\r\n            </td>\r\n            <td>\r\n              [info:description]", false, false)), ctx1);
                            // The valid-values line is printed only when info:value# has a value,
                            // so inputs without listed values get no empty label.
                            if (CheckStatement.EvaluateCheck((new CheckStatement(null, "info:value#", "hasvalue", null, null, null, null)), ctx1))
                            {
                                PrintTagHandler.WriteOutput((new PrintTagHandler("\r\n                <br/><br/><em>有効な値:</em> ", false, false)), ctx1);
                                {
                                    // Each value is printed after the _separator that the
                                    // enumeration supplies, so the values come out as one
                                    // separated list.
                                    EnumKeyword.Enumerate((new EnumKeyword(null, "info:value", null, null, null, null, null, null, true, null, (valueAction ?? (valueAction = delegate(RequestContext ctx2) { PrintTagHandler.WriteOutput((new PrintTagHandler(new String('[', 1) + "_separator" + new String(']', 1) + " " + new String('[', 1) + "_value" + new String(']', 1), false, false)), ctx2); })), null)), ctx1);
                                }
                            }
                            PrintTagHandler.WriteOutput((new PrintTagHandler("\r\n            </td>\r\n          </tr>", false, false)), ctx1);
                        } })), null, null, null)), ctx);
            }
            PrintTagHandler.WriteOutput((new PrintTagHandler("\r\n    \r\n    </tbody>\r\n  </table>\r\n\r\n  \r\n</div>\r\n", false, false)), ctx);
        }
        /// <summary>
        /// Returns this page as its own root keyword.
        /// </summary>
        public KeywordBase GetRootKeyWord()
        {
            KeywordBase t;
            t = this;
            return t;
        }
        public void ExecMIROREL(RequestContext ctx)
        {
            KeywordBase.B(this, ctx);
        }
    }
}
namespace MelmeTro.includes
{
    /// <summary>
    /// Page class that writes a fixed table of the extra response formats, with the query input
    /// each one needs, after setting the same conditional X-Frame-Options header as the other
    /// pages.
    /// </summary>
    sealed class api_format_rst : KeywordBase, IMirorelPage
    {
        public api_format_rst() : base(null, null, null, new String('*', 1)) {}
    
        override protected internal void Exec(RequestContext ctx)
        {
            WebContext httpResponse;
            ResponseWriter headerCollection;
            // The header is added only when a web context is current and ctx.output.V.E() is not
            // greater than 1.
            if (!((httpResponse = ContextHolder.GetCurrent()) == null || (ctx.output.V.E() > 1)))
            {
                {
                    headerCollection = httpResponse.GetResponse();
                    (headerCollection).AddHeader("X-Frame-Options", "SAMEORIGIN");
                }
            }
            // The table has no placeholders, so the output is the same on every request.
            PrintTagHandler.WriteOutput((new PrintTagHandler("<h4>追加フォーマット</h4>\r\n\r\n<p>\r\n  すべてのAPI リソースおよびアクションがサポートするデフォルトのJSON OData フォーマットに加えて、すべてのAPI において次のWeb サービスフォーマットがサポートされています。インプットカラムは、特定のフォーマットをリクエストするときに必要な追加インプットを説明します。\r\n</p>\r\n\r\n<table class=\"table xxs-table api-table\">\r\n  <thead>\r\n    <tr>\r\n      <th>フォーマット</th>\r\n      <th>インプット</th>\r\n      <th>説明</th>\r\n    </tr>\r\n  </thead>\r\n  <tbody>\r\n    <tr>\r\n      <td><span class=\"svc svc-atom\"></span> OData (Atom)</td>\r\n      <td>$format=Atom</td>\r\n      <td>OData の代替XML アイテムエンコード。</td>\r\n    </tr>\r\n    <tr>\r\n      <td><span class=\"svc svc-jsonp\"></span> JSONP</td>\r\n      <td>$callback=MyCallback</td>\r\n      <td>ブラウザスクリプトでの利用のためにOutput はJSONP フォーマットに変換されます。</td>\r\n    </tr>\r\n    <tr>\r\n      <td><span class=\"svc svc-rss\"></span> RSS</td>\r\n      <td>@RSS</td>\r\n      <td>Normal XML RSS 2.0 エンコードで、多くのブラウザで自動フォーマットされます。</td>\r\n    </tr>\r\n    <tr>\r\n      <td><span class=\"svc svc-soap\"></span> SOAP</td>\r\n      <td>@WSDL</td>\r\n      <td>RSS と類似したXML アイテムのエンコーディング形式。</td>\r\n    </tr>\r\n    <tr>\r\n      <td><span class=\"svc svc-html\"></span> HTML</td>\r\n      <td>@HTML</td>\r\n      <td>アウトプットはベーシックHTML テーブルとしてフォーマットされます。</td>\r\n    </tr>\r\n    <tr>\r\n      <td><span class=\"svc svc-csv\"></span> CSV</td>\r\n      <td>@CSV</td>\r\n      <td>スプレッドシートへのローディングではアウトプットはカンマ区切りの値に変換されます。</td>\r\n    </tr>\r\n    <tr>\r\n      <td><span class=\"svc svc-tsv\"></span> TSV</td>\r\n      <td>@TSV</td>\r\n      <td>スプレッドシートへのローディングではアウトプットはタブ区切りの値に変換されます。</td>\r\n    </tr>\r\n  </tbody>\r\n</table>\r\n", false, false)), ctx);
        }
        public KeywordBase GetRootKeyWord()
        {
            KeywordBase t;
            t = this;
            return t;
        }
        public void ExecMIROREL(RequestContext ctx)
        {
            KeywordBase.B(this, ctx);
        }
    }
}
namespace MelmeTro.pub
{
    sealed partial class api_metadata_rst : KeywordBase, IMirorelPage
    {
        public api_metadata_rst() : base(null, null, null, new String('*', 1)) {}
    
        /// <summary>
        /// Everything is written in one pass. The URL items are set first because the printed
        /// template reads page.url and app.companyshort, and the format table is included last so
        /// it appears below the examples.
        /// </summary>
        override protected internal void Exec(RequestContext ctx)
        {
            WebContext httpResponse;
            ResponseWriter headerCollection;
            if (!((httpResponse = ContextHolder.GetCurrent()) == null || (ctx.output.V.E() > 1)))
            {
                {
                    headerCollection = httpResponse.GetResponse();
                    (headerCollection).AddHeader("X-Frame-Options", "SAMEORIGIN");
                }
            }
            // Unlike the event page, this include path is rooted rather than relative, so it does
            // not depend on where this script sits.
            IncludeTag.ExecuteScript((new IncludeTag("~/includes/config.rst", null, GetScriptPath())), ctx);
            // This branch decides where page.puburl comes from. When the isolateHelpPage check
            // passes, page.puburl becomes a placeholder span. Otherwise it comes from the pageurl
            // include. The value is defaulted to 'false' before the check runs.
            if (CheckStatement.EvaluateCheck((new CheckStatement(null, null, "hasvalue", null, null, null, "[isolateHelpPage | def('false')]")), ctx))
            {
                SetElement.ApplyTo((new SetElement(null, "page.puburl", "<span class='page-pub-url'></span>", null, null)), ctx);
            }
            else
            {
                IncludeTag.ExecuteScript((new IncludeTag("~/includes/pageurl.rst", null, GetScriptPath())), ctx);
            }
            // With a port id, the connection is set to that port and the public URL gains a port
            // segment. For example, "/pub/" with portid 7 becomes "/pub/port/7/".
            if (CheckStatement.EvaluateCheck((new CheckStatement(null, "_input.portid", "hasvalue", null, null, null, null)), ctx))
            {
                SetElement.ApplyTo((new SetElement(null, "_meta.connect:portid", new String('[', 1) + "_input.portid" + new String(']', 1), null, null)), ctx);
                SetElement.ApplyTo((new SetElement(null, "page.puburl", new String('[', 1) + "page.puburl" + new String(']', 1) + "port/" + new String('[', 1) + "_input.portid | urlencode" + new String(']', 1) + new String('/', 1), null, null)), ctx);
            }
            // The metadata endpoint is appended to the public URL that was just built, so
            // "/pub/port/7/" becomes "/pub/port/7/api.rsc/$metadata".
            SetElement.ApplyTo((new SetElement(null, "page.url", new String('[', 1) + "page.puburl" + new String(']', 1) + "api.rsc/$metadata", null, null)), ctx);
            // The curl and JavaScript examples insert page.url. The auth header name is built from
            // app.companyshort converted to lower case.
            PrintTagHandler.WriteOutput((new PrintTagHandler("\r\n\r\n <h3 class=\"title\">/api.rsc/$metadata</h3>\r\n  \r\n  <p id=\"api-desc\">API のメタデータエンドポイント。このURL はAPI の利用可能なリソースとアクションのすべてのメタデータをリストします。メタデータは、すべてのリソースのカラムおよび型情報、さらにアクションのインプットとアウトプット情報を保有します。</p>\r\n  \r\n  <h4>HTTP GET (<small>[page.url]</small>)</h4>\r\n    \r\n  <div class=\"btn-group pull-right\">\r\n    <button type=\"button\" class=\"btn btn-default dropdown-toggle format-btn\" data-toggle=\"dropdown\">\r\n      JavaScript <span class=\"caret\"></span>\r\n    </button>\r\n    <ul class=\"dropdown-menu\" role=\"menu\">\r\n      <li><a href=\"#\" onclick=\"mirorel.getJavascript();\">JavaScript</a></li>\r\n      <li><a href=\"#\" onclick=\"mirorel.getCURL();\">CURL</a></li>\r\n    </ul>\r\n  </div>\r\n  \r\n  <h4>例</h4>\r\n  <div class=\"ex-curl\">\r\n    <h5>リクエスト:</h5>\r\n    <kbd>curl --header \"x-[app.companyshort | tolower]-authtoken: MY_AUTH_TOKEN\" \"[page.url]\"</kbd>\r\n  </div>\r\n  \r\n  <div class=\"ex-javascript\">\r\n    <h5>リクエスト:</h5>\r\n<pre><code class=\"javascript\">$.get(\"[page.url]\", { \"@authtoken\": \"MY_AUTH_TOKEN\" }, function(data) {\r\n$(\"#result\").html(data);\r\n});</code></pre>\r\n    \r\n    <h5>レスポンス:</h5>\r\n<pre><code class=\"xml\">&lt;edmx:Edmx Version=\"4.0\" xmlns:edmx=\"http://docs.oasis-open.org/odata/ns/edmx\"&gt;\r\n  &lt;edmx:DataServices&gt;\r\n    &lt;Schema Namespace=\"[app.companyshort]\" xmlns=\"http://docs.oasis-open.org/odata/ns/edm\"&gt;\r\n      &lt;EntityType Name=\"Table1\"&gt;\r\n        &lt;Key>\r\n          &lt;PropertyRef Name=\"Id\" /&gt;\r\n        &lt;/Key&gt;\r\n        &lt;Property Name=\"Id\" Type=\"Edm.String\" Nullable=\"false\" MaxLength=\"255\" /&gt;\r\n        &lt;Property Name=\"Name\" Type=\"Edm.String\" Nullable=\"true\" MaxLength=\"100\" /&gt;\r\n        &lt;Property Name=\"Balance\" Type=\"Edm.Double\" Nullable=\"true\"/&gt;\r\n        &lt;Property Name=\"IsActive\" Type=\"Edm.Boolean\"/&gt;\r\n        &lt;Property Name=\"Number\" Type=\"Edm.Int32\" Nullable=\"true\"/&gt;\r\n        &lt;Property Name=\"TimeModified\" Type=\"Edm.DateTimeOffset\" Nullable=\"true\"/&gt;\r\n      &lt;/EntityType&gt;\r\n      &lt;EntityType Name=\"Table2\"&gt;\r\n        &lt;Key&gt;\r\n          &lt;PropertyRef Name=\"Id\" /&gt;\r\n        &lt;/Key&gt;\r\n        &lt;Property Name=\"Id\" Type=\"Edm.String\" Nullable=\"false\" MaxLength=\"255\" /&gt;\r\n        &lt;Property Name=\"Info\" Type=\"Edm.String\" Nullable=\"true\" MaxLength=\"100\" /&gt;\r\n        &lt;Property Name=\"TimeModified\" Type=\"Edm.DateTimeOffset\" Nullable=\"true\"/&gt;\r\n      &lt;/EntityType&gt;\r\n      &lt;ComplexType Name=\"Action1Output\"&gt;\r\n        &lt;Property Name=\"OutParam1\" Type=\"Edm.String\"/&gt;\r\n        &lt;Property Name=\"OutParam3\" Type=\"Edm.Int32\"/&gt;\r\n        &lt;Property Name=\"OutParam3\" Type=\"Edm.Boolean\"/&gt;\r\n      &lt;/ComplexType&gt;\r\n      &lt;EntityContainer Name=\"[app.companyshort]\"&gt;\r\n        &lt;EntitySet Name=\"Table1\" EntityType=\"[app.companyshort].Table1\" /&gt;\r\n        &lt;EntitySet Name=\"Table2\" EntityType=\"[app.companyshort].Table2\" /&gt;\r\n        &lt;ActionImport Name=\"Action1\" ReturnType=\"Collection([app.companyshort].Action1Output)\"&gt;\r\n          &lt;Parameter Name=\"InParam1\" Type=\"Edm.String\" Mode=\"IN\" Nullable=\"false\" /&gt;\r\n          &lt;Parameter Name=\"InParam2\" Type=\"Edm.String\" Mode=\"IN\" Nullable=\"false\" /&gt;\r\n          &lt;Parameter Name=\"InParam3\" Type=\"Edm.Int32\" Mode=\"IN\" Nullable=\"false\" /&gt;\r\n        &lt;/ActionImport&gt;\r\n      &lt;/EntityContainer&gt;\r\n    &lt;/Schema&gt;\r\n  &lt;/edmx:DataServices&gt;\r\n&lt;/edmx:Edmx&gt;</code></pre>\r\n  </div>\r\n  ", false, false)), ctx);
            // The format table is included after the examples. It is resolved against this
            // script's path like the config include.
            IncludeTag.ExecuteScript((new IncludeTag("~/includes/api-format.rst", null, GetScriptPath())), ctx);
        }
        public KeywordBase GetRootKeyWord()
        {
            KeywordBase t;
            t = this;
            return t;
        }
        public void ExecMIROREL(RequestContext ctx)
        {
            KeywordBase.B(this, ctx);
        }
    }
}
