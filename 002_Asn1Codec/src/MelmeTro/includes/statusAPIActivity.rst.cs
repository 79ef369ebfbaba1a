/*
 * Renders an API activity panel as one fixed block of HTML and script: a searchable, paged user
 * table on the left and an activity table for the selected user on the right. Exec may first add
 * an X-Frame-Options header and then writes the whole block through PrintTagHandler. In the
 * browser, the user table loads through mirorel.initTable from src/usersRequest.rsd. Clicking a
 * row marks it selected and calls loadActivityTable, which fetches 21 days of activity for that
 * user as JSON and draws bar and pie sparklines in each row. GetRootKeyWord and ExecMIROREL let
 * the page act as its own root keyword.
 */
namespace MelmeTro.includes
{
    using Asn1Codec;
    
    
    /// <summary>
    /// Holds no per-instance state; the base constructor gets three nulls and "*", and all page
    /// output happens in Exec.
    /// </summary>
    internal sealed class statusAPIActivity_rst : KeywordBase, IMirorelPage
    {
        
        public statusAPIActivity_rst() : 
                base(null, null, null, "*")
        {
        }
        
        /// <summary>
        /// The header step must come before the body is written. Because the markup and its script
        /// are a single literal, renaming an element id also means changing the jQuery selector
        /// that targets it inside the same string.
        /// </summary>
        protected internal override void Exec(RequestContext ctx)
        {
            WebContext httpResponse = ContextHolder.J();
            // The header is added only when ContextHolder.J returns a non-null context and E on
            // ctx.output.V gives 1 or less; otherwise the page is written without it. SAMEORIGIN
            // tells browsers to frame the page only from the same origin.
            if (((httpResponse != null) 
                        && (ctx.output.V.E() <= 1)))
            {
                ResponseWriter httpResponseHeader = httpResponse.GetResponse();
                httpResponseHeader.AddHeader("X-Frame-Options", "SAMEORIGIN");
            }
            // The two tables are linked only through the user-selected-row class. A click toggles
            // that class on the clicked row and removes it from sibling rows. loadActivityTable
            // then sends the trimmed text of the row that has the class, so with no row selected
            // the user parameter is blank. preAjax turns the search box into two substringof
            // filters, one on username and one on user, and sets includeExternalUsers. Search text
            // ab becomes substringof('ab', username) eq True. A single backslash is replaced by
            // two before the text goes inside the quoted filter.
            PrintTagHandler.WriteOutput(new PrintTagHandler("<style>\r\n  #jqstooltip,.jqsfield { box-sizing:content-box; }\r\n  .itable { display: inline-table; }\r\n</style>\r\n<div class=\"row\">\r\n" +
                    "  <div class=\"col-sm-6 table-container itable\">\r\n    <div class=\"form-result-static alert alert-dismissible fade in hidden\" id=\"userTableError\">\r\n" +
                    "      <button type=\"button\" class=\"close\" onclick=\"$(this).parent().hide();\">\r\n        <span aria-hidden=\"true\">&times;</span>\r\n" +
                    "        <span class=\"sr-only\">閉じる</span>\r\n      </button>\r\n      <content></content>\r\n    </div>\r\n" +
                    "    <table id=\"accessUsersTable\" class=\"table table-hover table-striped table-condensed dataTable\">\r\n      <thead>\r\n        <tr>\r\n" +
                    "          <th>ユーザー</th>\r\n        </tr>\r\n      </thead>\r\n      <tbody>\r\n      </tbody>\r\n    </table>\r\n  </div>\r\n" +
                    "  <div class=\"col-sm-6 table-container itable\">\r\n    <div class=\"form-result-static alert alert-dismissible fade in hidden\" id=\"userActivityTableError\">\r\n" +
                    "      <button type=\"button\" class=\"close\" onclick=\"$(this).parent().hide();\">\r\n        <span aria-hidden=\"true\">&times;</span>\r\n" +
                    "        <span class=\"sr-only\">閉じる</span>\r\n      </button>\r\n      <content></content>\r\n    </div>\r\n" +
                    "    <table id=\"accessUsersActivity\" class=\"table table-hover table-striped table-condensed dataTable\">\r\n      <thead>\r\n        <tr>\r\n" +
                    "          <th>リソース</th>\r\n          <th>リクエスト</th>\r\n          <th>呼び出し</th>\r\n        </tr>\r\n      </thead>\r\n" +
                    "      <tbody>\r\n      </tbody>\r\n    </table>\r\n  </div>\r\n</div>\r\n\r\n" +
                    "<script type=\"text/javascript\" src=\"ui/sparkline/jquery.sparkline.min.js\"></script>\r\n<script type=\"text/javascript\">\r\n" +
                    "$(document).ready(function(){\r\n    /*user table*/\r\n    var options = {\r\n      \"searching\": true,\r\n      \"paging\": true,\r\n" +
                    "      \"ordering\":true,\r\n      \"order\": \\[ 0, \'asc\'\\],\r\n" +
                    "      \"sDom\": \"<\'row\'r>t<\'row\'<\'col-md-4 user-search search-bar pull-left\'><\'col-md-8 pull-right\'p>>\",\r\n" +
                    "      \"columns\": \\[{\"data\":\"username\"}\\],\r\n      pageLength: 10,\r\n      rowCallback: function (row, data) {\r\n" +
                    "        $(row).click(function(){\r\n          $(this).toggleClass(\"user-selected-row\");\r\n" +
                    "          $(this).siblings().removeClass(\"user-selected-row\");\r\n          loadActivityTable();\r\n        });\r\n      },\r\n" +
                    "      preAjax: function(opt)  {\r\n        var filter = \"\";\r\n        var externalUsersFilter = \"\";\r\n" +
                    "        if ($(\'.user-search input\').length > 0 && $(\'.user-search input\').val().length > 0) {\r\n" +
                    "          var searchVal = $(\'.user-search input\').val();\r\n" +
                    "          searchVal = searchVal.replace(\"\\\\\\\\\",\"\\\\\\\\\\\\\\\\\");\r\n" +
                    "          filter = \"substringof(\'\" + searchVal + \"\', username) eq True\";\r\n" +
                    "          externalUsersFilter = \"substringof(\'\" + searchVal + \"\', user) eq True\";\r\n        }\r\n" +
                    "        opt\\[\"requestData\"\\] = { \"$filter\": filter, \"externalUsersFilter\": externalUsersFilter, \"includeExternalUsers\": \'true\' };\r\n" +
                    "      }\r\n    };\r\n    mirorel.initTable($(\"#accessUsersTable\"), \"src/usersRequest.rsd\", $(\"#userTableError\"), options);\r\n" +
                    "    $(\".user-search\").html(\'<div class=\"input-group\"><input type=\"text\" class=\"form-control\" onkeyup=\"$(\\\'#accessUsersTable\\\').DataTable().ajax.reload()\" placeholder=\"\' + \'検索...\'+ \'\">" +
                    "<span class=\"input-group-btn\"><button class=\"btn btn-default\" type=\"button\" onclick=\"$(\\\'#accessUsersTable\\\').DataTable().ajax.reload()\">&nbsp;<i class=\"fa fa-search fa-3\"></i></button></span></div>\');\r\n\r\n" +
                    "    /*user activity table*/\r\n    function loadActivityTable(){\r\n" +
                    "      var userName = $.trim($(\"#accessUsersTable tbody tr.user-selected-row\").text());\r\n      try{\r\n" +
                    "        $.getJSON(\"src/apiRequestActivity.mirorel\", {\"user\":userName, \"days\": 21, \"@json\":\"true\"}, function(json){\r\n" +
                    "          $(\"#accessUsersActivity\").dataTable({\r\n            \"destroy\": true,\r\n            \"paging\": true,\r\n" +
                    "            \"sDom\": \"t<\'row\'<\'col-md-10 pull-right\'p>>\",\r\n            \"pageLength\": 10,\r\n            \"data\":json.items,\r\n" +
                    "            \"ordering\": true,\r\n            \"columns\": \\[\r\n              {\"data\": \"table\"},\r\n" +
                    "              {\"data\": \"activity\", \"class\":\"center\", \"orderable\": false},\r\n" +
                    "              {\"data\": \"methods\", \"class\":\"center\", \"orderable\": false}\r\n            \\],\r\n" +
                    "            \"rowCallback\": function (row, data) {\r\n              $(\'td\', row).slice(1, 3).wrapInner(\"<span></span>\");\r\n            },\r\n" +
                    "            \"drawCallback\":function(){\r\n              $(\"#accessUsersActivity tbody tr\").each(function(){\r\n                var row = this;\r\n" +
                    "                if($(\"td:gt(0)>span\",row).text()!=\"\"){\r\n                  $(\"td:eq(1)>span\",row).sparkline(\"html\",{type:\"bar\",\r\n" +
                    "                    tooltipFormatter: function(sp, options, fields) {\r\n" +
                    "                      if (fields\\[0\\].value == 0 && fields\\[1\\].value == 0) {\r\n" +
                    "                        return \'<div class=\"jqsfield\">\' + \'No リクエスト\' + \'</div>\';\r\n                      } else {\r\n" +
                    "                        return \'<div class=\"jqsfield\"><span style=\"color: \'+fields\\[1\\].color+\'\">●</span> \' + fields\\[1\\].value + \'SUCCESS リクエスト\'+ \'</div>\' +\r\n" +
                    "                               \'<div class=\"jqsfield\"><span style=\"color: \'+fields\\[0\\].color+\'\">●</span> \' + fields\\[0\\].value + \'FAILED リクエスト\'+ \'</div>\';\r\n" +
                    "                      }\r\n                    }\r\n                  });\r\n" +
                    "                  $(\"td:eq(2)>span\",row).sparkline(\"html\",{type:\"pie\",\r\n" +
                    "                    sliceColors: \\[\'#36c\', \'#109618\', \'#f90\', \'#DC3912\'\\],\r\n" +
                    "                    tooltipFormat: \'{{value}} ({{percent.1}}%) {{offset:levels}} リクエスト\',\r\n                    tooltipValueLookups: {\r\n" +
                    "                      levels: $.range_map({ \'0\':\'GET\',\'1\': \'POST\', \'2\':\'PUT\', \'3\': \'DELETE\' })\r\n                    }\r\n                  });\r\n" +
                    "                }\r\n              });\r\n            }\r\n          });\r\n        });\r\n      }catch(ex){\r\n" +
                    "        mirorel.showResult($(\"#userActivityTableError\"), ex.toString(), false);\r\n      }\r\n    }\r\n\r\n    loadActivityTable();\r\n});\r\n</script>\r\n", false, false), ctx);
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
