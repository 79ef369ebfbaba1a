/*
 * Renders a password input with a label, which can be wrapped in a group div and can have a button
 * that shows the password. The constructor declares the inputs, with name required and class
 * defaults for the group, label and container. Exec blocks bad top-level requests, sets the
 * framing header, turns attribute-style disabled into "true", computes a lower-cased localId and
 * writes the markup. Two pairs of tags are opened and closed under matching conditions: the group
 * div depends on hasGroup, and the input-group div depends on unmasked. The stored password is
 * never written; when value is set, only a row of asterisks appears.
 */
using System.Data.Common;
using Asn1Codec;
namespace MelmeTro.includes {
/// <summary>
/// Path relative to root of 'compiled' directory:
/// /src/includes/uiPasswordBox.rst
/// </summary>
internal sealed class uiPasswordBox_rst : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage   {
	/// <summary>
	/// Delegate for WriteOtherAttribute, created the first time it is needed and then reused across
	/// Exec calls.
	/// </summary>
	private static Asn1Codec.ContextAction otherAttributeAction;
	
	
	/// <summary>
	/// Defaults: hasGroup "true", groupClass "form-group", labelClass "col-sm-3 control-label",
	/// containerClass "col-sm-3", unmasked "false" and disabled "false". Only name is required,
	/// although SetDefaultRequired(true) is set first.
	/// </summary>
	public uiPasswordBox_rst() : base((string)null, (string)null, (string)null, "*")   {
		Asn1Codec.OperationInfo __info =
			new Asn1Codec.OperationInfo("uiPasswordBox.rst");
		__info.SetDefaultRequired(true);
		__info.LoadFromString( "<mirorel:info treatas=\"list\" >\n" +
			"<input name=\"name\" description=\"The parameter &quot;name&quot; is required.\" required=\"True\" />\n" +
			"<input name=\"hasGroup\" description=\"\" default=\"true\" required=\"False\" />\n" +
			"<input name=\"groupClass\" description=\"\" default=\"form-group\" required=\"False\" />\n" +
			"<input name=\"groupId\" description=\"\" required=\"False\" />\n" +
			"<input name=\"id\" description=\"\" required=\"False\" />\n" +
			"<input name=\"labelClass\" description=\"\" default=\"col-sm-3 control-label\" required=\"False\" />\n" +
			"<input name=\"containerClass\" description=\"\" default=\"col-sm-3\" required=\"False\" />\n" +
			"<input name=\"unmasked\" description=\"\" default=\"false\" required=\"False\" />\n" +
			"<input name=\"placeholder\" description=\"\" required=\"False\" />\n" +
			"<input name=\"tip\" description=\"\" required=\"False\" />\n" +
			"<input name=\"disabled\" description=\"\" default=\"false\" required=\"False\" />\n" +
			"<input name=\"value\" description=\"\" required=\"False\" />\n" +
			"<input name=\"label\" description=\"\" required=\"False\" />\n" +
			"<input name=\"other:*\" description=\"\" required=\"False\" />\n" +
			"</mirorel:info>" );
		__info.SetMethods( @"" );
		this.SetInfo(__info);
	}
	protected internal override void Exec(Asn1Codec.RequestContext ctx)   {
		Asn1Codec.WebContext res = Asn1Codec.ContextHolder.J();
		Asn1Codec.HttpRequestWrapper req;
		// Applies only at one open output level at most. When the referer is empty or does not
		// match the Host header, the response gets 403 and Exec returns before writing anything.
		if(res != (Asn1Codec.WebContext)null && ctx.output.V.E() <= 1 && (req = res.GetRequest()) != (Asn1Codec.HttpRequestWrapper)null && (Asn1Codec.Utilities2.IsEmpty(req.GetHeader("referer")) || !Asn1Codec.Utilities2.RefererMatchesHost(req.GetHeader("referer"), req.GetHeader("host") ?? "")))   {
			Asn1Codec.ResponseWriter __outH;
			if((__outH = res.GetResponse()) != (Asn1Codec.ResponseWriter)null)   {
				__outH.SetStatusCode(403);
			}
			
			return;
		}
		Asn1Codec.WebContext res1;
		// Same outermost-level condition as the referer check, so nested renders leave the header
		// alone.
		if(res != (Asn1Codec.WebContext)null && ctx.output.V.E() <= 1 && (res1 = Asn1Codec.ContextHolder.J()) != (Asn1Codec.WebContext)null)   {
			Asn1Codec.ResponseWriter __outH;
			if((__outH = res1.GetResponse()) != (Asn1Codec.ResponseWriter)null)   {
				__outH.AddHeader("X-Frame-Options", "SAMEORIGIN");
			}
		}
		
		// disabled="disabled" in any letter case becomes "true". The input and the show-password
		// button both read it through iftrue.
		if(Asn1Codec.IfStatement.EvaluateCondition(new Asn1Codec.IfStatement((string)null, "disabled", "equalsignorecase", "disabled", (string)null
		, (string)null), ctx) )   {
			Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement((string)null, "disabled", "true", (string)null, (string)null), ctx);
		}
		
