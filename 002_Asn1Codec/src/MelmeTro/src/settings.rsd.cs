/*
 * Holds two pages. settings_rsd is a singleton Settings resource: get pushes the _settings item,
 * and put, merge and patch copy request input into _settings. Both sit behind the same
 * Referer-versus-Host check, which answers 403 on a mismatch. settings_rst renders the settings
 * screen as tabs: it includes config.rst first, then one included form script per tab pane, and
 * picks the connection pane from whichever of _input.conn, _input.createconn and _input.driver has
 * a value. Both types return themselves as root keyword and pass themselves to KeywordBase.B from
 * ExecMIROREL.
 */
using System;
using MelmeTro;

namespace MelmeTro.src {
  sealed class settings_rsd : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage {
    public settings_rsd() : base(null, null, null, "*")
    {
      // The metadata marks the resource as a singleton with one optional ConnectionString
      // attribute. The method list gives put, merge and patch alongside get, and the single
      // putAction below answers all three.
      Asn1Codec.OperationInfo info = new Asn1Codec.OperationInfo("settings.rsd");
      info.SetDefaultRequired(true);
      info.LoadFromString("<mirorel:info title=\"Settings\" description=\"The settings for the application.\" treatas=\"list\" properties=\"singleton\" >\n<attr name=\"ConnectionString\" description=\"The connection string for accessing [app.datasource].\" required=\"False\" />\n</mirorel:info>");
      info.SetMethods("get, put,merge,patch");
      SetInfo(info);
    }
    
    /// <summary>
    /// An empty Referer, or one that does not match Host, stops the request with 403 before either
    /// action exists. The check is skipped when there is no web context, no request, or
    /// ctx.output.V.E() is above 1.
    /// </summary>
    protected internal override void Exec(Asn1Codec.RequestContext ctx) {
      Asn1Codec.WebContext _reqctx = Asn1Codec.ContextHolder.GetCurrent();
      if (_reqctx != null && ctx.output.V.E() <= 1) {
        Asn1Codec.HttpRequestWrapper _path = _reqctx.GetRequest();
        if (_path != null) {
          string referer = _path.GetHeader("referer");
          string origin = _path.GetHeader("host");
          if (!(!Asn1Codec.Utilities2.IsEmpty(referer) && Asn1Codec.Utilities2.RefererMatchesHost(referer, (origin == null) ? "" : origin))) {
            Asn1Codec.ResponseWriter _resp = _reqctx.GetResponse();
            if (_resp != null) {
              _resp.SetStatusCode(403);
            }

            return;
          }

        }

      }

      Asn1Codec.WebContext _reqctx1 = Asn1Codec.ContextHolder.GetCurrent();
      if (_reqctx1 != null && ctx.output.V.E() <= 1) {
        Asn1Codec.ResponseWriter _resp = _reqctx1.GetResponse();
        _resp.AddHeader("X-Frame-Options", "SAMEORIGIN");
      }

      // get writes the whole _settings item as the single output item.
      Asn1Codec.KeywordBase getAction = new Asn1Codec.KeywordBase("get", null, null, "*", delegate(Asn1Codec.RequestContext ctx1) {
        Asn1Codec.PushElement.WriteItem(new Asn1Codec.PushElement("_settings", null, null, null, null, null), ctx1);
      }, null, null);
      getAction.SetPath(GetScriptName());
      getAction.SetDirectory(GetScriptPath());
      Asn1Codec.KeywordBase.B(getAction, ctx);
      Asn1Codec.KeywordBase putAction = new Asn1Codec.KeywordBase("put,merge,patch", null, null, "*", delegate(Asn1Codec.RequestContext ctx1) {
        // saved starts null, so if GetBuffer throws, the finally restores a null buffer.
        Asn1Codec.OutputStream saved = null;
        try
        {
          Asn1Codec.ContextState body = new Asn1Codec.ContextState();
          saved = ctx1.GetBuffer();
          // The fresh ContextState is installed as the buffer before its text is read.
          ctx1.SetBuffer(body);
          string input = Asn1Codec.StringUtil.cH(body.O());
          // The copy names _settings as its target, passes the text just read, and names _input as
          // its last argument.
          Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetCopyElement("_settings", null, input, null, "_input"), ctx1);
        }
        finally
        {
          // The original buffer is put back even when the copy throws, so later output in the
          // request goes to it again.
          ctx1.SetBuffer(saved);
        }
      }, null, null);
      putAction.SetPath(GetScriptName());
      putAction.SetDirectory(GetScriptPath());
      Asn1Codec.KeywordBase.B(putAction, ctx);
    }
    
