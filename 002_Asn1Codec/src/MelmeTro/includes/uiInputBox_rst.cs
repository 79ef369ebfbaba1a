/*
 * Renders a labelled text input inside a form-group div, with column widths taken from labelWidth
 * (default 3) and width (default 4). The constructor declares the inputs, and name is the only
 * required one. Exec blocks bad top-level requests with 403, sets the framing header, turns
 * attribute-style disabled and readonly into "true", computes localId and writes the markup.
 * Optional attributes such as placeholder, popover and other:* entries are added only while the
 * input tag is still open.
 */
using System.Data.Common;
using Asn1Codec;
namespace MelmeTro.includes {
/// <summary>
/// Path relative to root of 'compiled' directory:
/// /src/includes/uiInputBox.rst
/// </summary>
internal sealed partial class uiInputBox_rst : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage   {
	/// <summary>
	/// Cached delegate for WriteOtherAttribute, created on the first Exec that reaches the other:*
	/// enumeration.
	/// </summary>
	private static Asn1Codec.ContextAction otherAttributeAction;
	
	
	/// <summary>
	/// SetDefaultRequired(true) comes first, but each entry states required itself and only name is
	/// True. The "other:*" entry accepts any number of prefixed inputs, which Exec later turns into
	/// attributes.
	/// </summary>
	public uiInputBox_rst() : base((string)null, (string)null, (string)null, "*")   {
		Asn1Codec.OperationInfo __info =
			new Asn1Codec.OperationInfo("uiInputBox.rst");
		__info.SetDefaultRequired(true);
		__info.LoadFromString( "<mirorel:info treatas=\"list\" >\n" +
			"<input name=\"name\" description=\"The parameter &quot;name&quot; is required.\" required=\"True\" />\n" +
			"<input name=\"id\" description=\"\" required=\"False\" />\n" +
			"<input name=\"label\" description=\"\" required=\"False\" />\n" +
			"<input name=\"labelWidth\" description=\"\" default=\"3\" required=\"False\" />\n" +
			"<input name=\"width\" description=\"\" default=\"4\" required=\"False\" />\n" +
			"<input name=\"class\" description=\"\" required=\"False\" />\n" +
			"<input name=\"placeholder\" description=\"\" required=\"False\" />\n" +
			"<input name=\"value\" description=\"\" required=\"False\" />\n" +
			"<input name=\"tip\" description=\"\" required=\"False\" />\n" +
			"<input name=\"disabled\" description=\"\" default=\"false\" required=\"False\" />\n" +
			"<input name=\"readonly\" description=\"\" default=\"false\" required=\"False\" />\n" +
			"<input name=\"other:*\" description=\"\" required=\"False\" />\n" +
			"</mirorel:info>" );
		__info.SetMethods( @"" );
		this.SetInfo(__info);
	}
	protected internal override void Exec(Asn1Codec.RequestContext ctx)   {
		Asn1Codec.WebContext res = Asn1Codec.ContextHolder.J();
		Asn1Codec.HttpRequestWrapper req;
		// The check runs only while at most one output level is open, so nested renders skip it. A
		// missing referer, or one that does not match the Host header, sets 403 and returns before
		// anything is written.
		if(res != (Asn1Codec.WebContext)null && ctx.output.V.E() <= 1 && (req = res.GetRequest()) != (Asn1Codec.HttpRequestWrapper)null && (Asn1Codec.Utilities2.IsEmpty(req.GetHeader("referer")) || !Asn1Codec.Utilities2.RefererMatchesHost(req.GetHeader("referer"), req.GetHeader("host") ?? "")))   {
			Asn1Codec.ResponseWriter __outH;
			if((__outH = res.GetResponse()) != (Asn1Codec.ResponseWriter)null)   {
				__outH.SetStatusCode(403);
			}
			
			return;
		}
		Asn1Codec.WebContext res1;
		// The header is added only at the outermost output level, once the referer check has
		// passed.
		if(res != (Asn1Codec.WebContext)null && ctx.output.V.E() <= 1 && (res1 = Asn1Codec.ContextHolder.J()) != (Asn1Codec.WebContext)null)   {
			Asn1Codec.ResponseWriter __outH;
			if((__outH = res1.GetResponse()) != (Asn1Codec.ResponseWriter)null)   {
				__outH.AddHeader("X-Frame-Options", "SAMEORIGIN");
			}
		}
		
		// disabled="disabled" in any letter case becomes "true" so iftrue prints the bare
		// attribute. Values such as the default "false" are left alone.
		if(Asn1Codec.IfStatement.EvaluateCondition(new Asn1Codec.IfStatement((string)null, "disabled", "equalsignorecase", "disabled", (string)null
		, (string)null), ctx) )   {
			Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement((string)null, "disabled", "true", (string)null, (string)null), ctx);
		}
		
