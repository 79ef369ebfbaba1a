/*
 * Writes a hidden, dismissible alert box that has a close button and an empty content element. It
 * declares no inputs and skips the referer check; at the outermost output level it only adds an
 * X-Frame-Options SAMEORIGIN header before writing the fixed markup.
 */
using System.Data.Common;
using Asn1Codec;
namespace MelmeTro.includes {
/// <summary>
/// Path relative to root of 'compiled' directory:
/// /src/includes/uiFormResult.rst
/// </summary>
internal sealed partial class uiFormResult_rst : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage   {
	public uiFormResult_rst() : base((string)null, (string)null, (string)null, "*")   {
	}
	protected internal override void Exec(Asn1Codec.RequestContext ctx)   {
		Asn1Codec.WebContext res = Asn1Codec.ContextHolder.J();
		Asn1Codec.WebContext res1;
		if(res != (Asn1Codec.WebContext)null && ctx.output.V.E() <= 1 && (res1 = Asn1Codec.ContextHolder.J()) != (Asn1Codec.WebContext)null)   {
			Asn1Codec.ResponseWriter __outH;
			if((__outH = res1.GetResponse()) != (Asn1Codec.ResponseWriter)null)   {
				__outH.AddHeader("X-Frame-Options", "SAMEORIGIN");
			}
		}
		
		// The close button's inline jQuery hides only its own parent alert. The "hidden" class on
		// the box keeps it from showing when the page is first rendered.
		Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("<div class=\"form-result alert alert-dismissible fade in hidden fade-out col-sm-5\">\r\n  <button type=\"button\" class=\"close\" onclick=\"$(this).parent().hide();\"><span aria-hidden=\"true\">&times;</span><span class=\"sr-only\">Close</span></button>\r\n  <content></content>\r\n</div>", false, false), ctx);
	}
	public Asn1Codec.KeywordBase GetRootKeyWord()   {
		return ((Asn1Codec.KeywordBase)this);
	}
	public void ExecMIROREL(Asn1Codec.RequestContext ctx)   {
		Asn1Codec.KeywordBase.B(this, ctx);
	}
}
}