    public Asn1Codec.KeywordBase GetRootKeyWord() {
      return this;
    }

    public void ExecMIROREL(Asn1Codec.RequestContext ctx)
    {
      Asn1Codec.KeywordBase.B(this, ctx);
    }
  }
}

namespace MelmeTro {
  /// <summary>
  /// The constructor does no work; all rendering happens in Exec, and ExecMIROREL passes this
  /// instance to KeywordBase.B.
  /// </summary>
  sealed class settings_rst : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage {
    public settings_rst() : base(null, null, null, "*")
    {
    }
    
    /// <summary>
    /// Writes the page in a fixed order: config.rst, an optional pageRecordsCount script, the tab
    /// bar, then the panes for resources, actions, connection, users, server and notifications. The
    /// template editor modal comes last, outside the tab content.
    /// </summary>
    protected internal override void Exec(Asn1Codec.RequestContext ctx) {
      Asn1Codec.WebContext _reqctx = Asn1Codec.ContextHolder.GetCurrent();
      if (_reqctx != null && ctx.output.V.E() <= 1) {
        Asn1Codec.ResponseWriter _resp = _reqctx.GetResponse();
        _resp.AddHeader("X-Frame-Options", "SAMEORIGIN");
      }

      // config.rst is included before any markup and ahead of the checks on _settings and _input
      // below.
      Asn1Codec.IncludeTag.ExecuteScript(new Asn1Codec.IncludeTag("includes/config.rst", null, GetScriptPath()), ctx);
      Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n\r\n<script type=\"text/javascript\">", false, false), ctx);
      if (Asn1Codec.CheckStatement.EvaluateCheck(new Asn1Codec.CheckStatement(null, "_settings.recordsperpage", "hasvalue", null, null, null, null), ctx)) {
        // This line is emitted only when _settings.recordsperpage has a value; otherwise the
        // script block is written empty.
        Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n  mirorel.pageRecordsCount = [_settings.recordsperpage];", false, false), ctx);
      }

      Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n</script>\r\n<ul class=\"nav nav-tabs\">\r\n  <li class=\"active\"><a id=\"settingsResourcesTab\" data-target=\"#resourcesForm\">リソース</a></li>\r\n  <li><a id=\"settingsActionsTab\" data-target=\"#actionsForm\">アクション</a></li>\r\n  <li><a id=\"settingsConnectionTab\" data-target=\"#connectionForm\">接続</a></li>\r\n  <li><a id=\"settingsUsersTab\" data-target=\"#userForm\">ユーザー</a></li>\r\n  <li><a id=\"settingsServerTab\" data-target=\"#serverForm\">サーバー</a></li> \r\n  <li><a id=\"settingsNotificationTab\" data-target=\"#notificationForm\">通知</a></li>\r\n</ul>\r\n\r\n<div class=\"tab-content\">\r\n  <div class=\"tab-pane fade in active\" id=\"resourcesForm\">", false, false), ctx);
      Asn1Codec.IncludeTag.ExecuteScript(new Asn1Codec.IncludeTag("includes/settingsResourcesForm.rst", null, GetScriptPath()), ctx);
      Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n  </div>\r\n\r\n  <div class=\"tab-pane fade\" id=\"actionsForm\">", false, false), ctx);
      Asn1Codec.IncludeTag.ExecuteScript(new Asn1Codec.IncludeTag("includes/settingsActionsForm.rst", null, GetScriptPath()), ctx);
      Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n  </div>\r\n", false, false), ctx);
      // The first matching check wins. With _input.conn set, connection-settings.rst is shown even
      // if createconn or driver is also set. createconn, alone or with driver, shows drivers.rst.
      // driver alone shows connection-settings.rst. With none set, connections.rst goes into a
      // plain pane without the padded panel.
      if (Asn1Codec.CheckStatement.EvaluateCheck(new Asn1Codec.CheckStatement(null, "_input.conn", "hasvalue", null, null, null, null), ctx)) {
        Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n    <div class=\"tab-pane fade\" id=\"connectionForm\" style=\"padding-top: 15px\">\r\n      <div class=\"panel panel-default\">\r\n        <div class=\"panel-body\">", false, false), ctx);
        Asn1Codec.IncludeTag.ExecuteScript(new Asn1Codec.IncludeTag("connection-settings.rst", null, GetScriptPath()), ctx);
        Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n        </div>\r\n      </div>\r\n    </div>", false, false), ctx);
      }
      else if (Asn1Codec.CheckStatement.EvaluateCheck(new Asn1Codec.CheckStatement(null, "_input.createconn", "hasvalue", null, null, null, null), ctx)) {
        Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n        <div class=\"tab-pane fade\" id=\"connectionForm\" style=\"padding-top: 15px\">\r\n          <div class=\"panel panel-default\">\r\n            <div class=\"panel-body\">", false, false), ctx);
        Asn1Codec.IncludeTag.ExecuteScript(new Asn1Codec.IncludeTag("drivers.rst", null, GetScriptPath()), ctx);
        Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n            </div>\r\n          </div>\r\n        </div>", false, false), ctx);
      }
      else if (Asn1Codec.CheckStatement.EvaluateCheck(new Asn1Codec.CheckStatement(null, "_input.driver", "hasvalue", null, null, null, null), ctx)) {
        Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n            <div class=\"tab-pane fade\" id=\"connectionForm\" style=\"padding-top: 15px\">\r\n              <div class=\"panel panel-default\">\r\n                <div class=\"panel-body\">", false, false), ctx);
        Asn1Codec.IncludeTag.ExecuteScript(new Asn1Codec.IncludeTag("connection-settings.rst", null, GetScriptPath()), ctx);
        Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n                </div>\r\n              </div>\r\n            </div>", false, false), ctx);
      }
      else {
        Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n            <div class=\"tab-pane fade\" id=\"connectionForm\">", false, false), ctx);
        Asn1Codec.IncludeTag.ExecuteScript(new Asn1Codec.IncludeTag("connections.rst", null, GetScriptPath()), ctx);
        Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n            </div>", false, false), ctx);
      }

      Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n\r\n  <div class=\"tab-pane fade\" id=\"userForm\">", false, false), ctx);
      Asn1Codec.IncludeTag.ExecuteScript(new Asn1Codec.IncludeTag("includes/settingsUsersForm.rst", null, GetScriptPath()), ctx);
      Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n  </div>\r\n\r\n  <div class=\"tab-pane fade\" id=\"serverForm\">", false, false), ctx);
      Asn1Codec.IncludeTag.ExecuteScript(new Asn1Codec.IncludeTag("includes/settingsServerForm.rst", null, GetScriptPath()), ctx);
      Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n  </div>\r\n\r\n  <div class=\"tab-pane fade\" id=\"notificationForm\">", false, false), ctx);
      Asn1Codec.IncludeTag.ExecuteScript(new Asn1Codec.IncludeTag("includes/settingsNotificationForm.rst", null, GetScriptPath()), ctx);
      Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n  </div>\r\n</div>\r\n", false, false), ctx);
      // The modal is written after the tab-content div closes, so it is not part of any pane.
      Asn1Codec.IncludeTag.ExecuteScript(new Asn1Codec.IncludeTag("includes/templateEditorModal.rst", null, GetScriptPath()), ctx);
      Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n\r\n<script type=\"text/javascript\">\r\n  $(function(){\r\n    $(\"#settings_nav_tabs\").navTabsFirstElementFocus();\r\n  });\r\n</script>", false, false), ctx);
    }

    /// <summary>
    /// Returns this instance, the same object that ExecMIROREL passes to KeywordBase.B.
    /// </summary>
    public Asn1Codec.KeywordBase GetRootKeyWord() {
      return this;
    }

    public void ExecMIROREL(Asn1Codec.RequestContext ctx)
    {
      Asn1Codec.KeywordBase.B(this, ctx);
    }

    internal sealed class ExecState {
      internal Asn1Codec.TypedStack<Asn1Codec.JsonNodeBuilder> Items;
      internal int Position;
      internal bool IsDone;

      internal ExecState() {
      }
    }
  }
}
