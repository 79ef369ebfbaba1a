/*
 * Builds an HTML fragment for a text field with a YUI calendar pop-up. Info returns a markup
 * string that describes the formatter's inputs. Format reads positional arguments, normalises the
 * optional start date, then joins resource tags, a style block, an onDOMReady script and the field
 * markup. Every selector, script variable and element id starts with the supplied id, so pickers
 * with different ids keep their state, elements and most rules apart on one page. The script
 * builds the dialog and calendar only on the first button click and writes each chosen date back
 * into the text input.
 */
using System;
using System.Net;

namespace SqlFunctions
{
    /// <summary>
    /// YuiDatePicker formatter renders a YUI date picker element
    /// together with the resources it needs.
    /// </summary>
    internal class YuiDatePickerFormatter : RssFormatterBase
    {
        #region Formatter Info Metadata

        /// <summary>
        /// Describes the formatter and its input parameters.
        /// </summary>
        /// <returns></returns>
        public string Info()
        {
            // The title shows the call syntax, with id required and four optional inputs in the
            // same order that Format reads them from args.
            var info = "<mirorel:info title='[rss:attr | yuidatepicker(id[, label][, startdate][, callback][, imgpath])]' desc='Creates a date picker UI element.'>";
            info += "<ns prefix=HTML             name=http://www.melmetro.com/formatters/html />";
            // Only id is marked required, and Format enforces this only by throwing when args is
            // empty.
            info += "<input name='id' desc='Unique Id for the date picker element.' required='true' default=''/>";
            info += "<input name='label' desc='The optional label of the date picker element.' default=''/>";
            info += "<input name='startdate' desc='The optional initial date value.' default=''/>";
            info += "<input name='callback' desc='The optional name of the JavaScript function to call after the date is selected.' default=''/>";
            // This default matches the initial imgpath in Format, so an omitted path gives the
            // image source "./calendar.png".
            info += "<input name='imgpath' desc='The optional image path of the date picker.' default='.'/>";
            info += "<output desc='YUI date picker UI element.'/>";
            info += "</mirorel:info>";
            return info;
        }

        #endregion Formatter Info Metadata

        #region Show contents from datasource

