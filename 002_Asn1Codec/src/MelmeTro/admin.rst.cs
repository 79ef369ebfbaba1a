/*
 * Renders the admin API page. It adds the framing header at the top level, sets isadminapi to
 * "true", and then runs api.rst.
 */
using EvdeFen.Sql;

using MelmeTro;

using Asn1Codec;

namespace MelmeTro {
internal sealed class admin_rst : KeywordBase, IMirorelPage {
	
	public admin_rst() : base(null, null, null, "*"){
	
	}
	
	
	protected internal override void Exec(RequestContext mirorelContext) {
			WebContext ss = ContextHolder.J();
			ResponseWriter httpResponse;
			if (ss != null && mirorelContext.output.V.E() <= 1) {
				httpResponse = ss.GetResponse();
				httpResponse.AddHeader("X-Frame-Options", "SAMEORIGIN");
			}
			// This must stay before the include so that the flag is already set when api.rst runs.
			SetElement.ApplyTo(new SetElement(null,"isadminapi","true",null,null),mirorelContext);
			//<mirorel:include file="api.rst" />
			IncludeTag.ExecuteScript(new IncludeTag("api.rst", null, GetScriptPath()),mirorelContext);
		}
	
	
		public KeywordBase GetRootKeyWord() {
			return this;
		}
		
		public void ExecMIROREL(RequestContext ctx) {
			
		KeywordBase.B(this, ctx);
		}
		
}
}
