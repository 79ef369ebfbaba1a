/*
 * Exposes API request activity. The constructor declares optional user and days inputs, with days
 * defaulting to 7, and table, activity and methods outputs. After the referer check and the
 * framing header, Exec forwards the request to appGetAPIRequestActivity.
 */
using EvdeFen.Sql;

using MelmeTro;

using Asn1Codec;

namespace MelmeTro {
namespace src {

internal sealed partial class apiRequestActivity_mirorel : KeywordBase, IMirorelPage {
	
	public apiRequestActivity_mirorel() : base(null, null, null, "*"){
	OperationInfo analyticsTrends = new OperationInfo("apiRequestActivity.mirorel");
	analyticsTrends.SetDefaultRequired(true);
	analyticsTrends.LoadFromString("<mirorel:info treatas=\"list\" >\n<input name=\"user\" description=\"User name.\" required=\"False\" />\n<input name=\"days\" description=\"The date range of accessing log.\" default=\"7\" required=\"False\" />\n<output name=\"table\" description=\"The Resource or tables of user accessing.\"/>\n<output name=\"activity\" description=\"The user activity in 7 days.\"/>\n<output name=\"methods\" description=\"The distribution of request methods .\"/>\n</mirorel:info>");
	// The method list is empty, as on admin.rsc.
	analyticsTrends.SetMethods("");
	this.SetInfo(analyticsTrends);
	}
	
	protected internal override void Exec(RequestContext mirorelContext) {
			WebContext ss = ContextHolder.J();
			// The referer's authority must be the host, or the response is 403 and
			// nothing runs. Requests without a Referer are rejected too.
			if (ss != null && mirorelContext.output.V.E() <= 1) {
				HttpRequestWrapper request = ss.GetRequest();
				if (request != null) {
					string referer = request.GetHeader("referer");
					string host = request.GetHeader("host");
					if (!(!Utilities2.IsEmpty(referer) && Asn1Codec.Utilities2.RefererMatchesHost(referer, host == null ? "" : host))) {
					ResponseWriter httpResponse = ss.GetResponse();
					if (httpResponse != null) {
						httpResponse.SetStatusCode(403);
					}
					return;
				}
				}
			}
			// This point is reached only when the check passed or did not apply, for example when
			// there is no web context.
			WebContext ss_2 = ContextHolder.J();
			ResponseWriter httpResponse_2;
			if (ss_2 != null && mirorelContext.output.V.E() <= 1) {
				httpResponse_2 = ss_2.GetResponse();
				httpResponse_2.AddHeader("X-Frame-Options", "SAMEORIGIN");
			}
			// No output item or pre-exec action is given, so this page pushes nothing itself. The
			// ignoreparentquery position is true, as on admin.rsc.
			MirorelCallKeyword.Run(new MirorelCallKeyword("appGetAPIRequestActivity",null,null,"_meta",null,null,null,null,null,null,null,null,null,null,null,null,null,GetScriptPath(),GetScriptName(),null,null,null,null,null,null,true,null,null,null,null,null),mirorelContext);
			}
	
		public KeywordBase GetRootKeyWord() {
			return this;
		}
		
		public void ExecMIROREL(RequestContext ctx) {
			
		KeywordBase.B(this, ctx);
		}
		
}
}
}
