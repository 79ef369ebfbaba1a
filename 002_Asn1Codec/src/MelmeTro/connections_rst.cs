/*
 * Renders the connections list page as HTML plus inline script for the browser. It sends an
 * X-Frame-Options SAMEORIGIN header, runs the config include, sets tmp.defdrivertype, then writes
 * markup whose wording and links depend on app.target ("odata" or "sync"). The emitted script
 * loads connections as JSON from src/connectionInfo.rsd, fills a name-sorted table, deletes a row
 * with a DELETE request to the same URL, and opens a settings page when a row is clicked.
 * Server-side conditions are evaluated between writes, so JavaScript blocks are split across
 * several WriteOutput calls, and their order must be kept for the script to parse.
 */
namespace MelmeTro {
  using System.Data.Common;
  using System.Resources;
  using System.Web;

  using Asn1Codec;

  internal sealed class connections_rst : KeywordBase, IMirorelPage {

    public connections_rst() : base(null, null, null, "*") {
    }
    #pragma warning disable 1591
    protected internal override void Exec(RequestContext ctx) {
      ResponseWriter httpresponse;

      // setting httpHandler to default to SAMEORIGIN
      WebContext ectx;
      // The header is added only when a web context and a response exist and ctx.output.V.E() is
      // at most 1; otherwise the page is written without it.
      if ((ectx = ContextHolder.J()) != null && ctx.output.V.E() <= 1 && (httpresponse = ectx.GetResponse()) != null) {
        httpresponse.AddHeader("X-Frame-Options", "SAMEORIGIN");
      }

      // The config include runs before any output or condition in this method.
      IncludeTag.ExecuteScript(new IncludeTag("~/includes/config.rst", null, GetScriptPath()), ctx);

      // The default is JDBC, and it becomes ADONET only when _about.env equals "net". For example,
      // env "java" keeps JDBC.
      SetElement.ApplyTo(new SetElement(null, "tmp.defdrivertype", "JDBC", null, null), ctx);
      if (IfStatement.EvaluateCondition(new IfStatement(null, "_about.env", "equals", "net", null, null), ctx)) {
        SetElement.ApplyTo(new SetElement(null, "tmp.defdrivertype", "ADONET", null, null), ctx);
      }

      // This is the first of two "sync" checks: the license include runs before any markup, and
      // the import-settings include below is written inside the row div.
      if (IfStatement.EvaluateCondition(new IfStatement(null, "app.target", "equals", "sync", null, null), ctx)) {
        IncludeTag.ExecuteScript(new IncludeTag("includes/checkProviderLicense.rst", null, GetScriptPath()), ctx);
      }
      // The odata target gets a plain page heading, and every other target gets a breadcrumb with
      // the same label.
      if (IfStatement.EvaluateCondition(new IfStatement(null, "app.target", "equals", "odata", null, null), ctx)) {
        PrintTagHandler.WriteOutput(new PrintTagHandler(@"
  <h4 class=""page-header"">接続</h4>", (false), false), ctx);
      }
      else {
      PrintTagHandler.WriteOutput(new PrintTagHandler(@"
<ol class=""breadcrumb"">
  <li class=""active"">接続</li>
</ol>", (false), false), ctx);
      }
      // Opens div.row, which the next write closes. The style gives clickable rows a pointer
      // cursor.
      PrintTagHandler.WriteOutput(new PrintTagHandler(@"

<style>
 #connectionTable tr.conn-table td{cursor: pointer;}
</style>

<div class=""row"">", (false), false), ctx);
      if (IfStatement.EvaluateCondition(new IfStatement(null, "app.target", "equals", "sync", null, null), ctx)) {
        IncludeTag.ExecuteScript(new IncludeTag("~/includes/importSettings.rst", null, GetScriptPath()), ctx);
      }
      // The add button's href is chosen client-side by the bracketed expression: odata goes to
      // settings.rst with createconn, and any other target goes to drivers.rst. In the script, an
      // item with mirorel:emessage in first place hides the table and shows the message. Otherwise
      // rows are sorted by name with localeCompare and cloned from the template, and values are
      // set with text() so they are not parsed as HTML. Only the first "EvdeFen " in a provider
      // name is removed. cache:false makes jQuery add a query value so each reload refetches. The
      // text stops inside the empty-list else branch.
      PrintTagHandler.WriteOutput(new PrintTagHandler(@"
  
  <div class=""pull-right"" style=""position:relative; z-index:250;"">
    <a href=""[app.target | equals('odata', 'settings.rst?createconn=true#connectionFormTab', 'drivers.rst')]"">
      <button id=""btnAddConnection"" class=""btn btn-primary"" data-loading-text='接続の追加....'>
        <i class=""icon fa fa-plus""></i> 接続の追加...
      </button>
    </a>
  </div>
  <div class=""col-md-10 connections-table table-container"">
    <div class=""hidden alert fade-out"" id=""connectionTableResultContainer"">
      接続はリソースおよびアクションがデータソースに接続する際に使われます。［接続の追加］ボタンをクリックして接続設定を始めてください。
    </div>
    <table class=""table table-hover hidden"" id=""connectionTable"">
      <colgroup>
        <col width=""150"" />
        <col width=""180"" />
        <col />
        <col width=""60"" />
      </colgroup>
      <thead>
        <tr>
          <th>名前</th>
          <th>タイプ</th>
          <th>接続文字列</th>
          <th>&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;</th>
        </tr>
      </thead>
      <tbody></tbody>
    </table>
  </div>
</div>

<script type=""text/javascript"">
  mirorel.cd.conn = mirorel.cd.conn || {};
  mirorel.cd.conn.connectionTableResultContainer = $(""#connectionTableResultContainer"");
  mirorel.cd.conn.connectionTableContainer = $(""#connectionTable"");
  mirorel.cd.conn.connectionTable = mirorel.cd.conn.connectionTableContainer.find(""tbody"");

  mirorel.cd.conn.connectionTemplate = $('\
  <tr class=""hover conn-table"">\
    <td class=""connection-name""></td>\
    <td class=""connection-providername""></td>\
    <td class=""connection-connectionstring""></td>\
    <td><i class=""pull-right fa fa-remove hover-display icon-delete""></i>&nbsp;<i class=""pull-right fa fa-edit hover-display icon-edit""></i></td>\
  </tr>');

  mirorel.cd.conn.reloadConnections = function() {
    $.ajax({
      url: 'src/connectionInfo.rsd?@json',
      cache: false,
      type: 'GET',
      success: function(data) {
        mirorel.cd.conn.connectionTable.empty();
        var result = data\[""items""\];
        if (result && result.length > 0) {
          if (result\[0\]\[""mirorel:emessage""\]) {
            mirorel.cd.conn.connectionTableContainer.addClass(""hidden"");
            var errorMsg = result\[0\]\[""mirorel:emessage""\];
            mirorel.showResult(mirorel.cd.conn.connectionTableResultContainer, errorMsg, false);
          } else {
            mirorel.cd.conn.connectionTableContainer.removeClass(""hidden"");
            result.sort(function(lhs, rhs) { return lhs.name.localeCompare(rhs.name); });
            for (var i = 0; i < result.length; i++) {
              var elem = mirorel.cd.conn.connectionTemplate.clone();
              elem.find("".connection-name"").text(result\[i\].name);
              var providerName = result\[i\].providername.replace(""EvdeFen "","""");
              elem.find("".connection-providername"").text(providerName);
              elem.find("".connection-connectionstring"").text(result\[i\].connectionstring).attr(""title"",result\[i\].connectionstring);
              elem.appendTo(mirorel.cd.conn.connectionTable);
            }
          }
        } else {", (false), false), ctx);
            // This supplies the body of the empty-list branch. For odata, it redirects only when
            // the hash is #connectionFormTab. Otherwise, if #importProfileModal has HTML, the
            // table stays hidden and #importReminder is shown; if it has none, the browser goes to
            // drivers.rst.
            if (IfStatement.EvaluateCondition(new IfStatement(null, "app.target", "equals", "odata", null, null), ctx)) {
              PrintTagHandler.WriteOutput(new PrintTagHandler(@"
          var hash = location.hash;
          if(hash == ""#connectionFormTab"") {
            location.href = ""settings.rst?createconn=true#connectionFormTab"";
          }", (false), false), ctx);
            } else {
            PrintTagHandler.WriteOutput(new PrintTagHandler(@"
          if($(""#importProfileModal"").html()){
            mirorel.cd.conn.connectionTableContainer.addClass(""hidden"");
            $(""#importReminder"").show();
          } else {
            location.href = ""drivers.rst"";
          }", (false), false), ctx);
            }
      // Closes the empty-list branch and the success callback, and an AJAX failure shows a message
      // with thrownError appended. A click on the delete icon asks for confirmation with the row's
      // name and sends DELETE with Name. The list is reloaded even when the reply carries
      // mirorel:emessage. Other clicks, including the edit icon, fall to the else branch, which
      // this text leaves open after reading connName.
      PrintTagHandler.WriteOutput(new PrintTagHandler(@"
        }
      },
      error: function(xhr, ajaxOptions, thrownError) {
        mirorel.showResult(mirorel.cd.conn.connectionTableResultContainer, 'テーブルリスト取得時のエラー。接続設定を確認してください。'+ thrownError, false);
      }
    });
  };

  $(""#connectionTable"").on(""click"", ""tbody>tr"", function(e) {
    if($(e.target).hasClass(""icon-delete"")) {
      var row = $(this);
      var connection = row.find(""td.connection-name"").text();
      var confirmDesc = '本当に削除しますか？';
      if (confirm(confirmDesc +"" ""+ mirorel.evalTemplate(""\\'$connection$\\'?"", {""connection"": connection}))) {
        $.ajax({
          url: 'src/connectionInfo.rsd?@json',
          data: { Name: connection },
          type: 'DELETE',
          success: function($result) {
            var result = $result.items;
            if (result && result.length > 0) {
              if (result\[0\]\[""mirorel:emessage""\]) {
                mirorel.showResult(mirorel.cd.conn.connectionTableResultContainer, result\[0\]\[""mirorel:emessage""\], false);
              } 
            } 
            mirorel.cd.conn.reloadConnections();
          },
          error: function(xhr, ajaxOptions, thrownError) {
            mirorel.showResult(mirorel.cd.conn.connectionTableResultContainer, 'データ削除時のエラー'+ thrownError, false);
          }
        });
      }
    } else {
      var connName = $(this).find(""td.connection-name"").text();", (false), false), ctx);
            // For odata, a row opens the settings page's connection form tab. For other targets,
            // it opens connection-settings.rst; both pass connName as conn.
            if (IfStatement.EvaluateCondition(new IfStatement(null, "app.target", "equals", "odata", null, null), ctx)) {
            PrintTagHandler.WriteOutput(new PrintTagHandler(@"
      location.href = ""settings.rst?conn="" + connName + ""#connectionFormTab"";", (false), false), ctx);
            } else {
            PrintTagHandler.WriteOutput(new PrintTagHandler(@"
      location.href = ""connection-settings.rst?conn="" + connName;", (false), false), ctx);
            }
      // Closes the click handler. The first load waits for document ready, after the table markup
      // above exists.
      PrintTagHandler.WriteOutput(new PrintTagHandler(@"
    }
  });

  $(document).ready(function() {
    mirorel.cd.conn.reloadConnections();
  });
</script>


", (false), false), ctx);

    }

    /// <summary>
    ///  Return the keyword representing this instance.
    /// </summary>
    public KeywordBase GetRootKeyWord() { return this; }

    /// <summary>
    ///  Execute this keyword.
    /// </summary>
    public void ExecMIROREL(RequestContext ctx) { KeywordBase.B(this, ctx); }


  }

}
