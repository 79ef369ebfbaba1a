/*
 * Renders a bar chart of API requests and failures over the last 24 hours, 7 days, 30 days or 12
 * months. Exec sets page.maxdate to the current time, then writes a script whose time_periods
 * table holds each range's boundary dates and axis settings. The week, month and year boundary
 * lists are completed by EnumKeyword runs that call WriteWeekDate, WriteMonthDate and
 * WriteYearDate, which is why the output is split into several writes. The browser script requests
 * src/apirequest.rsd for the chosen range, buckets the results with chartDataFormat and plots them
 * with flot, and a cookie remembers the chosen range.
 */
namespace MelmeTro.includes
{
    using System;
    using Asn1Codec;
    
    
    internal sealed class statusChart_rst : KeywordBase, IMirorelPage
    {
        
        /// <summary>
        /// Cached delegates for the three enumerations; Exec sets each one on first use, and since
        /// the fields are static every instance then reuses it.
        /// </summary>
        private static ContextAction weekItemAction;
        
        private static ContextAction monthItemAction;
        
        private static ContextAction yearItemAction;
        
        public statusChart_rst() : 
                base(null, null, null, "*")
        {
        }
        
        /// <summary>
        /// In the browser, a range button or, on load, the statusChartDateRange cookie (default
        /// day) picks a period. getConnectionsChatData then asks for timestamps after that period's
        /// oldest boundary and before page.maxdate. If the first item carries mirorel:emessage, the
        /// message is shown in chartError; otherwise two bar series are plotted.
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
            // page.maxdate is fixed once per render in the same ISO format with offset used
            // throughout. It is the start point for the day range, which begins one day earlier,
            // and the upper bound of every chart request, so all four ranges end at the same
            // instant.
            SetElement.ApplyTo(new SetElement(null, "page.maxdate", "[null | now(\'yyyy-MM-dd\\\'T\\\'HH:mm:ss.fffzzz\')]", null, null), ctx);
            // The day range has a single boundary, maxdate minus one day, which also serves as
            // mindate. Each hour gets three x units, so the axis spans 0 to 73, and tickFormatter
            // adds val/3 hours to that start: val 18 shows the hour six hours later. The week list
            // opens with the start of tomorrow, and the enumeration below appends the remaining
            // entries.
            PrintTagHandler.WriteOutput(new PrintTagHandler("\r\n\r\n<div class=\"form-result-static alert fade in hidden\" id=\"chartError\">\r\n" +
                    "    <button type=\"button\" class=\"close\" onclick=\"$(this).parent().hide();\"><span aria-hidden=\"true\">&times;</span><span class=\"sr-only\">閉じる</span></button><content></content></div>\r\n" +
                    "<script type=\"text/javascript\">\r\n$(function() {\r\n    var time_periods = {\r\n        \"day\":{\r\n" +
                    "            \"time\":\\[\"[page.maxdate | dateadd(\'Day\', \'-1\', \'yyyy-MM-dd\\\'T\\\'HH:mm:ss.fffzzz\')]\"],\r\n" +
                    "            \"count\":24,\r\n            \"chart_xaxis\":{\r\n                tickSize: 6,\r\n                min: 0,\r\n                max: 73,\r\n" +
                    "                tickFormatter: function (val, axis) {\r\n" +
                    "                    var baseTime = mirorel.parseDatetime(time_periods\\[\"day\"]\\[\"time\"]).getTime();\r\n" +
                    "                    baseTime += val/3*3600000;\r\n                    return new Date(baseTime).getHours() + \":00\";\r\n                }\r\n        }},\r\n" +
                    "        \"week\":{\r\n            \"time\":\\[\"[null|now(\'yyyy-MM-dd\')|dateadd(\'Day\', \'1\', \'yyyy-MM-dd\\\'T\\\'HH:mm:ss.fffzzz\')]\"", false, false), ctx);
            // With WriteWeekDate as its action, the range 0..6 appends today minus 0 to 6 days,
            // each led by a comma. That gives eight boundaries, newest first, and the last one,
            // the oldest, becomes mindate.
            string weekRange = "0..6";
            bool weekOption = false;
            if ((weekItemAction == null)) {
                weekItemAction = new ContextAction(WriteWeekDate);
            }
            // The range, option flag and cached action are the only non-null arguments passed.
            EnumKeyword.Enumerate(new EnumKeyword(null, null, null, null, null, weekRange, null, null, weekOption, null, weekItemAction, null), ctx);
            // tickFormatter maps x back to a boundary index with |val/3 - 7|. For example, val 3
            // gives index 6, today minus five days, shown as MM-dd via substr(5,5). Values that
            // hit no entry are shown as the computed number.
            PrintTagHandler.WriteOutput(new PrintTagHandler("\\],\r\n            \"count\":7,\r\n            \"chart_xaxis\":{\r\n                tickSize: 3,\r\n                min: -1,\r\n                max: 19,\r\n" +
                    "                tickFormatter: function (val, axis) {\r\n                    var tag = Math.abs((val/3)-7);\r\n" +
                    "                    if(time_periods\\[\"week\"]\\[\"time\"]\\[tag]){\r\n" +
                    "                        tag = time_periods\\[\"week\"]\\[\"time\"]\\[tag].substr(5,5);\r\n                    }\r\n                    return tag;\r\n                }\r\n" +
                    "        }},\r\n        \"month\":{\r\n" +
                    "            \"time\":\\[\"[null|now(\'yyyy-MM-dd\')|dateadd(\'Day\', \'1\', \'yyyy-MM-dd\\\'T\\\'HH:mm:ss.fffzzz\')]\"", false, false), ctx);
            // Same pattern over 30 days: 0..29 appends 30 day starts after tomorrow's, giving 31
            // boundaries for count 30.
            string monthRange = "0..29";
            bool monthOption = false;
            if ((monthItemAction == null)) {
                monthItemAction = new ContextAction(WriteMonthDate);
            }
            EnumKeyword.Enumerate(new EnumKeyword(null, null, null, null, null, monthRange, null, null, monthOption, null, monthItemAction, null), ctx);
            // Like the week mapping, but with 30 slots; max 88 leaves room for the last slot's
            // bars at 86 and 87.
            PrintTagHandler.WriteOutput(new PrintTagHandler("\\],\r\n            \"count\":30,\r\n            \"chart_xaxis\":{\r\n                tickSize: 6,\r\n                min: -1,\r\n                max: 88,\r\n" +
                    "                tickFormatter: function (val, axis) {\r\n                    var tag = Math.abs(val/3-30);\r\n" +
                    "                    if(time_periods\\[\"month\"]\\[\"time\"]\\[tag]){\r\n" +
                    "                        tag = time_periods\\[\"month\"]\\[\"time\"]\\[tag].substr(5,5);\r\n                    }\r\n                    return tag;\r\n                }\r\n" +
                    "        }},\r\n        \"year\":{\r\n" +
                    "            \"time\":\\[\"[null|now()|todate(\'yyyy-MM-01\')|dateadd(\'Month\', \'1\', \'yyyy-MM-dd\\\'T\\\'HH:mm:ss.fffzzz\')]\"", false, false), ctx);
            // The year list starts with the first day of next month; 0..11 then appends the first
            // of this month and each month back eleven months, giving 13 boundaries for count 12.
            string yearRange = "0..11";
            bool yearOption = false;
            if ((yearItemAction == null)) {
                yearItemAction = new ContextAction(WriteYearDate);
            }
            EnumKeyword.Enumerate(new EnumKeyword(null, null, null, null, null, yearRange, null, null, yearOption, null, yearItemAction, null), ctx);
            // chartDataFormat buckets each result. For day, x is the number of whole hours since
            // mindate, with request bars at x*3+2 and failure bars at x*3+3: an item 5.5 hours in
            // gets x 5, so its bars sit at 17 and 18. For other ranges it looks for the j where
            // time_array[j+1] <= time < time_array[j], then sets x = count-1-j so the oldest slot
            // is on the left, with bars at x*3-1 and x*3. Any status that lowercases to failed is
            // also counted as a failure.
            PrintTagHandler.WriteOutput(new PrintTagHandler("\\],\r\n            \"count\":12,\r\n            \"chart_xaxis\":{\r\n                tickSize: 3,\r\n                min: -1,\r\n                max: 34,\r\n" +
                    "                tickFormatter: function (val, axis) {\r\n                    var tag = Math.abs(val/3-12);\r\n" +
                    "                    if(time_periods\\[\"year\"]\\[\"time\"]\\[tag]){\r\n" +
                    "                        tag = time_periods\\[\"year\"]\\[\"time\"]\\[tag].substr(0,7);\r\n                    }\r\n                    return tag;\r\n                }\r\n" +
                    "        }}\r\n    };\r\n\r\n    /* switch the date range */\r\n    $(\"#statusTimeRangeMenu button\").click(function(){\r\n" +
                    "        var type = $(this).attr(\"data-type\");\r\n        getConnectionsChatData(type);\r\n" +
                    "        $(this).addClass(\"active\").siblings().removeClass(\"active\");\r\n        $.cookie(\"statusChartDateRange\",type);\r\n    });\r\n\r\n" +
                    "    /* load the chart grid when page loading */\r\n    var chartLoad = function(){\r\n" +
                    "        var default_type = $.cookie(\"statusChartDateRange\")||\"day\";\r\n        getConnectionsChatData(default_type);\r\n" +
                    "        $(\"#statusTimeRangeMenu button\\[data-type=\'\"+default_type+\"\'\\]\").addClass(\"active\").siblings().removeClass(\"active\");\r\n    }();\r\n\r\n" +
                    "    function getConnectionsChatData (type) {\r\n        var time_array = time_periods\\[type]\\[\"time\"];\r\n" +
                    "        var mindate = time_array\\[time_array.length-1\\];\r\n        $.ajax({\r\n            url: \"src/apirequest.rsd\",\r\n            type: \"GET\",\r\n" +
                    "            data: { \"@json\": true, \"$filter\": \"timestamp lt \'[page.maxdate]\' and timestamp gt \'\"+ mindate +\"\'\" },\r\n" +
                    "            success: function (data, textStatus, jqXHR) {\r\n                var result = data\\[\"items\"\\];\r\n" +
                    "                if (result && result.length > 0 && result\\[0\\]\\[\"mirorel:emessage\"\\]) {\r\n" +
                    "                    var errorMsg = result\\[0\\]\\[\"mirorel:emessage\"\\];\r\n                    mirorel.showResult($(\"#chartError\"), errorMsg, false);\r\n" +
                    "                } else {\r\n                    var baseTime = mirorel.parseDatetime(mindate).getTime();\r\n" +
                    "                    var chartData = chartDataFormat(type,mindate,result);\r\n                    var chart_xaxis = time_periods\\[type]\\[\"chart_xaxis\"];\r\n" +
                    "                    $.plot(\"#activity-chart\", chartData, { \r\n                        xaxis: chart_xaxis,\r\n                        yaxis: {\r\n" +
                    "                            min: 0,\r\n                            minTickSize: 1\r\n                        },\r\n                        series: {\r\n" +
                    "                            bars: {\r\n                                show: true,\r\n                                lineWidth: 0\r\n                            }\r\n" +
                    "                        },\r\n                        legend: { \r\n                            show: true,\r\n                            margin: 10,\r\n" +
                    "                            backgroundOpacity:0.3\r\n                        },\r\n                        grid : {\r\n                            hoverable : true,\r\n" +
                    "                            tickColor : \"#efefef\",\r\n                            borderWidth : 1,\r\n                            borderColor : \"#808080\"\r\n" +
                    "                        },\r\n                        colors : \\[\"#6595b4\", \"#a94442\" \\]\r\n                    });\r\n        \r\n" +
                    "                }/* else end */\r\n            }/* success end */\r\n        });/* ajax end */\r\n    }\r\n\r\n" +
                    "    function chartDataFormat(type,mindate,result){\r\n        var chartData = new Array();\r\n        var connections = new Array();\r\n" +
                    "        var failures = new Array();\r\n        var baseTime = mirorel.parseDatetime(mindate).getTime();\r\n" +
                    "        var time_array = time_periods\\[type]\\[\"time\"];\r\n\r\n        if(type==\"day\"){\r\n            for (var i in result) {\r\n" +
                    "                var time = mirorel.parseDatetime(result\\[i\\]\\[\"timestamp\"\\]).getTime();\r\n" +
                    "                var x = Math.floor((time - baseTime)/3600000);\r\n                      \r\n" +
                    "                if (!connections\\[x\\]) connections\\[x\\] = \\[x*3+2, 0\\];\r\n                connections\\[x\\]\\[1\\]++;\r\n                      \r\n" +
                    "                if (result\\[i\\]\\[\"status\"\\].toLowerCase() == \"failed\") {\r\n" +
                    "                    if (!failures\\[x\\]) failures\\[x\\] = \\[x*3+3, 0\\];\r\n                    failures\\[x\\]\\[1\\]++;\r\n                }\r\n" +
                    "            }\r\n        }else{\r\n            for(var i in result) {\r\n" +
                    "                var time = mirorel.parseDatetime(result\\[i\\]\\[\"timestamp\"\\]).getTime();\r\n" +
                    "                var count = time_periods\\[type]\\[\"count\"];\r\n                for(var j=0;j<count;j++){\r\n" +
                    "                    if(time<mirorel.parseDatetime(time_array\\[j]).getTime()&&time>=mirorel.parseDatetime(time_array\\[j+1]).getTime()){\r\n" +
                    "                        var x = Math.abs(j-(count-1));\r\n                        if (!connections\\[x\\]) connections\\[x\\] = \\[x*3-1, 0\\];\r\n" +
                    "                        connections\\[x]\\[1\\]++;\r\n\r\n" +
                    "                        if (result\\[i\\]\\[\"status\"\\].toLowerCase() == \"failed\") {\r\n" +
                    "                            if (!failures\\[x\\]) failures\\[x\\] = \\[x*3, 0\\];\r\n                            failures\\[x\\]\\[1\\]++;\r\n" +
                    "                        }\r\n                    }\r\n                }\r\n            }\r\n        }\r\n                    \r\n" +
                    "        chartData.push({label:\"Requests\", data:connections});\r\n        chartData.push({label:\"Failures\", data:failures});\r\n" +
                    "        return chartData;\r\n    }\r\n\r\n});\r\n</script>\r\n\r\n" +
                    "<div class=\"table-container\" style=\"padding-top: 16px;\">\r\n" +
                    "    <div class=\"col-md-6 table-filter pull-left\" style=\"padding-top: 15px;padding-left:25px;\">\r\n" +
                    "        <div id=\"statusTimeRangeMenu\" class=\"btn-group pull-left btn-group-xs\" role=\"group\" aria-label=\"Default button group\">\r\n" +
                    "            <button type=\"button\" data-type=\"day\" class=\"btn btn-default\">24 時間</button>\r\n" +
                    "            <button type=\"button\" data-type=\"week\" class=\"btn btn-default\">7 日</button>\r\n" +
                    "            <button type=\"button\" data-type=\"month\" class=\"btn btn-default\">30 日</button>\r\n" +
                    "            <button type=\"button\" data-type=\"year\" class=\"btn btn-default\">12 月</button>\r\n        </div>\r\n    </div>\r\n" +
                    "    <div id=\"activity-chart\" style=\"height: 300px;\"></div>\r\n</div>\r\n\r\n\r\n" +
                    "<script language=\"javascript\" type=\"text/javascript\" src=\"ui/flotchart/js/jquery.flot.min.js\"></script>\r\n" +
                    "<script language=\"javascript\" type=\"text/javascript\" src=\"ui/flotchart/js/jquery.flot.resize.min.js\"></script>\r\n", false, false), ctx);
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
        