		// Same rewrite for readonly, so readonly="readonly" makes the input read-only.
		if(Asn1Codec.IfStatement.EvaluateCondition(new Asn1Codec.IfStatement((string)null, "readonly", "equalsignorecase", "readonly", (string)null
		, (string)null), ctx) )   {
			Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement((string)null, "readonly", "true", (string)null, (string)null), ctx);
		}
		
		// localId falls back through def('[name]') and is HTML-encoded here, which is why label
		// for= and id= print it without htmlencode.
		Asn1Codec.SetElement.ApplyTo(new Asn1Codec.SetElement((string)null, "localId", "[id | def('[name]') | htmlencode]", (string)null, (string)null), ctx);
		// labelWidth and width are inserted into column class names without encoding. For example,
		// the defaults give col-sm-3 for the label and col-sm-4 for the input's container.
		Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n\r\n<div class=\"form-group\">\r\n  <label class=\"col-sm-[labelWidth] control-label\" for=\"[localId]\">", false, false), ctx);
		// Without a label value the label element is still written, but it is empty and has no
		// colon.
		if(Asn1Codec.CheckStatement.EvaluateCheck(new Asn1Codec.CheckStatement((string)null, "label", "hasvalue", (string)null, (string)null, (string)null, (string)null), ctx))   {
			Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@"[label | htmlencode]:", false, false), ctx);
		}
		
		// The class input is appended after "form-control" through def, so the input always keeps
		// form-control. The value passes through def and htmlencode.
		Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("</label>\r\n  <div class=\"col-sm-[width]\">\r\n    <input type=\"text\" class=\"form-control [class | def | htmlencode]\" name=\"[name | htmlencode]\" id=\"[localId]\" value=\"[value | def | htmlencode]\" [disabled | iftrue(\"disabled\", \"\")] [readonly | iftrue(\"readonly\", \"\")]", false, false), ctx);
		if(Asn1Codec.CheckStatement.EvaluateCheck(new Asn1Codec.CheckStatement((string)null, "placeholder", "hasvalue", (string)null, (string)null, (string)null, (string)null), ctx))   {
			Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@" placeholder=""[placeholder | htmlencode]""", false, false), ctx);
		}
		
		// Here the popover is attached to the input itself, unlike the checkbox, which attaches it
		// to its label.
		if(Asn1Codec.CheckStatement.EvaluateCheck(new Asn1Codec.CheckStatement((string)null, "tip", "hasvalue", (string)null, (string)null, (string)null, (string)null), ctx))   {
			Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@" data-toggle=""popover"" data-html=""true"" data-trigger=""hover"" data-content=""[tip | htmlencode]""", false, false), ctx);
		}
		
		// Each other:* input adds one attribute before the input tag is closed.
		Asn1Codec.EnumKeyword.Enumerate(new Asn1Codec.EnumKeyword((string)null, "other:*", (string)null, (string)null, (string)null, (
		string)null, (string)null, (string)null, false, (Asn1Codec.ContextAction)null, otherAttributeAction == null ? (otherAttributeAction = new Asn1Codec.ContextAction(WriteOtherAttribute)) : otherAttributeAction, (Asn1Codec.ContextAction)null), ctx);
		Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n    />\r\n  </div>\r\n</div>", false, false), ctx);
	}
	public Asn1Codec.KeywordBase GetRootKeyWord()   {
		return ((Asn1Codec.KeywordBase)this);
	}
	public void ExecMIROREL(Asn1Codec.RequestContext ctx)   {
		Asn1Codec.KeywordBase.B(this, ctx);
	}
	/// <summary>
	/// Example: other:maxlength with value 10 prints maxlength="10"; substring(6) removes the
	/// six-character prefix "other:".
	/// </summary>
	private static void WriteOtherAttribute(Asn1Codec.RequestContext attributeContext)   {
		Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler(@" [_attr | substring(6) | htmlencode]=""[_value | def | htmlencode]""", false, false), attributeContext);
	}
}
}
