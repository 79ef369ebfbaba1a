/*
 * Renders a result set as one mobile HTML document: a list page with one entry per item, followed
 * by a detail page for each item that its list entry links to. List markup goes into output and is
 * written to the response after BeginPage and after each item, while detail pages and error blocks
 * collect in their own buffers until EndPage places the errors inside the list page and the detail
 * pages after it. Calls go BeginPage, ApplySchema per item, then EndPage, with AddError any time
 * before EndPage.
 */
namespace SqlFunctions {
    using System;

    internal sealed class MobilePageRenderer : FeedWriterBase, ISchemaApplier {
        private TextBuilder output = new TextBuilder();

        private TextBuilder pages = new TextBuilder();

        private TextBuilder errors = new TextBuilder();

        private AttributeItem inputItem = null;

        private ServiceOperation operation = null;

        /// <summary>
        /// Numbers items from 1 for anchors, so the third item gets the id "item3"; it is never
        /// reset, so one instance serves one page.
        /// </summary>
        private int itemCounter = 1;

        /// <summary>
        /// Set from the "ex_non_rss" trace in BeginPage; when true, ApplySchema leaves out names
        /// whose parsed key is "rss".
        /// </summary>
        private bool excludeNonRss = false;

        public void BeginPage(RequestContext context) {
            if (StringHelpers2.ContainsTrace("ex_non_rss", context.response)) {
                excludeNonRss = true;
            }
            // The input item is captured once and kept for any later page rendered by this
            // instance.
            if (inputItem == null) {
                inputItem = context.GetInputAt();
            }
            string title = "";
            // With scripts present the title starts empty and only an operation title can fill it;
            // without scripts the "_opname" value is both the starting title and the key into the
            // operations table, so it is shown when that operation has no title.
            if (context.response.Scripts.GetCount() > 0) {
                ScriptElement script = (ScriptElement)context.response.Scripts.Peek();
                if (script != null) {
                    operation = script.GetInfo();
                }
            } else {
                title = inputItem.FindFirstValue("_opname", false);
                if (title != null) {
                    operation = (ServiceOperation)context.response.Operations.Get(title);
                }
            }
            if (operation != null && !StringHelpers2.IsNullOrEmpty(operation.Title)) {
                title = operation.Title;
            }
            output.Append(BuildHeader(title));
            output.Append("<div data-role=\"page\" id=\"items\">\n  <div data-role=\"header\">\n");
            output.Append("    <h1>").Append(StringHelpers2.EncodeXml(title)).Append("</h1>\n");
            output.Append("  </div>\n  <div data-role=\"content\">\n    <ul data-role=\"listview\" data-filter=\"true\">\n");
            WriteBuffer(context);
        }