        /// <summary>
        /// Writes one week boundary for the current [_value]: today minus that many days in the
        /// shared ISO format, led by a comma so it follows the previous array element.
        /// </summary>
        private static void WriteWeekDate(RequestContext ctx1)
        {
            PrintTagHandler.WriteOutput(new PrintTagHandler(",\"[null|now(\'yyyy-MM-dd\')|dateadd(\'Day\', \'-[_value]\', \'yyyy-MM-dd\\\'T\\\'HH:mm:ss.fffzzz" +
                    "\')]\"", false, false), ctx1);
        }
        
        /// <summary>
        /// Writes the same text as WriteWeekDate, so the month list also holds day starts counted
        /// back from today.
        /// </summary>
        private static void WriteMonthDate(RequestContext ctx1)
        {
            PrintTagHandler.WriteOutput(new PrintTagHandler(",\"[null|now(\'yyyy-MM-dd\')|dateadd(\'Day\', \'-[_value]\', \'yyyy-MM-dd\\\'T\\\'HH:mm:ss.fffzzz" +
                    "\')]\"", false, false), ctx1);
        }
        
        /// <summary>
        /// Steps back from the first day of the current month by [_value] whole months, so year
        /// boundaries always fall on month starts.
        /// </summary>
        private static void WriteYearDate(RequestContext ctx1)
        {
            PrintTagHandler.WriteOutput(new PrintTagHandler(",\"[null|now()|todate(\'yyyy-MM-01\')|dateadd(\'Month\', \'-[_value]\', \'yyyy-MM-dd\\\'T\\\'HH:mm:ss" +
                    ".fffzzz\')]\"", false, false), ctx1);
        }
    }
}
