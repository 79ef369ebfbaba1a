/*
 * Renders a checkbox input wrapped in a label inside a div with class "checkbox", with an optional
 * hover popover on the label and an optional icon beside the label text. The constructor declares
 * the accepted inputs; Exec then blocks bad top-level requests, turns the attribute-style values
 * of disabled and checked into "true", computes localId and writes the markup in a fixed order.
 * Each input named with the "other:" prefix becomes one extra attribute on the input element,
 * written by WriteOtherAttribute through a delegate cached in a static field.
 */
using System.Data.Common;
using Asn1Codec;
namespace MelmeTro.includes {
/// <summary>
/// Path relative to root of 'compiled' directory:
/// /src/includes/uiCheckBox.rst
/// </summary>
internal sealed class uiCheckBox_rst : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage   {
	/// <summary>
	/// Delegate for WriteOtherAttribute, created the first time Exec reaches the other:*
	/// enumeration and reused on every later call.
	/// </summary>
	private static Asn1Codec.ContextAction otherAttributeAction;
	
	
	/// <summary>
	/// SetDefaultRequired(true) is set before the list is loaded, but every entry states required
	/// itself and only name is True. The defaults (value "true", dataUncheckvalue "false",
	/// labelIcon "fa-info-circle") are what the markup prints when the caller omits those inputs.
	/// </summary>
	public uiCheckBox_rst() : base((string)null, (string)null, (string)null, "*")   {
		Asn1Codec.OperationInfo __info =
			new Asn1Codec.OperationInfo("uiCheckBox.rst");
		__info.SetDefaultRequired(true);
		__info.LoadFromString( "<mirorel:info treatas=\"list\" >\n" +
			"<input name=\"name\" description=\"The parameter &quot;name&quot; is required.\" required=\"True\" />\n" +
			"<input name=\"tip\" description=\"\" required=\"False\" />\n" +
			"<input name=\"id\" description=\"\" required=\"False\" />\n" +
			"<input name=\"class\" description=\"\" required=\"False\" />\n" +
			"<input name=\"value\" description=\"\" default=\"true\" required=\"False\" />\n" +
			"<input name=\"dataUncheckvalue\" description=\"\" default=\"false\" required=\"False\" />\n" +
			"<input name=\"checked\" description=\"\" default=\"false\" required=\"False\" />\n" +
			"<input name=\"disabled\" description=\"\" default=\"false\" required=\"False\" />\n" +
			"<input name=\"labelIcon\" description=\"\" default=\"fa-info-circle\" required=\"False\" />\n" +
			"<input name=\"label\" description=\"\" required=\"False\" />\n" +
			"<input name=\"other:*\" description=\"\" required=\"False\" />\n" +
			"</mirorel:info>" );
		__info.SetMethods( @"" );
		this.SetInfo(__info);
	}
	/// <summary>
	/// Output is built in order: the label is opened, then the input tag is opened, then optional
	/// attributes are added, then the tag is closed, then the optional label text follows. Each
	/// optional piece therefore has to stay between the fragments that open and close its tag.
	/// </summary>
	protected internal override void Exec(Asn1Codec.RequestContext ctx)   {
		Asn1Codec.WebContext res = Asn1Codec.ContextHolder.J();
		Asn1Codec.HttpRequestWrapper req;
		// Rejects with 403 a request whose referer is empty or whose authority does not equal the
		// Host header, but only at the outermost output level.
		if(res != (Asn1Codec.WebContext)null && ctx.output.V.E() <= 1 && (req = res.GetRequest()) != (Asn1Codec.HttpRequestWrapper)null && (Asn1Codec.Utilities2.IsEmpty(req.GetHeader("referer")) || !Asn1Codec.Utilities2.RefererMatchesHost(req.GetHeader("referer"), req.GetHeader("host") ?? "")))   {
			Asn1Codec.ResponseWriter __outH;
			if((__outH = res.GetResponse()) != (Asn1Codec.ResponseWriter)null)   {
				__outH.SetStatusCode(403);
			}
			
			return;
		}
		Asn1Codec.WebContext res1;
		// Reached only after the referer check passes. Nested renders, where more than one output
		// level is open, do not set the header.
		if(res != (Asn1Codec.WebContext)null && ctx.output.V.E() <= 1 && (res1 = Asn1Codec.ContextHolder.J()) != (Asn1Codec.WebContext)null)   {
			Asn1Codec.ResponseWriter __outH;
			if((__outH = res1.GetResponse()) != (Asn1Codec.ResponseWriter)null)   {
				__outH.AddHeader("X-Frame-Options", "SAMEORIGIN");
			}
		}
		
		// A value given in attribute style, such as disabled="Disabled", becomes "true" so the
		// iftrue filter in the input tag prints the bare disabled attribute. Any other value,
		// including the default "false", is left as it is.
		if(Asn1Codec.IfStatement.EvaluateCondition(new Asn1Codec.IfStatement((string)null, "disabled", "equalsignorecase", "disabled", (string)null
		, (string)null), ctx) )   {
			Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement((string)null, "disabled", "true", (string)null, (string)null), ctx);
		}
		
