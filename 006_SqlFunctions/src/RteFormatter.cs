using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;
using System.Text;

namespace SqlFunctions {
	/// <summary>
	/// Renders a YUI rich-text editor as one HTML fragment: resource tags, a style block, a
	/// textarea and the script that builds the editor. The id is spliced raw into CSS selectors,
	/// HTML attributes and JavaScript identifiers, so its character check must stay in place.
	/// </summary>
	internal class RteFormatter : RssFormatterBase
	{
		public string Info()
		{
			return "<mirorel:info title='[rss:attr | yuirte([id][, type][, content][, integer_height][, integer_width][, editor][, title][, imgpath])]' desc='Creates a Rich Text Editor (RTE) UI element.'><ns prefix=HTML             name=http://www.melmetro.com/formatters/html /><input name=id desc='The optional unique Id for the RTE element. Default is &apos;editor&apos;.' default='editor'/><input name=type desc='The optional type of RTE to create. Specify either simple or advanced.' default=''/><input name=content desc='The optional starting content to be rendered inside the RTE.' default=''/><input name=height desc='The optional height of the RTE. Default is 300.' default='300'/><input name=width desc='The optional width of the RTE. Default is 600.' default='600'/><input name=editor desc='The optional boolean value specifying whether the RTE should have a code view.' default=''/><input name=title desc='The optional title of the RTE.' default=''/><input name='imgpath' desc='The optional image path of the RTE. Default is &apos;.&apos;.' default='.'/><output desc='YUI splitbutton element.'/></mirorel:info>";
		}
		/// <summary>
		/// Arguments are positional: id, type, content, height, width, code view, title, image
		/// path. Missing or null-or-empty entries keep their defaults, except the image path and
		/// the id.
		/// </summary>
		public string Format(string[] argNames, string[] args)
		{
			string html = "";
			string id = "editor";
			string type = "simple";
			string content = "";
			string height = "300px";
			string width = "600px";
			string codeView = "true";
			string title = "";
			string jsName = "";
			string imagePath = ".";
			if (args.Length > 0)
			{
				id = args[0];
				// Only letters, digits, '_' and '$' are allowed because the id becomes part of
				// variable names such as "<id>state" and class names such as "<id>-hidden". A null
				// id skips the check.
				if (id != null && !IsElementId(id))
				{
					throw new ArgumentException("The id may contain only letters, digits, underscores and dollar signs.", "id");
				}
			}
			// The editor object's global variable name, for example id "notes" gives "jsnotes",
			// and its config is "jsnotesConfig".
			jsName = "js" + id;
			if (args.Length > 1 && !Utilities.IsNullOrEmpty(args[1]))
			{
				type = args[1];
			}
			if (args.Length > 2 && !Utilities.IsNullOrEmpty(args[2]))
			{
				content = args[2];
			}
			if (args.Length > 3 && !Utilities.IsNullOrEmpty(args[3]))
			{
				height = args[3];
			}
			if (args.Length > 4 && !Utilities.IsNullOrEmpty(args[4]))
			{
				width = args[4];
			}
			if (args.Length > 5 && !Utilities.IsNullOrEmpty(args[5]))
			{
				codeView = args[5];
			}
			if (args.Length > 6 && !Utilities.IsNullOrEmpty(args[6]))
			{
				title = args[6];
			}
			// The image path is taken as given, with no empty check, unlike the other options.
			if (args.Length > 7)
			{
				imagePath = args[7];
			}
			html += YuiResources.BuildResourceTags("/build/menu/assets/skins/sam/menu.css,/build/button/assets/skins/sam/button.css,/build/fonts/fonts-min.css,/build/container/assets/skins/sam/container.css,/build/editor/assets/skins/sam/editor.css", "css");
			html += YuiResources.BuildResourceTags("/build/yahoo-dom-event/yahoo-dom-event.js,/build/element/element-min.js,/build/container/container-min.js,/build/menu/menu-min.js,/build/button/button-min.js,/build/editor/editor-min.js", "javascript");
			StringBuilder simpleToolbar = new StringBuilder();
			simpleToolbar.Append("collapse: true,\r\n");
			simpleToolbar.Append("titlebar: '" + EncodeJsString(title) + "',\r\n");
			simpleToolbar.Append("draggable: false,\r\n");
			simpleToolbar.Append("buttons: [\r\n");
			simpleToolbar.Append("    { group: 'fontstyle', label: 'Font Name and Size',\r\n");
			simpleToolbar.Append("        buttons: [\r\n");
			simpleToolbar.Append("            { type: 'select', label: 'Arial', value: 'fontname', disabled: true,\r\n");
			simpleToolbar.Append("                menu: [\r\n");
			simpleToolbar.Append("                    { text: 'Arial', checked: true },\r\n");
			simpleToolbar.Append("                    { text: 'Arial Black' },\r\n");
			simpleToolbar.Append("                    { text: 'Comic Sans MS' },\r\n");
			simpleToolbar.Append("                    { text: 'Courier New' },\r\n");
			simpleToolbar.Append("                    { text: 'Lucida Console' },\r\n");
			simpleToolbar.Append("                    { text: 'Tahoma' },\r\n");
			simpleToolbar.Append("                    { text: 'Times New Roman' },\r\n");
			simpleToolbar.Append("                    { text: 'Trebuchet MS' },\r\n");
			simpleToolbar.Append("                    { text: 'Verdana' }\r\n");
			simpleToolbar.Append("                ]\r\n");
			simpleToolbar.Append("            },\r\n");
			simpleToolbar.Append("            { type: 'spin', label: '13', value: 'fontsize', range: [ 9, 75 ], disabled: true }\r\n");
			simpleToolbar.Append("        ]\r\n");
			simpleToolbar.Append("    },\r\n");
			simpleToolbar.Append("    { type: 'separator' },\r\n");
			simpleToolbar.Append("    { group: 'textstyle', label: 'Font Style',\r\n");
			simpleToolbar.Append("        buttons: [\r\n");
			simpleToolbar.Append("            { type: 'push', label: 'Bold CTRL + SHIFT + B', value: 'bold' },\r\n");
			simpleToolbar.Append("            { type: 'push', label: 'Italic CTRL + SHIFT + I', value: 'italic' },\r\n");
			simpleToolbar.Append("            { type: 'push', label: 'Underline CTRL + SHIFT + U', value: 'underline' },\r\n");
			simpleToolbar.Append("            { type: 'separator' },\r\n");
			simpleToolbar.Append("            { type: 'color', label: 'Font Color', value: 'forecolor', disabled: true },\r\n");
			simpleToolbar.Append("            { type: 'color', label: 'Background Color', value: 'backcolor', disabled: true }\r\n");
			simpleToolbar.Append("        ]\r\n");
			simpleToolbar.Append("    },\r\n");
			simpleToolbar.Append("    { type: 'separator' },\r\n");
			simpleToolbar.Append("    { group: 'indentlist', label: 'Lists',\r\n");
			simpleToolbar.Append("        buttons: [\r\n");
			simpleToolbar.Append("            { type: 'push', label: 'Create an Unordered List', value: 'insertunorderedlist' },\r\n");
			simpleToolbar.Append("            { type: 'push', label: 'Create an Ordered List', value: 'insertorderedlist' }\r\n");
			simpleToolbar.Append("        ]\r\n");
			simpleToolbar.Append("    },\r\n");
			simpleToolbar.Append("    { type: 'separator' },\r\n");
			simpleToolbar.Append("    { group: 'insertitem', label: 'Insert Item',\r\n");
			simpleToolbar.Append("        buttons: [\r\n");
			simpleToolbar.Append("            { type: 'push', label: 'HTML Link CTRL + SHIFT + L', value: 'createlink', disabled: true },\r\n");
			simpleToolbar.Append("            { type: 'push', label: 'Insert Image', value: 'insertimage' }\r\n");
			simpleToolbar.Append("        ]\r\n");
			simpleToolbar.Append("    }\r\n");
			simpleToolbar.Append("]\r\n");
			StringBuilder advancedToolbar = new StringBuilder();
			advancedToolbar.Append("collapse: true,\r\n");
			advancedToolbar.Append("titlebar: '" + EncodeJsString(title) + "',\r\n");
			advancedToolbar.Append("draggable: false,\r\n");
			advancedToolbar.Append("buttonType: 'advanced',\r\n");
			advancedToolbar.Append("buttons: [\r\n");
			advancedToolbar.Append("    { group: 'fontstyle', label: 'Font Name and Size',\r\n");
			advancedToolbar.Append("        buttons: [\r\n");
			advancedToolbar.Append("            { type: 'select', label: 'Arial', value: 'fontname', disabled: true,\r\n");
			advancedToolbar.Append("                menu: [\r\n");
			advancedToolbar.Append("                    { text: 'Arial', checked: true },\r\n");
			advancedToolbar.Append("                    { text: 'Arial Black' },\r\n");
			advancedToolbar.Append("                    { text: 'Comic Sans MS' },\r\n");
			advancedToolbar.Append("                    { text: 'Courier New' },\r\n");
			advancedToolbar.Append("                    { text: 'Lucida Console' },\r\n");
			advancedToolbar.Append("                    { text: 'Tahoma' },\r\n");
			advancedToolbar.Append("                    { text: 'Times New Roman' },\r\n");
			advancedToolbar.Append("                    { text: 'Trebuchet MS' },\r\n");
			advancedToolbar.Append("                    { text: 'Verdana' }\r\n");
			advancedToolbar.Append("                ]\r\n");
			advancedToolbar.Append("            },\r\n");
			advancedToolbar.Append("            { type: 'spin', label: '13', value: 'fontsize', range: [ 9, 75 ], disabled: true }\r\n");
			advancedToolbar.Append("        ]\r\n");
			advancedToolbar.Append("    },\r\n");
			advancedToolbar.Append("    { type: 'separator' },\r\n");
			advancedToolbar.Append("    { group: 'textstyle', label: 'Font Style',\r\n");
			advancedToolbar.Append("        buttons: [\r\n");
			advancedToolbar.Append("            { type: 'push', label: 'Bold CTRL + SHIFT + B', value: 'bold' },\r\n");
			advancedToolbar.Append("            { type: 'push', label: 'Italic CTRL + SHIFT + I', value: 'italic' },\r\n");
			advancedToolbar.Append("            { type: 'push', label: 'Underline CTRL + SHIFT + U', value: 'underline' },\r\n");
			advancedToolbar.Append("            { type: 'separator' },\r\n");
			advancedToolbar.Append("            { type: 'push', label: 'Subscript', value: 'subscript', disabled: true },\r\n");
			advancedToolbar.Append("            { type: 'push', label: 'Superscript', value: 'superscript', disabled: true },\r\n");
			advancedToolbar.Append("            { type: 'separator' },\r\n");
			advancedToolbar.Append("            { type: 'color', label: 'Font Color', value: 'forecolor', disabled: true },\r\n");
			advancedToolbar.Append("            { type: 'color', label: 'Background Color', value: 'backcolor', disabled: true },\r\n");
			advancedToolbar.Append("            { type: 'separator' },\r\n");
			advancedToolbar.Append("            { type: 'push', label: 'Remove Formatting', value: 'removeformat', disabled: true },\r\n");
			advancedToolbar.Append("            { type: 'push', label: 'Show/Hide Hidden Elements', value: 'hiddenelements' }\r\n");
			advancedToolbar.Append("        ]\r\n");
			advancedToolbar.Append("    },\r\n");
			advancedToolbar.Append("    { type: 'separator' },\r\n");
			advancedToolbar.Append("    { group: 'alignment', label: 'Alignment',\r\n");
			advancedToolbar.Append("        buttons: [\r\n");
			advancedToolbar.Append("            { type: 'push', label: 'Align Left CTRL + SHIFT + [', value: 'justifyleft' },\r\n");
			advancedToolbar.Append("            { type: 'push', label: 'Align Center CTRL + SHIFT + |', value: 'justifycenter' },\r\n");
			advancedToolbar.Append("            { type: 'push', label: 'Align Right CTRL + SHIFT + ]', value: 'justifyright' },\r\n");
			advancedToolbar.Append("            { type: 'push', label: 'Justify', value: 'justifyfull' }\r\n");
			advancedToolbar.Append("        ]\r\n");
			advancedToolbar.Append("    },\r\n");
			advancedToolbar.Append("    { type: 'separator' },\r\n");
			advancedToolbar.Append("    { group: 'parastyle', label: 'Paragraph Style',\r\n");
			advancedToolbar.Append("        buttons: [\r\n");
			advancedToolbar.Append("        { type: 'select', label: 'Normal', value: 'heading', disabled: true,\r\n");
			advancedToolbar.Append("            menu: [\r\n");
			advancedToolbar.Append("                { text: 'Normal', value: 'none', checked: true },\r\n");
			advancedToolbar.Append("                { text: 'Header 1', value: 'h1' },\r\n");
			advancedToolbar.Append("                { text: 'Header 2', value: 'h2' },\r\n");
			advancedToolbar.Append("                { text: 'Header 3', value: 'h3' },\r\n");
			advancedToolbar.Append("                { text: 'Header 4', value: 'h4' },\r\n");
			advancedToolbar.Append("                { text: 'Header 5', value: 'h5' },\r\n");
			advancedToolbar.Append("                { text: 'Header 6', value: 'h6' }\r\n");
			advancedToolbar.Append("            ]\r\n");
			advancedToolbar.Append("        }\r\n");
			advancedToolbar.Append("        ]\r\n");
			advancedToolbar.Append("    },\r\n");
			advancedToolbar.Append("    { type: 'separator' },\r\n");
			advancedToolbar.Append("    { group: 'indentlist', label: 'Indent',\r\n");
			advancedToolbar.Append("        buttons: [\r\n");
			advancedToolbar.Append("            { type: 'push', label: 'Indent', value: 'indent', disabled: true },\r\n");
			advancedToolbar.Append("            { type: 'push', label: 'Outdent', value: 'outdent', disabled: true },\r\n");
			advancedToolbar.Append("            { type: 'push', label: 'Create an Unordered List', value: 'insertunorderedlist' },\r\n");
			advancedToolbar.Append("            { type: 'push', label: 'Create an Ordered List', value: 'insertorderedlist' }\r\n");
			advancedToolbar.Append("        ]\r\n");
			advancedToolbar.Append("    },\r\n");
			advancedToolbar.Append("    { type: 'separator' },\r\n");
			advancedToolbar.Append("    { group: 'insertitem', label: 'Insert Item',\r\n");
			advancedToolbar.Append("        buttons: [\r\n");
			advancedToolbar.Append("            { type: 'push', label: 'HTML Link CTRL + SHIFT + L', value: 'createlink', disabled: true },\r\n");
			advancedToolbar.Append("            { type: 'push', label: 'Insert Image', value: 'insertimage' }\r\n");
			advancedToolbar.Append("        ]\r\n");
			advancedToolbar.Append("    }\r\n");
			advancedToolbar.Append("]\r\n");
			// The path is CSS-escaped and then quoted, so quotes and parentheses in it cannot end
			// the url( ) value.
			string iconUrl = "'" + EncodeCssString(imagePath + "/html_editor.gif") + "'";
			StringBuilder markup = new StringBuilder();
			markup.Append("<style type='text/css'>\r\n");
			// YUI gives a toolbar button the class "yui-toolbar-<value>". This selector only
			// matches while the code button's value stays "<id>code", as set in codeConfig below.
			markup.Append(".yui-skin-sam .yui-toolbar-container .yui-toolbar-" + id + "code span.yui-toolbar-icon {\r\n");
			markup.Append("    background-image: url( " + iconUrl + " );\r\n");
			markup.Append("    background-position: 0 1px;\r\n");
			markup.Append("    left: 5px;\r\n");
			markup.Append("}\r\n");
			markup.Append(".yui-skin-sam .yui-toolbar-container .yui-button-" + id + "code-selected span.yui-toolbar-icon {\r\n");
			markup.Append("    background-image: url( " + iconUrl + " );\r\n");
			markup.Append("    background-position: 0 1px;\r\n");
			markup.Append("    left: 5px;\r\n");
			markup.Append("}\r\n");
			// The class names tied to the id let several editors on one page hide their own
			// textarea and iframe without affecting each other.
			markup.Append("." + id + "-hidden {\r\n");
			markup.Append("        visibility: hidden;\r\n");
			markup.Append("        top: -9999px;\r\n");
			markup.Append("        left: -9999px;\r\n");
			markup.Append("        position: absolute;\r\n");
			markup.Append("    }\r\n");
			markup.Append("textarea {\r\n");
			markup.Append("        border: 0;\r\n");
			markup.Append("        margin: 0;\r\n");
			markup.Append("        padding: 0;\r\n");
			markup.Append("    }\r\n");
			markup.Append("</style>\r\n");
			markup.Append("<div class='yui-skin-sam'>\r\n");
			markup.Append("<textarea id='" + id + "' name='" + id + "' rows='20' cols='75'>\r\n");
			// HTML-encoding the starting content keeps text such as "</textarea>" from closing the
			// element early.
			markup.Append(WebUtility.HtmlEncode(content) + "\r\n");
			markup.Append("</textarea>\r\n");
			markup.Append("</div>\r\n");
			markup.Append("<script>\r\n");
			// The variable is declared at page scope, outside the function below, so other script
			// on the page can reach the editor by its jsName.
			markup.Append("var " + jsName + " = '';\r\n");
			markup.Append("(function() {\r\n");
			markup.Append("    var Dom = YAHOO.util.Dom,\r\n");
			markup.Append("        Event = YAHOO.util.Event;\r\n");
			// The code-view state is kept per id, so each editor toggles on its own.
			markup.Append("var " + id + "state = 'off';\r\n");
			markup.Append("    var " + jsName + "Config = {\r\n");
			markup.Append("        height: '" + EncodeJsString(height) + "',\r\n");
			markup.Append("        width: '" + EncodeJsString(width) + "',\r\n");
			markup.Append("        animate: true,\r\n");
			markup.Append("        dompath: true,\r\n");
			markup.Append("        focusAtStart: true,\r\n");
			markup.Append("        autoHeight: true,\r\n");
			markup.Append("toolbar: {\r\n");
			// Only "advanced", in any letter case, picks the advanced toolbar; any other type gets
			// the simple one.
			if (type.ToLower().Equals("advanced"))
			{
				markup.Append(advancedToolbar);
			}
			else
			{
				markup.Append(simpleToolbar);
			}
			markup.Append("}\r\n");
			markup.Append("};\r\n");
			// Only "simple" creates a SimpleEditor. Any other value, such as "advanced" or an
			// unknown word, creates the full Editor. An unknown type therefore pairs the full
			// Editor with the simple toolbar.
			if (type.ToLower().Equals("simple"))
			{
				markup.Append(jsName + " = new YAHOO.widget.SimpleEditor('" + id + "'," + jsName + "Config);\r\n");
			}
			else
			{
				markup.Append(jsName + " = new YAHOO.widget.Editor('" + id + "', " + jsName + "Config);\r\n");
			}
			markup.Append(jsName + "._defaultToolbar.buttonType = 'advanced';\r\n");
			markup.Append(jsName + ".on('toolbarLoaded', function() {\r\n");
			markup.Append("    var codeConfig = {\r\n");
			markup.Append("        type: 'push', label: 'Edit HTML Code', value: '" + id + "code'\r\n");
			markup.Append("    };\r\n");
			// The default "true" shows the code button. Only the text "true", in any case, enables
			// it, but the click handler below is still wired either way.
			if (codeView.ToLower().Equals("true"))
			{
				markup.Append("this.toolbar.addButtonToGroup(codeConfig, 'insertitem');\r\n");
			}
			// The event name is the button value plus "Click", so it must change together with
			// codeConfig's value.
			markup.Append("this.toolbar.on('" + id + "codeClick', function() {\r\n");
			markup.Append("            var ta = this.get('element'),\r\n");
			markup.Append("                iframe = this.get('iframe').get('element');\r\n");
			markup.Append("            if (" + id + "state == 'on') {\r\n");
			markup.Append("                " + id + "state = 'off';\r\n");
			markup.Append("                this.toolbar.set('disabled', false);\r\n");
			markup.Append("                this.setEditorHTML(ta.value);\r\n");
			markup.Append("                if (!this.browser.ie) {\r\n");
			markup.Append("                    this._setDesignMode('on');\r\n");
			markup.Append("                }\r\n");
			markup.Append("                Dom.removeClass(iframe, '" + id + "-hidden');\r\n");
			markup.Append("                Dom.addClass(ta, '" + id + "-hidden');\r\n");
			markup.Append("                this.show();\r\n");
			markup.Append("                this._focusWindow();\r\n");
			markup.Append("            } else {\r\n");
			markup.Append("                " + id + "state = 'on';\r\n");
			markup.Append("                this.cleanHTML();\r\n");
			markup.Append("                Dom.addClass(iframe, '" + id + "-hidden');\r\n");
			markup.Append("                Dom.removeClass(ta, '" + id + "-hidden');\r\n");
			markup.Append("                this.toolbar.set('disabled', true);\r\n");
			markup.Append("                this.toolbar.getButtonByValue('" + id + "code').set('disabled', false);\r\n");
			markup.Append("                this.toolbar.selectButton('" + id + "code');\r\n");
			markup.Append("                this.dompath.innerHTML = 'Editing HTML Code';\r\n");
			markup.Append("                this.hide();\r\n");
			markup.Append("            }\r\n");
			markup.Append("            return false;\r\n");
			markup.Append("        }, this, true);\r\n");
			markup.Append("        this.on('cleanHTML', function(ev) {\r\n");
			markup.Append("            this.get('element').value = ev.html;\r\n");
			markup.Append("        }, this, true);\r\n");
			// After rendering, the original textarea is moved into the editor wrapper and hidden
			// with the id's class. The code view then shows it by removing that class.
			markup.Append("        this.on('afterRender', function() {\r\n");
			markup.Append("            var wrapper = this.get('editor_wrapper');\r\n");
			markup.Append("            wrapper.appendChild(this.get('element'));\r\n");
			markup.Append("            this.setStyle('width', '100%');\r\n");
			markup.Append("            this.setStyle('height', '100%');\r\n");
			markup.Append("            this.setStyle('visibility', '');\r\n");
			markup.Append("            this.setStyle('top', '');\r\n");
			markup.Append("            this.setStyle('left', '');\r\n");
			markup.Append("            this.setStyle('position', '');\r\n");
			markup.Append("            this.addClass('" + id + "-hidden');\r\n");
			markup.Append("        }, this, true);\r\n");
			markup.Append("    }, " + jsName + ", true);\r\n");
			markup.Append("   " + jsName + ".render();\r\n");
			markup.Append("})();\r\n");
			markup.Append("</script>\r\n");
			// The YUI resource tags come first so the YUI objects exist before the inline script
			// runs.
			return html + markup.ToString();
		}
		private static bool IsElementId(string value)
		{
			foreach (char c in value)
			{
				if (!char.IsLetterOrDigit(c) && c != '_' && c != '$')
				{
					return false;
				}
			}
			return true;
		}
		private static string EncodeJsString(string value)
		{
			if (value == null)
			{
				return "";
			}
			StringBuilder sb = new StringBuilder(value.Length);
			foreach (char c in value)
			{
				if (c < 0x20 || c == '\\' || c == '\'' || c == '"' || c == '<' || c == '>' || c == '&' || c == '\u2028' || c == '\u2029')
				{
					sb.Append("\\u").Append(((int)c).ToString("x4"));
				}
				else
				{
					sb.Append(c);
				}
			}
			return sb.ToString();
		}
		/// <summary>
		/// Escapes text for a quoted CSS string as backslash, hex code and a space, for example "("
		/// becomes "\28 ". The trailing space ends the escape, so a following hex digit is not read
		/// as part of it.
		/// </summary>
		private static string EncodeCssString(string value)
		{
			if (value == null)
			{
				return "";
			}
			StringBuilder sb = new StringBuilder(value.Length);
			foreach (char c in value)
			{
				if (c < 0x20 || c == '\\' || c == '\'' || c == '"' || c == '<' || c == '>' || c == '&' || c == '(' || c == ')' || c == '{' || c == '}' || c == 0x7f)
				{
					sb.Append('\\').Append(((int)c).ToString("x")).Append(' ');
				}
				else
				{
					sb.Append(c);
				}
			}
			return sb.ToString();
		}
	}
}
