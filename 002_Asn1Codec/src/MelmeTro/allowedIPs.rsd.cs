/*
 * Serves the allowed-IP list as a REST resource. Exec first applies the referer check and ends
 * with a bare 403 on failure. It then adds the framing header and builds four operations: get,
 * post, the put/merge/patch group and delete. Each operation receives this page's name and path
 * and is handed to KeywordBase.B. Each calls its own app* procedure with output item out and
 * metadata _meta, using a static pre-exec action that pushes out. The four push helpers are
 * identical, so only the called procedure differs between methods.
 */
using EvdeFen.Sql;

using MelmeTro;

using Asn1Codec;

namespace MelmeTro {
namespace src {

internal sealed class allowedIPs_rsd : KeywordBase, IMirorelPage {
	/// <summary>
	/// These are created on first use and shared by all requests; each one wraps the matching
	/// Write*Output method.
	/// </summary>
	private static ContextAction getOutputAction;
	private static ContextAction createOutputAction;
	private static ContextAction updateOutputAction;
	private static ContextAction deleteOutputAction;
	
	/// <summary>
	/// The OperationInfo calls SetDefaultRequired(true), loads the resource description and is
	/// attached with SetInfo.
	/// </summary>
	public allowedIPs_rsd() : base(null, null, null, "*"){
	OperationInfo allowedIPs = new OperationInfo("allowedIPs.rsd");
	allowedIPs.SetDefaultRequired(true);
	// IPAddress and RawIPAddress are declared as optional string attributes. SetMethods lists the
	// same verbs that Exec builds operations for.
	allowedIPs.LoadFromString("<mirorel:info title=\"Allowed IPs\" description=\"Retrieves a list of trusted IP addresses that can access the API.\" treatas=\"list\" >\n<attr name=\"IPAddress\" description=\"The IP address.\" xs:type=\"string\" required=\"False\" />\n<attr name=\"RawIPAddress\" description=\"The raw IP address to be updated.\" xs:type=\"string\" required=\"False\" />\n</mirorel:info>");
	allowedIPs.SetMethods("get, post, put,merge,patch, delete");
	this.SetInfo(allowedIPs);
	}
	
	
	protected internal override void Exec(RequestContext mirorelContext) {
			WebContext ss = ContextHolder.J();
			// Same-origin check, done only at the top render level. The request is rejected with
			// 403 unless a Referer is present and its authority (host and port) is the Host header.
			// A missing Host is treated as empty.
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
					// Returning here skips the framing header and every operation, so a rejected
					// request gets only the status code.
					return;
				}
				}
			}
			// The web context is fetched again, and the header is added only under the same
			// condition that guards the check above.
			WebContext ss_2 = ContextHolder.J();
			ResponseWriter httpResponse_2;
			if (ss_2 != null && mirorelContext.output.V.E() <= 1) {
				httpResponse_2 = ss_2.GetResponse();
				httpResponse_2.AddHeader("X-Frame-Options", "SAMEORIGIN");
			}
			//<mirorel:operation type="get">
			KeywordBase getOperation = new KeywordBase("get",null,null,"*",delegate(RequestContext ctx1) {
				// The delegate body uses the context handed to it, ctx1, not the page's
				// mirorelContext.
				string appGetAllowedIPs_table = "appGetAllowedIPs";
				string appGetAllowedIPs_output = "out";
				string appGetAllowedIPs_metahandle = "_meta";
				string appGetAllowedIPs_mirorelContext = GetScriptPath();
				string appGetAllowedIPs_rootrsb = GetScriptName();
				bool appGetAllowedIPs_ignoreparentquery = false;
				if (getOutputAction == null) {
					getOutputAction = new ContextAction(WriteGetOutput);
				}
				ContextAction appGetAllowedIPs_preExec = getOutputAction;
				// ignoreparentquery is false here, unlike on admin.rsc, and getOutputAction is
				// passed as the pre-exec action.
				MirorelCallKeyword.Run(new MirorelCallKeyword(appGetAllowedIPs_table,null,appGetAllowedIPs_output,appGetAllowedIPs_metahandle,null,null,null,null,null,null,null,null,null,null,null,null,null,appGetAllowedIPs_mirorelContext,appGetAllowedIPs_rootrsb,null,null,null,null,null,null,appGetAllowedIPs_ignoreparentquery,null,appGetAllowedIPs_preExec,null,null,null),ctx1);
				},null,null);
			// The operation gets this page's script name and path before it is handed to
			// KeywordBase.B.
			getOperation.SetPath(GetScriptName());
			getOperation.SetDirectory(GetScriptPath());
			KeywordBase.B(getOperation,mirorelContext);
			//</mirorel:operation>
			//<mirorel:operation type="post">
			KeywordBase postOperation = new KeywordBase("post",null,null,"*",delegate(RequestContext ctx1) {
				// Create differs from get only in the procedure name and the static action field.
				string appCreateAllowedIP_table = "appCreateAllowedIP";
				string appCreateAllowedIP_output = "out";
				string appCreateAllowedIP_metahandle = "_meta";
				string appCreateAllowedIP_mirorelContext = GetScriptPath();
				string appCreateAllowedIP_rootrsb = GetScriptName();
				bool appCreateAllowedIP_ignoreparentquery = false;
				if (createOutputAction == null) {
					createOutputAction = new ContextAction(WriteCreateOutput);
				}
				ContextAction appCreateAllowedIP_preExec = createOutputAction;
				MirorelCallKeyword.Run(new MirorelCallKeyword(appCreateAllowedIP_table,null,appCreateAllowedIP_output,appCreateAllowedIP_metahandle,null,null,null,null,null,null,null,null,null,null,null,null,null,appCreateAllowedIP_mirorelContext,appCreateAllowedIP_rootrsb,null,null,null,null,null,null,appCreateAllowedIP_ignoreparentquery,null,appCreateAllowedIP_preExec,null,null,null),ctx1);
				},null,null);
			postOperation.SetPath(GetScriptName());
			postOperation.SetDirectory(GetScriptPath());
			KeywordBase.B(postOperation,mirorelContext);
			//</mirorel:operation>
			//<mirorel:operation type="put,merge,patch">
			KeywordBase updateOperation = new KeywordBase("put,merge,patch",null,null,"*",delegate(RequestContext ctx1) {
				// One operation covers put, merge and patch, through the comma-separated method
				// string "put,merge,patch".
				string appUpdateAllowedIP_table = "appUpdateAllowedIP";
				string appUpdateAllowedIP_output = "out";
				string appUpdateAllowedIP_metahandle = "_meta";
				string appUpdateAllowedIP_mirorelContext = GetScriptPath();
				string appUpdateAllowedIP_rootrsb = GetScriptName();
				bool appUpdateAllowedIP_ignoreparentquery = false;
				if (updateOutputAction == null) {
					updateOutputAction = new ContextAction(WriteUpdateOutput);
				}
				ContextAction appUpdateAllowedIP_preExec = updateOutputAction;
				MirorelCallKeyword.Run(new MirorelCallKeyword(appUpdateAllowedIP_table,null,appUpdateAllowedIP_output,appUpdateAllowedIP_metahandle,null,null,null,null,null,null,null,null,null,null,null,null,null,appUpdateAllowedIP_mirorelContext,appUpdateAllowedIP_rootrsb,null,null,null,null,null,null,appUpdateAllowedIP_ignoreparentquery,null,appUpdateAllowedIP_preExec,null,null,null),ctx1);
				},null,null);
			updateOperation.SetPath(GetScriptName());
			updateOperation.SetDirectory(GetScriptPath());
			KeywordBase.B(updateOperation,mirorelContext);
			//</mirorel:operation>
			//<mirorel:operation type="delete">
			KeywordBase deleteOperation = new KeywordBase("delete",null,null,"*",delegate(RequestContext ctx1) {
				string appDeleteAllowedIP_table = "appDeleteAllowedIP";
				string appDeleteAllowedIP_output = "out";
				string appDeleteAllowedIP_metahandle = "_meta";
				string appDeleteAllowedIP_mirorelContext = GetScriptPath();
				string appDeleteAllowedIP_rootrsb = GetScriptName();
				bool appDeleteAllowedIP_ignoreparentquery = false;
				if (deleteOutputAction == null) {
					deleteOutputAction = new ContextAction(WriteDeleteOutput);
				}
				ContextAction appDeleteAllowedIP_preExec = deleteOutputAction;
				MirorelCallKeyword.Run(new MirorelCallKeyword(appDeleteAllowedIP_table,null,appDeleteAllowedIP_output,appDeleteAllowedIP_metahandle,null,null,null,null,null,null,null,null,null,null,null,null,null,appDeleteAllowedIP_mirorelContext,appDeleteAllowedIP_rootrsb,null,null,null,null,null,null,appDeleteAllowedIP_ignoreparentquery,null,appDeleteAllowedIP_preExec,null,null,null),ctx1);
				},null,null);
			deleteOperation.SetPath(GetScriptName());
			deleteOperation.SetDirectory(GetScriptPath());
			// Operations are handed to KeywordBase.B in a fixed order: get, post, update, delete.
			KeywordBase.B(deleteOperation,mirorelContext);
			//</mirorel:operation>
		}
	
	
		public KeywordBase GetRootKeyWord() {
			return this;
		}
		
		public void ExecMIROREL(RequestContext ctx) {
			
		KeywordBase.B(this, ctx);
		}
		/// <summary>
		/// All four helpers push the out item with the same null arguments, so which helper runs
		/// does not change what is pushed.
		/// </summary>
		private static void WriteGetOutput(RequestContext ctx2) {
		PushElement.WriteItem(new PushElement("out",null,null,null,null,null),ctx2);
 }
    
		private static void WriteCreateOutput(RequestContext ctx2) {
		PushElement.WriteItem(new PushElement("out",null,null,null,null,null),ctx2);
 }
    
		private static void WriteUpdateOutput(RequestContext ctx2) {
		PushElement.WriteItem(new PushElement("out",null,null,null,null,null),ctx2);
 }
    
		private static void WriteDeleteOutput(RequestContext ctx2) {
		PushElement.WriteItem(new PushElement("out",null,null,null,null,null),ctx2);
 }
    
		
	
}
}
}
