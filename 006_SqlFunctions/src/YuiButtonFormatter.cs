/*
 * Emits the markup for a YUI button in three parts. First come resource tags from YuiResources for
 * stylesheets, scripts and skin setup. Then an inline script creates the button once the DOM is
 * ready, followed by an empty holder div that the button renders into. The parameters are
 * positional: id, label, callback and href. Every value placed in the script or the div id passes
 * through EscapeJs or EscapeHtml.
 */
namespace SqlFunctions {
using System;
using System.Data.CData.MySQL;
    using System.Transactions;

    /// <summary>
    /// Implements only RssFormatterBase, and its Format takes an array of values rather than a
    /// single value.
    /// </summary>
    internal class YuiButtonFormatter : RssFormatterBase {
        public string Info() {
            string description = "<mirorel:info title='[rss:attr | yuibutton(id[, label][, callback][, href])]' desc='Creates a button UI element.'><ns prefix=HTML             name=http://www.melmetro.com/formatters/html /><input name='id' desc='Unique Id for the button element.' required='true' default=''/><input name='label' desc='The optional label of the button.' default=''/><input name='callback' desc='The optional name of a JavaScript function to call on click.' default=''/><input name='href' desc='The optional destination of the button click event. If not specified a submit button is created.' default=''/><output desc='YUI button element.'/></mirorel:info>";
            return description;
        }
        public string Format(string[] values, string[] parameters) {
            string resourceTags = "";
            string label = "";
            string id = "";
            string buttonType = "submit";
            string href = "";
            string callback = "";
            // An empty parameter array throws a NamedException, so past this check parameters[0]
            // always exists.
            bool check = parameters.Length >= 1;
            if (!check) {
                throw new NamedException(Utilities.GetTypeName(this), "YuiSplitButton Formatter requires an Id parameter.");
            }
            check = parameters.Length > 0;
            if (check) {
                id = parameters[0];
            }
            check = parameters.Length > 1;
            if (check) {
                label = parameters[1];
            }
            // A fourth parameter switches the button from submit to link and becomes its href.
            check = parameters.Length > 3;
            if (check) {
                buttonType = "link";
                href = parameters[3];
            }
            check = parameters.Length > 2;
            if (check) {
                callback = parameters[2];
            }
            resourceTags += YuiResources.BuildResourceTags("/build/menu/assets/skins/sam/menu.css,/build/button/assets/skins/sam/button.css", "css");
            resourceTags += YuiResources.BuildResourceTags("/build/yahoo-dom-event/yahoo-dom-event.js,/build/container/container_core-min.js,/build/menu/menu-min.js,/build/element/element-min.js,/build/button/button-min.js", "javascript");
            resourceTags += YuiResources.BuildResourceTags("clearBody", "clearBody");
            TextBuilder script = new TextBuilder();
            script.Append("</div>\r\n");
            script.Append("<script>\r\n");
            script.Append("    YAHOO.util.Event.onDOMReady(function(){\r\n");
            script.Append("        var button = new YAHOO.widget.Button({\r\n");
            script.Append("            type: '" + buttonType + "',\r\n");
            script.Append("            label: '" + EscapeJs(label) + "',\r\n");
            script.Append("            id: '" + EscapeJs(id) + "',\r\n");
            script.Append("            name: '" + EscapeJs(id) + "',\r\n");
            // Link buttons get an href entry. Submit buttons get a value made of the id followed
            // by "value", so id "save" gives "savevalue".
            check = !buttonType.ToLower().Equals("link");
            if (!check) {
                script.Append(" href: '" + EscapeJs(href) + "',\r\n");
            } else {
                script.Append(" value: '" + EscapeJs(id) + "value',\r\n");
            }
            // The container id is the id plus "Holder", which matches the div id written after the
            // script.
            script.Append("container: '" + EscapeJs(id) + "Holder'\r\n");
            script.Append("});\r\n");
            check = Utilities.IsNullOrEmpty(callback);
            if (!check) {
                script.Append("button.on('click', '" + EscapeJs(callback) + "');\r\n");
            }
            script.Append("});\r\n");
            script.Append("</script>\r\n");
            script.Append("<div id='" + EscapeHtml(id) + "Holder'></div>\r\n");
            string result = resourceTags + script.ToString();
            return result;
        }
        /// <summary>
        /// Escapes text for a single-quoted JavaScript string. Backslashes go first so later
        /// escapes are not doubled, then quotes, then angle brackets as \x3C and \x3E so a closing
        /// script tag cannot end the script element, then line breaks and the U+2028 and U+2029
        /// separators. Null gives "".
        /// </summary>
        private static string EscapeJs(string s) {
            if (s == null) {
                return "";
            }
            return s.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\"", "\\\"")
                .Replace("<", "\\x3C").Replace(">", "\\x3E").Replace("\r", "\\r").Replace("\n", "\\n")
                .Replace("\u2028", "\\u2028").Replace("\u2029", "\\u2029");
        }
        /// <summary>
        /// Escapes text for an HTML attribute. The &amp; is replaced first so the entities added
        /// afterwards are not escaped again. Null gives "".
        /// </summary>
        private static string EscapeHtml(string s) {
            if (s == null) {
                return "";
            }
            return s.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;")
                .Replace("'", "&#39;").Replace("\"", "&quot;");
        }
    }
}
