/*
 * Renders a right-aligned submit button and, before it, the form result box from uiFormResult.rst,
 * so a page gets both with one include. It declares no inputs and skips the referer check, and it
 * only adds the X-Frame-Options header at the outermost output level. It also holds a helper that
 * creates a SHA256 instance and a small nested holder type.
 */
using System;
using System.Data.Common;
using Asn1Codec;
namespace MelmeTro.includes {
/// <summary>
/// Path relative to root of 'compiled' directory:
/// /src/includes/uiSaveChanges.rst
/// </summary>
internal sealed partial class uiSaveChanges_rst : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage   {
	public uiSaveChanges_rst() : base((string)null, (string)null, (string)null, "*")   {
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
		
		// The include path starts with "~/" and is resolved with this script's path, so the result
		// box is written before the button in the output.
		Asn1Codec.IncludeTag.ExecuteScript(new Asn1Codec.IncludeTag("~/includes/uiFormResult.rst", (string)null, this.GetScriptPath()), ctx);
		Asn1Codec.PrintTagHandler.WriteOutput(new Asn1Codec.PrintTagHandler("\r\n<div class=\"pull-right save-btn\">\r\n  <button name=\"settingsbtn\" type=\"submit\" class=\"btn btn-primary\" data-spy=\"affix\" data-offset-top=\"120\" data-loading-text=\"Saving...\"><i class=\"fa fa-save\"></i> Save Changes</button>\r\n</div>", false, false), ctx);
	}
	public Asn1Codec.KeywordBase GetRootKeyWord()   {
		return ((Asn1Codec.KeywordBase)this);
	}
	public void ExecMIROREL(Asn1Codec.RequestContext ctx)   {
		Asn1Codec.KeywordBase.B(this, ctx);
	}
	/// <summary>
	/// Each call returns a new SHA256 instance from SHA256.Create. The caller owns it and should
	/// dispose it.
	/// </summary>
	internal static System.Security.Cryptography.SHA256 CreateSha256(int code, char tag)   {
		return System.Security.Cryptography.SHA256.Create();
	}
	/// <summary>
	/// Holds a name, an index and a node with no behaviour of its own. The fields stay at their
	/// defaults until whoever creates it assigns them.
	/// </summary>
	internal sealed class FormNode   {
		internal string Name;
		internal int Index;
		internal Asn1Codec.ObjectStack2 Node;
		
		internal FormNode()   {
		}
		
		
	}
}
}