		// Unlike the other inputs, localId is lower-cased before it is encoded. For example, name
		// "UserPass" with no id gives "userpass", and the button id becomes "userpass-btn".
		Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement((string)null, "localId", "[id | def('[name]') | tolower | htmlencode]", (string)null, (string)null), ctx);
		// hasGroup is the test's exp, which is evaluated as a boolean, so hasGroup="false" omits
		// the wrapper.
		if(Asn1Codec.IfStatement.EvaluateCondition(new Asn1Codec.IfStatement((string)null, (string)null, "notnull", (string)null, "[hasGroup]", (
		string)null), ctx) )   {
			// groupClass is printed without encoding, while groupId is encoded. The start tag
			// stays open until " >" so the optional id can go inside it.
			Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n  <div class=\"[groupClass]\" ", false, false), ctx);
			if(Asn1Codec.CheckStatement.EvaluateCheck(new Asn1Codec.CheckStatement((string)null, "groupId", "hasvalue", (string)null, (string)null, (string)null, (string)null), ctx))   {
				Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"id=""[groupId | htmlencode]""", false, false), ctx);
			}
			
			Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@" >", false, false), ctx);
		}
		
		// labelClass is HTML-encoded. The label text gets a trailing colon only when label has a
		// value.
		Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n\r\n<label for=\"[localId]\" class=\"[labelClass | htmlencode]\" >", false, false), ctx);
		if(Asn1Codec.CheckStatement.EvaluateCheck(new Asn1Codec.CheckStatement((string)null, "label", "hasvalue", (string)null, (string)null, (string)null, (string)null), ctx))   {
			Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"[label | htmlencode]:", false, false), ctx);
		}
		
		// When unmasked is true, this opens the input-group div and adds the mirorel-password
		// class to the input. The div is closed in the unmasked block after the input, so both
		// places must test the same input.
		Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("</label>\r\n<div class=\"[containerClass]\">\r\n  [unmasked | iftrue('<div class=\"input-group password-group\">', '')]\r\n  <input type=\"password\" autocomplete=\"new-password\" class=\"form-control [unmasked | iftrue('mirorel-password', '')]\" name=\"[name | htmlencode]\" id=\"[localId]\" [disabled | iftrue(\"disabled\", \"\")]", false, false), ctx);
		if(Asn1Codec.CheckStatement.EvaluateCheck(new Asn1Codec.CheckStatement((string)null, "placeholder", "hasvalue", (string)null, (string)null, (string)null, (string)null), ctx))   {
			Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@" placeholder=""[placeholder | htmlencode]""", false, false), ctx);
		}
		
		if(Asn1Codec.CheckStatement.EvaluateCheck(new Asn1Codec.CheckStatement((string)null, "tip", "hasvalue", (string)null, (string)null, (string)null, (string)null), ctx))   {
			Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@" data-toggle=""popover"" data-html=""true"" data-trigger=""hover"" data-content=""[tip | htmlencode]""", false, false), ctx);
		}
		
		// The real value is never put into the page. A set value is shown as fifteen asterisks,
		// and an empty value leaves no value attribute at all.
		if(Asn1Codec.CheckStatement.EvaluateCheck(new Asn1Codec.CheckStatement((string)null, "value", "hasvalue", (string)null, (string)null, (string)null, (string)null), ctx))   {
			Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@" value=""***************""", false, false), ctx);
		}
		
		// Adds one attribute for each other:* input before the tag is closed.
		Asn1Codec.EnumKeyword.Enumerate(new Asn1Codec.EnumKeyword((string)null, "other:*", (string)null, (string)null, (string)null, (
		string)null, (string)null, (string)null, false, (Asn1Codec.ContextAction)null, otherAttributeAction == null ? (otherAttributeAction = new Asn1Codec.ContextAction(WriteOtherAttribute)) : otherAttributeAction, (Asn1Codec.ContextAction)null), ctx);
		Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n  />", false, false), ctx);
		if(Asn1Codec.IfStatement.EvaluateCondition(new Asn1Codec.IfStatement((string)null, (string)null, "notnull", (string)null, "[unmasked | iftrue]", (
		string)null), ctx) )   {
			Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n    <span class=\"input-group-btn\"><button class=\"btn btn-default\" type=\"button\" id=\"[localId]-btn\" onclick=\"mirorel.connect.showPassword($(this))\" [disabled | iftrue(\"disabled\", \"\")] >&nbsp;<i class=\"fa fa-eye\"></i></button></span>\r\n    </div>", false, false), ctx);
		}
		
		// Closes the container div, which is opened in every case.
		Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n</div>\r\n", false, false), ctx);
		// Closes the group div that was opened under the same hasGroup test near the top.
		if(Asn1Codec.IfStatement.EvaluateCondition(new Asn1Codec.IfStatement((string)null, (string)null, "notnull", (string)null, "[hasGroup]", (
		string)null), ctx) )   {
			Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n  </div>", false, false), ctx);
		}
		
	}
	public Asn1Codec.KeywordBase GetRootKeyWord()   {
		return ((Asn1Codec.KeywordBase)this);
	}
	public void ExecMIROREL(Asn1Codec.RequestContext ctx)   {
		Asn1Codec.KeywordBase.B(this, ctx);
	}
	/// <summary>
	/// Example: other:autocomplete with value "off" prints autocomplete="off"; substring(6) drops
	/// "other:". This attribute comes after the fixed autocomplete="new-password" in the same tag.
	/// </summary>
	private static void WriteOtherAttribute(Asn1Codec.RequestContext attributeContext)   {
		Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@" [_attr | substring(6) | htmlencode]=""[_value | def | htmlencode]""", false, false), attributeContext);
	}
}
}
