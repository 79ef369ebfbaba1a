using System.Data.Common;
using Asn1Codec;
namespace MelmeTro.src {
/// <summary>
/// Path relative to root of 'compiled' directory:
/// /src/testConnection.mirorel
/// </summary>
internal sealed class testConnection_mirorel : Asn1Codec.KeywordBase, Asn1Codec.IMirorelPage   {
	/// <summary>
	/// Page behind /src/testConnection.mirorel; it accepts any input name ("*") as connection
	/// properties and passes them on to the TestConnection operation.
	/// </summary>
	public testConnection_mirorel() : base((string)null, (string)null, (string)null, "*")   {
		Asn1Codec.OperationInfo __info =
			new Asn1Codec.OperationInfo("testConnection.mirorel");
		__info.SetDefaultRequired(true);
		__info.LoadFromString( "<mirorel:info title=\"TestConnection\" description=\"Test the connection to the server/partne.\" treatas=\"list\" >\n" +
			"<input name=\"*\" description=\"The connection properties.\" required=\"False\" />\n" +
			"</mirorel:info>" );
		__info.SetMethods( @"" );
		this.SetInfo(__info);
	}
	protected internal override void Exec(Asn1Codec.RequestContext ctx)   {
		Asn1Codec.WebContext res = Asn1Codec.ContextHolder.J();
		Asn1Codec.HttpRequestWrapper req;
		// Only checked while at most one output level is open, so the referer check applies to the
		// top-level request and not to nested includes. A missing referer, or one whose authority
		// is not this request's Host header, gets a 403 and no output.
		if(res != (Asn1Codec.WebContext)null && ctx.output.V.E() <= 1 && (req = res.GetRequest()) != (Asn1Codec.HttpRequestWrapper)null && (Asn1Codec.Utilities2.IsEmpty(req.GetHeader("referer")) || !Asn1Codec.Utilities2.RefererMatchesHost(req.GetHeader("referer"), req.GetHeader("host") ?? "")))   {
			Asn1Codec.ResponseWriter __outH;
			if((__outH = res.GetResponse()) != (Asn1Codec.ResponseWriter)null)   {
				__outH.SetStatusCode(403);
			}
			
			return;
		}
		Asn1Codec.WebContext res1;
		// Lets only same-origin pages frame the response; like the referer check, it is added only
		// at the outermost output level.
		if(res != (Asn1Codec.WebContext)null && ctx.output.V.E() <= 1 && (res1 = Asn1Codec.ContextHolder.J()) != (Asn1Codec.WebContext)null)   {
			Asn1Codec.ResponseWriter __outH;
			if((__outH = res1.GetResponse()) != (Asn1Codec.ResponseWriter)null)   {
				__outH.AddHeader("X-Frame-Options", "SAMEORIGIN");
			}
		}
		
		// Runs AppOps TestConnection, with this page's own inputs and output passed through as
		// "_meta".
		Asn1Codec.MirorelCallKeyword.Run(new Asn1Codec.MirorelCallKeyword("[AppOps()]TestConnection", (string)null, (string)null, "_meta", (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, this.GetScriptPath(), this.GetScriptName(), (string)null, (string)null, (string)null, (string)null, (string)null, (string)null, true, (Asn1Codec.ContextAction)null, (Asn1Codec.ContextAction)null, (Asn1Codec.ContextAction)null, (Asn1Codec.ContextAction)null, (Asn1Codec.ErrorHandler)null), ctx);
		
	}
	public Asn1Codec.KeywordBase GetRootKeyWord()   {
		return ((Asn1Codec.KeywordBase)this);
	}
	public void ExecMIROREL(Asn1Codec.RequestContext ctx)   {
		Asn1Codec.KeywordBase.B(this, ctx);
	}
}
}
