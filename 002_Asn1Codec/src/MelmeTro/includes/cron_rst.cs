/*
 * Renders a reusable cron schedule editor. Exec first splits the incoming cron.expression into
 * type, expression, minute, hour, day-of-month and day-of-week values, and fills defaults for the
 * label, field name, type list and flags. It then writes HTML selects and buttons, using the
 * static Write* callbacks to emit each option and mark the current one, and ends with a script.
 * That script rebuilds a cron expression in the browser from whichever controls the chosen type
 * shows. The values parsed at the start are embedded in the script as the saved state, which form
 * reset restores and a successful submit replaces.
 */
using System;
using Asn1Codec;

namespace MelmeTro.includes
{
	internal sealed partial class cron_rst : KeywordBase, IMirorelPage
	{
		/// <summary>
		/// This field and the four after it hold callbacks that are built on first use and then
		/// reused; each one renders a single option or button during an EnumKeyword pass.
		/// </summary>
		private static ContextAction typeOptionAction;

		private static ContextAction minuteOptionAction;

		private static ContextAction domOptionAction;

		private static ContextAction dowButtonAction;

		private static ContextAction minutelyOptionAction;

		public cron_rst() : base(null, null, null, "*")
		{
		}

		protected internal override void Exec(RequestContext ctx)
		{
			WebContext miroRel = ContextHolder.GetMIROREL();
			if (miroRel != null && ctx.output.V.E() <= 1)
			{
				ResponseWriter response = miroRel.GetResponse();
				response.AddHeader("X-Frame-Options", "SAMEORIGIN");
			}
			OutputStream textWriter = null;
			try
			{
				// Output is redirected into a fresh ContextState, read back through StringUtil.cH,
				// and the result is copied into the cron scope; the finally block puts the
				// caller's buffer back so later output still reaches the page even if the copy
				// throws.
				ContextState textWriter2 = new ContextState();
				textWriter = ctx.GetBuffer();
				ctx.SetBuffer(textWriter2);
				string text = StringUtil.cH(textWriter2.O());
				SetElement.ApplyTo(new SetCopyElement("cron", null, text, null, null), ctx);
			}
			finally
			{
				ctx.SetBuffer(textWriter);
			}
			// ParseCronExpr reads the original cron.expression here, before the line below
			// overwrites cron.expression with a value from the parsed fields, so this line has to
			// stay first; def supplies a value when cron.expression is unset.
			SetElement.ApplyTo(new SetElement(null, "cron.fields", "[ParseCronExpr('[cron.expression | def]')]", null, null), ctx);
			// The '|'-separated fields are taken by position: 1 is the type, 2 the expression, 3
			// the minute, 4 the hour, 5 the day of month and 6 the day of week. The later selects,
			// buttons and saved script values all read these names.
			SetElement.ApplyTo(new SetElement(null, "cron.type", "[cron.fields | split('|',1)]", null, null), ctx);
			SetElement.ApplyTo(new SetElement(null, "cron.expression", "[cron.fields | split('|',2)]", null, null), ctx);
			SetElement.ApplyTo(new SetElement(null, "cron.minute", "[cron.fields | split('|',3)]", null, null), ctx);
			SetElement.ApplyTo(new SetElement(null, "cron.hour", "[cron.fields | split('|',4)]", null, null), ctx);
			SetElement.ApplyTo(new SetElement(null, "cron.dom", "[cron.fields | split('|',5)]", null, null), ctx);
			SetElement.ApplyTo(new SetElement(null, "cron.dow", "[cron.fields | split('|',6)]", null, null), ctx);
			SetElement.ApplyTo(new SetElement(null, "cron.label", "[cron.label | def('Receive Interval')]", null, null), ctx);
			SetElement.ApplyTo(new SetElement(null, "cron.fieldName", "[cron.fieldName | def('receiveinterval')]", null, null), ctx);
			// The default type list matches the type names the script handles (hourly, daily,
			// weekly, monthly, minute) plus Advanced, which only reveals the raw expression field;
			// each entry also becomes the rs-cron-<lowercased name> class that the script
			// un-hides.
			SetElement.ApplyTo(new SetElement(null, "cron.typeslist", "[cron.typeslist | def('Hourly,Daily,Weekly,Monthly,Minute,Advanced')]", null, null), ctx);
			// Both flags are normalised to the literal words true or false because they are
			// printed unquoted into the script as JavaScript booleans.
			SetElement.ApplyTo(new SetElement(null, "cron.minutesSkip", "[cron.minutesSkip | iftrue('true','false')]", null, null), ctx);
			SetElement.ApplyTo(new SetElement(null, "cron.minuteWithCron", "[cron.minuteWithCron | iftrue('true','false')]", null, null), ctx);
			SetElement.ApplyTo(new SetElement(null, "page.labelclass", "[page.labelclass | def('col-sm-3 control-label')]", null, null), ctx);
			PrintTagHandler.WriteOutput(new PrintTagHandler("\r\n\r\n<style type=\"text/css\">\r\n  #cronSetting { margin-bottom: 0; }\r\n  .rs-cron-container { margin-bottom: 14px; }\r\n  #CronTimePicker {\r\n    cursor: pointer;\r\n    background-color: white;\r\n  }\r\n</style>\r\n<div id=\"cronSetting\" class=\"form-group\">\r\n  <div class=\"clearfix rs-cron-container\">\r\n    <label class=\"[page.labelclass]\">[cron.label]:</label>\r\n    <div class=\"col-sm-2\">\r\n      <select id=\"CronType\" class=\"form-control mirorel-form-nosubmit\" value=\"\">", false, false), ctx);
			if (typeOptionAction == null)
			{
				typeOptionAction = new ContextAction(WriteTypeOption);
			}
			// Splits cron.typeslist on commas and calls WriteTypeOption once per entry, with the
			// entry available as _value.
			EnumKeyword.Enumerate(new EnumKeyword(null, null, null, ",", null, null, "[cron.typeslist]", null, false, null, typeOptionAction, null), ctx);
			PrintTagHandler.WriteOutput(new PrintTagHandler("\r\n      </select>\r\n    </div>\r\n  </div>\r\n  <div class=\"clearfix rs-cron-container hidden rs-cron-part rs-cron-hourly\">\r\n    <label class=\"[page.labelclass]\">Minutes Past the Hour:</label>\r\n    <div class=\"col-sm-1\">\r\n      <select id=\"CronMinute\" class=\"form-control mirorel-form-nosubmit rs-cron-input\">", false, false), ctx);
			if (minuteOptionAction == null)
			{
				minuteOptionAction = new ContextAction(WriteMinuteOption);
			}
			// Writes minutes 0 to 59 for the hourly mode, where the expression is "<minute> * * *
			// ?".
			EnumKeyword.Enumerate(new EnumKeyword(null, null, null, null, null, "0..59", null, null, false, null, minuteOptionAction, null), ctx);
			PrintTagHandler.WriteOutput(new PrintTagHandler("\r\n      </select>\r\n    </div>\r\n  </div>\r\n  <div class=\"clearfix rs-cron-container hidden rs-cron-part rs-cron-monthly\">\r\n    <label class=\"[page.labelclass]\">Day:</label>\r\n    <div class=\"col-sm-1\">\r\n      <select id=\"CronDOM\" class=\"form-control mirorel-form-nosubmit rs-cron-input\">", false, false), ctx);
			if (domOptionAction == null)
			{
				domOptionAction = new ContextAction(WriteDomOption);
			}
			// Days are offered only up to 28.
			EnumKeyword.Enumerate(new EnumKeyword(null, null, null, null, null, "1..28", null, null, false, null, domOptionAction, null), ctx);
			PrintTagHandler.WriteOutput(new PrintTagHandler("\r\n      </select>\r\n    </div>\r\n  </div>\r\n  <div class=\"clearfix rs-cron-container hidden rs-cron-part rs-cron-weekly\">\r\n    <label class=\"[page.labelclass]\">Day:</label>\r\n    <div class=\"col-sm-4\">\r\n      <div id=\"CronDOW\" class=\"btn-group mirorel-form-nosubmit rs-cron-input\" role=\"group\">", false, false), ctx);
			if (dowButtonAction == null)
			{
				dowButtonAction = new ContextAction(WriteDowButton);
			}
			// Seven day buttons, one per letter; their values come from _index in WriteDowButton,
			// not from the letters, because two letters repeat.
			EnumKeyword.Enumerate(new EnumKeyword(null, null, null, ",", null, null, "S,M,T,W,T,F,S", null, false, null, dowButtonAction, null), ctx);
			PrintTagHandler.WriteOutput(new PrintTagHandler("\r\n      </div>\r\n    </div>\r\n  </div>\r\n  <div class=\"clearfix rs-cron-container hidden rs-cron-part rs-cron-daily rs-cron-monthly rs-cron-weekly\">\r\n    <label for=\"CronTimePicker\" class=\"[page.labelclass]\">Time:</label>\r\n    <div class=\"col-sm-2\">\r\n      <input type=\"text\" class=\"form-control mirorel-form-nosubmit rs-cron-input\" name=\"time\" id=\"CronTimePicker\" value=\"[cron.hour]:[cron.minute]\" readonly/>\r\n    </div>\r\n  </div>\r\n  <div class=\"clearfix rs-cron-container hidden rs-cron-part rs-cron-minute\">\r\n    <label for=\"CronMinutely\" class=\"[page.labelclass]\">Minutes:</label>\r\n    <div class=\"col-sm-2\">", false, false), ctx);
			// Chooses between a fixed list of step sizes and a free-text minute field for the
			// minute mode. The script reads #CronMinutely the same way in both cases.
			if (IfStatement.EvaluateCondition(new IfStatement(null, null, "notnull", null, "[cron.minutesSkip]", null), ctx))
			{
				PrintTagHandler.WriteOutput(new PrintTagHandler("\r\n        <select id=\"CronMinutely\" class=\"form-control mirorel-form-nosubmit rs-cron-input\">", false, false), ctx);
				if (minutelyOptionAction == null)
				{
					minutelyOptionAction = new ContextAction(WriteMinutelyOption);
				}
				EnumKeyword.Enumerate(new EnumKeyword(null, null, null, ",", null, null, "10,15,20,30", null, false, null, minutelyOptionAction, null), ctx);
				PrintTagHandler.WriteOutput(new PrintTagHandler("\r\n        </select>", false, false), ctx);
			}
			else
			{
				PrintTagHandler.WriteOutput(new PrintTagHandler("\r\n          <input type=\"text\" class=\"form-control mirorel-form-nosubmit rs-cron-input\" id=\"CronMinutely\" value=\"[cron.minute]\" />", false, false), ctx);
			}
			PrintTagHandler.WriteOutput(new PrintTagHandler("\r\n    </div>\r\n  </div>\r\n  <div class=\"clearfix rs-cron-container hidden rs-cron-part rs-cron-advanced\">\r\n    <label for=\"CronValue\" class=\"[page.labelclass]\">Cron 式:</label>\r\n    <div class=\"col-sm-4\">\r\n      <input type=\"text\" class=\"form-control\" name=\"[cron.fieldName]\" id=\"CronValue\" value=\"[cron.expression]\"/>\r\n    </div>\r\n  </div>\r\n</div>\r\n\r\n<script type=\"text/javascript\">\r\n  mirorel.cron = mirorel.cron || {};\r\n  mirorel.cron.minutesSkip = [cron.minutesSkip];\r\n  mirorel.cron.minuteWithCron = [cron.minuteWithCron];\r\n  mirorel.cron.savedValue = \\[ [cron.type | jsonescape],\r\n                           [cron.expression | jsonescape],\r\n                           [cron.minute | jsonescape],\r\n                           [cron.hour | jsonescape],\r\n                           [cron.dom | jsonescape],\r\n                           [cron.dow | jsonescape] \\]\r\n  mirorel.cron.updateCron = function() {\r\n    var type = $(\"#CronType\").val().toLowerCase();\r\n    var time = $(\"#CronTimePicker\").val().split(\":\");\r\n    var expr = null;\r\n    if (type == \"minute\") expr = (mirorel.cron.minuteWithCron ? (\"*/\" + $(\"#CronMinutely\").val() + \" * * * ?\") : $(\"#CronMinutely\").val());\r\n    if (type == \"hourly\") expr = $(\"#CronMinute\").val() + \" * * * ?\";\r\n    if (type == \"daily\") expr = time\\[1\\] + \" \" + time\\[0\\] + \" * * ?\";\r\n    if (type == \"weekly\") expr = time\\[1\\] + \" \" + time\\[0\\]+ \" * * \" + $(\"#CronDOW button.active\").val();\r\n    if (type == \"monthly\") expr = time\\[1\\] + \" \" + time\\[0\\] + \" \" + $(\"#CronDOM\").val() + \" * ?\";\r\n\r\n    if (expr) $(\"#CronValue\").val(expr);\r\n  };\r\n\r\n  mirorel.cron.show = function(type, expr, minute, hour, dom, dow) {\r\n    type = type || \"Hourly\";\r\n    expr = expr || \"0 * * * ?\";\r\n    var firstPart = expr.split(\" \") \\[0\\];\r\n    var minInExpr = (firstPart.indexOf(\"/\") != -1) ? firstPart.split(\"/\") \\[1\\] : \"0\";\r\n    minute = (mirorel.cron.minuteWithCron && type == \"Minute\") ? minInExpr : (minute || \"0\");\r\n    hour = hour || \"0\";\r\n    dom = dom || \"1\";\r\n    dow = dow || \"1\";\r\n    $(\"#CronType option\").prop(\"selected\", false);\r\n    $(\"#CronType option\\[value='\" + type + \"'\\]\").prop(\"selected\", true);\r\n    $(\"#CronMinute\").val(minute);\r\n    $(\"#CronTimePicker\").val(hour+\":\"+ (minute.toString().length == 1 ? (\"0\" + minute) : minute));\r\n    $(\"#CronDOM\").val(dom);\r\n    $(\"#CronDOW button\\[value=\" + dow + \"\\]\").addClass(\"active\").siblings().removeClass(\"active\");\r\n    $(\"#CronMinutely\").val(minute);\r\n    $(\"#CronValue\").val(expr);\r\n    mirorel.cron.updateCron();\r\n\r\n    // update ui\r\n    $(\"#cronSetting .rs-cron-part\").addClass(\"hidden\");\r\n    $(\"#cronSetting .rs-cron-\" + type.toLowerCase()).removeClass(\"hidden\");\r\n  };\r\n\r\n  $(\"#CronDOW\").on(\"click\", \"button\", function(){\r\n    $(this).addClass(\"active\").siblings().removeClass(\"active\");\r\n    mirorel.cron.updateCron();\r\n  });\r\n\r\n  $(\"#CronType\").on(\"change\", function(e) {\r\n    var now = new Date();\r\n    mirorel.cron.show($(this).val(), \"\", $(this).val() == \"Minute\" && \"60\" || now.getMinutes(), now.getHours(), now.getDate(), now.getDay());\r\n  });\r\n\r\n  $(\"#cronSetting .rs-cron-input\").on(\"change\", function(){mirorel.cron.updateCron();});\r\n\r\n  $(\"#CronTimePicker\").timepicker({\r\n    minuteStep: (mirorel.cron.minutesSkip ? 5 : 1),\r\n    showMeridian: false,\r\n    showInputs: false,\r\n    disableFocus: true\r\n  });\r\n\r\n  $(document).ready(function(){\r\n    mirorel.cron.show(mirorel.cron.savedValue\\[0\\],mirorel.cron.savedValue\\[1\\],mirorel.cron.savedValue\\[2\\],mirorel.cron.savedValue\\[3\\],mirorel.cron.savedValue\\[4\\],mirorel.cron.savedValue\\[5\\]);\r\n    $(\"#CronValue\").attr(\"value\", $(\"#CronValue\").val()); // update default value\r\n  });\r\n\r\n  $(\"#CronType\").closest(\"form\").on(\"reset\", function(){\r\n    mirorel.cron.show(mirorel.cron.savedValue\\[0\\],mirorel.cron.savedValue\\[1\\],mirorel.cron.savedValue\\[2\\],mirorel.cron.savedValue\\[3\\],mirorel.cron.savedValue\\[4\\],mirorel.cron.savedValue\\[5\\]);\r\n  });\r\n\r\n  $(\"#CronType\").closest(\"form\").on(\"success\", function(){\r\n    mirorel.cron.savedValue\\[0\\] = $(\"#CronType option\\[selected\\]\").prop(\"value\");\r\n    mirorel.cron.savedValue\\[1\\] = $(\"#CronValue\").val();\r\n    mirorel.cron.savedValue\\[2\\] = $(\"#CronMinutely\").val();\r\n    mirorel.cron.savedValue\\[3\\] = $(\"#CronTimePicker\").val().split(\":\")\\[0\\];\r\n    mirorel.cron.savedValue\\[4\\] = $(\"#CronDOM\").val();\r\n    mirorel.cron.savedValue\\[5\\] = $(\"#CronDOW button.active\").prop(\"value\");\r\n  });\r\n</script>\r\n", false, false), ctx);
		}

