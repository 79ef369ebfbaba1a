/*
 * Renders an application log table whose rows the server pages and fetches from src/logs.rsd
 * through mirorel.initTable, with a level drop-down that narrows the query. Exec may first add a
 * SAMEORIGIN X-Frame-Options header. It then writes the markup and script in three pieces: the
 * opening options, an optional pageLength line, and the rest of the options with the level labels
 * and filter logic.
 */
namespace MelmeTro.includes
{
    using Asn1Codec;
    
    
    /// <summary>
    /// Stateless page; the base constructor receives three nulls and "*".
    /// </summary>
    internal sealed class statusApplicationLogTable_rst : KeywordBase, IMirorelPage
    {
        
        public statusApplicationLogTable_rst() : 
                base(null, null, null, "*")
        {
        }
        
        protected internal override void Exec(RequestContext ctx)
        {
            WebContext httpResponse = ContextHolder.J();
            // The header is added only when ContextHolder.J returns a context and E on
            // ctx.output.V gives 1 or less.
            if (((httpResponse != null) 
                        && (ctx.output.V.E() <= 1)))
            {
                ResponseWriter httpResponseHeader = httpResponse.GetResponse();
                httpResponseHeader.AddHeader("X-Frame-Options", "SAMEORIGIN");
            }
            // This piece ends inside the options object, just after lengthMenu offers 10, 20 and
            // 50 rows, so the next writes can continue the same object literal.
            PrintTagHandler.WriteOutput(new PrintTagHandler("<div class=\"form-result-static alert alert-dismissible fade in hidden\" id=\"appLogError\"><button type=\"button\" class=\"close\" onclick=\"$(this).parent().hide();\">" +
                    "<span aria-hidden=\"true\">&times;</span><span class=\"sr-only\">閉じる</span></button><content></content></div>\r\n" +
                    "<div class=\"table-container\" id=\"appLogContainer\">\r\n" +
                    "  <table id=\"appLogTable\" class=\"table table-hover table-bordered table-striped table-condensed dataTable\" width=\"100%\">\r\n" +
                    "    <thead>\r\n      <tr>\r\n        <th>Date/Time</th>\r\n        <th>レベル</th>\r\n        <th>リソース</th>\r\n        <th>メッセージ</th>\r\n" +
                    "      </tr>\r\n    </thead>\r\n    <tbody>\r\n      \r\n    </tbody>\r\n  </table>\r\n</div>\r\n\r\n" +
                    "<script id=\"scriptInit\" type=\"text/javascript\">\r\n  $(document).ready( function () {\r\n" +
                    "    var defFilter = \"type ne Debug and type ne Verbose\";\r\n    var options = {\r\n      serverSide: true,\r\n      searching: false,\r\n      autoWidth: false,\r\n" +
                    "      sDom: \"<\'row\'<\'col-md-3\'f>r>t<\'row\'<\'col-md-3\'i><\'col-md-2 table-filter\'><\'col-md-2\'l><\'col-md-5\'p>>\",\r\n" +
                    "      lengthMenu: \\[10, 20, 50\\],", false, false), ctx);
            // pageLength is emitted only when _settings.recordsperpage has a value, and DataTables
            // falls back to its own default otherwise. The bracketed [_settings.recordsperpage] is
            // left unescaped, unlike the \\[ used for JavaScript arrays.
            if (CheckStatement.EvaluateCheck(new CheckStatement(null, "_settings.recordsperpage", "hasvalue", null, null, null, null), ctx)) {
                PrintTagHandler.WriteOutput(new PrintTagHandler("\r\n        pageLength: [_settings.recordsperpage],", false, false), ctx);
            }
            // preAjax starts every request with defFilter, which leaves out Debug and Verbose
            // entries. Picking a level in the drop-down replaces it with type eq 'Level', so
            // choosing Debug shows Debug rows even though the default hides them, and すべて restores
            // the default. rowCallback swaps the raw type in the level cell for a display label
            // and adds text-danger on Error rows. Rows sort newest first by timestamp.
            PrintTagHandler.WriteOutput(new PrintTagHandler("\r\n      rowCallback: function (row, data) {\r\n        var level = data\\[\"type\"\\];\r\n" +
                    "        if (level == \"Info\") {\r\n          level = \'情報\';\r\n        } else if (level == \"Warning\") {\r\n          level = \'Warning\';\r\n" +
                    "        } else if (level == \"Error\") {\r\n          level = \'エラー\';\r\n          $(row).children(\".level\").addClass(\"text-danger\");\r\n" +
                    "        } else if (level == \"Debug\") {\r\n          level = \'デバッグ\';\r\n        }\r\n        $(row).children(\".level\").text(level);\r\n      },\r\n" +
                    "      order: \\[ 0, \"desc\" \\],\r\n      columns: \\[\r\n        { \r\n          data: \"timestamp\",\r\n          render: mirorel.formatTimestamp,\r\n" +
                    "          width: \"100px\",\r\n          className: \"center hidden-xxs\"\r\n        },\r\n        { \r\n          data: \"type\",\r\n" +
                    "          width: \"40px\",\r\n          className: \"center level\"\r\n        },\r\n        {\r\n          data: \"script\",\r\n" +
                    "          width: \"200px\",\r\n          className: \"hidden-xxs\"\r\n        },\r\n        { \r\n          data: \"message\",\r\n" +
                    "          className: \"\"\r\n        }\r\n      \\],\r\n      preAjax: function(opt)  {\r\n" +
                    "        opt\\[\"requestData\"\\] = { \"$filter\": defFilter };\r\n        var type = $(\"#appLogContainer div.table-filter select\").val();\r\n" +
                    "        if (type && type != \'すべて\') {\r\n          filter = \"type eq \'\" + type + \"\'\";\r\n          opt\\[\"requestData\"\\] = { \"$filter\": filter };\r\n" +
                    "        }\r\n      }\r\n    };\r\n    mirorel.initTable($(\"#appLogTable\"), \"src/logs.rsd\", $(\"#appLogError\"), options);\r\n" +
                    "    $(\"#appLogContainer div.table-filter\").html(\'<select class=\"form-control input-sm\" onchange=\"\' + \'$(\\\'#appLogTable\\\').DataTable().ajax.reload()\"><option>\' + \'すべて\'+ \'</option>" +
                    "<option value=Info>\' + \'情報\'+ \'</option><option value=Warning>\' + \'Warning\'+ \'</option><option value=Error>\' + \'エラー\'+ \'</option>" +
                    "<option value=Debug>\' + \'デバッグ\'+ \'</option></select>\');\r\n  } );\r\n</script>\r\n", false, false), ctx);
        }
        
        /// <summary>
        /// Returns this instance, so the page is its own root keyword.
        /// </summary>
        public KeywordBase GetRootKeyWord()
        {
            return this;
        }
        
        /// <summary>
        /// Passes this page and the request context to KeywordBase.B and does nothing else.
        /// </summary>
        public void ExecMIROREL(RequestContext ctx)
        {
            KeywordBase.B(this, ctx);
        }
    }
}