        /// <summary>
        /// Renders the date picker HTML element and its scripts.
        /// </summary>
        /// <param name="values">The value being formatted.</param>
        /// <param name="args">Input preset from metadata. The first is always the id, followed by each declared input option in order.</param>
        /// <returns></returns>
        public string Format(String[] values, String[] args)
        {
            // These defaults stay in force when args is too short to reach a position or, for
            // label, startdate and callback, when that entry is null or empty.
            String id = "";
            string label = "";
            string startdate = "";
            string callback = "";
            string imgpath = ".";
            string imageSrc = null;
            #region Check Input Parameters
            // The id is the one mandatory positional argument, and everything generated below is
            // keyed on it.
            if (args.Length < 1)
            {
                throw new NamedException(Utilities.GetTypeName(this), "YuiDatePicker Formatter requires an Id parameter.");
            }
            // The id is used exactly as given, with no emptiness check, so an empty id yields
            // element ids such as "date", "show" and "cal".
            if (args.Length > 0) { id = args[0]; }
            // Each optional read checks the array length before indexing, so a short args array
            // falls back to defaults instead of going out of range.
            if (!(args.Length <= 1) && !Utilities.IsNullOrEmpty(args[1])) { label = args[1]; }
            // A supplied start date is parsed and rewritten with a pattern that asks for two-digit
            // month and day and a four-digit year, separated by literal slashes.
            if ((!(args.Length <= 2) && !Utilities.IsNullOrEmpty(args[2])))
            {
                startdate = args[2];
                // Any failure from parsing or reformatting is replaced by a NamedException that
                // carries the raw start date text.
                try
                {
                    var startdateDateTime = Utilities.ParseDate(startdate);
                    startdate = Utilities.FormatDate(startdateDateTime, "MM'/'dd'/'yyyy");
                }
                catch (Exception)
                { throw new NamedException(Utilities.GetTypeName(this), "YuiDatePicker date parameter is incorrect " + startdate); }
            }
            // The callback is a JavaScript function name, later emitted as a call with no
            // arguments.
            if (!(args.Length <= 3) && !Utilities.IsNullOrEmpty(args[3])) { callback = args[3]; }
            // Unlike the other options, imgpath is not checked for emptiness; "img" gives
            // "img/calendar.png", while an empty fifth argument gives "/calendar.png".
            if (args.Length > 4) { imgpath = args[4]; }
            imageSrc = imgpath + "/calendar.png";
            #endregion Check Input Parameters
            // The resource tags come before all generated output in this order: CSS, then YUI
            // scripts, then jQuery, then clearBody. The script below depends on the YUI widgets
            // and on jQuery's $.
            var externalResources = "";
            //Required CSS
            externalResources += YuiResources.BuildResourceTags("/build/fonts/fonts-min.css,/build/button/assets/skins/sam/button.css,/build/container/assets/skins/sam/container.css,/build/calendar/assets/skins/sam/calendar.css", "css");
            //Required JS
            externalResources += YuiResources.BuildResourceTags("/build/yahoo-dom-event/yahoo-dom-event.js,/build/dragdrop/dragdrop-min.js,/build/element/element-min.js,/build/button/button-min.js,/build/container/container-min.js,/build/calendar/calendar-min.js", "javascript");
            //Required JavaScript framework library
            externalResources += YuiResources.BuildResourceTags("jquery", "jquery");
            //Required JavaScript resources
            externalResources += YuiResources.BuildResourceTags("clearBody", "clearBody");

            // The id-scoped selectors below target the dialog element id + "container" and the
            // calendar div id + "cal", both created by the script.
            var output = new TextBuilder();
            //Stylesheet, Datepicker css
            output.TO("<style type='text/css'>\r\n");
            output.TO("/* Clear calendar's float, using dialog inbuilt form element */\r\n");
            output.TO("#" + id + "container .bd form {\r\n");
            output.TO("  clear:left;\r\n");
            output.TO("}\r\n");
            output.TO("/* Have calendar squeeze upto bd bounding box */\r\n");
            output.TO("#" + id + "container .bd {\r\n");
            output.TO("    padding:0;\r\n");
            output.TO("}");
            output.TO("#" + id + "container .hd {\r\n");
            output.TO("    text-align:left;\r\n");
            output.TO("}\r\n");
            output.TO("/* Center buttons in the footer */\r\n");
            output.TO("#" + id + "container .ft .button-group {\r\n");
            output.TO("    text-align:center;\r\n");
            output.TO("}\r\n");
            output.TO("/* Prevent border-collapse:collapse from bleeding through in IE6, IE7 */\r\n");
            // This rule targets the wrapper id that the container library derives from the dialog
            // id, and the star-prefixed property reaches only old Internet Explorer parsers.
            output.TO("#" + id + "container_c.yui-overlay-hidden table {\r\n");
            output.TO("    *display:none;\r\n");
            output.TO("}\r\n");
            output.TO("/* Remove calendar's border and set padding in ems instead of px, so we can specify an width in ems for the container */\r\n");
            output.TO("#" + id + "cal {\r\n");
            output.TO("    border:none;\r\n");
            output.TO("    padding:1em;\r\n");
            output.TO("}\r\n");
            output.TO("/* Datefield look/feel */\r\n");
            // The .datefield rules are not scoped by id, so every picker on a page emits the same
            // copies of them.
            output.TO(".datefield {\r\n");
            output.TO("    position:relative;\r\n");
            output.TO("    left:10px;\r\n");
            output.TO("    white-space:nowrap;\r\n");
            output.TO("    padding:5px;\r\n");
            output.TO("}\r\n");
            output.TO(".datefield input,\r\n");
            output.TO(".datefield button,\r\n");
            output.TO(".datefield label  {\r\n");
            output.TO("    vertical-align:middle;\r\n");
            output.TO("}\r\n");
            output.TO(".datefield label  {\r\n");
            output.TO("    font-weight:bold;\r\n");
            output.TO("}\r\n");
            output.TO(".datefield button  {\r\n");
            output.TO("");
            output.TO("    margin-left:2px;\r\n");
            output.TO("}\r\n");
            output.TO(".datefield button img {\r\n");
            output.TO("    padding:0;\r\n");
            output.TO("    margin:0;\r\n");
            output.TO("    vertical-align:middle;\r\n");
            output.TO("}\r\n");
            output.TO("</style>\r\n");

            output.TO("<script type='text/javascript'>\r\n");
            // The page-level variable id + "State" starts as 'set' only when a start date was
            // given. The select handler later switches it to 'set', so other page scripts, such as
            // the callback, can tell whether a date exists.
            if (startdate!="" && startdate!=null)
            {
                output.TO("var " + id + "State = 'set';\r\n");
            }
            else
            {
                output.TO("var " + id + "State = 'unset';\r\n");
            }
            // The wiring waits for DOM ready because it looks up the button id + "show", which the
            // markup emits after this script.
            output.TO("YAHOO.util.Event.onDOMReady(function(){\r\n");
            //DatePicker     
            output.TO("    var Event = YAHOO.util.Event,\r\n");
            output.TO("        Dom = YAHOO.util.Dom,\r\n");
            output.TO("        " + id + "dialog,\r\n");
            output.TO("        " + id + "calendar;\r\n");
            output.TO("    var " + id + "showBtn = Dom.get('" + id + "show');\r\n");
            output.TO("    Event.on(" + id + "showBtn, 'click', function() {\r\n");
            output.TO("       // Lazy Dialog Creation - Wait to create the Dialog, and setup document click listeners, until the first time the button is clicked.\r\n");
            // The dialog and its document click listener are created once. The listener hides the
            // dialog for clicks outside both the dialog and the button, and the button is excluded
            // so that the click that opens the dialog does not close it at once.
            output.TO("       if (!" + id + "dialog) {\r\n");
            output.TO("           // Hide Calendar if we click anywhere in the document other than the calendar\r\n");
            output.TO("           Event.on(document, 'click', function(e) {\r\n");
            output.TO("               var " + id + "el = Event.getTarget(e);\r\n");
            output.TO("               var " + id + "dialogEl = " + id + "dialog.element;\r\n");
            output.TO("               if (" + id + "el != " + id + "dialogEl && !Dom.isAncestor(" + id + "dialogEl, " + id + "el) && " + id + "el != " + id + "showBtn && !Dom.isAncestor(" + id + "showBtn, " + id + "el)) {\r\n");
            output.TO("                   " + id + "dialog.hide();\r\n");
            output.TO("               }\r\n");
            output.TO("           });\r\n");
            // Reset only moves the displayed month to the first selected date, or to today. It
            // does not clear the selection.
            output.TO("           function " + id + "resetHandler() {\r\n");
            output.TO("               // Reset the current calendar page to the select date, or\r\n");
            output.TO("               // to today if nothing is selected.\r\n");
            output.TO("               var " + id + "selDates = " + id + "calendar.getSelectedDates();\r\n");
            output.TO("               var " + id + "resetDate;\r\n");
            output.TO("               if (" + id + "selDates.length > 0) {\r\n");
            output.TO("                   " + id + "resetDate = " + id + "selDates[0];\r\n");
            output.TO("               } else {\r\n");
            output.TO("                   " + id + "resetDate = " + id + "calendar.today;\r\n");
            output.TO("               }\r\n");
            output.TO("              " + id + "calendar.cfg.setProperty('pagedate', " + id + "resetDate);\r\n");
            output.TO("              " + id + "calendar.render();\r\n");
            output.TO("           }\r\n");
            output.TO("            function " + id + "closeHandler() {\r\n");
            output.TO("                " + id + "dialog.hide();\r\n");
            output.TO("            }\r\n");
            // The context setting aligns the dialog's top-left corner with the bottom-left corner
            // of the show button.
            output.TO("            " + id + "dialog = new YAHOO.widget.Dialog('" + id + "container', {\r\n");
            output.TO("                    visible:false,\r\n");
            output.TO("                    context:['" + id + "show', 'tl', 'bl'],\r\n");
            output.TO("                    buttons:[ {text:'Reset', handler: " + id + "resetHandler, isDefault:true}, {text:'Close', handler: " + id + "closeHandler}],\r\n");
            output.TO("                    draggable:false,\r\n");
            output.TO("                    close:true\r\n");
            output.TO("                });\r\n");
            output.TO(id + "dialog.setHeader('Pick A Date');\r\n");
            // The dialog body holds the id + "cal" div, and the calendar built below needs it. The
            // dialog is therefore rendered into document.body before the calendar is constructed.
            output.TO(id + "dialog.setBody('<div id=\"" + id + "cal\"></div>');\r\n");
            output.TO(id + "dialog.render(document.body);\r\n");
            output.TO("                " + id + "dialog.showEvent.subscribe(function() {\r\n");
            output.TO("                    if (YAHOO.env.ua.ie) {\r\n");
            output.TO("                        // Since we're hiding the table using yui-overlay-hidden, we\r\n");
            output.TO("                        // want to let the dialog know that the content size has changed, when\r\n");
            output.TO("                        // shown\r\n");
            output.TO("                        " + id + "dialog.fireEvent('changeContent');\r\n");
            output.TO("                    }\r\n");
            output.TO("                });\r\n");
            output.TO("            }\r\n");
            output.TO("            // Lazy Calendar Creation - Wait to create the Calendar until the first time the button is clicked.\r\n");
            // The calendar is also created only once, and only after the dialog already exists.
            output.TO("            if (!" + id + "calendar) {\r\n");
            output.TO("                " + id + "calendar = new YAHOO.widget.Calendar('" + id + "cal', {\r\n");
            output.TO("                    iframe:false,          // Turn iframe off, since container has iframe support.\r\n");
            output.TO("                    hide_blank_weeks:true  // Enable, to demonstrate how we handle changing height, using changeContent\r\n");
            output.TO("                });\r\n");
            output.TO("                " + id + "calendar.render();\r\n");
            output.TO("                " + id + "calendar.selectEvent.subscribe(function(p_sType, p_aArgs) {\r\n");
            output.TO("                    " + id + "State = 'set';\r\n");
            output.TO("                        var aDate, nMonth, nDay, nYear;\r\n");
            output.TO("                        if (p_aArgs) {\r\n");
            // The first selected date arrives as [year, month, day] and goes into the input as
            // month/day/year without padding. Month 3 and day 5 give "3/5/" followed by the year,
            // while a reformatted start date looks like "03/05/" followed by the year.
            output.TO("                            aDate = p_aArgs[0][0];\r\n");
            output.TO("                            nMonth = aDate[1];\r\n");
            output.TO("                            nDay = aDate[2];\r\n");
            output.TO("                            nYear = aDate[0];\r\n");
            output.TO("                            //tButton.set('label', (nMonth + '/' + nDay + '/' + nYear));\r\n");
            output.TO("                            // Sync the Calendar instance's selected date with the date form fields\r\n");
            output.TO("                           // Dom.get('" + id + "date').value = nMonth + '/' + nDay + '/' + nYear;\r\n");
            output.TO("                            $('#" + id + "date').val(nMonth + '/' + nDay + '/' + nYear);\r\n");
            output.TO("                            " + id + "State = 'set';\r\n");
            output.TO("                        }\r\n");
            output.TO("                    " + id + "dialog.hide();\r\n");
            // The callback call is inserted inside the select handler after the dialog hides, so
            // it runs once per selection. It is emitted only when a callback name was given.
            if (!Utilities.IsNullOrEmpty(callback)) { output.TO("" + callback + "();\r\n"); }
            output.TO("                });\r\n");
            // Each re-render signals changeContent so that the container can redraw around the
            // calendar's new height.
            output.TO("                " + id + "calendar.renderEvent.subscribe(function() {\r\n");
            output.TO("                    // Tell Dialog it's contents have changed, which allows\r\n");
            output.TO("                    // container to redraw the underlay (for IE6/Safari2)\r\n");
            output.TO("                    " + id + "dialog.fireEvent('changeContent');\r\n");
            output.TO("                });\r\n");
            output.TO("            }\r\n");
            // On every click, including later ones, the calendar pages to the selected date before
            // the dialog is shown.
            output.TO("            var " + id + "seldate = " + id + "calendar.getSelectedDates();\r\n");
            output.TO("            if (" + id + "seldate.length > 0) {\r\n");
            output.TO("                // Set the pagedate to show the selected date if it exists\r\n");
            output.TO("                " + id + "calendar.cfg.setProperty('pagedate', " + id + "seldate[0]);\r\n");
            output.TO("                " + id + "calendar.render();\r\n");
            output.TO("            }\r\n");
            output.TO("            " + id + "dialog.show();\r\n");
            output.TO("        });\r\n");
            output.TO("    });\r\n");
            output.TO("</script>\r\n");
            //DatePicker Wireframe
            output.TO("<div class='" + id + "box'>\r\n");
            output.TO("   <div class='datefield'>\r\n");
            // Only the label is HTML-encoded. The input's id and name are both id + "date", which
            // the select handler targets, and its initial value is the reformatted start date or
            // an empty string.
            output.TO("      <label for='" + id + "date'>" + WebUtility.HtmlEncode(label) + " </label><input type='text' id='" + id + "date' name='" + id + "date' value='" + startdate + "' />\r\n");
            output.TO("\t\t\t\t\t\t<button class='" + id + "button' type='button' id='" + id + "show' title='Show Calendar'>\r\n");
            // The image source is HTML-encoded, and the image has fixed dimensions.
            output.TO("\t\t\t\t\t\t\t<img src='" + WebUtility.HtmlEncode(imageSrc) + "' width='25' height='19' alt='Calendar' >\r\n");
            output.TO("\t\t\t\t\t\t</button>\r\n");
            output.TO("   </div>\r\n");
            output.TO("</div>\r\n");
            // The resource tags are placed ahead of the style, script and markup, so they load
            // before the picker's own elements.
            var primer = externalResources + output.ToString();
            return primer;
        }
        #endregion Show contents from datasource

    }
}