		public KeywordBase GetRootKeyWord()
		{
			return this;
		}

		public void ExecMIROREL(RequestContext ctx)
		{
			KeywordBase.B(this, ctx);
		}

		private static void WriteTypeOption(RequestContext ctx1)
		{
			// The selected attribute is added when cron.type equals this entry, so the parsed type
			// is preselected.
			PrintTagHandler.WriteOutput(new PrintTagHandler("\r\n          <option class=\"mirorel-form-nosubmit\" value=\"[_value]\" [cron.type | equals(\"[_value]\", \"selected\", \"\")]>[_value]</option>", false, false), ctx1);
		}

		private static void WriteMinuteOption(RequestContext ctx1)
		{
			PrintTagHandler.WriteOutput(new PrintTagHandler("\r\n          <option class=\"mirorel-form-nosubmit\" value=\"[_value]\" [cron.minute | equals(\"[_value]\", \"selected\", \"\")]>[_value]</option>", false, false), ctx1);
		}

		private static void WriteDomOption(RequestContext ctx1)
		{
			PrintTagHandler.WriteOutput(new PrintTagHandler("\r\n          <option class=\"mirorel-form-nosubmit\" value=\"[_value]\" [cron.dom | equals(\"[_value]\", \"selected\", \"\")]>[_value]</option>", false, false), ctx1);
		}

		private static void WriteDowButton(RequestContext ctx1)
		{
			// The button value is one less than _index, and the button gets the active class when
			// cron.dow equals that same number. The script's weekly branch then copies the active
			// button's value into the day-of-week position of the expression.
			PrintTagHandler.WriteOutput(new PrintTagHandler("\r\n          <button type=\"button\" class=\"btn btn-default [cron.dow | equals('[_index | subtract(1)]', 'active', '')]\" value=\"[_index | subtract(1)]\">[_value]</button>", false, false), ctx1);
		}

		private static void WriteMinutelyOption(RequestContext ctx1)
		{
			PrintTagHandler.WriteOutput(new PrintTagHandler("\r\n            <option class=\"mirorel-form-nosubmit\" value=\"[_value]\" [cron.expression | split(' ',1) | split('/',2) | equals(\"[_value]\", \"selected='selected'\", \"\")]>[_value]</option>", false, false), ctx1);
		}

		internal sealed class ApiEndpoint
		{
			internal string Route;

			internal string Method;

			internal string Summary;

			internal string Description;

			internal string Parameters;
		}
	}
}
