/*
 * Renders the access-log view: a hidden error alert, an empty seven-column table, and a script
 * that turns the table into a server-side table fed from src/apirequest.rsd. The only server-side
 * decision is whether to emit a pageLength line from _settings.recordsperpage; the rest is fixed
 * markup. The method filter is applied in the browser by rewriting each request's $filter before
 * it is sent.
 */
using System;
using MelmeTro;

namespace MelmeTro.includes {
  sealed partial class statusAccessLogTable_rst : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage {
    public statusAccessLogTable_rst() : base(null, null, null, "*")
    {
    }
    
    /// <summary>
    /// X-Frame-Options is added only when there is a current web context and ctx.output.V.E() is at
    /// most 1.
    /// </summary>
    protected internal override void Exec(Asn1Codec.RequestContext ctx) {
      Asn1Codec.WebContext _reqctx = Asn1Codec.ContextHolder.GetCurrent();
      if (_reqctx != null && ctx.output.V.E() <= 1) {
        Asn1Codec.ResponseWriter _resp = _reqctx.GetResponse();
        _resp.AddHeader("X-Frame-Options", "SAMEORIGIN");
      }

      // The script text is split here so the optional pageLength line can sit between lengthMenu
      // and order. Array brackets in the script are written with a backslash before them, while
      // the pageLength value uses a plain bracketed reference.
      Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<div class=\"form-result-static alert alert-dismissible fade in hidden\" id=\"accessLogError\"><button type=\"button\" class=\"close\" onclick=\"$(this).parent().hide();\"><span aria-hidden=\"true\">&times;</span><span class=\"sr-only\">閉じる</span></button><content></content></div>\r\n<div class=\"table-container\" id=\"accessLogContainer\">\r\n  <table id=\"accessLogTable\" class=\"table table-hover table-bordered table-striped table-condensed dataTable\" width=\"100%\">\r\n    <thead>\r\n      <tr>\r\n        <th>Date/Time</th>\r\n        <th>エンティティ</th>\r\n        <th>ユーザー</th>\r\n        <th>メソッド</th>\r\n        <th>URL</th>\r\n        <th>リモートIP</th>\r\n        <th>ステータス</th>\r\n      </tr>\r\n    </thead>\r\n    <tbody>\r\n      \r\n    </tbody>\r\n  </table>\r\n</div>\r\n\r\n<script id=\"scriptInit\" type=\"text/javascript\">\r\n  $(document).ready( function () {\r\n    var filter = \"\";\r\n    var options = {\r\n      serverSide: true,\r\n      searching: false,\r\n      autoWidth: false,\r\n      sDom: \"<'row'<'col-md-3'f>r>t<'row'<'col-md-3'i><'col-md-2 table-filter'><'col-md-2'l><'col-md-5'p>>\",\r\n      lengthMenu: \\[10, 20, 50\\],", false, false), ctx);
      if (Asn1Codec.CheckStatement.EvaluateCheck(new Asn1Codec.CheckStatement(null, "_settings.recordsperpage", "hasvalue", null, null, null, null), ctx)) {
        // The line ends with a comma because the options object continues after it. When
        // recordsperpage has no value, pageLength is left out entirely.
        Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n        pageLength: [_settings.recordsperpage],", false, false), ctx);
      }

      // Sorting starts on column 0, the timestamp, in descending order. preAjax appends " method
      // eq 'X'" to $filter when a method other than すべて is chosen. Because filter is always empty
      // here, choosing POST sends $filter " method eq 'POST'" with a leading space, and すべて sends
      // an empty $filter. The select is injected after initTable and reloads the table on change.
      Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n      order: \\[ 0, \"desc\" \\],\r\n      columns: \\[\r\n        { \r\n          data: \"timestamp\",\r\n          render: mirorel.formatTimestamp,\r\n          width: \"100px\",\r\n          className: \"center\"\r\n        },\r\n        {\r\n          data: \"table\",\r\n          width: \"90px\",\r\n          className: \"center hidden-xxs\"\r\n        },\r\n        {\r\n          data: \"user\",\r\n          width: \"60px\",\r\n          className: \"center hidden-xxs\"\r\n        },\r\n        { \r\n          data: \"method\",\r\n          width: \"60px\",\r\n          className: \"center hidden-xxs\"\r\n        },\r\n        {\r\n          data: \"url\",\r\n          className: \"\"\r\n        },\r\n        { \r\n          data: \"remoteip\",\r\n          width: \"66px\",\r\n          className: \"center hidden-xxs\"\r\n        },\r\n        {\r\n          data: \"status\",\r\n          width: \"60px\",\r\n          className: \"center hidden-xxs\"\r\n        }\r\n      \\],\r\n      preAjax: function(opt)  {\r\n        var method = $(\"#accessLogContainer div.table-filter select\").val();\r\n        if (method && method != 'すべて') {\r\n          var methodStr = (filter) ? \" and method eq '\" + method + \"'\" : \" method eq '\" + method + \"'\";\r\n          opt\\[\"requestData\"\\] = { \"$filter\": filter + methodStr };\r\n        } else {\r\n          opt\\[\"requestData\"\\] = { \"$filter\": filter };\r\n        }\r\n      }\r\n    };\r\n    mirorel.initTable($(\"#accessLogTable\"), \"src/apirequest.rsd\", $(\"#accessLogError\"), options);\r\n    $(\"#accessLogContainer div.table-filter\").html('<select class=\"form-control input-sm\" onchange=\"' + '$(\\'#accessLogTable\\').DataTable().ajax.reload()\"><option>' + 'すべて'+ '</option><option>GET</option><option>POST</option><option>PUT</option><option>DELETE</option></select>');\r\n  });\r\n</script>\r\n", false, false), ctx);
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