		// Same rewrite for checked: checked="checked" becomes "true" before the input tag reads
		// it.
		if(Asn1Codec.IfStatement.EvaluateCondition(new Asn1Codec.IfStatement((string)null, "checked", "equalsignorecase", "checked", (string)null
		, (string)null), ctx) )   {
			Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement((string)null, "checked", "true", (string)null, (string)null), ctx);
		}
		
		// localId is built from id through def('[name]') and htmlencode, so it is encoded once
		// here. Both id="[localId]" uses then print it without encoding it again.
		Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement((string)null, "localId", "[id | def('[name]') | htmlencode]", (string)null, (string)null), ctx);
		// The label's start tag is left open so the popover attributes can be added before " >"
		// closes it.
		Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n\r\n<div class=\"checkbox\">\r\n  <label ", false, false), ctx);
		// With a tip, the popover is attached to the label rather than the input, and the tip text
		// is HTML-encoded into data-content.
		if(Asn1Codec.CheckStatement.EvaluateCheck(new Asn1Codec.CheckStatement((string)null, "tip", "hasvalue", (string)null, (string)null, (string)null, (string)null), ctx))   {
			Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"data-toggle=""popover"" data-html=""true"" data-trigger=""hover"" data-content=""[tip | htmlencode]""", false, false), ctx);
		}
		
		Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(" >\r\n  <input type=\"checkbox\" name=\"[name | htmlencode]\" id=\"[localId]\" value=\"[value | htmlencode]\" data-uncheckvalue=\"[dataUncheckvalue | htmlencode]\" [checked | iftrue(\"checked\",\"\")] [disabled | iftrue(\"disabled\", \"\")]", false, false), ctx);
		// A class attribute is written only when class has a value, so an empty class="" never
		// appears.
		if(Asn1Codec.CheckStatement.EvaluateCheck(new Asn1Codec.CheckStatement((string)null, "class", "hasvalue", (string)null, (string)null, (string)null, (string)null), ctx))   {
			Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@" class=""[class | htmlencode]""", false, false), ctx);
		}
		
		// Runs WriteOtherAttribute once for each other:* input, while the input tag is still open.
		Asn1Codec.EnumKeyword.Enumerate(new Asn1Codec.EnumKeyword((string)null, "other:*", (string)null, (string)null, (string)null, (
		string)null, (string)null, (string)null, false, (Asn1Codec.ContextAction)null, otherAttributeAction == null ? (otherAttributeAction = new Asn1Codec.ContextAction(WriteOtherAttribute)) : otherAttributeAction, (Asn1Codec.ContextAction)null), ctx);
		Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n  />", false, false), ctx);
		// The icon is written only when both label and tip have values, and it sits after the
		// label text inside the same label.
		if(Asn1Codec.CheckStatement.EvaluateCheck(new Asn1Codec.CheckStatement((string)null, "label", "hasvalue", (string)null, (string)null, (string)null, (string)null), ctx))   {
			Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n    <span>[label]</span>", false, false), ctx);
			if(Asn1Codec.CheckStatement.EvaluateCheck(new Asn1Codec.CheckStatement((string)null, "tip", "hasvalue", (string)null, (string)null, (string)null, (string)null), ctx))   {
				Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"&nbsp;<sup><i class=""fa [labelIcon]""></i></sup>", false, false), ctx);
			}
		}
		
		Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n  </label>\r\n</div>", false, false), ctx);
	}
	public Asn1Codec.KeywordBase GetRootKeyWord()   {
		return ((Asn1Codec.KeywordBase)this);
	}
	/// <summary>
	/// Entry point for the page interface: it passes this keyword and ctx to KeywordBase.B rather
	/// than calling Exec itself.
	/// </summary>
	public void ExecMIROREL(Asn1Codec.RequestContext ctx)   {
		Asn1Codec.KeywordBase.B(this, ctx);
	}
	/// <summary>
	/// Example: an input other:data-role with value "x" prints data-role="x" with a leading space;
	/// substring(6) drops the six characters of "other:". Both name and value pass through
	/// htmlencode.
	/// </summary>
	private static void WriteOtherAttribute(Asn1Codec.RequestContext attributeContext)   {
		Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@" [_attr | substring(6) | htmlencode]=""[_value | def | htmlencode]""", false, false), attributeContext);
	}
}
}
