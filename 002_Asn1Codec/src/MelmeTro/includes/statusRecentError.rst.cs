/*
 * Renders a table of the five most recent error log entries. Exec may add a SAMEORIGIN
 * X-Frame-Options header, then writes the table and a script. The script asks src/logs.rsd for
 * JSON with $top 5 and the filter Type eq Error and adds one row per returned item to errorBody.
 */
namespace MelmeTro.includes
{
    using System;
    using Asn1Codec;
    
    
    /// <summary>
    /// Stateless page; the base constructor receives three nulls and "*".
    /// </summary>
    internal sealed class statusRecentError_rst : KeywordBase, IMirorelPage
    {
        
        public statusRecentError_rst() : 
                base(null, null, null, "*")
        {
        }
        
        /// <summary>
        /// Only the message is HTML-encoded before it is added to the page; the timestamp is
        /// inserted as it is. If the first item carries mirorel:emessage, the request is treated as
        /// failed.
        /// </summary>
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
            // The script runs as soon as it is parsed, not on document ready, and rows are
            // appended in the order the service returns them.
            PrintTagHandler.WriteOutput(new PrintTagHandler("<div class=\"form-result-static alert fade in hidden\" id=\"recentErrorListError\"><button type=\"button\" class=\"close\" onclick=\"$(this).parent().hide();\">" +
                    "<span aria-hidden=\"true\">&times;</span><span class=\"sr-only\">閉じる</span></button><content></content></div>\r\n" +
                    "<table class=\"table\">\r\n  <thead>\r\n    <tr>\r\n      <th>Date/Time</th>\r\n      <th>エラー</th>\r\n    </tr>\r\n  </thead>\r\n" +
                    "  <tbody id=\"errorBody\">\r\n  </tbody>\r\n</table>\r\n\r\n<script type=\"text/javascript\">\r\n  $.ajax({\r\n    url: \"src/logs.rsd\",\r\n" +
                    "    type: \"GET\",\r\n    data: { \"@json\": true, \"$top\":5, \"$filter\": \"Type eq Error\" },\r\n" +
                    "    success: function (data, textStatus, jqXHR) {\r\n      var result = data\\[\"items\"\\];\r\n" +
                    "      if (result && result.length > 0 && result\\[0\\]\\[\"mirorel:emessage\"\\]) {\r\n        var errorMsg = result\\[0\\]\\[\"mirorel:emessage\"\\];\r\n" +
                    "        mirorel.showResult($(\"#recentErrorListError\"), errorMsg, false);\r\n      } else {\r\n        for (var i in result) {\r\n" +
                    "          html = \"<tr><td>\" + result\\[i\\]\\[\"timestamp\"\\] + \"</td><td style=\'word-break: break-all; text-overflow: ellipsis;\'>\" + mirorel.htmlEncode(result\\[i\\]\\[\"message\"\\]) + \"</td></tr>\";\r\n" +
                    "          $(html).appendTo(\"#errorBody\");\r\n        }\r\n      }\r\n    }\r\n  });\r\n</script>\r\n", false, false), ctx);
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
