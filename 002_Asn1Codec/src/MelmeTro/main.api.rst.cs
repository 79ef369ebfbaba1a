/*
 * Renders the API help page as HTML and a client script. Exec first chooses admin or API mode and
 * stores that choice in tmp values that later text reads. It then fetches the API listing into the
 * apifeed feed and sorts it by name. Three passes over that feed write the resource, action and
 * event lists, sharing tmp.found as a per-section flag. Last, it emits JavaScript loaders and
 * static help text. Output is appended in call order, so several text pieces open tags or
 * functions that later pieces close.
 */
using EvdeFen.Sql;

namespace MelmeTro {
    /// <summary>Provides compiled RSS Keyword Source code.</summary>
    internal sealed partial class api_rst : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage { 

        #region Constructor

        /// <summary>
        /// Passes three nulls and "*" to the base constructor; the page holds no state of its own.
        /// </summary>
        public api_rst() 
            : base(null, null, null, "*") {
        }

        #endregion

        #region Method: Exec(RequestContext)
        /// <summary>
        /// Every tmp.*, sort.* and info.* value below lives in ctx, so later steps and the
        /// callbacks see what earlier steps set.
        /// </summary>
        protected internal override void Exec(Asn1Codec.RequestContext ctx) {
            Asn1Codec.WebContext webContext = Asn1Codec.ContextHolder.GetCurrent(); 
            // The header is added only when a current web context exists and the value read from
            // ctx.output is at most 1.
            if (webContext != null && ctx.output.V.E() <= 1) {
                Asn1Codec.ResponseWriter response = webContext.GetResponse(); 
                response.AddHeader("X-Frame-Options","SAMEORIGIN"); 
            } 
            // The isadminapi value defaults to 'false' here, so a request that omits it takes the
            // API branch.
            if(Asn1Codec.IfStatement.EvaluateCondition(new Asn1Codec.IfStatement(null, null, "notnull", null, "[isadminapi | def('false') | iftrue]", null), ctx))
            {
                Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "page.category", "ADMIN", null, null), ctx); // PAGE CATEGORY
                // The value is used in every link label, so admin mode shows paths such as
                // /admin.rsc/$metadata.
                Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "tmp.apiurl", "admin.rsc", null, null), ctx);
                // Names the operation that step 56 runs to list the API scripts.
                Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "tmp.getapioperation", "appGetAdminAPI", null, null), ctx); // KEYWORD
                // The value is spliced at the front of the app-branch query strings, giving for
                // example pub/api-resource.rst?isadminapi=true&resource=...
                Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "tmp.adminparam", "isadminapi=true&", null, null), ctx);
            }
            else
            {
                Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "page.category", "API", null, null), ctx); // PAGE CATEGORY
                Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "tmp.apiurl", "api.rsc", null, null), ctx);
                Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "tmp.getapioperation", "appGetAPI", null, null), ctx); // KEYWORD
                // Empty, so the same app-branch strings become pub/api-resource.rst?resource=...
                // with nothing spliced in.
                Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "tmp.adminparam", "", null, null), ctx);
                
                // Only the non-admin branch forwards a port id.
                if(Asn1Codec.CheckStatement.EvaluateCheck(new Asn1Codec.CheckStatement(null, "_input.portid", "hasvalue", null, null, null, null), ctx))
                {
                    // _meta is the item named in the operation calls that follow, so this setting
                    // travels with them.
                    Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "_meta.connect:portid", "[_input.portid]", null, null), ctx);
                }
            }
            // Opens the row div and the table-of-contents column. These are closed by the text at
            // 106 and at 403, not here.
            Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"