        public void ApplySchema(RequestContext context, AttributeItem item) {
            int number = itemCounter++;
            string anchor = string.Concat("item", number);
            // Several titles are joined with <br/>; with none, the heading is "Untitled " plus the
            // anchor, for example "Untitled item2".
            string heading = JoinValues(item.FindValues("rss:title", true), "Untitled " + anchor, true);
            output.Append("      <li>\n");
            string infoUrl = JoinEncoded(item.FindValues("mirorel:infourl", true));
            // An info URL makes the heading an external link; otherwise it points at this item's
            // detail page anchor built below.
            if (!StringHelpers2.IsNullOrEmpty(infoUrl)) {
                output.Append("        <h3 class=\"ui-li-heading\"><a href=\"").Append(infoUrl).Append("\" rel=\"external\">").Append(heading).Append("");
            } else {
                output.Append("        <h3 class=\"ui-li-heading\"><a href=\"#").Append(anchor).Append("\">").Append(heading).Append("");
            }
            string shortDescription = JoinEncoded(item.FindValues("phone:shortdesc", true));
            if (!StringHelpers2.IsNullOrEmpty(shortDescription)) {
                output.Append("        <p class=\"ui-li-desc\">").Append(shortDescription).Append("</p>\n");
            }
            output.Append("      </li>\n");
            // The list entry is sent now, while the detail page is held back until EndPage because
            // it must follow the close of the list page.
            WriteBuffer(context);
            pages.Append("<div data-role=\"page\" id=\"").Append(anchor).Append("\">\n");
            pages.Append("  <div data-role=\"header\">\n");
            pages.Append("    <h1>").Append(heading).Append("</h1>\n");
            pages.Append("  </div>\n  <div data-role=\"content\">\n");
            ObjectList names = item.ResolveAttrValues(null, false);
            if (names.GetCount() > 0) {
                // Sorting gives an alphabetical order to the detail headings.
                names.Sort();
            }
            TextBuilder details = new TextBuilder();
            for (int index = 0; index < names.GetCount(); index++) {
                string name = (string)names.GetAt(index);
                ParseState parsed = StringHelpers2.ParseUri(name);
                // Names that fail to parse are skipped.
                if (parsed != null && (parsed.Key == null || !parsed.Key.Equals("rss") || !excludeNonRss)) {
                    TextBuilder target = details;
                    // Title and description go straight into the page at their sorted positions,
                    // while every other field collects in details and is appended after them, so
                    // those two always lead the detail content.
                    if (parsed.ElementValue.Equals("rss:title") || parsed.ElementValue.Equals("rss:description")) {
                        target = pages;
                    }
                    target.Append("<h4>").Append(parsed.ElementValue).Append("</h4>\n");
                    string value = JoinValues(item.FindValues(name, true), true);
                    if (value.ToLower().StartsWith("http://") || value.ToLower().StartsWith("https://")) {
                        target.Append("<a href=\"").Append(value).Append("\" rel=\"external\">").Append(value).Append("</a>");
                    } else {
                        target.Append(value).Append("\n");
                    }
                }
            }
            pages.Append(details);
            pages.Append("  </div>\n</div>\n");
        }

        public void EndPage(RequestContext context) {
            output.Append("    </ul>\n  </div>\n");
            // Errors are placed inside the list page, after the list; any added after EndPage
            // never appear.
            if (errors.GetLength() > 0) {
                output.Append(errors);
            }
            output.Append("</div>\n");
            // All detail pages follow the list page, in item order, before the closing body.
            output.Append(pages);
            output.Append(BuildFooter());
            WriteBuffer(context);
        }

        /// <summary>
        /// Errors are only buffered here; the category and a null-safe message are encoded before
        /// insertion.
        /// </summary>
        public void AddError(RequestContext context, NamedException error) {
            errors.Append("<div data-role=\"content\" data-theme=\"e\">\n");
            errors.Append("<h3>Error Code</h3>\n");
            errors.Append("<p>").Append(StringHelpers2.EncodeXml(error.GetCategory())).Append("</p>\n");
            errors.Append("<h3>Error Description</h3>\n");
            string message = error.GetMessage();
            if (message == null) {
                message = "";
            }
            errors.Append("<p>").Append(StringHelpers2.EncodeXml(message)).Append("</p>\n");
            errors.Append("</div>\n");
        }

        /// <summary>
        /// Only the title is encoded; the rest is fixed markup that loads the page's stylesheet and
        /// scripts and turns off AJAX form handling at mobile init.
        /// </summary>
        public static string BuildHeader(string title) {
            TextBuilder header = new TextBuilder();
            header.Append("<!DOCTYPE html>\n<html>\n  <head>\n");
            header.Append("    <title>").Append(StringHelpers2.EncodeXml(title)).Append("</title>\n");
            header.Append("    <meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf8\" />\n    <link rel=\"stylesheet\" href=\"http://code.jquery.com/mobile/1.0a2/jquery.mobile-1.0a2.min.css\" />\n    <script src=\"http://code.jquery.com/jquery-1.4.4.min.js\"></script>\n");
            header.Append("    <script language=javascript>\n      $(document).bind(\"mobileinit\",function(){$.mobile.ajaxFormsEnabled=false;});\n    </script>\n");
            header.Append("    <script src=\"http://code.jquery.com/mobile/1.0a2/jquery.mobile-1.0a2.min.js\"></script>\n  </head>\n<body>\n");
            return header.ToString();
        }

        public static string BuildFooter() {
            return "</body>\n</html>";
        }