<div class=""row"">
  <div id=""api-toc-container"" class=""col-sm-3"">
    
    <h4 id=""api-events-title"" class=""title"">
      ディスカバリー
    </h4>
    <ul id=""api-events"" class=""api-list list-unstyled"">
      <li><a href='#service' onclick='mirorel.api.loadService();'>/[tmp.apiurl]</a></li>
      <li><a href='#metadata' onclick='mirorel.api.loadMetadata();'>/[tmp.apiurl]/$metadata</a></li>
      <li><a href='#swagger' onclick='mirorel.api.loadSwagger();'>/[tmp.apiurl]/$swagger</a></li>
    </ul>
    ", false, false), ctx); 
            // Must be false before the resource pass; otherwise the Resources heading and its
            // opening ul would never be written.
            Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "tmp.found", "false", null, null), ctx); // to keep track of whether any items found
            // Runs whichever operation tmp.getapioperation names, appGetAPI or appGetAdminAPI. Its
            // results form the feed later read as _feeds.apifeed.
            Asn1Codec.MirorelCallKeyword.Run(new Asn1Codec.MirorelCallKeyword(@"[tmp.getapioperation]", null, @"list", "_meta", null, null, @"apifeed", null, null, null, null, null, null, null, null, null, null, GetScriptPath(), GetScriptName(), null, null, null, null, null, null, false, null, null, null, null, null), ctx); 
            // The sort.* values are the inputs of the feedSort call, which names sort as its item,
            // so they must be set before that call.
            Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "sort.feed", "[_feeds.apifeed]", null, null), ctx); // to sort by the feed's "name" property
            Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "sort.sort", "name", null, null), ctx);
            // The sorted result is written back to apifeed, so all three passes list items in name
            // order.
            Asn1Codec.MirorelCallKeyword.Run(new Asn1Codec.MirorelCallKeyword(@"feedSort", "sort", null, "_meta", null, null, @"apifeed", null, null, null, null, null, null, null, null, null, null, GetScriptPath(), GetScriptName(), null, null, null, null, null, null, false, null, null, null, null, null), ctx);
            // First pass, for resources. Only scripts ending in .rsd qualify. Each one is looked
            // up with mirorelGetInfo, and _processFunction_3 writes its link.
            Asn1Codec.MirorelCallKeyword.Run(new Asn1Codec.MirorelCallKeyword(@"[_feeds.apifeed]", null, @"list", "_meta", null, null, null, null, null, null, null, null, null, null, null, null, null, GetScriptPath(), GetScriptName(), null, null, null, null, null, null, false, null, new Asn1Codec.ContextAction(
            (Asn1Codec.RequestContext ctx1) => {
            // The expression holds only when the script name ends in .rsd. Other items in the feed
            // are left to the later passes.
            if(Asn1Codec.IfStatement.EvaluateCondition(new Asn1Codec.IfStatement(null, null, "notnull", null, "'[list.script | endswith('.rsd') | tolower]' == 'true'", null), ctx1))
            {
                // Only the first matching item writes the heading and opens the list. The flag
                // stops later items from repeating it.
                if(Asn1Codec.IfStatement.EvaluateCondition(new Asn1Codec.IfStatement(null, null, "notnull", null, "'[tmp.found]' == 'false'", null), ctx1))
                {
                    Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "tmp.found", "true", null, null), ctx1); // to keep track of whether any items found
                    Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"
          <h4 id=""api-resources-title"" class=""title"">
            リソース
          </h4>
          <ul id=""api-resources"" class=""api-list list-unstyled"">", false, false), ctx1);
                }
                // info.name must be set before the call below, which names info as its item.
                Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "info.name", "[list.script]", null, null), ctx1);
                // For each result of the lookup, _processFunction_3 decides whether to write a
                // link and which kind.
                Asn1Codec.MirorelCallKeyword.Run(new Asn1Codec.MirorelCallKeyword("mirorelGetInfo", @"info", null, "_meta", null, null, null, null, null, null, null, null, null, null, null, null, null, GetScriptPath(), GetScriptName(), null, null, null, null, null, null, false, null, 
                new Asn1Codec.ContextAction(_processFunction_3)
                , null, null, null), ctx1);
            }
            }), null, null, null), ctx); 
            // If no .rsd item matched, neither the heading nor the opening ul was written, so the
            // closing tag is skipped too to keep the HTML balanced.
            if(Asn1Codec.IfStatement.EvaluateCondition(new Asn1Codec.IfStatement(null, null, "notnull", null, "'[tmp.found]' == 'true'", null), ctx))
            { // close up HTML if a list found
                Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"
      </ul>", false, false), ctx);
            } 
            // Reset because the resource pass may have left it true, which would suppress the
            // Actions heading.
            Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "tmp.found", "false", null, null), ctx); // to keep track of whether any items found
            // Second pass over the same sorted feed, for actions (.mirorel scripts, handled by
            // _processFunction_1).
            Asn1Codec.MirorelCallKeyword.Run(new Asn1Codec.MirorelCallKeyword(@"[_feeds.apifeed]", null, null, "_meta", null, null, null, null, null, null, null, null, null, null, null, null, null, GetScriptPath(), GetScriptName(), null, null, null, null, null, null, false, null, 
            new Asn1Codec.ContextAction(_processFunction_1)
            , null, null, null), ctx);
            // Closes the ul that _processFunction_1 opened, and only when it did open one.
            if(Asn1Codec.IfStatement.EvaluateCondition(new Asn1Codec.IfStatement(null, null, "notnull", null, "'[tmp.found]' == 'true'", null), ctx))
            { // close up HTML if a list found
                Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"
      </ul>", false, false), ctx);
            } 
            // Reset again so that the event pass opens its own heading.
            Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "tmp.found", "false", null, null), ctx); // to keep track of whether any items found
            // Third pass over the same feed: _processFunction_2 writes the links for .rse scripts.
            Asn1Codec.MirorelCallKeyword.Run(new Asn1Codec.MirorelCallKeyword(@"[_feeds.apifeed]", null, null, "_meta", null, null, null, null, null, null, null, null, null, null, null, null, null, GetScriptPath(), GetScriptName(), null, null, null, null, null, null, false, null, 
            new Asn1Codec.ContextAction(_processFunction_2)
            , null, null, null), ctx);
            // Same balancing rule as the two earlier passes, this time for the event list.
            if(Asn1Codec.IfStatement.EvaluateCondition(new Asn1Codec.IfStatement(null, null, "notnull", null, "'[tmp.found]' == 'true'", null), ctx))
            { // close up HTML if a list found
                Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"
      </ul>", false, false), ctx);
            }
            // Closes the table-of-contents column and starts the script. The mirorel.api || {}
            // form keeps any existing object rather than replacing it.
            Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"

  </div>

  <script type=""text/javascript"">
    mirorel.api = mirorel.api || {};", false, false), ctx);
            if(Asn1Codec.CheckStatement.EvaluateCheck(new Asn1Codec.CheckStatement(null, null, "hasvalue", null, null, null, "[isolateHelpPage | def('false')]"), ctx))
            { // MDI
                // This text opens the mirorel.api.load function and its jQuery load callback but does
                // not close them. The text written at the later closing step ends both, so the two
                // strings must stay balanced.
                Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"
    mirorel.api.loadService = function() {
      mirorel.api.load(""api-service.html"");
    }
    
    mirorel.api.loadMetadata = function() {
      mirorel.api.load(""api-metadata.html"");
    }

    mirorel.api.loadSwagger = function() {
      mirorel.api.load(""api-swagger.html"");
    }
    
    mirorel.api.loadResource = function(resource) {
      mirorel.api.load(encodeURIComponent(resource) + "".html"", function(response,status) {
        document.getElementById(""api-main"").innerHTML = response;
      });
    }
    
    mirorel.api.loadSingleton = function(singleton) {
      mirorel.api.load(encodeURIComponent(singleton) + "".html"", function(response,status) {
        document.getElementById(""api-main"").innerHTML = response;
      });
    }
    
    mirorel.api.loadAction = function(action) {
      mirorel.api.load(encodeURIComponent(action) + "".html"");
    }

    mirorel.api.loadEvent = function(event) {
      mirorel.api.load(encodeURIComponent(event) + "".html"");
    }

    mirorel.api.load = function(url, callback) {
      $(""#api-main"").load(url, null, function(response, status) {
        if (typeof callback === 'function') callback(response, status);
", false, false), ctx);
            // The test passes only when publicapiurl is defined and its length is greater than 0.
            // Otherwise the base URL is worked out in the browser.
            if(Asn1Codec.CheckStatement.EvaluateCheck(new Asn1Codec.CheckStatement(null, null, "hasvalue", null, null, null, "[publicapiurl | def | getlength | greaterthan('0')]"), ctx))
            { // if public API set
                // endswith is given result strings for both outcomes. The branch exists so that a
                // value such as "api" is stored as "api/" before it is printed.
                if(Asn1Codec.CheckStatement.EvaluateCheck(new Asn1Codec.CheckStatement(null, null, "hasvalue", null, null, null, "[publicapiurl | endswith('/', 'false', 'true')]"), ctx))
                {
                    Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "publicapiurl", "[publicapiurl]/", null, null), ctx); // ensure URL ends with /
                }
                // This line sits inside the load callback, so the span text is set again after
                // each page load into #api-main.
                Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"
        $(""#api-main span.page-pub-url"").text(""[publicapiurl]"");", false, false), ctx);
            }
            else
            {
                // The emitted script drops the last two path segments. For example, pathname
                // /a/b/c/page becomes "a/b/c/page", which splits into four parts; slice(0,-2)
                // keeps a and b, so baseUrl becomes origin + "/a/b" and then gets a trailing "/".
                // With only two segments nothing is kept and baseUrl ends as origin + "/".
                Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"
        if (mirorel.api.baseUrl === undefined) {
          mirorel.api.baseUrl = window.location.origin;
          var path = window.location.pathname;
          if (path.startsWith(""/"")) {
            if (path.length <= 1) {
              path = """";
            } else {
              path = path.substring(1);
            }
          }
          var parts = path.split(""/"");
          if (parts.length > 1) {
            mirorel.api.baseUrl += ""/"" + parts.slice(0, -2).join(""/"");
          }
          if (!mirorel.api.baseUrl.endsWith(""/"")) {
            mirorel.api.baseUrl += ""/"";
          }
        }
        $(""#api-main span.page-pub-url"").text(mirorel.api.baseUrl);", false, false), ctx);
            }
            // This closes the load callback and the mirorel.api.load function that were left open
            // above.
            Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"
      });
    }", false, false), ctx);
            }
            else
            { // app
                // Each URL adds ?portid=... only when _input.portid has length greater than 0. For
                // example, portid p1 gives pub/api-service.rst?portid=p1, and an empty value gives
                // pub/api-service.rst. The last piece leaves loadResource open for the body
                // written next.
                Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"
    mirorel.api.loadService = function() {
      $(""#api-main"").load(""pub/api-service.rst[_input.portid | def | getlength | greaterthan('0', '?portid=[_input.portid | def | urlencode]', '')]"");
    }
    
    mirorel.api.loadMetadata = function() {
      $(""#api-main"").load(""pub/api-metadata.rst[_input.portid | def | getlength | greaterthan('0', '?portid=[_input.portid | def | urlencode]', '')]"");
    }

    mirorel.api.loadSwagger = function() {
      $(""#api-main"").load(""pub/api-swagger.rst[_input.portid | def | getlength | greaterthan('0', '?portid=[_input.portid | def | urlencode]', '')]"");
    }
    
    mirorel.api.loadResource = function(resource) {", false, false), ctx);
                // With a port id, the query carries portid and omits tmp.adminparam; without one,
                // tmp.adminparam is spliced in instead. The same choice repeats for singleton,
                // action and event.
                if(Asn1Codec.CheckStatement.EvaluateCheck(new Asn1Codec.CheckStatement(null, "_input.portid", "hasvalue", null, null, null, null), ctx))
                {
                    Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"
      $(""#api-main"").load(""pub/api-resource.rst?resource="" + encodeURIComponent(resource) + ""&portid=[_input.portid | urlencode]"", null, function(response,status) {
        document.getElementById(""api-main"").innerHTML = response;
      });", false, false), ctx);
                }
                else
                {
                    Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"
      $(""#api-main"").load(""pub/api-resource.rst?[tmp.adminparam]resource="" + encodeURIComponent(resource), null, function(response,status) {
        document.getElementById(""api-main"").innerHTML = response;
      });", false, false), ctx);
                }
                // Closes loadResource and opens loadSingleton. Each such piece pairs with the body
                // text before it, so adding a loader means adding a matching open and close.
                Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"
    }
    
    mirorel.api.loadSingleton = function(singleton) {", false, false), ctx);
                if(Asn1Codec.CheckStatement.EvaluateCheck(new Asn1Codec.CheckStatement(null, "_input.portid", "hasvalue", null, null, null, null), ctx))
                {
                    Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"
      $(""#api-main"").load(""pub/api-singleton.rst?singleton="" + encodeURIComponent(singleton) + ""&portid=[_input.portid | urlencode]"", null, function(response,status) {
        document.getElementById(""api-main"").innerHTML = response;
      });", false, false), ctx);
                }
                else
                {
                    Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"
      $(""#api-main"").load(""pub/api-singleton.rst?[tmp.adminparam]singleton="" + encodeURIComponent(singleton), null, function(response,status) {
        document.getElementById(""api-main"").innerHTML = response;
      });", false, false), ctx);
                }
                // Closes loadSingleton and opens loadAction.
                Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"
    }
    
    mirorel.api.loadAction = function(action) {", false, false), ctx);
                if(Asn1Codec.CheckStatement.EvaluateCheck(new Asn1Codec.CheckStatement(null, "_input.portid", "hasvalue", null, null, null, null), ctx))
                {
                    Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"
      $(""#api-main"").load(""pub/api-action.rst?action="" + encodeURIComponent(action) + ""&portid=[_input.portid | urlencode]"");", false, false), ctx);
                }
                else
                {
                    Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"
      $(""#api-main"").load(""pub/api-action.rst?[tmp.adminparam]action="" + encodeURIComponent(action));", false, false), ctx);
                }
                // Closes loadAction and opens loadEvent.
                Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"
    }

    mirorel.api.loadEvent = function(event) {", false, false), ctx);
                if(Asn1Codec.CheckStatement.EvaluateCheck(new Asn1Codec.CheckStatement(null, "_input.portid", "hasvalue", null, null, null, null), ctx))
                {
                    Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"
      $(""#api-main"").load(""pub/api-event.rst?event="" + encodeURIComponent(event) + ""&portid=[_input.portid | urlencode]"");", false, false), ctx);
                }
                else
                {
                    Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"
      $(""#api-main"").load(""pub/api-event.rst?[tmp.adminparam]event="" + encodeURIComponent(event));", false, false), ctx);
                }
                // Closes loadEvent, the last function opened in the app branch.
                Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"
    }", false, false), ctx);
            } 
            // On document ready, the script first calls triggerClickBaseHash on the table of
            // contents and then marks the clicked entry's li as selected. The rest opens the
            // api-main column and writes the fixed help text.
            Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"

    $(document).ready(function(){
      mirorel.triggerClickBaseHash(""#api-toc-container"");
      $(""#api-toc-container li a"").on(""click"",function(e){
        $(""#api-toc-container li"").removeClass(""selected"");
        $(this).parent(""li"").addClass(""selected"");
      });
    });
  </script>

  <div id=""api-main"" class=""col-sm-9"">
    <h3 class=""title"">REST API</h3>
    
    <p class=""lead"">
      本API ではJSON 形式のOData をデータアクセスのREST プロトコルのデフォルトとして使います。OData (Atom)、SOAP、HTML、およびCSV を含む他のWeb サービスフォーマットもサポートされています。 
    </p>
    
    <h4>リソース</h4>
    
    <p>
      リソースは、一般的にアイテムの集合であるエンドポイントです。リソースには次のHTTP メソッドを使ってアクセスすることができます。:
    </p>
    
    <div class=""panel panel-info"" style=""border-color: gainsboro;"">
      <div class=""panel-heading"" style=""color: #333;background-color: gainsboro;border-color: gainsboro;"">
        <h3 class=""panel-title"">GET</h3>
      </div>
      <div class=""panel-body"">
        HTTP GET リクエストは、指定されたリソースからデータを取得することに使われます。リソースがオブジェクトのコレクションの場合、GET リクエストはサーバーから指定したオブジェクト、もしくはすべてのオブジェクトのコレクションを取得することができます。
      </div>
    </div>

    <div class=""panel panel-success"">
      <div class=""panel-heading"">
        <h3 class=""panel-title"">POST</h3>
      </div>
      <div class=""panel-body"">
        HTTP POST リクエストはリソース内に新規オブジェクトを作成することに使われます。リクエストには作成されるエンティティの情報が含まれている必要があります。このメソッドは、リソースがオブジェクトのコレクションではない場合には使用できません。
      </div>
    </div>

    <div class=""panel panel-info"">
      <div class=""panel-heading"">
        <h3 class=""panel-title"">PUT</h3>
      </div>
      <div class=""panel-body"">
        HTTP PUT リクエストはリソースを更新することに使われます。  
      </div>
    </div>
    
    <div class=""panel panel-danger"">
      <div class=""panel-heading"">
        <h3 class=""panel-title"">DELETE</h3>
      </div>
      <div class=""panel-body"">
        HTTP DELETE リクエストはリソースを削除することに使われます。このメソッドは、リソースがオブジェクトのコレクションではない場合には使用できません。
      </div>
    </div>
    
    <h4>Actions</h4>
    
    <p>
      アクションは、リソースに対するオペレーションセットを拡張することやサーバーで関連のないアクションを実行することに使われます。  
    </p>
    
    <h4>一般的なサーバーレスポンス</h4>
    <table class=""table xxs-table api-table"">
      <tr>
        <td>200 OK</td>
        <td>リクエストはエラーなしでサーバーにより処理されました。</td>
      </tr>
      <tr>
        <td>201 Created</td>
        <td>リクエストは成功し、指定されたリソースがサーバーによって作成されました。</td>
      </tr>
      <tr>
        <td>204 No Content</td>
        <td>リクエストされたリソースがnull 値もしくは、サービスがreturn=minimal preference が適用される場合、リクエストはこのステータスを返します。</td>
      </tr>
      <tr>
        <td>400 Bad Request</td>
        <td>リクエストは受付できないか、必要なパラメータを満たしていません。</td>
      </tr>
      <tr>
        <td>401 Unauthorized</td>
        <td>このユーザーは認証されていないか、このリソースへのアクセスが承認されていません。</td>
      </tr>
      <tr>
        <td>403 Forbidden</td>
        <td>このリソースへのアクセスが拒否されました。</td>
      </tr>
      <tr>
        <td>404 Not Found</td>
        <td>このレスポンスはリソースが存在しないことを示します。</td>
      </tr>
      <tr>
        <td>405 Method Not Allowed</td>
        <td>指定されたHTTP メソッドはこのリソースでは許可されていません。</td>
      </tr>
      <tr>
        <td>501 Not Implemented</td>
        <td>サーバーは、リクエストを充足する機能をサポートしていません。</td>
      </tr>
    </table>
    
    <h4>認証</h4>
    
    <p>
      auth トークンは、ユーザーがAPI に認証をするためのユニークな認識子です。auth トークンを使用するには、管理者としてログインして、ユーザー管理 をクリックしてください。このセクションでは、ユーザーの権限およびauth トークンの管理について説明します。API のアクセスを特定のIP アドレスに限定することもできます。
    </p>  

    <p>
      API を呼び出すにはauth トークンをさまざまな方法で指定できます。  
      
      <div class=""list-group"">
        <div class=""list-group-item"">
          <h5 class=""list-group-item-heading"">ベーシック認証</h5>
          <p class=""list-group-item-text"">ベーシック認証では、ユーザーauth トークンはパスワードとして使われます。</p>
        </div>
        <div class=""list-group-item"">
          <h5 class=""list-group-item-heading"">HTTP ヘッダー</h5>
          <p class=""list-group-item-text"">HTTP ヘッダー ""x-evdefen-authtoken"" を希望するauth トークンとともにHTTP リクエストとして追加します。</p>
        </div>
        <div class=""list-group-item"">
          <h5 class=""list-group-item-heading"">クエリ文字列パラメータ</h5>
          <p class=""list-group-item-text"">HTTP フォームポストデータ、もしくはクエリパラメータとしてauth トークンを""@authtoken"" に指定します。</p>
        </div>
      </div>
    </p>  
    ", false, false), ctx);
            // The included script is resolved against this page's script path, and its output
            // lands inside the still-open api-main div.
            Asn1Codec.IncludeTag.ExecuteScript(new Asn1Codec.IncludeTag(@"~/includes/api-format.rst", null, GetScriptPath()), ctx);
            // Closes api-main and the row div opened at 42.
            Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"
    
  </div>
</div>
", false, false), ctx);
        }
        /// <summary>
        /// The page is its own root keyword.
        /// </summary>
        public Asn1Codec.KeywordBase GetRootKeyWord()
        {
            return this;
        }

        /// <summary>
        /// Entry point for the page interface. It passes this instance and the context to
        /// KeywordBase.B and does nothing else.
        /// </summary>
        public void ExecMIROREL(Asn1Codec.RequestContext ctx)
        {
            Asn1Codec.KeywordBase.B(this, ctx);
        }
        #endregion

        /// <summary>
        /// Called once for each item in the sorted feed. Only .mirorel scripts become action links. The
        /// first match writes the Actions heading and opens the list, and the caller closes it.
        /// </summary>
        private static void _processFunction_1(Asn1Codec.RequestContext ctx1)
        {
            // The comparison is made against the lowercase result of endswith, so it is true only
            // when the name really ends with ".mirorel".
            if(Asn1Codec.IfStatement.EvaluateCondition(new Asn1Codec.IfStatement(null, null, "notnull", null, "'[script | endswith('.mirorel') | tolower]' == 'true'", null), ctx1))
            {
                // tmp.found was reset to false by Exec just before this pass, so this is true only
                // for the first .mirorel item.
                if(Asn1Codec.IfStatement.EvaluateCondition(new Asn1Codec.IfStatement(null, null, "notnull", null, "'[tmp.found]' == 'false'", null), ctx1))
                {
                    Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "tmp.found", "true", null, null), ctx1); // to keep track of whether any items found
                    Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"
          <h4 id=""api-actions-title"" class=""title"">
            アクション
          </h4>
          <ul id=""api-actions"" class=""api-list list-unstyled"">", false, false), ctx1);
                }
                // Fields are read unprefixed here (script, name), matching a pass call that gives
                // null where the resource pass gives list. Names are HTML-encoded both in the href
                // and in the onclick argument.
                Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"
        <li><a href='#[name | htmlencode]' onclick='mirorel.api.loadAction(""[name | htmlencode]"");'>/[tmp.apiurl]/[name | htmlencode]</a></li>", false, false), ctx1);
            }
        }
        /// <summary>
        /// Called for each item of the third pass. Only .rse scripts become event links. The first
        /// match writes the Events heading and opens the list, and Exec closes it. The link label
        /// and the argument use the script's file name rather than a name field.
        /// </summary>
        private static void _processFunction_2(Asn1Codec.RequestContext ctx1)
        {
            if(Asn1Codec.IfStatement.EvaluateCondition(new Asn1Codec.IfStatement(null, null, "notnull", null, "'[script | endswith('.rse') | tolower]' == 'true'", null), ctx1))
            {
                if(Asn1Codec.IfStatement.EvaluateCondition(new Asn1Codec.IfStatement(null, null, "notnull", null, "'[tmp.found]' == 'false'", null), ctx1))
                {
                    Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement(null, "tmp.found", "true", null, null), ctx1); // to keep track of whether any items found
                    Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"
          <h4 id=""api-events-title"" class=""title"">
            イベント
          </h4>
          <ul id=""api-events"" class=""api-list list-unstyled"">", false, false), ctx1);
                }
                Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"
        <li><a href='#[script | filename | htmlencode]' onclick='mirorel.api.loadEvent(""[script | filename | htmlencode]"");'>/api/[script | filename | htmlencode]</a></li>", false, false), ctx1);
            }
        }
        /// <summary>
        /// Callback of the mirorelGetInfo lookup, run inside the resource pass. It writes a link
        /// only when info:type equals summary. list.name still refers to the outer feed item, and
        /// the link goes to loadSingleton when info:properties contains singleton and to
        /// loadResource otherwise.
        /// </summary>
        private static void _processFunction_3(Asn1Codec.RequestContext ctx2)
        {
            if(Asn1Codec.IfStatement.EvaluateCondition(new Asn1Codec.IfStatement(null, @"info:type", "equals", @"summary", null, null), ctx2)) 
            {
                if(Asn1Codec.IfStatement.EvaluateCondition(new Asn1Codec.IfStatement(null, null, "notnull", null, "[info:properties | contains('singleton')] == true", null), ctx2)) 
                { // singleton
                    Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"
              <li><a href='#[list.name | htmlencode]' onclick='mirorel.api.loadSingleton(""[list.name | htmlencode]"");'>/[tmp.apiurl]/[list.name | htmlencode]</a></li>", false, false), ctx2);
                }
                else 
                { // not singleton
                    Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"
                <li><a href='#[list.name | htmlencode]' onclick='mirorel.api.loadResource(""[list.name | htmlencode]"");'>/[tmp.apiurl]/[list.name | htmlencode]</a></li>", false, false), ctx2);
                }
            }
        }

        /// <summary>
        /// Holds a collection of SqlOrderSpec sort orders. The constructor sets nothing, so
        /// SortOrders starts as null.
        /// </summary>
        internal sealed class SortSettings {
            internal SqlCollection<SqlOrderSpec> SortOrders;
            internal SortSettings() {
            }
        }
    }
}