        /// <summary>
        /// Builds one form field: with a non-empty options list it emits a select whose option
        /// equal to value is marked selected, otherwise a text area for type "multiline" or
        /// "multi-line" in any case and an input for anything else. A name containing "password" in
        /// any case forces type password, but only on the non-select path. Null type, value and
        /// description become empty; label text, option text and description are encoded, while
        /// name, id, value and option values are written as given.
        /// </summary>
        public static string BuildFormField(string name, string id, string type, string value, string description, ObjectList options) {
            if (type == null) {
                type = "";
            }
            if (value == null) {
                value = "";
            }
            if (description == null) {
                description = "";
            }
            TextBuilder field = new TextBuilder();
            field.Append("    <div data-role=\"fieldcontain\">\n");
            field.Append("      <label for=\"").Append(id).Append("\">").Append(StringHelpers2.EncodeXml(name)).Append(":</label>\n");
            if (options != null && options.GetCount() > 0) {
                field.Append("    <select name=\"").Append(name).Append("\" id=\"").Append(id).Append("\">\n");
                for (int index = 0; index < options.GetCount(); index++) {
                    field.Append("      <option value=\"").Append(options.PeekAt(index)).Append("\"");
                    if (value.Equals(options.PeekAt(index))) {
                        field.Append(" selected=\"true\"");
                    }
                    field.Append(">").Append(StringHelpers2.EncodeXml((string)options.PeekAt(index))).Append("</option>\n");
                }
                field.Append("    </select>\n");
            } else {
                if (name.ToLower().IndexOf("password") >= 0) {
                    type = "password";
                }
                if (type.ToLower().Equals("multiline") || type.ToLower().Equals("multi-line")) {
                    field.Append("      <textarea cols=\"40\" rows=\"8\" name=\"").Append(name);
                    field.Append("\" id=\"").Append(id).Append("\">");
                    field.Append(value);
                    field.Append("</textarea>\n");
                } else {
                    field.Append("<input type=\"").Append(type);
                    field.Append("\" name=\"").Append(name);
                    field.Append("\" id=\"").Append(id);
                    field.Append("\" value=\"").Append(value).Append("\" />\n");
                }
            }
            field.Append("<p>").Append(StringHelpers2.EncodeXml(description)).Append("</p>\n");
            field.Append("    </div>\n");
            return field.ToString();
        }

        /// <summary>
        /// As for the list flow, output is reset only after a successful write, and text is dropped
        /// when there is no output stream.
        /// </summary>
        private void WriteBuffer(RequestContext context) {
            try {
                byte[] bytes = ByteConverter.ToBytes(output.ToString());
                if (context.outputStream != null) {
                    context.outputStream.Write(bytes);
                    context.outputStream.Flush();
                }
                output = new TextBuilder();
            } catch (System.Exception ex) {
                throw new NamedException("mirorel:iphone_repsonse", "Unable to write Phone HTML to the response.The write failed because of the following error." + ErrorFormatter.Format(ex));
            }
        }

        private static string JoinEncoded(ObjectList values) {
            return JoinValues(values, "", true);
        }

        private static string JoinValues(ObjectList values, bool encode) {
            return JoinValues(values, "", encode);
        }

        /// <summary>
        /// Null or empty input yields the fallback, which is never encoded; one value is returned
        /// alone; several are joined with &lt;br/&gt;, each encoded separately when asked, so ["a",
        /// "b"] gives "a&lt;br/&gt;b".
        /// </summary>
        private static string JoinValues(ObjectList values, string fallback, bool encode) {
            string result = fallback;
            if (values != null) {
                if (values.GetCount() == 1) {
                    result = encode ? StringHelpers2.EncodeXml((string)values.GetAt(0)) : (string)values.GetAt(0);
                } else if (values.GetCount() > 1) {
                    result = "";
                    for (int index = 0; index < values.GetCount(); index++) {
                        if (index != 0) {
                            result += "<br/>";
                        }
                        result += encode ? StringHelpers2.EncodeXml((string)values.GetAt(index)) : (string)values.GetAt(index);
                    }
                }
            }
            return result;
        }
    }
}
